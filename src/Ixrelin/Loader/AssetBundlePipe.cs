/*
 * Inspector-set component pairing an asset type with a list of pipeline strings.
 */
using UnityEngine;

namespace Ixrelin.Loader
{
	public class AssetBundlePipe: MonoBehaviour  
	{
		public AssetBundleManager.AssetBundleType type;
		public string[] pipeline;
	}
}
