using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.DataSheet;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Cards, jobs, items, tickets, stamina and roles as the screens show them.
	/// </summary>
	public static partial class Util
	{
		//----------------------------------------------------------------------
		//job card

		public static DbManager.JobCardInfo GetJobCard(int idxDeck)
		{
			return Db.Api.GetJobCardInfoSlot(idxDeck);
		}

		public static DbManager.JobCardInfo GetCurrentJobCard()
		{
			return Db.Api.GetCurrentJobCardInfo();
		}

		/// <summary>
		/// The deck's job card at [0] and its four support cards at [1..4], as local indices.
		/// </summary>
		public static int[] GetCardDeckLocalIndexArray(int idxDeck)
		{
			int[] support = Db.Api.GetSupportCardLoaclIndex(idxDeck);
			return new int[] { Db.Api.GetMainCardLoaclIndex(idxDeck), support[0], support[1], support[2], support[3] };
		}

		/// <summary>
		/// The name of the deck's job.
		/// </summary>
		public static GuiText GetJobName(int idxDeck)
		{
			DbManager.JobCardInfo jobCard = GetJobCard(idxDeck);
			return GetGuiText((jobCard != null) ? GetJobCardText(jobCard) : string.Empty);
		}

		/// <summary>
		/// The text id of the job card's name.
		/// </summary>
		public static string GetJobCardText(DbManager.JobCardInfo jobCard)
		{
			if (jobCard == null || jobCard.getJobCard() == null) return string.Empty;
			return jobCard.getJobCard().GetJobName();
		}

		public static string GetJobCardText(Db.Api.JOB_TYPE type)
		{
			return GetJobText(type);
		}

		/// <summary>
		/// The text id of a job type's name, named after the type.
		/// </summary>
		public static string GetJobText(Db.Api.JOB_TYPE type)
		{
			return "$" + type.ToString().ToLower();
		}

		public static string GetJobTypeTextId(Ixrelin.App.Api.JobType type)
		{
			return GetJobText(_ToJobType(type));
		}

		public static string GetJobTypeIconName(Ixrelin.App.Api.JobType type)
		{
			return GetCardTypeIcon(_ToJobType(type));
		}

		private static Db.Api.JOB_TYPE _ToJobType(Ixrelin.App.Api.JobType type)
		{
			switch (type)
			{
				case Ixrelin.App.Api.JobType.Technique: return Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE;
				case Ixrelin.App.Api.JobType.Intellect: return Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT;
				case Ixrelin.App.Api.JobType.Martial: return Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL;
			}
			return Db.Api.JOB_TYPE.JOB_TYPE_FORCE;
		}

		/// <summary>
		/// The job icons of the resident icon atlas.
		/// </summary>
		public static string GetCardTypeIcon(Db.Api.JOB_TYPE type)
		{
			switch (type)
			{
				case Db.Api.JOB_TYPE.JOB_TYPE_FORCE: return "icon_job000";
				case Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE: return "icon_job001";
				case Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT: return "icon_job002";
				case Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL: return "icon_job005";
			}
			return string.Empty;
		}

		public static void ClearNewFlag(DbManager.JobCardInfo jobCard)
		{
			if (jobCard != null) jobCard.new_flag = false;
		}

		public static void ClearNewFlag(DbManager.CardInfo card)
		{
			if (card != null) card.new_flag = false;
		}

		/// <summary>
		/// The stones of a kind the player holds.
		/// </summary>
		public static uint GetElementCount(Constants.ColorStoneKind kind, DbManager.JobCardInfo jobCard)
		{
			switch (kind)
			{
				case Constants.ColorStoneKind.FireStone: return Db.Api.getFireStone();
				case Constants.ColorStoneKind.WaterStone: return Db.Api.getWaterStone();
				case Constants.ColorStoneKind.WindStone: return Db.Api.getWindStone();
				case Constants.ColorStoneKind.SoilStone: return Db.Api.getSoilStone();
				case Constants.ColorStoneKind.LightStone: return Db.Api.getLightStone();
				case Constants.ColorStoneKind.DarkStone: return Db.Api.getDarkStone();
				case Constants.ColorStoneKind.Crystal: return DbManager.Instance._colorStone;
			}
			return 0;
		}

		/// <summary>
		/// The element icons the battle drops for a job, in element order; elements that do not
		/// drop are hidden.
		/// </summary>
		public static void SetJobDropElementSpriteIcons(RecordSheet9.Record job, UISprite[] sprites)
		{
			if (sprites == null) return;
			int[] dropTable = Db.Api.GetDropElementTypeTable();
			for (int i = 0; i < sprites.Length; ++i)
			{
				bool bIsShow = job != null && i < dropTable.Length && 0 < dropTable[i];
				SetEnable(sprites[i], bIsShow);
				if (bIsShow) SetSprite(sprites[i], s_ElementIcon[i]);
			}
		}

		private static readonly string[] s_ElementIcon =
		{
			"icon_Element_fire",
			"icon_Element_water",
			"icon_Element_wind",
			"icon_Element_earth",
			"icon_Element_light",
			"icon_Element_dark",
			"icon_Element_heart",
		};

		//----------------------------------------------------------------------
		//card

		/// <summary>
		/// The card id inside an image name such as "c0123": the number after the letters.
		/// </summary>
		public static int GetImageStringToId(string strImage)
		{
			if (string.IsNullOrEmpty(strImage)) return -1;
			int start = 0;
			while (start < strImage.Length && !char.IsDigit(strImage[start])) ++start;
			int id;
			return int.TryParse(strImage.Substring(start), out id) ? id : -1;
		}

		public static int GetCardAbilityMaxLevel(ItemSheet12.ItemRecord card)
		{
			if (card == null) return 0;
			return Db.Api.GetCardAbilityLevelCapForBook(card.GetValueSbyte6(), card.GetValueSbyte8());
		}

		public static int GetCardSeedFactor(ItemSheet12.ItemRecord card)
		{
			if (card == null) return 0;
			return Db.Api.GetCardSeedLevelCapForBook(card.GetValueSbyte6());
		}

		/// <summary>
		/// The mana the card's ability costs in its own element.
		/// </summary>
		public static int GetManaCost(ItemSheet12.ItemRecord card)
		{
			if (card == null) return 0;
			int[] costs = Db.Api.GetElementCosts(card);
			int attr = card.GetValueSbyte9();
			return (0 <= attr && attr < costs.Length) ? costs[attr] : 0;
		}

		/// <summary>
		/// The rarity as a row of stars; bIsStyle marks the special rarity style with a plus.
		/// </summary>
		public static string GetRareStr(int iRare, bool bIsStyle)
		{
			return new string('★', Mathf.Max(iRare, 0)) + (bIsStyle ? "+" : string.Empty);
		}

		public static string GetSpriteFrameName(int iCardClass)
		{
			return "card_frame" + Mathf.Max(iCardClass, 1).ToString("D2");
		}

		public static string GetWeaponRareIcon(int iRare)
		{
			return "icon_rank" + Mathf.Clamp(iRare, 1, 6).ToString("D3");
		}

		/// <summary>
		/// The sale price of the cards together, and how many there are.
		/// </summary>
		public static int GetSaleInfo(DbManager.CardInfo[] cards, out int iCount)
		{
			iCount = 0;
			int gil = 0;
			if (cards == null) return gil;
			for (int i = 0; i < cards.Length; ++i)
			{
				if (cards[i] == null) continue;
				gil += cards[i].GetSalePrice();
				++iCount;
			}
			return gil;
		}

		/// <summary>
		/// The stones of the seed table that a card can take: their counts and types, in colour
		/// stone order, skipping empty slots. Returns how many there are.
		/// </summary>
		public static int GetSeedStoneInfo(ItemSheet12.ItemRecord card, uint[] stones, out uint[] counts, out Db.Api.COLOR_STONE_TYPE[] types)
		{
			List<uint> countList = new List<uint>();
			List<Db.Api.COLOR_STONE_TYPE> typeList = new List<Db.Api.COLOR_STONE_TYPE>();
			for (int i = 0; stones != null && i < stones.Length && i < Constants.ColorStoneTable.Length; ++i)
			{
				if (stones[i] == 0) continue;
				countList.Add(stones[i]);
				typeList.Add(Constants.ColorStoneTable[i]);
			}
			counts = countList.ToArray();
			types = typeList.ToArray();
			return counts.Length;
		}

		public static string GetCardFolderStr()
		{
			return Db.Api.GetCardFolderCount() + "/" + Db.Api.GetCardFolderMaxCount();
		}

		public static GuiText GetWareHouseStr()
		{
			return GetGuiText(Db.Api.GetCardFolderCount(true) + "/" + Db.Api.GetCardFolderMaxCount(true));
		}

		/// <summary>
		/// Owned against room for the list: job cards count the jobs, every other kind the card
		/// folder (or warehouse).
		/// </summary>
		public static GuiText GetHaveCardLabel(GuiCardThumbnailList.Kind kind, bool bIsWareHouse)
		{
			if (kind == GuiCardThumbnailList.Kind.JobCard)
			{
				return GetGuiText(Db.Api.GetTotalJobCardShowCount() + "/" + Db.Api.GetTotalJobCardCount());
			}
			return GetGuiText(Db.Api.GetCardFolderCount(bIsWareHouse) + "/" + Db.Api.GetCardFolderMaxCount(bIsWareHouse));
		}

		/// <summary>
		/// How many composition bonuses run now; empty with none.
		/// </summary>
		public static string GetCardCompBonus()
		{
			List<List<Db.Api.COMP_BONUS_TYPE>> bonus = Db.Api.GetCompCardBonus();
			int count = 0;
			for (int i = 0; bonus != null && i < bonus.Count; ++i)
			{
				if (bonus[i] != null) count += bonus[i].Count;
			}
			return (0 < count) ? count.ToString() : string.Empty;
		}

		public static GuiText GetRevivalCountStr()
		{
			int count = (int)Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL);
			return GetGuiText(new GuiFormatArg(_GetItemTextId("iRevivalTicket"), count).ToString());
		}

		//----------------------------------------------------------------------
		//attribute

		private static Constants.ColorStoneKind _ToStoneKind(Db.Api.CARD_ATTRIBUTE_TYPE attr)
		{
			switch (attr)
			{
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE: return Constants.ColorStoneKind.FireStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER: return Constants.ColorStoneKind.WaterStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WIND: return Constants.ColorStoneKind.WindStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SOIL: return Constants.ColorStoneKind.SoilStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_LIGHT: return Constants.ColorStoneKind.LightStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_DARK: return Constants.ColorStoneKind.DarkStone;
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL: return Constants.ColorStoneKind.Crystal;
			}
			return Constants.ColorStoneKind.Max;
		}

		public static string GetCardAttributeIcon(Db.Api.CARD_ATTRIBUTE_TYPE attr)
		{
			switch (attr)
			{
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE: return "icon_Element_fire";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER: return "icon_Element_water";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WIND: return "icon_Element_wind";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SOIL: return "icon_Element_earth";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_LIGHT: return "icon_Element_light";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_DARK: return "icon_Element_dark";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SUPPORT: return "icon_Element_heart";
				case Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FULL: return "icon_Element_rainbow";
			}
			return "icon_Element_none";
		}

		/// <summary>
		/// The element names are the stone names: fire gives "$jobcard_002".
		/// </summary>
		public static string GetCardAttributeText(Db.Api.CARD_ATTRIBUTE_TYPE attr)
		{
			Constants.ColorStoneKind kind = _ToStoneKind(attr);
			if (kind == Constants.ColorStoneKind.Max) return string.Empty;
			return "$jobcard_" + ((kind == Constants.ColorStoneKind.Crystal) ? 9 : (int)kind + 2).ToString("D3");
		}

		public static Color GetAttributeFontColor(Db.Api.CARD_ATTRIBUTE_TYPE attr)
		{
			return GetStoneFontColor(_ToStoneKind(attr));
		}

		public static void SetAbilityCardFrameColor(GuiQuadColorSprite sprite, Db.Api.CARD_ATTRIBUTE_TYPE attr)
		{
			SetColor(sprite, GetStoneColor(_ToStoneKind(attr)));
		}

		public static string GetAbilityRangeIcon(Db.Api.CARD_ABILITY_TARGET_TYPE type)
		{
			switch (type)
			{
				case Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_RANGE: return "icon_range02";
				case Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_ALL: return "icon_range01";
			}
			return "icon_claer";
		}

		public static string GetAbilityIcon()
		{
			return "icon_card005";
		}

		public static string GetAutoAbilityTypeIcon(int type)
		{
			return "icon_autoability" + Mathf.Max(type, 0).ToString("D3");
		}

		public static string GetAbilityTypeIcon(Constants.CardSkillAbilityType type)
		{
			return "icon_skillpanel" + ((int)type).ToString("D3");
		}

		/// <summary>
		/// Panel types take the colour of the stone in the same position; the last types white.
		/// </summary>
		public static Color GetElementPanelColor(Constants.CardSkillAbilityType type)
		{
			return GetStoneFontColor((Constants.ColorStoneKind)(int)type);
		}

		public static string GetSkillCardPanelTypeText(Db.Api.SKILL_CARD_PANEL_TYPE type)
		{
			return "$" + type.ToString().ToLower();
		}

		public static string GetSkillCardPanelTypeIcon(Db.Api.SKILL_CARD_PANEL_TYPE type)
		{
			return "icon_skillpanel" + ((int)type).ToString("D3");
		}

		private static Constants.ColorStoneKind _ToStoneKind(Ixrelin.Battle.ElementAttributeType attr)
		{
			switch (attr)
			{
				case Ixrelin.Battle.ElementAttributeType.Fire: return Constants.ColorStoneKind.FireStone;
				case Ixrelin.Battle.ElementAttributeType.Water: return Constants.ColorStoneKind.WaterStone;
				case Ixrelin.Battle.ElementAttributeType.Wind: return Constants.ColorStoneKind.WindStone;
				case Ixrelin.Battle.ElementAttributeType.Earth: return Constants.ColorStoneKind.SoilStone;
				case Ixrelin.Battle.ElementAttributeType.Light: return Constants.ColorStoneKind.LightStone;
				case Ixrelin.Battle.ElementAttributeType.Dark: return Constants.ColorStoneKind.DarkStone;
			}
			return Constants.ColorStoneKind.Max;
		}

		public static Color GetSummonElementAttributeColor(Ixrelin.Battle.ElementAttributeType attr)
		{
			return GetStoneColor(_ToStoneKind(attr));
		}

		public static Color GetSummonElementAttributeIconColor(Ixrelin.Battle.ElementAttributeType attr)
		{
			return GetStoneFontColor(_ToStoneKind(attr));
		}

		/// <summary>
		/// A summoned enemy's label as a text with embedded icons: its type icon (in its main
		/// element's colour), the icons of its two sub elements, then its name.
		/// </summary>
		public static GuiText GetSummonElementAttributeLabel(Ixrelin.Party.PartyManager.PartyQuest quest, int idx, bool bIsTypeIcon, bool bIsAttributeIcon, bool bIsName, int iIconSize)
		{
			string str = string.Empty;
			if (bIsTypeIcon)
			{
				str += _GetSummonIconMacro(quest.summon_enemytype_spritenames[idx, 0], (Ixrelin.Battle.ElementAttributeType)(int)quest.summon_attributes[idx, 0], iIconSize);
			}
			if (bIsAttributeIcon)
			{
				for (int i = 0; i < 2; ++i)
				{
					str += _GetSummonIconMacro(quest.summon_enemytype_spritenames[idx, i + 2], (Ixrelin.Battle.ElementAttributeType)(int)quest.summon_attributes[idx, i + 1], iIconSize);
				}
			}
			if (bIsName)
			{
				str += GetGuiText(quest.summon_label[idx]).GetDisplayText();
			}
			return GetGuiText(str);
		}

		private static string _GetSummonIconMacro(string strIcon, Ixrelin.Battle.ElementAttributeType attribute, int iIconSize)
		{
			if (string.IsNullOrEmpty(strIcon)) return string.Empty;
			Color color = GetSummonElementAttributeIconColor(attribute);
			return CreateSpriteMacro(GuiManager.AtlasResource.ResidentIcon, strIcon, iIconSize, iIconSize, color.r, color.g, color.b);
		}

		//----------------------------------------------------------------------
		//status

		/// <summary>
		/// The status names are numbered texts: HP gives "$chr_status_001".
		/// </summary>
		public static GuiText GetStatusStr(Constants.StatusKind kind)
		{
			return GetGuiText("$chr_status_" + ((int)kind + 1).ToString("D3"));
		}

		//----------------------------------------------------------------------
		//stamina

		/// <summary>
		/// The stamina now (recovered up to this moment), its maximum and the time to the next
		/// point, for the own deck or the party.
		/// </summary>
		public static void GetStaminaInfo(out int iStamina, out int iStaminaMax, out TimeSpan remain, bool bIsSingleDeck = true)
		{
			DbManager db = DbManager.Instance;
			iStaminaMax = bIsSingleDeck ? db._staminaMax : db._multi_staminaMax;
			Db.Api.GetStaminaInfo(out iStamina, iStaminaMax, out remain,
				bIsSingleDeck ? db._stamina : db._multi_stamina,
				bIsSingleDeck ? db._staminaDecTime : db._multi_staminaDecTime);
		}

		/// <summary>
		/// The time to the next point, empty at full stamina.
		/// </summary>
		public static GuiText GetStaminaTimeText(int iStamina, int iStaminaMax, TimeSpan remain)
		{
			if (iStaminaMax <= iStamina) return GetGuiText(string.Empty);
			string[] parts = GetTimeString(remain);
			return GetGuiText(parts[1] + ":" + parts[2]);
		}

		public static void SetStaminaTimeText(UILabel label, ulong decTime, bool bIsSingleDeck)
		{
			int now;
			int max;
			TimeSpan remain;
			GetStaminaInfo(out now, out max, out remain, bIsSingleDeck);
			SetText(label, GetStaminaTimeText(now, max, remain));
		}

		/// <summary>
		/// The question whether to recover all stamina with magic stones, with its answers.
		/// </summary>
		public static string GetRecoverStaminaStr(bool bIsSingleDeck = true)
		{
			return string.Format(GetGuiText("$shop_stam_01").GetDisplayText(),
				Db.Api.GetRecoverStaminaCost(), Db.Api.GetParameter(DbManager.ParameterType.MagicStone));
		}

		/// <summary>
		/// The question whether to continue the battle with magic stones, or the notice that it
		/// cannot go on.
		/// </summary>
		public static string GetBattleContinueStr()
		{
			if (!Ixrelin.Field.Api.IsContinueable())
			{
				return GetGuiText(Constants.TextKind.btl_msg, 3).GetText();
			}
			return string.Format(GetGuiText(Constants.TextKind.btl_msg, 2).GetText(),
				Db.Api.GetBattleContinueCost(), Db.Api.GetParameter(DbManager.ParameterType.MagicStone));
		}

		public static GuiText GetMagicStoneStr()
		{
			return GetGuiText(new GuiFormatArg("$item_0003", Db.Api.GetParameter(DbManager.ParameterType.MagicStone)).ToString());
		}

		/// <summary>
		/// The most magic stones the player may hold.
		/// </summary>
		public static int GetMaxMagicStone()
		{
			return Ixrelin.Field.Api.GetResidentInteger("MagicStoneMax", int.MaxValue);
		}

		//----------------------------------------------------------------------
		//items, tickets

		private static string _GetItemTextId(string strItem)
		{
			DbManager.ItemLabel label = Db.Api.GetItemLabel(strItem);
			return (label != null) ? label.sLable : string.Empty;
		}

		/// <summary>
		/// The item's name with its count: the mail's own count unless iCount is given.
		/// </summary>
		public static string GetPresentString(DbManager.MailItem item, int iCount = -1)
		{
			if (item == null) return string.Empty;
			string textId = string.IsNullOrEmpty(item.sItemOverrideName) ? _GetItemTextId(item.sItem) : item.sItemOverrideName;
			return new GuiFormatArg(textId, (iCount < 0) ? item.itemCount : iCount).ToString();
		}

		public static string GetPresentIcon(DbManager.MailItem item)
		{
			if (item == null) return string.Empty;
			DbManager.ItemLabel label = Db.Api.GetItemLabel(item.sItem);
			return (label != null) ? label.imageType : string.Empty;
		}

		/// <summary>
		/// The parts of a mail item's line: its title, its name, its count ("x3") and the atlas of
		/// its icon. iCount replaces the mail's own count. False, with empty parts, for no item.
		/// </summary>
		public static bool GetMailItemInfo(DbManager.MailItem item, out string strCategory, out string strName, out string strCount, out string strAtlas, int iCount = -1)
		{
			strCategory = strName = strCount = strAtlas = string.Empty;
			if (item == null) return false;
			DbManager.ItemLabel label = Db.Api.GetItemLabel(item.sItem);
			strCategory = GetGuiText(item.sTitle).GetDisplayText();
			strName = GetGuiText(string.IsNullOrEmpty(item.sItemOverrideName) ? ((label != null) ? label.sLable : string.Empty) : item.sItemOverrideName).GetDisplayText();
			strCount = "x" + ((iCount < 0) ? item.itemCount : iCount).ToString();
			strAtlas = (label != null) ? label.atlasName : string.Empty;
			return true;
		}

		private static string _GetShopListItem(Db.Api.ShopListType type, int idx)
		{
			switch (type)
			{
				case Db.Api.ShopListType.ShopListType_GILL: return "iGil";
				case Db.Api.ShopListType.ShopListType_PANEL_TICKET: return "iPanelTicket" + (idx + 1).ToString();
				case Db.Api.ShopListType.ShopListType_STAMINA_TICKET: return "iStaminaTicket";
				case Db.Api.ShopListType.ShopListType_RAISE_TICKET: return "iRaiseTicket";
				case Db.Api.ShopListType.ShopListType_GACHA_TICKET: return "iGachaTicket";
				case Db.Api.ShopListType.ShopListType_REVIVAL_TICKET: return "iRevivalTicket";
				case Db.Api.ShopListType.ShopListType_FAIRY_TICKET: return "iFairyTicket";
				case Db.Api.ShopListType.ShopListType_CRYSTAL: return "iCrystal";
			}
			return string.Empty;
		}

		public static int GetTicketCount(Db.Api.ShopListType type)
		{
			string strItem = _GetShopListItem(type, 0);
			if (string.IsNullOrEmpty(strItem)) return 0;
			DbManager.MailItem item = new DbManager.MailItem();
			item.sItem = strItem;
			return item.getItemCountFromMailItem();
		}

		public static string GetTicketText(Db.Api.ShopListType type, int idx)
		{
			return _GetItemTextId(_GetShopListItem(type, idx));
		}

		/// <summary>
		/// The stone price of one ticket: the first listed offer of the ticket GetTicketCount counts
		/// sold for stones (price type 0), at the sale price, divided by the tickets it holds. Lists
		/// that are not tickets, or a ticket not sold for stones, have no ticket cost (-1).
		/// </summary>
		public static int GetTicketCost(Db.Api.ShopListType type)
		{
			switch (type)
			{
				case Db.Api.ShopListType.ShopListType_PANEL_TICKET:
				case Db.Api.ShopListType.ShopListType_STAMINA_TICKET:
				case Db.Api.ShopListType.ShopListType_RAISE_TICKET:
				case Db.Api.ShopListType.ShopListType_GACHA_TICKET:
				case Db.Api.ShopListType.ShopListType_REVIVAL_TICKET:
				case Db.Api.ShopListType.ShopListType_FAIRY_TICKET:
					foreach (DbManager.MailItem item in Db.Api.GetShopListItem(type))
					{
						if (item.itemPriceType == 0 && item.sItem == _GetShopListItem(type, 0)) return Db.Api.GetShopSalePrice(Db.Api.GetShopSaleId(), item.itemPrice) / item.itemCount;
					}
					break;
			}
			return -1;
		}

		// Panel tickets 1 to 3 in SkillPanelTicketKind terms.
		private static string _GetPanelTicketItem(Constants.SkillPanelTicketKind kind)
		{
			switch (kind)
			{
				case Constants.SkillPanelTicketKind.Bronze: return "iPanelTicket1";
				case Constants.SkillPanelTicketKind.Silver: return "iPanelTicket2";
				case Constants.SkillPanelTicketKind.Gold: return "iPanelTicket3";
				case Constants.SkillPanelTicketKind.Crystal: return "iCrystal";
			}
			return string.Empty;
		}

		public static uint GetTicketCount(Constants.SkillPanelTicketKind kind)
		{
			string strItem = _GetPanelTicketItem(kind);
			if (string.IsNullOrEmpty(strItem)) return 0;
			DbManager.MailItem item = new DbManager.MailItem();
			item.sItem = strItem;
			return (uint)item.getItemCountFromMailItem();
		}

		public static Constants.SkillPanelTicketKind GetSkillPanelTicketKind(DbManager.ElementPanel panel)
		{
			if (panel == null) return Constants.SkillPanelTicketKind.Max;
			if (panel.usingCrystal()) return Constants.SkillPanelTicketKind.Crystal;
			if (panel.needPanelTicket3 != 0) return Constants.SkillPanelTicketKind.Gold;
			if (panel.needPanelTicket2 != 0) return Constants.SkillPanelTicketKind.Silver;
			if (panel.needPanelTicket1 != 0) return Constants.SkillPanelTicketKind.Bronze;
			return Constants.SkillPanelTicketKind.Max;
		}

		public static string GetPanelTicketText(Constants.SkillPanelTicketKind kind)
		{
			return _GetItemTextId(_GetPanelTicketItem(kind));
		}

		public static string GetPanelTicketIcon(Constants.SkillPanelTicketKind kind)
		{
			DbManager.ItemLabel label = Db.Api.GetItemLabel(_GetPanelTicketItem(kind));
			return (label != null) ? label.imageType : string.Empty;
		}

		public static string GetPanelTicketIcon(DbManager.ElementPanel panel)
		{
			return GetPanelTicketIcon(GetSkillPanelTicketKind(panel));
		}

		/// <summary>
		/// The FontColorDict rows of the bronze, silver and gold colours; the crystal uses its
		/// stone colour row.
		/// </summary>
		public static int GetPanelTicketFontColorIndex(Constants.SkillPanelTicketKind kind)
		{
			switch (kind)
			{
				case Constants.SkillPanelTicketKind.Gold: return 20;
				case Constants.SkillPanelTicketKind.Silver: return 22;
				case Constants.SkillPanelTicketKind.Bronze: return 19;
			}
			return GuiManager.Instance.GetFontColorIndexElementKind(Constants.ColorStoneKind.Crystal);
		}

		public static Color GetPanelTicketFontColor(Constants.SkillPanelTicketKind kind)
		{
			Api.FontColorInfo info;
			return GuiManager.Instance.FontColorDict.TryGetValue(GetPanelTicketFontColorIndex(kind), out info) ? info.m_GradientTop : Color.white;
		}

		public static GuiText GetBuyLicenseStr()
		{
			return GetGuiText(Db.Api.GetLicenceReserve().ToString());
		}

		public static DbManager.InfomationItem GetInfomationItem(GuiMainMenu.TabKind kind)
		{
			switch (kind)
			{
				case GuiMainMenu.TabKind.Home: return Db.Api.GetInfoInfomationItem();
				case GuiMainMenu.TabKind.Shop: return Db.Api.GetShopInfomationItem();
				case GuiMainMenu.TabKind.Other: return Db.Api.GetETCInfomationItem();
			}
			return Db.Api.GetWorldInfomationItem();
		}

		//----------------------------------------------------------------------
		//party role

		/// <summary>
		/// A slot type is the role plus one.
		/// </summary>
		public static Ixrelin.Party.Api.PARTY_ROLE_TYPE GetSlotToRole(Ixrelin.Party.Api.PARTY_SLOT_TYPE slot)
		{
			int role = (int)slot - 1;
			if (role < 0 || (int)Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_MAX <= role) return Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_MAX;
			return (Ixrelin.Party.Api.PARTY_ROLE_TYPE)role;
		}

		public static string GetRoleLabel(Ixrelin.Party.Api.PARTY_ROLE_TYPE role)
		{
			return "$" + role.ToString().ToLower();
		}

		public static string GetRoleHelpLabel(Ixrelin.Party.Api.PARTY_ROLE_TYPE role)
		{
			return "$" + role.ToString().ToLower() + "_help";
		}

		/// <summary>
		/// The role icons; bIsSmall gives the small ones.
		/// </summary>
		public static string GetRoleIcon(Ixrelin.Party.Api.PARTY_ROLE_TYPE role, bool bIsSmall)
		{
			string name;
			switch (role)
			{
				case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER: name = "Rollicon_attacker"; break;
				case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER: name = "Rollicon_bleaker"; break;
				case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER: name = "Rollicon_defender"; break;
				case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR: name = "Rollicon_healer"; break;
				default: return string.Empty;
			}
			return bIsSmall ? name + "_s" : name;
		}

		/// <summary>
		/// The role of a slot: its name text id, its icon and its colour.
		/// </summary>
		public static void GetSlotInfo(Ixrelin.Party.Api.PARTY_SLOT_TYPE slot, out string strName, out string strSpriteName, out Color color, bool bIsSmall)
		{
			Ixrelin.Party.Api.PARTY_ROLE_TYPE role = GetSlotToRole(slot);
			strName = (role == Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_MAX) ? string.Empty : GetRoleLabel(role);
			strSpriteName = GetRoleIcon(role, bIsSmall);
			color = Color.white;
		}

		//----------------------------------------------------------------------
		//account

		/// <summary>
		/// The platform sign-in icon.
		/// </summary>
		public static string GetLogInIcon()
		{
			return IsIOS() ? "icon_login_gamecenter" : "icon_login_googleplay";
		}

		/// <summary>
		/// The signed-in social account's name; empty while signed out.
		/// </summary>
		public static string GetLoginInfoString()
		{
			return Ixrelin.Common.Api.IsSocialAuthenticated ? (Ixrelin.Common.Api.SocialAccountName ?? string.Empty) : string.Empty;
		}

		/// <summary>
		/// Shows the sign-in icon on the button and lets it be pressed only while signed out.
		/// </summary>
		public static void UpdateLoginButton(GameObject go)
		{
			if (go == null) return;
			SetSprite(GetComponent<UISprite>(go, "Sprite_LoginIcon", true), GetLogInIcon());
			SetButtonEnable(go, !Ixrelin.Common.Api.IsSocialAuthenticated);
		}
	}
}
