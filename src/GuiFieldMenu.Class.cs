/*
 * Declares the nested types that GuiFieldMenu uses for its menu modes, state machines, count-ups,
 * layout slots and region-map icons, plus two small helpers. OuterPlayerIconInfo.SetPosition puts
 * a player icon and its name at one spot and shifts their widget depths. RegionIcon holds a
 * fixed-size placement array that fills one slot at a time. Several enums add alias members (Init,
 * End, UserLv and others) that share a value with an earlier member. Trailing Max members sit
 * before those aliases, so they stay equal to the number of real kinds.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Gui;
using Ixrelin.Battle;
using Ixrelin.Field;
using static Ixrelin.Gui.Constants;
using Ixrelin.Sound;
using Api = Ixrelin.Field.Api;

/// <summary>
/// GUIFeildMenu Class
/// </summary>
public partial class GuiFieldMenu : GuiProduct {
    /// <summary>
    /// モード
    /// </summary>
    public enum Mode {
        MapAdvantage,
        ViewAdvantage,
        ViewFull,
        /// <summary>
        /// These two members alias ViewFull and ViewAdvantage, so comparing against either name
        /// matches the same value. A switch on Mode therefore cannot list both a view name and its
        /// talk alias as case labels, because they would be duplicate cases.
        /// </summary>
        TalkFromFullScreen = ViewFull,          // 全画面会話
        TalkFromWindow = ViewAdvantage,         // ウィンドウ会話
    }

    /// <summary>
    /// メニューモード切替の状態
    /// </summary>
    public enum ChangeMenuModeStep {
        None,
        Blend,
        /// <summary>
        /// End shares the value 0 with None, so a step set to End reads back as None.
        /// </summary>
        End = None,
    }

    /// <summary>
    /// SE 再生オプション
    /// </summary>
    public enum PlaySeOption {
        Force,
        OneFrameMarge,
    }

    /// <summary>
    /// プレイヤーアイコン情報
    /// </summary>
    public partial class OuterPlayerIconInfo {
        /// <summary>
        /// 座標設定
        /// </summary>
        /// <param name="pos">座標</param>
        /// <param name="depth">深度</param>
        /// <param name="top">一番上ならば TRUE</param>
        public void SetPosition(Vector3 pos, int depth, bool top) {
            GameObject[] objs = new GameObject[] { this.iconObject, this.nameObject };

            // 表示
            Util.SetWidgetEnable(this.iconObject, true, true);

            // TOP の名前を表示
            Util.SetWidgetEnable(this.nameObject, top, true);

            // 座標設定
            this.iconObject.transform.localPosition = pos;
            // The name is placed at exactly the same local position as the icon.
            this.nameObject.transform.localPosition = pos;

            // 深度設定
            this._saveWidgets[0].depth = this._saveWidgetDepths[0] + depth;
            // Each depth is the saved base depth plus the argument, so repeated calls never pile
            // up: a base of 10 with depth 3 gives 13, and a later call with 5 gives 15, not 18.
            // Indices 0 to 3 require both _saveWidgets and _saveWidgetDepths to hold at least four
            // entries.
            this._saveWidgets[1].depth = this._saveWidgetDepths[1] + depth;
            this._saveWidgets[2].depth = this._saveWidgetDepths[2] + depth;
            this._saveWidgets[3].depth = this._saveWidgetDepths[3] + depth;
            // Every saved widget is flagged as changed, including any past the fourth, so the UI
            // picks up the new depths.
            for (int i = 0; i < this._saveWidgets.Length; i++) {
                this._saveWidgets[i].MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// カウントアップの種類
    /// </summary>
    public enum CountupType {
        Level,
        Stamina,
        StaminaMax,
        MagicStone,
        Gil,
        PartyLevel,
        PartyStamina,
        PartyStaminaMax,
        /// <summary>
        /// Max equals 8, the count of the real kinds before it. UserLv (0) and RaidBattlePlayerLv
        /// (5) are aliases and do not shift Max.
        /// </summary>
        Max,
        UserLv = Level,
        RaidBattlePlayerLv = PartyLevel,
    }
    /// <summary>
    /// 状態遷移ライト状態列挙型
    /// </summary>
    public enum Status {
        None,
        Init,
        LoadNavigationMap,
        CreateNavigationMap,
        LoadManagementIcon,
        CreateManagementIcon,
        CreateIcon,
        CreateIconFinish,
        WaitSelect,
        WaitHide,
        FieldMove,
        UnLoadManagementIcon,
        DestoryManagementIcon,
        UnLoadNavigationMap,
        DestroyNavigationMap,
        TapSpriteHide,
        TapSpriteHideWait,
        SelectBattle,
        SelectBattleWait,
        Telepo,
        TelepoTapWait,
        TelepoHideWait,
        CheckColosseumOut,
        CheckColosseumOutWait,
        TelepoMotion,
        ExitRegion,
        ExitBonusRegionWait,
        TelepoTutorial,
        TelepoTutorialWait,
        RouteWait,
        OuterPlayer,
        OuterPlayerWait,
        RouteLock,
        RouteLockWait,
        Tutorial,
        TutorialWait,
        ChangedDateLocal,
        ChangedDateLocalWait,
        ShowForceChangeRegion,
        ShowForceChangeRegionWait,
        ChangedDateNuco,
        ChangedDateNucoWait,
        ChangedDateClass5,
        ChangedDateClass5Wait,
        PrePlayMode,
        ShowChangedDate,
        ShowChangedDateLoginPre,
        ShowChangedDateLogin,
        ShowChangedDateLoginWait,
        ShowChangedDateLoginComplete,
        ShowChangedDateLoginPre2,
        ShowChangedDateLogin2,
        ShowChangedDateLoginWait2,
        ShowChangedDateFriend,
        ShowChangedDateFriendWait,
        ShowChangedDateInvite,
        ShowChangedDateInviteWait,
        ShowChangedDateLicence,
        ShowChangedDateLicenceWait,
        ShowChangedDateMission,
        ShowChangedDateMissionWait,
        ShowWeeklyRanking,
        ShowWeeklyRankingWait,
        ShowEventRanking,
        ShowEventRankingWait,
        ShowFacebookWeeklyRanking,
        ShowFacebookWeeklyRankingWait,
        ShowChangedDateLicenceEnd,
        ShowChangedDateLicenceEndWait,
        ShowInfomaion,
        WaitShortCutSelect,
        End
    }

    /// <summary>
    /// レイアウト制御
    /// </summary>
    private enum LayoutControl {
        ViewSprite,
        MapSprite,
        TopBar,
        BottomBar,
        RingMenu,
    }

    /// <summary>
    /// タッチはワープボタン状態
    /// </summary>
    public enum TelepoStep {
        Free,
        FadeIn,
        FadeInWait,
        TapWait,
        FadeOut,
        FadeOutWait,
        /// <summary>
        /// Init aliases Free (0), so a reset step reads as idle.
        /// </summary>
        Init = Free,
    }

    /// <summary>
    /// タッチはワープボタン有効状態
    /// </summary>
    public enum TelepoEnableStep {
        Enable,
        Enable2DisableWait,
        Disable,
        Disable2Enable,
        /// <summary>
        /// Init aliases Enable (0), so the button starts out enabled.
        /// </summary>
        Init = Enable,
    }

    /// <summary>
    /// キャラへ飛ぶ状態
    /// </summary>
    private enum ToPlayerStep {
        Free,
        MovePlayer, // キャラに移動
        MovePlayerWait,
        /// <summary>
        /// End aliases Free, so a finished jump reads as idle again.
        /// </summary>
        End = Free,
    }

    /// <summary>
    /// キャラへ飛ぶボタン有効状態
    /// </summary>
    private enum ToPlayerEnableStep {
        Enable,
        Enable2DisableWait,
        Disable,
        Disable2Enable,
        Init = Enable,
    }


    /// <summary>
    /// プレイヤーステータスのレイアウト管理
    /// </summary>
    private enum PlayerStatusLayoutControl {
        Window,
        StatusLabel,
        WeaponButton,
        JobButton,
        GuardianButton,
        ExpBar,
    }

    /// <summary>
    /// ギミックウィンドウの状態
    /// </summary>
    private enum GadgetWindowKind {
        /// <summary> 何もしない </summary>
        None,
        /// <summary> 移動ギミック表示中 </summary>
        Move,
        /// <summary> 宝箱ギミック表示中 </summary>
        Search,
        /// <summary> テレポートギミック </summary>
        Telepo,
        /// <summary>
        /// Max is 4, the number of window kinds.
        /// </summary>
        Max,
    }

    /// <summary>
    /// 地域MAPアイコンの種類 (ギミックの Capacity 値)。0/2/4 が大アイコン、6/7 はアリーナ。0/2/4/6 がテレポ先。
    /// </summary>
    public enum RegionMapIconType {
        /// <summary>
        /// The values are set explicitly to match gadget capacities, so 1, 3, 5 and 7 have no
        /// member, and casting such a capacity gives an unnamed value.
        /// </summary>
        Visit = 0,
        Move = 2,
        SearchMove = 4,
        Treasure = 6,
    }

    /// <summary>
    /// 地域MAPアイコン項目オプション
    /// </summary>
    public enum RegionMapIconOption {
        None,
        Scale,
        Color,
        LeftTopColor,
        RightTopColor,
        LeftBottomColor,
        RightBottomColor,
        ChangeUISprite,
        ChangeUILabel,
        PopEffect,
        PopSe,
        Offset,
        VisibleTermDefine,
        UnuseIgnoreBattle,
        TelepoDepthChange,
        VisibleTermDefineWrapper,
        Rotation,
        DepopEffect,
        DepopSe,
    }

    /// <summary>
    /// 地域MAPアイコン項目
    /// </summary>
    public class RegionIcon {
        /// <summary>
        /// 名前の一覧
        /// </summary>
        public class Placement {
            public string name = string.Empty;
            /// <summary>
            /// posList has no initializer and stays null until it is assigned.
            /// </summary>
            public List<Vector3> posList;
        }

        /// <summary>
        /// 設置するアイコンのタイプ
        /// </summary>
        public enum IconType {
            Gadget,
            Route,
            Player,
            Lock,
            SelectBattle00,
            SelectBattle01,
            SelectBattle02,
            SelectBattle03,
            SelectBattle04,
            SelectBattle05,
            SelectBattle06,
            SelectBattle07,
            SelectBattle08,
            SelectBattle09,
            SelectBattle10,
            SelectBattle11,
            SelectBattle12,
            SelectBattle13,
            SelectBattle14,
            SelectBattle15,
            SelectBattle16,
            OuterPlayer,
        }

        /// <summary>
        /// アイコンタイプ
        /// </summary>
        public IconType type;

        /// <summary>
        /// 設置位置
        /// </summary>
        public Placement[] placements;

        /// <summary>
        /// 全部 nullか調査する
        /// null以外 : FALSE
        ///      全部 : TRUE
        /// </summary>
        /// <returns>TRUE / FALSE</returns>
        public bool IsFullPlacement() {
            // A null array is reported as not full. AddPlacement then goes on to read
            // placements.Length, so the array must be allocated before placements are added.
            if (placements == null) {
                return false;
            }

            // The result stays true only when no slot is null, so a zero-length array counts as
            // full.
            bool result = true;
            for (int i = 0; i < placements.Length; i++) {
                if (placements[i] == null) {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// アイコンセットする
        /// </summary>
        /// <param name="place">アイコン情報</param>
        public void AddPlacement(Placement place) {
            // When every slot is taken, the new placement is dropped without notice.
            if(IsFullPlacement() == true) {
                return;
            }

            // The first null slot receives the placement. For example, with [A, null, null] the
            // placement lands at index 1. Adding a null placement leaves that slot empty, so the
            // next call fills the same slot.
            for (int i = 0; i < placements.Length; i++) {
                if (placements[i] == null) {
                    this.placements[i] = place;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ボスアイコンの種類
    /// </summary>
    private enum BossIconType {
        None,
        NormalBoss,
        ChaosBoss,
        NormalSaboten,
        BigSaboten,
    }
}
