/*
 * Stands in for a live game actor during a cut scene. Bind attaches an AppActor, caches its
 * Character and registers it for footstep sounds, and Unbind reverses that. Many methods forward
 * to the cached character or its components and do nothing while unbound, but others, such as
 * CreateEffect, CreateSound and GetActorMode, read the bound actor directly. Effects and sounds
 * take their layer, category and pack from the actor's mode and from data tables.
 * Facial-expression calls save the controller's flags on start and restore them on end, so the two
 * calls must be paired.
 */
using System;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Motion;
using Ixrelin.Sound;
using Ixrelin.Field;
using Ixrelin.DataSheet;
using Ixrelin.Battle;
using Ixrelin.App;
using ActorDb = Ixrelin.Db.Api;
using Face = Ixrelin.Motion.FacialExpressionType;

namespace Ixrelin.Scheduler
{
	public class ProxyActor : ScheduleActor
	{
		public string RealActorName;
		public string SpecName;
		private AppActor _realActor;
		private Character _realCharacter;
		private string _actorFootstepPack;
		private int _actorFootstepId;
		/// <summary>
		/// Set only by SetCreateActor and reported by IsCreateActor; nothing here clears it.
		/// </summary>
		private bool isCreate = false;
		//変更する必要がなくなったら戻すために保存
		private bool oldEnableBlinking;
		private bool oldEnableFacialExpression;
		private bool oldEnableLipsync;
		//fairyの時は特別な動作
		private static readonly string FAIRY_REAL_ACTOR_NAME = ActorDb.GetPlayerFairyName() + "_cinema";

		public string BattleCharaSpec
		{
			get
			{
				// Checks actor slot 1 for a battle actor first, then slot 0 for a monster actor,
				// and returns an empty string when neither matches.
				BattleActor battleActor = _realActor.actors[1] as BattleActor;
				if(null != battleActor)
				{
					return battleActor.BattleCharaSpecId;
				}
				else
				{
					MonsterActor monsterActor = _realActor.actors[0] as MonsterActor;
					if(null != monsterActor)
					{
						return monsterActor.BattleCharaSpecId;
					}
				}
				return string.Empty;
			}
		}

		public void SetCreateActor()
		{
			isCreate = true;
		}

		public bool IsCreateActor()
		{
			return isCreate;
		}

		public void Bind(AppActor actor)
		{
			_realActor = actor;
			_realCharacter = _realActor.getGameObject().GetComponent<Character>();

			//直接、アニメーションキーにしていできないので別の方法でフットステップを再生させる処理を入れる。
			_actorFootstepPack = UnitSheet2.Find(_realCharacter.spec).GetText25();
			SoundManager.Instance.AddFootStepActor(_realCharacter.Name);
			_actorFootstepId = SoundManager.Instance.GetFootStepActorId(_realCharacter.Name);
		}

		public void Unbind()
		{
			Unbind(_realActor);
		}

		public void Unbind(AppActor actor)
		{
			if(null != _realCharacter)
			{
				// Clears the event motion and the footstep registration before every binding field
				// is reset; -1 marks no footstep id.
				_realCharacter.ClearEventMotion();
				SoundManager.Instance.RemoveFootStepActor(_realCharacter.Name);
			}
			_realActor = null;
			_realCharacter = null;
			_actorFootstepPack = string.Empty;
			_actorFootstepId = -1;
		}

		public void SetEventMotion(AnimationClip ac)
		{
			if(_realCharacter)
			{
				// Physics is reset before the event motion starts.
				Field.Api.ResetPhysics(_realCharacter.gameObject);
				_realCharacter.OnEventMotion(ac);
			}
		}

		public void SetTransform(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			//FairyはSetTransformを呼んじゃいけない
			if(_realCharacter)
			{
				// The fairy branch sets world position and rotation directly and leaves scale
				// unchanged.
				if(RealActorName != FAIRY_REAL_ACTOR_NAME)
				{
					_realCharacter.SetTransform(position, rotation, scale);
				}
				else
				{
					if(_realCharacter.transform != null)
					{
						_realCharacter.transform.position = position;
						_realCharacter.transform.rotation = rotation;
					}
				}
			}
		}

		public Effect.Api.EffectHandle CreateEffect(string pack, string name)
		{
			Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
			arg.m_BindActor = _realActor.getGameObject();
			arg.m_strResourceName = pack;
			arg.m_strSubResource = name;
			// A mode outside these four leaves the layer at the argument's default.
			switch(GetActorMode())
			{
			case ActorMode.ActorMode_BATTLE:
				arg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Battle;
				break;
			case ActorMode.ActorMode_CINEMA:
				arg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Cinema;
				break;
			case ActorMode.ActorMode_FIELD:
				arg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Field;
				break;
			case ActorMode.ActorMode_TALK:
				arg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Talk;
				break;
			}
			return Effect.Api.CreateInstance(arg);
		}

		public int CreateSound(string pack, string name, string bindElement, bool moveWithBindTarget, int fadeInMSec, bool bGayaVoice)
		{
			Transform targetTransform = _realActor.getGameObject().transform;
			// A non-empty bind element moves the sound's target from the actor root to that bone.
			if(string.Empty != bindElement)
			{
				targetTransform = _realCharacter.GetBoneTransform(bindElement);
			}

			int actorId = -1;
			// "weapon" is replaced by the sound pack of the currently equipped weapon, looked up
			// through the item and unit tables. If a lookup fails, the pack stays "weapon".
			if("weapon" == pack)
			{
				bool isSaveMale = (ActorDb.GetParameter(Db.DbManager.ParameterType.Current_Job) == 0);
				string weaponId = ActorDb.GetEquipment(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, !isSaveMale, false);
				HashedSheet.HashedRecord weaponData = HashedSheet.Find(weaponId);
				if(null != weaponData)
				{
					string weaponMotionId = weaponData.GetName();
					UnitSheet2.UnitRecord weaponMotion = UnitSheet2.Find(weaponMotionId);
					if(null != weaponMotion)
					{
						pack = weaponMotion.GetText24();
					}
				}
			}
            else if("footstep" == pack)
            {
                //footstepはまぜこぜに再生させてしんどいので完結させて再生できるようにする。
                pack = _actorFootstepPack;
                // "footstep" uses the pack and id saved by Bind, so the sound is tied to this
                // actor's footstep entry.
                actorId = _actorFootstepId;
            }
			string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName(pack);
			SoundManager.SoundCategory category = bGayaVoice ? SoundManager.SoundCategory.Voice2d : SoundManager.SoundCategory.BattleSE3d;
			// A sound that follows its target gets the target's transform. Otherwise it is placed
			// at the target's current position and stays there.
			if(moveWithBindTarget)
			{
				return Ixrelin.Sound.Api.CreateSound(category, soundResourceName, name, 1f, fadeInMSec, 0, Vector3.zero, targetTransform, false, actorId, 0, 1f);
			}
			else
			{
				return Ixrelin.Sound.Api.CreateSound(category, soundResourceName, name, 1f, fadeInMSec, 0, targetTransform.position, null, false, actorId, 0, 1f);
			}
		}

		public int CreateVoice(string voiceName)
		{
			UnitSheet2.UnitRecord charaSpec = UnitSheet2.Find(_realCharacter.spec);
			if(charaSpec != null)
			{
				string[] voiceCategories = {
					charaSpec.GetText26(),
					charaSpec.GetText27(),
					charaSpec.GetText28()
				};
				// The spec's three voice categories are tried in order, and the first resource
				// that contains the voice plays. The method returns 0 when no category has the
				// voice or the spec is missing.
				for(int i = 0;i < voiceCategories.Length;i++)
				{
					string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName(voiceCategories[i]);
					if(Ixrelin.Sound.Api.IsSoundResourceExist(voiceName, soundResourceName))
					{
						return Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Voice, soundResourceName, voiceName, 1f, 0, 0, false, -1, 1f);
					}
				}
			}
			return 0;
		}

		public void SetVisible(bool value)
		{
			if(_realCharacter)
			{
				_realCharacter.SetVisible(value);
			}
		}

		public string GetActorName()
		{
			return _realCharacter.name;
		}

		public void Constrain(ProxyActor parent, string bind_name)
		{
			// The parent's character does the constraining, given this actor's game object and the
			// bind name. Both actors must be bound.
			if(_realCharacter && parent._realCharacter)
			{
				parent._realCharacter.OnConstrain(
					_realActor.getGameObject(),
					bind_name
				);
			}
		}

		public bool IsBinding()
		{
			return null != _realActor;
		}

		public ActorMode GetActorMode()
		{
			return _realActor.getMode();
		}

		public BattleActor GetBattleActor()
		{
			// The numeric value of the actor mode selects the slot in the actors array.
			return _realActor.actors[(int)_realActor.getMode()] as BattleActor;
		}

		public GameObject OwnGameObject { get { return _realActor.getGameObject(); } }

		/// <summary>
		/// Returns null while unbound, so callers that check for null skip their work when no actor
		/// is attached.
		/// </summary>
		private T GetComponent<T>() where T : UnityEngine.Component
		{
			if(null != _realActor)
			{
				return _realActor.getGameObject().GetComponent<T>();
			}
			return null;
		}

		public void SetPhysicsTimeScale(float timeScale)
		{
			PhysicsController physics = this.GetComponent<PhysicsController>();
			if(physics != null)
			{
				physics.TimeScale = timeScale;
			}
		}

		public void SetPhysicsGroupEnable(string groupName, bool enable)
		{
			if(null != _realActor)
			{
				Field.Api.SetPhysicsGroupEnable(this._realActor.getGameObject(), groupName, enable);
			}
		}

		public void StartFacialExpression(Face facialType, int preciseTime, bool closeEyes)
		{
			if(null == _realActor)
			{
				return;
			}
			FacialController facial = this.GetComponent<FacialController>();
			if(facial == null)
			{
				return;
			}
			// The current flags are saved here so EndFacialExpression can restore them. A second
			// start without an end in between overwrites the saved values with the already-enabled
			// flags.
			oldEnableBlinking = facial.EnableBlinking;
			oldEnableFacialExpression = facial.EnableFacialExpression;
			facial.EnableBlinking = true;
			facial.EnableFacialExpression = true;
			facial.ChangeFacialExpression(facialType);
			// Lip-sync runs only for a positive duration, given in precise-time units and
			// converted to seconds. Only then is the old lip-sync flag saved.
			if(0 < preciseTime)
			{
				PreciseTime time = new PreciseTime(preciseTime);
				oldEnableLipsync = facial.EnableLipsync;
				facial.EnableLipsync = true;
				facial.StartLipsync(time.GetSecond());
			}
			facial.CloseEyes = closeEyes;
		}

		public void EndFacialExpression(bool changeDefaultExpression, bool enableLipsync)
		{
			if(null == _realActor)
			{
				return;
			}
			FacialController facial = this.GetComponent<FacialController>();
			if(facial == null)
			{
				return;
			}
			facial.EnableBlinking = oldEnableBlinking;
			facial.EnableFacialExpression = oldEnableFacialExpression;
			if(changeDefaultExpression)
			{
				facial.ChangeFacialExpression(Face.Normal);
			}
			// If the start call had no duration, the lip-sync flag restored here is the one saved
			// by an earlier call, or false.
			if(enableLipsync)
			{
				facial.EnableLipsync = oldEnableLipsync;
			}
			// The eyes are reopened whatever the start call asked.
			facial.CloseEyes = false;
		}

		public void SetResidentEffectVisible(bool isVisible)
		{
			if(_realCharacter != null)
			{
				_realCharacter.SetResidentEffectVisible(isVisible);
			}
		}

		public void SetAlpha(float alpha)
		{
			if(_realCharacter != null)
			{
				_realCharacter.alphaContainer.SetBlendAlpha(AlphaContainer.AlphaLayer.Application, alpha, new PreciseTime(0L));
			}
		}

		public void SetVisibleGroupNode(int visibleBits)
		{
			if(_realCharacter != null)
			{
				// The cast to uint keeps the bit pattern, so a negative value arrives with bit 31
				// set.
				_realCharacter.SetVisibleGroupNode((uint)visibleBits);
			}
		}

		public void EnableScarf(bool enable)
		{
			if(_realCharacter != null)
			{
				string name = ActorDb.GetPlayerHandkerchiefName();
				// A non-zero cinema type switches to the "_cinema" name, and only the first
				// constrained object with the matching name is toggled.
				if(0 != _realCharacter.CinemaType)
				{
					// ハンカチデータ名が書き換えられてしまっているのでシネマ用はパックないで違う名前になってる
					name += "_cinema";
				}
				for(int i = 0;i < _realCharacter.constrainedObjects.Count;i++)
				{
					if(_realCharacter.constrainedObjects[i].name == name)
					{
						_realCharacter.constrainedObjects[i].SetActive(enable);
						break;
					}
				}
			}
		}

		public void EnableFacialExpression(bool enable)
		{
			FacialController facial = this.GetComponent<FacialController>();
			if(facial == null)
			{
				return;
			}
			facial.EnableFacialExpression = enable;
		}

		public void OnEnterBattleClip(BattleClip clip)
		{
			// Does nothing for an unbound actor or one with no constrained objects.
			if(null == _realCharacter || 0 == _realCharacter.constrainedObjects.Count)
			{
				return;
			}
			switch(clip.type)
			{
			case BattleClip.Type.Weapon0Attach:
				{
					for(int i = 0;i < _realCharacter.constrainedObjects.Count;i++)
					{
						if(_realCharacter.constrainedObjects[i] != null && _realCharacter.constrainedObjects[i].name == ActorDb.GetPlayerWeaponName())
						{
							// An intParam of 0 selects the default element 30. The loop does not
							// break, so every object with the player weapon name is reparented.
							int modelIndex = clip.intParam;
							if(0 == modelIndex)
							{
								modelIndex = 30;
							}
							CustomTransform.SetParentLocalKeep(
								_realCharacter.constrainedObjects[i].gameObject.transform,
								_realCharacter.GetElementIdTransform(ExtensionElementIdDefinition.GetName(modelIndex))
							);
						}
					}
					break;
				}
			case BattleClip.Type.Weapon1Attach:
				{
					for(int i = 0;i < _realCharacter.constrainedObjects.Count;i++)
					{
						if(_realCharacter.constrainedObjects[i] != null && _realCharacter.constrainedObjects[i].name == ActorDb.GetPlayerWeaponName() + "2")
						{
							// For the second weapon, named with a "2" suffix, the default element
							// is 29.
							int modelIndex = clip.intParam;
							if(0 == modelIndex)
							{
								modelIndex = 29;
							}
							CustomTransform.SetParentLocalKeep(
								_realCharacter.constrainedObjects[i].gameObject.transform,
								_realCharacter.GetElementIdTransform(ExtensionElementIdDefinition.GetName(modelIndex))
							);
						}
					}
					break;
				}
			}
		}
	}
}
