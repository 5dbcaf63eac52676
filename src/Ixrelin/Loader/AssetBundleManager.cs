/*
 * Central asset-bundle registry and load-command queue. Load, download, unload and rename requests
 * become loadCommand objects placed into one of seven FIFO lists chosen by slot, each tagged with
 * a task id from Api.CreateTaskId. A consumer takes the head of a list with a getTopCommnad
 * method, which marks it running, and drops it with the matching exitTopCommnad once done. Loaded
 * bundles are tracked per asset type by separate ResourceLoader instances, each a name-keyed
 * reference-counted collection. When a loader releases its last reference it sets the unloadAssets
 * flag, read and cleared through IsUnloadAssets and ClearUnloadAssets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.Loader
{
	public class AssetBundleManager : IManager
	{
		public enum	AssetBundleType
		{
			AssetBundleType_Chr,
			AssetBundleType_Gui,
			AssetBundleType_Bg,
			AssetBundleType_System,
			AssetBundleType_Spec,
			AssetBundleType_Sound,
			AssetBundleType_Effect,

		};
		/// <summary>
		/// Display names indexed by the integer value of AssetBundleType, so their order must
		/// follow the enum's declaration order; adding a type needs a name here at the same
		/// position.
		/// </summary>
		string[]	AssetTypeName = new string[]
		{
			"Chr",
			"Gui",
			"Bg",
			"System",
			"Spec",
			"Sound",
			"Effect",
		};
		/// <summary>
		/// Set when a ResourceLoader releases an entry and stays set until ClearUnloadAssets; the
		/// flag only records a request and does no unloading itself.
		/// </summary>
		bool unloadAssets = false;

		/// <summary>
		/// Signature for completion callbacks carried by a command: the name, the resulting Unity
		/// object and the command's tag object.
		/// </summary>
		public delegate void LoadCommandCallBack(string name, Object instance , object tag);

		/// <summary>
		/// One queued request. The flags pick the kind of work (load or unload, rename, download,
		/// wait, binary source, streaming, block load, resident), name and path identify the
		/// target, and run marks that a consumer has taken it.
		/// </summary>
		public class loadCommand
		{
			public bool load;
			public bool run;
			public bool stream;
			public bool resident;
			public bool download;
			public bool blockload;
			public bool rename;
			public bool wait;
			public bool management;
			public byte[] binary;
			public string name;
			public string path;
			public AssetBundleType type;
			public uint taskid;
			public LoadCommandCallBack callback;
			public object callbacktag;
			public IEnumerator enumerator;

			/// <summary>
			/// Only sets the run flag; the work itself is done by whoever fetched the command.
			/// </summary>
			public void exec()
			{
				run = true;
			}
		};

		/// <summary>
		/// Seven queues, one per slot: slots 0 to 5 map to the first six, and any other slot value,
		/// negative included, falls into the seventh.
		/// </summary>
		List<loadCommand> loadCommandQue = new List<loadCommand>();
		List<loadCommand> loadCommandQue2 = new List<loadCommand>();
		List<loadCommand> loadCommandQue3 = new List<loadCommand>();
		List<loadCommand> loadCommandQue4 = new List<loadCommand>();
		List<loadCommand> loadCommandQue5 = new List<loadCommand>();
		List<loadCommand> loadCommandQue6 = new List<loadCommand>();
		List<loadCommand> loadCommandQue7 = new List<loadCommand>();

		public ResourceLoader chrLoader = new ResourceLoader();
		public ResourceLoader guiLoader = new ResourceLoader();
		public ResourceLoader bgLoader = new ResourceLoader();
		public ResourceLoader systemLoader = new ResourceLoader();
		public ResourceLoader specLoader = new ResourceLoader();
		public ResourceLoader soundLoader = new ResourceLoader();
		public ResourceLoader effectLoader = new ResourceLoader();

		/// <summary>
		/// Advanced each frame by Update with the current precise time.
		/// </summary>
		public CacheManager cacheManager = new CacheManager();

		public string charaSet = string.Empty;

		/// <summary>
		/// Created when the class is first used, so there is one shared manager without a setup
		/// call; ResourceLoader.removeResource refers to it directly.
		/// </summary>
		public static AssetBundleManager Instance = new AssetBundleManager();
		/* ------------------------------------------------------------------------- */
		public string Name()
		{
		    return "AssetBundleManager";
		}
		/* ------------------------------------------------------------------------- */
		public string getAssetBundleTypeName(AssetBundleType type)
		{
			// Indexes by enum value; a value cast from an integer outside the enum throws
			// IndexOutOfRangeException.
			return AssetTypeName[(int)type];
		}
		/* ------------------------------------------------------------------------- */
		public void ReserveUnloadAssets()
		{
			unloadAssets = true;
		}

		/* ------------------------------------------------------------------------- */
		public bool IsUnloadAssets()
		{
			return unloadAssets;
		}

		/* ------------------------------------------------------------------------- */
		public void ClearUnloadAssets()
		{
			unloadAssets = false;
		}
		/* ------------------------------------------------------------------------- */
		public void Init()
		{
		}
		/* ------------------------------------------------------------------------- */
		public void Final()
		{
		}
		/* ------------------------------------------------------------------------- */
		public void Update()
		{
			Ixrelin.Common.PreciseTime timer = Ixrelin.App.Api.GetPreciseTime();
			cacheManager.Update(timer);
		}
		/* ------------------------------------------------------------------------- */
		public void UpdateEnd()
		{
		}
		/* ------------------------------------------------------------------------- */
		public void LateUpdate()
		{
		}
		/* ------------------------------------------------------------------------- */
		public void LateUpdateEnd()
		{
		}
		/* ------------------------------------------------------------------------- */
		public ResourceLoader getLoader(AssetBundleType type)
		{
			// Chr is the fallback, so a type value outside the enum returns the character loader.
			ResourceLoader loader = chrLoader;
			if (type == AssetBundleType.AssetBundleType_Gui)
			{
				loader = guiLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_Bg)
			{
				loader = bgLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_Chr)
			{
				loader = chrLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_System)
			{
				loader = systemLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_Spec)
			{
				loader = specLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_Sound)
			{
				loader = soundLoader;
			}
			else if (type == AssetBundleType.AssetBundleType_Effect)
			{
				loader = effectLoader;
			}
			return loader;
		}
		/* ------------------------------------------------------------------------- */
		public uint WaitLoadResource(int slot, string path , AssetBundleType type)
		{
			loadCommand command = new loadCommand();
			command.load = true;
			command.name = path;
			command.path = path;
			command.type = type;
			command.run = false;
			command.stream = false;
			command.resident = false;
			command.download = false;
			command.blockload = false;
			command.rename = false;
			command.wait = true;
			command.management = false;
			command.binary = null;
			command.callback = null;
			command.callbacktag = null;
			command.taskid = Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/* ------------------------------------------------------------------------- */
		public uint downLoadResource(int slot, string path, bool management, object tag)
		{
			loadCommand command = new loadCommand();
			command.load		 = true;
			command.name		 = path;
			command.path		 = path;
			command.type		 = AssetBundleType.AssetBundleType_System;
			command.run			 = false;
			command.stream		 = false;
			command.resident	 = false;
			command.download	 = true;
			command.blockload	 = false;
			command.rename		 = false;
			command.wait		 = false;
			command.management	 = management;
			command.binary		 = null;
			command.callback	 = null;
			command.callbacktag	 = tag;
			command.taskid		 = Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/* ------------------------------------------------------------------------- */
		public uint loadResourceBinary(int slot, string name, string path, AssetBundleType type, bool resident, byte[] binary, LoadCommandCallBack callback = null)
		{
			loadCommand command		= new loadCommand();
			command.load			= true;
			command.name			= name;
			command.path			= path;
			command.type			= type;
			command.run				= false;
			command.stream			= false;
			command.resident		= resident;
			command.download		= false;
			command.blockload		= false;
			command.rename			= false;
			command.wait			= false;
			command.management		= false;
			command.binary			= binary;
			command.callback		= callback;
			command.callbacktag		= null;
			command.taskid			= Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/* ------------------------------------------------------------------------- */
		public uint loadResource(int slot, string name, string path, AssetBundleType type, bool resident, bool stream, bool blockload, LoadCommandCallBack callback = null)
		{
			loadCommand command = new loadCommand();
			command.load		 = true;
			command.name		 = name;
			command.path		 = path;
			command.type		 = type;
			command.run			 = false;
			command.stream		 = stream;
			command.resident	 = resident;
			command.download	 = false;
			command.blockload	 = blockload;
			command.rename		 = false;
			command.wait		 = false;
			command.management	 = false;
			command.binary		 = null;
			command.callback	 = callback;
			command.callbacktag	 = null;
			command.taskid		 = Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/// <summary>
		/// Queues a removal by name; path stays null because the request carries only the name of
		/// the existing entry.
		/// </summary>
		public uint unloadResource(int slot, string name, AssetBundleType type, LoadCommandCallBack callback = null)
		{
			loadCommand command = new loadCommand();
			command.load		 = false;
			command.name		 = name;
			command.type		 = type;
			command.run			 = false;
			command.stream		 = false;
			command.resident	 = false;
			command.download	 = false;
			command.blockload	 = false;
			command.rename		 = false;
			command.wait		 = false;
			command.management	 = false;
			command.binary		 = null;
			command.callback	 = callback;
			command.callbacktag	 = null;
			command.taskid		 = Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/// <summary>
		/// Both names travel in the single name field joined by a comma, e.g. "a" and "b" give
		/// "a,b".
		/// </summary>
		public uint renameResource(int slot, string name, string toName, AssetBundleType type, LoadCommandCallBack callback = null)
		{
			loadCommand command = new loadCommand();
			command.load		= false;
			command.name		= name + "," + toName;
			command.type		= type;
			command.run			= false;
			command.stream		= false;
			command.resident	= false;
			command.download	= false;
			command.blockload	= false;
			command.rename		= true;
			command.wait		= false;
			command.management	= false;
			command.binary		= null;
			command.callback	= callback;
			command.callbacktag	= null;
			command.taskid		= Ixrelin.App.Api.CreateTaskId();
			if (slot == 0)
			{
				loadCommandQue.Add(command);
			}
			else if (slot == 1)
			{
				loadCommandQue2.Add(command);
			}
			else if (slot == 2)
			{
				loadCommandQue3.Add(command);
			}
			else if (slot == 3)
			{
				loadCommandQue4.Add(command);
			}
			else if (slot == 4)
			{
				loadCommandQue5.Add(command);
			}
			else if (slot == 5)
			{
				loadCommandQue6.Add(command);
			}
			else
			{
				loadCommandQue7.Add(command);
			}
			return command.taskid;
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad()
		{
			if (loadCommandQue.Count > 0)
			{
				if (loadCommandQue[0].run == false)
				{
					loadCommandQue[0].exec();
				}
				return loadCommandQue[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad()
		{
			// Removes the head only after it has been fetched (run is true), so calling exit
			// before get leaves an unfetched command in place. exitTopCommnad2 to 7 follow the
			// same rule.
			if (loadCommandQue.Count > 0 && loadCommandQue[0].run == true)
			{
				// Remove searches by reference from the front, so the element at index 0 is the
				// one removed.
				loadCommandQue.Remove(loadCommandQue[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad2()
		{
			if (loadCommandQue2.Count > 0)
			{
				if (loadCommandQue2[0].run == false)
				{
					loadCommandQue2[0].exec();
				}
				return loadCommandQue2[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad2()
		{
			if (loadCommandQue2.Count > 0 && loadCommandQue2[0].run == true)
			{
				loadCommandQue2.Remove(loadCommandQue2[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad3()
		{
			if (loadCommandQue3.Count > 0)
			{
				if (loadCommandQue3[0].run == false)
				{
					loadCommandQue3[0].exec();
				}
				return loadCommandQue3[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad3()
		{
			if (loadCommandQue3.Count > 0 && loadCommandQue3[0].run == true)
			{
				loadCommandQue3.Remove(loadCommandQue3[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad4()
		{
			if (loadCommandQue4.Count > 0)
			{
				if (loadCommandQue4[0].run == false)
				{
					loadCommandQue4[0].exec();
				}
				return loadCommandQue4[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad4()
		{
			if (loadCommandQue4.Count > 0 && loadCommandQue4[0].run == true)
			{
				loadCommandQue4.Remove(loadCommandQue4[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad5()
		{
			if (loadCommandQue5.Count > 0)
			{
				if (loadCommandQue5[0].run == false)
				{
					loadCommandQue5[0].exec();
				}
				return loadCommandQue5[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad5()
		{
			if (loadCommandQue5.Count > 0 && loadCommandQue5[0].run == true)
			{
				loadCommandQue5.Remove(loadCommandQue5[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad6()
		{
			if (loadCommandQue6.Count > 0)
			{
				if (loadCommandQue6[0].run == false)
				{
					loadCommandQue6[0].exec();
				}
				return loadCommandQue6[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad6()
		{
			if (loadCommandQue6.Count > 0 && loadCommandQue6[0].run == true)
			{
				loadCommandQue6.Remove(loadCommandQue6[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public loadCommand getTopCommnad7()
		{
			if (loadCommandQue7.Count > 0)
			{
				if (loadCommandQue7[0].run == false)
				{
					loadCommandQue7[0].exec();
				}
				return loadCommandQue7[0];
			}
			return null;
		}
		/* ------------------------------------------------------------------------- */
		public void exitTopCommnad7()
		{
			if (loadCommandQue7.Count > 0 && loadCommandQue7[0].run == true)
			{
				loadCommandQue7.Remove(loadCommandQue7[0]);
			}
		}
		/* ------------------------------------------------------------------------- */
		public int getCommandCount()
		{
			// Total of commands waiting or running across all seven queues; a running command
			// counts until its exit call.
			return (loadCommandQue.Count+
					loadCommandQue2.Count+
					loadCommandQue3.Count+
					loadCommandQue4.Count+
					loadCommandQue5.Count+
					loadCommandQue6.Count+
					loadCommandQue7.Count);
		}
		/// <summary>
		/// One loaded entry: the bundle, its main object, the path it came from, and how many
		/// holders it has.
		/// </summary>
		public class assetBundleInfo
		{
			public string path;
			public AssetBundle asset;
			public UnityEngine.Object mainAsset;
			public int	reference;
		};
		/// <summary>
		/// Name-keyed store of loaded assets with reference counts; the manager keeps one instance
		/// per AssetBundleType.
		/// </summary>
		public class ResourceLoader
		{
			private Dictionary<string, assetBundleInfo> assetCollection = new Dictionary<string, assetBundleInfo>();

			/* ------------------------------------------------------------------------- */
			public int checkReference(string name)
			{
			    // 0 means the name is not loaded; a stored entry never stays at 0 because
			    // removeResource deletes it there.
			    assetBundleInfo info;
			    if (this.assetCollection.TryGetValue(name, out info))
			    {
			        return info.reference;
			    }
				return 0;
			}
			/* ------------------------------------------------------------------------- */
			public bool incrementReference(string name)
			{
			    // Returns false when the name is absent, so the caller can tell that addResource
			    // is needed instead.
			    assetBundleInfo info;
			    if (this.assetCollection.TryGetValue(name, out info))
			    {
					info.reference++;
			        return true;
			    }
				return false;
			}
			/* ------------------------------------------------------------------------- */
			public void addResource(string name, string path, AssetBundle asset, UnityEngine.Object mainAsset)
			{
				// A name already present is left untouched: no overwrite and no extra reference,
				// which is what incrementReference is for.
				if (this.assetCollection.ContainsKey(name) == false)
				{
					assetBundleInfo abi = new assetBundleInfo();
					abi.path = path;
					abi.asset = asset;
					abi.mainAsset = mainAsset;
					GameObject mainAssetGo = mainAsset as GameObject;
					// Runs Init on any resource components of a GameObject main asset before the
					// entry is stored, e.g. ByteResourceComponent builds its name dictionary here.
					if (mainAssetGo)
					{
						PrefabResourceComponent prc = mainAssetGo.GetComponent<PrefabResourceComponent>();
						if (prc)
						{
							prc.Init();
						}
						ByteResourceComponent brc = mainAssetGo.GetComponent<ByteResourceComponent>();
						if (brc)
						{
							brc.Init();
						}
						ScriptableResourceComponent src = mainAssetGo.GetComponent<ScriptableResourceComponent>();
						if (src)
						{
							src.Init();
						}
					}
					// New entries start with one reference for the caller that added them.
					abi.reference = 1;
					this.assetCollection.Add(name, abi);
				}
			}
			/* ------------------------------------------------------------------------- */
			public void removeResource(string name)
			{
			    assetBundleInfo info;
			    if (this.assetCollection.TryGetValue(name, out info))
			    {
					info.reference--;
					// At zero or below the entry is released; e.g. an add followed by one
					// incrementReference needs two removes.
					if (info.reference <= 0)
					{
						if (info.asset != null)
						{
							// Unload(true) also destroys objects already loaded from the bundle,
							// so references to them held elsewhere become invalid.
							info.asset.Unload(true);
						}
						else if (Ixrelin.App.Api.IsAssetBundleMode() && info.mainAsset != null)
						{
							GameObject.DestroyImmediate(info.mainAsset as Object, true);
						}
						info.mainAsset = null;
						this.assetCollection.Remove(name);
						// Records that an entry was released; the flag stays set until
						// ClearUnloadAssets.
						AssetBundleManager.Instance.ReserveUnloadAssets();
					}
			    }
			}
			/* ------------------------------------------------------------------------- */
			public void renameResource(string name, string toName)
			{
			    // Moves the entry, count included, to the new key; toName must not already be
			    // present, because Dictionary.Add throws for an existing key after the old key has
			    // been removed.
			    assetBundleInfo info;
			    if (this.assetCollection.TryGetValue(name, out info))
			    {
					this.assetCollection.Remove(name);
					this.assetCollection.Add(toName, info);
			    }
			}
			/* ------------------------------------------------------------------------- */
			public assetBundleInfo getResource(string name)
			{
			    // Returns null for an unknown name.
			    assetBundleInfo info;
			    if (this.assetCollection.TryGetValue(name, out info))
			    {
			        return info;
			    }
				return null;
			}
			/* ------------------------------------------------------------------------- */
			public int getResourceCount()
			{
				return assetCollection.Count;
			}
		};
	}
}
