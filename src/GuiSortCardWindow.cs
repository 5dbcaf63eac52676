/*
 * Builds and runs a popup window where the player picks up to five sort keys and toggles job,
 * attribute and "other" filters for the card list, the dictionary or the skill card list. In the
 * Init state of the update loop it creates the sort buttons and filter icons from resident
 * prefabs, placing them around hidden layout placeholders, then loads the saved settings with
 * _Load and hides itself. OnShow reloads those settings and starts the show animation, and the
 * update loop then moves through WaitShow to Edit, where the click handlers change m_SortKindList
 * and the FilterInfo flags. OnHide writes the sort keys and bit masks back through Db.Api, copies
 * them into the select card window's thumbnail list and tells that window the sort window has
 * closed.
 */
using System;
using System.Collections.Generic;
using Ixrelin.Gui;
using UnityEngine;
using Db = Ixrelin.Db;
using Effect = Ixrelin.Effect;

//------------------------------------------------------------------------
//	GuiSortCardWindow : カード一覧表示画面ソート用ウインドウ
//
//------------------------------------------------------------------------
public class GuiSortCardWindow : GuiProduct
{
    //============================================================
    //ローカル定数定義

    //最大列数
    private const int MAX_COL = 3;
    /// <summary>
    /// Number of columns in the job filter grid laid out by _GetFilterJobPos; MAX_COL serves the
    /// sort buttons and the attribute grid instead.
    /// </summary>
    private const int MAX_JOB_COL = 6;
    /// <summary>
    /// Number of columns in the "other" filter grid laid out by _GetFilterOtherPos.
    /// </summary>
    private const int MAX_OTHER_COL = 3;
    /// <summary>
    /// Upper limit on chosen sort keys. At this count the click handlers stop adding keys and
    /// _UpdateButtonStatus disables every unchosen sort button. OnHide and _Load both use a literal
    /// 5 for the stored sort array, so that literal must stay equal to this value.
    /// </summary>
    private const int MAX_SORT_SELECT = 5;

    // ボタンのプレフィックス
    private const string BUTTON_PREFIX = "__Button:";

    //============================================================
    //ローカル変数定義

    //ステータス
    private Status m_Status;

    /// <summary>
    /// Set in Init from the creation argument. Nearly every method switches on its m_Kind, so Init
    /// must run before the first update.
    /// </summary>
    private Param m_Param;

    /// <summary>
    /// Back button visibility read in OnShow and restored in the WaitHide step, because the window
    /// hides the main menu back button while it is open.
    /// </summary>
    private bool m_bIsBackButton;

    /// <summary>
    /// Buttons on the clear button object. _UpdateButtonStatus enables them only when there is a
    /// sort key or a changed filter to clear.
    /// </summary>
    private UIButton[] m_ClearButtons;

    /// <summary>
    /// One entry per job, or per skill card panel type for the skill card list. Index i equals the
    /// enum value and bit i of the saved job mask.
    /// </summary>
    private FilterInfo[] m_FilterJobArray;
    /// <summary>
    /// Attribute filter entries built by CreateAttributeMasks. This stays null for the skill card
    /// list.
    /// </summary>
    private FilterInfo[] m_FilterAttrArray;
    /// <summary>
    /// Lock and Warn filter entries, indexed by OtherFilterKind. This stays null for the skill card
    /// list.
    /// </summary>
    private FilterInfo[] m_FilterOtherArray;

    /// <summary>
    /// 種別
    /// </summary>
    public enum Kind
    {
        /// <summary>
        /// Card and Dictionary share one sort and filter path. Dictionary reads and writes the book
        /// sort, and it forces PresetIndex to 0.
        /// </summary>
        Card,           // カード
        Dictionary,     // 図鑑
        /// <summary>
        /// Builds SkillCardSortKind buttons and panel type filters. No attribute or other filters
        /// are built for this kind, and OnHide saves nothing for it.
        /// </summary>
        SkillCard,      // スキルカード
        Max
    }

    /// <summary>
    /// ソート種別
    /// </summary>
    public enum SortKind
    {
        /// <summary>
        /// Each value below Max gets one button. The button name and its m_SortKindInfoList index
        /// equal the value, and GetSortText derives the text key from it.
        /// </summary>
        Job,
        Attribute,
        Lock,
        Rare,
        Level,
        AbilityLv,
        Seed,
        Attack,
        Break,
        Critical,
        Get,
        No,
        Equip,
        AbilityName,
        Morphology,
        AutoSale,
        /// <summary>
        /// Loop bound for building sort buttons, and the exclusive upper bound _Load accepts when
        /// it reads saved keys.
        /// </summary>
        Max,
	/// <summary>
	/// Members after Max get no button here. If such a value is found in the saved sort array,
	/// _Load drops it.
	/// </summary>
	EquipDeck,   // 装備デッキ
	SortIndex,
	ShopIndex,
	MaxKind

}

    /// <summary>
    /// スキルカードソート種別
    /// </summary>
    public enum SkillCardSortKind
    {
        /// <summary>
        /// Button order and m_SortKindInfoList index for the skill card list follow these values.
        /// </summary>
        Type,
        Attribute,
        Rare,
        NumberOwned,
        Used,
        Max
    }

    /// <summary>
    /// その他フィルター種別
    /// </summary>
    public enum OtherFilterKind
    {
        /// <summary>
        /// Bit 0 of the other mask. OnShow shows this filter only outside the dictionary.
        /// </summary>
        Lock,
        /// <summary>
        /// Bit 1 of the other mask. OnShow shows it only for CardDeck and CardDeckGroup thumbnail
        /// lists, and never in the dictionary.
        /// </summary>
        Warn,
        Max,
    }

    //------------------------------------------------------------
    /// <summary>
    /// パラメータ
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Chooses which of the three layouts and which save path the window uses.
        /// </summary>
        public Kind m_Kind;

        public Param(Kind kind)
        {
            m_Kind = kind;
        }
    }

    //--------------------------------------------------------------------
    // 生成パラメータ
    public class CreateInstanceArg : Api.CreateInstanceArg
    {
        /// <summary>
        /// パラメータ
        /// </summary>
        public Param m_Param;

        /// <summary>
        /// Passes Constants.SortId.SelectSort with two nulls to the base argument. Init casts the
        /// argument it receives back to this type to read m_Param.
        /// </summary>
        public CreateInstanceArg(Param param) : base(Constants.SortId.SelectSort, null, null)
        {
            m_Param = param;
        }
    }

    //--------------------------------------------------------------------
    // ソート情報
    private class SortKindInfo
    {
        /// <summary>
        /// ボタンオブジェクト
        /// </summary>
        public GameObject m_ButtonObj;

        /// <summary>
        /// ボタン
        /// </summary>
        public UIButton[] m_Button;

        /// <summary>
        /// バッジ
        /// </summary>
        private BadgeDisplayItem m_Badge;

        /// <summary>
        /// 適用No
        /// </summary>
        private int m_iApplyNo = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="buttonObj">ボタンオブジェクト</param>
        public SortKindInfo(GameObject buttonObj)
        {
            // The root object is kept so that Init can apply the sort depth to it after
            // construction.
            m_ButtonObj = buttonObj;
            // All UIButton components under the object. _UpdateButtonStatus enables or disables
            // them as one group.
            m_Button = buttonObj.GetComponentsInChildren<UIButton>();
            // The badge shows the one-based place of this key among the chosen sort keys.
            m_Badge = BadgeDisplayItem.Create(buttonObj, 30, new Vector2(-110, 0));

            // 適用番号初期化
            ApplyNo = -1;
        }

        /// <summary>
        /// 適用番号
        /// </summary>
        public int ApplyNo
        {
            get { return m_iApplyNo; }
            set
            {
                // A value of -1 hides the badge; any other value shows it with value plus one. For
                // example, ApplyNo 0 displays 1 for the first chosen key. SetCount still runs for
                // -1 and passes 0 to the hidden badge.
                m_iApplyNo = value;
                Util.SetWidgetEnable(m_Badge.Obj, m_iApplyNo != -1, true);
                m_Badge.SetCount(m_iApplyNo + 1);
            }
        }
    }

    //--------------------------------------------------------------------
    // フィルター情報
    public class FilterInfo
    {
        /// <summary>
        /// オブジェクト
        /// </summary>
        private GameObject m_Obj;

        /// <summary>
        /// スプライト
        /// </summary>
        private UISprite m_Sprite;
        /// <summary>
        /// Check mark sprite that the Enable setter switches on and off together with the entry.
        /// </summary>
        private UISprite m_Sprite_check;
        private UISprite m_SpriteBack;

        /// <summary>
        /// ラベル
        /// </summary>
        private UILabel m_Label;
        /// <summary>
        /// ラベル（星）
        /// </summary>
        private UILabel m_Label_star;

        /// <summary>
        /// ラベル 流用
        /// </summary>
        private UILabel m_Label_Unpublished;

        /// <summary>
        /// 有効化フラグ
        /// </summary>
        private bool m_Flag;

        /// <summary>
        /// 非有効時ラベル色
        /// </summary>
        private Color m_LabelDisableColor = Color.white;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="go">GameObject</param>
        public FilterInfo(GameObject go, Color? labelDisableColor = null )
        {
            // Child widgets are found by these fixed names under the prefab instance, so the
            // prefab's children must keep these names.
            m_Obj = go;
            m_Sprite = Util.GetComponent<UISprite>(go, "Sprite_Icon");
            m_Sprite_check = Util.GetComponent<UISprite>(go, "Sprite_check", true);
            m_SpriteBack = Util.GetComponent<UISprite>(go, "Sprite", true);
            m_Label = Util.GetComponent<UILabel>(go, "Label_Discription");
            m_Label_star = Util.GetComponent<UILabel>(go, "Label_star", true);
            m_Label_Unpublished = Util.GetComponent<UILabel>(go, "Label_Unpublished", true);

            // When no colour is given, the disabled label colour stays white, and only the alpha
            // shows the off state. Every caller in this class passes cyan.
            if (labelDisableColor != null)
            {
                m_LabelDisableColor = labelDisableColor.Value;
            }

            //有効化で状態を更新
            Enable = false;
        }

        /// <summary>
        /// オブジェクト
        /// </summary>
        public GameObject Obj { get { return m_Obj; } }

        /// <summary>
        /// スプライト
        /// </summary>
        public UISprite sprite { get { return m_Sprite; } }
        public UISprite spriteCheck { get { return m_Sprite_check; } }
        public UISprite spriteBack{ get { return m_SpriteBack; } }

        /// <summary>
        /// ラベル
        /// </summary>
        public UILabel label { get { return m_Label; } }
        public UILabel labelStar { get { return m_Label_star; } }

        /// <summary>
        /// ラベル流用
        /// </summary>
        public UILabel labelUnpublished { get { return m_Label_Unpublished; } }

        /// <summary>
        /// 有効化フラグ
        /// </summary>
        public bool Enable
        {
            set
            {
                // Off entries draw the icon and labels at half alpha, with labels in the disabled
                // colour. On entries draw at full alpha in white and show the check mark.
                m_Flag = value;

                float fAlpha = m_Flag ? 1.0f : 0.5f;
                Util.SetAlpha(m_Sprite, fAlpha);

                Util.SetEnable(m_Sprite_check, value);

                Util.SetColor(m_Label, m_Flag ? Color.white : m_LabelDisableColor);
                Util.SetAlpha(m_Label, fAlpha);

                Util.SetColor( m_Label_star, m_Flag ? Color.white : m_LabelDisableColor );
                Util.SetAlpha(m_Label_star, fAlpha);

            }
            get { return m_Flag; }
        }

        public Color LabelDisableColor
        {
            get { return m_LabelDisableColor; }
            set { m_LabelDisableColor = value; }
        }

        /// <summary>
        /// マスク取得
        /// </summary>
        /// <param name="infos">FilterInfo配列</param>
        /// <returns>マスク</returns>
        public static int GetMask( FilterInfo[] infos )
        {
            // Packs the flags into an int, with bit i set for each entry i that is on. With
            // entries 0 and 2 on, the result is 0b101 = 5. The & 0x1f keeps the shift count within
            // 0 to 31.
            int iMask = 0;
            for( int i = 0; i < infos.Length; ++i )
            {
                if( infos[i].Enable )
                {
                    iMask |= 1 << (i & 0x1f);
                }
            }

            return iMask;
        }

        /// <summary>
        /// マスク設定
        /// </summary>
        /// <param name="infos">FilterInfo配列</param>
        /// <param name="iMask">マスク</param>
        public static void SetMask( FilterInfo[] infos, int iMask )
        {
            // Reverses GetMask: entry i is turned on when bit i of iMask is set. For example,
            // iMask 5 on three entries gives on, off, on. Bits beyond the array length are
            // ignored.
            for( int i = 0; i < infos.Length; ++i )
            {
                infos[i].Enable = 0<((iMask >> i) & 0x01);
            }
        }

        /// <summary>
        /// マスク設定
        /// </summary>
        /// <param name="infos">FilterInfo配列</param>
        /// <param name="iMask">マスク</param>
        public static void SetMaskActive(FilterInfo[] infos, int iMask)
        {
            // Reads the bits the same way as SetMask, but it shows or hides each entry's object
            // instead of changing its on state.
            for (int i = 0; i < infos.Length; ++i)
            {
                bool bFlag = 0 < ((iMask >> i) & 0x01);
                Util.SetActive(infos[i].Obj, bFlag);
            }
        }
    }


    /// <summary>
    /// ステータス
    /// </summary>
    private enum Status
    {
        /// <summary>
        /// State in which OnUpdateProduct builds the controls, loads the settings and calls Hide.
        /// </summary>
        Init,

        /// <summary>
        /// Entered from OnShow. The window leaves it for Edit when the show loop of the layout
        /// controls finishes.
        /// </summary>
        WaitShow,
        /// <summary>
        /// Entered from OnHide. The window leaves it for FinishEdit when the hide loop finishes.
        /// </summary>
        WaitHide,

        /// <summary>
        /// Sort key clicks take effect only in this state. Filter clicks do not check the state.
        /// </summary>
        Edit,
        /// <summary>
        /// Final state. BeginEdit returns early here and IsFinish reports true, and no code in this
        /// class moves the window out of it.
        /// </summary>
        FinishEdit,
    }

    //============================================================
    //ローカル変数定義

    //ソートボタン情報
    private List<SortKindInfo> m_SortKindInfoList = new List<SortKindInfo>();

    //現在ソートカテゴリ
    private List<SortKind> m_SortKindList = new List<SortKind>();

    //現在スキルカードソートカテゴリ
    private List<SkillCardSortKind> m_SkillCardSortKindList = new List<SkillCardSortKind>();

    //フィルター表示基準位置
    private Vector3 m_FilterJobBasePos = Vector3.zero;
    private Vector3 m_FilterAttrBasePos = Vector3.zero;
    /// <summary>
    /// Origin of the "other" grid, set in Init relative to the window. _GetFilterOtherPos reads it
    /// when Init places entries and when OnShow repacks the visible ones.
    /// </summary>
    private Vector3 m_FilterOtherBasePos = Vector3.zero;

    /// <summary>
    /// フィルターマスク作成
    /// </summary>
    /// <param name="go">基準オブジェクト</param>
    /// <param name="filterInfoArray">作成されたフィルターマスクの情報</param>
    /// <param name="listener">コールバック呼び出し側のオブジェクト</param>
    /// <param name="strFunc">コールバック関数名</param>
    /// <param name="windowObj">親ウインドウ</param>
    /// <param name="iAddX">追加位置X</param>
    /// <param name="iAddY">追加位置Y</param>
    public static void CreateAttributeMasks(GameObject go, out FilterInfo[] filterInfoArray, GameObject listener, string strFunc, GameObject windowObj, int iAddX, int iAddY )
    {
        //属性マスク作成
        Db.Api.CARD_ATTRIBUTE_TYPE eCardAttributeTypeMax = (Db.Api.CARD_ATTRIBUTE_TYPE)9;

        // 無属性・全属性インデックス
        int iNoneIndex = 0;
        // Builds one attribute icon per attribute value in a grid of MAX_COL columns, spaced iAddX
        // by iAddY from go's position relative to windowObj. Each icon is wired to strFunc on
        // listener. iNoneIndex and iAllIndex record the grid slots of the none and full attributes
        // so their positions can be swapped at the end. Both stay 0 if those values are not
        // reached.
        int iAllIndex = 0;

        // Next free grid slot. It advances only for icons that stay visible, so a hidden icon
        // leaves no gap in the grid.
        int iSelectCount = 0;

        // 基準深度取得
        int iBaseDepth = Util.GetBiggestWidgetDepth(go);

        // 基準位置取得
        Vector3 basePos = go.transform.localPosition - windowObj.transform.localPosition;

        // 属性アイコンプレハブ取得
        GameObject goFilterAttributePrefab = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardSortElementIcon.ToString());

        // The array is indexed by attribute value, so index i matches bit i of the attribute mask
        // and the value that _ApplyFilterSetting adds.
        filterInfoArray = new FilterInfo[(int)eCardAttributeTypeMax];
        for( int i = 0; i < filterInfoArray.Length; ++i )
        {
            Db.Api.CARD_ATTRIBUTE_TYPE eCardAttributeType = (Db.Api.CARD_ATTRIBUTE_TYPE) i;

            // カード属性オブジェクト作成
            GameObject goAttr = Api.Instantiate(goFilterAttributePrefab);

            // Converts the slot to a column and a row. With MAX_COL 3, slot 4 gives column 1, row
            // 1. With the spacing (310, 70) passed from Init, that icon sits at (310, -70) from
            // the base.
            int iX = (iSelectCount % MAX_COL);  // x位置
            int iY = (iSelectCount / MAX_COL);  // y位置

            // ボタン無に設定
            goAttr.name = "__Attr___Button:" + i;

            // ソートセットアップ
            Api.SetupSort(goAttr, iBaseDepth);

            // 位置設定
            goAttr.transform.localPosition = basePos + new Vector3( iX * iAddX, -iY * iAddY );

            // ウインドウの子に設定
            Effect.Util.SetParent(goAttr, windowObj);

            // テキスト取得
            string strName = Util.GetCardAttributeText(eCardAttributeType);

            // アイコン取得
            string strIcon = Util.GetCardAttributeIcon(eCardAttributeType);

            //UIデータ作成
            filterInfoArray[i] = new FilterInfo(goAttr, new Color(0, 1, 1));

            //ラベル設定
            Util.SetText(filterInfoArray[i].label, Util.GetGuiText(strName));

            //画像設定
            Util.SetSprite(filterInfoArray[i].sprite, strIcon);

            //ボタン設定
            Util.SetUpButton(goAttr, listener, strFunc, String.Empty, "Icon");

            // ハイ属性の有効フラグ
            bool bEnable = true;
            // Light and dark icons are shown only when Db.Api.IsEnableHighElement allows. When
            // hidden they take no slot, so the next icon is placed at the same position.
            switch( eCardAttributeType )
            {
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_LIGHT:
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_DARK:
                    // 有効フラグ取得
                    bEnable = Db.Api.IsEnableHighElement();

                    // 有効フラグ設定
                    Util.SetActive(goAttr, bEnable);
                    break;
                // Records the slot this icon was placed in, for the swap after the loop.
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_NONE:
                    iNoneIndex = iSelectCount;
                    break;
                case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL:
                    iAllIndex = iSelectCount;
                    break;
            }

            if( bEnable )
            {
                // 選択中カウントへ加算
                iSelectCount++;
            }
        }

        {//無と全属性の入れ替え

            // Swaps the placed positions of the none and full icons. The array order and the mask
            // bits stay ordered by attribute value.
            Vector3 tmp = filterInfoArray[iNoneIndex].Obj.transform.localPosition;
            filterInfoArray[iNoneIndex].Obj.transform.localPosition = filterInfoArray[iAllIndex].Obj.transform.localPosition;
            filterInfoArray[iAllIndex].Obj.transform.localPosition = tmp;

        }

    }

    /// <summary>
    /// ソート対象リスト
    /// </summary>
    public List<SortKind> SortKindList
    {
        // Every read reloads from the database through _Load. Any choices OnHide has not yet saved
        // are replaced by the stored ones.
        get
        {
            _Load();
            return m_SortKindList;
        }
    }

    /// <summary>
    /// 図鑑
    /// </summary>
    public bool IsDictionary
    {
        // Compares the kind given at creation. The dictionary uses the book sort and preset 0.
        get { return m_Param.m_Kind == Kind.Dictionary; }
    }


    /// <summary>
    /// スキルカード一覧
    /// </summary>
    public bool IsSkillCard
    {
        get { return m_Param.m_Kind == Kind.SkillCard; }
    }

    /// <summary>
    /// プリセットインデックス
    /// </summary>
    public int PresetIndex
    {
        // In the dictionary the setter ignores the value and the getter returns 0, so dictionary
        // loads and saves always use preset 0.
        set
        {
            if( IsDictionary )
            {
                return;
            }

            m_PresetIndex = value;
        }
        get
        {
            if( IsDictionary )
            {
                return 0;
            }

            return m_PresetIndex;
        }
    }

    /// <summary>
    /// Set by _Load from Db.Api.GetFilterType and passed to every per-preset load and save.
    /// </summary>
    private int m_PresetIndex = 0;

    //============================================================
    //公開関数定義

    /// <summary>
    /// 編集開始通知
    /// </summary>
    public void BeginEdit()
    {
        // Once editing has finished, this method cannot show the window again.
        if( m_Status == Status.FinishEdit )
        {
            return;
        }

        // Badges and button states are refreshed before Show, so the first frame already shows the
        // current choices.
        _UpdateButtonStatus();

        Show();

        // システムSE再生
        Api.PlaySE(Constants.SoundEffectKind.system_se_window_in, false);
    }

    public override void Init(Api.CreateInstanceArg tag)
    {
        // The cast throws InvalidCastException if the argument is not this class's
        // CreateInstanceArg.
        CreateInstanceArg arg = (CreateInstanceArg)tag;
        base.Init(arg);

        m_Param = arg.m_Param;

        //フォーカス可能に
        m_bIsCanFocus = true;
    }

    /// <summary>
    /// Sets the skip flag and the fall-through setting before calling the base start.
    /// </summary>
    protected override void OnStartProduct()
    {
        //show,hideへの移行をスキップ
        m_bIsSkipShowAction = true;

        // ソートウィンドウの境界部分にタッチイベントを流さないための処置
        SetupFallThroughClick(false);

        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }

    /// <summary>
    /// Each frame the base update runs first, then the status decides the work. Init creates every
    /// control, applies the saved settings through _Load and hides the window until BeginEdit shows
    /// it.
    /// </summary>
    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        switch (m_Status)
        {
            //-----------------------------------------
            //初期化
            case Status.Init:
                {
                    // 非公開に
                    SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                    GameObject goLayout;

                    //ウインドウ
                    GameObject goW = GetLayoutControl("window");

                    //深度
                    int iBaseDepth = 0;

                    // クリアボタン
                    goLayout = GetLayoutControl("Ok_button1");
                    // The static flag is false only while the clear button is set up, and it is
                    // put back to true right after. The sort buttons below follow the same
                    // pattern.
                    Util.s_IgnoreButtonDisableColor = false;
                    goLayout = Util.SetUpButton(goLayout, gameObject, "__OnClickSortButton_Clear", "$card_sort_023");
                    Util.s_IgnoreButtonDisableColor = true;
                    // Kept for _UpdateButtonStatus, which enables this button only when something
                    // can be cleared.
                    m_ClearButtons = goLayout.GetComponents<UIButton>();

                    // OKボタン
                    goLayout = GetLayoutControl("OK_button2");
                    // The OK label comes from Constants.TextLabel.OK rather than from a "$" text
                    // key.
                    Constants.TextLabel label = Constants.TextLabel.OK;
                    GuiText text = Util.GetGuiText(label);
                    Util.SetUpButton(goLayout, gameObject, "__OnClickSortButton_OK", text.GetDisplayText());

                    //ウインドウタイトル設定
                    goLayout = GetLayoutControl("window");
                    // Each title and box label is optional. A missing layout control is skipped.
                    if (null != goLayout)
                    {
                        Util.SetText( goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_020") );
                    }

                    // ソートウィンドウサブタイトル設定
                    goLayout = GetLayoutControl("Line1_Title");
                    if (null != goLayout)
                    {
                        Util.SetText(goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_021"));
                    }

                    // フィルターウインドウタイトル設定
                    goLayout = GetLayoutControl("Line2_Title");
                    if (null != goLayout)
                    {
                        Util.SetText(goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_001"));
                    }

                    // ボックスラベル設定
                    goLayout = GetLayoutControl("BoxLabel1");
                    if (null != goLayout)
                    {
                        Util.SetText(goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_022"));
                    }

                    goLayout = GetLayoutControl("BoxLabel2");
                    if (null != goLayout)
                    {
                        Util.SetText(goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_003"));
                    }

                    goLayout = GetLayoutControl("BoxLabel3");
                    if (null != goLayout)
                    {
                        Util.SetText(goLayout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_sort_040"));
                    }

                    // 位置取得
                    Vector3 basePos = Vector3.zero;

                    // ボタン配置基準位置
                    goLayout = GetLayoutControl("button1");
                    // "button1" serves only as a source of position and depth. The generated
                    // buttons are placed relative to it, and it is hidden at the end of this
                    // block.
                    if( goLayout != null )
                    {
                        // Grid slot counter. Hidden sort kinds do not advance it, so the visible
                        // buttons pack together.
                        int sortCnt = 0;

                        GameObject prefab = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ButtonControl.ToString());

                        basePos = goLayout.transform.localPosition;
                        iBaseDepth = Util.GetBiggestWidgetDepth(goLayout);

                        switch( m_Param.m_Kind )
                        {
                            case Kind.SkillCard:
                                for( int i = 0; i < (int)SkillCardSortKind.Max; ++i )
                                {
                                    SkillCardSortKind kind = (SkillCardSortKind)i;

                                    // テキスト取得
                                    string name = GetCardSkillSortText(kind);

                                    // Three columns 310 apart and rows 100 apart hold buttons of
                                    // 300 by 80. Slot 4 lands at (310, -100) from the placeholder.
                                    // Subtracting the window position makes the point local to
                                    // goW, which becomes the parent.
                                    int iX = (sortCnt % MAX_COL);  // x位置
                                    int iY = (sortCnt / MAX_COL);  // y位置

                                    GameObject goSortButton = Api.Instantiate(prefab);
                                    // The name ends with the enum value, which _GetClickIndex
                                    // parses back when the button is pressed.
                                    goSortButton.name = BUTTON_PREFIX + i;

                                    goSortButton.transform.localPosition = basePos + new Vector3(iX * 310, -iY * 100) - goW.transform.localPosition;
                                    Effect.Util.SetParent(goSortButton, goW);

                                    Util.SetUpButtonSize(goSortButton, new Vector2(300, 80));

                                    // クリックされてもいいボタン設定
                                    Util.s_IgnoreButtonDisableColor = false;
                                    Util.SetUpButton(goSortButton, gameObject, "__OnClickSkillCardSortKindButton", name);
                                    Util.s_IgnoreButtonDisableColor = true;

                                    // Added in enum order, so the list index equals the kind
                                    // value. The click handler and _UpdateButtonStatus index this
                                    // list by kind.
                                    SortKindInfo info = new SortKindInfo(goSortButton);
                                    Api.SetupSort(info.m_ButtonObj, iBaseDepth);
                                    m_SortKindInfoList.Add(info);

                                    sortCnt++;
                                }
                                break;

                            case Kind.Card:
                            case Kind.Dictionary:
                                {
                                    // The ignore list from GuiCardThumbnailList differs between
                                    // dictionary and card. If the list is null, no button is
                                    // hidden.
                                    List<SortKind> ignoreSort = IsDictionary ? GuiCardThumbnailList.GetIgnoreDictionarySort() : GuiCardThumbnailList.GetIgnoreCardSort();
                                    for (int i = 0; i < (int)SortKind.Max; ++i)
                                    {
                                        SortKind kind = (SortKind)i;

                                        // テキスト取得
                                        string name = GetSortText(kind);

                                        int iX = (sortCnt % MAX_COL);  // x位置
                                        int iY = (sortCnt / MAX_COL);  // y位置

                                        GameObject goSortButton = Api.Instantiate(prefab);
                                        goSortButton.name = BUTTON_PREFIX + i;

                                        goSortButton.transform.localPosition = basePos + new Vector3(iX * 310, -iY * 100) - goW.transform.localPosition;
                                        Effect.Util.SetParent(goSortButton, goW);

                                        Util.SetUpButtonSize(goSortButton, new Vector2(300, 80));

                                        // クリックされてもいいボタン設定
                                        Util.s_IgnoreButtonDisableColor = false;
                                        Util.SetUpButton(goSortButton, gameObject, "__OnClickSortKindButton", name);
                                        Util.s_IgnoreButtonDisableColor = true;

                                        // Even hidden kinds are added to m_SortKindInfoList, so
                                        // the list index keeps matching the SortKind value.
                                        SortKindInfo info = new SortKindInfo(goSortButton);
                                        Api.SetupSort(info.m_ButtonObj, iBaseDepth);
                                        m_SortKindInfoList.Add(info);

                                        // 表示非表示制御
                                        if (ignoreSort != null)
                                        {
                                            if (ignoreSort.Contains(kind))
                                            {
                                                // A hidden button is skipped before sortCnt
                                                // advances, so the next visible button takes this
                                                // slot.
                                                Util.SetActive(goSortButton, false);
                                                continue;
                                            }
                                        }
                                        sortCnt++;
                                    }
                                    break;
                                }
                        }
                        // Hides the placeholder now that the generated buttons sit in its place.
                        Util.SetActive(goLayout, false);
                    }

                    // 位置取得
                    basePos = Vector3.zero;

                    // 職業フィルター
                    goLayout = GetLayoutControl("CardSortJobIcon");
                    if (null != goLayout)
                    {
                        int iSelectCount = 0;

                        //職業アイコンプレハブ取得
                        GameObject goFilterJobPrefab = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardSortJobIcon.ToString());

                        // Grid origin in window space, stored for _GetFilterJobPos.
                        basePos = goLayout.transform.localPosition - goW.transform.localPosition;

                        m_FilterJobBasePos = basePos;

                        switch( m_Param.m_Kind )
                        {
                            case Kind.SkillCard:
                                // For the skill card list the job grid holds panel types instead.
                                // The same array, click handler and mask bits are used.
                                m_FilterJobArray = new FilterInfo[(int)Db.Api.SKILL_CARD_PANEL_TYPE.SKILL_CARD_PANEL_TYPE_MAX];
                                for( int i = 0; i < (int)Db.Api.SKILL_CARD_PANEL_TYPE.SKILL_CARD_PANEL_TYPE_MAX; ++i )
                                {
                                    GameObject goJob = Api.Instantiate(goFilterJobPrefab);

                                    Db.Api.SKILL_CARD_PANEL_TYPE eSkillCardPanelType = (Db.Api.SKILL_CARD_PANEL_TYPE)i;

                                    //ボタン設定対応
                                    bool bIsEnable = true;

                                    // ボタン無に設定
                                    goJob.name = "__SkillCardType___Button:" + i;

                                    //基準深度
                                    Api.SetupSort(goJob, iBaseDepth);

                                    //位置設定
                                    goJob.transform.localPosition = _GetFilterJobPos(iSelectCount);

                                    //ウインドウの子に設定
                                    Effect.Util.SetParent(goJob, goW);

                                    // テキスト取得
                                    string name = Util.GetSkillCardPanelTypeText(eSkillCardPanelType);

                                    // アイコン取得
                                    string icon = Util.GetSkillCardPanelTypeIcon(eSkillCardPanelType);

                                    //UIデータ作成
                                    m_FilterJobArray[i] = new FilterInfo(goJob, new Color(0, 1, 1));

                                    //ラベル設定
                                    Util.SetText(m_FilterJobArray[i].label, Util.GetGuiText(name));

                                    //画像設定
                                    Util.SetSprite(m_FilterJobArray[i].sprite, icon);

                                    //ボタン設定
                                    Util.SetUpButton(goJob, gameObject, "__OnClickMaskJob", string.Empty, "Icon");

                                    // 有効状態に応じてカウント
                                    if( bIsEnable )
                                    {
                                        iSelectCount++;
                                    }
                                }
                                break;

                            case Kind.Card:
                            case Kind.Dictionary:
                                // One entry per JOB_TYPE value below JOB_TYPE_MAX, indexed by that
                                // value.
                                m_FilterJobArray = new FilterInfo[(int)Db.Api.JOB_TYPE.JOB_TYPE_MAX];
                                for( int i = 0; i < (int)Db.Api.JOB_TYPE.JOB_TYPE_MAX; ++i )
                                {
                                    GameObject goJob = Api.Instantiate(goFilterJobPrefab);

                                    Db.Api.JOB_TYPE eJobType = (Db.Api.JOB_TYPE) i;

                                    //ボタン設定対応
                                    bool bIsEnable = true;
                          
                                    // ボタン無に設定
                                    goJob.name = "__Job___Button:" + i;

                                    //基準深度
                                    Api.SetupSort(goJob, iBaseDepth);

                                    //位置設定
                                    goJob.transform.localPosition = _GetFilterJobPos(iSelectCount);

                                    //ウインドウの子に設定
                                    Effect.Util.SetParent(goJob, goW);

                                    // テキスト取得
                                    string name = Util.GetJobText(eJobType);

                                    // アイコン取得
                                    string icon = Util.GetCardTypeIcon(eJobType);

                                    //UIデータ作成
                                    m_FilterJobArray[i] = new FilterInfo(goJob, new Color(0, 1, 1));

                                    //ラベル設定
                                    Util.SetText(m_FilterJobArray[i].label, Util.GetGuiText(name));

                                    //画像設定
                                    Util.SetSprite(m_FilterJobArray[i].sprite, icon);

                                    //ボタン設定
                                    Util.SetUpButton(goJob, gameObject, "__OnClickMaskJob", string.Empty, "Icon");

                                    // The martial job is shown only when Db.Api.IsEnableMonk
                                    // allows. When hidden it takes no slot.
                                    switch( eJobType )
                                    {
                                        case Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL:
                                            bIsEnable = Db.Api.IsEnableMonk();
                                            Util.SetActive(goJob, bIsEnable);
                                            break;
                                    }

                                    // 有効状態に応じてカウント
                                    if( bIsEnable )
                                    {
                                        iSelectCount++;
                                    }
                                }
                                // With that job enabled, entries 5, 3 and 4 are moved in that
                                // order to slots 3, 4 and 5, so entry 5 appears before 3 and 4.
                                // Entries 0 to 2 keep slots 0 to 2. This needs at least six job
                                // entries.
                                if(Db.Api.IsEnableMonk())
                                {
                                    iSelectCount = 3;
                                    m_FilterJobArray[5].Obj.transform.localPosition = _GetFilterJobPos(iSelectCount++);
                                    m_FilterJobArray[3].Obj.transform.localPosition = _GetFilterJobPos(iSelectCount++);
                                    m_FilterJobArray[4].Obj.transform.localPosition = _GetFilterJobPos(iSelectCount++);
                                }
                                break;
                        }
                        Util.SetActive(goLayout, false);
                    }

                    // フィルター属性背景
                    goLayout = GetLayoutControl("CardSortElementIcon");

                    if (null != goLayout)
                    {
                        switch (m_Param.m_Kind)
                        {
                            case Kind.SkillCard:
                                break;

                            case Kind.Card:
                            case Kind.Dictionary:
                                // Attribute grid with 310 by 70 spacing. The skill card list gets
                                // no attribute filters, and m_FilterAttrArray stays null.
                                CreateAttributeMasks(goLayout, out m_FilterAttrArray, gameObject, "__OnClickMaskAttribute", goW, 310, 70);
                                break;
                        }
                        Util.SetActive(goLayout, false);
                    }

                    //----------------------------
                    // フィルター「その他」
                    goLayout = GetLayoutControl("CardSortElementIcon2");
                
                    // The other filters reuse the attribute icon prefab. Positions set here are
                    // provisional, because OnShow repacks the visible entries.
                    if (null != goLayout)
                    {
                        // フィルター数取得
                        int iSelectCount = 0;

                        //基準位置
                        Vector3 basePos2 = Vector3.zero;

                        //属性アイコンプレハブ取得
                        GameObject goFilterOtherPrefab = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardSortElementIcon.ToString());

                        basePos2 = goLayout.transform.localPosition - goW.transform.localPosition;
                        m_FilterOtherBasePos = basePos2;

                        switch( m_Param.m_Kind )
                        {
                            case Kind.SkillCard:
                                break;

                            case Kind.Card:
                            case Kind.Dictionary:
                                m_FilterOtherArray = new FilterInfo[(int)OtherFilterKind.Max];
                                for( int i = 0; i < (int)OtherFilterKind.Max; ++i )
                                {
                                    OtherFilterKind kind = (OtherFilterKind)i;
                                    GameObject goOther = Api.Instantiate(goFilterOtherPrefab);

                                    //ボタン設定対応
                                    bool bIsEnable = true;
                    
                                    // ボタン無に設定
                                    goOther.name = "__Other___Button:" + i;

                                    //基準深度
                                    Api.SetupSort(goOther, iBaseDepth);

                                    //位置設定
                                    goOther.transform.localPosition = _GetFilterOtherPos(iSelectCount);

                                    //ウインドウの子に設定
                                    Effect.Util.SetParent(goOther, goW);

                                    //UIデータ作成
                                    m_FilterOtherArray[i] = new FilterInfo(goOther, new Color(0, 1, 1));

                                    // テキスト取得
                                    string strName = null;
                                    string strIcon = null;
                                    Color iconColor = Color.white;
                                    switch(kind)
                                    {
                                        // Lock uses the lock icon tinted yellow.
                                        case OtherFilterKind.Lock: // 施錠フラグ
                                            strName = "$card_sort_038";
                                            strIcon = "icon_lock";
                                            iconColor = new Color(1, 1f, 0);
                                            break;
                                        // The Warn icon sprite is scaled down and rotated 45
                                        // degrees. Its child "Sprite", the text part, is moved to
                                        // the icon's parent first and put back afterwards, so it
                                        // is outside the icon while the icon's transform changes.
                                        case OtherFilterKind.Warn: // 注意フラグ
                                            strName = "$card_sort_039";
                                            strIcon = "Icon_Coution";
                                            iconColor = new Color(1, 0.86f, 0.28f);
                                            UISprite warnSprite = Util.GetComponent<UISprite>(m_FilterOtherArray[i].sprite.gameObject, "Sprite");   // 文字部分
                                            float scale = 0.7072136f;    // 文字スケール
                                            Effect.Util.SetParent( warnSprite.gameObject, m_FilterOtherArray[i].sprite.transform.parent.gameObject, false );
                                            m_FilterOtherArray[i].sprite.transform.localScale = new Vector3( scale,scale,scale );
                                            m_FilterOtherArray[i].sprite.transform.localRotation = Quaternion.Euler( 0,0, 45 );
                                            Effect.Util.SetParent(warnSprite.gameObject, m_FilterOtherArray[i].sprite.gameObject, false );
                                            break;
                                        // A kind without a case gets empty texts and stays hidden
                                        // without taking a slot.
                                        default:
                                            strName = string.Empty;
                                            strIcon = string.Empty;
                                            iconColor = Color.white;
                                            bIsEnable = false;
                                            break;
                                    }

                                    //ラベル設定
                                    Util.SetText(m_FilterOtherArray[i].label, Util.GetGuiText(strName));

                                    //画像設定
                                    Util.SetSprite(m_FilterOtherArray[i].sprite, strIcon);
                                    Util.SetColor(m_FilterOtherArray[i].sprite, iconColor);

                                    //ボタン設定
                                    Util.SetUpButton( goOther, gameObject, "__OnClickMaskOther", string.Empty, "Icon" );

                                    // 有効フラグ設定
                                    Util.SetActive(goOther, bIsEnable);

                                    if( bIsEnable )
                                    {
                                        // 有効時は加算
                                        iSelectCount++;
                                    }
                                }
                                break;
                        }
                        Util.SetActive(goLayout, false);
                    }

                    //ボタンの初期化
                    _Load();

                    //非表示に
                    Hide();
                }
                break;

            //-----------------------------------------
            //表示Action待ち
            case Status.WaitShow:
                {
                    // The window stays in WaitShow until the show loop of the layout controls
                    // reports that it is done.
                    if (IsShowHideLoopLayoutControl(true) == false)
                    {
                        return;
                    }

                    // フィルタを施すボタンの初期化
                    _UpdateButtonStatus(true);   

                    // Editing starts only after the button colours have been refreshed at once.
                    m_Status = Status.Edit;
                }
                break;

            //-----------------------------------------
            //非表示Action待ち
            case Status.WaitHide:
                {
                    // When the hide loop finishes: sleep, restore the back button's earlier
                    // visibility, then mark editing as finished.
                    if (IsShowHideLoopLayoutControl(false) == true)
                    {
                        //スリープへ
                        _SleepProduct();

                        //戻るボタンの表示状態を元に戻す
                        GuiManager.Instance.MainMenuShowHideBackButton( m_bIsBackButton );

                        //編集終了
                        m_Status = Status.FinishEdit;
                    }
                }
                break;

            //-----------------------------------------
            //以降、編集中
            case Status.Edit:
                {
                }
                break;

            case Status.FinishEdit:
                {
                }
                break;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Stored settings are reloaded on every show, so the window starts from the last saved
        // state, not from earlier unsaved edits.
        _Load();

        // フィルタを施すボタンの初期化
        _UpdateButtonStatus();   

        {
            // The select card window decides which other filters appear. If it is null, the other
            // filters keep their previous visibility and positions.
            GuiSelectCardWindow card = GuiManager.Instance.selectCard;
            if (card != null)
            {
                // Next visible slot. Only shown entries advance it, so the shown filters are
                // packed from slot 0.
                int iIdx = 0;
                switch (m_Param.m_Kind)
                {
                    case Kind.SkillCard:
                        break;

                    case Kind.Card:
                    case Kind.Dictionary:
                        for (int i = 0; i < (int)OtherFilterKind.Max; ++i)
                        {
                            OtherFilterKind kind = (OtherFilterKind)i;

                            //ボタン設定対応
                            bool bIsEnable = true;

                            switch (kind)
                            {
                                case OtherFilterKind.Lock: // 施錠フラグ
                                    // Lock is shown only outside the dictionary.
                                    bIsEnable = IsDictionary ? false : true;
                                    break;
                                case OtherFilterKind.Warn: // 注意フラグ
                                    // Warn needs both conditions: the window is not the
                                    // dictionary, and the thumbnail list is of kind CardDeck or
                                    // CardDeckGroup.
                                    bIsEnable = IsDictionary ? false : true;

                                    // カードデッキ画面時のみ注意フラグを表示する
                                    switch (card.m_ThumbnailList.kind)
                                    {
                                        case GuiCardThumbnailList.Kind.CardDeck:        // セット中の、カードデッキ画面 
                                        case GuiCardThumbnailList.Kind.CardDeckGroup:
                                            break;

                                        default:
                                            bIsEnable = false;
                                            break;
                                    }
                                    break;
                            }

                            // 表示非表示制御
                            Util.SetActive(m_FilterOtherArray[i].Obj, bIsEnable);
                            if( bIsEnable == false )
                            {
                                continue;
                            }

                            //位置設定
                            m_FilterOtherArray[i].Obj.transform.localPosition = _GetFilterOtherPos(iIdx);
                            ++iIdx;
                        }
                        break;
                }
            }
        }

        // Stores the back button's visibility before hiding it. The WaitHide step restores this
        // value.
        m_bIsBackButton = GuiManager.Instance.mainMenu.IsShowBackButton;
        //戻るボタンを非表示に
        GuiManager.Instance.MainMenuShowHideBackButton(false);

        //起動
        _WakeUpProduct();
        ShowHideLayoutControl(true);
        // The update loop now waits for the show animation before it allows edits.
        m_Status = Status.WaitShow;
    }

    protected override void OnHide()
    {
        base.OnHide();

        switch ( m_Param.m_Kind )
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
                // The saved sort array always has 5 places, and unused places hold -1, which _Load
                // skips. For example, [Rare, Level] saves as [3, 4, -1, -1, -1]. The three filter
                // masks are saved after it, truncated to ushort, so only the low 16 bits survive.
                int [] asTmp = new int[5];
                ushort job = 0;
                ushort attribute = 0;
                ushort other = 0;
                GuiSelectCardWindow win = GuiManager.Instance.selectCard;
                // The save slot depends on the warehouse flag and PresetIndex, the same values
                // _Load used to read it.
                bool isWareHouse = win.m_ThumbnailList.IsWareHouse;

                //ソート候補(IF対応するため最大5個で固定しておく）
                for (int i = 0; i < 5; ++i)
                {
                    asTmp[i] = i < m_SortKindList.Count ? (int)m_SortKindList[i] : -1;
                }

                //ソート保存
                if( IsDictionary )
                {
                    // The dictionary sort is saved without a preset or warehouse key.
                    Db.Api.SetCardSortBook(asTmp);
                }
                else
                {
                    Db.Api.SetCardSort(asTmp, PresetIndex, isWareHouse);
                }

                //職業マスク
                job = (ushort)FilterInfo.GetMask( m_FilterJobArray );

                //属性マスク
                attribute = (ushort)FilterInfo.GetMask( m_FilterAttrArray );

                //OTHERマスク
                other = (ushort)FilterInfo.GetMask( m_FilterOtherArray );

                //職業マスク保存
                Db.Api.SetCardJobFilter(job, IsDictionary, PresetIndex, isWareHouse);

                //属性マスク保存
                Db.Api.SetCardAttributeFilter(attribute, IsDictionary, PresetIndex, isWareHouse);

                // データに反映
                Db.Api.SetCardOtherFilter(other, IsDictionary, PresetIndex, isWareHouse);

                // APIにもフィルター設定
                _ApplyFilterSetting();

                // ソート情報を反映させる
                GuiManager.Instance.selectCard.m_ThumbnailList.SortKindList = m_SortKindList;

                break;
        }

        // 親にソートウインドウ終了の通知を出す
        GuiManager.Instance.selectCard._OnHideSortWindow();  // ソートウィンドウ削除が描かれるので、かならず最後に動かすこと

        //元に戻す
        ShowHideLayoutControl(false);
        // The update loop waits for the hide animation, then moves the window to FinishEdit.
        m_Status = Status.WaitHide;
    }

   /// <summary>
   /// Returns false whatever the caller passes, and leaves bEnableCollision unchanged.
   /// </summary>
   public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        //タブボタンは常に無効
        return false;
    } 

    /// <summary>
    /// ソートテキスト取得
    /// </summary>
    /// <param name="kind">ソート種別</param>
    /// <returns>テキスト取得キー</returns>
    public static string GetSortText(SortKind kind)
    {
		// The key is "$card_sort_" plus the value plus 2 in three digits. Job (0) gives
		// "$card_sort_002" and AutoSale (15) gives "$card_sort_017".
		string text = "$card_sort_" + ((int)kind + 2).ToString("D3");
	
		return text;
    }

    /// <summary>
    /// スキルカードソートテキスト取得
    /// </summary>
    /// <param name="kind">ソート種別</param>
    /// <returns>テキスト取得キー</returns>
    public static string GetCardSkillSortText( SkillCardSortKind kind )
    {
        // Returns null for Max or for any value without a case.
        string text = null;
        switch( kind )
        {
            case SkillCardSortKind.Type:
                return "$skill_card_008";

            case SkillCardSortKind.Attribute:
                return "$skill_card_009";

            case SkillCardSortKind.Rare:
                return "$skill_card_010";

            case SkillCardSortKind.NumberOwned:
                return "$skill_card_011";

            case SkillCardSortKind.Used:
                return "$skill_card_012";
        }

        return text;
    }

    /// <summary>
    /// 編集終了を判定します
    /// </summary>
    public bool IsFinish
    {
        // True once the hide animation has finished after OnHide.
        get { return m_Status == Status.FinishEdit; }
    }

    //============================================================
    //ツール関数

    //フィルター職業位置取
    private Vector3 _GetFilterJobPos(int idx)
    {
        // Six columns; x spacing is 300 for skill cards and 150 otherwise, and rows are 200 apart.
        // For cards, slot 7 gives column 1, row 1, so the entry sits at (150, -200) from
        // m_FilterJobBasePos.
        int iX = (idx % MAX_JOB_COL);  // x位置
        int iY = (idx / MAX_JOB_COL);  // y位置
       
        //skillカードソートは300,cardは150
        Vector3 iPos = m_FilterJobBasePos + new Vector3(iX * (IsSkillCard ? 300 : 150), -iY * 200);
        return iPos;
    }

    //フィルター「その他」位置取得
    private Vector3 _GetFilterOtherPos( int idx )
    {
        // Three columns 260 apart and rows 70 apart. Slot 1 gives (260, 0) from
        // m_FilterOtherBasePos.
        int iX = ( idx % MAX_OTHER_COL );   // x位置
        int iY = ( idx / MAX_OTHER_COL );   // y位置

        Vector3 pos = m_FilterOtherBasePos + new Vector3( iX * 260, -iY * 70 );
        return pos;
    }

    /// <summary>
    /// ロード
    /// </summary>
    private void _Load()
    {
        // Reads the saved settings into m_SortKindList and the filter flags, then copies the flags
        // into the thumbnail list. For skill cards only the copying step runs, and it does nothing
        // for that kind.
        GuiSelectCardWindow card = GuiManager.Instance.selectCard;

        switch ( m_Param.m_Kind )
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
                // 倉庫判定
                bool isWareHouse = card.m_ThumbnailList.IsWareHouse;

                // プリセット設定
                PresetIndex = (int)Db.Api.GetFilterType(isWareHouse);

                //ソート取得
                int[] asTmp = IsDictionary ? Db.Api.GetCardSortBook() : Db.Api.GetCardSort(PresetIndex, isWareHouse);

                //職業マスク取得
                ushort usJob = Db.Api.GetCardJobFilter(IsDictionary, PresetIndex, isWareHouse);

                //属性マスク取得
                ushort usAttribute = Db.Api.GetCardAttributeFilter(IsDictionary, PresetIndex, isWareHouse);

                // その他マスク取得
                ushort usOther = Db.Api.GetCardOtherFilter(IsDictionary, PresetIndex, isWareHouse);

                //ソート候補
                m_SortKindList.Clear();
                // Reads at most five entries and keeps only values from 0 to Max minus 1, so -1
                // padding and kinds past Max are dropped. [3, 4, -1, -1, -1] becomes [Rare,
                // Level]. Duplicates are kept.
                for (int i = 0; i < 5; ++i )
                {
                    if (i < asTmp.Length && 0 <= asTmp[i] && asTmp[i] < (int)SortKind.Max)
                    {
                        m_SortKindList.Add((SortKind)asTmp[i]);
                    }
                }

                //職業マスク
                FilterInfo.SetMask( m_FilterJobArray, usJob );

                //属性マスク
                FilterInfo.SetMask( m_FilterAttrArray, usAttribute );

                // その他マスク
                FilterInfo.SetMask( m_FilterOtherArray, usOther );

                break;
        }

        // APIにもフィルター設定
        _ApplyFilterSetting();
    }

    /// <summary>
    /// ボタン状態の更新
    /// </summary>
    private void _UpdateButtonStatus(bool bImmediateColor = false)
    {
        // For the skill card list the count and kinds come from m_SkillCardSortKindList; otherwise
        // they come from m_SortKindList.
        bool bFlag = IsSkillCard;
        int selectCnt = bFlag ? m_SkillCardSortKindList.Count : m_SortKindList.Count;
        // All badges are cleared first, so old numbers disappear after a key is removed.
        foreach (SortKindInfo info in m_SortKindInfoList)
        {
            info.ApplyNo = -1;
        }

        for (int i = 0; i < selectCnt; ++i)
        {
            // Numbers the badges by list position. A card SortKind passes through
            // SkillCardSortKind only as a cast and keeps its integer value. For example, after
            // Level is removed from [Rare, Level, Seed], Seed is renumbered to 1 and its badge
            // shows 2.
            int selectKind = (int)(bFlag ? m_SkillCardSortKindList[i] : (SkillCardSortKind)m_SortKindList[i]);
            m_SortKindInfoList[selectKind].ApplyNo = i;
        }

        // 5個選択状態の時は残りのソート欄のボタンをグレーアウトする
        if (selectCnt >= MAX_SORT_SELECT)
        {
            // With five keys chosen, only the chosen buttons stay enabled, so they can still be
            // removed.
            foreach( SortKindInfo info in m_SortKindInfoList )
            {
                Util.SetButtonEnable( info.m_Button, info.ApplyNo != -1 );
            }
        }
        else
        {
            foreach( SortKindInfo info in m_SortKindInfoList )
            {
                Util.SetButtonEnable( info.m_Button, true );
            }
        }

        // Job and attribute filters count as something to clear when any of them is on. Other
        // filters count when any of them is off, because Clear turns them all on.
        bool bIsSomethingSelect = false;
        if (m_FilterJobArray != null)
        {
            for( int i = 0; i < m_FilterJobArray.Length; ++i )
            {
                if( m_FilterJobArray[i].Enable )
                {
                    bIsSomethingSelect = true;
                    break;
                }
            }
        }

        if (m_FilterAttrArray != null)
        {
            for (int i = 0; i < m_FilterAttrArray.Length; ++i)
            {
                if (m_FilterAttrArray[i].Enable)
                {
                    bIsSomethingSelect = true;
                    break;
                }
            }
        }

        if (m_FilterOtherArray != null)
        {
            for (int i = 0; i < m_FilterOtherArray.Length; ++i)
            {
                if (!m_FilterOtherArray[i].Enable)
                {
                    bIsSomethingSelect = true;
                    break;
                }
            }
        }

        switch( m_Param.m_Kind )
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
                break;
        }

        // クリアボタンの制御
        Util.SetButtonEnable(m_ClearButtons, 0 < m_SortKindList.Count || bIsSomethingSelect, bImmediateColor);
    }

    /// <summary>
    /// フィルター設定をAPIに反映させる
    /// </summary>
    private void _ApplyFilterSetting()
    {
        // Rewrites the thumbnail list's three filter lists from the current flags. Each list is
        // cleared and refilled with the index values of the entries that are on.
        GuiSelectCardWindow card = GuiManager.Instance.selectCard;

        // カード調整
        switch ( m_Param.m_Kind )
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
            {
                // 職業
                List<Db.Api.JOB_TYPE> ignoreJobList = card.m_ThumbnailList.m_FilterJobList;
                // Clearing first keeps the list equal to the current flags instead of growing on
                // each call.
                ignoreJobList.Clear();
                for( int i = 0; i < m_FilterJobArray.Length; ++i )
                {
                    if( m_FilterJobArray[i].Enable )
                    {
                        // Index i is cast straight to the enum. This relies on the arrays being
                        // built in enum order in Init.
                        ignoreJobList.Add((Db.Api.JOB_TYPE)i);
                    }
                }

                // 属性
                List<Db.Api.CARD_ATTRIBUTE_TYPE> ignoreAttrList = card.m_ThumbnailList.m_FilterAttrList;
                ignoreAttrList.Clear();
                for( int i = 0; i < m_FilterAttrArray.Length; ++i )
                {
                    if( m_FilterAttrArray[i].Enable )
                    {
                        ignoreAttrList.Add( (Db.Api.CARD_ATTRIBUTE_TYPE)i );
                    }
                }

                // その他
                List<OtherFilterKind> ignoreOtherList = card.m_ThumbnailList.m_FilterOtherList;
                ignoreOtherList.Clear();
                for (int i = 0; i < m_FilterOtherArray.Length; ++i)
                {
                    if (m_FilterOtherArray[i].Enable)
                    {
                        ignoreOtherList.Add((OtherFilterKind)i);
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// クリックされた通し番号を取得
    /// </summary>
    /// <param name="go">クリックされたオブジェクト</param>
    /// <returns>通し番号</returns>
    private int _GetClickIndex(GameObject go)
    {
        // Parses the number after the colon in the object name: "__Attr___Button:4" splits into
        // "__Attr___Button" and "4", giving 4. The handlers pass the parent of the pressed object,
        // which is the object Init named.
        string strName = go.name;
        string[] nameParts = strName.Split(':');
        int ret = int.Parse(nameParts[1]);
        return ret;
    }

    //============================================================
    //サイン関数

    //--------------------------------------------------------
    //ボタン通知関数

    //sortKind button
    void __OnClickSortKindButton()
    {
        // The kind is read from the button name before the status check, so the log shows it even
        // when the click is ignored.
        SortKind kind = (SortKind)_GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);

        Util.ConsoleLog(MainLoop.IsTTY() ? String.Format("__OnClickSortKindButton() kind:{0}", kind) : string.Empty);

        //編集時のみ
        if (m_Status != Status.Edit)
        {
            return;
        }

        //存在したら削除
        if (m_SortKindList.Contains(kind))
        {
            //削除
            m_SortKindList.Remove(kind);
            // Removal clears this badge. _UpdateButtonStatus then renumbers the keys after it.
            m_SortKindInfoList[(int)kind].ApplyNo = -1;
        }
        //存在しないとき、適用ソート候補に空きがあったら追加
        else
        {
            //多い場合は機能しない
            if (m_SortKindList.Count >= MAX_SORT_SELECT)
            {
                // A sixth key is refused, and no sound plays.
                return;
            }

            //追加
            m_SortKindInfoList[(int)kind].ApplyNo = m_SortKindList.Count;
            // The badge number is the count before the add, so the new key takes the last place.
            m_SortKindList.Add(kind);
        }

        // システムSE再生
        Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );

        //ボタンのアクティブ更新
        _UpdateButtonStatus();
    }

    //MaskJob button
    void __OnClickMaskJob()
    {
        //クリックされた通し番号を取得
        int idx = _GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);

        // Filter clicks have no Edit check and toggle the entry in any state.
        Util.ConsoleLog( MainLoop.IsTTY() ? String.Format("__OnClickMaskJob() idx:{0}", idx) : String.Empty);

        // システムSE再生
        Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );

        //有効状態をトグルさせる
        m_FilterJobArray[idx].Enable = !m_FilterJobArray[idx].Enable;

        //ボタンのアクティブ更新
        _UpdateButtonStatus();
    }

    //MaskAttribute button
    void __OnClickMaskAttribute()
    {
        //クリックされた通し番号を取得
        int idx = _GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);

        Util.ConsoleLog( MainLoop.IsTTY() ? String.Format("__OnClickMaskAttribute() idx:{0}", idx) : String.Empty);

        // システムSE再生
        Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );

        switch ( m_Param.m_Kind )
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
                // For the skill card list, attribute clicks only play the sound and refresh the
                // buttons.
                m_FilterAttrArray[idx].Enable = !m_FilterAttrArray[idx].Enable;
                break;
        }

        //ボタンのアクティブ更新
        _UpdateButtonStatus();
    }

    // フィルター「その他」
    void __OnClickMaskOther()
    {
        // クリックされた通し番号を取得
        int idx = _GetClickIndex( UICamera.currentTouch.pressed.transform.parent.gameObject );

        Util.ConsoleLog( MainLoop.IsTTY() ? String.Format( "__OnClickMaskOther() idx:{0}", idx ) : String.Empty );

        // システムSE再生
        Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01, false);

        switch (m_Param.m_Kind)
        {
            case Kind.SkillCard:
                break;

            case Kind.Card:
            case Kind.Dictionary:
                //有効状態をトグルさせる
                m_FilterOtherArray[idx].Enable = !m_FilterOtherArray[idx].Enable;
                break;
        }
        //ボタンのアクティブ更新
        _UpdateButtonStatus();
    }

    //OK button
    void __OnClickSortButton_OK()
    {
        // OK closes the window. Saving happens in OnHide.
        __OnClickSortButton_OKClear(true);
    }

    //Clear button
    void __OnClickSortButton_Clear()
    {
        // Clear resets the choices inside the window only. Nothing is saved until the window
        // hides.
        __OnClickSortButton_OKClear(false);
    }

    //clear/ok logic
    void __OnClickSortButton_OKClear(bool bIsOk)
    {
        Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickSortButton_OKClear() " + bIsOk : String.Empty );

        // OK/解除の効果音選択再生
        Util.PlayDecideSE( bIsOk );

        // OK
        if (bIsOk)
        {
            //非アクティブに
            Hide();
        }
        // 解除
        else
        {
            switch ( m_Param.m_Kind )
            {
                case Kind.SkillCard:
                    break;

                case Kind.Card:
                case Kind.Dictionary:
                    // 有効状態を元に戻す
                    for( int i = 0; i < m_FilterJobArray.Length; ++i )
                    {
                        // Job and attribute filters go off while other filters go on.
                        // _UpdateButtonStatus treats that state as nothing to clear.
                        m_FilterJobArray[i].Enable = false;
                    }

                    for( int i = 0; i < m_FilterAttrArray.Length; ++i )
                    {
                        m_FilterAttrArray[i].Enable = false;
                    }

                    for( int i = 0; i < m_FilterOtherArray.Length; ++i )
                    {
                        m_FilterOtherArray[i].Enable = true;
                    }
                    break;
            }

            //ソートボタンを元に戻す
            foreach (SortKindInfo info in m_SortKindInfoList)
            {
                info.ApplyNo = -1;
            }

            //ソートを解除する
            m_SortKindList.Clear();
            // Both sort lists are emptied, whichever kind is shown.
            m_SkillCardSortKindList.Clear();

            // ボタンのアクティブ更新
            _UpdateButtonStatus();
        }
    }

    void __OnClickSkillCardSortKindButton()
    {
        // Follows the same pattern as the card sort handler, using m_SkillCardSortKindList for
        // membership.
        SkillCardSortKind kind = (SkillCardSortKind)_GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);

        Util.ConsoleLog(MainLoop.IsTTY() ? String.Format("__OnClickSkillCardSortKindButton() kind:{0}", kind) : string.Empty);

        //編集時のみ
        if( m_Status != Status.Edit )
        {
            return;
        }

        // 存在したら削除
        if( m_SkillCardSortKindList.Contains( kind ) )
        {
            //削除
            m_SkillCardSortKindList.Remove( kind );
            m_SortKindInfoList[(int)kind].ApplyNo = -1;
        }
        //存在しないとき、適用ソート候補に空きがあったら追加
        else
        {
            //多い場合は機能しない
            if( m_SortKindList.Count >= MAX_SORT_SELECT )
            {
                return;
            }

            //追加
            m_SortKindInfoList[(int)kind].ApplyNo = m_SortKindList.Count;
            m_SkillCardSortKindList.Add( kind );
        }

        // システムSE再生
        Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01, false);

        //ボタンのアクティブ更新
        _UpdateButtonStatus();
    }

    //============================================================
    //			エンド・オブ・ファイル
    //============================================================
}
