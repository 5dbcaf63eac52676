/*
 * Provides a battle actor's helper queries and updates for card abilities, debuff immunity, auto
 * abilities, enemy ability skills, back-step movement, weapon effects and element attributes. The
 * selected card ability comes from m_useCardAbilityIndex, where -1 means none is selected. Status
 * changes go through AddStatusEffect, and UpdateStatusEffectGui is called when something changed
 * or a refresh is forced. UpdateStatusEffectAction passes the entries that m_statusEffect.OnAction
 * removed to SetDebuffInvalid, which grants timed immunity and advances the per-group counters in
 * m_debuffInvalidCounts. GetBackStepVector builds a randomised direction around the base back-step
 * axis and, in party mode, passes it to adjustBackStepVector to keep it apart from the other
 * actors' directions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.App;


namespace Ixrelin.Battle
{
/// <summary>
/// <para>Battleのアクター情報</para>
/// </summary>
public partial class BattleActor : System.IDisposable, IBaseActor
{
	// 今使おうとしているアビリティのカードスキル数を返します
	public int GetUseCardAbilitySkillNum( DbManager.AbilitySkillType abilitySkillType ) { return GetUseCardAbilitySkillNum( m_useCardAbilityIndex, abilitySkillType ); }
	/// <summary>
	/// Counts the entries in the ability's skill list whose skill_type matches the requested type.
	/// For example, a list of skill types [A, B, A] queried for A gives 2.
	/// </summary>
	private int GetUseCardAbilitySkillNum(int cardAbilityIndex, DbManager.AbilitySkillType abilitySkillType)
	{
		int num = 0;
		// An index of -1 means no ability is selected, and the count stays 0.
		if (cardAbilityIndex != -1)
		{
			for (int i = 0; i < m_cardAbilityInfos[cardAbilityIndex].abilitySkillList.Count; i++)
			{
				if (m_cardAbilityInfos[cardAbilityIndex].abilitySkillList[i].skill_type == abilitySkillType)
				{
					++num;
				}
			}
		}
		return num;
	}

	// 今使おうとしているアビリティの消費マナ情報を返します
	public bool GetUseCardAbilityManaInfo( out int attribute, out int cost )
	{
		// displayCosts holds the attribute at index 0 and the cost at index 1. When nothing is
		// selected, the outputs stay -1 and 0 and the method returns false, so callers must check
		// the return value before using them.
		bool ret = false;
		attribute = -1;
		cost = 0;

		if ( m_useCardAbilityIndex != -1 )
		{
			attribute = m_cardAbilityInfos[ m_useCardAbilityIndex ].displayCosts[ 0 ];
			cost = m_cardAbilityInfos[ m_useCardAbilityIndex ].displayCosts[ 1 ];
			ret = true;
		}

		return ret;
	}

	// 今使おうとしているアビリティの属性を返します
	public ElementAttributeType GetUseCardAbilityAttribute()
	{
		// Reads the same displayCosts[0] slot as GetUseCardAbilityManaInfo, cast to the element
		// enum. It returns None when no ability is selected.
		ElementAttributeType ret = ElementAttributeType.None;
		if (m_useCardAbilityIndex != -1)
		{
			ret = (ElementAttributeType)m_cardAbilityInfos[m_useCardAbilityIndex].displayCosts[0];
		}
		return ret;
	}

	// デバフ無効のターン数を初期化します
	public void InitDebuffInvalid(bool forceUpdate)
	{
		// Without a spec record, no status entries are touched, and the GUI is refreshed only when
		// forceUpdate is set.
		DataSheet.ConfigSheet2.Record charaSpecElem = GetBattleCharaSpecElem();

		if (charaSpecElem != null)
		{
			// invalidTurns and groupTypes are paired by position, so invalidTurns[i] is the
			// setting for groupTypes[i]. A new group must be added to both arrays at the same
			// index, because the loop walks invalidTurns.Length.
			int[] invalidTurns = {
				charaSpecElem.GetDebuffInvalidTurn(),
				charaSpecElem.GetStunInvalidTurn(),
				charaSpecElem.GetDebarrierInvalidTurn(),
				charaSpecElem.GetDebraveInvalidTurn(),
				charaSpecElem.GetSlowInvalidTurn(),
				charaSpecElem.GetDesyncleInvalidTurn(),
				charaSpecElem.GetDesenceInvalidTurn(),
				charaSpecElem.GetDeshieldInvalidTurn(),
				charaSpecElem.GetDeclitInvalidTurn(),
				charaSpecElem.GetWeakInvalidTurn(),
				charaSpecElem.GetBreakDefenseDownInvalidTurn(),
				charaSpecElem.GetCriticalDefenseDownInvalidTurn(),
				charaSpecElem.GetProvokeInvalidTurn(),
			};

			BattleStatusEffect.GroupType[] groupTypes = {
				BattleStatusEffect.GroupType.DebuffStart,					// debuffInvalidTurnNum
				BattleStatusEffect.GroupType.Stun,							// stanInvalidTurnNum
				BattleStatusEffect.GroupType.Debarrier,						// disBarrierInvalidTurnNum
				BattleStatusEffect.GroupType.Debrave,						// disBraveInvalidTurnNum
				BattleStatusEffect.GroupType.Slow,							// slowInvalidTurnNum
				BattleStatusEffect.GroupType.Desyncle,						// disCircleInvalidTurnNum
				BattleStatusEffect.GroupType.Desence,						// disCurseInvalidTurnNum
				BattleStatusEffect.GroupType.Deshield,						// disShieldInvalidTurnNum
				BattleStatusEffect.GroupType.Declit,						// disSinkleInvalidTurnNum
				BattleStatusEffect.GroupType.Weak,							// weakInvalidTurnNum
				BattleStatusEffect.GroupType.BreakDefenseDown,				// breakDefenseDownInvalidTurnNum
				BattleStatusEffect.GroupType.CriticalDefenseDown,			// criticalDefenseDownInvalidTurnNum
				BattleStatusEffect.GroupType.Provoke,						// provokeInvalidTurnNum
			};

			// isChanged becomes true only when AddStatusEffect reports a change. Repeating the
			// call with unchanged settings therefore refreshes the GUI only if forceUpdate is set.
			bool isChanged = false;
			for (int i = 0; i < invalidTurns.Length; ++i)
			{
				if (invalidTurns[i] == -1) 
				{
					// 数値が-1ならば常に無効
					if (AddStatusEffect((int)groupTypes[i], -1, BattleStatusEffect.StateType.Ignore, 0, false, true))
					{
						isChanged = true;
					}
				}
				else
				{
					// 数値が-1以外ならば無効状態かどうか関係なくエントリを消す
					RemoveStatusEffectIgnorePermananet(groupTypes[i]);
				}
			}
			
			// GUI更新
			if (forceUpdate || isChanged)
			{
				UpdateStatusEffectGui(true);
			}
		}
		else
		{
			if (forceUpdate)
			{
				UpdateStatusEffectGui(true);
			}
		}
	}

	// デバフが無効になるかのチェック
	private void SetDebuffInvalid(List<BattleStatusEffect.Entry> removeEntries)
	{
		// A null list or a missing spec record returns without changing anything.
		if (removeEntries == null)
			return;

		DataSheet.ConfigSheet2.Record charaSpecElem = GetBattleCharaSpecElem();

		if (charaSpecElem == null)
			return;
			
		bool isChanged = false;
        for (int i = 0; i < removeEntries.Count; ++i )
        {
			// 効果無効状態になった場合はスルー
			if (removeEntries[i].state == BattleStatusEffect.StateType.Ignore)
				continue;
				
        	// デバフ数値無効化処理
			if (BattleUtility.IsStatusEffectGroupDebuff(removeEntries[i].group) || removeEntries[i].group == BattleStatusEffect.GroupType.Provoke)
			{
				// The immunity length comes from the spec record together with how often this
				// group has already been made immune. The count can therefore differ from one
				// grant to the next, and 0 means no immunity is granted.
				int debuffInvalidIndex = BattleUtility.GetDebuffInvalidIndex(removeEntries[i].group);
				int debuffInvalidTurn = BattleUtility.GetDebuffInvalidTurn(removeEntries[i].group, charaSpecElem, m_debuffInvalidCounts[debuffInvalidIndex]);

				if (debuffInvalidTurn == 0)
					continue;

				if (AddStatusEffect((int)removeEntries[i].group, debuffInvalidTurn, BattleStatusEffect.StateType.Ignore, 0, false, true))
				{
					isChanged = true;

					// データを進行させる
					if (m_debuffInvalidCounts[debuffInvalidIndex] < byte.MaxValue)			// デバフ無効カウントがオーバーフローしないように
					{
						// The counter advances only when AddStatusEffect succeeded. The
						// byte.MaxValue guard holds it at 255, so the increment never wraps to 0.
						++m_debuffInvalidCounts[debuffInvalidIndex];
					}
				}
			}
			else if (BattleUtility.IsStatusEffectGroupDebuff(removeEntries[i].reverseGroup) || removeEntries[i].reverseGroup == BattleStatusEffect.GroupType.Provoke)
			{
				// This branch is reached only when the entry's own group is neither a debuff nor
				// provoke. Only a negative turn value gets past the next check, and this branch
				// does not advance m_debuffInvalidCounts.
				int debuffInvalidIndex = BattleUtility.GetDebuffInvalidIndex(removeEntries[i].reverseGroup);
				int debuffInvalidTurn = BattleUtility.GetDebuffInvalidTurn(removeEntries[i].reverseGroup, charaSpecElem, m_debuffInvalidCounts[debuffInvalidIndex]);

				if (debuffInvalidTurn > -1)
					continue;

				if (AddStatusEffect((int)removeEntries[i].reverseGroup, debuffInvalidTurn, BattleStatusEffect.StateType.Ignore, 0, false, true))
				{
					isChanged = true;
				}
			}
        }

        // GUI更新
        if (isChanged)
        {
            // The GUI is refreshed once after the whole loop rather than once per entry.
            UpdateStatusEffectGui(false);
        }

		
	}

	/// <summary>
	/// <para>行動が可能か?</para>
	/// </summary>
	public bool IsNextTurnAction()
	{
		// Break is the only state checked here, so every other state counts as able to act.
		if (IsBreak())
		{
			return false;
		}
		return true;
	}

	public bool GetAutoAbilityParam( DbManager.AutoAbilityType autoAbilityType, out int param )
	{
		// The dictionary is keyed by the enum value cast to int, and only player actors with a
		// dictionary are looked up. On false, param stays 0.
		param = 0;
		bool ret = false;
		DbManager.AutoAbilityItem item;
		if ( IsPlayer() && ( m_autoAbilityDictionary != null ) && m_autoAbilityDictionary.TryGetValue( (int)autoAbilityType, out item ) )
		{
			param = item.ability_param;
			ret = true;
		}
		return ret;
	}


	public bool IsAutoAbility( DbManager.AutoAbilityType autoAbilityType )
	{
		bool ret = false;
		if ( IsPlayer() && ( m_autoAbilityDictionary != null ) )
		{
			// Follows the same player-and-dictionary rule as GetAutoAbilityParam, so non-players
			// always get false.
			ret = m_autoAbilityDictionary.ContainsKey( (int)autoAbilityType );
		}
		return ret;
	}

	/// <summary>
	/// Returns the actor's own array, so writes through this property change the actor's flags
	/// directly.
	/// </summary>
	public bool[] PinchAutoAbilityFlags { get { return m_autoAbilityPinchFlags; } }

	public void SetPinchAutoAbilityFlags( bool[] flags )
	{
		if ( flags != null )
		{
			// CopyTo writes into the existing array starting at index 0, so a source longer than
			// m_autoAbilityPinchFlags throws.
			flags.CopyTo( m_autoAbilityPinchFlags, 0 );
		}
	}

	public void UpdatePinchAutoAbility()
	{
		// ピンチ時オートアビリティ強化
		if ( ( m_autoAbilityPinchFlags != null ) && ( m_hp > 0 ) && ( GetHpRate() < 0.3f ) )
		{
			// Runs only for a living actor whose HP rate is below 0.3. Slot i pairs auto-ability
			// type AUTOABILITYTYPE_CS1675_001 + i with ss809StatusIds[i]. A slot that has fired
			// keeps its flag set, so it is not applied again until the flags are reset through
			// SetPinchAutoAbilityFlags.
			int pinchAutoAbilityCount = 11;
			int[] ss809StatusIds = { 1, 2, 3, 4, 5, 6, 23, 7, 8, 9, 10 };

			for ( int i = 0; ( i < pinchAutoAbilityCount ) && ( i < m_autoAbilityPinchFlags.Length ); ++ i )
			{
				if ( !m_autoAbilityPinchFlags[ i ] && IsAutoAbility( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1675_001 + i ) )
				{
					m_autoAbilityPinchFlags[ i ] = true;
					// The duration is read from the resident integer "autoAbility0", with 3 used
					// as the default.
					int time = Field.Api.GetResidentInteger("autoAbility0", 3);
					AddStatusEffect( ss809StatusIds[ i ], time, BattleStatusEffect.StateType.Normal, 0, true, true );
				}
			}
		}
	}

	public void ProcNormalAttackAutoAbility()
	{
		int autoAbilityParam;

		// The CS1320 parameter is added to this actor's mana. In party mode, the CS1503 parameter
		// is also added to each actor in the multi-battle list.
		if ( GetAutoAbilityParam( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1320, out autoAbilityParam ) )
		{
			AddManaUseNum( autoAbilityParam );
		}
		if ( App.Api.IsPartyMode() )
		{
			if ( GetAutoAbilityParam( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1503, out autoAbilityParam ) )
			{
				List<BattleActor> actors = BattleManager.Instance.GetMultiBattleActorList();
				for( int i = 0; i < actors.Count; i++ )
				{
					actors[i].AddManaUseNum( autoAbilityParam );
				}
			}
		}
	}

	/// <summary>
	/// <para>直前に使ったカードアビリティの属性</para>
	/// <para>CS1320 002で必要</para>
	/// </summary>
	public ElementAttributeType PrevUseCardAbilityAttribute { get { return m_prevUseCardAbilityAttribute; } set { m_prevUseCardAbilityAttribute = value; } }


	/// <summary>
	/// <para>予約行動</para>
	/// </summary>
	private void ProcReserveAction()
	{
		// Runs the queued action once and then clears it. Clearing happens after the call, so a
		// reservation made during that call is wiped. m_reserveActionParam is a card ability index
		// for CardAbility and an element attribute for Recast.
		if ( m_reserveAction != ReserveActionType.None )
		{
			switch ( m_reserveAction )
			{
			case ReserveActionType.NormalAttack:
				NormalAttack( ( m_moveAttackPos - m_moveAttackStartPos ).normalized, true, false );
				break;
			case ReserveActionType.CardAbility:
				UseCardAbility( m_reserveActionParam, true, false );
				break;
			case ReserveActionType.JobAbility:
				UseJobAbility( true, false );
				break;
			case ReserveActionType.Recast:
				UseRecast( (ElementAttributeType)m_reserveActionParam, true, false );
				break;
			}

			m_reserveAction = ReserveActionType.None;
			m_reserveActionParam = 0;
		}
	}

	/// <summary>
	/// <para>ターンが終わっているかの判定</para>
	/// </summary>
	public bool IsTurnEnd()
	{
		// The turn is over in Idle or Guard, or when an ability or close attack has reached its
		// final sub-state (ToGuard or ToIdle).
		bool ret = false;
		if (   State == StateType.Idle
			|| State == StateType.Guard
			|| (State == StateType.Ability && m_abilitySubState == AbilitySubStateType.ToGuard)
			|| (State == StateType.CloseAttack && m_closeAttackSubState == CloseAttackSubStateType.ToIdle) )
		{
			ret = true;
		}
		return ret;
	}

	public void AddRequestAbility( int abilityIndex )
	{
		// Converts the index to an ability id through the spec record. Without a record, nothing
		// is queued.
		DataSheet.ConfigSheet2.Record charaSpecElem = GetBattleCharaSpecElem();
		if( charaSpecElem != null )
		{
			string abilityId = BattleUtility.GetAbilityId( abilityIndex, charaSpecElem );
			AddRequestAbility( abilityId );
		}
	}

	public void AddRequestAbility( string abilityId )
	{
		// Each call appends a new entry, and duplicate ids are not filtered out.
		RequestAbilityInfo info = new RequestAbilityInfo();
		info.abilityId = abilityId;
		m_requestAbilitys.Add( info );
	}
	
	public bool IsFairyActionWait()
	{
		// True while either an ability or a close attack is paused in its FairyActionWait
		// sub-state.
		return ( State == StateType.Ability && m_abilitySubState == AbilitySubStateType.FairyActionWait ) ||
			   ( State == StateType.CloseAttack && m_closeAttackSubState == CloseAttackSubStateType.FairyActionWait );
	}
	
	public ActionFlagBitType ActionFlagBit { get { return m_actionFlagBit; } set { m_actionFlagBit = value; } }
	public int ActionManaNum { get { return m_actionManaNum; } }
	public int ActionDamageGroupParam { get { return m_actionDamageGroupParam; } }
	
	public bool IsUseEnemyAbilitySkill( DataSheet.RecordSheet18.Record abilityElement, EnemyAbilitySkillType type )
	{
		if ( abilityElement != null )
		{
			// Four (id, level) pairs are read from the record. A pair matches when its id equals
			// the type. For enemies, the pair's level must also be at most BattleManager's
			// EnemyLevel, and non-enemies ignore the level. For example, a pair (type, 5) counts
			// at EnemyLevel 7 but not at EnemyLevel 3.
			int[ , ] idLvList =
			{
				{ (int)abilityElement.GetVerifiedShortValue65(), (int)abilityElement.GetVerifiedShortValue66() },
				{ (int)abilityElement.GetVerifiedShortValue67(), (int)abilityElement.GetVerifiedShortValue68() },
				{ (int)abilityElement.GetVerifiedShortValue69(), (int)abilityElement.GetVerifiedShortValue70() },
				{ (int)abilityElement.GetVerifiedShortValue71(), (int)abilityElement.GetVerifiedShortValue72() },
			};

			for ( int i = 0; i < idLvList.GetLength( 0 ); ++ i )
			{
				if ( idLvList[ i, 0 ] == (int)type )
				{
					// Enemy用のスキルでレベルチェックがある場合は現在のレベルがチェック用のレベル以下の時のみ有効
					if ( !IsEnemy() || ( idLvList[ i, 1 ] <= BattleManager.Instance.EnemyLevel ) )
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public bool IsUseEnemyAbilitySkill( EnemyAbilitySkillType type )
	{
		// Same check as the overload above, using this actor's own record from
		// GetBattleAbilityElem.
		DataSheet.RecordSheet18.Record abilityElement = GetBattleAbilityElem();
		if ( abilityElement != null )
		{
			int[ , ] idLvList =
			{
				{ (int)abilityElement.GetVerifiedShortValue65(), (int)abilityElement.GetVerifiedShortValue66() },
				{ (int)abilityElement.GetVerifiedShortValue67(), (int)abilityElement.GetVerifiedShortValue68() },
				{ (int)abilityElement.GetVerifiedShortValue69(), (int)abilityElement.GetVerifiedShortValue70() },
				{ (int)abilityElement.GetVerifiedShortValue71(), (int)abilityElement.GetVerifiedShortValue72() },
			};

			for ( int i = 0; i < idLvList.GetLength( 0 ); ++ i )
			{
				if ( idLvList[ i, 0 ] == (int)type )
				{
					// Enemy用のスキルでレベルチェックがある場合は現在のレベルがチェック用のレベル以下の時のみ有効
					if ( !IsEnemy() || ( idLvList[ i, 1 ] <= BattleManager.Instance.EnemyLevel ) )
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public int GetUseEnemyAbilitySkillNum( EnemyAbilitySkillType type )
	{
		// Counts matching pairs instead of stopping at the first, so the result ranges from 0 to 4
		// and a type repeated in several slots is counted each time.
		int num = 0;

		DataSheet.RecordSheet18.Record abilityElement = GetBattleAbilityElem();
		if ( abilityElement != null )
		{
			int[ , ] idLvList =
			{
				{ (int)abilityElement.GetVerifiedShortValue65(), (int)abilityElement.GetVerifiedShortValue66() },
				{ (int)abilityElement.GetVerifiedShortValue67(), (int)abilityElement.GetVerifiedShortValue68() },
				{ (int)abilityElement.GetVerifiedShortValue69(), (int)abilityElement.GetVerifiedShortValue70() },
				{ (int)abilityElement.GetVerifiedShortValue71(), (int)abilityElement.GetVerifiedShortValue72() },
			};

			for ( int i = 0; i < idLvList.GetLength( 0 ); ++ i )
			{
				if ( idLvList[ i, 0 ] == (int)type )
				{
					// Enemy用のスキルでレベルチェックがある場合は現在のレベルがチェック用のレベル以下の時のみ有効
					if ( !IsEnemy() || ( idLvList[ i, 1 ] <= BattleManager.Instance.EnemyLevel ) )
					{
						++num;
					}
				}
			}
		}

		return num;
	}

	public Vector3 GetBackStepVector()
	{
		// m_targetActor must be set, because its transform is read. All work happens in the XZ
		// plane with y zeroed. The result is the randomised target point minus the actor's
		// flattened position, which is a displacement rather than a position.
		Vector3 selfPos = chara.transform.position;
		selfPos.y = 0.0f;

		Vector3 targetPos = m_targetActor.chara.transform.position;
		Vector3 playerToTargetVec = selfPos - targetPos;
		playerToTargetVec.y = 0.0f;

		Vector3 baseVec = GetBackStepBaseDir();
		Vector3 axis = Vector3.up;

		// 相手側に少し捻りを加えて移動した距離とバランスが悪くならないようにする
		float moveRate = selfPos.x / selfPos.magnitude;
		// The clamp keeps Acos inside its domain when floating-point rounding pushes the ratio
		// past ±1.
		moveRate = Mathf.Clamp( moveRate, -1.0f, 1.0f );
		// Because Acos returns 0 to π, Tan(Acos(x/|p|))·x equals |z|, so resLenZ is |z| − z. It is
		// 0 when z ≥ 0 and 2|z| when z < 0. For selfPos (3, 0, −4): the ratio is 0.6,
		// Tan(Acos(0.6))·3 = 4, and 4 − (−4) = 8.
		float resLenZ = Mathf.Tan( Mathf.Acos( moveRate ) ) * selfPos.x - selfPos.z;
		Vector3 twistedMovePos = selfPos + baseVec * resLenZ;
		Vector3 movePos = twistedMovePos.normalized;
		// A twisted point at the origin cannot be normalised, so the base direction is used
		// instead.
		if ( twistedMovePos.magnitude <= Mathf.Epsilon )
		{
			movePos = baseVec;
		}

		// バックステップに捻りを加える
		movePos = Quaternion.AngleAxis( 10.0f * Api.GetPlayerMovementRandomSingleFloat() - 5.0f, axis ) * movePos;
		
		// 一本の軸からあまりズレないように角度調整
		float dot = Vector3.Dot( baseVec, movePos );
		dot = Mathf.Clamp( dot, -1.0f, 1.0f );
		// Taking Abs of the dot folds the angle into 0–90°, so a direction pointing straight
		// against the base axis counts as on the axis.
		float angle = Mathf.Acos( Mathf.Abs( dot ) ) * 180.0f / Mathf.PI;
		// Any excess over 45° is rotated back, with the sign of the cross product's y choosing the
		// direction. An angle of 60° is turned back by 15° to 45°.
		if ( angle >= 45.0f )
		{
			float adjustAngle = angle - 45.0f;
			if ( Vector3.Cross( baseVec, movePos ).y > 0.0f )
			{
				adjustAngle = -adjustAngle;
			}
			movePos = Quaternion.AngleAxis( adjustAngle, axis ) * movePos;
		}
		
		// 移動距離を少しランダムに
		movePos = Vector3.Slerp( baseVec, movePos, Api.GetPlayerMovementRandomSingleFloat() ).normalized;
		
		// In party mode, a direction that points against the manager's base back-step direction is
		// snapped to pure right or left by the sign of baseVec.x. It is then spread away from the
		// other party actors.
		if( App.Api.IsPartyMode() )
		{
			// 移動先方向が逆だったら真横方向に移動させる
			if( Vector3.Dot( movePos, BattleManager.Instance.GetBackStepBaseDir() ) < 0.0f )
			{
				movePos = baseVec.x > 0.0f ? Vector3.right : Vector3.left;
			}
			
			// 移動先方向を一定間隔に保ちながら調整
			adjustBackStepVector( ref movePos );
		}

		// 移動距離を大きくする
		movePos *= BattleManager.Instance.GetPlayerAreaRandomDistance();

		// 移動先を現在位置を原点としたベクトルに変換して返す
		return movePos - selfPos;
	}

	private void adjustBackStepVector( ref Vector3 movePos )
	{
		// Works only with more than one actor. It collects the angle from the local side axis to
		// each other actor's position, sorted ascending by insertion.
		List<BattleActor> actors = BattleManager.Instance.GetMultiBattleActorList();
		if ( actors.Count > 1 )
		{
			// ローカル前方ベクトル
			Vector3 baseVec = Quaternion.LookRotation( -BattleManager.Instance.GetBackStepBaseDir() ) * Vector3.right;
			
			List<float> angles = new List<float>( 4 );
			// intervalAngle is the minimum separation between directions, 30° by default.
			float intervalAngle = Field.Api.GetResidentFloat( "multi_leastActorDirectionInterval", 30f );
			for( int i = 0; i < actors.Count; i++ )
			{
				BattleActor actor = actors[i];
				if( actor == this )
				{
					continue;
				}
				
				float angle = Vector3.Angle( baseVec, actor.chara.transform.position );					// ローカル前方ベクトルに対するアクターの余弦角
				bool isInsert = false;
				for( int j = 0; j < angles.Count; j++ )														// 余弦角の昇順で配列に挿入
				{
					if( angle < angles[j] )
					{
						angles.Insert( j, angle );
						isInsert = true;
						break;
					}
				}
				if( !isInsert )																				// もし余弦角が最大なら一番うしろに挿入
				{
					angles.Add( angle );
				}
			}
			
			// Vector3.Angle is unsigned (0–180°), and the rebuilt direction later rotates baseVec
			// by a positive angle about up. Which side of the axis a direction lay on is therefore
			// not kept.
			float movePosAngle = Vector3.Angle( baseVec, movePos );											// ローカル前方ベクトルに対する移動先の余弦角
			// The index becomes the gap the move direction falls in: 0 is before the first actor
			// angle, and angles.Count is after the last one.
			int movePosAngleIndex = angles.Count;
			for( int i = 0; i < angles.Count; i++ )
			{
				if( movePosAngle < angles[i] )
				{
					movePosAngleIndex = i;
					break;
				}
			}
			
			// 端、または余弦角の間隔チェック
			List<float> angleIntervals = new List<float>();
			// angleIntervals has one more entry than angles. The two end gaps are padded by
			// intervalAngle, so an end gap needs only one interval of real room to pass the 2×
			// test. With a 30° interval and angles [40, 70], the gaps are [70, 30, 170].
			angleIntervals.Add( angles[0] + intervalAngle );
			for( int i = 1; i < angles.Count; i++ )
			{
				angleIntervals.Add( angles[i] - angles[ i - 1 ] );
			}
			angleIntervals.Add( 180.0f - angles[ angles.Count - 1 ] + intervalAngle );
			
			// 現在の移動先の余弦角での間隔が最小間隔より狭いなら広げる
			if( angleIntervals[movePosAngleIndex] < intervalAngle * 2.0f )
			{
				// 片方の移動先が最小間隔以上になるかをチェック
				int frontIndex = 0;													// ローカル前方からの距離を測る(反時計回り方向)
				int frontChangeIndex = -1;											// 隣の移動先が最小間隔以上になるインデックス
				// frontIndex counts the narrow gaps skipped on the way. It becomes int.MaxValue
				// when no wide gap exists, so the other side wins.
				for( int i = movePosAngleIndex - 1; i >= 0; --i )
				{
					if( angleIntervals[i] >= intervalAngle * 2.0f )
					{
						frontChangeIndex = i;
						break;
					}
					++frontIndex;
				}
				if( frontChangeIndex < 0 )
				{
					frontIndex = int.MaxValue;
				}
				
				int backIndex = 0;													// ローカル前方からの距離を測る(時計回り方向)
				int backChangeIndex = -1;											// 隣の移動先が最小間隔以上になる値
				for( int i = movePosAngleIndex + 1; i < angleIntervals.Count; ++i )
				{
					if( angleIntervals[i] >= intervalAngle * 2.0f )
					{
						backChangeIndex = i;
						break;
					}
					++backIndex;
				}
				if( backChangeIndex < 0 )
				{
					backIndex = int.MaxValue;
				}
				
				// The front gap is chosen first, and the back gap replaces it only when strictly
				// closer, so ties go to the front. If neither side has a wide gap, the index stays
				// unchanged. In the [40, 70] example, a direction at 60° sits in gap 1, which is
				// 30° wide. Gaps 0 and 2 are both one step away, so gap 0 wins.
				if( frontChangeIndex >= 0 )
				{
					movePosAngleIndex = frontChangeIndex;							// 反時計回りに移動先を間隔に保ちつつ近づける
				}
				if( backChangeIndex >= 0 &&
					backIndex < frontIndex )
				{
					movePosAngleIndex = backChangeIndex;							// 時計回りに移動先を間隔に保ちつつ近づける
				}
			}
			
			// 配列の間隔index位置を目印に近づける
			if( movePosAngleIndex == 0 )
			{
				// The angle is pushed to stay intervalAngle away from its neighbours. In the
				// example, 40 − 60 < 30, so the angle becomes 10°. In a middle gap the second
				// clamp runs last, so it wins when the gap is narrower than twice the interval.
				if( angles[0] - movePosAngle < intervalAngle )
				{
					movePosAngle = angles[0] - intervalAngle;
				}
			}
			else if( movePosAngleIndex == angles.Count )
			{
				if( movePosAngle - angles[ angles.Count - 1 ] < intervalAngle )
				{
					movePosAngle = angles[ angles.Count - 1 ] + intervalAngle;
				}
			}
			else
			{
				if( angles[ movePosAngleIndex ] - movePosAngle < intervalAngle )
				{
					movePosAngle = angles[ movePosAngleIndex ] - intervalAngle;
				}
				if( movePosAngle - angles[ movePosAngleIndex - 1 ] < intervalAngle )
				{
					movePosAngle = angles[ movePosAngleIndex - 1 ] + intervalAngle;
				}
			}
			
			// 移動先ベクトルの更新
			movePos = Quaternion.AngleAxis( movePosAngle, Vector3.up ) * baseVec;
			
			// 移動先方向が逆だったら真横方向にする
			if( Vector3.Dot( movePos, BattleManager.Instance.GetBackStepBaseDir() ) < 0.0f )
			{
				// This is the same snap to pure right or left as in GetBackStepVector, but it
				// takes the sign from movePos.x.
				movePos = movePos.x > 0.0f ? Vector3.right : Vector3.left;
			}
		}
	}
	
	public void SetWeaponEffect( ElementAttributeType elementAttribute )
	{
		if ( elementAttribute != ElementAttributeType.None )
		{
			// Each element picks a sub-resource from the resident effect resource. Any other
			// attribute leaves the id as an empty string.
			string resource_id = string.Empty;
			switch ( elementAttribute )
			{
			case ElementAttributeType.Fire:  resource_id = "w_fire_001";  break;
			case ElementAttributeType.Water: resource_id = "w_ice_001";   break;
			case ElementAttributeType.Wind:  resource_id = "w_wind_001";  break;
			case ElementAttributeType.Earth: resource_id = "w_stone_001"; break;
			case ElementAttributeType.Light: resource_id = "w_light_001"; break;
			case ElementAttributeType.Dark:  resource_id = "w_dark_001";  break;
			}

			int max = 1;
			// A second effect is created only if a second weapon object exists. Unity objects test
			// false when missing or destroyed. Handles are stored by the same index, replacing any
			// earlier ones.
			if ( m_weaponGameObject[ 1 ] )
			{
				max = 2;
			}

			string resourceName = Effect.Api.GetResourceName( Effect.Constants.ResourceCategory.Resident, string.Empty );
			for ( int i = 0; i < max; ++i )
			{
				Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
				arg.m_strResourceName = resourceName;
				arg.m_strSubResource = resource_id;
				arg.m_BindActor = m_weaponGameObject[ i ];
				arg.m_ParticleMesh = m_weaponEffectMesh;
				m_weaponEffectHandle[ i ] = Effect.Api.CreateInstance( arg );
			}
		}
	}
	
	public void SetEnchantWeaponEffect()
	{
		// Checks the six proc types from 140 upward in order and casts the offset i directly to
		// ElementAttributeType. Only the first match gets an effect.
		for ( int i = 0; i <= 5; i++ )
		{
			if ( IsStatusEffectEntry( (BattleStatusEffect.ProcType)( 140 + i ) ) )
			{
				SetWeaponEffect( (ElementAttributeType)i );
				break;
			}
		}
	}

	public bool IsDeadWait()
	{
		// True while the remaining death-wait time is positive.
		return ( m_deadWaitSec > 0.0f );
	}
	
	// 状態異常※自身のアクティブグループ統括の終了時管理
	public void UpdateStatusEffectAction()
	{
		// When OnAction reports a change, immunity from the removed entries is granted before the
		// refresh, so the GUI shows the new immunity entries.
		List<BattleStatusEffect.Entry> o_removeEntries = null;
		if ( m_statusEffect.OnAction( ref o_removeEntries ) )
		{
			// デバフが外れたらデバフ無効処理
			SetDebuffInvalid(o_removeEntries);
			UpdateStatusEffectGui(false);
		}
	}
	
	// 状態異常※ターン待ち終了時のチャージ回復等、持続時間カウントダウン
	public void UpdateStatusEffectActionEnd()
	{
		// The flag is cleared before the update, so each time it is set the countdown runs once.
		if (m_updateStatusEffectActionEnd)
		{
			m_updateStatusEffectActionEnd = false;
			if (m_statusEffect.UpdateActionEnd())
			{
				UpdateStatusEffectGui(false);
			}
		}
	}
	
	// フラグビットの管理
	public void SetTurnFlag( TurnFlagBitType type ) { m_turnFlagBit |= type; }
	/// <summary>
	/// True if any bit of type is set, so a combined value matches when only one of its bits is
	/// present.
	/// </summary>
	public bool IsTurnFlag( TurnFlagBitType type ) { return ( ( m_turnFlagBit & type ) != 0 ); }
	
	// プレイヤーのターン数表示GUI更新
	public void UpdateCardAbilityTurnCountGui()
	{
		// Only the actor returned by GetSelfActor updates the card-ability turn GUI, one slot per
		// ability index.
		if ( BattleManager.Instance.GetSelfActor() != this )
		{
			return;
		}
		
		if( m_cardAbilityInfos != null )
		{
			for ( int i = 0; i < m_cardAbilityInfos.Length; ++i )
			{
				Gui.Api.SetBattleCardAbilityTurnCount( i, m_cardAbilityInfos[ i ].chargeTurn );
			}
		}
	}

	public byte[] DebuffInvalidCounts
	{
		// Exposes the live array that SetDebuffInvalid advances.
		get { return m_debuffInvalidCounts; }
	}

	public void SetDebuffInvalidCount( int index, byte count)
	{
		// An out-of-range index is ignored without an error.
		if ( (0 <= index) && (index < m_debuffInvalidCounts.Length))
		{
			m_debuffInvalidCounts[index] = count;
		}
	}

    public bool IsNeedNotKill()
    {
		// A spec record decides with its nonzero value. Without a record, players get false and
		// all other actors get true.
		bool result = true;
		DataSheet.ConfigSheet2.Record charaSpecElem = GetBattleCharaSpecElem();

		if (charaSpecElem != null)
		{
			return (charaSpecElem.GetNeedNotKill() != 0);
		}
		else
		{
			if (IsPlayer())
			{
				result = false;
			}
		}

		return result;
    }

	public ElementAttributeBitType GetInverseAttribute(ElementAttributeBitType type)
	{ 
		// Fire/Water, Wind/Earth and Light/Dark swap, while Recovery and Almighty map to
		// themselves. Combined bit values fall to default and come back unchanged.
		switch (type) 
		{
		case ElementAttributeBitType.Fire: 
			return ElementAttributeBitType.Water;
		case ElementAttributeBitType.Water: 
			return ElementAttributeBitType.Fire;
		case ElementAttributeBitType.Wind: 
			return ElementAttributeBitType.Earth;
		case ElementAttributeBitType.Earth: 
			return ElementAttributeBitType.Wind;
		case ElementAttributeBitType.Light: 
			return ElementAttributeBitType.Dark;
		case ElementAttributeBitType.Dark:  
			return ElementAttributeBitType.Light;
		case ElementAttributeBitType.Recovery: 
			return ElementAttributeBitType.Recovery; 
		case ElementAttributeBitType.Almighty: 
			return ElementAttributeBitType.Almighty; 
		default:             
			return type;
		};	
	}

	public ElementAttributeType GetAttributeTypeFromBit(ElementAttributeBitType type)
	{ 
		// Only single bits map to an element. Almighty maps to OriginalMax, and combinations or
		// unknown values give None.
		switch (type) 
		{
		case ElementAttributeBitType.Fire:       return ElementAttributeType.Fire;
		case ElementAttributeBitType.Water:      return ElementAttributeType.Water;
		case ElementAttributeBitType.Wind:       return ElementAttributeType.Wind; 
		case ElementAttributeBitType.Earth:      return ElementAttributeType.Earth;
		case ElementAttributeBitType.Light:      return ElementAttributeType.Light;
		case ElementAttributeBitType.Dark:       return ElementAttributeType.Dark;
		case ElementAttributeBitType.Recovery:   return ElementAttributeType.Recovery;
		case ElementAttributeBitType.Almighty:   return ElementAttributeType.OriginalMax; 
		default:                                 return ElementAttributeType.None;
		};
	}
}
}
