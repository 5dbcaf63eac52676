/*
 * Provides one static entry point for zone-state and action-sequence queries, forwarding each call
 * to the ZoneStateMachine.Instance, ZoneActionSequenceExecutor.Instance or
 * ZoneFootHoldSequenceExecutor._i singletons. Integer ids are turned into trigger and state enums
 * through two fixed lookup tables. A zone trigger is not applied on the spot; it is queued as a
 * game command on the LateUpdateEnd queue. Most action-sequence getters first check that the
 * executor exists and has a running sequence, and otherwise return a neutral default such as null,
 * None, 0, -1 or false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Zone {
	public class Api {
		/// <summary>
		/// The position in this table is the integer id that GetZoneTriggerForSuccession accepts,
		/// so id 3 gives ZoneTrigger_EVENT_ON_FIELD_IN_REQ; inserting or reordering entries changes
		/// what every existing id means.
		/// </summary>
		static ZoneStateMachine.ZoneTrigger[] zone_triggers = new ZoneStateMachine.ZoneTrigger[] {
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_NONE,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_INIT_ZONE_IN_DONE,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_INIT_ZONE_OUT_DONE,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_IN_REQ,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_OUT_REQ,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_UNINIT_ZONE_IN_DONE,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_DONE,
			ZoneStateMachine.ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_DONE_MASTER };

		/// <summary>
		/// Indexed by GetZoneStateForSuccession in the same way, so id 2 gives
		/// ZoneState_FIELD_IDLE; valid ids are 0 through 6.
		/// </summary>
		static ZoneStateMachine.ZoneState[] zone_states = new ZoneStateMachine.ZoneState[] {
			ZoneStateMachine.ZoneState.ZoneState_NONE,
			ZoneStateMachine.ZoneState.ZoneState_INIT_ZONE_IDLE,
			ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE,
			ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE,
			ZoneStateMachine.ZoneState.ZoneState_UNINIT_ZONE_IDLE,
			ZoneStateMachine.ZoneState.ZoneState_TITLE_IDLE,
			ZoneStateMachine.ZoneState.ZoneState_INIT_BOOT_IDLE };

		public static ZoneStateMachine.ZoneState GetZoneState() {
			return ZoneStateMachine.Instance.GetZoneState ();
		}

		public static string GetZoneStateString() {
			return ZoneStateMachine.Instance.GetZoneStateString ();
		}

		public static void SendZoneTrigger(ZoneStateMachine.ZoneTrigger trigger, string succession, uint taskId) {
			// The trigger, succession name and task id are packed into a ZoneTrigger command on
			// the LateUpdateEnd queue, so the state machine receives them when that queue runs
			// rather than during this call.
			App.GameCommandManager.Instance.addGameCommand (App.GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd
				, App.GameCommandManager.GameCommandType.GameCommandType_ZoneTrigger, trigger, succession, taskId);
		}

		public static int GetZoneSteteStep() {
			return ZoneStateMachine.Instance.GetZoneStateStep ();
		}

		public static ZoneStateMachine.PlayMode GetPlayMode() {
			return ZoneStateMachine.Instance.GetPlayMode ();
		}

		public static void SetPlayMode(ZoneStateMachine.PlayMode mode) {
			ZoneStateMachine.Instance.SetPlayMode (mode);
		}

		public static ZoneStateMachine.StateInfo GetStateInfo() {
			return ZoneStateMachine.Instance.GetStateInfo ();
		}

		public static void SetStateInfoStep(int step) {
			ZoneStateMachine.Instance.SetStateInfoStep (step);
		}

		public static void StateInfoStepNext() {
			ZoneStateMachine.Instance.StateInfoStepNext ();
		}

		public static void SetReturnToTitle(bool value) {
			ZoneStateMachine.Instance.SetReturnToTitle (value);
		}

		public static bool IsReturnToTitle() {
			return ZoneStateMachine.Instance.IsReturnToTitle ();
		}

		public static void SetThroughTittle(bool value) {
			ZoneStateMachine.Instance.SetThroughTittle (value);
		}

		public static void SetGoToWorldMap(bool value) {
			ZoneStateMachine.Instance.SetGoToWorldMap(value);
		}

		public static bool IsGoToWorldMap() {
			return ZoneStateMachine.Instance.IsGoToWorldMap ();
		}

		public static ZoneStateMachine.ZoneTrigger GetZoneTriggerForSuccession(int triggerId) {
			// A plain array index with no range check: ids outside 0 to 7 throw
			// IndexOutOfRangeException.
			return zone_triggers[triggerId];
		}

		public static ZoneStateMachine.ZoneState GetZoneStateForSuccession(int stateId) {
			// Same lookup as above; ids outside 0 to 6 throw IndexOutOfRangeException.
			return zone_states[stateId];
		}

		public static bool IsActiveMainMenu() {
			// The first test passes when the zone is in one of the three MENU_ON_FIELD states, or
			// when the field accepts user input and no popup messages are pending.
			if (ZoneStateMachine.Instance.GetZoneState () == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_IDLE ||
				ZoneStateMachine.Instance.GetZoneState () == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_INIT ||
				ZoneStateMachine.Instance.GetZoneState () == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_END ||
				(Field.Api.IsUserEnable () && !Db.Api.IsPopupMessages ())) {
				// This reduces to "not on a foothold, or in party mode", so on a foothold the menu
				// counts as active only in party mode.
				if (!Field.Api.IsFieldFootHold() || (Field.Api.IsFieldFootHold() && App.Api.IsPartyMode())) {
					// Even when both tests above pass, the result is still false unless the GUI is
					// currently clickable.
					if (Gui.Api.IsClickable ()) {
						return true;
					}
				}
			}
			return false;
		}

		public static void SetZoneActionSequence(ZoneActionSequence sequence) {
			ZoneActionSequenceExecutor.Instance.SetActionSequence (sequence);
		}

		public static void CancelZoneActionSequence() {
			ZoneActionSequenceExecutor.Instance.CancelSequence ();
		}

		public static bool IsCancelZoneActionSequence() {
			return ZoneActionSequenceExecutor.Instance.IsCancelSequence ();
		}

		public static bool IsExistZoneActionSequence() {
			// True while the executor still has a sequence running, as the negation of IsEnd.
			return !ZoneActionSequenceExecutor.Instance.IsEnd();
		}

		public static void SetLastActionSequence(bool last) {
			ZoneActionSequenceExecutor.Instance.Last = last;
		}

		public static bool IsLastActionSequence() {
			return ZoneActionSequenceExecutor.Instance.Last;
		}

		public static ZoneActionSequenceExecutor.CameraSequenceStep GetCameraSequenceStep() {
			ZoneActionSequenceExecutor.CameraSequenceStep step = ZoneActionSequenceExecutor.CameraSequenceStep.None;
			// This null check and the IsEnd check below are shared by the getters that follow:
			// when there is no executor or no running sequence, each returns its starting value,
			// here CameraSequenceStep.None.
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					step = ZoneActionSequenceExecutor.Instance.GetCameraSequenceStep ();
				}
			}
			return step;
		}

		public static Field.ActionInfo GetCurrentAction() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetCurrentAction ();
				}
			}
			return info;
		}

		public static Field.ActionInfo GetAction(int actionIndex) {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetAction (actionIndex);
				}
			}
			return info;
		}

		public static uint GetActionSequenceServerUniqueIndex() {
			// 0 is what callers get back when there is no executor or the sequence has ended.
			uint uniqueIndex = 0;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					uniqueIndex = ZoneActionSequenceExecutor.Instance.GetActionSequenceServerUniqueIndex ();
				}
			}
			return uniqueIndex;
		}

		public static LinkedListNode<Field.ActionInfo> GetCurrentActionNode() {
			LinkedListNode<Field.ActionInfo> node = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					node = ZoneActionSequenceExecutor.Instance.GetCurrentActionNode ();
				}
			}
			return node;
		}

		public static Field.ActionInfo GetNextAction() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetNextAction ();
				}
			}
			return info;
		}

		public static Field.ActionInfo GetPrevAction() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetPrevAction ();
				}
			}
			return info;
		}

		public static int GetActionIndex() {
			// -1 marks "no running sequence", which keeps it apart from a real index of 0.
			int index = -1;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					index = ZoneActionSequenceExecutor.Instance.GetActionIndex ();
				}
			}
			return index;
		}

		public static Field.ActionInfo GetCurrentActionCamera() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetCurrentActionCamera ();
				}
			}
			return info;
		}

		public static LinkedListNode<Field.ActionInfo> GetCurrentActionCameraNode() {
			LinkedListNode<Field.ActionInfo> node = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					node = ZoneActionSequenceExecutor.Instance.GetCurrentActionCameraNode ();
				}
			}
			return node;
		}

		public static Field.ActionInfo GetNextActionCamera() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetNextActionCamera ();
				}
			}
			return info;
		}

		public static Field.ActionInfo GetPrevActionCamera() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetPrevActionCamera ();
				}
			}
			return info;
		}

		public static int GetActionCameraIndex() {
			// -1 again means there is no executor or no running sequence.
			int index = -1;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					index = ZoneActionSequenceExecutor.Instance.GetActionCameraIndex ();
				}
			}
			return index;
		}

		public static Field.ActionInfo GetLastBattleAction() {
			Field.ActionInfo info = null;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					info = ZoneActionSequenceExecutor.Instance.GetLastBattleAction ();
				}
			}
			return info;
		}

		public static bool IsLastBattleCurrentActionCamera() {
			// Without a running sequence this reports false rather than asking the executor.
			bool isLast = false;
			if (ZoneActionSequenceExecutor.Instance != null) {
				if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
					isLast = ZoneActionSequenceExecutor.Instance.IsLastBattleCurrentActionCamera ();
				}
			}
			return isLast;
		}

		public static void StartActionEndFadeIn(bool force) {
			// Unlike the getters above, the fade calls dereference
			// ZoneActionSequenceExecutor.Instance without a null check, so the executor must
			// already exist.
			ZoneActionSequenceExecutor.Instance.StartActionEndFadeIn (force);
		}

		public static bool IsFadingActionEndFade() {
			return ZoneActionSequenceExecutor.Instance.IsFadingActionEndFade ();
		}

		public static void StartActionStartFadeOut() {
			ZoneActionSequenceExecutor.Instance.StartActionStartFadeOut ();
		}

		public static void SetFootHoldActionSequence(ZoneFootHoldSequence sequence) {
			// Replaces whatever foothold sequence the executor held; from then on it is advanced
			// by ZoneFootHoldSequenceExecutor.Update.
			ZoneFootHoldSequenceExecutor._i.SetFieldSequence (sequence);
		}

		public static bool IsExistFootHoldActionSequence() {
			return !ZoneFootHoldSequenceExecutor._i.IsEnd ();
		}

		public static void ExitReward() {
			// Leaving a reward is handled as advancing the state-info step by one.
			StateInfoStepNext ();
		}

		public static void ExitAutoClip() {
			// GetCurrentAction is read from the executor here without the IsEnd guard used by
			// Api.GetCurrentAction; the step advances only when the current action is an AutoClip,
			// and otherwise the call does nothing.
			if (ZoneActionSequenceExecutor.Instance.GetCurrentAction() != null &&
				ZoneActionSequenceExecutor.Instance.GetCurrentAction().ActionType == Field.ActionInfo.Type.Sequence_AutoClip) {
				StateInfoStepNext ();
			}
		}

		public static void MoveToNextRegion() {
			// Both the return-to-title and the through-title flags are set, and then a top-level
			// loading icon is added with its removal reserved for later; the icon has to be added
			// before SetReserveDelayRemove is called for that layer and tag.
			SetReturnToTitle (true);
			SetThroughTittle (true);
			Gui.Api.AddLoadingIcon (Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
			Gui.Api.SetReserveDelayRemove (Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
		}

		public static void ExitReadyMenuOnFieldIn() {
		}

		public static void ReadyMenuOnFieldOut() {
		}

		public static bool ReadyMenuOnFieldOutWait() {
			// Always reports the wait as finished, so a caller that polls it goes on at the first
			// check.
			return true;
		}

		public static bool IsDownloadData(string name) {
			return ZoneStateMachine.isDownloadData (name);
		}

		public static bool IsDownloading() {
			return ZoneStateMachine.IsDownloading ();
		}

		public static float GetMoveEndRatio() {
			// Only checks that the executor exists, not whether a sequence is running, so once an
			// executor is present the value comes straight from it.
			if (ZoneActionSequenceExecutor.Instance == null) {
				return 0;
			}
			return ZoneActionSequenceExecutor.Instance.GetMoveEndRatio ();
		}

		public static float GetMoveStartRatio() {
			if (ZoneActionSequenceExecutor.Instance == null) {
				return 0;
			}
			return ZoneActionSequenceExecutor.Instance.GetMoveStartRatio ();
		}

		public static int GetMoveEndCount() {
			if (ZoneActionSequenceExecutor.Instance == null) {
				return 0;
			}
			return ZoneActionSequenceExecutor.Instance.GetMoveEndCount ();
		}
	}
}
