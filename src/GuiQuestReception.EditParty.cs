/*
 * Builds and drives the raid quest party-setting panel. Create instantiates the layout and wires
 * up the deck list, preset tabs, member slots, level slider, comment field and up to three slot
 * confirm buttons; Set then fills the panel for one quest. Each edit writes straight to Party.Api
 * for the current preset, and member, deck and preset changes then refresh the screen.
 * m_bIgnoreInit stays true until Set has loaded the preset, so slider, comment and tab events
 * fired during setup write nothing back. EditDeckSlot toggles a mode that reassigns one slot's
 * deck and locks out tab switching and member clicks.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Party;
using Db = Ixrelin.Db;
using Party = Ixrelin.Party;
using Api = Ixrelin.Gui.Api;

public partial class GuiQuestReception : GuiBaseMenu
{
    /// <summary>
    /// Create must run before Set, OnDelete or the first Unity Update, because each of them
    /// dereferences the objects Create builds.
    /// </summary>
    public class EditParty : MonoBehaviour
    {
        /// <summary>
        /// このオブジェクトの親オブジェクト
        /// </summary>
        public GuiProduct m_Product;

        /// <summary>
        /// Used both for plain display and for slot editing; each change of its current item is
        /// saved into the party's role decks by __OnChangeCurrentDeck.
        /// </summary>
        public GuiCardDeckList m_DeckList;

        /// <summary>
        /// OK button; _UpdateUI enables it only while no slot deck is being edited.
        /// </summary>
        public GameObject m_ButtonObj;

        public TabControl m_TabControl;

        UILabel m_Label_header;

        UISlider m_LevelSlider;
        UILabel m_LabelLevelSlider;

        public InputInfo m_InputInfoComment;

        /// <summary>
        /// Cleared at the end of Set; until then the slider, comment and preset handlers return
        /// without touching Party.Api.
        /// </summary>
        bool m_bIgnoreInit = true;

        /// <summary>
        /// True between EditDeckSlot(true) and EditDeckSlot(false); while it is set, member clicks
        /// are ignored and only the edited slot's confirm button shows.
        /// </summary>
        bool m_bIsEditSlotDeck = false;

        g_RaidBattleQuestInfoTitle m_RaidBattleQuestInfoTitle;

        g_RaidBattleQuestClearLabel m_RaidBattleQuestClearLabel;

        g_RaidBattleQuestCardDeckBase m_RaidBattleQuestCardDeckBase;

        /// <summary>
        /// Confirm buttons for party slots 1 to 3, since slot 0 has none; they stay null when the
        /// layout has no Button_Select controls.
        /// </summary>
        public GameObject[] m_ConfirmButtonObjArray;
        public UILabel[] m_ConfirmButtonLabelArray;
        ButtonSkin[] m_ConfirmButtonSkinArray;

        UILabel m_LabelNotice;

        /// <summary>
        /// 作成する
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        public void Create(GuiProduct parent)
        {
            // レイアウト読み込み
            GameObject pLayoutObject;
            GuiProduct pLayoutProduct;
            string pLayoutName = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestPartySetting.ToString();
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

            // The window's sliced sprite is handed to the deck list below as its window sprite.
            pLayoutObject = pLayoutProduct.GetLayoutControl("Window");
            m_Label_header = Util.GetComponent<UILabel>(pLayoutObject, "Label_header", true);
            UISprite WindowSprite = Util.GetComponent<UISprite>(pLayoutObject, "UISlicedSprite_window", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("UniqueName_01");
            m_RaidBattleQuestInfoTitle = new g_RaidBattleQuestInfoTitle(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Button_OK");
            m_ButtonObj = pLayoutObject;

            pLayoutObject = pLayoutProduct.GetLayoutControl("CardDeckScroll");
            // Card drag and deck toggling stay off on this panel; list icons stay off until
            // EditDeckSlot turns them on, together with deck drag, arrows and selection.
            m_DeckList = pLayoutObject.AddComponent<GuiCardDeckList>();
            m_DeckList.EnableDragCard = false;
            m_DeckList.EnableToggleDeck = false;
            m_DeckList.EnableListIcon = false;
            m_DeckList.deckKind = GuiCardDeckList.DeckKind.Party;
            m_DeckList.SetWindowSprite(WindowSprite);
            m_DeckList.Create(Api.GetResource(
                GuiManager.ResourcePack.ResidentPack,
                GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString()));
            //--- カードリストを更新
            m_DeckList.ReBuild(true);

            // Moves the list icons 80 units down from their layout position, once for each Create.
            m_DeckList.ListIconRootObj.transform.localPosition = 
                   m_DeckList.ListIconRootObj.transform.localPosition + 
                   new Vector3(0, -80);

            // RPG用：ロール設定できない職業が存在
            m_DeckList.DeleteStatus(s_DeckNeedTypes);

            // Fires whenever the list's current item changes, and the handler saves that deck into
            // the edited slot.
            m_DeckList.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentDeck));

            pLayoutObject = pLayoutProduct.GetLayoutControl("ClearLabel");
            m_RaidBattleQuestClearLabel = new g_RaidBattleQuestClearLabel(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Title");
            UILabel label = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(label, Util.GetGuiText("$quest_rece_049"), true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Window2");

            pLayoutObject = pLayoutProduct.GetLayoutControl("Title2");
            UILabel label2 = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(label2, Util.GetGuiText("$quest_rece_017"), true);

            //----

            // パーティ選択
            pLayoutObject = pLayoutProduct.GetLayoutControl("Tab");
            m_TabControl = pLayoutObject.AddComponent<TabControl>();
            // Always five tabs; the active tab index is the preset index that
            // __OnChangePartyPreset stores.
            m_TabControl.Create(pLayoutObject, 5, 251);    // とりあえず５枠固定
            m_TabControl.LabelDeactiveColor = Util.GetColor(255, 255, 255, 100);
            m_TabControl.m_OnChangeEvent.Add(new EventDelegate(__OnChangePartyPreset));

            // メンバー設定
            pLayoutObject = pLayoutProduct.GetLayoutControl("MemberSetting");
            m_RaidBattleQuestCardDeckBase = new g_RaidBattleQuestCardDeckBase(this, pLayoutObject, false, true, false);

            // Lv設定
            pLayoutObject = pLayoutProduct.GetLayoutControl("LvSetting");
            UILabel label_Title = Util.GetComponent<UILabel>(pLayoutObject, "Label_Title", true);
            Util.SetText(label_Title, Util.GetGuiText("$quest_rece_051"), true);
            GameObject slider;
            slider = Util.FindAllChildrenGameObject(pLayoutObject, "ColoredSlider");
            m_LabelLevelSlider = Util.GetComponent<UILabel>(slider, "Label");
            m_LevelSlider = slider.GetComponent<UISlider>();
            // Registered by method name rather than by delegate, so renaming __OnChangeLevelSlider
            // breaks this binding without a compile error.
            m_LevelSlider.onChange.Add(new EventDelegate(this, "__OnChangeLevelSlider"));
            // Only plays the cursor sound when a drag ends; the level itself is saved by the
            // onChange handler.
            m_LevelSlider.onDragFinished = __Slider_OnDragFinished;

            // パーティコメント
            pLayoutObject = pLayoutProduct.GetLayoutControl("Comment");
            m_InputInfoComment = new InputInfo(pLayoutObject);
            InputInfo.Setting input_setting = new InputInfo.Setting
            (
                UIInput.InputType.Standard,
                UIInput.Validation.None,
                UIInput.KeyboardType.Default
            );
            input_setting.m_Title = "$user_name_006";
            // Comment input is limited to 32 characters, and its change handler saves the text to
            // the current preset.
            input_setting.m_MaxChar = 32 * 1;
            input_setting.m_DefaultValue = string.Empty;
            input_setting.m_Comment = true;
            input_setting.m_OnChange = new EventDelegate(__OnChangeComment);
            input_setting.Apply(m_InputInfoComment);

            // Looks up Button_Select1 to Button_Select3. The three arrays are allocated together
            // on the first hit, so later null checks on the label array also cover the object and
            // skin arrays; a missing control leaves its entries null.
            for (int i = 0; i < 3; i++)
            {
                pLayoutObject = pLayoutProduct.GetLayoutControl(string.Format("Button_Select" + (i + 1)));
                if (pLayoutObject)
                {
                    if (m_ConfirmButtonObjArray == null)
                    {
                        m_ConfirmButtonObjArray = new GameObject[3];
                        m_ConfirmButtonLabelArray = new UILabel[3];
                        m_ConfirmButtonSkinArray = new ButtonSkin[3];
                    }
                    m_ConfirmButtonObjArray[i] = Util.FindAllChildrenGameObject(pLayoutObject, "Button");
                    m_ConfirmButtonLabelArray[i] = pLayoutObject.GetComponentInChildren<UILabel>();
                    m_ConfirmButtonSkinArray[i] = new ButtonSkin(m_ConfirmButtonObjArray[i], false);
                }
            }

            pLayoutObject = pLayoutProduct.GetLayoutControl("Notice");
            m_LabelNotice = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(m_LabelNotice, Util.GetGuiText("$quest_rece_118"), true);
        }

        public DbManager.JobCardInfo JobCard
        {
            // Job card of whichever deck is current in the deck list, so it follows list
            // navigation and slot editing.
            get { return Util.GetJobCard(m_DeckList.GetCurrentCardDeck()); }
        }

        /// <summary>
        /// 更新(自動で呼ばれます)
        /// </summary>
        void Update()
        {
            // Forwards Unity's per-frame update to the member slots.
            m_RaidBattleQuestCardDeckBase.OnUpdate();
        }

        /// <summary>
        /// セットする
        /// </summary>
        /// <param name="iQuestLevel">クエストレベル(1始まり)</param>
        /// <param name="quest">クエスト詳細</param>
        public void Set(int iQuestLevel, PartyManager.PartyQuest quest)
        {
            int currentCardDeck = Db.Api.GetCurrentCardDeck2();

            // パーティプリセットインデックスを取る
            int iPartyIndex = PartySlotIndex;

            // クエストタイトル
            Util.SetText(m_Label_header, Util.GetGuiText(quest.title), true);

            // クエスト詳細をセットする
            m_RaidBattleQuestInfoTitle.Set(quest);	// 情報
            m_RaidBattleQuestClearLabel.Set(quest);	// クリア条件

            // プリセットパーティ選択
            m_TabControl.ActiveIndex = iPartyIndex;

            // パーティキャラの設定
            m_DeckList.ReBuild(true);
            // After ReBuild, the list is reselected to the player's current card deck, which was
            // read at the start of Set.
            m_DeckList.SetActiveIndex(currentCardDeck);

            // Set leaves deck drag and the arrows off; only EditDeckSlot(true) turns them back on.
            m_DeckList.EnableLeftRightArrow = false;
            m_DeckList.EnableDragDeck = false;

            // Loads the comment and slider while m_bIgnoreInit is still true, so any handlers
            // these values trigger do not write them back.
            _LoadPartyInfo();

            m_bIgnoreInit = false;

            // Called directly now that saving is enabled, so the level label is filled and the
            // slider's level is stored even if no slider event arrived.
            __OnChangeLevelSlider();
        }

        private void _LoadPartyInfo()
        {
            // Loads the comment and level of the preset at PartySlotIndex; __OnChangePartyPreset
            // also calls this when the tab changes.
            int iPartyIndex = PartySlotIndex;

            // パーティコメント
            m_InputInfoComment.text = Party.Api.GetPartyComment(iPartyIndex);

            // 推奨パーティレベル設定
            int iPlayerLevel = Db.Api.GetParameter(DbManager.ParameterType.Level);
            // Maps the party level onto the slider's 0 to 1 range in steps of 1/(playerLevel-1).
            // With player level 11 one step is 0.1, so party level 4 puts the slider at 0.4; with
            // player level 1 or less the slider sits at 1.0.
            float fSliderLv = 1.0f;
            if (iPlayerLevel > 1)
            {
                float fDividedLv = 1.0f / (float)(iPlayerLevel - 1);	//１つ分のLv長さ(%)
                fSliderLv = fDividedLv * PartyLevel;
            }
            // numberOfSteps equals the player level L, which gives positions 0, 1/(L-1), ..., 1,
            // one for each level from 0 to L-1.
            m_LevelSlider.numberOfSteps = iPlayerLevel;
            m_LevelSlider.value = fSliderLv;

            _UpdateUI();
        }

        private void _UpdateUI()
        {
            // The member slots refresh even when the layout has no confirm buttons.
            m_RaidBattleQuestCardDeckBase.SetCurrent();

            // 確定ボタンやボタンのテキスト
            if (m_ConfirmButtonLabelArray == null)
            {
                return;
            }

            Party.Api.PARTY_SLOT_TYPE[] roleTypes = GuiQuestReception.PartySlotTypes;
            DbManager.JobCardInfo[] roleJobCards = GuiQuestReception.GetPartyJobDecks();

            int iEditIndex = GuiQuestReception.Instance.m_EditSlotDeckIndex;
            bool bIsNoAI = true;
            // Walks the four party slots, and slot i's confirm button is entry i-1. A button shows
            // only for an AI slot, and during slot editing only for the slot at
            // m_EditSlotDeckIndex. PartySlotTypes must hold at least four entries.
            for (int i = 0; i < 4; i++)
            {
                bool isAI = (roleTypes[i] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI);
                bool bIsActive = isAI && (m_bIsEditSlotDeck ? (i == iEditIndex) : true);

                if (0 < i)
                {
                    Util.SetActive(m_ConfirmButtonObjArray[i - 1], bIsActive);
                }
            }
            Util.SetEnable(m_LabelNotice, !bIsNoAI);
            // The OK button is disabled while a slot deck is being edited.
            Util.SetButtonEnable(m_ButtonObj, !m_bIsEditSlotDeck && bIsNoAI);
        }

        private void _UpdateButtonText(bool bIsBegin)
        {
            if (m_ConfirmButtonLabelArray == null)
            {
                return;
            }

            // Every confirm label gets the same text: one key while editing and the other
            // otherwise.
            for (int i = 0; i < m_ConfirmButtonLabelArray.Length; i++)
            {
                Util.SetText(m_ConfirmButtonLabelArray[i], Util.GetGuiText(bIsBegin ? "$quest_rece_117" : "$quest_rece_116"), true);
            }
        }

        public void EditDeckSlot(bool bIsBegin)
        {
            // Begins (true) or ends (false) editing the deck of the slot at EditSlotDeckIndex.
            // While editing, the tabs lose their colliders so the preset cannot change, the back
            // button is hidden, and member clicks are ignored.
            m_bIsEditSlotDeck = bIsBegin;
            m_DeckList.EnableDragDeck = bIsBegin;
            m_DeckList.EnableLeftRightArrow = bIsBegin;
            m_DeckList.EnableSelectDeck = bIsBegin;
            m_DeckList.EnableListIcon = bIsBegin;

            Util.SetColliderEnable(m_TabControl.gameObject, !bIsBegin);

            GuiManager.Instance.MainMenuShowHideBackButton(!bIsBegin);

            int currentEditIndex = GuiQuestReception.Instance.EditSlotDeckIndex;  // 再編集するカードデッキ
            // Maps a slot number to a confirm-button index, so slot 1 uses button 0.
            int slotIndex = currentEditIndex - 1;
            int partyIndex = GuiQuestReception.PartySlotIndex;         // 再編集する場所

            // These are the current preset's deck indices, one per slot. On begin, the list jumps
            // to the slot's deck. On end, the list's selection becomes that slot's deck and is
            // saved for the preset, and the list returns to the player's current card deck.
            int[] decks = GuiQuestReception.GetPartyRoleDecks();  // 元のデッキ配置
            //--- 編集開始
            if (bIsBegin)
            {
                // 元のデッキを表示
                m_DeckList.SetActiveIndex(decks[GuiQuestReception.Instance.m_EditSlotDeckIndex]);
            }
            //--- 編集終了
            else
            {
                decks[GuiQuestReception.Instance.m_EditSlotDeckIndex] = m_DeckList.CurrentIndex;

                Party.Api.SetPartyRoleDecks(partyIndex, decks);

                // 現状のデッキ配置に戻す
                m_DeckList.SetActiveIndex(Db.Api.GetCurrentCardDeck2());
            }

            // 編集先のデッキを表示するようにする
            if (currentEditIndex != -1)
            {
                // For slot 2, the member card is raised and confirm button 1 turns orange while
                // editing, then back to cyan afterwards; the index must be 1 to 3 to fit the
                // three-entry skin array.
                m_RaidBattleQuestCardDeckBase.m_PlayerInfos[currentEditIndex].m_Item.CardDisplayItem.IsPointUp = bIsBegin;
                m_ConfirmButtonSkinArray[slotIndex].SetSkin(bIsBegin ? ButtonSkin.ColorSet.Orange : ButtonSkin.ColorSet.Cyan);
            }

            // ETRDが取り消されるのでもう1回
            m_DeckList.UpdateInfo();

            _UpdateUI();
            // The confirm labels switch their text to match the new mode.
            _UpdateButtonText(bIsBegin);
        }

        public void OnShowLoop()
        {
            // Refreshes deck info and buttons without reloading the comment or level.
            m_DeckList.UpdateInfo();
            _UpdateUI();
        }

        #region シグナル関連

        /// <summary>
        /// レベルスライダー変更後の処理
        /// </summary>
        private void __OnChangeLevelSlider()
        {
            // Ignored until Set, so slider moves during setup do not overwrite the saved level.
            if (m_bIgnoreInit)
            {
                return;
            }

            // パーティプリセットインデックスを取る
            int iPartyIndex = PartySlotIndex;

            // 推奨パーティレベル設定
            int iPlayerLevel = Db.Api.GetParameter(DbManager.ParameterType.Level);
            int iSetLevel = 0;

            if (iPlayerLevel > 1)
            {
                float fDividedLv = 1.0f / (float)(iPlayerLevel - 1);	//１つ分のLv長さ(%)
                // Reverses the mapping in _LoadPartyInfo, rounding up, so with player level 11 a
                // value of 0.4 gives 4. A value of 0 gives 0, which is shown with the
                // $quest_rece_054 text instead of a number.
                iSetLevel = Mathf.CeilToInt(m_LevelSlider.value / fDividedLv);
            }
            else
            {
                // With player level 1 or less, the level stays 0 and the slider is pinned at its
                // right end.
                m_LevelSlider.value = 1.0f;
            }

            // GUIに反映
            Util.SetText(m_LabelLevelSlider, Util.GetGuiText(iSetLevel == 0 ? "$quest_rece_054" : string.Format(Util.GetGuiText("$quest_rece_031").GetText(), iSetLevel)), true);

            // APIに反映
            Party.Api.SetPartyLevel(iPartyIndex, (uint)iSetLevel);
        }

        /// <summary>
        /// スライダーをドラッグ終了したときの処理
        /// </summary>
        void __Slider_OnDragFinished()
        {
            // サウンドを鳴らす
            Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        }

        /// <summary>
        /// パーティコメント編集後のイベント
        /// </summary>
        private void __OnChangeComment()
        {
            // Before Set, text placed in the field during setup is not saved back.
            if (m_bIgnoreInit)
            {
                return;
            }

            // パーティプリセットインデックスを取る
            int iPartyIndex = PartySlotIndex;

            // APIに反映
            Party.Api.SetPartyComment(iPartyIndex, m_InputInfoComment.text);
        }

        /// <summary>
        /// パーティメンバーを押した時
        /// </summary>
        private void __OnClickPartyMember_0()
        {
            // Fixed-index entry points for the four member slots; each one forwards its slot
            // number.
            __OnClickPartyMember(0);
        }

        private void __OnClickPartyMember_1()
        {
            __OnClickPartyMember(1);
        }

        private void __OnClickPartyMember_2()
        {
            __OnClickPartyMember(2);
        }

        private void __OnClickPartyMember_3()
        {
            __OnClickPartyMember(3);
        }

        private void __OnClickPartyMember(int idx)
        {
            Util.ConsoleLog((!MainLoop.IsTTY() ? string.Empty : "__OnClickPartyMember() idx: " + idx));

            // Slot types cannot change while a slot deck is being edited.
            if (m_bIsEditSlotDeck)
            {
                return;
            }
            
            // パーティインデックス
            int iPartyIndex = m_TabControl.ActiveIndex;

            // クエスト情報取得
            Party.Api.PARTY_SLOT_TYPE[] roleTypes = Party.Api.GetPartyRoleTypes(iPartyIndex);

            // Each click moves the slot one step through this cycle: AUTO, 0001 to 0004, RESERVE,
            // AI, EMPTY, then back to AUTO. For example, AI becomes EMPTY and EMPTY wraps to AUTO.
            Party.Api.PARTY_SLOT_TYPE[] changeOrder = new Party.Api.PARTY_SLOT_TYPE[]{
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AUTO,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_0001,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_0002,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_0003,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_0004,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_RESERVE,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI,
                Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_EMPTY
            };

            // 変更できない設定はスルー
            if (roleTypes[idx] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_MY)
            {
                // MY slots cannot be changed, so the click returns without a sound.
                return;
            }

            // 値を変更する
            for (int i = 0; i < changeOrder.Length; i++)
            {
                // A type outside the cycle is left as it is, but the array is still saved and the
                // sound still plays.
                if (roleTypes[idx] == changeOrder[i])
                {
                    int next = i + 1;
                    if (changeOrder.Length <= next)
                    {
                        next = 0;
                    }
                    roleTypes[idx] = changeOrder[next];
                    break;
                }
            }

            // 変更を反映
            Party.Api.SetPartyRoleTypes(iPartyIndex, roleTypes);

            // Refreshes so that AI slots gain or lose their confirm buttons.
            _UpdateUI();

            Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        }

        /// <summary>
        /// プリセットパーティ変更後の処理
        /// </summary>
        private void __OnChangePartyPreset()
        {
            if (m_bIgnoreInit)
            {
                return;
            }

            // パーティプリセットインデックスを取る
            int iSlotIndex = m_TabControl.ActiveIndex;
            // The tab index becomes the stored preset index, and the panel then reloads that
            // preset's comment and level.
            Util.ConsoleLog((!MainLoop.IsTTY() ? string.Empty : "__OnChangePartyPreset() idx: " + iSlotIndex));

            // APIに反映
            Party.Api.SetPartySlotIndex((uint)iSlotIndex);

            // 画面に反映
            _LoadPartyInfo();
        }

        private void __OnChangeCurrentDeck()
        {
            // API反映
            int[] decks = GuiQuestReception.GetPartyRoleDecks();
            // Any change of the list's current item is written into the slot at EditSlotDeckIndex
            // of the preset at PartySlotIndex and saved at once, whether or not edit mode is on.
            decks[GuiQuestReception.Instance.EditSlotDeckIndex] = m_DeckList.CurrentIndex;
            Party.Api.SetPartyRoleDecks(GuiQuestReception.PartySlotIndex, decks);

            _UpdateUI();
        }

        #endregion

        /// <summary>
        /// 削除する
        /// </summary>
        public void OnDelete()
        {
            // Create must have run, since the three helper objects are dereferenced here and each
            // releases its own parts through OnDelete.
            m_Product = null;
            m_DeckList = null;
            m_ButtonObj = null;
            m_TabControl = null;
            m_Label_header = null;
            m_LevelSlider = null;
            m_LabelLevelSlider = null;
            m_InputInfoComment = null;

            m_RaidBattleQuestInfoTitle.OnDelete();
            m_RaidBattleQuestInfoTitle = null;

            m_RaidBattleQuestClearLabel.OnDelete();
            m_RaidBattleQuestClearLabel = null;

            m_RaidBattleQuestCardDeckBase.OnDelete();
            m_RaidBattleQuestCardDeckBase = null;
        }
    }
}
