using UnityEngine;
using System.Collections.Generic;
using System;


namespace Ixrelin.Loader
{
    public class ScriptableResourceComponent : MonoBehaviour
    {
        public ScriptableObject[] scriptableData;
		
		private Dictionary<string, ScriptableObject> collection;
		
		public void Init()
		{
			collection = new Dictionary<string, ScriptableObject>();
			for (int i = 0; i < GetResourceCount(); ++i)
			{
				if (scriptableData[i])
				{
#if UNITY_EDITOR
					if (collection.ContainsKey(scriptableData[i].name))
						throw new Exception("[ERROR] ScriptableResourceComponent.collection ALREADY HAS KEY:" + scriptableData[i].name);
#endif
					collection.Add(scriptableData[i].name, scriptableData[i]);
				}
			}
		}
		
		public int GetResourceCount()
		{
			return scriptableData.Length;
		}
		
		public ScriptableObject GetResource(int index)
		{
			return scriptableData[index];
		}
		
		public ScriptableObject GetResource(string name)
		{
			ScriptableObject obj;
			if (collection.TryGetValue(name, out obj)) return obj;
			return null;
		}
		
		public string GetResourceName(int index)
		{
			return scriptableData[index].name;
		}
    }
}
