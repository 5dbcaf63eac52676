/*
 * Shows a job card's element sheets as a horizontally cycling list of pages, four sheets per page,
 * where each sheet is a tab and the selected tab's panels fill an inner GuiElementPanelList.
 * Setting Card loads the sheets, works out the page count and rebuilds the list. _BuildListInfo
 * makes one ItemInfo per page, and each reused Item draws whichever page it is handed through
 * SetItem. Tab toggles, panel buttons and the unlock and ticket buttons call back into this list
 * by method name. A click records the chosen sheet and panel in shared fields and then fires the
 * public delegate lists, after which callers read GetReleasePanelInfo or call
 * PlayReleasePanelEffect.
 */
using Ixrelin.Gui;
using static Ixrelin.Db.DbManager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiSkillSheetList : GuiCycleList
{
    /// <summary>
    /// Sheets per page; also the tab count each page draws and the stride from page index to sheet
    /// index, so page 2, tab 1 is sheet 9.
    /// </summary>
    public const int ITEM_PER_SHEET = 4;
    /// <summary>
    /// Multiplier for tab toggle groups: page n uses group (n+1)*10, and __OnClickTab divides by
    /// this to recover n. The +1 keeps page 0 off group 0, which NGUI treats as no group.
    /// </summary>
    public const int TAB_GROUP_SCALE = 10;

	/// <summary>
	/// Data for one page: four sheet slots, null past the end of the card's sheet list, and which
	/// tab is selected.
	/// </summary>
	public class ItemInfo : GuiCycleList.ItemInfo
    {
		public Ixrelin.Db.DbManager.ElementSheet[] m_SheetArray;
        /// <summary>
        /// Selected tab, -1 until _BuildListInfo or SetActiveTab assigns one.
        /// </summary>
        private int m_CurrentTab = -1;

        public ItemInfo( Ixrelin.Db.DbManager.ElementSheet[] sheetArray )
        {
            m_SheetArray = sheetArray;
        }

        public int CurrentTab
        {
             get { return m_CurrentTab; }
             set { m_CurrentTab = value; }
        }

        private void
        _Clear()
        {
        }
    }

    /// <summary>
    /// Reusable view for one page; the list creates a few of these and hands each whichever page it
    /// should show.
    /// </summary>
    public class Item : GuiCycleList.Item
    {
        /// <summary>
        /// Widgets of one sheet tab, looked up by child name under the tab object.
        /// </summary>
        public class TabInfo
        {
            public GameObject m_TabObj;
            public UISprite m_TabLockSprite;
            public UILabel m_LabelTabIndex;
            public GameObject m_Button;
            public UIToggle m_Toggle;
            public UISprite m_Highlight;
            public BoxCollider m_Collider;
            public UIButtonColor m_ButtonColor;
            public Color m_HighlightColor = Color.white;
            public Color m_DeActiveColor = Color.white;

            public TabInfo( GameObject go )
            {
                Util.SetActive( go, true );
                m_TabObj = go;

                m_Toggle = go.GetComponentInChildren<UIToggle>();
				m_TabLockSprite = Util.GetComponent<UISprite>( go, "SpriteLock", true );

                m_Button = Util.FindAllChildrenGameObject( go, "Button", true );
                m_Collider = m_Button.GetComponent<BoxCollider>();

                m_Highlight = Util.GetComponent<UISprite>( go, "Highlight", true );
				m_ButtonColor = Util.GetComponent<UIButtonColor>( go, "Button", true );
				m_LabelTabIndex = Util.GetComponent<UILabel>(go, "Label01", true);

                // Tabs start unselected; SetActiveTab turns the right one on once data arrives.
                m_Toggle.startsActive = false;
                m_Toggle.GuiOnDisableFalse = true;
            }
        }
        /// <summary>
        /// Number of colour sets per skin widget: column 0 is read from the prefab and column 1 is
        /// hard-coded in Create.
        /// </summary>
        public const int MAX_SKILL_PANEL_SKIN        = 2; // スキルパネルスキン数 
        /// <summary>
        /// Two entries per tab, so tab t uses index t*2 for its sliced sprite and t*2+1 for its
        /// highlight; Max (8) sizes the skin arrays.
        /// </summary>
        public enum SkinColorKind
        {
            SlicedSprite1_1,
            Highlight_1,

            SlicedSprite1_2,
            Highlight_2,

            SlicedSprite1_3,
            Highlight_3,

            SlicedSprite1_4,
            Highlight_4,
            Max,
        };


        private UILabel m_LabelTitle;
        private UILabel m_LabelAutoRelease;

		/// <summary>
		/// Sized to match ITEM_PER_SHEET and the four __OnClickTab_ handlers on the list.
		/// </summary>
		public TabInfo[]   m_TabInfoArray = new TabInfo[4];
		public UILabel[] m_LabelElementValueArray = new UILabel[3];

        /// <summary>
        /// Inner list showing the selected sheet's panels.
        /// </summary>
        public GuiElementPanelList m_List;

        public UIButton[] m_AutoReleaseButton;
        public UIDragScrollView m_WindowDragScrollView;
        private UISprite m_SpriteTicketButton;


        private WindowSkin m_WindowSkin;
        /// <summary>
        /// Skin last applied; -1 makes the first _SetSkin call apply.
        /// </summary>
        private int m_idxSkin = -1;
        private ButtonSkin m_AutoReleaseButtonSkin;
        private UIWidget m_AutoReleaseButton_SlicedSprite_eff;

        /// <summary>
        /// Indexed as [widget kind, skin].
        /// </summary>
        Color[,] m_SkinColors = new Color[(int)SkinColorKind.Max,MAX_SKILL_PANEL_SKIN];
        UIWidget[] m_SkinWidgets = new UIWidget[(int)SkinColorKind.Max];

        public Item( int idx ) 
        {
            itemIndex = idx;
        }

        public GuiSkillSheetList.ItemInfo itemInfo
        {
            get { return (GuiSkillSheetList.ItemInfo)m_BaseItemInfo; }
        }

        private void
        _Clear()
        {
        }
        
        public override void Setup( GameObject owner, GameObject go )
        {
            Create( owner, go );

            
        }

        /// <summary>
        /// Finds and wires every widget of the page prefab in a fixed order: base setup, title,
        /// window drag area and skin, the four tabs, the unlock button, the inner panel list and
        /// the ticket toggle. It then copies the prefab colours into skin column 0 and hides the
        /// object until SetItem fills it.
        /// </summary>
        public void
        Create( GameObject owner, GameObject go )
        {
            base.Setup( owner, go );

            {
                // タイトルラベルを探す
                GameObject obj = Util.FindAllChildrenGameObject(go, "Label_header");
                m_LabelTitle = obj.GetComponent<UILabel>();
            }

            // ウインドウにドラッグスクロールビューをアタッチ
            {
                GameObject obj = Util.FindAllChildrenGameObject( go, "g_WindowMenu" );
                Api.SetupSort( obj, -10 );

                // Dragging the window background drives the outer list's scroll view;
                // EnableReleasePanel later turns this on or off.
                BoxCollider collider = Util.GetComponent<BoxCollider>( obj, "UISlicedSprite_window" );
                if( collider )
                {
                    m_WindowDragScrollView = collider.gameObject.AddComponent<UIDragScrollView>();
                }

                m_WindowSkin = new WindowSkin( obj );
            }

            

            // エレメントリストを作る
            {
                GameObject obj = Util.FindAllChildrenGameObject( go, "ElementList" );

                for( int idxTab = 0; idxTab < this.m_TabInfoArray.Length; ++ idxTab )
                {
					GameObject tabObj = Util.FindAllChildrenGameObject( obj, "Tab" + (idxTab+1).ToString("D2"), true );
					m_TabInfoArray[ idxTab ] = new TabInfo( tabObj );

                    // Handlers are bound by name on the list, so the tab index is carried in the
                    // method name and each tab index needs a matching __OnClickTab_ method.
                    m_TabInfoArray[ idxTab ].m_Toggle.onChange.Add( new EventDelegate( m_BaseList, "__OnClickTab_" + idxTab ) );


                    // スキンリソース保存 ( 現在使用していない項目もあり ) 
                    {     
						// Two skin slots per tab in SkinColorKind order. Only skin column 1 is set
						// here; column 0 is filled from the widgets after all sections.
						int idxSkin = idxTab*2;
						m_SkinWidgets[idxSkin + (0)] = Util.GetComponent<UIWidget>(tabObj, "SlicedSprite" +(idxTab+1));
						m_SkinWidgets[idxSkin + (1)] = Util.GetComponent<UIWidget>(tabObj, "Highlight");

						m_SkinColors[ idxSkin + (0), (1) ] = new Color( 0.627f, 0.157f, 0.549f, 1.000f );
						m_SkinColors[ idxSkin + (1), (1) ] = new Color( 0.902f, 0.647f, 1.000f, 0.902f );
                    }
                }
            }

            // シートのアンロックボタンを作る
            {
                GameObject obj = Util.FindAllChildrenGameObject( go, "SeatUnlockButton" );
                if( obj )
                {
                    m_LabelAutoRelease = Util.GetComponent<UILabel>( obj, "Label_Title", true );
                    Util.SetText(m_LabelAutoRelease, Util.GetGuiText("$jobcard_013"), true);

                    // The flag is cleared only around this SetUpButton call and is left true
                    // afterwards.
                    Util.s_IgnoreButtonDisableColor = false;
                    obj = Util.SetUpButton( obj, m_BaseList.gameObject, "__OnClickAutoReleaseButton" );
                    Util.s_IgnoreButtonDisableColor = true;

                    m_AutoReleaseButton       = obj.GetComponentsInChildren<UIButton>();
                    m_AutoReleaseButtonSkin   = new ButtonSkin( obj, false );
                    m_AutoReleaseButton_SlicedSprite_eff = Util.GetComponent<UIWidget>( obj, "SlicedSprite_eff" );
                }
            }

             // スキルリストを作る
            {
                GameObject obj = Util.FindAllChildrenGameObject( go, "ElementSeatScroll" );

                // Added at runtime so each page owns its own panel list, built from the resident
                // seat button resource.
                m_List = obj.AddComponent<GuiElementPanelList>();

                m_List.Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ElementSeatButton.ToString() ) );

                // Panel clicks go to the outer list, which works out the page from the pressed
                // object.
                m_List.m_OnClickButton.Add( new EventDelegate( m_BaseList, "__OnElementPanelClick" ) );
            }

            // リトライチケットを使用するかトグル出来るボタンを設定する
            {
                GameObject obj = Util.FindAllChildrenGameObject( go, "TicketTab" , true);
                if( obj )
                {
                    Util.SetActive( obj, true );

                    obj = Util.SetUpButton( obj, m_BaseList.gameObject, "__OnClickToggleTicket" );

                    m_SpriteTicketButton = Util.GetComponent<UISprite>( obj, "SlicedSprite_diff" );
                }
            }

            // Takes the colours the prefab carries as skin 0; every m_SkinWidgets slot must have
            // been found above.
            for (int i=0; i<(int)SkinColorKind.Max; ++i) {
                m_SkinColors[i, 0] = m_SkinWidgets[i].color;
            }

            // Hidden until SetItem gives it a page.
            Util.SetActive(gameObject, false);
        }

        /// <summary>
        /// Draws page idxList: the title, each tab's visibility, group, number and lock icon, then
        /// the skin and the page's stored tab. Pages past the second reuse skin 0, so pages 0, 1
        /// and 2 get skins 0, 1 and 0. Tab numbers count across pages, so page 1, tab 2 shows the
        /// text for 07 (1*4+3).
        /// </summary>
        public override void
        SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
        {
            GuiSkillSheetList.ItemInfo _itemInfo = (GuiSkillSheetList.ItemInfo)itemInfo;

            // 現在3シート以上スキルシートが存在しないため　スキンは2個しかないためここで調整する
            int idxSkin = ((idxList >= MAX_SKILL_PANEL_SKIN) ? 0 : idxList);

            base.SetItem( idxList, itemInfo );

            // タイトル設定
            Util.SetText(m_LabelTitle, Util.GetGuiText("$jobcard_t" + (idxList+1).ToString("D2")), true);

            for( int i = 0; i < this.m_TabInfoArray.Length; ++i )
            {
                TabInfo tabInfo             = this.m_TabInfoArray[i];

                GameObject tabObject        = tabInfo.m_TabObj;
                Ixrelin.Db.DbManager.ElementSheet elem = _itemInfo.m_SheetArray[i];

                // タブ表示
                bool bIsVisible = IsVisibleSheet(elem);
                // A null sheet or a sheet that reports not visible hides its tab.
                Util.SetActive(tabObject, bIsVisible);

                // グループ名が変わると個別の操作ができないためアクティブを設定したあとにする
                if( tabInfo.m_Toggle )
                {
                    // Gives the four tabs of a page one shared radio group that __OnClickTab can
                    // map back to the page.
                    tabInfo.m_Toggle.group = (idxList+1) * TAB_GROUP_SCALE;
                }

                // 非表示の場合設定しなくてよし
                if (!bIsVisible)
                {
                    continue;
                }

                // 背景スプライト設定
                bool bComplete = elem.IsCompleteSheet();

				Util.SetText(tabInfo.m_LabelTabIndex, Util.GetGuiText( (idxList*ITEM_PER_SHEET+(i+1)).ToString("D2")), true);
                // For an enabled sheet the lock sprite appears only once the sheet is complete, as
                // the completion icon; for a disabled sheet it always appears, as the lock icon.
                Util.SetEnable(tabInfo.m_TabLockSprite, elem.enable ? bComplete : true);
                Util.SetSprite(tabInfo.m_TabLockSprite, elem.enable ? "icon_cardcomp" : "icon_cardlock");
			}

            // _SetSkin returns early when this item already wears that skin.
            _SetSkin( idxSkin );

            int idxActiveToggle = _itemInfo.CurrentTab;
			// Forced, so the tab is redrawn even when the stored tab is already the selected one.
			SetActiveTab( idxActiveToggle, true );
        }

        public override void
        ClearItem()
        {
            base.ClearItem();
        }

        /// <summary>
        /// Applies skin column idxSkin to the window, the eight tab widgets and the unlock button.
        /// </summary>
        private void
        _SetSkin( int idxSkin )
        {
            if( m_idxSkin == idxSkin )
            {
                return;
            }

            m_idxSkin = idxSkin;

            // ウインドウスキン設定
            {
                m_WindowSkin.SetSkin( idxSkin );
            }

            for( int i = 0; i < (int)SkinColorKind.Max; ++ i )
            {
                m_SkinWidgets[i].color = m_SkinColors[i,idxSkin];
            }

            // ( 開放可能項目 )
            { 
                m_AutoReleaseButtonSkin.SetSkin( idxSkin );     
            }
        }

        /// <summary>
        /// Selects tab idxTab on this page: stores it, turns its toggle on, fills the panel list,
        /// and updates the unlock button, ticket icon and tab label colours. Returns false when
        /// there is no page, or when the tab is already selected and bIsForce is false; otherwise
        /// returns true.
        /// </summary>
        public bool SetActiveTab( int idxTab, bool bIsForce = false )
        {
            if( this.itemInfo == null ) { return false; }
            if( this.itemInfo.CurrentTab == idxTab && !bIsForce ) { return false; }

			Ixrelin.Db.DbManager.ElementSheet        elem_sheet  = itemInfo.m_SheetArray[ idxTab ];
            GuiSkillSheetList.Item.TabInfo  tabInfo     = m_TabInfoArray[ idxTab ];

            int idxItem = Index;
            GuiSkillSheetList bl = m_BaseList as GuiSkillSheetList;
            int idxSkin = ( idxItem >= MAX_SKILL_PANEL_SKIN ? 0 : idxItem );

            // Stored before the toggle changes. Setting the toggle fires __OnClickTab, and its own
            // SetActiveTab call then sees the same tab and returns false instead of redrawing a
            // second time.
            itemInfo.CurrentTab = idxTab;

            // Stops __OnClickTab from writing this programmatic selection back to the card.
            if( bl ) { bl.IgnoreSetCurrentSheet = true; }
            tabInfo.m_Toggle.value = true;
            if( bl ) { bl.IgnoreSetCurrentSheet = false; }

            // リスト更新
            m_List.Set( elem_sheet, bl.IsUseTickets, bIsForce );

            // 開放ボタンをアクティブ設定にする

            bool bIsAutoReleaseEnable = elem_sheet.canAutoOpenPanel( bl.IsUseTickets );

            // The unlock button is usable only when the sheet can auto-open a panel under the
            // current ticket setting; otherwise its label drops to half alpha.
            Util.SetButtonEnable( m_AutoReleaseButton, bIsAutoReleaseEnable );
            Util.SetColor( m_LabelAutoRelease, new Color( 1.0f, 1.0f, 1.0f, ( bIsAutoReleaseEnable ? 1.0f : 0.5f ) ) );
            {
                // エフェクト設定 
                BaseSkin.ButtonColorInfo colorInfo = m_AutoReleaseButtonSkin.GetColorInfo( null, idxSkin );

				// The effect sprite takes the skin's SlicedSprite colour when enabled and its
				// Messeage colour when not, at half alpha either way.
				Color eff = colorInfo.GetColor( bIsAutoReleaseEnable ? BaseSkin.UIButtonColorKind.SlicedSprite : BaseSkin.UIButtonColorKind.Messeage );
                eff.a = 0.5f;

                Util.SetColor( m_AutoReleaseButton_SlicedSprite_eff, eff );
            }

            // リトライチケットトグルの設定
            Util.SetSprite( m_SpriteTicketButton, bl.IsUseTickets ? "icon_change5" : "icon_change4" );

            // タブの選択状態を切り替える
            for (int i=0; i<this.m_TabInfoArray.Length; ++i)
            {
                tabInfo = m_TabInfoArray[ i ];

                // 色設定
				BaseSkin.SetTabLabelColor( tabInfo.m_LabelTabIndex, i, idxTab, idxSkin );

                // セット済みの場合スキップ
                if( i == idxTab ) { continue; }

                if (!tabInfo.m_Toggle.GuiStarted)
                {
                    tabInfo.m_Toggle.value = false;
                }
            }
            

            return true;
        }    
        
        /// <summary>
        /// Enables or disables clicks on all four tabs of this page.
        /// </summary>
        public void
        SetEnableTabCollider( bool bEnable )
        {
            for( int i = 0; i < m_TabInfoArray.Length; ++ i )
            {
                TabInfo info = m_TabInfoArray[i];

                info.m_Collider.enabled = bEnable;
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////////
    // Local Instance Variables.
    ////////////////////////////////////////////////////////////////////////////////////////////////////
	Ixrelin.Db.DbManager.JobCardInfo m_Card;

	/// <summary>
	/// Sheets of the current card in card order; sheet k sits on page k/4, tab k%4.
	/// </summary>
	List<Ixrelin.Db.DbManager.ElementSheet>	    m_ElementSheetList;

    /// <summary>
    /// This index and the next are set by the last click through _CreateClickPanelInfo. Both are -1
    /// after a click that found no sheet, and the panel index is -1 after an unlock-button click.
    /// </summary>
    int m_idxCurrentSheet;
    int m_idxCurrentPanel;
    /// <summary>
    /// Page index of the last recorded click, used by PlayReleasePanelEffect to find the item to
    /// decorate.
    /// </summary>
    int m_idxCurrentSheetItemInfo = -1;

	Ixrelin.Db.DbManager.ElementSheet m_CurrentSheet;
	Ixrelin.Db.DbManager.ElementPanel m_CurrentPanel;

    /// <summary>
    /// Panel indices the unlock click will open; null after a single-panel click.
    /// </summary>
    int[] m_iOpenPanels;

    /// <summary>
    /// Page count, not sheet count; see _UpdateVisibleItemCount.
    /// </summary>
    int m_VisibleItemCount = -1;
    bool m_bEnableReleasePanel = true;

    /// <summary>
    /// Raised by Item.SetActiveTab while it sets a toggle, so __OnClickTab leaves the card alone.
    /// </summary>
    bool m_bIgnoreSetCurrentSheet;

    bool m_bIsUseTickets;

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // Property.
    ////////////////////////////////////////////////////////////////////////////////////////////////////

    public bool IgnoreSetCurrentSheet
    {
        get { return m_bIgnoreSetCurrentSheet; }
        set { m_bIgnoreSetCurrentSheet = value; }
    }

    public Ixrelin.Db.DbManager.JobCardInfo Card
    {
        get { return m_Card; }
        // Replacing the card reloads its sheets (an empty list for null), recomputes the page
        // count and rebuilds the whole list.
        set
        {
            m_Card = value;
			m_ElementSheetList = (m_Card != null ? m_Card.getElementSheet() : new List<Ixrelin.Db.DbManager.ElementSheet>());

            m_VisibleItemCount = 0;
            {
                _UpdateVisibleItemCount();
            }
            ReBuild(true);
        }
    }


	public Ixrelin.Db.DbManager.ElementSheet CurrentSheet
    {
        get { return m_CurrentSheet; }
    }
    public Ixrelin.Db.DbManager.ElementPanel CurrentPanel
    {
        get { return m_CurrentPanel; }
    }
    public int CurrentPanelIndex
    {
        get { return m_idxCurrentPanel; }
    }

    public bool EnableReleasePanel
    {
        get{ return m_bEnableReleasePanel; }
        // Turning release off also blocks tab clicks and drag scrolling. Scrolling comes back only
        // when release is on and there is more than one page.
        set
        {
            bool bIsScrollEnable = value && 1 < _VisibleItemCount;

            m_bEnableReleasePanel = value;

            Util.SetEnable( m_ScrollView, bIsScrollEnable );

            for( int i = 0; i < m_ItemList.Count; ++ i )
            {
                Item item = (Item)m_ItemList[i];

                item.SetEnableTabCollider( value );
                item.m_WindowDragScrollView.enabled = bIsScrollEnable;
            }
        }
    }

    public bool IsUseTickets 
    {
        get { return m_bIsUseTickets; } 
        set { m_bIsUseTickets = value; }
    }

	/// <summary>
	/// Used both for tab visibility and for the page count.
	/// </summary>
	public static bool IsVisibleSheet( Ixrelin.Db.DbManager.ElementSheet sheet )
    {
        return sheet != null && sheet.IsVisible();
    }

    /// <summary>
    /// Collider of the panel at index 1 on the current page's selected tab, returned only when that
    /// panel is not enabled; otherwise null. Other disabled panels are passed over.
    /// </summary>
    public BoxCollider TutorialReleasePanel
    {
        get 
        { 
            ItemInfo itemInfo = (ItemInfo)GetItemInfo( CurrentIndex );
            Item item = (Item)GetItem( itemInfo );

            var panelList = itemInfo.m_SheetArray[ itemInfo.CurrentTab ].panel_list;

            for( int i = 0; i < panelList.Count; ++ i )
            {  
                if( panelList[i].enable == false )
                {
                    if( i == 1 )
                    {
                        GuiElementPanelList.Item elementItem = (GuiElementPanelList.Item)item.m_List.GetItem( i );
                        BoxCollider c = elementItem.gameObject.GetComponentInChildren<BoxCollider>();

                        return c;
                    }
                }
            }

            return null; 
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // Function.
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public override void
    Create( GameObject itemPrefab )
    {
        // _Create's frame yields are consumed by the loop below, so construction is finished when
        // Create returns.
        IEnumerator func = _Create( itemPrefab );

        // 初期化を遅延してないため即時実行
        while( func.MoveNext() ) { ; }
    }

    /// <summary>
    /// Sets the list to scroll horizontally and creates one more item than fits on screen. It then
    /// turns centring back on, marks the widgets as non-static, hides the scroll bar and adds left
    /// and right arrows.
    /// </summary>
    public IEnumerator
    _Create( GameObject itemPrefab )
    {
        // 古い分gameobjectだった部分 置き換え処理
        this.m_VerticalScroll = false;
        _ReSizeScreenWidth(0.0f);

        base.Create( itemPrefab );

        for (int i=0; i<(this.m_MaxColScreen+1); ++i)
        {
            Item item = new Item( i );
            AddItem( item );

            // Yields once the init timer's budget for this step is used up, then restarts the
            // timer for the next item.
            if( Util.s_InitTimer.IsStep("GuiSkillSheetList _Create") )
            {
                yield return null;
                Util.s_InitTimer.Start();
            }
        }

        // 回転を有効に戻す
        m_CenterOnChild.enabled = true;

        m_Panel.widgetsAreStatic = false;

        _InVisibleScrollBar();

		LeftRightArrow arrow = new GuiBaseList.LeftRightArrow(this.gameObject);
		leftRightArrow = arrow;
    }

    protected override void
    _OnStart()
    {
        base._OnStart();
    }

    protected override void
    _OnUpdate()
    {
        base._OnUpdate();

        // リストがズレた際に位置調整する    
        if(m_Grid.transform.localPosition != Vector3.zero)
        {
            m_Grid.transform.localPosition = Vector3.zero;
        }
    }

    protected override int _VisibleItemCount
    {
        get{ return m_VisibleItemCount; }
    }

    /// <summary>
    /// Derives the page count from the highest visible sheet, so hidden sheets before it still take
    /// tab slots. If GetRoundUp rounds up to a multiple of ITEM_PER_SHEET, a highest visible index
    /// of 5 gives count 6, rounded to 8, which makes 2 pages.
    /// </summary>
    private void
    _UpdateVisibleItemCount()
    {
        int count = 0;
        for( int i = 0; i < m_ElementSheetList.Count; ++ i )
        {
            Ixrelin.Db.DbManager.ElementSheet sheet = m_ElementSheetList[i];
            if( IsVisibleSheet( sheet ) )
            {
                // count ends up as one past the highest visible sheet index, not a count of visible sheets.
                count = i + 1;
            }
        }

        m_VisibleItemCount = Util.GetRoundUp( count, ITEM_PER_SHEET ) / ITEM_PER_SHEET;
    }




    /// <summary>
    /// Makes one ItemInfo per page, holding four sheet slots that are null past the end of the list
    /// and the tab the card remembers for that page. With 6 sheets, page 1 gets sheets 4 and 5 plus
    /// two nulls, which SetItem hides. Does nothing without a card.
    /// </summary>
    protected override void
    _BuildListInfo()
    {
        if( m_Card == null ) { return; }

        for( int i = 0; i < m_VisibleItemCount; ++ i )
        {
			Ixrelin.Db.DbManager.ElementSheet[] sheetArray = new Ixrelin.Db.DbManager.ElementSheet[ ITEM_PER_SHEET ];
            int currentSheet = m_Card.getCurrentSheet(i);
            for ( int j = 0; j < ITEM_PER_SHEET; ++ j )
            {
                int sheetIdx = i*ITEM_PER_SHEET + j;

                sheetArray[j] = (sheetIdx < m_ElementSheetList.Count ? m_ElementSheetList[ sheetIdx ] :  null);
            }

            ItemInfo info = new ItemInfo( sheetArray );
            info.CurrentTab = currentSheet;
            m_ItemInfoList.Add( info );
        }
    }

    protected override void
    _OnChangeScrollBar()
    {
        
    }

    /// <summary>
    /// Records the page now current as the card's current box.
    /// </summary>
    protected override void
    _OnChangeCurrentItem( int idxCurrent )
    {
        base._OnChangeCurrentItem( idxCurrent );

        if( idxCurrent < m_ItemInfoList.Count && m_Card != null)
        {
            ItemInfo info = m_ItemInfoList[ idxCurrent ] as ItemInfo;
            m_Card.setCurrentBox(idxCurrent);
        }
    }

    /// <summary>
    /// Reports the card's slot together with the sheet and panel recorded by the last click.
    /// Without a card all three are 0 and the result is false.
    /// </summary>
    public bool
    GetReleasePanelInfo( out int iJobNo, out int idxSheet, out int idxPanel )
    {
        iJobNo = idxSheet = idxPanel = 0;

        if( m_Card == null ) { return false; }

        iJobNo = m_Card.getJobCard().GetSlot();
        idxSheet = m_idxCurrentSheet;
        idxPanel = m_idxCurrentPanel;

        return true;
    }

    /// <summary>
    /// Same as GetReleasePanelInfo without the panel index, for the unlock button.
    /// </summary>
    public bool
    GetAutoReleasePanelInfo( out int iJobNo, out int idxSheet)
    {
        iJobNo = idxSheet = 0;

        if( m_Card == null ) { return false; }

        iJobNo = m_Card.getJobCard().GetSlot();
        idxSheet = m_idxCurrentSheet;

        return true;
    }

    /// <summary>
    /// Refreshes the existing sheet list in place from the card; a card must be set.
    /// </summary>
    public void 
    RefreshElementSheet()
    {
		m_Card.getRefreshElementSheet(m_ElementSheetList);
    }
    
    // アンロックしたパネルが表示されない問題修正
    public void
    UpdateSheet()
    {
        // Redraws every page currently held by an item with fresh sheet data.
        // _AfterBuildUpdateInfo runs for the current index only when the page count has changed.
        int firstSheetCount = m_VisibleItemCount;

        RefreshElementSheet();

        _UpdateVisibleItemCount();

        int secondSheetCount = m_VisibleItemCount;


        for( int i = 0; i < m_ItemInfoList.Count; ++ i )
        {
            ItemInfo info = (ItemInfo)m_ItemInfoList[i];

            Item item = GetItem( info ) as Item;
            if( item == null ) { continue; }

            item.SetItem( item.Index, info );
        }

        if( firstSheetCount != secondSheetCount )
        {
            _AfterBuildUpdateInfo( CurrentIndex );
        }
    }

    /// <summary>
    /// Restores each shown page's tab from the card with a forced redraw, then moves the list to
    /// the card's current box.
    /// </summary>
    public void SetActiveTab()
    {
        int idxBox = m_Card.getCurrentBox();
        for( int i = 0; i < m_ItemInfoList.Count; ++ i )
        {
            ItemInfo info = (ItemInfo)m_ItemInfoList[i];

            Item item = GetItem( info ) as Item;
            if( item == null ) { continue; }

            info.CurrentTab = m_Card.getCurrentSheet( i );

            item.SetActiveTab( info.CurrentTab, true );
        }

        SetActiveIndex(idxBox);
    }
    
    /// <summary>
    /// Plays the open effect on the page of the last recorded click: on the one clicked panel when
    /// a panel index exists, otherwise on each panel in m_iOpenPanels, then plays the open sound. A
    /// prior successful click is needed, since m_idxCurrentSheetItemInfo is -1 otherwise.
    /// </summary>
    public void PlayReleasePanelEffect()
    {
        ItemInfo info = (ItemInfo)m_ItemInfoList[ m_idxCurrentSheetItemInfo ];
        Item item = (Item)GetItem( info );

        if( m_idxCurrentPanel != -1 )
        {
            Ixrelin.Effect.Api.CreateMenuEffect( Ixrelin.Effect.Constants.MenuEffectResident.menu_card_001, item.m_List.GetItem(m_idxCurrentPanel).gameObject );
        }
        else if( m_iOpenPanels != null )
        {
            for( int i = 0; i < m_iOpenPanels.Length; ++ i )
            {
                Ixrelin.Effect.Api.CreateMenuEffect( Ixrelin.Effect.Constants.MenuEffectResident.menu_card_001, item.m_List.GetItem(m_iOpenPanels[ i ]).gameObject );
            }
        }

        Api.PlaySE( Constants.SoundEffectKind.system_se_panel_open );
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // Local Function.
    ////////////////////////////////////////////////////////////////////////////////////////////////////

    void __OnClickTab_0(){ __OnClickTab(0); }
    void __OnClickTab_1(){ __OnClickTab(1); }
    void __OnClickTab_2(){ __OnClickTab(2); }
    void __OnClickTab_3(){ __OnClickTab(3); }
    /// <summary>
    /// Runs on every change of a tab toggle and ignores deselection. A touch in progress marks the
    /// change as a user click. The page comes from the toggle group; for example, group 30 gives
    /// page 2. Only user clicks outside SetActiveTab store the box and tab on the card, and the
    /// cursor sound plays only when such a click actually changed the tab.
    /// </summary>
    void __OnClickTab( int idxTab )
    {
        bool bIsClick = (UICamera.currentTouch != null);

        if( UIToggle.current.value == false ) { return; }

        Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickTab() idx: " + idxTab + " bIsClick: " + bIsClick.ToString() : string.Empty );

        int idxItem = (UIToggle.current.group/TAB_GROUP_SCALE)-1;
        ItemInfo itemInfo = (ItemInfo)m_ItemInfoList[ idxItem ];
        Item item = (Item)GetItem( itemInfo );

        if( m_bIgnoreSetCurrentSheet == false &&
            bIsClick == true )
        {
            if( item.Index < m_ItemInfoList.Count )
            {
                m_Card.setCurrentBox(item.Index);
                m_Card.setCurrentSheet(item.Index, idxTab);
            }
        }

        if( item.SetActiveTab( idxTab ) && bIsClick )
        {
            Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01 );
        }
    }

    /// <summary>
    /// Turns the pressed button into a page and sheet and records them in the current fields;
    /// bIsPanel climbs one extra parent, because panel buttons sit inside the page's inner list.
    /// Once release is enabled, every field is reset first, so a failed lookup leaves nothing
    /// stale. Page 1 with tab 2 gives sheet 6; the unlock button gives panel -1, and a panel past
    /// the sheet's list gives a null panel.
    /// </summary>
    bool _CreateClickPanelInfo( bool bIsPanel )
    {
        if( m_bEnableReleasePanel == false ) { return false; }

        GameObject go = _GetListObjectFromButton( UICamera.currentTouch.pressed );

        if( bIsPanel ) { go = _GetListObjectFromButton( go.transform.parent.gameObject ); }

        int  idxItem                = this.IndexOf( go );
        Item   item                 = (Item)m_ItemList[ idxItem ];
        ItemInfo  itemInfo          = (ItemInfo)m_ItemInfoList[ item.Index ];

        m_idxCurrentSheetItemInfo =  -1;
        m_idxCurrentSheet = -1;
        m_idxCurrentPanel = -1;
        m_CurrentPanel          = null;
        m_CurrentSheet            = null;

        int currentSheet = itemInfo.CurrentTab;
        int idxSheet = item.Index * ITEM_PER_SHEET + currentSheet;
        int idxPanel = (bIsPanel ? item.m_List.ClickItemIndex : -1);

        Util.ConsoleLog( MainLoop.IsTTY() ? string.Format("__OnElementPanelClick() idxItem: {0} idxTab: {1} idxSheet: {2} panelIndex: {3}", idxItem, currentSheet, idxSheet, idxPanel) : string.Empty );

        if( m_ElementSheetList == null ||
            m_ElementSheetList.Count <= idxSheet )
        {
            return false;
        }

		Ixrelin.Db.DbManager.ElementSheet    elementSheet    = m_ElementSheetList[ idxSheet ];
		Ixrelin.Db.DbManager.ElementPanel    elementPanel    = ( 0 <= idxPanel && idxPanel < elementSheet.panel_list.Count ? elementSheet.panel_list[ idxPanel ] : null );

        m_idxCurrentSheetItemInfo   = item.Index;
        m_idxCurrentSheet     = idxSheet;
        m_idxCurrentPanel     = idxPanel;
        m_CurrentPanel        = elementPanel;
        m_CurrentSheet          = elementSheet;

        return true;
    }

    /// <summary>
    /// Asks listeners to release the clicked panel only while it is not enabled. Clearing
    /// m_iOpenPanels points the effect at that one panel.
    /// </summary>
    void __OnElementPanelClick()
    {
        if( _CreateClickPanelInfo(true) == false ) { return; }

        var panel = m_CurrentPanel;

        m_iOpenPanels = null;

        if( panel.enable == false )
        {
            if( EventDelegate.IsValid( m_OnClickReleasePanel ) ) { EventDelegate.Execute( m_OnClickReleasePanel ); }
        }
    }

    /// <summary>
    /// Records the sheet and the panels it can auto-open under the ticket setting, then notifies
    /// listeners. The panel index stays -1, so PlayReleasePanelEffect uses the list.
    /// </summary>
    void __OnClickAutoReleaseButton()
    {
        if( _CreateClickPanelInfo(false) == false ) { return; }

        var sheet = m_ElementSheetList[ m_idxCurrentSheet ];
        m_iOpenPanels = sheet.getAutoOpenPanel( IsUseTickets );

        if( EventDelegate.IsValid( m_OnClickAutoReleasePanel ) ) { EventDelegate.Execute( m_OnClickAutoReleasePanel ); }
    }

	/// <summary>
	/// Flips ticket use and refreshes the list; ignored while release is disabled.
	/// </summary>
	public void __OnClickToggleTicket( )
    {
        if( m_bEnableReleasePanel == false ) { return; }

        this.IsUseTickets = !this.IsUseTickets;

        UpdateInfo();

        Util.PlaySelectSE();

        if( EventDelegate.IsValid( m_OnClickToggleTicket ) ) { EventDelegate.Execute( m_OnClickToggleTicket ); }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // Delegate Instance Variables.
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public List<EventDelegate> m_OnClickReleasePanel = new List<EventDelegate>();
    /// <summary>
    /// Fired after a successful unlock click, with the sheet and open panels already recorded.
    /// </summary>
    public List<EventDelegate> m_OnClickAutoReleasePanel = new List<EventDelegate>();

	/// <summary>
	/// Fired after the ticket setting flips.
	/// </summary>
	public List<EventDelegate>    m_OnClickToggleTicket = new List<EventDelegate>();
}
