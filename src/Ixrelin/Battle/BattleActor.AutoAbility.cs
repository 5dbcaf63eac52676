/*
 * Chooses one automatic battle action per call and wraps the actor's mana manager.
 * AutoAbilityAttack first scores the main and sub job decks against the target's elements and may
 * trigger a job change. It then rebuilds the m_autoAttack* index lists from CardAbilityInfos and
 * reads mana counts from m_manaManager.ElementNums. Next it walks a fixed priority chain of job
 * ability, recovery, debuff, support, recast, shift and card abilities. It returns true only after
 * starting an action. The mana methods below do nothing when m_manaManager is null, and their GUI
 * refreshes only act for the self actor.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Gui;

namespace Ixrelin.Battle
{
	public partial class BattleActor : System.IDisposable, Ixrelin.App.IBaseActor
	{
		/// <summary>
		/// デバッグアビリティインデックス
		/// </summary>
		public int DebugAbilityIndex
		{
			set { m_debugAbilityIndex = value; }
			get { return m_debugAbilityIndex; }
		}

		#region 自動アビリティ攻撃

		/// <summary>
		/// 自動アビリティ攻撃
		/// </summary>
		public bool	AutoAbilityAttack()
		{
			// The target's element bit is used as the resist attribute and its inverse as the weak
			// one. Both are also turned into ElementAttributeType so they can index mana counts
			// and match deck and card attributes later.
			ElementAttributeBitType	resistAttribute = (ElementAttributeBitType)TargetActor.GetElementAttributeBit();
			ElementAttributeBitType	weakAttribute = GetInverseAttribute( resistAttribute );

			ElementAttributeType	resistElementAttribute = GetAttributeTypeFromBit( resistAttribute );
			ElementAttributeType	weakElementAttribute = GetAttributeTypeFromBit( weakAttribute );

			// プレイヤージョブチェンジ用
			bool	ability = false;
			// The job change check runs only when job change is enabled, the battle is not in
			// party mode, and auto job change is on. If the sub job wins but UseJobChange fails,
			// `ability` is set and checked again further down.
			if( Ixrelin.Db.Api.IsEnableJobChange() )
			{
				if( !Ixrelin.App.Api.IsPartyMode() )
				{
					if( Ixrelin.Db.Api.IsAutoJobChange() )
					{
						int	mainDeck;
						int	subDeck;
						Ixrelin.Db.Api.JOB_TYPE	mainJobType = m_jobType;
						Ixrelin.Db.Api.JOB_TYPE	subJobType;
						// 現在
						if( Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.Current_Job ) != 0 )
						{
							// The two decks are the current card deck and the deck 12 above it.
							// When Current_Job is nonzero, the +12 deck is the main one and the
							// other job type comes from JobAttribute. Otherwise the roles swap and
							// JobAttribute_Sub is read.
							mainDeck = Ixrelin.Db.Api.GetCurrentCardDeck() + 12;
							subDeck = Ixrelin.Db.Api.GetCurrentCardDeck();
							subJobType = (Ixrelin.Db.Api.JOB_TYPE)Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.JobAttribute );
						}
						else
						{
							mainDeck = Ixrelin.Db.Api.GetCurrentCardDeck();
							subDeck = Ixrelin.Db.Api.GetCurrentCardDeck() + 12;
							subJobType = (Ixrelin.Db.Api.JOB_TYPE)Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.JobAttribute_Sub );
						}

						ElementAttributeType[]	mainDecks = BattleUtility.GetJobUseAttributeArray( mainDeck, false );
						ElementAttributeType[]	subDecks = BattleUtility.GetJobUseAttributeArray( subDeck, false );
						
						// Each main-deck attribute that equals the weak element adds 2 if any
						// equipped ability card (not support or material) has that element. Each
						// one equal to the resist element adds 1. The inner break caps a slot at
						// +2. For example, deck [Fire, Fire, Water] with weak Fire, a Fire ability
						// card and resist Water scores 2+2+1=5.
						int	mainCharge = 0;
						for( int i = 0; i < mainDecks.Length; i++ )
						{
							if( mainDecks[ i ] == weakElementAttribute )
							{
								// アビリティカード
								for( int j = 0; j < CardAbilityInfos.Length; j++ )
								{
									CardAbilityInfo	info = CardAbilityInfos[ j ];
									if( info.id == null )
									{
										continue;
									}

									if( info.jobType == Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT ||
										info.jobType == Db.Api.JOB_TYPE.JOB_TYPE_MATERIAL )
									{
										continue;
									}

									if( (int)weakElementAttribute == info.cardAttribute )
									{
										mainCharge += 2;
										break;
									}
								}
							}

							if( mainDecks[ i ] == resistElementAttribute )
							{
								mainCharge += 1;
							}
						}

						// && binds tighter than ||, so each line is its own job-type/status pair.
						// A job type of 0, technique or intellect with the matching mismatch
						// status costs 10 points.
						if( (int)mainJobType == 0 && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.FighterMissmatch ) ) ||
							mainJobType == Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.RangerMissmatch ) ) ||
							mainJobType == Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.MagicianMissmatch ) ) )
						{
							mainCharge -= 10;
						}
						
						// The sub-deck loops below read entries 0 to 3 of this array without a
						// length check, so it must hold at least four entries.
						int[]	subDeckIndexList = Ixrelin.Db.Api.GetSupportCardLoaclIndex( subDeck );
						
						int	subCharge = 0;
						for( int i = 0; i < subDecks.Length; i++ )
						{
							if( subDecks[ i ] == weakElementAttribute )
							{
								// アビリティカード
								for( int j = 0; j < 4; j++ )
								{
									// The sub deck is scored from card data, not from
									// CardAbilityInfos. Cards with no info or sheet record are
									// skipped, GetValueSbyte8 is read as the job type, and
									// GetValueSbyte9 as the element.
									DbManager.CardInfo	cardInfo = Ixrelin.Db.Api.GetCardInfoLoaclIndex( subDeckIndexList[ j ] );
									if( cardInfo == null )
									{
										continue;
									}
									
									ItemSheet12.ItemRecord	cardData = ItemSheet12.Find( cardInfo.card_name );
									if( cardData == null )
									{
										continue;
									}
									if( (Db.Api.JOB_TYPE)cardData.GetValueSbyte8() == Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT ||
										(Db.Api.JOB_TYPE)cardData.GetValueSbyte8() == Db.Api.JOB_TYPE.JOB_TYPE_MATERIAL )
									{
										continue;
									}
									
									if( (int)weakElementAttribute == cardData.GetValueSbyte9() )
									{
										subCharge += 2;
										break;
									}
								}
							}
							if( subDecks[ i ] == resistElementAttribute )
							{
								subCharge += 1;
							}
						}

						if( (int)subJobType == 0 && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.FighterMissmatch ) ) ||
							subJobType == Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.RangerMissmatch ) ) ||
							subJobType == Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT && ( m_statusEffect.IsEntry( BattleStatusEffect.ProcType.MagicianMissmatch ) ) )
						{
							subCharge -= 10;
						}

						// If none of the first four sub-deck cards has a card name, the sub score
						// drops by 50. This makes it very unlikely to beat the main score.
						bool	isAvailabilityCalc = true;
						for( int i = 0; i < 4; i++ )
						{
							DbManager.CardInfo	cardInfo = Ixrelin.Db.Api.GetCardInfoLoaclIndex( subDeckIndexList[ i ] );
							if( cardInfo == null )
							{
								continue;
							}
							if( !string.IsNullOrEmpty( cardInfo.card_name ) )
							{
								isAvailabilityCalc = false;
								break;
							}
						}
						if( isAvailabilityCalc )
						{
							subCharge -= 50;
						}

						// The job change is tried only on a strictly higher sub score. Ties keep
						// the current job.
						if( mainCharge < subCharge )
						{
							if( UseJobChange() )
							{
								// ジョブチェンジ！
								Ixrelin.Gui.Api.SetBattlePlayerActionName( "$bt_info_25" );
								return true;
							}
							ability = true;
						}
					}
				}
			}

			// All lists are rebuilt on every call. The debuff index and effect lists are filled
			// together, so position i in one matches position i in the other. The element type
			// list gets one entry per card with a non-null id.
			m_autoAttackWeakIndex.Clear();
			m_autoAttackResistIndex.Clear();
			m_autoAttackRecoveryIndex.Clear();
			m_autoAttackSupportIndex.Clear();
			m_autoAttackShiftIndex.Clear();
			m_autoAttackPreSupportIndex.Clear();
			m_autoAttackDebuffIndex.Clear();
			m_autoAttackDebuffEffect.Clear();
			m_autoAttackNormalIndex.Clear();
			m_autoAttackCardElementType.Clear();

			for( int i = 0; i < CardAbilityInfos.Length; i++ )
			{
				CardAbilityInfo	info = CardAbilityInfos[ i ];
				if( info.id == null )
				{
					continue;
				}

				// cardAbilEfectData stays null when either sheet lookup fails. Only the recovery
				// branch checks this, and a recovery card without an effect record joins no list.
				RecordSheet18.Record	cardAbilData = RecordSheet18.Find( info.id );
				RecordSheet11.Record	cardAbilEfectData = null;
				if( cardAbilData != null )
				{
					cardAbilEfectData = RecordSheet11.Find( cardAbilData.GetVerifiedTextValue34() );
				}

				// The card's element is shifted into bit form so it can be compared with
				// resistAttribute and weakAttribute. For example, cardAttribute 2 gives bit value
				// 4. Branch order matters: recovery, then support job, then resist, then weak,
				// then normal.
				ElementAttributeBitType	attributeBit = (ElementAttributeBitType)( 1 << info.cardAttribute );
				// 回復
				if( attributeBit == ElementAttributeBitType.Recovery )
				{
					if( cardAbilEfectData != null )
					{
						DamageSourceType	damageSourceType = (DamageSourceType)cardAbilEfectData.GetDamageSource1();
						int	supportType = cardAbilEfectData.GetSupportType1();
						// A recovery card counts as a heal only if its first damage source is
						// Recover, its first damage rate is at least 10 and its first support type
						// is 0. Any other recovery card is sorted again in the pre-support pass
						// below.
						if( damageSourceType == DamageSourceType.Recover && cardAbilEfectData.GetDamageRate1() >= 10 && supportType == 0 )
						{
							m_autoAttackRecoveryIndex.Add( i );
						}
						else
						{
							// サポート
							m_autoAttackPreSupportIndex.Add( i );
						}
					}
				}
				// サポート
				else if( info.jobType == Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT )
				{
					m_autoAttackDebuffIndex.Add( i );
					m_autoAttackDebuffEffect.Add( cardAbilEfectData );
				}
				else if( attributeBit == resistAttribute )
				{
					m_autoAttackResistIndex.Add( i );
				}
				else if( attributeBit == weakAttribute )
				{
					m_autoAttackWeakIndex.Add( i );
				}
				else
				{
					m_autoAttackNormalIndex.Add( i );
				}

				m_autoAttackCardElementType.Add( (ElementAttributeType)info.cardAttribute );
			}

			// Every entry here was added only after both sheet lookups succeeded in the first
			// pass, so the records are looked up again without null checks.
			for( int i = 0; i < m_autoAttackPreSupportIndex.Count; i++ )
			{
				int	infoIndex = m_autoAttackPreSupportIndex[ i ];
				CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
				
				RecordSheet18.Record	cardAbilData = RecordSheet18.Find( info.id );
				RecordSheet11.Record	cardAbilEfectData = RecordSheet11.Find( cardAbilData.GetVerifiedTextValue34() );
				
				DamageSourceType	damageSourceType = (DamageSourceType)cardAbilEfectData.GetDamageSource1();
				ElementAttributeType	elementAttributeType = ElementAttributeType.None;
				switch( damageSourceType )
				{
				case DamageSourceType.ConvertFire:
					elementAttributeType = ElementAttributeType.Fire;
					break;
				case DamageSourceType.ConvertWater:
					elementAttributeType = ElementAttributeType.Water;
					break;
				case DamageSourceType.ConvertWind:
					elementAttributeType = ElementAttributeType.Wind;
					break;
				case DamageSourceType.ConvertEarth:
					elementAttributeType = ElementAttributeType.Earth;
					break;
				case DamageSourceType.ConvertLight:
					elementAttributeType = ElementAttributeType.Light;
					break;
				case DamageSourceType.ConvertDark:
					elementAttributeType = ElementAttributeType.Dark;
					break;
				}

				// 変化
				if( DamageSourceType.ConvertFire <= (DamageSourceType)cardAbilEfectData.GetDamageSource1() &&
					(DamageSourceType)cardAbilEfectData.GetDamageSource1() <= DamageSourceType.ConvertDark )
				{
					// For convert sources, the element is the damage source minus ConvertFire, so
					// ConvertFire gives element value 0. The card becomes a shift candidate only
					// if it converts to the weak element and some card in hand uses that element.
					elementAttributeType = (ElementAttributeType)( cardAbilEfectData.GetDamageSource1() - (byte)DamageSourceType.ConvertFire );
					
					if( elementAttributeType == weakElementAttribute )
					{
						if( m_autoAttackCardElementType.Contains( elementAttributeType ) )
						{
							m_autoAttackShiftIndex.Add( infoIndex );
						}
					}
				}
				else
				{
					bool enabled = false;
					// 次の技を強化
					if( 11 <= cardAbilEfectData.GetSupportType1() &&
					   cardAbilEfectData.GetSupportType1() <= 16 )
					{
						// Support types 11 to 16 map to element values 0 to 5; for example, 13
						// gives 2. Slot 2 is checked after slot 1 and overwrites it when both are
						// in range. Such cards are kept only for the weak element when a card of
						// that element is held. Cards with neither kind of effect always join the
						// support list.
						enabled = true;
						elementAttributeType = (ElementAttributeType)( cardAbilEfectData.GetSupportType1() - 11 );
					}
					// 次の技をランダムで強化
					if( 11 <= cardAbilEfectData.GetSupportType2() &&
					   cardAbilEfectData.GetSupportType2() <= 16 )
					{
						enabled = true;
						elementAttributeType = (ElementAttributeType)( cardAbilEfectData.GetSupportType2() - 11 );
					}
					
					if( enabled )
					{
						if( elementAttributeType == weakElementAttribute )
						{
							if( m_autoAttackCardElementType.Contains( elementAttributeType ) )
							{
								m_autoAttackSupportIndex.Add( infoIndex );
							}
						}
					}
					else
					{
						m_autoAttackSupportIndex.Add( infoIndex );
					}
				}
			}
			
			// elementAll is the total mana count. numWildAttribute adds the counts stored at the
			// OriginalMax and Recovery indices, so ElementNums must be long enough to include
			// both.
			int[]	elements = m_manaManager.ElementNums;
			int	elementAll = 0;
			for( int i = 0; i < elements.Length; i++ )
			{
				elementAll += elements[ i ];
			}

			int	numWildAttribute = elements[ (int)ElementAttributeType.OriginalMax ] + elements[ (int)ElementAttributeType.Recovery ];

			// The aggressive strategy heals below 40% HP and allows support cards at any wild
			// count. The other strategy heals below 60% and needs 5 wild mana. Both use the same
			// shift thresholds.
			float	recoveryThresholdRate = 0f;
			int	supportUseThreshold = 0;
			int	shiftUseThreshold = 0;
			int	shiftUseThresholdResist = 0;
			// アグレッシブ
			if( BattleManager.Instance.AutoAttackStrategy == BattleManager.AutoAttackStrategyType.AggressiveType )
			{
				recoveryThresholdRate = 0.4f;
				supportUseThreshold = 0;
				shiftUseThreshold = 10;
				shiftUseThresholdResist = 8;
			}
			else
			{
				recoveryThresholdRate = 0.6f;
				supportUseThreshold = 5;
				shiftUseThreshold = 10;
				shiftUseThresholdResist = 8;
			}

			// ブレイク中ならジョブアビリティを使用してダメージを与える
			if( TargetActor.Bp <= 0 )
			{
				// When the target's BP is at 0 or below, a job ability is used only if auto job
				// ability is on, the target still has at least 20% HP, and mana use equals
				// JobAbilityUseManaUseNum. The debug freeAbility flag bypasses the mana condition.
				if( Ixrelin.Db.Api.IsAutoJobAbility() )
				{
					if( TargetActor.Hp >= TargetActor.HpMax * 0.2f )
					{
						if( ManaUseNum == JobAbilityUseManaUseNum || BattleManager.Instance.DebugParameter.freeAbility )
						{
							UseJobAbility( true );
							return true;
						}
					}
				}
			}

			// 体力が閾値を下回ったら
			if( Hp < HpMax * recoveryThresholdRate )
			{
				// 回復アビリティチェック
				for( int i = 0; i < m_autoAttackRecoveryIndex.Count; i++ )
				{
					// The first recovery card that is charged (chargeTurn 0) and affordable is
					// used, in list order.
					int	infoIndex = m_autoAttackRecoveryIndex[ i ];
					CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
					if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
					{
						UseCardAbility( infoIndex, true );
						return true;
					}
				}
				
				// With no recovery card at all and at least 3 wild mana, Recovery mana is recast
				// instead.
				if( m_autoAttackRecoveryIndex.Count == 0 && numWildAttribute >= 3 )
				{
					UseRecast( ElementAttributeType.Recovery, true );
					return true;
				}
				// 閾値の半分を下回ったら
				if( Hp < HpMax * recoveryThresholdRate * 0.5f )
				{
					// Below half the threshold (for example, 20% HP for aggressive), even one wild
					// mana triggers a Recovery recast.
					if( numWildAttribute > 0 )
					{
						UseRecast( ElementAttributeType.Recovery, true );
						return true;
					}
				}
			}

			// 体力残り2割以下のとき(ザコ相手)は問答無用でジョブアビリティ
			if( Hp < HpMax * 0.2f )
			{
				// Below 20% HP, the job ability is used whatever the target's state, under the
				// same mana and debug conditions as above.
				if( Ixrelin.Db.Api.IsAutoJobAbility() )
				{
					if( ManaUseNum == JobAbilityUseManaUseNum || BattleManager.Instance.DebugParameter.freeAbility )
					{
						UseJobAbility( true );
						return true;
					}
				}
			}

			// プレイヤージョブチェンジ
			// 弱チェック
			if( ability )
			{
				// If the sub job scored higher but the change did not happen, no action is taken
				// while the job change charge turn is 1 or less and ActionNum is 3 or less.
				if( BattleManager.Instance.PlayerJobChangeChargeTurn <= 1 && ActionNum <= 3 )
				{
					return false;
				}
			}

			// For each ready debuff card, its four support slots are read as status groups. The
			// card is used if any set group is not a debuff, or if the target lacks that debuff.
			// It is also used when the debuff is in Normal state and the card has skill 5251. A
			// card with all slots None is always used.
			for( int i = 0; i < m_autoAttackDebuffIndex.Count; i++ )
			{
				int	infoIndex = m_autoAttackDebuffIndex[ i ];
				CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
				if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
				{
					BattleStatusEffect.GroupType[]	buffGroupTypes = new BattleStatusEffect.GroupType[]
					{
						(BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[ i ].GetSupportType1(),
						(BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[ i ].GetSupportType2(),
						(BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[ i ].GetSupportType3(),
						(BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[ i ].GetSupportType4()
					};

					bool	useAbility = false;
					int	num = 0;
					for( int j = 0; j < buffGroupTypes.Length; j++ )
					{
						BattleStatusEffect.GroupType	group = buffGroupTypes[ j ];
						if( group == BattleStatusEffect.GroupType.None )
						{
							continue;
						}

						num++;
						if( BattleUtility.IsStatusEffectGroupDebuff( group ) )
						{
							int[]	entryParam = m_targetActor.GetStatusEffectEntry( group );
							if( entryParam != null )
							{
								BattleStatusEffect.StateType	stateType = (BattleStatusEffect.StateType)entryParam[ (int)BattleDefine.DebuffStatusEffectParameterType.StateType ];
								if( stateType == BattleStatusEffect.StateType.Normal )
								{
									if( IsUseCardAbilitySkill( infoIndex, DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5251 ) ||
									   IsUseEnemyAbilitySkill( RecordSheet18.Find( info.id ), EnemyAbilitySkillType.Id5251 ) )
									{
										useAbility = true;
										break;
									}
								}
							}
							else
							{
								useAbility = true;
								break;
							}
						}
						else
						{
							useAbility = true;
							break;
						}
					}
					// バフ効果が設定されていない場合
					if( num == 0 )
					{
						useAbility = true;
					}

					if( useAbility )
					{
						UseCardAbility( infoIndex, true );
						return true;
					}
				}
			}

			// サポートチェンジ
			if( numWildAttribute >= supportUseThreshold )
			{
				// Support cards are tried in list order once wild mana reaches the threshold. For
				// aggressive play the threshold is 0, so they are always tried.
				for( int i = 0; i < m_autoAttackSupportIndex.Count; i++ )
				{
					int infoIndex = m_autoAttackSupportIndex[ i ];
					CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
					if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
					{
						UseCardAbility( infoIndex, true );
						return true;
					}
				}
			}

			// ヒートマックスはまとめて消す必要なし
			if( TargetActor.Bp > 0 )
			{
				// While the target has BP, aggressive play recasts the resist element as soon as 3
				// or more of it are held.
				if( BattleManager.Instance.AutoAttackStrategy == BattleManager.AutoAttackStrategyType.AggressiveType )
				{
					if( resistElementAttribute != ElementAttributeType.None )
					{
						int	num2 = elements[ (int)resistElementAttribute ];
						if( num2 >= 3 )
						{
							UseRecast( resistElementAttribute, true );
							return true;
						}
					}
				}
			}

			// 精霊力変化
			int	normalElementAll = elementAll;
			// normalElementAll counts all mana except the weak element.
			if( weakElementAttribute != ElementAttributeType.None )
			{
				normalElementAll -= elements[ (int)weakElementAttribute ];
			}
			// Shift cards need a total of at least 10 mana with at least 8 non-weak. For example,
			// 12 total with 3 weak gives 9 non-weak and passes.
			if( elementAll >= shiftUseThreshold && normalElementAll >= shiftUseThresholdResist )
			{
				for( int i = 0; i < m_autoAttackShiftIndex.Count; i++ )
				{
					int infoIndex = m_autoAttackShiftIndex[ i ];
					CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
					if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
					{
						UseCardAbility( infoIndex, true );
						return true;
					}
				}
			}

			// ブレイク中ならまとめて消す
			if( TargetActor.BpArmorDamage >= TargetActor.Bp && TargetActor.Bp > 0 )
			{
				// 特殊ヒット中
				if( elements[ (int)ElementAttributeType.OriginalMax ] >= 8 )
				{
					// When armor damage has reached the target's BP, this branch always returns.
					// It does nothing while 8 or more OriginalMax mana are held.
					return false;
				}

				// The recast threshold is 3 when the total mana is 13 or more, otherwise 4.
				// Elements are scanned in index order, so the lowest qualifying index is recast.
				int	recastThreshold = elementAll >= 13 ? 3 : 4;

				// With weak-element cards in hand, the first element at or above the threshold
				// that is not weak, OriginalMax or Recovery is recast.
				if( m_autoAttackWeakIndex.Count > 0 && weakElementAttribute != ElementAttributeType.None )
				{
					for( int i = 0; i < elements.Length; i++ )
					{
						int	recastNum = elements[ i ];
						if( recastNum >= recastThreshold )
						{
							ElementAttributeType	recastElementAttribute = (ElementAttributeType)i;
							if( recastElementAttribute == weakElementAttribute )
							{
								continue;
							}
							if( recastElementAttribute == ElementAttributeType.OriginalMax ||
							    recastElementAttribute == ElementAttributeType.Recovery )
							{
								continue;
							}

							UseRecast( recastElementAttribute, true );
							return true;
						}
					}
				}
				else
				{
					for( int i = 0; i < elements.Length; i++ )
					{
						int	recastNum = elements[ i ];
						if( recastNum >= recastThreshold )
						{
							ElementAttributeType	recastElementAttribute = (ElementAttributeType)i;
							if( recastElementAttribute == ElementAttributeType.OriginalMax ||
							    recastElementAttribute == ElementAttributeType.Recovery )
							{
								continue;
							}

							// Without weak cards, an element is recast only if no card uses it or
							// it is the resist element.
							if( !m_autoAttackCardElementType.Contains( recastElementAttribute ) )
							{
								UseRecast( recastElementAttribute, true );
								return true;
							}
							else if( recastElementAttribute == resistElementAttribute )
							{
								UseRecast( recastElementAttribute, true );
								return true;
							}
						}
					}
				}
				
				// Reaching here means no recast fit, and the weak and normal card checks below are
				// skipped for this call.
				return false;
			}

			// 弱点属性
			for( int i = 0; i < m_autoAttackWeakIndex.Count; i++ )
			{
				// Weak-element cards are used in list order when charged and affordable.
				int infoIndex = m_autoAttackWeakIndex[ i ];
				CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
				if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
				{
					UseCardAbility( infoIndex, true );
					return true;
				}
			}

			// 変化
			if( m_autoAttackShiftIndex.Count > 0 )
			{
				// In aggressive play, if any shift card is affordable and charged within one turn,
				// nothing is done. This keeps normal cards from being used.
				if( BattleManager.Instance.AutoAttackStrategy == BattleManager.AutoAttackStrategyType.AggressiveType )
				{
					for( int i = 0; i < m_autoAttackShiftIndex.Count; i++ )
					{
						int infoIndex = m_autoAttackShiftIndex[ i ];
						CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
						if( ( info.chargeTurn <= 1 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
						{
							return false;
						}
					}
				}
			}

			// 通常属性
			for( int i = 0; i < m_autoAttackNormalIndex.Count; i++ )
			{
				// Normal-element cards are the last card option before the mana recasts below.
				int infoIndex = m_autoAttackNormalIndex[ i ];
				CardAbilityInfo	info = CardAbilityInfos[ infoIndex ];
				if( ( info.chargeTurn == 0 && IsEnoughMana( info.costs ) ) || BattleManager.Instance.DebugParameter.freeAbility )
				{
					UseCardAbility( infoIndex, true );
					return true;
				}
			}

			// 集める精霊力
			if( TargetActor.Bp > 0 )
			{
				// アグレッシブ
				if( BattleManager.Instance.AutoAttackStrategy == BattleManager.AutoAttackStrategyType.AggressiveType )
				{
					if( resistElementAttribute != ElementAttributeType.None )
					{
						int num2 = elements[ (int)resistElementAttribute ];
						if( num2 >= 3 )
						{
							UseRecast( resistElementAttribute, true );
							return true;
						}
					}

					if( m_autoAttackWeakIndex.Count > 0 && weakElementAttribute != ElementAttributeType.None )
					{
						// The gauge values are filtered by the status effect entry. If the weak
						// element's share is under 40% (for example, 30 of 100), the first element
						// below OriginalMax that is not Recovery or weak and has 4 or more mana is
						// recast. An all-zero gauge gives 0/0, which is NaN, so the test fails.
						int[]	values = m_elementalGauge.GetValues( GetStatusEffectElementalGaugeEntry() );
						float	all = 0f;
						for( int i = 0; i < values.Length; i++ )
						{
							all += values[ i ];
						}
						float	target = values[ (int)weakElementAttribute ];
						// 40%以下
						if( target / all < 0.4f )
						{
							for( int i = 0; i < (int)ElementAttributeType.OriginalMax; i++ )
							{
								ElementAttributeType	attributeType = (ElementAttributeType)i;
								int	recastNum = elements[ i ];
								if( attributeType == ElementAttributeType.Recovery )
								{
									continue;
								}
								if( attributeType == weakElementAttribute )
								{
									continue;
								}
								if( recastNum >= 4 )
								{
									UseRecast( attributeType, true );
									return true;
								}
							}
						}
					}
				}
			}

			// 最後の手段
			// 16以上
			if( elementAll >= 16 )
			{
				// Once 16 or more mana are held, elements that no card uses compete on the highest
				// count and are preferred. Elements a card uses compete on the lowest score. A
				// weak element with weak cards scores int.MaxValue-1, but any element with no
				// charged card of that attribute scores 0, overriding that. Elements with no mana
				// are ignored.
				ElementAttributeType	vanishElementAttribute = ElementAttributeType.None;
				int	vanishElementNum = int.MaxValue;
				ElementAttributeType	ableElementAttribute = ElementAttributeType.None;
				int	ableElementNum = 0;
				// 消す属性の選択
				for( int i = 0; i < (int)ElementAttributeType.OriginalMax; i++ )
				{
					ElementAttributeType	attributeType = (ElementAttributeType)i;
					int	num = elements[ i ];
					if( num <= 0 )
					{
						continue;
					}
					
					// カード使用可能か
					if( m_autoAttackCardElementType.Contains( attributeType ) )
					{
						// アビリティをもっているなら使わない
						if( attributeType == weakElementAttribute && m_autoAttackWeakIndex.Count > 0 )
						{
							num = int.MaxValue - 1;
						}

						bool	enable = true;
						for( int j = 0; j < CardAbilityInfos.Length; j++ )
						{
							CardAbilityInfo	info = CardAbilityInfos[ j ];
							// This scan covers every CardAbilityInfos entry, including those with
							// a null id.
							if( info.cardAttribute == i && info.chargeTurn == 0 )
							{
								enable = false;
								break;
							}
						}
						// 使用不可
						if( enable )
						{
							num = 0;
						}

						if( vanishElementNum > num )
						{
							vanishElementAttribute = attributeType;
							vanishElementNum = num;
						}
					}
					else
					{
						if( ableElementNum < num )
						{
							ableElementAttribute = attributeType;
							ableElementNum = num;
						}
					}
				}

				if( ableElementAttribute != ElementAttributeType.None )
				{
					UseRecast( ableElementAttribute, true );
					return true;
				}

				if( vanishElementAttribute != ElementAttributeType.None )
				{
					UseRecast( vanishElementAttribute, true );
					return true;
				}
			}

			return false;
		}

		#endregion

		/// <summary>
		/// 精霊力ゲージ
		/// </summary>
		public BattleElementalGauge	ElementalGauge
		{
			get{ return m_elementalGauge; }
		}

		/// <summary>
		/// 精霊力ゲージGUI更新
		/// </summary>
		public void	UpdateElementalGaugeGui()
		{
			// プレイヤーのみ
			if( BattleManager.Instance.GetSelfActor() != this )
			{
				return;
			}
			// The gauge is read through the status effect entry, and only the self actor's values
			// reach the GUI.
			int[]	values = m_elementalGauge.GetValues( GetStatusEffectElementalGaugeEntry() );
			Gui.Api.SetBattleElementalGaugeValue( values, false );
		}

		/// <summary>
		/// 現在のキャラのデッキ番号
		/// </summary>
		public int	Deck
		{
			get{ return m_deck; }
		}

		/// <summary>
		/// マナを作成
		/// 属性は配置されている場所から割り出す
		/// </summary>
		/// <returns>作成したマナの属性</returns>
		/// <param name="pos">位置</param>
		/// <param name="hitMove">ヒットしたらタレットに向かうか</param>
		public ElementAttributeType	CreateMana( Vector3 pos, bool hitMove, int almightyProb )
		{
			// Every CreateMana overload returns None when there is no mana manager. Otherwise it
			// returns the attribute chosen by the manager's Add.
			ElementAttributeType	attribute = ElementAttributeType.None;
			if( m_manaManager != null )
			{
				attribute = m_manaManager.Add( pos, hitMove, almightyProb );
			}
			return attribute;
		}

		/// <summary>
		/// マナを作成
		/// 属性はattributeを使う
		/// </summary>
		/// <returns>作成したマナの属性</returns>
		/// <param name="attribute">属性</param>
		/// <param name="hitMove">ヒットしたらタレットに向かうか</param>
		public ElementAttributeType	CreateMana( ElementAttributeType attribute, bool hitMove, int almightyProb )
		{
			ElementAttributeType	retAttribute = ElementAttributeType.None;
			if( m_manaManager != null )
			{
				retAttribute = m_manaManager.Add( attribute, hitMove, almightyProb );
			}
			return retAttribute;
		}
		
		/// <summary>
		/// マナを作成
		/// 属性はattributeを使う
		/// </summary>
		/// <returns>作成したマナの属性</returns>
		/// <param name="pos">位置</param>
		/// <param name="attribute">属性</param>
		/// <param name="hitMove">ヒットしたらタレットに向かうか</param>
		public ElementAttributeType	CreateMana( Vector3 pos, ElementAttributeType attribute, bool hitMove, int almightyProb )
		{
			ElementAttributeType	retAttribute = ElementAttributeType.None;
			if( m_manaManager != null )
			{
				retAttribute = m_manaManager.Add( pos, attribute, hitMove, almightyProb );
			}
			return retAttribute;
		}
		
		/// <summary>
		/// マナを作成
		/// </summary>
		public ElementAttributeType	CreateMana( Vector3 pos, Vector3 targetPos )
		{
			ElementAttributeType	attribute = ElementAttributeType.None;
			if( m_manaManager != null )
			{
				attribute = m_manaManager.Add( pos, targetPos );
			}
			return attribute;
		}

		/// <summary>
		/// マナを変換する
		/// </summary>
		/// <param name="attribute">変換する属性</param>
		/// <param name="num">変更する属性数</param>
		/// <param name="fromAttribute">変換する元属性</param>
		public void	ConvertManaElement( ElementAttributeType attribute, int num = 16, ElementAttributeType fromAttribute = ElementAttributeType.None )
		{
			// num defaults to 16. The mana GUI refreshes only when a manager exists.
			if( m_manaManager != null )
			{
				m_manaManager.Convert( attribute, num, fromAttribute );
				UpdateManaGui();
			}
		}


		/// <summary>
		/// マナを変換する
		/// </summary>
		/// <param name="attribute">変換する属性</param>
		/// <param name="fromAttributes">変換する元属性</param>
		public void	ConvertManaElement( ElementAttributeType attribute, List<ElementAttributeType>	fromAttributes )
		{
			if( m_manaManager != null )
			{
				m_manaManager.Convert( attribute, fromAttributes );
				UpdateManaGui();
			}
		}

		/// <summary>
		/// マナを指定の属性をすべて削除する
		/// </summary>
		/// <param name="attribute">属性</param>
		/// <param name="num">削除数</param>
		public void	RemoveManaElement( ElementAttributeType attribute, int num )
		{
			if( m_manaManager != null )
			{
				m_manaManager.Remove( attribute, num );
				UpdateManaGui();
			}
		}

		/// <summary>
		/// マナをランダムに削除する
		/// </summary>
		public void	RemoveMana( int num )
		{
			if( m_manaManager != null )
			{
				m_manaManager.Remove( num );
				UpdateManaGui();
			}
		}

		/// <summary>
		/// カットインで使うマナを予約しておく
		/// </summary>
		public void	AddReservedMana( ElementAttributeType type )
		{
			if( m_manaManager != null )
			{
				// Reserved attributes are queued in call order, and ClearReservedMana drops all of
				// them.
				m_manaManager.ReservedAttribute.Enqueue( type );
			}
		}

		/// <summary>
		/// 予約していた分をクリアする
		/// </summary>
		public void	ClearReservedMana()
		{
			if( m_manaManager != null )
			{
				m_manaManager.ReservedAttribute.Clear();
			}
		}

		/// <summary>
		/// マナが足りるか
		/// </summary>
		public bool	IsEnoughMana( int[] manaCost )
		{
			// 一つも必要としていない場合は使用しない
			bool	empty = true;
			// A cost array that is empty or all zero returns false, so cost-free cards never pass
			// the automatic checks above. With no manager, any nonzero cost counts as affordable.
			for( int i = 0; i < manaCost.Length; i++ )
			{
				if( manaCost[ i ] > 0 )
				{
					empty = false;
					break;
				}
			}
			if( empty )
			{
				return false;
			}

			if( m_manaManager != null )
			{
				return m_manaManager.IsEnough( manaCost );
			}
			return true;
		}

		/// <summary>
		/// マナGUI更新
		/// </summary>
		public void	UpdateManaGui()
		{
			// プレイヤーのみ
			if( BattleManager.Instance.GetSelfActor() != this )
			{
				return;
			}

			// JobAbilityの状況
			UpdateCardAbilityManaGui();

			// The card ability mana state refreshes before the element list, and both happen only
			// for the self actor.
			if( m_manaManager != null )
			{
				Gui.Api.SetBattleManaElements( m_manaManager.Elements );
			}
		}

		/// <summary>
		/// 作成できるマナの属性
		/// </summary>
		public ElementAttributeType[]	ManaElements
		{
			get
			{
				if( m_manaManager != null )
				{
					return m_manaManager.Elements;
				}
				// A new empty array is returned on each call when there is no manager.
				return new ElementAttributeType[]{};
			}
		}

		/// <summary>
		/// マナ属性のセット
		/// </summary>
		public void	SetManaElement( int[] manaElements )
		{
			if( m_manaManager != null )
			{
				ElementAttributeType[]	elements = ManaElements;
				
				// Slots beyond the current element list compare as -1, so a longer input padded
				// with -1 counts as unchanged and a shorter input always counts as changed. Init
				// runs only on a real change, which avoids rebuilding the mana visuals.
				int[]	param = new int[ manaElements.Length ];
				for( int i = 0; i < param.Length; i++ )
				{
					if( i < elements.Length )
					{
						param[ i ] = (int)elements[ i ];
					}
					else
					{
						param[ i ] = -1;
					}
				}
				// This starts as true when the current element list is longer than the input.
				bool	changed = elements.Length > manaElements.Length;
				for( int i = 0; i < param.Length; i++ )
				{
					if( param[ i ] != manaElements[ i ] )
					{
						changed = true;
						break;
					}
				}
				if( changed )
				{
					// 最初から見た目情報をセットしておく
					m_manaManager.Init( this, manaElements, 0, !IsMultiMember() );	// マルチバトルなら 最後にエフェクト演出を出す
					UpdateManaGui();
				}
			}
		}

		/// <summary>
		/// 作成できるマナの属性の数
		/// </summary>
		public int	GetManaElementNum()
		{
			if( m_manaManager != null )
			{
				return m_manaManager.ElementNum;
			}
			return 0;
		}
		
		/// <summary>
		/// 作成できるマナの属性数
		/// </summary>
		public int[]	GetManaElementNums()
		{
			if( m_manaManager != null )
			{
				return m_manaManager.ElementNums;
			}
			return new int[]{};
		}
		
		/// <summary>
		/// 作成できるマナの属性
		/// </summary>
		public ElementAttributeType[]	GetManaElements()
		{
			if( m_manaManager != null )
			{
				return m_manaManager.Elements;
			}
			return new ElementAttributeType[]{};
		}
		
		/// <summary>
		/// マナを消費して描画する
		/// </summary>
		public void	DrawMana( Transform transform, int[] manaCosts, int totalCost, BattleMana.DrawType drawType )
		{
			if( m_manaManager != null )
			{
				// The mission counters below are added even when there is no manager, but only for
				// the self actor. Cost index i counts toward UseManaCount1 + i, so the counter
				// members must follow each other in cost order.
				m_manaManager.Draw( transform, manaCosts, drawType );
			}

			// プレイヤーのみ
			if( BattleManager.Instance.GetSelfActor() == this )
			{
				for( int i = 0; i < manaCosts.Length; i++ )
				{
					BattleUtility.AddMissionCount( MissionCountType.UseManaCount1 + i, manaCosts[ i ] );
				}
				BattleUtility.AddMissionCount( MissionCountType.UseManaTotal, totalCost );
			}
		}

		/// <summary>
		/// マナを移行する
		/// </summary>
		/// <param name="actor">移行先アクター</param>
		public void	TransferMana( BattleActor actor )
		{
			if( m_manaManager != null )
			{
				// The target actor is dereferenced only when this actor has a manager. In that
				// case it must not be null.
				m_manaManager.Transfer( actor.m_manaManager );
			}
		}

		/// <summary>
		/// 回復効果のないマナの数
		/// </summary>
		/// <returns>回復効果のないマナの数</returns>
		public int	GetManaUnRecoveryNum()
		{
			if( m_manaManager != null )
			{
				return m_manaManager.UnRecoveryNum;
			}
			return 0;
		}

		/// <summary>
		/// 回復効果のないマナの数
		/// </summary>
		public void	SetManaUnRecoveryNum( int num )
		{
			if( m_manaManager != null )
			{
				m_manaManager.UnRecoveryNum = num;
			}
		}

		/// <summary>
		/// プレイヤー固有のモーションか
		/// </summary>
		/// <returns>プレイヤー固有のモーションか</returns>
		public bool	IsUsePlayerMotion()
		{
			// Player-specific motion is detected only by the "sk_ps" prefix of the skeleton name.
			return chara.MotionSkeletonName.StartsWith("sk_ps");
		}

		/// <summary>
		/// 武器スペック
		/// </summary>
		/// <returns>武器スペック</returns>
		string	GetWeaponCharaSpec()
		{
			string	weaponCharaSpec = string.Empty;
			// For players, the name comes from the weapon equipped in m_deck. For others, it comes
			// from the unit record for chara.spec. Either falls back to an empty string when the
			// record is missing.
			if( IsPlayer() )
			{
				// 現在のキャラのデッキかデータで取得するか
				HashedSheet.HashedRecord	itemData = HashedSheet.Find( Db.Api.GetEquipment( m_deck, Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON ) );
				if( itemData != null )
				{
					weaponCharaSpec = itemData.GetName();
				}
			}
			else
			{
				UnitSheet2.UnitRecord	enemyData = UnitSheet2.Find( chara.spec );
				if( enemyData != null )
				{
					weaponCharaSpec = enemyData.GetText07();
				}
			}
			return weaponCharaSpec;
		}

		/// <summary>
		/// バックステップの進行方向
		/// </summary>
		/// <returns></returns>
		public Vector3	GetBackStepBaseDir()
		{
			// パーティーモードのときは進行方向の逆
			if( Ixrelin.App.Api.IsPartyMode() )
			{
				// In party mode, the step points away from the target on the horizontal plane.
				// Without a target it is the reverse of the facing direction. If both positions
				// coincide, Unity's normalized returns a zero vector.
				if( TargetActor != null )
				{
					Vector3	dir = ( chara.transform.position - TargetActor.chara.transform.position );
					dir.y = 0f;
					return dir.normalized;
				}
				else
				{
					Vector3	dir = chara.transform.forward;
					dir *= -1;
					dir.y = 0f;
					return dir.normalized;
				}
			}
			// それ以外、リニアモードは左右
			else
			{
				// Outside party mode, the manager's shared direction is used. It is flipped only
				// for an actor that is both a player and an enemy.
				Vector3	dir = BattleManager.Instance.GetBackStepBaseDir();
				if( IsPlayer() && IsEnemy() )
				{
					dir = -dir;
				}
				return dir;
			}
		}

		/// <summary>
		/// 攻撃プライオリティ 早い順に 10 ~ 0
		/// </summary>
		public int	ActionPriority
		{
			get{ return m_actionPriority; }
			set{ m_actionPriority = value; }
		}

		/// <summary>
		/// アクティブタイムバトル制限内で行動可能か
		/// </summary>
		/// <returns>アクティブタイムバトル制限内で行動可能か</returns>
		public bool	IsReadyAction()
		{
			return m_readyAction;
		}

		/// <summary>
		/// マルチバトルの入力が全て終了
		/// </summary>
		public void	EndMultiBattleInput()
		{
			// 入力が終了したらシュミレートを終了する
			m_manaManager.EndSimulate();
			// The simulation ends before the GUI refreshes, so the mana and job gauge show the
			// state after all inputs.
			UpdateManaGui();
			UpdateJobAbilityGauge();
			
			// ターン表示を反映
			for( int i = 0; i < m_cardAbilityInfos.Length; i++ )
			{
				// Each card slot i shows that card's current charge turn.
				Gui.Api.SetBattleCardAbilityTurnCount( i, m_cardAbilityInfos[ i ].chargeTurn );
			}
		}

		/// <summary>
		/// 配置中心座標
		/// </summary>
		/// <param name="pos"></param>
		public void	SetPlacementPos( Vector3 pos )
		{
			// The placement center is stored and the character is moved there at once.
			m_placementPos = pos;
			chara.transform.position = pos;
		}

		public int	GetStatusEffectProvokeParam()
		{
			// The provoke value comes straight from the status effect manager.
			return m_statusEffect.GetProvokeParam();
		}

		/// <summary>
		/// アクター（プレイヤー・エネミー）のインデックスを取得
		/// プレイヤーはパーティインデックス
		/// エネミーはエネミーインデックス
		/// </summary>
		public int	GetActorIndex()
		{
			int	targetIndex = 0;
			// Players use their party order and others use m_enemyIndex, so the same number can
			// refer to one actor of each kind.
			if( IsPlayer() )
			{
				targetIndex = PartyOrder;
			}
			else
			{
				targetIndex = m_enemyIndex;
			}
			return targetIndex;
		}

		/// <summary>
		/// 挑発効果削除
		/// </summary>
		public void	RemoveStatusEffectProvoke( int param )
		{
			// The status GUI refreshes only when a provoke effect was actually removed.
			if( m_statusEffect.RemoveProvoke( param ) )
			{
				UpdateStatusEffectGui( false );
			}
		}

		public void AddActionNum(int value)
		{
			// A negative value lowers the count but never below 0. A positive value is capped at
			// GetActionNumMax only in party mode. The Normal effect is shown only when a positive
			// add changed the count. For example, with max 5 and a count of 4, adding 3 gives 5
			// and shows Normal; adding 1 at 5 shows nothing.
			GuiBattlePlayerTurnEffect	turnEffect = GuiBattlePlayerTurnEffect.None;

			if (0 > value)
			{
				m_actionNum += value;
				if (0 > m_actionNum)
					m_actionNum  = 0;
			}
			else
			{
				int	oldActionNum = m_actionNum;
				m_actionNum += value;
				if( Ixrelin.App.Api.IsPartyMode() ) {
					int max = GetActionNumMax();
					if( m_actionNum > max ) {
						m_actionNum = max;
					}
				}

				if( oldActionNum != m_actionNum )
				{
					turnEffect = GuiBattlePlayerTurnEffect.Normal;
				}
			}

			// 行動数表示の行動順番はリアルタイム
			m_commandNum = m_actionNum;

			// The displayed command count follows the real action count at once, but only
			// non-enemy actors push it to the GUI.
			if( !(( IsEnemy() ))) {
				Gui.Api.SetBattlePlayerAttackCount( m_actionNum, turnEffect );
			}
		}
	}
}
