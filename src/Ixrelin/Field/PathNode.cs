/*
 * A scene node for A* path search that keeps one search state per SLOT, so three searches (SLOT0
 * to SLOT2) can run over the same nodes without sharing state. Each AStar state moves from NONE to
 * OPEN to CLOSED and records its cost as the straight-line distance to the goal. It links back to
 * the parent node's state in the same slot, and Init resets it for a new search. The nodes array
 * holds neighbours and starts empty.
 */
using UnityEngine;
using Ixrelin.DataSheet;

namespace Ixrelin.Field {
	public class PathNode : MonoBehaviour {
		public enum SLOT {
			SLOT0 ,
				SLOT1 ,
				SLOT2 ,
				MAX
		}

		public class AStar {
			public enum STATUS {
				NONE ,
				OPEN ,
				CLOSED ,
			}

			private STATUS _status;
			private float _cost;
			private bool _end;
			private bool _debugRoute;
			private AStar _parent;
			private PathNode _node;

			public AStar() {
				Init();
			}

			public void Init() {
				_status = STATUS.NONE;
				_parent = null;
				_end = false;
				_debugRoute = false;
			}

			/// <summary>
			/// A second open is refused until Init runs, so a node enters the open set at most once
			/// per search in each slot.
			/// </summary>
			public bool Open( PathNode parent , Vector3 position , Vector3 endPosition , SLOT slot ) {
				if( _status != STATUS.NONE ) {
					return false;
				}

				_status = STATUS.OPEN;
				_cost = Vector3.Distance( position , endPosition );
				_parent = null;
				if( parent != null ) {
					_parent = parent.slots[(int)slot];
				}
				return true;
			}

			public void Close() {
				if( _status != STATUS.OPEN ) {
					return;
				}
				_status = STATUS.CLOSED;
			}

			public STATUS Status {
				get {
					return _status;
				}
			}

			public float Cost {
				get {
					return _cost;
				}
				set {
					_cost = value;
				}
			}

			public bool End {
				get {
					return _end;
				}
				set {
					_end = value;
				}
			}
			public bool Route {
				get {
					return _debugRoute;
				}
				set {
					_debugRoute = value;
				}
			}

			public AStar Parent {
				get {
					return _parent;
				}
			}

			public PathNode Node {
				get {
					return _node;
				}
				set {
					_node = value;
				}
			}
		}

		public AStar[] slots;

		public PathNode[] nodes;
		public string route;

		/// <summary>
		/// Each state's Node points back to this node, so following Parent links from a state
		/// yields the PathNodes of a route.
		/// </summary>
		private PathNode() {
			slots = new AStar[(int)SLOT.MAX];
			for( int i = 0 ; i < slots.Length ; i++ ) {
				slots[ i ] = new AStar();
				slots[ i ].Node = this;
			}
			nodes = new PathNode[ 0 ];
		}

		public bool Open( PathNode parent , Vector3 endPosition , SLOT slot ) {
			return slots[ (int)slot ].Open( parent , transform.position , endPosition , slot );
		}

		public void Close( SLOT slot ) {
			slots[ (int)slot ].Close();
		}
	}
}
