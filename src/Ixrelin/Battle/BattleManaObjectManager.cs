/*
 * Pools the scene objects that display mana: Init fills an inactive pool with clones of one
 * prepared template, Add moves an object from the pool into the active list and initializes its
 * BattleMana, and Update returns finished objects to the pool once RequestRemove has been called.
 * When the pool is empty, Add recycles an active object that has reached End or EndWait, and
 * returns null if there is none. In MapAndMana physics mode, Update also pushes overlapping mana
 * apart by adjusting rigidbody velocities. RootObject must be assigned before Init, which parents
 * every object under it.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;
using Ixrelin.Common;
namespace Ixrelin.Battle
{
	[System.Serializable]
	public class BattleManaObjectManager
	{
		// =============================================================
		const float CollisionMoveSpeed = 5.0f;	// ぶつかったときの移動速度
		public BattleManaObjectManager()
		{
		}
		private GameObject		m_rootObject		= null;		// ルート
		private	List<GameObject>	m_activeObjects		= new List<GameObject>( Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16) );
																// 動作オブジェクト
		private	List<GameObject>	m_passiveObjects	= new List<GameObject>( Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16) );
																// 停止オブジェクト
		private bool m_requestRemove = false;		// 回収の依頼
		// 初期化
		public void Init()
		{
			m_activeObjects.Clear();
			m_passiveObjects.Clear();
			// The first instance serves as a template: the physics settings below are applied to
			// it once, and every clone made from it inherits them.
			GameObject objOrigin = GameObject.Instantiate(GameObjectPackManager.GetGameObject("ManaObject")) as GameObject;
			if( objOrigin ) {
				Transform parentTransform = m_rootObject.transform;
				objOrigin.SetActive( false );
				objOrigin.transform.parent = parentTransform;
				// With physics off, both the Rigidbody and the SphereCollider are removed, so the
				// mana neither falls nor collides.
				if( BattleManager.Instance.DebugParameter.manaPhysicsType == (int)BattleDebugParameter.ManaPhysicsType.Off ) {
					// 物理オフ
					Rigidbody rigidbody = objOrigin.GetComponent<Rigidbody>();
					if( rigidbody ) {
						GameObject.DestroyImmediate( rigidbody );
					}
					SphereCollider coll = objOrigin.GetComponent<SphereCollider>();
					if( coll ) {
						GameObject.DestroyImmediate( coll );
					}
				} else {
					if( BattleManager.Instance.DebugParameter.manaPhysicsType == (int)BattleDebugParameter.ManaPhysicsType.MapOnly ) {
						// 環境と
						objOrigin.layer = 30;
					} else if( BattleManager.Instance.DebugParameter.manaPhysicsType == (int)BattleDebugParameter.ManaPhysicsType.MapAndMana ) {
						// マナ同士とも当たり判定
						objOrigin.layer = 31;
					}
					SphereCollider coll = objOrigin.GetComponent<SphereCollider>();
					if( coll ) {
						coll.radius = Ixrelin.Field.Api.GetResidentFloat("manaColliderRadius", 0.5f);
					}
				}
				// The template itself becomes the first pooled object, so the pool holds exactly
				// manaMaxNum objects.
				m_passiveObjects.Add( objOrigin );
				int residentManaMaxNum = Ixrelin.Field.Api.GetResidentInteger("manaMaxNum", 16);
				for( int i = 1; i < residentManaMaxNum; ++i ) {
					GameObject obj = GameObject.Instantiate( objOrigin ) as GameObject;
					obj.transform.parent = parentTransform;
					m_passiveObjects.Add( obj );
				}
			}
		}
		// 更新
		public void Update()
		{
			// Finished objects are collected only on a pass after RequestRemove, and the flag is
			// cleared after one sweep. Objects that reach End later wait for the next request. The
			// loop runs backwards so RemoveAt does not skip entries.
			if(m_requestRemove)
			{
				for( int i = (m_activeObjects.Count - 1); 0 <= i; --i ) {
					BattleMana battleMana = m_activeObjects[i].GetComponent<BattleMana>();
					if(battleMana && 	battleMana.State == BattleMana.StateType.End)
					{
						m_activeObjects[i].SetActive( false );

						m_passiveObjects.Add( m_activeObjects[i] );

						m_activeObjects.RemoveAt(i);
					}
				}
				m_requestRemove = false;
			}
			// リジッドボディ付きのマナ同士でヒットしたときの処理
			if( BattleManager.Instance.DebugParameter.manaPhysicsType == (int)BattleDebugParameter.ManaPhysicsType.MapAndMana ) {
				float time = Time.fixedDeltaTime * Ixrelin.App.Api.GetDeltaTimeForBattle() * CollisionMoveSpeed;
				float colliRadius = Ixrelin.Field.Api.GetResidentFloat("manaColliderRadius", 0.5f);
				int num = m_activeObjects.Count;
				// Each pair is checked once (j > i), and only the first object of a pair needs to
				// be active and have a rigidbody.
				for( int i = 0; i < num - 1; ++i ) {
					BattleMana mana = m_activeObjects[i].GetComponent<BattleMana>();
					if( !mana || !mana.IsActiveState() ) {
						continue;
					}
					Rigidbody rigidbody = m_activeObjects[i].GetComponent<Rigidbody>();
					if( rigidbody ) {
						Vector3 pos = m_activeObjects[i].transform.position;
						for( int j = i + 1; j < num; ++j ) {
							Vector3 vec = pos - m_activeObjects[j].transform.position;
							float distance = vec.magnitude;
							if( distance < colliRadius *2 ) {
								// Each object gets half of the overlap. For example, with radius
								// 0.5 and distance 0.6, dis = (1-0.6)*0.5 = 0.2, and with time =
								// 0.02*1*5 = 0.1 the push speed is 2.
								float dis = (colliRadius *2 - distance)*0.5f;
								// Objects at the same position get a random direction, since
								// normalizing a zero vector gives no direction.
								if( distance <= float.Epsilon ) {
									vec = new Vector3(Common.Random.GetInstance().GetSingleFloat() * 2 - 1,
														Common.Random.GetInstance().GetSingleFloat() * 2 - 1,
														Common.Random.GetInstance().GetSingleFloat() * 2 - 1);
								}
								vec = vec.normalized * dis / time;
								// Equal and opposite velocity changes push the pair apart
								// symmetrically.
								rigidbody.velocity += vec;
								Rigidbody rigidbody2 = m_activeObjects[j].GetComponent<Rigidbody>();
								if( rigidbody2 ) {
									rigidbody2.velocity -= vec;
								}
							}
						}
					}
				}
			}
		}
		// 追加
		public BattleMana Add( Vector3 pos, ElementAttributeType elementAttribute, bool hitMove, bool setTargetPos, Vector3 targetPos )
		{
			if(BattleManager.Instance.DebugParameter.manaNoCreate)
			{
				//生成禁止
				return null;
			}
			// Only attribute indices 0 to 7 are accepted, which matches the size of the count
			// arrays in BattleManaManager.
			if ((int)elementAttribute <= -1 || 8 <= (int)elementAttribute) {
				return null;
			}
			GameObject newObj = null;
			if( m_passiveObjects.Count == 0 ) {
				// 見つからない場合は再生完了しているオブジェクトを再生しなおす
				for( int i = m_activeObjects.Count - 1; 0 <= i; --i ) {
					BattleMana mana = m_activeObjects[i].GetComponent<BattleMana>();
					if( mana ) {
						if( mana.State == BattleMana.StateType.End || mana.State == BattleMana.StateType.EndWait) {
							newObj = m_activeObjects[i];
							m_activeObjects.Remove( newObj );
							m_activeObjects.Add( newObj );
							break;
						}
					}
				}
				// With no free or finished object, nothing is shown; the caller still records the
				// mana, with a null object.
				if( !newObj ) {
					return null;
				}
			} else {
				newObj = m_passiveObjects[m_passiveObjects.Count-1];
				m_passiveObjects.RemoveAt( m_passiveObjects.Count-1 );
				m_activeObjects.Add( newObj );
				newObj.SetActive( true );
			}
			newObj.transform.position = pos;
			BattleMana ret = null;
			BattleMana battleMana = newObj.GetComponent<BattleMana>();
			if( battleMana ) {
				// A target position starts a mana that moves to that point; otherwise hitMove
				// decides whether it moves when hit.
				if( setTargetPos ) {
					battleMana.Init( elementAttribute, targetPos );
				} else {
					battleMana.Init( elementAttribute, hitMove );
				}
			}
			ret = battleMana;
			return ret;
		}
		// 全消去
		public void Clear()
		{
			// Objects are deactivated and returned to the pool at once, without waiting for
			// RequestRemove.
			for( int i = 0; i < m_activeObjects.Count; ++i ) {
				BattleMana mana = m_activeObjects[i].GetComponent<BattleMana>();
				if( mana ) {
					mana.Remove();
				}
				m_activeObjects[i].SetActive( false );
			}
			m_passiveObjects.AddRange( m_activeObjects );
			m_activeObjects.Clear();
		}
		// マナが描画可能な状態か
		public bool IsDraw()
		{
			bool retFlag = false;
			for( int i = 0; i < m_activeObjects.Count; ++i ) {
				BattleMana mana = m_activeObjects[i].GetComponent<BattleMana>();
				if( mana ) {
					// The loop stops at the first active mana, so the result is true when any
					// active object is in an active state.
					retFlag = mana.IsActiveState();
					if( retFlag ) {
						break;
					}
				}
			}
			return retFlag;
		}
		// マナが描画中の状態か
		public bool IsDrawing()
		{
			bool retFlag = false;
			for( int i = 0; i < m_activeObjects.Count; ++i ) {
				BattleMana mana = m_activeObjects[i].GetComponent<BattleMana>();
				if( mana ) {
					// The result is true when any active object is in the Drawing state.
					retFlag = (mana.State == BattleMana.StateType.Drawing);
					if( retFlag ) {
						break;
					}
				}
			}
			return retFlag;
		}
		// ルート
		public GameObject RootObject
		{
			set {
				// Write-only; this must be set before Init, which parents the pool under it.
				m_rootObject = value;
			}
		}
		public void RequestRemove()
		{
			// Consumed and cleared by the next Update.
			m_requestRemove = true;
		}

		public void CreateMethodCache(){
		}
	}
}
