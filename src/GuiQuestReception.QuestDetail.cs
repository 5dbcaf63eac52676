/*
 * Builds and fills the raid quest detail panel. Create instantiates the deck-select layout, caches
 * its labels and hands the bonus area to the given bonus container. Set writes one quest's title,
 * notices, battle count, stamina cost, time limit, clear conditions, level text and campaign id,
 * then reselects the player's current deck. Deck list changes go to the shared
 * _OnChangeCurrentDeck handler. OnDelete drops every reference, so Create must run again before
 * Set.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Party;
using Db = Ixrelin.Db;
using Api = Ixrelin.Gui.Api;

public partial class GuiQuestReception : GuiBaseMenu
{
    public partial class QuestDetail : MonoBehaviour
    {
        /// <summary>
        /// 作成する
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        public void Create
        (
            GuiProduct parent,
            GuiSelectBattle.BonusContainer bonusContainer
        )
        {
            // Stored first because the Bonus section further down sets the container's root object
            // and offset.
            this._bonusContainer = bonusContainer;

            // レイアウト読み込み
            GameObject pLayoutObject;
            GuiProduct pLayoutProduct;
            string pLayoutName = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestDeckSelect.ToString();
            pLayoutObject = parent.CreateControl
            (
                GuiManager.ResourcePack.RaidBattlePack,
                pLayoutName,
                pLayoutName,
                new GuiProduct.CreateControlInstanceArg(parent.gameObject, 0)
            );
            pLayoutProduct = pLayoutObject.GetComponent<GuiProduct>();
            pLayoutProduct.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
            pLayoutProduct.HideLayoutAutoDeActive = true;
            m_Product = pLayoutProduct;

            pLayoutObject = pLayoutProduct.GetLayoutControl("UniqueName");
            m_TitleLabel = Util.GetComponent<UILabel>(pLayoutObject, "Label_header", true);
            UISprite WindowSprite = Util.GetComponent<UISprite>(pLayoutObject, "UISlicedSprite_window", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("UniqueName_01");
            m_RaidBattleQuestInfoTitle = new g_RaidBattleQuestInfoTitle(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("UniqueName_02");
            m_ButtonObj = pLayoutObject;

            pLayoutObject = pLayoutProduct.GetLayoutControl("CardDeckScroll");
            // Only card drag is turned off here; deck toggling and list icons keep the list's own
            // settings.
            m_DeckList = pLayoutObject.AddComponent<GuiCardDeckList>();
            m_DeckList.EnableDragCard = false;
            m_DeckList.deckKind = GuiCardDeckList.DeckKind.Party;
            m_DeckList.SetWindowSprite(WindowSprite);
            m_DeckList.Create(Api.GetResource(
                GuiManager.ResourcePack.ResidentPack,
                GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString()));
            // Selection changes are forwarded together with this list to _OnChangeCurrentDeck.
            m_DeckList.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentDeck));

            m_DeckList.DeleteStatus(s_DeckNeedTypes);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Info");

            UILabel label_InfoTitle = Util.GetComponent<UILabel>(pLayoutObject, "Label_InfoTitle", true);
            Util.SetText(label_InfoTitle, Util.GetGuiText("$area_inf_info"), true);

            UILabel label_Battle = Util.GetComponent<UILabel>(pLayoutObject, "Label_Battle", false);
            Util.SetText(label_Battle, Util.GetGuiText("$area_inf_bt"), true);
            m_Label_BattleNum = Util.GetComponent<UILabel>(pLayoutObject, "Label_BattleNum", false);

            UILabel label_Cost = Util.GetComponent<UILabel>(pLayoutObject, "Label_Cost", false);
            Util.SetText(label_Cost, Util.GetGuiText("$quest_rece_046"), true);
            m_Label_StaminaNum = Util.GetComponent<UILabel>(pLayoutObject, "Label_StaminaNum", false);

            UILabel label_Time = Util.GetComponent<UILabel>(pLayoutObject, "Label_Time", true);
            Util.SetText(label_Time, Util.GetGuiText("$quest_rece_072"), true);
            m_Label_TimeNum = Util.GetComponent<UILabel>(pLayoutObject, "Label_TimeNum", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Bonus");
            // The bonus container draws into the Bonus section, offset 64 units up.
            _bonusContainer.rootObject = pLayoutObject;
            _bonusContainer.displayOffset = new Vector3(0, 64, 0);

            UISprite sprite_Icon1 = Util.GetComponent<UISprite>(pLayoutObject, "Sprite_Icon1", true);
            Util.SetText(Util.GetComponent<UILabel>(pLayoutObject, "Label_BonusTitle", false), Util.GetGuiText("$area_inf_bonus"), true);
            m_LevelLabel = Util.GetComponent<UILabel>(pLayoutObject, "Label_Lv", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Notice");

            UILabel label_InfoTitle2 = Util.GetComponent<UILabel>(pLayoutObject, "Label_InfoTitle", true);
            Util.SetText(label_InfoTitle2, Util.GetGuiText("$area_inf_ntc"), true);
            // m_NoticeLabels and m_NoticeIcons must already hold at least two entries; Set passes
            // these four objects to GuiSelectBattle.SetupNotice.
            m_NoticeLabels[0] = Util.GetComponent<UILabel>(pLayoutObject, "Label_Cost", true);
            m_NoticeLabels[1] = Util.GetComponent<UILabel>(pLayoutObject, "Label_Battle", true);
            m_NoticeIcons[0] = Util.GetComponent<UISprite>(pLayoutObject, "Sprite_Icon1", true);
            m_NoticeIcons[1] = Util.GetComponent<UISprite>(pLayoutObject, "Sprite_Icon2", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Seed_Bonus");
            m_BonusLabel = Util.GetComponent<UILabel>(pLayoutObject, "Label_Num", true);
            UISprite sprite_IconStone = Util.GetComponent<UISprite>(pLayoutObject, "Sprite_IconStone", true);
            UILabel label_Exp = Util.GetComponent<UILabel>(pLayoutObject, "Label_Exp", true);
            Util.SetText(label_Exp);
            Util.SetText(m_BonusLabel);
            Util.SetSprite(sprite_IconStone, "icon_claer");

            pLayoutObject = pLayoutProduct.GetLayoutControl("ClearLabel");
            m_RaidBattleQuestClearLabel = new g_RaidBattleQuestClearLabel(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Title");
            UILabel label = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(label, Util.GetGuiText("$quest_rece_015"), true);
        }

        private void __OnChangeCurrentDeck()
        {
            // Passes this panel's own list to the shared handler.
            _OnChangeCurrentDeck(m_DeckList);
        }

        /// <summary>
        /// セットする
        /// </summary>
        /// <param name="iLevel">クエストレベルインデックス(0始まり)</param>
        /// <param name="quest">クエスト詳細</param>
        public void Set(int iLevel, PartyManager.PartyQuest quest)
        {
            // iLevel is the zero-based quest level here, and it only feeds the level label.
            Util.SetText(m_TitleLabel, Util.GetGuiText(quest.title), true);

            // Notice icons and labels are filled from the quest's notice text id.
            GuiSelectBattle.SetupNotice(quest.noticeTextId, m_NoticeIcons[0], m_NoticeIcons[1], m_NoticeLabels[0], m_NoticeLabels[1]);

            // 最大バトル数
            Util.SetText(m_Label_BattleNum, Util.GetBattleCountStr(quest.battle_count), true);

            // 最大スタミナ消費
            Util.SetText(m_Label_StaminaNum, Util.GetStaminaCostStr(quest.battle_stamina), true);

            Util.SetText(m_Label_TimeNum, Util.GetLimitTimeStr(quest.battle_time_second / MAX_READY_OK_SECONDS), true);

            m_RaidBattleQuestInfoTitle.Set(quest);
            m_RaidBattleQuestClearLabel.Set(quest);	// クリア条件

            // ボーナスレベルタイトル
            Util.SetText(m_LevelLabel, Util.GetQuestLevelStr(iLevel, false), true);

            // デッキ
            m_DeckList.ReBuild(true);
            // After ReBuild, the list is reselected to the player's current card deck.
            m_DeckList.SetActiveIndex(Db.Api.GetCurrentCardDeck2());
            // Bonus情報
            bonusCampaignId = quest.campaignId;
        }

        /// <summary>
        /// 削除する
        /// </summary>
        public void OnDelete()
        {
            // Must follow Create. Array entries are cleared before the arrays themselves, and the
            // helper objects release their parts through their own OnDelete.
            m_Product = null;
            m_DeckList = null;
            m_ButtonObj = null;
            m_TitleLabel = null;
            m_Label_BattleNum = null;
            m_Label_StaminaNum = null;
            m_Label_TimeNum = null;
            m_BonusLabel = null;
            m_LevelLabel = null;
            for (int i = 0; i < m_NoticeIcons.Length; i++)
            {
                m_NoticeIcons[i] = null;
            }
            m_NoticeIcons = null;
            for (int i = 0; i < m_NoticeLabels.Length; i++)
            {
                m_NoticeLabels[i] = null;
            }
            m_NoticeLabels = null;

            m_RaidBattleQuestClearLabel.OnDelete();
            m_RaidBattleQuestClearLabel = null;

            m_RaidBattleQuestInfoTitle.OnDelete();
            m_RaidBattleQuestInfoTitle = null;

            this._bonusContainer = null;
        }
    }
}
