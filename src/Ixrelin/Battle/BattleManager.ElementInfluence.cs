/*
 * Runs the battle-start step bonus from the targeted step battle record and keeps a two-slot
 * element influence in the shared battle data. Slot 0 holds the current attribute, rate and
 * remaining turns, and slot 1 holds the next ones. InitElementInfluence fills both slots once, on
 * turn 1 of the first battle. UpdateElementInfluence then counts down each later turn and promotes
 * the next values when the count runs out. The turn, rate and attribute helpers feed both methods
 * and draw from the battle's random generator, so the order of calls changes the values rolled.
 */
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Sound;
using Ixrelin.Zone;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Battle
{
	/// <summary>
	/// バトル管理クラス
	///   BackgroundLoaderクラスから派生させる
	/// </summary>
	public partial class BattleManager : BackgroundLoader, IDisposable, IManager
	{
		public enum BattleStep
		{
			None = 0,
			Init,						//初期化
			EncountCameraWait,			//カメラエンカウント演出待ち
			MenuCreateWait,				//戦闘UIのロード待ち
			MenuShowWait,				//戦闘UIの表示待ち
			AutoClipWait,				//オートクリップ開始待ち
			StepBattleEffect,			//ステップバトルステータス演出
			BattleStart,				//戦闘開始
			FairyTurnStart,				//妖精のターン開始
			FairyTurn,					//妖精のターン中
			PlayerTurnStart,			//プレイヤーのターン開始
			PlayerTurnStartWait,		//プレイヤーターン開始演出待ち
			PlayerTurn,					//プレイヤーのターン中
			CheckMultiBattleCmd,		//マルチ：連携技入力確認
			MultiBattleInputStart,		// マルチ 連携チェイン入力 開始
			MultiBattleInputStartWait,	// マルチ 連携チェイン入力 開始演出待ち
			MultiBattleInput,			//マルチ：連携技入力中
			EnemyTurnStart,				//敵のターン開始
			EnemyTurnStartWait,			//敵ターン開始演出待ち
			EnemyTurn,					//敵のターン中
			EscapeCheck,				//逃走確認
			Escape,						//逃走成功
			EscapeWait,					//逃走待ち
			CheckChara,
			CharaDeleteWait,
			CharaCreateWait,
			ContinueCheck,				//再挑戦のチェック
			ContinueCheckWait,			//再挑戦チェック待ち
			MagicStoneCheck,			//魔導石使用確認
			WaitBuyMagicStone,			//魔導石による再挑戦の購入待ち
			Continue,					//再挑戦
			ContinueWait,				//再挑戦待ち
			ContinueDirection,			//再挑戦演出待ち
			ResultReady,				//リザルト準備
			Result,						//リザルト
			PreResultWait,				//リザルト準備待ち
			PreResultWait2,				//リザルト準備待ち2
			Result2,					//リザルト
			ResultWait,					//リザルト完了待ち
			ResultIdleWait,				//リザルト表示完了待ち
			ResultEnd,					//リザルト終了
			ActionCameraEndWait,		//バトルカメラの終了待ち
			ResourceStepUnload,			//リソースのアンロード
			ResourceStepUnloadWait,		//リソースのアンロード待ち
			End,						//戦闘の後始末
			Exit,						//戦闘の終了
			_Max,						//ステップ数

			/// <summary>
			/// Other names of the steps above: the battle start, the fighting steps that end with the
			/// continue direction, and the result steps from which nothing is saved, the pause menu
			/// stays shut and the result camera sequence is used.
			/// </summary>
			ACTSEQ_StartBattle = BattleStart,
			/// <summary>
			/// Each alias equals an earlier member, so converting it gives that member's value and
			/// name, and a switch cannot use an alias and its target as separate case labels.
			/// </summary>
			AttackStart = BattleStart,
			LeaveMessageWaitNext = ContinueDirection,
			BattleState_11_End = ResultReady,
			Result_Check = ResultReady,
			Reward = ResultReady,
		}

		public enum FairyEffectType
		{
			None = 0,
			Revive,				//復活
			Heal,				//回復
			Rescue,				//救出
			Cheer,				//応援
			Encourage,			//励まし
		}

		public enum EncountType
		{
			Normal = 0,		//通常エンカウント
			Caution,		//注意エンカウント
			DISTURB,		//乱入エンカウント
		}

		/// <summary>
		/// 自動攻撃種類
		/// </summary>
		public enum AutoAttackType
		{
			Off = 0,				//オフ
			NormalAutoAttack,		//通常自動攻撃
			FullAutoAttack,			//完全自動攻撃
		}

		public enum AutoAttackStrategyType
		{
			DefensiveType = 0,		// 防御重視型
			AggressiveType = 1,		// 攻撃重視型
			StrategyTypeMax,
		}

		public enum MultiBattleCmdStep
		{
			None,
			SendSnap,
			SnapSync,
			SnapSyncWait,
			MultiInputWait,		// プレイヤーターン マルチプレイ入力待ち
			CurrentPlayer,		// 自分の順番プレイヤーになるまで待つ
		}

		public enum LastBattleWinCameraType
		{
			Player = 0,			// プレイヤーキャラ
			Fairy,				// 妖精
			EventScreenActionCamera,	// イベント画面のアクションカメラ
			BattleCamera,		// バトルカメラ
		}

		/// <summary>
		/// リソースステップ
		/// </summary>
		public enum ResourceStep
		{
			None = 0,
			Init,							//初期化
			LoadCharaSpec,					//キャラクターモデルのロード
			LoadCharaSpecWait,				//キャラクターモデルのロード待ち
			CreateActor,					//アクターの生成
			CreateActorWait,				//アクター生成待ち
			EndRequestWait,					//戦闘終了リクエスト待ち
			RemoveActor,					//アクターの消去
			RemoveActorWait,				//アクターの消去待ち
			UnloadCharaSpec,				//キャラクターモデルのアンロード
			UnloadCharaSpecWait,			//キャラクターモデルのアンロード待ち
			End,
		};

		#region BattleGuiTouchComponent イベントクラス

		/// <summary>
		/// Tracks one finger on the battle screen as bit flags; a press or release with more than
		/// one touch changes no flags.
		/// </summary>
		private class BattleGuiTouchComponent : GuiTouchEventComponent.IPressEvent
		{
			public enum StateType
			{
				Press		= 0x00000001,
				Down		= 0x00000002,
				Up			= 0x00000004,
			}

			public uint m_stateBit;

			public BattleGuiTouchComponent()
			{
			}

			public void GuiOnPress( bool isPressed )
			{
				// Cleared on every press or release event, whatever the touch count.
				BattleManager.Instance.m_ignoreAttack = false;
				if( isPressed && UICamera.touchCount == 1 )
				{
					m_stateBit |= (uint)(StateType.Down | StateType.Press);
				}
				else if( !isPressed && UICamera.touchCount == 1 )
				{
					// Assignment rather than OR, so a release drops Press and Down and leaves only
					// Up set.
					m_stateBit = (uint)StateType.Up;
				}
			}

			public bool GuiOnLongPress( GameObject go )
			{
				return false;
			}

			public void Update()
			{
				// Keeps only Down, so IsPress and IsUp are true for one update after their event,
				// while IsDown stays true until the release.
				m_stateBit &= (uint)(StateType.Down);
			}

			public bool IsPress()
			{
				return (m_stateBit & (uint)StateType.Press) != 0;
			}

			public bool IsDown()
			{
				return (m_stateBit & (uint)StateType.Down) != 0;
			}

			public bool IsUp()
			{
				return (m_stateBit & (uint)StateType.Up) != 0;
			}
		}

		#endregion

		#region AutoFocusInfo オートフォーカス情報

		private class AutoFocusInfo
		{
			public BattleActor actor;
			public Vector3 dir;
			public float radian = Mathf.PI;
		}

		#endregion

		/// <summary>
		/// ステップバトルのステータス影響を処理する
		/// </summary>
		private void ProcStepBattleStatusEffect()
		{
			// The record is looked up from the targeted gadget name and the main job type of the
			// current deck; with no record, nothing is applied and the action wait is left
			// unchanged.
			RecordSheet13.RecordEntry stepBattleData =
				Field.Api.GetTargetStepBattle(
					Field.Api.GetTargetGadgetName(), App.Api.GetMainJobTypeCurrentDeck() );
			if( stepBattleData != null )
			{
				for( int i = 0; i < m_actorList.Count; ++i )
				{
					bool isApply = false;
					// Bonus value 0 selects players, 1 selects enemies and 2 selects every actor;
					// any other value selects nobody.
					switch( stepBattleData.GetBonusValue0() )
					{
						case 0:
							isApply = m_actorList[i].IsPlayer();
							break;
						case 1:
							isApply = m_actorList[i].IsEnemy();
							break;
						case 2:
							isApply = true;
							break;
					}

					if( isApply )
					{
						int id = stepBattleData.GetRewardValue0();
						// An id of 0 means the record adds no status effect, even to selected
						// actors.
						if( id != 0 )
						{
							m_actorList[i].AddStatusEffect( id,
															stepBattleData.GetTierValue0(),
															(BattleStatusEffect.StateType)stepBattleData.GetUnlockValue0(),
															0, true, true );
						}
					}
				}

				// The description is shown as an action caption with no element; an empty
				// description shows nothing.
				if( !string.IsNullOrEmpty( stepBattleData.GetDescription() ) )
				{
					//アクションテロップ
					Gui.Api.ShowBattleEnemyActionName( stepBattleData.GetDescription(), ElementAttributeBitType.None );
				}

				// The record's scale value becomes the action step wait.
				m_actionStepWait = stepBattleData.GetScale();
			}
		}

		/// <summary>
		/// 属性影響の初期化処理
		/// </summary>
		private void InitElementInfluence()
		{
			// Runs only on turn 1 of the first battle; in every other case the values already in
			// the battle data carry over.
			if( m_turnNum != 1 || !IsFirstBattle() )
			{
				return ;
			}

			int type = BattleUtility.GetElementInfluenceType();
			if( type != 0 )
			{
				DbManager.BattleData battleData = Db.Api.GetBattleData();

				// The current and next turn counts are rolled separately, so they can differ.
				battleData.elementInfluenceTurn = (sbyte)CalcElementInfluenceTurn( type );
				battleData.elementInfluenceTurnNext = (sbyte)CalcElementInfluenceTurn( type );

				List<ElementAttributeType> attributeList = GetElementInfluenceAttributeList( type );
				if( attributeList.Count > 0 )
				{
					// The current attribute is picked at random and then removed from the list, so
					// the next attribute always differs from it; with a list of [Fire, Water],
					// picking Fire leaves Water as the only choice.
					battleData.elementInfluenceAttribute = (sbyte)attributeList[ (int)( GetRandomUnsignedInteger() % attributeList.Count ) ];
					attributeList.Remove( (ElementAttributeType)battleData.elementInfluenceAttribute );
					if( attributeList.Count > 0 )
					{
						battleData.elementInfluenceAttributeNext = (sbyte)attributeList[ (int)( GetRandomUnsignedInteger() % attributeList.Count ) ];
					}
					else
					{
						// -1 marks a slot with no attribute, for example when the list held only
						// one entry.
						battleData.elementInfluenceAttributeNext = -1;
					}
				}
				else
				{
					battleData.elementInfluenceAttribute = -1;
					battleData.elementInfluenceAttributeNext = -1;
				}

				// Rates are rolled separately for each slot; type 1 may put one slot in the low
				// band and the other in the high band.
				battleData.elementInfluenceRate = CalcElementInfluenceRate( type );
				battleData.elementInfluenceRateNext = CalcElementInfluenceRate( type );
			}
		}

		/// <summary>
		/// 属性影響の情報更新処理
		/// </summary>
		private void UpdateElementInfluence()
		{
			// Turn 1 of the first battle is skipped because InitElementInfluence has just set both
			// slots.
			if( m_turnNum == 1 )
			{
				if( IsFirstBattle() )
				{
					return ;
				}
			}

			int type = BattleUtility.GetElementInfluenceType();
			if( type != 0 )
			{
				DbManager.BattleData battleData = Db.Api.GetBattleData();

				// With 2 turns left, this turn shows 1, and the following turn reaches 0 and
				// promotes the next slot.
				-- battleData.elementInfluenceTurn;
				if( battleData.elementInfluenceTurn <= 0 )
				{
					// The next values become current before a new next is rolled, so slot 1 is
					// always one period ahead of slot 0.
					battleData.elementInfluenceTurn = battleData.elementInfluenceTurnNext;
					battleData.elementInfluenceAttribute = battleData.elementInfluenceAttributeNext;
					battleData.elementInfluenceRate = battleData.elementInfluenceRateNext;

					battleData.elementInfluenceTurnNext = (sbyte)CalcElementInfluenceTurn( type );

					List<ElementAttributeType> attributeList = GetElementInfluenceAttributeList( type );
					// Removing the newly current attribute keeps the next one different; if the
					// current value is -1, nothing is removed.
					attributeList.Remove( (ElementAttributeType)battleData.elementInfluenceAttribute );
					int attributeCount = attributeList.Count;
					if( attributeCount > 0 )
					{
						battleData.elementInfluenceAttributeNext = (sbyte)attributeList[ (int)( GetRandomUnsignedInteger() % attributeCount ) ];
					}
					else
					{
						battleData.elementInfluenceAttributeNext = -1;
					}

					battleData.elementInfluenceRateNext = CalcElementInfluenceRate( type );

					ShowElementInfluence();
				}
				else
				{
					// On turn 1 of a later battle both slots are shown in full; on other turns
					// only slot 0's remaining count is refreshed.
					if( m_turnNum == 1 )
					{
						ShowElementInfluence();
					}
					else
					{
						Gui.Api.ShowElementInfluenceTurn( 0, battleData.elementInfluenceTurn );
					}
				}
			}
		}

		/// <summary>
		/// 属性影響の表示
		/// </summary>
		public void ShowElementInfluence()
		{
			DbManager.BattleData battleData = Db.Api.GetBattleData();

			Gui.Api.ShowElementInfluenceRate( 0, (ElementAttributeType)battleData.elementInfluenceAttribute, battleData.elementInfluenceRate );
			Gui.Api.ShowElementInfluenceTurn( 0, battleData.elementInfluenceTurn );

			Gui.Api.ShowElementInfluenceRate( 1, (ElementAttributeType)battleData.elementInfluenceAttributeNext, battleData.elementInfluenceRateNext );
			Gui.Api.ShowElementInfluenceTurn( 1, battleData.elementInfluenceTurnNext );
		}

		/// <summary>
		/// 属性影響のターン数を計算する
		/// </summary>
		/// <param name="type">属性影響の種類</param>
		/// <return>属性影響のターン数</return>
		private int CalcElementInfluenceTurn( int type )
		{
			int minTurns; 
			int maxTurns;

			// Type 1 reads the first pair of resident keys, and any other type reads the "2" keys;
			// each key defaults to 2.
			if( type == 1 )
			{
				minTurns = Field.Api.GetResidentInteger( "elementInfluenceTurnMin", 2 );
				maxTurns = Field.Api.GetResidentInteger( "elementInfluenceTurnMax", 2 );
			}
			else
			{
				minTurns = Field.Api.GetResidentInteger( "elementInfluence2TurnMin", 2 );
				maxTurns = Field.Api.GetResidentInteger( "elementInfluence2TurnMax", 2 );
			}

			int diff = maxTurns - minTurns;
			// With a fixed count (min equal to max), no random number is drawn.
			if( diff != 0 )
			{
				// The modulo by diff + 1 makes both ends reachable: with min 2 and max 4, the
				// value % 3 gives 0 to 2, so the result is 2 to 4.
				return minTurns + (int)( GetRandomUnsignedInteger() % ( diff + 1 ) );
			}
			return minTurns;
		}

		/// <summary>
		/// 属性影響の割合を計算する
		/// </summary>
		/// <param name="type">属性影響の種類</param>
		/// <return>属性影響の割合</return>
		private float CalcElementInfluenceRate( int type )
		{
			float minRate;
			float maxRate;

			if( type == 1 )
			{
				// The lowest bit of a random number picks the low band or the high band with even
				// odds; other types always use the high band.
				if( ( GetRandomUnsignedInteger() & 1 ) == 0 )
				{
					minRate = Field.Api.GetResidentFloat( "elementInfluenceRateLowMin", 0.1f );
					maxRate = Field.Api.GetResidentFloat( "elementInfluenceRateLowMax", 0.5f );
				}
				else
				{
					minRate = Field.Api.GetResidentFloat( "elementInfluenceRateHighMin", 1.5f );
					maxRate = Field.Api.GetResidentFloat( "elementInfluenceRateHighMax", 2.0f );
				}
			}
			else
			{
				minRate = Field.Api.GetResidentFloat( "elementInfluence2RateHighMin", 1.5f );
				maxRate = Field.Api.GetResidentFloat( "elementInfluence2RateHighMax", 2.0f );
			}

			// Linear blend from min toward max: in the low band 0.1 to 0.5, a factor of 0.5 gives
			// 0.1 + 0.4 × 0.5 = 0.3.
			return minRate + ( maxRate - minRate ) * GetRandomSingleFloat();
		}

		/// <summary>
		/// 属性影響に使う属性リストを取得する
		/// </summary>
		/// <param name="type">属性影響の種類</param>
		/// <return>属性影響に使う属性リスト</return>
		private List<ElementAttributeType> GetElementInfluenceAttributeList( int type )
		{
			// The list starts from the attributes used by the player actor's deck jobs.
			ElementAttributeType[] attributeArray = BattleUtility.GetJobUseAttributeArray( m_playerActor.Deck, true );
			List<ElementAttributeType> list = new List<ElementAttributeType>( attributeArray );
			if( type == 1 )
			{
				// Type 1 also adds the element of each active enemy whose attribute is known,
				// skipping None and attributes already in the list.
				for( int i = 0; i < m_actorList.Count; ++i )
				{
					if( m_actorList[i].IsActive()
						&& m_actorList[i].IsEnemy()
						&& !m_actorList[i].UnknownAttribute )
					{
						ElementAttributeType attributeType = BattleUtility.GetAttributeTypeFromBit( m_actorList[i].GetElementAttributeBit() );
						if( attributeType != ElementAttributeType.None
							&& !list.Contains( attributeType ) )
						{
							list.Add( attributeType );
						}
					}
				}
			}
			return list;
		}
	}
}
