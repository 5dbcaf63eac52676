/*
 * Shows the player's mail items as a scrolling list that reuses a small pool of cells.
 * _BuildListInfo loads the mail list from the database and wraps each mail in an ItemInfo. SetItem
 * fills a cell's title, description, count, icon, check mark and one of two buttons from that
 * mail. On each update, the cell recomputes how long ago the mail was received and rewrites its
 * time label only when the whole-minute count changes. Create builds the pool, routes every button
 * to the list's click function, and adds a text label placed below the last row; scroll bar
 * changes move that label. GetClickItem maps the clicked cell back to its mail.
 */
using System.Collections.Generic;
using UnityEngine;
using MailItem = Ixrelin.Db.DbManager.MailItem;

public class GuiPresentBoxList
	: GuiCycleList
{
	private	List<MailItem>	m_List;
	private GameObject m_UnderLabel;
	private Dictionary<MailItem, Item> m_Dict = new Dictionary<MailItem, Item>();
	//--------------------------------
	public List<MailItem> MailList{ get{ return m_List; } }
	/// <summary>
	/// The fixed row height of 230 is also used to place the under label and to size the extra
	/// space below the list.
	/// </summary>
	public override float cellHeight
	{
		get
		{
			return 230.0f;
		}
	}

	//--------------------------------
	#region GuiPresentBoxList-Item
	public class ItemInfo
		: GuiCycleList.ItemInfo
	{
		public MailItem m_MailItem;
		//----
		public ItemInfo( MailItem item )
		{
			m_MailItem	= item;
		}
	}

	public class Item
		: GuiCycleList.Item
	{
		private UILabel m_Label;
		private UILabel m_Desc;
		private UILabel m_Time;
		// num
		private UILabel m_Multiply;
		private UILabel m_Unit;
		private UILabel m_Count;
		private UISprite m_SlicedSprite_add;
		private TweenAlpha m_SlicedSprite_add_alpha;
		private UISprite m_Icon;
		private GameObject m_Check;
		public GameObject m_Receive;
		public GameObject m_Get;
		private Ixrelin.Gui.CardDisplayInfo m_CardDisplayInfo;
		//----
		private long m_TotalMinutes = -1;
		private int  m_StampId = -1;
		//----
		public override void Setup( GameObject owner , GameObject go )
		{
			base.Setup( owner , go );

			m_Label				= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_Title" , true );
			m_Desc				= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_Discription" , true );
			m_Time				= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_Num" , true );
			m_Count				= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_Num2", true );
			m_SlicedSprite_add	= Ixrelin.Gui.Util.GetComponent< UISprite >( gameObject ,"SlicedSprite_add" , true );
			// The tween is only looked up when the sprite exists. Otherwise it stays null, and the
			// later enabled check in SetItem skips it.
			if( m_SlicedSprite_add ) m_SlicedSprite_add_alpha = m_SlicedSprite_add.GetComponent<TweenAlpha>();
			m_Icon				= Ixrelin.Gui.Util.GetComponent< UISprite >( gameObject , "Sprite_Icon" , true );
			m_Check				= Ixrelin.Gui.Util.FindAllChildrenGameObject( gameObject , "Sprite_IconOff" , true );
			m_Receive			= Ixrelin.Gui.Util.FindAllChildrenGameObject( gameObject , "ButtonControl2" , true );
			m_Get				= Ixrelin.Gui.Util.FindAllChildrenGameObject( gameObject , "ButtonControl1" , true );
			m_Multiply			= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_X", true );
			// The multiply and unit labels are hidden here and nothing in this class turns them
			// back on.
			Ixrelin.Gui.Util.SetActive( m_Multiply , false );
			m_Unit				= Ixrelin.Gui.Util.GetComponent< UILabel >( gameObject , "Label_Unit", true );
			Ixrelin.Gui.Util.SetActive( m_Unit , false );

			// Check depth
			if( m_Check ){
				UISprite sprite = m_Check.GetComponentInChildren< UISprite >();
				// Raising the check sprite's depth to 50 makes NGUI draw it above lower-depth
				// widgets in the cell.
				if( sprite ) sprite.depth = 50;
			}
			m_CardDisplayInfo = new Ixrelin.Gui.CardDisplayInfo();
			m_CardDisplayInfo.SetUp( m_Icon );

			//--------
			// 初期は非アクティブ
			Ixrelin.Gui.Util.SetActive( gameObject , false );
		}

		public override void SetItem( int idxList , GuiCycleList.ItemInfo itemInfo )
		{
			ItemInfo item_info = (ItemInfo)itemInfo;

			base.SetItem( idxList , itemInfo );
			// GetMailItemInfo writes four strings, but only indexes 0 to 2 reach a label.
			string[]	info		= new string[ 4 ];
			string		itemIcon	= Ixrelin.Gui.Util.GetPresentIcon( item_info.m_MailItem );
			m_StampId = -1;
			Ixrelin.Gui.Util.GetMailItemInfo( item_info.m_MailItem , out info[ 0 ] , out info[ 1 ] , out info[ 2 ] , out info[ 3 ] );
			Ixrelin.Gui.Util.SetText( m_Label , Ixrelin.Gui.Util.GetGuiText( info[ 0 ] ) );
			Ixrelin.Gui.Util.SetText( m_Desc , Ixrelin.Gui.Util.GetGuiText( info[ 1 ] ) );
			Ixrelin.Gui.Util.SetText( m_Count , Ixrelin.Gui.Util.GetGuiText( info[ 2 ] ) );

			// 表示チェック切り替え
			Ixrelin.Gui.Util.SetActive( m_Receive ,  item_info.m_MailItem.received );
			// A received mail shows m_Receive and the check mark, and an unreceived one shows
			// m_Get, so exactly one of the two buttons is active.
			Ixrelin.Gui.Util.SetActive( m_Get , !item_info.m_MailItem.received );

			// チェックマーク切り替え
			Ixrelin.Gui.Util.SetActive( m_Check , item_info.m_MailItem.received );

			// For mails where isPresent() is true, the plain icon sprite is disabled, and OnUpdate
			// drives m_CardDisplayInfo's display item instead.
			Ixrelin.Gui.Util.SetEnable( m_Icon ,  item_info.m_MailItem.isPresent() ? false : true );
			Ixrelin.Gui.Util.SetSprite( m_Icon , itemIcon );

			// カードの場合は所持枚数を反映
			m_CardDisplayInfo.SetMailItem( item_info.m_MailItem );

			// Re-enables the tween whenever the cell is refilled, in case it was left disabled.
			if( m_SlicedSprite_add_alpha && !m_SlicedSprite_add_alpha.enabled ){
				m_SlicedSprite_add_alpha.enabled = true;
			}
		}

		//------------------------
		public override void ClearItem()
		{
			base.ClearItem();
		}
		//------------------------
		public override void OnUpdate()
		{
			base.OnUpdate();

			// An empty cell has no item info and skips the time calculation.
			ItemInfo item_info = (ItemInfo)m_BaseItemInfo;
			if( item_info == null ) return;

			if( item_info.m_MailItem.isPresent() ){
				m_CardDisplayInfo.m_CardDisplayItem.OnUpdate();
			}

			Ixrelin.Gui.GuiManager.Instance.SetUpTweenRef( m_SlicedSprite_add_alpha );

			// 受け取り時間計算
			System.DateTime now		= Ixrelin.Db.Api.GetUTCDate();
			System.DateTime receive = Ixrelin.Db.Api.GetAppUTCTimeFromTime( item_info.m_MailItem.receiveTime );
			System.TimeSpan diff	= now - receive;

			// 受け取ってから＋受取日数
			string		timetxt	= string.Empty;
			int time		= 0;
			// 保存用
			if( m_TotalMinutes == (long)diff.TotalMinutes ) return;
			m_TotalMinutes	= (long)diff.TotalMinutes;
			// Picks the largest whole unit. For example, 1 day 5 hours shows 1 with the day keys,
			// and 0 days 3 hours shows 3 with the hour keys. Below one hour the minute count is
			// used, even when it is 0. isPlural chooses between the _1 and _2 key of each pair.
			if( 0 < diff.Days ){
				time = diff.Days;
				timetxt = Ixrelin.Gui.Util.isPlural( time ) ? "$present_020_2" : "$present_020_1" ;
			}else{
				if( 0 < diff.Hours ){
					time = diff.Hours;
					timetxt = Ixrelin.Gui.Util.isPlural( time ) ? "$present_019_2" : "$present_019_1" ;
				}else{
					time = diff.Minutes;
					timetxt = Ixrelin.Gui.Util.isPlural( time ) ? "$present_018_2" : "$present_018_1" ;
				}
			}
			// The chosen key's display text is used as a format string, and the count fills its
			// {0} slot.
			Ixrelin.Gui.Util.SetText( m_Time , Ixrelin.Gui.Util.GetGuiText( string.Format( new Ixrelin.Gui.GuiText( timetxt ).GetDisplayText() , time ) ) );
		}
	}
	#endregion	// GuiPresentBoxList-Item
	//----
	public override void Create( GameObject itemPrefab )
	{
		//--------
		// リスト作成
		//--------
		base.Create( itemPrefab );
		m_bSkipReposition = true;
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
		m_EnableScrollFromItemCount = false;
		// 今回は、迅速にセル登録
		for( int i = 0 ; i < ( m_MaxRowScreen + 1 ) ; ++i ){
			Item obj			= new Item();
			AddItem( obj );
			// 受け取り登録
			_SetUpButton( obj.m_Receive , gameObject , CLICK_BUTTON_FUNC , "$present_015" );
			// Both buttons of every cell call the same click function on the list object; only
			// their text keys differ.
			_SetUpButton( obj.m_Get , gameObject , CLICK_BUTTON_FUNC , "$present_016" );
		}
		// タイトル登録
		int depth					= Ixrelin.Gui.Util.GetBiggestWidgetDepth( gameObject );
		// The label takes the largest widget depth already under the list, so it is not drawn
		// beneath existing widgets.
		m_UnderLabel				= Ixrelin.Gui.GuiManager.Instance.CreateGameObject( "__UnderLabel" );
		UILabel label				= m_UnderLabel.AddComponent<UILabel>();

		float width , height;
		m_Panel.GetViewSize( out width ,out height );

		label.trueTypeFont		= Ixrelin.Gui.GuiManager.Instance.GetFont( Ixrelin.Gui.GuiManager.FontResource.DefaultFont );
		label.fontSize			= 36;
		label.fontStyle			= FontStyle.Normal;
		label.pivot				= UILabel.Pivot.Top;
		label.width				= Mathf.CeilToInt( width );
		label.depth				= depth;
		// ResizeHeight lets the label grow with its text, which is why the text is set before
		// GetTextHeight reads it. The extra list height is that text height plus half a cell, e.g.
		// 230 * 0.5 = 115.
		label.overflowMethod	= UILabel.Overflow.ResizeHeight;
		// って、遅くなるから先に入力しておく
		Ixrelin.Gui.Util.SetText( label , Ixrelin.Gui.Util.GetGuiText( "$present_011" ) );
		// 縦幅セット
		m_AddDummyHeight = Ixrelin.Gui.Util.GetTextHeight( label ) + Mathf.CeilToInt( cellHeight * 0.5f );
		// Parenting to the grid makes the label scroll together with the cells.
		Ixrelin.Effect.Util.SetParent( m_UnderLabel , m_Grid.gameObject );
		m_fScrollViewOffsetX = 15.0f;
		OnChangeSlideSide( Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft );
		AddVerticalScrollBarCollision( 50f );
		//--------
		ReBuild( true );
	}
	private void _UdateUnderLabelPos()
	{
		// Puts the label just below the last row. For example, 10 rows give y = -230 * 10 = -2300.
		// The equality check avoids rewriting the transform when nothing moved.
		Vector3 pos = new Vector3( 0.0f , -cellHeight * m_MaxRow );
		if( m_UnderLabel.transform.localPosition == pos ) return;
		m_UnderLabel.transform.localPosition = pos;
	}
	// 選択されたアイテムの取得
	public MailItem GetClickItem()
	{
		// ClickItemIndex indexes the cell pool m_ItemList, not the mail list. Out-of-range or
		// negative values return null.
		if( 0 <= ClickItemIndex && ClickItemIndex < m_ItemList.Count ){
			var item		= (Item)m_ItemList[ ClickItemIndex ];
			var item_info	= (ItemInfo)item.baseItemInfo;
			return item_info.m_MailItem;
		}
		return null;
	}
	protected override void _BuildListInfo()
	{
		// Replaces the cached mail list and appends one ItemInfo per mail, in list order.
		m_List = Ixrelin.Db.Api.GetMailListItem();
		// 総受取リストの登録
		for( int i = 0 ; i < m_List.Count ; ++i ){
			ItemInfo item_info = new ItemInfo( m_List[ i ] );
			m_ItemInfoList.Add( item_info );
		}
	}
	protected override void _OnChangeScrollBar()
	{
		// Each scroll bar change re-places the under label, since m_MaxRow may have changed.
		_UdateUnderLabelPos();
	}
}
