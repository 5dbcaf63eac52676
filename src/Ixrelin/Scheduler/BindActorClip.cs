/*
 * Brings the real actor behind a proxy into cinema mode and binds it to that proxy. OnEnter either
 * switches an existing actor to ActorMode_CINEMA or asks for it to be created, turning fairy
 * aliases into a spec name taken from the equipped fairy record. OnIdle then waits until the actor
 * is found in cinema mode, binds it, and turns off its facial controller. The two handlers share
 * no fields and meet only through the actor manager lookup by RealActorName.
 */
using Ixrelin.App;
using Ixrelin.Cinema;
using Ixrelin.Db;

namespace Ixrelin.Scheduler
{
    //================================================================
    /// <summary>
    /// アクターをバインドするクリップ
    /// </summary>
    public class BindActorClip : ClipBase
    {
		/// <summary>
		/// Built once when the type is initialized, e.g. a weapon name "w" gives "w2_cinema"; a
		/// proxy with this real name is never created by this clip.
		/// </summary>
		private static readonly string WEAPON2_REAL_ACTOR_NAME = Db.Api.GetPlayerWeaponName() + "2_cinema";
				
		/// <summary>
        /// コンストラクタ
        /// </summary>
        public BindActorClip()
        {
        }
		
		private const string SD_FAIRY_SPEC_NAME = "sd_fairy";

		public static string SDFairySpecName { get { return SD_FAIRY_SPEC_NAME; } }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ開始時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnEnter(ClipParameter clipParameter)
        {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				AppActor appActor;
				appActor = AppManager._i.appActorManager.FindActor(actor.RealActorName);
				if(null != appActor)
				{
					Ixrelin.App.Api.ChangeActorMode(actor.RealActorName, ActorMode.ActorMode_CINEMA);
				}
				else
				{
					if(WEAPON2_REAL_ACTOR_NAME == actor.RealActorName)
					{
						// An early return here or below leaves SubStatus unchanged, because the
						// Auto assignment comes after the whole branch.
						return;
					}
					
					string specName = GetSpecName(actor);
					if(null == specName)
					{
						// A null spec means the fairy alias does not apply to the equipped fairy,
						// so nothing is created.
						return;
					}
					
					GameInstanceManager.CreateInstanceArg arg = new GameInstanceManager.CreateInstanceArg();
					arg.resource = specName;
					// delegateCreateActor is handed calleedArg through callbacktag; the arg asks
					// for cinema mode, the default cinema controller and no field, battle or talk
					// controller.
					arg.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateCreateActor);
					delegateCreateActorArg calleedArg = new delegateCreateActorArg();
					calleedArg.spec = 		specName;
					calleedArg.mode = 		ActorMode.ActorMode_CINEMA;
					calleedArg.fieldType =	FieldControllerType.FieldControllerType_NONE;
					calleedArg.cinemaType = CinemaControllerType.CinemaControllerType_DEFAULT;
					calleedArg.battleType = BattleControllerType.BattleControllerType_NONE;
					calleedArg.talkType =	TalkControllerType.TalkControllerType_NONE;
					arg.callbacktag = (object)calleedArg;
					Ixrelin.App.Api.CreateCharaInstanceCommand(actor.RealActorName, arg);
					actor.SetCreateActor();
				}
				
				SubStatus = ClipSubStatus.Auto;
			}
        }
		
		private static string GetSpecName(ProxyActor proxyActor)
		{
			// Maps the three fairy aliases to a concrete spec and passes any other spec name
			// through unchanged; the fairy cases read the same fairy equipment record and differ
			// only in how slot and group are tested.
			switch(proxyActor.SpecName)
			{
			case "select_fairy":
				{
					return GetSelectFairySpecName();
				}
			case "nm_fairy":
				{
					return GetNormalFairySpecName();
				}
			case SD_FAIRY_SPEC_NAME:
				{
					return GetSDFairySpecName();
				}
			default:
				{
					return proxyActor.SpecName;
				}
			}
		}
		
		private const string DEFAULT_ECO_SPEC_NAME = "sd0101";
		
		/// <summary>
		/// With the fairy record in slot 1 and a group other than 1 this returns the record's name;
		/// every other case, including no record, falls back to DEFAULT_ECO_SPEC_NAME.
		/// </summary>
		private static string GetSelectFairySpecName()
		{
			Ixrelin.DataSheet.HashedSheet.HashedRecord equipment;
			equipment = Ixrelin.Db.Api.GetEquipmentDatasheetElem(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false);	
			if(	(null != equipment) && 
				(1 == equipment.GetSlot()) && 
				(1 != equipment.GetGroup()))
			{
				return equipment.GetName();
			}				
			return DEFAULT_ECO_SPEC_NAME;
		}
		
		/// <summary>
		/// Same as GetSelectFairySpecName, except that slot 1 with group 1 returns null so no actor
		/// is created; no record or another slot still gives DEFAULT_ECO_SPEC_NAME.
		/// </summary>
		private static string GetNormalFairySpecName()
		{
			Ixrelin.DataSheet.HashedSheet.HashedRecord equipment;
			equipment = Ixrelin.Db.Api.GetEquipmentDatasheetElem(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false);	
			if(	(null != equipment) && 
				(1 == equipment.GetSlot()))
			{
				if(1 != equipment.GetGroup())
				{
					return equipment.GetName();
				}
				return null;
			}
			return DEFAULT_ECO_SPEC_NAME;
		}
		
		/// <summary>
		/// The mirror case: only slot 1 with group 1 yields the record's name, and everything else,
		/// including no record, returns null.
		/// </summary>
		private static string GetSDFairySpecName()
		{
			Ixrelin.DataSheet.HashedSheet.HashedRecord equipment;
			equipment = Ixrelin.Db.Api.GetEquipmentDatasheetElem(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false);	
			if(	(null != equipment) &&
				(1 == equipment.GetSlot()) && 
				(1 == equipment.GetGroup()))
			{
				return equipment.GetName();
			}				
			return null;
		}

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ中の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnIdle(ClipParameter clipParameter)
        {
            ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
            if(null != actor)
            {
                AppActor appActor = AppManager._i.appActorManager.FindActor(actor.RealActorName);
                // Both checks must pass before binding; until the actor exists and reports cinema
                // mode this call does nothing and SubStatus stays as OnEnter left it.
                if( null != appActor &&
                    appActor.getMode() == ActorMode.ActorMode_CINEMA)
                {
                    //-- Actor(Proxy) に実体を登録
                    actor.Bind(appActor);
                    // A MenuActor in the spec role gets its cut animation turned on; for any other
                    // spec actor the proxy itself is hidden instead.
                    IBaseActor bindedActor = appActor.actors[(int)ActorRole.Spec];
                    if(bindedActor is MenuActor)
                    {
                        (bindedActor as MenuActor).SetCutAnimationActive(true);
                    }
                    else
                    {
                        actor.SetVisible(false);
                    }

                    //-- Facial 
                    var go = appActor.getGameObject();
                    if(null != go)
                    {
                        var fc = go.GetComponent<Motion.FacialController>();
                        if(null != fc)
                        {
                            // A game object without a FacialController is left as it is.
                            fc.EnableBlinking = false;
                            fc.EnableFacialExpression = false;
                            fc.EnableLipsync = false;
                        }
                    }

                    SubStatus = ClipSubStatus.Normal;
                }
            }
        }
    }
}
