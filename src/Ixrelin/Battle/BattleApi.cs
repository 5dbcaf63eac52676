/*
 * Exposes battle state and actions as static calls, most of which forward directly to
 * BattleManager.Instance. Those calls need the manager instance to exist, or they throw
 * NullReferenceException. Mission counts and difficulty lookups go to BattleUtility instead, and
 * ability use counts read Db.Api's battle data. GetAbilityDisplayInfo is the one method that
 * computes a value itself: it scales an ability record's power figures by a level coefficient.
 * Constants holds an element count limit for code in the same assembly.
 */
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using UnityEngine;
using Ixrelin.App;

/*
 *  @brief	Battle.BattleManagerをGameApiみたいにした。
 */

namespace Ixrelin.Battle
{
	public class Api
	{
		/*
			注意：バトル見た目状態遷移検証でしか動作しない！！
		 */
		public static void StartBattleTest()
		{
			BattleManager.Instance.StartBattle();
		}

		public static void CreateCameraManager()
		{
			BattleManager.Instance.CreateCameraManager();
		}

		public static void RemoveCameraManager()
		{
			BattleManager.Instance.RemoveCameraManager();
		}

		public static void SetBattleScene( string battleScene )
		{
			// Writes the field directly with no other action; GetBattleScene returns whatever was
			// last stored here.
			BattleManager.Instance.currentBattleScene = battleScene;
		}

		public static string GetBattleScene()
		{
			return BattleManager.Instance.currentBattleScene;
		}

		/*-------- バトル --------*/

		/**
		 *  @brief	バトル基準位置を設定する。
		 *
		 * 	@param[pos]	基準位置
		 */
		public static void SetBasePosition( Vector3 pos )
		{
			BattleManager.Instance.BasePosition = pos;
		}

		/**
		 *  @brief	バトルが終了しているか判定する。
		 */
		public static bool IsBattleEnd()
		{
			return BattleManager.Instance.IsBattleEnd();
		}

		/**
		 *	@brief	現在のバトルステップを取得する。
		 *
		 *	@return	現在のバトルステップ
		 */
		public static BattleManager.BattleStep GetBattleStep()
		{
			return BattleManager.Instance.GetStep();
		}

		public static BattleManager.ResourceStep GetResourceStep()
		{
			return BattleManager.Instance.GetResourceStep();
		}

		/**
		 *  @brief	バトルの勝利状態を設定する。
		 */
		public static void SetBattleWin()
		{
			BattleManager.Instance.SetBattleWinImmediate();
		}

		/**
		 *  @brief	プレイヤーのHPを0にして死亡状態にする。
		 */
		public static void DeadPlayer()
		{
			BattleManager.Instance.DeadPlayer();
		}

		/**
		 *  @brief	バトル中の敵の LV を強制的に変更する。
		 */
		public static void SetBattleEnemyLevel( int level )
		{
			// Assigns BattleManager's EnemyLevel property; any side effects belong to that
			// property's setter.
			BattleManager.Instance.EnemyLevel = level;
		}

		public static int GetBattleEnemyLevel()
		{
			return BattleManager.Instance.EnemyLevel;
		}

		/**
		 *	@brief	乱数を生成する
		 *
		 *	@return	0 to uint.MaxValue
		 */
		public static uint GetRandomUnsignedInteger()
		{
			// Random values come in three families (general, player damage, player movement), each
			// with a uint form and a float form. Each family calls its own BattleManager method,
			// so callers pick the family by purpose rather than using them interchangeably.
			return BattleManager.Instance.GetRandomUnsignedInteger();
		}

		/**
		 *	@brief	乱数を生成する
		 *
		 *	@return	0.0f to 1.0f
		 */
		public static float GetRandomSingleFloat()
		{
			return BattleManager.Instance.GetRandomSingleFloat();
		}

		/**
		 *	@brief	プレイヤーのダメージ関係乱数を生成する
		 
		 		プレイヤーのダメージに関係する処理で使用する乱数はこっちを使用してください。
		 		敵AIで使用する乱数はこっちを使用してください。
		 		大雑把に分類すると、敵の行動に使用する乱数とプレイヤーの有効無効の感じです。
		 *
		 *	@return	0 to uint.MaxValue
		 */
		public static uint GetPlayerDamageRandomUnsignedInteger()
		{
			return BattleManager.Instance.GetPlayerDamageRandomUnsignedInteger();
		}

		/**
		 *	@brief	プレイヤーのダメージ関係乱数を生成する
		 
				プレイヤーのダメージに関係する処理で使用する乱数はこっちを使用してください。
				敵AIで使用する乱数はこっちを使用してください。
				大雑把に分類すると、敵の行動に使用する乱数とプレイヤーの有効無効の感じです。
*
		 *	@return	0.0f to 1.0f
		 */
		public static float GetPlayerDamageRandomSingleFloat()
		{
			return BattleManager.Instance.GetPlayerDamageRandomSingleFloat();
		}

		/**
		 *	@brief	プレイヤーモーション乱数を生成する
		 
				プレイヤーのダメージに関係する処理で使用する乱数はこっちを使用してください。
				敵AIで使用する乱数はこっちを使用してください。
				大雑把に分類すると、敵の行動に使用する乱数とプレイヤーの有効無効の感じです。
*
		 *	@return	0 to uint.MaxValue
		 */
		public static uint GetPlayerMovementRandomUnsignedInteger()
		{
			return BattleManager.Instance.GetPlayerMovementRandomUnsignedInteger();
		}

		/**
		 *	@brief	プレイヤーモーション乱数を生成する
		 
				プレイヤーのダメージに関係する処理で使用する乱数はこっちを使用してください。
				敵AIで使用する乱数はこっちを使用してください。
				大雑把に分類すると、敵の行動に使用する乱数とプレイヤーの有効無効の感じです。
*
		 *	@return	0.0f to 1.0f
		 */
		public static float GetPlayerMovementRandomSingleFloat()
		{
			return BattleManager.Instance.GetPlayerMovementRandomSingleFloat();
		}

		/**
		 *	@brief	PreciseTimeを取得する
		 */
		public static PreciseTime GetPreciseTime()
		{
			return BattleManager.Instance.GetPreciseTime();
		}

		/**
		 *	@brief	はやく逃げろ
		 */
		public static void RequestEscape()
		{
			BattleManager.Instance.RequestEscape();
		}

		public static int GetChainNum()
		{
			return BattleManager.Instance.ChainNum;
		}

		public static bool GetPlayerHp( out int hp, out int maxHp )
		{
			// The bool result and the two out values come straight from BattleManager.GetPlayerHp.
			return BattleManager.Instance.GetPlayerHp( out hp, out maxHp );
		}

		public static void UseJobAbility()
		{
			BattleManager.Instance.UseJobAbility();
		}

		public static void UseCardAbility( int index )
		{
			BattleManager.Instance.UseCardAbility( index );
		}

		public static void UseRecast( ElementAttributeType elementAttr )
		{
			BattleManager.Instance.UseRecast( elementAttr );
		}

		public static void UseJobChange()
		{
			BattleManager.Instance.UseJobChange();
		}

		public static int[] GetManaElementNums()
		{
			// Goes through GetPlayerActor(), so it throws if no player actor is present; the same
			// holds for GetManaElements.
			return BattleManager.Instance.GetPlayerActor().GetManaElementNums();
		}

		public static ElementAttributeType[] GetManaElements()
		{
			return BattleManager.Instance.GetPlayerActor().GetManaElements();
		}

		public static void SetPlayerTargetActor( int enemyIndex ) // @redmine(#62719
		{
			// Takes an enemy index, while GetPlayerTargetActor returns the actor itself through
			// GetTargetActor.
			BattleManager.Instance.SetPlayerTargetActor( enemyIndex );
		}

		public static BattleActor GetPlayerTargetActor() // @redmine(#62719
		{
			return BattleManager.Instance.GetTargetActor();
		}

		public static void BattleResultEnd()
		{
			BattleManager.Instance.BattleResultEnd();
		}

		public static void ExitBattleResult()
		{
			BattleManager.Instance.ExitBattleResult();
		}

		public static DiffLevel GetDiffLevel( string name, int deck, App.Api.JobType specificJob ) // @redmine(#62839
		{
			return BattleUtility.GetDiffLevel( name, deck, specificJob );
		}

		// button energy // @redmine(#63534) S4-1
		public static float GetInputWaitingTime()
		{
			return BattleManager.Instance.GetInputWaitingTime();
		}

		public static float GetTotalInputWaitTime()
		{
			return BattleManager.Instance.GetTotalInputWaitTime();
		}

		public static void ClearMissionCount( MissionCountType type )
		{
			BattleUtility.ClearMissionCount( type );
		}

		public static int GetMissionCount( MissionCountType type )
		{
			return BattleUtility.GetMissionCount( type );
		}

		public static void AddDebugMissionCount( MissionCountType type, int add )
		{
			BattleUtility.AddDebugMissionCount( type, add );
		}

		public static int GetAbilityUseCount( int index ) // @redmine(#64446)
		{
			// Indexes the array without a bounds check; an index outside cardAbilityUseCounts
			// throws IndexOutOfRangeException. GetSubAbilityUseCount follows the same rule for
			// subCardAbilityUseCounts.
			var battleData = Db.Api.GetBattleData();
			return battleData.cardAbilityUseCounts[ index ];
		}

		public static int GetSubAbilityUseCount( int index ) // @redmine(#63657)
		{
			var battleData = Db.Api.GetBattleData();
			return battleData.subCardAbilityUseCounts[ index ];
		}

		public static void GetAbilityDisplayInfo( DataSheet.RecordSheet18.Record abilityElem, int lv, out int power, out int breakPower, out int criticalProb ) // @redmine(#64611)
		{
			// The outputs are zeroed first, so a null record yields 0, 0, 0.
			power = 0;
			breakPower = 0;
			criticalProb = 0;
			if ( abilityElem != null )
			{
				power = abilityElem.GetShortValue30();
				breakPower = abilityElem.GetShortValue31();
				criticalProb = abilityElem.GetShortValue32();

				// Power and break power are scaled only when the level coefficient differs from 1;
				// critical probability is never scaled. Adding 0.5 before the int cast rounds
				// halves up for non-negative values. For example, power 120 and break power 30
				// with coef 1.25 give 150.5 → 150 and 38.0 → 38.
				float coef = BattleUtility.GetDamageCoef( abilityElem, lv );
				if ( coef != 1.0f )
				{
					power = (int)( power * coef + 0.5f );
					breakPower = (int)( breakPower * coef + 0.5f );
				}
			}
		}

		public static BattleCameraManager.CameraType GetCurrentCameraType()
		{
			// Dereferences CameraManager, so a camera manager must exist when this is called.
			return BattleManager.Instance.CameraManager.CurrentCameraType;
		}

		public static bool IsAutoAttack() // @redmine(#64975)
		{
			return BattleManager.Instance.IsAutoAttack();
		}

		/// <summary>
		/// This bool overload calls a BattleManager method, while the AutoAttackType overload below
		/// assigns the AutoAttack property; GetAutoAttack reads that property.
		/// </summary>
		public static void SetAutoAttack( bool bAuto )
		{
			BattleManager.Instance.SetAutoAttack( bAuto );
		}

		public static BattleManager.AutoAttackType GetAutoAttack()
		{
			return BattleManager.Instance.AutoAttack;
		}

		public static void SetAutoAttack( BattleManager.AutoAttackType type )
		{
			BattleManager.Instance.AutoAttack = type;
		}

		// @rdmine(#65053): オート攻撃の戦略
		public static BattleManager.AutoAttackStrategyType GetAutoAttackStrategy()
		{
			return BattleManager.Instance.AutoAttackStrategy;
		}

		public static void SetAutoAttackStrategy( BattleManager.AutoAttackStrategyType strategy )
		{
			BattleManager.Instance.AutoAttackStrategy = strategy;
		}

		// @redmine(#65180): ターゲット変更モード
		public static bool IsTargetChangeMode()
		{
			return BattleManager.Instance.IsTargetChangeMode();
		}

		public static void StartTargetChangeMode()
		{
			BattleManager.Instance.StartTargetChangeMode();
		}

		public static void EndTargetChangeMode()
		{
			// Always passes true as EndTargetChangeMode's argument, so the false form cannot be
			// reached through this class.
			BattleManager.Instance.EndTargetChangeMode( true );
		}

		// @redmine(#65231): デバッグパラメータが有効かどうか
		public static bool IsUseDebugParameter()
		{
			return BattleManager.Instance.IsUseDebugParameter();
		}

		// DebugMenu #66194(#66169) 最後の敵が逃げた
		public static bool IsLastEnemyEscape()
		{
			// Reads BattleManager's LastEnemyEscape property unchanged.
			return BattleManager.Instance.LastEnemyEscape;
		}

		// @redmine(#66376): LowerFpsの有効状態の取得
		public static bool IsLowerFpsEnable()
		{
			return BattleManager.Instance.IsLowerFpsEnable();
		}


		// @rdmine(#66039) フリーズ対策
		public static void CreateMethodCache()
		{
			BattleManager.Instance.CreateMethodCache();
		}

		// @rdmine(#66183) オート攻撃自動パス
		public static void SetPlayerActionPass()
		{
			BattleManager.Instance.SetPlayerActionPass();
		}

		// @rdmine(#66802) ファイナルカメラを 3, 4 体分にした
		public static bool IsMultiFinishCamera()
		{
			return BattleManager.Instance.IsMultiFinishCamera();
		}
	}

	internal class Constants
	{
		/// <summary>
		/// Declared internal, so it is visible only inside this assembly.
		/// </summary>
		public const int BattleElementMax = 16; //  @note GameConstant.ElementMaxと同じ
	}
}
