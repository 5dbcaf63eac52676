/*
 * Turns damage-source ids into either immediate hits or spawned damage-source objects, optionally
 * after a wait set per record. CreateDamageSource resolves the id (putting a value from the
 * owner's ability record in place of '?') and looks up its sheet record. It then either calls
 * CreateDamageSourceEntity at once or queues a Request, which Update counts down each frame with
 * battle delta time. CreateDamageSourceEntity applies zero-time Direct or Field hits through
 * BattleDamage.OnHit, using GetDirectHitPos for the hit point, or it instantiates a "DamageSource"
 * object with a trigger collider, a position and optional binding, then plays the hit effect and
 * sound and fires the camera trigger. Clear destroys tracked objects and drops pending requests,
 * and IsExist reports whether anything is still pending or running.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Battle
{
	public partial class BattleDamageSourceManager
	{
		/// <summary>
		/// A snapshot of one spawn, taken when CreateDamageSource is called, so that a delayed
		/// spawn uses the owner, target and ability id of that moment; sec is the remaining wait in
		/// seconds.
		/// </summary>
		private class Request
		{
			//受け取りたいデータを保管しておく
			public string		id;
			public BattleActor	owner;
			public BattleActor	target;

			/// <summary>
			/// Copied from owner.AbilityId when the request is made, so a later ability change on
			/// the owner does not alter this pending spawn.
			/// </summary>
			public string		abilityId;

			/// <summary>
			/// Used for Blast placement and as the origin of the Blast hit sweep;
			/// parentDamageSource, when non-null, also suppresses the party fan-out in
			/// CreateDamageSource.
			/// </summary>
			public Vector3			parentDamageSourcePos;
			public BattleDamageSource	parentDamageSource;

			public float		sec;
			//ボーン親にするか
			public bool			bind;
			//推奨要素用にマルチの場合派生しているか
			public bool			multi;
		};
	
		/// <summary>
		/// Holds every instantiated damage-source object; destroyed entries compare equal to null
		/// in Unity and are pruned before each add.
		/// </summary>
		private List<GameObject>	m_damageSourceList = new List<GameObject>();

		/// <summary>
		/// Optional parent for new objects, set through RootObject; when unset, new objects start
		/// at the scene root unless bound later.
		/// </summary>
		private GameObject			m_rootObject	= null;

		/// <summary>
		/// Pending spawns waiting for their sec to run out; CreateDamageSource fills it and Update
		/// drains it.
		/// </summary>
		private List<Request>		m_requestList	= new List<Request>();

		public BattleDamageSourceManager()
		{
		}

		/// <summary>
		/// Must run once per battle frame: it counts down every pending request and spawns each one
		/// that reaches zero or below.
		/// </summary>
		public void Update()
		{

			// Spawning and removal run in separate passes so indices stay stable while spawning;
			// e.g. with sec 0.05 and a delta of 0.033, the request is at 0.017 after the first
			// frame and spawns on the second frame at -0.016.
			for (int i = 0; i < m_requestList.Count; ++i )
			{
				m_requestList[i].sec -= Ixrelin.App.Api.GetDeltaTimeForBattle();
				if (m_requestList[i].sec <= 0f)
				{
					//秒数を満たしていたら生成
					CreateDamageSourceEntity(m_requestList[i]);
				}
			}


			// Walks backwards so that RemoveAt does not skip the element sliding into the freed
			// slot; it uses the same condition as the spawn pass, so each spawned request is
			// removed in the same frame.
			for (int i = m_requestList.Count - 1;i >= 0;--i )
			{
				if (m_requestList[i].sec <= 0f)
				{
					//生成し終わったリクエストは削除
					m_requestList.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Replaces every '?' in the id with a text value from the owner's battle ability record,
		/// e.g. "a?_b" with value "x" becomes "ax_b". Ids without '?' and owners with no record
		/// come back unchanged, but owner must be non-null whenever the id contains '?'.
		/// </summary>
		public string ReplaceDamageSourceId(string id, BattleActor owner)
		{
			//?作成で武器ごとの物に置き換える
			if (id.IndexOf('?') != -1)
			{
				Ixrelin.DataSheet.RecordSheet18.Record scAbilityElem = owner.GetBattleAbilityElem();
				if (scAbilityElem != null)
				{
					id = id.Replace("?", scAbilityElem.GetVerifiedTextValue34());
				}
			}

			return id;
		}

		/// <summary>
		/// Entry point for spawning. The id is resolved first, so the lookup, the request and any
		/// recursive fan-out all use the substituted id; ids with no sheet record are ignored
		/// without a message.
		/// </summary>
		public void CreateDamageSource(string id, BattleActor owner, BattleActor target, Vector3 parentDamageSourcePos, BattleDamageSource parentDamageSource, bool bind, bool multi = false)
		{
			id = ReplaceDamageSourceId(id,owner);
			
			Ixrelin.DataSheet.RecordSheet11.Record scDamageSource = Ixrelin.DataSheet.RecordSheet11.Find(id);
			if ( scDamageSource != null)
			{
				Request request = new Request();
				request.id = id;
				request.owner = owner;
				request.target = target;

				// The wait comes from the sheet record; a value of zero or less takes the
				// immediate branch below, so such a request is never queued.
				request.sec = scDamageSource.GetWaitSec();

				request.abilityId = owner.AbilityId;

				request.parentDamageSourcePos = parentDamageSourcePos;
				request.parentDamageSource = parentDamageSource;
				request.bind = bind;
				request.multi = multi;

				//秒数が0秒なら直接生成
				if ( scDamageSource.GetWaitSec() <= 0f )
				{
					CreateDamageSourceEntity(request);
				}
				//リクエストに追加
				else
				{
					m_requestList.Add(request);
				}

				// Party fan-out runs only for a top-level call (not multi, no parent source), in
				// party mode, when the owner has the CS1501 auto ability; every copy is created
				// with multi = true, which stops it from fanning out again.
				if (!multi
				&& Ixrelin.App.Api.IsPartyMode() 
				&& owner.IsAutoAbility(Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1501) 
				&& parentDamageSource == null)
				{
					// Looked up by the ability id snapshot stored in the request, not by the
					// damage-source id.
					var scAbility = Ixrelin.DataSheet.RecordSheet18.Find(request.abilityId);
						//"通常攻撃"のときのみ
					// 繰り返し攻撃の発動回数によって処理分け
					if(scAbility != null && 
							scAbility.GetVerifiedSbyteValue11() == 2
					){
                        // Fan-out happens only for target-condition values below 4 or above 11;
                        // values 4 through 11 skip it.
                        if(scDamageSource.GetTargetCondition() < 4 || 11 < scDamageSource.GetTargetCondition()){
							// Four status-effect group values from the record; if any of them is a
							// forced group, isValid becomes true and the fan-out is skipped.
							int[] condition = 
								{
									scDamageSource.GetOwner(),
									scDamageSource.GetHitStatusEffect(),
									scDamageSource.GetHitIdlStatusEffect(),
									scDamageSource.GetAddStatusEffect(),
								};
							bool isValid = false;

							for(int cnt=0; cnt < condition.Length; cnt++)
							{
								if (Battle.BattleUtility.IsStatusEffectGroupForce((Battle.BattleStatusEffect.GroupType)condition[cnt]))
								{
									isValid = true;
									break;
								}
							}
							if (!isValid)	{ // 条件なしのとき

								// Recurses once for each other active actor in the multi-battle
								// list, with that actor as target; the owner is excluded, and
								// multi = true on the recursive call keeps it from recursing
								// further.
								var actorList = Battle.BattleManager.Instance.GetMultiBattleActorList();

								for (int i = 0; i < actorList.Count; ++i)
								{
									if (actorList[i].IsActive() && owner != actorList[i])
									{
										CreateDamageSource(id, owner, actorList[i], 
														parentDamageSourcePos, parentDamageSource, bind, true);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes the world hit position for an immediate hit from the record's direct-hit type.
		/// A null record, a type not handled here or a missing element transform all yield
		/// Vector3.zero; the owner and target element types use that transform's position.
		/// </summary>
		private Vector3 GetDirectHitPos(Request request, Ixrelin.DataSheet.RecordSheet11.Record element, BattleActor hitTarget)
		{
			Vector3 hitPos = Vector3.zero;

			if (element == null)
			{
				return hitPos;
			}

			//直接攻撃で発射位置が直接指定されていたら直接発射
			switch(element.GetDirectHitType())
			{
			case (int)BattleDamageSourceDef.DirectHitType.OwnerElementId:
				{
					Transform tran = request.owner.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)element.GetDirectHitElementId()));
					if (tran)
					{
						hitPos = tran.position;
					}
				}
				break;
			case (int)BattleDamageSourceDef.DirectHitType.TargetElementId:
				{
					Transform tran = hitTarget.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)element.GetDirectHitElementId()));
					if (tran)
					{
						hitPos = tran.position;
					}
				}
				break;
			// Starts at the parent position and sweeps a thin sphere toward the target's body
			// centre; the first hit on the target's own collider, or on an overlap collider whose
			// Character is the target's, supplies the hit point.
			case (int)BattleDamageSourceDef.DirectHitType.Blast:
				{
					//親からの位置を探して
					//target部位があればその位置に
					//おかれる
					hitPos = request.parentDamageSourcePos;

					Vector3 hitDir = Vector3.forward;
					// With no body-centre transform, the sweep runs along Vector3.forward with
					// infinite length.
					float hitDis = float.PositiveInfinity;
					Transform tran = hitTarget.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.BODY_CENTER));
					if (tran)
					{
						var vec = tran.position - hitPos;
						hitDis = vec.magnitude;
						hitDir = vec.normalized;
					}

					// The sweep covers only layers 27 and 30, with a radius of 1/64.
					int hitLayer = (1 << 27) | (1 << 30);
					// SphereCastAll does not guarantee the order of its results, so the first
					// matching entry in the array is used, not necessarily the nearest one.
					RaycastHit[] outHit = Physics.SphereCastAll(hitPos, 1f / 64f, hitDir, hitDis, hitLayer);
					foreach (RaycastHit hit in outHit)
					{
                        //非表示の部位からのあたり判定
						if(hit.collider.GetComponent<Ixrelin.Field.ExtensionOverlapCollider>()){
							if (hit.collider.GetComponent<Ixrelin.Field.ExtensionOverlapCollider>().Character == hitTarget.chara){
								// A hit at distance 0 (the sweep started inside the collider)
								// keeps the start position instead of the reported point, but it
								// still ends the search.
								if(hit.distance != 0f ){
				                          hitPos = hit.point;
				                      }
				                  	break;
							}
						}else if(hit.collider.gameObject == hitTarget.chara.gameObject){
							if(hit.distance != 0f ){
							    hitPos = hit.point;
							}
							break;
						}
					}
				}
				break;
			// Same sweep as Blast, but it starts from an element transform on the owner's weapon
			// object 0; if the weapon, its Character or the element is missing, the result stays
			// Vector3.zero.
			case (int)BattleDamageSourceDef.DirectHitType.WeponElementId:
				{
					GameObject weapon = request.owner.GetWeaponGameObject(0);
					if (weapon)
					{
						Character chara = weapon.GetComponent<Character>();
						if (chara)
						{
							Transform tran = chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)element.GetDirectHitElementId()));
							if (tran)
							{
								hitPos = tran.position;
								//武器位置から当たり判定
							

						Vector3 hitDir = Vector3.forward;
						float hitDis = float.PositiveInfinity;
						Transform tmpTran = hitTarget.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.BODY_CENTER));
						if (tmpTran)
						{
							var vec = tmpTran.position - tran.position;
							hitDis = vec.magnitude;
							hitDir = vec.normalized;
						}
						
						int hitLayer = (1 << 27) | (1 << 30);
						RaycastHit[] outHit = Physics.SphereCastAll(tran.position, 1f / 64f, hitDir, hitDis, hitLayer);
						foreach (RaycastHit hit in outHit)
						{
							//非表示の部位からのあたり判定
							if(hit.collider.GetComponent<Ixrelin.Field.ExtensionOverlapCollider>()){
								if (hit.collider.GetComponent<Ixrelin.Field.ExtensionOverlapCollider>().Character == hitTarget.chara){
									if(hit.distance != 0f ){
				                          hitPos = hit.point;
				                      }
				                  	break;
								}
							}else if(hit.collider.gameObject == hitTarget.chara.gameObject){
								if(hit.distance != 0f ){
									hitPos = hit.point;
								}
								break;
							}
						}
							}
						}
					}
				}
				break;
			}



			return hitPos;


		}

		/// <summary>
		/// Carries out one request, either by applying the hit at once or by creating a scene
		/// object. isAppear records whether anything appeared, and it gates the effect, the sound
		/// and the camera trigger at the end.
		/// </summary>
		private void CreateDamageSourceEntity(Request request)
		{
			Ixrelin.DataSheet.RecordSheet11.Record scDamageSource = Ixrelin.DataSheet.RecordSheet11.Find(request.id);
			if (scDamageSource == null)
			{
				return;
			}

			//直接あたり判定か
			int hitType = scDamageSource.GetColliderType();
			// While the owner has normal attacks left and a NormalAttackHitAll status effect, the
			// collider type becomes Field, which also sends the request down the immediate path
			// when the time to hit is zero.
			if (request.owner.NormalAttackNum > 0 && request.owner.IsStatusEffectEntry(BattleStatusEffect.ProcType.NormalAttackHitAll))
			{
				hitType = (int)BattleDamageSourceDef.ColliderType.Field;
			}	

			// Stays false when no hit lands and no object is created, so no effect, sound or
			// camera trigger follows.
			bool isAppear = false;

			//着弾が0.0秒だったら
			if ((hitType == (int)BattleDamageSourceDef.ColliderType.Direct || hitType == (int)BattleDamageSourceDef.ColliderType.Field)
				&& scDamageSource.GetTimetoHit() == 0f )
			{
				// The target range decides below whether the target's party is hit too; the same
				// NormalAttackHitAll check widens it to All.
				int target = scDamageSource.GetTargetRange();
				if (request.owner.NormalAttackNum > 0 && request.owner.IsStatusEffectEntry(BattleStatusEffect.ProcType.NormalAttackHitAll))
				{
					hitType = (int)BattleDamageSourceDef.ColliderType.Field;
					target = (int)BattleDamageSourceDef.TargetRange.All;
				}	
				// A Direct hit strikes only the request's own target.
				if ( hitType == (int)BattleDamageSourceDef.ColliderType.Direct)
				{
					BattleDamage.HitArg arg = new BattleDamage.HitArg();
					arg.owner = request.owner;
					arg.target = request.target;
					arg.damageSourceId = request.id;
					arg.abilityId = request.abilityId;
					arg.hitPos = GetDirectHitPos(request, scDamageSource, arg.target);
					arg.multi = request.multi;
					isAppear = BattleDamage.OnHit(arg);
				}
				else if ( hitType == (int)BattleDamageSourceDef.ColliderType.Field)
				{
					// A Field hit scans every active actor and makes a separate OnHit call for
					// each one that passes the target rules; isAppear ends up holding the result
					// of the last of these calls.
					var actorList = Battle.BattleManager.Instance.GetActorList();
					for (int i = 0;i < actorList.Count;++i )
					{
						BattleActor tmpActor = actorList[i];

						if (tmpActor != null && tmpActor.IsActive()) 
						{
							//ターゲット条件に引っかかったら当てようかな
							bool isValid = false;
							// The owner is accepted when the target type is Owner. Every other
							// actor falls through to the checks below, so even with Owner the
							// request target can still be accepted by the final check.
							if (scDamageSource.GetTarget() == (int)BattleDamageSourceDef.Target.Owner && tmpActor == request.owner)
							{
								isValid = true;
							}
							else
							{
								if (scDamageSource.GetTarget() == (int)BattleDamageSourceDef.Target.AllExceptTargetOwner)
								{
									if (tmpActor == request.owner || request.owner.IsParty(tmpActor))
									{
										isValid = true;
									}
								}
								// continue drops the owner and its party before the final check
								// can accept them.
								if (scDamageSource.GetTarget() == (int)BattleDamageSourceDef.Target.AllExceptTargetOwnerTarget)
								{
									if (tmpActor == request.owner || request.owner.IsParty(tmpActor))
									{
										continue;
									}
								}
								// Accepts the request target, and also its party when the range is
								// not Single; request.target must be non-null here.
								if (!isValid && (tmpActor == request.target || (target != (int)BattleDamageSourceDef.TargetRange.Single && request.target.IsParty(tmpActor))))
								{
									isValid = true;
								}
							}

							if (isValid)
							{
								BattleDamage.HitArg arg = new BattleDamage.HitArg();
								arg.owner = request.owner;
								arg.target = tmpActor;
								arg.damageSourceId = request.id;
								arg.abilityId = request.abilityId;
								arg.hitPos = GetDirectHitPos(request, scDamageSource, arg.target);
								arg.multi = request.multi;
								isAppear = BattleDamage.OnHit(arg);
							}
						}
					}
				}
			}
			else
			{
				// The object path, taken when the collider type is neither Direct nor Field or
				// when the time to hit is non-zero.
				GameObject obj = GameObject.Instantiate(GameObjectPackManager.GetGameObject("DamageSource")) as GameObject;
				if (obj)
				{
					if (m_rootObject)
					{
						obj.transform.parent = m_rootObject.transform;
					}
					// Starts with the owner's local rotation; the random block below may turn the
					// object to face the target.
					obj.transform.localRotation = request.owner.chara.transform.localRotation;

					m_damageSourceList.RemoveAll(checkObject => { return checkObject == null; });
					m_damageSourceList.Add(obj);

					BattleDamageSource script = obj.GetComponent<BattleDamageSource>();
					if (script)
					{
						BattleDamageSource.Arg arg = new BattleDamageSource.Arg();
						arg.owner = request.owner;
						arg.target = request.target;
						arg.damageSourceId = request.id;
						arg.abilityId = request.abilityId;
						arg.parentDamageSource = request.parentDamageSource;
						arg.multi = request.multi;

						//当たり判定を設定
						if (scDamageSource.GetColliderType() != (int)BattleDamageSourceDef.ColliderType.None)
						{
							// A kinematic Rigidbody is added for every collider type other than
							// None; Unity needs a Rigidbody on at least one side for trigger
							// events.
							Rigidbody rigidbody = obj.AddComponent<Rigidbody>();
							if (rigidbody)
							{
								rigidbody.isKinematic = true;
							}
						}

						// Only Sphere, Capsule and Box get a collider; each one is a trigger
						// centred at the record's centre offset.
						switch (scDamageSource.GetColliderType())
						{
						case (int)BattleDamageSourceDef.ColliderType.Sphere:
							SphereCollider sphereCenter = obj.AddComponent<SphereCollider>();
							if (sphereCenter)
							{
								sphereCenter.isTrigger = true;
								sphereCenter.radius = scDamageSource.GetRadius();
								sphereCenter.center = new Vector3(scDamageSource.GetCenterX(), scDamageSource.GetCenterY(), scDamageSource.GetCenterZ());
							}
							break;

						case (int)BattleDamageSourceDef.ColliderType.Capsule:
							CapsuleCollider capsuleCenter = obj.AddComponent<CapsuleCollider>();
							if (capsuleCenter)
							{
								capsuleCenter.isTrigger = true;
								capsuleCenter.radius = scDamageSource.GetRadius();
								capsuleCenter.height = scDamageSource.GetHeigth();
								capsuleCenter.center = new Vector3(scDamageSource.GetCenterX(), scDamageSource.GetCenterY(), scDamageSource.GetCenterZ());
							}
							break;

						case (int)BattleDamageSourceDef.ColliderType.Box:
							{
								BoxCollider boxCenter = obj.AddComponent<BoxCollider>();
								if (boxCenter)
								{
									boxCenter.isTrigger = true;
									// The box size is read as (radius, height, width) for x, y and
									// z.
									boxCenter.size = new Vector3(scDamageSource.GetRadius(), scDamageSource.GetHeigth(), scDamageSource.GetWidth());
									boxCenter.center = new Vector3(scDamageSource.GetCenterX(), scDamageSource.GetCenterY(), scDamageSource.GetCenterZ());
								}
							}
							break;
						}

						// The transform the object is parented to when request.bind is set. It
						// stays null for DamageTargetDefaultAndOwnerRotation and for unlisted
						// types, and binding with null moves the object to the scene root.
						Transform bindTarget = null;

						//生成位置
						switch (scDamageSource.GetDirectHitType())
						{
						case (int)BattleDamageSourceDef.DirectHitType.DamageTargetDefaultAndOwnerRotation:
							break;
						// Falls back to the owner's root transform, for both position and binding,
						// when the element is absent.
						case (int)BattleDamageSourceDef.DirectHitType.OwnerElementId:
							{
								Transform tran = arg.owner.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)scDamageSource.GetDirectHitElementId()));
								if (tran)
								{
									obj.transform.position = tran.position;
									bindTarget = tran;
								}
								else
								{
									obj.transform.position = arg.owner.chara.transform.position;
									bindTarget = arg.owner.chara.transform;
								}
							}
							break;
						// Falls back to the target's root transform when the element is absent;
						// arg.target must be non-null.
						case (int)BattleDamageSourceDef.DirectHitType.TargetElementId:
							{
								Transform tran = arg.target.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)scDamageSource.GetDirectHitElementId()));
								if (tran)
								{
									obj.transform.position = tran.position;
									bindTarget = tran;
								}
								else
								{
									obj.transform.position = arg.target.chara.transform.position;
									bindTarget = arg.target.chara.transform;
								}
							}
							break;
						// Placed at the parent position; it binds to the parent source object if
						// that object still exists, otherwise to the target.
						case (int)BattleDamageSourceDef.DirectHitType.Blast:
							//爆発なら設定を使わずに座標を指定する
							obj.transform.position = request.parentDamageSourcePos;
							//バインドは基本的に親
							if (request.parentDamageSource && request.parentDamageSource.gameObject)
							{
								bindTarget = request.parentDamageSource.gameObject.transform;
							}
							else
							{
								bindTarget = arg.target.chara.transform;
							}
							break;
						// Falls back to the owner's root whenever no weapon element transform is
						// found.
						case (int)BattleDamageSourceDef.DirectHitType.WeponElementId:
							{
								GameObject weapon = request.owner.GetWeaponGameObject(0);
								if (weapon)
								{
									Character chara = weapon.GetComponent<Character>();
									if (chara)
									{
										Transform tran = chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)scDamageSource.GetDirectHitElementId()));
										if (tran)
										{
											obj.transform.position = tran.position;
											bindTarget = tran;
										}
									}
								}

								//なければ座標設定を使用
								if (!bindTarget)
								{
									obj.transform.position = arg.owner.chara.transform.position;
									bindTarget = arg.owner.chara.transform;
								}
							}
							break;
						}

						//ランダム
						if (scDamageSource.GetRandomType() == 2)
						{
							// Random placement: the distance interpolates between min and max by a
							// random factor, e.g. min 2, max 6 and a factor of 0.25 give 3.
							float distance = Mathf.Lerp(scDamageSource.GetDistanceMin(), scDamageSource.GetDistanceMax(), Api.GetRandomSingleFloat());

							//ターゲットの向いている方向+オフセット値が移動する方向になります
							Transform targetTran = arg.target.chara.transform;
							Vector3 forward = targetTran.forward;
							// Flattened onto the horizontal plane, so the offset never lifts or
							// lowers the object.
							forward.y = 0f;
							forward = forward.normalized;

							float yawAngle = scDamageSource.GetYawBase();
							// The yaw is the base plus a value in [-offset, +offset] for a factor
							// in [0, 1]; e.g. base 90, offset 30 and factor 0.75 give 90 + 45 - 30
							// = 105 degrees.
							yawAngle += scDamageSource.GetYawOffset() * 2f * Api.GetRandomSingleFloat() - scDamageSource.GetYawOffset();
							forward = Quaternion.AngleAxis(yawAngle, Vector3.up) * forward;

							obj.transform.position += forward * distance;

							//回転をターゲットに向ける
							Quaternion rotation = obj.transform.rotation;
							// Builds the rotation from the current forward to the direction of the
							// target and applies it on top, so the object ends up facing the
							// target.
							rotation.SetFromToRotation(obj.transform.forward,(targetTran.position - obj.transform.position).normalized);
							obj.transform.rotation = rotation * obj.transform.rotation;


						}

						// Parenting comes after placement; assigning transform.parent keeps the
						// world position, and from then on the object follows the bind target.
						if (request.bind)
						{
							obj.transform.parent = bindTarget;
						}

						// Init receives the owner, target, ids, parent source and multi flag
						// gathered above.
						script.Init(arg);

						//ダメージソースの高さがなぜか変わってしまう問題への暫定対応
						obj.transform.position = obj.transform.position;
					}
					m_damageSourceList.RemoveAll(checkObject => { return checkObject == null; });
					m_damageSourceList.Add(obj);

					// The owner keeps a reference to the newest object created for it.
					request.owner.DamageSource = obj;


					isAppear = true;
				}
			}



			// The effect position is the owner or target element for those types and the target's
			// root for all others; it is Vector3.zero when the element is missing.
			if (isAppear)
			{
				//着弾エフェクトと着弾音を生成
				Vector3 effectPos = Vector3.zero;
				switch (scDamageSource.GetDirectHitType())
				{
				case (int)BattleDamageSourceDef.DirectHitType.OwnerElementId:
					{
						Transform tran = request.owner.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)scDamageSource.GetDirectHitElementId()));
						if (tran)
						{
							effectPos = tran.position;
						}
					}
					break;
				case (int)BattleDamageSourceDef.DirectHitType.TargetElementId:
					{
						Transform tran = request.target.chara.GetElementIdTransform(Ixrelin.Field.ExtensionElementIdDefinition.GetName((int)scDamageSource.GetDirectHitElementId()));
						if (tran)
						{
							effectPos = tran.position;
						}
					}
					break;
				default:
					effectPos = request.target.chara.transform.position;
					break;
				}
				// Copies made by the party fan-out play no effect or sound, so each fan-out plays
				// them only once.
				if (!request.multi)
				{
					string resource, subResource;
					request.owner.GetEffectResource(out resource, out subResource, 
							scDamageSource.GetEffectForm(),
							scDamageSource.GetCommonEffectGroup(),
							request.abilityId, effectPos );
					if (!string.IsNullOrEmpty(resource) && !string.IsNullOrEmpty(subResource) )
					{
						//生成するエフェクトをランダムから選ぶ場合は
						//ここで選判定が変わってしまうのでランダムはテーブル参照にならないように
						Ixrelin.Effect.Api.CreateInstanceArg createArg = new Ixrelin.Effect.Api.CreateInstanceArg();
						createArg.m_strResourceName = resource;
						createArg.m_strSubResource = subResource;
						createArg.m_Matrix.m_vPos = effectPos;
						createArg.m_Matrix.m_Rotation = request.owner.chara.transform.rotation;
						// The scale is the record's factor, multiplied by a sheet value for the
						// owner's spec when the correction flag is set; e.g. 1.5 × 2 gives a scale
						// of 3.
						float scale = scDamageSource.GetHitEffectScaleFactor();
						if (scDamageSource.GetEffectTypeCorrectionFlag() != 0)
						{
							var sheetData = Ixrelin.DataSheet.UnitSheet2.Find(request.owner.chara.spec);
							if (sheetData != null)
							{
								scale *= sheetData.GetValue20();
							}
						}
						createArg.m_Matrix.m_vScale = Vector3.one * scale;
						Ixrelin.Effect.Api.CreateInstance(createArg);

						
					}

					request.owner.GetSoundResource(out resource, out subResource, 
							scDamageSource.GetSoundForm(), 
							scDamageSource.GetCommonSoundGroup(), 
							request.abilityId, effectPos);
					if (!string.IsNullOrEmpty(resource) && !string.IsNullOrEmpty(subResource) )
					{
						Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Field_3D, resource, subResource, 1.0f, 0, 0, effectPos ,null,false);
					}
				}

				//カメラにトリガー通知
				BattleManager.Instance.CameraManager.TriggerAction(BattleCameraAction.TriggerType.DamageSourceCreate, request.owner);
			}
		}

		/// <summary>
		/// Destroys the tracked objects and forgets pending requests, so nothing that was queued
		/// spawns after a Clear.
		/// </summary>
		public void Clear()
		{
			for(int i = 0;i < m_damageSourceList.Count;++i)
			{
				GameObject.Destroy(m_damageSourceList[i]);
			}

			m_damageSourceList.Clear();
			m_requestList.Clear();
		}

		/// <summary>
		/// True while any request is pending or while the BattleDamageSource of any live object has
		/// not reported IsEnd; objects without that component, or already destroyed, do not count.
		/// </summary>
		public bool IsExist()
		{
			bool result = false;
			//リクエスト中のものがあったり
			if (m_requestList.Count != 0)
			{
				result = true;
			}
			else
			{
				for (int i = 0; i < m_damageSourceList.Count; ++i )
				{
					if (m_damageSourceList[i])
					{
						BattleDamageSource tmpSource = m_damageSourceList[i].GetComponent<BattleDamageSource>();

						//まだ終わっていないものが1つでもあるなら
						//まだ終わってないよ
						if (tmpSource != null && !tmpSource.IsEnd())
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Write-only; it affects only objects created after it is set.
		/// </summary>
		public GameObject RootObject
		{
			set
			{
				m_rootObject = value;
			}
		}

		/// <summary>
		/// Calls CreateDamageSourceEntity and GetDirectHitPos once each with an empty request; the
		/// null record makes GetDirectHitPos return Vector3.zero at once.
		/// </summary>
		public void CreateMethodCache()
		{
			
			//事前生成が必要なメソッド
			Request request = new Request();

			CreateDamageSourceEntity(request);
			GetDirectHitPos(request, null, null);
		}
	}
}
