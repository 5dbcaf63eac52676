/*
 * Loads one resource pack for the running cut-scene and registers it with CutScenePackManager once
 * it is available. OnEnter builds a resource name and pack path from PackName and the scheduler's
 * name, starts the load and sets Auto. OnIdle rebuilds the same name, waits for the load and
 * returns the clip to Normal. "effect", "sound", "text" and "voice" each have their own loader and
 * name suffix. Any other PackName goes through CreatePackPathFrom.
 */
namespace Ixrelin.Scheduler
{
	public class LoadClip : ClipBase
	{
		public string PackName;

		/// <summary>
		/// Only text and voice loads return a task id; the other branches leave it 0.
		/// </summary>
		private uint _taskId;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			string text = string.Empty;
			string packPath = string.Empty;
			this._taskId = 0u;
			if (this.PackName == "effect")
			{
				text = clipParameter.Scheduler.Name + "Vfx";
				packPath = LoadClip.GetEffectPackPathFrom(clipParameter.Scheduler.Name);
				Ixrelin.Effect.Api.LoadResource(text, packPath, false);
			}
			else if (this.PackName == "sound")
			{
				text = clipParameter.Scheduler.Name + "Snd";
				packPath = LoadClip.GetSoundPackPathFrom(clipParameter.Scheduler.Name);
				Ixrelin.Sound.Api.LoadResourcePack(text, packPath, false, false, false);
			}
			else if (this.PackName == "text")
			{
				text = clipParameter.Scheduler.Name + "TxtRes";
				packPath = LoadClip.GetTextPackPathFrom(clipParameter.Scheduler.Name);
				this._taskId = Ixrelin.Loader.Api.LoadSystemTextResource(0, text, packPath, false, false);
			}
			else if (this.PackName == "voice")
			{
				text = clipParameter.Scheduler.Name + "Voice__" + Ixrelin.App.Api.GetVoice();
				packPath = LoadClip.GetVoicePackPathFrom(clipParameter.Scheduler.Name);
				this._taskId = Ixrelin.Sound.Api.LoadVoiceResourcePack(text, packPath, false, false);
			}
			else
			{
				text = clipParameter.Scheduler.Name + "_" + this.PackName;
				packPath = LoadClip.CreatePackPathFrom(clipParameter.Scheduler.Name, this.PackName);
				if (packPath == null)
				{
					// An unknown pack type returns before Auto is set.
					return;
				}
				Ixrelin.Loader.Api.LoadSystemResource(0, text, packPath, false, false, false, null);
			}
			this.SubStatus = ClipSubStatus.Auto;
		}

		private static string GetEffectPackPathFrom(string eventName)
		{
			return "VFX_Event/" + eventName + "_vfx__pack";
		}

		private static string GetSoundPackPathFrom(string eventName)
		{
			return "Sound/CutScene/" + eventName;
		}

		private static string GetTextPackPathFrom(string eventName)
		{
			return "CutScene/" + eventName;
		}

		private static string GetVoicePackPathFrom(string eventName)
		{
			return "Sound/CutSceneVoice/" + Ixrelin.App.Api.GetVoice() + "/" + eventName;
		}

		private static string CreatePackPathFrom(string eventName, string packName)
		{
			// A null PackName throws on this line, and so does an empty one. The first letter a, b
			// or c picks suffix m, v or s.
			char typeChar = packName[0];
			char suffix;
			if (typeChar != 'a')
			{
				if (typeChar != 'b')
				{
					if (typeChar != 'c')
					{
						// The error text is filled only when MainLoop.IsTTY() is true; otherwise
						// an empty string is logged.
						string text = MainLoop.IsTTY() ? ("Unkwon pack type : " + packName) : string.Empty;
						Ixrelin.Debug.Api.ConsoleLogError(text);
						return null;
					}
					suffix = 's';
				}
				else
				{
					suffix = 'v';
				}
			}
			else
			{
				suffix = 'm';
			}
			// For example, event "ev_0010" with pack "a01" gives
			// "CutScene/ev_0010/Pack/ev_0010_a01__packm".
			return string.Concat(new object[]
			{
				"CutScene/",
				eventName,
				"/Pack/",
				eventName,
				"_",
				packName,
				"__pack",
				suffix
			});
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			// Waits while a tracked load task still exists.
			if (Ixrelin.App.Api.IsExistTaskId(this._taskId))
			{
				return;
			}
			Ixrelin.Loader.AssetBundleManager.assetBundleInfo assetBundleInfo = null;
			string text = string.Empty;
			// These names must match the ones built in OnEnter, or the lookup never finds the
			// loaded pack.
			if (this.PackName == "effect")
			{
				text = clipParameter.Scheduler.Name + "Vfx";
				assetBundleInfo = Ixrelin.Loader.Api.GetEffectResource(text);
			}
			else if (this.PackName == "sound")
			{
				text = clipParameter.Scheduler.Name + "Snd";
				assetBundleInfo = Ixrelin.Loader.Api.GetSoundResource(text);
			}
			else if (this.PackName == "text")
			{
				text = clipParameter.Scheduler.Name + "TxtRes";
				assetBundleInfo = Ixrelin.Loader.Api.GetSystemResource(text);
			}
			else if (this.PackName == "voice")
			{
				text = clipParameter.Scheduler.Name + "Voice__" + Ixrelin.App.Api.GetVoice();
				assetBundleInfo = Ixrelin.Loader.Api.GetSoundResource(text);
			}
			else
			{
				text = clipParameter.Scheduler.Name + "_" + this.PackName;
				assetBundleInfo = Ixrelin.Loader.Api.GetSystemResource(text);
			}
			// With no task id, the clip waits until the resource appears. With a task id, it
			// finishes once the task ends, even if no resource is found.
			if (this._taskId == 0u && assetBundleInfo == null)
			{
				return;
			}
			if (assetBundleInfo != null)
			{
				CutScenePackManager.Instance.CreateCutScenePackCallback(text, assetBundleInfo.mainAsset, null);
			}
			this.SubStatus = ClipSubStatus.Normal;
		}

		/// <summary>
		/// Resolves the same path OnEnter would use for eventName, without loading anything.
		/// </summary>
		internal string GetPackPath(string eventName)
		{
			string packName = this.PackName;
			if (packName != null)
			{
				if (packName == "effect")
				{
					return LoadClip.GetEffectPackPathFrom(eventName);
				}
				if (packName == "sound")
				{
					return LoadClip.GetSoundPackPathFrom(eventName);
				}
				if (packName == "text")
				{
					return LoadClip.GetTextPackPathFrom(eventName);
				}
				if (packName == "voice")
				{
					return LoadClip.GetVoicePackPathFrom(eventName);
				}
			}
			return LoadClip.CreatePackPathFrom(eventName, this.PackName);
		}
	}
}
