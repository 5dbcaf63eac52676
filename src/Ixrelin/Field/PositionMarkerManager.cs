/*
 * Tracks named transforms (position markers) under background objects as those objects activate
 * and deactivate, keyed by child name. Children carrying a BoxCollider are also kept as trigger
 * boxes. The constructor subscribes to BgManager's activation callbacks and Dispose unsubscribes,
 * so Dispose must run when the manager is dropped. Lookups by name return a snapshot taken when
 * the marker was added, or null. Registering MoveStart or MoveEnd while both are findable triggers
 * a player position reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Field {
	public class PositionMarkerManager : System.IDisposable {
		/// <summary>
		/// An object is handled only when the second character of its name equals this, so its name
		/// needs at least two characters.
		/// </summary>
		char c_PositionMarkerChar = '9';

		public class SRT {
			public Vector3 scale;
			public Quaternion rot;
			public Vector3 position;
		}

		public class TriggerBoxSRT : SRT {
			public BoxCollider collider;
		}

		Dictionary<string, SRT> _positionMarker = new Dictionary<string, SRT>();
		Dictionary<string, TriggerBoxSRT> _triggerBox = new Dictionary<string, TriggerBoxSRT>();

		public PositionMarkerManager() {
			BgManager.Instance.changeActiveCallback += AddPositionMarker;
			BgManager.Instance.changeDeactiveCallback += RemovePositionMarker;
		}

		public void Dispose() {
			BgManager.Instance.changeActiveCallback -= AddPositionMarker;
			BgManager.Instance.changeDeactiveCallback -= RemovePositionMarker;
		}

		/// <summary>
		/// Walks children recursively. A name that is already registered is skipped along with its
		/// whole subtree, so the first occurrence of a name wins. PathRoot children and their
		/// subtrees are never registered.
		/// </summary>
		private void _add( GameObject obj ) {
			bool findMark = false;

			for( int i = 0 ; i < obj.transform.childCount ; i++ ) {
				var child = obj.transform.GetChild( i );
				var childObj = child.gameObject;

				SRT srt = new SRT();
				srt.position = child.position;
				srt.rot = child.rotation;
				// Position and rotation are world values, but scale is the local scale.
				srt.scale = child.localScale;

				string name = childObj.name;

				if( !_positionMarker.ContainsKey( name ) ) {
					if( name == "PathRoot" ) {
						continue;
					}
					_positionMarker.Add( name , srt );

					BoxCollider boxCollider = childObj.GetComponent<BoxCollider>();
					if( boxCollider != null ) {
						var triggerBoxSRT = new TriggerBoxSRT();
						triggerBoxSRT.position = srt.position;
						triggerBoxSRT.rot = srt.rot;
						triggerBoxSRT.scale = srt.scale;
						triggerBoxSRT.collider = boxCollider;
						_triggerBox.Add( name , triggerBoxSRT );
					}
					// The reset is armed only when the marker just added is MoveStart or MoveEnd
					// and both are now found through Api.FindPositionMarker.
					if( name == "MoveStart" || name == "MoveEnd" ) {
						if( Api.FindPositionMarker( "MoveStart" ) != null && Api.FindPositionMarker( "MoveEnd" ) != null ) {
							findMark = true;
						}
					}
					if( child.childCount > 0 ) {
						_add( childObj );
					}
				}
			}

			// In a foothold field, the foothold reset runs unless the step is still Entry with no
			// zone action sequence. Otherwise the local player's first actor is reset.
			if( findMark ) {
				if( Api.IsFieldFootHold() ) {
					if( Script.Resident.footHoldStep != Script.Resident.FootHoldStep.Entry || Zone.Api.IsExistZoneActionSequence() ) {
						Script.Resident.ResetPositionFootHold( Api.IsCoop() , true , true , false );
					}
				} else {
					var mainActor = App.Api.FindAppActor( Db.Api.GetPlayerName() );
					if( mainActor != null ) {
						FieldPlayerActor fieldPlayerActor = ( mainActor.actors[ 0 ] as FieldPlayerActor );

						fieldPlayerActor.ResetPosition();
					}
				}
			}
		}

		public void AddPositionMarker( GameObject obj ) {
			if( obj.name[ 1 ] == c_PositionMarkerChar ) {
				_add( obj );
			}
		}

		/// <summary>
		/// Mirrors _add: only registered names are removed, and only their subtrees are descended.
		/// </summary>
		private void _remove( GameObject obj ) {
			for( int i = 0 ; i < obj.transform.childCount ; i++ ) {
				var child = obj.transform.GetChild( i );
				var childObj = child.gameObject;

				string name = childObj.name;

				if( name == "PathRoot" ) {
					continue;
				}
				if( _positionMarker.ContainsKey( name ) ) {
					_positionMarker.Remove( name );

					BoxCollider boxCollider = childObj.GetComponent<BoxCollider>();
					if( boxCollider != null ) {
						_triggerBox.Remove( name );
					}

					if( child.childCount > 0 ) {
						_remove( childObj );
					}
				}
			}
		}

		public void RemovePositionMarker( GameObject obj ) {
			if( obj.name[ 1 ] == c_PositionMarkerChar ) {
				_remove( obj );
			}
		}

		public SRT FindPositionMarker( string name ) {
			SRT srt;
			if( _positionMarker.TryGetValue( name , out srt ) ) {
				return srt;
			}
			return null;
		}

		public TriggerBoxSRT FindTriggerBox( string name ) {
			TriggerBoxSRT srt;
			if( _triggerBox.TryGetValue( name , out srt ) ) {
				return srt;
			}
			return null;
		}

		public void DrawGui( Debug.SpreadsheetGuiLayout guiLayout , float scale ) {
			float div = 10f;
			guiLayout.area = new Rect( div , 100f , Screen.width - div * 2f , Screen.height - 200f );

			// Copies the keys into an array in dictionary enumeration order for the debug
			// spreadsheet layout.
			string[] a = new string[_positionMarker.Count];
			var enu = _positionMarker.GetEnumerator();
			int counter = 0;
			while( enu.MoveNext() ) {
				a[ counter ] = enu.Current.Key;
				counter++;
			}

			guiLayout.DrawGUI( a );
		}

		public void DrawGuiTriggerBox( Debug.SpreadsheetGuiLayout guiLayout , float scale ) {
			float div = 10f;
			guiLayout.area = new Rect( div , 100f , Screen.width - div * 2f , Screen.height - 200f );

			string[] a = new string[_triggerBox.Count];
			var enu = _triggerBox.GetEnumerator();
			int counter = 0;
			while( enu.MoveNext() ) {
				a[ counter ] = enu.Current.Key;
				counter++;
			}

			guiLayout.DrawGUI( a );
		}
	}
}
