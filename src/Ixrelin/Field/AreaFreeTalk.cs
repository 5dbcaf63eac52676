/*
 * Plays ambient street-dialect scenes in the field, showing either outer players taken from server
 * data, up to two NPCs described by a state-change record, or nothing. AreaFreeTalkManager.Update
 * runs a per-frame state machine. End waits until the manager is started and the chosen type is
 * ready. Change sets up the camera and any NPCs, Exec drives the running mode, and EndWait tears
 * everything down before returning to End. SetEnd, SetOuterPlayers and DataViewType feed that
 * machine from outside, and each AreaFreeTalkNpc runs its own load, create, fade, remove and
 * unload sequence. Outer players live in a two-slot array: slot 0 is active, slot 1 is next, and
 * slot 1 moves down when slot 0 finishes.
 */
using System;
using System.Collections.Generic;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.Zone;
using Ixrelin.Loader;
using Ixrelin.Db;
using Ixrelin.App;
using Db = Ixrelin.Db;

namespace Ixrelin.Field
{
    /// <summary>
    /// 街方言：再生時の Npc オブジェクト。
    /// </summary>
    public class AreaFreeTalkNpc
    {
        /// <summary>
        /// 再生ステップ。
        /// </summary>
        public enum Step
        {
            None,               /// < 何もしない。
            LoadSpec,           /// < スペックファイルのロード。
            LoadSpecWait,       /// < スペックをロードした、ロード完了待ち。
            ShowWait,           /// < 表示待ち。
            CreateActor,        /// < アクター生成。
            CreateActorWait,    /// < アクター生成完了待ち。
            FadeIn,             /// < フェードイン開始。
            FadeInWait,         /// < フェードイン完了待ち。
            /// <summary>
            /// The NPC only reaches this step after its show timer has expired or an end request
            /// has arrived.
            /// </summary>
            EndRequestWait,     /// < 外部からの削除指示待ち。
            EndTimerWait,       /// < 削除指示後、タイマーが経過したのを待つ。
            FadeOut,            /// < フェードアウト開始。
            FadeOutWait,        /// < フェードアウト完了待ち。
            RemoveActor,        /// < アクター削除。
            RemoveActorWait,    /// < アクター削除完了待ち。
            UnloadSpec,         /// < スペックアンロード。
            UnloadSpecWait,     /// < アンロード完了待ち。
            /// <summary>
            /// Steps must run in this order because each one assumes the resource or actor created
            /// by an earlier step still exists.
            /// </summary>
            End,                /// < 完了。外部はこのステップの時に削除してもかまわない。
        }

        int _index = -1;                        /// < インデックス.
        int _routeIndex;                        /// < 最初の経路。
        int _friendIndex;                       /// < 代役用、何人目か。
        string _addCharaSpec = string.Empty;
        string _charaSpec = string.Empty;       /// < キャラのスペック。
        string _positionMarkerName = string.Empty;  /// < 位置情報の名前。
        /// <summary>
        /// Built in the constructor and used as the key to create, find and remove the actor, so it
        /// must not change while the NPC is alive.
        /// </summary>
        string _baseActorName = string.Empty;
        int _slot;                              /// < スロット。
        /// <summary>
        /// Holds the loader task returned by LoadCharaSpec and later by UnLoadCharaSpec; the
        /// matching wait step moves on once App.Api.IsExistTaskId no longer finds the task.
        /// </summary>
        uint _taskid;                           /// < ロードと解放で使うID。
        /// <summary>
        /// Set from outside through End. Steps read it to cut the sequence short: before loading
        /// the NPC falls back to None, after loading it goes to UnloadSpec, and during fade-in it
        /// jumps to FadeOut.
        /// </summary>
        bool _end;                              /// < 終了要求。
        Step _step;                             /// < ステップ。
        /// <summary>
        /// First counts down the showing time, from the resident value OuterPlayerIdleTime with a
        /// default of 5.0. It is then reused for the extra 3.5 wait before fade-out.
        /// </summary>
        PreciseTime _timer;                     /// < 見せ待ちとかでつかうやつ。
        /// <summary>
        /// Counts down the current fade; fade-in arms it with 1.0 and fade-out with 0.5.
        /// </summary>
        PreciseTime _fadeTimer;                 /// < フェード時間を見るやつ。

        /// <summary>
        /// インデックス.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// 初回に表示する経路。
        /// </summary>
        public int RouteIndex
        {
            get { return _routeIndex; }
        }

        /// <summary>
        /// 終了指示.
        /// </summary>
        public bool End
        {
            // This is only a request: the next Update reads it, and the NPC still passes through
            // fade-out, removal and unloading before IsEnd turns true.
            set { _end = value; }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AreaFreeTalkNpc(string charaSpec, string actorName, string positinMarkerName, string motionSequenceSituation)
        {
            _charaSpec = charaSpec;
            // For example, actor name MotionSequenceActor0 with situation Talk gives
            // MotionSequenceActor0@Talk.
            _baseActorName = actorName + "@" + motionSequenceSituation;
            _positionMarkerName = positinMarkerName;
        }

        /// <summary>
        /// 更新.
        /// </summary>
        public void Update(PreciseTime delta)
        {
            // Most calls advance by at most one step, so a full visit takes many frames. None
            // doubles as the idle state that IsEnd treats as finished.
            switch (_step)
            {
                case Step.None:
                    {
                        // While an end is requested the NPC stays in None, so an NPC ended before
                        // it starts never loads anything.
                        if (!_end)
                        {
                            _step = Step.LoadSpec;
                        }
                        break;
                    }
                case Step.LoadSpec:
                    {
                        if (_end)
                        {
                            _step = Step.None;
                            break;
                        }

                        // Starts loading the character spec; the returned task id is polled in
                        // LoadSpecWait.
                        _taskid = Ixrelin.Loader.Api.LoadCharaSpec(_charaSpec);

                        _step = Step.LoadSpecWait;
                        break;
                    }
                case Step.LoadSpecWait:
                    {
                        // The load is complete once its task id disappears. End is not checked
                        // here, so an end request is only honoured in ShowWait, after loading
                        // finishes.
                        if (!Ixrelin.App.Api.IsExistTaskId(_taskid))
                        {
                            _step = Step.ShowWait;
                        }
                        break;
                    }
                case Step.ShowWait:
                    {
                        // The spec is loaded from this point on, so an end request has to go
                        // through UnloadSpec instead of back to None.
                        if (_end)
                        {
                            _step = Step.UnloadSpec;
                            break;
                        }
                        _step = Step.CreateActor;
                        break;
                    }
                case Step.CreateActor:
                    {
                        if (_end)
                        {
                            _step = Step.UnloadSpec;
                            break;
                        }

                        // If the marker is missing, the step stays CreateActor and retries on
                        // every call until the marker is found or an end request sends it to
                        // unloading.
                        PositionMarkerManager.SRT srt = Api.FindPositionMarker(_positionMarkerName);
                        if (srt != null)
                        {
                            var basearg = new GameInstanceManager.CreateInstanceArg();
                            basearg.resource = _charaSpec;
                            // The app actor manager's create callback receives selfarg through
                            // callbacktag and builds the actor from these settings.
                            basearg.callback = AppManager._i.appActorManager.delegateCreateActor;

                            var selfarg = new delegateCreateActorArg();
                            selfarg.spec = _charaSpec;
                            selfarg.mode = ActorMode.ActorMode_FIELD;
                            selfarg.fieldType = FieldControllerType.FieldControllerType_MOTION_SEQUENCE;    //< 街方言の再生は、モーションシーケンスで再生する挙動にしておく。
                            selfarg.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
                            selfarg.battleType = BattleControllerType.BattleControllerType_NONE;
                            selfarg.pos = srt.position;
                            selfarg.alphaLayer = AlphaContainer.AlphaLayer.Application;
                            // The actor is created fully transparent on the Application alpha
                            // layer, so fade-in can raise it from 0.
                            selfarg.alpha = 0f;
                            selfarg.rot = srt.rot.eulerAngles;
                            basearg.callbacktag = selfarg;

                            // Queues creation under _baseActorName; the fade and removal steps
                            // look the actor up by this same name.
                            Ixrelin.App.Api.CreateCharaInstanceCommand(_baseActorName, basearg);

                            _step = Step.CreateActorWait;
                        }
                        break;
                    }
                case Step.CreateActorWait:
                    // This step does not poll whether creation has finished; it only arms the show
                    // timer. The fade steps tolerate a missing actor because FindAppActor may
                    // return null.
                    _timer = new PreciseTime(Api.GetResidentFloat("OuterPlayerIdleTime", 5.0f));
                    _step = Step.FadeIn;
                    break;
                case Step.FadeIn:
                    // The 1.0 matches the clamp and divisor of 1 used in FadeInWait, so the fade
                    // covers the full alpha range.
                    _fadeTimer = new PreciseTime(1.0f);
                    _step = Step.FadeInWait;
                    break;
                case Step.FadeInWait:
                    {
                        // An end request during fade-in skips the rest of the fade; FadeOut then
                        // restarts the fade timer no matter how far fade-in got.
                        if (_end)
                        {
                            _step = Step.FadeOut;
                            break;
                        }

                        _fadeTimer -= delta;

                        // Worked example: with 0.25 left, fadeAbsoluteT is 0.25 and progress
                        // becomes 0.75, so alpha climbs from 0 toward 1 as the timer runs down.
                        float fadeAbsoluteT = _fadeTimer.GetSecond();

                        if (fadeAbsoluteT > 1f)
                        {
                            fadeAbsoluteT = 1f;
                        }
                        if (fadeAbsoluteT < 0f)
                        {
                            // On the call where the timer passes zero, alpha is written as exactly
                            // 1 and the NPC moves on to waiting.
                            fadeAbsoluteT = 0f;
                            _step = Step.EndRequestWait;
                        }

                        float progress = fadeAbsoluteT;
                        // Divides by the fade length, which is 1 here, so the value is already the
                        // remaining fraction.
                        progress /= 1f;
                        progress = 1f - progress;	// フェードインだから反転する。
                        AppActor appActor = Ixrelin.App.Api.FindAppActor(_baseActorName);
                        if (appActor != null)
                        {
                            // Only the first actor of the app actor is faded, and only if it is a
                            // MotionSequenceActor; otherwise the step still advances on time with
                            // no visible change.
                            var motionSequenceActor = appActor.actors[0] as MotionSequenceActor;
                            if (motionSequenceActor != null)
                            {
                                var chara = motionSequenceActor.Chara;
                                chara.alphaContainer.SetBlendAlpha(AlphaContainer.AlphaLayer.Application, progress, new PreciseTime(1f));
                            }
                        }
                        break;
                    }
                case Step.EndRequestWait:
                    {
                        _timer -= delta;
                        // Moves on when the show timer armed in CreateActorWait runs out or an end
                        // request arrives. Either way _timer is reset to 3.5, and only
                        // EndTimerWait uses that value.
                        if (_timer.Get() < 0L || _end)
                        {
                            _timer = new PreciseTime(3.5f);
                            if (_end)
                            {
                                // With an end request the extra wait is skipped and fade-out
                                // begins at once.
                                _step = Step.FadeOut;
                            }
                            else
                            {
                                _step = Step.EndTimerWait;
                            }
                        }
                        break;
                    }
                case Step.EndTimerWait:
                    {
                        _timer -= delta;
                        // Without any end request the NPC still fades out and unloads after this
                        // wait, so each NPC plays its visit once and then stops at End.
                        if (_timer.Get() < 0L)
                        {
                            _step = Step.FadeOut;
                        }
                        break;
                    }
                case Step.FadeOut:
                    // Fade-out is shorter than fade-in. Progress here is the remaining time
                    // itself, not inverted, so alpha falls toward 0 as the timer runs down.
                    _fadeTimer = new PreciseTime(0.5f);
                    _step = Step.FadeOutWait;
                    break;
                case Step.FadeOutWait:
                    {
                        _fadeTimer -= delta;

                        float fadeAbsoluteT = _fadeTimer.GetSecond();

                        if (fadeAbsoluteT > 1f)
                        {
                            fadeAbsoluteT = 1f;
                        }
                        if (fadeAbsoluteT < 0f)
                        {
                            // Once the timer passes zero, alpha is written as 0 and removal starts
                            // on the next call.
                            _step = Step.RemoveActor;
                            fadeAbsoluteT = 0f;
                        }

                        float progress = fadeAbsoluteT;
                        progress /= 1f;
                        AppActor appActor = Ixrelin.App.Api.FindAppActor(_baseActorName);
                        if (appActor != null)
                        {
                            var motionSequenceActor = appActor.actors[0] as MotionSequenceActor;
                            if (motionSequenceActor != null)
                            {
                                var chara = motionSequenceActor.Chara;
                                chara.alphaContainer.SetBlendAlpha(AlphaContainer.AlphaLayer.Application, progress, new PreciseTime(0L));
                            }
                        }
                        break;
                    }
                case Step.RemoveActor:
                    {
                        var basearg = new GameInstanceManager.RemoveInstanceArg();
                        // Removal goes through the app actor manager's remove callback with no
                        // tag; the actor is identified only by _baseActorName.
                        basearg.callback = AppManager._i.appActorManager.delegateRemoveActor;
                        basearg.callbacktag = null;

                        Ixrelin.App.Api.RemoveCharaInstanceCommand(_baseActorName, basearg);

                        _step = Step.RemoveActorWait;
                        break;
                    }
                case Step.RemoveActorWait:
                    {
                        // Removal is not polled; unloading starts on the next call.
                        _step = Step.UnloadSpec;
                        break;
                    }
                case Step.UnloadSpec:
                    {
                        // Reuses _taskid for the unload task. The load task has already finished
                        // here, because every path into UnloadSpec passes LoadSpecWait first.
                        _taskid = Ixrelin.Loader.Api.UnLoadCharaSpec(_charaSpec);

                        _step = Step.UnloadSpecWait;
                        break;
                    }
                case Step.UnloadSpecWait:
                    {
                        if (!Ixrelin.App.Api.IsExistTaskId(_taskid))
                        {
                            _step = Step.End;
                        }
                        break;
                    }
                case Step.End:
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// 終わってるかどうか。
        /// </summary>
        /// <returns></returns>
        public bool IsEnd()
        {
            // None also counts as finished, which covers an NPC that has not started yet or was
            // ended before loading. After a call moves it to LoadSpec, it reports unfinished until
            // End.
            return _step == Step.End || _step == Step.None;
        }

        /// <summary>
        /// 現在のステップ。
        /// </summary>
        /// <returns></returns>
        public Step GetStep()
        {
            return _step;
        }

    };

    /// <summary>
    /// 街方言マネージャ。
    /// </summary>
    public class AreaFreeTalkManager
    {
        /// <summary>
        /// ステップ。
        /// </summary>
        public enum Step
        {
            End,    /// < 完了状態。
            Change, /// < モード変更。
            Exec,   /// < 実行中。
            EndWait,/// < 終了準備待ち。
        }

        /// <summary>
        /// 表示タイプ。
        /// </summary>
        public enum ViewType
        {
            OuterPlayer,    // < アウタープレイヤー
            Nothing,        // < 何も無し。
            Npc,            // < NPC
        }

        /// <summary>
        /// 自分視点だよ識別。
        /// </summary>
        public bool ViewTypeOuterPlayerViewMy
        {
            get { return _viewTypeOuterPlayerViewMy; }
            set { _viewTypeOuterPlayerViewMy = value; }
        }

        /// <summary>
        /// 冒険者の街方言が有効かどうか。
        /// </summary>
        public bool EnableOuterPlayer
        {
            // Reads the requested type, not the type currently running in Exec.
            get { return _dataViewType == ViewType.OuterPlayer; }
        }
        
        /// <summary>
        /// データとして見せるタイプ。
        /// </summary>
        public ViewType DataViewType
        {
            // Setting a different type while running makes Exec switch to EndWait; the new type is
            // taken up again from the End step.
            set { _dataViewType = value; }
        }

        /// <summary>
        /// 現在表示しているインデックス。
        /// </summary>
        public int ActiveIndex
        {
            get
            {
                // Returns the Index of the player GetPlayer considers active, or -1 when there is
                // none.
                OuterPlayer activeOuterPlayer = null;
                OuterPlayer nextOuterPlayer = null;
                OuterPlayer depopOuterPlayer = null;

                GetPlayer(out activeOuterPlayer, out nextOuterPlayer, out depopOuterPlayer);
                int index = -1;
                if (activeOuterPlayer != null)
                {
                    index = activeOuterPlayer.Index;
                }
                return index;
            }
        }

        #region Private Members.

        /// <summary>
        /// Begins at End, so nothing happens until SetEnd(false) has been called and the start
        /// conditions hold.
        /// </summary>
        Step _step;                                             //< ステップ
        /// <summary>
        /// The type Change actually set up; Exec compares it against _dataViewType to detect a
        /// requested switch.
        /// </summary>
        ViewType _currentViewType = ViewType.Nothing;           //< 現在のタイプ。
        ViewType _dataViewType = ViewType.Nothing;              //< データ上のタイプ。
        bool _viewTypeOuterPlayerViewMy;                        //< 自分視点のやつー。
        /// <summary>
        /// Looked up in End for Npc mode and read in Change for the camera situation and the NPC
        /// definitions.
        /// </summary>
        RecordSheet21.Record _elemCurrentStateChange;           //< 現在のGadgetが持つStateChangeDataSheetの情報。
        /// <summary>
        /// Self-view countdown, loaded from the camera controller's total time in
        /// _SetupOuterPlayer.
        /// </summary>
        PreciseTime _viewTimer;                                 //< 自分視点入れる時間。
        int _fixRouteIndex = -1;        // < 変な変数だけど、アウタープレイヤーの最初の登場場所で使います。ユーザー設定を途中で見たときに変になるのを直すためのワークです。
        int _currentRouteIndex = -1;    // < 現在表示している経路番号だぜー。
        /// <summary>
        /// Next server entry to spawn. It advances and wraps after each spawn and is reset to 0 by
        /// SetEnd(true).
        /// </summary>
        int _currentIndex;                                      //< サーバーから渡されてきたアウタープレイヤーデータのインデックス。
        /// <summary>
        /// Starts true, so the manager is idle until told otherwise.
        /// </summary>
        bool _end = true;                                       //< 終了したかどうか
        /// <summary>
        /// Alternates between 0 and 1 for each spawned outer player.
        /// </summary>
        int _slot;
        Ixrelin.Db.DbManager.OuterPlayer[] _serverOuterPlayers;   // < サーバーから受け取ってるアウタープレイヤーデータ。
        /// <summary>
        /// Null outside Npc mode; built in Change and set back to null in EndWait once every NPC
        /// has finished.
        /// </summary>
        AreaFreeTalkNpc[] _npcs;

        /// <summary>
        /// Slot 0 holds the active player and slot 1 the next one. When slot 0 finishes, slot 1 is
        /// moved down so that this order holds.
        /// </summary>
        OuterPlayer[] _fieldOuterPlayers = new OuterPlayer[2];     // < フィールド上に配置しているアウタープレイヤー。
        /// <summary>
        /// Info-window entry remembered while the window is still showing; reset to -1 once it has
        /// been used.
        /// </summary>
        int _guiPlayerIndex = -1;   //< プレイヤー情報画面に出てる人。
        #endregion


        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AreaFreeTalkManager()
        {
        }

        /// <summary>
        /// A single static list reused by _GetRouteIndexes, so its contents are only valid until
        /// the next call, and every manager instance shares it.
        /// </summary>
        static List<int> s_routeIndexes = new List<int>();

        /// <summary>
        /// デバッグ用の文字列リスト。デバッグ表示しやすいやつ。
        /// </summary>
        public string[] GetDebugStringList()
        {
            // Produces one "name/value" line each for the step, view types and indexes, then one
            // for each occupied outer-player slot and one for each NPC's step and end state.
            var stringList = new List<string>();

            stringList.Add("Step/" + _step.ToString());
            stringList.Add("_currentViewType/" + _currentViewType.ToString());
            stringList.Add("_dataViewType/" + _dataViewType.ToString());
            stringList.Add("_currentIndex/" + _currentIndex.ToString());
            // Reading ActiveIndex calls GetPlayer, which only reads the slots.
            stringList.Add("ActiveIndex/" + ActiveIndex.ToString());

            for (int i = 0; i < _fieldOuterPlayers.Length; ++i)
            {
                if (_fieldOuterPlayers[i] != null)
                {
                    stringList.Add("slot" + i.ToString() + "/" + _fieldOuterPlayers[i].GetDebugString());
                }
            }

            if (_npcs != null)
            {
                for (int i = 0; i < _npcs.Length; ++i)
                {
                    if (_npcs[i] != null)
                    {
                        stringList.Add("index" + i.ToString() + "/Step" + _npcs[i].GetStep().ToString() + "/End:" + _npcs[i].IsEnd().ToString());
                    }
                }
            }
            return stringList.ToArray();
        }

        /// <summary>
        /// 終了セット。
        /// </summary>
        public void SetEnd(bool b)
        {
            _end = b;
            if (_end)
            {
                // Ending also rewinds the outer-player cycle, so the next run starts with the
                // first server entry.
                _currentIndex = 0;
            }
        }

        /// <summary>
        /// サーバーからの情報をセットする。
        /// </summary>
        /// <param name="players"></param>
        public void SetOuterPlayers(Ixrelin.Db.DbManager.OuterPlayer[] players)
        {
            _serverOuterPlayers = players;
            // Keeps _currentIndex inside the new array: for example, index 4 with a new array of 3
            // entries goes back to 0. A null array leaves the index alone; Exec checks for null
            // before indexing.
            if (players != null && _currentIndex >= players.Length)
            {
                _currentIndex = 0;
            }
        }

        /// <summary>
        /// 終わってるかどうか。
        /// </summary>
        /// <returns></returns>
        public bool IsEnd()
        {
            // Counts as finished only when both outer-player slots are empty and no NPC array
            // exists; the step is not consulted.
            return _fieldOuterPlayers[0] == null && _fieldOuterPlayers[1] == null && _npcs == null;
        }
        /// <summary>
        /// 使用可能な経路のインデックスをリストにして返す。
        /// </summary>
        static List<int> _GetRouteIndexes()
        {
            // Clears and refills the shared static list, so callers must not hold on to the result
            // across calls.
            var list = s_routeIndexes;
            list.Clear();
            // Only route numbers 0 and 1 are probed.
            for (int i = 0; i < 2; ++i)
            {
                string index = i.ToString();

                // Marker names are a prefix followed by the route number; for example, route 1
                // looks up MoveStartOuterPlayer1, MoveIdleOuterPlayer1 and MoveEndOuterPlayer1.
                PositionMarkerManager.SRT SrtStart = Api.FindPositionMarker("MoveStartOuterPlayer" + index);
                PositionMarkerManager.SRT SrtIdle = Api.FindPositionMarker("MoveIdleOuterPlayer" + index);
                PositionMarkerManager.SRT SrtEnd = Api.FindPositionMarker("MoveEndOuterPlayer" + index);

                // 最低限 スタートとアイドルの位置が無いと、なんかバグのもとなので、どっちか無ければ使用不可に。
                if (SrtStart != null && SrtIdle != null)
                {
                    list.Add(i);
                }
            }

            return list;
        }

        /// <summary>
        /// アクティブなプレイヤー、次に登場するプレイヤー、削除中プレイヤーをとる。
        /// </summary>
        public void GetPlayer(out OuterPlayer activePlayer, out OuterPlayer nextPlayer, out OuterPlayer depopPlayer)
        {
            // Both outputs start as null, so callers get null for any role no slot fills.
            depopPlayer = null;
            activePlayer = null;

            if (_fieldOuterPlayers[0] != null)
            {
                // Slot 0 is active unless it is depopping. In that case it is returned as depop
                // and slot 1 becomes active.
                if (!_fieldOuterPlayers[0].IsDepop())
                {
                    activePlayer = _fieldOuterPlayers[0];
                }
                else
                {
                    depopPlayer = _fieldOuterPlayers[0];
                    activePlayer = _fieldOuterPlayers[1];
                }
            }
            // Next is always slot 1, so while slot 0 is depopping the same object is returned as
            // both active and next. If slot 0 is empty, active stays null.
            nextPlayer = _fieldOuterPlayers[1];
        }

        /// <summary>
        /// アウタープレイヤーのセットアップ。
        /// </summary>
        void _SetupOuterPlayer()
        {

            // プレイヤーを待機させる。
            var actor = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());
            if (actor != null)
            {
                // Ends the player actor's relax state before the camera switches to the player's
                // own view.
                FieldPlayerActor fp = actor.actors[0] as FieldPlayerActor;
                fp.OnOuterPlayerRelaxEnd();
            }

            // Switches the camera to the self-view sequence, and that sequence's total time
            // becomes the self-view duration.
            FieldManager.Instance.fieldCameraController.SetupOuterViweMy();
            _viewTimer = FieldManager.Instance.fieldCameraController.GetTotalTime();
            _viewTypeOuterPlayerViewMy = true;

            // Without this check, a zero duration would make Exec's countdown expire at once and
            // rerun this setup on every frame.
            if (_viewTimer.Get() <= 0L)
            {
                _viewTypeOuterPlayerViewMy = false; // 視点入れる時間がマイナスになるのはおかしいので。
            }
        }

        /// <summary>
        /// 自分を見始めたときの更新。
        /// </summary>
        void _UpdateViewMy(bool triggerRelax)
        {
            var actor = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());
            if (actor != null)
            {
                // Relax is triggered only when requested and while no action sequence is playing.
                // With false, this method only looks up the player actor.
                if ((triggerRelax) && (FieldManager.Instance.PlayActionSequenceStep == FieldManager.PLAY_ACTIONSEQUENCE_STEP.NONE))
                {
                    FieldPlayerActor fp = actor.actors[0] as FieldPlayerActor;
                    fp.OnOuterPlayerRelax();
                }
            }
        }

        /// <summary>
        /// 更新。
        /// </summary>
        /// <param name="delta"></param>
        public void Update(PreciseTime delta)
        {
            // Each call handles a single manager step and then updates all live players and NPCs
            // at the bottom, except when Exec returns early.
            switch (_step)
            {
                case Step.End:
                    {
                        // The manager never starts while ended, during a direct foothold, in co-op
                        // or in trial mode. These checks are made only here, so they do not stop a
                        // mode that is already running.
                        if (!_end && !Api.IsFieldFootHoldDirect() && !Api.IsCoop() && !Ixrelin.App.Api.IsTrialMode())
                        {
                            bool ready = false;
                            switch (_dataViewType)
                            {
                                case ViewType.OuterPlayer:
                                    {
                                        // Outer-player mode needs at least one server entry.
                                        if (_serverOuterPlayers != null && _serverOuterPlayers.Length > 0)
                                        {
                                            ready = true;
                                        }
                                        break;
                                    }
                                case ViewType.Npc:
                                    {
                                        string gadgetName = Api.GetCurrentGadgetName();
                                        string stateChangeName = Api.GetStateChangeName(gadgetName);
                                        // Npc mode needs a state-change record, found through the
                                        // state change name of the current gadget; the record is
                                        // kept for Change.
                                        _elemCurrentStateChange = RecordSheet21.Find(stateChangeName);
                                        if (_elemCurrentStateChange != null)
                                        {
                                            ready = true;
                                        }
                                        break;
                                    }
                                case ViewType.Nothing:
                                default:
                                    {
                                        // Nothing is always ready, so the machine still passes
                                        // through Change and Exec with no actors.
                                        ready = true;
                                        break;
                                    }
                            }

                            if (ready)
                            {
                                _step = Step.Change;
                            }

                        }
                        break;
                    }
                case Step.Change:
                    {
                        switch (_dataViewType)
                        {
                            case ViewType.OuterPlayer:
                                {
                                    // Outer-player mode starts with the camera on the player's own
                                    // view.
                                    _SetupOuterPlayer();
                                    break;
                                }
                            case ViewType.Npc: // ギャラリー的にはカメラは街方言にした方が良い
                                {
                                    // The camera situation is a record text parsed as an integer,
                                    // and a second text replaces it in ecology mode; int.Parse
                                    // throws if the text is not a number.
                                    var sitType = (CameraSequence.SituationType)int.Parse(_elemCurrentStateChange.GetText122());
                                    if (Db.Api.IsEcology())
                                    {
                                        sitType = (CameraSequence.SituationType)int.Parse(_elemCurrentStateChange.GetText123());
                                    }
                                    FieldManager.Instance.fieldCameraController.SetupMainCamera(sitType);

                                    // 生成する、シング生成する。
                                    var list = new List<AreaFreeTalkNpc>();
                                    // The record holds two NPC definitions in paired columns. An
                                    // entry with an empty chara spec is skipped, so _npcs ends up
                                    // with zero, one or two NPCs.
                                    var charaSpecArray = new string[] { _elemCurrentStateChange.GetText124(), _elemCurrentStateChange.GetText127() };
                                    var baseActorNameArray = new string[] { _elemCurrentStateChange.GetText125(), _elemCurrentStateChange.GetText128() };
                                    var motionSequenceSituationArray = new string[] { _elemCurrentStateChange.GetText126(), _elemCurrentStateChange.GetText129()};
                                    for (int i = 0; i < charaSpecArray.Length; ++i)
                                    {
                                        if (!string.IsNullOrEmpty(charaSpecArray[i]))
                                        {
                                            // Actor names follow the entry's position in the
                                            // record, so the second entry is always
                                            // MotionSequenceActor1 even when the first is skipped,
                                            // and the two never share a name.
                                            list.Add(new AreaFreeTalkNpc(charaSpecArray[i], "MotionSequenceActor" + (i).ToString(), baseActorNameArray[i], motionSequenceSituationArray[i]));
                                        }
                                    }

                                    // An empty array is still non-null for IsEnd; EndWait clears
                                    // it.
                                    _npcs = list.ToArray();
                                    
                                    break;
                                }
                            case ViewType.Nothing:
                            default:
                                {
                                    break;
                                }
                        }
                        // Recording the type in effect lets Exec detect a later change to
                        // _dataViewType.
                        _currentViewType = _dataViewType;
                        _step = Step.Exec;
                        break;
                    }
                case Step.Exec:
                    {
                        switch (_currentViewType)
                        {
                            case ViewType.OuterPlayer:
                                {

                                    OuterPlayer active = null;
                                    OuterPlayer next = null;
                                    OuterPlayer depop;
                                    GetPlayer(out active, out next, out depop);

                                    // 情報ウィンドウに表示されるまでは、スキップをする。
                                    if (!Ixrelin.Gui.Api.IsOuterPlayerInfoFinish())
                                    {
                                        if (active != null)
                                        {
                                            active.SkipReserve = true;
                                        }
                                        if (_fixRouteIndex < 0)
                                        {
                                            // Fixes the next appearance to the route other than
                                            // the current one: current route 0 gives 1, and the
                                            // initial -1 gives 0.
                                            _fixRouteIndex = (_currentRouteIndex + 1) % 2;
                                        }
                                    }

                                    // Without server data this returns from Update itself. That
                                    // skips the end check and the per-actor updates at the bottom
                                    // for this call, so SetEnd alone cannot leave Exec until data
                                    // arrives.
                                    if (_serverOuterPlayers == null || (_serverOuterPlayers != null && _serverOuterPlayers.Length <= 0))
                                    {
                                        // 登録無いんで処理抜けます。
                                        return;
                                    }

                                    // While the self view is on, the player is kept relaxing, and
                                    // the countdown only runs while no zone action is current.
                                    if (_viewTypeOuterPlayerViewMy)
                                    {
                                        _UpdateViewMy(true);
                                        if (Ixrelin.Zone.Api.GetCurrentAction() == null)
                                        {
                                            _viewTimer -= delta;
                                            if ((_viewTimer.Get() <= 0L && !Db.Api.IsEcology()) || ((!Ixrelin.Gui.Api.IsOuterPlayerInfoFinish()) && EnableOuterPlayer))   // 情報ウィンドウが表示されないうちは、現われないようにしとく。
                                            {
                                                // Restarting setup reloads the countdown and keeps
                                                // the self view on.
                                                _SetupOuterPlayer();
                                            }
                                        }
                                    }
                                    else 
                                    {
                                        // Spawning and routing happen only while Api.IsUserEnable
                                        // is true.
                                        if (Api.IsUserEnable())
                                        {

                                            // 情報ウィンドウに対して表示が終わったら、次のやつに入れ替えるために、スキップを入れる。
                                            if (!Ixrelin.Gui.Api.IsOuterPlayerInfoFinish())
                                            {
                                                // 情報ウィンドウが表示されない間は切り替えを行わない。
                                                // 情報ウィンドウが一個抜かされて表示されているのを回避する。
                                                var gui = GuiManager.Instance.GetProduct<GuiOuterPlayerInfo>();
                                                // Remembers which server entry the info window is
                                                // showing.
                                                _guiPlayerIndex = gui.Index;
                                            }
                                            else
                                            {
                                                // When the window finishes after the last server
                                                // entry, the self view restarts, so each full pass
                                                // through the list ends with the player's own view.
                                                if (_guiPlayerIndex == _serverOuterPlayers.Length - 1)
                                                {
                                                    _SetupOuterPlayer();
                                                }
                                                _guiPlayerIndex = -1;
                                            }

                                            var routeIndexes = _GetRouteIndexes();  // 現在使える経路のリスト。
                                            // With no usable route, nobody is shown or spawned on
                                            // this call.
                                            if (routeIndexes.Count > 0)
                                            {

                                                if (active != null && !active.IsShow())
                                                {
                                                    // 表示されていない（表示されるときの位置に居ない場合）はなんか入れたい。
                                                    // 最初　および　表示待ちに時間がかかるとか、表示余裕時間よりいなくなるとか、なんか他の理由で、表示位置に来たいすることがありえるので。

                                                    int routeIndex = _fixRouteIndex;
                                                    if (routeIndex < 0)
                                                    {
                                                        // Without a fixed route, a usable one is chosen at
                                                        // random: with routes {0, 1} and a random value of
                                                        // 7, 7 % 2 = 1 selects route 1.
                                                        routeIndex = routeIndexes[(int)(Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % routeIndexes.Count)];
                                                    }
                                                    active.Show(routeIndex);
                                                    _currentRouteIndex = routeIndex;

                                                    _fixRouteIndex = -1;    // 情報取れるようになるまで二人以上ポップしていると同経路にポップしているので、最初だけ違う箇所にするために初期化まで数が必要。
                                                    _viewTypeOuterPlayerViewMy = false; // 後ろのを表示したら解除。
                                                }

                                                for (int i = 0; i < _fieldOuterPlayers.Length; ++i)
                                                {
                                                    // 空いてたら生成。
                                                    // 終わってたら空けとく。

                                                    if (_fieldOuterPlayers[i] != null && _fieldOuterPlayers[i].IsEnd())
                                                    {
                                                        // A finished player frees its slot. If that was slot
                                                        // 0, slot 1 moves down so the waiting player becomes
                                                        // active, and the freed slot 1 is filled later in
                                                        // the same loop.
                                                        _fieldOuterPlayers[i] = null;
                                                        if (i == 0)
                                                        {
                                                            _fieldOuterPlayers[0] = _fieldOuterPlayers[1];
                                                            _fieldOuterPlayers[1] = null;
                                                        }
                                                    }

                                                    if (_fieldOuterPlayers[i] == null && _serverOuterPlayers != null)
                                                    {
                                                        // Only spawns while the requested type is still
                                                        // OuterPlayer, so no new player appears once a
                                                        // switch has been requested.
                                                        if (EnableOuterPlayer)
                                                        {
                                                            // _currentIndex always stays below
                                                            // _serverOuterPlayers.Length because it wraps below,
                                                            // and SetOuterPlayers resets it when a shorter array
                                                            // arrives.
                                                            Ixrelin.Db.DbManager.OuterPlayer serverOuterPlayer = _serverOuterPlayers[_currentIndex];
                                                            // The job card name from the current deck must exist
                                                            // in RecordSheet9. Otherwise nothing spawns and
                                                            // _currentIndex does not advance, so the same entry
                                                            // is tried again on the next call.
                                                            var jobCard = RecordSheet9.Find(serverOuterPlayer.decks[serverOuterPlayer.currentDeck].jobCard.cardName);
                                                            if (jobCard != null)
                                                            {
                                                                if (routeIndexes.Count > 0)
                                                                {

                                                                    var eqpc = Db.Api.GetEquipmentDatasheetElem(Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, jobCard.GetId());

                                                                    // 代役順
                                                                    uint friendIndex = Ixrelin.Common.Random.GetInstance().GetUnsignedInteger()%3;
                                                                    string friendString = "_friend" + (friendIndex+1).ToString("D2");

                                                                    // For example, entry 3 gives the route prefix
                                                                    // OuterPlayer3@.
                                                                    string route = "OuterPlayer" + _currentIndex.ToString() + "@";
                                                                    _fieldOuterPlayers[i] = new OuterPlayer(serverOuterPlayer, route, _currentIndex, (int)friendIndex, _slot, friendString);
                                                                    _slot++;
                                                                    // Masking with 1 makes _slot alternate 0, 1, 0, and
                                                                    // so on.
                                                                    _slot &= 1;
                                                                    ++_currentIndex;
                                                                    if (_currentIndex >= _serverOuterPlayers.Length)
                                                                    {
                                                                        // Wrapping cycles through the server list: with 3
                                                                        // entries, the index runs 0, 1, 2, 0.
                                                                        _currentIndex = 0;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                    }
                                                }

                                            }
                                        }
                                    }
                                    break;
                                }
                            case ViewType.Nothing:
                            default:
                                {
                                    // Nothing mode has no logic of its own here.
                                    _UpdateViewMy(false);
                                    break;
                                }
                            case ViewType.Npc:
                                {
                                    // NPCs are not driven here; they advance in the loop at the
                                    // end of Update.
                                    _UpdateViewMy(false);
                                    break;
                                }
                        }

                        // タイプが変った時と、終了指示を受け取ったら終了待ちに入る。
                        if (_currentViewType != _dataViewType || _end)
                        {
                            // The camera is switched to the finish situation as soon as teardown
                            // begins, before the actors have left.
                            FieldManager.Instance.fieldCameraController.SetupMainCamera(CameraSequence.SituationType.FinishAreaFreeTalk);
                            _step = Step.EndWait;
                        }
                        break;
                    }
                case Step.EndWait:
                    {
                        switch (_currentViewType)
                        {
                            case ViewType.OuterPlayer:
                                {
                                    bool exist = false;
                                    for (int i = 0; i < _fieldOuterPlayers.Length; ++i)
                                    {
                                        if (_fieldOuterPlayers[i] != null)
                                        {
                                            exist = true;
                                            // Every remaining player is told to end and is updated
                                            // here as well as in the loop at the end of Update, so
                                            // during teardown each player advances twice per call.
                                            _fieldOuterPlayers[i].End = true;
                                            _fieldOuterPlayers[i].Update(delta);
                                            if (_fieldOuterPlayers[i].IsEnd())
                                            {
                                                _fieldOuterPlayers[i] = null;
                                                if (i == 0)
                                                {
                                                    // After this move the i = 1 pass finds slot 1 empty,
                                                    // so a moved player is not updated again here until
                                                    // the next call.
                                                    _fieldOuterPlayers[0] = _fieldOuterPlayers[1];
                                                    _fieldOuterPlayers[1] = null;
                                                }
                                            }
                                        }
                                    }

                                    // The manager returns to End only on a call that starts with
                                    // no players left.
                                    if (!exist)
                                    {
                                        _step = Step.End;
                                    }
                                    break;
                                }
                            case ViewType.Nothing:
                            default:
                                {
                                    _step = Step.End;
                                    break;
                                }
                            case ViewType.Npc:
                                {
                                    if (_npcs != null)
                                    {
                                        bool exist = false;
                                        for (int i = 0; i < _npcs.Length; ++i)
                                        {
                                            if (_npcs[i] != null)
                                            {
                                                exist = true;
                                                // NPCs are told to end only when the whole manager
                                                // is ending. On a plain type change they finish
                                                // their own sequence, which ends after the show
                                                // timer and the extra wait.
                                                if (_end)
                                                {
                                                    _npcs[i].End = true;
                                                }
                                                _npcs[i].Update(delta);
                                                if (_npcs[i].IsEnd())
                                                {
                                                    _npcs[i] = null;
                                                }
                                            }
                                        }

                                        if (!exist)
                                        {
                                            // The array is dropped, and End reached, on the call
                                            // after the last NPC was cleared.
                                            _npcs = null;
                                            _step = Step.End;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }
            // 分けだめになるけど、アクションなんかをいじる可能性があるので、１つにまとめない。
            for(int i= 0;i < _fieldOuterPlayers.Length;++i)
			{
                // These updates run on every call in every step, including EndWait, where the same
                // objects were already updated above.
                if (_fieldOuterPlayers[i] != null)
                {
                    _fieldOuterPlayers[i].Update(delta);
                }
            }

            // NPCs created in Change first start loading here, because Exec does not update them.
            if (_npcs != null)
            {
                for (int i = 0; i < _npcs.Length; ++i)
                {
                    if (_npcs[i] != null)
                    {
                        _npcs[i].Update(delta);
                    }
                }
            }
        }
    }

}
