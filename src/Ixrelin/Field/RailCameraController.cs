/*
 * Drives a field camera named RailCamera along a rail of linked path nodes, each carrying a frame
 * value into a cut-scene camera parameter track. CreateRailCamera creates the camera and finds the
 * rail head by following prev links, and ReleaseRailCamera removes it. Each LateUpdateEnd projects
 * the player onto the rail segments next to the closest node and turns that point into a frame. It
 * then applies the track's camera at that frame and shifts the camera horizontally by the player's
 * offset from the projected point.
 */
using Ixrelin.Scheduler;
using Ixrelin.App;
using UnityEngine;

namespace Ixrelin.Field {
	public class RailCameraController {

		string m_CameraName = "RailCamera";
		RailCameraPathNode m_PathStart;

		string m_DatasetName = string.Empty;
		CutSceneCameraParameter m_CameraParameter;
		Vector3 m_playerPos = Vector3.zero;

		public RailCameraController() {

		}

		public string DatasetName {
			get {
				return m_DatasetName;
			}
		}

		public bool IsRailCameraExist {
			get {
				CameraObject camera = App.Api.GetCamera( m_CameraName );
				return camera == null ? false : true;
			}
		}

		/// <summary>
		/// The camera is created only when the set has a RailParam. RailPathNodes needs at least
		/// one node; any node works, since the loop walks prev links back to the head.
		/// </summary>
		public void CreateRailCamera( RailCameraDataSet cameraSet ) {
			m_DatasetName = cameraSet.name;

			m_CameraParameter = cameraSet.RailParam;
			if( m_CameraParameter != null ) {
				App.Api.CreateCamera( m_CameraName , App.CameraLayer.CameraLayer_FIELD );

				RailCameraPathNode go = cameraSet.RailPathNodes[ 0 ];
				while( go.prev != null ) {
					go = go.prev;
				}

				m_PathStart = go;
			}
		}

		/// <summary>
		/// Does nothing unless a camera was created with parameters, so a second call has no
		/// effect.
		/// </summary>
		public void ReleaseRailCamera() {
			if( m_CameraParameter != null ) {
				m_CameraParameter = null;
				m_PathStart = null;
				m_DatasetName = string.Empty;
				App.Api.RemoveCamera( m_CameraName );
			}
		}

		public void LateUpdateEnd() {
			#region check
			if( m_CameraParameter == null ) {
				return;
			}
			if( Api.GetPlayer() == null ) {
				return;
			}
			#endregion

			m_playerPos = Api.GetPlayer().transform.position;

			CameraObject camera = App.Api.GetCamera( m_CameraName );
			if( camera != null ) {
				//プレイヤーからレールまでの距離
				//プレイヤーと、一番近い点
				RailCameraPathNode go = m_PathStart;
				// Scans linearly from the head over next links; on a tie the earlier node is kept.
				RailCameraPathNode nearPathNode = null;
				float dist = float.MaxValue;
				while( go != null ) {
					float d = Vector3.Distance( Api.GetPlayer().transform.position , go.Position );

					if( d < dist ) {
						nearPathNode = go;
						dist = d;
					}
					go = go.next;
				}

				float frame = 0.0f;

				Vector3 de = Vector3.zero;
				float en = 0.0f;
				float ee = 0.0f;
				float nn = 0.0f;
				float nm = 0.0f;
				Vector3 em = Vector3.zero;
				Vector3 nm1 = Vector3.zero;

				bool boPrevCheck = false;
				Vector3 mpPosition = Vector3.zero;

				//一番近い点から前後の点とベクトル比べ
				if( nearPathNode.prev != null ) {
					Vector3 dv = nearPathNode.Position - nearPathNode.prev.Position;
					float dvl = dv.magnitude;
					Plane pl = new Plane( dv.normalized , m_playerPos );
					Ray ray = new Ray( nearPathNode.Position , -dv );
					float rc;
					if( pl.Raycast( ray , out rc )){
						if( rc <= dvl ) {
							boPrevCheck = true;
							em = dv;
							ee = rc;
							en = nearPathNode.prev.Flame + ( nearPathNode.Flame - nearPathNode.prev.Flame ) * ( 1.0f - rc / dvl );
							mpPosition = nearPathNode.Position - dv.normalized * rc;
						}
					}
				}

				// Runs the same test on the next segment, casting back from the next node; nm
				// becomes the distance from the nearest node toward next.
				if( nearPathNode.next != null ) {
					Vector3 v = nearPathNode.next.Position - nearPathNode.Position;
					float vv = v.magnitude;
					Plane pl1 = new Plane( v.normalized , m_playerPos );
					Ray ray13 = new Ray( nearPathNode.next.Position , -v );
					float rc1;
					if( pl1.Raycast( ray13 , out rc1 ) ) {
						if( rc1 <= vv ) {
							boPrevCheck = true;
							nm1 = v;
							nm = vv - rc1;
							nn = nearPathNode.Flame + ( nearPathNode.next.Flame - nearPathNode.Flame ) * ( 1.0f - rc1 / vv );
							mpPosition = nearPathNode.next.Position - v.normalized * rc1;
						}
					}
				}

				//存在するかしないか
				if( boPrevCheck ) {
					if( ee + nm > 0.0f ) {
						//	フレーム値計算
						frame = ee / ( ee + nm ) * en + nm / ( ee + nm ) * nn;
					}
					de = Vector3.Lerp( em , nm1 , nm / ( ee + nm ) );

					// When both segments hit, the player is projected again using a plane normal
					// to the blended direction de. The prev segment is tried first, then the next;
					// with no hit the weighted frame stands.
					if( ee > 0.0f && nm > 0.0f ) {
						Plane pl2 = new Plane( de.normalized , m_playerPos );
						Ray ray12 = new Ray( nearPathNode.Position , -em );
						Ray ray32 = new Ray( nearPathNode.next.Position , -nm1 );
						float rc2;
						bool boRayHit = false;
						if( pl2.Raycast( ray12 , out rc2 ) ) {
							if( rc2 <= em.magnitude ) {
								boRayHit = true;
								frame = nearPathNode.prev.Flame + ( nearPathNode.Flame - nearPathNode.prev.Flame ) * ( 1.0f - rc2 / em.magnitude );
								mpPosition = nearPathNode.Position - em.normalized * rc2;
							}
						}
						if( boRayHit == false ) {
							if( pl2.Raycast( ray32 , out rc2 ) ) {
								if( rc2 <= nm1.magnitude ) {
									boRayHit = true;
									frame = nearPathNode.Flame + ( nearPathNode.next.Flame - nearPathNode.Flame ) * ( 1.0f - rc2 / nm1.magnitude );
									mpPosition = nearPathNode.next.Position - nm1.normalized * rc2;
								}
							}
						}
					}

				} else {
					// The player lies beside neither segment, so the nearest node itself is used.
					frame = nearPathNode.Flame;
					mpPosition = nearPathNode.Position;
				}

				//フレーム値で座標を決定
				CameraParameter pos;
				pos = new CameraParameter();

				m_CameraParameter.GetCameraParamByFrame( frame , out pos );
				camera.SetCamera( pos.eye , pos.aim , pos.Roll , pos.up , pos.Near , pos.Far , pos.Fov , 1.0f );
				// Only the horizontal offset between the player and the rail point moves the
				// camera, so camera height stays as the track sets it.
				Vector3 plm = ( m_playerPos - mpPosition );
				plm.y = 0.0f;
				camera.position += plm;
			}
		}

		/// <summary>
		/// Returns the point on the line through p1 and p2 nearest to p, using t = (p − p1)·v /
		/// |v|². With isSegment, t outside 0 to 1 returns the end point. Example: p1 (0,0,0), p2
		/// (2,0,0) and p (1,5,0) give t 0.5 and the point (1,0,0).
		/// </summary>
		Vector3 nearestPointOnLine( Vector3 p1 , Vector3 p2 , Vector3 p , bool isSegment = true ) {
			Vector3 v = p2 - p1;
			if( v.sqrMagnitude == 0.0f )
				return p1; // p1 == p2の場合、p2は関係ないので   

			float t = ( v.x * ( p - p1 ).x + v.y * ( p - p1 ).y + v.z * ( p - p1 ).z ) / v.sqrMagnitude;
			if( isSegment ) { //垂線のデータが線分の範囲外なら、端点を算出して返す。
				if( t < 0.0f ) {
					return p1;
				} else if( t > 1 ) {
					return p2;
				}
			}

			Vector3 intersection = new Vector3(( 1 - t ) * p1.x + t * p2.x , ( 1 - t ) * p1.y + t * p2.y , ( 1 - t ) * p1.z + t * p2.z );
			return intersection;
		}
	}
}
