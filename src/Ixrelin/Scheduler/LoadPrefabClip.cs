/*
 * Starts loading a prefab pack from the cut-scene's Pack folder on enter. Each OnIdle then polls
 * for it by PrefabName until it appears, registers it with CutScenePackManager and returns the
 * clip to Normal.
 */
using Ixrelin.Loader;

namespace Ixrelin.Scheduler
{
	public class LoadPrefabClip : ClipBase
	{
		public string PrefabName;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			string packPath = "CutScene/" + clipParameter.Scheduler.Name + "/Pack/" + this.PrefabName;
			Ixrelin.Loader.Api.LoadSystemResource(0, this.PrefabName, packPath, false, false, false, null);
			this.SubStatus = ClipSubStatus.Auto;
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			AssetBundleManager.assetBundleInfo systemResource = Ixrelin.Loader.Api.GetSystemResource(this.PrefabName);
			if (systemResource != null)
			{
				CutScenePackManager.Instance.CreateCutScenePackCallback(this.PrefabName, systemResource.mainAsset, null);
				this.SubStatus = ClipSubStatus.Normal;
			}
		}
	}
}
