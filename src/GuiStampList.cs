/*
 * Paged stamp sheet list that shows either one role's equipped stamp deck or the player's owned
 * stamps, and lets the user drag stamps between them. _BuildListInfo reads the owned list and the
 * deck from the party API and builds one ItemInfo per page, holding one StampItemInfo per slot.
 * The base page list then binds those to pooled Item pages, whose StampItem children draw each
 * stamp through g_StampEffectControl. Each editable StampItem wires drag begin, drag end and swap
 * callbacks back to the list. The static drag flag is shared by every list instance, so only one
 * stamp drag runs at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Gui;
using PartyManager = Ixrelin.Party.PartyManager;

public class GuiStampList : GuiPageList
{
	/// <summary>
	/// Static, so it reports a drag in any GuiStampList instance, not only this one;
	/// __DragDropBegin sets it and __DragDropEnd clears it.
	/// </summary>
	public static bool IsStampDrag { get { return s_bIsDrag; } }
	private static bool s_bIsDrag = false;
	/// <summary>
	/// The object that was under the touch when the drag started; null whenever no drag is running.
	/// </summary>
	private static GameObject s_DragObj;
	public static GameObject DragObj { get { return s_DragObj; } }
	/// <summary>
	/// When true, Create and _BuildListInfo show the deck as one taller, scrollable page instead of
	/// several pages.
	/// </summary>
	bool m_bIsSinglePage;
    public bool IsSinglePage { get { return m_bIsSinglePage; } set { m_bIsSinglePage = value; } }

	// ページ１画面に表示できるスタンプシートの最大数 デフォルトは 8個
	public const int DEFAULT_MAX_SCREEN = 8;

	// スタンプデッキのサイズ
	const int STAMP_DECK_MAX_ROW = 2;
	/// <summary>
	/// Two rows of four columns give 8 deck slots, the same count as DEFAULT_MAX_SCREEN.
	/// </summary>
	const int STAMP_DECK_MAX_COL = 4;

	/// <summary>
	/// Chooses which data a list reads and whether its stamps can be dragged; see IsEditable.
	/// </summary>
	public enum Kind
	{
		Edit,			// 編集可能。デッキと持ってるもの
		Use,			// 編集不可。デッキのスタンプ
		Holding,		// 編集可能。持ってるものからデッキに登録
		Max
	};
	Kind m_Kind = Kind.Edit;
	public Kind kind { get{ return m_Kind; } set{ m_Kind = value; } }

	/// <summary>
	/// Per-instance flag; unlike s_bIsDrag it is true only on the list whose callback started the
	/// drag, so __DragDropEnd on any other list returns early.
	/// </summary>
	bool m_bIsDrag = false;
	public bool IsDrag { get{ return m_bIsDrag; } }

	/// <summary>
	/// Refilled by _BuildListInfo on every build; Holding pages index into it by global slot.
	/// </summary>
	List<PartyManager.StampInfo> m_StampList = null;			// 持ってるスタンプ
	public List<PartyManager.StampInfo> StampList { get{ return m_StampList; } }
	/// <summary>
	/// Read by page and slot in ItemInfo for Edit and Use lists.
	/// </summary>
	PartyManager.StampInfo[,] m_StampDeck = null;				// デッキ情報
	public PartyManager.StampInfo[,] StampDeck { get{ return m_StampDeck; } }

	/// <summary>
	/// Built once in Create without a drag component and kept inactive; it is only shown and
	/// reparented while a drag runs.
	/// </summary>
	StampItem m_DragDummyItem = null;	// ドラッグ時の判定する用のアイテム
	StampItemInfo m_DragDummyItemInfo = null;

	/// <summary>
	/// Set in __DragDropBegin and read in __DragDropEnd to stop the drag tween on the same stamp.
	/// </summary>
	GuiStampDragDropItem m_CurrentDragDropItem = null;

	/// <summary>
	/// Recorded at the end of Create, after the single-page enlargement, so SetPanelSize always
	/// adds to this base instead of to an earlier resize.
	/// </summary>
	Vector4 m_OrigBaseClipRegion;

	/// <summary>
	/// Added to the panel depth at drag start and removed at drag end; it also lifts the NEW label
	/// above the stamp in Holding items.
	/// </summary>
	const int DEPTH_OFFSET = 5;

	/// <summary>
	/// Item.Setup passes this flag, so only Edit and Holding lists give their stamps drag
	/// components; Use and Max return false.
	/// </summary>
	public bool IsEditable {
		get{
			switch(m_Kind) {
			case Kind.Edit:
			case Kind.Holding:
				return true;
			}
			return false;
		}
	}

	// スタンプ用エフェクトのオブジェクト
	GameObject m_StampResObj;
	GameObject m_StampBgObj;
	public GameObject StampResObj { get{ return m_StampResObj; } }
	public GameObject StampBgObj { get{ return m_StampBgObj; } }

	// 表示するスタンプシートの種類（カメラ用か、ステッカー用か)
	Ixrelin.Party.Api.PARTY_ROLE_TYPE m_ActiveRole;
	public GuiStampDragDropItem CurrentDragDropItem { get{ return m_CurrentDragDropItem; } }
	/// <summary>
	/// Setting this alone does not rebuild; SetActiveRole sets it and then rebuilds.
	/// </summary>
	public Ixrelin.Party.Api.PARTY_ROLE_TYPE ActiveRole { get{ return m_ActiveRole; } set{ m_ActiveRole = value; } }

	//==========================================================================
	// 初期化
	public override void Create(GameObject itemPrefab)
	{
		m_bEnableButtonSE = false;

		// リソース取得
		m_StampResObj = Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_StampEffectControl.ToString() );
		m_StampBgObj = Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_StampBottomBg.ToString() );

		switch (m_Kind)
		{
		case Kind.Edit:
		case Kind.Use:
			// Edit and Use show the deck in its 2 by 4 layout.
			m_iMaxRow = STAMP_DECK_MAX_ROW;
			m_iMaxCol = STAMP_DECK_MAX_COL;

            // １ページでスタンプ全部表示する場合
            if( m_bIsSinglePage ) {
                // Single-page mode uses 8 minus 2, giving 6 rows of 4.
                m_iMaxRow = DEFAULT_MAX_SCREEN - STAMP_DECK_MAX_ROW;
                m_iMaxCol = STAMP_DECK_MAX_COL;
            }
			break;
		case Kind.Holding:
			// Holding pages use 4 rows of 4.
			m_iMaxRow = 4;
			m_iMaxCol = STAMP_DECK_MAX_COL;
			break;
		}

		// The row and column counts chosen above must be in place before this call.
		base.Create(itemPrefab);

        // １ページでスタンプ全部表示する場合
        // とりあえず、足りない分をスクロールバーで対応
        if( m_bIsSinglePage ) {
            Vector4 area = m_ScrollView.panel.baseClipRegion;
            // Triples the clip height; a height of 200 becomes 600.
            area.w *= 3;
            m_ScrollView.panel.baseClipRegion = area;

            Vector3 pos = m_Grid.transform.localPosition;
            // Raises the grid by cell height times 4 over 2, that is two cell heights; a cell
            // height of 100 moves it up by 200.
            pos.y += m_fCellHeight * STAMP_DECK_MAX_COL / 2;
            m_Grid.transform.localPosition = pos;
        }
		
		m_OrigBaseClipRegion = m_Panel.baseClipRegion;

		m_bSkipReposition = true;
		
		// UIPanelのwidgetsAreStatic の false を忘れないように注意
		m_Panel.widgetsAreStatic = false;

		// 中央に。
		m_CenterOnChild.enabled = true;
		m_EnableScrollFromItemCount = false;		// 少ないアイテム数の場合はセンタリングしない

		m_ScrollView.GuiIgnoreMultiTouchScroll = true;

		// BaseList の当たり判定を残すと、親にタッチイベントが行かないので、
		// 当たり判定はアイテム単位に
		var boxCol = backGround.GetComponent<BoxCollider>();
		boxCol.size = new Vector3( backGround.width, backGround.height, 0 );

		// 表示分と前後のダミー分のアイテムを生成しておく
		for( int i = 0; i < m_MaxRowScreen + 2; ++i ) {
			Item item = new Item();
			AddItem( item );
		}

		// ドラッグの判定時の仮オブジェクト生成
		m_DragDummyItem = new StampItem( this, base.gameObject, base.gameObject, 0 );
		Util.SetActive( m_DragDummyItem.Obj, false );
		m_DragDummyItemInfo = new StampItemInfo( null );
	}

	//==========================================================================
	// 情報生成
	override protected void _BuildListInfo()
	{
		// Edit and Use lists get three deck pages unless single-page mode overrides this below.
		int pageCount = 3;
		m_StampList = Ixrelin.Party.Api.GetStampList();
		// Read again on every build, so a new ActiveRole takes effect on the next rebuild.
		m_StampDeck = Ixrelin.Party.Api.GetStampDeck(m_ActiveRole);
		
		switch (m_Kind)
		{
		case Kind.Holding:
			// 所持してるスタンプページ情報を構築
			int listCount = m_StampList.Count;
			// Passes at least 1, so an empty owned list still gives one blank page.
			pageCount = _CalcPageCount( (listCount > 0) ? listCount : 1 );
			break;
		}

        if( m_bIsSinglePage ) {
            // Single-page mode builds exactly one page for any kind.
            pageCount = 1;
        }

		// ページ情報構築
		for( int i = 0; i < pageCount; ++i ) {
			// Each ItemInfo reads its slots from the lists fetched above, so those must be loaded
			// first.
			ItemInfo info = new ItemInfo( this, i );
			m_ItemInfoList.Add( info );
		}
	}
	//==========================================================================
	// 更新
	override protected void _OnUpdate()
	{
		base._OnUpdate();
		
		if( m_DragDummyItem != null ) {
			// The dummy is never added through AddItem, so it gets its update here.
			m_DragDummyItem.OnUpdate();
		}
	}

	//==========================================================================
	// ドラッグドロップのコールバック
	void __DragDropBegin()
	{
		// Static check, so a second drag on this or any other list is ignored while one is
		// running.
		if( s_bIsDrag == true ) {
			return;
		}

		// Logs only on a TTY build; otherwise an empty string is passed.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__DragDropBegin()" : "" );
		
		m_bIsDrag = true;

		// ドラッグされてるオブジェクトを取得
		var go = UICamera.currentTouch.pressed;
		
		// The pressed object can be a child of the drag item, so the search walks up the parents.
		var comp = NGUITools.FindInParents<GuiStampDragDropItem>(go);
        s_DragObj = go;
        s_bIsDrag = true;
		// ドロップ時に、つまめるようにdepth を修正しておく
		m_Panel.depth += DEPTH_OFFSET;
		
		m_CurrentDragDropItem = comp;
		
		// Starts the ping-pong scale tween on the real stamp.
		comp.m_StampItem.SetUpDrag(true);
		// ドラッグ判定用オブジェクトに、ドラッグオブジェクトの情報を設定
		// ドラッグしてるオブジェクトは、ホバーギミックが発動して、当たり判定が常時移動するので
        // ドラッグ判定を安定させるため仮オブジェクトをドラッグさせる
		if( m_DragDummyItem != null ) {
			// Page data for the page in view, used to find the dragged slot's info.
			var base_info = GetItemInfo( CurrentIndex ) as ItemInfo;	
			var stamp_idx = comp.m_StampItem.m_Index;
			// Clearing IsNew also clears the stored new flag on the stamp data.
			comp.m_StampItem.IsNew = false;
			m_DragDummyItem.Obj.transform.localPosition = Vector3.zero;
			Util.SetActive( m_DragDummyItem.Obj, true );

			// 親子関係の変更
			Ixrelin.Effect.Util.SetParent( m_DragDummyItem.Obj, comp.GuiTransform.parent.parent.gameObject, true );
			
			// m_Index is a global slot index, so modulo maxScreen picks the slot on this page;
			// with maxScreen 8, index 11 is slot 3.
			m_DragDummyItem.SetItem( stamp_idx, base_info.m_ItemInfoArray[stamp_idx % maxScreen] );
			m_DragDummyItem.IsNew = false;
			// Half alpha marks the dummy as the drag copy.
			Util.SetAlpha( m_DragDummyItem.m_SpriteRoot, 0.5f );
			m_DragDummyItem.OnUpdate();
		}

        if( m_DragStamp != null ) {
            // Listeners get true here and false from __DragDropEnd.
            m_DragStamp( true );
        }
	}
	//==========================================================================
	// ドラッグドロップのコールバック
	void __DragDropEnd()
	{
		// Only the list that began the drag ends it, which keeps the depth offset added and
		// removed in pairs.
		if( !m_bIsDrag ) {
			return;
		}
		
		m_bIsDrag = false;
        s_bIsDrag = false;
        s_DragObj = null;

		Util.ConsoleLog( MainLoop.IsTTY() ? "__DragDropEnd()" : "" );
		
		// ドロップ時に、つまめるようにdepth を修正しておく
		m_Panel.depth -= DEPTH_OFFSET;
		
		// Relies on __DragDropBegin having stored the item.
		var comp = m_CurrentDragDropItem;
		
		comp.m_StampItem.SetUpDrag(false);

		// ドラッグ判定用オブジェクトを元に戻す
		if( m_DragDummyItem != null ) {
			// Returns the dummy to this list and restores full alpha before hiding it, ready for
			// the next drag.
			Ixrelin.Effect.Util.SetParent( m_DragDummyItem.Obj, base.gameObject, true );
			Util.SetAlpha( m_DragDummyItem.m_SpriteRoot, 1.0f );
			Util.SetActive( m_DragDummyItem.Obj, false );
		}

        m_CurrentDragDropItem = null;

        if( m_DragStamp != null ) {
            m_DragStamp( false );
        }
	}
	//==========================================================================
	// 入れ替え処理
	void __OnSwapItem()
	{
		// ドラッグされてるオブジェクトを取得
		var go = UICamera.currentTouch.pressed;
		// The pressed object at drop time is the dragged stamp.
		Util.ConsoleLog( MainLoop.IsTTY() ? ("__OnSwapItem name: " + go.name) : "" );
		
		var comp = NGUITools.FindInParents<GuiStampDragDropItem>(go);
		if( comp == null ) {
			return;
		}

		// 入れ替え情報
		int beforeIndex, afterIndex;
		// The drag item supplies both the indices and the objects; if either call fails, nothing
		// changes.
		if( comp.GetSwapInfo( out beforeIndex, out afterIndex ) == false ) {
			return;
		}

		// 入れ替え対象
		GameObject beforeObj, afterObj;
		if( comp.GetSwapObj( out beforeObj, out afterObj ) == false ) {
			return;
		}

		Util.ConsoleLog( MainLoop.IsTTY() ? string.Format("  {0}({1}) => {2}({3})", beforeIndex, beforeObj.name, afterIndex, afterObj.name) : "" );

		// Source and target can belong to different lists, such as a deck and the owned list, so
		// each list is found from its own object.
		var before_list = NGUITools.FindInParents<GuiStampList>(beforeObj);
		var after_list = NGUITools.FindInParents<GuiStampList>(afterObj);

		var before_base_info = before_list.GetItemInfo( before_list.CurrentIndex ) as ItemInfo;	
		var after_base_info = after_list.GetItemInfo( after_list.CurrentIndex ) as ItemInfo;	
		
		// Each side uses the page currently shown in its own list.
		var before_item = before_list.GetItem( before_base_info ) as Item;
		var after_item = after_list.GetItem( after_base_info ) as Item;

		var before_stamp_item = before_item.GetChildItem( beforeObj );
		var after_stamp_item = after_item.GetChildItem( afterObj );

		// Logs both object paths when either object is not a stamp on the page in view.
		if( before_stamp_item == null || after_stamp_item == null ) {
			Util.ConsoleLog( MainLoop.IsTTY() ? string.Format("__OnSwapItem Error: before: {0} after: {1}", Util.GetObjectPath( beforeObj ), Util.GetObjectPath( afterObj ) ) : "" );
			
			return;
		}

		if( before_stamp_item.m_StampItemInfo == null || after_stamp_item.m_StampItemInfo == null ) {
			return;
		}
		
		// -1 marks a slot with no stamp data.
		int before_id = (before_stamp_item.m_StampItemInfo.m_StampInfo != null) ? before_stamp_item.m_StampItemInfo.m_StampInfo.stampid : -1;
		int after_id = (after_stamp_item.m_StampItemInfo.m_StampInfo != null) ? after_stamp_item.m_StampItemInfo.m_StampInfo.stampid : -1;
		
		// 入れ替え処理
		switch( before_list.kind )
		{
		// Deck to deck swaps both IDs and needs both slots filled.
		case Kind.Edit:
			switch( after_list.kind )
			{
			case Kind.Edit:
				if( before_id == -1 || after_id == -1 ) {
					return;
				}
				
				before_stamp_item.ResetId( after_id );
				after_stamp_item.ResetId( before_id );
				break;
			case Kind.Holding:
				if( after_id == -1 ) {
					return;
				}
				
				// Dropping a deck stamp on an owned stamp puts the owned stamp's ID into the deck
				// slot; the owned list stays as it was.
				before_stamp_item.ResetId( after_id );
				break;
			}
			break;
		case Kind.Holding:
			switch( after_list.kind )
			{
			case Kind.Edit:
				if( before_id == -1 ) {
					return;
				}
				
				// Dropping an owned stamp on a deck slot writes its ID into that slot.
				after_stamp_item.ResetId( before_id );
				break;
			// Owned to owned changes nothing and plays no sound.
			case Kind.Holding:
				// swap -> none
				return;
			}
			break;
		}
		
		// The early returns above skip this sound.
		Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
	}
	//==========================================================================
	// 選択中のアイテム取得
	public StampItem GetSelectItem()
	{
		StampItem item = GetSelectItem<StampItem>();
		return item;
	}
	//==========================================================================
	// パネルサイズ変更
	public void SetPanelSize( int iAddSize )
	{
		// Starts from the saved region each time; iAddSize 20 on a 400 by 300 region gives 420 by
		// 320.
		Vector4 area = m_OrigBaseClipRegion;
		area.z += iAddSize;
		area.w += iAddSize;
		m_Panel.baseClipRegion = area;
	}
	//==========================================================================
	// スタンプのドラッグが可能か（ページの中央付近で止まってるか）
	public bool IsEnableStampDrag()
	{
		float margin = 40.0f;
		// Scroll offset that centres the current page; page 2 with cell width 600 gives 1200, so
		// dragging is allowed for posX from 1160 to 1240.
		float center = CurrentIndex * cellWidth;
		float posX = -scrollView.transform.localPosition.x;
		bool bEnable = ( center - margin <= posX && posX <= center + margin );
		// Also refused while any stamp list has a drag running.
		if( bEnable && s_bIsDrag ) {
			bEnable = false;
		}

		Util.ConsoleLog( MainLoop.IsTTY() ? string.Format("IsEnableStampDrag: center:{0} posX: {1} bEnable:{2}", center, posX, bEnable) : "" );
		return bEnable;
	}
	//==========================================================================
	// 表示するスタンプシートの種類を変更
	public void SetActiveRole( Ixrelin.Party.Api.PARTY_ROLE_TYPE kind )
	{
		ActiveRole = kind;
		// Rebuilds the pages for the new role, then jumps to the role's stored page; single-page
		// lists always go to page 0.
		ReBuild( true );

		int page = (int)Ixrelin.Party.Api.GetStampPage1( kind );
		if( IsSinglePage ) {
			page = 0;
		}
		SetActiveIndex( page );
	}
	//==========================================================================
	// 現在ページのスタンプを履歴に登録
	public void SetCurrentPageStampHistoryLast()
	{
		var info = GetItemInfo( CurrentIndex ) as ItemInfo;
		var item = GetItem( info ) as Item;
		// With no page object bound to the current index, nothing is recorded.
		if( item == null ) {
			return;
		}

		item.SetHistoryLast();
	}
	//==========================================================================
	// アイテム１個分のパーツ
	public class StampItem
	{
		/// <summary>
		/// Used as the duration of all three scale tweens.
		/// </summary>
		const float ANIM_TIME = 0.25f;		// ぐるぐるボタンの時間
		
		public UIWidget m_SpriteRoot;
		
		public StampItemInfo m_StampItemInfo;
		public int m_Index;
		
		/// <summary>
		/// Root of the item, returned by Obj; it carries the drag container when one is made.
		/// </summary>
		GameObject m_ContainerObj;		// ひっくり返す時用のオブジェクト
		GameObject m_StampObj;			// スタンプ用エフェクトのオブジェクト
		
		public GuiStampDragDropItem m_StampDragDropItem;// ドラッグ用のオブジェクト
		
		g_StampEffectControl m_StampEffectControl;	// エフェクト制御の互換性を取るためのオブジェクト
		
		GuiStampList m_List;
		
		// NEW!! 表示用
		GameObject m_LabelNewObj;
		UILabel m_LabelNew;
		UITweener m_LabelNewTween;
		/// <summary>
		/// Starts true; the constructor sets it to false at its end.
		/// </summary>
		bool m_bIsNew = true;
		
		// ぐるぐるための指定用
		public TweenScale m_TweenScaleDrag;
		/// <summary>
		/// Created only when bIsTween is true; Use lists leave these null.
		/// </summary>
		public TweenScale m_TweenScaleHover;
		public TweenScale m_TweenScaleReset;
		
		public GameObject Obj { get{ return m_ContainerObj; } }
		public GameObject StampObj { get{ return m_StampObj; } }
		
		//==========================================================================
		// 初期化
		public StampItem( GuiStampList list, GameObject owner, GameObject parentObj, int idx, bool bIsCreateDrag = false )
		{
			// 生成
			GameObject stampObj	= Api.Instantiate( list.StampResObj );
			GameObject bgObj = Api.Instantiate( list.StampBgObj );
			
			GameObject containerObj = GuiManager.Instance.CreateGameObject( string.Empty );
			
			GameObject gridObj = GuiManager.Instance.CreateGameObject( string.Empty );
			UIGrid grid = gridObj.AddComponent<UIGrid>();
			
			Util.RemoveComponent<UITweener>( stampObj );
			
			m_StampEffectControl = new g_StampEffectControl( stampObj );
			
			m_List = list;
			
			m_ContainerObj = containerObj;
			m_StampObj = stampObj;
			m_SpriteRoot = stampObj.AddComponent<UIWidget>();
			
			// Named with the prefix plus the one-based index in two digits; index 0 gives "01".
			containerObj.name = GuiBaseDragDropItem.PREFIX_STR + ( idx + 1 ).ToString("D2");
			gridObj.name = "Grid";
			grid.enabled = false;
			
			// Initial position from the index; SetItem moves drag-enabled items again.
			containerObj.transform.localPosition = list.GetChildPosHorizontal( idx );
			
			Ixrelin.Effect.Util.SetParent( containerObj, parentObj, true );
			Ixrelin.Effect.Util.SetParent( gridObj, containerObj, true );
			Ixrelin.Effect.Util.SetParent( bgObj, containerObj, true );
			// The container holds the background and a grid, and the stamp effect sits inside the
			// grid, which reparentTarget below points to.
			Ixrelin.Effect.Util.SetParent( stampObj, gridObj, true );
			
			var col = bgObj.AddComponent<BoxCollider>();
			var sprite = bgObj.GetComponentInChildren<UISprite>();
			
			var dragScrollView = bgObj.AddComponent<UIDragScrollView>();
			
			// コライダーのサイズ設定
			col.size = new Vector3( sprite.width, sprite.height );
			
			// ドラッグ用の設定
			if( bIsCreateDrag ) {
				var dragDropContainer = containerObj.AddComponent<UIDragDropContainer>();
				dragDropContainer.reparentTarget = gridObj.transform;
				
				// The drag component goes on the icon sprite, so only the icon starts a drag.
				var dragDropItem = m_StampEffectControl.m_Sprite_Icon.gameObject.AddComponent<GuiStampDragDropItem>();
				m_StampDragDropItem = dragDropItem;
				
				dragDropItem.m_StampList = list;
				dragDropItem.m_StampItem = this;
				
				// Wired by method name to the list's private callbacks, so renaming those methods
				// stops drag and swap.
				dragDropItem.m_OnSwapItem.Add( new EventDelegate( list, "__OnSwapItem" ) );
				dragDropItem.m_OnDragDropBegin.Add( new EventDelegate( list, "__DragDropBegin" ) );
				dragDropItem.m_OnDragDropEnd.Add( new EventDelegate( list, "__DragDropEnd" ) );
			}
			
			// 各リストに特有の設定
			bool bIsTween = true;
			switch( list.kind )
			{
			case GuiStampList.Kind.Edit:
				break;
			case GuiStampList.Kind.Holding:
				// NEW!! 用のオブジェクト生成
				var newObj = Api.Instantiate( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameNew.ToString() ) );
				
				// Depth調整
				int depth = Util.GetBiggestWidgetDepth( stampObj ) + DEPTH_OFFSET;
				Api.SetupSort( newObj, depth );
				
				// 親子関係さだめる
				Ixrelin.Effect.Util.SetParent( newObj, stampObj, true );
				
				m_LabelNewObj = newObj;
				m_LabelNew = newObj.GetComponentInChildren<UILabel>();
				m_LabelNewTween = m_LabelNew.GetComponent<UITweener>();
				
				// テキスト設定
				Util.SetText( m_LabelNew, Util.GetGuiText ("$result_bt_230") );
				break;
			case GuiStampList.Kind.Use:
				// Use items are not draggable, so dragging the icon scrolls the list and no tweens
				// are made.
				m_StampEffectControl.m_Sprite_Icon.gameObject.AddComponent<UIDragScrollView>(); 
				bIsTween = false;
				break;
			}
			
			// ぐるぐる用タイマー生成
			if( bIsTween ) {
				var ts = stampObj.AddComponent<TweenScale>();
				
				// The drag tween ping-pongs between 1.6 and 1.8 times scale, 0.25 seconds each
				// way.
				float from_sc = 1.6f;
				float to_sc = 1.8f;
				
				m_TweenScaleDrag = ts;
				ts.enabled = false;
				ts.duration = ANIM_TIME;
				ts.style = UITweener.Style.PingPong;
				ts.method = UITweener.Method.EaseInOut;
				ts.from = new Vector3( from_sc, from_sc, 1 );
				ts.to = new Vector3( to_sc, to_sc, 1 );
				ts.GuiSkipDisableTween = true;

				// ホバー演出用
				ts = stampObj.AddComponent<TweenScale>();

				// The hover tween swings wider, from 1.5 up to 1.8.
				float from_sc_h = 1.5f;
				float to_sc_h = 1.8f;

				m_TweenScaleHover = ts;
				ts.enabled = false;
				ts.duration = ANIM_TIME;
				ts.style = UITweener.Style.PingPong;
				ts.method = UITweener.Method.EaseInOut;
				ts.from = new Vector3( from_sc_h, from_sc_h, 1 );
				ts.to = new Vector3( to_sc_h, to_sc_h, 1 );
				ts.GuiSkipDisableTween = true;

				// リセット用
				ts = stampObj.AddComponent<TweenScale>();
				
				m_TweenScaleReset = ts;
				ts.enabled = false;
				ts.duration = ANIM_TIME;
				ts.style = UITweener.Style.Once;
				ts.method = UITweener.Method.EaseInOut;
				ts.from = Vector3.one;
				// Both ends are unit scale here.
				ts.to = Vector3.one;
				ts.GuiSkipDisableTween = true;
			}

            // Sends icon clicks to the list's __OnClickButtonBaseList handler.
            list._SetUpButton(m_StampEffectControl.m_Sprite_Icon.gameObject, list.gameObject, "__OnClickButtonBaseList", string.Empty, m_StampEffectControl.m_Sprite_Icon.name );
			// Hides the NEW label; no info is set yet, so no stored flag is touched.
			IsNew = false;
		}

		//==========================================================================
		// Newフラグ
		public bool IsNew
		{
			get{ return m_bIsNew ; }
			
			set {
				m_bIsNew = value;
				
				// Non-Holding items never assign the label or its tween, so these stay null for
				// them.
				Util.SetActive( m_LabelNewObj, value );
				Util.SetEnable( m_LabelNewTween, value );
				
				// 元のデータも書き換える
				if( m_StampItemInfo != null && m_StampItemInfo.IsEnable && !value ) {
					m_StampItemInfo.m_StampInfo.ClearNewFlag();
				}
			}
		}
		
		//==========================================================================
		// 情報設定
		public void SetItem( int idx, StampItemInfo info )
		{
			m_Index = idx;
			m_StampItemInfo = info;

			if( m_StampDragDropItem != null ) {
                // Only drag-enabled items move; the global index modulo maxScreen gives the slot
                // on the page.
                m_ContainerObj.transform.localPosition = m_List.GetChildPosHorizontal( idx % m_List.maxScreen );
			}
			
			bool bIsEnable = info.IsEnable;
			
			m_StampEffectControl.Set( info );
			// NEW shows only for real stamps whose data carries the new flag.
			IsNew = ( bIsEnable && info.m_StampInfo.IsNewFlag() );
			// Empty slots get their drag component disabled, so they cannot be picked up.
			Util.SetEnable( m_StampDragDropItem, bIsEnable );
		}
		
		//==========================================================================
		// 情報クリア
		public void ClearItem()
		{
			m_StampItemInfo = null;
			// Only this item's reference and the icon atlas are reset; the effect control keeps
			// its last info.
			Util.SetAtlas( m_StampEffectControl.m_Sprite_Icon, GuiManager.Instance.GetAtlas( GuiManager.AtlasResource.ResidentIcon ) );
		}
		
		//==========================================================================
		// 更新
		public void OnUpdate(bool bIsCurrentPage = false )
		{
			m_StampEffectControl.OnUpdate( bIsCurrentPage );
			
			if( IsNew ) {
				GuiManager.Instance.SetUpTweenRef( m_LabelNewTween );
			}
		}
		
		//==========================================================================
		// IDを変更
		public void ResetId( int id )
		{
			// Writes the new ID into the shared StampInfo, recomputes the cached image and stamp
			// IDs, and redraws, which also requests the new image and sound.
			m_StampItemInfo.m_StampInfo.ResetStampId( id );
			m_StampItemInfo.Set( m_StampItemInfo.m_StampInfo );
			
			SetItem( m_Index, m_StampItemInfo );
		}
		
		//==========================================================================
		// ドラック開始
		public void SetUpDrag( bool bIsBegin )
		{
			m_TweenScaleDrag.ResetToBeginning();
			// Begins at the tween's start scale of 1.6 when a drag starts and snaps back to 1 when
			// it ends.
			m_StampObj.transform.localScale = ( bIsBegin ) ? m_TweenScaleDrag.from : Vector3.one;
			m_TweenScaleDrag.enabled = bIsBegin;
		}
	}
	public delegate void delDragStamp( bool bIsBegin );
	/// <summary>
	/// Called with true at drag start and false at drag end.
	/// </summary>
	public delDragStamp m_DragStamp;

    public delDragStamp m_PressReleaseStamp;

	//==========================================================================
	// アイテム情報
	// List でのページ情報
	public class ItemInfo
		: GuiPageList.ItemInfo< StampItemInfo >
	{
		public ItemInfo( GuiStampList list, int idxPage ) : base( idxPage, list )
		{
			for( int i = 0; i < m_ItemInfoArray.Length; ++i )
			{
				// Global index used by Holding pages; page 2 with maxScreen 8, slot 3 gives 19.
				int idx = idxPage * list.maxScreen + i;
				
				PartyManager.StampInfo info = null;
				
				switch( list.kind ) {
				case GuiStampList.Kind.Edit:
				case GuiStampList.Kind.Use:
                    if( list.IsSinglePage ) {
                        // In single-page mode, slot i maps to deck index i / 8 and i % 8; slot 10
                        // reads StampDeck[1, 2].
                        idxPage = i / DEFAULT_MAX_SCREEN;
                        info = list.StampDeck[ idxPage, i % DEFAULT_MAX_SCREEN ];
                    }
                    else {
                        info = list.StampDeck[idxPage, i];
                    }
					break;
				case GuiStampList.Kind.Holding:
					// Slots beyond the owned count stay empty.
					if( idx < list.StampList.Count ) {
						info = list.StampList[idx];
					}
					break;
				}
				
				// Every slot gets a StampItemInfo even when info is null, so page arrays hold no
				// nulls.
				StampItemInfo stamp_info = new StampItemInfo( info );
				m_ItemInfoArray[i] = stamp_info;
			}
		}
	}
	//==========================================================================
	public class StampItemInfo
	{
		public PartyManager.StampInfo m_StampInfo = null;

		/// <summary>
		/// -1 means no stamp; SetHistoryLast and the effect control skip such slots.
		/// </summary>
		public int m_ImageId = -1;
		public int m_StampId = -1;

		public StampItemInfo( PartyManager.StampInfo info )
		{
			Set( info );
		}
		
		// 設定できるかどうか
		public bool IsEnable {
			// A StampInfo without a stamp counts as empty.
			get{ return ( m_StampInfo != null && m_StampInfo.getStamp() != null ); }
		}

		public void Set( PartyManager.StampInfo info )
		{
			m_StampInfo = info;

			if( info != null && info.getStamp() != null ) {
				var str = info.GetImage();

				// Turns the image string into the numeric ID that the stamp manager loads and
				// returns atlases by.
				m_ImageId = Util.GetImageStringToId( str );
				m_StampId = info.stampid;
			}
			else {
				m_ImageId = -1;
				m_StampId = -1;
			}
		}
	}

	//==========================================================================
	// アイテム情報
	public class Item
		: GuiPageList.Item<StampItem>
	{
		public Item() : base()
		{
		}
		
		public override void Setup( GameObject owner, GameObject dummyObj )
		{
			base.Setup( owner, dummyObj );
			
			GuiStampList list = (GuiStampList)m_BaseList;
			
			for( int i = 0; i < m_Items.Length; ++i ) {
				// Each child gets its slot index and is drag-enabled only for editable kinds.
				StampItem item = new StampItem( list, owner, dummyObj, i, list.IsEditable );
				m_Items[i] = item;
			}
			
			// The page object starts inactive.
			Util.SetActive( gameObject, false );
		}
		
		// 情報セット
		override public void SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo base_data = (ItemInfo)itemInfo;

			base.SetItem( idxList, itemInfo );

			for( int i = 0; i < m_Items.Length; ++i ) {
				// Global index; page 1 with 8 items gives child 5 the index 13.
				int idx = idxList * m_Items.Length + i;
				m_Items[i].SetItem( idx, base_data.m_ItemInfoArray[i] );
			}
		}
		
		// 情報クリア
		public override void ClearItem()
		{
			base.ClearItem();
			
			for( int i = 0; i < m_Items.Length; ++i ) {
				m_Items[i].ClearItem();
			}
		}
		
		public override void OnUpdate()
		{
			GuiStampList list = (GuiStampList)m_BaseList;
			// Only the page in view may request missing images again.
			bool bIsCurrentPage = ( list.CurrentIndex == itemIndex );

			base.OnUpdate();
			
			for( int i = 0; i < m_Items.Length; ++i ) {
				m_Items[i].OnUpdate( bIsCurrentPage );
			}
		}

		public void SetHistoryLast()
		{
			for( int i = 0; i < m_Items.Length; ++i ) {
				int imageId = m_Items[i].m_StampItemInfo.m_ImageId;
				// Empty slots are skipped.
				if( imageId == -1 ) {
					continue;
				}

				GuiManager.Instance.StampManager.SetHistoryLast( imageId );
			}
		}
	}

	//==========================================================================
	// スタンプ用エフェクト制御の互換性を取るためのクラス
	public class g_StampEffectControl
	{
		public GameObject m_Obj;
		
		public UISprite m_Sprite_Icon;
		public UILabel m_Label_Title;
		
		StampItemInfo m_StampItemInfo = null;
		
		public g_StampEffectControl( GameObject go )
		{
			m_Obj = go;
			
			// Finds the icon sprite and title label by child name; the drag component and the
			// click handler attach to that icon.
			m_Sprite_Icon = Util.GetComponent<UISprite>( go, "Sprite_Icon" );
			m_Label_Title = Util.GetComponent<UILabel>( go, "Label_Title" );
		}
		
		/// <summary>
		/// Hides the icon and title through zero alpha, stops tweens and removes the collider.
		/// </summary>
		public void Init()
		{
			Util.DisableTweens( m_Obj );
			
			Util.SetAlpha( m_Sprite_Icon, 0 );
			Util.SetAlpha( m_Label_Title, 0 );
			Util.RemoveComponent<BoxCollider>( m_Obj );
		}
		
		// 情報セット
		public void Set( StampItemInfo info )
		{
			// Same test as StampItemInfo.IsEnable.
			bool bIsCreate = ( info.m_StampInfo != null && info.m_StampInfo.getStamp() != null );
			
			m_StampItemInfo = info;
			
			// Empty slots hide the whole effect object.
			Util.SetActive( m_Obj, bIsCreate );
			
			if( bIsCreate == false ) {
				return;
			}
			
			Util.SetText( m_Label_Title, Util.GetGuiText( info.m_StampInfo.GetText() ) );
			
			// 画像取得リクエスト
			GuiManager.Instance.StampManager.LoadRequest( info.m_ImageId );
			
			// SE取得リクエスト
			GuiManager.Instance.StampSEManager.LoadRequest( info.m_StampId );
		}
		
		// 更新
		public void OnUpdate( bool bIsCurrentPage = false )
		{
			if( m_StampItemInfo == null ) {
				return;
			}
			
			int id = m_StampItemInfo.m_ImageId;
			// Empty slots have nothing to draw.
			if( id == -1 ) {
				return;
			}

			// 範囲外の場合はサムネイル表示してないかから、SerName設定から得た画像とスタンプ絵が一致しないことがあるので
			// その場合はスタンプ絵を優先で！
			if( Util.SetAtlas( m_Sprite_Icon, GuiManager.Instance.StampManager.GetAtlas( id ) ) == false ) {
				
				// なし
				Util.SetQuestion( m_Sprite_Icon );
				
				// Until the atlas loads, a question mark shows; only the page in view sends the
				// load request again.
				if( bIsCurrentPage ) {
					// 画像取得リクエスト
					GuiManager.Instance.StampManager.LoadRequest( id );
				}
			}
		}
	}
}
