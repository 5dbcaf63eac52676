/*
 * Runs the card composition menu as a per-frame state machine in OnUpdateProduct, keyed on
 * m_Status. The Init state builds every layout window once, BeginMenu hooks the shared thumbnail
 * list and card detail callbacks, and the user then picks a base card and either material cards
 * or, in revival mode, a revival type. Pressing the composite button runs a chain of confirmation
 * checks before one combined network request is sent. After the reply, the result sequence plays
 * experience, level, stone factor, ability, awakened auto-ability, skill expansion and revival
 * ticket steps in that order, each waiting on a fade, a timer or a tap routed through
 * __OnClickCardDetailCollisionMask. Shared state lives mainly in m_Status, m_CheckKind,
 * m_CompositSrcItemInfo (the base card), m_CompositAfter (the predicted card from
 * Db.Api.SetCompCardList) and m_GetExpValue, and the nested classes fill single windows from card
 * data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Effect;
using Ixrelin.Db;
using Ixrelin.App;
using Ixrelin.Utility;
using Ixrelin.Network;
using static Ixrelin.Db.Api;
using Ixrelin.Sound;
using dto = Ixrelin.DataSheet;
using Ixrelin.DataSheet;
using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;
using Constants = Ixrelin.Gui.Constants;
using Db = Ixrelin.Db;
using App = Ixrelin.App;
using Network = Ixrelin.Network;
using Effect = Ixrelin.Effect;
using Battle = Ixrelin.Battle;


/// <summary>
/// Implements IPressEvent so the base-card thumbnail built by CompositSrcDisplayItem can pass long
/// presses to GuiOnLongPress; the press callback itself is an empty stub.
/// </summary>
public class GuiCardComposit : GuiBaseMenu, GuiTouchEventComponent.IPressEvent
{
	/// <summary>
	/// Passed to Api.SetupSort for every level-up, revival ticket, revival info and revival list
	/// window built here; the editing panel and the three preview windows are created without it.
	/// </summary>
	const int COMPOSIT_RESULT_DEPTH_OFFSET = 30;

	/// <summary>
	/// Capacity shown as the denominator of the "selected/5" material label that
	/// _UpdateCompositInfo writes into the select card window.
	/// </summary>
	public const int MAX_MATERIAL_CARD = 5;

	/// <summary>
	/// Show and hide fade time given to every layout window set up here. StoneBonusDisplayItem also
	/// uses it as the ping-pong tween time and as the amount added to each RGB channel of the pulse
	/// colour.
	/// </summary>
	public const float COMPOSIT_CARD_FADE_TIME = 0.250f;
	public const float COMPOSIT_CARD_FADE_TIME_HIDE = 1.000f;
	/// <summary>
	/// Saturation given to the HSV colour tweens that flash the percentage labels of the two
	/// success-rate gauges.
	/// </summary>
	const float COMPOSIT_VALUE_SATURATE = 0.200f;

	/// <summary>
	/// One value per state of OnUpdateProduct. Each state named Wait...User is left only through
	/// __OnClickCardDetailCollisionMask; the other Wait states poll a fade, a timer, a task id or a
	/// message box every frame.
	/// </summary>
	public enum Status
	{
		Init,
		WaitBuildList,				// 選択リストの構築待ち
		InitLayout,
		WaitShow,					// 表示待ち
		WaitHide,					// 非表示待ち
		WaitUpdateCommand,			// 更新結果のコマンド応答待ち
		WaitEditComposit,
		WaitSelectMaterialCard,		// 素材のカードを選択してください
		WaitSelectMaterialCardGroup,// 素材のカードを選択してください
		CreateCompositCommand,		// 合成コマンド発行
		WaitCompositCommand,		// 合成コマンドの応答待ち
		SetUpCompositStage,			// 合成ステージの準備開始
		WaitLoadCompositStage,		// 合成ステージの準備完了待ち
		CompositStage,				// 合成ステージの初期表示
		WaitCompositStage,			// 合成ステージの表示待ち
		StartCompositResult,		// 合成結果の表記を開始
		ShowExpAnim,
		WaitShowExpWindow,
		UpdateExpAnim,				// 経験値加算アニメ
		WaitExpUser,				// 経験値加算結果が出ている状態
		ShowExpLevelUp,				// レベルアップ演出開始
		WaitExpLevelUpAnim,			// レベルアップ待ち
		WaitExpLevelUpUser,
		ShowColorStoneLevelUp,		// 属性変化演出開始
		WaitShowColorStoneLevelUpEffect,
		WaitShowColorStoneLevelUp,
		WaitColorStoneLevelUpAnim,	// 属性変化待ち
		WaitColorStoneLevelUpUser,
		ShowAbilityLevelUp,			// 精神力変化演出開始
		WaitShowAbilityLevelUpEffect,
		WaitShowAbilityLevelUp,
		WaitAbilityLevelUpAnim,		// 精神力変化待ち
		WaitAbilityLevelUpUser,
		ShowAutoAbilityLevelUp,		// オートアビリティ上昇
		WaitShowAutoAbilityLevelUpEffect,
		WaitShowAutoAbilityLevelUp,
		WaitAwakeAutoAbilityFlow,
		WaitAutoAbilityLevelUpUser,	// オートアビリティ
		WaitHideAutoAbilityWindow,	// オートアビリティ
		CheckNextAutoAbility,		// オートアビリティ
		ShowExpand,
		WaitExpand,
		ShowRivival,				// 死んカウント
		WaitRivival,
		WaitRivivalUser,
		WaitHideRivivalWindow,
		CheckCompositCard,			// カード合成確認
		AskCompositCard,
		WaitCompositResult,			// 合成結果待ち
		HideCompositResult,			// 合成結果表示終了
		WaitHideCompositResult,		// 合成結果表示終了待ち
		WaitCompositErrorMsg,		// 合成エラーメッセージ待ち
		WaitShowSelectRevivalComposit,
		WaitSelectRevivalComposit,
		AskBuyTicket,
		WaitRevivalBuyFlow,
		WaitCardPreviewBegin,
		WaitCardPreviewBeginFade,
		WaitCardPreviewEnd,
		WaitCardPreviewEndFade,

		WaitSelectCard,
		WaitShowSelectCard,
		WaitHideSelectCard,
		BeginMenu,
		End
	}

	/// <summary>
	/// Order of the checks run by CheckCompositCard before a composition is sent. m_CheckKind
	/// counts from TransferCard (0) up to Max, and reaching Max moves to CreateCompositCommand, so
	/// reordering members reorders the confirmation dialogs the user sees.
	/// </summary>
	enum CheckKind
	{
		TransferCard,
		WakeAutoAbility,
		CharmMaterrialEx,
		CharmMaterrial,
		RareCard,
		Expand,
		Max
	}

	// UI Window
	Status m_Status = Status.Init;
	/// <summary>
	/// Current CheckKind as an int; __OnCompositDoIt resets it to 0, and AskCompositCard reads it
	/// to know which dialog it is waiting on.
	/// </summary>
	int m_CheckKind;
	GameObject m_TitleObj;
	/// <summary>
	/// Editing panel holding the material list, the group and composite buttons, the cost label and
	/// the arrow; several states wait on its show/hide loop before moving on.
	/// </summary>
	GuiProduct m_CardCompositionSettingProduct;

	/// <summary>
	/// Delegate instances are kept in fields so OnHide can remove the same objects it added in
	/// BeginMenu.
	/// </summary>
	EventDelegate	m_OnCardClick;
	EventDelegate	m_OnCardLongPress;
	
	/// <summary>
	/// Added to the card detail's collision-mask click list in BeginMenu, so taps on the result
	/// screen reach __OnClickCardDetailCollisionMask.
	/// </summary>
	EventDelegate	m_OnClickCardDetailCollisionMask;
	GuiCardDetailInfoMenu m_CardDetailInfo;
	/// <summary>
	/// Status saved by _BeginShowCardDetail before a card preview; the preview states restore it
	/// and _OnSwitchCardDetail picks which windows to swap from it.
	/// </summary>
	Status m_BeforeCardDetailInfoStatus;

	/// <summary>
	/// Indexes both product arrays. Init writes slots 0, 1 and 2 with literal indexes, so Level,
	/// Element and Ability must stay the first three members.
	/// </summary>
	public enum WindowKind
	{
		Level,
		Element,
		Ability,
		AutoAbility,
		Rivival,
		RevivalCompositResult,
		RevivalCompositSelect,
		Max
	}
	/// <summary>
	/// Preview windows shown while editing; Init fills only the Level, Element, Ability and Rivival
	/// slots, so the other slots stay null.
	/// </summary>
	GuiProduct[] m_CompositWindowProduct = new GuiProduct[(int)WindowKind.Max];
	/// <summary>
	/// Result windows shown after a composition; every slot is filled when its creation succeeds,
	/// and loops over the array check each entry for null.
	/// </summary>
	GuiProduct[] m_LevelUpWindowProduct = new GuiProduct[(int)WindowKind.Max];

	// Input Object
	CompositSrcDisplayItem m_CompositSrcDisplayItem;
	/// <summary>
	/// Copy of the base card display placed in the level-up window; it is built without a press
	/// listener, so it has no touch or button handling.
	/// </summary>
	CompositSrcDisplayItem m_CompositSrcLevelUpDisplayItem;
	/// <summary>
	/// Stone bonus block of the base card inside the editing card window; also driven by
	/// TutorialUpdate.
	/// </summary>
	StoneBonusDisplayItem m_CompositSrcElementBonus;
	/// <summary>
	/// Stone bonus block in the element preview window; _ShowHideCompositWindow fills it from
	/// m_CompositAfter when that window is shown.
	/// </summary>
	StoneBonusDisplayItem m_NextElementBonusDisplayItem;

	// Base Info
	g_FieldBattleBonusItem m_CompositSrcAutoAbility;
	/// <summary>
	/// Counters on the editing card window: the first reports wake auto-abilities, the second
	/// ability skills, both as "current/max".
	/// </summary>
	g_FieldBattleBonusItem m_CompositSrcExpand;

	/// <summary>
	/// Predicted card returned by Db.Api.SetCompCardList for the current base and materials. The
	/// result sequence compares it with the base card to decide which windows to play;
	/// HideCompositResult clears it.
	/// </summary>
	Ixrelin.Db.DbManager.CardInfo m_CompositAfter;
	GuiAutoAbilityList.AbilityDisplayItem m_CompositSrcAbilityDisplayItem;

	/// <summary>
	/// Sort or filter status of the thumbnail list saved when leaving base card selection and put
	/// back when returning to it.
	/// </summary>
	GuiCardThumbnailList.StatusType m_CompositSrcStatus;
	/// <summary>
	/// Same saved status for the material selection list, kept apart so both lists remember their
	/// own setting.
	/// </summary>
	GuiCardThumbnailList.StatusType m_CompositMaterialStatus;

	/// <summary>
	/// Holds the base card; a null Card means no base card is chosen yet, which several methods
	/// check before working.
	/// </summary>
	GuiCardThumbnailList.ItemInfo m_CompositSrcItemInfo = new GuiCardThumbnailList.ItemInfo();

	/// <summary>
	/// Ability block in the ability preview window, filled from m_CompositAfter by
	/// _UpdateCompositInfo.
	/// </summary>
	GuiAutoAbilityList.AbilityDisplayItem m_NextAbilityDisplayItem;
	/// <summary>
	/// Wraps the material list host; its tweens move the material cards during the composition
	/// stage animation.
	/// </summary>
	StageInfo m_StageInfo;

	GuiCardCompositMaterialList m_MaterialCardList;
	int m_SelectMaterialCardSlot = -1;
	GuiSellRareCardConfrimWindow m_SellRareCardConfrimWindow;
	
	
	// Ariow
	GameObject m_CompositArrowObj;
	GuiProduct m_CompositArrowProduct;
	TweenPosition m_CompositArrowTween;

	GameObject m_TutorialWindow;
	GameObject m_CompositDoItButton;
	GameObject m_SelectMaterialGroupButton;
	UILabel m_SelectMaterialGroupLabel;
	UILabel m_LabelCompositGil;

	/// <summary>
	/// Forwards to the stone bonus block of the base card so tutorial code can drive its demo
	/// animation.
	/// </summary>
	public void TutorialUpdate (bool reset = false)
	{
		m_CompositSrcElementBonus.TutorialUpdate (reset);
	}
	public GameObject TutorialWindow
	{
		get { return m_TutorialWindow; }
	}
	/// <summary>
	/// Local indexes of the cards the tutorial lets the user pick while m_bTutorialSelectCard is
	/// set.
	/// </summary>
	List<int>	m_TutorialSelectCardList = new List<int>();
	public List<int> TutorialSelectCardList
	{
		get { return m_TutorialSelectCardList;}
	}
	/// <summary>
	/// When true, _OnSelectCardClickEvent ignores every card whose local index is not in
	/// m_TutorialSelectCardList.
	/// </summary>
	bool		m_bTutorialSelectCard = false;
	public bool TutorialSelectCard
	{
		get { return m_bTutorialSelectCard;}
		set { m_bTutorialSelectCard = value;}
	}
	/// <summary>
	/// One-shot callback fired when a permitted tutorial card is picked.
	/// </summary>
	EventDelegate	m_TutorialSelectCardEvent;
	public EventDelegate TutorialSelectCardEvent
	{
		get { return m_TutorialSelectCardEvent;}
		set { m_TutorialSelectCardEvent = value;}
	}
	public GameObject TutorialSrcCardLvObj
	{
		get { return m_CompositSrcDisplayItem.Obj;}
	}
	public GameObject TutorialSrcCardAbilityObj
	{
		get { return m_CompositSrcAbilityDisplayItem.Obj;}
	}
	public GameObject TutorialSrcCardStoneObj
	{
		get { return m_CompositSrcElementBonus.Obj;}
	}
	/// <summary>
	/// Looks up the collider under the button at call time; the result is null if the button has no
	/// BoxCollider child.
	/// </summary>
	public BoxCollider TutorialMaterialGroupButtonCol
	{
		get { return m_SelectMaterialGroupButton.GetComponentInChildren<BoxCollider>();}
	}
	public BoxCollider TutorialCompositDoItButtonCol
	{
		get { return m_CompositDoItButton.GetComponentInChildren<BoxCollider>();}
	}
	/// <summary>
	/// Only Level, Element, Ability and Rivival slots are filled in m_CompositWindowProduct, so
	/// other kinds have no window here.
	/// </summary>
	public GameObject TutorialGetCompositWindow(WindowKind kind)
	{
		return  m_CompositWindowProduct[(int)kind].gameObject;
	}
	/// <summary>
	/// Every result window kind is filled when its layout was created, so any WindowKind below Max
	/// can be asked for.
	/// </summary>
	public GameObject TutorialGetLevelUpWindow(WindowKind kind)
	{
		return  m_LevelUpWindowProduct[(int)kind].gameObject;
	}
	/// <summary>
	/// Clears the field before Execute so the handler fires once and may register a new event for
	/// the next step.
	/// </summary>
	void _TutorialSelectCardEventDelegate()
	{
		if(m_TutorialSelectCardEvent != null)
		{
			var tmp = m_TutorialSelectCardEvent;
			m_TutorialSelectCardEvent = null;
			tmp.Execute();
		}
	}

	/// <summary>
	/// The select card window is owned by GuiManager and shared with other menus, which is why
	/// OnHide removes everything this menu added to it.
	/// </summary>
	GuiSelectCardWindow selectCard
	{
		get { return GuiManager.Instance.selectCard; }
	}

	public Status status
	{
		get { return m_Status; }
	}

	/// <summary>
	/// True once WaitUpdateCommand has finished the sync after OnHide and put the product to sleep.
	/// </summary>
	public bool IsEnd
	{
		get { return m_Status == Status.End; }
	}

    // Level UP
	int m_iLevelUpSEHandle = -1;

    // Ability Level
	StoneBonusDisplayItem m_LevelUpElementBonus;
	/// <summary>
	/// Stone count block in the element level-up window, filled from m_CompositAfter in
	/// ShowColorStoneLevelUp.
	/// </summary>
	GuiCardDeck.ColorStoneDisplayItem m_LevelUpColorStone;
	/// <summary>
	/// Revival ticket window shown in the result sequence; its Set shows the owned ticket count.
	/// </summary>
	RevivalTicketWindow m_LevelUpRevivalTicketWindow;
	/// <summary>
	/// Revival ticket window shown while editing; its Set shows the count passed in.
	/// </summary>
	RevivalTicketWindow m_PreviewRevivalTicketWindow;
	
    // Gauge
	SliderInfo m_CompositGaugeAbility = null;
	/// <summary>
	/// Colour tween on the ability gauge label, enabled only when a charm material flash is
	/// reported by Db.Api.
	/// </summary>
	GuiTweenHsvColor m_CompositGaugeAbilityTweenHsvColor = null;
	SliderInfo m_CompositGaugeColorStone = null;
	GuiTweenHsvColor m_CompositGaugeColorStoneTweenHsvColor = null;

	AbilityLevelUpDisplayItem m_AbilityLevelUpDisplayItem;

	/// <summary>
	/// Button message components created by _CreateWarehouse in BeginMenu; OnHide destroys them and
	/// empties the list.
	/// </summary>
	List<UIButtonMessage> m_ButtonMessageList = new List<UIButtonMessage>();
	/// <summary>
	/// Window and button skins switched together between the default and warehouse looks by
	/// _ShowHideCompositWindow.
	/// </summary>
	List<WindowSkin>	m_WindowSkinList	= new List<WindowSkin>();
	List<ButtonSkin>	m_ButtonSkinList = new List<ButtonSkin>();

	/// <summary>
	/// Last visibility applied to each optional preview window, so _ShowHideCompositWindow calls
	/// ShowHideLayoutControl only when the wanted state differs. They start true because Init-time
	/// windows begin shown.
	/// </summary>
	bool m_bShowHideColorStoneGauge = true;
	bool m_bShowHideAbilityGauge = true;
	bool m_bShowHideRivival = true;
	bool m_bShowHideRivivalComposit = true;

	/// <summary>
	/// False when the current cost cannot be paid; WaitEditComposit then flashes the cost label red
	/// every frame.
	/// </summary>
	bool m_bIsGilOK = true;
	/// <summary>
	/// Whether the material list last showed the warehouse, restored the next time material
	/// selection opens.
	/// </summary>
	bool m_bIsWareHouseCompositMaterialGroup = false;

	/// <summary>
	/// Animated counter for the experience bar; UpdateExpAnim steps it each frame and reads Value.
	/// </summary>
	ValueCountAnimation m_ExpValueCount = new ValueCountAnimation ();
	/// <summary>
	/// Total experience gained from the current materials, shown as text.
	/// </summary>
	int m_GetExp;
	/// <summary>
	/// Experience still to be spread over levels during the result sequence; each counting round
	/// takes part of it.
	/// </summary>
	int m_GetExpValue;
	/// <summary>
	/// Set when the user taps during counting or when stage direction is disabled; a level-up then
	/// spends all remaining experience at once.
	/// </summary>
	bool m_bIsSkipExpAnim = false;
	/// <summary>
	/// Shared timer reused by several timed states; some states preset it to 1.0 so the following
	/// wait ends as soon as its other condition holds.
	/// </summary>
	float m_CompositStageTime;
	
	/// <summary>
	/// Sum of revival tickets the current materials would give, from _GetCompositRivivalCount.
	/// </summary>
	int m_GetRivivalCount;

	/// <summary>
	/// Status marks removed from the base card thumbnail when CompositSrcDisplayItem builds it.
	/// </summary>
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[]
	{
		GuiCardThumbnailList.CardDisplayItem.StatusObj.DEAD_SHIFT,
	};
	GuiAutoAbilityList.AbilityDisplayItem m_AutoAbilityDisplayItem;
	/// <summary>
	/// Set when Db.Api.IsExistAwakeCard is true at the auto-ability step; the flow is then handed
	/// to a separate awake screen instead of the local window.
	/// </summary>
	bool m_bIsOverAwakeAutoAbility;
	/// <summary>
	/// True when the menu opens with an awake step pending; card selection is skipped and the
	/// result sequence runs straight away for that card.
	/// </summary>
	bool m_bIsStartUpAwakeCard;

	GameObject m_BgObj;
	GameObject m_ShopBgObj;

	// Revival Ticket
	g_LayoutCardCompositionRevivalInfo m_LayoutCardCompositionRevivalInfo;
	g_LayoutCardCompositionRevivalList m_LayoutCardCompositionRevivalList;
	/// <summary>
	/// Revival type picked in the revival list; NONE until __OnClickRevivalType sets NORMAL or
	/// BOOST.
	/// </summary>
	Db.Api.CARD_COMP_REVIVAL m_SelectRevivalComposit = Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;

	/// <summary>
	/// Ticket count remembered for the purchase flow opened from AskBuyTicket.
	/// </summary>
	int m_iNeedRevivalCompositTicketCount;
	
	/// <summary>
	/// Builds "label:amount" for a positive gain; zero or negative gains give an empty string so
	/// the label is blank.
	/// </summary>
	public static string GetCompositExpText(int iGetExp)
	{
		if (0 < iGetExp)
		{
			return string.Format ("{0}:{1}", new GuiText ("$card_comp_002").GetDisplayText (), iGetExp);
		}
		return string.Empty;
	}

	/// <summary>
	/// Called every update; each call runs only the case for the current m_Status, and most cases
	/// change m_Status for the next frame.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		GameObject obj;
		GameObject parentHandle;
		string paramName;
		UISprite sprite;

		switch (m_Status)
		{
		// Builds every layout window once, wires buttons by method name, then moves to BeginMenu.
		// Renaming any handler named in a string here breaks its button silently.
		case Status.Init:
			paramName = GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.CardComposit);
			m_BgObj = GuiManager.Instance.CreateMainMenuBg (this, GuiMainMenu.TabKind.Card);
			m_ShopBgObj = GuiManager.Instance.CreateMainMenuBg (this, GuiMainMenu.TabKind.Shop);
			Util.SetActive (m_ShopBgObj, false);
			// Layout control 0 is the menu title; it is hidden while the composition stage and
			// card preview play.
			m_TitleObj = GetLayoutControl(0);
			Util.SetText(Util.GetComponent<UILabel>(m_TitleObj, "Label_Title"), Util.GetGuiText(paramName), true);

			// Editing panel with the material list and action buttons; later code reads fields set
			// here without null checks, so this layout must exist.
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct> ();
				product.SetupShowHideLayoutControl (true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME);
				m_CardCompositionSettingProduct = product;
				// The same control hosts both the stage tweens (StageInfo) and the material list
				// component added below.
				obj = product.GetLayoutControl ("CardListScioll");
				m_StageInfo = new StageInfo (obj);

				m_MaterialCardList = obj.AddComponent<GuiCardCompositMaterialList> ();
				m_MaterialCardList.kind = GuiCardCompositMaterialList.Kind.Composit;
				m_MaterialCardList.Create (Api.GetResource (
					GuiManager.ResourcePack.ResidentPack,
					GuiManager.ResidentResource.g_CardFrameThumbnail.ToString ()));
				// Slots are cleared right after Create so the list starts empty.
				m_MaterialCardList.ClearSlot ();
				// Handlers are named by string, so they must keep these exact names.
				m_MaterialCardList.m_OnClickButton.Add (new EventDelegate (this, "__OnMaterialCardClick"));
				m_MaterialCardList.m_OnLongPressItem.Add (new EventDelegate (this, "__OnMaterialLongPress"));

				m_SellRareCardConfrimWindow = GuiSellRareCardConfrimWindow.Create (this, GuiSellRareCardConfrimWindow.Kind.Composit);
				m_SellRareCardConfrimWindow.ShowHide (false, false);
				
				// 素材をリストから選ぶボタン
				obj = product.GetLayoutControl ("Button1");
				// Group button opens material selection or, in revival mode, the revival type
				// list; its label is changed in _ShowHideCompositWindow.
				m_SelectMaterialGroupButton = Util.SetUpButton (obj, gameObject, "__OnSelectMaterialGroup", string.Empty, "Button");
				m_SelectMaterialGroupLabel = m_SelectMaterialGroupButton.GetComponentInChildren<UILabel>();
				m_ButtonSkinList.Add( new ButtonSkin (m_SelectMaterialGroupButton, false));
				
				// 合成ボタン
				obj = product.GetLayoutControl ("Button2");
				if (obj)
				{
					GuiProduct fillButtonProduct = obj.GetComponent<GuiProduct> ();
					// Set before the composite button is wired so the button's collider is not
					// switched by its show loop.
					fillButtonProduct.m_bIsSkipShowLoopColliderEnable = true;
					m_CompositDoItButton = Util.SetUpButton (obj, gameObject, "__OnCompositDoIt", "$card_comp_007", "Button");
				}

				// 合成に必要なゴールド
				obj = product.GetLayoutControl (GuiLayoutControl.GetUniqueName (12));
				if (obj)
				{
					m_LabelCompositGil = obj.GetComponentInChildren<UILabel>();
				}
				
				// 矢印
				obj = product.GetLayoutControl ("UniqueName");
				if (obj)
				{
					// The arrow starts disabled and is turned on only when more than one preview
					// window is visible.
					m_CompositArrowObj = obj;
					Util.SetWidgetEnable (m_CompositArrowObj, false, true);
					GuiProduct arrowProduct = obj.GetComponent<GuiProduct> ();
					// Lets the arrow product skip its show action layout; its visibility is
					// handled only through SetWidgetEnable.
					arrowProduct.m_bIsSkipShowActionLayout = true;
					m_CompositArrowProduct = arrowProduct;
					m_CompositArrowTween = Util.GetComponent<TweenPosition> (obj, "Sprite_Arrow");
				}
			}

			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionCardWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				// Slot 0 is WindowKind.Level.
				m_CompositWindowProduct[0] = product;

				obj = product.GetLayoutControl("window");
				// The window frame's collider is removed so it does not catch taps meant for
				// controls above it; the same is done for each window below.
				Util.RemoveComponent<BoxCollider>( obj , true);
				Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_013"), true);
				// Exposed to tutorial code through TutorialWindow.
				m_TutorialWindow = obj;

				m_WindowSkinList.Add( new WindowSkin (obj ));
				obj = product.GetLayoutControl("Title1");
				if (obj)
				{
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_deck_020"), true);
				}

				obj = product.GetLayoutControl("Ability");
				Util.RemoveComponent<BoxCollider>( obj , true);
				m_CompositSrcAbilityDisplayItem = new GuiAutoAbilityList.AbilityDisplayItem( obj );

				parentHandle = product.GetLayoutControl("CardFrame");
				obj = product.GetLayoutControl("CardLabel");
				// This menu is both parent and press listener, so the base card thumbnail calls
				// GuiOnLongPress and "__OnSelectCompositSrc".
				m_CompositSrcDisplayItem = new CompositSrcDisplayItem( this, this, obj , parentHandle );

				obj = product.GetLayoutControl("ElementBonus");
				if (obj)
				{
					m_CompositSrcElementBonus = new StoneBonusDisplayItem( obj );
				}

				// カード選択ボタン
				obj = product.GetLayoutControl("Button");
				if (obj)
				{
					// Button that returns to base card selection through __OnClickChangeBaseCard.
					obj = Util.SetUpButton (obj, gameObject, "__OnClickChangeBaseCard", "$card_comp_016", "Button");
					m_ButtonSkinList.Add( new ButtonSkin (obj, false) );
				}

				obj = product.GetLayoutControl("PlusIcon");
				if (obj)
				{
					m_CompositSrcAutoAbility = new g_FieldBattleBonusItem (obj, true);
				}

				obj = product.GetLayoutControl("SkillIcon");
				if (obj)
				{
					m_CompositSrcExpand = new g_FieldBattleBonusItem (obj, false);
				}
			}


			// Element preview window, slot 1 (WindowKind.Element).
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionElementWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_CompositWindowProduct[1] = product;
				
				obj = product.GetLayoutControl("window");
				Util.RemoveComponent<BoxCollider>( obj , true);
				Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_014"), true);

				m_WindowSkinList.Add( new WindowSkin (obj ));
				obj = product.GetLayoutControl("UniqueName");
				sprite = Util.GetComponent <UISprite>( obj, "Sprite_Icon", true);
				Util.SetSprite( sprite, Util.GetSeedIcon (), null);

				obj = product.GetLayoutControl("CompsitionGauge");
				if (obj)
				{
					// The gauge label gets its own HSV tween; _UpdateCompositInfo enables or
					// disables it each refresh.
					m_CompositGaugeColorStone = new SliderInfo( obj );
					m_CompositGaugeColorStoneTweenHsvColor = Util.CreateTweenHsvColor( m_CompositGaugeColorStone.label.gameObject );
					m_CompositGaugeColorStoneTweenHsvColor.m_Saturate = COMPOSIT_VALUE_SATURATE;

					Util.SetText( Util.GetComponent<UILabel>( obj, "Label_Composition") , Util.GetGuiText("$card_comp_005"), true);
				}

				// カード属性の変化
				obj = product.GetLayoutControl("ElementBonus");
				if (obj)
				{
					m_NextElementBonusDisplayItem = new StoneBonusDisplayItem( obj );
				}
			}


			// Ability preview window, slot 2 (WindowKind.Ability).
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionAbilityWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_CompositWindowProduct[2] = product;
				
				obj = product.GetLayoutControl("window");
				Util.RemoveComponent<BoxCollider>( obj , true);
				Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_015"), true);

				m_WindowSkinList.Add( new WindowSkin (obj ));
				obj = product.GetLayoutControl("CompsitionGauge1");
				if (obj)
				{
					m_CompositGaugeAbility = new SliderInfo( obj );
					m_CompositGaugeAbilityTweenHsvColor = Util.CreateTweenHsvColor( m_CompositGaugeAbility.label.gameObject );
					m_CompositGaugeAbilityTweenHsvColor.m_Saturate = COMPOSIT_VALUE_SATURATE;

					Util.SetText( Util.GetComponent<UILabel>( obj, "Label_Composition") , Util.GetGuiText("$card_comp_005"), true);
				}

				obj = product.GetLayoutControl("Ability");
				if (obj)
				{
					Util.RemoveComponent<BoxCollider>( obj , true);
					m_NextAbilityDisplayItem = new GuiAutoAbilityList.AbilityDisplayItem( obj );
					// Help is turned off on the preview ability block.
					m_NextAbilityDisplayItem.SetEnableHelp (false);
				}

				obj = product.GetLayoutControl("Title1");
				if (obj)
				{
					Util.SetText ( Util.GetComponent<UILabel>( obj, "Label_Select") , Util.GetGuiText("$card_deck_020"), true);
				}

				obj = product.GetLayoutControl("TitleIcon");
				if (obj)
				{
					Util.SetSprite (Util.GetComponent<UISprite>( obj, "Sprite_Icon"), Util.GetAbilityIcon (), null);
				}
			}

			// Preview revival ticket window; its product fills the Rivival slot of the preview
			// array.
			m_PreviewRevivalTicketWindow = new RevivalTicketWindow ();
			m_PreviewRevivalTicketWindow.Create (this, "__RevivalTicketWindow_preview", true);
			m_CompositWindowProduct[(int)WindowKind.Rivival] = m_PreviewRevivalTicketWindow.m_Cmp;

			// Level result window; the four level-up layouts below fill result slots 0 to 3 in
			// WindowKind order.
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionCardLevelUpWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_LevelUpWindowProduct[0] = product;
				// Result windows get the extra sort offset.
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);
				
				obj = product.GetLayoutControl("window");
				Util.RemoveComponent<BoxCollider>( obj , true);
				Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_013"), true);

				parentHandle = product.GetLayoutControl("CardFrame");
				obj = product.GetLayoutControl("CardLabel");
				if (obj)
				{
					// Null listener: the result copy of the base card takes no touch input.
					m_CompositSrcLevelUpDisplayItem = new CompositSrcDisplayItem( this, null , obj, parentHandle);
				}
			}


			// Element result window, slot 1.
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionElementLevelUpWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_LevelUpWindowProduct[1] = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);
				
				obj = product.GetLayoutControl("window");
				Util.RemoveComponent<BoxCollider>( obj , true);
				Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_014"), true);

				obj = product.GetLayoutControl("ElementBonus");
				if (obj)
				{
					m_LevelUpElementBonus = new StoneBonusDisplayItem( obj );
				}

				obj = product.GetLayoutControl("ColorStone");
				if (obj)
				{
					m_LevelUpColorStone = new GuiCardDeck.ColorStoneDisplayItem( obj, true );
				}
			}


			// Ability result window, slot 2.
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionAbilityLevelUpWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_LevelUpWindowProduct[2] = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);

				obj = product.GetLayoutControl("window");
				if (obj)
				{
					Util.RemoveComponent<BoxCollider>( obj , true);
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_015"), true);
				}

				obj = product.GetLayoutControl("ListTilte");
				if (obj)
				{
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_deck_011"), true);
				}

				obj = product.GetLayoutControl("AblityList");
				if (obj)
				{
					m_AbilityLevelUpDisplayItem = new AbilityLevelUpDisplayItem (obj);
				}
			}


			// Auto-ability result window, slot 3.
			obj = CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionAutoAbilityLevelUpWindow,
				null,
				new CreateControlInstanceArg(gameObject, 0)
				);
			if (obj)
			{
				GuiProduct product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_LevelUpWindowProduct[3] = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);

				obj = product.GetLayoutControl("window");
				if (obj)
				{
					Util.RemoveComponent<BoxCollider>( obj , true);
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_021"), true);
				}

				obj = product.GetLayoutControl("ListTilte");
				if (obj)
				{
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_022"), true);
				}

				obj = product.GetLayoutControl("AblityList");
				if (obj)
				{
					m_AutoAbilityDisplayItem = new GuiAutoAbilityList.AbilityDisplayItem(obj);
				}
			}

			// 復活券表示エリア
			m_LevelUpRevivalTicketWindow = new RevivalTicketWindow ();
			// Result revival ticket window fills the Rivival slot of the result array.
			m_LevelUpRevivalTicketWindow.Create (this, "__RevivalTicketWindow_LevelUp", false);
			m_LevelUpWindowProduct[(int)WindowKind.Rivival] = m_LevelUpRevivalTicketWindow.m_Cmp;

			// The revival info and revival list windows fill the last two result slots.
			m_LayoutCardCompositionRevivalInfo = new g_LayoutCardCompositionRevivalInfo ();
			m_LayoutCardCompositionRevivalInfo.Create (this, "__g_LayoutCardCompositionRevivalInfo");
			m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositResult] = m_LayoutCardCompositionRevivalInfo.m_Cmp;
			m_LayoutCardCompositionRevivalList = new g_LayoutCardCompositionRevivalList ();
			m_LayoutCardCompositionRevivalList.Create (this, "__g_LayoutCardCompositionRevivalList");
			m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect] = m_LayoutCardCompositionRevivalList.m_Cmp;

			// Each revival button index is wired to "__OnClickRevivalType_" plus the index, and
			// only _0 and _1 exist, matching the two buttons the list creates. The disable-colour
			// flag is set false for each call and set back to true afterwards.
			if (m_LayoutCardCompositionRevivalList.m_ButtonObjs != null)
			{
				for (int ii = 0; ii < m_LayoutCardCompositionRevivalList.m_ButtonObjs.Length; ii++)
				{
					Util.s_IgnoreButtonDisableColor = false;
					Util.SetUpButton (m_LayoutCardCompositionRevivalList.m_ButtonObjs [ii], gameObject, "__OnClickRevivalType_" + ii.ToString(), "$quest_rece_014", "Button");
					Util.s_IgnoreButtonDisableColor = true;
				}
			}

			// Every result window that exists gets a card detail panel.
			foreach (GuiProduct product in m_LevelUpWindowProduct)
			{
				if (product)
				{
					Util.CreateCardDetailPanel (product.gameObject);
				}
			}

			// Base item info is left free to update from its card at the start.
			m_CompositSrcItemInfo.IsUpdateGetCard = false;
			m_Status = Status.BeginMenu;
			break;

		// Waits for the task that _CreateWarehouse queued in BeginMenu before laying out the
		// lists.
		case Status.WaitBuildList:
			if (_IsExistTaskId (ref m_TaskId))
			{
				break;
			}
			m_Status = Status.InitLayout;
			break;

		case Status.InitLayout:
			// Opens base card selection on the deck list, not the warehouse, with the default
			// status.
			m_CompositSrcStatus = GuiCardThumbnailList.StatusType.Default;
			selectCard.m_ThumbnailList.IsWareHouse = false;
			selectCard.SetUp (GuiCardThumbnailList.Kind.CompositSrc, true);
			_UpdateBgParts (selectCard.m_ThumbnailList.IsWareHouse);

			// Read once here; if an awake step is pending, the selection window stays hidden and
			// WaitShow jumps into the result flow.
			m_bIsStartUpAwakeCard = Db.Api.IsStepAwakeCard ();

			if (!m_bIsStartUpAwakeCard)
			{
				_ShowHideSelectCardWindow ( bIsShow : true );
			}

			// The arrow product is shown but its widgets stay disabled, so it appears only when
			// _ShowHideCompositWindow turns it on.
			m_CompositArrowProduct.Show ();
			Util.SetWidgetEnable (m_CompositArrowObj, false, true);
			// bIsCheckSuccess false hides every preview window whatever its rate.
			_ShowHideCompositWindow (bIsShow: false, bIsCheckSuccess: false);

			foreach (GuiProduct product in m_LevelUpWindowProduct)
			{
				if (product)
				{
					product.ShowHideLayoutControl (false, false);
				}
			}

			// Every result window is hidden without animation before the menu becomes usable.
			m_Status = Status.WaitShow;
			break;


		// Waits until the editing panel and every result window have finished hiding.
		case Status.WaitShow:
			if (m_CardCompositionSettingProduct.IsShowHideLoopLayoutControl (false) == false)
			{
				break;
			}
			foreach (GuiProduct product in m_LevelUpWindowProduct)
			{
				if (product && product.IsShowHideLoopLayoutControl (false) == false)
				{
					return;
				} 
			}
			// With a pending awake card, that card becomes the base and the state jumps to
			// WaitCompositCommand without building a request.
			if (m_bIsStartUpAwakeCard)
			{
				Db.DbManager.CardInfo exist_card = Db.Api.GetExistAwakeCard ();
				_SetBaseCard (exist_card);
				m_Status = Status.WaitCompositCommand;
			}
			else
			{
				GuiManager.Instance.SetNextMenuFinish ();
				m_Status = Status.WaitSelectCard;
			}
			break;

		// Runs after OnHide. Deck and warehouse syncs are sent only when Db.Api reports them
		// needed, and the player rebuild is queued only when a sync was queued; the second
		// assignment means m_TaskId tracks the rebuild task.
		case Status.WaitHide:
			if (this.IsHideLoop == false)
			{
				break;
			}
			List<NetworkManager.OriginalCommandArg> list = new List<NetworkManager.OriginalCommandArg> ();
			if (Db.Api.IsNeedSyncCardDeck (false))
			{
				list.Add (new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck"));		// カード強化/合成情報
			}
			if (Db.Api.IsNeedSyncWareHouse ())
			{
				list.Add (new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "WareHouse"));		// 倉庫の情報
			}
			if (0 < list.Count)
			{
				m_TaskId = App.Api.AddMainAsyncCommand (NetworkManager.execOriginalCommandCoordinate ,list.ToArray ());
				m_TaskId = App.Api.AddMainAsyncCommand (DbPartyManager.rebulidPlayer);				// プレイヤー情報の更新は必ず実行する
			}
			m_Status = Status.WaitUpdateCommand;
			break;

		// The product is put to sleep and the menu ends only once the task is gone and the
		// connection check passes; otherwise it stays here.
		case Status.WaitUpdateCommand:
			if (_IsExistTaskId (ref m_TaskId))
			{
				break;
			}
			if (_CheckNetworkConnection ())
			{
				_SleepProduct ();
				m_Status = Status.End;
			}
			break;

		// The back button is offered only once a base card exists, since going back leads to
		// editing that card.
		case Status.WaitSelectCard:
			if (m_CompositSrcItemInfo.Card != null)
			{
				GuiManager.Instance.MainMenuShowIdleBackButton ();
			}
			break;

		case Status.WaitSelectMaterialCard:
		case Status.WaitSelectMaterialCardGroup:
			GuiManager.Instance.MainMenuShowIdleBackButton ();
			break;

		// Each frame while editing: flashes the cost label when the cost cannot be paid and keeps
		// the gauge tweens and base card thumbnail updating.
		case Status.WaitEditComposit:
			if (!m_bIsGilOK)
			{
				Util.SetFlushColor (m_LabelCompositGil, Color.white, Color.red);
			}
			GuiManager.Instance.SetUpTweenRef (m_CompositGaugeAbilityTweenHsvColor);
			GuiManager.Instance.SetUpTweenRef (m_CompositGaugeColorStoneTweenHsvColor);
			m_CompositSrcDisplayItem.OnUpdate ();
			break;

		// Runs one check per frame. A passing check advances m_CheckKind; a failing one opens a
		// dialog and moves to AskCompositCard with m_CheckKind unchanged, so the answer is read
		// for that check.
		case Status.CheckCompositCard:
			bool isNextCheck = true;
			switch ((CheckKind)m_CheckKind)
			{
			// The rare-card check is skipped during the tutorial; other checks still run.
			case CheckKind.RareCard:
				var cardList = m_MaterialCardList.GetCards ( false );
				m_SellRareCardConfrimWindow.m_List.IgnoreRareCheck = false;
				if (GuiManager.Instance.IsTutorial == false &&
					m_SellRareCardConfrimWindow.CheckRareCard ( cardList ))
				{
					isNextCheck = false;
				}
				break;

			// Only the ERROR1 and ERROR3 results have their own message; any other non-OK result
			// uses the fallback text.
			case CheckKind.CharmMaterrialEx:
				Db.Api.CHARM_MATERIAL_EX_COMP result_ex = Db.Api.CheckCharmMaterrialExComp ();
				if (result_ex != Db.Api.CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_OK)
				{
					string msg_ex = (result_ex == Db.Api.CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR1) ? "$card_comp_036a" : 
						(result_ex == Db.Api.CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR3) ? "$card_comp_059" : "$card_comp_038a";
					Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_043", msg_ex, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);
					isNextCheck = false;
				}
				break;

			// Each CHARM_MATERIAL_COMP error maps to its own text; unlisted results use the last
			// fallback.
			case CheckKind.CharmMaterrial:
				Db.Api.CHARM_MATERIAL_COMP result = Db.Api.CheckCharmMaterrialComp ();
				if (result != Db.Api.CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_OK)
				{
					string msg = (result == Db.Api.CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR1) ? "$card_comp_035" :
				 		(result == Db.Api.CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR2) ? "$card_comp_036" :
						(result == Db.Api.CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR3) ? "$card_comp_037" : 
						(result == Db.Api.CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR4) ? "$card_comp_038" : "$card_comp_058";
					Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_043", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);
					isNextCheck = false;
				}
				break;

			// TransferCard results map to message texts, and ERROR4 and ERROR5 also get their own
			// dialog titles.
			case CheckKind.TransferCard:
				var transfer_result = Db.Api.CheckTransferCardComp ();
				if (transfer_result != Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_OK)
				{
					string msg = (transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR1) ? "$card_comp_039" :
				 		(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR2) ? "$card_comp_040" :
						(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR3) ? "$card_comp_041" : 
						(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR4) ? "$card_comp_060" :
						(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR5) ? "$card_comp_062" :
						(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_VALID1) ? "$card_comp_044" :
						(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_VALID2) ? "$card_comp_045" : "$card_comp_046";
					if(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR4)
					{
						Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_061", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);
					}
					else if(transfer_result == Db.Api.TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR5)
					{
						Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_063", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);
					}
					else
					{
						Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_042", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);
					}
					isNextCheck = false;
				}
				break;

			// Non-OK wake results ask for confirmation; OK on the dialog lets the composition go
			// on.
			case CheckKind.WakeAutoAbility:
				var wake_result = Db.Api.CheckWakeAutoAbilityComp ();
				if (wake_result != Db.Api.WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_OK)
				{
					string msg = (wake_result == Db.Api.WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_ERROR1) ? "$card_comp_032" :
						(wake_result == Db.Api.WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_ERROR2) ? "$card_comp_033" : "$card_comp_034";
					Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_021", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);

					isNextCheck = false;
				}
				break;

			// cur and max are filled by the check and used only in the ERROR2 text; other non-OK
			// results show an empty message.
			case CheckKind.Expand:
				var cur = 0;
				var max = 0;
				var expand_result = Db.Api.CheckExpandCardComp (ref cur, ref max);
				if (expand_result != Db.Api.EXPAND_CARD_COMP.EXPAND_CARD_COMP_OK)
				{
					var msg = (expand_result == Db.Api.EXPAND_CARD_COMP.EXPAND_CARD_COMP_ERROR1) ? "$card_comp_053" :
						(expand_result == Db.Api.EXPAND_CARD_COMP.EXPAND_CARD_COMP_ERROR2) ? string.Format(Util.GetGuiText("$card_comp_054").GetText(), cur, max)  : "";
					Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_052", msg, GuiMessageBox.Buttons.OKCancel, skin : GuiMessageBox.Skin.Default);

					isNextCheck = false;
				}
				break;
			}
			// Example: if every check passes, m_CheckKind goes 0,1,...,5 over six frames and
			// reaching Max (6) sends the request.
			if (isNextCheck)
			{
				m_CheckKind++;
				if (m_CheckKind == (int)CheckKind.Max)
				{
					m_Status = Status.CreateCompositCommand;
				}
			}
			else
			{
				m_Status = Status.AskCompositCard;
			}
			break;

		// Reads the open dialog: -1 means still waiting, 0 continues with the next check, any
		// other answer cancels back to editing.
		case Status.AskCompositCard:
			int result_value = -1;
			bool bNextCheck = false;

			switch ((CheckKind)m_CheckKind)
			{
			// The rare-card check reads the result of its own confirm window instead of a message
			// box.
			case CheckKind.RareCard:
				result_value = m_SellRareCardConfrimWindow.Result;
				if (result_value == 0)
				{
					bNextCheck = true;
				}
				break;
			default:
				result_value = Util.CheckMessageBox (ref m_MsgHandle);
				if (result_value == 0)
				{
					bNextCheck = true;
				}
				break;
			}

			// Continuing from the last check also jumps straight to CreateCompositCommand.
			if (result_value != -1)
			{
				if (bNextCheck == true)
				{
					m_CheckKind++;
					m_Status = Status.CheckCompositCard;
					if (m_CheckKind == (int)CheckKind.Max)
					{
						m_Status = Status.CreateCompositCommand;
					}
				}
				else
				{
					m_Status = Status.WaitEditComposit;
				}
			}
			break;

		// Backs up rewards and saves the material cards, then sends one coordinated request:
		// needed deck and warehouse syncs first, then ComposeCard, then a warehouse sale when the
		// composition includes warehouse cards.
		case Status.CreateCompositCommand:
			Db.Api.BackupReward ();
			m_MaterialCardList.SaveCards ();
			
			List<NetworkManager.OriginalCommandArg> request = new List<NetworkManager.OriginalCommandArg> ();
			if (Db.Api.IsNeedSyncCardDeck (false))
			{
				request.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck"));		// カード強化/合成情報
			}
			if (Db.Api.IsNeedSyncWareHouse ())
			{
				request.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "WareHouse"));		// 倉庫の情報
			}
			request.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "ComposeCard"));		// 合成リクエストを送信
			if (Db.Api.HasCompWareHouseCardList ())
			{
				request.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execWareHouse, null));			// カード売却
			}
			m_TaskId = App.Api.AddMainAsyncCommand (NetworkManager.execOriginalCommandCoordinate, request.ToArray () );
			m_Status = Status.WaitCompositCommand;
			break;

		// On timeout the preview is refreshed and an error shown. Otherwise the base card's
		// pending composition in Db.Api is cleared and the card detail opens in stage mode; if
		// ShowCardDetail refuses, this branch repeats next frame.
		case Status.WaitCompositCommand:
			if (Util.IsExistTaskId (ref m_TaskId))
			{
				break;
			}
			if (Network.Api.GetSessionResult () == NetworkManager.SessionResultType.SessionResultType_TERM_OUT)
			{
				_UpdateCompositInfo ();
				// タイムアウトでは確認を出す
				Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_010", "$card_comp_048");
				m_Status = Status.WaitCompositErrorMsg;
			}
			else
			{
				Db.Api.SetCompCardList (m_CompositSrcItemInfo.Card.local_index , null, Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE);
				m_SelectRevivalComposit = Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;
				
				m_CardDetailInfo.EnableBackButton = false;
				m_CardDetailInfo.IsGetCard = true;
				m_CardDetailInfo.IsStage = true;
				m_CardDetailInfo.EnableShowLoopScroll = false;

				if (m_bIsStartUpAwakeCard)
				{
					// For an awake card the card fade-out is skipped.
					m_CardDetailInfo.SkipShowCardFadeOut = true;
				}

				if (m_CardDetailInfo.ShowCardDetail (m_CompositSrcItemInfo, false))
				{
					_ShowHideCompositWindow (bIsShow: false, bIsCheckSuccess: false);

					m_Status = Status.SetUpCompositStage;
				}
			}

			break;

		// Waits for card detail resources and for the editing panel to finish hiding, then starts
		// the stage.
		case Status.SetUpCompositStage:
			if (m_CardDetailInfo.IsLoadResource () == false)
			{
				break;
			}

			if (m_CardCompositionSettingProduct.IsShowHideLoopLayoutControl (false) == false)
			{
				break;
			}

			// With direction disabled or in revival mode, Begin returns at once and the stage is
			// not shown.
			m_StageInfo.Begin (_IsDisableCompDirection ());
			
			Util.SetActive (m_TitleObj, false);

			m_CardDetailInfo.AutoFadeIn = true;
			m_CompositStageTime = 0;
			m_Status = Status.WaitLoadCompositStage;
			break;

		// After the card detail fade ends, holds 0.5 seconds before the stage runs.
		case Status.WaitLoadCompositStage:
			if (m_CardDetailInfo.IsFadeing)
			{
				break;
			}
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 0.500f) {
				break;
			}
			m_Status = Status.CompositStage;
			break;

		// In the awake or direction-disabled case the timer is preset to 1.0, so WaitCompositStage
		// waits only for the hide loop; otherwise the material effect plays and a full second must
		// pass.
		case Status.CompositStage:
			m_StageInfo.FadeCards (_IsDisableCompDirection ());
			if (m_bIsStartUpAwakeCard)
			{
				m_CompositStageTime = 1.0f;
			}
			else if (_IsDisableCompDirection ())
			{
				m_CompositStageTime = 1.0f;
			}
			else
			{
				m_MaterialCardList.PlayCompositCardEffect ();
				m_CompositStageTime = 0;
			}
			m_Status = Status.WaitCompositStage;
			break;

		// Waits for both the stage hide and the timer, then resets the stage and plays the open
		// effect unless an awake card is running.
		case Status.WaitCompositStage:
			m_CompositStageTime += Api.GetDeltaTime ();

			if (!m_StageInfo.m_Product.IsHideLoop)
			{
				break;
			}
			if (m_CompositStageTime < 1.0f) {
				break;
			}
			m_StageInfo.End ();

			if (m_bIsStartUpAwakeCard)
			{
				m_CompositStageTime = 1.0f;
			}
			else
			{
				Effect.Api.CreateMenuEffect ( Effect.Constants.MenuEffectResident.m_gousei_001 , Util.ConvRangeZeroToOne(Vector2.zero));
				Api.PlaySE (Constants.SoundEffectKind.system_se_card_open, false);
				m_CompositStageTime = 0;
			}

			// Slots and revival choice are cleared before _SetCompositCard runs again to fill
			// m_CompositAfter for the result steps.
			m_MaterialCardList.ClearSlot ();
			m_SelectRevivalComposit = Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;
			_SetCompositCard ();
			m_Status = Status.StartCompositResult;
			break;

		// Passes straight through to ShowExpAnim on the next frame.
		case Status.StartCompositResult:
			m_Status = Status.ShowExpAnim;
			break;

		// Fills the level result window from the base card and total experience, then shows it.
		case Status.ShowExpAnim:
			m_CompositSrcLevelUpDisplayItem.Set (m_CompositSrcItemInfo);
			m_CompositSrcLevelUpDisplayItem.OnUpdate ();
			m_CompositSrcLevelUpDisplayItem._UpdateCompositInfo (m_CompositSrcItemInfo.Card, m_GetExp);
			m_bIsSkipExpAnim = false;

			m_LevelUpWindowProduct[(int)WindowKind.Level].Show ();
			m_Status = Status.WaitShowExpWindow;
			break;

		// Awake cards jump to the auto-ability steps; a card already at max level skips counting;
		// otherwise the first counting round starts, finished at once when direction is disabled.
		case Status.WaitShowExpWindow:
			if (m_LevelUpWindowProduct[(int)WindowKind.Level].IsShowLoop == false)
			{
				break;
			}
			if (m_bIsStartUpAwakeCard)
			{
				GuiManager.Instance.SetNextMenuFinish ();
				m_Status = Status.ShowAutoAbilityLevelUp;
			}
			else
			{
				if (m_CompositSrcItemInfo.Card.getMaxLevel () <= m_CompositSrcItemInfo.Card.level)
				{
					_ToWaitExpUser ();
				}
				else
				{
					_UpdateExpValueCount ();
					if (_IsDisableCompDirection ())
					{
						m_ExpValueCount.Skip ();
						m_bIsSkipExpAnim = true;
					}
					m_Status = Status.UpdateExpAnim;
				}
				break;
			}
			break;

		// Counts experience toward the next level. value is what remains: with next 100 and
		// counter 70→100, value ends 0, so the level rises; if 20 more remain they are counted
		// after the level-up step, and ending above 0 goes to _ToWaitExpUser.
		case Status.UpdateExpAnim:
			if (m_iLevelUpSEHandle == -1) {
				if (!m_bIsSkipExpAnim) {
					// The loop sound starts once per counting round and only when the round is not
					// skipped.
					m_iLevelUpSEHandle = Api.PlaySE (Constants.SoundEffectKind.system_se_countup_loop, false);
				}
			}
			m_ExpValueCount.Step ();
			DbManager.CardInfo cardInfo = m_CompositSrcItemInfo.Card;
			var nextExp = cardInfo.GetNextLevelExperience (0);
			var value = nextExp - m_ExpValueCount.Value;
			
			m_CompositSrcLevelUpDisplayItem._UpdateExpInfo (cardInfo, value);
			if (!m_ExpValueCount.IsFinish)
			{
				break;
			}
			if (m_iLevelUpSEHandle != -1) {
				Api.StopSE (m_iLevelUpSEHandle);
				m_iLevelUpSEHandle = -1;
			}
			var maxLevel = cardInfo.getMaxLevel ();
			// A level is gained only when the remaining value reached exactly 0 below max level.
			if (value == 0 && cardInfo.level < maxLevel)
			{
				cardInfo.level++;
				m_CompositSrcItemInfo.Card.experience_reserve = 0;
				m_CompositSrcLevelUpDisplayItem.Set (m_CompositSrcItemInfo);

				// Reaching max level zeroes the remaining experience, which stops further
				// level-ups.
				if (maxLevel <= cardInfo.level)
				{
					m_GetExpValue = value = cardInfo.experience_reserve = 0;
				}
				else
				{
					// The new reserve is the full requirement for the new level, so the next round
					// counts from empty.
					cardInfo.experience_reserve = cardInfo.GetNextLevelExperience (0);
				}
				// When skipping, spends all remaining experience now. Example: reserve 120 and 20
				// left gives reserve 100 and nothing left; with 150 left it gains a level and
				// carries 30 into the next requirement.
				if (m_bIsSkipExpAnim)
				{
					while (0 < m_GetExpValue)
					{
						int tmp = Mathf.Min(m_GetExpValue, cardInfo.experience_reserve);
						cardInfo.experience_reserve -= tmp;
						m_GetExpValue -= tmp;
						value = cardInfo.experience_reserve;
						if (cardInfo.experience_reserve == 0)
						{
							cardInfo.level++;
							if (maxLevel <= cardInfo.level)
							{
								m_GetExpValue = value = cardInfo.experience_reserve = 0;
							}
							else
							{
								cardInfo.experience_reserve = cardInfo.GetNextLevelExperience (0);
							}
						}
					}
					m_CompositSrcLevelUpDisplayItem.Set (m_CompositSrcItemInfo);
				}
				m_Status = Status.ShowExpLevelUp;
			}
			else {
				_ToWaitExpUser ();
			}
			break;

		// Plays the level-up effect and sound, then waits one second.
		case Status.ShowExpLevelUp:
			Effect.Api.CreateMenuEffect ( Effect.Constants.MenuEffectResident.m_cardlvup_001 , Util.ConvRangeZeroToOne(Vector2.zero));
			m_CompositStageTime = 0f;
			Api.PlaySE (Constants.SoundEffectKind.system_se_levelup, false);
			m_Status = Status.WaitExpLevelUpAnim;
			break;

		case Status.WaitExpLevelUpAnim:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 1.00f) {
				break;
			}
			// Sets the user-wait state and calls the tap handler itself, so after one second the
			// next round or the next step starts without a tap.
			m_Status = Status.WaitExpLevelUpUser;
			__OnClickCardDetailCollisionMask ();
			break;

		// Plays the element step only when the stone factor changed; the effect is parented to the
		// element result window.
		case Status.ShowColorStoneLevelUp:
			if (m_CompositSrcItemInfo.Card.factor != m_CompositAfter.factor)
			{
				m_LevelUpElementBonus.Set (m_CompositSrcItemInfo.Card, m_CompositAfter);
				m_LevelUpColorStone.Set (m_CompositAfter);
				Effect.Api.CreateMenuEffect ( Effect.Constants.MenuEffectResident.m_gousei_002 , m_LevelUpWindowProduct[(int)WindowKind.Element].gameObject);
				Api.PlaySE (Constants.SoundEffectKind.system_se_gousei_charge, false);
				m_CompositStageTime = 0f;
				m_Status = Status.WaitShowColorStoneLevelUpEffect;
			}
			else
			{
				m_Status = Status.ShowAbilityLevelUp;
			}
			break;

		// After one second of charge effect, shows the element result window.
		case Status.WaitShowColorStoneLevelUpEffect:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 1.0f) {
				break;
			}
			Api.PlaySE (Constants.SoundEffectKind.system_se_gousei, false);
			m_LevelUpWindowProduct[(int)WindowKind.Element].ShowHideLayoutControl (bIsShow: true, bIsSkipLayout: false);
			m_Status = Status.WaitShowColorStoneLevelUp;
			break;

		case Status.WaitShowColorStoneLevelUp:
			if (m_LevelUpWindowProduct[(int)WindowKind.Element].IsShowHideLoopLayoutControl (bIsShow: true) == false)
			{
				break;
			}
			// The base card takes the new factor; when it equals the card's full seed factor a
			// cut-in message plays and the timer restarts.
			m_CompositSrcItemInfo.Card.factor = m_CompositAfter.factor;
			if (m_CompositSrcItemInfo.Card.factor == Util.GetCardSeedFactor (m_CompositSrcItemInfo.Card.getCard ()))
			{
				// 全属性を獲得しました
				Api.ShowCutInMessage( "$card_comp_017", "$card_comp_018" );
				m_CompositStageTime = 0f;
			}
			m_Status = Status.WaitColorStoneLevelUpAnim;
			break;

		// Needs 0.5 seconds and the cut-in hidden. Without a cut-in the timer still holds its
		// value above 1.0 from the charge wait, so only the cut-in check matters.
		case Status.WaitColorStoneLevelUpAnim:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 0.5f) {
				break;
			}
			if (GuiManager.Instance.cutInMessage.IsMessageHide () == false)
			{
				break;
			}
			m_Status = Status.WaitColorStoneLevelUpUser;
			break;

		// Plays the ability step only when the ability level changed; its effect is parented to
		// the element result window as well.
		case Status.ShowAbilityLevelUp:
			if (m_CompositSrcItemInfo.Card.ability_level != m_CompositAfter.ability_level)
			{
				m_AbilityLevelUpDisplayItem.Set (m_CompositSrcItemInfo.Card, m_CompositAfter);
				Effect.Api.CreateMenuEffect ( Effect.Constants.MenuEffectResident.m_gousei_003 , m_LevelUpWindowProduct[(int)WindowKind.Element].gameObject);
				Api.PlaySE (Constants.SoundEffectKind.system_se_gousei_charge, false);
				m_CompositStageTime = 0f;
				m_Status = Status.WaitShowAbilityLevelUpEffect;
			}
			else
			{
				m_Status = Status.ShowAutoAbilityLevelUp;
			}
			break;

		case Status.WaitShowAbilityLevelUpEffect:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 1.0f) {
				break;
			}
			Api.PlaySE (Constants.SoundEffectKind.system_se_gousei, false);
			m_LevelUpWindowProduct[(int)WindowKind.Ability].ShowHideLayoutControl (bIsShow: true, bIsSkipLayout: false);
			m_Status = Status.WaitShowAbilityLevelUp;
			break;

		case Status.WaitShowAbilityLevelUp:
			if (m_LevelUpWindowProduct[(int)WindowKind.Ability].IsShowHideLoopLayoutControl (bIsShow: true) == false)
			{
				break;
			}
			// The base card takes the new ability level; reaching the card's max ability level
			// shows a cut-in.
			m_CompositSrcItemInfo.Card.ability_level = m_CompositAfter.ability_level;
			if (m_CompositSrcItemInfo.Card.ability_level == Util.GetCardAbilityMaxLevel (m_CompositSrcItemInfo.Card.getCard ()))
			{
				// 特殊な戦術を獲得しました
				Api.ShowCutInMessage( "$card_comp_019", "$card_comp_020" );
				m_CompositStageTime = 0f;
			}
			m_Status = Status.WaitAbilityLevelUpAnim;
			break;

		case Status.WaitAbilityLevelUpAnim:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 0.5f) {
				break;
			}
			if (GuiManager.Instance.cutInMessage.IsMessageHide () == false)
			{
				break;
			}
			m_Status = Status.WaitAbilityLevelUpUser;
			break;

		// Runs once per pending awake step; with none it moves on to skill expansion.
		case Status.ShowAutoAbilityLevelUp:
			if (Db.Api.IsStepAwakeCard ())
			{
				m_AutoAbilityDisplayItem.Set (Db.Api.GetAwakeAbility ());
				Effect.Api.CreateMenuEffect ( Effect.Constants.MenuEffectResident.m_gousei_005,
					m_LevelUpWindowProduct[(int)WindowKind.Element].gameObject);
				Api.PlaySE (Constants.SoundEffectKind.system_se_gousei_charge, false);
				m_CompositStageTime = 0f;
				m_Status = Status.WaitShowAutoAbilityLevelUpEffect;
			}
			else
			{
				m_Status = Status.ShowExpand;
			}
			break;

		case Status.WaitShowAutoAbilityLevelUpEffect:
			m_CompositStageTime += Api.GetDeltaTime ();
			if (m_CompositStageTime < 1.0f) {
				break;
			}
			Api.PlaySE (Constants.SoundEffectKind.system_se_gousei, false);
			// When an awake card exists, the awake auto-ability screen is opened for the base
			// card, with IsUpdateGetCard set only during that call.
			m_bIsOverAwakeAutoAbility = Db.Api.IsExistAwakeCard ();
			if (m_bIsOverAwakeAutoAbility)
			{
				m_CompositSrcItemInfo.IsUpdateGetCard = true;	// 自動書き換え防止
				Api.CreateAwakeAutoAbility (m_CompositSrcItemInfo.Card);
				m_CompositSrcItemInfo.IsUpdateGetCard = false;

				m_Status = Status.WaitAwakeAutoAbilityFlow;
			}
			else
			{
				m_LevelUpWindowProduct[(int)WindowKind.AutoAbility].ShowHideLayoutControl (bIsShow: true, bIsSkipLayout: false);
				m_Status = Status.WaitShowAutoAbilityLevelUp;
			}
			break;

		// Waits until the awake screen reports a result other than -1.
		case Status.WaitAwakeAutoAbilityFlow:
			GuiAwakeAutoAbility awake = GuiManager.Instance.GetProduct<GuiAwakeAutoAbility> ();
			if (awake.Result == -1)
			{
				break;
			}
			m_Status = Status.CheckNextAutoAbility;
			break;

		// Waits for the auto-ability window to finish showing before accepting a tap.
		case Status.WaitShowAutoAbilityLevelUp:
			if (m_LevelUpWindowProduct[(int)WindowKind.AutoAbility].IsShowHideLoopLayoutControl ( bIsShow: true ) == false)
			{
				break;
			}
			m_Status = Status.WaitAutoAbilityLevelUpUser;
			break;

		case Status.WaitHideAutoAbilityWindow:
			if (m_LevelUpWindowProduct[(int)WindowKind.AutoAbility].IsShowHideLoopLayoutControl ( bIsShow: false ) == false)
			{
				break;
			}
			m_Status = Status.CheckNextAutoAbility;
			break;

		// Clears the finished awake step; if another is pending the auto-ability steps repeat,
		// otherwise the awake start-up mode ends.
		case Status.CheckNextAutoAbility:
			Db.Api.ClearStepAwakeCard ();
			if (Db.Api.IsStepAwakeCard ())
			{
				m_Status = Status.ShowAutoAbilityLevelUp;
			}
			else
			{
				m_bIsStartUpAwakeCard = false;
				m_Status = Status.ShowExpand;
			}
			break;

		// Runs the skill invocation only when the skill level rose.
		case Status.ShowExpand:
			if (m_CompositSrcItemInfo.Card.skill_level < m_CompositAfter.skill_level)
			{
				Api.StartSkillInvocation ();
				m_Status = Status.WaitExpand;
			}
			else
			{
				m_Status = Status.ShowRivival;
			}
			break;

		case Status.WaitExpand:
			if (Api.IsEndSkillInvocation ())
			{
				m_Status = Status.ShowRivival;
			}
			break;

		// Shows the revival ticket result only when tickets were gained and the window exists.
		case Status.ShowRivival:
			if (0 < m_GetRivivalCount && m_LevelUpWindowProduct[(int)WindowKind.Rivival])
			{
				m_LevelUpRevivalTicketWindow.Set (m_GetRivivalCount);
				m_LevelUpWindowProduct[(int)WindowKind.Rivival].ShowHideLayoutControl (bIsShow: true, bIsSkipLayout: false);
				m_Status = Status.WaitRivival;
			}
			else
			{
				m_Status = Status.WaitCompositResult;
			}
			break;

		// Plays the bonus sound once the window is fully shown.
		case Status.WaitRivival:
			if (m_LevelUpWindowProduct[(int)WindowKind.Rivival].IsShowHideLoopLayoutControl ( bIsShow: true ) == false)
			{
				break;
			}
			Api.PlaySE ( Constants.SoundEffectKind.system_se_bonus_get, false);
			m_Status = Status.WaitRivivalUser;
			break;

		case Status.WaitHideRivivalWindow:
			if (m_LevelUpWindowProduct[(int)WindowKind.Rivival].IsShowHideLoopLayoutControl ( bIsShow: false ) == false)
			{
				break;
			}
			m_Status = Status.WaitCompositResult;
			break;

		// Starts hiding the card detail; the next state waits for that fade.
		case Status.WaitCompositResult:
			m_CardDetailInfo.HideCardDetail ();
			m_Status = Status.HideCompositResult;
			break;

		// Reloads the base card from the database by m_CompositAfter's local index, so editing
		// continues with the stored card, then clears its pending composition and shows the
		// editing windows.
		case Status.HideCompositResult:
			if (m_CardDetailInfo.IsFadeing)
			{
				// カード情報フェードアウト待ち
				break;
			}
			int idx = m_CompositAfter.local_index;
			m_CompositAfter = null;
			m_LevelUpWindowProduct[(int)WindowKind.Level].Hide ();
			_SetBaseCard ( Db.Api.GetCardInfoLoaclIndex ( (short)idx ));
			Db.Api.SetCompCardList (m_CompositSrcItemInfo.Card.local_index , null, Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE);

			_ShowHideCompositWindow (bIsShow: true, bIsCheckSuccess: true);

			m_Status = Status.WaitHideCompositResult;
			break;

		// Waits for the editing panel to show and the card detail to unload, then restores the
		// card detail settings changed for the stage.
		case Status.WaitHideCompositResult:
			if (m_CardCompositionSettingProduct.IsShowHideLoopLayoutControl (bIsShow: true) == false)
			{
				break;
			}
			if (m_CardDetailInfo.IsUnLoadResource () == false)
			{
				break;
			}
			Util.SetActive (m_TitleObj, true);
			
			selectCard.m_ThumbnailList.m_SelectCardList.Clear ();
			selectCard.m_ThumbnailList.m_LockCardList.Clear ();
			m_CardDetailInfo.AutoFadeIn = true;
			m_CardDetailInfo.EnableBackButton = true;
			m_CardDetailInfo.IsGetCard = false;
			m_CardDetailInfo.IsStage = false;
			m_CardDetailInfo.EnableShowLoopScroll = true;
			m_CardDetailInfo.SetEnableScroll (true);

			// Refreshes the deck tab after the composition.
			GuiManager.Instance.MainMenuUpdateTabDeck ( true );
			m_Status = Status.WaitEditComposit;
			break;

		// Any answer to the error dialog returns to editing.
		case Status.WaitCompositErrorMsg:
			int cError = Util.CheckMessageBox (ref m_MsgHandle);
			if (cError != -1)
			{
				m_Status = Status.WaitEditComposit;
			}
			break;

		// Card preview runs four states: wait for load, swap windows, wait for the fade, then wait
		// for unload, swap back and return to the saved status.
		case Status.WaitCardPreviewBegin:
			if (m_CardDetailInfo.IsLoadResource())
			{
				_OnSwitchCardDetail ( true );
				m_Status = Status.WaitCardPreviewBeginFade;
			}
			break;

		// Only a preview started from editing waits for the editing panel to hide; previews from
		// selection states go on at once.
		case Status.WaitCardPreviewBeginFade:
			if (m_BeforeCardDetailInfoStatus == Status.WaitEditComposit && 
				m_CardCompositionSettingProduct.IsShowHideLoopLayoutControl (false) == false)
			{
				return;
			}
			m_CardDetailInfo.AutoFadeIn = true;
			m_Status = Status.WaitCardPreviewEnd;
			break;

		case Status.WaitCardPreviewEnd:
			if (m_CardDetailInfo.IsUnLoadResource())
			{
				_OnSwitchCardDetail ( false );
				m_Status = Status.WaitCardPreviewEndFade;
			}
			break;

		// Only a preview started from editing waits for the editing panel to show again before the
		// saved status comes back.
		case Status.WaitCardPreviewEndFade:
			if (m_BeforeCardDetailInfoStatus == Status.WaitEditComposit && 
				m_CardCompositionSettingProduct.IsShowHideLoopLayoutControl (true) == false)
			{
				return;
			}
			m_CardDetailInfo.AutoFadeIn = true;
			m_Status = m_BeforeCardDetailInfoStatus;
			break;

		// Once the revival list has shown, its buttons and counts are filled for the base card.
		case Status.WaitShowSelectRevivalComposit:
			if (m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect] && 
				m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect].IsShowHideLoopLayoutControl (bIsShow: true) == false)
			{
				break;
			}
			m_LayoutCardCompositionRevivalList.Set (m_CompositSrcItemInfo.Card);
			m_Status = Status.WaitSelectRevivalComposit;
			break;

		case Status.WaitSelectRevivalComposit:
			GuiManager.Instance.MainMenuShowIdleBackButton ();
			break;

			// 購入
		case Status.AskBuyTicket:
			// 0 opens the revival ticket purchase flow for the remembered count and refreshes the
			// preview after a purchase; 1 returns to editing; -1 keeps waiting.
			int buyResult = Util.CheckMessageBox (ref m_MsgHandle);
			switch (buyResult)
			{
			case 0:
				var arg = new GuiPopUpItemShop.Param (null, Db.Api.ShopListType.ShopListType_REVIVAL_TICKET, m_iNeedRevivalCompositTicketCount, null);
				arg.m_BuyEvent = new EventDelegate (_UpdateCompositInfo);
				Api.BuyCheckFlow ( arg );

				m_Status = Status.WaitRevivalBuyFlow;
				break;

			case 1:
				m_Status = Status.WaitEditComposit;
				break;
			}
			break;

		case Status.WaitRevivalBuyFlow:
			if (Api.IsFinishBuyCheckFlow () == false)
			{
				break;
			}
			m_Status = Status.WaitEditComposit;
			break;

		// Clears the material slots, starts the warehouse build whose task WaitBuildList waits on,
		// and adds the click, long press and collision-mask callbacks that OnHide later removes.
		case Status.BeginMenu:
			// 不要な情報が残らないように
			m_MaterialCardList.ClearSlot ();

			selectCard._CreateWarehouse (m_ButtonMessageList, gameObject, ref m_TaskId);
			
			m_OnCardClick			= new EventDelegate(__OnCardClick);
			selectCard.m_ThumbnailList.m_OnClickButton.Add (m_OnCardClick);
			m_OnCardLongPress		= new EventDelegate(__OnCardLongPress);
			selectCard.m_ThumbnailList.m_OnLongPressItem.Add (m_OnCardLongPress);
			m_CardDetailInfo        = GuiManager.Instance.cardDetail;
			m_OnClickCardDetailCollisionMask = new EventDelegate(__OnClickCardDetailCollisionMask);
			m_CardDetailInfo.m_OnClickCollisionMask.Add (m_OnClickCardDetailCollisionMask);

			// No base card, default statuses and revival mode off each time the menu opens.
			m_CompositSrcItemInfo.SetCard (null);
			m_CompositSrcStatus = GuiCardThumbnailList.StatusType.Default;
			m_CompositMaterialStatus = GuiCardThumbnailList.StatusType.CompositMaterialCard;
			selectCard.m_ThumbnailList.statusType = GuiCardThumbnailList.StatusType.Default;
			selectCard.CheckBoxInfo.toggle.value = false;
			GuiCardThumbnailList.IsEnableRevivalComposit = false;

			m_Status = Status.WaitBuildList;
			break;

		}
	}

	/// <summary>
	/// Wakes the product and restarts the flow at BeginMenu.
	/// </summary>
	public void BeginMenu ()
	{
		_WakeUpProduct ();
		m_Status = Status.BeginMenu;
	}

	/// <summary>
	/// Undoes what BeginMenu set on the shared select card window and card detail, then starts the
	/// closing sync in WaitHide.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();

		GuiCardThumbnailList.IsEnableRevivalComposit = false;

		selectCard.m_ThumbnailList.IsWareHouse = false;
		selectCard.m_ThumbnailList.m_SelectCardList.Clear ();
		selectCard.m_ThumbnailList.m_LockCardList.Clear ();

		selectCard.m_ThumbnailList.m_OnClickButton.Remove (m_OnCardClick);
		selectCard.m_ThumbnailList.m_OnLongPressItem.Remove (m_OnCardLongPress);

		if (m_CardDetailInfo != null)
		{
			m_CardDetailInfo.m_OnClickCollisionMask.Remove (m_OnClickCardDetailCollisionMask);
		}

		for (int ii = 0; ii < m_ButtonMessageList.Count; ii++)
		{
			Destroy (m_ButtonMessageList [ii]);
		}
		m_ButtonMessageList.Clear ();
	
		selectCard.Close ();
		GuiManager.Instance.MainMenuShowHideBackButton ( false );

		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// Left empty; WaitUpdateCommand checks the connection itself before ending the menu.
	/// </summary>
	protected override void _OnNetworkConnectionError ()
	{
	}

    private void _ShowHideSelectCardWindow( bool bIsShow )
    {
		selectCard.ShowHide(bIsShow);
	}

	/// <summary>
	/// Sums the revival tickets each material would give; an empty material list gives 0.
	/// </summary>
	int _GetCompositRivivalCount()
	{
		int result = 0;
		var list = m_MaterialCardList.GetCards ();
		for(int ii = 0; ii < list.Length; ii++)
		{
			result += Db.Api.getCompSuccessForRivival (list [ii].local_index);
		}
		return result;
	}

    /// <summary>
    /// Shows or hides the editing panel and its preview windows. When showing, one window plus one
    /// for each non-zero stone, ability or revival result is counted and laid out; with
    /// bIsCheckSuccess false every optional window is toggled whatever its result.
    /// </summary>
    private void _ShowHideCompositWindow( bool bIsShow, bool bIsCheckSuccess = true )
    {
		var result_stone	= 0 < Db.Api.GetCompSuccessForStone ();
		var result_ability = 0 < Db.Api.GetCompSuccessForAbility (true);
		bool result_rivival = 0 < _GetCompositRivivalCount ();
		bool result_composit = m_SelectRevivalComposit != Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;

		if( bIsShow == true )
        {
			// ウィンドウの数を算出
			int window_count = 1;
			if (result_stone)
			{
				window_count++;
			}
			if (result_ability)
			{
				window_count++;
			}
			if ( result_rivival )
			{
				window_count++;
			}

			// Preview positions are reset to zero before layout, so a count of 3 keeps all windows
			// at zero.
			m_CompositWindowProduct[0].gameObject.transform.localPosition = Vector3.zero;
			m_CompositWindowProduct[1].gameObject.transform.localPosition = Vector3.zero;
			m_CompositWindowProduct[2].gameObject.transform.localPosition = Vector3.zero;
			GuiManager.Instance.cardManager.LoadRequest( m_CompositSrcItemInfo.ImageId );

			// Example: stone and ability both above 0 gives a count of 3, so the arrow is shown at
			// y 25; a count of 2 puts it at -75, or -100 when the extra window is the revival one.
			Util.SetWidgetEnable (m_CompositArrowObj, 1 < window_count, true);
			Util.SetEnable (m_CompositArrowTween, true);

			m_CompositArrowObj.transform.localPosition = new Vector3(m_CompositArrowObj.transform.localPosition.x , (window_count == 2 ) ? (result_rivival ? -100 : -75 ) : 25, 0);

			int ii;
			// Count 1 puts the card window at y -250; any count other than 1 or 3 puts it at -100
			// and moves the first matching extra window.
			if ( window_count == 1 )
			{
				m_CompositWindowProduct[0].gameObject.transform.localPosition = new Vector3(0, -250);
			}
			else if ( window_count != 3 )
			{
				float pos_y = -100;

				m_CompositWindowProduct[0].gameObject.transform.localPosition = new Vector3(0, pos_y);

				if (result_stone)
				{
					m_CompositWindowProduct[1].gameObject.transform.localPosition = new Vector3(0, pos_y);
				}
				else if (result_ability)
				{
					m_CompositWindowProduct[2].gameObject.transform.localPosition = new Vector3(0, pos_y + 200 );
				}
				else if (result_rivival && m_CompositWindowProduct[(int)WindowKind.Rivival])
				{
					m_CompositWindowProduct[(int)WindowKind.Rivival].gameObject.transform.localPosition = new Vector3(0, -400);
				}
			}
			// In revival mode the material list is hidden and the group button shows the revival
			// text instead.
			Util.SetActive( m_MaterialCardList.gameObject, GuiCardThumbnailList.IsEnableRevivalComposit ? false : true );

			Util.SetText (m_SelectMaterialGroupLabel, Util.GetGuiText(GuiCardThumbnailList.IsEnableRevivalComposit ? "$card_comp_067" : "$card_comp_008"), true);
			// Skins switch to the warehouse look in revival mode.
			var skin_index = GuiCardThumbnailList.IsEnableRevivalComposit ? Db.Api.CARD_COMP_SKIN_TYPE.CARD_COMP_SKIN_WAREHOUSE : Db.Api.CARD_COMP_SKIN_TYPE.CARD_COMP_SKIN_DEFAULT;
			for(ii = 0; ii < m_ButtonSkinList.Count; ii++  )
			{
				m_ButtonSkinList [ii].SetSkin ((int)skin_index);
			}
			for(ii = 0; ii < m_WindowSkinList.Count; ii++  )
			{
				m_WindowSkinList [ii].SetSkin ((int)skin_index);
			}
        }
        else
        {
            //---
            // 矢印の表示が切れるのが遅い問題の対策
            // プロダクトが隠れる前に矢印だけ切る
            //---
			Util.SetWidgetEnable (m_CompositArrowObj, false, true);
        }

		m_CardCompositionSettingProduct.ShowHideLayoutControl (bIsShow, false);
		m_CompositWindowProduct[0].ShowHideLayoutControl (bIsShow, false);

		// With bIsCheckSuccess true, windows whose rate is zero keep their current visibility.
		if ((bIsCheckSuccess && result_stone ) || bIsCheckSuccess == false)
		{
			if (m_bShowHideColorStoneGauge != bIsShow)
			{
				m_bShowHideColorStoneGauge = bIsShow;

				m_CompositWindowProduct[1].ShowHideLayoutControl (bIsShow, false);
				if (bIsShow)
				{
					// The element preview shows the predicted card against itself.
					m_NextElementBonusDisplayItem.Set (m_CompositAfter, m_CompositAfter);
				}
			}
		}

		if ((bIsCheckSuccess && result_ability ) || bIsCheckSuccess == false)
		{
			if (m_bShowHideAbilityGauge != bIsShow)
			{
				m_bShowHideAbilityGauge = bIsShow;

				m_CompositWindowProduct[2].ShowHideLayoutControl (bIsShow, false);
			}
		}

		if ((bIsCheckSuccess && result_rivival ) || bIsCheckSuccess == false)
		{
			if (m_bShowHideRivival != bIsShow)
			{
				m_bShowHideRivival = bIsShow;

				if(m_CompositWindowProduct[(int)WindowKind.Rivival])
				{
					m_CompositWindowProduct[(int)WindowKind.Rivival].ShowHideLayoutControl (bIsShow, false);
				}
			}
		}

		if ((bIsCheckSuccess && result_composit ) || bIsCheckSuccess == false)
		{
			// The revival info window is shown only in revival mode, even when a type is chosen.
			var tmp = bIsShow;
			if (tmp && !GuiCardThumbnailList.IsEnableRevivalComposit) {
				tmp = false;
			}
			if (m_bShowHideRivivalComposit != tmp)
			{
				m_bShowHideRivivalComposit = tmp;

				if(m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositResult]) {
					m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositResult].ShowHideLayoutControl (bIsShow, false);
				}
			}
		}

		// Showing always refreshes costs, gauges and labels.
		if (bIsShow)
		{
			_UpdateCompositInfo ();
		}
    }

	/// <summary>
	/// Sets up one counting round. Example: requirement 100, reserve 30 left, 50 gained: counts
	/// 70→100, leaves 20 for the next round; the third argument is tmp/30 but at least 1.
	/// </summary>
	void _UpdateExpValueCount()
	{
		var cardInfo = m_CompositSrcItemInfo.Card;
		var max = cardInfo.getMaxLevel ();	// 最高レベルのチェック用

		var nextExp = cardInfo.GetNextLevelExperience (0);
		var preValue = nextExp - cardInfo.experience_reserve;
		int tmp = Mathf.Min(m_GetExpValue, cardInfo.experience_reserve);
		m_GetExpValue -= tmp;
		m_GetExpValue = Mathf.Max (0, m_GetExpValue);
		m_ExpValueCount.Set (preValue, preValue + tmp, Mathf.Max(1f, tmp / 30f));

		// At max level the round counts nothing and all remaining experience is dropped.
		if (max <= cardInfo.level)
		{
			// 最大レベルに達していたらセットしない
			cardInfo.experience_reserve = 0;
			m_GetExpValue = 0;
			m_ExpValueCount.Set (0, 0, 1f);
		}
	}

    /// <summary>
    /// Returns false and leaves m_CompositAfter unchanged when there is no base card; otherwise
    /// sets it from the base card, the material ids and the revival type, which is used only in
    /// revival mode.
    /// </summary>
    private bool _SetCompositCard()
    {
        if( m_CompositSrcItemInfo.Card == null )
        {
            return false;
        }
        // まず、合成した後のステータスを計算するためのカードインスタンスを生成
        int[] cards = m_MaterialCardList.GetMaterialCards ();
		m_CompositAfter = Db.Api.SetCompCardList ( m_CompositSrcItemInfo.Card.local_index , cards , GuiCardThumbnailList.IsEnableRevivalComposit ? m_SelectRevivalComposit : Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE );

        return true;
    }

    /// <summary>
    /// Recomputes the prediction, cost and all labels. Cost is checked only with materials or in
    /// revival mode, so an empty material list never marks the cost as unpayable.
    /// </summary>
    private void _UpdateCompositInfo()
    {
		var cards = m_MaterialCardList.GetMaterialCards ();
		bool bIsCostCheck = true;

		if (!_SetCompositCard()) {
			return;
		}
		if (bIsCostCheck) {
			if (!GuiCardThumbnailList.IsEnableRevivalComposit) {
				if (cards.Length == 0) {
					bIsCostCheck = false;
				}
			}
		}

		int cost = Db.Api.GetCompCardPrice ();
		int ticketCount = 0;
		m_bIsGilOK = true;

		if (bIsCostCheck)
		{
			// Revival mode compares the tickets needed for the chosen type with those owned;
			// normal mode checks gil.
			if (GuiCardThumbnailList.IsEnableRevivalComposit)
			{
				ticketCount = (int) Db.Api.getTicketCount( Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL );
				cost = Db.Api.GetRevivalCompTicket (m_CompositSrcItemInfo.Card, m_SelectRevivalComposit == Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_BOOST);
				bIsCostCheck = m_bIsGilOK = cost <= ticketCount;
			}
			else
			{
				bIsCostCheck = m_bIsGilOK = Util.IsGilOK (cost);
			}
		}

		// The composite button stays enabled either way; shortages are reported when it is
		// pressed.
		UIButton [] buttons = m_CompositDoItButton.GetComponentsInChildren<UIButton> ();
		Util.SetButtonEnable (buttons, true, false);

		// Both the total gain and the remaining counter are reset from Db.Api.
		m_GetExpValue = m_GetExp = Db.Api.GetCompSuccessTotalForExp ();
		m_GetRivivalCount = _GetCompositRivivalCount ();
		var card = m_CompositSrcItemInfo.Card;
		m_CompositSrcDisplayItem._UpdateCompositInfo (card, m_GetExp);
		m_CompositSrcAbilityDisplayItem.Set (card);

		// In normal mode a cost of 0 leaves the cost string null.
		string cost_str = null;
		if(GuiCardThumbnailList.IsEnableRevivalComposit)
		{
			cost_str = Util.GetRevivalCountStr().GetDisplayText();
			
			if (m_SelectRevivalComposit != Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE)
			{
				m_LayoutCardCompositionRevivalInfo.Set (m_SelectRevivalComposit, m_CompositSrcItemInfo.Card);
			}
		}
		else if (0 < cost)
		{
			cost_str = Util.GetGuiText ("$card_comp_009").GetDisplayText() + Util.GetGilStr (cost);
		}
		Util.SetText (m_LabelCompositGil, Util.GetGuiText (cost_str), true);
		if (m_bIsGilOK)
		{
			Util.SetColor (m_LabelCompositGil, Color.white);
			Util.SetLabelEffectColor (m_LabelCompositGil, Color.white);
		}
		
		selectCard.UpdateWarehouseButtonStatus ( true );
		Util.SetButtonEnable (selectCard.m_WarehouseMoveButtonObj, true);
		Util.SetButtonEnable (selectCard.m_WarehouseResetButtonObj, cards.Length != 0);
		selectCard.EnableRedFlashCostLabel = m_bIsGilOK ? false : true;
		Util.SetText ( selectCard.m_CardSellLabelDisplayItem.m_Label_Cost, Util.GetGuiText (cost_str), true);
		Util.SetText ( selectCard.m_CardSellLabelDisplayItem.m_Label_Select, Util.GetGuiText (
			Util.GetGuiText ("$card_info_004").GetText() + ":" + selectCard.m_ThumbnailList.SelectCardList.Count.ToString() + "/" + MAX_MATERIAL_CARD.ToString() ), true);
		Util.SetText ( selectCard.m_CardSellLabelDisplayItem.m_Label_Card , Util.GetGuiText ( 0 < m_GetExpValue ? GetCompositExpText (m_GetExpValue) : string.Empty ), true);

		if (m_NextAbilityDisplayItem != null)
		{
			m_NextAbilityDisplayItem.Set (m_CompositAfter);
		}

		// The rate is a percentage mapped to the slider, e.g. 40 becomes 0.4; the label flashes
		// only with charm material.
		if (m_CompositGaugeAbility != null) {
			var tempValue = Db.Api.GetCompSuccessForAbility (true);
			Util.SetText (m_CompositGaugeAbility.label, Util.GetGuiText (tempValue.ToString () + "%"), true);
			m_CompositGaugeAbility.slider.value = tempValue / 100.0f;
			var result = Db.Api.IsAbilityCompFlashForCharmMaterial () | Db.Api.IsAbilityCompFlashForCharmMaterialEx();
			Util.SetEnable (m_CompositGaugeAbilityTweenHsvColor, result);
			if (!result)
			{
				Util.SetColor (m_CompositGaugeAbility.label, Color.white);
			}
		}

		// The stone gauge never flashes; its label is always set white.
		if (m_CompositGaugeColorStone != null) {
			var tempValue = Db.Api.GetCompSuccessForStone ();
			Util.SetText (m_CompositGaugeColorStone.label, Util.GetGuiText (tempValue.ToString () + "%"), true);
			m_CompositGaugeColorStone.slider.value = tempValue / 100.0f;
			var result = false;
			Util.SetEnable (m_CompositGaugeColorStoneTweenHsvColor, result);
			if (!result)
			{
				Util.SetColor (m_CompositGaugeColorStone.label, Color.white);
			}
		}

		if (m_PreviewRevivalTicketWindow.m_Cmp)
		{
			m_PreviewRevivalTicketWindow.Set (m_GetRivivalCount);
		}
    }

	/// <summary>
	/// When a preview closes after its card was marked favourite, the card is removed from the
	/// material selection and the prediction is rebuilt.
	/// </summary>
	private void _OnSwitchCardDetail( bool bIsShowCardDetail )
    {
		if (!bIsShowCardDetail)
		{
			if (m_CardDetailInfo.IsChangeFavorite && m_CardDetailInfo.itemInfo.Card.isFavoriteCard())
			{
				selectCard.m_ThumbnailList.RemoveSelectCard( m_CardDetailInfo.itemInfo.Card );
				_UpdateMaterialCardList ();
				_UpdateCompositInfo ();
			}
		}

		// Each source status swaps its own windows: selection states switch the select card
		// window, editing hides or shows the composite windows.
		switch (m_BeforeCardDetailInfoStatus)
		{
		case Status.WaitSelectCard:
			selectCard.SwitchCardDetail (bIsShowCardDetail);
			break;
		case Status.WaitEditComposit:
			_ShowHideCompositWindow (!bIsShowCardDetail, true);
			break;
		case Status.WaitSelectMaterialCard:
		case Status.WaitSelectMaterialCardGroup:
			selectCard.SwitchCardDetail (bIsShowCardDetail);
			if (!bIsShowCardDetail)
			{
				GuiManager.Instance.MainMenuShowHideBackButton ( true );
			}
			break;
		}

		Util.SetActive (m_TitleObj, !bIsShowCardDetail);
	}

	/// <summary>
	/// Revival mode always counts as disabled direction, so the stage and experience counting are
	/// skipped.
	/// </summary>
	private bool _IsDisableCompDirection()
	{
		var result = Db.Api.IsDisableCompDirection () || GuiCardThumbnailList.IsEnableRevivalComposit;
		return result;
	}

    private bool _IsUserDisable()
    {
        switch (m_Status)
        {
        case Status.WaitSelectCard:
            return false;
        }
        return true;
    }

    /// <summary>
    /// Tabs are allowed only while editing or choosing a base card.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
		switch (m_Status)
		{
		case Status.WaitEditComposit:
		case Status.WaitSelectCard:
			return true;
		}
		return false;
    }

    /// <summary>
    /// Also called by the revival type and change base card handlers to reuse these transitions.
    /// </summary>
    public override bool OnBackButtonClick()
    {
		switch( m_Status )
		{
		case Status.WaitCardPreviewEnd:
			break;

		// Leaves base card selection for editing, keeping the list's current status for the next
		// visit.
		case Status.WaitSelectCard:
			m_CompositSrcStatus = selectCard.m_ThumbnailList.statusType;
			
			_ShowHideSelectCardWindow (bIsShow: false);
			_ShowHideCompositWindow (bIsShow: true, bIsCheckSuccess: true);
			GuiManager.Instance.MainMenuShowHideBackButton ( false );
			m_Status = Status.WaitEditComposit;
			return true;

		// Goes back to base card selection: clears locks and selection, restores the saved status
		// and opens the deck list.
		case Status.WaitEditComposit:
			selectCard.m_ThumbnailList.m_LockCardList.Clear ();
			selectCard.ClearCardSelect ();

			selectCard.m_ThumbnailList.statusType = m_CompositSrcStatus;
			selectCard.m_ThumbnailList.IsWareHouse = false;
			selectCard.SetUp (GuiCardThumbnailList.Kind.CompositSrc, false);
			selectCard.UpdateWarehouseButtonStatus (false);
			_UpdateBgParts (selectCard.m_ThumbnailList.IsWareHouse);

			_ShowHideSelectCardWindow (bIsShow: true);
			_ShowHideCompositWindow (bIsShow: false, bIsCheckSuccess: true);
			GuiManager.Instance.MainMenuShowHideBackButton ( false );
			
			Util.PlayDecideSE(true);
			m_Status = Status.WaitSelectCard;
			return true;

		// Closes material selection and returns to editing.
		case Status.WaitSelectMaterialCard:
		case Status.WaitSelectMaterialCardGroup:
			_ShowHideSelectMaterialWindow (bIsShow: false);
			GuiManager.Instance.MainMenuShowHideBackButton ( false );
			m_Status = Status.WaitEditComposit;
			return true;

		// Closes the revival type list and returns to editing.
		case Status.WaitSelectRevivalComposit:
			if (m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect]){
				m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect].ShowHideLayoutControl (false, false);
			}
			_ShowHideCompositWindow (bIsShow: true, bIsCheckSuccess: true);
			GuiManager.Instance.MainMenuShowHideBackButton ( false );
			m_Status = Status.WaitEditComposit;
			return true;
		}
        return base.OnBackButtonClick();
    }

    /// <summary>
    /// Android back on the rare-card dialog answers it as cancel when that window accepts the
    /// press.
    /// </summary>
    public override bool OnAndroidBackButtonClick()
    {
		switch ( m_Status )
		{
		case Status.AskCompositCard:
			switch ((CheckKind)m_CheckKind)
			{
			case CheckKind.RareCard:
				if (m_SellRareCardConfrimWindow._OnClickButton (false))
				{
					return true;
				}
				break;
			}
			break;

		}
        return base.OnAndroidBackButtonClick();
    }



	public void GuiOnPress( bool isPressed )
	{
	}

	/// <summary>
	/// Only the base card thumbnail reacts, and only while editing, by opening its card detail.
	/// </summary>
	public bool GuiOnLongPress( GameObject go )
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "GuiOnLongPress()" : string.Empty);
		switch ( m_Status )
		{
		case Status.WaitEditComposit:
			if (go == m_CompositSrcDisplayItem.longPressObj)
			{
				if (_BeginShowCardDetail (m_CompositSrcDisplayItem.CurrentSupportCardItem))
				{
					Api.PlaySE (Constants.SoundEffectKind.system_se_cursor_01, false);
					return true;
				}
			}
			break;
		}
		return false;
	}


	/// <summary>
	/// Saves the current status before entering preview so the preview states can return to it.
	/// </summary>
	bool _BeginShowCardDetail (GuiCardThumbnailList.Item item)
    {
        if (m_CardDetailInfo.ShowCardDetail( item ) )
        {
    		m_BeforeCardDetailInfoStatus = m_Status;
    		m_Status = Status.WaitCardPreviewBegin;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the list's selected cards into the material slots and recomputes the prediction.
    /// </summary>
    private void _UpdateMaterialCardList()
    {
		m_MaterialCardList.SetCards (selectCard.m_ThumbnailList.m_SelectCardList);
		_SetCompositCard ();
    }

    /// <summary>
    /// Fills every base card display and resets the revival choice, since a new card needs a new
    /// choice.
    /// </summary>
    private void _SetBaseCard(DbManager.CardInfo card)
    {
        m_CompositSrcItemInfo.SetCard( card );
        m_CompositSrcDisplayItem.Set( m_CompositSrcItemInfo );
        m_CompositSrcElementBonus.Set( card , card );
        m_CompositSrcAbilityDisplayItem.Set( card );
		m_SelectRevivalComposit = Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;

		if (m_CompositSrcAutoAbility != null)
		{
	        m_CompositSrcAutoAbility.Set (card);
		}
		if (m_CompositSrcExpand != null)
		{
	        m_CompositSrcExpand.Set (card);
		}
    }

    /// <summary>
    /// 倉庫から選択(GuiCardThumbnailList).
    /// </summary>
    void __OnCardClick()
    {
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnCardClick" : string.Empty);
		if (_OnSelectCardClickEvent (false))
		{
			Util.PlayDecideSE(true);
		}
    }

    /// <summary>
    /// 倉庫から長押し(GuiCardThumbnailList).
    /// </summary>
    void __OnCardLongPress()
    {
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnCardLongPress" : string.Empty);
		if (_OnSelectCardClickEvent (true))
		{
			Util.PlayDecideSE(true);
		}
    }

	/// <summary>
	/// Returns true when the decide sound should play. Works only in selection states with the
	/// window waiting; a long press opens the card detail.
	/// </summary>
	private bool _OnSelectCardClickEvent ( bool bIsLongPress )
	{
		// ベースカード or 素材カード選択ウィンドウ時のみ動作
		switch (m_Status)
		{
		case Status.WaitSelectMaterialCard:
		case Status.WaitSelectMaterialCardGroup:
		case Status.WaitSelectCard:
			break;
		default:
			return false;
		}

		if (selectCard.IsWaitSelect == false)
		{
			return false;
		}

		GuiCardThumbnailList.Item item = ( GuiCardThumbnailList.Item ) selectCard.m_ThumbnailList.GetSelectItem ();
		GuiCardThumbnailList.ItemInfo itemInfo = item.itemInfo;

		if (itemInfo == null)
		{
			return false;
		}

		// 長押しならカード詳細を表示
		if (bIsLongPress)
		{
			if (_BeginShowCardDetail( item ))
			{
				return true;
			}
			return false;
		}

		switch( m_Status )
		{
		// Locked cards cannot be the base card and play an error sound.
		case Status.WaitSelectCard:
			if (item.CardDisplayItem.IsLock)
			{
				Api.PlaySE (Constants.SoundEffectKind.system_se_error_01, false);
				return false;
			}
			if (m_bTutorialSelectCard)
			{
				if (!m_TutorialSelectCardList.Contains(itemInfo.Card.local_index))
				{
					return false;
				}
				_TutorialSelectCardEventDelegate ();
			}
			// Picking a base card clears the materials and goes to editing.
			_SetBaseCard (itemInfo.Card);
			m_CompositSrcStatus = selectCard.m_ThumbnailList.statusType;

			m_MaterialCardList.ClearSlot ();
			_SetCompositCard ();
			_ShowHideSelectCardWindow (bIsShow: false);
			_ShowHideCompositWindow (bIsShow: true, bIsCheckSuccess: true);
			GuiManager.Instance.MainMenuShowHideBackButton ( false );

			m_Status = Status.WaitEditComposit;
			break;

		// Toggles the card's selection and refreshes; returns false, so no decide sound plays.
		case Status.WaitSelectMaterialCardGroup:
			if (m_bTutorialSelectCard)
			{
				if (!m_TutorialSelectCardList.Contains(itemInfo.Card.local_index))
				{
					return false;
				}
				if (selectCard.m_ThumbnailList.SelectCardList.Contains(itemInfo.Card))
				{
					return false;
				}
				_TutorialSelectCardEventDelegate ();
			}
			selectCard.m_ThumbnailList.OnCardClickSelect (item, true);
			_UpdateMaterialCardList ();
			_UpdateCompositInfo ();
			return false;
		}
		return true;
	}
	/// <summary>
	/// Enters the user wait; outside the tutorial it moves on at once when any later result step
	/// has something to show, otherwise it waits for a tap.
	/// </summary>
	private void _ToWaitExpUser()
	{
		m_Status = Status.WaitExpUser;
		if (GuiManager.Instance.tutorialKind == Constants.TutorialKind.CardComposit)
		{
			return;		// チュートリアル時はスキップしない
		}
		if (
			m_CompositSrcItemInfo.Card.factor != m_CompositAfter.factor ||
			m_CompositSrcItemInfo.Card.ability_level != m_CompositAfter.ability_level ||
			Db.Api.IsStepAwakeCard () ||
			m_CompositSrcItemInfo.Card.skill_level < m_CompositAfter.skill_level ||
			0 < m_GetRivivalCount
			)
		{
			__OnClickCardDetailCollisionMask ();
		}
	}

	/// <summary>
	/// Shows the shop background for the warehouse list and the card background otherwise.
	/// </summary>
	private void _UpdateBgParts (bool bIsWareHouse)
	{
		Util.SetActive (m_BgObj, !bIsWareHouse);
		Util.SetActive (m_ShopBgObj, bIsWareHouse);
	}

	void __OnClickRevivalType_0()
	{
		__OnClickRevivalType (0);
	}
	void __OnClickRevivalType_1()
	{
		__OnClickRevivalType (1);
	}
	/// <summary>
	/// Index 0 picks NORMAL, any other index BOOST; ignored outside the revival list.
	/// </summary>
	void __OnClickRevivalType(int idx)
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnSelectCompositSrc" : string.Empty );
		if (m_Status != Status.WaitSelectRevivalComposit)
		{
			return;
		}

		m_SelectRevivalComposit = (idx == 0) ? Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NORMAL : Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_BOOST;
		
		_SetCompositCard ();
		OnBackButtonClick ();

		Util.PlayDecideSE(true);
	}

	/// <summary>
	/// A tap on the base card thumbnail while editing acts as a long press.
	/// </summary>
	void __OnSelectCompositSrc()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnSelectCompositSrc" : string.Empty );
		if (m_Status != Status.WaitEditComposit)
		{
			return;
		}
		GuiOnLongPress(m_CompositSrcDisplayItem.longPressObj);
	}

	/// <summary>
	/// In revival mode the revival type list opens instead of material selection.
	/// </summary>
	void __OnSelectMaterialGroup()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnSelectMaterialGroup" : string.Empty );
		if (m_Status != Status.WaitEditComposit)
		{
			return;
		}
		GuiManager.Instance.MainMenuShowHideBackButton ( false );
		Util.PlayDecideSE(true);
		if (GuiCardThumbnailList.IsEnableRevivalComposit)
		{
			if(m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect]){
				m_LayoutCardCompositionRevivalList.Set (m_CompositSrcItemInfo.Card);
				m_LevelUpWindowProduct[(int)WindowKind.RevivalCompositSelect].ShowHideLayoutControl (true, false);
			}
			_ShowHideCompositWindow (false, true);
			m_Status = Status.WaitShowSelectRevivalComposit;
			return;
		}

		_ShowHideSelectMaterialWindow (bIsShow: true);
		m_Status = Status.WaitSelectMaterialCardGroup;
	}

	/// <summary>
	/// Applies the selection to the material slots and returns to editing.
	/// </summary>
	void __OnOKButtonClick()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnOKButtonClick" : string.Empty );
		if (m_Status != Status.WaitSelectMaterialCardGroup)
		{
			return;
		}
		_UpdateMaterialCardList ();
		_ShowHideSelectMaterialWindow (bIsShow: false);
		GuiManager.Instance.MainMenuShowHideBackButton ( false );
		Util.PlayDecideSE(true);
		m_Status = Status.WaitEditComposit;
	}

	/// <summary>
	/// Clears every selected material and refreshes the prediction.
	/// </summary>
	void __OnClearButtonClick()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnClearButtonClick" : string.Empty );
		if (m_Status != Status.WaitSelectMaterialCardGroup)
		{
			return;
		}
		selectCard.ClearCardSelect ();
		_UpdateMaterialCardList ();
		_UpdateCompositInfo ();

		Api.PlaySE ( Constants.SoundEffectKind.system_se_cancel_01, false);
	}

	/// <summary>
	/// Validates before the check chain. Later checks overwrite msg, so the last failing one
	/// decides the message; the gil check runs in both modes.
	/// </summary>
	void __OnCompositDoIt()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnCompositDoIt" : string.Empty );
		
		if (m_Status != Status.WaitEditComposit){
			return;
		}
		// お金が足りるかどうかのチェック
		int gil = Db.Api.GetCompCardPrice ();
		string msg = null;
		if (Db.Api.GetParameter (DbManager.ParameterType.Gill) < gil) {
			msg = "$card_comp_011";
		}
		if (GuiCardThumbnailList.IsEnableRevivalComposit)
		{
			gil = Db.Api.GetRevivalCompTicket (m_CompositSrcItemInfo.Card, true);
			// A needed count of 0 means revival composition is not possible for this card.
			if (gil == 0) {
				msg = "$card_comp_075";
			}
			else if (m_SelectRevivalComposit == Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE) {
				msg = "$card_comp_068";
			}
			else
			{
				gil = Db.Api.GetRevivalCompTicket (m_CompositSrcItemInfo.Card, m_SelectRevivalComposit == Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_BOOST);
				if ((int) Db.Api.getTicketCount (Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL) < gil) {
					msg = "$card_comp_074";

					// On the worldwide service a ticket shortage offers a purchase instead of the
					// plain error.
					if (GuiManager.Instance.IsServiceWorldWide())
					{
						m_iNeedRevivalCompositTicketCount = gil;
						Util.CheckMessageBox(ref m_MsgHandle, "$card_comp_010", msg, GuiMessageBox.Buttons.FromText);
						m_Status = Status.AskBuyTicket;
						return;
					}
				}
			}
		}
		else
		{
			var cards = m_MaterialCardList.GetMaterialCards ();
			if (cards.Length == 0) {
				msg = "$card_comp_012";
			}
		}

		if (msg != null) {
			Util.CheckMessageBox (ref m_MsgHandle, "$card_comp_010", msg);
			m_Status = Status.WaitCompositErrorMsg;
			Api.PlaySE ( Constants.SoundEffectKind.system_se_attention_01, false);
			return;
		}

		GuiManager.Instance.MainMenuShowHideBackButton ( false );
		Util.PlayDecideSE(true);
		// Starts the check chain from the first CheckKind.
		m_CheckKind = 0;
		m_Status = Status.CheckCompositCard;
	}

	/// <summary>
	/// Tap handler for the result screen; states not listed ignore the tap.
	/// </summary>
	void __OnClickCardDetailCollisionMask()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnClickCardDetailCollisionMask" : string.Empty );
		switch (m_Status)
		{
		// A tap finishes the current count at once and switches to skip mode.
		case Status.UpdateExpAnim:
			Api.PlaySE (Constants.SoundEffectKind.system_se_cursor_01, false);
			m_ExpValueCount.Skip ();
			m_bIsSkipExpAnim = true;
			break;

		case Status.WaitExpUser:
			Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
			m_Status = Status.ShowColorStoneLevelUp;
			break;

		// Starts another counting round while experience remains.
		case Status.WaitExpLevelUpUser:
			if (0 < m_GetExpValue)
			{
				_UpdateExpValueCount ();
				m_Status = Status.UpdateExpAnim;
			}
			else
			{
				_ToWaitExpUser ();
			}
			break;

		case Status.WaitColorStoneLevelUpUser:
			m_LevelUpWindowProduct[(int)WindowKind.Element].ShowHideLayoutControl (bIsShow: false, bIsSkipLayout: false);
			Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
			m_Status = Status.ShowAbilityLevelUp;
			break;

		case Status.WaitAbilityLevelUpUser:
			m_LevelUpWindowProduct[(int)WindowKind.Ability].ShowHideLayoutControl (bIsShow: false, bIsSkipLayout: false);
			Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
			m_Status = Status.ShowAutoAbilityLevelUp;
			break;

		// After the awake screen there is no local window to hide.
		case Status.WaitAutoAbilityLevelUpUser:
			if (m_bIsOverAwakeAutoAbility)
			{
				m_Status = Status.CheckNextAutoAbility;
			}
			else
			{
				Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
				m_LevelUpWindowProduct[(int)WindowKind.AutoAbility].ShowHideLayoutControl (bIsShow: false, bIsSkipLayout: false);
				m_Status = Status.WaitHideAutoAbilityWindow;
			}
			break;

		case Status.WaitRivivalUser:
			Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
			m_LevelUpWindowProduct[(int)WindowKind.Rivival].ShowHideLayoutControl (bIsShow: false, bIsSkipLayout: false);
			m_Status = Status.WaitHideRivivalWindow;
			break;
		}
	}

	void __OnMaterialCardClick()
	{
		__OnSelectMaterialGroup ();
	}

	/// <summary>
	/// A long press on a material slot opens that card's detail; ignored in revival mode.
	/// </summary>
	void __OnMaterialLongPress()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnMaterialLongPress" : string.Empty );
		if (m_Status != Status.WaitEditComposit)
		{
			return;
		}
		if (GuiCardThumbnailList.IsEnableRevivalComposit) {
			return;
		}
		GuiCardCompositMaterialList.Item item = ( GuiCardCompositMaterialList.Item )m_MaterialCardList.GetSelectItem ();
		Api.PlaySE (Constants.SoundEffectKind.system_se_cursor_01, false);
		_BeginShowCardDetail( item.item );
	}

	/// <summary>
	/// Opening locks the base card so it cannot be its own material, then preselects the current
	/// materials with 1-based numbers in slot order; closing remembers the list's warehouse and
	/// status settings.
	/// </summary>
	private void _ShowHideSelectMaterialWindow(bool bIsShow)
	{
		if (bIsShow)
		{
			var cards = m_MaterialCardList.GetCards (true );
			selectCard.m_ThumbnailList.m_SelectCardList.Clear ();
			selectCard.m_ThumbnailList.m_LockCardList.Clear ();

			m_CompositSrcItemInfo.IsUpdateGetCard = true;
			selectCard.m_ThumbnailList.m_LockCardList.Add (m_CompositSrcItemInfo.Card);
			m_CompositSrcItemInfo.IsUpdateGetCard = false;

			for (int ii = 0; ii < cards.Length; ii++)
			{
				if (cards [ii] == null)
				{
					continue;
				}
				selectCard.m_ThumbnailList.m_SelectCardList.Add (cards [ii]);
			}
			selectCard.m_ThumbnailList.statusType = m_CompositMaterialStatus;
			selectCard.m_ThumbnailList.IsWareHouse = m_bIsWareHouseCompositMaterialGroup;
			selectCard.SetUp (GuiCardThumbnailList.Kind.CompositMaterialGroup, false);
			_UpdateCompositInfo ();

			_UpdateBgParts (selectCard.m_ThumbnailList.IsWareHouse);

			for (int ii = 0; ii < cards.Length; ii++)
			{
				if (cards [ii] == null)
				{
					continue;
				}

				var itemInfo = selectCard.m_ThumbnailList.GetItemInfo (cards[ii]);
				if (itemInfo != null)
				{
					itemInfo.SelectNo = ii + 1;
				}
			}
			selectCard.m_ThumbnailList.UpdateInfo ();
		}
		else
		{
			m_bIsWareHouseCompositMaterialGroup = selectCard.m_ThumbnailList.IsWareHouse;
			m_CompositMaterialStatus = selectCard.m_ThumbnailList.statusType;
			_UpdateBgParts (false);
		}

		_ShowHideSelectCardWindow (bIsShow: bIsShow);
		_ShowHideCompositWindow (bIsShow: !bIsShow, bIsCheckSuccess: true);
	}

	/// <summary>
	/// Same as the back button while editing.
	/// </summary>
	void __OnClickChangeBaseCard()
	{
		Util.ConsoleLog ( MainLoop.IsTTY() ? "__OnClickChangeBaseCard" : string.Empty );
		
		if (m_Status != Status.WaitEditComposit){
			return;
		}
		OnBackButtonClick ();
	}

	/// <summary>
	/// Switches the material list between deck and warehouse.
	/// </summary>
	void __OnToggleButtonClick()
	{
		switch (m_Status)
		{
		case Status.WaitSelectMaterialCard:
		case Status.WaitSelectMaterialCardGroup:
			break;
		default:
			return;
		}
		selectCard.SwapWareHouse (GuiCardThumbnailList.Kind.CompositMaterialGroup);
		_UpdateCompositInfo ();
		_UpdateBgParts (selectCard.m_ThumbnailList.IsWareHouse);
		Api.PlaySE ( Constants.SoundEffectKind.system_se_cursor_01, false);
	}

	/// <summary>
	/// Revival ticket window used both for the preview and the result; m_Cmp stays null if the
	/// layout could not be created.
	/// </summary>
	public class RevivalTicketWindow
	{
		public GuiProduct m_Cmp;
		private UILabel m_LabelText;
		private UILabel m_LabelTicket;
		private bool m_bIsPreview;

		public void Create(
			GuiProduct parent
			,string strName
			, bool bIsPreview)
		{
			var obj = parent.CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionRevivalTicketWindow,
				strName,
				new CreateControlInstanceArg(parent.gameObject, 0)
			);
			if (obj)
			{
				m_bIsPreview = bIsPreview;
				var product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_Cmp = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);

				obj = product.GetLayoutControl ("window");
				if (obj)
				{
					Util.RemoveComponent<BoxCollider>( obj , true);
					Util.SetText (obj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_comp_049"), true);
				}

				obj = product.GetLayoutControl ("TitleIcon");
				var icon = Util.GetComponent<UISprite>( obj, "Sprite_Icon", true );
				Util.SetSprite( icon, "icon_item_revival2", null);

				obj = product.GetLayoutControl ("Ticket");
				m_LabelTicket = Util.GetComponent <UILabel>( obj, "Label_Item", true);
				icon = Util.GetComponent<UISprite>( obj, "Sprite_Icon", true );
				Util.SetSprite( icon, "icon_item_revival2", null);

				obj = product.GetLayoutControl ("Text1");
				m_LabelText = Util.GetComponent <UILabel>( obj, "Label", true);

				obj = product.GetLayoutControl ("Text2");
				var label = Util.GetComponent <UILabel>( obj, "Label_Select", true);
				Util.SetText ( label, Util.GetGuiText ( m_bIsPreview ? "$card_comp_055" : "$card_comp_056" ), true );
			}
		}

		/// <summary>
		/// The preview shows a fixed message and the given count; the result shows a formatted
		/// message and the tickets owned.
		/// </summary>
		public void Set (int iTicketCount)
		{
			string msg;
			var have_count = iTicketCount;
			if ( m_bIsPreview)
			{
				msg = Util.GetGuiText("$card_comp_050").GetText();
			}
			else
			{
				msg = string.Format (Util.GetGuiText("$card_comp_051").GetText(), iTicketCount);
				have_count = (int) Db.Api.getTicketCount( Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL );
			}

			Util.SetText (m_LabelText, Util.GetGuiText (msg), true );
			Util.SetText (m_LabelTicket, Util.GetGuiText (string.Format (Util.GetGuiText("$card_comp_057").GetText(), have_count)), true );
		}
	}

	/// <summary>
	/// Shows "current/max" for wake auto-abilities or ability skills; the count and icon are hidden
	/// when max is 0.
	/// </summary>
	public class g_FieldBattleBonusItem
	{
		private GameObject m_Obj;
		private UILabel m_Label_Exp;
		private UILabel m_Label_Num;
		private UISprite m_Sprite_IconStone;
		private bool m_bAutoAbility;

		public g_FieldBattleBonusItem (GameObject go, bool bAutoAbility = true)
		{
			m_bAutoAbility = bAutoAbility;
			m_Label_Exp = Util.GetComponent<UILabel>( go, "Label_Exp" );
			m_Label_Num = Util.GetComponent<UILabel>( go, "Label_Num" );
	        m_Sprite_IconStone = Util.GetComponent<UISprite>(go, "Sprite_IconStone" );
		}

		public void Set(DbManager.CardInfo card)
		{
			int cur = m_bAutoAbility ? card.GetWakeAutoAbilityExistCount () : card.GetAbilitySkillExistCount ();
			int max = m_bAutoAbility ? card.GetWakeAutoAbilityCount () : card.GetAbilitySkillCount ();
			var result = 0 < max;

			Util.SetText (m_Label_Exp );
			Util.SetText (m_Label_Num, Util.GetGuiText (string.Format ("{0}/{1}", cur, max)), true);
			Util.SetEnable (m_Label_Num, result );

			Util.SetAtlas( m_Sprite_IconStone, GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentAtlas2) );
			Util.SetSprite( m_Sprite_IconStone, m_bAutoAbility ? "icon_plus" : "icon_ExpandSkill" , null);
			Util.SetEnable (m_Sprite_IconStone, result );
		}
	}
	/// <summary>
	/// Base card block: thumbnail, name, level, max level, gain text and experience bar.
	/// </summary>
	public class CompositSrcDisplayItem
	{
		GameObject m_Obj;
		UILabel m_CompositSrcLvLabel;
		UILabel m_CompositSrcLvMaxLabel;
		UILabel m_CompositSrcGetExpLabel;
		UILabel m_CompositSrcNameLabel;
		SliderInfo m_CompositSrcSliderInfo;

		GuiCardThumbnailList.ItemInfo m_ItemInfo;
		GuiCardThumbnailList.Item	m_CurrentSupportCardItem;

		/// <summary>
		/// Moves the card frame under the label object and builds a thumbnail item; a null listener
		/// leaves it without touch handling.
		/// </summary>
		public CompositSrcDisplayItem (GuiProduct parent, GuiTouchEventComponent.IPressEvent pressEventListener, GameObject go, GameObject goCard )
		{
			m_Obj = go;
			Util.SetActive (goCard, true );
			Effect.Util.SetParent( goCard, go );
			m_CurrentSupportCardItem = new GuiCardThumbnailList.Item (0);
			m_CurrentSupportCardItem.Create (goCard, goCard);
			m_CurrentSupportCardItem.CardDisplayItem.CreateStatus ();
			m_CurrentSupportCardItem.CardDisplayItem.DeleteStatus ( s_NeedTypes );

			if (pressEventListener != null) {			
				m_CurrentSupportCardItem.CardDisplayItem.SetUpTouchEvent ( pressEventListener );
				Util.SetUpButton (m_CurrentSupportCardItem.CardDisplayItem.ButtonObj, parent.gameObject, "__OnSelectCompositSrc", string.Empty, GuiCardThumbnailList.CARD_BUTTON_NAME);
			}
			Util.SetEnable (Util.GetComponent <UISprite>( go, "Sprite_Card" ), false);

			m_CompositSrcLvLabel = Util.GetComponent <UILabel>( go, "Label_Level" );
			m_CompositSrcLvMaxLabel = Util.GetComponent <UILabel>( go, "Label_Max" );
			Util.SetLabelLvMaxColor( m_CompositSrcLvMaxLabel );
			m_CompositSrcGetExpLabel = Util.GetComponent <UILabel>( go, "Label_GetExp" );
			m_CompositSrcNameLabel = Util.GetComponent <UILabel>( go, "Label_LevelUp" );

			go = Util.FindAllChildrenGameObject( go, "Controls" );
			if( go )
			{
				m_CompositSrcSliderInfo = new SliderInfo( go );
				Util.SetText( Util.GetComponent<UILabel>( go, "Label_NEXT"), Util.GetGuiText("$btl_info_13") , true);
			}
		}

		public GameObject Obj
		{
			get{ return m_Obj; }
		}
		public GuiCardThumbnailList.Item CurrentSupportCardItem
		{
			get{ return m_CurrentSupportCardItem; }
		}
		public UILabel CompositSrcGetExpLabel
		{
			get{ return m_CompositSrcGetExpLabel;}
		}

		/// <summary>
		/// First long press object of the thumbnail.
		/// </summary>
		public GameObject longPressObj
		{
			get{ return m_CurrentSupportCardItem.GetLongPressButtonObjects()[ 0 ];}
		}

		/// <summary>
		/// Does nothing for a null card.
		/// </summary>
		public void _UpdateCompositInfo(DbManager.CardInfo cardInfo, int iGetExp)
		{
			if (cardInfo == null)
			{
				return;
			}
			ItemSheet12.ItemRecord card = cardInfo.getCard();

			_SetNameLevel (card);
			Util.SetText( m_CompositSrcGetExpLabel, Util.GetGuiText ( GetCompositExpText (iGetExp)), true);
			_UpdateExpInfo( cardInfo, cardInfo.experience_reserve );
		}
		private void _SetNameLevel(dto.ItemSheet12.ItemRecord card)
		{
			Util.SetText( m_CompositSrcNameLabel, Util.GetGuiText (card.GetValueString2()), true);
			Util.SetText( m_CompositSrcLvMaxLabel, Util.GetGuiText (new GuiText("$card_info_006").GetDisplayText() + DbManager.CardInfo.getMaxLevel(card).ToString()), true);
		}

		/// <summary>
		/// Bar fill is (next - reserve) / next, e.g. 100 and 30 give 0.7; the label shows the
		/// remaining amount. Hidden at max level or for local index -1.
		/// </summary>
		public void _UpdateExpInfo( DbManager.CardInfo cardInfo, int experience_reserve)
		{
			Util.SetText (m_CompositSrcLvLabel, Util.GetGuiText (Util.GetLvStr (cardInfo.level, false)), true);
			
			if( m_CompositSrcSliderInfo != null && m_CompositSrcSliderInfo.slider )
			{
				int nextExperience = cardInfo.GetNextLevelExperience (0);
				float value = (float)( nextExperience - experience_reserve ) / (float)( nextExperience );
				Util.SetText( m_CompositSrcSliderInfo.label, Util.GetGuiText (experience_reserve.ToString()), true);
				m_CompositSrcSliderInfo.slider.value = value;
				
				Util.SetActive(m_CompositSrcSliderInfo.gameObject,
					cardInfo.local_index != -1 && 
					cardInfo.level < cardInfo.getMaxLevel ());
			}
		}

		private void _UpdateCardThumbnail(GuiCardThumbnailList.ItemInfo itemInfo)
		{
			m_CurrentSupportCardItem.SetItem ( 0, itemInfo );
			m_CurrentSupportCardItem.CardDisplayItem.SetStatus( GuiCardThumbnailList.StatusType.Default , itemInfo, GuiSortCardWindow.SortKind.Rare);
		}

		public void Set (GuiCardThumbnailList.ItemInfo itemInfo, int iGetExp = 0)
		{
			m_ItemInfo	= itemInfo;
			_UpdateCardThumbnail( itemInfo );
			_UpdateCompositInfo (itemInfo.Card, iGetExp);
		}

		public void OnUpdate()
		{
			m_CurrentSupportCardItem.OnUpdate ();
		}
	}


	/// <summary>
	/// Stone bonus block with up to ten slots.
	/// </summary>
	public class StoneBonusDisplayItem
	{
		const int MAX_FACTOR = 10;
		GameObject m_Obj;
		UILabel[] m_LabelArray = new UILabel[MAX_FACTOR];
		UISprite[] m_SpriteArray = new UISprite[MAX_FACTOR];

		public UILabel m_Label_Bonus;
		public UILabel m_Label_MAX;
		public UILabel m_LabelTitle;

		public StoneBonusDisplayItem(GameObject go)
		{
			m_Obj = go;
			m_LabelTitle = Util.GetComponent<UILabel>(go, "Label_Name", false);
			Util.SetText( m_LabelTitle, Util.GetGuiText("$card_comp_004"), true);
			m_Label_Bonus = Util.GetComponent<UILabel>(go, "Label_Bonus", false);
			m_Label_MAX = Util.GetComponent<UILabel>(go, "Label_MAX", false);
			Util.SetLabelLvMaxColor( m_Label_MAX );

			UILabel label = Util.GetComponent<UILabel>(go, "Label_Seed", false);
			if (label) {
				Util.SetActive (label.gameObject, false);
			}
			for (int ii = 0; ii < m_SpriteArray.Length; ii++)
			{
				m_SpriteArray[ii] = Util.GetComponent<UISprite>(go, "Sprite_icon" + (ii + 1 ).ToString() , false);
				m_LabelArray[ii] = Util.GetComponent<UILabel>(go, "Label" + (ii + 1).ToString(), false);
			}
		}

		public GameObject Obj{
			get{ return m_Obj; }
		}
		/// <summary>
		/// Tutorial fields are static, so every instance shares them.
		/// </summary>
		static float tutorial_delta = 1.3f;
		static int tutorial_factor = 0;
		/// <summary>
		/// Every 1.5 seconds tutorial_factor cycles 0 to 4. Example: factor 2 makes slots 0 and 1
		/// show +2 and pulse, others +1; factor 4 makes every slot show +3.
		/// </summary>
		public void TutorialUpdate (bool reset = false)
		{
			if (reset) {
				tutorial_factor = 0;
				tutorial_delta = 0;
			} else {
				tutorial_delta += Api.GetDeltaTime ();
				if (tutorial_delta > (1.0f + 0.5f)) {
					tutorial_factor++;
					if (tutorial_factor >= MAX_FACTOR / 2) {
						tutorial_factor = 0;
					}
					tutorial_delta = 0;
				} else {
					return;
				}
			}
			const int plus_factor = 4;
			for (int ii = 0; ii < m_SpriteArray.Length; ii++)
			{
				UILabel label = m_LabelArray[ii];
				UISprite sprite = m_SpriteArray[ii];
				var result = (ii < tutorial_factor);
				int factor_diff = (result ? 2 : 1);

				if(plus_factor == tutorial_factor){
					factor_diff = 3;
				}
				Util.SetText( label, Util.GetGuiText("+" + factor_diff.ToString() ), true);
				Util.SetColor (label, Color.white);

				var color = Util.GetStoneColor(Constants.ColorStoneKind.FireStone);
				const float tween_time = COMPOSIT_CARD_FADE_TIME;
				var	hide_color = color + new Color (tween_time, tween_time, tween_time);

				TweenColor tween_handle;
				tween_handle = TweenColor.Begin( sprite.gameObject, tween_time, hide_color);
				tween_handle.GuiSkipDisableTween = true;
				tween_handle.style = UITweener.Style.PingPong;
				Util.SetEnable (tween_handle, result );

				tween_handle = TweenColor.Begin( label.gameObject, tween_time, hide_color);
				tween_handle.GuiSkipDisableTween = true;
				tween_handle.style = UITweener.Style.PingPong;
				Util.SetEnable (tween_handle, result );
			}
		}
		/// <summary>
		/// Material cards hide the block. Example: factor 3, max 5: slots 0 to 2 show the default
		/// bonus and pulse, 3 and 4 show +1, the rest are hidden.
		/// </summary>
		public void Set (DbManager.CardInfo before, DbManager.CardInfo after)
		{
			bool bIsMaterial = GuiCardThumbnailList.IsMaterialCard (before.getCard ());

			dto.ItemSheet12.ItemRecord Card_result = after.getCard ();
			int seed = Card_result.GetValueSbyte6 () - 1;
			int maxStoneCount = Db.Api.GetCardStoneCountList () [seed];
			int defaultBonus = Db.Api.GetCardStoneBonusList () [seed];

			Db.Api.COLOR_STONE_TYPE[] stoneKindArray = after.GetStoneInfo ();

			Util.SetActive( m_Obj, bIsMaterial ? false : true);
			if (bIsMaterial) {
				return;
			}
			Util.SetText( m_Label_MAX, Util.GetGuiText (Util.GetSeedStr (after.factor, maxStoneCount)), true);
			Util.SetEnable (m_Label_Bonus, false );
			Util.SetText( m_Label_Bonus, Util.GetGuiText (string.Format (new GuiText("$card_info_020").GetDisplayText(), after.factor)), true);

			for (int ii = 0; ii < m_SpriteArray.Length; ii++)
			{
				var stone = (Constants.ColorStoneKind)stoneKindArray [ii];

				UISprite sprite = m_SpriteArray[ii];
				UILabel label = m_LabelArray[ii];
				UnityEngine.Color color = Util.GetStoneColor(stone);
				var result = ii < after.factor;
				label.color = result ? color : UnityEngine.Color.white;
				Util.SetColor (sprite, UnityEngine.Color.white);
				Util.SetSprite( sprite, Util.GetStoneIcon (stone), null );

				int factor = result ? defaultBonus : 1;
				Util.SetText( label, Util.GetGuiText ( "+" + factor.ToString() ), true);
				Util.SetColor (label, UnityEngine.Color.white );
				Util.SetEnable (sprite, (ii < maxStoneCount));
				Util.SetEnable (label, (ii < maxStoneCount));

				var tween_time = COMPOSIT_CARD_FADE_TIME;
				var	hide_color = color + new UnityEngine.Color (tween_time, tween_time, tween_time);

				TweenColor tween_handle;
				tween_handle = TweenColor.Begin( sprite.gameObject, tween_time, hide_color);
				tween_handle.GuiSkipDisableTween = true;
				tween_handle.style = UITweener.Style.PingPong;
				Util.SetEnable (tween_handle, result );

				tween_handle = TweenColor.Begin( label.gameObject, tween_time, hide_color);
				tween_handle.GuiSkipDisableTween = true;
				tween_handle.style = UITweener.Style.PingPong;
				Util.SetEnable (tween_handle, result );
			}
		}
	}

	public class ColorStoneDisplayItem
	{
		const int MAX_STONE_KIND = 8;
		GameObject m_Obj;
		UILabel[] m_LabelCountArray = new UILabel[MAX_STONE_KIND];
		UISprite[] m_SpriteArray = new UISprite[MAX_STONE_KIND];

		public ColorStoneDisplayItem(GameObject go)
		{
			m_Obj = go;
			Util.SetText( Util.GetComponent<UILabel>(go, "Label_Name", false), Util.GetGuiText("$card_deck_013"), true);
			for (int ii = 0; ii < MAX_STONE_KIND; ii++)
			{
				m_LabelCountArray[ii] = Util.GetComponent<UILabel>(go, "Label_Num" + ( ii + 1).ToString(), false);
				m_SpriteArray[ii] = Util.GetComponent<UISprite>(go, "Sprite_icon" + ( ii + 1).ToString(), false);
			}
		}

		/// <summary>
		/// Shows the eight bonus stone counts of the after card; before is not read.
		/// </summary>
		public void Set (DbManager.CardInfo before, DbManager.CardInfo after)
		{
			UInt32[] stoneArray = after.getBonusStone ();
			for (int ii = 0; ii < MAX_STONE_KIND; ii++)
			{
				var stone = (Constants.ColorStoneKind)ii;
				
				UnityEngine.Color color = Util.GetStoneColor(stone);
				Util.SetText( m_LabelCountArray[ii], Util.GetGuiText (stoneArray[ii].ToString()), true);
				if( m_SpriteArray[ii] )
				{
					Util.SetSprite( m_SpriteArray[ii], Util.GetStoneIcon (stone), null);
				}
			}
		}
	}

	/// <summary>
	/// Ability level-up block with up to four spec rows.
	/// </summary>
	public class AbilityLevelUpDisplayItem
	{
		const int MAX_ABILITY_SPEC = 4;
		public GameObject m_Obj;
		UILabel m_LabelName;
		UILabel m_LabelLevel;
		UILabel m_LabelLevelResult;
		UILabel m_LabelLevelMax;
		UILabel m_LabelHelp;
		UISprite m_SpriteHelpIcon;
		UISprite m_SpriteIcon;
		UISprite m_SpriteIconElement;

		UILabel[] m_LabelSpecArray = new UILabel[MAX_ABILITY_SPEC];
		UILabel[] m_LabelSpecNumArray = new UILabel[MAX_ABILITY_SPEC];
		UILabel[] m_LabelSpecValueAfterArray = new UILabel[MAX_ABILITY_SPEC];
		UILabel[] m_LabelArrowArray = new UILabel[MAX_ABILITY_SPEC];

		GuiAbilityList.AbilityItem.RangeIconInfo m_RangeIconInfo;

		public AbilityLevelUpDisplayItem( GameObject go )
		{
			m_Obj = go;
			m_LabelName = Util.GetComponent<UILabel>(go, "Label_Name");
			m_LabelLevel = Util.GetComponent<UILabel>(go, "Label_Level");
			m_LabelLevelResult = Util.GetComponent<UILabel>(go, "Label_LevelResult");
			m_LabelHelp = Util.GetComponent<UILabel>(go, "Label_Help");
			m_LabelLevelMax = Util.GetComponent<UILabel>(go, "Label_Max");
			Util.SetLabelLvMaxColor( m_LabelLevelMax );
			m_SpriteHelpIcon = Util.GetComponent<UISprite>(go, "Sprite_HelpIcon");
			m_SpriteIcon = Util.GetComponent<UISprite>(go, "Sprite_Icon");
			m_SpriteIconElement = Util.GetComponent<UISprite>(go, "Sprite_Element01", true);

			for (int ii = 0; ii < MAX_ABILITY_SPEC; ii++ )
			{
				var index_str = ((int)(ii + 1)).ToString ("D2");
				m_LabelSpecArray[ ii ] = Util.GetComponent<UILabel>(go, "Label_Spec" + index_str, true);
				m_LabelSpecNumArray[ ii ] = Util.GetComponent<UILabel>(go, "Label_SpecNum" + index_str, true);
				m_LabelSpecValueAfterArray[ ii ] = Util.GetComponent<UILabel>(go, "Label_ResultNum" + index_str, true);
				m_LabelArrowArray[ ii ] = Util.GetComponent<UILabel>(go, "Label_Arrow" + index_str, true);
				Util.SetText(m_LabelArrowArray[ ii ] , Util.GetGuiText("＞"), true);
			}
			Util.SetText(Util.GetComponent<UILabel>(go, "Label_Arrow00"), Util.GetGuiText("＞"), true);

			m_RangeIconInfo = new GuiAbilityList.AbilityItem.RangeIconInfo (go);
		}

		/// <summary>
		/// Support cards show two rows (mana and charge turns), others four (mana, status, guard,
		/// critical), each with before and after values.
		/// </summary>
		public void Set(DbManager.CardInfo cardInfo, DbManager.CardInfo afterCardInfo)
		{
			ItemSheet12.ItemRecord Card = afterCardInfo.getCard ();
			int seed = Card.GetValueSbyte6() - 1;
			int maxAbilityLevel = Util.GetCardAbilityMaxLevel(Card);
			int manaCost = Util.GetManaCost(Card);
			bool bSupport = GuiCardThumbnailList.IsJobType (Card, Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT);
			int iSpecIndex = 0;

			int iMaxAbilitySpec = bSupport ? 2 : 4;
			var Ability = cardInfo.getAbility ();
			var bIsAbility = (Ability != null);
			var cardAttr = (Db.Api.CARD_ATTRIBUTE_TYPE)Card.GetValueSbyte9();
			// Range falls back to 0 when the card has no ability.
			var rangeType = (bIsAbility ? (Db.Api.CARD_ABILITY_TARGET_TYPE)Ability.GetSbyteValue33 () : (Db.Api.CARD_ABILITY_TARGET_TYPE)0);

			for (int ii = 0; ii < MAX_ABILITY_SPEC; ii++ )
			{
				bool bIsShow = ii < iMaxAbilitySpec;
				Util.SetEnable (m_LabelSpecArray[ii], bIsShow);
				Util.SetEnable (m_LabelSpecNumArray[ii], bIsShow);
				Util.SetEnable (m_LabelSpecValueAfterArray[ii], bIsShow);
				Util.SetEnable (m_LabelArrowArray[ii], bIsShow);
			}

			Util.SetSprite( m_SpriteIcon , Util.GetCardAttributeIcon(cardAttr), null);					// アビリティ属性マーク
			Util.SetSprite( m_SpriteIconElement, Util.GetCardAttributeIcon(cardAttr), null);					// アビリティ属性マーク

			Util.SetText( m_LabelName , Util.GetGuiText ( bIsAbility ? Ability.GetTextValue08 () : string.Empty ), true);		// アビリティ名称
			Util.SetText( m_LabelLevel , Util.GetGuiText ( Util.GetLvStr( cardInfo.ability_level, false ) ), true);
			Util.SetText( m_LabelLevelResult , Util.GetGuiText ( Util.GetLvStr( afterCardInfo.ability_level, false ) ), true);
			Util.SetText( m_LabelLevelMax , Util.GetGuiText (new GuiText("$card_info_006").GetDisplayText() + maxAbilityLevel.ToString()), true);

			Util.SetText( m_LabelHelp , Util.GetGuiText ( bIsAbility ? Ability.GetTextValue08() + "h" : string.Empty ), true);
			

			m_RangeIconInfo.Set (rangeType);

			// 消費マナ
			Util.SetText( m_LabelSpecArray[ iSpecIndex ] , Util.GetGuiText ("$abi_win_002"), true);
			Util.SetText( m_LabelSpecNumArray[ iSpecIndex ] , Util.GetGuiText ("x" + manaCost.ToString ()), true);
			Util.SetText( m_LabelSpecValueAfterArray[ iSpecIndex ] );
			iSpecIndex++;

			int chargeTurnCur = 0;
			int chargeTurnAfter = 0;
			if (bSupport) // サポートタイプの場合はチャージターンの内容を表示
			{
				chargeTurnCur = Battle.BattleUtility.GetChargeTurnNum( Ability, cardInfo.ability_level );
				chargeTurnAfter = Battle.BattleUtility.GetChargeTurnNum( Ability, afterCardInfo.ability_level );
	
				Util.SetText( m_LabelSpecArray[ iSpecIndex ] , Util.GetGuiText ("$abi_win_003"), true);
				Util.SetText( m_LabelSpecNumArray[ iSpecIndex ] , Util.GetGuiText (chargeTurnCur.ToString ()), true);
				Util.SetText( m_LabelSpecValueAfterArray[ iSpecIndex ] , Util.GetGuiText (chargeTurnAfter.ToString ()), true);
				Util.SetLabelUpDownColor (m_LabelSpecValueAfterArray[iSpecIndex], chargeTurnAfter, chargeTurnCur, m_LabelSpecNumArray[iSpecIndex], false );
				iSpecIndex++;
			}
			else
			{
				int curVal, afterVal;

				// ステータス補正値
				int curStatus, curGuard, curCrit;
				Battle.Api.GetAbilityDisplayInfo (Ability, cardInfo.ability_level, out curStatus, out curGuard, out curCrit);

				int afterStatus, afterGuard, afterCrit;
				Battle.Api.GetAbilityDisplayInfo (Ability, afterCardInfo.ability_level, out afterStatus, out afterGuard, out afterCrit);

				curVal = curStatus;
				afterVal = afterStatus;

				Util.SetText( m_LabelSpecArray[ iSpecIndex ] , Util.GetGuiText ("$chr_status_010"), true);
				Util.SetText( m_LabelSpecNumArray[ iSpecIndex ] , Util.GetGuiText (curVal.ToString ()), true);
				Util.SetText( m_LabelSpecValueAfterArray[ iSpecIndex ] , Util.GetGuiText (afterVal.ToString ()), true);
				Util.SetLabelUpDownColor (m_LabelSpecValueAfterArray[iSpecIndex], curVal, afterVal, m_LabelSpecNumArray[iSpecIndex] );
				iSpecIndex++;
			
				curVal = curGuard;
				afterVal = afterGuard;

				Util.SetText( m_LabelSpecArray[ iSpecIndex ] , Util.GetGuiText ("$chr_status_020"), true);
				Util.SetText( m_LabelSpecNumArray[ iSpecIndex ] , Util.GetGuiText (curVal.ToString()), true);
				Util.SetText( m_LabelSpecValueAfterArray[ iSpecIndex ] , Util.GetGuiText (afterVal.ToString()), true);
				Util.SetLabelUpDownColor (m_LabelSpecValueAfterArray[iSpecIndex], curVal, afterVal, m_LabelSpecNumArray[iSpecIndex] );
				iSpecIndex++;

				curVal = curCrit;
				afterVal = afterCrit;

				Util.SetText( m_LabelSpecArray[ iSpecIndex ] , Util.GetGuiText ("$chr_status_030"), true);
				Util.SetText( m_LabelSpecNumArray[ iSpecIndex ] , Util.GetGuiText (Util.GetStarCountForCritical (curVal)), true);
				Util.SetText( m_LabelSpecValueAfterArray[ iSpecIndex ] , Util.GetGuiText (Util.GetStarCountForCritical (afterVal)), true);
				Util.SetLabelUpDownColor (m_LabelSpecValueAfterArray[iSpecIndex], curVal, afterVal, m_LabelSpecNumArray[iSpecIndex] );
				iSpecIndex++;
			}
		}
	}


	public class g_LayoutCardCompositionRevivalInfo
	{
		public GuiProduct m_Cmp;

		private UILabel m_LabelTitle;
		private UILabel m_LabelInfo;
		private UILabel m_LabelCount;


		public void Create(
			GuiProduct parent,
			string strName)
		{
			var obj = parent.CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionRevivalInfo,
				strName,
				new CreateControlInstanceArg(parent.gameObject, 0)
			);
			if (obj)
			{
				var product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_Cmp = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);

				obj = product.GetLayoutControl ("Title");
				m_LabelTitle = Util.GetComponent<UILabel>( obj, "Label_Select", true);
				Util.SetText (m_LabelTitle);

				obj = product.GetLayoutControl ("Info");
				m_LabelInfo = Util.GetComponent<UILabel>( obj, "Label", true);
				Util.SetText (m_LabelInfo);

				obj = product.GetLayoutControl ("Icon");
				var icon = Util.GetComponent<UISprite>( obj, "Sprite_Icon", true );
				Util.SetSprite( icon, "icon_item_revival2", null);

				obj = product.GetLayoutControl ("Sheets");
				m_LabelCount = Util.GetComponent<UILabel>( obj, "Label_Title", true);
				Util.SetText (m_LabelCount);
			}
		}

		/// <summary>
		/// Shows the title, text and ticket count for the chosen type.
		/// </summary>
		public void Set(Db.Api.CARD_COMP_REVIVAL type, DbManager.CardInfo card)
		{
			bool isBoost = type == Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_BOOST;
			var count = Db.Api.GetRevivalCompTicket (card, isBoost);
			Util.SetText (m_LabelTitle, Util.GetGuiText ( isBoost ? "$card_comp_066" : "$card_comp_065"), true );
			Util.SetText (m_LabelInfo, Util.GetGuiText ( isBoost ? "$card_comp_072" : "$card_comp_071"), true );
			Util.SetText (m_LabelCount, Util.GetGuiText ("x" + count ), true );
		}

	}
	/// <summary>
	/// Revival type list with two buttons, normal then boost.
	/// </summary>
	public class g_LayoutCardCompositionRevivalList
	{
		public GuiProduct m_Cmp;
		UILabel[] m_LabelCounts = new UILabel[2];
		public ButtonSkin[] m_ButtonSkins= new ButtonSkin[2];

		private UILabel m_LabelTicket;
		public GameObject[] m_ButtonObjs;

		public void Create(
			GuiProduct parent,
			string strName)
		{
			var obj = parent.CreateControl(
				GuiManager.ResourcePack.ResidentPack,
				GuiManager.ResidentResource.g_LayoutCardCompositionRevivalList,
				strName,
				new CreateControlInstanceArg(parent.gameObject, 0)
			);
			if (obj)
			{
				var product = obj.GetComponent<GuiProduct>();
				product.SetupShowHideLayoutControl( true, COMPOSIT_CARD_FADE_TIME, COMPOSIT_CARD_FADE_TIME );
				m_Cmp = product;
				Api.SetupSort (obj, COMPOSIT_RESULT_DEPTH_OFFSET);

				obj = product.GetLayoutControl ("label1");
				var label = Util.GetComponent<UILabel>( obj, "Label_Select", true);
				Util.SetText (label, Util.GetGuiText ( "$card_comp_065" ), true );

				obj = product.GetLayoutControl ("label2");
				label = Util.GetComponent<UILabel>( obj, "Label_Select", true);
				Util.SetText (label, Util.GetGuiText ( "$card_comp_073" ), true );

				obj = product.GetLayoutControl ("label_ticket");
				m_LabelTicket = Util.GetComponent<UILabel>( obj, "Label_Title", true);

				obj = product.GetLayoutControl ("icon_ticket");
				var icon = Util.GetComponent<UISprite>( obj, "Sprite_Icon", true );
				Util.SetActive(obj, false);

				{
					obj = product.GetLayoutControl ("Select1");
					var title = Util.GetComponent<UILabel>( obj, "Label_Title", true);
					Util.SetText( title, Util.GetGuiText ("$card_comp_065"), true);
					var info = Util.GetComponent<UILabel>( obj, "Label_Info", true);
					Util.SetText( info, Util.GetGuiText ("$card_comp_071"), true);
					m_LabelCounts[0] = Util.GetComponent<UILabel>( obj, "Label_Sheets", true);
				}
				{
					obj = product.GetLayoutControl ("Select2");
					var title = Util.GetComponent<UILabel>( obj, "Label_Title", true);
					Util.SetText( title, Util.GetGuiText ("$card_comp_066"), true);
					var info = Util.GetComponent<UILabel>( obj, "Label_Info", true);
					Util.SetText( info, Util.GetGuiText ("$card_comp_072"), true);
					m_LabelCounts[1] = Util.GetComponent<UILabel>( obj, "Label_Sheets", true);
				}
			
				
				obj = product.GetLayoutControl ("Button1");
				m_ButtonObjs = new GameObject[2];
				m_ButtonObjs[0] = Util.FindAllChildrenGameObject(obj, "Button");
				m_ButtonSkins[0] = new ButtonSkin (m_ButtonObjs[0], true);
				m_ButtonSkins[0].SetSkin (3);

				obj = product.GetLayoutControl ("Button2");
				m_ButtonObjs[1] = Util.FindAllChildrenGameObject(obj, "Button");
				m_ButtonSkins[1] = new ButtonSkin (m_ButtonObjs[1], true);
				m_ButtonSkins[1].SetSkin (3);
			}
		}

		/// <summary>
		/// Each button is disabled and its count hidden when no tickets would be needed.
		/// </summary>
		public void Set(DbManager.CardInfo card)
		{
			if (m_ButtonObjs == null)
			{
				return;
			}
			Util.SetText (m_LabelTicket, Util.GetRevivalCountStr (), true );
			for (int ii = 0; ii < m_ButtonObjs.Length; ii++ )
			{
				var count = Db.Api.GetRevivalCompTicket (card, ii == 0 ? false : true);
				Util.SetText (m_LabelCounts[ii], Util.GetGuiText (string.Format (Util.GetGuiText ("$card_comp_070").GetText(),
					new GuiFormatArg ("$item_0033", count))), true );
				Util.SetEnable (m_LabelCounts[ii], 0 < count );
				Util.SetButtonEnable (m_ButtonObjs [ii], 0 < count);
			}
		}
	}
	/// <summary>
	/// Moves the material host for the composition stage.
	/// </summary>
	public class StageInfo
	{
		public GameObject m_Obj;
		public GuiProduct m_Product;

		TweenPosition[] m_TweenPosArray;
		TweenAlpha m_TweenAlphaHide;
		bool m_bIsComposit;
		Vector3 m_vPos;

		public StageInfo( GameObject go, bool bIsComposit = true )
		{
			m_Obj = go;
			m_bIsComposit = bIsComposit;
			m_Product = go.GetComponent<GuiProduct> ();
			m_vPos = go.transform.localPosition;
			var alphas = go.GetComponents<TweenAlpha>();
			for(int ii = 0; ii < alphas.Length; ii++)
			{
				if (alphas[ii].m_GuiAction == Constants.Action.Hide)
				{
					m_TweenAlphaHide = alphas[ii];
					break;
				}
			}
			m_TweenPosArray = go.GetComponents<TweenPosition>();
		}

		/// <summary>
		/// Skipping leaves the stage hidden.
		/// </summary>
		public void Begin ( bool bIsSkip = false )
		{
			if (bIsSkip) {
				return;
			}
			SetPos (true);
			m_Product.Show ();
		}

		/// <summary>
		/// Puts the host back at its original position and restores the normal fade time.
		/// </summary>
		public void End()
		{
			SetPos (false);
			m_TweenAlphaHide.duration = COMPOSIT_CARD_FADE_TIME;
		}

		/// <summary>
		/// Hides over one second instead of the normal fade.
		/// </summary>
		public void FadeCards(bool bIsSkip = false)
		{
			if (bIsSkip) {
				return;
			}
			m_TweenAlphaHide.duration = 1f;
			m_Product.ShowHide (false);
		}

		/// <summary>
		/// Begin puts both tweens at x 0, y -830; end slides between the original x and x plus the
		/// offset. The first tween runs right to left, the second left to right.
		/// </summary>
		public void SetPos (bool bIsBegin = true)
		{
			var left = bIsBegin ? 0f : m_vPos.x;
			var right = bIsBegin ? 0f : (m_vPos.x + Util.SHOW_HIDE_TWEEN_OFFSET.x);
			var up = bIsBegin ? (-830f) : m_vPos.y;
			int idx = 0;
			m_TweenPosArray[idx].from = new Vector3(right  , up, 0);
			m_TweenPosArray[idx].to = new Vector3(left  , up, 0);
			idx++;
			m_TweenPosArray[idx].from = new Vector3(left , up, 0);
			m_TweenPosArray[idx].to = new Vector3(right  , up, 0);
			idx++;

			m_Obj.transform.localPosition = new Vector3(left, up);
		}
	}
}
