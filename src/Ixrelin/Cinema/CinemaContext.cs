/*
 * Runs one staged cinema event as a step machine that CinemaController drives once per frame
 * through Update. The event can send a zone trigger and wait for a zone state, then play a standby
 * script. Next it runs the main part through the virtual Exec. For the ending it repeats the zone
 * trigger and state handling and can play an end script. ScriptContext implements Exec by stepping
 * a script coroutine, and CutSceneContext by driving a cut-scene scheduler. The zone triggers and
 * states come from the IntRecordSheet record named by succession, and the shared iterator field
 * holds the script coroutine of the current step.
 */
namespace Ixrelin.Cinema
{
    using Scheduler;
    using ScriptApi;
    using System.Collections;
    using App;
    using Gui;
    using Zone;
    using DataSheet;
    using Effect;

    /// <summary>シネマコンテキスト</summary>
    public class CinemaContext
    {
        /// <summary>本演出の実行</summary>
        /// <returns>実行中は true、終了したら false</returns>
        public virtual bool Exec()
        {
            // The base version ends at once, so a plain CinemaContext passes from
            // STEP_TASK_EXECUTE to the end zone trigger within the same Update call.
            return false;
        }

        /// <summary>Instance名</summary>
        public string name;

        /// <summary>
        /// Optional script run before the main part, called with arg1 and arg2 and stepped as an
        /// IEnumerator; when null the standby step is skipped.
        /// </summary>
        public ScriptInfo stanbyCinema;

        /// <summary>イベントの名前</summary>
        public ScriptInfo cinema;

        /// <summary>
        /// Optional script run after the end zone handling, called the same way as stanbyCinema;
        /// when null the context goes straight to STEP_TASK_END.
        /// </summary>
        public ScriptInfo endCinema;

        /// <summary>イベント終了後に開始する事象名</summary>
        public string succession;

        /// <summary>引数</summary>
        public string arg1;

        /// <summary>引数</summary>
        public string arg2;

        /// <summary>処理ステップ</summary>
        CONTEXT_STEP step;

        /// <summary>タスクID</summary>
        uint taskId;

        /// <summary>読み捨て用IEmumerator</summary>
        protected IEnumerator iterator;

        /// <summary>ステップ進行</summary>
        private enum CONTEXT_STEP
        {
            /// <summary>
            /// Run order is INIT, SEND_ZONE_TRIGGER, WAIT_ZONE_STATE, STANDBY_EXECUTE, EXECUTE,
            /// END_SEND_ZONE_TRIGGER, END_WAIT_ZONE_STATE, END_EXECUTE, END. That differs from
            /// declaration order: END_SEND_ZONE_TRIGGER is 6 but runs before END_WAIT_ZONE_STATE,
            /// which is 5.
            /// </summary>
            STEP_TASK_INIT,
            STEP_TASK_SEND_ZONE_TRIGGER,
            STEP_TASK_WAIT_ZONE_STATE,
            STEP_TASK_STANDBY_EXECUTE,
            STEP_TASK_EXECUTE,
            STEP_TASK_END_WAIT_ZONE_STATE,
            STEP_TASK_END_SEND_ZONE_TRIGGER,
            STEP_TASK_END_EXECUTE,
            STEP_TASK_END,
        }

        /// <summary>コンストラクタ</summary>
        public CinemaContext()
        {
            step = CONTEXT_STEP.STEP_TASK_INIT;
        }

        /// <summary>終了時にtrueを返す</summary>
        public bool IsTaskEnd()
        {
            // CinemaController removes the context from its queue once this returns true.
            return step == CONTEXT_STEP.STEP_TASK_END;
        }

        /// <summary>実行中にtrueを返す</summary>
        public bool IsTaskExecute()
        {
            // Compares enum values, so every step from STANDBY_EXECUTE (3) through END (8) counts
            // as executing, including the end zone steps and the finished state; only INIT and the
            // opening zone steps report false.
            return step >= CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE;
        }

        /// <summary>設定ステップを返す</summary>
        public int GetStep()
        {
            // Raw enum value, for example 6 while the end trigger is being sent; CinemaController
            // appends it to its info lines.
            return (int)step;
        }

        /// <summary>更新</summary>
        public void Update()
        {
            var step_pre = step;
            // The switch runs again as long as a pass changed step, so steps that need no waiting
            // chain within one Update. The first pass that leaves step unchanged ends the call,
            // and that is how a step waits for the next frame. Example: with succession
            // "suc_Default" and no stanbyCinema, one call goes INIT, SEND, WAIT, STANDBY, EXECUTE
            // and calls Exec once.
            do
            {
                step_pre = step;

                switch (step)
                {
                    case CONTEXT_STEP.STEP_TASK_INIT:
                        step = CONTEXT_STEP.STEP_TASK_SEND_ZONE_TRIGGER;
                        // Clearing iterator and taskId makes the first script coroutine and the
                        // first trigger send start fresh.
                        iterator = null;
                        taskId = 0;
                        break;

                    case CONTEXT_STEP.STEP_TASK_SEND_ZONE_TRIGGER:
                        {
                            //----- 事象開始時の発行制御を行う
                            if (succession == "suc_Default") 
                            {
                                // The name "suc_Default" skips zone handling; every zone step
                                // below makes the same check first.
                                step = CONTEXT_STEP.STEP_TASK_WAIT_ZONE_STATE;
                                break;
                            }

                            // Value1 of the succession record gives the trigger sent at the start.
                            // Value2, Value3 and Value4 give the start state, the end trigger and
                            // the end state used by later steps. A missing record or a NONE
                            // trigger skips the send.
                            var succession_data = IntRecordSheet.Find(succession);
                            if (succession_data == null) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_WAIT_ZONE_STATE;                                
                                break;
                            }

                            //成功発行するトリガー
                            var zoneTrigger = Zone.Api.GetZoneTriggerForSuccession(succession_data.GetValue1());
                            if (zoneTrigger == ZoneStateMachine.ZoneTrigger.ZoneTrigger_NONE) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_WAIT_ZONE_STATE;                                
                                break;
                            }

                            // 発行する
                            if (taskId == 0) 
                            {
                                // The task ID is created once and kept across Updates, so every
                                // re-send uses the same ID.
                                taskId = App.Api.CreateTaskId();
                            }
                            // While the task ID still exists, the trigger is sent and step stays
                            // put, so the send repeats every Update. Once the ID no longer exists,
                            // the context moves on and clears taskId, so the end-phase send
                            // creates a new ID.
                            if (App.Api.IsExistTaskId(taskId)) 
                            {
                                Zone.Api.SendZoneTrigger(zoneTrigger, succession, taskId);
                            } else 
                            {
                                step = CONTEXT_STEP.STEP_TASK_WAIT_ZONE_STATE;
                                taskId = 0;
                            }
                        }                        
                        break;

                    case CONTEXT_STEP.STEP_TASK_WAIT_ZONE_STATE:
                        {
                            //----- 事象開始時の完了制御を行う
                            if (succession == "suc_Default") 
                            {
                                step = CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE;
                                break;
                            }                            
                            
                            var succession_data = IntRecordSheet.Find(succession);
                            if (succession_data == null) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE;                                
                                break;
                            }

                            //成功完了するステート
                            var zoneState = Zone.Api.GetZoneStateForSuccession(succession_data.GetValue2());
                            if (zoneState == ZoneStateMachine.ZoneState.ZoneState_NONE) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE;                                
                                break;
                            }
                            //成功状態でなければ待つ
                            if (Zone.Api.GetZoneState() != zoneState) 
                            {
                                // Leaving step unchanged ends this Update's loop; the zone state
                                // is polled again on the next frame, with no time limit.
                                break;
                            }
                            step = CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE;
                        }                        
                        break;
                        
                    case CONTEXT_STEP.STEP_TASK_STANDBY_EXECUTE:
                        {
                            //----- 前提演出の準備
                            if (stanbyCinema == null) 
                            {
                                // iterator is shared by the standby, main and end scripts, so it
                                // must be null when each script step begins.
                                iterator = null;
                                step = CONTEXT_STEP.STEP_TASK_EXECUTE;
                                break;
                            }
                            
                            if (iterator == null) 
                            {
                                var args = new object[]{ arg1, arg2 };
                                // The first pass only creates the coroutine. Because step is
                                // unchanged, the loop exits and the first MoveNext happens on the
                                // next Update.
                                iterator = (IEnumerator)CSharpVm.Instance.execScript(stanbyCinema.className, stanbyCinema.methodName, args);
                            }
                            else
                            {
                                // When MoveNext returns false the script is done; iterator is
                                // cleared before Exec runs, so ScriptContext starts the main
                                // script from scratch.
                                if (!iterator.MoveNext())
                                {
                                    iterator = null;
                                    step = CONTEXT_STEP.STEP_TASK_EXECUTE;
                                }
                            }
                        }                        
                        break;

                    case CONTEXT_STEP.STEP_TASK_EXECUTE:
                        {
                            //----- 本実行する演出の更新
                            if (!Exec()) 
                            {
                                // A false result ends the main part; true leaves step unchanged,
                                // and Exec is called again on the next Update.
                                step = CONTEXT_STEP.STEP_TASK_END_SEND_ZONE_TRIGGER;
                            }
                        }                        
                        break;
                        
                    case CONTEXT_STEP.STEP_TASK_END_SEND_ZONE_TRIGGER:
                        {
                            //----- 事象終了時の発行制御を行う
                            if (succession == "suc_Default") 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_WAIT_ZONE_STATE;
                                break;
                            }
                            
                            var succession_data = IntRecordSheet.Find(succession);
                            if (succession_data == null) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_WAIT_ZONE_STATE;                                
                                break;
                            }

                            //成功発行するトリガー
                            var zoneTrigger = Zone.Api.GetZoneTriggerForSuccession(succession_data.GetValue3());
                            if (zoneTrigger == ZoneStateMachine.ZoneTrigger.ZoneTrigger_NONE) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_WAIT_ZONE_STATE;                                
                                break;
                            }

                            // 発行する
                            if (taskId == 0) 
                            {
                                taskId = App.Api.CreateTaskId();
                            }
                            if (App.Api.IsExistTaskId(taskId)) 
                            {
                                Zone.Api.SendZoneTrigger(zoneTrigger, succession, taskId);
                            } 
                            else 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_WAIT_ZONE_STATE;
                                taskId = 0;
                            }
                        }                        
                        break;

                    case CONTEXT_STEP.STEP_TASK_END_WAIT_ZONE_STATE:
                        {
                            //----- 事象終了時の完了制御を行う
                            if (succession == "suc_Default") 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_EXECUTE;
                                break;
                            }
                            
                            var succession_data = IntRecordSheet.Find(succession);
                            if (succession_data == null) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_EXECUTE;                                
                                break;
                            }

                            //成功完了するステート
                            var zoneState = Zone.Api.GetZoneStateForSuccession(succession_data.GetValue4());
                            if (zoneState == ZoneStateMachine.ZoneState.ZoneState_NONE) 
                            {
                                step = CONTEXT_STEP.STEP_TASK_END_EXECUTE;                                
                                break;
                            }
                            //成功状態でなければ待つ
                            if (Zone.Api.GetZoneState() != zoneState) 
                            {
                                break;
                            }
                            step = CONTEXT_STEP.STEP_TASK_END_EXECUTE;
                        }                        
                        break;
                        
                    case CONTEXT_STEP.STEP_TASK_END_EXECUTE:
                        {
                            //----- 終了演出
                            if (endCinema == null) 
                            {
                                iterator = null;
                                step = CONTEXT_STEP.STEP_TASK_END;
                                break;
                            }

                            if (iterator == null) 
                            {
                                var args = new object[]{ arg1, arg2 };
                                // Same start-then-step pattern as the standby script; the context
                                // reaches STEP_TASK_END in the Update where MoveNext first returns
                                // false.
                                iterator = (IEnumerator)CSharpVm.Instance.execScript(endCinema.className, endCinema.methodName, args);
                            }
                            else
                            {
                                if (!iterator.MoveNext())
                                {
                                    iterator = null;
                                    step = CONTEXT_STEP.STEP_TASK_END;
                                }
                            }
                        }                        
                        break;

                    case CONTEXT_STEP.STEP_TASK_END:
                        // Terminal step: nothing changes here, so each later Update makes one pass
                        // and returns.
                        break;

                    default:
                        break;
                }
            }while(step_pre != step);
        }
    }

    /// <summary>スクリプト機構のコンテキスト</summary>
    public class ScriptContext : CinemaContext
    {
        /// <summary>本演出の実行</summary>
        /// <returns>実行中は true、終了したら false</returns>
        public override bool Exec()
        {
            // 本イベントの実行
            if (cinema == null) 
            {
                // With no main script the main part ends at once; iterator is cleared so the end
                // script starts fresh.
                iterator = null;
                return false;
            }

            if (iterator == null) 
            {
                var args = new object[]{ arg1, arg2 };
                // The first call starts the script and reports it as running. Later calls step it
                // until MoveNext returns false, and then iterator is cleared for the end script.
                iterator = (IEnumerator)CSharpVm.Instance.execScript(cinema.className, cinema.methodName, args);
            }
            else
            {
                if (!iterator.MoveNext())
                {        
                    iterator = null;
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>カットシーン機構のコンテキスト</summary>
    public class CutSceneContext : CinemaContext
    {
        /// <summary>
        /// _status starts at Init as the enum default, because no constructor sets it. It moves
        /// Init, Play, Release, WaitRelease, End, at most one move per Exec call.
        /// </summary>
        private enum Status
        {
            Init,
            Play,
            Release,
            WaitRelease,
            End,
        };

        Status _status;
        Ixrelin.Scheduler.Scheduler scheduler;

        /// <summary>本演出の実行</summary>
        /// <returns>実行中は true、終了したら false</returns>
        public override bool Exec()
        {
            // 本イベントの実行
            if (cinema == null) 
            {
                // cinema only gates the run here; the cut-scene data itself is chosen by arg1.
                return false;
            }

            switch(_status)
            {
                case Status.Init:
                    // arg1 names the system resource that holds the cut-scene data; if it is not
                    // loaded, Exec returns false and the main part ends without playing.
                    Loader.AssetBundleManager.assetBundleInfo loadAsset = Loader.Api.GetSystemResource(arg1);
                    if (loadAsset == null)
                    {
                        return false;
                    }

                    // If no scheduler is created, _status stays Init and the load and creation are
                    // tried again on the next Exec call.
                    scheduler = CutScenePlayer.Instance.CreateScheduler(loadAsset.mainAsset as CutSceneResourceData);
                    if(scheduler != null)
                    {
                        scheduler.Reset();
                        // The scheduler is reset and asked to run; Play then watches for it to
                        // reach Quit.
                        scheduler.RequestTo(SchedulerStatus.Run);
                        _status = Status.Play;
                    }
                    break;
                case Status.Play:
                    // Polled on every Exec call until the scheduler reports Quit, then its release
                    // is requested.
                    if( scheduler.Status == SchedulerStatus.Quit )
                    {
                        CutScenePlayer.Instance.RequestRelease(scheduler);
                        _status = Status.Release;
                    }
                    break;
                case Status.Release:
                    // This state takes one Exec call: it releases the player's scheduler and
                    // destroys the Cinema effect layer before waiting on the GUI.
                    CutScenePlayer.Instance.ReleaseScheduler();
                    Effect.Api.DestroyEffectLayer(Effect.Constants.EffectLayer.Cinema);
                    _status = Status.WaitRelease;
                    break;
                case Status.WaitRelease:
                    // Both the cinema controller GUI and the message GUI must report finished
                    // before the main part ends; until then Exec keeps returning true.
                    if (Gui.Api.IsCinemaControllerFinish<GuiCinemaControler>() && Gui.Api.IsCinemaMessageFinish<GuiCinemaMessage>())
                    {
                        _status = Status.End;
                        return false;
                    }
                    break;
            }

            return true;
        }
    }
}
