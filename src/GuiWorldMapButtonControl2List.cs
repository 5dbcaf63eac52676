/*
 * Builds and drives a vertically scrolling list of world map region buttons. CreateButtonList
 * keeps only the regions the Db reports as enabled and wraps each one in an Item. Each Item
 * colours and labels its button from the region's sheet record, and the list then selects the
 * current region's position. On every update each Item checks where it sits against the scroll
 * offset. Inside a narrow central band it becomes the full-size current button with its clear
 * details shown; outside that band it shrinks and slides away with an eased transition. Clicking
 * the current button opens its details through GuiWorldMap, and clicking any other button makes it
 * current.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;

public class GuiWorldMapButtonControl2List : GuiBaseList
{

    public class Item : GuiBaseList.Item
    {

        /// <summary>リージョンID</summary>
        string m_regionId;
        /// <summary>リージョン情報</summary>
        Ixrelin.DataSheet.SheetData2.DataRecord m_RegionData;
        int m_Index;
        /// <summary>
        /// True while the button was in the current band at the last UpdateButtonPos; OnUpdate
        /// compares the value from before and after that call to catch the moment a button enters.
        /// </summary>
        bool m_bCurrent = false;

        int m_LastAction = 0;

        /// <summary>
        /// Width of each transition band in list units; with the 70 cell height, the current band
        /// is localPosY from 0 up to 25.
        /// </summary>
        public float LERP_HEIGHT = 45f;
        public Vector3 c_OffsetButtonPosUp = new Vector3(220, 35, 0);    //中央から上に移動する事で、移動に合わせて位置が切り替わる演出をしています。
        public Vector3 c_OffsetButtonPosDown = new Vector3(220, -35, 0);
        public Vector3 c_OffsetButtonScale = Vector3.one * 0.5f;

        /// <summary>
        /// Position of the full-size current button; both eased transitions start or end here.
        /// </summary>
        public Vector3 c_CurrentButtonPos = new Vector3(70, 0, 0);

        public Item(string id, int index)
        {
            m_regionId = id;
            // Sheet record read by Setup and UpdateButtonPos for colours, text keys and the score
            // passed to the clear checks.
            m_RegionData = Ixrelin.DataSheet.SheetData2.Find(id);
            m_Index = index;
        }

        public string RegionId
        {
            get { return m_regionId; }
        }

        public override void Setup(GameObject owner, GameObject go)
        {
            //親の初期化
            base.Setup(owner, go);

            GameObject buttonObj = go;
            var region = m_RegionData;
            // All six colours below come from this region type, so regions of the same type share
            // one palette.
            Ixrelin.Field.Api.RegionType rt = (Ixrelin.Field.Api.RegionType)m_RegionData.GetCost();
            Color buttonColor = GuiWorldMap.getButtonColor(rt, true);
            Color pressedColor = GuiWorldMap.getPressedColor(rt, true);
            Color backColor = GuiWorldMap.getBackColor(rt);
            Color textColor = GuiWorldMap.getTextColor(rt);
            Color textEffectColor = GuiWorldMap.getTextEffectColor(rt);
            Color magicColor = GuiWorldMap.getMagicColor(rt);

            var button = Util.GetComponent<UIButton>(buttonObj, "Button");
            button.defaultColor = buttonColor;
            // Disabled uses the normal colour, so a disabled button looks the same as an enabled
            // one.
            button.disabledColor = buttonColor;
            button.hover = pressedColor;
            button.pressed = pressedColor;

            //上下線の色
            var lineUp = Util.FindAllChildren(buttonObj, "lineUP");
            var lineUpSprite = Util.GetComponent<UISprite>(lineUp.gameObject, "line1_2");
            lineUpSprite.color = backColor;
            var lineDown = Util.FindAllChildren(buttonObj, "lineDown");
            var lineDownSprite = Util.GetComponent<UISprite>(lineDown.gameObject, "line1_2");
            lineDownSprite.color = backColor;
            //サブタイトル
            var subTitle = Util.GetComponent<UILabel>(buttonObj, "SubTilte");
            Util.SetText(subTitle, Util.GetGuiText(region.GetColorCode()));
            subTitle.gradientBottom = textColor;
            var subBase = Util.GetComponent<UISprite>(subTitle.gameObject, "Base");
            subBase.color = backColor;
            var back = Util.GetComponent<UISprite>(buttonObj, "bg");
            back.color = pressedColor;
            var title = Util.GetComponent<UILabel>(buttonObj, "Title");
            Util.SetText(title, Util.GetGuiText(region.GetPrefab()));
            title.gradientBottom = textColor;
            title.effectColor = textEffectColor;

            var time = Util.GetComponent<UISprite>(buttonObj, "Icon_Time");
            // The time icon and the period label are hidden here, and UpdateButtonPos never turns
            // them back on.
            time.gameObject.SetActive(false);

            var allClear = Util.GetComponent<UISprite>(buttonObj, "Icon_AllClear");
            // These clear badges are set once here and set again by UpdateButtonPos, which hides
            // them whenever the button leaves the current band.
            allClear.gameObject.SetActive(Ixrelin.Db.Api.IsRegionCompleted(region.GetScore()));

            var clear = Util.GetComponent<UILabel>(buttonObj, "Clear");
            Util.SetText(clear, Ixrelin.Gui.Util.GetGuiText("$wldmp_sys_002"));
            clear.gameObject.SetActive(Ixrelin.Db.Api.IsRegionCleared(region.GetScore()));

            var newObj = Util.GetComponent<UILabel>(buttonObj, "New");
            Util.SetText(newObj, Util.GetGuiText("$wldmp_sys_001"));
            bool isNew = Ixrelin.Db.Api.IsNewRegion(m_regionId);
            newObj.gameObject.SetActive(isNew);

            var clear2 = Util.GetComponent<UILabel>(buttonObj, "Clear2");
            int count = Ixrelin.Db.Api.GetClearGadgetCountChallengeRegion(region.GetScore());
            // The gadget count fills the placeholder of the localized format text, and the result
            // is passed through GetGuiText again before display; a count of zero hides the label.
            string strClear2 = string.Format(Util.GetGuiText("$wldmp_sys_003").GetText(), count);
            Util.SetText(clear2, Util.GetGuiText(strClear2));

            clear2.gameObject.SetActive(count > 0);

            var period = Util.GetComponent<UILabel>(buttonObj, "Period");
            period.gameObject.SetActive(false);

            buttonObj.SetActive(true);
            // Lets a drag that starts on the button scroll the list instead of ending at the
            // button.
            button.gameObject.AddComponent<UIDragScrollView>();

        }


        public void Update()
        {
        }

        public override void OnUpdate()
        {
            // Saved before UpdateButtonPos overwrites m_bCurrent, so the change from false to true
            // can be detected.
            bool prevCurrent = m_bCurrent;

            //ボタンの高さに応じて位置を変える。
            UpdateButtonPos();

            //Inした時に音を鳴らす
            if (!prevCurrent && m_bCurrent)
            {
                Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01, false);
            }
        }

        public void UpdateButtonPos()
        {
            var region = m_RegionData;
            var buttonObj = Util.FindAllChildrenGameObject(this.gameObject, "Button");

            // The scroll position is clamped to the range from 15 to 15 + 70 × (ItemCount − 1);
            // with five items that is 15 to 295, so scrolling past either end does not move the
            // buttons further.
            float offset = this.list.scrollView.transform.localPosition.y;
            if (offset < 15f) offset = 15f;
            if (offset > 15f + OFFSET_BUTTON_HEIGHT * (this.list.ItemCount - 1)) offset = 15f + OFFSET_BUTTON_HEIGHT * (this.list.ItemCount - 1);

            // Sum of the clamped scroll offset and the item's own local y. Values from 0 to 25
            // mean current, values below 0 lead toward the down position, and values from 25 up
            // lead toward the up position.
            float localPosY = offset + this.gameObject.transform.localPosition.y;
            bool isCurrent = false;
            if ((localPosY >= 0) && (localPosY < OFFSET_BUTTON_HEIGHT - LERP_HEIGHT))
            {
                isCurrent = true;
            }

            // Outside the current band the detail labels are hidden on every update, and the
            // button is placed by one of four ranges that together cover all remaining values.
            if (!isCurrent)
            {
                var allClear = Util.GetComponent<UISprite>(buttonObj, "Icon_AllClear");
                allClear.gameObject.SetActive(false);

                var clear = Util.GetComponent<UILabel>(buttonObj, "Clear");
                clear.gameObject.SetActive(false);
                var cleargadget = Util.GetComponent<UILabel>(buttonObj, "Clear2");
                cleargadget.gameObject.SetActive(false);
                var subTilte = Util.GetComponent<UILabel>(buttonObj, "SubTilte");
                subTilte.gameObject.SetActive(false);

                if (localPosY < -LERP_HEIGHT)
                {
                    buttonObj.transform.localPosition = c_OffsetButtonPosDown;
                    buttonObj.transform.localScale = c_OffsetButtonScale;
                }
                else if ((localPosY >= -LERP_HEIGHT) && (localPosY < 0))
                {
                    //数値を補正して Easing_InOutCurve を掛ける
                    float t = (localPosY + LERP_HEIGHT) / LERP_HEIGHT;
                    // t − sin(2πt)/2π maps 0 to 0 and 1 to 1 with zero slope at both ends. At
                    // localPosY −22.5, t is 0.5 and stays 0.5, so the scale lands at 0.75.
                    t -= Mathf.Sin(t * Mathf.PI * 2f) / (Mathf.PI * 2f);
                    buttonObj.transform.localScale = Vector3.Lerp(c_OffsetButtonScale, Vector3.one, t);
                    buttonObj.transform.localPosition = Vector3.Lerp(c_OffsetButtonPosDown, c_CurrentButtonPos, t);
                }
                else if ((localPosY >= OFFSET_BUTTON_HEIGHT - LERP_HEIGHT) && (localPosY < OFFSET_BUTTON_HEIGHT))
                {
                    //数値を補正して Easing_InOutCurve を掛ける
                    float t = (localPosY - OFFSET_BUTTON_HEIGHT + LERP_HEIGHT) / LERP_HEIGHT;
                    t -= Mathf.Sin(t * Mathf.PI * 2f) / (Mathf.PI * 2f);
                    buttonObj.transform.localScale = Vector3.Lerp(Vector3.one, c_OffsetButtonScale, t);
                    buttonObj.transform.localPosition = Vector3.Lerp(c_CurrentButtonPos, c_OffsetButtonPosUp, t);
                }
                else if (localPosY >= OFFSET_BUTTON_HEIGHT)
                {
                    buttonObj.transform.localPosition = c_OffsetButtonPosUp;
                    buttonObj.transform.localScale = c_OffsetButtonScale;
                }
            }
            else
            {
                // While the button is current, clear state is read from the Db again on every
                // update, so changes made elsewhere show without rebuilding the list.
                var allClear = Util.GetComponent<UISprite>(buttonObj, "Icon_AllClear");
                allClear.gameObject.SetActive(Ixrelin.Db.Api.IsRegionCompleted(region.GetScore()));

                var clear = Util.GetComponent<UILabel>(buttonObj, "Clear");
                Util.SetText(clear, Util.GetGuiText("$wldmp_sys_002"));
                clear.gameObject.SetActive(Ixrelin.Db.Api.IsRegionCleared(region.GetScore()));

                var cleargadget = Util.GetComponent<UILabel>(buttonObj, "Clear2");
                int count = Ixrelin.Db.Api.GetClearGadgetCountChallengeRegion(region.GetScore());
                string strClear2 = string.Format(Util.GetGuiText("$wldmp_sys_003").GetText(), count);
                Util.SetText(cleargadget, Util.GetGuiText(strClear2));

                cleargadget.gameObject.SetActive(count > 0);

                var subTilte = Util.GetComponent<UILabel>(buttonObj, "SubTilte");
                subTilte.gameObject.SetActive(true);

                buttonObj.transform.localScale = Vector3.one;
                buttonObj.transform.localPosition = c_CurrentButtonPos;
            }

            m_bCurrent = isCurrent;
        }
    }

    /// <summary>
    /// Shared by cellHeight and by the band checks in UpdateButtonPos, so changing it moves the
    /// current band and the clamp range together.
    /// </summary>
    public const float OFFSET_BUTTON_HEIGHT = 70.0f;

    public override float cellHeight
    {
        get
        {
            return OFFSET_BUTTON_HEIGHT;
        }
    }

    /// <summary>
    /// Stored by CreateButtonList and applied again in _OnStart; it stays 0 if CreateButtonList is
    /// never called.
    /// </summary>
    int m_initCurrentIdx = 0;

    public override void Create(GameObject itemPrefab)
    {
        base.Create(itemPrefab);
    }

    protected override void _OnStart()
    {
        base._OnStart();


        //CenterOnChildがStrartで再配置してスクロールの中心に持ってくる処理を行うため、Create側でなくこちらで現在のインデックスを指示する
        SetActiveIndex(m_initCurrentIdx);

    }

    public void CreateButtonList(GameObject itemPrefab, List<string> regionIdList, string currentRegionId)
    {
        base.Create(itemPrefab);

        int index = 0;
        int tgIndex = 0;
        // Disabled regions are skipped and take no index, so item indices count only enabled
        // regions. For A, B, C with B disabled and C current, tgIndex is 1. If currentRegionId is
        // absent or disabled, the first enabled region is selected.
        for(int i=0;i<regionIdList.Count;i++)
        {
            if(Ixrelin.Db.Api.IsEnableRegion(regionIdList[i]))
            {
                if (currentRegionId == regionIdList[i])
                {
                    tgIndex = index;
                }
                Item item = new Item(regionIdList[i], index);
                index++;
                AddItem(item);

                _SetUpButton(item.gameObject, this.gameObject, CLICK_BUTTON_FUNC);
            }

        }

        SetActiveIndex(tgIndex);

        // This runs only with at least two enabled regions, because GetItem(1) is the second item.
        if (m_ItemList.Count > 1)
        {
            this.m_CenterOnChild.CenterOn(GetItem(1).gameObject.transform, false);
        }
        this.m_CenterOnChild.enabled = true;

        m_initCurrentIdx = tgIndex;

        // The panel's vertical clip edge fades over 140 units, and dragging uses the
        // momentum-fix-and-spring effect.
        this.scrollView.GuiConsiderInactive = true;
        this.scrollView.panel.clipSoftness = new Vector2(0, 140);
        this.scrollView.dragEffect = UIScrollView.DragEffect.MomentumFixAndSpring;


        // Inactive children still take part in Reposition, so each item keeps its slot in the
        // layout.
        this.grid.hideInactive = false;
        this.grid.Reposition();

        // Items play the cursor sound themselves in OnUpdate when they become current, so the
        // list's own change sound is turned off.
        this.PlaySeOnChangeCurrentItem = false;

        //中央位置に対して3個づつ計六個の反映を行って挙動を安定させているので、6個以下のリストでは反映されない現象が出てしまうため、全てのボタンに対して１個づつ反映する。
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            Item item = this.GetItem(i) as Item;
            if (item != null)
            {
                item.UpdateButtonPos();
            }
        }

        // The handler is bound by its name as a string, so renaming __SelectRegion breaks the
        // click without a compile error.
        this.m_OnClickButton.Add(new EventDelegate(this, "__SelectRegion"));

    }

    //表示リージョン決定
    void __SelectRegion()
    {
        // The pressed object is the item's button; its parent is the item root that IndexOf looks
        // up.
        GameObject clicked = UICamera.currentTouch.pressed;
        GameObject go_item = clicked.transform.parent.gameObject;
        GuiWorldMap self = GuiManager.Instance.GetProduct<GuiWorldMap>();
        if (self == null)
        {
            Util.ConsoleLog(MainLoop.IsTTY() ? "Gui<WorldMap> is not found!!" : "");
            return;
        }

        // Tapping the current button opens the details. Tapping any other button only makes it
        // current and passes its region id to GuiWorldMap, so a second tap is needed to open it.
        if (CurrentIndex == IndexOf(go_item))
        {
            self.__OnClickDetailButton();
            Api.PlaySE(Constants.SoundEffectKind.system_se_decision_01, false);
        }
        else
        {
            Item buttonWorldMapInfo = (Item)this.GetItem(IndexOf(go_item));
            self.UpdateSelectButtonCurrentId(buttonWorldMapInfo.RegionId);
            SetActiveIndex(IndexOf(go_item));
        }
    }

}
