/*
 * Sets up a battle actor and runs its per-frame player logic. Init branches on the actor kind. An
 * enemy found in the spec sheet gets HP, BP, attributes, power, AI and action count from its
 * record. A player loads deck, HP, mana, card abilities, weapons, revenge damage, status effects,
 * elemental gauge and mana crystals. These come either from party-mode multi-battle data, indexed
 * by m_partySlot, or from single-play battle data split between a main and a sub character. Init
 * reads fields such as chara, m_playerFlag, m_playerSub, m_partySlot, m_partyMemberType and
 * m_statusEffect, so they must be ready before it runs. Suspend and Resume take the actor out of
 * BattleManager and put it back.
 */
namespace Ixrelin.Battle
{
    using System.Collections.Generic;
	using UBasic = Ixrelin.Battle;
	using Ixrelin.Db;									// for DbManager
	using Ixrelin.DataSheet;
	using Ixrelin.App;									// for IBaseActor
	using AppApi = Ixrelin.App.Api;
	using BattleDbApi = Ixrelin.Db.Api;
	using DbApi = Ixrelin.Db.Api;
	using GuiApi = Ixrelin.Gui.Api;
	using FieldApi = Ixrelin.Field.Api;
	using PartyApi = Ixrelin.Party.Api;
	using EffectHandle = Ixrelin.Effect.Api.EffectHandle;

	public partial class BattleActor : System.IDisposable, IBaseActor
	{
        /// <summary>
        /// Stores the ids before the spec record is looked up. The enemy block runs only when a
        /// record is found and IsEnemy holds, and the player block runs when m_playerFlag is set.
        /// The character component is enabled last in either case.
        /// </summary>
        public void Init(string btCharaSpecId="", int lv = 0, int enemyIndex = -1, int guardianIndex = -1)
		{
			m_btCharaSpecId = btCharaSpecId;
			m_enemyIndex = enemyIndex;
			m_guardianIndex = guardianIndex;

			ConfigSheet2.Record bcs = GetBattleCharaSpecElem();
			if (bcs != null && IsEnemy()) {
				float hpRate = 0.0f;
				float attackRate = 0.0f;
				float bpRate = 0.0f;
                BattleUtility.GetLvAdjusts( bcs , out hpRate, out bpRate, out attackRate );

				// Adding 0.5 before the int cast rounds positive values to the nearest integer, so
				// a level of 37 with an hpRate of 2.5 gives 92.5 + 0.5 = 93.
				m_hpMax	= (int)(bcs.GetLevel() * hpRate + 0.5f);
				m_hp = m_hpMax;

				m_bpMax	= (int)(bcs.GetCost() * bpRate + 0.5f);
				m_bp = m_bpMax;

				m_enemyIndex = enemyIndex;
				m_guardianIndex = guardianIndex;
	
				if (0 != bcs.GetAttributeRandomType()) {
					// The random value modulo 4 picks one of the bits 1, 2, 4 or 8. A random value
					// of 10 gives 10 % 4 = 2, which becomes bit 4.
					m_elementAttributeBit = (ushort)(1 << (int)(UBasic.Api.GetRandomUnsignedInteger() % 4 ));
					m_randomAttribute = true;

					// Random types 1 and 3 hide the rolled attribute, and type 3 also makes the
					// actor absorb that same element. Any other nonzero type rolls an element that
					// stays visible.
					if (bcs.GetAttributeRandomType() == 1 || bcs.GetAttributeRandomType() == 3) {
						m_unknownAttribute = true;
					}
					if (bcs.GetAttributeRandomType() == 3) {
						m_absorbAttributeBit =  m_elementAttributeBit;
					}
				}  else {
					BattleUtility.GetAttributeBit( bcs , out m_elementAttributeBit, out m_absorbAttributeBit );
				}

				if( 0 != bcs.GetBpSpecialCalc() ) {
					m_bpSpecialCalc = true;
				}
				// Power is truncated without the +0.5 rounding used for HP and BP.
				m_power = (int)(bcs.GetRank() * attackRate);

				m_defense = bcs.GetTier();

				if( !string.IsNullOrEmpty( bcs.GetAiName() ) ) {
					m_ai = new BattleAi( bcs.GetAiName(), this );
				}
				// The action count comes from the record's flags and is raised to at least 1.
				m_actionNumMax = bcs.GetFlags();

				if (m_actionNumMax < 1) {
					m_actionNumMax = 1;
				}
				// A nonzero weight overwrites only the Y position of the root bone. X and Z stay
				// unchanged, and nothing happens if the bone is not found.
				if (bcs.GetWeight() != 0.0f) {
					UnityEngine.Transform parentTrans = chara.GetBoneTransform("root");
					if (parentTrans) {
						UnityEngine.Vector3 t = parentTrans.position;
						t.y = bcs.GetWeight();
						parentTrans.position = t;
					}
				}
				if (bcs.GetFlagC() > 0) {
					UnitSheet2.UnitRecord itemSpec = UnitSheet2.Find(chara.spec);
					if (null != itemSpec) {
						m_visibleGroupNodeBits = (uint)itemSpec.GetIndex();
					}
				}
			}
			if (m_playerFlag) {
				chara.OnSendTrigger( Character.Trigger.Trigger_Aggressive , 0 );

				chara.SetFlag(Character.Flag.GroundFit);

				int deck;
				int suffix = 0;

				// In party mode the deck starts at the current deck plus 24. The first party entry
				// whose type matches this member replaces the deck, the parameter suffix and the
				// member name.
				if (AppApi.IsPartyMode() == true) {
					deck = BattleDbApi.GetCurrentCardDeck2() + 24;

					int[] ptArray = PartyApi.GetPartyType();
					int[] ptpArray = PartyApi.GetPartyDeckSlot();
					int[] pptypeArray = PartyApi.GetPartyParameterType();

					for (int i=0 ; i<ptArray.Length ; i++) {
						if ((int)m_partyMemberType == ptArray[i]) {
							deck = ptpArray[i];
							suffix = pptypeArray[i];
							m_partyMemberName = PartyApi.GetPlayerName(i);
							break;
						}
					}
				}
				else {
					// In single play the sub character uses the deck 12 slots later and a suffix
					// of 1000. A lookup such as NTT_Current_Hp + 1000 then reads the sub
					// character's parameter block.
					deck = BattleDbApi.GetCurrentCardDeck();

					if (m_playerSub == true) {
						deck += 12;
						suffix = 1000;
					}
				}
				m_deck = deck;
				m_hpMax = BattleDbApi.GetParameter((DbManager.ParameterType)((int)DbManager.ParameterType.NTT_Current_Hp + suffix));

                DbManager.BattleData battleData = BattleDbApi.GetBattleData();
                DbManager.MultiBattleData multiBattleData = BattleDbApi.GetMultiBattleData();
                if (AppApi.IsPartyMode() == true) {
					m_hp = multiBattleData.playerHp[m_partySlot];
					m_manaUseNum = (int)multiBattleData.manaUseNum[m_partySlot];
				}
				else {
					// A Current_Job of 0 means the main character is active. Only the active
					// character of main and sub resumes its saved HP, and the other one starts at
					// full HP.
					if ((BattleDbApi.GetParameter(DbManager.ParameterType.Current_Job) == 0 && m_playerSub == false)
					||  (BattleDbApi.GetParameter(DbManager.ParameterType.Current_Job) != 0 && m_playerSub == true)) {
						m_hp = BattleDbApi.GetParameter(DbManager.ParameterType.Current_Hp);
					}
					else {
						m_hp = m_hpMax;
					}
					m_manaUseNum = BattleDbApi.GetParameter((DbManager.ParameterType)((int)DbManager.ParameterType.NTT_UseMana + suffix));
				}
				// BP is taken from the unscaled HP before HP is scaled, so the order matters. With
				// hpMax 1000 and jobLv 20, BP is 1000 * 1.2 = 1200 and HP is 1000 * 3.0 = 3000.
				if (BattleManager.Instance.PvpTest) {
					int jobLv = BattleDbApi.GetJobLevel(m_deck);

					m_bpMax = (int)(m_hpMax * (1f + (jobLv * 0.01f)));
					m_bp = m_bpMax;
					m_hpMax = (int)(m_hpMax * (1f + (jobLv * 0.1f)));
					m_hp = m_hpMax;
				}

                m_jobType = (DbApi.JOB_TYPE)BattleDbApi.GetParameter((DbManager.ParameterType)((int)DbManager.ParameterType.NTT_JobType + suffix));

                DbManager.JobCardInfo jobCardInfo = BattleDbApi.GetJobCardInfoSlot(deck);
				if (null != jobCardInfo) {
					// The cap comes from a resident integer whose key ends in the job ability
					// level, and it defaults to 100. Carried-over mana use is clipped to this cap.
					m_jobAbilityUseManaUseNum = FieldApi.GetResidentInteger("jobAbilityUseManaUseNumLv" + (jobCardInfo.job_ability_level), 100 );

					if( m_manaUseNum > m_jobAbilityUseManaUseNum ) {
						m_manaUseNum = m_jobAbilityUseManaUseNum;
					}
					dsElementJobCard = jobCardInfo.getJobCard();
				}
                // The equipped job record supplies the ids of the job ability and of the normal
                // attack. When no record is found, both stay as they were, and dsElementJob is
                // still set to null.
                RecordSheet9.Record specElementJob = RecordSheet9.Find(BattleDbApi.GetEquipment2(deck, DbApi.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
				if (null != specElementJob) {
					m_jobAbilityId = specElementJob.GetSkillName();
					m_normalAttackAbilityId = specElementJob.GetFlavorText();
				}

                dsElementJob = specElementJob;
				// Slots 0 to 3 hold deck cards and slot 4 holds the friend card. Each slot starts
				// as an empty CardAbilityInfo, so later reads never hit null.
				m_cardAbilityInfos = new CardAbilityInfo[5];
				for (int i = 0; i < m_cardAbilityInfos.Length; i++) {
					m_cardAbilityInfos[i] = new CardAbilityInfo();
				}
				{
					sbyte[] cac = null;
					ushort[] cau = null;

					// Party mode copies row m_partySlot of the 2D arrays. If there is no
					// multi-battle data, the copies stay all zero.
					if (AppApi.IsPartyMode() == true) {
						cac = new sbyte[5];
						cau = new ushort[5];

						if (multiBattleData != null) {
							for (int i=0 ; i<5 ; i++) {
								cac[i] = multiBattleData.cardAbilityChargeTurns[m_partySlot, i];
								cau[i] = multiBattleData.cardAbilityUseCounts[m_partySlot, i];
							}
						}
					}
					else if (m_playerSub == false) {
						cac = battleData.cardAbilityChargeTurns;
						cau = battleData.cardAbilityUseCounts;
					}
					else {
						cac = battleData.subCardAbilityChargeTurns;
						cau = battleData.subCardAbilityUseCounts;
					}
                    DbManager.CardInfo[] ci = BattleDbApi.GetCardInfoSlot(deck);
					// Only the first four deck cards are read. A null card keeps its default
					// entry, and no charge turns or use counts are copied for it.
					for (int c = 0; c < 4; c++) {
						DbManager.CardInfo cardInfo = ci[c];
						if (null != cardInfo) {
							m_cardAbilityInfos[c] = GetCardAbilityInfo(cardInfo);
							m_cardAbilityInfos[c].chargeTurn = cac[c];
							m_cardAbilityInfos[c].useCount = cau[c];
						}
					}
					// The friend card exists only outside party mode and reads index 4 of the
					// charge and use arrays.
					if (AppApi.IsPartyMode() == false) {
                        DbManager.CardInfo cardInfo = BattleDbApi.GetFriendCard();
						if (null != cardInfo) {
							m_cardAbilityInfos[4] = GetCardAbilityInfo(cardInfo);
							m_cardAbilityInfos[4].chargeTurn = cac[4];
							m_cardAbilityInfos[4].useCount = cau[4];
						}
					}
				}
				m_autoAbilityDictionary = BattleDbApi.GetAutoAbility(deck);

				// Two weapon objects are looked up: the weapon name plus "_battle", and the name
				// plus "2_battle". The sub character adds "_sub", and party member types 0 to 2
				// add the digit 2 to 4. For example, party type 1 gives the suffix "_battle3".
				m_weaponGameObject = new UnityEngine.GameObject[2];
				string weaponPath = BattleDbApi.GetPlayerWeaponName() + "_battle";
				if (m_playerSub == true) {
					weaponPath += "_sub";
				}
				if (AppApi.IsPartyMode() == true && 0 <= (int)m_partyMemberType && (int)m_partyMemberType <= 2) {
					weaponPath += ((int)m_partyMemberType + 2).ToString();
				}
				m_weaponGameObject[0] = AppApi.FindChrGameObject(weaponPath);

				weaponPath = BattleDbApi.GetPlayerWeaponName() + "2_battle";
				if (m_playerSub == true) {
					weaponPath += "_sub";
				}
				if (AppApi.IsPartyMode() == true && 0 <= (int)m_partyMemberType && (int)m_partyMemberType <= 2) {
					weaponPath += ((int)m_partyMemberType + 2).ToString();
				}
				m_weaponGameObject[1] = AppApi.FindChrGameObject(weaponPath);

				// The effect mesh is taken only from the first weapon, from a descendant named by
				// the weapon spec plus "_eff".
				string weaponCharaSpec = GetWeaponCharaSpec();
				if (!string.IsNullOrEmpty(weaponCharaSpec) && m_weaponGameObject[0]) {
					UnityEngine.Transform tr = CustomTransform.FindDeep(m_weaponGameObject[0].transform, weaponCharaSpec + "_eff");
					if (tr && tr.gameObject) {
						UnityEngine.MeshFilter mf = tr.gameObject.GetComponent<UnityEngine.MeshFilter>();
						if (mf) {
							m_weaponEffectMesh = mf.sharedMesh;
						}
					}
				}

				m_weaponEffectHandle = new EffectHandle[2];

				m_revengeDamages = new int[3];
				if (AppApi.IsPartyMode() == true) {
					if (multiBattleData != null) {
						for (int i=0 ; i<3 ; i++) {
							m_revengeDamages[i] = multiBattleData.playerRevengeDamages[m_partySlot, i];
						}
					}
				}
				else {
                    battleData.playerRevengeDamages.CopyTo(m_revengeDamages, 0);
				}

                // In party mode, every battle after the first runs upkeep here. A living actor
                // with auto-ability CS1312 recovers that percent of HpMax, so HpMax 800 at 10
                // percent gives (int)(80 + 0.5) = 80. Revenge damage and enemy-turn-end handling
                // then run.
                if (AppApi.IsPartyMode() == true && !(BattleManager.Instance.IsFirstBattle()))
                {
                    int recoverHpValue;
                    if ((0 < Hp) && (GetAutoAbilityParam(DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1312, out recoverHpValue))) {
						AddHp( (int)(HpMax * recoverHpValue * 0.01f + 0.5f) );
					}
					UpdateRevengeDamage();
					OnEnemyTurnEnd();
				}


				// The maximum is set to the base action count. Party mode then restores the saved
				// count, or on the first battle uses auto-ability 510, capped at the maximum. A
				// PvP test starts with no actions.
				m_actionNum = GetActionNumBase();
				m_actionNumMax = m_actionNum;
				if (AppApi.IsPartyMode() == true) {
					if (multiBattleData != null) {
						m_actionNum = multiBattleData.playerActionNum[m_partySlot];

						DbManager.AutoAbilityItem item;
                        if (BattleManager.Instance.IsFirstBattle() && BattleDbApi.GetAutoAbility(deck).TryGetValue(510, out item))
						{
							m_actionNum = item.ability_param;
							if (m_actionNum>m_actionNumMax)
							{
								m_actionNum = m_actionNumMax;
							}
						}
					}
				}
				else if (BattleManager.Instance.PvpTest) {
					m_actionNum = 0;
				}
				m_commandNum = m_actionNum;

				m_autoAbilityPinchFlags = new bool[(int)PinchType.Max];

				if (AppApi.IsPartyMode() == true) {
					if (multiBattleData != null) {
						// Each nonzero status id becomes a four-value entry of id, turns, state
						// and param. Zero ids mark empty slots and are skipped.
						List<int[]> entryList = new System.Collections.Generic.List<int[]>();
						for (int i=0 ; i<multiBattleData.statusEffectIds.GetLength(1) ; i++) {
							if (multiBattleData.statusEffectIds[m_partySlot, i] != 0) {
								int[] temp = new int[4];
								temp[0] = multiBattleData.statusEffectIds[m_partySlot, i];
								temp[1] = multiBattleData.statusEffectTurns[m_partySlot, i];
								temp[2] = multiBattleData.statusEffectStates[m_partySlot, i];
								temp[3] = multiBattleData.statusEffectParams[m_partySlot, i];
								entryList.Add(temp);
							}
						}

						m_statusEffect.SetEntries( entryList.ToArray() );

						SetEnchantWeaponEffect();
					}

				}
				else {
                    // Only the active character of main and sub restores status effects. The first
                    // and second saved arrays are joined in that order.
                    if ((BattleDbApi.GetParameter(DbManager.ParameterType.Current_Job) == 0 && m_playerSub == false)
					||  (BattleDbApi.GetParameter(DbManager.ParameterType.Current_Job) != 0 && m_playerSub == true)) {
						List<int[]> entryList = new System.Collections.Generic.List<int[]>();
						for (int i=0 ; i<battleData.statusEffectIds.Length ; i++) {
							if (battleData.statusEffectIds[i] != 0) {
								int[] temp = new int[4];
								temp[0] = battleData.statusEffectIds[i];
								temp[1] = battleData.statusEffectTurns[i];
								temp[2] = battleData.statusEffectStates[i];
								temp[3] = battleData.statusEffectParams[i];
								entryList.Add(temp);
							}
						}
						for (int i=0 ; i<battleData.statusEffectIds2.Length ; i++) {
							if (battleData.statusEffectIds2[i] != 0) {
								int[] temp = new int[4];
								temp[0] = battleData.statusEffectIds2[i];
								temp[1] = battleData.statusEffectTurns2[i];
								temp[2] = battleData.statusEffectStates2[i];
								temp[3] = battleData.statusEffectParams2[i];
								entryList.Add(temp);
							}
						}
						m_statusEffect.SetEntries( entryList.ToArray() );

						SetEnchantWeaponEffect();
					}
				}

				m_elementalGauge = new BattleElementalGauge(this);
				if (AppApi.IsPartyMode() == true) {
					if (multiBattleData != null) {
						// Copies the party slot's row of the saved gauge, so its length matches
						// the second dimension of the multi-battle array.
						int[] elementalGauge = new int[multiBattleData.elementalGauge.GetLength(1)];
						for (int i = 0; i < elementalGauge.Length; i++) {
							elementalGauge[i] = multiBattleData.elementalGauge[m_partySlot, i];
						}
						m_elementalGauge.Init( elementalGauge );
					}
				}
				else {
					m_elementalGauge.Init( battleData.elementalGauge );
				}

				m_manaManager = new BattleManaManager();
				if (AppApi.IsPartyMode() == true) {
					if (multiBattleData != null) {
						int[] manaElements = new int[multiBattleData.manaElements.GetLength(1)];
						int manaNum = manaElements.Length;
						int manaZeroElement = manaNum;			// -1が複数存在した時に最小個数の位置が知りたいので
						for (int i = 0; i < manaNum; i++) {
							manaElements[i] = multiBattleData.manaElements[m_partySlot, i];

							if (manaElements[i] == -1 && manaZeroElement == manaNum) {
								manaZeroElement = i;
							}
						}
						int createManaNum = 0;
						// On the first battle with a job card, auto-ability 307 sets how many mana
						// are created. Abilities 339 and 338 then fill the front slots with 7s and
						// then 6s. Attribute abilities 332 + n fill Up-crystal + n when the job
						// uses that attribute, and otherwise add only one created mana whatever
						// their value. A shared index keeps the writes within manaNum: with 5
						// slots, 339 at 2 and 338 at 4 give [7,7,6,6,6].
						if( BattleManager.Instance.IsFirstBattle() && ( null != jobCardInfo) ) {
                            Dictionary<int, DbManager.AutoAbilityItem> autoAbilityDictionary = BattleDbApi.GetAutoAbility(deck);
							DbManager.AutoAbilityItem item;
							if( autoAbilityDictionary.TryGetValue(307, out item ) ) {
								createManaNum = item.ability_param;
							}
							int element = 0;
							if (autoAbilityDictionary.TryGetValue(339, out item))
							{
								int value = item.ability_param;
								for (int i=0;i<value;i++ )
								{
									if (element<manaNum)
									{
										manaElements[element] = 7;
										element++;
									}
								}
							}
							if(autoAbilityDictionary.TryGetValue(338, out item ) ) {
								int value = item.ability_param;
								for (int i=0;i<value;i++ ) {
									if (element<manaNum) {
										manaElements[element] = 6;
										element++;
									}
								}
							}
							ElementAttributeType[] attributeTypes = BattleUtility.GetJobUseAttributeArray( deck, true );

							for( int attributeNum = (int)ElementAttributeType.ElementAttributeType_Up; attributeNum <=(int)ElementAttributeType.ElementAttributeType_Min; attributeNum++  ) {
								if( autoAbilityDictionary.TryGetValue( 332 + attributeNum , out item ) ) {
									int value = item.ability_param;
									bool findJob = false;
									for( int i = 0; i < attributeTypes.Length;i++  ) {
										if( (int)attributeTypes[i] == attributeNum ) {
											findJob = true;
											break;
										}
									}
									if( true == findJob ) {
										for(int i=0;i<value;i++ ) {
											if( element < manaNum ) {
												manaElements[element] = (int)ElementCrystalType.ElementCrystalType_Up + attributeNum;
												element++;
											}
										}
									}
									else {
										createManaNum++;
									}
								}
							}
							// Created mana is clamped to the number of mana slots.
							if( createManaNum > manaNum ) {
								createManaNum = manaNum;
							}
						}
						m_manaManager.Init( this, manaElements, createManaNum, !IsMultiMember() );
					}
				}
				else {
					int job = BattleDbApi.GetParameter(DbManager.ParameterType.Current_Job);
					if ((job == 0 && m_playerSub == false)
					||  (job != 0 && m_playerSub == true)) {
						// The saved starting mana count is applied once and then cleared in the
						// battle data. A character that is not the current job gets no mana.
						m_manaManager.Init( this, battleData.manaElements, battleData.createStartManaNum, !IsEnemy() );
						battleData.createStartManaNum = 0;
					}
					else {
						// 現在ジョブじゃなければマナ無し
						m_manaManager.Init( this, null, 0, false );
					}
				}
			}
			chara.enabled = true;
		}

		// ジョブアビリティゲージを更新する
		public void UpdateJobAbilityGauge() {
			// Enemies have no job gauge. The debug freeAbility option shows a full gauge of 1 over
			// 1, and in party mode only the local member updates the shared gauge.
			if (IsEnemy()) {
				return;
			}
			if( BattleManager.Instance.DebugParameter.freeAbility ) {
				GuiApi.SetBattleJobAbilityGaugeValue(1,1);
			}
			else {
				if (AppApi.IsPartyMode() == true
				&& PartyMemberType != PartyApi.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
					return;
				}

				GuiApi.SetBattleJobAbilityGaugeValue(m_manaUseNum, m_jobAbilityUseManaUseNum );
			}
		}
		/// <summary>
		/// Builds card display and use data from the card instance and its item sheet record. If no
		/// record is found, the result keeps only level and skill fields.
		/// </summary>
		private CardAbilityInfo GetCardAbilityInfo(DbManager.CardInfo cardInfo) {
			CardAbilityInfo cai = new CardAbilityInfo();
			cai.level = cardInfo.ability_level;
			cai.skill_count = cardInfo.skill_count;
			cai.skill_one = cardInfo.skill_one;
			cai.abilitySkillList = cardInfo.GetAbilitySkill( false );

            ItemSheet12.ItemRecord cardSpec = ItemSheet12.Find(cardInfo.card_name);
			if (null != cardSpec) {
				cai.cardIconName = cardSpec.GetValueString3();
				cai.id = cardSpec.GetValueString5();
				cai.jobType = (DbApi.JOB_TYPE)cardSpec.GetValueSbyte8();
				cai.costs = GetManaCosts(cardSpec);
                cai.cardClass = cardSpec.GetValueSbyte6();
				cai.cardAttribute = cardSpec.GetValueSbyte9();
                // The loop stops at the first color, counting from Black, whose cost exceeds
                // displayCosts[1], so it records the first such color and not the largest. If
                // displayCosts[1] holds 0, costs of 0, 2 and 3 record the second color with 2.
                for (int i = (int)DbManager.ManaColor.Black; i < (int)DbManager.ManaColor.Max; i++) {
					if (cai.displayCosts[1] < cai.costs[i]) {
						cai.displayCosts[0] = i;
						cai.displayCosts[1] = cai.costs[i];
						break;
					}
				}
				// The maximum charge turns are looked up with the same id string stored in cai.id,
				// scaled by ability level.
				RecordSheet18.Record bass = RecordSheet18.Find(cardSpec.GetValueString5());
				if (null != bass) {
					cai.chargeTurnMax = BattleUtility.GetChargeTurnNum( bass, cardInfo.ability_level );
				}
			}
			return cai;
		}
		/// <summary>
		/// Delayed reward items are processed even while the instance is inactive. The action-end
		/// wait counts down by frame time and may go slightly below zero.
		/// </summary>
		public void Update(int threadIndex) {
			UpdateDelayRewardItem();
			if (!instance.activeInHierarchy) {
				return;
			}
			if (0.0f < m_actionEndWaitSec) {
				m_actionEndWaitSec -= AppApi.GetDeltaTime();
			}
			if (IsPlayer()) {
				UpdatePlayer();
			}
			else {
				UpdateEnemy();
			}
		}
		public void UpdateEnd(int threadIndex) {
		}
		public void LateUpdate(int threadIndex) {
		}
		public void LateUpdateEnd(int threadIndex) {
		}
		/// <summary>
		/// Removes the HP bar, effects and looping ability sound, then unregisters the actor from
		/// BattleManager.
		/// </summary>
		public void Suspend() {
			GuiApi.DestroyBattleEnemyHpBar(this);
			DestroyEffect();
			StopAbilityStateSoundLoop();
			BattleManager.Instance.RemoveActor(this);
		}
		/// <summary>
		/// The Character component is disabled. A bound character keeps its Animator off and is not
		/// re-added to BattleManager.
		/// </summary>
		public void Resume() {
			Character chr = instance.GetComponent<Character>();
			chr.enabled = false;
			UnityEngine.Animator animator = instance.GetComponent<UnityEngine.Animator>();
			if (chr.bindObject) {
				animator.enabled = false;
			}
			else {
				animator.enabled = true;
				BattleManager.Instance.AddActor(this);
			}
			if (IsPlayer()) {
				UnityEngine.CapsuleCollider capsule = instance.AddComponent<UnityEngine.CapsuleCollider>();
				UnitSheet2.UnitRecord unitSpec = UnitSheet2.Find(chr.spec);
				if (null != unitSpec) {
					float radius = unitSpec.GetValue02();
					float height = unitSpec.GetValue03();
					// The capsule is resized only when radius or height is positive, and its
					// center sits at half the height plus 0.08. A height of 1.6 gives a center Y
					// of 0.88.
					if (radius > float.Epsilon || height > float.Epsilon) {
						capsule.radius = radius;
						capsule.height = height;
						capsule.center = new UnityEngine.Vector3(0.0f, capsule.height * 0.5f + 0.08f, 0.0f);
					}
				}
				UnityEngine.Rigidbody rb = chr.AddRigidbodyComponent();
				if (rb) {
					// Y position and rotation are frozen and gravity is off. A PvP test uses
					// ContinuousDynamic collision detection, and other battles use Continuous.
					rb.constraints = UnityEngine.RigidbodyConstraints.FreezePositionY | UnityEngine.RigidbodyConstraints.FreezeRotation;
					rb.useGravity = false;
					if (BattleManager.Instance.PvpTest) {
						rb.collisionDetectionMode = UnityEngine.CollisionDetectionMode.ContinuousDynamic;
					}
					else {
						rb.collisionDetectionMode = UnityEngine.CollisionDetectionMode.Continuous;
					}
					chr.SetTransLayerPrecede(true);
				}
			}
		}
		public bool IsValidActor() {
			return true;
		}
		/// <summary>
		/// Per-frame player state machine that advances states when the current motion on layer 0
		/// finishes.
		/// </summary>
		private void UpdatePlayer() {
			float deltaTime = AppApi.GetDeltaTimeForBattle();

			UpdateHit();

			if (State == StateType.CloseAttack) {
				UpdatePlayerCloseAttack(deltaTime);
			}
			else if(State == StateType.Recast) {
				UpdateRecast(deltaTime);
			}
			else if (State == StateType.Guard) {
				UpdatePlayerGuard();
			}
			else if (State == StateType.Dead) {
				// After the death motion ends, the actor loops b_dead1_1 and enters the dead idle
				// sub-state.
				if (chara.IsMotionPlayEnd(0)) {
					PlayMotion("b_dead1_1");
					m_deadSubState = DeadSubStateType.Idle;
				}
			}
			else if (State == StateType.Revive) {
				if (chara.IsMotionPlayEnd(0)) {
					// If no back step starts, the revived actor goes straight to idle. In party
					// mode the local member also triggers the slow effect.
					if (!ToIdleBackStep()) {
						if (AppApi.IsPartyMode() == true && PartyMemberType == PartyApi.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME) {
							BattleManager.Instance.StartSlow(true);
						}
						SetStateIdle();
					}
				}
			}
			else if (State == StateType.None) {
				if (chara.IsMotionPlayEnd(0)) {
					SetStateIdle();
				}
			}
			else if (State == StateType.Ability) {
				UpdatePlayerAbility(deltaTime);
			}
			else if (State == StateType.JobChange) {
				// A job change runs in two phases: the back motion, then JobChange, then the
				// change motion, then action end and ProcChangeJob. Both checks run in the same
				// frame, so the second phase is tested right after the first sets it.
				if (m_jobChangeSubState == JobChangeSubStateType.Back) {
					if (chara.IsMotionPlayEnd(0)) {
						JobChange();
					}
				}
				if (m_jobChangeSubState == JobChangeSubStateType.JobChange) {
					if (chara.IsMotionPlayEnd(0)) {
						OnActionEnd();

						BattleManager.Instance.ProcChangeJob(false);
					}
				}
			}
			else if (State == StateType.OptimaChange) {
				if (m_optimaChangeSubState == OptimaChangeSubStateType.Back) {
					if (chara.IsMotionPlayEnd(0)) {
						OptimaChange();
					}
				}
				if (m_optimaChangeSubState == OptimaChangeSubStateType.OptimaChange) {
					if (chara.IsMotionPlayEnd(0)) {
						OnActionEnd();

						SetStateIdle();
					}
				}
			}
			else {
				// When slow ends, the chain and normal-attack counts reset and a back step is
				// attempted.
				if (BattleManager.Instance.GetSlowState() == BattleSlow.StateType.SlowEnd) {
					BattleManager.Instance.ChainNum = 0;
					m_normalAttackNum = 0;
					ToIdleBackStep();
				}
				if (chara.IsMotionPlayEnd(0)) {
					bool isBackStep = State == StateType.BackStep;
					// A floating actor gets gravity and the fall motion instead of idle. A
					// finished back step also saves battle data.
					if (chara.CheckFlag(Character.Flag.Float)) {
						chara.SetFlag(Character.Flag.Gravity);
						m_idleSubState = IdleSubStateType.Float;
						PlayMotion("b_jump1_3");
					}
					else {
						SetStateIdle();
					}
					if (isBackStep) {
						BattleManager.Instance.SaveData();
					}
				}
				else if (State == StateType.Idle) {
					// Plays the landing motion once the Float flag clears during the idle float
					// sub-state.
					if (m_idleSubState == IdleSubStateType.Float) {
						if (!chara.CheckFlag(Character.Flag.Float)) {
							PlayMotion("b_jump1_4");
							m_idleSubState = IdleSubStateType.None;
						}
					}
				}
				// With no target the move direction is zeroed, so the actor stops moving.
				if (null == m_targetActor) {
					chara.OnSetMoveDirection(UnityEngine.Vector3.zero);
				}
			}
		}

  }
}
