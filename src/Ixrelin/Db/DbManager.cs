/*
 * Builds the lists that menus show, such as shop offers, mail, story, help, web links and purchase
 * items, by reading static data sheets and filtering them against saved state on the manager
 * (_shopMask, the parallel _mail arrays, _storyFlag, _lastDay). Most builders keep their result
 * sorted by a priority or index through the same insertion step, which places a new entry before
 * the first one with a strictly larger key, so equal keys stay in arrival order. The user id is
 * turned into a 16-character invitation code through a reversible 48-bit mix. Static helpers reset
 * job-card parameter slots and add up auto-ability bonuses keyed by ability code.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using System;
using System.Text;
using Ixrelin;
using Ixrelin.DataSheet;

using Ixrelin.App;
namespace Ixrelin.Db
{
	public partial class DbManager : IManager
	{
		/// <summary>
		/// Returns rotating shop offers (records whose first value is nonzero) followed, in one
		/// merged index order, by permanent offers (first value zero). Each offer needs its label's
		/// term string to be "on".
		/// </summary>
		public System.Collections.Generic.List<DbManager.MailItem> GetShopListItem(Api.ShopListType type)
		{
			bool isTesting = Api.IsTestingMode();

			List<Ixrelin.DataSheet.ShopSheet.ShopRecord> shops = new List<Ixrelin.DataSheet.ShopSheet.ShopRecord>();
			foreach (var record in Ixrelin.DataSheet.ShopSheet.GetRecords()) {
				if (record.GetFirstValue() == 0) continue;
				// Testing mode drops every rotating offer, so only the allowed permanent keys
				// further down can appear.
				if (isTesting) continue;
				if(Ixrelin.App.Api.GetTermString(record.GetLabel(), null) != "on")continue;
				bool del = false;
				for (int i = 0; i < shops.Count; i++) {
					if (record.GetThirdValue() < shops[i].GetThirdValue()) {
						shops.Insert(i, record);
						del = true;
						break;
					}
				}
				if (!del) {
					shops.Add(record);
				}
			}

			// The shuffle uses rand() after start_rand is set from _lastDay, so the chosen offers
			// depend on that value rather than on the time of the call.
			start_rand = (uint)Instance._lastDay;
			for (int i = 0; i < shops.Count; i++)
			{
				uint r = rand() % (uint)shops.Count;
				Ixrelin.DataSheet.ShopSheet.ShopRecord temp;
				temp = shops[(int)r];
				shops[(int)r] = shops[i];
				shops[i] = temp;
			}
			List<DbManager.MailItem> ret = new List<DbManager.MailItem>();
			for (int i = 0; i < shops.Count; i++) {
				// Only the first three shuffled slots are used. The filter is applied later, so a
				// slot rejected by type is not replaced by a fourth record.
				if (i == 3) break;

				Ixrelin.DataSheet.ShopSheet.ShopRecord item = shops[i];
				DbManager.MailItem d = new DbManager.MailItem();
				d.sTitle = item.GetKey();
				d.sItem = item.GetFirstText();
				d.sItemOverrideName = item.GetThirdText();
				d.sSentence = item.GetFourthText();
				d.itemCount = item.GetFifthValue();
				d.itemPrice = item.GetSixthValue();
				d.itemPriceType = item.GetSeventhValue();
				d.index = (uint)item.GetFourthValue();
				d.onceItem = true;
				d.showOnceText = true;
				d.receivedItem = item.GetSecondValue();
				// Slot i owns bits i*5 to i*5+4 of _shopMask, and each set bit uses up one
				// purchase. Example: a stock of 3 in slot 1 with bits 5 and 7 set leaves 1.
				if ((Instance._shopMask & (1 << (i * 5 + 0))) != 0) d.receivedItem--;
				if ((Instance._shopMask & (1 << (i * 5 + 1))) != 0) d.receivedItem--;
				if ((Instance._shopMask & (1 << (i * 5 + 2))) != 0) d.receivedItem--;
				if ((Instance._shopMask & (1 << (i * 5 + 3))) != 0) d.receivedItem--;
				if ((Instance._shopMask & (1 << (i * 5 + 4))) != 0) d.receivedItem--;
				// A sold-out offer is clamped to 0 and its index is raised by 1000, which pushes
				// it behind unsold offers in the sort below.
				if (d.receivedItem <= 0) {
					d.receivedItem = 0;
					d.index += 1000;
				}
				if (!d.isShopFilterType(type))continue;
				bool b = false;
				for (int j = 0; j < ret.Count; j++) {
					if (d.index < ret[j].index) {
						ret.Insert(j, d);
						b = true;
						break;
					}
				}
				if (!b) {
					ret.Add(d);
				}
			}
			foreach (Ixrelin.DataSheet.ShopSheet.ShopRecord item in Ixrelin.DataSheet.ShopSheet.GetRecords()) {
				if (item.GetFirstValue() != 0) continue;
				if (isTesting) {
					if (item.GetKey() != "s0001" &&
						item.GetKey() != "s0002" &&
					    item.GetKey() != "s0011" &&
					    item.GetKey() != "s0012" &&
					    item.GetKey() != "s0013"
					    )continue;
				}
				if (Ixrelin.App.Api.GetTermString(item.GetLabel(), null) != "on") continue;
				DbManager.MailItem d = new DbManager.MailItem();
				d.sTitle = item.GetKey();
				d.sItem = item.GetFirstText();
				d.sItemOverrideName = item.GetThirdText();
				d.sSentence = item.GetFourthText();
				d.itemCount = item.GetFifthValue();
				d.itemPrice = item.GetSixthValue();
				d.itemPriceType = item.GetSeventhValue();
				d.index = (uint)item.GetFourthValue();
				// A job card marked "master" is offered only when the job is not yet mastered and
				// at least 8 sheets are complete.
				if (d.isJob() && item.GetSecondText() == "master") {
					// 転職カード
					DbManager.JobCardInfo jobInfo = Api.GetJobCardInfoFromName(d.sItem);
					if (jobInfo.isJobMaster())continue;
					if (jobInfo.CompleteSheetCount() < 8)continue;
				}
				// This pass is a one-time offer that counts as already bought (0 left) once the
				// pass is enabled.
				if (d.sItem == "iPleiadesPass") {
					d.onceItem = true;
					if (Api.IsEnablePleiadesPass()) d.receivedItem = 0;
					else d.receivedItem = 1;
				}
				if (!d.isShopFilterType(type))continue;
				bool b = false;
				for (int j = 0; j < ret.Count; j++) {
					if (d.index < ret[j].index) {
						ret.Insert(j, d);
						b = true;
						break;
					}
				}
				if (!b) {
					ret.Add(d);
				}
			}
			return ret;
		}

		/// <summary>
		/// Counts stored mails whose bit 31 (received) is clear.
		/// </summary>
		public int GetNoneReceivedMail()
		{
			int ret = 0;
			for (int i = 0; i < _mailCount; i++) {
				if ((_mailItem[i] & (1u<<31)) != 0)continue;
				ret ++;
			}
			return ret;
		}
		/// <summary>
		/// Walks the mail slots from the last stored to the first, so the list comes out in reverse
		/// storage order.
		/// </summary>
		public System.Collections.Generic.List<DbManager.MailItem> GetMailListItem()
		{
			List<DbManager.MailItem> ret = new List<DbManager.MailItem>();
			for (int i = (int)_mailCount-1; i >= 0; i--) {
				DbManager.MailItem v = new DbManager.MailItem();
				// The index keeps the low 31 bits, so the flag bits 28 and 29 stay part of it.
				v.index = _mailItem[i] & 0x7fffffff;
				if ((_mailItem[i] & (1u<<31)) != 0)v.received = true;
				// Bit 28 is checked before bit 29. The key is the low 17 bits padded to five
				// digits, so 0x10000007 looks up "e00007". When neither bit is set or the lookup
				// fails, the entry carries only its index and received flag.
				if ((_mailItem[i] & (1u<<28)) != 0) {
					// e
					Ixrelin.DataSheet.RecordSheet8.SheetRecord elem;
					elem = Ixrelin.DataSheet.RecordSheet8.Find("e" + (_mailItem[i] & 0x1ffff).ToString("D5"));
					if (elem != null) {
						v.sTitle = elem.GetTitle();
						v.sSentence = elem.GetDescription();
						v.sItem = elem.GetIconPath();
						v.itemCount = elem.GetSequence();
						v.receiveTime = _mailTime[i];
						v.arg0 = _mailArg0[i];
						v.arg1 = _mailArg1[i];
					}
				}else if ((_mailItem[i] & (1u<<29)) != 0) {
					// t
					Ixrelin.DataSheet.BetaSheet.BetaRecord elem;
					elem = Ixrelin.DataSheet.BetaSheet.Find("t" + (_mailItem[i] & 0x1ffff).ToString("D5"));
					if (elem != null) {
						v.sTitle = elem.GetName();
						v.sSentence = elem.GetTitle();
						v.sItem = elem.GetDescription();
						v.itemCount = elem.GetSortOrder();
						v.receiveTime = _mailTime[i];
						v.arg0 = _mailArg0[i];
						v.arg1 = _mailArg1[i];
					}
				}
				ret.Add(v);
			}
			return ret;
		}

		/// <summary>
		/// Fills a mail item from a BetaSheet record with the same field mapping as "t" mails, with
		/// no receive time.
		/// </summary>
		public DbManager.MailItem GetPresentResult(string present) {
			DbManager.MailItem ret = new DbManager.MailItem();
			Ixrelin.DataSheet.BetaSheet.BetaRecord elem;
			elem = Ixrelin.DataSheet.BetaSheet.Find(present);
			ret.sTitle = elem.GetName();
			ret.sSentence = elem.GetTitle();
			ret.sItem = elem.GetDescription();
			ret.itemCount = elem.GetSortOrder();
			ret.receiveTime = 0;
			return ret;
		}

		/// <summary>
		/// Rotates within 48 bits. Bits the left shift pushes above bit 47 are cut off by the
		/// caller's final mask, and neither the XOR nor the multiply carries them down into the low
		/// 48 bits.
		/// </summary>
		static ulong RotateLeft48(ulong n, int shift)
		{
			return (n << shift) | (n >> (48 - shift));
		}

		/// <summary>
		/// Every step is invertible modulo 2^48: both multipliers are odd, and rotation and XOR are
		/// bijections. So distinct 48-bit inputs always give distinct outputs.
		/// </summary>
		static ulong Encrypt48(ulong n)
		{
		    n = n * 0x6219BA2952D1;
		    n = n & 0x00ffffffffffff;
		    n = RotateLeft48(n, 27);
		    n = n ^ 0xAC4FA06F50FD;
		    n = n * 0xFDB5E6EA1A65;
		    n = n & 0x00ffffffffffff;

		    return n;
		}

		/// <summary>
		/// Accepts upper- or lower-case hex digits. Any other character throws FormatException.
		/// </summary>
		static uint FromHex(char c)
		{
			if (c >= '0' && c <= '9')
				return (uint)(c - '0');
			if (c >= 'a' && c <= 'f')
				return (uint)(10 + c - 'a');
			if (c >= 'A' && c <= 'F')
				return (uint)(10 + c - 'A');
			throw new System.FormatException("bad HEX");
		}
		/// <summary>
		/// Reads exactly the first 12 characters as hex into a 48-bit value, and ignores the rest.
		/// Example: "00000000001f" gives 31. A shorter string throws on indexing.
		/// </summary>
		static public ulong UserIdToULong(string userId) {
			ulong n = 0;
			for (int i = 0; i < 12; ++i) {
				n <<= 4;
				n |= FromHex(userId[i]);
			}
			return n;
		}

		/// <summary>
		/// Emits "MVIC" and then one character per nibble, from the highest to the lowest.
		/// Character x is base32[(x*5 + nibble) % 34]. Example: nibble 15 at x = 11 gives 70 % 34 =
		/// 2, the character '3'. The output is always 16 characters.
		/// </summary>
		static string ULongToInvitationCode(ulong n)
		{
			const string base32 = "123456789ABCDEFGHIJKLMNPQRSTUVWXYZ";
			StringBuilder b = new StringBuilder(STORY_FLAG_MAX);
			b.Append("MVIC");
			for (int i = 48-4,x = 0; x < 12; i -= 4,++x) {
				b.Append(base32[(x*5 + (int)((n >> i) & 0x0f)) % base32.Length]);
			}
			return b.ToString();
		}
		public string GetInvitationCode() {
			return ULongToInvitationCode(Encrypt48(UserIdToULong(_userId)));
		}

		/// <summary>
		/// Each record lists up to 20 story labels and stops at the first empty one. A record with
		/// no unlocked items is dropped, and the rest are ordered by ascending priority.
		/// </summary>
		public System.Collections.Generic.List<DbManager.StoryListItem> GetStroyListItem()
		{
			List<DbManager.StoryListItem> ret = new List<DbManager.StoryListItem>();
			foreach (Ixrelin.DataSheet.RecordSheet4.DataRecord c in Ixrelin.DataSheet.RecordSheet4.GetRecords()) {
				DbManager.StoryListItem v = new DbManager.StoryListItem();
				v.priority = c.GetPriority();
				v.sTitle = c.GetName();
				string[] labels = new string[] {
					c.GetTitle(), c.GetDescription(), c.GetCategory(), c.GetTags(), c.GetNotes(), c.GetIcon(), c.GetPrefab(), c.GetSound(), c.GetColor(), c.GetTooltip(),
					c.GetLabel(), c.GetSummary(), c.GetExtra(), c.GetDetail(), c.GetEffect(), c.GetTrigger(), c.GetReward(), c.GetRequirement(), c.GetScript(), c.GetComment(),
				};
				for (int i = 0; i < labels.Length; i++) {
					if (labels[i] == string.Empty) break;
					DbManager.StoryItem d = GetStoryItem(labels[i]);
					if (d != null) v.items.Add(d);
				}
				if (v.items.Count == 0) continue;
				bool b = false;
				for (int i = 0; i < ret.Count; i++) {
					if (v.priority < ret[i].priority) {
						ret.Insert(i, v);
						b = true;
						break;
					}
				}
				if (!b) {
					ret.Add(v);
				}
			}
			return ret;
		}
		/// <summary>
		/// Returns null when the label is unknown or its flag is unset, unless the story-flag check
		/// is ignored.
		/// </summary>
		DbManager.StoryItem GetStoryItem(string label) {
			DbManager.StoryItem ret = null;
			Ixrelin.DataSheet.ItemSheet4.ItemRecord item;
			item = Ixrelin.DataSheet.ItemSheet4.Find(label);
			if (item != null) {
				// The grade is split into a word of _storyFlag and a bit inside it. With divisor
				// D, grade g reads bit g % D of word g / D.
				int const_id = item.GetGrade() / CHALLENGE_REGION_CLEAR_GADGET_MAX;
				int flag = item.GetGrade() % CHALLENGE_REGION_CLEAR_GADGET_MAX;
				if (!Ixrelin.App.Api.IsIgnoreStoryFlag() && (_storyFlag[const_id] & ((UInt64)(1)<<(flag)) ) == 0)return ret;
				ret = new DbManager.StoryItem();
				ret.sBillBoard = item.GetCategory();
				ret.sTitle = item.GetSubtitle();
				string[] labels = new string[] {
					item.GetSummary(), item.GetNotes(), item.GetRemarks(), item.GetOwner(), item.GetRegion(), item.GetSource(), item.GetReference(), item.GetOrigin(), item.GetComment(), item.GetExtra()
				};
				for (int i = 0; i < labels.Length; i++) {
					if (labels[i] == string.Empty) break;
					ret.lables.Add(labels[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// In testing mode the four listed help titles are left out completely. The other entries
		/// read up to 20 labels and stop at the first empty one.
		/// </summary>
		public System.Collections.Generic.List<DbManager.HelpListItem> GetHelpListItem()
		{
			List<DbManager.HelpListItem> ret = new List<DbManager.HelpListItem>();
			foreach (Ixrelin.DataSheet.ItemSheet6.ItemRecord help in Ixrelin.DataSheet.ItemSheet6.GetRecords())
			{
				DbManager.HelpListItem hl = new DbManager.HelpListItem();
				hl.priority = help.GetNumber01();
				hl.sTitle = help.GetText01();
				if (Api.IsTestingMode() && (hl.sTitle == "$help_07" || hl.sTitle == "$help_08" || hl.sTitle == "$help_09" || hl.sTitle == "$help_10")) {
				} else {
					string[] helps = new string[]{
						help.GetText02(), help.GetText03(), help.GetText04(), help.GetText05(), help.GetText06(), help.GetText07(), help.GetText08(), help.GetText09(), help.GetText10(), help.GetText11(),
						help.GetText12(), help.GetText13(), help.GetText14(), help.GetText15(), help.GetText16(), help.GetText17(), help.GetText18(), help.GetText19(), help.GetText20(), help.GetText21(),
					};
					for (int i = 0; i < helps.Length; i++) {
						if (helps[i] == string.Empty)break;
						if (helps[i] == "help1508_05" && !Api.IsEnableLobiMode()) continue;
						if (helps[i] == "help1510_05" && (!Api.IsResetSaveData() || Api.IsTestingMode())) continue;
						// Without invite-code mode, the variant label with the "d" suffix is
						// looked up instead.
						if (helps[i] == "help07_01" && !Api.IsInviteCodeMode()) {
							helps[i] = helps[i] + "d";
						}
						// GetHelpItem never returns null, so an unknown label still adds an empty
						// item.
						hl.items.Add(GetHelpItem(helps[i]));
					}
					bool b = false;
					for (int j = 0; j < ret.Count; j++) {
						if (hl.priority < ret[j].priority) {
							ret.Insert(j, hl);
							b = true;
							break;
						}
					}
					if (!b) {
						ret.Add(hl);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// The event flag is read once. When it is below the record's amount, the check fails for
		/// every line, so the item keeps its billboard and title but gets no lines.
		/// </summary>
		DbManager.HelpItem GetHelpItem(string label) {
			DbManager.HelpItem ret = new DbManager.HelpItem();
			Ixrelin.DataSheet.ItemSheet13.ItemRecord item;
			item = Ixrelin.DataSheet.ItemSheet13.Find(label);
			if (item != null) {
				ret.sBillBoard = item.GetText01();
				ret.sTitle = item.GetText02();
				string[] lbs = new string[] {
					item.GetText03(), item.GetText04(), item.GetText05(), item.GetText06(), item.GetText07(), item.GetText08(), item.GetText09(), item.GetText10(), item.GetText11(), item.GetText12(),
					item.GetText13(), item.GetText14(), item.GetText15(), item.GetText16(), item.GetText17(), item.GetText18(), item.GetText19(), item.GetText20(), item.GetText21(), item.GetText22()
				};
				int iEventFlag = GetEventFlag();
				for (int i = 0; i < lbs.Length; i++) {
					if (lbs[i] == string.Empty) break;
					if (iEventFlag < item.GetAmount()) continue;
					ret.lables.Add(lbs[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Keeps the web entries of the requested list type whose term string is "on", ordered by
		/// ascending priority.
		/// </summary>
		public DbManager.WebListItem GetWebListItem(int type)
		{
			DbManager.WebListItem ret = new DbManager.WebListItem();
			foreach (Ixrelin.DataSheet.WebSheet.WebRecord item in Ixrelin.DataSheet.WebSheet.GetRecords()) {
				if (item.GetListType() != type)continue;
				if(Ixrelin.App.Api.GetTermString(item.GetTerm(), null) != "on")continue;
				DbManager.WebItem v = new DbManager.WebItem();
				v.id = item.GetId();
				v.priority = item.GetPriority();
				v.sTitle = item.GetTitle();
				v.sImageName = item.GetPictureName();
				v.sURL = item.GetUrl();
				v.sDescriptionTitle = item.GetDescriptionTitle();
				v.sSubTitle = item.GetSubTitle();
				v.sScheme = item.GetScheme();
				bool b = false;
				for (int j = 0; j < ret.items.Count; j++) {
					if (v.priority < ret.items[j].priority) {
						ret.items.Insert(j, v);
						b = true;
						break;
					}
				}
				if (!b) {
					ret.items.Add(v);
				}
			}

			return ret;
		}

		public System.Collections.Generic.List<DbManager.InGameItem> GetInGameItem()
		{
			List<DbManager.InGameItem> items = new List<DbManager.InGameItem>();
			for (int i = 1; i <= 6; i++) {
				string key = "InGameItem" + (i.ToString("D2"));
				DbManager.InGameItem inGameItem = new DbManager.InGameItem();
				// Keys InGameItem01 to InGameItem06 are read, and the defaults apply when a key is
				// absent. Any "ixrelin" in the product id is rewritten to "mobius".
				inGameItem.productId = Ixrelin.DataSheet.Api.GetResidentString(key, "mobius.ingameitem.stone01").Replace("ixrelin", "mobius");
				// The suffixes map as follows: "_price" to the price, "_value" to fairy_stone and
				// "_free" to fairy_stone_free.
				inGameItem.price = Ixrelin.DataSheet.Api.GetResidentInteger(key+"_price", 8800);
				inGameItem.fairy_stone = Ixrelin.DataSheet.Api.GetResidentInteger(key+"_value", 8800);
				inGameItem.fairy_stone_free = Ixrelin.DataSheet.Api.GetResidentInteger(key+"_free", 3200);
				items.Add(inGameItem);
			}
			return items;
		}

		/// <summary>
		/// Unlike GetInGameItem, the licence product id is used as read, with no rewriting.
		/// </summary>
		public DbManager.InGameItem GetInGameLicence() {
			DbManager.InGameItem inGameItem = new DbManager.InGameItem();
			inGameItem.productId = Ixrelin.DataSheet.Api.GetResidentString("InGameItemLicence", "mobius.ingameitem.licence");
			inGameItem.price = Ixrelin.DataSheet.Api.GetResidentInteger("InGameItemLicence_price", 1500);
			inGameItem.fairy_stone = Ixrelin.DataSheet.Api.GetResidentInteger("InGameItemLicence_value", 0);
			inGameItem.fairy_stone_free = Ixrelin.DataSheet.Api.GetResidentInteger("InGameItemLicence_free", 0);
			return inGameItem;
		}

		public void SetFloatParameter(DbManager.ParameterFloatType type, float value) {
		}
		public float GetFloatParameter(DbManager.ParameterFloatType type) {
			float ret = 0f;
			return ret;
		}

        /// <summary>
        /// Resets one slot in place. The collections are cleared rather than replaced, so existing
        /// references to them see the empty state.
        /// </summary>
        public static void ClearJobCardParameters(int slot) {
			JobCardParameters[slot]._enable = false;
			JobCardParameters[slot]._hp = 0;
			JobCardParameters[slot]._power = 0;
			JobCardParameters[slot]._pierce = 0;
			JobCardParameters[slot]._link = 0;
			JobCardParameters[slot]._critical = 0;
			JobCardParameters[slot]._speed = 0;
			JobCardParameters[slot]._guard = 0;
			JobCardParameters[slot]._weapon = string.Empty;
			JobCardParameters[slot]._job = string.Empty;
			JobCardParameters[slot].jobList.Clear();
			JobCardParameters[slot].jobListIndex.Clear();
			JobCardParameters[slot].jobLocalIndex.Clear();
			JobCardParameters[slot].weaponList.Clear();
			JobCardParameters[slot].weaponListIndex.Clear();
			JobCardParameters[slot].fairyList.Clear();
			JobCardParameters[slot].fairyListIndex.Clear();
			JobCardParameters[slot].autoAbility.Clear();
        }
        /// <summary>
        /// Slots 0 to 35 are the card slots. The party slots 36 to 38 are reset separately by
        /// ClearPartyJobCardParameters.
        /// </summary>
        public static void ClearJobCardParameters() {
			for (int i = 0; i < 36; i++) {
				ClearJobCardParameters(i);
			}
        }
		public static void ClearPartyJobCardParameters() {
			for (int i = 36; i < 36+3; i++) {
				ClearJobCardParameters(i);
			}
		}

		/// <summary>
		/// Only codes 1001 to 2000 are handled, and they are stored under code minus 1000 with the
		/// name "cs" plus four digits. A repeated code adds its value to the entry returned by
		/// TryGetValue. A negative 1410 also adds its magnitude under 1510. Example: (1410, -30)
		/// adds +30 at key 510 and -30 at key 410.
		/// </summary>
		public static void SetAutoAbliity(DbManager.JobCardParameter jobParam, int autoAbility, int autoAbilityValue) {
			if (1000 < autoAbility && autoAbility <= 2000) {
				// 基礎ステータス
				if (autoAbility == 1410 && autoAbilityValue < 0) {
					SetAutoAbliity(jobParam, 1510, -autoAbilityValue);
				}
				int ability_index = autoAbility - 1000;
				DbManager.AutoAbilityItem tmp;
				if (jobParam.autoAbility.TryGetValue(ability_index, out tmp)) {
					tmp.ability_param += autoAbilityValue;
				}else{
					tmp = new DbManager.AutoAbilityItem();
					tmp.ability_index = ability_index;
					tmp.ability_name = "cs" + autoAbility.ToString("D4");
					tmp.ability_param = autoAbilityValue;
					jobParam.autoAbility.Add(tmp.ability_index, tmp);
				}
			}
		}
		/// <summary>
		/// Mirrors the integer overload for an existing item. A negative amount at index 410 also
		/// adds its magnitude at key 510 under the name "cs1510".
		/// </summary>
		public static void SetAutoAbliity(DbManager.JobCardParameter jobParam, DbManager.AutoAbilityItem item_) {
			if (item_.ability_index == 410 && item_.ability_param < 0) {
				SetAutoAbliity(jobParam, 1510, -item_.ability_param);
			}
			DbManager.AutoAbilityItem item;
			if (jobParam.autoAbility.TryGetValue(item_.ability_index, out item)) {
				item.ability_param += item_.ability_param;
			}else{
				item = new DbManager.AutoAbilityItem();
				item.ability_index = item_.ability_index;
				item.ability_name = item_.ability_name;
				item.ability_param = item_.ability_param;
				jobParam.autoAbility.Add(item.ability_index, item);
			}
		}
	}
}
