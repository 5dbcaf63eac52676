using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Debug
{
	/// <summary>
	/// Holds a list of routes, each made of an id, an integer type and an array of position marker
	/// names.
	/// </summary>
	public class PreviewRoute : MonoBehaviour {
	
		public List<ElementRoute> _routeList = new List<ElementRoute>();
	
		public class ElementRoute
		{
			public string id;
			public string[] positionMarkerNameList;
			public int type;
		};
	}
}
