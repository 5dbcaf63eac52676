/*
 * Builds and drives a scrollable, page-by-page list of prefab items on an NGUI grid, scroll view
 * and panel. Create must run first: it finds those components, fixes the item depth and makes a
 * root for page icons, and until then Update does nothing. AddItem instantiates the prefab under
 * the grid, names it with the list prefix and a zero-padded count, and stores an Item whose Index
 * is its position. UICenterOnChild callbacks and arrow clicks turn the centered child's position
 * into m_CurrentIndex, then refresh the page icons and fire m_OnChangeCurrentItem. Button clicks
 * and long presses are mapped back to an item, which sets m_SelectItem and m_ClickObj before the
 * delegates run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;
using Api = Ixrelin.Gui.Api;

public class GuiBaseList : MonoBehaviour, GuiTouchEventComponent.IPressEvent
{
    const float LONG_PRESS_TIME = 0.3f;
    /// <summary>
    /// Passed to UICenterOnChild.nextPageThreshold in _SetUpComponents.
    /// </summary>
    const int NEXT_PAGE_THRESHOLD = 50;
    /// <summary>
    /// Default grid shift for OnChangeSlideSide, and the nudge applied to a GuiCycleList's scroll
    /// view on an arrow click.
    /// </summary>
    protected const int SCROLL_VIEW_RIGHT_OFFSET = 30;
    /// <summary>
    /// Name of the child that _SetUpComponents looks up for the UIGrid.
    /// </summary>
    protected const string UIGRID_NAME = "UIGrid";
    /// <summary>
    /// Holds the name of the private handler __OnClickButtonBaseList, for use as a button's message
    /// function.
    /// </summary>
    protected const string CLICK_BUTTON_FUNC = "__OnClickButtonBaseList";
    /// <summary>
    /// Every item object's name starts with this string, and _GetListObjectFromButton searches a
    /// pressed object's parents by it, so it must match the names made in _BeforeSetup.
    /// </summary>
    protected const string LIST_PREFIX_STR = "__List";

    /// <summary>
    /// Spacing between page icons, which are centered on the root: 3 icons sit at x = -80, 0 and
    /// 80.
    /// </summary>
    const float LIST_ICON_DISTANCE = 80f;

    /// <summary>
    /// Wraps an object that may hold "Arrow_Left" and "Arrow_Right" children. When both are found,
    /// the constructor moves them under a new root and m_Obj becomes that root. Otherwise the array
    /// stays null and m_Obj stays the given object, and Set and SetUpScroll do nothing.
    /// </summary>
    public struct LeftRightArrow
    {
        public GameObject m_Obj;
        GameObject[] m_LeftRightArrow;

        public LeftRightArrow(GameObject go)
        {
            m_Obj = go;
            m_LeftRightArrow = null;

            GameObject arrow_left = Util.FindAllChildrenGameObject(go, "Arrow_Left", false);
            GameObject arrow_right = Util.FindAllChildrenGameObject(go, "Arrow_Right", false);
            if (arrow_left && arrow_right)
            {
                m_LeftRightArrow = new GameObject[2];
                m_LeftRightArrow[0] = arrow_left;
                m_LeftRightArrow[1] = arrow_right;
                GameObject leftRightArrowRootObj = GuiManager.Instance.CreateGameObject("__LeftRightArrowRoot");
                leftRightArrowRootObj.SetParent(go);
                arrow_left.SetParent(leftRightArrowRootObj);
                arrow_right.SetParent(leftRightArrowRootObj);
                // Pointing m_Obj at the new root means EnableLeftRightArrow toggles only the
                // arrows, not the whole object that was passed in.
                m_Obj = leftRightArrowRootObj;
            }
        }

        public void Set(int idxList, int iCount)
        {
            if (m_LeftRightArrow != null)
            {
                // Both arrows hide with fewer than 2 items or an index of -1; the left arrow hides
                // at the first index and the right at the last. With iCount 3: index 0 shows only
                // the right arrow, and index 2 shows only the left.
                bool bVisible = (1 < iCount) && (idxList != -1);
                bool bVisibleLeft = bVisible && (0 < idxList);
                bool bVisibleRight = bVisible && (idxList != iCount - 1);
                Util.SetActive(m_LeftRightArrow[0], bVisibleLeft);
                Util.SetActive(m_LeftRightArrow[1], bVisibleRight);
                if (bVisibleLeft) m_LeftRightArrow[0].PlayAction(Ixrelin.Gui.Constants.Action.ShowLoop, 0);
                if (bVisibleRight) m_LeftRightArrow[1].PlayAction(Ixrelin.Gui.Constants.Action.ShowLoop, 0);
            }
        }

        /// <summary>
        /// Makes every sprite under each arrow clickable: it adds a BoxCollider and a
        /// UIButtonMessage that sends "__OnClickScrollArrow_0" (left) or "__OnClickScrollArrow_1"
        /// (right) to the target, which match GuiBaseList's private handlers.
        /// </summary>
        public void SetUpScroll(MonoBehaviour target, Vector3? boxColliderAddSize = null)
        {
            if (m_LeftRightArrow == null)
            {
                return;
            }
            for (int i = 0; i < 2; i++)
            {
                foreach (UISprite obj in m_LeftRightArrow[i].GetComponentsInChildren<UISprite>(true))
                {
                    obj.gameObject.AddComponent<BoxCollider>();
                    UIButtonMessage button = obj.gameObject.AddComponent<UIButtonMessage>();
                    button.target = target.gameObject;
                    button.trigger = UIButtonMessage.Trigger.OnClick;
                    button.functionName = "__OnClickScrollArrow_" + i;

                    // With no size given, the sprite's existing collider padding is kept.
                    if (boxColliderAddSize != null)
                    {
                        obj.boxColliderAddSize = (Vector3)boxColliderAddSize;
                    }
                    obj.autoResizeBoxCollider = true;
                    obj.ResizeCollider();
                }
            }
        }
    };

    // ListIconピッチ変更対応でprotexted化
    protected GameObject m_ListIconParentObj;
    /// <summary>
    /// Root made by Create under "g_PageListIcon", holding one page icon per visible item. It stays
    /// null when that child is absent, and then every page-icon method returns early.
    /// </summary>
    protected GameObject m_ListIconRootObj;

    protected UILabel m_LabelListCount;

    /// <summary>
    /// Set from the centered child's position in _OnChangeCurrentEvent, or directly by
    /// SetActiveIndex.
    /// </summary>
    protected int m_CurrentIndex = 0;
    /// <summary>
    /// Last centered object; _OnChangeCurrentEvent ignores callbacks for this same object, and
    /// SetActiveIndex clears it so the next callback is processed.
    /// </summary>
    protected GameObject m_CenterObj = null;

    protected LeftRightArrow? m_LeftRightArrow;

    /// <summary>
    /// Non-null only while the click or long-press delegates run; it is reset to null right after,
    /// so ClickObj is meaningful only inside those handlers.
    /// </summary>
    protected GameObject m_ClickObj = null;

    /// <summary>
    /// Unlike m_ClickObj, this keeps the last clicked or long-pressed item after the handlers
    /// return.
    /// </summary>
    protected GuiBaseList.Item m_SelectItem = null;

    public int CurrentIndex { get { return m_CurrentIndex; } }

    public UIGrid grid { get { return m_Grid; } }
    public UIScrollView scrollView { get { return m_ScrollView; } }
    public UIPanel panel { get { return m_Panel; } }
    public UISprite backGround { get { return m_BackGround; } }

    public GameObject SelectItemObj { get { return m_SelectItem != null ? m_SelectItem.gameObject : null; } }

    public GameObject ClickObj { get { return m_ClickObj; } }

    public GameObject ListIconRootObj { get { return m_ListIconRootObj; } }

	/// <summary>
	/// Stays -1 until the first click that resolves to an item.
	/// </summary>
	protected int m_ClickItemIndex = -1;
	public int ClickItemIndex
	{
		get { return m_ClickItemIndex; }
		set { m_ClickItemIndex = value; }
	}

    /// <summary>
    /// Items in add order. Each Index is taken from the list count when the item is added and is
    /// not updated when items are removed.
    /// </summary>
    protected List<Item> m_ItemList = new List<Item>();

    protected GameObject m_ItemPrefab;

    /// <summary>
    /// Nearest UIWidget above the panel, looked up once on the first Update after Create;
    /// m_ParentValidated records that the lookup happened.
    /// </summary>
    protected UIWidget m_Parent;
    protected bool m_ParentEnabled;
    protected bool m_ParentValidated;

    protected UIGrid m_Grid;
    protected UISprite m_BackGround;

    protected UICenterOnChild m_CenterOnChild;

    protected UIScrollView m_ScrollView;
    /// <summary>
    /// When true, _AfterModify skips grid repositioning and recentering.
    /// </summary>
    protected bool m_bSkipReposition;

    protected bool m_bEnableListIcon = true;

    /// <summary>
    /// Set by Create; Update returns at once until then.
    /// </summary>
    protected bool m_bCreateList;

    public virtual int ItemCount { get { return m_ItemList.Count; } }

    /// <summary>
    /// _SetUpComponents writes this back into the grid, so a subclass override sets the real cell
    /// width.
    /// </summary>
    public virtual float cellWidth { get { return m_Grid.cellWidth;  } }

    public virtual float cellHeight { get { return m_Grid.cellHeight; } }

	/// <summary>
	/// True only while UpdateInfo runs _OnUpdateInfo, so items can check IsUpdateInfo.
	/// </summary>
	protected bool m_UpdateInfo;

    protected bool m_bEnableButtonSE = true;
    protected bool m_bEnableLongPress = true;

    protected UIPanel m_Panel;
    protected bool m_PanelEnabled;

    protected float m_fScrollViewOffsetX = SCROLL_VIEW_RIGHT_OFFSET;
    /// <summary>
    /// One above the deepest widget under this object at Create time; each new item is sorted from
    /// this depth.
    /// </summary>
    protected int m_ItemDepth;

    protected Vector3 m_LeftRightArrowBoxColliderAddSize = Vector3.zero;

    public float alpha
    {
        // Reads 1 and ignores writes while no parent widget has been found, which includes the
        // time before the first Update after Create.
        get { return m_ParentEnabled ? m_Parent.alpha : 1.0f; }
        set
        {
            if (m_ParentEnabled)
            {
                m_Parent.alpha = value;
            }
        }
    }

    public float PanelWidth { get { return m_fPanelWidth; } set { m_fPanelWidth = value; } }
    /// <summary>
    /// Starts as the screen width; _ReSizeScreenWidth applies it to the cell width and clip region.
    /// </summary>
    private float m_fPanelWidth = Util.GetScreenSize().x;

    public bool IsUpdateInfo { get { return m_UpdateInfo; } }

    /// <summary>
    /// Fired only from _OnChangeCurrentEvent when the index really changes; SetActiveIndex does not
    /// fire it.
    /// </summary>
    public List<EventDelegate> m_OnChangeCurrentItem = new List<EventDelegate>();

    protected bool m_bPlaySeOnChangeCurrentItem = true;
    
    protected float m_fScrollBarX;
    /// <summary>
    /// Grid and scroll-bar x cached in _SetUpComponents, used by OnChangeSlideSide as left-side
    /// positions.
    /// </summary>
    protected float m_fGridPosX;
	
    public Nullable<LeftRightArrow> leftRightArrow
    {
        get { return m_LeftRightArrow; }
        // Assigning refreshes with _OnChangeCurrentItem(0), using index 0 rather than the current
        // index, and wires the arrow clicks with the stored collider padding.
        set { m_LeftRightArrow = value;  _OnChangeCurrentItem(0); if (m_LeftRightArrow != null) ((LeftRightArrow)m_LeftRightArrow).SetUpScroll(this, m_LeftRightArrowBoxColliderAddSize); }
    }

    public bool EnableLeftRightArrow
    {
        set
        {
            if (m_LeftRightArrow == null) { return;  }
            Util.SetActive(((LeftRightArrow)m_LeftRightArrow).m_Obj, value);
            // On enable, _OnChangeCurrentItem(0) runs, which in this class only refreshes the page
            // icons.
            if (value) _OnChangeCurrentItem(0);
        }
    }

    public bool EnableListIcon { get { return m_bEnableListIcon; } set { m_bEnableListIcon = value; } }

    public bool PlaySeOnChangeCurrentItem
    {
        get { return m_bPlaySeOnChangeCurrentItem; }
        set { m_bPlaySeOnChangeCurrentItem = value; }
    }

    public float ScrollViewOffsetX
    {
        get { return m_fScrollViewOffsetX; }
        set { m_fScrollViewOffsetX = value; }
    }

    public Vector3 LeftRightArrowBoxColliderAddSize
    {
        get { return m_LeftRightArrowBoxColliderAddSize; }
        set { m_LeftRightArrowBoxColliderAddSize = value; }
    }

    public float ScrollBarX
    {
        get { return m_fScrollBarX; }
        set { m_fScrollBarX = value; }
    }

    public bool EnableLongPress
    {
        get { return m_bEnableLongPress; }
        set { m_bEnableLongPress = value; }
    }

    /// <summary>
    /// Sets how many page icons are made and the steps SetActiveIndex divides the scroll range
    /// into.
    /// </summary>
    protected virtual int _VisibleItemCount
    {
        get { return m_ItemList.Count; }
    }

    /// <summary>
    /// Returns at once once m_Grid is set, so it may be called repeatedly. It finds the UIGrid
    /// child, the UICenterOnChild on the grid, the UIScrollView above the grid and the UIPanel on
    /// that scroll view, then applies scroll settings.
    /// </summary>
    protected void _SetUpComponents()
    {
        if (m_Grid) return;

        m_Grid = Util.GetComponent<UIGrid>(gameObject, UIGRID_NAME, false);
        m_Grid.cellWidth = cellWidth;
        m_Grid.cellHeight = cellHeight;
        m_Grid.sorted = false;

        m_CenterOnChild = m_Grid.gameObject.GetComponent<UICenterOnChild>();

        m_ScrollView = NGUITools.FindInParents<UIScrollView>(m_Grid.gameObject);
		
        m_Panel = m_ScrollView.gameObject.GetComponent<UIPanel>();
        // Widgets must be non-static so the panel redraws them when they move.
        m_Panel.widgetsAreStatic = false;
        m_PanelEnabled = m_Panel != null; 

        m_BackGround = Util.GetComponent<UISprite>(gameObject, "BackGround", false);

        // Inactive items leave no gap in the grid layout.
        m_Grid.hideInactive = true;
        m_ScrollView.scrollWheelFactor = 10f;
        m_ScrollView.smoothDragStart = false;
        m_ScrollView.disableDragIfFits = true;

        // Original grid x, kept for OnChangeSlideSide.
        m_fGridPosX = m_Grid.transform.localPosition.x;

        // VerticalScrollBar Setting
        if (m_ScrollView.verticalScrollBar)
        {
            m_fScrollBarX = m_ScrollView.verticalScrollBar.transform.localPosition.x;
            m_ScrollView.verticalScrollBar.fillDirection = UIProgressBar.FillDirection.TopToBottom;
        }

        // 横方向も対応するならこちら
        if (m_ScrollView.horizontalScrollBar)
        {
            m_ScrollView.horizontalScrollBar.fillDirection = UIProgressBar.FillDirection.LeftToRight;
        }

        // Centering starts disabled, and _OnChangeCurrentEvent returns early until something
        // enables it; the callback is registered here either way.
        if (m_CenterOnChild)
        {
            m_CenterOnChild.enabled = false;
            m_CenterOnChild.nextPageThreshold = NEXT_PAGE_THRESHOLD;
            m_CenterOnChild.GuiOnChangeCurrentEvent.Add(new EventDelegate(_OnChangeCurrentEvent));
        }
    }

    /// <summary>
    /// Reads PanelWidth before setup, then sets the cell width to its floor and the clip width to
    /// the exact value. It also adds fAddPanelY to the clip height. With PanelWidth 640.6:
    /// cellWidth 640 and clip z 640.6.
    /// </summary>
    protected void _ReSizeScreenWidth(float fAddPanelY = 0)
    {
        // 計算を誤差なくするためキャッシュしておくと良い
        float tmpScreenWidth = PanelWidth;
        _SetUpComponents();
        m_Grid.cellWidth = Mathf.FloorToInt(tmpScreenWidth);

        Vector4 rect = m_Panel.baseClipRegion;
        rect.z = tmpScreenWidth;
        rect.w += fAddPanelY;
        m_Panel.baseClipRegion = rect;
    }

    /// <summary>
    /// A null prefab is only logged; it is still stored, and setup continues.
    /// </summary>
    public virtual void Create(GameObject itemPrefab)
    {
        if (itemPrefab == null)
        {
            Util.ConsoleLogError(MainLoop.IsTTY() ? string.Format("{0} create list error: prefab null", gameObject.name) : String.Empty);
        }
        m_ItemPrefab = itemPrefab;
        _SetUpComponents();
        // Measured before any item exists, so items are sorted above the list's own widgets.
        m_ItemDepth = Util.GetBiggestWidgetDepth(gameObject) + 1;

        // ページNaviようのアイコン作成
        m_ListIconParentObj = Util.FindAllChildrenGameObject(gameObject, "g_PageListIcon", false);
        if (m_ListIconParentObj)
        {
            // The children already under "g_PageListIcon" are hidden, and a generated root with a
            // dummy widget under it takes their place for the icons.
            m_ListIconParentObj.SetActiveChild(false);
            {
                m_ListIconRootObj = GuiManager.Instance.CreateGameObject("__ListIconParentObj");
                m_ListIconRootObj.CreateDummyWidget();
                m_ListIconRootObj.SetParent(m_ListIconParentObj);
            }
        }

        m_bCreateList = true;
    }

    void Start()
    {
        _OnStart();
    }

    /// <summary>
    /// Looks up the parent widget once, then skips per-item updates while that parent is fully
    /// transparent.
    /// </summary>
    void Update()
    {
        if (!m_bCreateList)
        {
             return;
        }
        if (!m_ParentValidated)
        {
            m_ParentValidated = true;
            if (m_PanelEnabled)
            {
                m_Parent = NGUITools.FindInParents<UIWidget>(m_Panel.gameObject);
                m_ParentEnabled = m_Parent != null;
            }
        }
        if (m_ParentEnabled && m_Parent.alpha == 0)
        {
            return;
        }
        _OnUpdate();
    }

    void OnDestroy()
    {
        _OnDestroy();
    }

    /// <summary>
    /// Runs at Start: lays out whatever items already exist and resets the scroll position.
    /// </summary>
    protected virtual void _OnStart()
    {
        _AfterModify();
        if (m_ScrollView)
        {
            m_ScrollView.ResetPosition();
        }
    }

    protected virtual void _OnUpdate()
    {
        for (int i = 0; i < m_ItemList.Count; i++ )
        {
            Item item = m_ItemList[i];
            item.OnUpdate();
        }
    }

    /// <summary>
    /// Maps the centered child's local position to an index: horizontally x / cellWidth, vertically
    /// -y / cellHeight, floored. With cellWidth 640, x = 1280 gives 2; with cellHeight 100, y =
    /// -300 gives 3; x = -640 gives -1, which is ignored. Called from UICenterOnChild and directly
    /// after an arrow click.
    /// </summary>
    void _OnChangeCurrentEvent()
    {
        if (m_CenterOnChild == null || !m_CenterOnChild.enabled)
        {
            return;
        }

        if (m_CenterOnChild.centeredObject != null && m_CenterOnChild.centeredObject != m_CenterObj)
        {
            Vector3 posCenterOnChild = m_CenterOnChild.centeredObject.transform.localPosition;
            
            //  整数でMath.Floorすると、スクロールの立ち上がり的につかめないので、若干余裕を持たせる。
            int idxList = -1;
            if (m_ScrollView.verticalScrollBar)
            {
                idxList = Mathf.FloorToInt(-posCenterOnChild.y / cellHeight);
            }
            else
            {
                idxList = Mathf.FloorToInt(posCenterOnChild.x / cellWidth);
            }
            if (idxList == -1)
            {
                return;
            }

            // Work happens only when the index changes; the sound plays only when the list has
            // more than one item.
            if (m_CurrentIndex != idxList)
            {
                m_CenterObj = m_CenterOnChild.centeredObject;
                m_CurrentIndex = idxList;
                _OnChangeCurrentItem(idxList);
                if (m_bPlaySeOnChangeCurrentItem && 1 < m_ItemList.Count)
                {
                    Api.PlaySE(SoundEffectKind.system_se_window_in);
                }

                if (EventDelegate.IsValid(m_OnChangeCurrentItem))
                {
                    EventDelegate.Execute(m_OnChangeCurrentItem);
                }
            }
        }
    }

    /// <summary>
    /// Base behaviour only highlights the page icon; subclasses extend it.
    /// </summary>
    protected virtual void _OnChangeCurrentItem(int idxCurrent)
    {
        _UpdateListIcon(idxCurrent);
    }

    protected virtual void _OnDestroy()
    {
    }

    /// <summary>
    /// Called after every add, remove and clear to lay the grid out again and, if centering is on,
    /// recenter it.
    /// </summary>
    protected void _AfterModify()
    {
        if (m_bSkipReposition)
        {
            return;
        }

        if (m_Grid)
        {
            m_Grid.Reposition();
        }
        if (m_CenterOnChild && m_CenterOnChild.enabled)
        {
            m_CenterOnChild.Recenter();
        }
    }

    /// <summary>
    /// Returns null for any index outside the list instead of throwing.
    /// </summary>
    public Item GetItem(int idx)
    {
        if (0 <= idx && idx < m_ItemList.Count)
        {
            return m_ItemList[idx];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Virtual lookup that _GetIndexObject goes through, so subclasses can remap indices.
    /// </summary>
    public virtual Item GetItemIndex(int idx)
    {
        return GetItem(idx);
    }

    /// <summary>
    /// Instantiates the prefab under the grid. For the fourth item (count 3) with prefab "Row", the
    /// name is "__List003:Row".
    /// </summary>
    protected GameObject _BeforeSetup()
    {
        GameObject go = Api.Instantiate(m_ItemPrefab);
        go.name = LIST_PREFIX_STR + (m_ItemList.Count).ToString("D3") + ":" + m_ItemPrefab.name;
        go.SetParent(m_Grid.gameObject);

        return go;
    }

    /// <summary>
    /// Index is assigned before the Add, so it equals the item's list position at that moment.
    /// </summary>
    protected void _AfterSetup(Item item, GameObject go)
    {
        Api.SetupSort(go, m_ItemDepth);
        item.Index = m_ItemList.Count;
        m_ItemList.Add(item);
        _AfterModify();
    }

    public void AddItem(GuiBaseList.Item item)
    {
        GameObject go = _BeforeSetup();
        // The list's own object is passed as owner; Item.Setup gets the GuiBaseList from it.
        item.Setup(this.gameObject, go);
        _AfterSetup(item, go);
    }

    /// <summary>
    /// Out-of-range indices are ignored. Remaining items keep their old Index values and names.
    /// </summary>
    public void RemoveItem(int idx)
    {
        GuiBaseList.Item item = GetItem(idx);
        if (item == null)
        {
            return;
        }
        Api.UnInstantiate(item.gameObject);
        m_ItemList.Remove(item);
        _AfterModify();
    }

    /// <summary>
    /// Destroys every child of the grid, including objects not in m_ItemList, then empties the
    /// list.
    /// </summary>
    public void Clear()
    {
        while (0 < m_Grid.transform.childCount)
        {
            Api.UnInstantiate(m_Grid.transform.GetChild(0).gameObject);
        }
        m_ItemList.Clear();
        _AfterModify();
    }

    /// <summary>
    /// Returns -1 if no item's object matches.
    /// </summary>
    public int IndexOf(GameObject go)
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            if (go == m_ItemList[i].gameObject)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Resolves the stored item through its object, so it returns null once that item is no longer
    /// in the list.
    /// </summary>
    public GuiBaseList.Item GetSelectItem()
    {
        int idxList = IndexOf(SelectItemObj);
        GuiBaseList.Item retItem = GetItem(idxList);
        return retItem;
    }

    public void ReCenter()
    {
        if (m_CenterOnChild)
        {
            m_CenterOnChild.Recenter();
        }
    }

	/// <summary>
	/// Sets the flag only for the duration of the item refresh.
	/// </summary>
	public void UpdateInfo()
	{
		m_UpdateInfo = true;
		_OnUpdateInfo();
		m_UpdateInfo = false;
	}

    protected virtual void _OnUpdateInfo()
    {
        for (int i = 0; i < m_ItemList.Count; i++ )
        {
            // Each item gets its current list position, which can differ from its Index after
            // removals.
            m_ItemList[i].UpdateInfo(i);
        }
    }

    protected virtual GameObject _GetListObjectFromButton(GameObject pressed)
    {
        GameObject searched = Util.FindInParentsGameObject(pressed, LIST_PREFIX_STR, false);
        return searched;
    }

    /// <summary>
    /// Same as Util.SetUpButton, plus a decision sound when a button is found and button sounds are
    /// enabled.
    /// </summary>
    public GameObject _SetUpButton(GameObject search, GameObject listener, string strFunction, string strButtonText = "", string strButtonName = "Button")
    {
        GameObject go = Util.SetUpButton(search, listener, strFunction, strButtonText, strButtonName);
        if (go && m_bEnableButtonSE)
        {
            Util.SetUpButtonSE(go, SoundEffectKind.system_se_decision_01);
        }
        return go;
    }

    /// <summary>
    /// Maps the pressed object up to its "__List" row and finds that row's index. If no row
    /// matches, it clears m_ClickObj and stops. Otherwise it records the pressed object, item and
    /// index, runs m_OnClickButton, then clears m_ClickObj again.
    /// </summary>
    void __OnClickButtonBaseList()
    {
        GameObject pressed = UICamera.currentTouch.pressed;
        GameObject goList = _GetListObjectFromButton(pressed);
        int idx = IndexOf(goList);

        if (idx == -1)
        {
            m_ClickObj = null;
            return;
        }

        GuiBaseList.Item clickItem = GetItem(idx);
        m_ClickObj = pressed;
        m_SelectItem = clickItem;
        m_ClickItemIndex = idx;

        if (EventDelegate.IsValid(m_OnClickButton))
        {
            EventDelegate.Execute(m_OnClickButton);
        }
        m_ClickObj = null;
    }

    public List<EventDelegate> m_OnClickButton = new List<EventDelegate>();

    /// <summary>
    /// Rebuilds the page icons only when their number differs from _VisibleItemCount.
    /// </summary>
    protected void _CreateListIcon()
    {
        if (m_ListIconRootObj == null)
        {
            return;
        }

        int iContainerCount = _VisibleItemCount;

        if (m_ListIconRootObj.transform.childCount == iContainerCount)
        {
            return;
        }

        // クリア
        while (0 < m_ListIconRootObj.transform.childCount)
        {
            GameObject iconObj = m_ListIconRootObj.transform.GetChild(0).gameObject;
            // Detaching first makes childCount drop on every pass, so the loop ends even if
            // destruction is deferred.
            iconObj.transform.parent = null;
            Api.UnInstantiate(iconObj, false);
        }
        // Starting offset that centers the row of icons: 4 icons give -120, then -40, 40, 120.
        float fMoveX = -(iContainerCount - 1) * LIST_ICON_DISTANCE / 2f;

        int depth = Util.GetBiggestWidgetDepth(gameObject);
        for (int i = 0; i < iContainerCount; ++i)
        {
            GameObject goIcon = Api.Instantiate(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_PageListIcon.ToString()));
            goIcon.transform.localPosition = new Vector3(fMoveX + i * LIST_ICON_DISTANCE, 0);
            goIcon.SetParent(m_ListIconRootObj);
        }

        Api.SetupSort(m_ListIconRootObj, depth);
    }
    /// <summary>
    /// Turns on the "IconOn" child only for the icon whose position equals idxCurrent, so -1 lights
    /// none. The root shows only when icons are enabled and there are at least 2 icons.
    /// </summary>
    protected void _UpdateListIcon(int idxCurrent)
    {
        if (m_ListIconRootObj == null)
        {
            return;
        }

        for (int i = 0; i < m_ListIconRootObj.transform.childCount; i++)
        {
            GameObject iconOnObj = Util.FindAllChildrenGameObject(m_ListIconRootObj.transform.GetChild(i).gameObject, "IconOn", true);
            TweenAlpha tweenObj = iconOnObj.GetComponentInChildren<TweenAlpha>();
            Util.SetActive(iconOnObj, i == idxCurrent);
            tweenObj.SetEnable(true);
        }
        Util.SetActive(m_ListIconRootObj, m_bEnableListIcon && 1 < m_ListIconRootObj.transform.childCount);
    }

    /// <summary>
    /// Hides the scroll bars and removes the collider from the "Scroll Bar" object, so it can't be
    /// dragged.
    /// </summary>
    protected void _InVisibleScrollBar()
    {
        m_ScrollView.showScrollBars = UIScrollView.ShowCondition.Never;
        GameObject waguObj = Util.FindAllChildrenGameObject(gameObject, "Scroll Bar", true);
        waguObj.RemoveComponent<BoxCollider>();
    }

    protected virtual GameObject _GetIndexObject(int idx)
    {
        Item item = GetItemIndex(idx);
        if (item != null)
        {
            return item.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Moves the scroll bars to idx's share of the range: count 5, idx 2 gives 0.5, and count 1
    /// gives 0. It then centers on the item at once and refreshes. The scroll view is enabled only
    /// for this call and then restored. Neither m_OnChangeCurrentItem nor the sound fires here.
    /// </summary>
    public void SetActiveIndex(int idx)
    {
		int count = _VisibleItemCount;
        float pos = 1 < count ? ((1f / (count - 1)) * idx) : 0;
		bool saveEnable = scrollView.enabled;
		scrollView.enabled = true;

        m_CenterObj = null;

        m_CurrentIndex = idx;
        if (scrollView.horizontalScrollBar) scrollView.horizontalScrollBar.value = pos;
        if (scrollView.verticalScrollBar) scrollView.verticalScrollBar.value = pos;

        GameObject go = _GetIndexObject(idx);
        if (go != null)
        {
            m_CenterOnChild.CenterOn(go.transform, true);
            m_CenterObj = m_CenterOnChild.centeredObject;
        }
        UpdateInfo();
        gameObject.SetMarkAsChanged();
        _OnChangeCurrentItem(idx);
		scrollView.enabled = saveEnable;
    }

    public void SetColliderEnable(bool bEnable)
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            GuiBaseList.Item item = GetItem(i);
            item.gameObject.SetColliderEnable(bEnable);
        }
    }

    /// <summary>
    /// The width takes effect on the next _ReSizeScreenWidth call: a 660-wide sprite gives
    /// PanelWidth 640.
    /// </summary>
    public void SetWindowSprite(UISprite sprite)
    {
        // 横幅に合わせて調整
        if (sprite)
        {
            PanelWidth = sprite.width - 20;
        }
    }

    /// <summary>
    /// Left side restores the cached positions. Right side shifts the grid by m_fScrollViewOffsetX
    /// and mirrors the scroll bar to -x. A vertical scroll bar must exist.
    /// </summary>
    public void OnChangeSlideSide(bool bIsLeft)
    {
        Vector3 pos;

        pos = this.grid.transform.localPosition;
        pos.x = bIsLeft ? m_fGridPosX : m_fGridPosX + m_fScrollViewOffsetX;
        this.grid.transform.localPosition = pos;

        pos = this.scrollView.verticalScrollBar.transform.localPosition;
        pos.x = bIsLeft ? m_fScrollBarX : - m_fScrollBarX;
        this.scrollView.verticalScrollBar.transform.localPosition = pos;
    }

    /// <summary>
    /// Widens both scroll-bar colliders sideways; only the background collider is resized here.
    /// </summary>
    public void AddVerticalScrollBarCollision(float fAddWidth = 50)
    {
        if (scrollView.verticalScrollBar)
        {
            Vector3 outsideAddSize = new Vector3(fAddWidth, 0);
            scrollView.verticalScrollBar.foregroundWidget.boxColliderAddSize = outsideAddSize;
            scrollView.verticalScrollBar.backgroundWidget.boxColliderAddSize = outsideAddSize;
            scrollView.verticalScrollBar.backgroundWidget.ResizeCollider();
        }
    }

    void __OnClickScrollArrow_0()
    {
        __OnClickScrollArrow(0);
    }

    void __OnClickScrollArrow_1()
    {
        __OnClickScrollArrow(1);
    }

    /// <summary>
    /// Left (0) moves to CurrentIndex - 1 and right (1) to CurrentIndex + 1. It ignores multitouch,
    /// targets outside the list and clicks while the spring panel is still moving. It then centers
    /// on the item whose Index matches the target and runs the index update directly.
    /// </summary>
    void __OnClickScrollArrow(int idx)
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("__OnClickScrollArrow idx: {0}", idx) : String.Empty);

        if (1 < UICamera.touchCount)
        {
            return;
        }

        int iOffsetIndex = CurrentIndex + (idx == 0 ? -1 : 1);
        if (iOffsetIndex < 0 || ItemCount <= iOffsetIndex)
        {
            return;
        }

        // スクロール中の場合は無効
        if (this.scrollView.GuiSpringPanel && this.scrollView.GuiSpringPanel.enabled) 
        {
            return;
        }

        // 循環型追加
        if (this is GuiCycleList)
        {
            GuiCycleList item = this as GuiCycleList;

            // A cycle list is first nudged opposite to the arrow's direction before centering.
            this.scrollView.MoveRelative(new Vector3((idx == 0 ? 1 : -1) * SCROLL_VIEW_RIGHT_OFFSET, 0));
            item.__OnChangeScrollBar();
        }

        for (int i = 0; i < m_ItemList.Count; i++)
        {
            Item item = GetItem(i);
            if (item.Index == iOffsetIndex)
            {
                m_CenterOnChild.CenterOn(item.gameObject.transform, false);
                _OnChangeCurrentEvent();
                break;
            }
        }
    }
    // ------------------------------------------------------------------

    public class Item 
	{
        /// <summary>
        /// Set by Setup: the owning list object, the item's instantiated object and the GuiBaseList
        /// found on the owner.
        /// </summary>
        protected GameObject m_Owner;
        protected GameObject m_Obj;
        protected GuiBaseList m_BaseList;
        protected GameObject m_LongPressObj;
        protected float m_fPressedTimer;

        public GameObject gameObject { get { return m_Obj; } }
        public GuiBaseList list { get { return m_BaseList; } }

        // ライブラリで保持する
        protected int itemIndex = -1;
        /// <summary>
        /// Assigned by _AfterSetup from the list count; used by arrow navigation to find the target
        /// item.
        /// </summary>
        public int Index { get { return itemIndex; } set { itemIndex = value; } }



        /// <summary>
        /// Subclass overrides must keep these assignments, because gameObject and list read them.
        /// </summary>
        public virtual void Setup(GameObject owner, GameObject go)
        {
            m_Owner = owner;
            m_Obj = go;

            m_BaseList = owner.GetComponent<GuiBaseList>();
        }

        /// <summary>
        /// Objects that trigger a long press on this item; null means none.
        /// </summary>
        public virtual GameObject[] GetLongPressButtonObjects() { return null; }

        public virtual void UpdateInfo(int idxList) { }

        public virtual void OnUpdate() {  }
    }
    // ------------------------------------------------------------------

    // long press
    protected Vector2 m_MousePos = Vector2.zero;

    /// <summary>
    /// Required by IPressEvent; press state is not used here.
    /// </summary>
    public void GuiOnPress(bool isPressed)
    {
    }

    /// <summary>
    /// Compares go with each item's long-press objects in list order; the first match sets the
    /// selection, runs m_OnLongPressItem and returns true. Returns false when long press is
    /// disabled or nothing matches.
    /// </summary>
    public bool GuiOnLongPress(GameObject go)
    {
        if (!m_bEnableLongPress)
        {
            return false;
        }

        for (int i = 0; m_ItemList.Count > i; ++i)
        {
            Item item = GetItem(i);
            GameObject[] goList = item.GetLongPressButtonObjects();
            if (goList != null)
            {
                foreach (GameObject goLong in goList)
                {
                    if (goLong != go)
                    {
                        continue;
                    }

                    Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("_OnLongPressItem: {0} obj: {1}", item.gameObject.name, goLong.name) : String.Empty);
                    m_ClickObj = goLong;
                    m_SelectItem = item;
                    if (EventDelegate.IsValid(m_OnLongPressItem))
                    {
                        EventDelegate.Execute(m_OnLongPressItem);
                    }
                    m_ClickObj = null;
                    return true;
                }
            }
        }
        return false;
    }

    public List<EventDelegate> m_OnLongPressItem = new List<EventDelegate>();
}
