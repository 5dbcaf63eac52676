/*
 * Keeps a per-path reference count over lists of asset paths tied to a pipe name, so that a path
 * shared by several pipes is loaded once and released only after its last holder lets go. Load,
 * IsLoadEnd and Unload each ask GetResourceList for the paths and the asset type of a pipe. They
 * then use Api's type-specific load, lookup and unload calls. The count dictionary is created by
 * Setup together with the static Instance, so Setup must run before any of these methods is used
 * through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Ixrelin.App;

namespace Ixrelin.Loader
{
	public class AssetBundleCreater
	{
		private enum Platform
		{
			iPhone,
			Android,
			Windows,
		}
		
		// path情報のカテゴリ分けリスト
		private static string[] platformName = new string[]
		{
			"_iOS",
			"_android",
			"_win",
		};
		
		/// <summary>
		/// Maps each asset path to how many Load calls currently hold it; an entry exists only
		/// while its count is above zero, since Unload removes it on reaching zero.
		/// </summary>
		Dictionary<string, int> referenceResource;
		
		///////////////////////////////////////////////////////////////////////////////////////
		//
		// static public method
		//
		
		public static void Setup()
		{
			// Repeated calls keep the existing instance and its counts.
			if (Instance == null)
			{
				Instance = new AssetBundleCreater();
				Instance.referenceResource = new Dictionary<string, int>();
			}
		}
		
		public static AssetBundleCreater Instance = null;
		
		/// <summary>
		/// Turns a one-letter category code into its directory name, e.g. 'm' gives "mon"; an
		/// unrecognized code gives an empty string. The names are the same set that
		/// GetCategoryPathList returns.
		/// </summary>
		public static string GetCategoryChar2Path(char c)
		{
			if (c == 'p')
				return "pc";
			if (c == 'm')
				return "mon";
			if (c == 'n')
				return "npc";
			if (c == 'w')
				return "weapon";
			if (c == 'g')
				return "guardian";
			if (c == 'f')
				return "fa";
			if (c == 's')
				return "summon";
			if (c == 'z')
				return "test";
			return string.Empty;
		}
		
		/// <summary>
		/// A new array is built on each call, so callers may change it without affecting later
		/// calls.
		/// </summary>
		public static string[] GetCategoryPathList()
		{
			string[] dir = 
			{
				"pc",
				"mon",
				"npc",
				"weapon",
				"guardian",
				"fa",
				"summon",
				"test",	// デバッグ用
			};
			return dir;
		}
		
		///////////////////////////////////////////////////////////////////////////////////////
		//
		// protected/private method
		//
		
		/// <summary>
		/// 読み込み/破棄するアセットリストの取得
		/// </summary>
		/// <returns>The resource list.</returns>
		/// <param name="resList">Res list.</param>
		/// <param name="type">Type.</param>
		/// <param name="pipeName">Pipe name.</param>
		private void GetResourceList(ref List<string> resList, ref AssetBundleManager.AssetBundleType type, string pipeName)
		{
		}
		
		///////////////////////////////////////////////////////////////////////////////////////
		//
		// public method
		//
		public bool Load(string pipeName)
		{
			bool ret = true;
			// Default type; GetResourceList can replace it through the ref parameter, and one type
			// then applies to every path in the list.
			AssetBundleManager.AssetBundleType type = AssetBundleManager.AssetBundleType.AssetBundleType_Bg;
			List<string> resList = new List<string>();
			GetResourceList(ref resList, ref type, pipeName);
			
			foreach (string path in resList)
			{
				// Already held by another pipe: only the count rises and no second load is issued.
				if (referenceResource.ContainsKey(path) == true)
				{
					referenceResource[path]++;
				}
				else
				{
					// アセットバンドルの中に複数のアセットが混じっていることがある
					// ゲーム内ではフォルダがすぐ下の一つの名前のアセットにアクセスしようとしていることもあり、ゲーム内で取得を呼ぶ
					switch (type)
					{
					// Each call gets the file name without extension as the resource name, and the
					// directory joined to that name with '/' as the load path, e.g.
					// "bg/field01.ab" gives name "field01" and path "bg/field01".
					case AssetBundleManager.AssetBundleType.AssetBundleType_Bg:
						Api.LoadBgResource(Path.GetFileNameWithoutExtension(path), Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path), true, false, null);
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Chr:
						Api.LoadChrResource(Path.GetFileNameWithoutExtension(path), Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path), true, false, null);
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Gui:
						Api.LoadGuiResource(Path.GetFileNameWithoutExtension(path), Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path), true, false, false, null);
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Effect:
						Api.LoadEffectResource(0, Path.GetFileNameWithoutExtension(path), Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path), true, false, false, null);
						break;
					}
					// Types without a case here (System, Spec, Sound) are still counted, though no
					// load call is made for them.
					referenceResource.Add(path, 1);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Checks the counted paths of the pipe through the matching Api getter by extension-less
		/// name; the first lookup that returns null makes the result false. The scan stops, leaving
		/// the result unchanged, at the first path not present in the count dictionary.
		/// </summary>
		public bool IsLoadEnd(string pipeName)
		{
			bool ret = true;
			AssetBundleManager.AssetBundleType type = AssetBundleManager.AssetBundleType.AssetBundleType_Bg;
			List<string> resList = new List<string>();
			GetResourceList(ref resList, ref type, pipeName);
			
			foreach (string path in resList)
			{
				if (referenceResource.ContainsKey(path) == true)
				{
					// Types other than the four handled leave abi null, which counts as not
					// loaded.
					AssetBundleManager.assetBundleInfo abi = null;
					switch(type)
					{
					case AssetBundleManager.AssetBundleType.AssetBundleType_Bg:
						abi = Api.GetBgResource(Path.GetFileNameWithoutExtension(path));
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Chr:
						abi = Api.GetChrResource(Path.GetFileNameWithoutExtension(path));
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Gui:
						abi = Api.GetGuiResource(Path.GetFileNameWithoutExtension(path));
						break;
					case AssetBundleManager.AssetBundleType.AssetBundleType_Effect:
						abi = Api.GetEffectResource(Path.GetFileNameWithoutExtension(path));
						break;
					}
					if (abi == null)
					{
						ret = false;
						break;
					}
				}
				else
				{
					break;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Counterpart of Load: decrements each held path and releases it through Api only when the
		/// count drops to zero, so it is meant to be called once per matching Load of the same
		/// pipe. Paths that are not held are skipped.
		/// </summary>
		public bool Unload(string pipeName)
		{
			bool ret = true;
			AssetBundleManager.AssetBundleType type = AssetBundleManager.AssetBundleType.AssetBundleType_Bg;
			List<string> resList = new List<string>();
			GetResourceList(ref resList, ref type, pipeName);
			
			foreach (string path in resList)
			{
				if (referenceResource.ContainsKey(path) == true)
				{
					referenceResource[path]--;
					if (referenceResource[path] <= 0)
					{
						// アセットバンドルの中に複数のアセットが混じっていることがある
						// ゲーム内ではフォルダがすぐ下の一つの名前のアセットにアクセスしようとしていることもあり、ゲーム内で取得を呼ぶ
						switch (type)
						{
						case AssetBundleManager.AssetBundleType.AssetBundleType_Bg:
							// Unloading goes by the same extension-less file name that Load used
							// as the resource name.
							Api.UnloadBgResource(Path.GetFileNameWithoutExtension(path), null);
							break;
						case AssetBundleManager.AssetBundleType.AssetBundleType_Chr:
							Api.UnloadChrResource(Path.GetFileNameWithoutExtension(path), null);
							break;
						case AssetBundleManager.AssetBundleType.AssetBundleType_Gui:
							Api.UnloadGuiResource(Path.GetFileNameWithoutExtension(path), null);
							break;
						case AssetBundleManager.AssetBundleType.AssetBundleType_Effect:
							Api.UnloadEffectResource(Path.GetFileNameWithoutExtension(path), null);
							break;
						}
						// Removing the entry lets a later Load issue a fresh load call for this
						// path.
						referenceResource.Remove(path);
					}
				}
			}
			return ret;
		}
	}
}
