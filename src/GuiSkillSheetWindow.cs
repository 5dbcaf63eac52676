/*
 * Runs a skill-sheet screen where the player opens panels on a job card's sheet by spending colour
 * stones or panel tickets. Each panel type has its own confirmation dialog, and a shop purchase is
 * offered when a panel cannot be opened. _InitFunc builds the count rows, the sheet list, a
 * completion popup and one release dialog per kind, and list events then call
 * __OnClickReleasePanel, __OnClickAutoReleasePanel and __OnClickToggleTicket. OnUpdate steps a
 * state machine over m_Status: dialog buttons come back through __OnClickOK, a confirmed release
 * queues a network command, and effects play before the screen returns to WaitSkillSelect. The
 * click handlers return at once unless m_Status holds the state they expect, so the order of
 * states gates all input.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Ixrelin.Db;
using Ixrelin.Gui;
using DataSheet = Ixrelin.DataSheet;
using JobCardInfo = Ixrelin.Db.DbManager.JobCardInfo;
using ElementSheet = Ixrelin.Db.DbManager.ElementSheet;
using ElementPanel = Ixrelin.Db.DbManager.ElementPanel;
using MailItem = Ixrelin.Db.DbManager.MailItem;

///////////////////////////////////////////////////////////////////////////////
//【ios/Android共通かつ、アセットから使用されているクラス名】GuiSkillSheetWindow
public class GuiSkillSheetWindow : GuiBaseWindow
{
    /// <summary>
    /// OnUpdate polls these values each frame and the handlers move between them. Most input is
    /// accepted only in WaitSkillSelect, and the release dialog's buttons only in AskReleasePanel.
    /// </summary>
    public enum Status
    {
        Init,
        WaitHide,
        //選択中
        AskReleasePanel,
        /// <summary>
        /// Entered from __OnClickOK. OnUpdate waits here until the dialog's hide has finished, then
        /// branches to the purchase flow or to _ReleasePanelSelect.
        /// </summary>
        WaitHideReleasePanel,
        //一括開放
        AskAutoReleasePanel,
        /// <summary>
        /// Held while the queued JobSheet or JobSheetAuto command, tracked through m_TaskId, is
        /// still pending.
        /// </summary>
        WaitReleasePanelCommand,

        WaitSkillSelect,

        /// <summary>
        /// A 0.5 second pause after the release effect starts; only a last-panel release goes on to
        /// WaitComplateEffect and the completion popup.
        /// </summary>
        WaitEffect,
        WaitComplateEffect,
        WaitHideEffect,

        /// <summary>
        /// A one-frame state that restores the back button and list taps before settling in
        /// WaitSkillSelect.
        /// </summary>
        ToSkillSelect,
        ReturnToTitle,

        /// <summary>
        /// AskBuy starts the shop check flow, and WaitFairyStoneBuy polls it until it reports
        /// finished.
        /// </summary>
        AskBuy,
        WaitFairyStoneBuy,
        BuyDoIt,
        WaitBuyCommand,

        WaitMsg,
    }

    /// <summary>
    /// Holds the count rows shown with the sheet. There are eight colour-stone rows from layout
    /// controls Element01 to Element08, mapped in order to ColorStoneKind 0 to 7, and four ticket
    /// rows Ticket01 to Ticket04, mapped to SkillPanelTicketKind 0 to 3. Only one group is visible
    /// at a time; SetActive chooses it from the list's ticket mode.
    /// </summary>
    public class ElementInfoSet
    {
        private GuiProduct m_Cmp;

        public GameObject m_RootObj;
        public GameObject m_Obj;

        /// <summary>
        /// These sizes must match the loop bounds of 8 and 4 used in the constructor, Apply,
        /// SetActive and TutorialElementWidgets.
        /// </summary>
        private Info[] m_InfoArray = new Info[8];
        private Info[] m_TicketInfoArray = new Info[4];

        private ElementInfoSet()
        {
        }
        public ElementInfoSet(GuiProduct cmp)
        {
            m_Cmp = cmp;
            for (int idx = 0; idx < 8; ++idx)
            {
                // The two-digit format in _GetName turns idx 0 into "Element01" and idx 7 into
                // "Element08".
                string name = _GetName(idx);
                GameObject obj = cmp.GetLayoutControl(name);
                m_InfoArray[idx] = new Info();
                m_InfoArray[idx].m_ElementInfo = new ElementInfo(obj, (Constants.ColorStoneKind)idx);
            }
            for (int idx = 0; idx < 4; ++idx)
            {
                // Ticket rows pass ColorStoneKind.Max, so ElementInfo takes its ticket branch for
                // the row's name, colour and icon.
                string name = "Ticket0"+(idx+1);
                GameObject obj = cmp.GetLayoutControl(name);
                m_TicketInfoArray[idx] = new Info();
                m_TicketInfoArray[idx].m_ElementInfo = new ElementInfo(obj, Constants.ColorStoneKind.Max, (Constants.SkillPanelTicketKind)idx);
            }
        }
        private string _GetName(int idx)
        {
            return "Element" + (idx + 1).ToString("D2");
        }

        /// <summary>
        /// Refreshes every stone row and every ticket row from the card, whichever group is
        /// visible, so a later mode switch already shows current numbers.
        /// </summary>
        public void Apply(JobCardInfo info)
        {
            for (int idx = 0; idx < 8; ++idx)
            {
                if (m_InfoArray[idx] != null )
                {
                    m_InfoArray[idx].m_ElementInfo.Apply(info);
                }
            }
            for (int idx = 0; idx < 4; ++idx)
            {
                m_TicketInfoArray[idx].m_ElementInfo.Apply(info);
            }
        }

        //ボタン配置のために1コマ不要なのでアクティブを適宜分ける
        public void SetActive(bool bIsTicket)
        {
            // The flag is raised only for the span of the Show() calls below and lowered again at
            // the end, so it does not carry over to later shows of this product.
            m_Cmp.m_bIsSkipShowActionShowLoopLayout = true;

            for (int idx = 0; idx < 8; ++idx)
            {
                if (m_InfoArray[idx] != null)
                {
                    // Stone rows are active outside ticket mode and ticket rows inside it. Show()
                    // is called only on the group being turned on.
                    Util.SetActive(m_InfoArray[idx].m_ElementInfo.Obj, !bIsTicket);
                    if( !bIsTicket ) m_InfoArray[idx].m_ElementInfo.Cmp.Show();
                }
            }

            for (int idx = 0; idx < 4; ++idx)
            {
                Util.SetActive(m_TicketInfoArray[idx].m_ElementInfo.Obj, bIsTicket);
                if( bIsTicket ) m_TicketInfoArray[idx].m_ElementInfo.Cmp.Show();
            }

            m_Cmp.m_bIsSkipShowActionShowLoopLayout = false;
        }

        /// <summary>
        /// Gathers every UIWidget under the stone rows for the tutorial, including inactive ones,
        /// and leaves out the row at index 6. Ticket rows are not included.
        /// </summary>
        public UIWidget[] TutorialElementWidgets
        { get
            {
                List<UIWidget> list = new List<UIWidget>();
                for (int idx = 0; idx < 8; ++idx)
                {
                    if (idx == 6) continue;

                    GameObject obj = m_InfoArray[idx].m_ElementInfo.Obj;
                    if (obj)
                    {
                        UIWidget[] cmps = obj.GetComponentsInChildren<UIWidget>(true);
                        if (0 < cmps.Length)
                        {
                            list.AddRange(cmps);
                        }
                    }
                }

                return list.ToArray();
            }
        }


        /// <summary>
        /// A wrapper around one row's ElementInfo; the arrays hold these wrappers rather than the
        /// rows themselves.
        /// </summary>
        public class Info
        {
            public ElementInfo m_ElementInfo;
        }
    }

    /// <summary>
    /// One count row. The constructor finds the icon, name, count label and progress bar among the
    /// row object's children by fixed names. It then colours them for a stone kind or, when the
    /// stone kind is Max, for a ticket kind.
    /// </summary>
    public class ElementInfo
    {
        private GuiProduct m_Cmp;
        private GameObject m_Obj;
        private UILabel m_Name;
        private UILabel m_Count;
        private UISlider m_Slider;
        private UISprite m_Icon;

        /// <summary>
        /// Max in m_Kind marks a ticket row and Max in m_TicketKind marks a stone row; Apply tests
        /// m_TicketKind to choose which count to show.
        /// </summary>
        private Constants.ColorStoneKind m_Kind = Constants.ColorStoneKind.Max;
        private Constants.SkillPanelTicketKind m_TicketKind = Constants.SkillPanelTicketKind.Max;
        public ElementInfo(GameObject go, Constants.ColorStoneKind kind
                    , Constants.SkillPanelTicketKind ticketKind = Constants.SkillPanelTicketKind.Max
            )
        {
            m_Cmp = go.GetComponent<GuiProduct>();
            m_Obj = go;
            m_Kind = kind;
            m_TicketKind = ticketKind;

            m_Icon = Util.GetComponent<UISprite>(go, "Sprite_icon");
            m_Name = Util.GetComponent<UILabel>(go, "Label_Name");
            m_Count = Util.GetComponent<UILabel>(go, "Label_Num");
            m_Slider = Util.GetComponent<UISlider>(go, "ControlProgressBar");

            Color col = Util.GetStoneColor(kind);
            // The name key adds two to the stone kind and pads it to three digits, so kind 0 gives
            // "$jobcard_002" and kind 5 gives "$jobcard_007". Ticket rows overwrite this value
            // below.
            string sheetName = "$jobcard_" + ((int)kind + 2).ToString("D3");
            string iconStr = string.Empty;
            if( kind != Constants.ColorStoneKind.Max )
            {
                iconStr = Ixrelin.Gui.Util.GetStoneIcon(kind);
            }
            else
            {
                sheetName = Util.GetPanelTicketText(ticketKind);
                col = Util.GetPanelTicketFontColor(ticketKind);
                iconStr = Util.GetPanelTicketIcon(ticketKind);
            }

            Util.SetText(m_Name, Util.GetGuiText(sheetName));
            Util.SetLabelEffectColor(m_Name, col);
            Util.SetLabelEffectColor(m_Count, col);
            if (m_Slider)
            {
                // Making the tween's from and to equal pins the bar to the row colour, so the
                // tween shows that colour without changing it.
                TweenColor tc = m_Slider.gameObject.GetComponentInChildren<TweenColor>();
                if (tc)
                {
                    tc.from = tc.to = col;
                }
            }

            Util.SetSprite(m_Icon, iconStr);

            //闇能力石は同じ画像を使う
            if (kind == Constants.ColorStoneKind.DarkMatterStone)
            {
                Util.SetWidgetEnable(go, false);
            }
        }

        public GameObject Obj { get { return m_Obj; } }
        public GuiProduct Cmp { get { return m_Cmp; } }

        /// <summary>
        /// Writes the owned stone count, or the ticket count for a ticket row, into the count label
        /// as a six-digit zero-padded number; for example, 42 becomes "000042".
        /// </summary>
        public void Apply(JobCardInfo info)
        {
            int total = 0;
            uint count = 0;
            uint max = Util.GetElementCount(m_Kind, null);

            if( m_TicketKind != Constants.SkillPanelTicketKind.Max )
            {
                max = Util.GetTicketCount(m_TicketKind);
            }
            Util.SetText(m_Count, Util.GetGuiText(max.ToString("D6")));
            if (m_Slider)
            {
                float r = ((float)count / (float)total);
                m_Slider.value = r;
            }
        }
    }

    /// <summary>
    /// The confirmation dialog shown when a sheet panel is tapped. The base class fills the shared
    /// parts: the title, the required stones or tickets with owned counts, the status text, and
    /// which of the OK, cancel and buy buttons appear. Subclasses fill the detail area for their
    /// Kind. Button clicks are delivered to the owning GuiSkillSheetWindow, not to this component.
    /// </summary>
    public class BaseReleasePanelWindow : GuiBaseWindow
    {
        /// <summary>
        /// The number of requirement rows in the dialog; Set fills at most this many from the
        /// panel's skill levels.
        /// </summary>
        private const int MAX_NEED_SEED = 2;
        /// <summary>
        /// The status label takes this width while the buy button is visible. Otherwise Set
        /// restores the width read from the layout in _Init.
        /// </summary>
        private const int LABEL_SPEC_WIDTH_WITH_BUTTON = 620;
        public enum Kind
        {
            Param,
            Job,
            Weapon,
            Skill,

            Max
        }
        private Kind m_Kind = Kind.Max;

        private GameObject m_BuyButtonObj;
        private UILabel m_LabelBuyButton;

        private UILabel m_LabelTitle;
        private UILabel m_LabelDesc;
        private UILabel m_LabelSpec;
        private UISprite m_SpriteWindow;
        private UISprite m_Sprite_icon;
        private GameObject[] m_ButtonObjs = new GameObject[MAX_NEED_SEED];
        private UISprite[] m_SpriteNeedSeeds = new UISprite[2];
        private UILabel[] m_LabelNeedSeedNames = new UILabel[2];
        private UILabel[] m_LabelNeedSeedNums = new UILabel[2];

        /// <summary>
        /// Layout values captured once in _Init, so that each Set resizes from the original size
        /// rather than from the size left by the previous call.
        /// </summary>
        private int m_WindowHeight;
        private int m_LabelSpecWidth;

        public BaseReleasePanelWindow() { }

        /// <summary>
        /// The first dialog button, wired to __OnClickOK_0; the tutorial reads its collider.
        /// </summary>
        public GameObject OKButton { get { return m_ButtonObjs[0]; } }

        /// <summary>
        /// Picks the component type and resident layout for the kind, instantiates the layout under
        /// parent, adds the component, and runs _Init with the sheet window that will receive the
        /// clicks. Returns null when the layout could not be created.
        /// </summary>
        public static BaseReleasePanelWindow Create(GuiProduct parent, GuiSkillSheetWindow window, Kind kind)
        {
            GuiManager.ResidentResource guiResource = GuiManager.ResidentResource.Max;
            System.Type t = null;
            switch (kind)
            {
                case Kind.Param: t = typeof(ParamReleasePanelWindow); guiResource = GuiManager.ResidentResource.g_LayoutSkillPanelRelease; break;
                case Kind.Skill: t = typeof(SkillReleasePanelWindow); guiResource = GuiManager.ResidentResource.g_LayoutSkillPanelReleaseSkill; break;
                case Kind.Job: t = typeof(JobReleasePanelWindow); guiResource = GuiManager.ResidentResource.g_LayoutSkillPanelReleaseJob; break;
                case Kind.Weapon: t = typeof(WeaponReleasePanelWindow); guiResource = GuiManager.ResidentResource.g_LayoutSkillPanelReleaseWeapon; break;
            }
            GameObject go = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, guiResource
                                        , null, new GuiProduct.CreateControlInstanceArg(parent.gameObject));

            BaseReleasePanelWindow ret = null;
            if (go)
            {
                // The kind is stored before _Init runs, so Set and the subclasses can read it.
                ret = go.AddComponent(t) as BaseReleasePanelWindow;
                ret.m_Kind = kind;
                ret._Init(parent, window);
            }
            return ret;
        }
        /// <summary>
        /// Sets m_CreatePanel before base._Init runs, then puts the dialog at message-box panel
        /// depth and looks up each labelled part by its layout name. A control missing from the
        /// layout is skipped, and its fields stay null.
        /// </summary>
        protected virtual void _Init(GuiProduct parent, GuiSkillSheetWindow window)
        {
            m_CreatePanel = true;
            base._Init();

            GameObject go = base.gameObject;
            GuiProduct cmp = m_Cmp;

            cmp.m_bIsSkipShowLoopColliderEnable = true;

            m_Panel.depth = GuiManager.Instance.GetPanelDepth(Constants.PanelKind.MessageBox);

            go = cmp.GetLayoutControl("window");
            if (go)
            {
                Util.SetText(go.GetComponentInChildren<UILabel>(), Util.GetGuiText("$jobcard_015"));
                m_SpriteWindow = Util.GetComponent<UISprite>(go, "UISlicedSprite_window");

                // The baseline height; Set subtracts 100 from it for panels that cannot be opened.
                m_WindowHeight = m_SpriteWindow.height;
            }
            go = cmp.GetLayoutControl("Line1_Title");
            if (go)
            {
                Util.SetText(go.GetComponentInChildren<UILabel>(), Util.GetGuiText("$jobcard_016"));
            }
            go = cmp.GetLayoutControl("Line2_Title");
            if (go)
            {
                Util.SetText(go.GetComponentInChildren<UILabel>(), Util.GetGuiText("$jobcard_017"));
            }
            go = cmp.GetLayoutControl("CardSortJobIcon");
            if (go)
            {
                m_LabelTitle = Util.GetComponent<UILabel>(go, "Label_Title");
                m_LabelDesc = Util.GetComponent<UILabel>(go, "Label_1a");
                m_Sprite_icon = Util.GetComponent<UISprite>(go, "Sprite_icon");
            }
            go = cmp.GetLayoutControl("CardSortElementIcon");
            if (go)
            {
                m_LabelSpec = Util.GetComponent<UILabel>(go, "Label_Spec01");
                m_LabelSpecWidth = m_LabelSpec.width;

                for (int idx = 0; idx < MAX_NEED_SEED; ++idx)
                {
                    string add = (idx + 1).ToString();
                    m_SpriteNeedSeeds[idx] = Util.GetComponent<UISprite>(go, "Sprite_Icon" + add);
                    m_LabelNeedSeedNames[idx] = Util.GetComponent<UILabel>(go, "Label_Name" + add);
                    m_LabelNeedSeedNums[idx] = Util.GetComponent<UILabel>(go, "Label_Num" + add);
                }
            }
            go = cmp.GetLayoutControl("Ok_button1");
            if (go)
            {
                // SetUpButton receives the sheet window's GameObject and a method name. As a
                // result, the three buttons call __OnClickOK_0, __OnClickOK_1 and __OnClickOK_2 on
                // GuiSkillSheetWindow, which forward indices 0, 1 and 2.
                m_ButtonObjs[0] = Util.SetUpButton(
                                            go
                                            , window.gameObject, "__OnClickOK_0"
                                            , "$sys_answer_01", "Button"
                                            );
            }
            go = cmp.GetLayoutControl("OK_button2");
            if (go)
            {
                m_ButtonObjs[1] = Util.SetUpButton(
                                            go
                                            , window.gameObject, "__OnClickOK_1"
                                            , "$sys_cancel", "Button"
                                            );
            }
            go = cmp.GetLayoutControl("Button_Buy");
            if (go)
            {
                // The buy button starts with no text; Set chooses its label each time the dialog
                // is filled.
                m_BuyButtonObj = Util.SetUpButton(
                                            go
                                            , window.gameObject, "__OnClickOK_2"
                                            , string.Empty, "Button"
                                            );
                m_LabelBuyButton = Util.GetComponent<UILabel>(m_BuyButtonObj, "Label");
            }
        }

        /// <summary>
        /// Fills the dialog for one panel. Reads the list's ticket mode and whether the panel can
        /// be opened, picks up to two skill levels as requirement rows, and chooses the title,
        /// status and buy-button texts. It then decides which buttons show and how tall the window
        /// is. Subclasses call this first and then fill their own area.
        /// </summary>
        public virtual void Set(ElementSheet sheet, ElementPanel panel, int idxPanel)
        {
            GuiSkillSheetMenu menu = GuiManager.Instance.GetProduct<GuiSkillSheetMenu>();

            bool bIsShowButton = false;

            // Index 15 is treated as the sheet's last panel, the same test __OnClickReleasePanel
            // uses to set m_bIsLastPanel.
            bool bIsLastPanel = (idxPanel == 15);

            bool bIsUseTickets = menu.skillSheetWindow.m_SkillSheetList.IsUseTickets;

            // Whether the panel can be opened is judged with the list's ticket mode, so the same
            // panel can be openable in one mode and need a purchase in the other.
            bool bIsUsingPanel = panel.canOpenPanel(null, false, bIsUseTickets);
            bool bIsShowBuyButton = false;

            // Levels are searched from index 2 down to 0, so the highest levels that have a record
            // fill the rows first; the last panel searches upward from 0. For example, if levels 0
            // and 2 have records and level 1 has none, the rows become 2 then 0 normally, and 0
            // then 2 on the last panel.
            int[] idxList = new int[] { 2, 1, 0 };
            Constants.SkillPanelTicketKind ticketkind = bIsUseTickets ? Ixrelin.Gui.Util.GetSkillPanelTicketKind(panel): Constants.SkillPanelTicketKind.Max;
            if( bIsLastPanel )
            {
                idxList = new int[] { 0, 1, 2 };
            }

            // -1 marks a row with no level, and the display loop hides such rows.
            int[] prevIdxList = new int[] { -1, -1 };
            int prev_cnt = 0;

            DataSheet.SkillSheet3.SkillRecord info = panel.getPanelSkill();
            for ( int idx = 0; idx < 3; ++idx )
            {
                int check_idx = idxList[idx];
                DataSheet.NameSheet.NameRecord level_sheet = panel.getPanelSkillLevel(check_idx);
                if( level_sheet == null ) continue;
                // prevIdxList has two slots, so a third level found after both are filled is not
                // kept.
                if (prev_cnt >= prevIdxList.Length) break;
                prevIdxList[prev_cnt] = check_idx;
                ++prev_cnt;
            }

            Util.SetText(m_LabelTitle, Util.GetGuiText(panel.GetPanelTitle2()));
            switch (m_Kind)
            {
                case Kind.Param:
                    {
                        string text0 = panel.GetAbilitySkillItem().GetHelp();
                        Util.SetText(m_LabelDesc, Util.GetGuiText(text0));

                        Util.SetSprite(m_Sprite_icon, Util.GetAutoAbilityTypeIcon(info.GetFlag04()));
                    }
                    break;
            }

            // bIsShowButton is set only in this branch, so it stays false for panels 0 to 14.
            if( bIsLastPanel )
            {
                //最終パネルは、見える範囲を全部調べる
                bIsShowButton = panel.canOpenPanelEnable(null);

                // On the last panel the buy button also needs the worldwide-service check. On
                // other panels, any panel that cannot be opened gets the buy button.
                if (GuiManager.Instance.IsServiceWorldWide() && !bIsUsingPanel)
                {
                    bIsShowBuyButton = true;
                }
            }
            else
            {
                //1～3つめは使用可能であれば次へ
                if (!bIsUsingPanel)
                {
                    bIsShowBuyButton = true;
                }
            }

            if (bIsShowBuyButton)
            {
                // Ticket mode or the last panel shows "$shop_info_002"; other panels show
                // "$jobcard_032".
                Util.SetText(m_LabelBuyButton, Util.GetGuiText(bIsUseTickets || bIsLastPanel ? "$shop_info_002" : "$jobcard_032"));
            }

            // The status label is narrowed to 620 while the buy button is visible so the two share
            // the line, and it returns to its layout width otherwise.
            m_LabelSpec.width = bIsShowBuyButton ? LABEL_SPEC_WIDTH_WITH_BUTTON : m_LabelSpecWidth;
            // One of six keys is chosen by three tests: crystal panels use 018 or 019, ticket mode
            // uses 028 or 029, and stone mode uses 010 or 011. In each pair, the first key is used
            // when the panel can be opened.
            Util.SetText(m_LabelSpec, Util.GetGuiText(
                                panel.usingCrystal() ?
                                    (bIsUsingPanel ? "$jobcard_018" : "$jobcard_019")
                                    :
                                    (bIsUseTickets ?
                                        (bIsUsingPanel ? "$jobcard_028" : "$jobcard_029")
                                        :
                                        (bIsUsingPanel ? "$jobcard_010" : "$jobcard_011")
                                        )
                                    )
                        );

            // Fills the two requirement rows from prevIdxList; each row's icon, name and count are
            // enabled or hidden together.
            for (int idx = 0; idx < 2; ++idx)
            {
                int idx_kind = prevIdxList[idx];
                bool bIsIdxKind = idx_kind != -1;
                // In ticket mode on a non-crystal panel only the first row is kept, since that row
                // shows the summed need of all three tickets.
                if (
                    bIsIdxKind
                    && 
                        (
                            (bIsUseTickets && !panel.usingCrystal() && 0 < idx)
                        )
                    )
                {
                    bIsIdxKind = false;
                }
                Util.SetEnable(m_SpriteNeedSeeds[idx], bIsIdxKind);
                Util.SetEnable(m_LabelNeedSeedNames[idx], bIsIdxKind);
                Util.SetEnable(m_LabelNeedSeedNums[idx], bIsIdxKind);
                if (!bIsIdxKind) continue;

                DataSheet.NameSheet.NameRecord level_sheet = panel.getPanelSkillLevel(idx_kind);
                int need = panel.getConditionValue(idx_kind);
                Constants.ColorStoneKind kind = panel.getConditionKind(idx_kind);
                uint cur = Util.GetElementCount(kind, null);

                // A need of zero or less means the level has no cost, and the row's texts are left
                // empty.
                bool bIsValidCondition = 0 < need;

                string colMacroStr = Util.GetColorMacroString(GuiManager.Instance.GetFontColorIndexElementKind(kind));
                string reset_macro = Util.GetColorMacroString(0);
                string ticketName = string.Empty;

                string icon = Util.GetStoneIcon(kind);
                Color col = Util.GetStoneColor(kind);
                if ( bIsUseTickets && !panel.usingCrystal() )
                {
                    // Ticket mode replaces the stone need with the sum of the three ticket needs
                    // (for example 1 + 2 + 0 = 3). It also replaces the owned count with the count
                    // of this panel's ticket kind.
                    need = panel.needPanelTicket1 + panel.needPanelTicket2 + panel.needPanelTicket3;
                    cur = Util.GetTicketCount(ticketkind);
                    colMacroStr = Util.GetColorMacroString((int)Util.GetPanelTicketFontColorIndex(ticketkind));
                    ticketName = Util.GetPanelTicketText(ticketkind);
                    icon = Util.GetPanelTicketIcon(ticketkind);
                    col = Util.GetPanelTicketFontColor(ticketkind);
                }
                Util.SetEnable(m_SpriteNeedSeeds[idx], bIsValidCondition);
                Util.SetSprite(m_SpriteNeedSeeds[idx], icon, null);

                string text;
                if ( bIsValidCondition )
                {
                    // The name line reads as the level label or ticket name followed by "x" and
                    // the need, for example "…x3".
                    text = Util.GetGuiText(string.IsNullOrEmpty(ticketName) ? level_sheet.GetLabel() : ticketName).GetDisplayText() + "x" + need.ToString();
                }
                else
                {
                    text = string.Empty;

                    //なしテキスト表示
                    if (!bIsShowButton)
                    {
                        // Because bIsShowButton can only be true on the last panel, a cost-free
                        // level on any other panel hides the buy button and puts the level's label
                        // into the status text instead.
                        bIsShowBuyButton = false;
                        Util.SetText(m_LabelSpec, Util.GetGuiText(level_sheet.GetLabel()));
                    }
                }
                Util.SetLabelEffectColor(m_LabelNeedSeedNames[idx], col);
                Util.SetText(m_LabelNeedSeedNames[idx], Util.GetGuiText(text));

                if ( bIsValidCondition )
                {
                    // The owned-count line is the label text, a space, and the count in six digits
                    // inside a colour macro and a reset macro, so 7 stones appear as "000007" in
                    // the stone's font colour.
                    text = Util.GetGuiText("$card_info_015").GetDisplayText() + " " + colMacroStr + cur.ToString("D6") + reset_macro;
                }
                else
                {
                    text = string.Empty;
                }
                Util.SetText(m_LabelNeedSeedNums[idx], Util.GetGuiText(text));

            }

            // The cancel button appears only for openable panels. Otherwise the OK button alone
            // closes the dialog, because __OnClickOK does not treat index 0 as a confirmation when
            // the panel cannot open.
            Util.SetActive(m_ButtonObjs[1], bIsUsingPanel);
            // A panel that cannot be opened drops 100 from the stored height, so a window 400 high
            // becomes 300.
            m_SpriteWindow.height = m_WindowHeight - (bIsUsingPanel ? 0 : 100);

            Util.SetActive(m_BuyButtonObj, bIsShowBuyButton);
        }
    }

    /// <summary>
    /// Param dialogs use only the base layout; the Param case in the base Set fills the description
    /// and icon.
    /// </summary>
    public class ParamReleasePanelWindow : BaseReleasePanelWindow
    {
        public ParamReleasePanelWindow(){}

        protected override void _Init(GuiProduct parent, GuiSkillSheetWindow window)
        {
            base._Init(parent, window);
        }
    }

    /// <summary>
    /// Adds two comparison lines to the base dialog, HP rate against HP and MP rate against MP.
    /// Each line shows the old value, an arrow and the new value, with up/down colouring.
    /// </summary>
    public class SkillReleasePanelWindow : BaseReleasePanelWindow
    {
        private const int MAX_LINE = 2;

        private UILabel[] m_Label_1a = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1b = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1c = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1arrow = new UILabel[MAX_LINE];

        public SkillReleasePanelWindow() { }

        protected override void _Init(GuiProduct parent, GuiSkillSheetWindow window)
        {
            base._Init(parent, window);

            GameObject go = base.gameObject;
            GuiProduct cmp = m_Cmp;

            go = cmp.GetLayoutControl("CardSortJobIcon");

            for (int idx = 0; idx < MAX_LINE; ++idx)
            {
                string add = "Label_" + (idx + 1).ToString();

                m_Label_1a[idx] = Util.GetComponent<UILabel>(go, add + "a", true);
                m_Label_1b[idx] = Util.GetComponent<UILabel>(go, add + "b", true);
                m_Label_1c[idx] = Util.GetComponent<UILabel>(go, add + "c", true);
                m_Label_1arrow[idx] = Util.GetComponent<UILabel>(go, add + "arrow", true);
            }
        }

        /// <summary>
        /// The base Set runs first so the shared parts are filled before the two rows. Row 0 adds
        /// "%" to both values, and row 1 shows plain numbers.
        /// </summary>
        public override void Set(ElementSheet sheet, ElementPanel panel, int idxPanel)
        {
            base.Set(sheet, panel, idxPanel);

            JobCardInfo card = panel.GetJobCardInfo();

            int hp_rt, mp_rt, hp, mp;
            panel.GetJobAbiliyParam(out hp_rt, out mp_rt, out hp, out mp);

            int idx = 0;

            Util.SetText(m_Label_1a[idx], Util.GetGuiText("$jobcard_020"));
            Util.SetText(m_Label_1b[idx], Util.GetGuiText(hp_rt.ToString() + "%"));
            Util.SetText(m_Label_1arrow[idx], Util.GetGuiText("＞＞"));
            Util.SetText(m_Label_1c[idx], Util.GetGuiText(hp.ToString() + "%"));
            Util.SetLabelUpDownColor(m_Label_1c[idx], hp_rt, hp, m_Label_1b[idx]);

            ++idx;

            Util.SetText(m_Label_1a[idx], Util.GetGuiText("$jobcard_021"));
            Util.SetText(m_Label_1b[idx], Util.GetGuiText(mp_rt.ToString()));
            Util.SetText(m_Label_1arrow[idx], Util.GetGuiText("＞＞"));
            Util.SetText(m_Label_1c[idx], Util.GetGuiText(mp.ToString()));
            Util.SetLabelUpDownColor(m_Label_1c[idx], mp, mp_rt, m_Label_1b[idx]);
        }
    }

    /// <summary>
    /// Adds a job card thumbnail, the job name and its help text to the base dialog.
    /// </summary>
    public class JobReleasePanelWindow : BaseReleasePanelWindow
    {
        private UILabel m_Label_Name;
        private UILabel m_Label_Num;
        private UILabel m_Label_Help;

        private GuiEquipmentList.EquipmentItem m_EquipItem;
        private GuiEquipmentList.EquipmentItemInfo m_EquipItemInfo;

        public JobReleasePanelWindow() { }

        protected override void _Init(GuiProduct parent, GuiSkillSheetWindow window)
        {
            base._Init(parent, window);

            GameObject go = base.gameObject;
            GuiProduct cmp = m_Cmp;
            go = cmp.GetLayoutControl("CardSortJobIcon");
            m_Label_Name = Util.GetComponent<UILabel>(go, "Label_Name");
            m_Label_Num = Util.GetComponent<UILabel>(go, "Label_Num");
            m_Label_Help = Util.GetComponent<UILabel>(go, "Label_Help");

            go = cmp.GetLayoutControl("CardFrame");
            // A thumbnail item is created on the CardFrame control and wrapped in an
            // EquipmentItem, so the job card is drawn through the equipment list's item and frame
            // code.
            GuiCardThumbnailList.Item item = new GuiCardThumbnailList.Item(0);
            item.Create(go, go);
            m_EquipItem = new GuiEquipmentList.EquipmentItem(item);
        }

        public override void Set(ElementSheet sheet, ElementPanel panel, int idxPanel)
        {
            base.Set(sheet, panel, idxPanel);

            var job = panel.GetJobInfo();

            m_EquipItemInfo = new GuiEquipmentList.EquipmentItemInfo(job);
            m_EquipItem.SetItem(0, m_EquipItemInfo);
            m_EquipItem.SetFrame(job, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);

            Util.SetText(m_Label_Name, Util.GetGuiText(job.GetTitle()));
            // The help key is the job's title key with "h" appended.
            Util.SetText(m_Label_Help, Util.GetGuiText(job.GetTitle() + "h"));
            Util.SetText(m_Label_Num);
        }

        /// <summary>
        /// The thumbnail is ticked each frame only once Set has created m_EquipItemInfo, so nothing
        /// updates before a job has been shown.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();

            if(m_EquipItemInfo != null)
            {
                m_EquipItem.m_Item.OnUpdate();
            }
        }
    }

    /// <summary>
    /// Adds a weapon thumbnail, up to eight stat rows comparing the previous weapon with this one,
    /// and the weapon's auto-ability display and tab.
    /// </summary>
    public class WeaponReleasePanelWindow : BaseReleasePanelWindow
    {
        /// <summary>
        /// Eight label rows exist. Set fills rows 0 to 6, and row 7 falls to the default case and
        /// is hidden.
        /// </summary>
        private const int MAX_LINE = 8;

        private UILabel m_Label_Title;
        private UISprite m_Sprite_icon;

        private GuiEquipmentList.EquipmentItem m_EquipItem;
        private GuiEquipmentList.EquipmentItemInfo m_EquipItemInfo;

        private GuiAutoAbilityList.AbilityDisplayItem m_AbilityDisplayItem;
        private GuiSelectEquipmentWindow.GuiEquipmentAutoAbilityTab m_EquipmentAutoAbilityTab;

        private UILabel[] m_Label_1a = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1b = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1c = new UILabel[MAX_LINE];
        private UILabel[] m_Label_1arrow = new UILabel[MAX_LINE];

        public WeaponReleasePanelWindow() { }

        protected override void _Init(GuiProduct parent, GuiSkillSheetWindow window)
        {
            base._Init(parent, window);

            GameObject go = base.gameObject;
            GuiProduct cmp = m_Cmp;

            go = cmp.GetLayoutControl("UniqueName");
            GuiCardThumbnailList.Item item = new GuiCardThumbnailList.Item(0);
            item.Create(go, go);
            m_EquipItem = new GuiEquipmentList.EquipmentItem(item);

            go = cmp.GetLayoutControl("CardSortJobIcon");
            m_Label_Title = Util.GetComponent<UILabel>(go, "Label_Title", true);
            m_Sprite_icon = Util.GetComponent<UISprite>(go, "Sprite_icon", true);
            for (int idx = 0; idx < MAX_LINE; ++idx)
            {
                string add = "Label_" + (idx + 1).ToString();

                m_Label_1a[idx] = Util.GetComponent<UILabel>(go, add + "a", true);
                m_Label_1b[idx] = Util.GetComponent<UILabel>(go, add + "b", true);
                m_Label_1c[idx] = Util.GetComponent<UILabel>(go, add + "c", true);
                m_Label_1arrow[idx] = Util.GetComponent<UILabel>(go, add + "arrow", true);
            }

            go = cmp.GetLayoutControl("Abilitytitle");
            Util.SetText(Util.GetComponent<UILabel>(go, "Label_Select", true), Util.GetGuiText("$card_deck_005"));

            go = cmp.GetLayoutControl("Ability");
            m_AbilityDisplayItem = new GuiAutoAbilityList.AbilityDisplayItem(go);

            // The ability tab is optional, which is why Set checks it for null before using it.
            go = cmp.GetLayoutControl("AbilityTab");
            if (go)
            {
                m_EquipmentAutoAbilityTab = new GuiSelectEquipmentWindow.GuiEquipmentAutoAbilityTab();
                m_EquipmentAutoAbilityTab.Create(this, m_AbilityDisplayItem, go);

                m_EquipmentAutoAbilityTab.m_bIsDeckSkin = false;
            }
        }

        public override void Set(ElementSheet sheet, ElementPanel panel, int idxPanel)
        {
            base.Set(sheet, panel, idxPanel);

            var equip = panel.GetWeaponInfo();
            var prev_equip = panel.GetPrevWeaponInfo();

            // Ability index 0 of the new weapon feeds the ability display.
            var ability_item = Ixrelin.Db.Api.GetAutoAbilityItemFromEquipment(equip, 0);
            // Without a previous weapon the arrow and new-value columns stay hidden, and
            // prev_equip is replaced by equip, so the old-value column shows this weapon's own
            // stats.
            bool bIsIncrease = prev_equip != null;

            m_EquipItemInfo = new GuiEquipmentList.EquipmentItemInfo(equip);
            m_EquipItem.SetItem(0, m_EquipItemInfo);
            m_EquipItem.SetFrame(equip, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);

            Util.SetText(m_Label_Title, Util.GetGuiText(equip.GetTitle()));

            if (prev_equip == null)
            {
                prev_equip = equip;
            }

            for (int idx = 0; idx < MAX_LINE; ++idx)
            {
                // A cur_status below zero disables the row; only the default case sets -1.
                int prev_status = -1, cur_status = 0;

                bool bIsGuiStar = false;
                bool bIsPercent = false;

                string text_prev_status = string.Empty, text_cur_status = string.Empty;

                switch (idx)
                {
                    case 0:
                        prev_status = prev_equip.GetVerifiedCost();
                        cur_status = equip.GetVerifiedCost();
                        break;
                    case 1:
                        prev_status = prev_equip.GetVerifiedPower();
                        cur_status = equip.GetVerifiedPower();
                        break;
                    case 2:
                        prev_status = prev_equip.GetVerifiedRange();
                        cur_status = equip.GetVerifiedRange();
                        break;
                    case 3:
                        // Rows 3 and 5 convert the raw stage or rarity into a star count first,
                        // while row 4 uses the phase value directly as the star count.
                        prev_status = Ixrelin.Db.Api.GetGuiStarCountForCritical(prev_equip.GetVerifiedStage());
                        cur_status = Ixrelin.Db.Api.GetGuiStarCountForCritical(equip.GetVerifiedStage());
                        bIsGuiStar = true;
                        break;
                    case 4:
                        prev_status = prev_equip.GetVerifiedPhase();
                        cur_status = equip.GetVerifiedPhase();
                        bIsGuiStar = true;
                        break;
                    case 5:
                        prev_status = Ixrelin.Db.Api.GetGuiStarCountForGuard(prev_equip.GetVerifiedRarity());
                        cur_status = Ixrelin.Db.Api.GetGuiStarCountForGuard(equip.GetVerifiedRarity());
                        bIsGuiStar = true;
                        break;
                    case 6:
                        prev_status = prev_equip.GetVerifiedSpeed();
                        cur_status = equip.GetVerifiedSpeed();
                        bIsPercent = true;
                        break;
                    default:
                        prev_status = -1;
                        cur_status = -1;
                        break;
                }

                bool isEnable = 0 <= cur_status;
                Util.SetEnable(m_Label_1a[idx], isEnable);
                Util.SetEnable(m_Label_1b[idx], isEnable);
                Util.SetEnable(m_Label_1arrow[idx], bIsIncrease && isEnable);
                Util.SetEnable(m_Label_1c[idx], bIsIncrease && isEnable);

                // Star rows repeat ★ by the count, so 3 gives "★★★", and a count of zero or less
                // leaves the text empty.
                if (bIsGuiStar)
                {
                    if (0 < prev_status)
                    {
                        text_prev_status = new string('★', prev_status);
                    }
                    if (0 < cur_status)
                    {
                        text_cur_status = new string('★', cur_status);
                    }
                }
                else
                {
                    // Numeric rows get a plus sign, so 12 gives "+12". Row 6 also gets "%", giving
                    // for example "+5%".
                    text_prev_status = "+" + prev_status.ToString();
                    text_cur_status = "+" + cur_status.ToString();
                    if (bIsPercent)
                    {
                        text_prev_status += "%";
                        text_cur_status += "%";
                    }
                }

                // The stat name key steps by ten per row: row 0 is "$chr_status_000", row 2 is
                // "$chr_status_020" and row 6 is "$chr_status_060".
                Util.SetText(m_Label_1a[idx], Util.GetGuiText("$chr_status_"+((int)(idx*10)).ToString("D3")));
                Util.SetText(m_Label_1b[idx], Util.GetGuiText(text_prev_status));
                Util.SetText(m_Label_1arrow[idx], Util.GetGuiText("＞＞"));
                Util.SetText(m_Label_1c[idx], Util.GetGuiText(text_cur_status));
                Util.SetLabelUpDownColor(m_Label_1c[idx], prev_status, cur_status, m_Label_1b[idx]);
            }

            m_AbilityDisplayItem.Set(ability_item);

            if (m_EquipmentAutoAbilityTab != null)
            {
                m_EquipmentAutoAbilityTab.SetInit(equip);
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if(m_EquipItemInfo != null)
            {
                m_EquipItem.m_Item.OnUpdate();
            }
        }
    }

    /// <summary>
    /// Whether the panel behind the open dialog could be opened when it was tapped. __OnClickOK
    /// reads this value to refuse a confirmation.
    /// </summary>
    private bool m_bIsCanOpen = true;

    private Status m_Status = Status.Init;
    private Ixrelin.Gui.Api.GuiHandle m_MsgHandle;
    /// <summary>
    /// The id of the queued network command; WaitReleasePanelCommand polls it through
    /// Util.IsExistTaskId.
    /// </summary>
    private uint m_TaskId = 0;

    /// <summary>
    /// The index into m_ReleasePanelWindows of the dialog in use; it stays Max until a panel is
    /// first tapped.
    /// </summary>
    private BaseReleasePanelWindow.Kind m_ActiveReleasePanel = BaseReleasePanelWindow.Kind.Max;
    /// <summary>
    /// One dialog per Kind, in enum order Param, Job, Weapon, Skill, created once by _InitFunc and
    /// reused for every panel.
    /// </summary>
    private BaseReleasePanelWindow[] m_ReleasePanelWindows = new BaseReleasePanelWindow[4];
    /// <summary>
    /// Set by __OnClickOK and read in WaitHideReleasePanel; it is true only for OK on an openable
    /// panel.
    /// </summary>
    private bool m_bIsReleasePanelOk = false;
    /// <summary>
    /// True when the tapped panel is index 15. It selects the finish-skip shop list and the
    /// completion popup, and auto release always clears it.
    /// </summary>
    private bool m_bIsLastPanel = false;
    /// <summary>
    /// True when the buy button closed the dialog, so WaitHideReleasePanel runs the purchase branch
    /// instead of a release.
    /// </summary>
    private bool m_bIsBuyTicketFlow = false;

    private UILabel m_LabelTitle = null;

    private GuiProduct m_Parent = null;
    private GameObject m_CompleteSheetObj = null;
    private GuiProduct m_CompleteSheetProduct = null;
    /// <summary>
    /// Seconds summed from the GUI delta time in the timed effect states; it is reset to zero on
    /// entering each of them.
    /// </summary>
    private float m_fStageTime = 0;

    /// <summary>
    /// The current panel's shop item. It is set only in the ticket purchase branch and cleared when
    /// the shop flow finishes.
    /// </summary>
    private MailItem m_BuyItem = null;
    private string m_ShopSaleId = null;

    private ElementInfoSet m_SkillSheetElementInfoSet;
    private GuiSkillSheetList m_SkillSheetList = null;
    private GuiCustomSkillSheetList m_CustomSkillSheetList = null;

    public GuiSkillSheetWindow()
    {
    }

    /// <summary>
    /// Instantiates the skill sheet layout under parent, adds this component, and stores parent
    /// before _Init; _InitFunc later uses parent as the home of the release dialogs. Returns null
    /// when the layout could not be created. _InitFunc must still be run to the end before the
    /// window is usable.
    /// </summary>
    public static GuiSkillSheetWindow Create(GuiProduct parent)
    {
        GameObject go;
        go = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutElementSeat
                                        , null, new GuiProduct.CreateControlInstanceArg(parent.gameObject));

        GuiSkillSheetWindow ret = null;
        if (go)
        {
            ret = go.AddComponent<GuiSkillSheetWindow>();
            ret.m_Parent = parent;
            ret._Init();
        }
        return ret;
    }
    /// <summary>
    /// Does only the light setup; the heavy building of lists, popup and dialogs happens in the
    /// _InitFunc coroutine.
    /// </summary>
    protected override void _Init()
    {
        base._Init();

        GameObject go = gameObject;
        GuiProduct cmp = m_Cmp;

        cmp.m_bIsSkipShowLoopColliderEnable = true;
        m_SkipStartHide = true;
    }


    //状態取得--------------------------------------------------------------------------------------
    public Status status { get { return m_Status; } }
    public ElementInfoSet skillSheetElementInfoSet { get { return m_SkillSheetElementInfoSet; } }
    public GuiSkillSheetList skillSheetList { get { return m_SkillSheetList; } }
    public GuiCustomSkillSheetList customSkillSheetList { get { return m_CustomSkillSheetList; } }

    public override int DepthOffset
    {
        get
        {
            return 50;
        }
    }

    /// <summary>
    /// Returns the dialog chosen by m_ActiveReleasePanel. Before any panel is tapped that value is
    /// Max, which is 4, one past the end of the four-slot array, so this accessor and the two
    /// tutorial properties need a panel to have been opened first.
    /// </summary>
    private BaseReleasePanelWindow _ActiveRelesePanelWindow { get { return m_ReleasePanelWindows[(int)m_ActiveReleasePanel]; } }
    public bool TutorialIsShowLoopRelesePanelWindow { get { return _ActiveRelesePanelWindow.Cmp.IsShowHideLoopLayoutControl(true); } }
    /// <summary>
    /// Finds the collider among the children of the active dialog's OK button.
    /// </summary>
    public BoxCollider TutorialReleasePanelOkButton { get
        {
            GameObject go = _ActiveRelesePanelWindow.OKButton;
            BoxCollider col = go.GetComponentInChildren<BoxCollider>();
            return col;
        }
    }
    
    /// <summary>
    /// Showing returns the state machine to WaitSkillSelect and hiding sets WaitHide, whatever flow
    /// was in progress.
    /// </summary>
    protected override void _OnShowHide(bool bIsShow)
    {
        m_Status = bIsShow ? Status.WaitSkillSelect : Status.WaitHide;
    }
    /// <summary>
    /// After the show finishes, the list is marked changed so it redraws with current data, and
    /// panel taps are enabled again.
    /// </summary>
    protected override void _OnFinishShowHide(bool bIsShow)
    {
        if (bIsShow)
        {
            //最新を取得
            Util.SetMarkAsChanged(m_SkillSheetList.gameObject);

            m_SkillSheetList.EnableReleasePanel = true;
        }
    }

    /// <summary>
    /// A coroutine that builds the screen over several frames. The caller must run it to the end,
    /// because the status becomes WaitSkillSelect only in the last step, and until then every click
    /// handler ignores input.
    /// </summary>
    public IEnumerator _InitFunc() 
    { 
        GuiProduct cmp = GetComponent<GuiProduct>();

        GameObject go = cmp.GetLayoutControl("Label01");
        if (go)
        {
            m_LabelTitle = go.GetComponentInChildren<UILabel>();
        }

        m_SkillSheetElementInfoSet = new ElementInfoSet(cmp);
        // The screen starts in stone mode, with stone rows shown and ticket rows hidden.
        m_SkillSheetElementInfoSet.SetActive(false);

        go = cmp.GetLayoutControl("Scroll01");
        m_SkillSheetList = go.AddComponent<GuiSkillSheetList>();
        // The list's own creation enumerator is stepped to its end here, yielding one frame per
        // step, so its setup is spread across frames.
        IEnumerator init_func = m_SkillSheetList._Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardElementSeatTab.ToString()));
        while (init_func.MoveNext())
        {
            yield return null;
        }
        // These delegates bind by method name, so renaming the handlers below breaks the links
        // without a compile error.
        m_SkillSheetList.m_OnClickReleasePanel.Add(new EventDelegate(this, "__OnClickReleasePanel"));
        m_SkillSheetList.m_OnClickAutoReleasePanel.Add(new EventDelegate(this, "__OnClickAutoReleasePanel"));
        m_SkillSheetList.m_OnClickToggleTicket.Add(new EventDelegate(this, "__OnClickToggleTicket"));

        // When s_InitTimer.IsStep returns true, one frame is yielded and the timer is restarted.
        // The same pattern follows each heavy step, splitting the work across frames.
        if (Util.s_InitTimer.IsStep("GuiSkillSheetWindow 1"))
        {
            yield return null;
            Util.s_InitTimer.Start();
        }

        go = cmp.GetLayoutControl("Scroll02");
        Util.SetActive(go, false);

        // The completion popup is instantiated from a resident resource and given its own
        // GuiProduct. Its UIPanel sits two depths above the list's scroll panel so it draws over
        // the list. It is parented to this window, filled with fixed texts, and left inactive
        // until a last panel is completed.
        GameObject label_obj = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_SkillPanelTittleLabel.ToString());
        if (label_obj )
        {
            GameObject obj = Ixrelin.Gui.Api.Instantiate(label_obj);
            if (obj)
            {
                cmp = obj.AddComponent<GuiProduct>();
                cmp.m_bIsSkipShowAction = true;
                cmp.HideLayoutAutoDeActive = true;
                var panel = obj.AddComponent<UIPanel>();
                panel.depth = m_SkillSheetList.scrollView.panel.depth + 2;

                m_CompleteSheetObj = obj;
                m_CompleteSheetProduct = cmp;

                Ixrelin.Effect.Util.SetParent(obj, gameObject, true);

                Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Text0"), Util.GetGuiText("$jobcard_022"));
                Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Text1"), Util.GetGuiText("$jobcard_023"));
                Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Loc"), Util.GetGuiText("$jobcard_024"));

                Util.SetActive(obj, false);
            }
        }

        if (Util.s_InitTimer.IsStep("GuiSkillSheetWindow 2"))
        {
            yield return null;
            Util.s_InitTimer.Start();
        }

        // Creates the four dialogs in Kind order, parented under m_Parent rather than under this
        // window.
        for ( int idx = 0; idx < (int)BaseReleasePanelWindow.Kind.Max; ++idx )
        {
            m_ReleasePanelWindows[idx] = BaseReleasePanelWindow.Create(m_Parent, this, (BaseReleasePanelWindow.Kind)idx);
            if (Util.s_InitTimer.IsStep("GuiSkillSheetWindow BaseReleasePanelWindow"))
            {
                yield return null;
                Util.s_InitTimer.Start();
            }
        }

        m_Status = Status.WaitSkillSelect; 
    }
    /// <summary>
    /// Advances the state machine by one step per frame. Waiting states break out until their
    /// condition holds, and states with no case here, such as AskReleasePanel, change only through
    /// the click handlers.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        switch (m_Status)
        {
            case Status.Init: break;
            case Status.WaitSkillSelect: break;

            case Status.WaitHideReleasePanel:
                {
                    if (!_ActiveRelesePanelWindow.IsFinish()) break;
                    // Purchase branch. In ticket mode it asks to buy the panel's shop item, and
                    // for the last panel in stone mode it asks for the finish-skip purchase. Any
                    // other panel switches the list to ticket mode and reopens the same panel's
                    // dialog.
                    if (m_bIsBuyTicketFlow)
                    {
                        m_ShopSaleId = Ixrelin.Db.Api.GetShopSaleId();

                        if ( m_SkillSheetList.IsUseTickets ) 
                        {
                            m_BuyItem = m_SkillSheetList.CurrentPanel.getShopItem();
                            m_Status = Status.AskBuy;
                        }
                        else
                        {
                            if( m_bIsLastPanel )
                            {
                                m_Status = Status.AskBuy;
                            }
                            else
                            {
                                // WaitSkillSelect must be set before __OnClickReleasePanel is
                                // called, because that handler returns at once in any other state.
                                m_SkillSheetList.EnableReleasePanel = true;
                                m_Status = Status.WaitSkillSelect;
                                m_SkillSheetList.__OnClickToggleTicket();
                                __OnClickReleasePanel();
                            }
                        }
                    }
                    else
                    {
                        // A close without purchase: m_bIsReleasePanelOk decides between releasing
                        // the panel and going back to the sheet.
                        _ReleasePanelSelect( m_bIsReleasePanelOk );
                    }
                }
                break;

            //有料スキップの購入------------------------------------------------------------------------
            case Status.AskBuy:
                {
                    GuiPopUpItemShop.Param param;
                    // The last panel uses the SheetFinishSkip list and other panels SheetSkip;
                    // m_BuyEvent refreshes the counts and the sheet after a purchase.
                    Ixrelin.Db.Api.ShopListType buy_pattern = (m_bIsLastPanel ? Ixrelin.Db.Api.ShopListType.SheetFinishSkip : Ixrelin.Db.Api.ShopListType.SheetSkip);
                    param = new GuiPopUpItemShop.Param(null, buy_pattern, 1, null)
                            {
                                m_BuyEvent = new EventDelegate(_UpdateList)
                            };
                    Ixrelin.Gui.Api.BuyCheckFlow(param);

                    m_Status = Status.WaitFairyStoneBuy;
                }
                break;
            case Status.WaitFairyStoneBuy:
                {
                    if (!Ixrelin.Gui.Api.IsFinishBuyCheckFlow())
                    {
                        break;
                    }

                    // Whether or not anything was bought, the same panel's dialog is reopened so
                    // it shows the new counts. The status is set first because
                    // __OnClickReleasePanel needs WaitSkillSelect.
                    m_BuyItem = null;
                    m_bIsBuyTicketFlow = false;
                    m_Status = Status.WaitSkillSelect;
                    __OnClickReleasePanel();
                }
                break;

            //おまかせ開放------------------------------------------------------------------------
            case Status.AskAutoReleasePanel:
                {
                    // 0 confirms and 1 cancels. Any other return leaves the state unchanged, so
                    // the box is polled again on the next frame.
                    int ret = Util.CheckMessageBox(ref m_MsgHandle);
                    switch (ret)
                    {
                        case 0:
                            {
                                int panelKind, panelIdx;
                                if (m_SkillSheetList.GetAutoReleasePanelInfo(out panelKind, out panelIdx))
                                {
                                    // Auto release never counts as a last-panel release, so no
                                    // completion popup follows it.
                                    m_bIsLastPanel = false;
                                    Ixrelin.Db.Api.OpenJobSheeetAuto((ushort)panelKind, (ushort)panelIdx, m_SkillSheetList.IsUseTickets);

                                    // When the card deck needs syncing, "CardDeck" is passed in
                                    // the same queued call together with "JobSheetAuto".
                                    if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false))
                                    {
                                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "CardDeck", "JobSheetAuto");
                                    }
                                    else
                                    {
                                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "JobSheetAuto");
                                    }

                                    m_Status = Status.WaitReleasePanelCommand;
                                }
                            }
                            break;

                        case 1: _ReleasePanelSelect(false); break;
                    }
                }
                break;

            case Status.WaitReleasePanelCommand:
                {
                    if (Util.IsExistTaskId(ref m_TaskId)) break;

                    // When the command ended in a return to title, the screen moves to
                    // ReturnToTitle and does not refresh.
                    if (Ixrelin.Zone.Api.IsReturnToTitle())
                    {
                        m_Status = Status.ReturnToTitle;
                    }
                    else
                    {
                        //一度全更新
                        _UpdateList();

                        // The effect starts after the refresh, and the timer restarts from zero
                        // for the 0.5 second wait.
                        m_SkillSheetList.PlayReleasePanelEffect();

                        m_fStageTime = 0;
                        m_Status = Status.WaitEffect;
                    }
                }
                break;

            case Status.WaitEffect:
                {
                    m_fStageTime += Ixrelin.Gui.Api.GetDeltaTime();
                    // Half a second must pass before the outcome branch runs.
                    if (m_fStageTime < 0.5f) break;

                    if (m_bIsLastPanel)
                    {
                        //完成ポップアップ
                        if (m_CompleteSheetProduct)
                        {
                            m_CompleteSheetProduct.Show();
                        }

                        Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_gousei_001, Util.ConvRangeZeroToOne(Vector2.zero));
                        Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_gacha_obi);

                        m_fStageTime = 0;
                        m_Status = Status.WaitComplateEffect;
                    }
                    else
                    {
                        m_Status = Status.ToSkillSelect;
                    }
                }
                break;
            case Status.WaitComplateEffect:
                {
                    m_fStageTime += Ixrelin.Gui.Api.GetDeltaTime();
                    if (m_fStageTime < 3) break; // 3秒エフェクトアニメ表示時間で固定する  hideにアニメを含まないので

                    // 未表示待ち
                    if (m_CompleteSheetProduct && !m_CompleteSheetProduct.IsShowLoop) break;

                    // 破棄依頼
                    if (m_CompleteSheetProduct)
                    {
                        // Hide is requested only once the popup has finished showing;
                        // WaitHideEffect then waits for the hide to end.
                        m_CompleteSheetProduct.Hide();
                    }

                    m_Status = Status.WaitHideEffect;
                }
                break;
            case Status.WaitHideEffect:
                {
                    //破棄待ち
                    if (m_CompleteSheetProduct && !m_CompleteSheetProduct.IsHideLoop) break;

                    m_Status = Status.ToSkillSelect;
                }
                break;

            case Status.ToSkillSelect:
                {
                    // Restores the back button that was hidden when a dialog or message box
                    // opened.
                    GuiManager.Instance.MainMenuShowHideBackButton(true);
                    m_SkillSheetList.EnableReleasePanel = true;
                    m_Status = Status.WaitSkillSelect;
                }
                break;
        }
    }

    /// <summary>
    /// Showing always resets the list to stone mode and loads the card, while hiding only refreshes
    /// the counts from the card. Both paths then call ShowHide, which leads to _OnShowHide.
    /// </summary>
    public void ShowHideWindow(bool bIsShow, JobCardInfo jobCard)
    {
        if (bIsShow)
        {
            m_SkillSheetList.IsUseTickets = false;
            m_SkillSheetElementInfoSet.SetActive( false );
            SetJobCard(jobCard);
        }
        else
        {
            //更新しておき、リストの切替に対応するように
            m_SkillSheetElementInfoSet.Apply(jobCard);
        }

        ShowHide(bIsShow, true);
    }

    /// <summary>
    /// Loads a card into the counts, the list and the title. The list's card must be set before
    /// _UpdateTitleLabel, which reads the job name from it.
    /// </summary>
    public void SetJobCard(JobCardInfo jobCard)
    {
        m_SkillSheetElementInfoSet.Apply(jobCard);
        m_SkillSheetList.Card = jobCard;
        m_SkillSheetList.SetActiveTab();
        _UpdateTitleLabel();
    }

    /// <summary>
    /// Refreshes the counts from the list's current card and redraws the sheet; it is also the
    /// callback run after a shop purchase.
    /// </summary>
    private void _UpdateList()
    {
        m_SkillSheetElementInfoSet.Apply(m_SkillSheetList.Card);
        m_SkillSheetList.UpdateSheet();
    }

    private void _UpdateTitleLabel()
    {
        // The title reads as mode text, then " - ", then the job name. The mode text is
        // "$jobcard_031" in ticket mode and "$jobcard_012" otherwise.
        Util.SetText(m_LabelTitle, Util.GetGuiText((Util.GetGuiText( m_SkillSheetList.IsUseTickets ? "$jobcard_031" : "$jobcard_012").GetDisplayText() +" - "+ new GuiText(m_SkillSheetList.Card.getJobCard().GetJobName()).GetDisplayText())));
    }

    /// <summary>
    /// With OK, this re-checks that the list's selected panel can be opened, applies the release
    /// through OpenJobSheeetPanel, queues the JobSheet command and waits in
    /// WaitReleasePanelCommand. A cancel, or a panel that can no longer be opened, goes back
    /// through ToSkillSelect.
    /// </summary>
    private void _ReleasePanelSelect( bool bIsOK )
    {
        if ( bIsOK )
        {
            int panelKind, panelIdx, selectLine;
            if ( m_SkillSheetList.GetReleasePanelInfo(out panelKind, out panelIdx, out selectLine) )
            {
                if (m_SkillSheetList.CurrentPanel.canOpenPanel( null, false, m_SkillSheetList.IsUseTickets ))
                {
                    Ixrelin.Db.Api.OpenJobSheeetPanel( (ushort)panelKind, (ushort)panelIdx, (ushort)selectLine, m_SkillSheetList.IsUseTickets );

                    if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false))
                    {
                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "CardDeck", "JobSheet");
                    }
                    else
                    {
                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "JobSheet");
                    }

                    m_Status = Status.WaitReleasePanelCommand;
                }
                else
                {
                    m_Status = Status.ToSkillSelect;
                }
            }
        }
        else
        {
            m_Status = Status.ToSkillSelect;
        }
    }


    /// <summary>
    /// Maps the panel skill's ability type to a dialog: ParamUp, ParamScale, AutoAbility and Taisei
    /// use Param, AbilitySkill uses Skill, and Weapon and Job use their own. For any other type
    /// nothing opens and the state stays WaitSkillSelect. Otherwise list taps are disabled, the
    /// dialog is filled and shown, and the state becomes AskReleasePanel.
    /// </summary>
    private void __OnClickReleasePanel()
    {
        if (m_Status != Status.WaitSkillSelect) return;

        ElementSheet sheet = m_SkillSheetList.CurrentSheet;
        ElementPanel panel = m_SkillSheetList.CurrentPanel;
        int idxPanel = m_SkillSheetList.CurrentPanelIndex;
        // Whether the panel can be opened is computed with the list's ticket mode and cached in
        // m_bIsCanOpen for __OnClickOK.
        bool canOpenPanel = panel.canOpenPanel( null, false, m_SkillSheetList.IsUseTickets );

        DataSheet.SkillSheet3.SkillRecord info = panel.getPanelSkill();
        Constants.CardSkillAbilityType type = ((Constants.CardSkillAbilityType)info.GetFlag04());
        BaseReleasePanelWindow.Kind kind = BaseReleasePanelWindow.Kind.Max;
        switch (type)
        {
            case Constants.CardSkillAbilityType.ParamUp:
            case Constants.CardSkillAbilityType.ParamScale:
            case Constants.CardSkillAbilityType.AutoAbility:
            case Constants.CardSkillAbilityType.Taisei:
                {
                    kind = BaseReleasePanelWindow.Kind.Param;
                }
                break;
            case Constants.CardSkillAbilityType.AbilitySkill:
                {
                    kind = BaseReleasePanelWindow.Kind.Skill;
                }
                break;

            case Constants.CardSkillAbilityType.Weapon:
                {
                    kind = BaseReleasePanelWindow.Kind.Weapon;
                }
                break;
            case Constants.CardSkillAbilityType.Job:
                {
                    kind = BaseReleasePanelWindow.Kind.Job;
                }
                break;
        }

        if ( kind != BaseReleasePanelWindow.Kind.Max )
        {
            m_bIsLastPanel = idxPanel == 15;
            m_SkillSheetList.EnableReleasePanel = false;
            m_bIsCanOpen = canOpenPanel;
            m_ActiveReleasePanel = kind;
            _ActiveRelesePanelWindow.Set( sheet, panel, idxPanel );
            _ActiveRelesePanelWindow.ShowHide(true);
            // SE
            Ixrelin.Gui.Api.PlaySE(canOpenPanel ? Constants.SoundEffectKind.system_se_decide : Constants.SoundEffectKind.system_se_cancel);

            GuiManager.Instance.MainMenuShowHideBackButton(false);
            m_Status = Status.AskReleasePanel;
        }
    }

    /// <summary>
    /// Opens a confirmation box whose message depends on ticket mode, blocks panel taps and hides
    /// the back button; OnUpdate reads the answer in AskAutoReleasePanel.
    /// </summary>
    private void __OnClickAutoReleasePanel()
    {
        if (m_Status != Status.WaitSkillSelect) return;

        m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$jobcard_013", m_SkillSheetList.IsUseTickets ? "$jobcard_030" : "$jobcard_014"));
        m_SkillSheetList.EnableReleasePanel = false;

        Util.PlayDecideSE(true);

        GuiManager.Instance.MainMenuShowHideBackButton(false);
        m_Status = Status.AskAutoReleasePanel;
    }

    /// <summary>
    /// Three named entry points exist because the dialog buttons bind by method name; each one
    /// forwards its button index.
    /// </summary>
    private void __OnClickOK_0()
    {
        __OnClickOK(0);
    }
    private void __OnClickOK_1()
    {
        __OnClickOK(1);
    }
    private void __OnClickOK_2()
    {
        __OnClickOK(2);
    }
    /// <summary>
    /// Handles dialog buttons only in AskReleasePanel. Index 0 confirms only when the panel could
    /// be opened, index 1 cancels, and index 2 starts the purchase branch. For example, OK on a
    /// panel that cannot be opened leaves m_bIsReleasePanelOk false, so the dialog simply closes.
    /// </summary>
    private void __OnClickOK(int idx)
    {
        if (m_Status != Status.AskReleasePanel) return;

        Util.ConsoleLog((MainLoop.IsTTY()) ? "__OnClickOK() idx: " + idx : string.Empty);

        m_ReleasePanelWindows[(int)m_ActiveReleasePanel].ShowHide(false);
        m_bIsReleasePanelOk = m_bIsCanOpen ? (idx == 0) : false;
        m_bIsBuyTicketFlow = (idx == 2); 
        // The value passed to PlayDecideSE is true for a confirmed release or for the buy button,
        // and false otherwise.
        bool bIsPlay = m_bIsReleasePanelOk;
        if (m_bIsBuyTicketFlow)
        {
            bIsPlay = true;
        }
        Util.PlayDecideSE(bIsPlay);
        m_Status = Status.WaitHideReleasePanel;
    }

    /// <summary>
    /// Runs after the list changes mode. In WaitSkillSelect it switches between ticket rows and
    /// stone rows and rewrites the title for the new mode.
    /// </summary>
    private void __OnClickToggleTicket()
    {
        if (m_Status != Status.WaitSkillSelect) return;

        m_SkillSheetElementInfoSet.SetActive( m_SkillSheetList.IsUseTickets );
        _UpdateTitleLabel();
    }
}
