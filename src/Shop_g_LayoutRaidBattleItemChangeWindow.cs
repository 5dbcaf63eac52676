/*
 * g_RaidBattleItemChangeDisplay binds named child widgets of an item panel and fills them from a
 * PartyItem: icon, title, count, description, sold-out note, trade-term label and rate label. Set
 * stores the item and must run before OnUpdate does anything, because OnUpdate and the private
 * icon helpers read m_PartyItem. For stamps, Set requests an atlas load and the stamp atlas is
 * applied later by SetIcon, which both Set and OnUpdate call. Two window wrappers own one display
 * each. The first also drives an exchange detail row whose count starts at 1, while the second
 * disables the note, hides the term and writes the exchange count into its text.
 */
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using Ixrelin.Party;

public class g_RaidBattleItemChangeDisplay {
	private GameObject m_Obj;
	private PartyManager.PartyItem m_PartyItem;
	public UISprite m_TargetItemIcon;
	private UILabel m_TargetItemLabel;
	private UILabel m_TargetItemNum;
	private UILabel m_TargetItemDesc;
	private UILabel m_LabelTerm;
	private UILabel m_LabelFair;
	private UILabel m_Note;

	private CardDisplayInfo m_CardDisplayInfo;
	/// <summary>
	/// Set only when the item is a stamp; SetStampIcon later uses it to fetch the stamp atlas.
	/// </summary>
	private int m_StampImageId; 

	private bool m_bEnableNote = true;

	/// <summary>
	/// When false, IsActiveIcon also requires that some exchange is possible. It must be set before
	/// Set to affect the colours chosen there.
	/// </summary>
	private bool m_IsActiveLackItem = true;

	public g_RaidBattleItemChangeDisplay( GameObject go ) {
		m_Obj  = go;
		m_TargetItemIcon = Util.GetComponent<UISprite>(go, "Sprite_Icon");
		m_TargetItemLabel = Util.GetComponent<UILabel>(go, "Label_Title2");
		m_TargetItemNum = Util.GetComponent<UILabel>(go, "Label_Num2");
		m_TargetItemDesc = Util.GetComponent<UILabel>(go, "Label_Title1");
		Util.SetupElectricBulletinBoard(m_TargetItemDesc);
		m_LabelTerm = Util.GetComponent<UILabel>(go, "Label_Date");
		m_LabelFair = Util.GetComponent<UILabel>(go, "Label_Date2");
		m_Note = Util.GetComponent<UILabel>(go, "Label_Bonus");

		m_CardDisplayInfo = new CardDisplayInfo();
		m_CardDisplayInfo.SetUp(m_TargetItemIcon);
	}

	/// <summary>
	/// Set reads this value once to enable the note, and OnUpdate does not reapply it, so it has to
	/// be changed before Set.
	/// </summary>
	public bool EnableNote {
		get {
			return m_bEnableNote;
		}
		set {
			m_bEnableNote = value;
		}
	}

	public void SetTermActive(bool isActive) { 
		Util.SetActive(m_LabelTerm, isActive);
	}

	public void SetActiveLackIcon(bool isActive) { 
		m_IsActiveLackItem = isActive; 
	}

	public void Set(PartyManager.PartyItem partyItem) {
		m_PartyItem = partyItem;

		string name;
		string titleId;
		string titleNum;
		string imageId;
		Util.GetMailItemInfo( partyItem.mailItem, out name, out titleId, out titleNum, out imageId, -1 );

		// アイテムラベルから、該当画像を取得する
		DbManager.ItemLabel label = Ixrelin.Db.Api.GetItemLabel(partyItem.mailItem.sItem);
		// The icon sprite is set from the item label's image type before the stamp or card branch
		// adjusts it.
		Util.SetSprite(m_TargetItemIcon, label.imageType);

		// 装備か？
		HashedSheet.HashedRecord equip = partyItem.mailItem.getEquipment();

		// スタンプか？
		if( partyItem.mailItem.isStamp() ) {

			// 画像非表示
			Util.SetActive( m_CardDisplayInfo.m_Obj, false );
			// スタンプ表示
			SetActiveStamp(true);

			// The stamp's image name is turned into an id and a load is requested. Until that
			// atlas is available, SetStampIcon falls back to the question icon.
			RecordSheetTwo2.SheetRecordTwo stamp = partyItem.mailItem.getStamp();
			m_StampImageId = Util.GetImageStringToId(stamp.GetImageName());
			GuiManager.Instance.StampManager.LoadRequest(m_StampImageId);
		}
		else {
			// 画像表示
			Util.SetActive( m_CardDisplayInfo.m_Obj, true);
			// スタンプ非表示
			SetActiveStamp(false);

			m_CardDisplayInfo.SetMailItem(partyItem.mailItem);
			m_CardDisplayInfo.m_CardDisplayItem.OnUpdate();
			// The card display is shown as active only under the same rule that colours stamp
			// icons.
			m_CardDisplayInfo.m_CardDisplayItem.Active = IsActiveIcon();
		}

		Util.SetText(m_TargetItemLabel, Util.GetGuiText(titleId));
		Util.SetText(m_TargetItemNum, Util.GetGuiText(titleNum));
		Util.SetText(m_TargetItemDesc, Util.GetGuiText(partyItem.mailItem.sSentence)); 

		// 解説 品切れ表示
		string noteText = partyItem.IsSale() && !partyItem.CanExchangeAny() ?
			"$mb_shop_05" : 
			string.Empty;
		// The note is filled only when the item is on sale but nothing can be exchanged. For
		// example, IsSale true and CanExchangeAny false gives "$mb_shop_05", and every other case
		// gives an empty string.
		Util.SetText(m_Note, Util.GetGuiText(noteText));
		Util.SetEnable( m_Note, m_bEnableNote );

		// 取引期間表示
		string term = string.Empty;
		Color termColor = Color.yellow;
		// There are three cases. Not on sale gives red "$mb_shop_11", on sale with an end time
		// gives yellow "$mb_shop_12", and on sale without one gives an empty yellow text.
		if (!partyItem.IsSale()) {
			term = "$mb_shop_11";
			termColor = Color.red;
		}
		else if (partyItem.HasEndTimeAll()) {
			term = "$mb_shop_12";
		}
		// Both the label colour and its effect colour are set, so the outline matches the text.
		Util.SetColor(m_LabelTerm, termColor);
		Util.SetLabelEffectColor(m_LabelTerm, termColor);
		Util.SetText(m_LabelTerm, Util.GetGuiText(term));

		// 交換レート表示
		GuiText text = new GuiText("$mb_shop_09");
		// The rate text is empty unless the party item is flagged fair.
		string rateText =  partyItem.fair ? string.Format( text.GetText() ) : string.Empty;
		Color rateColor = new Color(0.9f, 0.6f, 0.0f);

		Util.SetColor(m_LabelFair, rateColor);
		Util.SetLabelEffectColor(m_LabelFair, rateColor);
		Util.SetText(m_LabelFair, Util.GetGuiText(rateText)); 

		// Icon
		SetIcon();
	}

	public void OnUpdate() {
		// 登録されているアイテムがない場合は何もしない
		if( m_PartyItem == null ) return;

		// This is reapplied on every update while no exchange is possible, so the note keeps
		// flashing between white and red.
		if( !m_PartyItem.CanExchangeAny() ) {
			Util.SetFlushColor( m_Note, Color.white, Color.red );
		}

		SetIcon();

	}

	// アクティブのチェック
	private bool IsActiveIcon(){

		// 販売中か
		if( m_PartyItem.IsSale() ) {
			//不足アイテムアイコンを表示しない仕様なら
			if(!m_IsActiveLackItem){
					//可能な交換があるか
				return m_PartyItem.CanExchangeAny();
			}

			// On sale with lack icons allowed gives true, on sale without them depends on
			// CanExchangeAny, and not on sale always gives false.
			return true;
		}else{
			return false;
		}
	}

	// スタンプアイコン表示
	private void SetActiveStamp( bool isActive ) {
		Util.SetEnable( m_TargetItemIcon, isActive );
		if( !isActive )
			return;		// 表示しなくて良い
		
		// 取引可能とそうではないときで色が変わる
		Color color = IsActiveIcon() ? Color.white : Color.gray;
		// Only reached when enabling, and it reads m_PartyItem, which Set assigns before calling
		// this.
		m_TargetItemIcon.color = color;
	}

	// カード、装備間　
	private void SetIcon() {
		// カードか　装備か
		if( m_PartyItem.mailItem.isCard() || m_PartyItem.mailItem.isEquipment() ) {
			// Cards and equipment use the card display, stamps use the loaded stamp atlas, and
			// every other type shows the question icon.
			SetDefauiltIcon();
		}
		// スタンプか
		else if( m_PartyItem.mailItem.isStamp() ) { 
			SetStampIcon();
		}
		else {
			Util.SetQuestion(m_TargetItemIcon);
		}
	}

	private void SetDefauiltIcon() {
		// The card display is refreshed only once a thumbnail exists.
		if( m_CardDisplayInfo.m_CardDisplayItem.Thumbnail != null ) {
			m_CardDisplayInfo.m_CardDisplayItem.OnUpdate();
		}
	}

	private void SetStampIcon() {
		// SetAtlas returns false when the stamp atlas is not yet available, and the question icon
		// is shown instead until a later update succeeds.
		if( Util.SetAtlas( m_TargetItemIcon, GuiManager.Instance.StampManager.GetAtlas( m_StampImageId ) ) ){
			return;     // アトラスがあったので大丈夫
		}
		else {
			Util.SetQuestion(m_TargetItemIcon);
		}
	}
}

public class g_LayoutRaidBattleItemChangeWindow
{
  public GameObject m_Obj;
  public GameObject m_OKButton;
  public GameObject m_CancelButton;
  public GameObject m_Listener;
  public GuiItemsExchangeDetailList.g_RaidBattleItemChangeScrollItem2 m_DetailInfo;

  private g_RaidBattleItemChangeDisplay m_TargetItemInfo;
  private UILabel m_HeaderLabel;
  private UILabel m_Desc;

  public g_LayoutRaidBattleItemChangeWindow( GameObject go, GameObject listener ) 
  {
    m_Obj = go;
    m_Listener = listener;

    // Each part is looked up by layout-control name on the GuiProduct of the given object.
    GuiProduct product = go.GetComponent<GuiProduct>();

    GameObject itemDisplay = product.GetLayoutControl("ItemDisplay");
    m_TargetItemInfo = new g_RaidBattleItemChangeDisplay(itemDisplay);

    go = product.GetLayoutControl("UniqueName");
    m_HeaderLabel = Util.GetComponent<UILabel>(go, "Label_header", true);
    
    go = product.GetLayoutControl("ItemList");
    // The list row's own button is deactivated and the collider is removed from its drag
    // background, so the row here is display only.
    Util.SetActive(Util.GetComponent<UIButton>(go, "Button", false).gameObject, false);
    Util.RemoveComponent<BoxCollider>(Util.GetComponent<UIDragScrollView>(go, "BgColider", true).gameObject, true);
    m_DetailInfo = new GuiItemsExchangeDetailList.g_RaidBattleItemChangeScrollItem2(go);
    m_DetailInfo.ShowHideVolume(true);

    go = product.GetLayoutControl("Text");
    m_Desc = Util.GetComponent<UILabel>(go, "Label_header", true);

    m_OKButton = product.GetLayoutControl("Button_OK");
    m_CancelButton = product.GetLayoutControl("Button_Cancel");

    Util.SetButtonEnable( m_Obj, true );
  }

  public void Set( GuiItemsExchangeDetailList.ItemInfo itemInfo ) {
    m_TargetItemInfo.Set(itemInfo.m_PartyItem);
    m_DetailInfo.Set(itemInfo.m_ExchangeInfo);
    // The detail row's exchange count is set to 1 before SetUpVolume attaches the listener.
    m_DetailInfo.m_ExchangeInfo.exchangeNum = 1;
    m_DetailInfo.SetUpVolume(m_Listener);
    m_DetailInfo.ShowHideTermLabel(false);

    // ヘッダー
    Util.SetText(m_HeaderLabel, Util.GetGuiText("$mb_shop_win_01"));

    // テキスト
    Util.SetText( m_Desc, Util.GetGuiText("$mb_shop_win_04") );
  }

  public void OnUpdate() {
    m_TargetItemInfo.OnUpdate();
  }

}

public class g_LayoutRaidBattleItemChangeWindow2 
{
  public GameObject m_Obj;
  public GameObject m_OKButton;
  
  private g_RaidBattleItemChangeDisplay m_TargetItemInfo;
  private UILabel m_HeaderLabel;
  private UILabel m_Desc;

  public g_LayoutRaidBattleItemChangeWindow2( GameObject go ) 
  {
    m_Obj = go;

    GuiProduct product = go.GetComponent<GuiProduct>();

    // アイテム情報
    GameObject itemDisplay = product.GetLayoutControl("ItemDisplay");
    m_TargetItemInfo = new g_RaidBattleItemChangeDisplay(itemDisplay);
    // Disabled before any Set call, so the note label stays disabled in this window.
    m_TargetItemInfo.EnableNote = false;

    // 交換完了
    go = product.GetLayoutControl("UniqueName");
    m_HeaderLabel = Util.GetComponent<UILabel>(go, "Label_header", true);
    
    // テキスト
    go = product.GetLayoutControl("Text");
    m_Desc = Util.GetComponent<UILabel>(go, "Label_header", true);

    // OK
    m_OKButton = product.GetLayoutControl("Button_OK");

    Util.SetButtonEnable( m_Obj, true );
  }

  public void Set( GuiItemsExchangeDetailList.ItemInfo itemInfo ) {
    m_TargetItemInfo.Set(itemInfo.m_PartyItem);

    // 期間非表示
    m_TargetItemInfo.SetTermActive(false);

	// ヘッダー
    Util.SetText(m_HeaderLabel, Util.GetGuiText("$mb_shop_win_11"));

	// テキスト
    string format = string.Format(new GuiText("$mb_shop_win_14").GetText(), itemInfo.m_ExchangeInfo.exchangeNum.ToString());
    Util.SetText( m_Desc, Util.GetGuiText(format) );
  }

  public void OnUpdate() {
    m_TargetItemInfo.OnUpdate();
  }
}
