using UnityEngine;

namespace Ixrelin.DataSheet
{
	/// <summary>
	/// Base of every data sheet. The sheets are assets of a data sheet pack: when the pack is
	/// loaded, Api.RegisterDsPackCallBack registers each of them, which makes its records
	/// searchable through the sheet's static Find, and Api.UnregisterDsPackCallBack unregisters
	/// them when the pack is unloaded.
	/// </summary>
	[System.Serializable]
	public abstract class DatasheetBase : ScriptableObject
	{
		public abstract void Register();
		public abstract void Unregister();
	}
}
