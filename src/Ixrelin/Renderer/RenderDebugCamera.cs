/*
 * Moves a camera from mouse, keyboard and touch input as a free-look debug view. Each call to
 * UpdateCamera reads the current input and picks handlers by the exact set of mouse buttons and
 * modifier keys held, or by touch count and gesture, to orbit, dolly, pan or refocus. The handlers
 * share targetDistance, the distance ahead of the camera to the orbit point, which also scales
 * move speeds. They also share reachPosition, the position the camera eases toward. Rotation is
 * applied at once, but position is eased: each handler snaps to the pending destination, applies
 * its step and stores the result, and the last statement moves the camera halfway there. The
 * easing runs once per call, so its speed depends on how often the caller invokes UpdateCamera.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	public class RenderDebugCamera : MonoBehaviour
	{
		/// <summary>
		/// All-NaN sentinel meaning "no position". Tests of the form v == v detect it: Unity's
		/// Vector3 equality compares the squared length of the difference with a tiny epsilon, and
		/// any NaN makes that comparison false.
		/// </summary>
		public static Vector3  s_invalidPosition = new Vector3( float.NaN , float.NaN , float.NaN );

		private bool                   cameraInitialized = false;
		/// <summary>
		/// Distance along the camera's forward axis to the point orbits turn around. It also scales
		/// dolly, pinch and pan speeds through Mathf.Max(1, |targetDistance|), so below 1 those
		/// speeds stop shrinking.
		/// </summary>
		private float                  targetDistance    = 0f;
		/// <summary>
		/// targetEntry records that the middle button was down on an earlier call, and targetMoved
		/// that the mouse moved while it stayed down; together they tell a middle click (refocus)
		/// from a middle drag (pan).
		/// </summary>
		private bool                   targetEntry       = false;
		private bool                   targetMoved       = false;
		/// <summary>
		/// Destination of the eased position. It stays the NaN sentinel until a handler first
		/// writes it, and until then the final easing leaves the camera alone.
		/// </summary>
		private Vector3                reachPosition     = s_invalidPosition;

		public RenderDebugCamera()
		{

		}

		/// <summary>
		/// Power-of-two flags combined with | and tested with &amp;; IsMouseSense compares each
		/// flag with physical buttons 0, 1 and 2.
		/// </summary>
		public enum MouseButton
		{
			None   = 0,
			Left   = 1,
			Right  = 2,
			Middle = 4,
		};

		/// <summary>
		/// Modifier flags; in IsKeySense each flag covers both the left and the right key of its
		/// pair.
		/// </summary>
		public enum CompanionKey
		{
			None    = 0,
			Alt     = 1,
			Control = 2,
			Shift   = 4,
		};

		/// <summary>
		/// True when neither coordinate is NaN and the point lies in the closed unit square, e.g.
		/// (0.5, 1.0) passes and (1.01, 0.3) fails. Callers pass GetPresentationPosition results
		/// that then feed ViewportPointToRay.
		/// </summary>
		private bool IsMouseInner( Vector2 position )
		{
			return 
				( !float.IsNaN(position.x ) && !float.IsNaN(position.y ) ) &&
				( ( position.x >= 0f ) && ( position.y >= 0f ) && ( position.x <= 1f ) && ( position.y <= 1f ) );
		}

		/// <summary>
		/// Exact match: each requested button must be held and each other one released, so None
		/// means no button at all and Left fails if Right is also held.
		/// </summary>
		private bool IsMouseSense( MouseButton mouseButton )
		{
			return 
				( ( ( ( mouseButton & MouseButton.Left   ) != 0 ) == ( Input.GetMouseButton(0) ) ) &&
				  ( ( ( mouseButton & MouseButton.Right  ) != 0 ) == ( Input.GetMouseButton(1) ) ) &&
		  		  ( ( ( mouseButton & MouseButton.Middle ) != 0 ) == ( Input.GetMouseButton(2) ) ) );
		}

		/// <summary>
		/// For each modifier, passes if either the left or the right key equals the requested
		/// state. A requested key passes when either side is down; an unrequested key passes while
		/// at least one side is up, so holding one Alt still satisfies a request without Alt, but
		/// holding both does not.
		/// </summary>
		private bool IsKeySense( CompanionKey companionKey )
		{
			return
				( ( ( ( companionKey & CompanionKey.Alt     ) != 0 ) == Input.GetKey( KeyCode.LeftAlt     ) ) || ( ( ( companionKey & CompanionKey.Alt     ) != 0 ) == Input.GetKey( KeyCode.RightAlt     ) ) ) &&
				( ( ( ( companionKey & CompanionKey.Control ) != 0 ) == Input.GetKey( KeyCode.LeftControl ) ) || ( ( ( companionKey & CompanionKey.Control ) != 0 ) == Input.GetKey( KeyCode.RightControl ) ) ) &&
		  		( ( ( ( companionKey & CompanionKey.Shift   ) != 0 ) == Input.GetKey( KeyCode.LeftShift   ) ) || ( ( ( companionKey & CompanionKey.Shift   ) != 0 ) == Input.GetKey( KeyCode.RightShift   ) ) );
		}

		/// <summary>
		/// Applies one control step to cameraGameObject, which must carry a Camera component; the
		/// mouse handlers run first, then the touch handlers, then the easing.
		/// </summary>
		public void UpdateCamera( GameObject cameraGameObject )
		{
			RenderDebug         renderDebug              = RenderDebug.GetInstance();

			// While the lock is on, the method does nothing: no input is read and reachPosition
			// and targetDistance keep their values for when the lock is lifted.
			if( renderDebug.IsDebugCameraLockEnabled() == false )
			{
				Camera          camera                   = cameraGameObject.GetComponent<Camera>();

				// Runs on the first unlocked call only; a targetDistance of 1 puts the first orbit
				// pivot one unit ahead.
				if( cameraInitialized == false )
				{
					targetDistance = 1f;
					targetMoved    = false;
					targetEntry    = false;
					reachPosition  = s_invalidPosition;
					cameraInitialized = true;
				}

				if( cameraInitialized == true )
				{
					CameraManager     cameraManager   = CameraManager.GetInstance();
					Vector2           mousePosition   = cameraManager.GetPresentationPosition( Input.mousePosition );
					float             mouseAxisX      = Input.GetAxis("Mouse X");
					float             mouseAxisY      = Input.GetAxis("Mouse Y");
					float             mouseAxisZ      = Input.GetAxis("Mouse ScrollWheel");
					// Forward vector taken before any handler rotates the camera in this call; the
					// middle-click refocus places the destination along it.
					Vector3           cameraDirection = camera.transform.rotation * Vector3.forward;

					if( IsMouseSense( MouseButton.None ) )
					{
						if( IsKeySense( CompanionKey.Alt ) )
						{
							// Alt with scroll moves along the ray through the mouse point without
							// changing targetDistance; the step is scroll × max(1,
							// |targetDistance|) × 5, so scroll 0.1 at targetDistance 4 moves 2
							// units.
							if( IsMouseInner(mousePosition) && mouseAxisZ != 0 )
							{
								// Snap to the pending destination first, so this step adds to
								// where the camera is heading rather than to a half-eased
								// position; every handler below opens the same way.
								cameraGameObject.transform.position  = reachPosition == reachPosition        ? reachPosition : cameraGameObject.transform.position;
								cameraGameObject.transform.position += camera.ViewportPointToRay(mousePosition).direction * (mouseAxisZ * Mathf.Max(1,Mathf.Abs(targetDistance)) * 5f);
								reachPosition                        = cameraGameObject.transform.position;
							}
						}
						else
						if( IsMouseInner(mousePosition) && mouseAxisZ != 0 )
						{
							cameraGameObject.transform.position        = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							// Plain scroll dollies along local z, e.g. 0.1 × 10 × 5 = 5 units at
							// targetDistance 10; subtracting the step (10 becomes 5) keeps the
							// orbit point fixed in the world.
							float distance                             = mouseAxisZ * Mathf.Max(1,Mathf.Abs(targetDistance)) * 5f;
							cameraGameObject.transform.Translate( 0f , 0f , distance );
							targetDistance                            -= distance;
							reachPosition                              = cameraGameObject.transform.position;
						}
					}

					// Left with Alt orbits: move forward to the pivot, yaw about world up by 4
					// degrees per unit of horizontal motion, pitch about the local x axis by −4
					// per vertical unit, then back out. The pivot stays put, and yawing in world
					// space keeps the horizon level.
					if( ( IsMouseSense( MouseButton.Left ) ) && ( IsKeySense( CompanionKey.Alt ) ) )
					{
						if( mouseAxisX != 0 || mouseAxisY != 0 )
						{
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							Vector3 position                    = cameraGameObject.transform.position;
							cameraGameObject.transform.Translate( 0f , 0f , targetDistance );
							cameraGameObject.transform.Rotate( Vector3.up , mouseAxisX * 4 , Space.World );
							cameraGameObject.transform.Rotate(-mouseAxisY * 4 , 0f , 0f);
							cameraGameObject.transform.Translate( 0f , 0f , -targetDistance );
							reachPosition                       = cameraGameObject.transform.position;
						}
					}

					if( IsMouseSense( MouseButton.Right ) )
					{
						if( IsKeySense( CompanionKey.Alt ) )
						{
							if( mouseAxisX != 0 || mouseAxisY != 0 )
							{
								cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
								// Right with Alt dollies by dragging: horizontal and vertical
								// motion both translate along local z at 0.05 × max(1,
								// |targetDistance|) per axis unit, and targetDistance shrinks by
								// the total.
								float distanceX                     = mouseAxisX*0.1f * 0.5f * Mathf.Max(1,Mathf.Abs(targetDistance));
								float distanceY                     = -mouseAxisY*0.1f * 0.5f * Mathf.Max(1,Mathf.Abs(targetDistance));
								cameraGameObject.transform.Translate( 0f, 0f , distanceX );
								cameraGameObject.transform.Translate( 0f, 0f , distanceY );
								targetDistance                     -= distanceX + distanceY;
								reachPosition                       = cameraGameObject.transform.position;
							}
						}
						else
						if( mouseAxisX != 0 || mouseAxisY != 0 )
						{
							// Right alone turns the camera in place at the same 4-degree rates as
							// the orbit, without the move to the pivot.
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							Vector3 position                    = cameraGameObject.transform.position;
							cameraGameObject.transform.Rotate( Vector3.up , mouseAxisX * 4 , Space.World );
							cameraGameObject.transform.Rotate(-mouseAxisY * 4 , 0f , 0f);
							reachPosition                       = cameraGameObject.transform.position;
						}
					}

					if( IsMouseSense( MouseButton.Middle ) )
					{
						if( IsKeySense( CompanionKey.Shift ) )
						{
							if( mouseAxisX != 0 || mouseAxisY != 0 )
							{
								cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
								Vector3 position                    = cameraGameObject.transform.position;
								// The pan step is the delta over screen size, doubled, times
								// |targetDistance| × (near + far) / (near × far), negated. For
								// example, x 5 on a 1000-pixel width gives 0.01; at targetDistance
								// 10, near 0.3 and far 1000 the factor is about 3.334, so the
								// camera shifts about 0.33 units along −x. Shift multiplies this
								// by 4.
								Vector3 distance                    = new Vector3( mouseAxisX / Screen.width , mouseAxisY / Screen.height , 0f ) * 2f;
								cameraGameObject.transform.Translate( -4.0f * distance * Mathf.Abs(targetDistance) *
								                                       ( camera.nearClipPlane + camera.farClipPlane ) /
						                            				   ( camera.nearClipPlane * camera.farClipPlane ) );
								reachPosition                       = cameraGameObject.transform.position;
							}
						}
						else
						if( mouseAxisX != 0 || mouseAxisY != 0 )
						{
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							Vector3 position                    = cameraGameObject.transform.position;
							Vector3 distance                    = new Vector3( mouseAxisX / Screen.width , mouseAxisY / Screen.height , 0f ) * 2f;
							cameraGameObject.transform.Translate( -distance * Mathf.Abs(targetDistance) * 
							                                       ( camera.nearClipPlane + camera.farClipPlane ) /
						                            			   ( camera.nearClipPlane * camera.farClipPlane ) );
							reachPosition                       = cameraGameObject.transform.position;
						}
					}

					if( IsMouseSense( MouseButton.Middle ) )
					{
						// The first held call only sets targetEntry, so motion on the press call
						// itself is ignored; any later motion marks the press as a drag.
						targetMoved  = targetEntry ? ( targetMoved || mouseAxisX != 0 || mouseAxisY != 0 ) : false;
						targetEntry  = true;
					}
					else
					{
						// Stays the NaN sentinel unless a release without motion, inside the view,
						// finds a target.
						Vector3          target           = s_invalidPosition;

						if( targetEntry == true && targetMoved == false && IsMouseInner(mousePosition) )
						{
							 cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							// Control picks the scene pivot from RenderUtility. Otherwise an
							// unlimited raycast finds the point under the mouse, and a miss leaves
							// no target.
							if( IsKeySense( CompanionKey.Control ) )
							{
								target   = RenderUtility.GetInstance().GetScenePivot();
							}
							else
							{
								Ray        ray;
								ray       =  camera.ViewportPointToRay( mousePosition );
								RaycastHit hit;
								bool       result;
								result    =  Physics.Raycast( ray , out hit , Mathf.Infinity );
								if( result == true )
								{
									target  = hit.point;
								}
							}
						}

						// False for the NaN sentinel, so this runs only when a target was found.
						// Orientation is kept and the destination moves so the target lies
						// straight ahead at its current distance: with the target 12 units away,
						// reachPosition becomes target − forward × 12.
						if( target == target )
						{
							targetDistance  = Vector3.Distance( cameraGameObject.transform.position , target );
							reachPosition   = target - cameraDirection * targetDistance;
						}

						// Cleared on every call without the middle button, so the next press
						// starts a fresh click.
						targetMoved = false;
						targetEntry = false;
					}

					Vector2           touchPosition    = new Vector2( 0f , 0f );
					float             touchDeltaX      =   0;
					float             touchDeltaY      =   0;
					float             touchDeltaZ      =   0;
					bool              touched          = false;
					bool              pinched          = false;
					bool              wheeled          = false;
					bool              swiped           = false;
					Vector3           targetDirection  = camera.transform.rotation * Vector3.forward;

					if( Input.touchCount == 1 )
					{
						Vector2 position  = Input.GetTouch(0).position;
						Vector2 delta     = Input.GetTouch(0).deltaPosition;
						Vector2 last      = position - delta;
						TouchPhase phase  = Input.GetTouch(0).phase;
						int tapCount      = Input.GetTouch(0).tapCount;
						// One finger: a moving touch orbits; otherwise a tap count of 2 triggers
						// the double-tap focus.
						if( phase == TouchPhase.Moved )
						{
							touchPosition = cameraManager.GetPresentationPosition(position);
							touchDeltaX   = delta.x;
							touchDeltaY   = delta.y;
							touchDeltaZ   = 0f;
							touched       = true;
						}
						else
						if( tapCount == 2 )
						{
							touchPosition = cameraManager.GetPresentationPosition(position);
							touchDeltaX   = 0;
							touchDeltaY   = 0;
							touchDeltaZ   = 0f;
							swiped        = true;
						}
					}

					if( Input.touchCount == 2 )
					{
						Vector2 position0 = Input.GetTouch(0).position;
						Vector2 position1 = Input.GetTouch(1).position;
						Vector2 delta0    = Input.GetTouch(0).deltaPosition;
						Vector2 delta1    = Input.GetTouch(1).deltaPosition;
						Vector2 last0     = position0 - delta0;
						Vector2 last1     = position1 - delta1;
						TouchPhase phase0 = Input.GetTouch(0).phase;
						TouchPhase phase1 = Input.GetTouch(1).phase;
						if( phase0 == TouchPhase.Moved && phase1 == TouchPhase.Moved )
						{
							Vector2 offset     =             position0 -              position1 ;
							Vector2 offsetLast =                 last0 -                  last1 ;
							float   distance   =               offset.magnitude ;
							float   distanceLast =           offsetLast.magnitude ;
							Vector2 center     =    ( position0 + position1 ) / 2f ;
							Vector2 centerLast =        ( last0 + last1 ) / 2f ;
							Vector2 direction  = (          position0 - last0      ).normalized ;
							Vector2 directionF = (         position1 - last1       ).normalized ;
							float   directionD = Vector2.Dot( direction, directionF );
							Vector2 delta      = center - centerLast;
							Vector2 position   = cameraManager.GetPresentationPosition(center);
							// The dot product of the two unit move directions classifies the
							// gesture. At or below cos 120° = −0.5 the fingers oppose, and the
							// change in their separation becomes a pinch. At or above cos 60° =
							// 0.5 they move together, and the midpoint's motion pans. Values in
							// between do nothing.
							if( directionD <= Mathf.Cos(Mathf.PI*2f/3f) )
							{
								touchPosition = position;
								touchDeltaX   = 0;
								touchDeltaY   = 0;
								touchDeltaZ   = distance - distanceLast;
								pinched       = true;
							}
							else
							if( directionD >= Mathf.Cos(Mathf.PI*2f/6f) )
							{
								touchPosition = position;
								touchDeltaX   = delta.x;
								touchDeltaY   = delta.y;
								touchDeltaZ   = 0f;
								wheeled       = true;
							}
						}
					}

					if( Input.touchCount != 0 )
					{
						if( pinched == true && IsMouseInner(touchPosition) )
						{
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							// Pinch dollies by separation change × max(1, |targetDistance|) ×
							// 0.125: a 4-pixel spread at targetDistance 10 moves 5 units forward
							// and leaves targetDistance at 5.
							float    distanceZ                  = touchDeltaZ * Mathf.Max(1,Mathf.Abs(targetDistance)) * 4f / 32f;
							cameraGameObject.transform.Translate( 0f , 0f , distanceZ );
							targetDistance                     -= distanceZ;
							reachPosition                       = cameraGameObject.transform.position;
						}
						// A one-finger drag orbits like Left with Alt, at a quarter degree per
						// pixel.
						if( touched == true )
						{
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							cameraGameObject.transform.Translate( 0f , 0f , targetDistance );
							cameraGameObject.transform.Rotate( Vector3.up , touchDeltaX / 4 , Space.World );
							cameraGameObject.transform.Rotate(-touchDeltaY / 4 , 0f , 0f);
							cameraGameObject.transform.Translate( 0f , 0f , -targetDistance );
							reachPosition    = cameraGameObject.transform.position;
						}
						// A two-finger drag pans along local x and y at 1/32 unit per pixel,
						// opposite to the finger motion.
						if( wheeled == true )
						{
							cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
							Vector3 position = cameraGameObject.transform.position;
							cameraGameObject.transform.Translate( -touchDeltaX / 32f , 0f , 0f );
							cameraGameObject.transform.Translate( 0f, -touchDeltaY / 32f , 0f );
							reachPosition    = cameraGameObject.transform.position;
						}
						// A double tap refocuses like the middle click but sets the position
						// directly; reachPosition gets the same value, so the final easing leaves
						// it unchanged.
						if( swiped == true )
						{
							bool hitResult     = false;
							Vector3 hitPosition = Vector3.zero;
							if( IsMouseInner(touchPosition) )
							{
								cameraGameObject.transform.position = reachPosition == reachPosition ? reachPosition : cameraGameObject.transform.position;
								Ray ray        = camera.ViewportPointToRay( touchPosition );
								RaycastHit hit;
								bool       result;
								result      =  Physics.Raycast( ray , out hit , Mathf.Infinity );
								if( result == true )
								{
									hitPosition = hit.point;
									hitResult   = true;
								}
							}
							if( hitResult == true )
							{
								targetDistance          = Vector3.Distance( cameraGameObject.transform.position , hitPosition );
								cameraGameObject.transform.position = hitPosition - targetDirection * targetDistance;
								reachPosition           = cameraGameObject.transform.position;
							}
						}
					}

					// Halves the remaining gap to reachPosition on each call: a gap of 8 units
					// becomes 4, 2, then 1.
					cameraGameObject.transform.position     = reachPosition == reachPosition ? cameraGameObject.transform.position * 0.5f + reachPosition * 0.5f: cameraGameObject.transform.position;
				}
			}
		}
	}
}
