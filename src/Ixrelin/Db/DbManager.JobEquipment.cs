/*
 * Builds and caches the stat and ability set of each deck slot. GetJobParam resolves the slot's
 * job card and support cards, then adds job corrections interpolated between level tiers, auto
 * abilities from data sheets, percentage boosts and the equipped weapon's flat stats, and stores
 * the totals with a hash. The list, get and set methods call GetJobParam with no override card, so
 * they read the slot's cached JobCardParameters entry, whose job, weapon and fairy lists pair with
 * their index lists by position. Choices are stored as indexes in _selectEquipment, weapons at
 * [slot] and jobs at [36 + slot], and party slots read theirs from the party API instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.DataSheet;

namespace Ixrelin.Db
{
	public partial class DbManager : IManager
	{
		/// <summary>
		/// With tjcard null it works on and caches JobCardParameters[slot]; with tjcard given it
		/// builds a fresh, uncached object from that card instead of the slot's. A non-empty job
		/// forces that job with no support cards, no weapon and a zero level hash. Returns null
		/// when the resolved card's local_index is negative.
		/// </summary>
		public JobCardParameter GetJobParam(int slot, JobCardInfo tjcard = null, string job = "", int add_level = 0)
		{
			JobCardParameter	rc = null;
			// The cached entry is only reused when its stored add level and the requested one are
			// both zero.
			if (tjcard == null) {
				//--加算レベルと生成条件が同じ場合は、作成済のパラメータを返す。
				if (JobCardParameters[slot]._enable && JobCardParameters[slot]._add_level == 0 && JobCardParameters[slot]._add_level == add_level) {			// _enableは、すでに作成済かどうか
					// When the stored hash no longer matches getHash over the current values, the
					// stats are reset to 1 (guard to 0) before the entry is returned.
					if (JobCardParameters[slot]._hash != JobCardParameters[slot].getHash()) {
						JobCardParameters[slot]._hp = 1;
						JobCardParameters[slot]._power = 1;
						JobCardParameters[slot]._pierce = 1;
						JobCardParameters[slot]._link = 1;
						JobCardParameters[slot]._critical = 1;
						JobCardParameters[slot]._speed = 1;
						JobCardParameters[slot]._guard = 0;
					}
					return JobCardParameters[slot];
				}
				// The slot's cached object is reused, so every list is cleared first; otherwise
				// the rebuild would append to the old entries and break the pairing between each
				// list and its index list.
				rc = JobCardParameters[slot];
				rc.jobList.Clear();
				rc.jobListIndex.Clear();
				rc.jobLocalIndex.Clear();
				rc.weaponList.Clear();
				rc.weaponListIndex.Clear();
				rc.fairyList.Clear();
				rc.fairyListIndex.Clear();
				rc.autoAbility.Clear();
			}
			else rc = new JobCardParameter();

			// Stored so the cache check above can tell a plain build (0) from one with extra
			// levels.
			rc._add_level = (uint)add_level;

			JobCardInfo	jcard;
			// Party deck slots take the card from the party API, mapping the slot by subtracting
			// 36; other non-negative slots look it up through the main deck. A negative slot
			// yields no card unless tjcard is given.
			if (slot >= 0) {
				if (Api.IsPartyDeckSlot(slot)) jcard = Ixrelin.Party.Api.GetPartyJobCardInfo(slot - 36);		// パーティ職業カード
				else {
					jcard = _jobCardInfo[_mainCardDeck[slot]];
				}
			}
			else jcard = null;
			if (tjcard != null) jcard = tjcard;

			// Everything below needs a card with a non-negative local_index; otherwise null is
			// returned and the list getters fall back to defaults.
			if (jcard.local_index >= 0) {										// 職業カードIDがロード可能
				CardInfo[] cards = new CardInfo[4];
				if (Api.IsPartyDeckSlot(slot)) {								// パーティ職業カード
					cards = Ixrelin.Party.Api.GetPartyAbilityCardInfo(slot - 36);
				}
				else {
					// 0xffff in _supportCardDeck marks an empty support position, which becomes
					// null here; negative slots get no support cards.
					cards[0] = (slot >= 0 && _supportCardDeck[slot, 0] != 0xffff) ? _cardInfo[_supportCardDeck[slot, 0]] : null;
					cards[1] = (slot >= 0 && _supportCardDeck[slot, 1] != 0xffff) ? _cardInfo[_supportCardDeck[slot, 1]] : null;
					cards[2] = (slot >= 0 && _supportCardDeck[slot, 2] != 0xffff) ? _cardInfo[_supportCardDeck[slot, 2]] : null;
					cards[3] = (slot >= 0 && _supportCardDeck[slot, 3] != 0xffff) ? _cardInfo[_supportCardDeck[slot, 3]] : null;
				}
				// The level hash is the support card level sum plus the add level, truncated to
				// ushort; it picks the correction tier below.
				int hash = (slot >= 0) ? (ushort)(GetJobLevel(slot, false) + rc._add_level) : 0;

				if (job != string.Empty) {													// ジョブ指定がされている場合は、サポートカードの効果は無効。（暫定）
					cards[0] = null;
					cards[1] = null;
					cards[2] = null;
					cards[3] = null;
					hash = 0;
				}
				// Tiers are steps of ten. For hash 27, iKbn is 20 and iKbn2 is 30, so the rows for
				// tiers 020 and 030 are read and blended with ratio 0.7.
				int iKbn = ((hash / 10) * 10);
				int iKbn2 = iKbn + 10;

				// Marked before the calculation, so later calls without tjcard return this entry
				// from the cache while the add level stays zero.
				rc._enable = true;

				CalcJobCardStatus(rc, jcard, cards, Api.IsPartyDeckSlot(slot));				// 職業カード、サポートカード、カード効果

				// 武器は、JobCardInfoには入ってないので、一旦、ここで入れる
				if (Api.IsPartyDeckSlot(slot)) {											// パーティ職業カード
					// The party weapon number is formatted to four digits, prefixed by job_type
					// and followed by the GetWeaponFix value; the index is parsed back from
					// characters 2 to 5. For weapon 7 and job_type 0 the name starts "ws0007" and
					// the index is 7.
					string name = Ixrelin.Party.Api.GetPartyEquipmentWeapon((Ixrelin.Party.Api.PARTY_MEMBER_TYPE)(slot - 36)).ToString("D4");
					if (jcard.job_type == 0) name = "ws" + name;
					else if (jcard.job_type == 2) name = "wk" + name;
					else if (jcard.job_type == 1) name = "ww" + name;
					else if (jcard.job_type == 5) name = "wf" + name;
					name += Ixrelin.Party.Api.GetWeaponFix((Ixrelin.Party.Api.PARTY_MEMBER_TYPE)slot - 36);
					rc.weaponList.Add(name);
					int index = 0;
					int.TryParse(name.Substring(2, 4), out index);
					rc.weaponListIndex.Add(index);
				}
				// Stats are summed in locals and written back together at the end, after which the
				// hash is recomputed.
				uint hp = rc._hp;
				uint power = rc._power;
				uint pierce = rc._pierce;
				uint link = rc._link;
				uint critical = rc._critical;
				uint speed = rc._speed;
				uint guard = rc._guard;

				string weapon = string.Empty;
				string jobId;
				string jobName;

				if (job != string.Empty) {							// ジョブ指定がされていた場合は、その職業、通常武器で計算
					jobId = job;
					jobName = jobId;
					weapon = string.Empty;
				} else {
					// GetJobEquip must run first: it adds the default job when jobList is empty,
					// and GetWeaponEquip reads jobList[0] in its fallbacks.
					jobId = GetJobEquip(slot, rc);
					jobName = jobId;
					weapon = GetWeaponEquip(slot, rc);
					// jobName stays equal to jobId unless job master is enabled for the slot
					// (non-party slots also need a job master card); then it becomes the
					// highest-ranked listed job. jobName picks the correction row, while jobId
					// picks the job abilities and is what _job stores.
					if (Api.IsPartyDeckSlot(slot)) {
						if (Api.GetJobMasterEnable(slot)) {
							jobName = GetMaterJobEquip(rc);
						}
					}
					else if (jcard.isJobMaster()) {
						if (Api.GetJobMasterEnable(slot)) {
							jobName = GetMaterJobEquip(rc);
						}
					}
				}

				rc._weapon = weapon;
				rc._job = jobId;

				//--武器補正の計算と、武器スキル
				Ixrelin.DataSheet.RecordSheet9.Record equipment = Ixrelin.DataSheet.RecordSheet9.Find(jobName);
				Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobId);

				// Sheet values apply only when both rows exist. If the lower tier row is missing
				// no stat correction is added; if only the upper one is missing the lower is
				// reused, so the blend adds nothing.
				if (equipment != null && job_info != null) {
					string szKey = equipment.GetNote() + "_";				// 武器条件
					ShortValueSheet.ShortValueRecord param = ShortValueSheet.Find(szKey + iKbn.ToString("D3"));
					if (param != null) {
						ShortValueSheet.ShortValueRecord param2 = ShortValueSheet.Find(szKey + iKbn2.ToString("D3"));

						if (param2 == null) {
							param2 = param;
						}

						// Each stat is the lower value plus the truncated share of the gap, with
						// 0.01 added before truncation. With ratio 0.7, lower 100 and upper 120
						// give 100 + (int)14.01 = 114.
						float ratio = (float)(hash - iKbn) / 10.0f;				// 進行率（5〜9などでの表示用）
						uint ihp = (uint)((int)param.GetShort1() + (int)(ratio * ((int)param2.GetShort1() - (int)param.GetShort1()) + 0.01f));
						uint ipower = (uint)((int)param.GetShort2() + (int)(ratio * ((int)param2.GetShort2() - (int)param.GetShort2()) + 0.01f));
						uint ipierce = (uint)((int)param.GetShort3() + (int)(ratio * ((int)param2.GetShort3() - (int)param.GetShort3()) + 0.01f));
						uint ilink = (uint)((int)param.GetShort4() + (int)(ratio * ((int)param2.GetShort4() - (int)param.GetShort4()) + 0.01f));
						uint icritical = (uint)((int)param.GetSByte1() + (int)(ratio * ((int)param2.GetSByte1() - (int)param.GetSByte1()) + 0.01f));
						uint ispeed = (uint)((int)param.GetSByte2() + (int)(ratio * ((int)param2.GetSByte2() - (int)param.GetSByte2()) + 0.01f));
						uint iguard = (uint)((int)param.GetSByte3() + (int)(ratio * ((int)param2.GetSByte3() - (int)param.GetSByte3()) + 0.01f));

						// The first four blended values are scaled by the jobName row's factors
						// and the last three are offset by its values; the results add onto the
						// running totals.
						ihp = (uint)(equipment.GetWeight() * ihp);
						ipower = (uint)(equipment.GetScale() * ipower);
						ipierce = (uint)(equipment.GetSpeed() * ipierce);
						ilink = (uint)(equipment.GetRadius() * ilink);
						icritical = (uint)(equipment.GetMaxHealth() + icritical);
						ispeed = (uint)(equipment.GetMinHealth() + ispeed);
						iguard = (uint)(equipment.GetArmor() + iguard);

						hp+=	ihp;
						power+=	ipower;
						pierce+= ipierce;
						link+=	ilink;
						critical+= icritical;
						speed+=	ispeed;
						guard+=	iguard;
					}

					// Each ability id is paired with the level at the same position and passed to
					// SetAutoAbliity.
					int[] ability = new int[2] {job_info.GetGoldReward(), job_info.GetBuyPrice()}; 		// 特殊武器アビリティリスト
					int[] level = new int[2] {job_info.GetSellPrice(), job_info.GetUnlockLevel()};		// 特殊武器アビリティレベルリスト

					for (int i = 0; i < ability.Length; i++) {
						SetAutoAbliity(rc, ability[i], level[i]);
					}

					// Job-change and party-battle abilities are added only while those modes are
					// on; party-battle abilities come from the jobName row, not the jobId row.
					if (Api.IsEnableJobChange()) {
						//--ジョブチェンジ施策　特殊アビリティ班
						int[] cability = new int[2] { job_info.GetMaxStack(), job_info.GetSpawnCount() };		// 特殊武器アビリティリスト
						int[] clevel = new int[2] { job_info.GetSpawnWeight(), job_info.GetSpawnDelay() };	// 特殊武器アビリティレベルリスト

						for (int i = 0; i < cability.Length; i++) {
							SetAutoAbliity(rc, cability[i], clevel[i]);
						}
					}

					if (Api.IsEnablePartyBattle()) {				// パーティ戦闘中の場合
						int[] party_ability = new int[4] { equipment.GetVerifiedVersion(), equipment.GetVerifiedVitality(), equipment.GetVerifiedLuck(), equipment.GetVerifiedMastery() };
						int[] party_level = new int[4] { equipment.GetVerifiedPower(), equipment.GetVerifiedWisdom(), equipment.GetVerifiedCharm(), equipment.GetVerifiedGrace() };

						for (int i = 0; i < party_ability.Length; i++) {
							SetAutoAbliity(rc, party_ability[i], party_level[i]);
						}
					}
				}

				//--装備武器の計算と、固有スキル
				Ixrelin.DataSheet.HashedSheet.HashedRecord weapon_info = Ixrelin.DataSheet.HashedSheet.Find(weapon);
				// The equipped weapon adds three abilities here, but its flat stats only after the
				// percentage steps.
				if (weapon_info != null) {
					int[] ability = new int[3] {weapon_info.GetVerifiedHealth(), weapon_info.GetVerifiedArmor(), weapon_info.GetVerifiedLuck()}; 		// 固有アビリティリスト
					int[] level = new int[3] {weapon_info.GetVerifiedMana(), weapon_info.GetVerifiedAgility(), weapon_info.GetVerifiedWisdom()};	// 固有アビリティレベルリスト

					for (int i = 0; i < ability.Length; i++) {
						SetAutoAbliity(rc, ability[i], level[i]);
					}
				}

				// 武装スキルで加算比率が指定されているものを加算する。
				if (rc.autoAbility.ContainsKey(201)) {
					// Abilities 201 to 204 scale totals that include job and correction values but
					// not the weapon's flat stats. The share is rounded up: param 15 on hp 250
					// gives 37.5 + 0.999 truncated to 38, so hp becomes 288.
					float ratio = 0.01f * rc.autoAbility[201].ability_param;
					uint ihp = (uint)((ratio * hp) + 0.999f);
					hp += ihp;
				}
				if (rc.autoAbility.ContainsKey(202)) {
					float ratio = 0.01f * rc.autoAbility[202].ability_param;
					uint ipower = (uint)((ratio * power) + 0.999f);
					power += ipower;
				}
				if (rc.autoAbility.ContainsKey(203)) {
					float ratio = 0.01f * rc.autoAbility[203].ability_param;
					uint ipierce = (uint)((ratio * pierce) + 0.999f);
					pierce += ipierce;
				}
				if (rc.autoAbility.ContainsKey(204)) {
					float ratio = 0.01f * rc.autoAbility[204].ability_param;
					uint ilink = (uint)((ratio * link) + 0.999f);
					link += ilink;
				}
				// For slots accepted by IsPartyDeckSlotEx, 504 raises and 505 lowers hp, 506
				// raises power and 507 pierce, each by a rounded-up percentage of the value
				// reached so far; 505 runs after 504, so it is taken from the raised hp.
				if (Api.IsPartyDeckSlotEx(slot)) {
					// パーティスキルの場合は、HP加減と上限を考慮して戻す
					if (rc.autoAbility.ContainsKey(504)) {
						float ratio = 0.01f * rc.autoAbility[504].ability_param;
						uint ihp = (uint)((ratio * hp) + 0.999f);
						hp += ihp;
					}
					if (rc.autoAbility.ContainsKey(505)) {
						float ratio = 0.01f * rc.autoAbility[505].ability_param;
						uint ihp = (uint)((ratio * hp) + 0.999f);
						hp -= ihp;
					}
					if (rc.autoAbility.ContainsKey(506)) {
						float ratio = 0.01f * rc.autoAbility[506].ability_param;
						uint ipower = (uint)((ratio * power) + 0.999f);
						power += ipower;
					}
					if (rc.autoAbility.ContainsKey(507)) {
						float ratio = 0.01f * rc.autoAbility[507].ability_param;
						uint ipierce = (uint)((ratio * pierce) + 0.999f);
						pierce += ipierce;
					}
				}
				// CheckLimit runs after the percentage boosts, so those boosts used each
				// ability_param as it was before this step.
				foreach (AutoAbilityItem item in rc.autoAbility.Values) {
					item.CheckLimit();
				}


				// Flat weapon stats come after every percentage step and are not scaled by them.
				if (weapon_info != null) {
					hp += (uint)weapon_info.GetVerifiedCost();
					power += (uint)weapon_info.GetVerifiedPower();
					pierce += (uint)weapon_info.GetVerifiedRange();
					link += (uint)weapon_info.GetVerifiedSpeed();
					critical += (uint)weapon_info.GetVerifiedStage();
					speed += (uint)weapon_info.GetVerifiedPhase();
					guard += (uint)weapon_info.GetVerifiedRarity();
				}

				rc._hp = hp;
				rc._power = power;
				rc._pierce = pierce;
				rc._link = link;
				rc._critical = critical;
				rc._speed = speed;
				rc._guard = guard;

				// The hash covers the final stats; the cache check at the top of the method
				// compares against it.
				rc._hash = rc.getHash();

				return rc;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Types 0 and 1 read their own resident strings; any other type, negatives included, falls
		/// to "defaultWeapon2". Each read supplies a fallback name.
		/// </summary>
		public string GetDefaultWeaponName(int type)
		{
			if (type == 0)
				return DataSheet.Api.GetResidentString("defaultWeapon", "ws0111");				// デフォルトの外部ファイル化（木の棒　wss0301.png）
			else if (type == 1)
				return DataSheet.Api.GetResidentString("defaultWeapon3", "ww0301");				// 重量級
			return DataSheet.Api.GetResidentString("defaultWeapon2", "wk0601");					// 弓
		}


		/// <summary>
		/// Returns a copy of the cached weapon list, so sorting it in GetEquipmentList leaves the
		/// cached list and its index pairing intact. A default is added only when the copy is still
		/// empty.
		/// </summary>
		public List<string> GetWeaponEquipList(int slot)
		{
			List<string> list = new List<string>();
			JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
			if (param != null) {
				for (int i = 0; i < param.weaponList.Count; i++) {
					list.Add(param.weaponList[i]);
				}
			}
			if (list.Count == 0) {		// なお武器が無い場合はデフォルトのやつ
				// If the parameter is null the default job is used; jobList[0] is present because
				// GetJobEquip adds a default job when the list is empty.
				string jobId = (param != null) ? param.jobList[0] : DataSheet.Api.GetResidentString("defaultJob", "js0101");
				Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobId);
				string name = GetDefaultWeaponName(job_info.GetGroup());			// デフォルトの外部ファイル化（木の棒　wss0301.png）
				list.Add(name);
			}
			return list;
		}

		/// <summary>
		/// Same copy pattern for jobs; a null parameter yields the default job alone.
		/// </summary>
		public List<string> GetJobEquipList(int slot)
		{
			List<string> list = new List<string>();
			JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
			if (param != null) {
				for (int i = 0; i < param.jobList.Count; i++) {
					list.Add(param.jobList[i]);
				}
			}
			if (list.Count == 0) {		// なお職業が無い場合はデフォルトのやつ
				string name = DataSheet.Api.GetResidentString("defaultJob", "js0101");			// カードが取れなかった場合の最低保証
				list.Add(name);
			}
			return list;
		}

		/// <summary>
		/// Same copy pattern for fairies; the default fairy is used when the cached list is empty
		/// or the parameter is null.
		/// </summary>
		public List<string> GetFairyEquipList(int slot)
		{
			List<string> list = new List<string>();
			JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
			if (param != null) {
				for (int i = 0; i < param.fairyList.Count; i++) {
					list.Add(param.fairyList[i]);
				}
			}
			if (list.Count == 0) {														// なお妖精が無い場合はデフォルトのやつ
				string name = DataSheet.Api.GetResidentString("defaultFairy", "ef0001");		// あくびましん
				list.Add(name);
			}
			return list;
		}

		/// <summary>
		/// Orders weapon or fairy names ascending by HashedSheet offset; equal offsets compare
		/// equal, and List.Sort does not keep their earlier order.
		/// </summary>
		static private int SortEquipmentFunc(string a, string b)
		{
			Ixrelin.DataSheet.HashedSheet.HashedRecord l_item = Ixrelin.DataSheet.HashedSheet.Find(a);
			Ixrelin.DataSheet.HashedSheet.HashedRecord s_item = Ixrelin.DataSheet.HashedSheet.Find(b);

			if (l_item.GetOffset() < s_item.GetOffset()) return -1;
			if (l_item.GetOffset() > s_item.GetOffset()) return 1;
			return 0;
		}

		/// <summary>
		/// Orders job names ascending by their RecordSheet9 range, ties comparing equal.
		/// </summary>
		static private int SortJobFunc(string a, string b)
		{
			Ixrelin.DataSheet.RecordSheet9.Record l_item = Ixrelin.DataSheet.RecordSheet9.Find(a);
			Ixrelin.DataSheet.RecordSheet9.Record s_item = Ixrelin.DataSheet.RecordSheet9.Find(b);

			if (l_item.GetRange() < s_item.GetRange()) return -1;
			if (l_item.GetRange() > s_item.GetRange()) return 1;
			return 0;
		}

		/// <summary>
		/// Type 0 sorts jobs, 1 weapons and 2 fairies; any other type gives a new empty list.
		/// </summary>
		public List<string> GetEquipmentList(int slot, int type)
		{
			if (type == 0) {
				List<string> list = GetJobEquipList(slot);
				list.Sort(SortJobFunc);
				return list;
			}
			else if (type == 1) {
				List<string> list = GetWeaponEquipList(slot);
				list.Sort(SortEquipmentFunc);
				return list;
			}
			else if (type == 2) {
				List<string> list = GetFairyEquipList(slot);
				list.Sort(SortEquipmentFunc);
				return list;
			}
			return new List<string>();
		}

		/// <summary>
		/// Picks the job with the highest range; the strict comparison keeps the first of tied
		/// jobs. An empty list gives the default job, and the parameter's list is left unchanged.
		/// </summary>
		public string GetMaterJobEquip(JobCardParameter jobParam)
		{
			string jobName = string.Empty;
			int rank = -1;
			if (jobParam.jobList.Count == 0) {         // なお職業が無い場合はデフォルトのやつ
				jobName = DataSheet.Api.GetResidentString("defaultJob", "js0101");
			}
			for (int i = 0; i < jobParam.jobList.Count; i++) {
				Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobParam.jobList[i]);
				if (rank < job_info.GetRange()) {
					jobName = jobParam.jobList[i];
					rank = job_info.GetRange();
				}
			}
			return jobName;
		}

		/// <summary>
		/// Matches the selected job index against jobListIndex. An empty list gets the default job
		/// added. An unmatched selection falls back to the last entry, and for non-party slots that
		/// entry's index is saved as the new selection.
		/// </summary>
		public string GetJobEquip(int slot, JobCardParameter jobParam)
		{
			string jobName = string.Empty;
			int index = 0;
			if (Api.IsPartyDeckSlot(slot)) {
				index = Ixrelin.Party.Api.GetPartyEquipmentJob((Ixrelin.Party.Api.PARTY_MEMBER_TYPE)(slot - 36));
			}
			else {
				index = _selectEquipment[36 + slot];
			}

			if (jobParam.jobList.Count == 0) {			// なお職業が無い場合はデフォルトのやつ
				string name = DataSheet.Api.GetResidentString("defaultJob", "js0101");
				jobParam.jobList.Add(name);
				jobName = name;
			}
			else {
				int find_index = -1;
				for (int i = 0; i < jobParam.jobListIndex.Count; i++) {
					if (jobParam.jobListIndex[i] == index) {
						find_index = i;
						break;
					}
				}
				if (find_index < 0) {
					find_index = jobParam.jobListIndex.Count - 1;
					if (!Api.IsPartyDeckSlot(slot)) {
						_selectEquipment[36 + slot] = (ushort)jobParam.jobListIndex[find_index];
					}
				}
				jobName = jobParam.jobList[find_index];
			}
			return jobName;
		}

		/// <summary>
		/// Resolves the weapon in four steps: the stored selection, the number in characters 2 to 5
		/// of the first job's tooltip, the number in the default weapon name for that job's group
		/// (for "ws0111" that is 111), then the first entry. A matching fallback is saved as the
		/// selection for non-party slots. An empty list gets the group's default weapon.
		/// </summary>
		public string GetWeaponEquip(int slot, JobCardParameter jobParam)
		{
			string weaponName = string.Empty;
			int index = _selectEquipment[slot];
			if (Api.IsPartyDeckSlot(slot)) {
				index = Ixrelin.Party.Api.GetPartyEquipmentWeapon((Ixrelin.Party.Api.PARTY_MEMBER_TYPE)(slot - 36));
			}
			else {
				index = _selectEquipment[slot];
			}

			if (jobParam.weaponList.Count == 0) {		// なお武器が無い場合はデフォルトのやつ
				Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobParam.jobList[0]);
				string name = GetDefaultWeaponName(job_info.GetGroup());
				jobParam.weaponList.Add(name);
				weaponName = name;
			}
			else {
				int find_index = -1;
				for (int i = 0; i < jobParam.weaponListIndex.Count; i++) {
					if (jobParam.weaponListIndex[i] == index) {
						find_index = i;
						break;
					}
				}
				if (find_index < 0) {
					Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobParam.jobList[0]);
					int.TryParse(job_info.GetTooltip().Substring(2, 4), out index);

					for (int i = 0; i < jobParam.weaponListIndex.Count; i++) {
						if (jobParam.weaponListIndex[i] == index) {
							find_index = i;
							if (!Api.IsPartyDeckSlot(slot)) {
								_selectEquipment[slot] = (ushort)jobParam.weaponListIndex[find_index];
							}
							break;
						}
					}
				}
				if (find_index < 0) {
					Ixrelin.DataSheet.RecordSheet9.Record job_info = Ixrelin.DataSheet.RecordSheet9.Find(jobParam.jobList[0]);

					string weapon = GetDefaultWeaponName(job_info.GetGroup());
					int.TryParse(weapon.Substring(2, 4), out index);

					for (int i = 0; i < jobParam.weaponListIndex.Count; i++) {
						if (jobParam.weaponListIndex[i] == index) {
							find_index = i;
							if (!Api.IsPartyDeckSlot(slot)) {
								_selectEquipment[slot] = (ushort)jobParam.weaponListIndex[find_index];
							}
							break;
						}
					}
				}
				if (find_index < 0) {
					find_index = 0;
					if (!Api.IsPartyDeckSlot(slot)) {
						_selectEquipment[slot] = (ushort)jobParam.weaponListIndex[find_index];
					}
				}
				weaponName = jobParam.weaponList[find_index];
			}
			return weaponName;
		}

		/// <summary>
		/// Job and weapon come from the slot's cached parameter; the fairy comes from _fairyId,
		/// which does not depend on the slot.
		/// </summary>
		public string GetEquipment(int slot, int type)
		{
			if (type == 0) {
				JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
				return (param != null) ? param._job : string.Empty;
			}
			if (type == 1) {
				JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
				return (param != null) ? param._weapon : string.Empty;
			}
			if (type == 2) {
				return _fairyId;
			}
			return string.Empty;
		}

		/// <summary>
		/// Stores the index paired with the matching name; an unknown name leaves the selection
		/// unchanged. GetWeaponEquip or GetJobEquip then resolves it, possibly rewriting it, before
		/// ClearJobCardParameters and CalcPlayerStatus run. A fairy is accepted only if it is in
		/// the slot's fairy list, and it triggers no recalculation.
		/// </summary>
		public void SetEquipment(int slot, int type, string name)
		{
			JobCardParameter param = GetJobParam(slot, null, string.Empty, 0);
			if (param != null) {
				if(type== 1){
					for(int i=0; i<param.weaponList.Count; i++){
						if (param.weaponList[i] == name) {
							_selectEquipment[slot] = (ushort)param.weaponListIndex[i];
							break;
						}
					}
					GetWeaponEquip(slot, param);
					ClearJobCardParameters();
					CalcPlayerStatus();
				}
				if(type==0){
					for(int i=0; i<param.jobList.Count; i++){
						if (param.jobList[i] == name) {
							_selectEquipment[36 + slot] = (ushort)param.jobListIndex[i];
							break;
						}
					}
					GetJobEquip(slot, param);
					ClearJobCardParameters();
					CalcPlayerStatus();
				}
				if (type == 2) {
					int find_index = -1;
					for (int i = 0; i < param.fairyList.Count; i++) {
						if (param.fairyList[i] == name) {
							find_index = i;
							break;
						}
					}
					if (find_index != -1) {
						_fairyId = name;
					}
				}
			}
		}

		/// <summary>
		/// Sums the levels of the slot's party ability cards or support cards, skipping empty
		/// positions and null cards. For non-party slots, passing true for ignoreFriend also adds
		/// the friend card's level.
		/// </summary>
		public int GetJobLevel(int slot, bool ignoreFriend)
		{
			int level = 0;
			if (Api.IsPartyDeckSlot(slot)) {
				CardInfo[] cards = Ixrelin.Party.Api.GetPartyAbilityCardInfo(slot - 36);
				for (int i=0; i<cards.Length; i++) {
					if (cards[i] != null) level += cards[i].level;
				}
			}
			else {
				ushort[] indexs = new ushort[4];
				for (int i = 0; i < 4; i++) {
					indexs[i] = _supportCardDeck[slot, i];
				}
				for (int i = 0; i < 4; i++) {
					if (indexs[i] != 0xffff) {
						CardInfo card = _cardInfo[indexs[i]];
						if (card != null) level += card.level;
					}
				}

				if (ignoreFriend) {
					CardInfo fcard = Api.GetFriendCard();
					if (fcard != null) level += fcard.level;
				}
			}

			return level;
		}

		/// <summary>
		/// Adds up the eight-element bonus arrays of the slot's four support cards, skipping empty
		/// positions and null cards.
		/// </summary>
		public uint[] getBonusStone(int slot)
		{
			uint[] stones = new uint[8];
			// カードにセットしているストーンの一覧
			int[] total = Api.GetCardStoneCountList();

			ushort[] indexs = new ushort[4];
			for (int i = 0; i < 4; i++) {
				indexs[i] = _supportCardDeck[slot, i];
			}
			for (int i = 0; i < 4; i++) {
				if (indexs[i] != 0xffff) {
					CardInfo card = _cardInfo[indexs[i]];
					if (card != null) {
						uint[] volumes = card.getBonusStone();
						for(int j=0; j<stones.Length; j++){
							stones[j]+= volumes[j];
						}
					}
				}
			}
			return stones;
		}

		/// <summary>
		/// Scans the job card's panel sheets. Panel j counts when bit j of elementSheet[0] is set;
		/// entry k counts when bit k of elementSheet[j + 1] is set or its columns 2, 4 and 6 sum to
		/// zero. Column 0 is a type code and column 1 its value. Support card abilities are added
		/// at the end.
		/// </summary>
		public void CalcJobCardJob(JobCardInfo jcard, CardInfo[] cards, JobCardParameter param)
		{
			string[] names = jcard.getSheetNames();
			for (int j = 0; j < names.Length; j++) {
				ConfigSheet3.SheetRecord panel = ConfigSheet3.Find(names[j]);						// パネル情報
				if (panel != null && (jcard.elementSheet[0] & (1 << j)) != 0) {

					int[,] cardInfo = jcard.getPanelInfos(panel);

					for (int k = 0; k < STORY_FLAG_MAX; k++) {
						if ((jcard.elementSheet[j + 1] & (1 << k)) != 0 || (cardInfo[k, 2] + cardInfo[k, 4] + cardInfo[k, 6]) == 0) {
							// Codes up to 1000 add column 1 to a stat: 1 hp, 2 power, 3 pierce, 4
							// critical, 5 speed, 6 guard, 7 link; other codes in that range add
							// nothing.
							if (cardInfo[k, 0] <= 1000) {
								if (cardInfo[k, 0] == 1) param._hp += (uint)cardInfo[k, 1];					// ステータス補正
								else if (cardInfo[k, 0] == 2) param._power += (uint)cardInfo[k, 1];
								else if (cardInfo[k, 0] == 3) param._pierce += (uint)cardInfo[k, 1];
								else if (cardInfo[k, 0] == 4) param._critical += (uint)cardInfo[k, 1];
								else if (cardInfo[k, 0] == 5) param._speed += (uint)cardInfo[k, 1];
								else if (cardInfo[k, 0] == 6) param._guard += (uint)cardInfo[k, 1];
								else if (cardInfo[k, 0] == 7) param._link += (uint)cardInfo[k, 1];
							}
							else if (cardInfo[k, 0] == 1998) {		// キャラ全部のHP 991～999,973 現状対応不要
								continue;
							}
							else if (cardInfo[k, 0] <= 2000) {		// 特殊武装
								// Codes 1001 to 2000 other than 1998, which is caught first,
								// become auto abilities with column 1 as the level; codes 2001 to
								// 3000 add nothing.
								SetAutoAbliity(param, cardInfo[k, 0], cardInfo[k, 1]);
							}
							else if (cardInfo[k, 0] <= 3000) {		// 固有スキル
								// カード
							}
							else if (cardInfo[k, 0] <= 4000) {		// クラス
								// Codes 3001 to 4000 name a class row, "cs" plus four digits, so
								// code 3012 gives "cs3012"; the row's text is added as a job.
								string JobClass = ("cs" + (cardInfo[k, 0]).ToString("D4"));
								Ixrelin.DataSheet.SkillSheet3.SkillRecord panelJob = Ixrelin.DataSheet.SkillSheet3.Find(JobClass);
								if (panelJob != null) {
									param.jobList.Add(panelJob.GetText03());								// ジョブ
									// Packs panel j above the low four bits and entry k in them,
									// so panel 2 entry 5 gives 37; GetJobEquip matches selections
									// against this value.
									param.jobListIndex.Add((j << 4) | k);
									param.jobLocalIndex.Add(cardInfo[k, 1]);
								}
							}
						}
					}
				}
			}

			// Support card abilities go in after the panel entries, each through SetAutoAbliity.
			for (int j = 0; j < cards.Length; j++) {
				if (cards[j] != null) {						// サポートカードの効果
					List<AutoAbilityItem> list = cards[j].GetAutoAbility();
					for (int k = 0; k < list.Count; k++) {
						SetAutoAbliity(param, list[k]);
					}
				}
			}
		}
	}
}
