/*
 * Builds and runs the quest reception menu, a set of panels for the top menu, the quest level
 * list, the quest list, quest details, party editing, recruiting, quest search, search results and
 * joining a party. The static accessors find the open menu through GuiManager on every call and
 * return a fallback (null, -1 or Status.End) when no menu exists, so callers outside the menu can
 * use them at any time. Party data is read through Party.Api, keyed by the current party slot
 * index. The player's current card deck is mapped to a party deck offset, and its job card decides
 * which open slots the player may take. _InitFunc is a coroutine that creates every panel in a
 * fixed order and yields a frame whenever the shared init timer reports a step, which spreads the
 * setup cost over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Ixrelin.Party;
using Api = Ixrelin.Db.Api;
using Util = Ixrelin.Gui.Util;
using Party = Ixrelin.Party;
public partial class GuiQuestReception : GuiBaseMenu
{
	/// <summary>
	/// Static, so the value is kept across menu instances and can be set before a menu exists; the
	/// property on the next line is its only accessor here.
	/// </summary>
	private static bool s_bIsStartHide	= false;
	public static bool IsStartHide{ get{ return(s_bIsStartHide); } set{ s_bIsStartHide = value; } }
	private static bool s_bForceDestroy	= false;
	public static bool ForceDestroy{ get{ return s_bForceDestroy; } set{ s_bForceDestroy = value; } }
	/// <summary>
	/// Lifetime of a party in seconds; IsPartyTimeOver adds it to the party's creation time, so a
	/// party expires 15 minutes after it was created.
	/// </summary>
	public const int MAX_PARTY_TIME_SECONDS = 900;
	public const int MAX_READY_TIME_SECONDS = 15;
	public const int MAX_READY_OK_SECONDS = 60;
	public const int MAX_PARTY_ID_CHAR = 8;
	public const int MAX_SUMMON = 2;
	public const int MAX_NOTICE = 2;
	public const int MAX_COMPANION = 2;
	/// <summary>
	/// Sizes the per-slot arrays built by GetPartyJobDecks and GetPartySlotEnable, which index
	/// slots 0 to 3.
	/// </summary>
	public const int MAX_PARTY_MEMBER = 4;
	/// <summary>
	/// One entry per quest level, so each level can keep its own scroll position in
	/// m_QuestListScrollValues.
	/// </summary>
	public const int MAX_QUEST_LEVEL = 6;
	public const int MAX_ELEMENT = 9;
	public const int MAX_MATERIAL_ITEM = 8;
	public const int SUMMON_TYPE_ICON_SIZE = 50;

	/// <summary>
	/// Passed to DeleteStatus on the quest detail deck list in _InitFunc.
	/// </summary>
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_DeckNeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[] { GuiCardThumbnailList.CardDisplayItem.StatusObj.Link, GuiCardThumbnailList.CardDisplayItem.StatusObj.Caution, GuiCardThumbnailList.CardDisplayItem.StatusObj.JobSeat, };
	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_PartyNeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[] { GuiCardThumbnailList.CardDisplayItem.StatusObj.JobSeat, GuiCardThumbnailList.CardDisplayItem.StatusObj.Roll, };
	private const float REFLESH_UPDATE_COMMAND_TIME = 3.0f;
	/// <summary>
	/// -1 means no slot is selected. GetPartySlotEnable exempts the selected slot from its occupied
	/// check, so a player can keep or change the slot they already picked.
	/// </summary>
	private int			m_SelectRoleSlot		= -1;
	private int			m_SelectRoleDeck		= -1;
	private const int	TopBannerImageId		= 3000;
	private Status		m_Status;
	private int			m_SelectQuestLevel;
	private Ixrelin.Party.PartyManager.PartyQuest m_SelectQuest;
	/// <summary>
	/// Fallback party data for GetPartySlotEnable when the caller passes none; while it is null,
	/// every slot is reported as disabled.
	/// </summary>
	private PartyHeaderSaveData m_PartyHeaderSaveData;
	/// <summary>
	/// While true, GetPartySlotEnable also opens RESERVE slots to this player.
	/// </summary>
	private bool		m_bIsUsePartyId			= false;
	private bool		m_bIsStartBattle		= false;
	private bool		m_bIsHost				= true;
	private NetworkManager.ExecPartyCommandArg m_ExecPartyCommandArg;
	private bool		m_bIsUpdatePartyCommand;
	private bool		m_bSuspendPartyId		= false;
	private GuiProduct	m_TopProduct			= null;
	private UIButton[]	m_PartyIdButtons		= null;
	/// <summary>
	/// Filled from the Sprite_beta children of Banner1 and Banner2 in _InitFunc, in that order.
	/// </summary>
	private UISprite[]	m_TopBanners			= new UISprite[2];
	private GuiProduct	m_QuestLevelProduct		= null;
	private GuiQuestLvList	m_QuestLevelList	= null;
	private float[]		m_QuestListScrollValues	= new float[ MAX_QUEST_LEVEL ];
	private GuiProduct	m_QuestProduct			= null;
	private GuiQuestList m_QuestList			= null;
	private UILabel		m_QuestListTitleLabel	= null;
	private QuestDetail	m_QuestDetail			= null;
	private EditParty	m_EditParty				= null;
	private RecruitParty m_RecruitParty			= null;
	private int			m_EditSlotDeckIndex		= -1;
	private UILabel		m_PartyIdButtonLabel	= null;
	private float		m_RecruitPartyCommandTime;
	private SearchQuest	m_SearchQuest			= null;
	private SearchQuestResult	m_SearchQuestResult	= null;
	private GuiQuestResultList.ItemInfo	m_SelectSearchQuestResult	= null;
	private JoinParty	m_JoinParty				= null;
	private MaterialToolTipWindow m_MaterialToolTipWindow = null;
	private MemberDeckToolTipWindow m_MemberDeckToolTipWindow = null;
	private SummonLabelToolTipWindow m_SummonLabelToolTipWindow = null;
	private IEnumerator	m_InitEnumerator;

	/// <summary>
	/// Handed to QuestDetail.Create during _InitFunc.
	/// </summary>
	GuiSelectBattle.BonusContainer  _bonusContainerQuestDetail  = new GuiSelectBattle.BonusContainer("QuestDetail");

	/// <summary>
	/// Looked up again on each access and may be null while the menu is not open, which is why the
	/// static getters below check it first.
	/// </summary>
	public static GuiQuestReception Instance
	{
		get{ return GuiManager.Instance.GetProduct<GuiQuestReception>(); }
	}

	public static Status status
	{
		get{ var pIns = Instance; return((pIns != null) ? pIns.m_Status : Status.End); }
	}

	public static PartyHeaderSaveData PartyHeaderSaveData
	{
		get{ var pIns = Instance; return((pIns != null) ? pIns.m_PartyHeaderSaveData : null); }
	}
	
	/// <summary>
	/// Converts the current card deck to its party deck offset and returns the job card stored
	/// there.
	/// </summary>
	public static DbManager.JobCardInfo JobCard
	{
		get
		{
			int iDeckOffset = GuiCardDeckList.GetDeckOffset(Api.GetCurrentCardDeck2(), GuiCardDeckList.DeckKind.Party);
			return(Util.GetJobCard(iDeckOffset));
		}
	}

	/// <summary>
	/// Uses the same deck offset as JobCard, but reads the job equipment id and looks it up in
	/// RecordSheet9. GetPartySlotEnable uses this record to match slot types.
	/// </summary>
	public static RecordSheet9.Record DeckJobCard
	{
		get
		{
			int iDeckOffset = GuiCardDeckList.GetDeckOffset(Api.GetCurrentCardDeck2(), GuiCardDeckList.DeckKind.Party);
			string iJobId = Api.GetEquipment(iDeckOffset, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
			return(RecordSheet9.Find(iJobId));
		}
	}

	/// <summary>
	/// Every party getter below is keyed by this index, so they all read the same party slot.
	/// </summary>
	public static int PartySlotIndex{ get{ return((int)Party.Api.GetPartySlotIndex()); } }

	public static int PartyLevel{ get{ return((int)Party.Api.GetPartyLevel(PartySlotIndex)); } }

	public static string PartyComment{ get{ return(Party.Api.GetPartyComment(PartySlotIndex)); } }

	public static Party.Api.PARTY_SLOT_TYPE[] PartySlotTypes{ get{ return(Party.Api.GetPartyRoleTypes(PartySlotIndex)); } }

	public static int[] PartySlotDecks{ get{ return(Party.Api.GetPartyRoleDecks(PartySlotIndex)); } }

	public static int SelectRoleSlot  { get{ var pIns = Instance; return((pIns != null) ? pIns.m_SelectRoleSlot : -1); } }
	public static int SelectRoleDeck  { get{ var pIns = Instance; return((pIns != null) ? pIns.m_SelectRoleDeck : -1); } }

	/// <summary>
	/// Entry 0 is replaced with the current card deck, so the first role always reflects the deck
	/// now in use rather than the stored one. The array comes from Party.Api and is changed in
	/// place before it is returned.
	/// </summary>
	public static int[] GetPartyRoleDecks()
	{
		var iDecks = Party.Api.GetPartyRoleDecks(PartySlotIndex);
		iDecks[0] = Api.GetCurrentCardDeck2();
		return(iDecks);
	}
	/// <summary>
	/// Assumes the role deck array has at least MAX_PARTY_MEMBER entries. Each deck index goes
	/// through GetDeckOffset before the job card is fetched, and entry 0 is the current deck
	/// because of GetPartyRoleDecks.
	/// </summary>
	public static DbManager.JobCardInfo[] GetPartyJobDecks()
	{
		var iDecks = GetPartyRoleDecks();
		var jDecks = new DbManager.JobCardInfo[MAX_PARTY_MEMBER];
		for(int i=0; i < jDecks.Length; ++i)
		{
			jDecks[i] = Util.GetJobCard(GuiCardDeckList.GetDeckOffset(iDecks[i], GuiCardDeckList.DeckKind.Party));
		}
		return(jDecks);
	}

	/// <summary>
	/// Returns null when the menu is not open, or before _InitFunc has created the window.
	/// </summary>
	public static MaterialToolTipWindow materialToolTipWindow
	{
		get
		{
			var pIns = GuiManager.Instance.GetProduct<GuiQuestReception>();
			if(pIns)
			{
				return(pIns.m_MaterialToolTipWindow);
			}
			return(null);
		}
	}
	/// <summary>
	/// Adds the component only to a non-null object and returns null otherwise. The listener
	/// reference is captured at creation time, so an event made before _InitFunc builds the window
	/// keeps a null listener.
	/// </summary>
	public static QuestMaterialTouchEvent CreateMaterialTouchEvent(GameObject go)
	{
		QuestMaterialTouchEvent pEvent = null;
		if(go)
		{
			pEvent = go.AddComponent<QuestMaterialTouchEvent>();
			pEvent.TooltipEventListener = GuiQuestReception.materialToolTipWindow;
		}
		return(pEvent);
	}
	public static MemberDeckToolTipWindow memberDeckToolTipWindow
	{
		get
		{
			var pIns = GuiManager.Instance.GetProduct<GuiQuestReception>();
			if(pIns)
			{
				return(pIns.m_MemberDeckToolTipWindow);
			}
			return(null);
		}
	}
	/// <summary>
	/// Same pattern as CreateMaterialTouchEvent, using the member deck tooltip window.
	/// </summary>
	public static MemberDeckTouchEvent CreateMemberDeckTouchEvent(GameObject go)
	{
		MemberDeckTouchEvent pEvent = null;
		if(go)
		{
			pEvent = go.AddComponent<MemberDeckTouchEvent>();
			pEvent.TooltipEventListener = GuiQuestReception.memberDeckToolTipWindow;
		}
		return(pEvent);
	}
	public static SummonLabelToolTipWindow summonLabelToolTipWindow
	{
		get
		{
			var pIns = GuiManager.Instance.GetProduct<GuiQuestReception>();
			if(pIns)
			{
				return(pIns.m_SummonLabelToolTipWindow);
			}
			return(null);
		}
	}
	/// <summary>
	/// Same pattern again, using the summon label tooltip window.
	/// </summary>
	public static SummonLabelTouchEvent CreateSummonLabelTouchEvent(GameObject go)
	{
		SummonLabelTouchEvent pEvent = null;
		if(go)
		{
			pEvent = go.AddComponent<SummonLabelTouchEvent>();
			pEvent.TooltipEventListener = GuiQuestReception.summonLabelToolTipWindow;
		}
		return(pEvent);
	}

	/// <summary>
	/// Expiry is createTime plus 900 seconds, compared with the current UTC time. For a party
	/// created at time t, the result is false up to and including t+900s and true from t+901s,
	/// because the comparison is strict.
	/// </summary>
	public static bool IsPartyTimeOver(Party.PartyHeaderSaveData data)
	{
		var nowTime = Api.GetUTCDate();
		var createTime = Api.GetAppUTCTimeFromTime(data.createTime).AddSeconds(MAX_PARTY_TIME_SECONDS);
		return(createTime < nowTime);
	}

	public bool IsUsePartyId{ get{ return(m_bIsUsePartyId); } }
	public bool IsSelectPartyRole{ get{ return(m_Status == Status.WaitSelectPartyRole); } }
	public int EditSlotDeckIndex{ get{ return(m_EditSlotDeckIndex); } }

	/// <summary>
	/// Returns one flag per party slot saying whether this player may take it. Null data falls back
	/// to m_PartyHeaderSaveData, and if that is also null an all-false array is returned.
	/// </summary>
	public bool[] GetPartySlotEnable(PartyHeaderSaveData data = null)
	{
		if(data == null){ data = m_PartyHeaderSaveData; }
		var pDeckJobCard = DeckJobCard;
		var res = new bool[MAX_PARTY_MEMBER];
		if(data == null)
		{
			return(res);
		}
		for(int i=0; i < MAX_PARTY_MEMBER; i++)
		{
			Party.Api.PARTY_SLOT_TYPE nSlotType  = (Party.Api.PARTY_SLOT_TYPE)data.role_type[i];
			// A slot that already holds a job card is closed, unless it is the slot this player
			// has selected.
			if(data.GetJobCardInfoSlot(i).getJobCard() != null && m_SelectRoleSlot != i)
			{
				res[i] = false;
				continue;
			}
			switch(nSlotType)
			{
			// The player's own slot and slots marked empty are never selectable.
			case Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_MY:       // 自分
			case Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_EMPTY:    // 空きスロット
				res[i] = false;
				break;
			default:
				// An open slot accepts anyone when its type is AUTO, a player whose deck job
				// matches the slot type, or a reserved slot only when the party was reached by
				// party ID.
				res[i] = (nSlotType == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AUTO ||
						  nSlotType == DbManager.JobCardInfo.getJobSlotType(pDeckJobCard) ||
						  (IsUsePartyId && nSlotType == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_RESERVE));
				break;
			}
		}
		return(res);
	}

	/// <summary>
	/// Each block builds one panel and then asks Util.s_InitTimer whether a step has elapsed. If
	/// so, it yields one frame and restarts the timer, so later blocks run in later frames but
	/// always in this order.
	/// </summary>
	IEnumerator _InitFunc()
	{
		GameObject  gameObject  = this.gameObject;
		// The guiProdut and gameObject locals are reused for each panel and layout control below.
		GuiProduct  guiProdut   = gameObject.GetComponent<GuiProduct>();
		Util.s_InitTimer.Start();

		// デフォルト
		gameObject = guiProdut.GetLayoutControl("UniqueName");
		{
			UILabel m_Label_Title       = Util.GetComponent<UILabel>(gameObject, "Label_Title", true);
			Util.SetText(m_Label_Title, Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.End_HomeMenu)), true);
		}
		// Creates the menu background from the raid battle resource pack.
		GuiManager.Instance.CreateMainMenuBg(this, GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_RaidBattleItemChangeBg.ToString());

		// ツールチップ
		m_MaterialToolTipWindow = new MaterialToolTipWindow();
		m_MaterialToolTipWindow.Create(this.gameObject, Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_LayoutRaidBattleItemInformation.ToString()));
		m_MemberDeckToolTipWindow = new MemberDeckToolTipWindow();
		m_MemberDeckToolTipWindow.Create(this.gameObject, Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_LayoutRaidBattlePlayerInformation.ToString()));
		m_SummonLabelToolTipWindow = new SummonLabelToolTipWindow();
		m_SummonLabelToolTipWindow.Create(this.gameObject, Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutSkillInformation.ToString()));
		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		string strRes;

		strRes = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestTop.ToString();
		// The top panel is created under this menu's object and kept in m_TopProduct.
		gameObject = CreateControl(GuiManager.ResourcePack.RaidBattlePack, strRes, strRes, new CreateControlInstanceArg(this.gameObject, 0));
		guiProdut = gameObject.GetComponent<GuiProduct>();
		guiProdut.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
		guiProdut.HideLayoutAutoDeActive = true;
		m_TopProduct = guiProdut;

		// デフォルト
		gameObject = guiProdut.GetLayoutControl("Window1");
		{
			UILabel m_Label_header      = Util.GetComponent<UILabel>(gameObject, "Label_header", true);
			Util.SetText(m_Label_header, Util.GetGuiText("$quest_rece_001"), true);
		}
		gameObject = guiProdut.GetLayoutControl("Button1");
		// Button handlers are bound by method name strings, so renaming a handler method stops the
		// button from calling it.
		Util.SetUpButton(gameObject, this.gameObject, "__OnClickTopButton_0", "$quest_rece_003", "Button");
		gameObject = guiProdut.GetLayoutControl("Button2");
		Util.SetUpButton(gameObject, this.gameObject, "__OnClickTopButton_1", "$quest_rece_004", "Button");
		gameObject = guiProdut.GetLayoutControl("Text1");
		{
			UILabel m_Label             = Util.GetComponent<UILabel>(gameObject, "Label", true);
			Util.SetText(m_Label);
		}
		gameObject = guiProdut.GetLayoutControl("Text2");
		{
			UILabel m_Label             = Util.GetComponent<UILabel>(gameObject, "Label", true);
			Util.SetText(m_Label);
		}
		gameObject = guiProdut.GetLayoutControl("Text3");
		{
			UILabel m_Label             = Util.GetComponent<UILabel>(gameObject, "Label", true);
			Util.SetText(m_Label);
		}
		gameObject = guiProdut.GetLayoutControl("Window2");
		{
			UILabel m_Label_header      = Util.GetComponent<UILabel>(gameObject, "Label_header", true);
			Util.SetText(m_Label_header, Util.GetGuiText("$quest_rece_002"), true);
		}
		gameObject = guiProdut.GetLayoutControl("Title1");
		{
			UILabel m_Label_Select      = Util.GetComponent<UILabel>(gameObject, "Label_Select", true);
			Util.SetText(m_Label_Select, Util.GetGuiText("$quest_rece_004"), true);
		}
		gameObject = guiProdut.GetLayoutControl("Title2");
		{
			UILabel m_Label_Select      = Util.GetComponent<UILabel>(gameObject, "Label_Select", true);
			Util.SetText(m_Label_Select, Util.GetGuiText("$quest_rece_005"), true);
		}
		gameObject = guiProdut.GetLayoutControl("Banner1");
		// The banner sprites are kept in fields, while the date labels are only set here.
		m_TopBanners[0] = Util.GetComponent<UISprite>(gameObject, "Sprite_beta", true);
		{
			UILabel m_Label_Date        = Util.GetComponent<UILabel>(gameObject, "Label_Date", true);
			Util.SetText(m_Label_Date);
		}
		gameObject = guiProdut.GetLayoutControl("Banner2");
		m_TopBanners[1] = Util.GetComponent<UISprite>(gameObject, "Sprite_beta", true);
		{
			UILabel m_Label_Date        = Util.GetComponent<UILabel>(gameObject, "Label_Date", true);
			Util.SetText(m_Label_Date);
		}
		// The Information control is optional; it is shown and given its text only when the layout
		// contains it.
		gameObject = guiProdut.GetLayoutControl("Information");
		if(gameObject)
		{
			Util.SetActive(gameObject, true);
			var uiLabel = gameObject.GetComponentInChildren<UILabel>();
			Util.SetText(uiLabel, Util.GetGuiText("$quest_rece_075"), true);
		}

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		// The same layout resource is instantiated twice. This first copy hosts the quest level
		// list, and the second, named with a "_2" suffix, hosts the quest list.
		strRes = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestLvList.ToString();
		gameObject = CreateControl(GuiManager.ResourcePack.RaidBattlePack, strRes, strRes, new CreateControlInstanceArg(this.gameObject, 0));
		guiProdut = gameObject.GetComponent<GuiProduct>();
		guiProdut.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
		guiProdut.HideLayoutAutoDeActive = true;
		m_QuestLevelProduct = guiProdut;

		m_QuestLevelList = gameObject.AddComponent<GuiQuestLvList>();
		m_QuestLevelList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_RaidBattleQuestLvScrollItem.ToString()));
		// NGUI EventDelegate resolves __OnClickQuestLvList on this component by name.
		m_QuestLevelList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickQuestLvList"));

		gameObject = guiProdut.GetLayoutControl("UniqueName_01");
		{
			UILabel m_Label_Select      = Util.GetComponent<UILabel>(gameObject, "Label_Select", true);
			Util.SetText(m_Label_Select, Util.GetGuiText("$quest_rece_009"), true);
		}

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		strRes = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestLvList.ToString();
		// The "_2" suffix gives the second copy of the level list layout its own control name.
		gameObject = CreateControl(GuiManager.ResourcePack.RaidBattlePack, strRes, strRes + "_2", new CreateControlInstanceArg(this.gameObject, 0));
		guiProdut = gameObject.GetComponent<GuiProduct>();
		guiProdut.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
		guiProdut.HideLayoutAutoDeActive = true;
		m_QuestProduct = guiProdut;

		m_QuestList = gameObject.AddComponent<GuiQuestList>();
		m_QuestList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_RaidBattleQuestScrollItem.ToString()));
		m_QuestList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickQuestList"));

		gameObject = guiProdut.GetLayoutControl("UniqueName_01");
		// Kept in a field, unlike the other labels, so the quest list title can be changed after
		// setup.
		m_QuestListTitleLabel  = Util.GetComponent<UILabel>(gameObject, "Label_Select", true);

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		// Each sub-panel is an empty object parented to this menu. Its component is added and then
		// created with a reference back to this menu.
		gameObject = GuiManager.Instance.CreateGameObject("__QuestDetail");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_QuestDetail = gameObject.AddComponent<QuestDetail>();
		m_QuestDetail.Create(this,_bonusContainerQuestDetail);
		// Deck changes in the quest detail list call __OnChangeCurrentDeck directly through a
		// delegate rather than by name.
		m_QuestDetail.m_DeckList.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentDeck));
		Util.SetUpButton(m_QuestDetail.m_ButtonObj, this.gameObject, "__OnClickDecideDeck", "$quest_rece_047", "Button");
		// Removes the s_DeckNeedTypes statuses from the quest detail deck list.
		m_QuestDetail.m_DeckList.DeleteStatus(s_DeckNeedTypes);

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		gameObject = GuiManager.Instance.CreateGameObject("__EditParty");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_EditParty = gameObject.AddComponent<EditParty>();
		m_EditParty.Create(this);
		// s_IgnoreButtonDisableColor is a shared static flag. It is cleared only around these
		// SetUpButton calls and set back to true afterwards, so buttons set up elsewhere are not
		// affected.
		Util.s_IgnoreButtonDisableColor = false;
		Util.SetUpButton(m_EditParty.m_ButtonObj, this.gameObject, "__OnClickDecideParty", "$quest_rece_048", "Button");
		Util.s_IgnoreButtonDisableColor = true;
		if(m_EditParty.m_ConfirmButtonObjArray != null)
		{
			for(int i=0; i < m_EditParty.m_ConfirmButtonObjArray.Length; ++i)
			{
				Util.s_IgnoreButtonDisableColor = false;
				// Handler names carry the button index, for example __OnClickConfirmSelectDeck_0
				// and __OnClickConfirmSelectDeck_1, so each confirm button needs a method with the
				// matching suffix.
				Util.SetUpButton(m_EditParty.m_ConfirmButtonObjArray[i], this.gameObject, "__OnClickConfirmSelectDeck_" + i.ToString(), "$quest_rece_116", "Button");
				Util.s_IgnoreButtonDisableColor = true;
			}
		}

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		gameObject = GuiManager.Instance.CreateGameObject("__RecruitParty");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_RecruitParty = gameObject.AddComponent<RecruitParty>();
		m_RecruitParty.Create(this);
		Util.s_IgnoreButtonDisableColor = false;
		// The OK, cancel and copy-party-ID buttons all fall inside one cleared-flag section, which
		// is restored right after.
		Util.SetUpButton(m_RecruitParty.m_ButtonOkObj, this.gameObject, "__OnClickStartBattle", "$quest_rece_036", "Button");
		Util.SetUpButton(m_RecruitParty.m_ButtonCancelObj, this.gameObject, "__OnClickCancelRecruitParty", "$quest_rece_037", "Button");
		Util.SetUpButton(m_RecruitParty.m_ButtonCopyPartyId, this.gameObject, "__OnClickCopyPartyId", "$quest_rece_035", "Button");
		Util.s_IgnoreButtonDisableColor = true;

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		gameObject = GuiManager.Instance.CreateGameObject("__SearchQuest");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_SearchQuest = gameObject.AddComponent<SearchQuest>();
		m_SearchQuest.Create(this);
		Util.SetUpButton(m_SearchQuest.m_ButtonObj, this.gameObject, "__OnClickSearchQuest", "$quest_rece_041", "Button");
		if(m_SearchQuest.m_PayStaminaObjs != null)
		{
			for(int i=0; i < m_SearchQuest.m_PayStaminaObjs.Length; ++i)
			{
				// Every pay-stamina button shares one handler and one text id.
				Util.SetUpButton(m_SearchQuest.m_PayStaminaObjs[i], this.gameObject, "__OnClickPayStamina", "$quest_rece_096", "Button");
			}
		}

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		gameObject = GuiManager.Instance.CreateGameObject("__SearchQuestResult");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_SearchQuestResult = gameObject.AddComponent<SearchQuestResult>();
		m_SearchQuestResult.Create(this);
		Util.SetUpButton(m_SearchQuestResult.m_ReLoadButtonObj, this.gameObject, "__OnClickReLoadSearchQuestResult", "$quest_rece_058", "Button");
		// The result list's click is added to a delegate list, but its role callback is assigned
		// directly, which replaces any earlier callback.
		m_SearchQuestResult.m_QuestResultList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickQuestResultList"));
		m_SearchQuestResult.m_QuestResultList.m_OnClickRole = __OnClickQuestResultRole;

		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}

		gameObject = GuiManager.Instance.CreateGameObject("__JoinParty");
		Ixrelin.Effect.Util.SetParent(gameObject, this.gameObject, true);
		m_JoinParty = gameObject.AddComponent<JoinParty>();
		m_JoinParty.Create(this);
		// The role callback is assigned, not added, so only _OnClickRole receives role clicks.
		m_JoinParty.m_OnClickRole = _OnClickRole;
		Util.s_IgnoreButtonDisableColor = false;
		// Set up with an empty text id.
		Util.SetUpButton(m_JoinParty.m_CancelButtonObj, this.gameObject, "__OnClickCancelJoinParty", "", "Button");
		Util.s_IgnoreButtonDisableColor = true;
		if(m_JoinParty.m_ConfirmButtonObjArray != null)
		{
			for(int i=0; i < m_JoinParty.m_ConfirmButtonObjArray.Length; ++i)
			{
				Util.s_IgnoreButtonDisableColor = false;
				// Unlike the edit panel's per-index handlers, every join-party confirm button
				// calls the same handler.
				Util.SetUpButton(m_JoinParty.m_ConfirmButtonObjArray[i], this.gameObject, "__OnClickConfirmReadyJoinParty", "", "Button");
				Util.s_IgnoreButtonDisableColor = true;
			}
		}

		// The final timer check can yield once more before the coroutine ends.
		if(Util.s_InitTimer.IsStep(""))
		{
			yield return(null);
			Util.s_InitTimer.Start();
		}
	}

}
