/*
 * Loads a named light prefab from the cut-scene's Light folder. The clip stays Auto until the
 * loader's callback records any EnvironmentLight on the loaded object with CutScenePackManager and
 * sets the clip back to Normal.
 */
using Ixrelin.Renderer;
using System;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class LoadLightClip : ClipBase
	{
		public string LightName;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			string packPath = "CutScene/" + clipParameter.Scheduler.Name + "/Light/" + this.LightName;
			Ixrelin.Loader.Api.LoadSystemResource(0, this.LightName, packPath, false, false, false, new Ixrelin.Loader.AssetBundleManager.LoadCommandCallBack(this.LoadedLight));
			this.SubStatus = ClipSubStatus.Auto;
		}

		private void LoadedLight(string name, UnityEngine.Object instance, object tag)
		{
			// instance must be a GameObject; any other object gives null from the as cast, and
			// GetComponent then throws.
			EnvironmentLight component = (instance as GameObject).GetComponent<EnvironmentLight>();
			if (component != null)
			{
				CutScenePackManager.Instance.AddLightName(component.name);
			}
			// Normal is set whether or not an EnvironmentLight was found.
			this.SubStatus = ClipSubStatus.Normal;
		}
	}
}
