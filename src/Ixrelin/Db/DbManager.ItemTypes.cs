/*
 * Classifies mail and shop items by their sItem id (its first letters or an exact match), maps
 * them to a shop filter, and counts how many the player holds by reading DbManager.Instance's card
 * lists and counters. It also builds shop prompts and sheet records for those items.
 * AbilitySkillItem and AutoAbilityItem look up SkillSheet3 records by name and fill GuiText help
 * templates with resident integers or their own parameter. AutoAbilityItem.CheckLimit clamps
 * ability_param and sets limit, and GetHelp reads limit to append a limit note, so CheckLimit has
 * to run first for the note to show. ElementPanel turns its panel skill into an AutoAbilityItem or
 * into weapon and job records, BackupReward keeps a bitset of received cards, and the remaining
 * classes only hold data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Gui;

namespace Ixrelin.Db
{
    public partial class DbManager : IManager
    {
        public partial class MailItem
        {
            /// <summary>
            /// Picks one of three shop templates by item id and fills it: the stamina-slot pass
            /// gets its held count, 'j' items get only their display name, and everything else (an
            /// empty id included) gets its name and a count string built from the held count.
            /// </summary>
            public string getBuyFixShopText()
            {
                if (this.sItem == "iPleiadesPass")
                {
					return string.Format(Gui.Util.GetGuiText("$buy_item_012").GetText(), getItemCountFromMailItem());
                }
                else if (this.sItem.Length > 0 && this.sItem[0] == 'j')
                {
                    // Job items show only the name because the template takes a single argument.
                    string name = Gui.Util.GetPresentString(this);

					return string.Format(Gui.Util.GetGuiText("$buy_item_014").GetText(), name);
                }
                else
                {
                    string name		= Gui.Util.GetPresentString(this);
                    // The count comes from getItemCountFromMailItem, so it is the amount already
                    // held, not the amount being bought.
                    string count	= Gui.Util.GetPresentString(this, this.getItemCountFromMailItem());

					return string.Format(Gui.Util.GetGuiText("$buy_item_006").GetText(), name, count);
                }
            }

			public bool isOnceItem() {	return onceItem; }
			public bool isShowOnceText() {	return showOnceText; }
			public bool isTermItem() {	return termItem;	}				///<期限情報
			public int getReceivedItem()	{	return receivedItem; }	///<すでに受け取っていたもの

            /// <summary>
            /// Turns a panel ticket id into a zero-based index by stripping the prefix and
            /// subtracting one, so "iPanelTicket2" gives 1; any item that is not one of the three
            /// panel tickets gives -1.
            /// </summary>
            public int getPanelTicketIndex()
            {
                Api.ShopListType type = getShopFilterType();

                if (type == Api.ShopListType.ShopListType_PANEL_TICKET)
                    return int.Parse(sItem.Replace("iPanelTicket", string.Empty)) - 1;
                return - 1;
            }
            
			/// <summary>
			/// Only exact id matches map to a specific ticket or crystal type; every other id,
			/// cards and equipment included, falls to ShopListType_ALL.
			/// </summary>
			public Api.ShopListType getShopFilterType()
			{
				if (	this.sItem == "iPanelTicket1"
					||	this.sItem == "iPanelTicket2"
					||	this.sItem == "iPanelTicket3"	) {
					return Api.ShopListType.ShopListType_PANEL_TICKET;
				} else if (this.sItem == "iStaminaTicket") {
					return Api.ShopListType.ShopListType_STAMINA_TICKET;
				} else if (this.sItem == "iRaiseTicket") {
					return Api.ShopListType.ShopListType_RAISE_TICKET;
				} else if (this.sItem == "iGachaTicket") {
					return Api.ShopListType.ShopListType_GACHA_TICKET;
				} else if (this.sItem == "iRevivalTicket") {
					return Api.ShopListType.ShopListType_REVIVAL_TICKET;
				} else if (this.sItem == "iFairyTicket") {
					return Api.ShopListType.ShopListType_FAIRY_TICKET;
				} else if (this.sItem == "iCrystal") {
					return Api.ShopListType.ShopListType_CRYSTAL;
				} else {
					return Api.ShopListType.ShopListType_ALL;
				}
			}

			/// <summary>
			/// A filter type rejects an item only through the checks below; any type with no check,
			/// and any item passing all checks, returns true.
			/// </summary>
			public bool isShopFilterType(Api.ShopListType type)
			{
				Api.ShopListType	order		= getShopFilterType();

				// Each specific ticket filter keeps only items whose own type equals it; for
				// example "iCrystal" is refused under STAMINA_TICKET and accepted under CRYSTAL.
				if (type == Api.ShopListType.ShopListType_PANEL_TICKET && order != Api.ShopListType.ShopListType_PANEL_TICKET)	{ return (false); }
				if (type == Api.ShopListType.ShopListType_STAMINA_TICKET && order != Api.ShopListType.ShopListType_STAMINA_TICKET)	{ return (false); }
				if (type == Api.ShopListType.ShopListType_RAISE_TICKET && order != Api.ShopListType.ShopListType_RAISE_TICKET)		{ return (false); }
				if (type == Api.ShopListType.ShopListType_GACHA_TICKET && order != Api.ShopListType.ShopListType_GACHA_TICKET)		{ return (false); }
				if (type == Api.ShopListType.ShopListType_REVIVAL_TICKET && order != Api.ShopListType.ShopListType_REVIVAL_TICKET)	{ return (false); }
				if (type == Api.ShopListType.ShopListType_FAIRY_TICKET && order != Api.ShopListType.ShopListType_FAIRY_TICKET)		{ return (false); }
				if (type == Api.ShopListType.ShopListType_CRYSTAL && order != Api.ShopListType.ShopListType_CRYSTAL)				{ return (false); }
				// The skill sheet's paid skips list what its ticket mode opens panels with: the panel
				// tickets and the crystal (SkillPanelTicketKind).
				if ((type == Api.ShopListType.SheetSkip || type == Api.ShopListType.SheetFinishSkip) && order != Api.ShopListType.ShopListType_PANEL_TICKET && order != Api.ShopListType.ShopListType_CRYSTAL)	{ return (false); }

				// The gil filter drops items whose itemPriceType is 0; other price types pass.
				if (type == Api.ShopListType.ShopListType_GILL && this.itemPriceType == 0)											{ return (false); }

				// The ALL filter keeps only cards not priced with type 1, so "iCrystal" fails here
				// on isCard even though its own type is CRYSTAL.
				if (type == Api.ShopListType.ShopListType_ALL)
				{
					if (this.itemPriceType == 1)	{ return (false); }
					if (isCard() == false)			{ return (false); }
				}

				// MAGIC_ITEM is the complement of ALL on cards: same price-type rule, but cards
				// are refused.
				if (type == Api.ShopListType.ShopListType_MAGIC_ITEM)
				{
					if (this.itemPriceType == 1)	{ return (false); }
					if (isCard() == true)			{ return (false); }
				}

				return (true);
			}

            /// <summary>
            /// True for any card (id starting with 'c') and for six named tickets; stamina, raise,
            /// crystal and the other ids are not counted.
            /// </summary>
            public bool isPaper()
            {
                if (sItem.Length > 0)
                {
                    char c = sItem[0];
                    if (c == 'c')
                        return true;
                    else if (sItem == "iGachaTicket")
                        return true;
                    else if (sItem == "iRevivalTicket")
                        return true;
                    else if (sItem == "iFairyTicket")
                        return true;
                    else if (sItem == "iFriendTicket")
                        return true;
                    else if (sItem == "iPanelTicket1")
                        return true;
                    else if (sItem == "iPanelTicket2")
                        return true;
                    else if (sItem == "iPanelTicket3")
                        return true;
                }
                // An empty id also lands here and reads as false.
                return false;
            }
            /// <summary>
            /// Returns the player's current holding of this item, read from DbManager.Instance:
            /// copies counted by name for cards, 0 or 1 for stamps, and a counter or table slot
            /// chosen by exact id for the rest. Anything unmatched gives 0.
            /// </summary>
            public int getItemCountFromMailItem()
            {
                // Cards are counted one per entry whose card_name equals the id, across both the
                // main list and the warehouse list, so three copies split 2 and 1 give 3.
                if (isCard())
                {
                    int count = 0;
                    for(int i=0; i<DbManager.Instance._cardList.Count; i++)
                    {
						if (DbManager.Instance._cardList[i].card_name == this.sItem) { count++; }
                    }

                    for(int i=0; i < DbManager.Instance._wareHouseCardList.Count; i++)
                    {
						if (DbManager.Instance._wareHouseCardList[i].card_name == this.sItem) { count++; }
                    }
                    return count;
                }
                if (isStamp())
                {
					// A stamp is either owned or not, so the count is never above 1.
					return (Party.Api.hasStamp(this.sItem) == true) ? 1 : 0;
                }
				if (sItem == "iCrystal")
					return (int)DbManager.Instance._colorStone;
				if (sItem == "iGachaTicket")
					return (int)DbManager.Instance._ticket[0];
				// The stamina ticket and the pass share _ticket[1], so both report the same
				// number.
				if (sItem == "iStaminaTicket" || sItem == "iPleiadesPass")
					return (int)DbManager.Instance._ticket[1];
				if (sItem == "iRaiseTicket")
					return (int)DbManager.Instance._ticket[2];
				if (sItem == "iFriendTicket")
					return (int)DbManager.Instance._ticket[4];
				if (sItem == "iRevivalTicket")
					return (int)DbManager.Instance._ticket[3];
				if (sItem == "iFairyTicket")
					return (int)DbManager.Instance._ticket[5];
				if (sItem == "iBanishTicket")
					return (int)DbManager.Instance._ticket[6];
				// The three panel tickets must stay above the "iPa" test below, since their ids
				// also begin with those letters and would otherwise be parsed as party items.
				if (sItem == "iPanelTicket1")
					return (int)DbManager.Instance._ticket[8];
				if (sItem == "iPanelTicket2")
					return (int)DbManager.Instance._ticket[9];
				if (sItem == "iPanelTicket3")
					return (int)DbManager.Instance._ticket[10];

                if (sItem == "iBonusKey")
                    return (int)DbManager.Instance.bonusRegionKey;

                if (sItem == "iGil")
					return (int)DbManager.Instance._gill;
                if (sItem == "iSeed1")
					return (int)DbManager.Instance._colorStones[0];
                if (sItem == "iSeed2")
					return (int)DbManager.Instance._colorStones[1];
                if (sItem == "iSeed3")
					return (int)DbManager.Instance._colorStones[2];
                if (sItem == "iSeed4")
					return (int)DbManager.Instance._colorStones[3];
                if (sItem == "iSeed5")
					return (int)DbManager.Instance._colorStones[4];
                if (sItem == "iSeed6")
					return (int)DbManager.Instance._colorStones[5];

				// Ids beginning "iPa" that matched nothing above are party items; the four
				// characters at positions 6 to 9 hold the index, so an id whose characters 6 to 9
				// are "0012" reads partyItem[12].
				if (sItem[0] == 'i' && sItem[1] == 'P' && sItem[2] == 'a') {
					int prt;
					// If TryParse fails, prt is left at 0 and partyItem[0] is read.
					int.TryParse(sItem.Substring(6, 4), out prt);
					return DbManager.Instance.partyItem[prt];
				}
				return 0;
            }

            /// <summary>
            /// Cards are recognised only by a leading 'c'.
            /// </summary>
            public bool isCard()
            {
                if (sItem.Length > 0)
                {
                    char c = sItem[0];
                    if (c == 'c')
                        return true;
                }
                return false;
            }

            /// <summary>
            /// A stamp id starts with "st"; the length check keeps ids shorter than two characters
            /// from being indexed.
            /// </summary>
            public bool isStamp()
            {
                if (sItem.Length > 1 && sItem[0] == 's' && sItem[1] == 't')
                    return true;
                return false;
            }

            /// <summary>
            /// Ids starting with 'e', 'w' or 'j' count as equipment, so job items pass both this
            /// and isJob, and isPresent treats them as presents.
            /// </summary>
            public bool isEquipment()
            {
                if (sItem.Length > 0)
                {
                    char c = sItem[0];
                    if (c == 'e')
                        return true;
                    else if (c == 'w')
                        return true;
                    else if (c == 'j')
                        return true;
                }
                return false;
            }
            public bool isJob()
            {
                if (sItem.Length > 0 && sItem[0] == 'j')
                    return true;
                return false;
            }
            public bool isPresent()
            {
                return isCard() || isEquipment() || isStamp();
            }

            /// <summary>
            /// Gives the card's class label, or an empty string for non-cards or card ids missing
            /// from ItemSheet12.
            /// </summary>
            public string getCardCalssString()
            {
                if (this.isCard() == true)
                {
					DataSheet.ItemSheet12.ItemRecord elemCard = this.getCard();
                    if (elemCard != null)
                    {
                        return DbManager.MailItem.getCardClassString(elemCard);
                    }
                }
                return string.Empty;
            }

			public static string getCardClassString(DataSheet.ItemSheet12.ItemRecord elemCard)
			{
				// Builds a star, the number from the card's sbyte6 field and a trailing "+" when
				// sbyte23 is non-zero: values 5 and 1 give "★5+", and 5 and 0 give "★5".
				return ("★" + elemCard.GetValueSbyte6().ToString() + ((elemCard.GetValueSbyte23() == 0) ? string.Empty : "+"));
			}

            public DataSheet.ItemSheet12.ItemRecord getCard()
            {
                return DataSheet.ItemSheet12.Find(this.sItem);
            }
            public DataSheet.RecordSheetTwo2.SheetRecordTwo getStamp()
            {
                return DataSheet.RecordSheetTwo2.Find(this.sItem);
            }
            /// <summary>
            /// Tries RecordSheet9 first and converts a hit into a HashedRecord, so an id present in
            /// both sheets always resolves to the RecordSheet9 data.
            /// </summary>
            public DataSheet.HashedSheet.HashedRecord getEquipment()
            {
				// The conversion sets Name from the description, Title from the sound name and
				// Icon from the record name, with an empty Note and Category 0; GetJobInfo uses
				// the same mapping.
				var elem = DataSheet.RecordSheet9.Find(this.sItem);
				if (elem != null) {
					var data	= new DataSheet.HashedSheet.HashedRecord();
					data.SetKey(elem.GetId());
					data.Name		= elem.GetDescription();
					data.Title		= elem.GetSoundName();
					data.Note		= string.Empty;
					data.Icon		= elem.GetName();
					data.Category	= 0;
					return (data);
				}
				// When RecordSheet9 has no entry, the result comes straight from HashedSheet and
				// may be null.
				return DataSheet.HashedSheet.Find(this.sItem);
            }
        }

		public class LogInItem
		{
			public MailItem				present;					///<プレゼント
			public int					reserve;
			public bool					received;					///<受け取り済みフラグ
		}
		public class StoryItem
        {
            public string				sBillBoard;
            public string				sTitle;
            public List<string>			lables = new List<string>();
        };

        public class StoryListItem
        {
            public int					priority;
            public string				sTitle;
            public List<StoryItem>		items = new List<StoryItem>();
        };

        public class HelpItem
        {
            public string				sBillBoard;
            public string				sTitle;
            public List<string>			lables = new List<string>();
        }

        public class HelpListItem
        {
            public int					priority;
            public string				sTitle;
            public List<HelpItem>		items = new List<HelpItem>();
        }

        public class WebItem
        {
			public string				id;
            public string				sTitle;
            public string				sSubTitle;
            public string				sDescriptionTitle;
            public string				sImageName;
            public string				sURL;
            public string				sScheme;
            public int					priority;
        }

        public class WebListItem
        {
            public string				sImageId		= "Id_01100";
            public List<WebItem>		items			= new List<WebItem>();
        }

        public class InGameItem
        {
            public string				productId;
            public int					price;
            public int					fairy_stone;
            public int					fairy_stone_free;
        }

        public class SkillPackage
        {
            public string				skillName;
            public List<string>			skill_label = new List<string>();
            public List<int>			skill_point = new List<int>();
            public bool					enable;
        }
        /// <summary>
        /// skill_index is stored with an offset of 5000, which GetHelp subtracts to pick the
        /// parameter for the help text.
        /// </summary>
        public class AbilitySkillItem
        {
            public int					skill_index;
            public AbilitySkillType		skill_type;
            public string				skill_name;
            public string				image_name;
            public int					wake_level;
            public bool					enable_wake;
            
            public DataSheet.SkillSheet3.SkillRecord GetAbilitySkill()
            {
				return DataSheet.SkillSheet3.Find(skill_name);
            }
            /// <summary>
            /// A name missing from SkillSheet3 returns the raw skill_name followed by "
            /// not_find", so the gap shows on screen and nothing throws.
            /// </summary>
            public string GetName()
            {
				var as_ = GetAbilitySkill();

				if (as_ == null) {
					return (this.skill_name + "    not_find");
				}
				return (as_.GetText01());
            }

			///解説文
			public string GetHelp()
			{
				var as_ = GetAbilitySkill();

				if (as_ == null) {
					return (this.skill_name + "    not_find");
				}
				string	tmp = as_.GetText01();
				// The help template is the skill's text id with "h" appended, resolved through
				// GuiText; its placeholders are filled below.
				tmp = new Gui.GuiText(tmp + "h").GetDisplayText();
	
				// Example: skill_index 5052 gives tmpi 52, which reads resident "abilitySkill3"
				// with a default of 15 and formats that into {0}.
				int		tmpi = this.skill_index - 5000;
                if (tmpi == 2)		// 自分のパーティが先制を受け取る確率
				{
					// Each named case passes the resident integer, or the default given here if
					// the resident value is absent, as the only argument.
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill0", 15));
				}
				else if (tmpi == 3)	// 敵の行動を確認できる確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill1", 50));
				}
				else if (tmpi == 4)	// 行動前に逃げる確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill2", 50));
				}
				else if (tmpi == 52)	// 道中宝箱魔石発見確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill3", 15));
				}
				else if (tmpi == 53)	// 宝箱の中にお宝が入っている確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill4", 30));
				}
				else if (tmpi == 102)	// クリティカル発動確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill7", 25));
				}
				else if (tmpi == 103)	// 追撃発動確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill8", 20));
				}
				else if (tmpi == 104)	// 2回攻撃発動確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill9", 15));
				}
				else if (tmpi == 202)	// 稼動パーティメンバー数
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill10", 1));
				}
				else if (tmpi == 302)	// 経験を得る確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill12", 3));
				}
				else if (tmpi >= 352 && tmpi <= 357)	// どちらかの技が当たったら2回目の攻撃を行う確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill13", 3));
				}
				else if (tmpi >= 358 && tmpi <= 363)	// 1回目の攻撃で与えたダメージに応じて回復
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill15", 3));
				}
				else if (tmpi == 401)	// 宝箱の中にレアな袋が入っている確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill14", 10));
				}
				else if (tmpi == 152)	// 攻撃を受けたPC周辺に敵がいないときに戦闘ラウンドを開始する確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill16", 5));
				}
				else if (tmpi == 253)	// 戦闘不能から自動復活する確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill17", 20));
				}
				else if (tmpi == 252)	// スキルブースト発動確率
				{
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill11", 1));
				}
				else if (tmpi == 54)	// 店検知、店員検知確率
				{
					// This case alone fills two placeholders, from two separate resident keys.
					tmp = string.Format(tmp, DataSheet.Api.GetResidentInteger("abilitySkill5", 30), DataSheet.Api.GetResidentInteger("abilitySkill6", 20));
				}
				else 
				{
					// The fallback looks up up to four parameters per skill. All four use the
					// offset index (skill_index - 5000).
					// The arguments passed to Format are p0 alone, p0–p1, p0–p2 or all four,
					// taking the longest run in which every value is at least 0. A -1 means the
					// resident value is absent.
					int		p0 = DataSheet.Api.GetResidentInteger("abilitySkill5" + tmpi.ToString("D3") + "_0", -1);
					// With tmpi 7 the keys read "abilitySkill5007_0" up to "_3"; "D3" pads to at
					// least three digits, so tmpi 123 gives "abilitySkill5123_0".
					int		p1 = DataSheet.Api.GetResidentInteger("abilitySkill5" + tmpi.ToString("D3") + "_1", -1);
					int		p2 = DataSheet.Api.GetResidentInteger("abilitySkill5" + tmpi.ToString("D3") + "_2", -1);
					int		p3 = DataSheet.Api.GetResidentInteger("abilitySkill5" + tmpi.ToString("D3") + "_3", -1);

					if (p0 >= 0 && p1 >= 0 && p2 >= 0 && p3 >= 0) {
						tmp = string.Format(tmp, p0, p1, p2, p3);
					} else if (p0 >= 0 && p1 >= 0 && p2 >= 0) {
						tmp = string.Format(tmp, p0, p1, p2);
					} else if (p0 >= 0 && p1 >= 0) {
						tmp = string.Format(tmp, p0, p1);
					} else {
						// Reached when p0 or p1 is missing, even if p2 or p3 exist; the key
						// without a suffix is then tried, and if that is also absent the template
						// is returned unformatted.
						p0	= DataSheet.Api.GetResidentInteger("abilitySkill5" + tmpi.ToString("D3"), -1);
						if (p0 >= 0) {
							tmp = string.Format(tmp, p0);
						}
					}
				}

				return (tmp);
			}
        };
        /// <summary>
        /// Holds one auto ability as its SkillSheet3 name, its numeric index and one parameter,
        /// plus flags set by the Setup methods and by CheckLimit.
        /// </summary>
        public class AutoAbilityItem
        {
            // 現状、オートアビリティはパラメータは一つしか持っていいはず
            public string				ability_name	= string.Empty;
            public int					ability_index;
            public int					ability_param;
            public bool					awake = false;
            public bool					limit = false;
            public bool					ignore_subdeck = false;

			///パラメータ取り出し
            public DataSheet.SkillSheet3.SkillRecord GetAutoAbility()
            {
				return DataSheet.SkillSheet3.Find(this.ability_name);
            }

            /// <summary>
            /// Each Setup method can only switch ignore_subdeck on; nothing here switches it back
            /// off, so calling several of them gives the union of their conditions.
            /// </summary>
            public void SetupDeck()
            {
				var		aa = this.GetAutoAbility();
                if (aa != null && aa.GetFlag04() == 7)
                    this.ignore_subdeck = true;
            }

            /// <summary>
            /// For a sub deck either a non-zero flag 02 or a flag 04 of 7 is enough; the main deck
            /// in SetupDeck checks only flag 04.
            /// </summary>
            public void SetupSubDeck()
            {
				var		aa = this.GetAutoAbility();
                if (aa != null && aa.GetFlag02() != 0)
                    this.ignore_subdeck = true;
				if (aa != null && aa.GetFlag04() == 7)
					this.ignore_subdeck = true;
            }

            /// <summary>
            /// The party deck looks only at flag 03.
            /// </summary>
            public void SetupPartyDeck()
            {
                DataSheet.SkillSheet3.SkillRecord aa = GetAutoAbility();
                if (aa != null && aa.GetFlag03() != 0)
                    ignore_subdeck = true;
            }

			///<制限を超えたかやね
            public void CheckLimit()
            {
                // Clamps ability_param to a per-index cap and sets limit when the cap is reached;
                // for example index 551 with param 85 becomes 70 with limit true, and param 60 is
                // left alone.
                if (ability_index >= 550 && ability_index <= 553)
                {
                    int limit_param = 70;
                    if (ability_param >= limit_param)
                    {
                        ability_param = limit_param;
                        limit = true;
                    }
                }
                // This range is capped at JOB_CARD_INFO_MAX but, unlike the other ranges, never
                // sets limit, so its help text gets no limit note.
                if (ability_index >= 350 && ability_index <= 365)
                {
                    int limit_param = JOB_CARD_INFO_MAX;
                    if (ability_param >= limit_param)
                    {
                        ability_param = limit_param;
                    }
                }
                if (ability_index >= 250 && ability_index <= 255)
                {
                    int limit_param = 70;
                    if (ability_param >= limit_param)
                    {
                        ability_param = limit_param;
                        limit = true;
                    }
                }

				// limit is only ever set to true here, so once set it stays set for the life of
				// the item.
				switch (ability_index) {
				case 307:
					int limit_param = STORY_FLAG_MAX;
					if (ability_param >= limit_param) {
						ability_param = limit_param;
						limit = true;
					}
					break;
				case 410:
					// Index 410 is a floor, not a cap: values at or below 2, or at or below -2
					// when job change is off, are raised or held to that bound and flagged; for
					// example -5 becomes -2 when job change is off.
					if (Api.IsEnableJobChange() == true) {
						int l_limit_param = 2;
						if (ability_param <= l_limit_param) {
							ability_param = l_limit_param;
							limit = true;
						}
					} else {
						int l_limit_param = -2;
						if (ability_param <= l_limit_param) {
							ability_param = l_limit_param;
							limit = true;
						}
					}
					break;
				// Index 210 is capped at 6, so 9 becomes 6 with limit set.
				case 210:
					if (ability_param >= 6) {
						ability_param = 6;
						limit = true;
					}
					break;
				}
			}

			///解説メッセージ取り出し処理
            public string GetHelp()
            {
                // Chooses a template by ability_index, then fills {0} and {1} depending on which
                // of them the template contains, and appends the limit note when limit is set.
                // Some index cases return early with their own finished text.
                string result = string.Empty;
                DataSheet.SkillSheet3.SkillRecord aa = GetAutoAbility();
                string help = aa.GetText01();
                bool bIsMinus = false;

				// Indices 20 to 25 and 313 use the "h1" template instead of "h".
				if (ability_index >= 20 && ability_index <= 25) {
					help = new GuiText(help + "h1").GetDisplayText();
				} else if (ability_index == 313) {
					help = new GuiText(help + "h1").GetDisplayText();
				} else if (ability_index >= 300 && ability_index <= 306) {
					// Picks a band text by scanning the drop probabilities from the highest index
					// down and taking the first one the parameter reaches; if the values were {0,
					// 30, 60}, param 45 fails 60, matches 30 and returns the "_1h" text.
					var probs	= Api.GetElementDropProbs();
					// If no band matches, help keeps the unsuffixed skill text and continues to
					// the placeholder handling below.
					for (int i = probs.Length - 1; i >= 0; i--) {
						if (ability_param >= probs[i]) {
							help = new GuiText(aa.GetText01() + "_" + i.ToString() + "h").GetDisplayText();
							return (help);
						}
					}
                }
                else if (ability_index == 410)
                {
                    // A negative parameter uses the "h2" template and shows its magnitude through
                    // the "$abi_win_011" format argument, so -3 is shown as 3; this branch adds
                    // its own limit note and returns.
                    if (ability_param < 0)
                    {
                        help = new GuiText(help + "h2").GetDisplayText();
                        result = string.Format(help, new GuiFormatArg("$abi_win_011", -ability_param));
                        if(limit)
                        	result += new GuiText("$cs_limit").GetDisplayText();
                        return result;
                    }
                    else
                    {
						// A parameter of 0 or above falls through with bIsMinus set, so the
						// placeholder step below wraps it in the same "$abi_win_011" argument.
						help	= new GuiText(help + "h").GetDisplayText();
						bIsMinus = true;
                    }
                }
				else if (ability_index == 208)		// 魔石入手率
				{
					// With thresholds 10 and 20, a parameter of 5 gives "_0h", 15 gives "_1h" and
					// 20 or more gives "_2h"; the comparisons are strict, so a value equal to a
					// threshold moves to the next band.
					int		prob1	= DataSheet.Api.GetResidentInteger("magicStoneDropProb1", -1);
					int		prob2	= DataSheet.Api.GetResidentInteger("magicStoneDropProb2", -1);

					// When the first resident value is absent, the unsuffixed skill text goes on
					// to the placeholder handling; the crystal case below behaves the same way.
					if (prob1 >= 0) {
						if (prob1 > ability_param)	{ return (new GuiText("$cs1208_0h").GetDisplayText()); }
						if (prob2 > ability_param)	{ return (new GuiText("$cs1208_1h").GetDisplayText()); }
						return (new GuiText("$cs1208_2h").GetDisplayText());
					}
				}
				else if (ability_index == 211)		// クリスタル入手率
				{
					int		prob1	= DataSheet.Api.GetResidentInteger("crystalDropProb1", -1);
					int		prob2	= DataSheet.Api.GetResidentInteger("crystalDropProb2", -1);

					if (prob1 >= 0) {
						if (prob1 > ability_param)	{ return (new GuiText("$cs1211_0h").GetDisplayText()); }
						if (prob2 > ability_param)	{ return (new GuiText("$cs1211_1h").GetDisplayText()); }
						return (new GuiText("$cs1211_2h").GetDisplayText());
					}
				}
				else {
					help = new GuiText(help + "h").GetDisplayText();
                }

                // The number of arguments follows the placeholders found: none, {0} alone, or both
                // {0} and {1}. A template with {1} but no {0} matches none of the three branches
                // and leaves result empty.
                int tmp1 = help.IndexOf("{0}");
                int tmp2 = help.IndexOf("{1}");
                if (tmp1 == -1 && tmp2 == -1)
                    result = help;
                if (tmp1 != -1 && tmp2 == -1)
                {
                    if(bIsMinus)
                        result = string.Format(help, new GuiFormatArg("$abi_win_011", ability_param));
                    else
                        result = string.Format(help, ability_param);
                }
                // When {1} is present it is always filled with 0.
                if (tmp1 != -1 && tmp2 != -1)
                {
                    if(bIsMinus)
                        result = string.Format(help, new GuiFormatArg("$abi_win_011", ability_param), 0);
                    else
                        result = string.Format(help, ability_param, 0);
                }

				// This note depends on CheckLimit having run first.
				if (limit) {
					result += new GuiText("$cs_limit").GetDisplayText();
				}

                return result;
            }
        }
        public class JobCardParameter
        {
            public bool					_enable = false;
            public string				_weapon = string.Empty;
            public string				_job = string.Empty;
            public uint					_hp;
            public uint					_power;
            public uint					_pierce;
            public uint					_link;
            public uint					_critical;
            public uint					_speed;
            public uint					_guard;
            public uint					_add_level;
            public ulong				_hash;
            public List<string>			jobList = new List<string>();
            public List<int>			jobListIndex = new List<int>();
            public List<int>			jobLocalIndex = new List<int>();

            public List<string>			weaponList = new List<string>();
            public List<int>			weaponListIndex = new List<int>();

            public List<string>			fairyList = new List<string>();
            public List<int>			fairyListIndex = new List<int>();

            public Dictionary<int, AutoAbilityItem> autoAbility = new Dictionary<int, AutoAbilityItem>();

            /// <summary>
            /// Combines the seven stats as (hp + power) * (pierce + link) * (critical + speed *
            /// guard), with speed * guard taken before the addition; hp 10, power 5, pierce 2, link
            /// 3, critical 1, speed 2 and guard 4 give 15 * 5 * 9 = 675.
            /// </summary>
            public ulong getHash()
            {
                // The arithmetic runs on uint, so a product past the uint range wraps before it is
                // widened to the ulong return.
                return (_hp + _power) * (_pierce + _link) * (_critical + _speed * _guard);
            }
        };

        public class BackupReward
        {
            /// <summary>
            /// A bitset of received cards, 128 words of 32 bits each, read and written only through
            /// the two methods below.
            /// </summary>
            public uint[]				_cardTable			= new uint[128];
            public int					level;
            public int					gil;
            public int					magicStone;
            public int					exp;
            public int					staminaMax;
            public int					cardDeckMax;
            public int					hp;
            public int					power;
            public int					pierce;
            public int					critical;
            public int					speed;
            public int					guard;
            public int					link;
            public int[]				stones;
            public int					crystal;
            public uint					lightExp;
            public uint					darkExp;
            public uint					darkMatterExp;
            public uint					fairyTicketCount;
            public CardInfo[]			currentDeckCards;
            public float[]				expScale;
            public TemporarySaveData	temporarySaveData;
            public string[]				bossAreaBattleDisplayNames;
            public int[]				currentDeckSupportCardLocalIndexs;
			public CardInfo[]			cardInfo;
            public RankingData			weeklyRanking;
			public RankingData			weeklyRankingFacebook;
            public RankingData			eventRanking;
            public RankingData			eventRankingFacebook;

            /// <summary>
            /// Card indexes are 1-based: index 1 maps to word 0, bit 0, and index
            /// CHALLENGE_REGION_CLEAR_GADGET_MAX + 1 maps to word 1, bit 0.
            /// </summary>
            public bool get_receive_card(int cardIndex)
            {	
				// Index 0 or less gives a negative word or bit, and an index past the table gives
				// a word beyond 127, so callers must pass indexes in range.
				int col = (cardIndex - 1) / CHALLENGE_REGION_CLEAR_GADGET_MAX;
				int bit = (cardIndex - 1) % CHALLENGE_REGION_CLEAR_GADGET_MAX;
                return (_cardTable[col] & (1 << bit)) != 0 ? true : false;
            }
            /// <summary>
            /// Only sets bits; nothing in this class clears a received mark.
            /// </summary>
            public void set_receive_card(int cardIndex)
            {
				int col = (cardIndex - 1) / CHALLENGE_REGION_CLEAR_GADGET_MAX;
				int bit = (cardIndex - 1) % CHALLENGE_REGION_CLEAR_GADGET_MAX;
                _cardTable[col] |= (uint)(1 << bit);
            }
        };
        public partial class ElementPanel
        {
            public bool					enable;						///<空き
            public bool					last;						///<最後のパネル
            public int					panelIndex;					///<パネルIndex
            public int					sheetIndex;
            public JobCardInfo			jobCard;
            public string				panelType;					///<種類

            public int					panelValue;					///<増減する値
            public string				conditionType01;			///<取得条件1
            public int					conditionValue01;
            public string				conditionType02;			///<取得条件2
            public int					conditionValue02;
            public string				conditionType03;			///<取得条件3
            public int					conditionValue03;
            public char					needPanelTicket1;			///<利用条件1
            public char					needPanelTicket2;			///<利用条件2
            public char					needPanelTicket3;			///<利用条件3
            public int					regionFlag;					///<リージョンフラグ

            /// <summary>
            /// When the panel's skill is missing from the sheet, the result is a default item with
            /// an empty name, index 0 and param 0, never null.
            /// </summary>
            public AutoAbilityItem GetAbilitySkillItem()
            {
                AutoAbilityItem result = new AutoAbilityItem();
                DataSheet.SkillSheet3.SkillRecord skill = this.getPanelSkill();
                if (skill != null)
                {
                    // Drops the first two characters of panelType and parses the rest as the
                    // index, so a panelType of "xx305" gives 305; if non-digits remain, int.Parse
                    // throws.
                    result.ability_index = int.Parse(this.panelType.Remove(0, 2));	//結果的にdigitしかわたさないのでトリム
                    result.ability_name = this.panelType;
                    result.ability_param = this.panelValue;
                }
                return result;
            }
            /// <summary>
            /// The weapon key is the panel skill's third text field; a missing skill record makes
            /// the call throw, and a missing weapon returns whatever HashedSheet.Find gives.
            /// </summary>
            public DataSheet.HashedSheet.HashedRecord GetWeaponInfo()
            {
                DataSheet.SkillSheet3.SkillRecord skill = this.getPanelSkill();
                return DataSheet.HashedSheet.Find(skill.GetText03());
            }

            /// <summary>
            /// Looks up the weapon one step below the panel's weapon: a six-character name has no
            /// lower step and gives null, and a seventh letter of a, b or c picks the key to look
            /// up instead.
            /// </summary>
            public DataSheet.HashedSheet.HashedRecord GetPrevWeaponInfo()
            {
                DataSheet.SkillSheet3.SkillRecord skill = this.getPanelSkill();
                string name = skill.GetText03();
                // Names of any other length, or with a different seventh letter, also give null.
                if (name.Length == 6)
                    return null;
                if (name.Length == 7)
                {
                    if (name[6] == 'a')
                        return DataSheet.HashedSheet.Find(name.Remove(6,1));
                    if (name[6] == 'b')
                        return DataSheet.HashedSheet.Find(name.Replace('b', 'a'));
                    if (name[6] == 'c')
                        return DataSheet.HashedSheet.Find(name.Replace('c', 'b'));
                }
                return null;
            }
            /// <summary>
            /// Always returns a record: the RecordSheet9 entry for the skill's third text field,
            /// converted with the same field mapping as getEquipment.
            /// </summary>
            public DataSheet.HashedSheet.HashedRecord GetJobInfo()
            {
                DataSheet.HashedSheet.HashedRecord d = new DataSheet.HashedSheet.HashedRecord();
                DataSheet.SkillSheet3.SkillRecord skill = this.getPanelSkill();
                DataSheet.RecordSheet9.Record elem = DataSheet.RecordSheet9.Find(skill.GetText03());
                if (elem != null)
                {
					d.SetKey(elem.GetId());
                    d.Name = elem.GetDescription();
                    d.Title = elem.GetSoundName();
                    d.Icon = elem.GetName();
                    d.Category = 0;
                    return d;
                }
                // With no RecordSheet9 entry, a fixed record keyed "dummy" is returned, so callers
                // can read Name, Title and Icon without a null check.
                d.SetKey("dummy");
                d.Name = "dummy";
                d.Title = "$cs1998";
                d.Icon = "Id_09999";
                d.Category = 0;
                return d;
            }
        }
    }
}
