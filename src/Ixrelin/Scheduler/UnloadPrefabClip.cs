/*
 * Drops PrefabName from CutScenePackManager, which destroys the instance it made for a plain
 * prefab, then unloads that system resource; nothing happens when the loader has no entry.
 */
using UnityEngine;
using Ionic.Zlib;
using Ixrelin.App;
using Ixrelin.Loader;
using Ixrelin.Effect;
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
	// Prefabをアンロードするクリップ
	public class UnloadPrefabClip : ClipBase
	{
		public string PrefabName;

		public UnloadPrefabClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			AssetBundleManager.assetBundleInfo info = Loader.Api.GetSystemResource( PrefabName );
			if ( info != null ) {
				// コールバック器から削除
				CutScenePackManager.Instance.RemoveCutScenePackCallback( PrefabName, info.mainAsset, null );
				// パックをアンロード
				Loader.Api.UnloadSystemResource( 0, PrefabName, null );
			}
		}
	}
}
