/*
 * Computes the player's combat stats and serves them, together with stored counters, through one
 * parameter switch. CalcPlayerStatus looks up a level record, then fills three stat sets. It uses
 * the main deck at _currentCardDeck, the sub deck twelve slots later, and the party deck at
 * _currentCardDeck2 plus CARD_DECK_PARTY_SLOT. Each set comes from GetJobParam, and _playerHash is
 * stored last. CalcPartyPlayerStatus does the same for three party NPCs in deck slots 36 to 38 and
 * pushes their HP into Party.Api. SetParameter writes fields, and setting Level triggers a full
 * recalculation. GetParameter checks the status hash before reading anything, and its StepResult
 * cases choose between multi and solo values.
 */
namespace Ixrelin.Db
{
	using System;
	using UnityEngine;
	using Ixrelin.Party;
	using Ixrelin.DataSheet;
	using Ixrelin.Field;
	using Ixrelin.Network;

	public partial class DbManager : IManager
	{
		/// <summary>
		/// Rebuilds the main, sub and party stat sets from the current decks and the player level.
		/// Sub-deck slots are the main slot plus 12. The party slot is offset from a separate
		/// index, _currentCardDeck2.
		/// </summary>
		public void CalcPlayerStatus()
		{
			// The level record key is "e" followed by the level padded to four digits, so level 7
			// looks up "e0007". If no record exists, the method returns before touching any field,
			// so all previous stats and the hash are kept.
			var lvdata = NumericRecordSheet.Find("e" + _level.ToString("D4"));
			if (lvdata == null)
			{
				return;
			}

			_staminaMax = lvdata.GetStaminaMax();
			// The support card limit is fixed at 4, matching the four support slots read per deck
			// below.
			_supportCardMax = 4;
			_cardExpScale = lvdata.GetCardExp();
			_cardDeckMax = (ushort)lvdata.GetCardSetNum();

			// Job levels are read first. The main and sub levels may still rise by an advantage
			// bonus further down, while the party job level is never adjusted.
			_jobLevel = (System.UInt16)GetJobLevel(_currentCardDeck, false);
			_jobLevel_sub = (System.UInt16)GetJobLevel(_currentCardDeck + 12, false);
			_jobLevel_party = (System.UInt16)GetJobLevel(_currentCardDeck2 + CARD_DECK_PARTY_SLOT, false);
			// Every stat is reset to zero and each job attribute to 1 first. A deck whose job card
			// is empty (local_index < 0) or has no record therefore reports zeros and attribute 1
			// rather than stale values.
			_hp = 0;
			_power = 0;
			_pierce = 0;
			_link = 0;
			_critical = 0;
			_speed = 0;
			_guard = 0;
			_jobAttribute = 1;
			_hp_sub = 0;
			_power_sub = 0;
			_pierce_sub = 0;
			_link_sub = 0;
			_critical_sub = 0;
			_speed_sub = 0;
			_guard_sub = 0;
			_jobAttribute_sub = 1;
			_hp_party = 0;
			_power_party = 0;
			_pierce_party = 0;
			_link_party = 0;
			_critical_party = 0;
			_speed_party = 0;
			_guard_party = 0;
			_jobAttribute_party = 1;
			// The three strengthen values are only ever filled from the main deck's auto
			// abilities. Resetting them here makes them zero whenever the current main job lacks
			// those abilities.
			strengthen_exp = 0;
			strengthen_seed = 0;
			strengthen_gill = 0;

			// _mainCardDeck maps a deck slot to an index into _jobCardInfo. A negative local_index
			// on the resulting entry is treated as an empty slot and skips the whole block.
			var jobInfo = _jobCardInfo[_mainCardDeck[_currentCardDeck]];
			if( jobInfo.local_index >= 0 )
			{
				// A support slot holding 65535 becomes null. Any other value is used as an index
				// into _cardInfo.
				var supports = new CardInfo[4]
				{
					_supportCardDeck[_currentCardDeck,0] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck,0]]
						: null,
					_supportCardDeck[_currentCardDeck,1] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck,1]]
						: null,
					_supportCardDeck[_currentCardDeck,2] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck,2]]
						: null,
					_supportCardDeck[_currentCardDeck,3] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck,3]]
						: null,
				};

				// The job card's name selects its record. Without one, this deck's stats stay at
				// the zeros set above.
				var data = RecordSheet9.Find(jobInfo.card_name);
				if (data != null)
				{
					_jobAttribute = (uint)data.GetGroup();
					int advantageLevel = 0;
					// The advantage bonus applies only when temporary save data exists, its hash
					// is nonzero and its advantageJob equals this job's group. For example,
					// advantageLevel 3 on job level 10 makes _jobLevel 13, and the same 3 is
					// passed to GetJobParam.
					TemporarySaveData temp = Api.GetTemporarySaveData();
					if (temp != null && temp.hash != 0 && temp.advantageJob == _jobAttribute)
					{
						advantageLevel = temp.advantageLevel;
						_jobLevel += (ushort)advantageLevel;
					}

					// GetJobParam computes the full parameter set for the deck slot. Its weapon
					// goes to _equipment2 and its job to _equipment1, and the stats are copied
					// field by field.
					var jobParam = GetJobParam(_currentCardDeck, null, string.Empty, advantageLevel);
					_equipment2 = jobParam._weapon;
					_equipment1 = jobParam._job;
					_hp = jobParam._hp;
					_power = jobParam._power;
					_pierce = jobParam._pierce;
					_link = jobParam._link;
					_critical = jobParam._critical;
					_speed = jobParam._speed;
					_guard = jobParam._guard;
					// Auto ability ids 205, 206 and 207 carry the exp, gill and seed strengthen
					// values respectively. Each ability_param is cast to uint, and an absent id
					// leaves its value at zero.
					if(jobParam.autoAbility.ContainsKey(205))
					{
						strengthen_exp = (uint)jobParam.autoAbility[205].ability_param;
					}
					if (jobParam.autoAbility.ContainsKey(206))
					{
						strengthen_gill = (uint)jobParam.autoAbility[206].ability_param;
					}
					if (jobParam.autoAbility.ContainsKey(207))
					{
						strengthen_seed = (uint)jobParam.autoAbility[207].ability_param;
					}

					// Each main-deck auto ability is prepared with SetupDeck. The sub and party
					// blocks below call SetupSubDeck and SetupPartyDeck instead, so each ability
					// is told which deck it belongs to.
					foreach (var ab in jobParam.autoAbility.Values)
					{
						ab.SetupDeck();
					}
				}
			}

			// The sub deck follows the same steps at slot _currentCardDeck + 12. It gets its own
			// advantage check but does not set strengthen values.
			jobInfo = _jobCardInfo[_mainCardDeck[_currentCardDeck + 12]];
			if( jobInfo.local_index >= 0 )
			{
				var supports = new CardInfo[4]
				{
					_supportCardDeck[_currentCardDeck+12,0] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck+12,0]]
						: null,
					_supportCardDeck[_currentCardDeck+12,1] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck+12,1]]
						: null,
					_supportCardDeck[_currentCardDeck+12,2] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck+12,2]]
						: null,
					_supportCardDeck[_currentCardDeck+12,3] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck+12,3]]
						: null,
				};

				var data = RecordSheet9.Find(jobInfo.card_name);
				if (data != null)
				{
					_jobAttribute_sub = (uint)data.GetGroup();
					int advantageLevel = 0;
					TemporarySaveData temp = Api.GetTemporarySaveData();
					if (temp != null && temp.hash != 0 && temp.advantageJob == _jobAttribute_sub)
					{
						advantageLevel = temp.advantageLevel;
						_jobLevel_sub += (ushort)advantageLevel;
					}

					var jobParam = GetJobParam(_currentCardDeck + 12, null, string.Empty, advantageLevel);
					_equipment2_sub = jobParam._weapon;
					_equipment1_sub = jobParam._job;
					_hp_sub = jobParam._hp;
					_power_sub = jobParam._power;
					_pierce_sub = jobParam._pierce;
					_link_sub = jobParam._link;
					_critical_sub = jobParam._critical;
					_speed_sub = jobParam._speed;
					_guard_sub = jobParam._guard;

					foreach (var ab in jobParam.autoAbility.Values)
					{
						ab.SetupSubDeck();
					}
				}
			}

			// The party deck is selected by _currentCardDeck2 rather than _currentCardDeck. It
			// always passes advantage level 0, so no advantage bonus reaches its stats or job
			// level.
			jobInfo = _jobCardInfo[_mainCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT]];
			if (jobInfo.local_index >= 0)
			{
				var supports = new CardInfo[4]
				{
					_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,0] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,0]]
						: null,
					_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,1] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,1]]
						: null,
					_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,2] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,2]]
						: null,
					_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,3] != 65535
						? _cardInfo[_supportCardDeck[_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT,3]]
						: null,
				};

				var data = RecordSheet9.Find(jobInfo.card_name);
				if (data != null)
				{
					_jobAttribute_party = (uint)data.GetGroup();
					var jobParam = GetJobParam(_currentCardDeck2 + DbManager.CARD_DECK_PARTY_SLOT, null, string.Empty, 0);
					_equipment2_party = jobParam._weapon;
					_equipment1_party = jobParam._job;
					_hp_party = jobParam._hp;
					_power_party = jobParam._power;
					_pierce_party = jobParam._pierce;
					_link_party = jobParam._link;
					_critical_party = jobParam._critical;
					_speed_party = jobParam._speed;
					_guard_party = jobParam._guard;
					foreach(var ab in jobParam.autoAbility.Values)
					{
						ab.SetupPartyDeck();
					}
				}
			}

			// The hash is refreshed only after every stat field above has been written.
			_playerHash = getPlayerStatusHash();
		}

		/// <summary>
		/// Fills the stat arrays for three party NPCs, indices 0 to 2. Each index reads deck slot i
		/// + 36, so NPC 1 uses slot 37. The index is cast directly to PARTY_MEMBER_TYPE when the HP
		/// is pushed.
		/// </summary>
		public void CalcPartyPlayerStatus()
		{
			// Party job card parameters are cleared before any NPC is recalculated.
			ClearPartyJobCardParameters();

			for ( int i = 0; i < 3; i++ )
			{
				// Each NPC's stats are zeroed and its attribute set to 1 before the lookup, so an
				// NPC without a job card or record reports zeros.
				_hp_npc[i] = 0;
				_power_npc[i] = 0;
				_pierce_npc[i] = 0;
				_link_npc[i] = 0;
				_critical_npc[i] = 0;
				_speed_npc[i] = 0;
				_guard_npc[i] = 0;
				_jobAttribute_npc[i] = 1;

				// Job info comes from Party.Api rather than from _mainCardDeck and _jobCardInfo.
				var jobInfo = Party.Api.GetPartyJobCardInfo(i);

				if (jobInfo.local_index >= 0)
				{
					var data = RecordSheet9.Find(jobInfo.card_name);
					if (data != null)
					{
						_jobAttribute_npc[i] = (uint)data.GetGroup();
						var jobParam = GetJobParam(i + 36, null, string.Empty, 0);
						// The NPC job level adds the job param's _add_level to the deck's job
						// level. For example, 12 plus an _add_level of 2 gives 14.
						_jobLevel_npc[i] = (System.UInt16)(GetJobLevel(i + 36, false) + jobParam._add_level);
						_equipment2_npc[i] = jobParam._weapon;
						_equipment1_npc[i] = jobParam._job;
						_hp_npc[i] = jobParam._hp;
						_power_npc[i] = jobParam._power;
						_pierce_npc[i] = jobParam._pierce;
						_link_npc[i] = jobParam._link;
						_critical_npc[i] = jobParam._critical;
						_speed_npc[i] = jobParam._speed;
						_guard_npc[i] = jobParam._guard;

						// The freshly computed max HP is written as the NPC's current HP, so each
						// recalculation refills that NPC.
						Party.Api.SetCurrentHp((Party.Api.PARTY_MEMBER_TYPE)i, (int)_hp_npc[i]);
					}
				}
			}
		}

		/// <summary>
		/// Writes one stored value. Types not listed here, including MagicStone, are ignored
		/// without error.
		/// </summary>
		public void SetParameter(ParameterType type, int value)
		{
			switch (type)
			{
				case ParameterType.Stamina:
					// Stamina is clamped only from above, so setting 120 with a max of 100 stores
					// 100. Values below zero are not raised.
					_stamina = value;
					if (_stamina >= _staminaMax)
					{
						_stamina = _staminaMax;
					}
					break;
				case ParameterType.MagicStone:
					break;
				// The level is stored first, then job card parameters are cleared, then stats are
				// recomputed. CalcPlayerStatus needs the new _level to find the right level
				// record.
				case ParameterType.Level:
					_level = value;
					ClearJobCardParameters();
					CalcPlayerStatus();
					break;
				case ParameterType.StaminaMax:
					// Changing the max does not re-clamp the stamina already stored.
					_staminaMax = value;
					break;
				case ParameterType.Experience:
					_experience = (uint)value;
					break;
				case ParameterType.Current_Hp:
				// Both the solo and party current-HP types write the same _current_hp field.
				case ParameterType.Current_Hp_Party:
					_current_hp = (uint)value;
					break;

				// NPC current HP is not stored here but forwarded to Party.Api, which also serves
				// it back in GetParameter.
				case ParameterType.Current_Hp_PartyNpc1_Party:
					Party.Api.SetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1, value);
					break;
				case ParameterType.Current_Hp_PartyNpc2_Party:
					Party.Api.SetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2, value);
					break;
				case ParameterType.Current_Hp_PartyNpc3_Party:
					Party.Api.SetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3, value);
					break;

				case ParameterType.Current_Ability_Point:
					_current_ability_point = (uint)value;
					break;
				case ParameterType.Current_Ability_Point_Sub:
					_current_ability_point_sub = (uint)value;
					break;
				case ParameterType.Current_Job:
					_current_job = (uint)value;
					break;
				case ParameterType.Gill:
					_gill = (uint)value;
					break;
			}
		}

		/// <summary>
		/// Reads one value by type. If IsCheckStatusHash fails, every type returns 1 before the
		/// switch runs. Several cases recurse into this method to alias or select another type.
		/// </summary>
		public int GetParameter(ParameterType type)
		{
			if( !IsCheckStatusHash() )
			{
				return 1;
			}
			// Any type without a case falls through the switch and returns this 0.
			int ans = 0;

			switch (type)
			{
				case ParameterType.Stamina:
					ans = _stamina;
					break;
				case ParameterType.MultiStamina:
					ans = _multi_stamina;
					break;
				case ParameterType.StaminaNow:
					// Current stamina is derived by Api.GetStaminaInfo from the stored stamina,
					// the max and the decrement time. The remaining-time output is discarded, and
					// the inputs are read through Api.GetParameter rather than directly from
					// fields.
					int lastStamina;
					int staminaTotalMax = Api.GetParameter(ParameterType.StaminaMax);
					TimeSpan remainTime;
					Api.GetStaminaInfo(out lastStamina, staminaTotalMax, out remainTime, Api.GetParameter(ParameterType.Stamina), Instance._staminaDecTime);
					ans = lastStamina;
					break;
				// Multi stamina uses the same derivation with the multi max, the multi stamina and
				// its own decrement time.
				case ParameterType.MultiStaminaNow:
					int lastMultiStamina;
					int multiStaminaTotalMax = Api.GetParameter(ParameterType.MultiStaminaMax);
					TimeSpan multiRemainTime;
					Api.GetStaminaInfo(out lastMultiStamina, multiStaminaTotalMax, out multiRemainTime, Api.GetParameter(ParameterType.MultiStamina), Instance._multi_staminaDecTime);
					ans = lastMultiStamina;
					break;
				case ParameterType.MagicStone:
					// The total adds the four paid buckets to the service stones before casting to
					// int. The result is then capped at 999999999.
					ans = (int)(_magicStone[0] +
									_magicStone[1] +
									_magicStone[2] +
									_magicStone[3] +
									_serviceMagicStone);
					if (ans >= 999999999)
					{
						ans = 999999999;
					}
					break;
				case ParameterType.MagicStonePay:
					// The paid-only sum has no cap, unlike the combined MagicStone total.
					ans = (int)(_magicStone[0] +
									_magicStone[1] +
									_magicStone[2] +
									_magicStone[3]);
					break;
				case ParameterType.MagicStoneFree:
					ans = (int)_serviceMagicStone;
					break;
				case ParameterType.Level:
					ans = _level;
					break;
				case ParameterType.MultiLevel:
					ans = _multi_level;
					break;

				// The current region's SheetData2 record decides the source. A cost of 7 returns
				// the multi level, any other cost returns the solo level. The same test repeats in
				// each region-based StepResult case below.
				case ParameterType.StepResultLevel:
					var td = SheetData2.Find(Api.GetRegionName());
					if (td.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiLevel);
					}

					return GetParameter(ParameterType.Level);

				case ParameterType.StaminaMax:
					ans = _staminaMax;
					break;
				case ParameterType.MultiStaminaMax:
					ans = _multi_staminaMax;
					break;

				case ParameterType.StepResultStaminaMax:
					var sd = SheetData2.Find(Api.GetRegionName());
					if (sd.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiStaminaMax);
					}

					return GetParameter(ParameterType.StaminaMax);

				case ParameterType.Experience:
					ans = (int)_experience;
					break;
				case ParameterType.MultiExperience:
					ans = (int)_multi_experience;
					break;
				// Solo reserve is returned as stored.
				case ParameterType.ExperienceReserve:
					ans = _experience_reserve;
					break;
				case ParameterType.MultiExperienceReserve:
					var mnextLevelExp = Api.GetNextMultiLevelExperience(0);
					// Multi reserve is derived as the next multi level's experience minus the
					// stored multi reserve, so 500 minus 120 gives 380.
					ans = (int)mnextLevelExp - (int)_multi_experience_reserve;
					break;
				case ParameterType.ExperienceConvert:
					// The converted value is GetTotalLevelExperience(-1) plus
					// GetNextLevelExperience(0) minus ExperienceReserve. With 1000, 200 and 50
					// that gives 1150.
					var nextLevelExp = Api.GetNextLevelExperience(0);
					var totalLevelExp = Api.GetTotalLevelExperience(-1);
					ans = (int)(totalLevelExp + nextLevelExp - GetParameter(ParameterType.ExperienceReserve));
					break;
				case ParameterType.MultiExperienceConvert:
					// The multi form uses the multi totals and subtracts the derived
					// MultiExperienceReserve, not a stored field.
					var mnextLevelExpConvert = Api.GetNextMultiLevelExperience(0);
					var totalMultiLevelExp = Api.GetTotalMultiLevelExperience(-1);
					ans = (int)(totalMultiLevelExp + mnextLevelExpConvert - GetParameter(ParameterType.MultiExperienceReserve));
					break;
				case ParameterType.StepResultExperienceConvert:
					var ed = SheetData2.Find(Api.GetRegionName());
					if (ed.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiExperienceConvert);
					}

					return GetParameter(ParameterType.ExperienceConvert);

				case ParameterType.Hp:
					ans = (int)_hp;
					break;
				case ParameterType.Hp_Sub:
					ans = (int)_hp_sub;
					break;
				case ParameterType.Hp_Party:
					ans = (int)_hp_party;
					break;
				case ParameterType.Hp_PartyNpc1:
					ans = (int)_hp_npc[0];
					break;
				case ParameterType.Hp_PartyNpc2:
					ans = (int)_hp_npc[1];
					break;
				case ParameterType.Hp_PartyNpc3:
					ans = (int)_hp_npc[2];
					break;
				// Multi HP aliases the party deck's HP. The other Multi stat cases below alias
				// their _Party counterparts in the same way.
				case ParameterType.MultiHp:
					ans = GetParameter(ParameterType.Hp_Party);
					break;
				case ParameterType.StepResultHpConvert:
					var h = SheetData2.Find(Api.GetRegionName());
					if (h.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiHp);
					}

					return GetParameter(ParameterType.Hp);

				// Only the solo current-HP type is read here. Current_Hp_Party can be written but
				// has no read case, so it returns 0.
				case ParameterType.Current_Hp:
					ans = (int)_current_hp;
					break;
				// NPC current HP is fetched from Party.Api, where SetParameter and
				// CalcPartyPlayerStatus put it.
				case ParameterType.Current_Hp_PartyNpc1_Party:
					ans = (int)Party.Api.GetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1);
					break;
				case ParameterType.Current_Hp_PartyNpc2_Party:
					ans = (int)Party.Api.GetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2);
					break;
				case ParameterType.Current_Hp_PartyNpc3_Party:
					ans = (int)Party.Api.GetCurrentHp(Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3);
					break;

				case ParameterType.Current_Ability_Point:
					ans = (int)_current_ability_point;
					break;
				case ParameterType.Current_Ability_Point_Sub:
					ans = (int)_current_ability_point_sub;
					break;
				case ParameterType.Current_Job:
					ans = (int)_current_job;
					break;
				case ParameterType.Gill:
					ans = (int)_gill;
					break;
				// Main and sub job levels include any advantage bonus added in CalcPlayerStatus.
				case ParameterType.JobLevel:
					ans = _jobLevel;
					break;
				case ParameterType.JobLevel_Sub:
					ans = _jobLevel_sub;
					break;
				case ParameterType.JobLevel_Party:
					ans = _jobLevel_party;
					break;
				case ParameterType.JobLevel_PartyNpc1:
					ans = _jobLevel_npc[0];
					break;
				case ParameterType.JobLevel_PartyNpc2:
					ans = _jobLevel_npc[1];
					break;
				case ParameterType.JobLevel_PartyNpc3:
					ans = _jobLevel_npc[2];
					break;
				case ParameterType.JobAttribute:
					ans = (int)_jobAttribute;
					break;
				case ParameterType.JobAttribute_Sub:
					ans = (int)_jobAttribute_sub;
					break;
				case ParameterType.JobAttribute_Party:
					ans = (int)_jobAttribute_party;
					break;
				case ParameterType.JobAttribute_PartyNpc1:
					ans = (int)_jobAttribute_npc[0];
					break;
				case ParameterType.JobAttribute_PartyNpc2:
					ans = (int)_jobAttribute_npc[1];
					break;
				case ParameterType.JobAttribute_PartyNpc3:
					ans = (int)_jobAttribute_npc[2];
					break;
				case ParameterType.Power:
					ans = (int)_power;
					break;
				case ParameterType.Power_Sub:
					ans = (int)_power_sub;
					break;
				case ParameterType.Power_Party:
					ans = (int)_power_party;
					break;
				case ParameterType.Power_PartyNpc1:
					ans = (int)_power_npc[0];
					break;
				case ParameterType.Power_PartyNpc2:
					ans = (int)_power_npc[1];
					break;
				case ParameterType.Power_PartyNpc3:
					ans = (int)_power_npc[2];
					break;
				case ParameterType.MultiPower:
					ans = GetParameter(ParameterType.Power_Party);
					break;
				case ParameterType.StepResultPowerConvert:
					var pow = SheetData2.Find(Api.GetRegionName());
					if (pow.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiPower);
					}

					return GetParameter(ParameterType.Power);

				case ParameterType.Pierce:
					ans = (int)_pierce;
					break;
				case ParameterType.Pierce_Sub:
					ans = (int)_pierce_sub;
					break;
				case ParameterType.Pierce_Party:
					ans = (int)_pierce_party;
					break;
				case ParameterType.Pierce_PartyNpc1:
					ans = (int)_pierce_npc[0];
					break;
				case ParameterType.Pierce_PartyNpc2:
					ans = (int)_pierce_npc[1];
					break;
				case ParameterType.Pierce_PartyNpc3:
					ans = (int)_pierce_npc[2];
					break;
				case ParameterType.MultiPierce:
					ans = GetParameter(ParameterType.Pierce_Party);
					break;
				case ParameterType.StepResultPierceConvert:
					var pie = SheetData2.Find(Api.GetRegionName());
					if (pie.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiPierce);
					}

					return GetParameter(ParameterType.Pierce);

				case ParameterType.Link:
					ans = (int)_link;
					break;
				case ParameterType.Link_Sub:
					ans = (int)_link_sub;
					break;
				case ParameterType.Link_Party:
					ans = (int)_link_party;
					break;
				case ParameterType.Link_PartyNpc1:
					ans = (int)_link_npc[0];
					break;
				case ParameterType.Link_PartyNpc2:
					ans = (int)_link_npc[1];
					break;
				case ParameterType.Link_PartyNpc3:
					ans = (int)_link_npc[2];
					break;
				case ParameterType.MultiLink:
					ans = GetParameter(ParameterType.Link_Party);
					break;
				case ParameterType.StepResultLinkConvert:
					var link = SheetData2.Find(Api.GetRegionName());
					if (link.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiLink);
					}
					return GetParameter(ParameterType.Link);
				// Critical cases return the raw value divided by 5 with integer division, so a raw
				// 23 reads as 4. The CriticalValue cases return the raw number.
				case ParameterType.Critical:
					ans = (int)(_critical / 5u);
					break;
				case ParameterType.Critical_Sub:
					ans = (int)(_critical_sub / 5u);
					break;
				case ParameterType.Critical_Party:
					ans = (int)(_critical_party / 5u);
					break;
				case ParameterType.Critical_PartyNpc1:
					ans = (int)(_critical_npc[0] / 5u);
					break;
				case ParameterType.Critical_PartyNpc2:
					ans = (int)(_critical_npc[1] / 5u);
					break;
				case ParameterType.Critical_PartyNpc3:
					ans = (int)(_critical_npc[2] / 5u);
					break;
				case ParameterType.MultiCritical:
					ans = GetParameter(ParameterType.Critical_Party);
					break;
				case ParameterType.StepResultCriticalConvert:
					var cri = SheetData2.Find(Api.GetRegionName());
					if (cri.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiCritical);
					}

					return GetParameter(ParameterType.Critical);

				// These return the undivided critical values that the Critical cases scale down.
				case ParameterType.CriticalValue:
					ans = (int)_critical;
					break;
				case ParameterType.CriticalValue_Sub:
					ans = (int)_critical_sub;
					break;
				case ParameterType.CriticalValue_Party:
					ans = (int)_critical_party;
					break;
				case ParameterType.CriticalValue_PartyNpc1:
					ans = (int)_critical_npc[0];
					break;
				case ParameterType.CriticalValue_PartyNpc2:
					ans = (int)_critical_npc[1];
					break;
				case ParameterType.CriticalValue_PartyNpc3:
					ans = (int)_critical_npc[2];
					break;
				case ParameterType.Speed:
					ans = (int)_speed;
					break;
				case ParameterType.Speed_Sub:
					ans = (int)_speed_sub;
					break;
				case ParameterType.Speed_Party:
					ans = (int)_speed_party;
					break;
				case ParameterType.Speed_PartyNpc1:
					ans = (int)_speed_npc[0];
					break;
				case ParameterType.Speed_PartyNpc2:
					ans = (int)_speed_npc[1];
					break;
				case ParameterType.Speed_PartyNpc3:
					ans = (int)_speed_npc[2];
					break;
				case ParameterType.MultiSpeed:
					ans = GetParameter(ParameterType.Speed_Party);
					break;
				case ParameterType.StepResultSpeedConvert:
					var sp = SheetData2.Find(Api.GetRegionName());
					if (sp.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiSpeed);
					}

					return GetParameter(ParameterType.Speed);

				// Guard is scaled like critical: raw divided by 5, truncated, so a raw 9 reads as
				// 1. The GuardValue cases return the raw number.
				case ParameterType.Guard:
					ans = (int)(_guard / 5u);
					break;
				case ParameterType.Guard_Sub:
					ans = (int)(_guard_sub / 5u);
					break;
				case ParameterType.Guard_Party:
					ans = (int)(_guard_party / 5u);
					break;
				case ParameterType.Guard_PartyNpc1:
					ans = (int)(_guard_npc[0] / 5u);
					break;
				case ParameterType.Guard_PartyNpc2:
					ans = (int)(_guard_npc[1] / 5u);
					break;
				case ParameterType.Guard_PartyNpc3:
					ans = (int)(_guard_npc[2] / 5u);
					break;
				case ParameterType.MultiGuard:
					ans = GetParameter(ParameterType.Guard_Party);
					break;
				case ParameterType.StepResultGuardConvert:
					var g = SheetData2.Find(Api.GetRegionName());
					if (g.GetCost() == 7)
					{
						return GetParameter(ParameterType.MultiGuard);
					}
					return GetParameter(ParameterType.Guard);

				case ParameterType.GuardValue:
					ans = (int)_guard;
					break;
				case ParameterType.GuardValue_Sub:
					ans = (int)_guard_sub;
					break;
				case ParameterType.GuardValue_Party:
					ans = (int)_guard_party;
					break;
				case ParameterType.GuardValue_PartyNpc1:
					ans = (int)_guard_npc[0];
					break;
				case ParameterType.GuardValue_PartyNpc2:
					ans = (int)_guard_npc[1];
					break;
				case ParameterType.GuardValue_PartyNpc3:
					ans = (int)_guard_npc[2];
					break;
				// The solo strengthen values come from main-deck abilities 205 to 207 set in
				// CalcPlayerStatus.
				case ParameterType.Strengthen_Exp:
					ans = (int)strengthen_exp;
					break;
				case ParameterType.Strengthen_Gill:
					ans = (int)strengthen_gill;
					break;
				case ParameterType.Strengthen_Seed:
					ans = (int)strengthen_seed;
					break;
				case ParameterType.MultiStrengthen_Exp:
					ans = (int)multi_strengthen_exp;
					break;
				case ParameterType.MultiStrengthen_Gill:
					ans = (int)multi_strengthen_gill;
					break;
				case ParameterType.MultiStrengthen_Seed:
					ans = (int)multi_strengthen_seed;
					break;
				// The strengthen StepResult cases choose multi values when Field.Api.IsCoop is
				// true. They do not use the region cost test of the other StepResult cases.
				case ParameterType.StepResult_Strengthen_Exp:
					if (Field.Api.IsCoop())
					{
						return GetParameter(ParameterType.MultiStrengthen_Exp);
					}

					return GetParameter(ParameterType.Strengthen_Exp);
				case ParameterType.StepResult_Strengthen_Gill:
					if (Field.Api.IsCoop())
					{
						return GetParameter(ParameterType.MultiStrengthen_Gill);
					}

					return GetParameter(ParameterType.Strengthen_Gill);
				case ParameterType.StepResult_Strengthen_Seed:
					if (Field.Api.IsCoop())
					{
						return GetParameter(ParameterType.MultiStrengthen_Seed);
					}

					return GetParameter(ParameterType.Strengthen_Seed);
			}

			return ans;
		}
	}
}
