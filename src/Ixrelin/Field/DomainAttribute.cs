/*
 * Component that stores one block number on a GameObject.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	public class DomainAttribute : MonoBehaviour {
		public int blockNumber;
	}

}
