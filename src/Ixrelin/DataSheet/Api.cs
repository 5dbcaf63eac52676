using UnityEngine;

namespace Ixrelin.DataSheet
{
	/// <summary>
	/// Data sheet packs: the resident pack "DsPack" and the pack of the current region
	/// "DsPackRegion" (App.FileListInfo). Loading or unloading a pack changes the pack index, so
	/// the record references of the sheets look their records up again.
	/// </summary>
	public class Api
	{
		private static int s_dsPackIndex = 0;
		private static bool s_existResident = false;
		private static bool s_existRegion = false;

		public static int GetDsPackIndex()
		{
			return s_dsPackIndex;
		}

		public static bool IsExistResidentDatasheet()
		{
			return s_existResident;
		}

		public static bool IsExistRegionDatasheet()
		{
			return s_existRegion;
		}

		/// <summary>
		/// Loader callback of a loaded pack: registers every sheet of the pack, then rebuilds the
		/// field tables that are read from the sheets.
		/// </summary>
		public static void RegisterDsPackCallBack(string name, UnityEngine.Object instance, object tag)
		{
			SetDsPack(name, instance, true);
			Field.Api.RegisterDsPackCallBack();
		}

		/// <summary>
		/// Loader callback of a pack about to be unloaded: unregisters every sheet of the pack.
		/// </summary>
		public static void UnregisterDsPackCallBack(string name, UnityEngine.Object instance, object tag)
		{
			SetDsPack(name, instance, false);
		}

		private static void SetDsPack(string name, UnityEngine.Object instance, bool register)
		{
			GameObject go = instance as GameObject;
			Loader.ScriptableResourceComponent pack = (go != null) ? go.GetComponent<Loader.ScriptableResourceComponent>() : null;
			if (pack != null)
			{
				for (int i = 0; i < pack.GetResourceCount(); ++i)
				{
					DatasheetBase sheet = pack.GetResource(i) as DatasheetBase;
					if (sheet == null)
					{
						continue;
					}
					if (register)
					{
						sheet.Register();
					}
					else
					{
						sheet.Unregister();
					}
				}
			}
			if (name == "DsPack")
			{
				s_existResident = register;
			}
			else if (name == "DsPackRegion")
			{
				s_existRegion = register;
			}
			++s_dsPackIndex;
		}

		public static int GetResidentInteger(string id, int def) { return Field.Api.GetResidentInteger(id, def); }
		public static float GetResidentFloat(string id, float def) { return Field.Api.GetResidentFloat(id, def); }
		public static string GetResidentString(string id, string def) { return Field.Api.GetResidentString(id, def); }
	}
}
