/*
 * Builds and drives a scrolling grid of card thumbnails, where each recycled grid cell (Item) owns
 * a CardDisplayItem that creates its badge, status and effect parts once and then only switches
 * them on or off. _BuildListInfo fills one ItemInfo per slot from the card folder, the job card
 * folder or the collection, applies the filters, sorts with the static comparer _SortBy, then
 * moves deck cards and the remove-card slot to the front. When Item.SetItem binds a cell to an
 * entry, it works out the lock, select, point-up and equipped flags from the list kind and calls
 * SetStatus, which shows the status labels for the current StatusType. Selection lives in
 * SelectCardList and is mirrored into numbered badges, and cards seen on screen are collected so
 * ClearNewFlag can clear their new marks. Several settings are static and shared by every
 * instance: the deck slot info, the sort list the comparer reads, and the revival and auto-sale
 * switches.
 */
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using UnityEngine;

using System.Collections.Generic;

using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;
using Db = Ixrelin.Db;
using Effect = Ixrelin.Effect;
using SortKind = GuiSortCardWindow.SortKind;
using OtherFilterKind = GuiSortCardWindow.OtherFilterKind;


/// <summary>
/// Card grid list built on GuiCycleList. The nested ItemInfo holds the data for one slot,
/// CardDisplayItem holds the widgets of one cell, and Item binds a cell to a slot. The outer class
/// owns selection, filtering, sorting and the remove-card slot.
/// </summary>
public class GuiCardThumbnailList : GuiCycleList
{
    public class CardTouchEvent : GuiTouchEventComponent
    {
        public void Set()
        {

        }
    }

    /// <summary>
    /// Visual state of one card cell. The constructor builds the attribute and type badges that
    /// every cell needs. The optional parts (status, equipment check, new mark, overflow frame,
    /// point-up, select badge) are built on demand by the Create methods. Each Create method
    /// returns early if its part already exists, so a repeated call keeps the existing part. Flag
    /// properties store their value and switch the matching widgets, and the thumbnail color is
    /// recomputed in _UpdateColor.
    /// </summary>
    public class CardDisplayItem
    {
        /// <summary>
        /// Indexes m_StatusObjArray and StatusObjString, so the member order must match the string
        /// table, because CreateStatus looks each child up by StatusObjString[(int)kind]. Max is
        /// the array length. Seed1..Seed3 and Composition1..Composition2 must stay consecutive,
        /// because their slot index is computed by subtracting the first member of each group.
        /// </summary>
        public enum StatusObj
        {
            Label_Num = 0,
            Seed1,
            Seed2,
            Seed3,
            Revival,
            Caution,
            Link,
            Composition1,
            Composition2,
            Gil,
            EXP,
            UseElement,
            AbilityLevel,
            RangeIcon1,
            RangeIcon2,
            JobSeat,
            Favorite,
            AutoAbilityPlus,
            Warehouse,
            Expand,
            Awake,
            Card,
            Lock,
            Gil2,
            Roll,

            Rare,

            Max,

            // Outside the status parts: a keep list holding only this keeps none of them.
            DEAD_SHIFT,
        }

        /// <summary>
        /// Names of the child objects in the status prefab, one per StatusObj in the same order.
        /// The trailing "Max" entry is never looked up, because every loop over this table stops
        /// before Max.
        /// </summary>
        public static string[] StatusObjString = new string[]{
            "Label_Num",
            "Seed1",
            "Seed2",
            "Seed3",
            "Revival",
            "Caution",
            "Link",
            "Composition1",
            "Composition2",
            "Gil",
            "EXP",
            "UseElement",
            "AbilityLevel",
            "RangeIcon1",
            "RangeIcon2",
            "JobSeat",
            "Favorite",
            "AutoAbilityPlus",
            "Warehouse",
            "Expand",
            "Awake",
            "Card",
            "Lock",
            "Gil2",
            "Roll",

            "Rare",

            "Max"

            };

        /// <summary>
        /// Caches the cell prefab's widgets, then stacks the added parts above the deepest existing
        /// widget. Example: if the deepest widget depth is 4, iDepth becomes 5. The attribute, type
        /// and equipment parts then sort at 6, because _CreateParts adds 1. The level labels sit at
        /// 15, point-up at 20 (sorted 21), the new mark at 25 (sorted 26) and the select badge at
        /// 30.
        /// </summary>
        public CardDisplayItem(GameObject go)
        {
            m_Obj = go;
            // Dummy root widget whose alpha fades the whole cell. SetItem sets it to 0.5 for cards
            // that cannot class change and to 1 otherwise.
            m_RootSprite = Util.CreateDummyWidget(go);
            m_Thumbnail = Util.GetComponent<UISprite>(go, "Sprite_Thumbnail", false);
            m_BasePlate = Util.GetComponent<UISprite>(go, "Sprite_BasePlate", false);
            // The frame sprite and the drag view are read from this button object, so the prefab
            // must contain a child named CARD_BUTTON_NAME.
            m_ButtonObj = Util.FindAllChildrenGameObject(go, GuiCardThumbnailList.CARD_BUTTON_NAME, false);
            m_Frame = m_ButtonObj.GetComponent<GuiQuadColorSprite>();
            m_DragScrollView = m_ButtonObj.GetComponent<UIDragScrollView>();

            int iDepth = Util.GetBiggestWidgetDepth(go) + 1;
            // The base depth is kept so CreateStatus can place the status parts 10 above it later,
            // independent of how iDepth grows below.
            m_iPartsDepth = iDepth;

            m_AttributeObj = _CreateParts(
                "__Attribute",
                GuiManager.ResidentResource.g_CardElementIconBadge,
                go,
                iDepth
                );
            m_AttributeSprite = Util.GetComponent<UISprite>(m_AttributeObj, "Sprite", false);

            // The badge prefab holds several sprites. Only the one named "Sprite" is kept for the
            // attribute icon and the others are removed, so the prefab's extra decorations do not
            // show.
            foreach (UISprite sprite in m_AttributeObj.GetComponentsInChildren<UISprite>())
            {
                if (m_AttributeSprite != sprite)
                {
                    Api.UnInstantiate(sprite.gameObject, false);
                }
            }

            m_TypeObj = _CreateParts(
                "__JobType",
                GuiManager.ResidentResource.g_CardElementIconBadge,
                go,
                iDepth
                );
            m_TypeSprite = Util.GetComponent<UISprite>(m_TypeObj, "Sprite", false);

            // The same badge prefab is reused for the job type icon. The kept sprite's local
            // position is negated, which mirrors it through its parent's origin so the type icon
            // does not overlap the attribute icon.
            foreach (UISprite sprite in m_TypeObj.GetComponentsInChildren<UISprite>())
            {
                if (m_TypeSprite != sprite)
                {
                    Api.UnInstantiate(sprite.gameObject, false);
                }
                else
                {
                    sprite.transform.localPosition = -sprite.transform.localPosition;
                }
            }

            // The equipment check shares the badge depth. Each later layer adds 5 or 10, so the
            // level labels, point-up, new mark and select badge each draw above the layer before
            // them.
            m_iDepthEquip = iDepth;
            iDepth += 10;
            m_iDepthLevel = iDepth;

            m_LabelLv = Util.GetComponent<UILabel>(go, "Label_Level", false);
            Util.SetText(m_LabelLv, Util.GetGuiText("$card_info_002"));
            m_LabelLvNum = Util.GetComponent<UILabel>(go, "Label_Num", false);
            // The level labels are lifted above the badges so they stay readable on top of them.
            m_LabelLv.depth = iDepth;
            m_LabelLvNum.depth = iDepth;

            iDepth += 5;
            m_iDepthPointUp = iDepth;
            iDepth += 5;
            m_iDepthNew = iDepth;
            iDepth += 5;
            m_iDepthSelectBadge = iDepth;

            // The prefab's atlas and sprite name are remembered so SetQuestion can put them back
            // after a loaded card atlas has replaced them. Until an id is set, the cell shows the
            // question sprite.
            if (m_Thumbnail)
            {
                m_OriginalAtlas = m_Thumbnail.atlas;
                m_OriginalSpriteName = m_Thumbnail.spriteName;
                m_Thumbnail.enabled = true;
                m_Thumbnail.spriteName = SPRITE_NAME_QUESTION;
            }
        }

        /// <summary>
        /// Turns the sort value label back on if CreateStatus has cached it. Before CreateStatus
        /// the reference is null and nothing happens.
        /// </summary>
        public void SetEnableLabelNum()
        {
            if (m_LabelActiveSortValue != null)
            {
                m_LabelActiveSortValue.enabled = true;
            }
        }

        /// <summary>
        /// Turns the New label component back on if CreateNewMark has run. Otherwise it does
        /// nothing.
        /// </summary>
        public void SetEnableLabelNew()
        {
            if (m_LabelNew != null)
            {
                m_LabelNew.enabled = true;
            }
        }

        /// <summary>
        /// The Caution, Link and AutoAbilityPlus setters switch both the icon and its alpha tween,
        /// so a hidden icon does not keep animating. The sprites and tweens are assigned only in
        /// CreateStatus.
        /// </summary>
        public bool IsCaution
        {
            get
            {
                return m_bIsCaution;
            }
            set
            {
                m_bIsCaution = value;
                Util.SetEnable(m_SpriteCaution, value);
                Util.SetEnable(m_SpriteCautionTween, value);
            }
        }

        public bool IsLink
        {
            get
            {
                return m_bIsLink;
            }
            set
            {
                m_bIsLink = value;
                Util.SetEnable(m_SpriteLink, value);
                Util.SetEnable(m_SpriteLinkTween, value);
            }
        }

        public bool IsAutoAbilityPlus
        {
            get
            {
                return m_bIsAutoAbilityPlus;
            }
            set
            {
                m_bIsAutoAbilityPlus = value;
                Util.SetEnable(m_SpriteAutoAbilityPlus, value);
                Util.SetEnable(m_SpriteAutoAbilityPlusTween, value);
            }
        }

        /// <summary>
        /// Only stored here. SetStatus reads it to decide whether the role icon may be shown, and
        /// Item.Create turns it on for card list cells.
        /// </summary>
        public bool IsEnableRole
        {
            get
            {
                return m_bIsEnableRole;
            }
            set
            {
                m_bIsEnableRole = value;
            }
        }

        /// <summary>
        /// While true, _UpdateColor returns at once. This lets SetDefault and Item.SetItem change
        /// many flags and recolor once at the end instead of after every setter.
        /// </summary>
        public bool SkipUpdateColor
        {
            get
            {
                return m_bSkipUpdateColor;
            }
            set
            {
                m_bSkipUpdateColor = value;
            }
        }

        public GameObject GetGameObject()
        {
            return m_Obj;
        }

        // ステータスオブジェクト取得
        public GameObject GetStatusObj(StatusObj kind)
        {
            // Returns null before CreateStatus, and for parts the prefab lacks or that
            // DeleteStatus removed.
            return (m_StatusObjArray != null) ? m_StatusObjArray[(int)kind] : null;
        }

        /// <summary>
        /// Removes the parts this class instantiated, while the prefab's own widgets stay. The
        /// references are nulled, so the Create methods would build the parts again if called.
        /// </summary>
        public void Destroy()
        {
            Api.UnInstantiate(m_AttributeObj);
            Api.UnInstantiate(m_TypeObj);
            Api.UnInstantiate(m_EquipmentObj);
            Api.UnInstantiate(m_LabelNewObj);
            Api.UnInstantiate(m_PointUpObj);
            Api.UnInstantiate(m_StatusObj);

            if (m_SelectBadge != null)
                m_SelectBadge.Destroy();

            m_AttributeObj = null;
            m_TypeObj = null;
            m_EquipmentObj = null;
            m_LabelNewObj = null;
            m_PointUpObj = null;
            m_StatusObj = null;
            m_SelectBadge = null;
        }

        /// <summary>
        /// 装備中チェック作成
        /// </summary>
        public void CreateEquipment()
        {
            // Builds the equipped check with two variants: gold, shown when IsEquipmentCurrentDeck
            // is true, and silver, shown when it is false. Both alpha tweens get
            // GuiSkipDisableTween set through _SetUpTween.
            if (m_EquipmentObj)
                return;

            m_EquipmentObj = _CreateParts(
            "__EquipmentCheck",
            GuiManager.ResidentResource.g_CardFrameSelectCheck,
            m_Obj,
            m_iDepthEquip
            );

            // 装備中チェック_現在選んでいるカードの保存先の装備、全スロット
            m_EquipmentObjGold = Util.FindAllChildrenGameObject(
            m_EquipmentObj,
            "Check_Gold"
            );

            m_TweenEquipmentGold
            = Util.GetComponent<TweenAlpha>(
            m_EquipmentObjGold,
            "SlicedSprite_diff"
            );

            _SetUpTween(m_TweenEquipmentGold);

            // 装備中チェック_現在選んでいない保存先の装備、該当スロットのみ
            m_EquipmentObjSilver = Util.FindAllChildrenGameObject(
            m_EquipmentObj,
            "Check_Silver"
            );

            m_TweenEquipmentSilver
            = Util.GetComponent<TweenAlpha>(
            m_EquipmentObjSilver,
            "SlicedSprite_diff"
            );

            _SetUpTween(m_TweenEquipmentSilver);
        }

        /// <summary>
        /// 以前まで使っていが装備対象だったカードへポインタUP作成
        /// </summary>
        public void CreatePointUp()
        {
            // Creates the flashing frame that SetItem uses to mark the card or job card being
            // replaced in a deck, and starts it hidden.
            if (m_PointUpObj)
                return;

            GameObject obj
                = _CreateParts(
                    "__PointUp",
                    GuiManager.ResidentResource.g_CardFrameFlash,
                    m_Obj,
                    m_iDepthPointUp
                );

            m_PointUpObj = obj;

            m_SpritePointUp = Util.GetComponent<UISprite>(obj, "Sprite_BasePlate");
            m_PointUpTween = Util.GetComponent<TweenAlpha>(obj, "Sprite_BasePlate");

            IsPointUp = false;
        }

        /// <summary>
        /// メリーゴーランドと順番が変わったカード表示
        /// </summary>
        public void CreateOverFlowCard()
        {
            // Adds a red frame sprite that copies the frame's atlas and size and uses the frame
            // sprite name for class 1. It is drawn at the point-up depth. It stays disabled until
            // _UpdateColor sees IsOver. While the folder is over its limit, the list fades its
            // alpha with the GUI display alpha.
            if (m_OverFlowCardSprite)
                return;

            GameObject obj = GuiManager.Instance.CreateGameObject("__OverCard");
            m_OverFlowCardSprite = obj.AddComponent<UISprite>();
            m_OverFlowCardSprite.atlas = m_Frame.atlas;
            m_OverFlowCardSprite.spriteName = Util.GetSpriteFrameName(1);
            m_OverFlowCardSprite.width = m_Frame.width;
            m_OverFlowCardSprite.height = m_Frame.height;
            m_OverFlowCardSprite.color = Color.red;
            Api.SetupSort(obj, m_iDepthPointUp);
            Effect.Util.SetParent(obj, m_Obj);
            Util.SetEnable(m_OverFlowCardSprite, false);
        }

        /// <summary>
        /// New表示作成
        /// </summary>
        public void CreateNewMark()
        {
            // Creates the New label with its localized text, hidden at start. Its tween is the one
            // Item.OnUpdate hands to SetUpTweenRef while IsNew is set.
            if (m_LabelNewObj)
                return;

            GameObject obj
                = _CreateParts(
                    "__NewMark",
                    GuiManager.ResidentResource.g_CardFrameNew,
                    m_Obj,
                    m_iDepthNew
                );

            m_LabelNewObj = obj;
            m_LabelNew = Util.GetComponent<UILabel>(obj, "Label_New");
            Util.SetText(m_LabelNew, Util.GetGuiText("$result_bt_230"));
            IsNew = false;

            m_LabelNewTween = m_LabelNew.GetComponent<UITweener>();
            _SetUpTween(m_LabelNewTween);
        }

        /// <summary>
        /// Creates the numbered selection badge, tinted blue and without label gradient. Setting
        /// SelectBadgeNo to -1 hides it until a number is assigned.
        /// </summary>
        public void CreateSelectBadge()
        {
            if (m_SelectBadge != null)
                return;

            m_SelectBadge = new BadgeDisplayItem();
            Api.SetupSort(m_SelectBadge.Obj, m_iDepthSelectBadge);
            Effect.Util.SetParent(m_SelectBadge.Obj, m_Obj);

            Util.SetColor(
                m_SelectBadge.Sprite,
                new Color(0.25f, 0.25f, 1.0f)
                );
            m_SelectBadge.label.applyGradient = false;
            SelectBadgeNo = -1;
        }

        /// <summary>
        /// Destroys every status part whose kind is not in needTypes and clears its slot, so later
        /// GetStatusObj calls return null for it. Example: needTypes { Favorite } keeps only the
        /// favorite part, and { DEAD_SHIFT } matches no part and removes them all. Nothing happens
        /// before CreateStatus, and the status root object itself stays.
        /// </summary>
        public void DeleteStatus(StatusObj[] needTypes)
        {
            if (m_StatusObj == null)
                return;

            int max = (int)StatusObj.Max;
            for (int i=0; i<max; i++)
            {
                StatusObj kind = (StatusObj)i;

                bool exist = false;

                for(int a=0; a<needTypes.Length; a++)
                {
                    if (needTypes[a] == kind)
                    {
                        exist = true;
                        break;
                    }
                }

                if (exist)
                    continue;

                Api.UnInstantiate(GetStatusObj(kind), false);
                m_StatusObjArray[i] = null;
            }
        }

        /// <summary>
        /// Instantiates a resource from the resident pack and names it "strName:resource". It sorts
        /// the object one above iDepth and parents it to the given object. If instantiation gives
        /// nothing, it returns that result without naming or parenting.
        /// </summary>
        private GameObject _CreateParts(
        string strName,
        GuiManager.ResidentResource res,
        GameObject parent,
        int iDepth
        )
        {
            GameObject go
            = Api.Instantiate(
                Api.GetResource(
                    GuiManager.ResourcePack.ResidentPack,
                    res.ToString()
                    )
                );

            if (go)
            {
                string kind_name = strName + ":" + res.ToString();
                go.name = kind_name;
                Api.SetupSort(go, iDepth + 1);
                Effect.Util.SetParent(go, parent);
            }

            return go;
        }

        /// <summary>
        /// Sets GuiSkipDisableTween on the tweener. A null tweener is ignored.
        /// </summary>
        private void _SetUpTween(UITweener tween)
        {
            if (tween)
            {
                tween.GuiSkipDisableTween = true;
            }
        }

        public int ThumbnailId
        {
            get { return m_ThumbnailId; }
            set
            {
                // -1 means empty: thumbnail, frame and attribute icon are hidden and nothing is
                // loaded. Any other value starts a load, from the stamp manager when m_bIsStamp is
                // set and otherwise from the card manager. OnUpdate swaps in the atlas once it is
                // ready. Any assignment also clears the question state.
                bool hide = (value == -1);

                m_bIsQuestion = false;

                Util.SetEnable(m_Thumbnail, !hide);
                Util.SetEnable(m_Frame, !hide);
                _SetAttributeEnable(!hide);

                // 他からの遅延呼び出し対策
                Util.SetMarkAsChanged(m_Obj);

                // The id is stored before the load request, so OnUpdate polls the same id that was
                // requested.
                m_ThumbnailId = value;

                if (!hide)
                {
                    if (m_bIsStamp)
                        GuiManager.Instance.StampManager.LoadRequest(m_ThumbnailId);
                    else
                        GuiManager.Instance.cardManager.LoadRequest(m_ThumbnailId);
                }
            }
        }

        public GameObject ButtonObj
        {
            get { return m_ButtonObj; }
        }

        public UIWidget RootSprite
        {
            get { return m_RootSprite; }
        }

        public UISprite Thumbnail
        {
            get { return m_Thumbnail; }
        }

        public UISprite BasePlate
        {
            get { return m_BasePlate; }
        }

        public GuiQuadColorSprite Frame
        {
            get { return m_Frame; }
        }

        public UILabel LabelLv
        {
            get { return m_LabelLv; }
        }

        public UILabel LabelLvNum
        {
            get { return m_LabelLvNum; }
        }

        // =============================
        // フラグ類
        // =============================
        public bool IsSelect
        {
            get
            {
                return m_bIsSelect;
            }
            // IsSelect, Active, IsLock and IsOver only store their flag and recolor through
            // _UpdateColor. While SkipUpdateColor is set, the recolor waits until the caller
            // clears it and calls _UpdateColor itself.
            set
            {
                m_bIsSelect = value;
                _UpdateColor();
            }
        }

        public bool Active
        {
            get
            {
                return m_bIsActive;
            }
            set
            {
                m_bIsActive = value;
                _UpdateColor();
            }
        }

        public bool IsLock
        {
            get
            {
                return m_bIsLock;
            }
            set
            {
                m_bIsLock = value;
                _UpdateColor();
            }
        }

        public bool IsOver
        {
            get
            {
                return m_bIsOver;
            }
            set
            {
                m_bIsOver = value;
                _UpdateColor();
            }
        }

        public bool IsPointUp
        {
            get
            {
                return m_bPointUp;
            }
            set
            {
                // Switches the flashing part and its tween together. Before CreatePointUp the part
                // reference is null.
                m_bPointUp = value;
                Util.SetWidgetEnable(m_PointUpObj, value);
                Util.SetEnable(m_PointUpTween, value);
            }
        }

        public bool IsEquipment
        {
            get
            {
                return m_bIsEquipment;
            }
            set
            {
                m_bIsEquipment = value;
                Util.SetActive(m_EquipmentObj, value);
            }
        }

        public bool IsEquipmentCurrentDeck
        {
            // Write-only. True shows the gold check with its ShowLoop tween and hides silver, and
            // false does the reverse. The parent equipment object is switched separately by
            // IsEquipment.
            set
            {
                Util.SetActive(m_EquipmentObjGold, value);

                if (value)
                {
                    Util.SetWidgetTweenEnable(
                        m_EquipmentObjGold,
                        Constants.Action.ShowLoop,
                        value
                        );
                }

                Util.SetActive(m_EquipmentObjSilver, !value);

                if (!value)
                {
                    Util.SetWidgetTweenEnable(
                        m_EquipmentObjSilver,
                        Constants.Action.ShowLoop,
                        !value
                        );
                }
            }
        }

        public bool IsNew
        {
            get
            {
                return m_bIsNew;
            }
            set
            {
                // Switches the label object and its tween together so a hidden mark does not keep
                // animating.
                m_bIsNew = value;
                Util.SetActive(m_LabelNew, value);
                Util.SetEnable(m_LabelNewTween, value);
            }
        }

        public bool IsFavorite
        {
            get
            {
                return m_bIsFavorite;
            }
            set
            {
                // IsFavorite, IsWarehouse and IsAutoSale show or hide their status part directly.
                // IsAutoSale is write-only and drives the Gil2 part.
                m_bIsFavorite = value;
                Util.SetActive(GetStatusObj(StatusObj.Favorite), value);
            }
        }

        public bool IsWarehouse
        {
            get
            {
                return m_bIsWarehouse;
            }
            set
            {
                m_bIsWarehouse = value;
                Util.SetActive(GetStatusObj(StatusObj.Warehouse), value);
            }
        }

        public bool IsAutoSale
        {
            set
            {
                Util.SetActive(GetStatusObj(StatusObj.Gil2), value);
            }
        }

        public bool IsQuestion
        {
            get
            {
                // True after SetQuestion, and false again after the next ThumbnailId assignment.
                return m_bIsQuestion;
            }
        }

        public int SelectBadgeNo
        {
            // Reads -1 when no badge exists. Writing -1 hides the badge and any other value shows
            // that number. Writes are ignored before CreateSelectBadge.
            get { return (m_SelectBadge != null) ? m_SelectBadge.GetCount() : -1; }
            set
            {
                if (m_SelectBadge != null)
                {
                    m_SelectBadge.SetCount(value);
                    Util.SetWidgetEnable(m_SelectBadge.Obj, (value != -1));
                }
            }
        }

        public GameObject[] GetLongPressButtonObjects()
        {
            // Only a cell with a thumbnail id and a frame offers its frame for long press. Empty
            // cells return null.
            if (m_ThumbnailId != -1 && m_Frame != null)
                return new GameObject[] { m_Frame.gameObject };

            return null;
        }

        /// <summary>
        /// ステータス作成
        /// </summary>
        public void CreateStatus()
        {
            // Builds the status label prefab 10 above m_iPartsDepth and fills m_StatusObjArray by
            // finding each StatusObjString child. Each found child is switched on while its labels
            // and sprites are cached, then switched off, so every part starts hidden until
            // SetStatus enables what its status type needs. Missing children leave a null slot.
            if (m_StatusObj)
                return;

            GameObject obj = _CreateParts(
                GuiManager.ResidentResource.g_CardFrameDisplayLabel.ToString(),
                GuiManager.ResidentResource.g_CardFrameDisplayLabel,
                m_Obj,
                (m_iPartsDepth + 10)
                );

            m_StatusObj = obj;

            int max = (int)StatusObj.Max;
            m_StatusObjArray = new GameObject[max];

            GameObject child;

            for (int i=0; i<max; i++)
            {
                StatusObj kind = (StatusObj)i;

                child = Util.FindChildGameObject(obj, StatusObjString[i]);
                if (child == null)
                {
                    continue;
                }

                m_StatusObjArray[i] = child;

                Util.SetActive(child, true);

                switch (kind)
                {
                case StatusObj.Label_Num:
                    {
                        m_LabelActiveSortValue = Util.GetComponent<UILabel>(child, "Label_Num");
                        // The sort value label starts empty so no old text shows before SetStatus
                        // fills it.
                        SetActiveSortValueLabel(string.Empty);
                        break;
                    }
                case StatusObj.AbilityLevel:
                    {
                        m_LabelAblityIcon = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        m_LabelAblityLevel = Util.GetComponent<UILabel>(child, "Label_Num2");
                        m_LabelAblityLevelMax = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.UseElement:
                    {
                        m_LabelUseElement = child.GetComponentInChildren<UILabel>();
                        break;
                    }
                // The range icons need no cached component, because SetStatus toggles their
                // objects directly.
                case StatusObj.RangeIcon1:
                    {
                        break;
                    }
                case StatusObj.RangeIcon2:
                    {
                        break;
                    }
                case StatusObj.Seed1:
                case StatusObj.Seed2:
                case StatusObj.Seed3:
                    {
                        // The slot index comes from the enum offset: Seed1 gives 0, Seed2 gives 1
                        // and Seed3 gives 2, which fits the MAX_SEED arrays.
                        int idx = (int)kind - (int)StatusObj.Seed1;

                        m_SeedSpriteArray[idx] = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        m_SeedLabelArray[idx] = Util.GetComponent<UILabel>(child, "Label_Num");

                        // Only the third seed part has the second label. It holds the current
                        // value of the current/max seed display.
                        if (kind == StatusObj.Seed3)
                        {
                            m_SeedLabelMax = Util.GetComponent<UILabel>(child, "Label_Num2");
                        }
                        break;
                    }
                case StatusObj.Composition1:
                case StatusObj.Composition2:
                    {
                        // Composition1 fills index 0, which SetStatus uses for the stone success
                        // rate, and Composition2 fills index 1, used for the ability rate.
                        int idx = (int)kind - (int)StatusObj.Composition1;
                        m_LabelComposition[idx] = child.GetComponentInChildren<UILabel>();
                        break;
                    }
                case StatusObj.Revival:
                    {
                        m_LabelRevival = child.GetComponentInChildren<UILabel>();
                        break;
                    }
                case StatusObj.Gil:
                    {
                        m_LabelGil = child.GetComponentInChildren<UILabel>();
                        break;
                    }
                case StatusObj.Caution:
                    {
                        m_SpriteCaution = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        if (m_SpriteCaution)
                        {
                            m_SpriteCautionTween = m_SpriteCaution.gameObject.GetComponent<TweenAlpha>();
                            _SetUpTween(m_SpriteCautionTween);
                        }
                        break;
                    }
                case StatusObj.Link:
                    {
                        m_SpriteLink = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        if (m_SpriteLink)
                        {
                            m_SpriteLinkTween = m_SpriteLink.gameObject.GetComponent<TweenAlpha>();
                            _SetUpTween(m_SpriteLinkTween);
                        }
                        break;
                    }
                case StatusObj.EXP:
                    {
                        // The EXP caption is set once here, and only the number label is kept for
                        // later updates.
                        Util.SetText(Util.GetComponent<UILabel>(child, "Label_EXP"), Util.GetGuiText("$card_info_33"));
                        m_LabelExp = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.JobSeat:
                    {
                        m_LabelCrownedKing = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.Favorite:
                    {
                        break;
                    }
                case StatusObj.AutoAbilityPlus:
                    {
                        m_SpriteAutoAbilityPlus = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        if (m_SpriteAutoAbilityPlus)
                        {
                            m_SpriteAutoAbilityPlusTween = m_SpriteAutoAbilityPlus.gameObject.GetComponent<TweenAlpha>();
                            _SetUpTween(m_SpriteAutoAbilityPlusTween);
                        }
                        break;
                    }
                case StatusObj.Expand:
                    {
                        m_LabelExpand = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.Awake:
                    {
                        m_LabelAwake = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.Card:
                    {
                        m_LabelCardCount = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.Lock:
                    {
                        m_LabelLockCount = Util.GetComponent<UILabel>(child, "Label_Num");
                        break;
                    }
                case StatusObj.Roll:
                    {
                        m_SpriteRoll = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        break;
                    }
                case StatusObj.Gil2:
                    {
                        m_SpriteAutoSale = Util.GetComponent<UISprite>(child, "Sprite_Icon");
                        break;
                    }
                }

                Util.SetActive(child, false);
            }
        }

        /// <summary>
        /// Fills the sell view. The revival ticket count is shown as "x N" and the price is
        /// formatted by Util.GetGilStr. Each part is hidden when its value is 0 or less. Example:
        /// price 500 with count 0 shows only the gil part.
        /// </summary>
        public void SetGilStr(int iPrice, int iCount)
        {
            Util.SetText(m_LabelRevival, Util.GetGuiText("x" + iCount.ToString()));
            Util.SetWidgetEnable(
                GetStatusObj(StatusObj.Revival),
                (0 < iCount)
                );

            Util.SetText(m_LabelGil, Util.GetGuiText(Util.GetGilStr(iPrice, false)));
            Util.SetWidgetEnable(
                GetStatusObj(StatusObj.Gil),
                (0 < iPrice)
                );
        }

    public void SetStatus(
        GuiCardThumbnailList list,
        GuiCardThumbnailList.ItemInfo info
        )
    {
        // Uses the list's current status type and the active sort kind from the list's static sort
        // order.
        SetStatus(list.statusType, info, list.GetActiveSortKind());
    }

    public void SetStatus(
        StatusType statusType,
        GuiCardThumbnailList.ItemInfo info,
        GuiSortCardWindow.SortKind activeSortKind = GuiSortCardWindow.SortKind.Rare
        )
    {
        // Gathers everything the full overload needs from an ItemInfo. Owned cards supply their
        // own values. Sheet-only entries fall back to values derived from the sheet: the level
        // cap, the ability max level, the seed factor, and bonus stones looked up by the
        // dictionary name of the image id. Values that are still missing become 0 or null.
        if (m_StatusObj == null)
            return;

        ItemSheet12.ItemRecord datasheetCard = (info != null) ? info.Sheet : null;
        Db.DbManager.JobCardInfo jobCard = (info != null) ? info.JobCard : null;

        bool bBelongingObj = (datasheetCard != null) || (jobCard != null);

        // Entries with neither a sheet nor a job card hide the whole status root and stop here.
        Util.SetActive(m_StatusObj, bBelongingObj);

        if (bBelongingObj == false)
        {
            return;
        }

        Db.DbManager.CardInfo card = info.Card;

        bool bEnableCard = (card != null);
        bool bEnableJobCard = (jobCard != null);
        bool bEnableDatasheetCard = (datasheetCard != null);

        // The job sheet count is 0 for entries that are not job cards.
        uint jobSheetCount = (jobCard != null) ? jobCard.CompleteSheetCount() : 0;

        // s_DeckStatusInfo is static, so the deck job and slot come from whichever screen set it
        // last. Its Clear sets the slot to -1, which turns off the caution lookup below.
        bool bIsDeckJobCard = (GuiCardThumbnailList.s_DeckStatusInfo.m_jobCard != null);

        RecordSheet9.Record datasheetJob
            = (bEnableJobCard) ? jobCard.getJobCard() : null;

        RecordSheet9.Record deckJob
            = (bIsDeckJobCard) ? GuiCardThumbnailList.s_DeckStatusInfo.m_jobCard.getJobCard() : null;

        RecordSheet9.Record deckJobCaution = null;

        // The job record equipped in the deck slot drives the caution icon. Without a slot it
        // stays null and the caution and link parts stay hidden.
        if (GuiCardThumbnailList.s_DeckStatusInfo.m_slot >= 0)
        {
            deckJobCaution = RecordSheet9.Find(
            Db.Api.GetEquipment(GuiCardThumbnailList.s_DeckStatusInfo.m_slot, Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB)
            );
        }

        SetStatus(
            statusType,
            datasheetJob,
            deckJob,
            deckJobCaution,
            datasheetCard,
            bEnableJobCard,
            jobSheetCount,
            (bEnableCard) ? card.decTime : 0,
            (bEnableCard) && card.isFavoriteCard(),
            (bEnableCard) && card.isEquipmentCard(),
            (bEnableCard) ? card.level : ((bEnableDatasheetCard) ? Db.Api.GetCardLevelCapForBook(datasheetCard.GetValueSbyte6()) : 0),
            (bEnableCard) ? card.ability_level : ((bEnableDatasheetCard) ? Util.GetCardAbilityMaxLevel(datasheetCard) : 0),
            (bEnableCard) ? card.factor : (ushort)((bEnableDatasheetCard) ? Util.GetCardSeedFactor(datasheetCard) :0),
            (bEnableCard) ? card.getAbility() : null,
            (bEnableCard) ? card.local_index : (short)0,
            (bEnableCard) ? card.GetSaleRevivalTicket() : 0,
            (bEnableCard) ? card.GetSalePrice() : 0,
            (bEnableCard) ? card.getBonusStone() : Db.Api.GetCardBonusStone(GetDictionaryIdName(info.ImageId)),
            info.ImageId,
            (bEnableCard) ? Db.Api.getCompSuccessForAwake(card.local_index) : false,
            (bEnableCard) ? card.getEquipmentSort() : 0,
            (bEnableCard) ? card.GetWakeAutoAbilityCount() : 0,
            (bEnableCard) ? card.GetWakeAutoAbilityExistCount() : 0,
            (bEnableCard) ? card.GetAbilitySkillCount() : 0,
            (bEnableCard) ? card.GetAbilitySkillExistCount() : 0,
            (bIsDeckJobCard && bEnableDatasheetCard) ? GuiCardThumbnailList.s_DeckStatusInfo.m_jobCard.isJobMatchCard(GuiCardThumbnailList.s_DeckStatusInfo.m_slot, datasheetCard) : false,
            activeSortKind,
            (bEnableCard) ? Db.Api.GetRevivalCompTicket(card, true) : 0
            );
    } // SetStatus()

    /// <summary>
    /// Statusの中身をセットする
    /// CardDisplayItemを再利用するため、Enableの判断も追加
    /// （リストを再初期化せず、中身だけ差し替えるため）
    /// </summary>
    /// <param name="statusType"></param>
    /// <param name="bEnableJobCard"></param>
    /// <param name="datasheetCard"></param>
    /// <param name="bonusStones"></param>
    public void SetStatus(
        StatusType statusType,
        RecordSheet9.Record datasheetJobCard,
        RecordSheet9.Record deckJobCard,
        RecordSheet9.Record deckJobCardCaution,
        ItemSheet12.ItemRecord datasheetCard,
        bool bEnableJobCard,
        uint jobSheetCount,
        ulong decTime,
        bool favoriteCard,
        bool equipmentCard,
        int level,
        int ability_level,
        ushort factor,
        RecordSheet18.Record elemBattleAbility,
        short local_index,
        int saleRevivalTicket,
        int salePrice,
        uint[] bonusStones,
        int imageId,
        bool bIsWakeAutoAbilityMaterial = false,
        int iEquipmentSort = 0,
        int iWakeAutoAbilityCount = 0,
        int iWakeAutoAbilityExistCount = 0,
        int iAbilitySkillCount = 0,
        int iAbilitySkillExistCount = 0,
        bool bIsJobMatchCard = false,
        GuiSortCardWindow.SortKind activeSortKind = GuiSortCardWindow.SortKind.Rare,
        int iRevivalCompTicket = 0
        )
    {
        // Status parts show only for entries that have a sheet and a positive image id, so a
        // question or empty entry (image id -1) keeps every type group hidden. Each bNeed flag
        // pairs one StatusType with its parts. Besides the job seat, caution and role parts, at
        // most one type group can be active.
        bool bEnableStatus = (datasheetCard != null && 0 < imageId);

        bool bNeedEnableLabelNum = bEnableStatus && (statusType == StatusType.Default);
        bool bNeedEnableLabelSeed = bEnableStatus && (statusType == StatusType.Seed);
        bool bNeedEnableLabelEquipment = bEnableStatus && (statusType == StatusType.Ability);
        bool bNeedEnableLabelMaterial = bEnableStatus && (statusType == StatusType.CompositMaterialCard);
        bool bNeedEnableLabelRevival = bEnableStatus && (statusType == StatusType.Revival);
        bool bNeedEnableLabelSell = bEnableStatus && (statusType == StatusType.Sell);

        bool bNeedEnableLabelCrounJob = bEnableJobCard;
        // Caution and link are skipped for material cards and need a job record from the deck
        // slot.
        bool bNeedEnableCaution = bEnableStatus && (deckJobCardCaution != null) && (!GuiCardThumbnailList.IsMaterialCard(datasheetCard));

        bool bNeedAwake = bEnableStatus && (statusType == StatusType.Awake);

        // The role icon is limited to the two menu modes listed. Anywhere else it stays hidden
        // even when IsEnableRole is set.
        bool bNeedRoleIcon = (datasheetJobCard != null) && IsEnableRole;
        if (bNeedRoleIcon)
        {
            switch (GuiManager.Instance.menuMode)
            {
            case GuiManager.MenuMode.End_HomeMenu:
            case GuiManager.MenuMode.CardDeckParty:
                break;
            default:
                bNeedRoleIcon = false;
                break;
            }
        }

        Util.SetActive(GetStatusObj(StatusObj.Label_Num), bNeedEnableLabelNum);

        // The loop runs Seed3 - Seed1 + 1 = 3 times and covers the three seed parts. It indexes
        // m_StatusObjArray directly, so CreateStatus must have run before this overload is called.
        for (int i=0; i<(int)StatusObj.Seed3 - (int)StatusObj.Seed1 + 1; i++)
            Util.SetActive(m_StatusObjArray[(int)StatusObj.Seed1 + i], bNeedEnableLabelSeed);

        Util.SetActive(GetStatusObj(StatusObj.AbilityLevel), bNeedEnableLabelEquipment);
        Util.SetActive(GetStatusObj(StatusObj.UseElement), bNeedEnableLabelEquipment);
        Util.SetActive(GetStatusObj(StatusObj.RangeIcon1), bNeedEnableLabelEquipment);
        Util.SetActive(GetStatusObj(StatusObj.RangeIcon2), bNeedEnableLabelEquipment);
        Util.SetActive(GetStatusObj(StatusObj.EXP), bNeedEnableLabelMaterial);
        Util.SetActive(GetStatusObj(StatusObj.Composition1), bNeedEnableLabelMaterial);
        Util.SetActive(GetStatusObj(StatusObj.Composition2), bNeedEnableLabelMaterial);
        Util.SetActive(GetStatusObj(StatusObj.AutoAbilityPlus), bNeedEnableLabelMaterial);
        // The Revival part is shared by three views: revival shows the revival cost, sell shows
        // the ticket count, and material shows its revival success count.
        Util.SetActive(GetStatusObj(StatusObj.Revival), bNeedEnableLabelRevival || bNeedEnableLabelSell || bNeedEnableLabelMaterial);
        Util.SetActive(GetStatusObj(StatusObj.Gil), bNeedEnableLabelSell);
        Util.SetActive(GetStatusObj(StatusObj.JobSeat), bNeedEnableLabelCrounJob);
        Util.SetActive(GetStatusObj(StatusObj.Link), bNeedEnableCaution);
        Util.SetActive(GetStatusObj(StatusObj.Caution), bNeedEnableCaution);
        Util.SetActive(GetStatusObj(StatusObj.Expand), bNeedAwake);
        Util.SetActive(GetStatusObj(StatusObj.Awake), bNeedAwake);
        // The Card, Lock and Gil2 parts are never shown from here. The IsAutoSale property is what
        // turns Gil2 on.
        Util.SetActive(GetStatusObj(StatusObj.Card), false);
        Util.SetActive(GetStatusObj(StatusObj.Lock), false);
        Util.SetActive(GetStatusObj(StatusObj.Gil2), false);
        Util.SetActive(GetStatusObj(StatusObj.Roll), bNeedRoleIcon);

        // The role icon sprite is set only inside this job card block, and the job seat label is
        // filled here too.
        if (bEnableJobCard)
        {
            if (bNeedEnableLabelCrounJob)
            {
                // The job seat label shows the sheet count as "x N" and hides its widget when the
                // count is 0.
                Util.SetText(m_LabelCrownedKing, Util.GetGuiText("x" + jobSheetCount.ToString()));
                Util.SetWidgetEnable(
                    GetStatusObj(StatusObj.JobSeat),
                    (0 < jobSheetCount)
                    );
            }

            if (bNeedRoleIcon)
            {
                SetRoleIcon(datasheetJobCard);
            }
        }

        // Link shows the job match result passed in by the caller. Caution is raised when the deck
        // slot's job record cannot use this card.
        if (bNeedEnableCaution)
        {
            bool bit
            = bIsJobMatchCard;

            IsLink = bit;
            IsCaution
            = (Db.DbManager.JobCardInfo.isUseCard(deckJobCardCaution, datasheetCard))
            ? false
            : true;
        }

        switch (statusType)
        {
        case StatusType.Default:
            {
                if (bNeedEnableLabelNum)
                {
                    GuiSortCardWindow.SortKind activeKind = activeSortKind;

                    // The Get kind has no label of its own here, so the label falls back to
                    // rarity.
                    switch (activeKind)
                    {
                    case GuiSortCardWindow.SortKind.Get:
                        activeKind = GuiSortCardWindow.SortKind.Rare;
                        break;
                    }

                    long iSortVal
                    = ItemInfo.GetSortValue(
                        activeKind,
                        datasheetCard,
                          decTime,
                          favoriteCard,
                          equipmentCard,
                          level,
                          ability_level,
                          factor,
                          elemBattleAbility,
                          iEquipmentSort
                        );

                    // Seed shows "sort value/seed factor": with a factor of 12 and a sheet seed
                    // factor of 30, the label reads "12/30". Rare uses the rarity string together
                    // with the GetValueSbyte23 flag. Every other kind goes through
                    // SetActiveSortValueLabel.
                    switch (activeKind)
                    {
                    case GuiSortCardWindow.SortKind.Seed:
                        {
                            int iCurrent = Util.GetCardSeedFactor(datasheetCard);
                            SetActiveSortValueLabel(string.Format("{0}/{1}", iSortVal, iCurrent));
                            break;
                        }
                    case GuiSortCardWindow.SortKind.Rare:
                        {
                            SetActiveSortValueLabel(
                               Util.GetRareStr((int)iSortVal, (datasheetCard != null && (int)datasheetCard.GetValueSbyte23() != 0))
                            );
                            break;
                        }
                    default:
                        SetActiveSortValueLabel(activeKind, iSortVal);
                        break;
                    }
                }
                break;
            } // case StatusType.Default
        case StatusType.Ability:
            {
                if (bNeedEnableLabelEquipment)
                {
                    // The ability view shows the level as now and "/max", each colored by
                    // SetLabelLvColor, and hides both for material cards. The cost is shown as "x
                    // N" and hidden at 0. One of the two range icons is chosen by the ability's
                    // target type. Both stay hidden when there is no ability record, since the
                    // type then defaults to NONE.
                    int iCost = Util.GetManaCost(datasheetCard);
                    bool bIsMat = IsMaterialCard(datasheetCard);
                    RecordSheet18.Record e = elemBattleAbility;
                    int max = Util.GetCardAbilityMaxLevel(datasheetCard);
                    int now = ability_level;

                    Util.SetText(m_LabelAblityLevel, Util.GetGuiText(now.ToString()));

                    Util.SetLabelLvColor(
                    m_LabelAblityLevel,
                    now,
                    max
                    );

                    Util.SetText(m_LabelAblityLevelMax, Util.GetGuiText("/" + max.ToString()));

                    Util.SetLabelLvColor(
                    m_LabelAblityLevelMax,
                    now,
                    max
                    );

                    Util.SetEnable(m_LabelAblityLevel, (bIsMat == false));
                    Util.SetEnable(m_LabelAblityLevelMax, (bIsMat == false));
                    Util.SetEnable(m_LabelAblityIcon, (bIsMat == false));

                    Util.SetText(m_LabelUseElement, Util.GetGuiText("x" + iCost.ToString()));
                    Util.SetEnable(m_LabelUseElement, (0 < iCost));

                    Db.Api.CARD_ABILITY_TARGET_TYPE target_type = (Db.Api.CARD_ABILITY_TARGET_TYPE)((e != null) ? e.GetSbyteValue33() : (int)Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_NONE);

                    Util.SetWidgetEnable(
                        GetStatusObj(StatusObj.RangeIcon1),
                        (target_type == Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_RANGE)
                        );

                    Util.SetWidgetEnable(
                        GetStatusObj(StatusObj.RangeIcon2),
                        (target_type == Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_ALL)
                        );
                }
                break;
            } // case StatusType.Ability
        case StatusType.Seed:
            {
                if (bNeedEnableLabelSeed)
                {
                    int max = Util.GetCardSeedFactor(datasheetCard);
                    uint[] BonusStones = bonusStones;

                    uint[] arrayNum;
                    Db.Api.COLOR_STONE_TYPE[] arrayType;
                    // GetSeedStoneInfo returns how many bonus stone entries to show and fills
                    // their amounts and stone types.
                    int iArrayNum = Util.GetSeedStoneInfo(datasheetCard, BonusStones, out arrayNum, out arrayType);

                    int iCurrent = factor;

                    // The loop writes iArrayNum slots into arrays of MAX_SEED = 3 entries.
                    for (int i=0; i<iArrayNum; i++)
                    {
                        Constants.ColorStoneKind eKind = (Constants.ColorStoneKind)arrayType[i];

                        Color cStoneEffect = Util.GetStoneFontColor(eKind);

                        Util.SetSprite(m_SeedSpriteArray[i], Util.GetStoneIcon(eKind));
                        Util.SetText(m_SeedLabelArray[i], Util.GetGuiText("+" + arrayNum[i].ToString()));
                        Util.SetLabelEffectColor(m_SeedLabelArray[i], cStoneEffect);
                    }

                    // Seed1 shows with at least one stone, Seed2 with at least two, and Seed3
                    // whenever there is any stone.
                    Util.SetWidgetEnable(
                        GetStatusObj(StatusObj.Seed1),
                        (1 <= iArrayNum)
                        );

                    Util.SetWidgetEnable(
                        GetStatusObj(StatusObj.Seed2),
                        (2 <= iArrayNum)
                        );

                    Util.SetWidgetEnable(
                        GetStatusObj(StatusObj.Seed3),
                        (iArrayNum != 0)
                        );

                    // The third slot is then always set to the seed icon with the current value
                    // and "/max", replacing what the loop wrote there. Example: factor 12 with max
                    // 30 shows "12" and "/30", each colored by comparing 12 with 30.
                    Util.SetSprite(m_SeedSpriteArray[2], Util.GetSeedIcon());
                    Util.SetText(m_SeedLabelMax, Util.GetGuiText(iCurrent.ToString()));

                    Util.SetLabelLvColor(
                    m_SeedLabelMax,
                    iCurrent,
                    max
                    );

                    Util.SetText(m_SeedLabelArray[2], Util.GetGuiText("/" + max.ToString()));

                    Util.SetLabelLvColor(
                    m_SeedLabelArray[2],
                    iCurrent,
                    max
                    );
                }
                break;
            } // case StatusType.Seed
        case StatusType.CompositMaterialCard:
            {
                if (bNeedEnableLabelMaterial)
                {
                    // The material view looks up four success values by local index, and each part
                    // is hidden when its value is 0. The stone and ability values get "%", EXP is
                    // a bare number, and revival is shown as "x N".
                    int iSuccessCountStone = Db.Api.getCompSuccessForStone(local_index);
                    int iSuccessCountAbility = Db.Api.getCompSuccessForAbility(local_index);
                    int iSuccessCountEXP = Db.Api.getCompSuccessForExp(local_index);
                    int iSuccessCountRevival = Db.Api.getCompSuccessForRivival(local_index);

                    Util.SetText(m_LabelComposition[0], Util.GetGuiText(iSuccessCountStone.ToString() + "%"));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Composition1), (0 < iSuccessCountStone));
                    Util.SetText(m_LabelComposition[1], Util.GetGuiText(iSuccessCountAbility.ToString() + "%"));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Composition2), (0 < iSuccessCountAbility));
                    Util.SetText(m_LabelExp, Util.GetGuiText(iSuccessCountEXP.ToString()));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.EXP), (0 < iSuccessCountEXP));
                    Util.SetText(m_LabelRevival, Util.GetGuiText("x" + iSuccessCountRevival.ToString()));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Revival), (0 < iSuccessCountRevival));
                    IsAutoAbilityPlus = bIsWakeAutoAbilityMaterial;
                }
                break;
            } // case StatusType.CompositMaterialCard
        case StatusType.Revival:
            {
                if (bNeedEnableLabelRevival)
                {
                    // With revival composition on, the ticket count from the caller is shown.
                    // Otherwise the sheet's revival price is shown, and the part hides when the
                    // count is 0.
                    int iCount
                    = GuiCardThumbnailList.IsEnableRevivalComposit
                    ? iRevivalCompTicket
                    : GetRevivalPrice(datasheetCard);

                    Util.SetText(m_LabelRevival, Util.GetGuiText("x" + iCount.ToString()));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Revival), (0 < iCount));
                }
                break;
            } // case StatusType.Revival
        case StatusType.Sell:
            {
                if (bNeedEnableLabelSell)
                {
                    SetGilStr(salePrice, saleRevivalTicket);
                }
                break;
            } // case StatusType.Sell
        case StatusType.Awake:
            {
                if (bNeedAwake)
                {
                    Util.SetText(m_LabelExpand, Util.GetGuiText(string.Format("{0}/{1}", iAbilitySkillExistCount, iAbilitySkillCount)));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Expand), (0 < iAbilitySkillCount));
                    Util.SetText(m_LabelAwake, Util.GetGuiText(string.Format("{0}/{1}", iWakeAutoAbilityExistCount, iWakeAutoAbilityCount)));
                    Util.SetWidgetEnable(GetStatusObj(StatusObj.Awake), (0 < iWakeAutoAbilityCount));
                }
                break;
            } // case StatusType.Awake
        }
    } // SetStatus()

    public void SetStatusSimple(
        GuiSortCardWindow.SortKind kind,
        ItemSheet12.ItemRecord card
        )
    {
        // A lighter status for sheet-only entries. A null card hides the status root, which is how
        // SetEquipment and SetStamp clear it. Otherwise only the sort value label is shown.
        Util.SetActive(m_StatusObj, (card != null));

        if (card == null)
            return;

          // The sheet-only GetSortValue returns -1 for kinds it does not handle. The default
          // branch below turns that into an empty label instead of printing "-1".
          long iSortVal = ItemInfo.GetSortValue(
              kind,
              card
            );

          Util.SetActive(GetStatusObj(StatusObj.Label_Num), true);

          switch (kind)
          {
          case GuiSortCardWindow.SortKind.Rare:
              {
              SetActiveSortValueLabel(
                Util.GetRareStr((int)iSortVal, (card != null && (int)card.GetValueSbyte23() != 0))
                );
              break;
              }
          default:
              if (iSortVal != -1)
              {
                SetActiveSortValueLabel(kind, iSortVal);
              }
              else
              {
                SetActiveSortValueLabel(string.Empty);
              }
              break;
          }
    } // SetStatusSimple()

    public void SetActiveSortValueLabel(GuiSortCardWindow.SortKind kind, long iValue)
    {
        // Rare maps to the rarity string without the extra flag, Max to an empty label, and every
        // other kind prints the raw number.
        string str = iValue.ToString();

        switch (kind)
        {
        case GuiSortCardWindow.SortKind.Rare:
            str = Util.GetRareStr((int)iValue, false);
            break;
        case GuiSortCardWindow.SortKind.Max:
            str = string.Empty;
            break;
        }

        SetActiveSortValueLabel(str);
    }

    public void SetActiveSortValueLabel(string str)
    {
        Util.SetText(m_LabelActiveSortValue, Util.GetGuiText(str));
    }

    public void SetLevel(int iLevel, int iMaxLevel = -1)
    {
        // -1 hides both labels. The text and color are still written, with iMaxLevel as the color
        // comparison value.
        Util.SetEnable(m_LabelLv, (iLevel != -1));
        Util.SetEnable(m_LabelLvNum, (iLevel != -1));

        Util.SetText(m_LabelLvNum, Util.GetGuiText(iLevel.ToString()));

        Util.SetLabelLvColor(
            m_LabelLv,
            iLevel,
            iMaxLevel
            );

        Util.SetLabelLvColor(
            m_LabelLvNum,
            iLevel,
            iMaxLevel
            );
    }

    public void SetQuestion(bool bInitFrame = true)
    {
        // Puts back the prefab atlas and the question sprite, assigning each only when it differs,
        // and forces the thumbnail and frame on. OnUpdate passes false so the frame already chosen
        // for the card stays while its image loads.
        m_bIsQuestion = true;

        if (this.Thumbnail.atlas != m_OriginalAtlas)
        {
            this.Thumbnail.atlas = m_OriginalAtlas;
        }

        if (this.Thumbnail.spriteName != GuiCardThumbnailList.SPRITE_NAME_QUESTION)
        {
            this.Thumbnail.spriteName = GuiCardThumbnailList.SPRITE_NAME_QUESTION;
        }

        this.Thumbnail.enabled = true;
        this.Frame.enabled = true;

        if (bInitFrame)
            SetSpriteFrame(null);
    }

    private void _SetTypeSpriteEnable(bool bEnable)
    {
        Util.SetEnable(m_TypeSprite, bEnable);
    }

    private void _SetAttributeEnable(bool bEnable)
    {
        Util.SetEnable(m_AttributeSprite, bEnable);
    }

    public void SetSpriteFrame(Db.DbManager.JobCardInfo jobCard = null, Db.DbManager.CardInfo card = null)
    {
        // Resolves the sheet from the CardInfo. With no arguments it resets to the default frame:
        // class 1, no attribute icon and no type icon.
        SetSpriteFrame(jobCard, (card != null) ? card.getCard() : null);
    }

    public void SetSpriteFrame(Db.DbManager.JobCardInfo jobCard, ItemSheet12.ItemRecord card)
    {
        // The attribute comes from the sheet's GetValueSbyte9 and is -1 without a sheet. The job
        // type prefers the job card's job_type, then the sheet's GetValueSbyte8, and is otherwise
        // -1. The frame class is the sheet's GetValueSbyte6, or 1 without a sheet.
        bool isJobCard = (jobCard != null);
        int iAttribute = (card != null) ? card.GetValueSbyte9() : -1;
        int iJobType = (jobCard != null) ? jobCard.job_type : ((card != null) ? card.GetValueSbyte8() : -1);

        SetSpriteFrame(
            isJobCard,
            iAttribute,
            iJobType,
            (card != null) ? card.GetValueSbyte6() : 1,
            (jobCard != null)? jobCard.classChange : false
            );
    }

    public void SetSpriteFrame(bool bIsJob, int iAttribute, int iJobType, int cardClass, bool bIsJobCardClassChange = false)
    {
        // Job cards use frame class 6, or 7 after a class change, and other cards use cardClass.
        // The attribute icon shows only for non-job cards with an attribute, and job cards also
        // hide the level labels. Without an attribute, the frame color is reset through SetColor.
        SetSpriteFrameClass(bIsJob ? (bIsJobCardClassChange ? 7 : 6) : cardClass);

        _SetAttributeEnable((bIsJob == false) && (iAttribute != -1));
        _SetTypeSpriteEnable(iJobType != -1);

        if (bIsJob)
        {
            // レベル表示を非表示にする
            this.SetLevel(-1);
        }

        if (iAttribute == -1)
        {
            m_Frame.SetColor();
        }
        else
        {
            Db.Api.CARD_ATTRIBUTE_TYPE attribute = (Db.Api.CARD_ATTRIBUTE_TYPE)iAttribute;

            string icon_name = Util.GetCardAttributeIcon(attribute);

            Util.SetAbilityCardFrameColor(m_Frame, attribute);
            Util.SetSprite(m_AttributeSprite, icon_name);
        }

        SetJobIcon(iJobType);
    }

    public void SetJobIcon(int jobType)
    {
        // The type icon is hidden for -1, though the sprite name is still looked up and assigned
        // for that value.
        string strJobIcon
            = Util.GetCardTypeIcon((Db.Api.JOB_TYPE)jobType);

        _SetTypeSpriteEnable(jobType != -1);
        Util.SetSprite(m_TypeSprite, strJobIcon);
    }

    public void SetWeaponRareIcon(int iClass)
    {
        // Reuses the attribute sprite as a rarity icon, shown only when iClass is above 0.
        _SetAttributeEnable(iClass > 0);
        Util.SetSprite(m_AttributeSprite, Util.GetWeaponRareIcon(iClass));
    }

    public void SetSpriteFrameClass(int cardClass)
    {
        Util.SetSprite(m_Frame, Util.GetSpriteFrameName(cardClass));
    }

    public void SetRoleIcon(RecordSheet9.Record datasheetJobCard)
    {
        // Uses only the sprite name that GetSlotInfo gives for the record's slot type, discarding
        // the name and color. A null record leaves the icon unchanged.
        if (datasheetJobCard == null)
            return;

        string strName;
        string strSprite;
        Color cColor;

        Util.GetSlotInfo(
                Db.DbManager.JobCardInfo.getJobSlotType(datasheetJobCard),
                out strName,
                out strSprite,
                out cColor,
                true
            );

        Util.SetSprite(m_SpriteRoll, strSprite);
    }

    public void _UpdateColor()
    {
        // The thumbnail turns gray when it is locked, inactive or selected, and white otherwise,
        // keeping its current alpha. The overflow frame follows IsOver. The method is public so
        // Item.SetItem can apply the final color after clearing SkipUpdateColor.
        if (m_bSkipUpdateColor)
            return;

        Color c = (m_bIsLock || !m_bIsActive || m_bIsSelect) ? Color.gray : Color.white;
        c.a = m_Thumbnail.alpha;
        m_Thumbnail.color = c;

        Util.SetEnable(m_OverFlowCardSprite, m_bIsOver);
    }

    public void SetUpButton(GuiBaseList list, GameObject listener)
    {
        // Registers the button with the list's "__OnClickButtonBaseList" handler, mutes its
        // default sound, and attaches the touch event with the list as press listener. A null list
        // leaves the button unregistered.
        if (list == null)
            return;

        list._SetUpButton(m_ButtonObj, listener, "__OnClickButtonBaseList", string.Empty, CARD_BUTTON_NAME);
        Util.SetUpButtonSE(m_ButtonObj, Constants.SoundEffectKind.None);

        SetUpTouchEvent(list);
    }

    public void SetUpTouchEvent(
        GuiTouchEventComponent.IPressEvent pressListener,
        GuiTouchEventComponent.ITooltipEvent tooltipListener = null
        )
    {
        // Adds the CardTouchEvent component once and reuses it afterwards. A null press listener
        // keeps the existing one, but the tooltip listener is always replaced, so leaving it out
        // clears it.
        if (m_CardTouchEvent == null)
        {
            m_CardTouchEvent = m_ButtonObj.AddComponent<CardTouchEvent>();
        }

        if (pressListener != null)
            m_CardTouchEvent.PressEventListener = pressListener;

        m_CardTouchEvent.TooltipEventListener = tooltipListener;
    }

    public void DestroyTouchEvent()
    {
        // Removing the component lets the next SetUpTouchEvent add a fresh one.
        if (m_CardTouchEvent == null)
            return;

        Object.Destroy(m_CardTouchEvent);
        m_CardTouchEvent = null;
    }

    public void SetDefault()
    {
        // Resets every flag with coloring suspended, restores the default frame, hides the badge,
        // and recolors once at the end. It also clears stamp mode, so SetStamp must set m_bIsStamp
        // after calling this.
        m_bSkipUpdateColor = true;

        this.IsLock = false;
        this.IsOver = false;
        this.IsPointUp = false;
        this.IsEquipment = false;
        this.IsNew = false;
        this.IsCaution = false;
        this.IsLink = false;
        this.IsAutoAbilityPlus = false;
        this.IsFavorite = false;
        this.IsWarehouse = false;
        this.IsAutoSale = false;

        SetSpriteFrame();
        this.SelectBadgeNo = -1;
        m_Thumbnail.enabled = true;

        m_bIsStamp = false;

        m_bSkipUpdateColor = false;
        _UpdateColor();
    }

    public void Clear()
    {
        // After SetDefault, the -1 id hides the thumbnail, frame and attribute icon.
        SetDefault();

        this.ThumbnailId = -1;
    }

    public void OnUpdate()
    {
        // Polls on each update for the atlas of the requested id. Once Util.SetAtlas accepts it,
        // the method stops there. Until then it repeats the load request and shows the question
        // sprite while keeping the current frame.
        int id = m_ThumbnailId;

        if (id == -1)
            return;

        UIAtlas atlas;

        if (m_bIsStamp)
            atlas = GuiManager.Instance.StampManager.GetAtlas(id);
        else
            atlas = GuiManager.Instance.cardManager.GetAtlas(id);

        if (Util.SetAtlas(
            this.Thumbnail,
            atlas
            ))
        {
            return;
        }

        if (m_bIsStamp)
            GuiManager.Instance.StampManager.LoadRequest(id);
        else
            GuiManager.Instance.cardManager.LoadRequest(id);

        SetQuestion(false);
    }
        public void SetEquipment(HashedSheet.HashedRecord data)
        {
        // Shows an equipment record with no level, a thumbnail from its icon string, the default
        // frame, a weapon rarity icon from GetFlag1, and no status. data must not be null, since
        // GetIcon is read from it first.
        SetDefault();

        this.SetLevel(-1);

        string strImageId
            = data.GetIcon();

        int imageId
            = Util.GetImageStringToId(strImageId);

        this.ThumbnailId = imageId;
        SetSpriteFrame();

        SetWeaponRareIcon((data != null) ? data.GetFlag1() : -1);
        SetStatusSimple(GuiSortCardWindow.SortKind.Max, null);
        }


        public void SetStamp(RecordSheetTwo2.SheetRecordTwo data)
        {
            // Stamp images come from the stamp manager. m_bIsStamp is set after SetDefault, which
            // clears it, and before ThumbnailId, so the load request goes to the stamp manager.
            SetDefault();

            this.SetLevel(-1);

            string strImageId = data.GetImageName();

            int imageId = Util.GetImageStringToId(strImageId);

            m_bIsStamp = true;
            this.ThumbnailId = imageId;

            SetSpriteFrame();

            SetStatusSimple(GuiSortCardWindow.SortKind.Max, null);
        }

        /// <summary>
        /// Size of the seed sprite and seed label arrays, one entry per Seed1..Seed3.
        /// </summary>
        public const int MAX_SEED = 3;

        private GameObject m_Obj;
        private UISprite m_Thumbnail;
        private UISprite m_BasePlate;
        private GuiQuadColorSprite m_Frame;
        private UILabel m_LabelLv;
        private UILabel m_LabelLvNum;
        private GameObject m_ButtonObj;
        private UIAtlas m_OriginalAtlas;
        private string m_OriginalSpriteName;

        private bool m_bSkipUpdateColor;
        private bool m_bIsSelect;
        /// <summary>
        /// Cells start active, so _UpdateColor shows them white until SetActiveAll turns them gray.
        /// </summary>
        private bool m_bIsActive = true;
        private bool m_bIsLock;
        private bool m_bIsOver;
        private bool m_bIsQuestion;
        private bool m_bIsFavorite;
        private bool m_bIsWarehouse;

        private UIWidget m_RootSprite;

        /// <summary>
        /// -1 marks an empty cell for ThumbnailId, OnUpdate and GetLongPressButtonObjects.
        /// </summary>
        private int m_ThumbnailId = -1;

        private bool m_bPointUp;
        private GameObject m_PointUpObj;
        public UISprite m_SpritePointUp;
        public TweenAlpha m_PointUpTween;

        public UISprite m_OverFlowCardSprite;

        private bool m_bIsEquipment;
        private GameObject m_EquipmentObj;
        private GameObject m_EquipmentObjGold;
        public UITweener m_TweenEquipmentGold;
        private GameObject m_EquipmentObjSilver;
        public UITweener m_TweenEquipmentSilver;

        private bool m_bIsNew;
        private GameObject m_LabelNewObj;
        public UILabel m_LabelNew;
        public UITweener m_LabelNewTween;

        private GameObject m_AttributeObj;
        private UISprite m_AttributeSprite;
        private GameObject m_TypeObj;
        private UISprite m_TypeSprite;

        private BadgeDisplayItem m_SelectBadge;

        public UISprite m_SpriteRoll;
        private bool m_bIsEnableRole;

        private bool m_bIsStamp;

        public UIDragScrollView m_DragScrollView;

        private CardTouchEvent m_CardTouchEvent;

        private int m_iPartsDepth;

        /// <summary>
        /// ステータス
        /// </summary>
        private GameObject m_StatusObj;
        /// <summary>
        /// Parallel to StatusObj and null until CreateStatus.
        /// </summary>
        private GameObject[] m_StatusObjArray;
        public UILabel m_LabelActiveSortValue;
        private UISprite m_LabelAblityIcon;
        private UILabel m_LabelAblityLevel;
        private UILabel m_LabelAblityLevelMax;
        private UILabel m_LabelUseElement;
        private UILabel[] m_LabelComposition = new UILabel[2];
        private UILabel m_LabelRevival;
        private UILabel m_LabelGil;
        private UILabel m_LabelExp;
        private UILabel m_LabelCrownedKing;
        private UISprite[] m_SeedSpriteArray = new UISprite[MAX_SEED];
        private UILabel[] m_SeedLabelArray = new UILabel[MAX_SEED];
        private UILabel m_SeedLabelMax;

        private bool m_bIsCaution;
        private UISprite m_SpriteCaution;
        public TweenAlpha m_SpriteCautionTween;

        private bool m_bIsLink;
        private UISprite m_SpriteLink;
        public TweenAlpha m_SpriteLinkTween;

        private bool m_bIsAutoAbilityPlus;
        private UISprite m_SpriteAutoAbilityPlus;
        public TweenAlpha m_SpriteAutoAbilityPlusTween;

        private UILabel m_LabelExpand;
        private UILabel m_LabelAwake;

        public UISprite m_SpriteAutoSale;
        public UILabel m_LabelCardCount;
        public UILabel m_LabelLockCount;

        /// <summary>
        /// 表示位置
        /// </summary>
        private int m_iDepthEquip;
        /// <summary>
        /// Depths computed by the constructor and used when the Create methods add their parts
        /// later.
        /// </summary>
        private int m_iDepthLevel;
        private int m_iDepthPointUp;
        private int m_iDepthNew;
        private int m_iDepthSelectBadge;
    }

    /// <summary>
    /// カードリスト情報：ImageId、カード情報（取得カード、データシート、データシートJOB）などを保存
    /// </summary>
    public class ItemInfo : GuiCycleList.ItemInfo
    {
        public ItemInfo()
        {
        }

        public int ImageId
        {
            get { return m_ImageId; }
        }

        public int CardId
        {
            get
            {
                if (m_Card != null)
                {
                    // Parses the number after the first character of the card name, or of the
                    // sheet record key when there is no card. Example: "c0012" gives 12. int.Parse
                    // throws if the rest is not a number.
                    return int.Parse(m_Card.card_name.Remove(0, 1));
                }
                return int.Parse(m_Sheet.GetRecordKey().Remove(0, 1));
            }
        }

        public int SelectNo
        {
            get { return m_SelectNo; }
            set { m_SelectNo = value; }
        }

        public bool Empty
        {
            // An entry counts as empty when its image id is -1, which _Clear, SetDictionaryFree
            // and an unreleased dictionary card all produce.
            get { return (ImageId == -1) ? true : false; }
        }

        public bool IsUpdateGetCard
        {
            // Defaults to true. While set, Card and JobCard read the latest record by local index
            // instead of returning the stored object.
            get { return m_IsUpdateGetCard; }
            set { m_IsUpdateGetCard = value; }
        }

        /// <summary>
        /// ジョブカード取得
        /// </summary>
        public Db.DbManager.JobCardInfo JobCard
        {
            get
            {
                // The re-read keeps the level and flags current after the player edits a card. Set
                // IsUpdateGetCard to false to keep the stored object.
                return (m_IsUpdateGetCard && m_JobCard != null) ? Db.Api.GetJobCardInfoLoaclIndex(m_JobCard.local_index) : m_JobCard;
            }
        }

        /// <summary>
        /// カード情報取得する
        /// IsUpdateGetCardで取得情報を最新にする
        /// </summary>
        public Db.DbManager.CardInfo Card
        {
            get
            {
                // A local index of -1 skips the re-read and returns the stored object.
                return (m_IsUpdateGetCard && m_Card != null && m_Card.local_index != -1) ? Db.Api.GetCardInfoLoaclIndex(m_Card.local_index) : m_Card;
            }
        }

        /// <summary>
        /// カードデータシート取得
        /// </summary>
        public ItemSheet12.ItemRecord Sheet
        {
            get
            {
                // Owned cards take the sheet from the card, and other entries use the stored
                // dictionary sheet.
                if (m_Card != null)
                {
                    return m_Card.getCard();
                }
                else
                {
                    return m_Sheet;
                }
            }
        }

        public RecordSheet9.Record JobSheet
        {
            get
            {
                // Goes through JobCard, so it follows the same re-read rule.
                return (m_JobCard != null) ? JobCard.getJobCard() : null;
            }
        }

        public Constants.CardFrameId GetCardFrameId()
        {
            // Cards map their GetValueSbyte6 value 1 to 6 to a frame id, with 1 and 2 sharing one.
            // Other values keep the Rare1_2 default. Job entries without a sheet use Job, or
            // JobChange when the class change flag is set.
            Constants.CardFrameId eCardFrameId = Constants.CardFrameId.Rare1_2;
            ItemSheet12.ItemRecord card = Sheet;
            RecordSheet9.Record job = JobSheet;

            if (card != null)
            {
                int rare = card.GetValueSbyte6();

                switch (rare)
                {
                case 1:
                case 2:
                    eCardFrameId = Constants.CardFrameId.Rare1_2;
                    break;

                case 3:
                    eCardFrameId = Constants.CardFrameId.Rare3;
                    break;

                case 4:
                    eCardFrameId = Constants.CardFrameId.Rare4;
                    break;

                case 5:
                    eCardFrameId = Constants.CardFrameId.Rare5;
                    break;

                case 6:
                    eCardFrameId = Constants.CardFrameId.Rare6;
                    break;
                }
            }
            else if (job != null)
            {
                Db.DbManager.JobCardInfo temp
                    = Db.Api.GetJobCardInfoDataSheet(job);

                eCardFrameId = (temp.classChange) ? Constants.CardFrameId.JobChange : Constants.CardFrameId.Job;
            }

            return eCardFrameId;
        }

        private void _Clear()
        {
            // Resets the image id and the card references. The select number and the warehouse
            // flag keep their values.
            m_ImageId = -1;
            m_JobCard = null;
            m_Card = null;
            m_Sheet = null;
        }

        public void SetJobCard(Db.DbManager.JobCardInfo card)
        {
            // The image id comes from the job record's name. A null card leaves the entry cleared
            // and empty.
            bool bIsEmpty = (card == null);

            string strImageId = null;
            if (card != null && card.getJobCard() != null)
            {
                strImageId = card.getJobCard().GetName();
            }

            _Clear();

            if (bIsEmpty)
            {
                return;
            }

            m_ImageId = Util.GetImageStringToId(strImageId);
            m_JobCard = card;
        }

        /// <summary>
        /// カードセットと画像ID取得
        /// </summary>
        public void SetCard(Db.DbManager.CardInfo card)
        {
            // A card without a sheet counts as empty. The image id comes from the sheet's
            // GetValueString3.
            bool bIsEmpty = (card == null || card.getCard() == null);

            string strImageId = (bIsEmpty) ? null : card.getCard().GetValueString3();

            _Clear();

            if (bIsEmpty)
            {
                return;
            }

            m_bWarehouse = card.ware_house;

            m_ImageId = Util.GetImageStringToId(strImageId);
            m_Card = card;
        }

        public void SetDictionary(int id, bool bIsCheckCollectionCard = true, bool level_max = false, bool abi_max = false, bool seed_max = false, bool expand_max = false)
        {
            // Fills a collection entry for id through its dictionary name, and m_Card is the Db
            // card built with the requested max flags. The image is -1, shown as a question mark,
            // when collection is checked and the card is not collected, or when it is not
            // released. Because && binds before ||, the release check applies even when
            // bIsCheckCollectionCard is false. m_Sheet is set in every case.
            string name = GetDictionaryIdName(id);

            _Clear();

            m_Card = Db.Api.GetCardInfo(name, level_max, abi_max, seed_max, expand_max);

            if (bIsCheckCollectionCard && (Db.Api.IsCollectionCardFlag(name) == false)
                || m_Card.isReleaseCard() == false
                )
            {
                m_ImageId = -1;
            }
            else
            {
                string strImageId = m_Card.getCard().GetValueString3();
                m_ImageId = Util.GetImageStringToId(strImageId);
            }

            m_Sheet = ItemSheet12.Find(name);
        }

        /// <summary>
        /// リストに残ることはあるが、情報は切る場合に使う
        /// </summary>
        public void SetDictionaryFree()
        {
            _Clear();
        }

        public void SetEquipment(HashedSheet.HashedRecord data)
        {
            _Clear();

            SetEquipmentImage(data);            
        }

        public void SetEquipmentImage(HashedSheet.HashedRecord data)
        {
            // Null data leaves the image id unchanged. SetEquipment has already cleared it to -1.
            if (data == null)
                return;

            string strImageId = data.GetIcon();
            m_ImageId = Util.GetImageStringToId(strImageId);
        }

        public void SetSkillCard()
        {
        }

        public void CreateSortValues()
        {
            // Precomputes one value per sort kind so _SortBy compares by index instead of
            // recalculating. The array is allocated even for entries without a card or sheet. Its
            // values are then never filled and read as 0.
            if (m_SortValues == null)
            {
                m_SortValues = new long[(int)GuiSortCardWindow.SortKind.Max];
            }

            Db.DbManager.CardInfo card = Card;
            ItemSheet12.ItemRecord datasheetCard = Sheet;

            if (card == null || datasheetCard == null)
                return;

            for (int i=0; i<(int)GuiSortCardWindow.SortKind.Max; i++)
            {
                GuiSortCardWindow.SortKind kind = (GuiSortCardWindow.SortKind)i;

                m_SortValues[i]
                = GetSortValue(
                    kind,
                    datasheetCard,
                    card.decTime,
                    card.isFavoriteCard(),
                    card.isEquipmentCard(),
                    card.level,
                    card.ability_level,
                    card.factor,
                    card.getAbility(),
                    card.getEquipmentSort()
                );
            }
        }

        public long GetSortValue(GuiSortCardWindow.SortKind kind)
        {
            // Requires CreateSortValues to have run. Job card lists never call it and also never
            // sort.
            return m_SortValues[(int)kind];
        }

        public static long GetSortValue(GuiSortCardWindow.SortKind kind,
            ItemSheet12.ItemRecord card
            )
        {
            // The sheet-only sort value is -1 for a null sheet and for kinds not listed, Lock
            // included.
            if (card == null)
                return -1;

            switch (kind)
            {
            case GuiSortCardWindow.SortKind.Job:
                {
                    // JOB_TYPE_MOTION and JOB_TYPE_EXPLOSION get 100 added, which places them
                    // after every smaller job value in the ascending job order.
                    long job = card.GetValueSbyte8();
                    switch ((Db.Api.JOB_TYPE)job)
                    {
                    case Db.Api.JOB_TYPE.JOB_TYPE_MOTION:
                    case Db.Api.JOB_TYPE.JOB_TYPE_EXPLOSION:
                        job += 100;
                        break;
                    }

                    return job;
                }
            case GuiSortCardWindow.SortKind.Rare:
                return card.GetValueSbyte6();
            case GuiSortCardWindow.SortKind.No:
                return card.GetValueShort2();
            case GuiSortCardWindow.SortKind.SortIndex:
                return card.GetValueInt2();
            case GuiSortCardWindow.SortKind.ShopIndex:
                // The shop index only counts inside the ability shop and is 0 elsewhere.
                return (long)(GuiManager.Instance.IsAbilityShop ? Db.Api.GetShopSortIndex(card) : 0ul);
            case GuiSortCardWindow.SortKind.AbilityName:
                return card.GetValueInt3();
            case GuiSortCardWindow.SortKind.Morphology:
                return card.GetValueShort3();
            case GuiSortCardWindow.SortKind.AutoSale:
                return Db.Api.IsAutoSaleCardFlag(card.GetRecordKey()) ? 1 : 0;
            case GuiSortCardWindow.SortKind.Attribute:
                // Attribute NONE sorts as 8 and FULL as 7, and other attributes use their enum
                // value. In ascending attribute order, full and none cards therefore come after
                // the plain attributes when those are below 7.
                Db.Api.CARD_ATTRIBUTE_TYPE attr = (Db.Api.CARD_ATTRIBUTE_TYPE)card.GetValueSbyte9();
                switch (attr)
                {
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_NONE:
                    return 8;
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL:
                    return 7;
                default:
                    return (int)attr;
                }
            case GuiSortCardWindow.SortKind.Lock:
                break;
            }

            return -1;
        }

        public static long GetSortValue(
            GuiSortCardWindow.SortKind kind,
            ItemSheet12.ItemRecord card,
            ulong decTime,
            bool favoriteCard,
            bool equipmentCard,
            int level,
            int ability_level,
            ushort factor,
            RecordSheet18.Record elemBattleAbility,
            int iEquipmentSort
            )
        {
            // The full sort value from owned card data. Get, Lock, EquipDeck and Equip come from
            // card state. The sheet-based kinds defer to the overload above. Attack, Break and
            // Critical come from the battle ability display info at the card's ability level. Any
            // other kind gives 0.
            switch (kind)
            {
            case GuiSortCardWindow.SortKind.Get:
                return (long)decTime;
            case GuiSortCardWindow.SortKind.Lock:
                return favoriteCard ? 1 : 0;
            case GuiSortCardWindow.SortKind.EquipDeck:
                return equipmentCard ? 1 : 0;
            case GuiSortCardWindow.SortKind.Equip:
                return iEquipmentSort;

            case GuiSortCardWindow.SortKind.Job:
            case GuiSortCardWindow.SortKind.Attribute:
            case GuiSortCardWindow.SortKind.Rare:
            case GuiSortCardWindow.SortKind.No:
            case GuiSortCardWindow.SortKind.AbilityName:
            case GuiSortCardWindow.SortKind.Morphology:
            case GuiSortCardWindow.SortKind.AutoSale:
            case GuiSortCardWindow.SortKind.SortIndex:
            case GuiSortCardWindow.SortKind.ShopIndex:
                return GetSortValue(kind, card);

            case GuiSortCardWindow.SortKind.Level:
                return level;
            case GuiSortCardWindow.SortKind.AbilityLv:
                return ability_level;
            case GuiSortCardWindow.SortKind.Seed:
                return factor;

            case GuiSortCardWindow.SortKind.Attack:
            case GuiSortCardWindow.SortKind.Break:
            case GuiSortCardWindow.SortKind.Critical:
                {
                    int attack, paralyze, critime;
                    Ixrelin.Battle.Api.GetAbilityDisplayInfo(
                        elemBattleAbility,
                        ability_level,
                        out attack,
                        out paralyze,
                        out critime
                        );

                    switch (kind)
                    {
                    case GuiSortCardWindow.SortKind.Attack:
                        return attack;
                    case GuiSortCardWindow.SortKind.Break:
                        return paralyze;
                    case GuiSortCardWindow.SortKind.Critical:
                        // Critical is compared by its star count, not by the raw value.
                        return Db.Api.GetGuiStarCountForCritical(critime);
                    }
                }
                break;
            }

            return 0;
        }

        /// <summary>
        /// -1 means not selected, and selection numbers start at 1.
        /// </summary>
        private int m_SelectNo = -1;

        /// <summary>
        /// 取得カード
        /// </summary>
        private Ixrelin.Db.DbManager.CardInfo m_Card;

        /// <summary>
        /// データシートのカード
        /// </summary>
        private Ixrelin.DataSheet.ItemSheet12.ItemRecord m_Sheet;

        private long[] m_SortValues;

        private Ixrelin.Db.DbManager.JobCardInfo m_JobCard;

        private int m_ImageId = -1;

        private bool m_IsUpdateGetCard = true;

        private bool m_bWarehouse = false;
    }

    /// <summary>
    /// Deck slot and job card used for the caution icon, the link check and the Warn filter. It is
    /// held in the static s_DeckStatusInfo field, and because it is a struct in a field, Set and
    /// Clear change that field in place.
    /// </summary>
    public struct DeckStatusInfo
    {
        public void Set(int slot, Ixrelin.Db.DbManager.JobCardInfo jobCard)
        {
            m_slot = slot;
            m_jobCard = jobCard;
        }

        public void Clear()
        {
            m_slot = -1;
            m_jobCard = null;
        }

        public int m_slot;
        public Ixrelin.Db.DbManager.JobCardInfo m_jobCard;
    }

    /// <summary>
    /// Grid cell bound to one ItemInfo at a time. It owns the CardDisplayItem and rebuilds every
    /// flag in SetItem each time the cell is bound.
    /// </summary>
    public class Item : GuiCycleList.Item
    {
        public Item(int idx)
            : base()
        {
            this.itemIndex = idx;
        }

        public CardDisplayItem CardDisplayItem
        {
            get
            {
                return m_CardDisplayItem;
            }
        }

        public GuiCardThumbnailList.ItemInfo itemInfo
        {
            get { return (GuiCardThumbnailList.ItemInfo)m_BaseItemInfo; }
        }

        public override void Setup(UnityEngine.GameObject owner, UnityEngine.GameObject go)
        {
            this.Create(owner, go);
        }

        public void Create(UnityEngine.GameObject owner, UnityEngine.GameObject go)
        {
            // The parts are created only when the owning list is a GuiCardThumbnailList. Other
            // lists get only the base widgets and the button, and the cell starts inactive.
            base.Setup(owner, go);

            m_CardDisplayItem = new GuiCardThumbnailList.CardDisplayItem(go);
            m_CardDisplayItem.SetUpButton(m_BaseList, owner);

            GuiCardThumbnailList list = m_BaseList as GuiCardThumbnailList;

            if (list)
            {
                m_CardDisplayItem.CreateStatus();
                m_CardDisplayItem.IsEnableRole = true;
                m_CardDisplayItem.CreateEquipment();
                m_CardDisplayItem.CreateNewMark();
                m_CardDisplayItem.CreateOverFlowCard();
                m_CardDisplayItem.CreatePointUp();
                m_CardDisplayItem.CreateSelectBadge();
            }

            // 最初は非表示にしておきたい
            Util.SetActive(gameObject, false);
        }

        public void Destroy()
        {
            m_CardDisplayItem.Destroy();
        }

        public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo)
        {
            // Coloring is suspended during the update so the many flag setters recolor once at the
            // end. Dictionary and Revival lists use collection rules, and every other kind uses
            // owned cards and deck state.
            GuiCardThumbnailList.ItemInfo info = (GuiCardThumbnailList.ItemInfo)itemInfo;

            int imageId = info.ImageId;

            GuiCardThumbnailList list = m_BaseList as GuiCardThumbnailList;
            base.SetItem(idxList, itemInfo);
            ItemSheet12.ItemRecord sheet = info.Sheet;

            // Assigned first so the image load starts before the flags are set.
            m_CardDisplayItem.ThumbnailId = imageId;
            m_CardDisplayItem.SkipUpdateColor = true;

            // 図鑑・復活
            if (list && list.IsDictionary())
            {
                bool bIsEmpty = (sheet == null);

                // An image id of -1 with a sheet means uncollected or unreleased. The sheet is
                // then ignored for level and frame, and the question mark is shown at the end.
                bool bIsQuestion = (imageId == -1);
                if (bIsQuestion)
                    sheet = null;

                int level = (sheet != null) ? info.Card.level : -1;
                int maxLevel = info.Card != null ? info.Card.getMaxLevel() : -1;

                m_CardDisplayItem.RootSprite.alpha = 1f;
                m_CardDisplayItem.IsSelect = false;
                m_CardDisplayItem.IsPointUp = false;
                m_CardDisplayItem.IsLock = false;
                m_CardDisplayItem.IsOver = false;
                m_CardDisplayItem.IsEquipment = false;
                m_CardDisplayItem.IsEquipmentCurrentDeck = false;
                m_CardDisplayItem.SelectBadgeNo = -1;
                m_CardDisplayItem.IsNew = false;
                m_CardDisplayItem.IsFavorite = false;
                m_CardDisplayItem.IsWarehouse = false;
                m_CardDisplayItem.IsAutoAbilityPlus = false;

                m_CardDisplayItem.SetLevel(level, maxLevel);
                m_CardDisplayItem.SetSpriteFrame(null, sheet);

                m_CardDisplayItem.SetStatus(list, info);

                switch (list.kind)
                {
                case GuiCardThumbnailList.Kind.Revival:
                    if (sheet != null)
                    {
                        // Revival is locked for sheets that cannot be revived. In the ability
                        // shop, new marks come from the shop list and uncollected cards are locked
                        // as well.
                        bool bLock = (Db.DbManager.CardInfo.isEnableRevival(sheet) == false);
                        if (GuiManager.Instance.IsAbilityShop)
                        {
                            Db.Api.AbilityShopCardListInfo info2 = Db.Api.GetAbilityShopCardListInfo();

                            bool bNew = info2.IsNewCardFlag(info.CardId);
                            m_CardDisplayItem.IsNew = bNew;

                            if ((bLock == false) && (Db.Api.IsCollectionCardFlag(sheet.GetRecordKey()) == false))
                            {
                                bLock = true;
                            }
                        }
                        m_CardDisplayItem.IsLock = bLock;
                    }
                    break;
                case GuiCardThumbnailList.Kind.Dictionary:
                    {
                        bool bAutoSale = false;
                        bool bIsAutoSaleValid = false;

                        if (sheet != null)
                        {
                            string intName = sheet.GetRecordKey();
                            bIsAutoSaleValid = Db.Api.IsAutoSaleCardValid(info.Card);
                            // Gil2 shows when the card is flagged for auto sale, or when it is not
                            // valid for auto sale while click toggling is on. The icon is then
                            // icon_gil for valid cards and icon_x otherwise.
                            bAutoSale = Db.Api.IsAutoSaleCardFlag(intName) || ((bIsAutoSaleValid == false) && GuiCardThumbnailList.IsEnableAutoSaleClickToggle);
                        }

                        m_CardDisplayItem.IsAutoSale = bAutoSale;

                        // そのカードがオートセール対象かで
                        // 表示を変える
                        Util.SetSprite(
                            m_CardDisplayItem.m_SpriteAutoSale,
                            bIsAutoSaleValid ? "icon_gil" : "icon_x"
                            );

                        break;
                    }
                }

                // Applied last, since the frame and status calls above may have turned the
                // thumbnail back on.
                if (bIsEmpty)
                {
                    m_CardDisplayItem.ThumbnailId = -1;
                }
                else if (bIsQuestion)
                {
                    m_CardDisplayItem.SetQuestion(true);
                }
            }
            else
            {
                Db.DbManager.JobCardInfo jobCard = info.JobCard;
                Db.DbManager.CardInfo card = info.Card;
                bool bIsEmpty = (card == null) && (jobCard == null);

                // Job cards show level 1 and empty cells -1, which hides the level.
                int level = (card != null) ? card.level : ((jobCard != null) ? 1 : -1);
                int maxLevel = card != null ? card.getMaxLevel() : -1;

                m_CardDisplayItem.SetLevel(level, maxLevel);
                m_CardDisplayItem.SetSpriteFrame(jobCard, card);

                // Without a card list, the flags set by an earlier binding are left as they are.
                if (list == null)
                {
                    return;
                }

                // The first list entry is the reject slot while ShowRemoveCard is on. Its cell is
                // moved away and the reject button takes its place.
                if (list.ShowRemoveCard)
                {
                    bool bIsReject = (idxList == 0);

                    if (bIsReject)
                    {
                        list.SetUpRejectCard(this);
                    }
                }

                // bEquipped checks the list's current deck and bEquippedAny checks any deck. The
                // first drives the gold check, and the second the locks in sell, material and
                // warehouse lists.
                bool bEquipped = (card != null && card.isEquipmentCard(list.CurrentDeck)) || (jobCard != null && jobCard.isEquipmentCard(list.CurrentDeck));
                bool bEquippedAny = (card != null && card.isEquipmentCard()) || (jobCard != null && jobCard.isEquipmentCard());

                // Cards in m_LockCardList start locked, and the kind switches below can add more
                // locks.
                bool bIsLock = (card != null) && list.m_LockCardList.Contains(card);
                bool bPointUp = false;
                // bSelect grays the thumbnail. The ClassChange case reuses it to gray cards that
                // fail a requirement.
                bool bSelect = list.SelectCardList.Contains(info.Card);
                bool bIsFavorite = false;

                float fSelectAlpha = 1.0f;

                if (jobCard != null)
                {
                    switch (list.kind)
                    {
                    case GuiCardThumbnailList.Kind.JobCard:
                        {
                            // 選べるのは現在装備してないものだけ
                            if (bEquipped)
                                bIsLock = true;

                            // The job card being replaced in the deck gets the flashing point-up
                            // frame.
                            if (list.CurrentChangeCardDeckJobCard != null && list.CurrentChangeCardDeckJobCard == jobCard)
                                bPointUp = true;

                            break;
                        }
                    }
                }
                else if (card != null)
                {
                    bIsFavorite = card.isFavoriteCard();

                    // Material cards are locked when the list ignores them, whatever the kind.
                    if (list.IgnoreMaterialCard
                        && card.getCard() != null
                        && GuiCardThumbnailList.IsMaterialCard(card.getCard())
                        )
                    {
                        bIsLock = true;
                    }

                    switch (list.kind)
                    {
                    case GuiCardThumbnailList.Kind.CardDeck:
                        // 装備できるのは、現在装備していない、そのデッキでだけ装備していて他装備していないカード
                        if (bEquipped)
                        {
                            bIsLock = true;
                        }

                        if (list.CurrentChangeCardDeckCard != null && list.CurrentChangeCardDeckCard == card)
                            bPointUp = true;

                        break;
                    case GuiCardThumbnailList.Kind.CardDeckGroup:
                        // 装備できる他装備していないカード
                        if (card.isEquipmentCard(list.CurrentDeck,true))
                        {
                            bIsLock = true;
                        }
                        break;
                    case GuiCardThumbnailList.Kind.CardSell:
                        if (bEquippedAny || bIsFavorite)
                        {
                            bIsLock = true;
                        }
                        break;
                    case GuiCardThumbnailList.Kind.CompositSrc:

                        if (GuiCardThumbnailList.IsEnableRevivalComposit)
                        {
                            if (0 == Db.Api.GetRevivalCompTicket(card, true))
                            {
                                bIsLock = true;
                            }
                        }

                        break;
                    case GuiCardThumbnailList.Kind.CompositMaterial:
                    case GuiCardThumbnailList.Kind.CompositMaterialGroup:

                        // 選べるのは、現在装備しておらず、手持中以下の個数でかつ使用投資可能なもので手持ち以下の個数
                        if (bEquippedAny || bIsFavorite)
                        {
                            bIsLock = true;
                        }

                        // The first card in the lock list gets the flashing frame and is not
                        // grayed.
                        if (0 < list.m_LockCardList.Count
                            && list.m_LockCardList[0] == card)
                        {
                            bPointUp = true;
                            bSelect = false;
                        }

                        break;

                    case GuiCardThumbnailList.Kind.ClassChange:

                        // Cards that cannot class change are half transparent, locked and grayed.
                        // Cards that can are grayed unless the material, seed and level checks all
                        // pass and the cost is within the Gill parameter.
                        bool bIsEnableClassChange = card.IsEnableClassChange();

                        fSelectAlpha = bIsEnableClassChange ? 1f : 0.5f;

                        if (bIsEnableClassChange)
                        {
                            bSelect
                            = !(card.IsClassChangeMaterial()
                            && card.IsClassChangeSeed()
                            && card.IsClassChangeLevel()
                            && (card.GetClassChangeCost() <= Db.Api.GetParameter(Db.DbManager.ParameterType.Gill)));
                        }
                        else
                        {
                            bIsLock = true;
                            bSelect = true;
                        }

                        break;

                    case GuiCardThumbnailList.Kind.CardWarehouse:
                        {
                            // できるのは、現在装備してないカード
                            if (bEquippedAny)
                                bIsLock = true;

                            break;
                        }

                    case GuiCardThumbnailList.Kind.Rental:
                        if (!card.isEnableRentalCard())
                        {
                            bIsLock = true;
                        }
                        break;
                    }
                }

                m_CardDisplayItem.RootSprite.alpha = fSelectAlpha;
                m_CardDisplayItem.IsSelect = bSelect;
                m_CardDisplayItem.IsPointUp = bPointUp;
                m_CardDisplayItem.IsLock = bIsLock;
                m_CardDisplayItem.IsOver = list.IsOverCard(idxList);
                // The equipped checks show only when the list enables them.
                m_CardDisplayItem.IsEquipment = list.ShowEquipCheck && bEquippedAny;
                m_CardDisplayItem.IsEquipmentCurrentDeck = list.ShowEquipCheck && bEquipped;
                m_CardDisplayItem.SelectBadgeNo = info.SelectNo;
                // New comes from the card, or from the job card when there is no card. Empty cells
                // never show it.
                m_CardDisplayItem.IsNew = (bIsEmpty) ? false : (info.Card != null) ? info.Card.new_flag : info.JobCard.new_flag;
                m_CardDisplayItem.IsFavorite = bIsFavorite;
                m_CardDisplayItem.IsWarehouse = false;
                m_CardDisplayItem.IsAutoSale = false;

                m_CardDisplayItem.SetStatus(list, info);
            }

            // The color is applied once, now that all flags are set.
            m_CardDisplayItem.SkipUpdateColor = false;
            m_CardDisplayItem._UpdateColor();
        }

        public override void ClearItem()
        {
            // The base clear runs first, then the cell reset, which also hides its image.
            base.ClearItem();
            m_CardDisplayItem.Clear();
        }

        public override GameObject[] GetLongPressButtonObjects()
        {
            return m_CardDisplayItem.GetLongPressButtonObjects();
        }

        public override void OnUpdate()
        {
            // Hands the tweens of the effects currently shown to GuiManager.SetUpTweenRef on each
            // update. It then records the cards whose frame is inside the panel's visible area, so
            // ClearNewFlag can clear their new marks. Job cards are recorded only while they are
            // still marked new.
            base.OnUpdate();

            m_CardDisplayItem.OnUpdate();

            GuiCardThumbnailList.ItemInfo info = itemInfo;

            if (info == null)
                return;

            if (m_CardDisplayItem.IsEquipment)
            {
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_TweenEquipmentGold
                    );
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_TweenEquipmentSilver
                    );
            }

            if (m_CardDisplayItem.IsPointUp)
            {
                GuiManager.Instance.SetUpTweenRef(m_CardDisplayItem.m_PointUpTween);
            }

            if (m_CardDisplayItem.IsNew)
            {
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_LabelNewTween
                    );
            }

            if (m_CardDisplayItem.IsCaution)
            {
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_SpriteCautionTween
                    );
            }

            // The link and auto ability tweens are handed over for every owned card, whether or
            // not those icons are on.
            if (info.Card != null)
            {
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_SpriteLinkTween
                    );
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_SpriteAutoAbilityPlusTween
                    );
            }
            else if (info.JobCard != null && info.JobCard.new_flag)
            {
                GuiManager.Instance.SetUpTweenRef(
                    m_CardDisplayItem.m_LabelNewTween
                    );
            }

            GuiCardThumbnailList list = m_BaseList as GuiCardThumbnailList;

            if (list != null)
            {
                if (info.Card != null)
                {
                    if (!list.m_VisibleCardList.Contains(info.Card)
                    && list.panel.IsVisible(this.CardDisplayItem.Frame)
                    )
                    {
                        list.m_VisibleCardList.Add(info.Card);
                    }
                }
                else if (info.JobCard != null && info.JobCard.new_flag)
                {
                    if (!list.m_VisibleJobCardList.Contains(info.JobCard)
                    && list.panel.IsVisible(this.CardDisplayItem.Frame)
                    )
                    {
                        list.m_VisibleJobCardList.Add(info.JobCard);
                    }
                }
            }
        }

        CardDisplayItem m_CardDisplayItem;
    }

    /// <summary>
    /// Chooses the data source and the lock rules. Dictionary and Revival read the collection and
    /// JobCard reads the job folder. SkillCard and SkillCardSelect read the card folder sized by
    /// the main folder limit. The other kinds read the card folder, or the warehouse when
    /// IsWareHouse is set.
    /// </summary>
    public enum Kind
    {
        Default,
        Dictionary,
        Revival,
        JobCard,
        SupportCard,
        CardSell,
        CompositSrc,
        CompositMaterial,
        CompositMaterialGroup,
        CardDeck,
        CardDeckGroup,
        Rental,
        ClassChange,
        CardWarehouse,
        SkillCard,
        SkillCardSelect,
        Max
    }

    /// <summary>
    /// Chooses which status group SetStatus shows on every cell. Max and Deck match no type group,
    /// so only the job seat, caution and role parts can show.
    /// </summary>
    public enum StatusType
    {
        Default,
        Ability,
        Seed,
        CompositMaterialCard,
        Revival,
        Sell,
        Awake,
        Max,
        // A deck's own view, which shows no list status (the deck list uses Max for it).
        Deck = Max,
    }

    public const string SPRITE_NAME_QUESTION = "icon_question";

    public static Vector3 CARD_THUMBNAIL_SIZE = new Vector3(180.0f, 180.0f, 0f);

    /// <summary>
    /// Name of the button child inside each cell prefab. The reject button is registered under the
    /// same name.
    /// </summary>
    public static string CARD_BUTTON_NAME = "Sprite_CardFrame";

    /// <summary>
    /// ProcCreate returns once more than this many items were added in one call, so each call adds
    /// at most two.
    /// </summary>
    private const int MAX_ITEM_PER_FRAME = 1;

    private Kind m_Kind;
    public Kind kind
    {
        get { return m_Kind; }
        set
        {
            // Setting the kind also sets m_bJobCard, which _BuildListInfo reads to choose the job
            // card source.
            m_Kind = value;

            switch (m_Kind)
            {
            case Kind.JobCard:
                this.m_bJobCard = true;
                break;
            default:
                this.m_bJobCard = false;
                break;
            }
        }
    }

    /// <summary>
    /// Starts at Max, showing no status, until ProcCreate switches it to Default.
    /// </summary>
    private StatusType m_StatusType = StatusType.Max;
    public StatusType statusType
    {
        get { return m_StatusType; }
        set
        {
            m_StatusType = value;
            // Resets the sort value label alpha on every cell, which needs every cell's status
            // parts to exist.
            _SetActiveSortLabelAlpha(1.0f);
        }
    }

    /// <summary>
    /// Static sort kind lists shared by every instance and refilled by each _Create.
    /// </summary>
    private static List<SortKind> s_IgnoreDictionarySort = new List<SortKind>();
    private static List<SortKind> s_IgnoreCardSort = new List<SortKind>();

    private GameObject m_RejectButtonObj;

    public GameObject RejectButtonObj
    {
        get { return m_RejectButtonObj; }
    }

    public int MaxMoveCardCount
    {
        // How many cards can move into the other folder (warehouse or main), capped at 10.
        // Example: a limit of 100 with 95 cards gives 5, and 80 cards gives min(20, 10) = 10. 105
        // cards gives max(0, -5) = 0.
        get
        {
            int iCount = Db.Api.GetCardFolder(!this.IsWareHouse).Count;
            int iMax = Db.Api.GetCardFolderMaxCount(!this.IsWareHouse);
            int iMoveCount = Mathf.Min(Mathf.Max(0, iMax - iCount), 10);

            return iMoveCount;
        }
    }

    private bool m_bJobCard;

    private bool m_bIgnoreMaterialCard;

    private bool m_bWarehouse;

    /// <summary>
    /// Number of entries that survived filtering in the last _BuildListInfo.
    /// </summary>
    private int m_iVisibleCard;

    /// <summary>
    /// Set by _BuildListInfo when the visible cards exceed the main folder limit. It enables the
    /// overflow fade in _OnUpdate.
    /// </summary>
    private bool m_EnableOverFlowCard;

    public int VisibleCard
    {
        get { return m_iVisibleCard; }
    }

    #region properties

    private Ixrelin.Db.DbManager.JobCardInfo m_CurrentChangeCardDeckJobCard;
    public Ixrelin.Db.DbManager.JobCardInfo CurrentChangeCardDeckJobCard
    {
        get { return m_CurrentChangeCardDeckJobCard; }
        set { m_CurrentChangeCardDeckJobCard = value; }
    }

    private Ixrelin.Db.DbManager.CardInfo m_CurrentChangeCardDeckCard;
    public Ixrelin.Db.DbManager.CardInfo CurrentChangeCardDeckCard
    {
        get { return m_CurrentChangeCardDeckCard; }
        set { m_CurrentChangeCardDeckCard = value; }
    }

    private List<SortKind> m_DefaultSortKindList;
    private List<SortKind> m_SortKindList;
    public List<SortKind> SortKindList
    {
        get { return m_SortKindList; }
        set
        {
            m_SortKindList = value;
        }
    }

    private bool m_bShowRemoveCard = true;
    public bool ShowRemoveCard
    {
        // Toggles the reject button, and an equal value returns early. While true, _BuildListInfo
        // reserves one extra entry at the front for it.
        get
        {
            return m_bShowRemoveCard;
        }
        set
        {
            if (m_bShowRemoveCard == value)
                return;

            Util.SetWidgetEnable(m_RejectButtonObj, value);
            m_bShowRemoveCard = value;
        }
    }
    private bool m_bShowEquipCheck = true;
    public bool ShowEquipCheck
    {
        get
        {
            return m_bShowEquipCheck;
        }
        set
        {
            m_bShowEquipCheck = value;
        }
    }

    public bool IsSelectCompositMaterial
    {
        get
        {
            return ((m_Kind == Kind.CompositMaterial) || (m_Kind == Kind.CompositMaterialGroup));
        }
    }

    public bool IgnoreMaterialCard
    {
        get
        {
            return m_bIgnoreMaterialCard;
        }
        set
        {
            m_bIgnoreMaterialCard = value;
        }
    }

    /// <summary>
    /// 選択中のカード
    /// </summary>
    public List<Ixrelin.Db.DbManager.CardInfo> m_SelectCardList = new List<Ixrelin.Db.DbManager.CardInfo>();
    public List<Ixrelin.Db.DbManager.CardInfo> SelectCardList
    {
        get { return m_SelectCardList; }
    }

    /// <summary>
    /// ロックするカード
    /// </summary>
    public List<Ixrelin.Db.DbManager.CardInfo> m_LockCardList = new List<Ixrelin.Db.DbManager.CardInfo>();

    public List<Db.Api.JOB_TYPE> m_FilterJobList = new List<Db.Api.JOB_TYPE>();
    public List<Db.Api.CARD_ATTRIBUTE_TYPE> m_FilterAttrList = new List<Db.Api.CARD_ATTRIBUTE_TYPE>();
    public List<GuiSortCardWindow.OtherFilterKind> m_FilterOtherList = new List<GuiSortCardWindow.OtherFilterKind>();

    /// <summary>
    /// When set, Revival lists keep ability and seed at maximum, and the revival price is looked up
    /// with the card's sheet.
    /// </summary>
    private static bool s_bIsBoostRevival = false;
    public static bool IsBoostRevival
    {
        get { return s_bIsBoostRevival; }
        set
        {
            s_bIsBoostRevival = value;
        }
    }

    /// <summary>
    /// Lets Dictionary lists show the Gil2 part on cards that are not valid for auto sale.
    /// </summary>
    private static bool s_bIsEnableAutoSaleClickToggle = false;
    public static bool IsEnableAutoSaleClickToggle
    {
        get { return s_bIsEnableAutoSaleClickToggle; }
        set
        {
            s_bIsEnableAutoSaleClickToggle = value;
        }
    }

    /// <summary>
    /// Switches the revival cost display and the CompositSrc locking to revival composition
    /// tickets.
    /// </summary>
    private static bool s_bIsEnableRevivalComposit = false;
    public static bool IsEnableRevivalComposit
    {
        get { return s_bIsEnableRevivalComposit; }
        set
        {
            s_bIsEnableRevivalComposit = value;
        }
    }

    public int CurrentDeck
    {
        get { return m_CurrentDeck; }
        set { m_CurrentDeck = value; }
    }

    public bool IsWareHouse
    {
        get { return m_bWarehouse; }
        set { m_bWarehouse = value; }
    }

    /// <summary>
    /// -1 until a deck screen sets it. SetItem uses it for the equipped checks against the current
    /// deck.
    /// </summary>
    private int m_CurrentDeck = -1;

    public int MaxSelect
    {
        get { return m_MaxSelect; }
        set { m_MaxSelect = value; }
    }

    /// <summary>
    /// By default at most 10 cards can be selected.
    /// </summary>
    private int m_MaxSelect = 10;

    /// <summary>
    /// 表示するカード
    /// </summary>
    public HashSet<Ixrelin.Db.DbManager.CardInfo> m_VisibleCardList = new HashSet<Ixrelin.Db.DbManager.CardInfo>();

    /// <summary>
    /// 表示するジョブカード
    /// </summary>
    public HashSet<Ixrelin.Db.DbManager.JobCardInfo> m_VisibleJobCardList = new HashSet<Ixrelin.Db.DbManager.JobCardInfo>();

    /// <summary>
    /// Sort order read by the static _SortBy: the list's own kinds first, then the default kinds as
    /// tie breakers.
    /// </summary>
    private static List<SortKind> s_SortKindList = new List<SortKind>();

    /// <summary>
    /// Tells _SortBy to treat entries without a sheet as empty in dictionary mode, and entries
    /// without a card as empty otherwise.
    /// </summary>
    private static bool s_Dictionary = false;

    /// <summary>
    /// Shared by every list. _Create clears it, and deck screens fill it before building a list.
    /// </summary>
    public static DeckStatusInfo s_DeckStatusInfo
        = new DeckStatusInfo();

    public GuiCardThumbnailList()
            : base()
    {
    }
#endregion

    public System.Collections.IEnumerator _Create(GameObject itemPrefab)
    {
        // Coroutine form of Create. It prepares sort kinds, widens the grid in landscape, creates
        // the base list and the reject button, then adds cells through ProcCreate, yielding
        // whenever the init timer says a step is used up.
        m_DefaultSortKindList = new List<SortKind>();
        _AddDefaultSortKind(m_DefaultSortKindList);

        // カードリストで表示しないソートボタン情報
        GuiSortCardWindow.SortKind[] ignoreArray = new GuiSortCardWindow.SortKind[]
        {
            SortKind.Lock,
            SortKind.Get,
            SortKind.EquipDeck,
            SortKind.Equip
        };

        // Dictionary lists hide the Lock, Get, EquipDeck and Equip sort buttons, and card lists
        // hide AutoSale.
        s_IgnoreDictionarySort.Clear();
        s_IgnoreDictionarySort.AddRange(ignoreArray);

        s_IgnoreCardSort.Clear();
        s_IgnoreCardSort.Add(SortKind.AutoSale);

        _SetUpComponents();

        int iMaxCol = 5;
        int iAddColCount = 5;
        float fAddWidth = iAddColCount * cellWidth;

        if (GuiManager.Instance.IsLandScape)
        {
            // Landscape adds five columns. The clip width grows by five cell widths, and the
            // scroll bar moves right and the grid moves left by half of that, keeping the grid
            // centered. Example: a cellWidth of 180 adds 900 to the width and moves each by 450.
            iMaxCol += iAddColCount;

            UIPanel panel = m_ScrollView.panel;

            Vector4 vAreaClip = panel.baseClipRegion;

            vAreaClip.z += fAddWidth;

            panel.baseClipRegion = vAreaClip;

            Vector3 vPos;
            vPos = m_ScrollView.verticalScrollBar.transform.localPosition;
            vPos.x += (fAddWidth / 2);
            m_ScrollView.verticalScrollBar.transform.localPosition = vPos;
            m_fScrollBarX = vPos.x;

            vPos = m_Grid.transform.localPosition;
            vPos.x -= (fAddWidth / 2);
            m_Grid.transform.localPosition = vPos;
            m_fGridPosX = vPos.x;
        }

        this.m_MaxCol = iMaxCol;
        base.Create(itemPrefab);

        // The reject button is parented to the grid, sorted just above the items, and hidden at
        // start.
        m_RejectButtonObj
        = Api.Instantiate(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardListRejectButton.ToString()));

        Util.SetText(
            Util.GetComponent<UILabel>(m_RejectButtonObj, "Label_reject", false),
            Util.GetGuiText("$card_info_35")
            );

        _SetUpButton(m_RejectButtonObj, gameObject, CLICK_BUTTON_FUNC, string.Empty, CARD_BUTTON_NAME);

        Effect.Util.SetParent(m_RejectButtonObj, m_Grid.gameObject);
        Api.SetupSort(m_RejectButtonObj, m_ItemDepth + 1);

        this.ShowRemoveCard = false;

        Util.RemoveShowHideTweenAlpha(m_RejectButtonObj);

        // Clears the shared deck slot so a new list starts with no caution.
        GuiCardThumbnailList.s_DeckStatusInfo.Clear();

        // Repositioning is skipped until ProcCreate has built every cell.
        m_bSkipReposition = true;
        m_Panel.widgetsAreStatic = false;
        m_CenterOnChild.enabled = false;

        m_bCreateList = false;

        OnChangeSlideSide(GuiManager.Instance.IsMainMenuLeft);

        AddVerticalScrollBarCollision(50);

        // Loops until every cell exists, with ProcCreate adding at most two per call.
        while (!ProcCreate())
        {
            if (Util.s_InitTimer.IsStep("GuiCardThumbnailList.ProcCreate"))
            {
                yield return null;
                Util.s_InitTimer.Start();
            }
        }
    }

    public override void Create(GameObject itemPrefab)
    {
        // Runs the coroutine to completion without giving control back to the frame loop.
        System.Collections.IEnumerator enumerator = _Create(itemPrefab);
        while (enumerator.MoveNext()) ;
    }

    protected override void _OnDestroy()
    {

    }

    protected override int _ScreenOutCount
    {
        get
        {
            return 1;
        }
    }

    public bool ProcCreate()
    {
        // Adds missing cells up to rows times columns in the scroll direction. It returns false
        // once the per-call limit is passed, so the caller can resume. Example: 4 screen rows of 5
        // columns need 20 cells, added two per call. On completion it turns on repositioning,
        // updates, resets the scroll and switches to the Default status type.
        if (m_bCreateList)
        {
            return true;
        }

        int iMaxRow = m_VerticalScroll ? this.m_MaxRowScreen : m_MaxRow;
        int iMaxCol = m_VerticalScroll ? m_MaxCol : m_MaxColScreen;

        // リスト初期化
        int iTotalCount = 0;
        int iCount = 0;

        iTotalCount = iMaxRow * iMaxCol;

        for (int i = m_ItemList.Count; i < iTotalCount; i++)
        {
            Item item = new Item(i);
            AddItem(item);

            iCount++;

            // iCount > 1 becomes true after the second item of the call.
            if (MAX_ITEM_PER_FRAME < iCount)
            {
                return false;
            }
        }

        this.m_bSkipReposition = false;
        m_bCreateList = true;

        _OnUpdate();
        _AfterModify();

        m_ScrollView.ResetPosition();
        this.statusType = StatusType.Default;

        return true;
    }

    /// <summary>
    /// 図鑑かどうか
    /// </summary>
    public bool IsDictionary()
    {
        // Revival lists count as dictionary lists for data source, sorting and SetItem.
        return ((m_Kind == Kind.Dictionary) || (m_Kind == Kind.Revival));
    }

    public bool IsSkillCard()
    {
        return ((m_Kind == Kind.SkillCard) || (m_Kind == Kind.SkillCardSelect));
    }

    /// <summary>
    /// マジックオーバーの数以上あるかどうかチェック
    /// </summary>
    public bool IsOverCard(int idxList)
    {
        // Only card folder lists can be over. When the main folder holds more cards than its
        // limit, every index from the limit onward is marked. Example: a limit of 300 with 305
        // cards marks indices 300 and up.
        switch (m_Kind)
        {
        case Kind.Dictionary:
        case Kind.Revival:
        case Kind.JobCard:
            return false;
        default:
            bool bOver = Db.Api.GetCardFolderMaxCount(false) < Db.Api.GetCardFolderCount(false);
            if (bOver && Db.Api.GetCardFolderMaxCount(false) <= idxList)
            {
                return true;
            }

            break;
        }
        return false;
    }

    /// <summary>
    /// Newクリア（表示したカードを対象）
    /// </summary>
    public void ClearNewFlag()
    {
        // Clears the new flag only on the cards and job cards that Item.OnUpdate recorded as seen,
        // then refreshes the main menu tab badge.
        HashSet<Ixrelin.Db.DbManager.CardInfo>.Enumerator enumerator1 = m_VisibleCardList.GetEnumerator();
        while (enumerator1.MoveNext())
        {
            enumerator1.Current.new_flag = false;
        }

        HashSet<Ixrelin.Db.DbManager.JobCardInfo>.Enumerator enumerator2 = m_VisibleJobCardList.GetEnumerator();
        while(enumerator2.MoveNext())
        {
            enumerator2.Current.new_flag = false;
        }

        GuiManager.Instance.MainMenuUpdateTabBadge();
    }

    protected override GameObject _GetListObjectFromButton(GameObject pressed)
    {
        // A press on the reject button resolves to the cell of the first entry, the reject slot.
        // This needs the pressed object to have a parent.
        GameObject go = base._GetListObjectFromButton(pressed);

        if (go == null && pressed.transform.parent.name.IndexOf(Ixrelin.Gui.GuiManager.ResidentResource.g_CardListRejectButton.ToString()) != -1)
        {
            GuiCycleList.Item item = GetItem(m_ItemInfoList[0]);
            go = item.gameObject;
        }

        return go;
    }

    public void SetUpRejectCard(GuiCardThumbnailList.Item item)
    {
        // Puts the reject button at the grid origin and moves the first cell two screen widths to
        // the right, out of view, so the button takes its place.
        if (!this.ShowRemoveCard)
            return;

        Vector2 vScreen = Util.GetScreenSize();

        m_RejectButtonObj.transform.localPosition = Vector3.zero;
        item.gameObject.transform.localPosition = new Vector3(vScreen.x * 2, 0);
    }

    public static List<SortKind> GetIgnoreDictionarySort()
        {
        return s_IgnoreDictionarySort;
        }

    public static List<SortKind> GetIgnoreCardSort()
        {
        return s_IgnoreCardSort;
        }

    private void _AddDefaultSortKind(List<SortKind> list)
        {
        // Appends the default kinds not yet in list, so kinds already there keep priority and the
        // defaults only break ties. Dictionary lists then drop their ignored kinds. Example:
        // [Level] in a card list becomes [Level, Job, Attribute, SortIndex, Rare, EquipDeck, Lock,
        // Seed, AbilityLv, No].
        SortKind[] array = null;

        if (this.IsDictionary())
            {
            array = new SortKind[]
                {
                    SortKind.ShopIndex,
                    SortKind.No,
                    SortKind.Attribute,
                    SortKind.Rare,
                    SortKind.Job,
                    SortKind.Level,
                    SortKind.Seed,
                    SortKind.AbilityLv
                };
            }
        else
            {
            array = new SortKind[]
                {
                    SortKind.Job,
                    SortKind.Attribute,
                    SortKind.SortIndex,
                    SortKind.Rare,
                    SortKind.EquipDeck,
                    SortKind.Level,
                    SortKind.Lock,
                    SortKind.Seed,
                    SortKind.AbilityLv,
                    SortKind.No
                };
            }

        foreach (SortKind kind in array)
            {
            if (list.Contains(kind) == false)
                {
                list.Add(kind);
                }
            }

        if (this.IsDictionary())
            {
            List<SortKind> removeList = GetIgnoreDictionarySort();

            foreach (SortKind kind in removeList)
                {
                if (list.Contains(kind))
                    {
                    list.Remove(kind);
                    }
                }
            }
        } // _AddDefaultSortKind();

    protected override void _OnStart()
    {
        base._OnStart();

        // The scroll view drags with momentum.
        m_ScrollView.dragEffect = UIScrollView.DragEffect.Momentum;
        }

    protected override void _OnUpdate()
    {
        base._OnUpdate();

        // While overflow is on, the overflow frames follow the GUI display alpha on each update.
        if (m_EnableOverFlowCard && m_EnableOverFlowCard)
            _SetOverFlowCardAlpha(GuiManager.Instance.DisplayAlpha);
    }

    public void _SetActiveSortLabelAlpha(float fAlpha)
    {
        // Needs every cell to have its sort value label from CreateStatus.
        for (int i=0; i<m_ItemList.Count; i++)
            {
            Item item = (Item)m_ItemList[i];

            item.CardDisplayItem.m_LabelActiveSortValue.alpha = fAlpha;
            }
    }

    public void _SetOverFlowCardAlpha(float fAlpha)
    {
        // Only enabled overflow frames take the alpha, and the others keep their value.
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            Item item = (Item)m_ItemList[i];

            if (item.CardDisplayItem.m_OverFlowCardSprite.enabled == true)
            {
                item.CardDisplayItem.m_OverFlowCardSprite.alpha = fAlpha;
            }
        }
    }

    public void SetActiveAll(bool bIsActive)
        {
        // Active set to false grays every cell. _UpdateSelect uses this once the selection limit
        // is reached.
        for (int i=0; i<m_ItemList.Count; i++)
            {
            Item item = (Item)m_ItemList[i];

            item.CardDisplayItem.Active = bIsActive;
            }
        }

    /// <summary>
    /// 絞り込みする
    /// </summary>
    public bool IsFilterCard(Ixrelin.Db.DbManager.CardInfo cardInfo, Ixrelin.DataSheet.ItemSheet12.ItemRecord card)
    {
        // 職業
        if (0 < m_FilterJobList.Count && card != null)
        {
            // Returns true to hide the card. With a non-empty job list, a card whose
            // GetValueSbyte8 matches none of the listed jobs is hidden. A null sheet skips this
            // test.
            bool bit = false;
            foreach (Db.Api.JOB_TYPE type in m_FilterJobList)
            {
                if (card.GetValueSbyte8() == (int)type)
                {
                    bit = true;
                    break;
                }
            }

            if (bit == false)
            {
                return true;
            }
        }

        // 属性
        if (0 < m_FilterAttrList.Count && card != null)
        {
            // The attribute list works the same way on GetValueSbyte9.
            bool bit = false;
            foreach (Db.Api.CARD_ATTRIBUTE_TYPE type in m_FilterAttrList)
            {
                if (card.GetValueSbyte9() == (int)type)
                {
                    bit = true;
                    break;
                }
            }

            if (bit == false)
            {
                return true;
            }
        }

        if (cardInfo != null)
        {
        	// Lock/Warning
            for (int otherKind = 0; otherKind < (int)OtherFilterKind.Max; otherKind++)
            {
                // These filters hide cards that have a property unless that property's filter is
                // chosen. Favorite cards are hidden unless Lock is in m_FilterOtherList, and cards
                // the deck slot's job cannot use are hidden unless Warn is. Example: with the list
                // empty, a favorite card gets bit = false and is hidden, while a non-favorite card
                // keeps bit = true.
                OtherFilterKind kind = (OtherFilterKind)otherKind;

                bool need = m_FilterOtherList.Contains(kind);

                bool bit = true;

                switch (kind)
                    {
                case OtherFilterKind.Lock:
                    if (cardInfo.isFavoriteCard())
                    {
                       bit = need;
                    }
                    break;

                case OtherFilterKind.Warn:
                    // Warn only applies while s_DeckStatusInfo holds a deck slot.
                    if (s_DeckStatusInfo.m_slot >= 0)
                    {
                        RecordSheet9.Record datasheetJob
                        = RecordSheet9.Find(
                        Db.Api.GetEquipment(s_DeckStatusInfo.m_slot, Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));

                        bool uesCard
                        = Ixrelin.Db.DbManager.JobCardInfo.isUseCard(datasheetJob, card);

                        bool caution = !uesCard;

                        if (caution)
                        {
                            bit = need;
                        }
                    }
                    break;

                    }

                if (bit == false)
        {
                    return true;
        }
        }
    }

        return false;
}

    protected override void _BuildListInfo()
    {
        // Fills m_ItemInfoList with one entry per slot, then sorts and reorders it. Skill card and
        // plain lists read the card folder, dictionary lists read the collection, and job lists
        // read the job folder. Job lists also skip sorting.
        int iCount = 0;
        int iMaxCount = 0;

        List<Ixrelin.Db.DbManager.CardInfo> cardList = Db.Api.GetCardFolder(this.IsWareHouse);
        // ここでカード情報を全部取得しておく
        List<Ixrelin.Db.DbManager.JobCardInfo> jobCardList = Db.Api.GetJobCardFolder();

        bool bUpdateSortKind = true;

        bool IsDataSheetIndex = false;

        if (IsSkillCard())
        {
            // The slot count is the larger of the folder content and its limit, plus one for the
            // reject slot.
            iMaxCount = Mathf.Max(cardList.Count, Db.Api.GetCardFolderMaxCount(false));

            if (m_bShowRemoveCard)
            {
                iMaxCount += 1;
            }
        }
        else if (IsDictionary())
        {
            // iCount holds the commit maximum, and slots beyond it are hidden later.
            iCount = iMaxCount = Db.Api.GetCommitCardMax();
        }
        else if (m_bJobCard)
        {
            iMaxCount = Db.Api.GetTotalJobCardCount();
            bUpdateSortKind = false;
        }
        else
        {
            IsDataSheetIndex = true;
            iMaxCount = Mathf.Max(cardList.Count, Db.Api.GetCardFolderMaxCount(this.IsWareHouse));

            if (m_bShowRemoveCard)
            {
                iMaxCount += 1;
            }
        }

        // Util.GetRoundUp is given a step of 5, the portrait column count, to pad the slot count.
        iMaxCount = Util.GetRoundUp(iMaxCount, 5);

        // 図鑑取得用に保存
        Db.Api.CollectionCard collection = (IsDictionary()) ? new Db.Api.CollectionCard() : null;

        // アビリティショップの場合はフラグを取得しておく
        Db.Api.AbilityShopCardListInfo shopCardListInfo = Db.Api.GetAbilityShopCardListInfo();
        bool IsAbilityShop = GuiManager.Instance.IsAbilityShop;

        int iVisibleCard = 0;

        for (int i = 0; i < iMaxCount; i++)
        {
            ItemInfo info = new ItemInfo();

            // スキルカードで使用
            if (IsSkillCard())
            {
                Db.DbManager.CardInfo card = (i < cardList.Count) ? cardList[i] : null;
                if (card != null)
                    iVisibleCard++;

                info.SetCard(card);
                info.CreateSortValues();
            }
            else if (IsDictionary())
            {
                // Collection numbers start at 1, so slot i reads card i + 1. A non-positive id
                // only logs a warning.
                int cardId = collection.GetCardLocalId(i + 1);

                if (cardId <= 0)
                {
                    Util.ConsoleLogWarning(!MainLoop.IsTTY() ? string.Empty : "card index empty: " + i.ToString());
                }

                bool level_max = true;
                bool abi_max = true;
                bool seed_max = true;
                bool expand_max = true;

                // Revival lists show cards as obtained: level and expansion are not maxed, and
                // ability and seed are maxed only with IsBoostRevival.
                if (this.m_Kind == Kind.Revival)
                {
                    level_max = false;
                    expand_max = false;

                    if (!IsBoostRevival)
                    {
                        abi_max = false;
                        seed_max = false;
                    }
                }

                // Inside the ability shop the collection check is off, so uncollected cards still
                // get their image.
                info.SetDictionary(cardId, (IsAbilityShop) ? false : true, level_max, abi_max, seed_max, expand_max);

                bool isFilter = IsFilterCard(null, info.Sheet);

                // An entry is hidden when filtered, past the commit maximum, or not shown in the
                // shop list. Hidden entries are cleared to empty.
                bool hide = isFilter || (iCount <= i) || (IsAbilityShop && !shopCardListInfo.IsShowCardFlag(cardId));

                if (hide)
                    {
                    info.SetDictionaryFree();
                    }
                else
                    {
                    iVisibleCard++;
                    }

                info.CreateSortValues();
            }
            else if (m_bJobCard)
            {
                Ixrelin.Db.DbManager.JobCardInfo card = (i < jobCardList.Count) ? jobCardList[i] : null;
                if (card != null)
                    iVisibleCard++;

                info.SetJobCard(card);
            }
            else
            {
                Db.DbManager.CardInfo card = (i < cardList.Count) ? cardList[i] : null;

                // Filtered cards become empty entries instead of being removed, which keeps the
                // slot count.
                bool bFilter = IsFilterCard(card, (card != null) ? card.getCard() : null);

                if (bFilter)
                    card = null;

                if (card != null)
                    iVisibleCard++;

                info.SetCard(card);
                info.CreateSortValues();
            }

            m_ItemInfoList.Add(info);
        }

        m_iVisibleCard = iVisibleCard;

        // Overflow fading applies only to the plain card list, measured against the main folder
        // limit.
        if (IsDataSheetIndex)
        {
            m_EnableOverFlowCard = Db.Api.GetCardFolderMaxCount(false) < iVisibleCard;
        }
        else
        {
            m_EnableOverFlowCard = false;
        }

        // Resets the overflow frames to invisible before the new data is bound.
        _SetOverFlowCardAlpha(0);

        if (bUpdateSortKind)
        {
            // The comparer is static, so the dictionary mode and sort kinds are copied into static
            // fields just before sorting.
            s_Dictionary = this.IsDictionary();

            s_SortKindList.Clear();

            if (m_SortKindList != null)
            {
                // 変化されるのでコピーする
                s_SortKindList.AddRange(m_SortKindList.ToArray());
            }

            _AddDefaultSortKind(s_SortKindList);

            m_ItemInfoList.Sort(_SortBy);
        }

        switch (m_Kind)
        {
        case Kind.CardDeck:
        case Kind.CardDeckGroup:
            if (!m_bJobCard)
            {
                int[] cardArray = Util.GetCardDeckLocalIndexArray(GuiCardDeckList.GetCurrentDeck());

                // Deck entries 1..4 are handled from 4 down to 1, each moved to the front, so they
                // end in deck order 1, 2, 3, 4 ahead of the sorted rest. Slots holding 65535 and
                // cards without a list entry are skipped.
                for (int i = 3; 0 <= i; i--)
                {
                    int cardLocalId = cardArray[i + 1];
                    if (cardLocalId == 65535)
                    {
                        continue;
                    }

                    Ixrelin.Db.DbManager.CardInfo info = Db.Api.GetCardInfoLoaclIndex(cardLocalId);
                    ItemInfo info2 = GetItemInfo(info);
                    if (info2 == null)
                    {
                        continue;
                    }

                    m_ItemInfoList.Remove(info2);
                    m_ItemInfoList.Insert(0, info2);
                }
            }
            break;
        }

        // 削除ボタン用のアイテム追加
        if (this.m_bShowRemoveCard)
        {
            // The last entry is emptied and moved to index 0 to act as the reject slot, ahead of
            // the deck cards as well.
            int iAdd = m_ItemInfoList.Count - 1;
            ItemInfo info = (ItemInfo)m_ItemInfoList[iAdd];
            info.SetCard(null);
            m_ItemInfoList.RemoveAt(iAdd);
            m_ItemInfoList.Insert(0, info);
        }
    }

    /// <summary>
    /// スクロールバーが初期状態以外で変更したとき
    /// </summary>
    protected override void _OnChangeScrollBar()
    {
        // Re-applies the selection limit after the scroll bar changes.
        _UpdateSelect();
    }

    /// <summary>
    /// カードがクリックされたとき
    /// </summary>
    public void OnCardClickSelect(Item item, bool bIsEquipCheck = true)
    {
        // Toggles selection of the clicked card, and empty cells do nothing. Locked cells, and
        // equipped cells when bIsEquipCheck is set, play an error sound, as does selecting past
        // MaxSelect. A new selection gets the number count + 1, so with two selected it gets 3.
        // Deselecting renumbers the rest and hides this badge.
        if (item.CardDisplayItem.ThumbnailId == -1)
        {
            return;
        }

        if (item.CardDisplayItem.IsLock || (bIsEquipCheck && item.CardDisplayItem.IsEquipment))
        {
            Api.PlaySE(Constants.SoundEffectKind.system_se_error_01);
            return;
        }

        ItemInfo info = item.itemInfo;

        bool bSelect = (m_SelectCardList.Contains(info.Card) == false);
        int iSelectNo = -1;

        if (MaxSelect <= m_SelectCardList.Count && bSelect)
        {
            Api.PlaySE(Constants.SoundEffectKind.system_se_error_01);
            return;
        }

        if (bSelect)
        {
            iSelectNo = m_SelectCardList.Count;
            iSelectNo += 1;
            m_SelectCardList.Add(info.Card);
        }
        else
        {
            m_SelectCardList.Remove(info.Card);
            _UpdateSelectBadge();
        }

        item.CardDisplayItem.IsSelect = bSelect;
        info.SelectNo = iSelectNo;
        item.CardDisplayItem.SelectBadgeNo = iSelectNo;

        _UpdateSelect();

        Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
    }

    /// <summary>
    /// カードの選択をクリアする
    /// </summary>
    public void ClearCardSelect()
    {
        // Resets the numbers and badges of cells showing selected cards, clears the list, and
        // re-enables every cell.
        foreach (Db.DbManager.CardInfo card in m_SelectCardList)
        {
            ItemInfo info = GetItemInfo(card);

            if (info == null)
                continue;

            info.SelectNo = -1;

            Item item = (Item)GetItem(info);

            if (item == null)
                continue;

            item.CardDisplayItem.SelectBadgeNo = -1;
            item.CardDisplayItem.IsSelect = false;
        }

        m_SelectCardList.Clear();

        _UpdateSelect();
    }
    /// <summary>
    /// 選択しているカードを削除する
    /// </summary>
    public void RemoveSelectCard(Ixrelin.Db.DbManager.CardInfo card)
    {
        // Rebinds the card's cell with SelectNo -1, then removes the card from the selection,
        // renumbers the remaining badges and re-applies the limit.
        if (!m_SelectCardList.Contains(card))
            return;

        ItemInfo info = GetItemInfo(card);
        if (info != null)
        {
            Item item = (Item)GetItem(info);

            info.SelectNo = -1;

            if (item != null)
            {
                SetItem(item.Index, item, info);
            }
        }

        m_SelectCardList.Remove(card);
        _UpdateSelectBadge();
        _UpdateSelect();
    }

    /// <summary>
    /// セレクトバッジを再処理する
    /// </summary>
    private void _UpdateSelectBadge()
    {
        // Numbers the selected cards 1, 2, 3 and so on in selection order. A card with no list
        // entry still uses up a number, so the cards after it keep their positions.
        int iCount = 0;

        foreach (Db.DbManager.CardInfo card in m_SelectCardList)
        {
            ItemInfo info = GetItemInfo(card);

            if (info == null)
            {
                iCount++;
                continue;
            }

            Item item = (Item)GetItem(info);

            info.SelectNo = iCount + 1;

            if (item != null)
            {
                item.CardDisplayItem.SelectBadgeNo
                = info.SelectNo;
            }

            iCount++;
        }
    }

    /// <summary>
    /// カード情報からリストの情報を取得する
    /// </summary>
    public ItemInfo GetItemInfo(Ixrelin.Db.DbManager.CardInfo card)
    {
        // Linear search comparing each entry's Card with card. A null card returns null at once.
        if (card == null)
            return null;

        for (int i = 0; i < m_ItemInfoList.Count; i++)
        {
            ItemInfo info = (ItemInfo)m_ItemInfoList[i];

            if (info.Card == card)
                return info;
        }

        return null;
    }

    public void _OnFinishEditSort()
    {
        _UpdateSelectBadge();
        _UpdateSelect();
    }

    /// <summary>
    /// 選択終了チェック
    /// </summary>
    public void _UpdateSelect()
    {
        // Grays every cell when the selection reaches MaxSelect, and brings them back otherwise.
        SetActiveAll(MaxSelect <= m_SelectCardList.Count ? false : true);
    }

    /// <summary>
    /// 辞書格納名
    /// </summary>
    public static string GetDictionaryIdName(int id)
    {
        // Builds "c" plus at least four digits: 12 gives "c0012" and 12345 gives "c12345".
        return ("c" + id.ToString("D4"));
    }

    /// <summary>
    /// IDを番号に
    /// </summary>
    public static int GetDictionaryIdName(string strId)
    {
        // Inverse of the overload above: it drops the first character and parses the rest, so
        // "c0012" gives 12. Null or empty input gives -1.
        if (string.IsNullOrEmpty(strId))
            return -1;

        int id = int.Parse(strId.Substring(1));

        return id;
    }

    /// <summary>
    /// 素材カードかどうか
    /// </summary>
    public static bool IsMaterialCard(Ixrelin.DataSheet.ItemSheet12.ItemRecord card)
    {
        return IsJobType(card, Db.Api.JOB_TYPE.JOB_TYPE_MATERIAL);
    }

    /// <summary>
    /// 指定したジョブタイプかどうか
    /// </summary>
    public static bool IsJobType(Ixrelin.DataSheet.ItemSheet12.ItemRecord card, Db.Api.JOB_TYPE type)
    {
        // A null sheet is never of any job type, so it is never a material card.
        if (card == null)
            return false;

        return card.GetValueSbyte8() == (int)type;
    }

    /// <summary>
    /// 復活代の取得
    /// </summary>
    public static int GetRevivalPrice(Ixrelin.DataSheet.ItemSheet12.ItemRecord card)
    {
        // Returns 0 for a null or non-revivable card. Otherwise it returns the price list entry at
        // GetValueSbyte6 minus 1, passing the card only when IsBoostRevival is set.
        if (card == null)
            return 0;

        // 真面目に計算
        int iCost = (Db.DbManager.CardInfo.isEnableRevival(card)) ? Db.Api.GetRevivalPriceList(card.GetValueSbyte6() - 1, (IsBoostRevival) ? card : null) : 0;

        return iCost;
    }

    public SortKind GetActiveSortKind(bool bIsButton = false)
    {
        // Reads the static sort list built by the last _BuildListInfo.
        if (bIsButton)
        {
            return GetActiveSortKind(s_SortKindList, bIsButton);
        }

        return GetActiveSortKind(s_SortKindList);
    }

    public static SortKind GetActiveSortKind(List<SortKind> list, bool bIsButton = false)
    {
        // Finds the kind whose value the label shows by walking the list in order. EquipDeck,
        // SortIndex and ShopIndex are skipped. Job, Attribute, Lock, Level, Equip, AbilityName,
        // Morphology and AutoSale end the search: they return themselves for buttons, and
        // otherwise Rare, or No for AutoSale. Any other kind is returned as it is. Example:
        // [EquipDeck, Seed] gives Seed and [Level, Seed] gives Rare, and a null or empty list
        // gives Rare.
        if (list != null)
        {
            foreach (SortKind kind in list)
            {
                switch (kind)
                {
                case GuiSortCardWindow.SortKind.Job:
                case GuiSortCardWindow.SortKind.Attribute:
                case GuiSortCardWindow.SortKind.Lock:
                case GuiSortCardWindow.SortKind.Level:
                case GuiSortCardWindow.SortKind.Equip:
                case GuiSortCardWindow.SortKind.AbilityName:
                case GuiSortCardWindow.SortKind.Morphology:
                case GuiSortCardWindow.SortKind.AutoSale:
                    if (bIsButton)
                        return kind;

                    switch (kind)
                    {
                    case SortKind.AutoSale:
                        return SortKind.No;
                    }
                    return SortKind.Rare;
                case GuiSortCardWindow.SortKind.EquipDeck:
                case GuiSortCardWindow.SortKind.SortIndex:
                case GuiSortCardWindow.SortKind.ShopIndex:
                    // skip
                    break;
                default:
                    return kind;
                }
            }
        }

        return SortKind.Rare;
    }

    public static int _SortBy(GuiCycleList.ItemInfo left, GuiCycleList.ItemInfo right)
    {
        // Static comparer for List.Sort that reads s_Dictionary and s_SortKindList. Empty entries
        // go last. Kinds are compared in list order and the first difference decides. No,
        // AbilityName, Morphology, SortIndex, Job and Attribute ascend, and all other kinds
        // descend. Example: Rare 5 against 3 returns -1, so the rarer card comes first, while No 5
        // against 3 returns 1.
        ItemInfo leftCard = left as ItemInfo;
        ItemInfo rightCard = right as ItemInfo;

        Db.DbManager.CardInfo leftDate = leftCard.Card;
        Db.DbManager.CardInfo rightDate = rightCard.Card;

        Ixrelin.DataSheet.ItemSheet12.ItemRecord leftSheet = leftCard.Sheet;
        Ixrelin.DataSheet.ItemSheet12.ItemRecord rightSheet = rightCard.Sheet;

        if (s_Dictionary)
        {
            if (leftSheet == null && rightSheet == null)
                return 0;
            if (leftSheet == null)
                return 1;
            if (rightSheet == null)
                return -1;
        }
        else
        {
            if (leftDate == null && rightDate == null)
                return 0;
            if (leftDate == null)
                return 1;
            if (rightDate == null)
                return -1;
        }

        for (int i = 0; i < s_SortKindList.Count; i++)
        {
            SortKind kind = s_SortKindList[i];

            long left2 = leftCard.GetSortValue(kind);
            long right2 = rightCard.GetSortValue(kind);

            bool isReverce = true;

            switch (kind)
            {
            case SortKind.No:
            case SortKind.AbilityName:
            case SortKind.Morphology:
            case SortKind.SortIndex:
            case SortKind.Job:
            case SortKind.Attribute:
                isReverce = false;
                break;
            }

            if (left2 != right2)
            {
                if (isReverce)
                {
                    return (left2 < right2) ? 1 : -1;
                }

                return (right2 < left2) ? 1 : -1;
            }
        }

        return 0;
    }

    // 仮のTutorial対応
    public List<GameObject> TutorialGetCardButtonList()
    {
        // Returns each cell's button object in cell order.
        List<GameObject> list = new List<GameObject>();

        for (int i = 0; i<m_ItemList.Count; i++)
        {
            Item item = (Item)GetItem(i);

            list.Add(item.CardDisplayItem.ButtonObj);
        }

        return list;
    }
}
