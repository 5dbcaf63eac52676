/*
 * Builds the raid quest party recruitment panel. Create instantiates the recruit layout, colours
 * the OK button, and sets up member slots with party status, a loading indicator, the party ID
 * label with its copy button, and a comment view. Update drives the member slots and the loading
 * indicator each frame. PartyIdToStr formats a party id for display.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Party;

public partial class GuiQuestReception : GuiBaseMenu
{
    public partial class RecruitParty : MonoBehaviour
    {
        /// <summary>
        /// このオブジェクトの親オブジェクト
        /// </summary>
        public GuiProduct m_Product;

        /// <summary>
        /// OK button root; its child named Button carries the UIButton components that Create
        /// skins.
        /// </summary>
        public GameObject m_ButtonOkObj;

        public GameObject m_ButtonCancelObj;

        /// <summary>
        /// Copy button found inside the PartyId section.
        /// </summary>
        public GameObject m_ButtonCopyPartyId;

        UILabel m_Label_header;

        UILabel m_LabelPartyId;

        UILabel m_LabelComment;

        // パーティ保存データ
        PartyHeaderSaveData m_PartyHeaderSaveData;

        g_RaidBattleQuestInfoTitle m_RaidBattleQuestInfoTitle;

        g_RaidBattleQuestClearLabel m_RaidBattleQuestClearLabel;
        g_RaidBattleQuestComment m_RaidBattleQuestComment;

        BaseSkin m_Skin;

        public g_RaidBattleQuestCardDeckBase m_RaidBattleQuestCardDeckBase;
        public g_RaidBattleQuestPartyLoading m_RaidBattleQuestPartyLoading;

        /// <summary>
        /// 作成する
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        public void Create(GuiProduct parent)
        {
            // レイアウト読み込み
            GameObject pLayoutObject;
            GuiProduct pLayoutProduct;
            string pLayoutName = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestPartyRecruit.ToString();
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

            pLayoutObject = pLayoutProduct.GetLayoutControl("Window");
            m_Label_header = Util.GetComponent<UILabel>(pLayoutObject, "Label_header", true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("UniqueName_01");
            m_RaidBattleQuestInfoTitle = new g_RaidBattleQuestInfoTitle(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Button_OK");
            m_ButtonOkObj = pLayoutObject;
            // Every UIButton component on that object is checked, but only the first two get
            // colour sets registered with BaseSkin; any further ones are skipped.
            GameObject pButtonObj = Util.FindAllChildrenGameObject(pLayoutObject, "Button");
            UIButton[] pButtons = pButtonObj.GetComponents<UIButton>();
            m_Skin = new BaseSkin(pButtonObj);
            for (int i = 0; i < pButtons.Length; i++)
            {
                UIButton pButton = pButtons[i];
                switch (i)
                {
                    case 0:
                        {
                            m_Skin.Register
                            (
                                pButton,
                                Util.GetColor(255, 170, 0, 255),
                                Util.GetColor(255, 120, 0, 255),
                                Util.GetColor(255, 120, 0, 255),
                                Util.GetColor(0, 0, 0, 90)
                            );
                        }
                        break;

                    case 1:
                        {
                            m_Skin.Register
                            (
                                pButton,
                                Util.GetColor(255, 140, 0, 255),
                                Util.GetColor(255, 110, 0, 255),
                                Util.GetColor(255, 110, 0, 255),
                                Util.GetColor(70, MAX_READY_OK_SECONDS, 0, 150)
                            );
                        }
                        break;

                    default:
                        break;
                }
            }
            // Skin index 1 is applied as soon as the panel is created.
            m_Skin.SetSkin(1);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Button_Cancel");
            m_ButtonCancelObj = pLayoutObject;


            pLayoutObject = pLayoutProduct.GetLayoutControl("ClearLabel");
            m_RaidBattleQuestClearLabel = new g_RaidBattleQuestClearLabel(pLayoutObject);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Title");
            UILabel label = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(label, Util.GetGuiText("$quest_rece_049"), true);

            pLayoutObject = pLayoutProduct.GetLayoutControl("Title2");
            UILabel label2 = Util.GetComponent<UILabel>(pLayoutObject, "Label_Select", true);
            Util.SetText(label2, Util.GetGuiText("$quest_rece_017"), true);

            //----

            // メンバー設定
            pLayoutObject = pLayoutProduct.GetLayoutControl("MemberSetting");
            // Party status display is switched on right after the member slots are built.
            m_RaidBattleQuestCardDeckBase = new g_RaidBattleQuestCardDeckBase(this, pLayoutObject, false, false, true);
            m_RaidBattleQuestCardDeckBase.IsEnablePartyStatus = true;

            // ローディング
            pLayoutObject = pLayoutProduct.GetLayoutControl("Loading");
            m_RaidBattleQuestPartyLoading = new g_RaidBattleQuestPartyLoading(pLayoutObject);

            // パーティID
            pLayoutObject = pLayoutProduct.GetLayoutControl("PartyId");
            m_LabelPartyId = Util.GetComponent<UILabel>(pLayoutObject, "Label_Id", true);
            UILabel label_Id = Util.GetComponent<UILabel>(pLayoutObject, "Label_InfoTitle", true);
            Util.SetText(label_Id, Util.GetGuiText("$quest_rece_030"), true);
            // The copy button is looked up by name below the PartyId section.
            m_ButtonCopyPartyId = Util.FindAllChildrenGameObject(pLayoutObject, "Button");

            // パーティコメント
            pLayoutObject = pLayoutProduct.GetLayoutControl("Comment");
            m_RaidBattleQuestComment = new g_RaidBattleQuestComment(pLayoutObject);
        }

        /// <summary>
        /// 更新(自動で呼ばれます)
        /// </summary>
        void Update()
        {
            // Both views are dereferenced every frame, so Create must have run first.
            m_RaidBattleQuestCardDeckBase.OnUpdate();

            m_RaidBattleQuestPartyLoading.OnUpdate(false);
        }

        /// <summary>
        /// パーティIDを文字列に変換する
        /// </summary>
        /// <param name="id">変換するパーティID</param>
        /// <returns>変換された文字列</returns>
        public static string PartyIdToStr(uint id)
        {
            // Uses the "D" format: plain decimal digits with no padding or separators, so 4096
            // becomes "4096".
            return id.ToString("D");
        }
    }
}
