/*
 * Turns loaded instances into named actors and groups their GameObjects under six root containers
 * (field, battle, cinema, talk, background, gadget), which can be switched on and off as whole
 * groups. The loader calls delegateCreateActor for each instance. It adds Character and
 * ExtensionModel components, sets up collision and animation from a UnitSheet2 record, and picks
 * one controller object each for field, cinema, battle and talk. It then registers the AppActor by
 * name and queues up to two attached child instances through the same callback.
 * delegateRemoveActor removes those attachments and tears the actor down. The four update methods
 * pass each frame phase to every registered actor with argument 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Loader;
using Ixrelin.Field;

namespace Ixrelin.App
{
    public class AppActorManager
	{
		/// <summary>
		/// Root containers. Created objects are reparented under one of these, so switching a
		/// root's active state enables or disables all of its children together.
		/// </summary>
		private GameObject fieldActors;
		private GameObject battleActors;
		private GameObject cinemaActors;
		private GameObject talkActors;
		private GameObject bgObjects;
		private GameObject gadgetObjects;
		/// <summary>
		/// Registry keyed by actor name. delegateCreateActor ignores a name that is already
		/// present, FindActor reads it, and delegateRemoveActor drops the entry after teardown.
		/// </summary>
		private Dictionary<string, AppActor> actors = new Dictionary<string, AppActor>();
// フィールド用アクターを無効化する状態
		private bool[] _activeFieldActorsLayer;

		/// <summary>
		/// Builds the six root objects in the current scene as soon as the manager is created,
		/// before any actor callback can parent objects under them.
		/// </summary>
		public AppActorManager()
		{
			fieldActors = new GameObject("FieldActors");
			battleActors = new GameObject("BattleActors");
			cinemaActors = new GameObject("CinemaActors");
			talkActors = new GameObject("TalkActors");
			bgObjects = new GameObject("BgObject");
			gadgetObjects = new GameObject("GadgetObjects");
		}

		/// <summary>
		/// Get FieldActors GameObject
		/// </summary>
		public GameObject FieldActors {
			get { return fieldActors;}
		}
		/// <summary>
		/// Get TalkActors GameObject
		/// </summary>
		public GameObject TalkActors {
			get { return talkActors;}
		}

		/// <summary>
		/// BG (ステージで使われるオブジェクト) を自アクター可能状態にする
		/// </summary>
		public void		SetActiveBgObjects(bool active)
		{
			// Returns early when the state already matches. Gadgets follow the BG state, so they
			// are switched only when the BG root actually changes.
			if (bgObjects.activeInHierarchy == active)
			{
				return;
			}
			bgObjects.SetActive(active);
// ギミックオブジェクトも一緒に有効化する
			gadgetObjects.SetActive(active);
		}

		/// <summary>
		/// フィールドで使われるアクターを自アクター可能状態にする
		/// </summary>
		public void		SetActiveFieldActors(Api.ActiveFieldActorsLayer layer , bool active)
		{
			// Allocated on first use with both layers true, so the first call changes only the
			// layer it is given.
			if(_activeFieldActorsLayer == null)
		    {
		        _activeFieldActorsLayer	= new bool[2];
		        for(int i = 0; i < 2; i++)
		        {
		            _activeFieldActorsLayer[i]	= true;
		        }
		    }
		    // The layer enum is used directly as an index into a two-element array.
		    _activeFieldActorsLayer[(int)layer]	= active;
		    // The container is active only when every layer is true. For example, layer 0 false
		    // and layer 1 true gives doActive false, and the container comes back only after both
		    // layers have been set true again.
		    bool	doActive	= true;
		    for(int i = 0; i < 2; i++)
		    {
		        if(!_activeFieldActorsLayer[i])
		        {
		            doActive	= false;
		            break;
		        }
		    }

			if (fieldActors.activeInHierarchy == doActive)
			{
				return;
			}

			// On deactivation, children get OnSetActive(false) while still active. On activation,
			// they get OnSetActive(true) only after the container is on. Each child here is
			// expected to carry the Character that delegateCreateActor adds to every actor it
			// parents.
			if (!doActive) {
				for (int i = 0; i < fieldActors.transform.childCount; i++) {
					var child = fieldActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(false);
				}
			}

			fieldActors.SetActive(doActive);

			if (doActive) {
				for (int i = 0; i < fieldActors.transform.childCount; i++) {
					var child = fieldActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(true);
				}
			}
		}

		/// <summary>
		/// バトルで使われるアクターを自アクター可能状態にする
		/// </summary>
		public void		SetActiveBattleActors(bool active)
		{
			// Same notify-then-toggle ordering as the field group, but driven by a single flag.
			if (battleActors.activeInHierarchy == active)
			{
				return;
			}

			if (!active) {
				for (int i = 0; i < battleActors.transform.childCount; i++) {
					var child = battleActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(false);
				}
			}

			battleActors.SetActive(active);

			if (active) {
				for (int i = 0; i < battleActors.transform.childCount; i++) {
					var child = battleActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(true);
				}
			}
		}

		/// <summary>
		/// シネマで使われるアクターを自アクター可能状態にする
		/// </summary>
		public void		SetActiveCinemaActors(bool active)
		{
			// Same ordering as the battle group, applied to cinema actors.
			if (cinemaActors.activeInHierarchy == active)
			{
				return;
			}

			if (!active) {
				for (int i = 0; i < cinemaActors.transform.childCount; i++) {
					var child = cinemaActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(false);
				}
			}

			cinemaActors.SetActive(active);

			if (active) {
				for (int i = 0; i < cinemaActors.transform.childCount; i++) {
					var child = cinemaActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(true);
				}
			}
		}

		/// <summary>
		/// SetActiveTalkActors
		/// </summary>
		public void		SetActiveTalkActors(bool active)
		{
			// Same ordering as the battle group, applied to talk actors.
			if (talkActors.activeInHierarchy == active)
			{
				return;
			}

			if (!active) {
				for (int i = 0; i < talkActors.transform.childCount; i++) {
					var child = talkActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(false);
				}
			}

			talkActors.SetActive(active);

			if (active) {
				for (int i = 0; i < talkActors.transform.childCount; i++) {
					var child = talkActors.transform.GetChild(i).gameObject;
					var character = child.GetComponent<Character>();
					character.OnSetActive(true);
				}
			}
		}

		/// <summary>
		/// アクターを作成する (コルーチンで実行中の時呼び出される)
		/// </summary>
		public void		delegateCreateActor(string name, UnityEngine.Object instance, object tag)
		{
			// A name that is already registered makes the whole call a no-op, so this instance is
			// neither configured, parented nor registered.
			if (actors.ContainsKey(name))
			{
				return;
			}

			GameObject gameObject = instance as GameObject;
			// An ExtensionModel already on the prefab is reused, while a new Character is added on
			// every call.
			ExtensionModel model = gameObject.GetComponent<ExtensionModel>();
			if (model == null)
			{
				model = gameObject.AddComponent<ExtensionModel>();
			}

			// The callback tag carries all per-actor settings: mode, the four controller types,
			// spec, pose, parent binding and alpha.
			delegateCreateActorArg arg = tag as delegateCreateActorArg;
			Character character = gameObject.AddComponent<Character>();
			CharacterController controller = null;
			Animator animator = gameObject.GetComponent<Animator>();
			Animation animation = null;

			// Cinema actors: NONE removes the Animator, DEFAULT swaps it for a legacy Animation,
			// and MENU keeps the Animator and adds an Animation alongside it.
			if (arg.mode == ActorMode.ActorMode_CINEMA) {
				if (arg.cinemaType == CinemaControllerType.CinemaControllerType_NONE) {
					GameObject.Destroy(animator);
				} else if (arg.cinemaType == CinemaControllerType.CinemaControllerType_DEFAULT) {
					GameObject.Destroy(animator);
					animation = gameObject.AddComponent<Animation>();
				} else if (arg.cinemaType == CinemaControllerType.CinemaControllerType_MENU) {
					animation = gameObject.AddComponent<Animation>();
				}
			}

			// A CharacterController is added only for field actors whose type is neither NONE nor
			// FAIRY, and for talk actors of type TALK or FAIRY.
			if ((arg.mode == ActorMode.ActorMode_FIELD && arg.fieldType != FieldControllerType.FieldControllerType_NONE && arg.fieldType != FieldControllerType.FieldControllerType_FAIRY)||
				(arg.mode == ActorMode.ActorMode_TALK && (arg.talkType == TalkControllerType.TalkControllerType_TALK || arg.talkType == TalkControllerType.TalkControllerType_FAIRY))) {

				controller = gameObject.AddComponent<CharacterController>();
			}

			// arg.spec selects the sheet record. When none is found, collider sizing, scale, the
			// bind flag and animator controller lookup are all skipped, and Init receives a null
			// record.
			Ixrelin.DataSheet.UnitSheet2.UnitRecord entity = Ixrelin.DataSheet.UnitSheet2.Find(arg.spec);
			if (entity != null) {
				if (controller) {
					float radius = entity.GetValue02();
					float height = entity.GetValue03();
					// Value02 is the radius and Value03 the height. If both are at or below
					// float.Epsilon, the controller is disabled instead. The center sits half the
					// height up plus 0.08, so a height of 1.6 gives a center y of 0.88, and
					// stepOffset is clamped to the height.
					if (radius > float.Epsilon || height > float.Epsilon) {
						controller.radius = radius;
						controller.height = height;
						controller.center = new Vector3(0f, controller.height * 0.5f + 0.08f, 0);
						controller.stepOffset = Mathf.Min (height, controller.stepOffset);
					} else {
						controller.enabled = false;
					}
				}
				character.bindObject = (entity.GetFlag01() == 0) ? false : true;
				// Value01 is applied as a uniform local scale on all three axes.
				gameObject.transform.localScale = new Vector3(entity.GetValue01(), entity.GetValue01(), entity.GetValue01());

			}

			if (animator && entity != null) {
				// The controller name is Text02 followed by the non-empty Text03 to Text06
				// entries, sorted with the default string comparer, each joined by an underscore,
				// then "_ctrl". For example, base "a" with parts "y" and "x" gives "a_x_y_ctrl",
				// whatever their order in the sheet.
				List<string> parts = new List<string>();
				if (entity.GetText03().Length > 0) {
					parts.Add(entity.GetText03());
				}
				if (entity.GetText04().Length > 0) {
					parts.Add(entity.GetText04());
				}
				if (entity.GetText05().Length > 0) {
					parts.Add(entity.GetText05());
				}
				if (entity.GetText06().Length > 0) {
					parts.Add(entity.GetText06());
				}
				parts.Sort();

				string resChrName = entity.GetText02();
				for (int j = 0; j < parts.Count; j++) {
					resChrName = resChrName + "_" + parts[j];
				}
				resChrName += "_ctrl";
				// If the resource is missing or its main asset is not a RuntimeAnimatorController,
				// the Animator keeps whatever controller it already had.
				AssetBundleManager.assetBundleInfo resRuntime = Ixrelin.Loader.Api.GetChrResource(resChrName);
				if (resRuntime != null) {
					if (resRuntime.mainAsset != null) {
						RuntimeAnimatorController runTimeAnim = resRuntime.mainAsset as RuntimeAnimatorController;
						if (runTimeAnim) {
							animator.runtimeAnimatorController = runTimeAnim;
						}
					}
				}
			}

			if (character) {
				// Init receives every component set up above; controller, animation and entity may
				// each be null depending on the branches taken.
				character.Init(name, arg.spec, entity, arg.mode, animator, model, controller, animation, arg.cinemaType);
			}

			// Parenting depends on the mode, and any other mode leaves the object at the scene
			// root. Position is assigned after parenting, so arg.pos is a world position while
			// arg.rot is Euler angles local to the container.
			if (arg.mode == ActorMode.ActorMode_FIELD) {
				gameObject.transform.parent = this.fieldActors.transform;
			} else if (arg.mode == ActorMode.ActorMode_BATTLE) {
				gameObject.transform.parent = this.battleActors.transform;
			} else if (arg.mode == ActorMode.ActorMode_CINEMA) {
				gameObject.transform.parent = this.cinemaActors.transform;
			} else if (arg.mode == ActorMode.ActorMode_TALK) {
				gameObject.transform.parent = this.talkActors.transform;
			}

			gameObject.transform.position = arg.pos;
			gameObject.transform.localEulerAngles = arg.rot;

			// Each context's controller object is chosen independently from its own type field. A
			// type not handled below leaves that slot null when it is passed to AppActor.
			IBaseActor fieldActor = null;

			if (arg.fieldType == FieldControllerType.FieldControllerType_NONE) {
				fieldActor = new NoneActor();
			} else if (arg.fieldType == FieldControllerType.FieldControllerType_OBJECT) {
				fieldActor = new FieldActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_PLAYER) {
				fieldActor = new FieldPlayerActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_NPC) {
				fieldActor = new FieldNpcActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_OUTER_PLAYER) {
				fieldActor = new OuterPlayerActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_FAIRY) {
				fieldActor = new FairyActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_TALK) {
				fieldActor = new FieldTalkActor(name, instance as GameObject);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_MONSTER) {
				fieldActor = new MonsterActor (name, instance as GameObject, arg.playMotionName, arg.battleCharaSpec);

			}else if (arg.fieldType == FieldControllerType.FieldControllerType_TRESURE) {
				fieldActor = new TresureActor(name, instance as GameObject);

			} else if (arg.fieldType == FieldControllerType.FieldControllerType_MOTION_SEQUENCE) {
				fieldActor = new MotionSequenceActor(name, instance as GameObject);
			}

			IBaseActor cinemaActor = null;

			if (arg.cinemaType == CinemaControllerType.CinemaControllerType_NONE) {
				cinemaActor = new NoneActor();
			} else if (arg.cinemaType == CinemaControllerType.CinemaControllerType_DEFAULT) {
				cinemaActor = new Ixrelin.Cinema.CinemaActor(name, instance as GameObject);

			} else if (arg.cinemaType == CinemaControllerType.CinemaControllerType_MENU) {
				cinemaActor = new Ixrelin.Cinema.MenuActor(name, instance as GameObject);
			}else if (arg.cinemaType == CinemaControllerType.CinemaControllerType_FAIRY) {
				cinemaActor = new Ixrelin.Cinema.CinemaIdleActor(name, instance as GameObject);
			}

			IBaseActor battleActor = null;

			// DEFAULT, PLAYER, PLAYER_SUB and GUARDIAN pass a fixed 3 as the fifth argument, while
			// PARTYMEMBER passes arg.partyNumber. Only DEFAULT forwards battleCharaSpec.
			if (arg.battleType == BattleControllerType.BattleControllerType_NONE) {
				battleActor = new NoneActor();
			} else if (arg.battleType == BattleControllerType.BattleControllerType_DEFAULT) {
				battleActor = new Ixrelin.Battle.BattleActor(name, instance as GameObject, false, false, 3, arg.battleCharaSpec);

			} else if (arg.battleType == BattleControllerType.BattleControllerType_PLAYER) {
				battleActor = new Ixrelin.Battle.BattleActor(name, instance as GameObject, true, false, 3, string.Empty);

			} else if (arg.battleType == BattleControllerType.BattleControllerType_PLAYER_SUB) {
				battleActor = new Ixrelin.Battle.BattleActor(name, instance as GameObject, true, true, 3, string.Empty);

			} else if (arg.battleType == BattleControllerType.BattleControllerType_GUARDIAN) {
				battleActor = new Ixrelin.Battle.BattleActor(name, instance as GameObject, false, false, 3, string.Empty);

			} else if (arg.battleType == BattleControllerType.BattleControllerType_FAIRY) {
				battleActor = new Ixrelin.Battle.BattleFairyActor(name, instance as GameObject);

			} else if (arg.battleType == BattleControllerType.BattleControllerType_PARTYMEMBER) {
				battleActor = new Ixrelin.Battle.BattleActor(name, instance as GameObject, true, false, arg.partyNumber, string.Empty);
			}

			IBaseActor talkActor = null;

			// TALK and FAIRY both build the same TalkActor. The FAIRY distinction matters only for
			// whether a CharacterController was added earlier.
			if (arg.talkType == TalkControllerType.TalkControllerType_NONE) {
				talkActor = new NoneActor();
			} else if (arg.talkType == TalkControllerType.TalkControllerType_TALK) {
				talkActor = new Ixrelin.Talk.TalkActor(name, instance as GameObject);
			} else if (arg.talkType == TalkControllerType.TalkControllerType_FAIRY) {
				talkActor = new Ixrelin.Talk.TalkActor(name, instance as GameObject);
			
			}

			// The actor is registered and resumed, and its bindings are set up, before any
			// attachment is queued that names it as parent.
			var actor = new AppActor(name, arg.spec, arg.mode, fieldActor, battleActor, cinemaActor, talkActor, instance as GameObject);
			actors.Add(name, actor);
			actor.Resume();
			character.SetupBind();

			// A non-empty parentObject binds this object to that parent's Character at bindElement
			// with the given position and rotation offsets.
			if (arg.parentObject != string.Empty) {
				Character parentCharacter = Api.FindChrGameObject(arg.parentObject).GetComponent<Character>();
				parentCharacter.OnConstrain (gameObject, arg.bindElement, arg.bindOffsetPosition, arg.bindOffsetRotation);
			}

			// Text07/Text08 and Text09/Text10 form up to two attachment pairs, each a resource and
			// a bind element. A pair is used only when both parts are non-empty. With no record,
			// both arrays are empty and nothing is queued.
			string[] wcChr = (entity != null) ? new string[] { entity.GetText07(), entity.GetText09() } : new string[0];
			string[] wcElm = (entity != null) ? new string[] { entity.GetText08(), entity.GetText10() } : new string[0];

			for (int j = 0; j < wcChr.Length; j++) {
				if (wcChr [j].Length > 0 && wcElm [j].Length > 0) {
					GameInstanceManager.CreateInstanceArg wcArg = new GameInstanceManager.CreateInstanceArg ();
					wcArg.resource = wcChr [j];
					// The attachment reenters creation through the app-wide manager's
					// delegateCreateActor, with every controller type NONE and this actor's name
					// as parent.
					wcArg.callback = new GameInstanceManager.CreateInstanceCallBack (AppManager._i.appActorManager.delegateCreateActor);
					delegateCreateActorArg wcActorArg = new delegateCreateActorArg ();
					wcActorArg.spec = wcChr [j];
					wcActorArg.mode = arg.mode;
					wcActorArg.fieldType = FieldControllerType.FieldControllerType_NONE;
					wcActorArg.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
					wcActorArg.battleType = BattleControllerType.BattleControllerType_NONE;
					wcActorArg.talkType = TalkControllerType.TalkControllerType_NONE;
					wcActorArg.parentObject = name;
					wcActorArg.bindElement = wcElm [j];
					wcArg.callbacktag = wcActorArg;
					// Instances are named name_resource_index, e.g. "a_b_1" for resource "b" in
					// the second pair. delegateRemoveActor rebuilds exactly this name to remove
					// them.
					Api.CreateCharaInstanceCommand (name + "_" + wcChr[j] + "_" + j.ToString(), wcArg);
				}
			}

			// Alpha setup and the final active state come last, so an actor can be fully
			// configured and bound while still ending up inactive.
			character.InitAlpha(arg.alphaLayer, arg.alpha);

			gameObject.SetActive(arg.active);
		}

		/// <summary>
		/// アクターを削除する (コルーチンで実行中の時呼び出される)
		/// </summary>
		public void		delegateRemoveActor(string name, UnityEngine.Object instance, object tag)
		{
			AppActor actor;
			// Unknown names are ignored. Attachment names are rebuilt from the actor's current
			// sheet record, so they match those queued at creation as long as the record has not
			// changed.
			if (actors.TryGetValue(name, out actor))
			{
				Ixrelin.DataSheet.UnitSheet2.UnitRecord entity = Ixrelin.DataSheet.UnitSheet2.Find(actor.getSpec());
				string[] wcChr = (entity != null) ? new string[] { entity.GetText07(), entity.GetText09() } : new string[0];
				string[] wcElm = (entity != null) ? new string[] { entity.GetText08(), entity.GetText10() } : new string[0];

				for (int j = 0; j < wcChr.Length; j++) {
					if (wcChr [j].Length > 0 && wcElm [j].Length > 0) {
						GameInstanceManager.RemoveInstanceArg wcArg = new GameInstanceManager.RemoveInstanceArg ();
						// Attachments are removed through the same callback, so each attached
						// actor goes through this teardown as well.
						wcArg.callback = new GameInstanceManager.CreateInstanceCallBack (AppManager._i.appActorManager.delegateRemoveActor);
						wcArg.callbacktag = null;
						Api.RemoveCharaInstanceCommand (name + "_" + wcChr [j] + "_" + j.ToString (), wcArg);
					}
				}

				// Teardown order is Character.UnInit, then Suspend, Dispose, and finally removal
				// from the registry.
				Character character = actor.getGameObject().GetComponent<Character>();
				character.UnInit();
				actor.Suspend();
				actor.Dispose();
				actors.Remove(name);
			}
		}

		/// <summary>
		/// BG (ステージで使われるオブジェクト) を作成する (コルーチンで実行中の時呼び出される)
		/// </summary>
		public void		delegateCreateActorBg(string name, UnityEngine.Object instance, object tag)
		{
			delegateCreateActorBgArg arg = tag as delegateCreateActorBgArg;

			// BG objects take only a position from the tag. Their rotation is reset to identity
			// and their scale to one, overriding whatever the prefab had.
			GameObject obj = instance as GameObject;
			obj.transform.parent = bgObjects.transform;
			obj.transform.position = arg.pos;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.SetActive(arg.active);
		}

		public void		delegateCreateActorGadget(string name, UnityEngine.Object instance, object tag)
		{
			delegateCreateActorGadgetArg arg = tag as delegateCreateActorGadgetArg;

			// Unlike BG objects, gadgets take world rotation and local scale from the tag.
			GameObject obj = instance as GameObject;
			obj.transform.parent = gadgetObjects.transform;
			obj.transform.position = arg.pos;
			obj.transform.rotation = arg.rot;
			obj.transform.localScale = arg.scale;
			obj.SetActive(arg.active);
		}

		/// <summary>
		/// 存在するアクターを探す
		/// </summary>
		public AppActor		FindActor(string name)
		{
			AppActor actor;
			// Returns null when no actor is registered under that name.
			actors.TryGetValue(name, out actor);
			return actor;
		}

		/// <summary>
		/// Update
		/// </summary>
		public void		Update()
		{
			// Walks the registry in dictionary order, which is not defined, so actors cannot rely
			// on being updated in any particular sequence.
			var enumerator = actors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var actor = current.Value;
				actor.Update(0);
			}
		}

		/// <summary>
		/// UpdateEnd
		/// </summary>
		public void		UpdateEnd()
		{
			// Same walk as Update, calling UpdateEnd on every actor.
			var enumerator = actors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var actor = current.Value;
				actor.UpdateEnd(0);
			}
		}

		/// <summary>
		/// LateUpdate
		/// </summary>
		public void		LateUpdate()
		{
			// Same walk, calling LateUpdate on every actor.
			var enumerator = actors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var actor = current.Value;
				actor.LateUpdate(0);
			}
		}

		/// <summary>
		/// LateUpdateEnd
		/// </summary>
		public void		LateUpdateEnd()
		{
			// Same walk, calling LateUpdateEnd on every actor.
			var enumerator = actors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				var actor = current.Value;
				actor.LateUpdateEnd(0);
			}
		}
	}
}
