/*
 * Finds prefabs by object name from an asset-held array, through a static Instance that must be
 * assigned before GetGameObject finds anything.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin
{
	public class GameObjectPackManager : ScriptableObject
	{
		private static GameObjectPackManager instance = null;
		public static GameObjectPackManager Instance
		{
			get { return GameObjectPackManager.instance; }
			set { GameObjectPackManager.instance = value; }
		}

        public GameObject[] elements;

	    private Dictionary<string, GameObject> dictionary = null;

	    private void OnEnable()
	    {
	        // Null entries are skipped, and two elements sharing a name make Add throw, stopping
	        // the build.
	        this.dictionary = new Dictionary<string, GameObject>(this.elements.Length);
		    foreach (var element in this.elements)
			    if (element != null)
				    this.dictionary.Add(element.name, element);
	    }

	    public static GameObject GetGameObject(string name)
	    {
			if (instance == null)
				return null;
	        // The dictionary lookup yields null for an unknown name rather than
	        // throwing.
	        GameObject result = null;
	        if (instance.dictionary != null)
	            instance.dictionary.TryGetValue(name, out result);
	        return result;
	    }
    }
}
