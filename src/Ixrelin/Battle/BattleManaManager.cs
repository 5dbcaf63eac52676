/*
 * Keeps one battle actor's mana pool: an ordered list of mana entries, oldest first, with
 * per-attribute counts kept beside it, and, when display is on, a scene object for each entry
 * obtained from BattleManager's BattleManaObjectManager. New attributes come from a weighted roll
 * over a drop table built from the actor's deck and adjusted by status effects, the elemental
 * gauge and auto abilities, unless an attribute is waiting in the reserved queue. Costs are paid
 * from the matching attribute first and then from almighty (OriginalMax) mana. Between
 * UpdateSimulate and EndSimulate, Remove, Convert, IsEnough, Elements and ElementNums work only on
 * a copied count array, so queued commands can be previewed without touching the real mana.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.Party;
using Ixrelin.Common;
namespace Ixrelin.Battle
{
	/// <summary>
	/// In real mode, m_attributeNums[a] matches the number of list entries whose attribute is a.
	/// Every real add, remove, draw and convert updates the list and the counts together, while
	/// simulation changes only the copy.
	/// </summary>
	[System.Serializable]
	public class BattleManaManager
	{
		// =============================================================
		// インナークラス
		// =============================================================
		private class ManaInfo
		{
			public BattleMana mana;				// マナオブジェクトへの参照
			public ElementAttributeType attribute;	// マナの属性
		};
		// =============================================================
		private BattleActor			m_actor = null;		// マナの持ち主
		/// <summary>
		/// Index 0 is the oldest mana: AddEntity appends to the end and Remove(int) takes entries
		/// from the front. The capacity comes from the resident manaMaxNum value, which defaults to
		/// 16.
		/// </summary>
		private List<ManaInfo>		m_manaInfoList = new List<ManaInfo>( Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16) );
														// 生成したマナの情報リスト
		private int[]				m_attributeNums = new int[8];
														// 属性ごとのマナ数
		private int[]				m_simulateAttributeNums = null;
														// 属性ごとのマナ数（シミュレーション用）
		private int[]				m_dropTable = new int[8];
														// ドロップテーブル
		private Queue<ElementAttributeType>
									m_reservedAttribute = new Queue<ElementAttributeType>( Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16) );
														// 引き寄せで確定したマナ属性

		private int					m_unRecoveryNum		= 0;		// 精霊の約束用。回収無しで経過したターンを覚えておく
		private bool				m_display			= false;	// 表示する

		// 初期化
		public void Init( BattleActor actor, int[] elements, int startNum, bool display )
		{
			// m_actor must be set before InitDropTable, because InitDropTable reads the actor's
			// deck.
			m_actor = actor;
			m_manaInfoList.Clear();
			m_display = display;
			System.Array.Clear( m_attributeNums, 0, m_attributeNums.Length );
			// Scene objects are cleared only when this manager displays them; without display,
			// every entry's mana stays null.
			if( display ) {
				BattleManager.Instance.BattleManaObjectManager.Clear();
			}
			// The given elements are added before the drop table is built, because that path takes
			// the attribute as given and never rolls. None entries are skipped by Add.
			if( elements != null ) {
				foreach( int element in elements ) {
					Add( (ElementAttributeType)element, false, 0 );
				}
			}
			// The drop table must be ready before the random start mana, since GetRandomAttribute
			// weights its roll with it. The reserved queue and the promise counter are left as
			// they were.
			InitDropTable();
			for( int i = 0; i < startNum; ++i ) {
				Add( GetRandomAttribute(), false, 0 );
			}
		}
		// ドロップレートのテーブルを初期化。お祈りボーナスに対応するため
		public void InitDropTable()
		{
			System.Array.Clear( m_dropTable, 0, m_dropTable.Length );
			// Only attributes the actor's deck uses get their database weight; every other slot
			// stays 0 and can never be rolled by weight.
			int[] dropElementTable = Ixrelin.Db.Api.GetDropElementTypeTable();
			ElementAttributeType[] jobUseAttributes = BattleUtility.GetJobUseAttributeArray( m_actor.Deck, false );
			for( int i = 0; i < jobUseAttributes.Length; ++i ) {
				int index = (int)jobUseAttributes[i];
				m_dropTable[index] = dropElementTable[index];
			}
		}
		// マナ追加（引数はついた座標とヒットしたら動くかどうか）
		public ElementAttributeType Add( Vector3 pos, bool hitMove, int almightyProb )
		{
			ElementAttributeType attribute = ElementAttributeType.None;
			int num = Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16);
			// Mana is added only while the list holds fewer than manaMaxNum entries. At the cap
			// nothing is added and this overload returns None.
			if( m_manaInfoList.Count < num ) {
				// 空きがない場合、古いマナを削除
				int removeNum = m_manaInfoList.Count + 1 - num;
				Remove( removeNum );
				// 万能チェック
				if( 0 < almightyProb && almightyProb > Api.GetRandomUnsignedInteger() % 100 ) {
					attribute = ElementAttributeType.OriginalMax;
				} else {
					attribute = GetRandomAttribute();
				}
				// 追加
				AddEntity( pos, attribute, hitMove, false, Vector3.zero );
			}
			return attribute;
		}
		// マナ追加（引数は属性とヒットしたら動くかどうか）
		public ElementAttributeType Add( ElementAttributeType elementAttribute, bool hitMove, int almightyProb)
		{
			if( elementAttribute == ElementAttributeType.None ){
				return elementAttribute;
			}

			//ランダムに出すように変更した
			Vector3 pos = new Vector3();
			// Spawns at height 2 with x and z spread evenly over plus or minus the player area
			// distance. For example, with distance 3 and a random value of 0.25, x = 0.25*6-3 =
			// -1.5.
			float distance = BattleManager.Instance.GetPlayerAreaDistanceStart();
			pos.x += BattleManager.Instance.GetRandomSingleFloat()*2f*distance - distance;
			pos.y += 2f;
			pos.z += BattleManager.Instance.GetRandomSingleFloat()*2f*distance - distance;

			return Add( pos, elementAttribute, hitMove, almightyProb );
		}
		// マナ追加（引数はついた座標とヒットしたら動くかどうか）
		public ElementAttributeType Add( UnityEngine.Vector3 pos, ElementAttributeType elementAttribute, bool hitMove, int almightyProb)
		{
			if( elementAttribute == ElementAttributeType.None ){
				return elementAttribute;
			}
			// 万能チェック
			if( 0 < almightyProb && almightyProb > Api.GetRandomUnsignedInteger() % 100 ) {
				elementAttribute = ElementAttributeType.OriginalMax;
			}
			int num = Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16);
			// At the cap nothing is added, but the requested or almighty attribute is still
			// returned.
			if( m_manaInfoList.Count < num ) {
				// 空きがない場合、古いマナを削除
				int removeNum = m_manaInfoList.Count + 1 - num;
				Remove( removeNum );
				// 追加
				AddEntity( pos, elementAttribute, hitMove, false, Vector3.zero );
			}
			return elementAttribute;
		}
		// マナ追加（引数はつく座標と目標位置）
		public ElementAttributeType Add( Vector3 pos, Vector3 targetPos )
		{
			// This path can use an attribute from the reserved queue. It creates a mana that heads
			// to targetPos and does not react to hits.
			ElementAttributeType attribute = GetRandomAttribute();
			if( attribute == ElementAttributeType.None ){
				return attribute;
			}
			int num = Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16);
			if( m_manaInfoList.Count < num ) {
				// 空きがない場合、古いマナを削除
				int removeNum = m_manaInfoList.Count + 1 - num;
				Remove( removeNum );
				// 追加
				AddEntity( pos, attribute, false, true, targetPos );
			}
			return attribute;
		}
		// 属性増やす
		private void AddEntity( UnityEngine.Vector3 pos, ElementAttributeType attribute, bool hitMove, bool setTargetPos, Vector3 targetPos )
		{
			// With the debug no-create flag set, neither the entry nor the count is recorded, so
			// the pool stays unchanged.
			if(BattleManager.Instance.DebugParameter.manaNoCreate)
			{
				return;	//生成禁止
			}
			// 属性がNoneはない
			if( attribute == ElementAttributeType.None ) {
				return;
			}
			ManaInfo info = new ManaInfo();
			info.attribute = attribute;
			if( m_display ) {
				// The object manager can return null, for example when its pool is empty. The
				// entry is still recorded and counted, which is why every later use checks mana
				// before touching it.
				info.mana = BattleManager.Instance.BattleManaObjectManager.Add( pos, attribute, hitMove, setTargetPos, targetPos );
			}
			m_manaInfoList.Add( info );
			m_attributeNums[(int)attribute]++;
		}
		// マナの消費（何も考えずに古いもの順から消しマナすよ）
		public void Remove( int num )
		{
			// Removes the oldest num entries; num 0 or negative does nothing, and a num larger
			// than the list is clamped to the list size. The count decrement is guarded so a count
			// never goes below zero.
			if( 0 < num ) {
				if( m_manaInfoList.Count < num ) {
					num = m_manaInfoList.Count;
				}
				for( int i = 0; i < num; ++i ) {
					if( m_manaInfoList[i].mana ) {
						m_manaInfoList[i].mana.Remove();
					}
					if( 0 < m_attributeNums[(int)m_manaInfoList[i].attribute] ) {
						--m_attributeNums[(int)m_manaInfoList[i].attribute];
					}
				}
				m_manaInfoList.RemoveRange( 0, num );
			}
		}
		// 属性を指定してマナを消す
		public void Remove( ElementAttributeType attribute, int num )
		{
			// In simulation, only the copied count drops, clamped at zero, and no entry or object
			// is touched.
			if( m_simulateAttributeNums != null ) {
				m_simulateAttributeNums[(int)attribute] -= num;
				if( m_simulateAttributeNums[(int)attribute] < 0 ) {
					m_simulateAttributeNums[(int)attribute] = 0;
				}
			} else {
				// Walks from the oldest entry and removes the first num entries with this
				// attribute. i is advanced only when nothing is removed, because RemoveAt shifts
				// the next entry into slot i.
				for(int i = 0; i < m_manaInfoList.Count && 0 < num; ) {
					if( attribute == m_manaInfoList[i].attribute ) {
						BattleMana mana = m_manaInfoList[i].mana;
						if( mana && mana.IsActiveState() ) {
							mana.Remove();
						}
						if( 0 < m_attributeNums[(int)attribute] ) {
							--m_attributeNums[(int)attribute];
						}
						--num;
		
						m_manaInfoList.RemoveAt( i );
					} else {
						++i;
					}
				}
			}
		}
		// スキルのコストで消す
		public void Remove( int[] manaCost )
		{
			if( manaCost != null ) {
				// 万能以外のマナでコストが払えるか
				int[] attributeNums;
				// In simulation, both the check and the payment use the copied counts.
				if( m_simulateAttributeNums != null ) {
					attributeNums = m_simulateAttributeNums;
				} else {
					attributeNums = m_attributeNums;
				}
				// manaCost is indexed by attribute. When an attribute's own count falls short, all
				// of it is spent and the remainder is paid from almighty mana. For example, a cost
				// of 3 with 1 mana of that attribute removes that 1 and then 2 almighty.
				for( int i = 0; i < manaCost.Length; ++i ) {
					int cost = manaCost[i];
					if( 0 < cost ) {
						if( cost <= attributeNums[i] ) {
							Remove( (ElementAttributeType)i, cost );
						} else {
							// 万能含めて支払う
							cost -= attributeNums[i];
							// cost already holds the shortfall, worked out before this call lowers
							// the attribute count.
							Remove( (ElementAttributeType)i, attributeNums[i] );
							Remove( ElementAttributeType.OriginalMax, cost );
						}
					}
				}
			}
		}
		// 属性ランダム
		private ElementAttributeType GetRandomAttribute()
		{
			ElementAttributeType returnType = ElementAttributeType.None;
			// エレメンタルマーキングで予約された属性があったらそれを使う
			if( m_reservedAttribute.Count == 0 ) {
				// The table is cloned so that per-roll bonuses never build up in m_dropTable.
				int[] dropTable = (int[])m_dropTable.Clone();
				uint bonus = 0;		// スペリオルソードまたは精霊のお祈りボーナス
				int promiseAdd = 1;
				// 精霊のお祈り持ちだったらレートを変更
				if( m_actor != null ) {
					int prayBonus = m_actor.GetStatusEffectValue( BattleStatusEffect.ProcType.RecoveryElementProbAdd );
					dropTable[(int)ElementAttributeType.Recovery] += prayBonus;
					if( m_actor.ElementalGauge != null ) {
						int[] values = m_actor.ElementalGauge.GetValues( m_actor.GetStatusEffectElementalGaugeEntry() );
						for( int i = 0; i < 7; ++i ) {
							// スペリオルソードボーナス
							dropTable[i] = (int)( dropTable[i] * values[i] / 100f );
							// お祈りボーナス
							int param = 0;
							if( m_actor.GetAutoAbilityParam( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS300 + i, out param ) ) {
								dropTable[i] = (int)( dropTable[i] * ( 1f + param * 0.01f ) + 0.5f );
							}
							// bonus is the total of the seven weights and is built only inside the
							// gauge branch. When it stays 0, no roll happens and None is returned
							// before the promise check.
							bonus += (uint)dropTable[i];
						}
					}
					int param2 = 0;
					if( Ixrelin.App.Api.IsPartyMode() && m_actor.GetAutoAbilityParam( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1509, out param2 ) ) {
						promiseAdd += param2;
					}
				}
				if( bonus != 0 ) {
					// 属性ランダム
					uint num = Api.GetRandomUnsignedInteger() % bonus;
					int sum = 0;
					for( int i = 0; i < 7; ++i ) {
						sum += dropTable[i];
						if( num < sum ) {
							returnType = (ElementAttributeType)i;
							break;
						}
					}
				}
				// 精霊の約束を実装
				if( returnType != ElementAttributeType.None ) {
					// Each non-Recovery roll adds promiseAdd (1, plus the CS1509 parameter in
					// party mode) to the counter. Once the counter reaches the database promise
					// turn, that roll is forced to Recovery and the counter resets. With a
					// threshold of 5 and promiseAdd 2, the third roll in a row is forced.
					if( returnType != ElementAttributeType.Recovery ) {
						m_unRecoveryNum += promiseAdd;
						if( m_unRecoveryNum >= Ixrelin.Db.Api.GetEelementalPromiseTurn() ) {
							m_unRecoveryNum = 0;
							returnType = ElementAttributeType.Recovery;
						}
					} else {
						m_unRecoveryNum = 0;
					}
				}
			} else {
				// 予約されていた属性を使う
				returnType = m_reservedAttribute.Dequeue();
			}
			return returnType;
		}
		// コストを払えるだけのマナがあるか
		public bool IsEnough( int[] manaCost )
		{
			bool enough = true;
			if( manaCost != null ) {
				int[] attributeNums;
				if( m_simulateAttributeNums != null ) {
					attributeNums = m_simulateAttributeNums;
				} else {
					attributeNums = m_attributeNums;
				}
				for( int i = 0; i < manaCost.Length; ++i ) {
					// Each attribute is checked on its own: its count plus the full almighty count
					// must cover its cost. For example, a cost of 2 with 1 of that attribute and 1
					// almighty gives rest 0, which is enough. A null cost always passes.
					int rest = attributeNums[i] + attributeNums[(int)ElementAttributeType.OriginalMax] - manaCost[i];
					if( rest < 0 ) {
						enough = false;
						break;
					}
				}
			}
			return enough;
		}
		// マナの属性を返す
		public ElementAttributeType[] Elements
		{
			get
			{
				ElementAttributeType[] attribute;
				int[] num;
				// In simulation, the array length is the sum of the copied counts. In real mode it
				// is the list length, which equals the sum of the counts while they stay in step.
				if( m_simulateAttributeNums != null ) {
					num = m_simulateAttributeNums;
					// 要素数を算出
					int count = 0;
					for( int i = 0; i < num.Length; ++i ) {
						count += num[i];
					}
					attribute = new ElementAttributeType[count];
				} else {
					num = m_attributeNums;
					attribute = new ElementAttributeType[m_manaInfoList.Count];
				}
				int j = 0;
				// Attributes are listed from the highest index down, grouped by attribute rather
				// than in age order. For example, one of index 0 and two of index 2 give [2, 2,
				// 0].
				for( int i = num.Length - 1; i >= 0; --i ) {
					for( int k = 0; k < num[i]; ++k ) {
						attribute[j] = (ElementAttributeType)i;
						++j;
					}
				}
				return attribute;
			}
		}
		// マナの属性数を返す
		public int[] ElementNums
		{
			get
			{
				// This returns the live array rather than a copy, so callers see later changes and
				// any writes they make reach the counts.
				if( m_simulateAttributeNums != null ) {
					return m_simulateAttributeNums;
				}
				return m_attributeNums;
			}
		}
		public int ElementNum
		{
			get
			{
				return m_manaInfoList.Count;
			}
		}
		// マナを選択するタイプのマナの予約属性取得
		public Queue<ElementAttributeType> ReservedAttribute
		{
			get
			{
				return m_reservedAttribute;
			}
		}
		// マナマネージャの移植
		public void Transfer( BattleManaManager manaManager )
		{
			manaManager.m_unRecoveryNum = m_unRecoveryNum;
			// The ManaInfo objects, together with their scene objects, are handed over as they
			// are. The target's counts are overwritten with this manager's counts. This manager is
			// then left empty and not displayed, and the simulation array and reserved queue are
			// not moved.
			manaManager.m_manaInfoList.AddRange( m_manaInfoList );
			m_attributeNums.CopyTo( manaManager.m_attributeNums, 0 );
			manaManager.m_display = m_display;

			m_manaInfoList.Clear();
			System.Array.Clear( m_attributeNums, 0, m_attributeNums.Length );
			m_display = false;
		}
		// マナの消費の動作シミュレート（カードゲージ用）
		public void UpdateSimulate()
		{
			// シミュレーション用のマナ数を取得
			m_simulateAttributeNums = (int[])m_attributeNums.Clone();
			// 発動予定のコマンドを抽出
			List<BattleActor.MultiBattleCommand> commandList = m_actor.CommandList;
			for( int i = 0; i < commandList.Count; ++i ) {
				if( commandList[i].command == PartyCommonSaveData.PartyCommandType.ELEMENT_RECAST ) {
					// ElementNums returns the simulation array here, so the first Remove sets that
					// attribute to zero and the second clears all almighty mana.
					int[] attributeNums = ElementNums;
					int index = commandList[i].arg0;
					Remove( (ElementAttributeType)index, attributeNums[index] );
					Remove( ElementAttributeType.OriginalMax, attributeNums[(int)ElementAttributeType.OriginalMax] );
				} else if( commandList[i].command == PartyCommonSaveData.PartyCommandType.CARD_ABLITY ) {
					int cardAbilityIndex = commandList[i].arg0;
					BattleActor.CardAbilityInfo[] cardAbilityInfos = m_actor.CardAbilityInfos;
					DataSheet.RecordSheet18.Record cardAbility = DataSheet.RecordSheet18.Find( cardAbilityInfos[cardAbilityIndex].id );
                    if (cardAbility != null) {
                        // コストを消費
                        if( !BattleManager.Instance.DebugParameter.freeAbility ) {
                            Remove( cardAbilityInfos[cardAbilityIndex].costs );
                        }
                        // 特殊スキルチェック
                        DataSheet.RecordSheet11.Record cardAbilityExec = DataSheet.RecordSheet11.Find( cardAbility.GetVerifiedTextValue34() );
                        if( cardAbilityExec != null ) {
                            // Recovery power types 4 to 11 map to attributes 0 to 7 by subtracting
                            // 4; for example, type 6 converts to attribute 2. A charge count of 0
                            // is treated as 16.
                            if( 4 <= cardAbilityExec.GetRecoveryPowerType() && cardAbilityExec.GetRecoveryPowerType() <= 11 ) {
                                ElementAttributeType elementType = (ElementAttributeType)( cardAbilityExec.GetRecoveryPowerType() - 4 );
                                int num = cardAbilityExec.GetElementChargeNum();
                                if( num == 0 ) {
                                    num = 16;
                                }
                                DamageSourcePowerType powerType = (DamageSourcePowerType)cardAbilityExec.GetForcePower();
                                // A force power of NONE converts from every attribute. Fire
                                // through darkness attack types name the single source attribute,
                                // using the same offset from ELEMENT_ATTACK_FIRE.
                                if( powerType == DamageSourcePowerType.NONE ) {
                                    Convert( elementType, num, ElementAttributeType.None );
                                } else if( DamageSourcePowerType.ELEMENT_ATTACK_FIRE <= powerType && powerType <= DamageSourcePowerType.ELEMENT_ATTACK_DARKNESS ) {
                                    ElementAttributeType fromElementType = (ElementAttributeType)( powerType - DamageSourcePowerType.ELEMENT_ATTACK_FIRE );
                                    Convert( elementType, num, fromElementType );
                                }
                            }
                        }
                    }
				}
			}
			// ゲージに反映
			m_actor.UpdateManaGui();
		}
		// マナの消費の動作シミュレートの終了
		public void EndSimulate()
		{
			// Until this runs, every count-based query keeps returning preview values.
			m_simulateAttributeNums = null;
		}

		// キャンセルを考えてマナ情報を保持しておく
		public void Draw( Transform targetTransform, int[] manaCosts, BattleMana.DrawType drawType )
		{
			// The caller's cost array is cloned so it is left unchanged. It must not be null and
			// needs an entry for each non-almighty attribute present in the list.
			int[] costs = (int[])manaCosts.Clone();
			for( int i = 0; i < m_manaInfoList.Count; ) {
				// マナ消していく
				if( m_manaInfoList[i].attribute != ElementAttributeType.OriginalMax && 0 < costs[(int)m_manaInfoList[i].attribute] ) {
					--costs[(int)m_manaInfoList[i].attribute];
					--m_attributeNums[(int)m_manaInfoList[i].attribute];
					BattleMana mana = m_manaInfoList[i].mana;
					if( mana && mana.IsActiveState() ) {
						mana.Draw( targetTransform, drawType );
					}
					m_manaInfoList.RemoveAt(i);
				} else {
					++i;
				}
			}
			for( int i = 0; i < m_manaInfoList.Count; ) {
				// 万能のマナ消していく
				if( m_manaInfoList[i].attribute == ElementAttributeType.OriginalMax ) {
					bool subOk = false;
					// Each almighty mana covers one unit of the lowest-indexed cost that is still
					// unpaid. Almighty mana left over after every cost reaches zero stays in the
					// pool.
					for(int j = 0; j < costs.Length; ++j ) {
						if( 0 < costs[j] ) {
							--costs[j];
							--m_attributeNums[(int)ElementAttributeType.OriginalMax];
							BattleMana mana = m_manaInfoList[i].mana;
							if( mana && mana.IsActiveState() ) {
								mana.Draw( targetTransform, drawType );
							}
							m_manaInfoList.RemoveAt( i );
							subOk = true;
							break;
						}
					}
					if( !subOk ) {
						++i;
					}
				} else {
					++i;
				}
			}
		}
		// 変換（attribute: 指定する属性 / num: 変換数 / fromAttribute: 変換するマナの属性 None はすべて）
		public void Convert( ElementAttributeType attribute, int num, ElementAttributeType fromAttribute )
		{
			bool ok = false;
			// Recovery and almighty are always valid targets. Any other target must be an
			// attribute used by the player actor's deck, which may not be this manager's own
			// actor.
			if( attribute == ElementAttributeType.Recovery || attribute == ElementAttributeType.OriginalMax ) {
				ok = true;
			} else {
				ElementAttributeType[] jobUseAttributes = BattleUtility.GetJobUseAttributeArray( BattleManager.Instance.GetPlayerActor().Deck, false );
				for( int i = 0; i < jobUseAttributes.Length; ++i ) {
					if( attribute == jobUseAttributes[i] ){
						ok = true;
						break;
					}
				}
			}
			if( ok ) {
				if( m_simulateAttributeNums != null ) {
					// 指定属性を指定数だけ変換
					if( fromAttribute == ElementAttributeType.None ) {
						// Noneはすべての属性
						int num2 = 0;
						for( int i = 0; i < m_simulateAttributeNums.Length; ++i ) {
							num2 += m_simulateAttributeNums[i];
							m_simulateAttributeNums[i] = 0;
						}
						m_simulateAttributeNums[(int)attribute] = num2;
					} else {
						// 指定属性のみ
						int num2 = m_simulateAttributeNums[(int)fromAttribute];
						m_simulateAttributeNums[(int)fromAttribute] = 0;
						m_simulateAttributeNums[(int)attribute] += num2;
					}
				} else {
					// 指定属性を指定数だけ変換
					for( int i = 0; i < m_manaInfoList.Count && 0 < num; ++i ) {
						if( m_manaInfoList[i].attribute != attribute ) {
							if( fromAttribute == ElementAttributeType.None || m_manaInfoList[i].attribute == fromAttribute ) {
								--m_attributeNums[(int)m_manaInfoList[i].attribute];
								++m_attributeNums[(int)attribute];
								m_manaInfoList[i].attribute = attribute;
								if( m_manaInfoList[i].mana ) {
									m_manaInfoList[i].mana.ConvertAttribute( attribute );
								}
								--num;
							}
						}
					}
				}
			} else if( !Ixrelin.App.Api.IsPartyMode() && m_simulateAttributeNums == null ) {
				// ランダム属性に変換
				for( int i = 0; i < m_manaInfoList.Count && 0 < num; ++i ) {
					ElementAttributeType attributeRandom = GetRandomAttribute();
					if( m_manaInfoList[i].attribute != attributeRandom ) {
						if( fromAttribute == ElementAttributeType.None || m_manaInfoList[i].attribute == fromAttribute ) {
							--m_attributeNums[(int)m_manaInfoList[i].attribute];
							++m_attributeNums[(int)attributeRandom];
							m_manaInfoList[i].attribute = attributeRandom;
							if( m_manaInfoList[i].mana ) {
								m_manaInfoList[i].mana.ConvertAttribute( attributeRandom );
							}
							--num;
						}
					}
				}
			}
		}
		// リバイスコンバート用紙
		public void Convert( ElementAttributeType attribute, List<ElementAttributeType> fromAttributes )
		{
			// Every entry matching any listed source attribute is converted, with no limit, no
			// target check and no simulation branch.
			for( int i = 0; i < m_manaInfoList.Count; ++i ) {
				foreach( ElementAttributeType fromAttribute in fromAttributes ) {
					if( m_manaInfoList[i].attribute == fromAttribute ) {
						--m_attributeNums[(int)m_manaInfoList[i].attribute];
						++m_attributeNums[(int)attribute];
						m_manaInfoList[i].attribute = attribute;
						if( m_manaInfoList[i].mana ) {
							m_manaInfoList[i].mana.ConvertAttribute( attribute );
						}
					}
				}
			}
		}
		// シリアライズ用
		public int UnRecoveryNum
		{
			// Exposes the promise counter so it can be saved and restored between battles.
			get
			{
				return m_unRecoveryNum;
			}
			set
			{
				m_unRecoveryNum = value;
			}
		}

		public void CreateMethodCache(){
			// Neither call changes state: AddEntity returns early because the attribute is None,
			// and Remove ignores a count of 0.
			AddEntity (Vector3.zero, ElementAttributeType.None, false, false, Vector3.zero);
			Remove (0);
		}
	}
}
