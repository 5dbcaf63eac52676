/*
 * Holds an ordered list of text assets that an integer indexer reads by position.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Ixrelin.Field
{
	public class PhysicsAsset : ScriptableObject
	{
		public List<UnityEngine.TextAsset>	physicsAssets = new List<UnityEngine.TextAsset>();

		public UnityEngine.TextAsset this[int index]
		{
			get{ return physicsAssets[index]; }
		}
	}
}
