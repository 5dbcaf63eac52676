/*
 * Shows a visual effect for the clip's bound actor and removes it on exit. OnEnter picks the pack,
 * then either reuses one of the scratch menu's three cut effect handles for four named schedulers
 * or creates an effect on the actor. A name suffix taken from the battle character's element
 * attribute can be added. The handle is kept in effect_handle, which OnExit, TurnOff and
 * SetVisible act on.
 */
using System;
using System.Linq;
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
	public class EffectClip : ResizableClip
	{
		public string PackName;
		public string EffectName;
		public bool LeaveEffect;
		public bool AutoDelete;
	    public string reserve;
		Ixrelin.Effect.Api.EffectHandle effect_handle;

		public EffectClip()
		{
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			// Effects are only created on a bound proxy; otherwise the method returns before the
			// LeaveEffect check too.
			if (null == actor || false == actor.IsBinding())
			{
				return;
			}

			string pack = PackName;
			if ((SchedulerType.Event == clipParameter.Scheduler.SchedulerType))
			{
				// Event schedulers ignore PackName, e.g. a scheduler named "abc" loads from
				// "abcVfx".
				pack = clipParameter.Scheduler.Name + "Vfx";
			}

			if (clipParameter.Scheduler.Name == "ev_0000_330"
				|| clipParameter.Scheduler.Name == "ev_0000_340"
				|| clipParameter.Scheduler.Name == "ev_0000_350"
				|| clipParameter.Scheduler.Name == "ev_0000_360")
			{
				GuiScratchMenu scratch = GuiManager.Instance.GetProduct<GuiScratchMenu>();
				if (null != scratch)
				{
					// The substrings are checked in order, so a name containing both "_main" and
					// "leaf" takes the main handle.
					if (EffectName.Contains("_main"))
					{
						effect_handle = scratch.CutEffectMain;
					}
					else if (EffectName.Contains("leaf"))
					{
						effect_handle = scratch.CutEffectLeaf;
					}
					else if (EffectName.Contains("_fil_"))
					{
						effect_handle = scratch.CutEffectFil;
					}

					if (null != effect_handle)
					{
						// These handles come from the scratch menu and are only switched active
						// here, not created.
						Ixrelin.Effect.Api.SetEffectActive(effect_handle, true);
					}
				}
			}
			else
			{			

				bool visible;
				visible = true;
				
				string effectName;
				effectName = EffectName;
				
				string specName;
				specName = actor.BattleCharaSpec;
				
				// The element suffix is added only when reserve holds this exact marker and the
				// actor has a battle spec whose record has a non-zero attribute.
				if( ("BattleCharaSpecAttribute" == reserve) &&
					false == string.IsNullOrEmpty(specName))
				{
					DataSheet.ConfigSheet2.Record specElem;
					specElem = DataSheet.ConfigSheet2.Find(specName);
					if(null != specElem)
					{
						if(0 != specElem.GetAttribute())
						{
							Ixrelin.Battle.ElementAttributeType attribute;
							attribute = Ixrelin.Battle.BattleUtility.GetElementAttributeType(specElem);
							// Each element adds its own suffix, e.g. "fx" with Water becomes
							// "fx_002"; None stops the effect from being created and any other
							// value falls back to "_001".
							switch(attribute)
						    {
						    case Ixrelin.Battle.ElementAttributeType.Fire:
							{
					            effectName += "_001";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.Water:
							{
					            effectName += "_002";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.Wind:
							{
					            effectName += "_004";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.Earth:
							{
					            effectName += "_003";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.Light:
							{
					            effectName += "_005";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.Dark:
							{
					            effectName += "_006";
							}
					            break;
						    case Ixrelin.Battle.ElementAttributeType.None:
							{
								visible = false;
							}
						        break;
						    default:
							{
						            effectName += "_001";
							}
						        break;
						    }
						}
					}
				}

				if(visible)
				{			
					effect_handle = actor.CreateEffect(
						pack,
						effectName);
				}
			}

            if (LeaveEffect)
			{
				SubStatus = ClipSubStatus.Auto;
			}
		}

        protected override void OnExit(ClipParameter clipParameter)
        {
            if (null != effect_handle && false == AutoDelete)
            {
				// With AutoDelete set, the handle is neither destroyed nor cleared here.
				Ixrelin.Effect.Api.DestroyEffect(effect_handle);
                effect_handle = null;
            }
			if (IsRunOnce && Ixrelin.Effect.Api.IsLoopEffect(effect_handle))
			{
				Ixrelin.Effect.Api.SetEffectLoopOff(effect_handle);
			}
        }

        /// <summary>
        /// Called by EffectTurnOffClip to stop looping without destroying the effect.
        /// </summary>
        internal void TurnOff()
        {
			if(null != effect_handle)
			{
	            Ixrelin.Effect.Api.SetEffectLoopOff(effect_handle);
			}
        }

        internal void SetVisible(bool value)
        {
			if(null != effect_handle)
			{
	            Ixrelin.Effect.Api.SetEffectActive(effect_handle, value);
            }
        }
    }
}
