/*
 * Lays out a horizontally paged list in which each list cell holds one page of maxRow by maxCol
 * child items. Create reads the grid's offset and cell size before zeroing the grid position, then
 * passes the resident dummy-control resource to the base list's Create as the cell prefab and sets
 * up page icons. Item<T> allocates one slot per page position and maps a clicked object back to
 * its slot by finding its ancestor directly under a dummy-control object. GetSelectItem applies
 * that lookup to the selected item and the clicked object. The position helpers turn an index into
 * a local offset, either column by column or row by row.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiPageList : GuiCycleList {

	public class ItemInfo<T>: GuiCycleList.ItemInfo where T : class
	{
		public T[]		m_ItemInfoArray;
		private GuiPageList		m_PageList;
		public int 		m_idxPage = -1;
		public ItemInfo( int idxPage, GuiPageList list)
		{
			m_idxPage	= idxPage;
			m_PageList	= list;
			// One entry per item position on a page, so the default 2 rows by 5 columns gives 10.
			m_ItemInfoArray = new T[list.maxScreen];

		}
	}

	public class Item<T>: GuiCycleList.Item where T : class
	{
		// 一個の GameObject 内に子アイテムを作成するのでその配列
		public T[] m_Items;
		public Item()
		{
		}

		public override void Setup(GameObject owner, GameObject go)
		{
			base.Setup (owner, go);
			GuiPageList	list = m_BaseList as GuiPageList;
			m_Items	= new T[list.maxScreen];
		}

		public override void OnUpdate()
		{
			base.OnUpdate ();
		}

		public override void SetItem(int idxList, ItemInfo itemInfo)
		{
			base.SetItem (idxList, itemInfo);
		}

		public override void ClearItem()
		{
			base.ClearItem ();
		}
		/// <summary>
		/// 各自が操作したいオブジェクトの UIItem の参照を取得する
		/// </summary>
		public T GetChildItem(GameObject clickObj)
		{
			// Item から Control という名前のオブジェクトを取得する
			GameObject TargetObj = null;
			Transform Trans = clickObj.transform;
			string	Find = GuiManager.ResidentResource.g_DummyControl.ToString();
			// Walks up from the clicked object to the first ancestor whose parent's name contains
			// the dummy-control name; that ancestor is then matched against this item's direct
			// children.
			for(; Trans!=null; Trans=Trans.parent) {
				if(Trans.parent != null && Trans.parent.gameObject.name.Contains(Find)) {
					TargetObj = Trans.gameObject;
					break;
				}
			}

			// The child's index selects the slot in m_Items; when no ancestor matched, TargetObj
			// stays null, no child matches and null is returned.
			for(int idx=0; idx<gameObject.transform.childCount; ++idx) {
				if(gameObject.transform.GetChild(idx).gameObject == TargetObj) {
					return m_Items[idx];
				}
			}
			return null;
		}
	}

	private const string CARD_FRAME_THUMBNAIL_NAME = "g_CardFrameThumbnail";

	// ポジション指定用
	private Vector3	m_vGridPos;			// Grid 全体の配置オフセット
	protected float	m_fCellWidth;		// １つのセル１つの幅
	protected float	m_fCellHeight;		// １つのセル１つの高さ
	protected int	m_iMaxRow = 2;		// カードの並ぶ行数
	protected int	m_iMaxCol = 5;		// １行に並べるカードの数
	
	public GuiPageList()
	{
		// 縦スクロール無効
		m_VerticalScroll = false;
	}

	/// <summary>
	/// スクロールリストの行数
	///  左右移動なので行 -> 1ページに何行
	/// </summary>
	public virtual int maxRow
	{
		get { return m_iMaxRow; }
		set { m_iMaxRow = value; } 
	}

	/// <summary>
	/// スクロールリストに並ぶカードの列数
	///  左右移動なので列 -> 1行に何個
	/// </summary>
	public virtual int maxCol
	{
		get { return m_iMaxCol; }
		set { m_iMaxCol = value; } 
	}

	public int maxScreen	// 1画面に表示するカードの数
	{
		get { return maxRow * maxCol; }
	}

	//--------------------------------------------
	/// <summary>
	/// 並び用の制御
	/// </summary>
	//--------------------------------------------
	//　grid 単ブロックの位置取得
	// 1 ブロック中の位置を割り出す
	public Vector3 _GetChildPos(int iX, int iY)
	{
		// Rows go downward, so row 1 sits one cell height below the saved grid offset.
		Vector3 vPos = new Vector3(iX * m_fCellWidth, -iY * m_fCellHeight) + m_vGridPos;
		return vPos;
	}
	// 全体の中から idx 指定して位置を割り出す
	public Vector3 GetChildPos(int idx)
	{
		// Fills column by column: with 2 rows, index 3 gives column 1, row 1.
		int iX = idx / maxRow;
		int iY = idx % maxRow;

		Vector3 vPos = _GetChildPos(iX, iY);
		return vPos;
	}
	// 全体の中から idx 指定して横並び用の位置を割り出す
	public Vector3 GetChildPosHorizontal(int idx)
	{
		// Fills row by row: with 5 columns, index 7 gives column 2, row 1.
		int iX = idx % maxCol;
		int iY = idx / maxCol;
		Vector3 vPos = _GetChildPos(iX, iY);
		return vPos;
	}

	/// <summary>
	/// スクロールリストのセル幅
	/// 
	/// 左右スクロール
	///		セル幅 = 表示セル数 * 表示領域高さ
	/// </summary>
	public override float cellHeight
	{
		// One list cell spans a whole page, so 2 rows of height 100 give 200.
		get { return m_fCellHeight * maxRow; }
	}

	public override void Create(GameObject itemPrefab)
	{
		itemPrefab = Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString());
		// まず InitialPos と CellSize を取得する
		UIGrid	grid	= Ixrelin.Gui.Util.GetComponent<UIGrid>(gameObject, UIGRID_NAME, false);
		// The offset and cell size must be read before the position is zeroed below, because
		// _GetChildPos adds this saved offset back.
		m_vGridPos		= grid.transform.localPosition;
		m_fCellWidth	= grid.cellWidth;
		m_fCellHeight	= grid.cellHeight;

		grid.transform.localPosition = Vector3.zero;
		grid.arrangement = UIGrid.Arrangement.Horizontal;	// 水平方向になる
		// In NGUI a maxPerLine of 0 removes the per-line limit, which keeps every cell on one
		// horizontal line.
		grid.maxPerLine = 0;			// 1 行以上として並べる

		_ReSizeScreenWidth();
		base.Create(itemPrefab);
		m_CenterOnChild.nextPageThreshold = 30;	// 閾値を超えたら１ページ移動

		// スクロールバー非表示
		_InVisibleScrollBar();

		_CreateListIcon();
		_UpdateListIcon(0);
		m_bCreateList = true;
	}

	// ページ番号を作るとき位置の調整を行う
	protected void _AdjustListIconPos(int iOffsetY = 175)
	{
		if(m_ListIconParentObj != null) {
			// Shifts the page icons down by one offset per extra row: 2 rows with the default 175
			// move them 175 down, and 1 row leaves them in place.
			m_ListIconParentObj.transform.localPosition = m_ListIconParentObj.transform.localPosition - new Vector3(0, (m_iMaxRow - 1) * iOffsetY, 0);
		}
	}

	protected int _CalcPageCount(int iValue)
	{
		int iPage = Ixrelin.Gui.Util.GetRoundUp(iValue, maxScreen) / maxScreen;

		return iPage;
	}

	// m_SelectItem から継承先の型にキャストして参照する取得を、文字数が長くて見づらいのでまとめた
	protected T GetSelectItem<T>() where T: class
	{
		Item<T> item = m_SelectItem as Item<T>;
		// Requires the selected item to be an Item<T> with the same T; returns null when the click
		// is not under one of its child slots.
		return item.GetChildItem(m_ClickObj);
	}
}
