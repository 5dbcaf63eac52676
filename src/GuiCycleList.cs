/*
 * Shows a long scrolling list while binding only as many reusable item slots as fit on screen plus
 * a margin. All entries live in m_ItemInfoList, and m_visibleItemDictionary maps each entry in
 * view to the slot showing it. Create sizes a hidden dummy widget to the whole list so the scroll
 * view measures the full length, and hooks the scrollbar to __OnChangeScrollBar. That callback
 * works out the first row or column in view, unbinds slots whose entries scrolled out, and moves
 * free slots onto entries that came into view. ReBuild refills the entries through the
 * _BuildListInfo hook and then runs the same path. It must come after Create, which sets up the
 * dummy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リスト画面
/// 
/// 周回方式を採用し、画面に見えるぶんのみ
/// アイテムを登録
/// </summary>
public class GuiCycleList : GuiBaseList
{
	/// <summary>
	/// アイテム情報（作成側が継承）
	/// </summary>
	public class ItemInfo
	{
	}

	/// <summary>
	/// Item（作成側が継承）
	/// </summary>
	public class Item : GuiBaseList.Item
	{
		/// <summary>
		/// アイテム情報
		/// </summary>
		protected ItemInfo m_BaseItemInfo = null;

		/// <summary>
		/// The entry this slot currently shows, or null while the slot is free.
		/// </summary>
		public ItemInfo baseItemInfo
		{
			get { return m_BaseItemInfo; }
		}

		/// <summary>
		/// 使用しているか
		/// </summary>
		public bool IsUse
		{
			// True while the slot is bound to an entry; __OnChangeScrollBar treats every slot
			// where this is false as free to reuse.
			get { return (m_BaseItemInfo != null); }
		}

		/// <summary>
		/// アイテムの設定
		/// </summary>
		/// <param name="index"></param>
		/// <param name="itemInformation"></param>
		public virtual void SetItem(int index, ItemInfo itemInformation)
		{
			// Binds first and then activates, so the slot is never visible while still bound to an
			// old entry.
			AppearItem(index, itemInformation);
			Ixrelin.Gui.Util.SetActive(gameObject, true);
		}

		/// <summary>
		/// アイテムをクリア
		/// </summary>
		public virtual void ClearItem()
		{
			// Unbinds and deactivates, so a free slot is hidden rather than left showing stale
			// data.
			VanishItem();
			Ixrelin.Gui.Util.SetActive(gameObject, false);
		}

		/// <summary>
		/// アイテムの表示
		/// </summary>
		/// <param name="index"></param>
		/// <param name="itemInformation"></param>
		public void AppearItem(int index, ItemInfo itemInformation)
		{
			// Changes only the binding and leaves the GameObject active state alone, so callers
			// can unbind a slot and decide later whether to reuse or hide it.
			itemIndex = index;
			m_BaseItemInfo = itemInformation;
		}

		/// <summary>
		/// アイテムの非表示
		/// </summary>
		public void VanishItem()
		{
			// Index -1 together with a null entry is the free state that IsUse checks for.
			itemIndex = -1;
			m_BaseItemInfo = null;
		}
	}

	/// <summary>
	/// ソートの情報
	/// </summary>
	public class SortInfo
	{
		/// <summary>
		/// Index
		/// </summary>
		public int index;

		/// <summary>
		/// transform
		/// </summary>
		public Transform transform;

		/// <summary>
		/// Pairs a list index with a transform so slots can be ordered by on-screen position with
		/// SortByPosX or SortByPosY.
		/// </summary>
		public SortInfo(int index, Transform transform)
		{
			this.index = index;
			this.transform = transform;
		}
	};


	/// <summary>
	/// ワールドの最大行数
	/// </summary>
	protected int m_MaxRowScreen = 1;
	/// <summary>
	/// 縦スクロールの場合の最大行数
	/// </summary>
	protected int m_MaxRow = 1;

	/// <summary>
	/// ワールドの最大段数
	/// </summary>
	protected int m_MaxColScreen = 1;

	/// <summary>
	/// 横スクロールの場合の最大段数
	/// </summary>
	protected int m_MaxCol = 1;

	/// <summary>
	///  ダミー  
	/// </summary>
	protected UIWidget m_sizeWidget = null;

	/// <summary>
	///  追加の高さ 
	/// </summary>
	protected int m_AddDummyHeight = 0;

	/// <summary>
	/// 縦スクロールフラグ
	/// </summary>
	protected bool m_VerticalScroll = true;

	/// <summary>
	/// -1 never matches a computed begin index, which is clamped to 0 or more, so the next scroll
	/// callback always rebinds slots; ReBuild resets it for that reason.
	/// </summary>
	protected int m_BeginIndex = -1;

	/// <summary>
	/// アイテム数によってスクロールの可否を設定するか
	/// </summary>
	protected bool m_EnableScrollFromItemCount = true;

	/// <summary>
	/// Added to every slot position in RegisterItem to shift the whole grid.
	/// </summary>
	protected float m_CellOffsetX = 0.0f;
	protected float m_CellOffsetY = 0.0f;

	/// <summary>
	/// Sets the label that _UpdateListCount fills with the "current/total" text.
	/// </summary>
	public UILabel LabelListCount
	{
		set { m_LabelListCount = value; }
	}
	/// <summary>
	/// Number of columns; in horizontal mode _SetColCount replaces it with the total column count.
	/// </summary>
	public int MaxCol
	{
		get { return m_MaxCol; }
	}

	/// <summary>
	/// IndexからItemを取得する
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public override GuiBaseList.Item GetItemIndex(int index)
	{
		//Index指定で取得
		for (int i = 0; i < m_ItemList.Count; i++)
		{
			// Scans the slots, not the entries, so this returns null for any index whose entry is
			// out of view and unbound.
			GuiBaseList.Item item = m_ItemList[i];
			if (item.Index == index)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// アイテム情報からItemを取得する
	/// </summary>
	/// <param name="itemInformation"></param>
	/// <returns></returns>
	public GuiCycleList.Item GetItem(ItemInfo itemInformation)
	{
		// Null when the entry has no slot, for example because it is scrolled out of view.
		GuiCycleList.Item item = null;
		m_visibleItemDictionary.TryGetValue(itemInformation, out item);
		return item;
	}

	/// <summary>
	/// アイテム情報の取得
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public ItemInfo GetItemInfo(int index)
	{
		// Returns null for indexes past the end instead of throwing.
		return (index < m_ItemInfoList.Count) ? m_ItemInfoList[index] : null;
	}

	/// <summary>
	/// Counts all entries, including those with no bound slot.
	/// </summary>
	public override int ItemCount
	{
		get { return m_ItemInfoList.Count; }
	}

	/// <summary>
	/// カリング（＋どれだけ見切れさせるか）
	/// 多めに見切れさせる設定にすると
	/// アイテムがドラッグで見切れることは
	/// なくなるが、超えたアイテム数で
	/// ドラッグキャンセルになってしまう
	/// 点に注意
	/// </summary>
	protected virtual int _ScreenOutCount
	{
		// Extra rows or columns, beyond those that fit in the view, that Create adds to the number
		// looped over on each refresh.
		get { return 2; }
	}

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="itemPrefab"></param>
	public override void Create(GameObject itemPrefab)
	{
		// The base class creates the slots; everything below only sets up sizing and the callback.
		base.Create(itemPrefab);

		// グリッド有効切る
		Ixrelin.Gui.Util.SetEnable(m_Grid, false);

		// リピック無効
		m_bSkipReposition = true;

		//GUI非アクティブでも強制的に有効にするフラグ立てる
		m_ScrollView.GuiConsiderInactive = true;
		// Clearing m_bCreateList stops __OnChangeScrollBar from running while the scrollbar is set
		// up below.
		m_ScrollView.GuiConsiderInactiveOnce = true;


		// リストの生成が終わったことを分からないようにしておく
		m_bCreateList = false;

		//リストのデータ生成の前に
		//表示サイズと一番奥にくるアイテム単体のサイズのダミーを生成
		GameObject baseObject = new GameObject("__ListSizeDummy");
		// This hidden widget is sized to the whole list by _SetRowCount or _SetColCount, so the
		// scroll view measures the full length even though only a few slots exist.
		m_sizeWidget = baseObject.AddComponent<UIWidget>();

		//画面ギリギリで段切り替えで引っかかるのでの対策で画面に映る分より2行多くみてあげる
		int iOutCount = _ScreenOutCount;

		//縦スクロールになるかどうか
		//ビュー情報を取得
		float fViewWidth = 0f;
		// Rows and columns that fit are rounded up; for example a view 500 high with cellHeight
		// 120 gives ceil(4.17) = 5 rows, and 7 after the margin is added.
		float fViewHeight = 0f;
		m_Panel.GetViewSize(out fViewWidth, out fViewHeight);

		//画面に入る行数
		this.m_MaxRowScreen = Mathf.Max(1, Mathf.CeilToInt(fViewHeight / this.cellHeight));

		//画面に入る段数
		this.m_MaxColScreen = Mathf.Max(1, Mathf.CeilToInt(fViewWidth / this.cellWidth));

		//縦スクロールの設定
		if (m_VerticalScroll)
		{
			//画面に入る行数
			this.m_MaxRowScreen += iOutCount;

			// The top pivot placed half a cell above y=0 lines the dummy's top edge up with the
			// top half of row 0, which RegisterItem places at y=0.
			m_sizeWidget.pivot = UIWidget.Pivot.Top;
			m_sizeWidget.width = 128;
			m_sizeWidget.height = Mathf.CeilToInt(cellHeight);
			Ixrelin.Effect.Util.SetParent(baseObject, m_Grid.gameObject, true);

			//場所を調整。要注意
			m_sizeWidget.transform.localPosition = new Vector3(0, cellHeight * 0.5f, 0.0f);


			//コールバック設定
			if (m_ScrollView.verticalScrollBar)
			{
				// The callback is registered by method name, so renaming __OnChangeScrollBar stops
				// scrolling from updating the slots.
				m_ScrollView.verticalScrollBar.onChange.Add(new EventDelegate(this, "__OnChangeScrollBar"));
			}
		}
		else
		{
			//画面に入る段数
			this.m_MaxColScreen += iOutCount;

			// Horizontal mirror of the vertical setup: a left pivot half a cell left of x=0 and a
			// width of one cell until _SetColCount widens it.
			m_sizeWidget.pivot = UIWidget.Pivot.Left;
			m_sizeWidget.width = Mathf.CeilToInt(cellWidth);
			m_sizeWidget.height = 128;
			Ixrelin.Effect.Util.SetParent(baseObject, m_Grid.gameObject, true);

			//場所を調整。要注意
			m_sizeWidget.transform.localPosition = new Vector3(-cellWidth * 0.5f, 0, 0.0f);

			//コールバック設定
			if (m_ScrollView.horizontalScrollBar)
			{
				m_ScrollView.horizontalScrollBar.onChange.Add(new EventDelegate(this, "__OnChangeScrollBar"));
			}
		}
		// Deactivated so the dummy does not draw.
		baseObject.SetActive(false);


		//リストの生成が終わったことを分かるようにしておく
		m_bCreateList = true;
	}

	/// <summary>
	/// ビューポイントのリストの先頭のIndex
	/// </summary>
	/// <returns></returns>
	protected int _GetBeginIndex( )
	{
		// Turns the scrollbar value into the first row (vertical) or column (horizontal) to bind,
		// one step earlier than the first one in view.
		float fViewWidth = 0f;
		float fViewHeight = 0f;
		m_Panel.GetViewSize(out fViewWidth, out fViewHeight);

		//縦スクロールの場合
		if (m_VerticalScroll)
		{
			//ダミーの実際の高さ
			float fSizeHeight = this.m_sizeWidget.height;

			//縦に見えている範囲の高さ
			float fViewTotalHeight = fViewHeight;

			//リスト全体の高さ
			float fListHeight = Mathf.Max(0.0f, fSizeHeight + this.m_Panel.clipSoftness.y * 2 - fViewTotalHeight);

			//見えているリスト中で上から何ピクセルの情報が見えているか。。
			float fViewTop = fListHeight * m_ScrollView.verticalScrollBar.value - (this.m_Panel.clipSoftness.y);

			// Finds the first row whose top offset is at or below the visible top. For example,
			// with cellHeight 100, a dummy 1000 high, view 400 and no softness, the scroll range
			// is 600; value 0.5 gives a top of 300, row 3 matches, and 2 is returned.
			int Index = 0;
			for (int iRow = 0; iRow < this.m_MaxRow; iRow++)
			{
				int iHeight = _GetHeight(iRow);
				if (fViewTop <= iHeight)
				{
					Index = iRow;
					break;
				}
			}


			//1行分広く見ておく
			//row-1とrowがひっかかるのでキャンセルがでてしまう危険がある
			//しかし、2行広く見ると下にさわるとカクカクして見える。。
			return Mathf.Max(0, Index - 1);

		}
		//横スクロールの場合
		else
		{
			//ダミーの実際の幅
			float fSizeWidth = this.m_sizeWidget.width;

			// The scroll range is the list width plus softness on both sides, minus the view
			// width, and never below zero.
			float fListWidth = Mathf.Max(fSizeWidth + this.m_Panel.clipSoftness.x * 2 - fViewWidth, 0.0f);

			//見えているリスト中で左から何ピクセルの情報が見えているか。。
			float fViewLeft = fListWidth * m_ScrollView.horizontalScrollBar.value - (this.m_Panel.clipSoftness.x); //見切れ誤差補正

			// Plain division works here because every column has the same width; the vertical
			// branch instead goes through _GetHeight so subclasses can vary row heights.
			float BeginIndex = fViewLeft / cellWidth;
			int iBeginIndex = Mathf.FloorToInt(BeginIndex);

			//1行分広く見ておく
			//row-1とrowがひっかかるのでキャンセルがでてしまう危険がある
			//しかし、2行広く見ると下にさわるとカクカクして見える。。
			return Mathf.Max(0, iBeginIndex - 1);
		}
	}



	/// <summary>
	/// リストの表示の更新
	/// </summary>
	private void _UpdateScrollbars()
	{
		// Updating the scrollbars can change their value and fire the onChange callback; clearing
		// m_bCreateList around the call makes that callback return at once.
		m_bCreateList = false;
		m_ScrollView.UpdateScrollbars(true);
		m_bCreateList = true;
	}

	/// <summary>
	///  リストの行数を設定
	/// </summary>
	/// <param name="iRow"></param>
	protected void _SetRowCount(int iRow)
	{
		// m_MaxRow must be assigned before the next line, because _CalcTotalHeight reads m_MaxRow
		// rather than its argument.
		this.m_MaxRow = iRow;

		// リストの縦横サイズをセット
		this.m_sizeWidget.height = _CalcTotalHeight(iRow);

		// リストのSCROLLバー を更新
		this._UpdateScrollbars();
	}

	/// <summary>
	/// リストの段数を設定
	/// </summary>
	/// <param name="iCol"></param>
	protected void _SetColCount(int iCol)
	{
		// Width grows in whole cells, for example 7 columns of 150 give 1050.
		this.m_MaxCol = iCol;

		// リストの縦横サイズをセット
		this.m_sizeWidget.width = Mathf.CeilToInt(this.cellWidth * iCol);

		// リストのSCROLLバー を更新
		this._UpdateScrollbars();
	}


	/// <summary>
	/// Every entry, in display order; an entry's position here is the index that cells map to.
	/// </summary>
	protected List<ItemInfo> m_ItemInfoList = new List<ItemInfo>();
	Dictionary<ItemInfo, GuiCycleList.Item> m_visibleItemDictionary = new Dictionary<ItemInfo, GuiCycleList.Item>();

	/// <summary>
	/// These three are shared by all instances. They are only used during one __OnChangeScrollBar
	/// call and are emptied at its end.
	/// </summary>
	static HashSet<ItemInfo> s_visibleItemContainer = new HashSet<ItemInfo>();
	static List<GuiCycleList.Item> s_unusedItemContainer = new List<GuiCycleList.Item>();
	/// <summary>
	/// Cursor into s_unusedItemContainer telling RegisterItem which free slot to take next.
	/// </summary>
	static int s_unusedItemContainerIndex = 0;
	protected override int _VisibleItemCount
	{
		get { return m_ItemInfoList.Count; }
	}
	/// <summary>
	/// Full list height: the top offset just past the last row plus m_AddDummyHeight.
	/// </summary>
	protected virtual int _CalcTotalHeight(int iRow)
	{
		return _GetHeight(m_MaxRow) + m_AddDummyHeight;
	}
	/// <summary>
	/// Top offset of row idx, rounded up; subclasses can override it for rows of varying height,
	/// and placement, begin-index lookup and total height all go through it.
	/// </summary>
	protected virtual int _GetHeight(int idx)
	{
		return Mathf.CeilToInt(this.cellHeight * idx);
	}

	/// <summary>
	/// 再設定
	/// </summary>
	/// <param name="bIsResetScroll"></param>
	public void ReBuild(bool bIsResetScroll = true)
	{
		// The current position is saved before anything changes, for the restore below when
		// bIsResetScroll is false.
		float value = 0.0f;

		if (m_ScrollView.verticalScrollBar)
		{
			value = m_ScrollView.verticalScrollBar.value;
		}
		else if (m_ScrollView.horizontalScrollBar)
		{
			value = m_ScrollView.horizontalScrollBar.value;
		}

		//今見えているアイテムを非表示にする
		foreach (var info in m_visibleItemDictionary)
		{
			// Only unbinds; slots left free are hidden later by __OnChangeScrollBar.
			info.Value.VanishItem();
		}
		m_visibleItemDictionary.Clear();

		//アイテム情報をクリア
		m_ItemInfoList.Clear();

		// Forces the scroll callback run by _AfterBuildUpdateInfo to rebind even if the begin
		// index has not changed.
		m_BeginIndex = -1;

		//リスト情報の作成
		this._BuildListInfo();

		//リストを作成
		this._AfterBuildUpdateInfo(0);


		//まだスクロール出来る設定になっていなかったら一回可能状態にする
		var oldEnable = m_ScrollView.enabled;
		// The scroll view is enabled for the reset or restore, then put back to the state
		// _AfterBuildUpdateInfo left.
		m_ScrollView.enabled = true;

		if (bIsResetScroll)
		{
			m_ScrollView.ResetPosition();
		}
		else
		{
			if (m_VerticalScroll)
			{
				// Writing 0 first makes the second write a change even when the saved value equals
				// the current one.
				m_ScrollView.verticalScrollBar.value = 0f;
				m_ScrollView.verticalScrollBar.value = value;
			}
			else
			{
				m_ScrollView.horizontalScrollBar.value = 0f;
				m_ScrollView.horizontalScrollBar.value = value;
			}
		}
		//リストを有効無効
		m_ScrollView.enabled = oldEnable;
	}

	/// <summary>
	/// リストを更新
	/// </summary>
	/// <returns></returns>
	protected void _AfterBuildUpdateInfo(int index)
	{
		//アイテムの表示数
		int visibleCount = _VisibleItemCount;

		//行数を調べる
		if (m_VerticalScroll)
		{
			//エレメント数を設定
			this._SetRowCount(Mathf.CeilToInt(visibleCount / (float)m_MaxCol));
		}
		else
		{
			//エレメント数を設定
			this._SetColCount(Mathf.CeilToInt(visibleCount / (float)m_MaxRow));
		}
		// Picks the slot showing the entry at index as m_CenterObj, or null if that entry has no
		// slot.
		if(index<visibleCount)
		{
			var item = GetItemIndex(index);
			m_CenterObj = (item != null) ? item.gameObject : null;
		}

		//リストの作成位置を設定
		this._CreateListIcon();

		// The count label shows position and total; this call and the one before are base-class
		// steps.
		this._UpdateListIcon(index);

		// Runs the scroll callback now so slots are bound right away instead of waiting for the
		// user to scroll.
		this._UpdateListCount(index);


		//スクロールがちゃんとできるように更新する
		__OnChangeScrollBar();

		//アイテム数によってスクロールの可否を設定する
		if (m_EnableScrollFromItemCount)
		{
			//まずスクロールアクションを更新
			m_ScrollView.LateUpdate();
			//１アイテムならスクロールできなくしておく
			m_ScrollView.enabled = (1 < m_ItemInfoList.Count);
		}


	}

	/// <summary>
	/// Pads both numbers to three digits and counts from one, so idx 0 of 10 entries reads
	/// "001/010".
	/// </summary>
	protected void _UpdateListCount(int idx)
	{

		//カウントの表示
		Ixrelin.Gui.Util.SetText(m_LabelListCount, Ixrelin.Gui.Util.GetGuiText((idx + 1).ToString("D3") + "/" + _VisibleItemCount.ToString("D3")));

	}

	/// <summary>
	/// リストの情報更新
	/// </summary>
	protected override void _OnUpdateInfo()
	{
		//見えているアイテムはもう一度更新を掛ける
		var e = m_visibleItemDictionary.GetEnumerator();
		// Sends each bound slot its same index and entry again so its display is refreshed in
		// place.
		while (e.MoveNext())
		{
			//現在見えている情報を更新し直す
			SetItem(e.Current.Value.Index, e.Current.Value, e.Current.Key);
		}

		// m_CurrentIndex is kept by the base class.
		this._UpdateListIcon(m_CurrentIndex);

		this._UpdateListCount(m_CurrentIndex);


	}

	/// <summary>
	/// Adds nothing to the base update.
	/// </summary>
	protected override void _OnUpdate()
	{
		base._OnUpdate();
	}

	/// <summary>
	/// リストの情報作成
	/// </summary>
	protected virtual void _BuildListInfo()
	{
	}

	/// <summary>
	/// スクロールが動かされたとき
	/// </summary>
	protected virtual void _OnChangeScrollBar()
	{
	}

	/// <summary>
	/// カレントアイテムが更新されたとき
	/// </summary>
	protected override void _OnChangeCurrentItem(int index)
	{
		// Keeps the count label and the left/right arrows in step with the new current index.
		base._OnChangeCurrentItem(index);
		this._UpdateListCount(index);

		if (m_LeftRightArrow != null)
		{
			m_LeftRightArrow.Value.Set(index, m_ItemInfoList.Count);
		}
	}

	/// <summary>
	/// リストのコールバック
	/// </summary>
	public void __OnChangeScrollBar()
	{
		//まだリストが作成処理中なら無視
		if (m_bCreateList == false) return;

		//表示先頭Indexを算出
		int iBeginIndex = this._GetBeginIndex();

		//表示開始Indexが前の情報と一緒なら無視
		if (iBeginIndex == m_BeginIndex) return;

		//先頭Indexを設定
		m_BeginIndex = iBeginIndex;

		//リストの表示先頭を元にリストを更新する
		//ループさせて画面の有効な情報だけを登録
		int i = 0;
		// In vertical mode this loops over screen rows and every column; in horizontal mode, over
		// screen columns and every row.
		int j = 0;

		//本当のHeightは表示数で変わってしまう
		//リストで表示されるのは、m_MaxColScreenで計算された
		//行数だから実際の数と同じにしちゃだめ
		int maxHeight = m_VerticalScroll ? this.m_MaxRowScreen : this.m_MaxRow;
		// Free slots are gathered first, then slots whose entries left the view are added behind
		// them, so RegisterItem reuses them in that order.
		int maxWidth = m_VerticalScroll ? this.m_MaxCol : this.m_MaxColScreen;

		//未使用のアイテムを抽出
		s_unusedItemContainerIndex = 0;
		for (i = 0; i < m_ItemList.Count; i++)
		{
			var e = m_ItemList[i] as GuiCycleList.Item;
			// The cast assumes every slot in m_ItemList is a GuiCycleList.Item.
			if (!e.IsUse) s_unusedItemContainer.Add(e);
		}


		//見えているアイテムを抽出
		if (m_VerticalScroll)
		{
			// 縦スクロールの場合
			for (i = 0; i < maxHeight; i++)
			{
				for (j = 0; j <= maxWidth - 1; j++)
				{
					int cellIndexX = j;
					int cellIndexY = i + iBeginIndex;
					// Row-major: with m_MaxCol 3, begin 2, i 1 and j 2, the row is 3 and the index
					// is 3*3+2 = 11. The break ends only this row, but later rows are past the end
					// too.
					int index = cellIndexY * m_MaxCol + cellIndexX;

					//アイテム数に収まらない場合終了
					if (index >= m_ItemInfoList.Count) break;

					s_visibleItemContainer.Add(m_ItemInfoList[index]);
				}
			}
		}
		else
		{
			// 横スクロールの場合
			for (i = 0; i < maxWidth; i++)
			{
				for (j = 0; j <= maxHeight - 1; j++)
				{
					int cellIndexX = i + iBeginIndex;
					int cellIndexY = j;
					// Column-major: index = column * m_MaxRow + row.
					int index = cellIndexY + cellIndexX * m_MaxRow;

					//アイテム数に収まらない場合終了
					if (index >= m_ItemInfoList.Count) break;

					s_visibleItemContainer.Add(m_ItemInfoList[index]);
				}
			}
		}


		//見えているItemの情報のなかで見えているアイテムではない情報を削除
		//ヴィジブルアイテムの辞書から見えていないアイテムを消して、未使用アイテムにする
		for (i = 0; i < m_ItemInfoList.Count; i++)
		{
			// Each bound entry not collected above is unbound and its slot becomes free, while
			// entries still in view keep their slots and do not move.
			var itemInformation = m_ItemInfoList[i];
			GuiCycleList.Item itemObject;
			if (s_visibleItemContainer.Contains(itemInformation) == false
				&& m_visibleItemDictionary.TryGetValue(itemInformation, out itemObject) == true
			)
			{
				m_visibleItemDictionary.Remove(itemInformation);
				itemObject.VanishItem();
				s_unusedItemContainer.Add(itemObject);
			}
		}


		//表示情報の登録
		//見えているアイテムを登録
		if (m_VerticalScroll)
		{
			// 縦スクロールの場合
			for (i = 0; i < maxHeight; i++)
			{
				for (j = 0; j <= maxWidth - 1; j++)
				{
					int cellIndexX = j;
					int cellIndexY = i + iBeginIndex;
					int index = cellIndexY * m_MaxCol + cellIndexX;

					//アイテム数に収まらない場合終了
					if (index >= m_ItemInfoList.Count) break;

					//有効なアイテムをリストに登録
					this.RegisterItem(cellIndexX, cellIndexY, index);
				}
			}
		}
		else
		{
			// 横スクロールの場合
			for (i = 0; i < maxWidth; i++)
			{
				for (j = 0; j <= maxHeight - 1; j++)
				{
					int cellIndexX = i + iBeginIndex;
					int cellIndexY = j;
					int index = cellIndexY + cellIndexX * m_MaxRow;

					//アイテム数に収まらない場合終了
					if (index >= m_ItemInfoList.Count) break;

					//有効なアイテムをリストに登録
					this.RegisterItem(cellIndexX, cellIndexY, index);
				}
			}
		}

		//登録に使わなかった情報けすだけ
		for (int i10 = 0; i10 < m_ItemList.Count; i10++)
		{
			// Free slots that received no entry are deactivated here; slots just freed above are
			// still active until this point.
			GuiCycleList.Item item = m_ItemList[i10] as GuiCycleList.Item;
			if (!item.IsUse)
			{
				item.ClearItem();
			}
		}

		//カレントアイテム以外も更新
		_OnChangeScrollBar();

		//終了後クリア
		s_visibleItemContainer.Clear();
		// The static containers must be empty before the next call, by any instance.
		s_unusedItemContainer.Clear();
	}

	/// <summary>
	/// アイテム登録
	/// </summary>
	/// <param name="X"></param>
	/// <param name="Y"></param>
	/// <param name="index"></param>
	private void RegisterItem(int X, int Y, int index)
	{
		//最後まで回りきったら抜ける
		if (s_unusedItemContainerIndex >= s_unusedItemContainer.Count) return;

		// Entries that already have a slot are skipped, so this only binds newly visible entries.
		// When free slots run out, the rest stay unbound.
		var itemInformation = m_ItemInfoList[index];

		// Rows go downward, so y is negative; for example X 2 with cellWidth 200 gives x 400 plus
		// the offset.
		var position = new Vector3(X * this.cellWidth + m_CellOffsetX, -_GetHeight(Y) + m_CellOffsetY, 0f);

		//見えてないアイテムのリストならアイテムを表示
		if (m_visibleItemDictionary.ContainsKey(itemInformation) == false)
		{
			var item = s_unusedItemContainer[s_unusedItemContainerIndex++];

			m_visibleItemDictionary.Add(itemInformation, item);

			item.gameObject.transform.localPosition = position;

			//表示処理に移行する。
			SetItem(index, item, itemInformation);
		}
	}

	/// <summary>
	/// アイテムの更新
	/// </summary>
	/// <param name="index"></param>
	/// <param name="item"></param>
	/// <param name="itemInformation"></param>
	protected void SetItem(int index, GuiCycleList.Item item, ItemInfo itemInformation)
	{
		// Only the entry point; subclasses put their display code in the Item.SetItem override.
		item.SetItem(index, itemInformation);
	}

	/// <summary>
	/// X座標でソートする
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	public static int SortByPosX(SortInfo a, SortInfo b)
	{
		// Comparisons for List.Sort that order slots by x or y position, each rounded up to a
		// whole number.
		return Mathf.CeilToInt(a.transform.localPosition.x) - Mathf.CeilToInt(b.transform.localPosition.x);
	}

	/// <summary>
	/// Y座標でソートする
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	public static int SortByPosY(SortInfo a, SortInfo b)
	{
		// Because RegisterItem places rows at negative y, this ascending order puts lower rows
		// first.
		return Mathf.CeilToInt(a.transform.localPosition.y) - Mathf.CeilToInt(b.transform.localPosition.y);
	}

	#region PROTECTED FUNCTION

	/// <summary>
	/// IndexからItemオブジェクトを取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	protected override GameObject _GetIndexObject(int idx)
	{
		if (idx < m_ItemInfoList.Count)
		{
			var itemInformation = m_ItemInfoList[idx];
			var item = this.GetItem(itemInformation);

			// Null if the info at idx has no bound slot because it is out of view.
			return (item != null) ? item.gameObject : null;
		}
		return null;
	}
	#endregion

	/// <summary>
	/// 手動で選択中のIndexから情報取得
	/// </summary>
	/// <returns></returns>
	public ItemInfo GetClickItem()
	{
		// ClickItemIndex indexes slots, not entries, so this returns the entry bound to the
		// clicked slot, or null if that slot is free.
		if (0 <= ClickItemIndex && ClickItemIndex < m_ItemList.Count)
		{
			var item = m_ItemList[ClickItemIndex] as GuiCycleList.Item;

			var info = item.baseItemInfo;


			return (info != null) ? info : null;
		}
		return null;
	}
}
