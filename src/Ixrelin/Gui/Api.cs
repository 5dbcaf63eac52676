using System;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Loader;

namespace Ixrelin.Gui
{
	/// <summary>
	/// GUI facade. Screens and managers reach GuiManager, the GUI resource packs, the fade and the
	/// loading indicators through these static members.
	/// </summary>
	public partial class Api
	{
		/// <summary>
		/// Creation request of a GUI product. GuiManager.CreateInstance stores the new handle in it
		/// and _DelegateCreateProduct attaches m_AddComponentType and passes it to Init. Screens
		/// derive their own CreateInstanceArg from it to carry their parameters.
		/// </summary>
		public class CreateInstanceArg
		{
			public GuiHandle Handle;
			public Constants.SortId m_SortId = Constants.SortId.Default;
			public GameObject m_BindActor;
			public Transform m_BindTransform;
			public string m_strBindElement = string.Empty;
			// A plain instance becomes a GuiProduct, so every created object can be registered.
			public Type m_AddComponentType = typeof(GuiProduct);

			public CreateInstanceArg()
			{
			}

			public CreateInstanceArg(Constants.SortId sortId, GameObject bindActor = null, Transform bindTransform = null)
			{
				m_SortId = sortId;
				m_BindActor = bindActor;
				m_BindTransform = bindTransform;
			}
		}

		/// <summary>
		/// Handle of a created product. It exists before the instance does; Product stays null
		/// until GuiProduct.Init has run.
		/// </summary>
		public class GuiHandle
		{
			private GuiProduct m_Product;

			public GuiProduct Product { get { return m_Product; } }

			public void SetProduct(GuiProduct product)
			{
				m_Product = product;
			}
		}

		/// <summary>
		/// Gradient pair of one entry of GuiManager.FontColorDict.
		/// </summary>
		public class FontColorInfo
		{
			public Color m_GradientTop;
			public Color m_GradientBottom;

			public FontColorInfo(Color top, Color bottom)
			{
				m_GradientTop = top;
				m_GradientBottom = bottom;
			}
		}

		public enum AddFollowerStatus
		{
			Ok,
			Faild,
		}

		//----------------------------------------------------------------------
		//time

		public static float GetDeltaTime()
		{
			return Ixrelin.App.Api.GetDeltaTime();
		}

		public static int GetMenuLayer()
		{
			return LayerMask.NameToLayer("Menu");
		}

		//----------------------------------------------------------------------
		//resource pack

		/// <summary>
		/// Path of a pack below the data root, as the file list names it.
		/// </summary>
		public static string GetLoadResourcePath(GuiManager.ResourcePack pack)
		{
			return "Gui/" + GuiManager.Instance.GetResourcePath(pack);
		}

		/// <summary>
		/// Loads a pack by its ResourcePackString name. The main-thread loads use loader slot 0,
		/// the others slot 1.
		/// </summary>
		public static uint LoadResource(string name, string path, bool resident, bool stream, bool blockload, bool bUseMainThread)
		{
			if (bUseMainThread)
			{
				return Ixrelin.Loader.Api.LoadGuiResource(name, "Gui/" + path, resident, stream, blockload);
			}
			return Ixrelin.Loader.Api.LoadGuiResource1(name, "Gui/" + path, resident, stream, blockload);
		}

		public static uint LoadResource(GuiManager.ResourcePack pack, bool stream = false, bool blockload = false, bool bUseMainThread = true)
		{
			return LoadResource(GuiManager.ResourcePackString[(int)pack], GuiManager.Instance.GetResourcePath(pack), false, stream, blockload, bUseMainThread);
		}

		public static uint LoadResourceResident(GuiManager.ResourcePack pack, bool stream = false, bool blockload = false, bool bUseMainThread = true)
		{
			return LoadResource(GuiManager.ResourcePackString[(int)pack], GuiManager.Instance.GetResourcePath(pack), true, stream, blockload, bUseMainThread);
		}

		public static uint UnLoadResource(string name, bool bUseMainThread)
		{
			if (bUseMainThread)
			{
				return Ixrelin.Loader.Api.UnloadGuiResource(name);
			}
			return Ixrelin.Loader.Api.UnloadGuiResource1(name);
		}

		public static uint UnLoadResource(GuiManager.ResourcePack pack)
		{
			return UnLoadResource(GuiManager.ResourcePackString[(int)pack], true);
		}

		/// <summary>
		/// The loaded pack, or null while it is not loaded.
		/// </summary>
		public static AssetBundleManager.assetBundleInfo GetResource(GuiManager.ResourcePack pack)
		{
			return Ixrelin.Loader.Api.GetGuiResource(GuiManager.ResourcePackString[(int)pack]);
		}

		public static GameObject GetResource(GuiManager.ResourcePack pack, string subRes)
		{
			return GetResource(GuiManager.ResourcePackString[(int)pack], subRes);
		}

		/// <summary>
		/// A prefab of a loaded pack: the pack's main asset for an empty name, else the entry of
		/// its PrefabResourceComponent. Null while the pack is not loaded.
		/// </summary>
		public static GameObject GetResource(string res, string subRes)
		{
			AssetBundleManager.assetBundleInfo info = Ixrelin.Loader.Api.GetGuiResource(res);
			if (info == null) return null;
			GameObject main = info.mainAsset as GameObject;
			if (main == null || string.IsNullOrEmpty(subRes)) return main;
			PrefabResourceComponent component = main.GetComponent<PrefabResourceComponent>();
			if (component == null) return null;
			return component.GetResource(subRes);
		}

		//----------------------------------------------------------------------
		//instance

		public static GameObject Instantiate(GameObject go)
		{
			return GuiManager.Instance.Instantiate(go, Vector3.zero, Quaternion.identity);
		}

		public static void UnInstantiate(GameObject go, bool bIsImmediate = false)
		{
			if (go == null) return;
			if (bIsImmediate)
			{
				UnityEngine.Object.DestroyImmediate(go);
			}
			else
			{
				GuiManager.Instance.DestroyGameObject(go);
			}
		}

		/// <summary>
		/// An instance created through GuiManager.CreateInstance, by its instance name.
		/// </summary>
		public static GameObject FindGameObject(string name)
		{
			return Ixrelin.App.Api.FindGuiGameObject(name);
		}

		public static void RemoveInstance(string name)
		{
			Ixrelin.App.Api.RemoveGuiInstanceCommand(name, new GameInstanceManager.RemoveInstanceArg());
		}

		/// <summary>
		/// Creates a plain product named after its resource.
		/// </summary>
		public static GuiHandle CreateInstance(GuiManager.ResourcePack pack, string subRes)
		{
			return GuiManager.Instance.CreateInstance(pack, subRes, subRes, null);
		}

		public static GuiHandle CreateInstance(GuiManager.ResourcePack pack, string subRes, string name, CreateInstanceArg arg)
		{
			return GuiManager.Instance.CreateInstance(pack, subRes, name, arg);
		}

		public static void DestroyProduct(GuiHandle handle)
		{
			GuiManager.Instance.DestroyProduct(handle);
		}

		public static void SetHideDestroy(GuiHandle handle)
		{
			GuiManager.Instance.SetHideDestroy(handle);
		}

		/// <summary>
		/// Adds depth to every widget below go, keeping their order.
		/// </summary>
		public static void SetupSort(GameObject go, int depth)
		{
			if (go == null) return;
			UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].depth += depth;
			}
		}

		public static void SetupSort(GameObject go, Constants.SortId sortId)
		{
			SetupSort(go, (int)sortId);
		}

		/// <summary>
		/// Places every panel below go at the given panel depth.
		/// </summary>
		public static void SetupPanelSort(GameObject go, int depth)
		{
			if (go == null) return;
			UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
			for (int i = 0; i < panels.Length; ++i)
			{
				panels[i].depth = depth;
			}
		}

		//----------------------------------------------------------------------
		//text

		public static GuiTxtResInfo GetTextResource(string name)
		{
			return GuiManager.Instance.m_TextManager.GetTxtRes(name);
		}

		/// <summary>
		/// The player's name; for display, an unset name falls back to the account's name.
		/// </summary>
		public static string GetUserName(bool bIsDisplay)
		{
			string name = Ixrelin.Db.Api.GetUserName();
			if (bIsDisplay && string.IsNullOrEmpty(name))
			{
				name = Ixrelin.App.Api.GetUserName();
			}
			return name ?? string.Empty;
		}

		//----------------------------------------------------------------------
		//sound

		/// <summary>
		/// Plays a sound of the resident pack; returns the sound handle for StopSE.
		/// </summary>
		public static int PlaySE(Constants.SoundEffectKind kind, bool maskEffect = false)
		{
			if (kind == Constants.SoundEffectKind.None) return -1;
			return Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetResidentResourceName(), kind.ToString(), 1.0f, 0, 0, maskEffect);
		}

		public static int PlaySE(string soundName)
		{
			return PlaySE(Ixrelin.Sound.Api.GetResidentResourceName(), soundName);
		}

		public static int PlaySE(string resName, string soundName, float volume = 1.0f, int transTimeMSec = 0)
		{
			return Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, resName, soundName, volume, transTimeMSec);
		}

		public static void StopSE(int soundHandle)
		{
			Ixrelin.Sound.Api.StopSound(soundHandle, 0);
		}
	}
}
