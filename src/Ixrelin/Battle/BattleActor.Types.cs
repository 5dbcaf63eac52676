/*
 * Defines the state, sub-state, flag and area enums that drive BattleActor's battle state machine,
 * along with small data holders for card abilities, requested abilities, damage simulation and
 * multiplayer commands. It also holds a few behaviours. Spending an action can expire debuffs. A
 * recast of three or more mana grows the shared pad combo in the battle data and shows it on the
 * GUI. UpdatePadComboTurn counts that combo's turn window down. UpdateRevengeDamage ages a
 * three-slot damage history. Pad combo state lives in Db.Api.GetBattleData(), so it is shared
 * across actors rather than held per actor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Db;
using Ixrelin.App;

namespace Ixrelin.Battle
{
	//=============================================================================
	// 
	//  役割：対戦中のユニットを管理
	//
	//=============================================================================
	public partial class BattleActor : IDisposable, Ixrelin.App.IBaseActor {

		/// <summary>
		/// None is the last member, so it is the only state whose value is not a real phase.
		/// </summary>
		public enum StateType
		{
			Encount,
			Idle,
			CloseAttack,
			Recast,
			Ability,
			Damage,
			Guard,
			Dead,
			Revive,
			BackStep,
			Escape,
			JobChange,
			OptimaChange,
			None
		}
		
		public enum AbilityType
		{
			Close,
			Far,
			Support,
			Escape
		}
		
		enum CloseAttackSubStateType
		{
			None = 0,
			Run,
			Attack,
			AttackWait,
			TakeDistance,
			Back,
			BreakCameraWait,
			BreakTimeWait,
			FairyActionWait,
			ToIdle
		}
		
		enum AbilitySubStateType
		{
			None = 0,
			AbsorbBegin,
			AbsorbLoop,
			AbsorbEnd,
			Run,
			RunNeutral,
			Ability,
			HitWait,
			HitAfter,
			KillWait,
			BreakCameraWait,
			BreakTimeWait,
			FairyActionWait,
			InputWait,
			ToIdle,
			ToGuard,
			Escape
		}
		
		enum RecastSubStateType
		{
			None = 0,
			Begin,
			Recast,
			End
		}
		
		enum DeadSubStateType
		{
			None = 0,
			Idle,
		}
		
		enum GuardSubStateType
		{
			None = 0,
			Start,
			Loop,
			End,
			Land
		}
		
		public struct ActionEffectHandle
		{
		    public Ixrelin.Effect.Api.EffectHandle	effectHandle;
		    public int							soundHandle;
		};

		enum ReserveActionType
		{
			None = 0,
			NormalAttack,
			CardAbility,
			JobAbility,
			Recast,
		};

		/// <summary>
		/// Each member is a single bit, so they are combined with OR into one mask; several bit
		/// positions are left unused.
		/// </summary>
		public enum ActionFlagBitType
		{
			Hit						= (1 << 0),
			Critical				= (1 << 1),
			CriticalCalc			= (1 << 2),
			AttackMissCheck			= (1 << 3),
			AttackMiss				= (1 << 4),
			ValidHit				= (1 << 8),

			AbilitySkill5101_Create	= (1 << 10),	// 反射魔法挿入の判定
			AbilitySkill5101_Check	= (1 << 11),	// 反射魔法判定中
			AbilitySkill5351		= (1 << 12),	// 悪魔の呪い
			AbilitySkill5161		= (1 << 13),	// 悪魔の恩恵
			AbilitySkill5162		= (1 << 14),	// 悪魔の契約
			AbilitySkill5163		= (1 << 15),	// 悪魔の誓約

			AbilitySkill5051		= (1 << 16),	// ドラスレ
		}
		
		public enum TurnFlagBitType
		{
			UpdateTurnBegin			= (1 << 0),
			
			EnemyAbilitySkill5402	= (1 << 8),	// 一騎打ち（敵専用スキル）
		}
		
		public enum BreakStateType 
		{
			None = 0,
			NearBegin,
			NearIdle,
			NearEnd,
			Break,
			Recover
		}
		
		enum MotionPlayType
		{
			Single = 0,
			Random,
			Continue,
			Order
		}

		/// <summary>
		/// In and Far share Neutral's value 0, so comparing against any of the three matches the
		/// same state.
		/// </summary>
		public enum AreaStateType
		{
			Neutral = 0,
			Interval,
			Close,
			/// <summary>
			/// The neutral area is the one away from the enemies that a back step returns to.
			/// </summary>
			In = Neutral,
			Far = Neutral,
		}
		
		enum IdleSubStateType
		{
			None = 0,
			Turn,
			Float,
		}
		
		enum JobChangeSubStateType
		{
			None = 0,
			Back,
			JobChange,
		}
		
		enum OptimaChangeSubStateType
		{
			None = 0,
			Back,
			OptimaChange,
		}
		
		
		// デバフ効果が失効するのでフラグを操作
		private void DecrementActionNum()
		{
			// The action count drops before the status effects are told about the action. The
			// debuff list and the GUI are touched only when OnAction reports a change through its
			// return value.
			m_actionNum--;

			List<BattleStatusEffect.Entry>	invalidDebuffList = null;
			if (m_statusEffect.OnAction(ref invalidDebuffList))
			{
				SetDebuffInvalid(invalidDebuffList);
				UpdateStatusEffectGui(false);
			}
		}	

		public int EnemyTargetIndexBit
		{
			get { return m_enemyTargetIndexBit; }
			set { m_enemyTargetIndexBit = value; }
		}
		
		public struct MultiBattleCommand
		{
			// PartyCommandType
			public Ixrelin.Party.PartyCommonSaveData.PartyCommandType command;
			// PartyCommandTypeごとに引数意味が違う
			public int								arg0;
			public int								arg1;
		};

		public class CardAbilityInfo
		{
			public string							cardIconName;
			
			public string							id;
			public Ixrelin.Db.Api.JOB_TYPE			jobType;
			public int								level;
			/// <summary>
			/// Seven cost slots are allocated up front for every instance.
			/// </summary>
			public int[]							costs = new int[ 7 ];
			public int[]							displayCosts;
			public int								chargeTurnMax;
			public int								chargeTurn;
			public int								useCount;
			public int								skill_count;
			public int								skill_one;
			public int								cardClass;
			public int								cardAttribute;
			
			public List<Ixrelin.Db.DbManager.AbilitySkillItem>		abilitySkillList;
			
			public CardAbilityInfo()
			{
				// Only the first display cost is marked -1; the second keeps the default 0.
				displayCosts = new int[2];
				displayCosts[0] = -1;
			}

			public bool IsAwakeAbilitySkill( int count )
			{
				// True only for a single-skill card whose skill_one equals count exactly. For
				// example, skill_one 2 with count 2 gives true, and count 3 gives false. A region
				// record with cost 5 forces false.
				if( skill_count == 1 && skill_one == count )
				{
					Ixrelin.DataSheet.SheetData2.DataRecord	record = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
					if( record != null && record.GetCost() == 5 )
					{
						return false;
					}
					return true;
				}
				return false;
			}
			public bool IsAwakedAbilitySkill( int count )
			{
				// Same region cost-5 override as above, but this matches skill_one at or below
				// count. For example, skill_one 2 with count 3 gives true.
				if( skill_count == 1 )
				{
					Ixrelin.DataSheet.SheetData2.DataRecord	record = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
					if( record != null && record.GetCost() == 5 )
					{
						return false;
					}
					else if( skill_one <= count )
					{
						return true;
					}
				}
				return false;
			}
		}

		class RequestAbilityInfo
		{
			public string							abilityId;
			public int								level;
			public bool								jobMatch;
		};

		class DamageSimulateParam
		{
			public BattleActor						actor;
			public int								hp;
			public int								bp;
			public int								bpArmorDamage;
		};

		//--------------------------------------------------------------------
		//  公開API

		//----------------------------------------------------------
		//  状態
		
		public bool IsActionStep()
		{
			// These five states count as an action in progress; Idle, Damage, Guard and the others
			// do not.
			return	State == StateType.CloseAttack	||
					State == StateType.Ability		||
					State == StateType.Recast		||
					State == StateType.JobChange	||
					State == StateType.OptimaChange;
		}

		public bool IsUsePadAbility()
		{
			// Usable only once a combo exists, its turn window has run down to 0, this actor has
			// not used it yet, and GetEnemyNum(true) is positive.
			return	Db.Api.GetBattleData().padCombo > 0	&&
					Db.Api.GetBattleData().padComboTurn == 0 && m_padAbility == false &&
					BattleManager.Instance.GetEnemyNum( true ) > 0;
	
		}
		
		private void ProcPadCombo()
		{
			// With fewer than 3 recast mana the method does nothing, and the combo, rates and GUI
			// are left untouched.
			if( m_recastManaNum >= 3 )
			{	// 3つ以上が対象 ( 2つの場合はコンボなし )
				Ixrelin.DataSheet.SheetData2.DataRecord	record = 
						Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
				// && binds tighter than ||, so the debug padGimmick flag alone is enough to enter
				// this block.
				if( record != null && record.GetSpawnRate() != 0 ||
					BattleManager.Instance.DebugParameter.padGimmick )
				{	// 属性リキャスト魔法成功

					// ダメージ | 回復
					string		seName;
					int	comboRate	= Db.Api.GetBattleData().padCombo;
					// comboRate is the count before this combo's increment. At 5 it keeps se_006p0
					// and gives a pitch of 1.05946^5 ≈ 1.34. At 15 it switches to se_006p12 and
					// reduces to 3, giving about 1.19. From 24 up it is capped, so the pitch tops
					// out near 1.05946^12 ≈ 2.
					if( comboRate >= 12 )
					{	// 12回目以降は上昇なし ( カンマ倍 )
						seName = "se_006p12";
						if( comboRate > 24 )
						{	// 最大倍率 2倍 ( カンマ倍 12回 )
							comboRate = 24;
						}
						comboRate -= 12;
					}
					else
					{	// カンマ倍
						seName = "se_006p0";
					}
					float			pitch = 1.0f;
					if( comboRate != 0 )
					{
						pitch = UnityEngine.Mathf.Pow( 1.05946f, (float)comboRate );
					}
					
					// コンボ演出
					string		elementName = Ixrelin.Sound.Api.GetSoundResourceName( record.GetTextB() );
					Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, elementName, seName, 1.0f, 0, 0, UnityEngine.Vector3.zero, null, false, -1, 0, pitch );
					
					// ダメージ範囲拡大
					if( m_recastManaNum == 4 && 
						BattleManager.Instance.GetEnemyNum( false ) >= 2 && Db.Api.GetBattleData().padDamageType < 1 &&
						IsAutoAbility( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1821 ) )
					{
						Db.Api.GetBattleData().padDamageType = 1;
					}
					else if( m_recastManaNum >= 5 )
					{	// 5以上は全体
						Db.Api.GetBattleData().padDamageType = 2;
					}

					// ダメージ倍率上昇
					int		endTurn;
					// With 4 mana and CS1821, the rate grows by (autoAbility1821 - 1) × endTurn,
					// which is 1.0 per turn at the default 2.0. Otherwise it grows by (mana - 3) ×
					// padElementRate. For example, 5 mana at the default 0.25 adds 0.5, while 3
					// mana adds nothing.
					if( m_recastManaNum == 4 && GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1821, out endTurn ) )
					{	// 4連
						Db.Api.GetBattleData().padDamageRate += ( Ixrelin.Field.Api.GetResidentFloat( "autoAbility1821", 2.0f ) - 1.0f ) * endTurn;
					}
					else
					{
						Db.Api.GetBattleData().padDamageRate += ( m_recastManaNum - 3 ) * Ixrelin.Field.Api.GetResidentFloat( "padElementRate", 0.25f );
					}

					// 属性攻撃BMP回復量増加
					int		amount;
					// The bonus counter grows only at 6 or more mana and only when CS1822 yields a
					// positive amount. The amount is cast to byte before it is added.
					if( m_recastManaNum >= 6 && GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1822, out amount ) && amount > 0 )
					{	// 6連以上
						Db.Api.GetBattleData().padComboBonusCount += (byte)amount;
					}
					// 属性攻撃アビリティ発動率上昇
					if( GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1820, out amount ) && amount > 0 )
					{
						Db.Api.GetBattleData().padUseElementBonusCount += (ushort)( m_recastManaNum * amount );
					}

					// 属性ターン数初期化
					if( Db.Api.GetBattleData().padCombo == 0 )
					{	// 連コンボ最初の場合
						Db.Api.GetBattleData().padComboTurn = (byte)Ixrelin.Field.Api.GetResidentInteger( "padAttackTurn", 3 );
						Ixrelin.Gui.Api.ShowPadTurnCount( Db.Api.GetBattleData().padComboTurn );
					}

					// コンボ数加算
					// 属性ターン数は初期化しない
					Db.Api.GetBattleData().padCombo++;

					// ＧＵＩ表示
					Ixrelin.Gui.Api.ShowPadCombo( Db.Api.GetBattleData().padCombo, 
													BattleUtility.GetPadComboRate() * BattleUtility.GetPadDamageRate(), 
													Db.Api.GetBattleData().padDamageType == 2 );
				}	// 属性リキャスト魔法成功
			}
		}

		public void UpdatePadComboTurn()
		{
			// The countdown stops at 0 and does not move while GetEnemyNum(true) is 0. Reaching 0
			// with a combo still set is what lets IsUsePadAbility return true.
			if( BattleManager.Instance.GetEnemyNum( true ) > 0 )
			{
				if( Db.Api.GetBattleData().padComboTurn > 0 )
				{
					Db.Api.GetBattleData().padComboTurn--;
					Ixrelin.Gui.Api.ShowPadTurnCount( Db.Api.GetBattleData().padComboTurn );
				}
			}
		}

		public bool IsVisibleGroupNodeBp()
		{
			// Only enemies whose spec record has FlagC above 0 return true; players and enemies
			// without a record always get false.
			if( IsEnemy() )
			{
				Ixrelin.DataSheet.ConfigSheet2.Record	monsterRecord = GetBattleCharaSpecElem();
				if( monsterRecord != null )
				{
					if( monsterRecord.GetFlagC() > 0 )
					{	// 非表示にするボーンの処理を変える
						return true;
					}
				}
			}
			return false;
		}

		public uint VisibleGroupNodeBits
		{
			get { return m_visibleGroupNodeBits; }
			set { m_visibleGroupNodeBits = value; }
		}

		public int[] RevengeDamages
		{
			get { return m_revengeDamages; }
		}
		public void UpdateRevengeDamage()
		{
			// The history shifts one slot older and slot 0 restarts at 0. For example, [5, 3, 1]
			// becomes [0, 5, 3] and the oldest value is dropped. The array needs at least three
			// entries.
			if( m_revengeDamages != null )
			{
				m_revengeDamages[2] = m_revengeDamages[1];
				m_revengeDamages[1] = m_revengeDamages[0];
				m_revengeDamages[0] = 0;
			}
		}

		public byte ActionOrder
		{
			get { return m_actionOrder; }
			set { m_actionOrder = value; }
		}
	}
}
