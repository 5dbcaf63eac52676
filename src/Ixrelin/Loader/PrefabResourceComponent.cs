using UnityEngine;
using System.Collections.Generic;
using System;


namespace Ixrelin.Loader
{
    public class PrefabResourceComponent : MonoBehaviour
    {
        public GameObject[] prefabData;
		
		private Dictionary<string, GameObject> collection;
		
		public void Init()
		{
			collection = new Dictionary<string, GameObject>();
			for (int i = 0; i < GetResourceCount(); ++i)
			{
				if (prefabData[i])
				{
#if UNITY_EDITOR
					if (collection.ContainsKey(prefabData[i].name))
						throw new Exception("[ERROR] PrefabResourceComponent.collection ALREADY HAS KEY:" + prefabData[i].name);
#endif
					collection.Add(prefabData[i].name, prefabData[i]);
				}
			}
		}
		
		public int GetResourceCount()
		{
			return prefabData.Length;
		}
		
		public GameObject GetResource(int index)
		{
			return prefabData[index];
		}
		
		public GameObject GetResource(string name)
		{
			GameObject obj;
			if (collection.TryGetValue(name, out obj)) return obj;
			return null;
		}
		
		public string GetResourceName(int index)
		{
			return prefabData[index].name;
		}
    }
}
