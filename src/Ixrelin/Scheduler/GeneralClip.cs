/*
 * Runs one of four cut-scene commands chosen by commandType: enter event mode, fade in, fade out
 * to a packed color, or start the encounter filter. OnEnter does the work for every command.
 * OnExit only undoes event mode, and OnIdle does nothing. The arg fields mean different things per
 * command: float_arg is the fade time for both fades, and int_arg and bool_arg are read only by
 * fade-out.
 */
using Ixrelin.Common;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class GeneralClip : ClipBase
	{
		/// <summary>
		/// Every fade-out clip uses this one name, the class name, so a later fade-out replaces the
		/// instance left by an earlier one.
		/// </summary>
		public static readonly string FADEOUT_INSTANCE_NAME = typeof(GeneralClip).Name;

		public GeneralClip.CommandType commandType;

		public bool bool_arg;

		public int int_arg;

		public float float_arg;

		public string string_arg;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			switch (this.commandType)
			{
			case GeneralClip.CommandType.CommandType_EventMode:
			{
				// Only event mode sets Auto here; the other commands leave SubStatus unchanged.
				this.SubStatus = ClipSubStatus.Auto;
				Ixrelin.Gui.Api.CreateCinemaMessage<GuiCinemaMessage>();
				Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);
				Ixrelin.App.Api.SetActiveCinemaActors(true);
				Ixrelin.App.Api.SetActiveFieldActors(Ixrelin.App.Api.ActiveFieldActorsLayer.CutScene, false);
				Ixrelin.Effect.Api.SetEffectActive(Ixrelin.Effect.Constants.EffectLayer.Field, false);
				// For these four scheduler names the talk icon is left alone. OnExit checks the
				// same four names, so the two lists must match or the icon can stay off.
				if (!(clipParameter.Scheduler.Name == "ev_0000_330") && !(clipParameter.Scheduler.Name == "ev_0000_340") && !(clipParameter.Scheduler.Name == "ev_0000_350") && !(clipParameter.Scheduler.Name == "ev_0000_360"))
				{
					Ixrelin.Gui.GuiManager.Instance.EnableTalkIcon = false;
				}
				break;
			}
			case GeneralClip.CommandType.CommandType_FadeIn:
				Ixrelin.Gui.Api.ChangeFadeColorAlpha(string.Empty, Color.black, 0f, this.float_arg, true);
				Ixrelin.Gui.Api.RemoveDelayLoadingIcon(Ixrelin.Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
				Ixrelin.Gui.Api.ShowHideBillboard(false);
				Ixrelin.Gui.Api.RemoveDelayLoadingIcon(Ixrelin.Gui.NowLoadingManager.Layer.Resource, "LoadCutScene");
				// Restores field sound to full volume, the counterpart of the zero volume that
				// fade-out sets when bool_arg is false.
				Ixrelin.Sound.Api.SetFieldSoundVolume(1f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
				break;
			case GeneralClip.CommandType.CommandType_FadeOut:
			{
				// int_arg packs the color as 0xRRGGBB, and each byte is divided by 128. For
				// example, 0x808080 gives 1.0 per channel, and a byte of 0xFF gives about 1.99.
				float red = (float)((16711680 & this.int_arg) >> 16) / 128f;
				float green = (float)((65280 & this.int_arg) >> 8) / 128f;
				float blue = (float)(255 & this.int_arg) / 128f;
				Ixrelin.Gui.Api.RemoveFadeInstance(GeneralClip.FADEOUT_INSTANCE_NAME);
				// While skipping, the call passes 1 where the normal call passes 0, and 0 where it
				// passes float_arg, so no fade over float_arg is timed.
				if (Ixrelin.Cinema.Api.IsSkipping())
				{
					Ixrelin.Gui.Api.AddFadeInstance(GeneralClip.FADEOUT_INSTANCE_NAME, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, red, green, blue, 1f, 1f, 0f, false, 0);
				}
				else
				{
					Ixrelin.Gui.Api.AddFadeInstance(GeneralClip.FADEOUT_INSTANCE_NAME, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, red, green, blue, 0f, 1f, this.float_arg, false, 0);
				}
				// When bool_arg is true, field sound keeps playing through the fade.
				if (!this.bool_arg)
				{
					Ixrelin.Sound.Api.SetFieldSoundVolume(0f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
				}
				break;
			}
			case GeneralClip.CommandType.CommandType_BattleIn:
				Ixrelin.Gui.Api.BeginEncountFilter();
				break;
			}
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			switch (this.commandType)
			{
			case GeneralClip.CommandType.CommandType_EventMode:
				break;
			case GeneralClip.CommandType.CommandType_FadeIn:
				break;
			case GeneralClip.CommandType.CommandType_FadeOut:
				break;
			default:
				break;
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			switch (this.commandType)
			{
			case GeneralClip.CommandType.CommandType_EventMode:
			{
				// Undoes event mode: it clears the chara set and cut-scene prefab instances,
				// destroys the cinema GUI, and turns field actors and effects back on.
				Ixrelin.Loader.Api.ClearCharaSet();
				CutScenePackManager.Instance.RemoveAllPrefabInstance();
				Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);
				Ixrelin.Gui.Api.DestroyCinemaMessage<GuiCinemaMessage>();
				Ixrelin.Gui.Api.DestroyCinemaController<GuiCinemaControler>();
				Ixrelin.App.Api.SetActiveCinemaActors(false);
				Ixrelin.App.Api.SetActiveFieldActors(Ixrelin.App.Api.ActiveFieldActorsLayer.CutScene, true);
				Ixrelin.Effect.Api.SetEffectActive(Ixrelin.Effect.Constants.EffectLayer.Field, true);
				if (!(clipParameter.Scheduler.Name == "ev_0000_330") && !(clipParameter.Scheduler.Name == "ev_0000_340") && !(clipParameter.Scheduler.Name == "ev_0000_350") && !(clipParameter.Scheduler.Name == "ev_0000_360"))
				{
					Ixrelin.Gui.GuiManager.Instance.EnableTalkIcon = true;
				}
				break;
			}
			case GeneralClip.CommandType.CommandType_FadeIn:
				break;
			case GeneralClip.CommandType.CommandType_FadeOut:
				break;
			default:
				break;
			}
		}

		public enum CommandType
		{
			CommandType_EventMode,
			CommandType_FadeIn,
			CommandType_FadeOut,
			CommandType_BattleIn
		}
	}
}
