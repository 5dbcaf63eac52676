/*
 * Wraps one action, named by an action key and a target id, and answers questions about it by
 * looking the key up in RecordSheet15 on each call rather than keeping the record. The record's
 * level value is cast to Type to class the action as a battle, talk event or other sequence. Its
 * star value is cast to ActionEndFadeType, and the colour, layer and duration of the end-of-action
 * fade are all derived from that one value. Movement values set by callers (ratios, delta time,
 * icon position mode, gadget) are only stored here, and the gadget together with the action key
 * resolves a mapset through Api.GetGadgetMapset.
 */
using System;

using Ixrelin.Common;
using Ixrelin.Debug;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Battle;

namespace Ixrelin.Field
{
    public class ActionInfo
    {
        public enum ExitType
        {
            Success = 0,
            Failure = 1
        }

        /// <summary>
        /// Decides where the player icon goes during a move; the field default is MoveEndGadgetTop,
        /// not the zero value Path, so a new ActionInfo does not start at Path.
        /// </summary>
        public enum PlayerIconMovePositionType
        {
            Path = 0,
            MoveEndGadgetTop = 1,
        }

        /// <summary>
        /// _action is the key handed to RecordSheet15.Find, so every record-based query on this
        /// object depends on it.
        /// </summary>
        private string _action;
        private string _targetId;
        private int _step;
        private bool _end;
        /// <summary>
        /// Starts empty rather than null, so Mapset returns an empty string without any lookup
        /// until a gadget is assigned.
        /// </summary>
        private string _gadget = string.Empty;
        private float _moveEndRatio;
        private float _moveStartRatio;
        private float _deltaTime;

        private ExitType _type;
        private PlayerIconMovePositionType _playerIconMovePositionType = PlayerIconMovePositionType.MoveEndGadgetTop;

        /// <summary>
        /// The target id comes first and the action key second; swapping them would make every
        /// record lookup search with the target id.
        /// </summary>
        public ActionInfo(string targetId, string action)
        {
            _targetId=targetId;
            _action=action;
            _step=0;
            _end=false;
        }

        /// <summary>
        /// Returns false when the action key has no record; otherwise true only for the three
        /// battle sequence types, so the plain Battle (2) and VirtualBattle (4) levels and
        /// Sequence_IgnoreBattle (1040) do not count as battles here.
        /// </summary>
        public bool IsBattle()
        {
            if (GetElementAction() == null)
            {
                return false;
            }
            var type = (ActionInfo.Type)GetElementAction().GetLevel();

            return type == Type.Sequence_Battle
                || type == Type.Sequence_BossBattle
                || type == Type.Sequence_ReplaceBattle;
        }

        /// <summary>
        /// True only for Sequence_TalkEvent (1004); the lower Event (5) and TalkEvent (6) levels do
        /// not count.
        /// </summary>
        public bool IsEvent()
        {
            var type = (ActionInfo.Type)GetElementAction().GetLevel();
            return type == Type.Sequence_TalkEvent;
        }

        public bool IsEnd()
        {
            return _end;
        }

        public enum ActionEndBgmFadeType
        {
            None = 0,
            FadeOutShort = 1,
            FadeOutNormal = 2,
            FadeOutLong = 3,
            Stop = 4,
            FadeOutLong2 = 5,
            FadeOutLong3 = 6,
            FadeOutLong4 = 7,
        }
        /// <summary>
        /// Cast from the action record's star value, so each number is fixed by data and
        /// renumbering changes what existing records mean. Each name combines a Black or White
        /// colour, a Full or 3D layer and a duration class, and the three getters below decode one
        /// part each. The Long2 to Long4 variants sit at 17 to 28, after the Moment values rather
        /// than next to their groups, so numeric ranges cannot stand in for the explicit case
        /// lists.
        /// </summary>
        public enum ActionEndFadeType
        {
            None = 0,
            BlackFadeInFullShort = 1,
            BlackFadeInFullNormal = 2,
            BlackFadeInFullLong = 3,
            BlackFadeIn3DShort = 4,
            BlackFadeIn3DNormal = 5,
            BlackFadeIn3DLong = 6,
            BlackFadeInFullMoment = 7,
            BlackFadeIn3DMoment = 8,
            WhiteFadeInFullShort = 9,
            WhiteFadeInFullNormal = 10,
            WhiteFadeInFullLong = 11,
            WhiteFadeIn3DShort = 12,
            WhiteFadeIn3DNormal = 13,
            WhiteFadeIn3DLong = 14,
            WhiteFadeInFullMoment = 15,
            WhiteFadeIn3DMoment = 16,
            BlackFadeInFullLong2 = 17,
            BlackFadeInFullLong3 = 18,
            BlackFadeInFullLong4 = 19,
            BlackFadeIn3DLong2 = 20,
            BlackFadeIn3DLong3 = 21,
            BlackFadeIn3DLong4 = 22,
            WhiteFadeInFullLong2 = 23,
            WhiteFadeInFullLong3 = 24,
            WhiteFadeInFullLong4 = 25,
            WhiteFadeIn3DLong2 = 26,
            WhiteFadeIn3DLong3 = 27,
            WhiteFadeIn3DLong4 = 28,
        }
        /// <summary>
        /// Starts from white and switches to black for None and for every Black variant, so only
        /// the White variants and star values outside 0 to 28 give white. Example: star 5 is
        /// BlackFadeIn3DNormal and gives black; star 12 is WhiteFadeIn3DShort and keeps white.
        /// </summary>
        public Color GetActionEndFadeColor()
        {
            Color color = Color.white;
            switch ((ActionEndFadeType)GetElementAction().GetStars())
            {
                case ActionEndFadeType.None:
                case ActionEndFadeType.BlackFadeInFullShort:
                case ActionEndFadeType.BlackFadeInFullNormal:
                case ActionEndFadeType.BlackFadeInFullLong:
                case ActionEndFadeType.BlackFadeIn3DShort:
                case ActionEndFadeType.BlackFadeIn3DNormal:
                case ActionEndFadeType.BlackFadeIn3DLong:
                case ActionEndFadeType.BlackFadeInFullMoment:
                case ActionEndFadeType.BlackFadeIn3DMoment:
                case ActionEndFadeType.BlackFadeInFullLong2:
                case ActionEndFadeType.BlackFadeInFullLong3:
                case ActionEndFadeType.BlackFadeInFullLong4:
                case ActionEndFadeType.BlackFadeIn3DLong2:
                case ActionEndFadeType.BlackFadeIn3DLong3:
                case ActionEndFadeType.BlackFadeIn3DLong4:
                    color = Color.black;
                    break;
            }
            return color;
        }
        /// <summary>
        /// Picks the 3D layer for every variant with 3D in its name, whichever the colour; None,
        /// the Full variants and unknown values stay on the default layer. Example: star 20
        /// (BlackFadeIn3DLong2) gives FadeLayer_3D, while star 17 (BlackFadeInFullLong2) gives the
        /// default.
        /// </summary>
        public Ixrelin.Gui.FadeManager.FadeLayer GetActionEndFadeLayer()
        {
            Ixrelin.Gui.FadeManager.FadeLayer layer = Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default;
            switch ((ActionEndFadeType)GetElementAction().GetStars())
            {
                case ActionEndFadeType.BlackFadeIn3DShort:
                case ActionEndFadeType.BlackFadeIn3DNormal:
                case ActionEndFadeType.BlackFadeIn3DLong:
                case ActionEndFadeType.BlackFadeIn3DMoment:
                case ActionEndFadeType.WhiteFadeIn3DShort:
                case ActionEndFadeType.WhiteFadeIn3DNormal:
                case ActionEndFadeType.WhiteFadeIn3DLong:
                case ActionEndFadeType.WhiteFadeIn3DMoment:
                case ActionEndFadeType.BlackFadeIn3DLong2:
                case ActionEndFadeType.BlackFadeIn3DLong3:
                case ActionEndFadeType.BlackFadeIn3DLong4:
                case ActionEndFadeType.WhiteFadeIn3DLong2:
                case ActionEndFadeType.WhiteFadeIn3DLong3:
                case ActionEndFadeType.WhiteFadeIn3DLong4:
                    layer = Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_3D;
                    break;
            }

            return layer;
        }
        /// <summary>
        /// Reads a resident float setting named after the duration class, passing that class's own
        /// value as the second argument; the Long2 to Long4 reads pass 2.0, the same value Long
        /// passes. None and any value outside the enum keep 1.0 and read no setting at all.
        /// Example: star 2 (BlackFadeInFullNormal) reads FadeTimeNormal with 1.0 as the second
        /// argument.
        /// </summary>
        public float GetActionEndFadeTime()
        {
            float time = 1.0f;
            switch ((ActionEndFadeType)GetElementAction().GetStars())
            {
                case ActionEndFadeType.BlackFadeInFullShort:
                case ActionEndFadeType.BlackFadeIn3DShort:
                case ActionEndFadeType.WhiteFadeInFullShort:
                case ActionEndFadeType.WhiteFadeIn3DShort:
                    time = Api.GetResidentFloat("FadeTimeShort", 0.5f);
                    break;
                case ActionEndFadeType.BlackFadeInFullNormal:
                case ActionEndFadeType.BlackFadeIn3DNormal:
                case ActionEndFadeType.WhiteFadeInFullNormal:
                case ActionEndFadeType.WhiteFadeIn3DNormal:
                    time = Api.GetResidentFloat("FadeTimeNormal", 1.0f);
                    break;
                case ActionEndFadeType.BlackFadeInFullLong:
                case ActionEndFadeType.BlackFadeIn3DLong:
                case ActionEndFadeType.WhiteFadeInFullLong:
                case ActionEndFadeType.WhiteFadeIn3DLong:
                    time = Api.GetResidentFloat("FadeTimeLong", 2.0f);
                    break;
                case ActionEndFadeType.BlackFadeInFullLong2:
                case ActionEndFadeType.BlackFadeIn3DLong2:
                case ActionEndFadeType.WhiteFadeInFullLong2:
                case ActionEndFadeType.WhiteFadeIn3DLong2:
                    time = Api.GetResidentFloat("FadeTimeLong2", 2.0f);
                    break;
                case ActionEndFadeType.BlackFadeInFullLong3:
                case ActionEndFadeType.BlackFadeIn3DLong3:
                case ActionEndFadeType.WhiteFadeInFullLong3:
                case ActionEndFadeType.WhiteFadeIn3DLong3:
                    time = Api.GetResidentFloat("FadeTimeLong3", 2.0f);
                    break;
                case ActionEndFadeType.BlackFadeInFullLong4:
                case ActionEndFadeType.BlackFadeIn3DLong4:
                case ActionEndFadeType.WhiteFadeInFullLong4:
                case ActionEndFadeType.WhiteFadeIn3DLong4:
                    time = Api.GetResidentFloat("FadeTimeLong4", 2.0f);
                    break;
                case ActionEndFadeType.BlackFadeInFullMoment:
                case ActionEndFadeType.BlackFadeIn3DMoment:
                case ActionEndFadeType.WhiteFadeInFullMoment:
                case ActionEndFadeType.WhiteFadeIn3DMoment:
                    // Moment variants read no setting and return zero.
                    time = 0.0f;
                    break;
            }

            return time;
        }

        /// <summary>
        /// アクション開始時のフェードタイプ
        /// </summary>
        public enum ActionStartFadeType
        {
            /// <summary>
            /// Unlike the end-of-action enums, zero here is FadeOutShort and None is 3, so a zero
            /// value selects a short fade-out rather than no fade.
            /// </summary>
            FadeOutShort = 0,
            FadeOutNormal = 1,
            FadeOutLong = 2,
            None = 3,
            FadeOutLong2 = 4,
            FadeOutLong3 = 5,
            FadeOutLong4 = 6,
        }

        /// <summary>
        /// アクション開始時のカットシーンBGMタイプ
        /// </summary>
        public enum ActionStartCutSceneBgmType
        {
            Stop = 0,
            NotStop = 1,
        }

        /// <summary>
        /// アクション開始時のBGMフェードタイプ
        /// </summary>
        public enum ActionStartBgmFadeType
        {
            None = 0,
            FadeInShort = 1,
            FadeInNormal = 2,
            FadeInLong = 3,
            CrossFadeShort = 4,
            CrossFadeNormal = 5,
            CrossFadeLong = 6,
            PrevActionBgm = 7,
            FadeInLong2 = 8,
            FadeInLong3 = 9,
            FadeInLong4 = 10,
            CrossFadeLong2 = 11,
            CrossFadeLong3 = 12,
            CrossFadeLong4 = 13,
        }

        /// <summary>
        /// アクションタイプ
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Cast straight from the action record's level value, so these numbers are fixed by
            /// data; a level that no member names still casts to an unnamed Type and matches no
            /// case in the switches of this class.
            /// </summary>
            None = 0,
            Drop = 1,
            Battle = 2,
            Gil = 3,
            VirtualBattle = 4,
            Event = 5,
            TalkEvent = 6,
            PresentEvent = 7,
            Disclosure = 8,
            Move = 9,
            ReleaseLock = 10,
            EnemyPop = 11,

            // CoopArea
            Sequence_CoopChangeMapsetWrapper = 991,       // コープエリア：マップセット切り替えラッパー
            Sequence_CoopActionSequence = 992,            // コープエリア：アクションシーケンスラッパー

            Sequence_RequestVisible_Start = 993,    // 陽炎スタート
            Sequence_Telepo_Start = 994,            // テレポスタート
            Sequence_Telepo = 995,                  // テレポ
            Sequence_Telepo_End = 996,              // テレポエンド
            Sequence_FootHold_End = 997,            // 足場エンド

            Sequence_Start = 998,                   // エリアに入った時に実行される
            Sequence_End = 999,                     // エリア終了
            Sequence_Battle = 1000,                 // バトル
            Sequence_BossBattle = 1001,             // ボスバトル
            Sequence_CutScene = 1002,               // カットシーン
            Sequence_ActionEvent = 1003,            // アクションイベント
            Sequence_TalkEvent = 1004,              // イベント演出
            Sequence_Reward = 1005,                 // 報酬獲得
            Sequence_Move = 1006,                   // 移動
            Sequence_FootHold = 1007,               // 足場
            Sequence_FootHoldForce = 1008,          // アクション配下からの足場
            Sequence_AutoClip = 1009,
            Sequence_RouteUnlock = 1010,            // ルートアンロック

            Sequence_FieldReward = 1011,            // フィールド報酬演出

            Sequence_ReplaceBattle = 1012,          // バトルリプレイス
            Sequence_RequestVisible = 1013,         // 陽炎
            Sequence_RequestVisible_End = 1014,     // 陽炎終了

            Sequence_RouteUnlock_Start = 1015,      // ルートアンロック開始
            Sequence_RouteUnlock_End = 1016,        // ルートアンロック終了
            Sequence_SelfFieldReward = 1017,        // フィールド(自分のみ)報酬演出

            Sequence_ColosseumEntryStart = 1018,                // コロシアム参加開始
            Sequence_ColosseumEntryEnd = 1019,                  // コロシアム参加終了
            Sequence_ColosseumBattleStart = 1020,               // コロシアムバトル開始
            Sequence_ColosseumBattleEnd = 1021,                 // コロシアムバトル終了
            Sequence_ColosseumCutScene = 1022,                  // コロシアムカットシーン

            Sequence_DailyMissionReward = 1023,     // 日替り報酬演出
            Sequence_PreEndReward = 1024,           // ルート外最終敵撃破報酬演出
            Sequence_EndReward = 1025,              // ルート内最終敵撃破報酬演出

            Sequence_HiddenBoss = 1026,             // 姿を消したボス
            Sequence_HitBoss = 1027,                // アタリボス
            Sequence_MissBoss = 1028,               // ハズレボス
            Sequence_HitBossVisibleModel = 1029,    // アタリボス(ボス足場表示のみ)

            Sequence_ClearRegion = 1030,            // リージョンクリア演出

            Sequence_DailyMission = 1031,           // デイリーミッションアクション
            Sequence_ServerOnly = 1032,             // サーバー内部で処理されるデーモンアクション。

            Sequence_AppearBoss = 1033,             // 出現ボス
            Sequence_ArrivalReward = 1034,          // 到達報酬演出
            Sequence_DisplayText = 1035,            // 表示テキスト
            Sequence_RegionMapForcus = 1036,        // リージョンマップフォーカス
            Sequence_SelfRouteUnlock = 1037,        // ルートアンロック
            Sequence_VisibleGoal = 1038,            // 全体ゴール表示
            Sequence_VisibleRegionMapIcon = 1039,    // リージョンマップアイコンロック解除
            Sequence_IgnoreBattle = 1040,  // IGNOREバトル
            Sequence_CoopBattleQuest = 1041,  // コープバトルクエスト
            Sequence_CoopBattleItem = 1042,  // コープバトルクエスト
            Sequence_ReplaceCoopBattle = 1043,  // コープバトルクエスト
            Sequence_TelepoTutorial = 1044,  // テレポチュートリアル

            Sequence_GlobalCounterBillbord = 1045,  // 世界カウンター看板
            Sequence_HideRegionMapIcon = 1046,    // リージョンマップアイコンロック抑制
            Sequence_SelfVisibleRegionMapIcon = 1047,    // リージョンマップアイコン表示(自分の解放のみ)
            Sequence_SelfHideRegionMapIcon = 1048,    // リージョンマップアイコン非表示(自分の解放のみ)

            Sequence_VisibleElementInfluence = 1049,  // 期間属性補正表示
        }

        public string Action
        {
            get
            {
                return _action;
            }
        }
        public string TargetId
        {
            get
            {
                return _targetId;
            }
        }

        /// <summary>
        /// Fetches the record again on every call. IsBattle, IsEvent, ActionType and the three fade
        /// getters all go through it, and IsBattle and ActionType call it twice, so a change in the
        /// sheet is seen on the next query.
        /// </summary>
        public Ixrelin.DataSheet.RecordSheet15.Record GetElementAction()
        {
            var action = Ixrelin.DataSheet.RecordSheet15.Find(_action);
            return action;
        }

        /// <summary>
        /// Returns false for a fixed list of 15 sequence types and true for every other value,
        /// including None and values not named in the enum. Related types left off the list, such
        /// as Sequence_EndReward, Sequence_ReplaceBattle and Sequence_FootHold, return true, so any
        /// new type that should return false needs its own case here.
        /// </summary>
        public static bool IsIdleStart(Type type)
        {
            bool result = true;
            switch (type)
            {
                case Type.Sequence_Battle:
                case Type.Sequence_BossBattle:
                case Type.Sequence_CutScene:
                case Type.Sequence_TalkEvent:
                case Type.Sequence_Reward:
                case Type.Sequence_Move:
                case Type.Sequence_FieldReward:
                case Type.Sequence_PreEndReward:
                case Type.Sequence_HiddenBoss:
                case Type.Sequence_HitBoss:
                case Type.Sequence_MissBoss:
                case Type.Sequence_HitBossVisibleModel:
                case Type.Sequence_AppearBoss:
                case Type.Sequence_ArrivalReward:
                case Type.Sequence_TelepoTutorial:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives None when the action key has no record, otherwise the record level cast to Type;
        /// for example, level 1001 reads as Sequence_BossBattle.
        /// </summary>
        public Type ActionType
        {
            get
            {
                RecordSheet15.Record actionSheet = GetElementAction();
                if (actionSheet == null)
                {
                    return Type.None;
                }

                Type actionType = (Type)GetElementAction().GetLevel();
                return actionType;
            }
        }

        /// <summary>
        /// MoveEndRatio, MoveStartRatio and DeltaTime are stored as given, with no range checks,
        /// and no member of this class reads them.
        /// </summary>
        public float MoveEndRatio
        {
            get
            {
                return _moveEndRatio;
            }
            set
            {
                _moveEndRatio = value;
            }
        }

        public float MoveStartRatio
        {
            get
            {
                return _moveStartRatio;
            }
            set
            {
                _moveStartRatio = value;
            }
        }

        public float DeltaTime
        {
            get
            {
                return _deltaTime;
            }
            set
            {
                _deltaTime = value;
            }
        }

        public PlayerIconMovePositionType PlayerIconPositionType
        {
            get
            {
                return _playerIconMovePositionType;
            }
            set
            {
                _playerIconMovePositionType = value;
            }
        }

        public string Gadget
        {
            get
            {
                return _gadget;
            }
            set
            {
                _gadget = value;
            }
        }

        /// <summary>
        /// Returns empty with no lookup when no gadget is set. Otherwise it looks up the gadget in
        /// RecordSheet10 and the action in RecordSheet15 and passes both results on to
        /// Api.GetGadgetMapset as they are.
        /// </summary>
        public string Mapset
        {
            get
            {
                if (string.IsNullOrEmpty(_gadget))
                {
                    return string.Empty;
                }
                var gadgetSheet = Ixrelin.DataSheet.RecordSheet10.Find(_gadget);
                RecordSheet15.Record actionSheet = Ixrelin.DataSheet.RecordSheet15.Find(_action);
                return Api.GetGadgetMapset(gadgetSheet, actionSheet);
            }
        }
    }
}
