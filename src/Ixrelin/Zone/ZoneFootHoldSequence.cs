/*
 * Drives one foothold action through a fixed series of stages, moving at most one stage per Update
 * call: start, wait for the start cinema, wait for the field to idle, wait for the exit request,
 * save, optional end cinema, and a final wait for field idle. Waiting states poll cinema,
 * zone-state, executor or task status, and advance only when it changes. Clearing the held action
 * in the last stage makes IsEnd true, and ZoneFootHoldSequenceExecutor then drops the sequence.
 */
using UnityEngine;

using Ixrelin.Script;

namespace Ixrelin.Zone {
    public class ZoneFootHoldSequence {
        private enum ActionStatus {
            ActionStatus_Init,
            ActionStatus_Ready,
            ActionStatus_Exec,
            ActionStatus_Idle,
            ActionStatus_Uninit,
            ActionStatus_Uninit_Ready,
            ActionStatus_Exit,
        };
        private ActionStatus status;
        private uint taskId;
        private Field.ActionInfo _sequence;

        /// <summary>
        /// The given sequenceId is written to Db as the foothold server sequence id as soon as the
        /// sequence is built, before any Update runs.
        /// </summary>
        public ZoneFootHoldSequence(Field.ActionInfo action, uint sequenceId = 0) {
			_sequence = action;
			Db.Api.SetFootHoldServerSequenceId ( sequenceId );
			status = ActionStatus.ActionStatus_Init;
        }

        public bool IsEnd() {
            // Also true straight away if the sequence was built with a null action.
            return _sequence == null;
        }

        public void Update() {
            if (IsEnd ()) {
                return;
            }

            Field.ActionInfo sequence = _sequence;

            switch (status) {
            case ActionStatus.ActionStatus_Init:
                // Init waits until no cinema is running and no zone action sequence is active, so
                // the foothold start cinema never overlaps either of them.
                if (Cinema.Api.GetCinemaCount () <= 0) {
                    if (ZoneActionSequenceExecutor.Instance.IsEnd ()) {
                        switch (sequence.ActionType) {
                        case Field.ActionInfo.Type.Sequence_FootHold:
						case Field.ActionInfo.Type.Sequence_FootHoldForce:
							taskId = 0;
                            ScriptApi.CinemaInterface.CreateCinema ("FootHoldCinema", null,
								"Resident.FootHoldStart", null,
                                "suc_EventOnField_Flda", null, null);
                            break;
                        default:
                            break;
                        }
                        // Other action types also move on to Ready, but without a cinema being
                        // started, and only the two foothold types advance beyond Ready.
                        status = ActionStatus.ActionStatus_Ready;
                    }
                }
                break;
            case ActionStatus.ActionStatus_Ready:
                switch (sequence.ActionType) {
                case Field.ActionInfo.Type.Sequence_FootHold:
				case Field.ActionInfo.Type.Sequence_FootHoldForce:
                    // Moves on only once the "FootHoldCinema" task created in Init is actually
                    // executing.
                    if (Cinema.Api.IsTaskExecute ("FootHoldCinema")) {
                        status = ActionStatus.ActionStatus_Exec;
                    }
                    break;
                default:
                    break;
                }
                break;
            case ActionStatus.ActionStatus_Exec:
                if (Api.GetZoneState () == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE) {
                    status = ActionStatus.ActionStatus_Idle;
                }
                break;
            case ActionStatus.ActionStatus_Idle:
                // Stays in Idle until the executor's exit flag is set; it then clears the server
                // and foothold sequence ids and mask, drops the battle-data flag, and starts an
                // asynchronous client save, keeping its task id.
                if (ZoneFootHoldSequenceExecutor._i.IsExitSequence ()) {
                    Db.Api.SetServerSequenceId (0);
                    Db.Api.ClearServerSequenceId ();
					Db.Api.SetFootHoldServerSequenceId (0);
					Db.Api.SetFootHoldServerSequenceMask (0);
					Db.Api.ClearFootHoldServerSequenceId ();
					Db.Api.SetHasBattleData(false);
					taskId = App.Api.AddAsyncCommand (Db.DbManager.execClientSaveData, false);
                    status = ActionStatus.ActionStatus_Uninit;
                }
                break;
            case ActionStatus.ActionStatus_Uninit:
                // Waits until the save task has finished before the end cinema may start.
                if (!App.Api.IsExistTaskId (taskId)) {

					// The end cinema plays only when Resident's foothold step is Entry; in every
					// case the state moves on.
					if (Resident.footHoldStep == Resident.FootHoldStep.Entry) {
						ScriptApi.CinemaInterface.CreateCinema ("FootHoldCinema", null,
							"Resident.FootHoldEnd", null,
							"suc_EventOnField_Flda", null, null);
					}
                    status = ActionStatus.ActionStatus_Uninit_Ready;
                }
                break;
            case ActionStatus.ActionStatus_Uninit_Ready:
                switch (sequence.ActionType) {
				case Field.ActionInfo.Type.Sequence_FootHold:
				case Field.ActionInfo.Type.Sequence_FootHoldForce:
                    status = ActionStatus.ActionStatus_Exit;
                    break;
                default:
                    break;
                }
                break;
            case ActionStatus.ActionStatus_Exit:
                if (Api.GetZoneState () == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE) {
                    // Waits for FIELD_IDLE once more so that any end cinema has handed control
                    // back to the field; clearing the action here makes IsEnd true.
                    _sequence = null;
                }
                break;
            }
        }

        public Field.ActionInfo GetAction() {
            return _sequence;
        }
    }
}
