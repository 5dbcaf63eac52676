/*
 * Declares the GUI command kinds as a nested enum, plus three small parameter classes that each
 * bundle the values one kind needs. The navigation-map class holds a show or hide flag and an
 * animation-skip flag. The battle ability class holds an ability id and a timer, and the battle
 * anchor class holds a target transform and an offset. The outer class has no fields and only a
 * parameterless constructor.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    /// <summary>
    /// GUI(User Interface)コマンドクラス.
    /// </summary>
    public class GuiCommand
    {
        // GUIコマンド種類.
        public enum Kind
        {
            /// <summary>
            /// Enum members take implicit integer values in declaration order starting at zero, so
            /// inserting a member shifts the value of every later one; the blank lines only group
            /// related kinds.
            /// </summary>
            SetSystemMenuStatus,
            DestroyProduct,
            FadeCommand,
            SetHideDestroy,
            SetActiveProduct,

            ShowCinemaMessage,
            HideCinemaMessage,
            ShowCinemaChoice,
            HideCinemaChoice,

            ShowHideNavigationMap,

            SetActiveFieldMenu,
            SetActiveMainMenu,
            SetFieldMenuMode,

            AddTalkLog,
            ClearTalkLog,
            SetTalkLogPos,

            ShowHideBattleDamageInfo,
            ShowHideBattleTurnInfo,
            ShowHideBattleAnchorTimeBar,
            CreateBattleTurnMessage,
            CreateBattleAbilityInfo,
            AddBattleAnchor,
            RemoveBattleAnchor,
            ClearBattleAnchor,
        }

        // ShowHideNavigationMapパラメータクラス.
        public class ShowHideNavigationMapParam
        {
            public bool m_bIsShow;
            public bool m_bIsSkipAnimation;

            public ShowHideNavigationMapParam(bool bIsShow, bool bIsSkipAnimation)
            {
                this.m_bIsShow = bIsShow;
                this.m_bIsSkipAnimation = bIsSkipAnimation;
            }
        }


        // バトル能力情報パラメータクラス.
        public class CreateBattleAbilityInfoParam
        {

            public string m_strAbilityId;
            public float m_fTimer;

            public CreateBattleAbilityInfoParam(string strAbilityId, float fTimer)
            {
                this.m_strAbilityId = strAbilityId;
                this.m_fTimer = fTimer;
            }
        }
        /// <summary>
        /// アンカーオブジェクトを追加する
        /// </summary>
        public class AddBattleAnchorParam
        {
            public Transform m_Trans;
            public Vector3 m_vOffset;

            public AddBattleAnchorParam(Transform trans, Vector3 vOffset)
            {
                m_Trans = trans;
                m_vOffset = vOffset;
            }
        }

        public GuiCommand() { }
    }
}
