/*
 * One node of a doubly linked camera rail, holding its world position and Flame, the track frame
 * sampled at this point. Gizmos draw the node as a yellow cube with a line to prev.
 */
using Ixrelin.Scheduler;
using Ixrelin.Db;
using UnityEngine;

namespace Ixrelin.Field {
	public class RailCameraPathNode : MonoBehaviour {
		public float Flame;
		public RailCameraPathNode prev;
		public RailCameraPathNode next;

		public Vector3 Position {
			get {
				return transform.position;
			}
		}

		void Start() {
		}

		void Update() {
		}

		void OnDrawGizmos() {
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube( transform.position , Vector3.one );
			if( prev != null ) {
				Gizmos.DrawLine( prev.transform.position , transform.position );
			}
		}
	}
}
