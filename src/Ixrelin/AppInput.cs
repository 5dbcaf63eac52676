/*
 * Turns Unity mouse and touch state into per-frame button masks, a copied touch list and one
 * tracked Finger with pixel-to-centimetre scaling and release inertia. Update must run once per
 * frame before any query. It clears the down, up and stay masks and fills them from mouse button 0
 * and from one emulated touch followed by finger id. In the editor it also copies the mouse into
 * the touch bits. It then feeds Finger from touches or a held mouse and ends with Finger.Update,
 * and the query methods read only what that last Update stored.
 */
using UnityEngine;
namespace Ixrelin
{
	namespace App
	{

		public class AppInput
		{
			/// <summary>
			/// Also the length of the touches array; touches past this count in a frame are
			/// dropped.
			/// </summary>
			private const int	c_touchMax = 10;	   //１フレームで取得するタップの最大値.

			public AppInput()
			{
				// Finger.Init reads Screen.dpi here, so the centimetre scale is fixed when
				// AppInput is constructed.
				_finger.Init();
			}
			
			//フレーム毎の入力状態.
			private uint		downMask;
			private uint		upMask;
			private uint		stayMask;
			private Vector2     touchEmulatePosition;
			private float[]		rightAxis = new float[2];

			private int			touchCount;                                 //１フレームでのタップした数.
			/// <summary>
			/// -1 means no touch is being emulated; any other value is the Unity fingerId followed
			/// as the emulated left touch.
			/// </summary>
			private int			touchEmulateFingerId = -1;                  //Editorでmouseで座標感知できるようにする.

			/// <summary>
			/// Holds one pointer's raw pixel position and delta for the current frame, plus
			/// inertial copies that keep drifting after release; the getters without Raw return
			/// centimetres.
			/// </summary>
			public class Finger
			{

				private const int	c_PositionStackSize	   = 32;
				/// <summary>
				/// Stored in the finger id while nothing is touching; IsTouch compares against it.
				/// </summary>
				private const int	c_InvalideFingerId	   = 65535;

				private Vector2		_delta;
				private Vector2		_position;
				private Vector2		_inertialDelta;
				private Vector2		_inertialPosition;

				private Vector2 _dotsPerCentimeterReciprocal = new Vector2(0.0f,0.0f);
				/// <summary>
				/// The inertial delta is multiplied by this on each untouched frame: (10,0) becomes
				/// (8.5,0), then (7.225,0).
				/// </summary>
				private Vector2 _inertialDecayRatio = new Vector2(0.85f, 0.85f);
				private bool _touch;
				private int _fingerId;

				public Finger()
				{
				}

				public void Init()
				{
					// A dpi of 0 falls back to 200. At 200 dpi there are about 78.74 dots per
					// centimetre, so the scale is about 0.0127 and a 200-pixel move reads as 2.54
					// cm.
					var dpi = Screen.dpi == 0 ? 200 : Screen.dpi;
					var dotPerCentimeter = dpi / 2.54f;
					var dotPerReciprocal = 1f / dotPerCentimeter;
					_dotsPerCentimeterReciprocal = new Vector2(dotPerReciprocal, dotPerReciprocal);
					_touch = false;
				}

				public Vector2 Position
				{
					get { return Vector2.Scale(_position, _dotsPerCentimeterReciprocal); }
				}

				public Vector2 RawPosition
				{
					get
					{
						return _position;
					}
				}

				public void SetRawPosition(Vector2 position)
				{
					_position = position;
					// Marks the finger as touched for this frame; Finger.Update clears the flag,
					// so a Set method must be called again on every frame the pointer is down.
					_touch = true;
				}

				public Vector2 Delta
				{
					get
					{
						return Vector2.Scale(_delta, _dotsPerCentimeterReciprocal);
					}
				}

				public Vector2 RawDelta
				{
					get
					{
						return _delta;
					}
				}

				public void SetRawDelta(Vector2 delta)
				{
					_delta = delta;
					_touch = true;
				}

				public bool IsTouch()
				{
					return (_fingerId != c_InvalideFingerId) ? true : false;
				}

				public Vector2 PositionInertial
				{
					get{ return Vector2.Scale(_inertialPosition, _dotsPerCentimeterReciprocal);}
				}

				public Vector2 DeltaInertial
				{
					get{ return Vector2.Scale(_inertialDelta, _dotsPerCentimeterReciprocal); }
				}

				public bool IsTouchInertial()
				{
					// Stays true after release while the inertial delta is longer than 0.001
					// pixels; a release delta of 10 shrinks by 0.85 per Update and falls below
					// that after 57 frames.
					return IsTouch() || Vector2.Distance(_inertialDelta, Vector2.zero) > 0.001f;
				}

				/// <summary>
				/// Call once per frame after any Set calls. A touched frame copies the live values
				/// into the inertial pair; an untouched frame zeroes the live values, invalidates
				/// the finger id and moves the inertial position by the decaying delta.
				/// </summary>
				public void Update()
				{
					if (_touch)
					{
						_inertialPosition = _position;
						_inertialDelta = _delta;
					}
					else
					{
						_position = Vector2.zero;
						_delta = Vector2.zero;
						_fingerId = c_InvalideFingerId;
						_inertialPosition += _inertialDelta;
						_inertialDelta.Scale(_inertialDecayRatio);
					}
					_touch = false;
				}

				public void Reset()
				{
					_fingerId = c_InvalideFingerId;
				}

				public int FingerId
				{
					get { return _fingerId; }
					set { _fingerId = value; }
				}
			}

			/// <summary>
			/// Copy of the UnityEngine.Touch fields, filled by Update.
			/// </summary>
			public struct Touch
			{
				public Vector2 deltaPosition;
				public float deltaTime;
				public int fingerId;
				public TouchPhase phase;
				public Vector2 position;
				public Vector2 rawPosition;
				public int tapCount;
			}
			/// <summary>
			/// Entries at index touchCount and above still hold data from earlier frames, so read
			/// only indices below GetTouchCount().
			/// </summary>
			private Touch[]		touches = new Touch[10];

			
			private Finger _finger = new Finger();
			private Vector2		_mousePosition;		// マウスの位置
			private Vector2		_mousePositionOld;	// マウスの位置
			private Vector2		_mouseDelta;			// マウスの移動量

			/// <summary>
			/// Previous touch position, used to derive each frame's touch delta.
			/// </summary>
			private Vector2		_touchPositionOld;
			private Vector2		_touchDelta;
			
			public Finger GetFinger()
			{
				return _finger;
			}
			public void Update()
			{
				// フレーム状態をリセットする.
				downMask = 0;
				upMask = 0;
				stayMask = 0;
				rightAxis[0] = 0;
				rightAxis[1] = 0;
				{
					if (Input.GetMouseButtonDown(0))
					{
						downMask |= 1<<(int)InputType.InputType_MouseLeft;
					}
					if (Input.GetMouseButtonUp(0))
					{
						upMask |= 1 << (int)InputType.InputType_MouseLeft;
					}
					if (Input.GetMouseButton(0))
					{
						stayMask |= 1 << (int)InputType.InputType_MouseLeft;
					}
				}
				// タッチ情報の保存.
				for (int i = 0; i < Input.touchCount && i < c_touchMax; i++)
				{
					var touch = Input.touches[i];
					touches[i].deltaPosition = touch.deltaPosition;
					touches[i].deltaTime	 = touch.deltaTime;
					touches[i].fingerId		 = touch.fingerId;
					touches[i].phase		 = touch.phase;
					touches[i].position		 = touch.position;
					touches[i].rawPosition	 = touch.rawPosition;
					touches[i].tapCount		 = touch.tapCount;
				}
				// 多めに取るときがたまにある.
				touchCount = Input.touchCount > c_touchMax ? c_touchMax : Input.touchCount;
				// A touch already being emulated is followed by id; it ends when that id is
				// missing this frame or its phase is Ended, which sets the up bit instead of stay.
				if(touchEmulateFingerId >= 0)
				{
					// 同じタッチを探して位置を更新.
					var stay = false;
					for (var i = 0; i < touchCount; ++i)
					{
						var touch = touches[i];
						if (touch.fingerId == touchEmulateFingerId)
						{
							touchEmulatePosition = touch.position;
							if (touch.phase != TouchPhase.Ended)
							{
								stay = true;
							}
							break;
						}
					}
					if( stay == false )
					{
						touchEmulateFingerId = -1;
						upMask |= (1 << (int)InputType.InputType_TouchLeft);
					} else
					{
						stayMask |= (1 << (int)InputType.InputType_TouchLeft);
					}
				}
				// 指が画面につけた最初の瞬間.
				else if (touchCount > 0)
				{
					// The first listed touch becomes the emulated one; only the down bit is set on
					// this frame, and stay starts on the next.
					touchEmulateFingerId = touches[0].fingerId;
					touchEmulatePosition = touches[0].position;
					downMask |= (1 << (int)InputType.InputType_TouchLeft);
				}

				// In the editor the left mouse button drives the same touch bits, and its position
				// replaces the emulated touch position while pressed.
				if (Application.isEditor)
				{
					if( IsButtionDown(InputType.InputType_MouseLeft) )
					{
						downMask |= (1 << (int)InputType.InputType_TouchLeft);
						touchEmulatePosition = Input.mousePosition;
					}
					if( IsButtionStay(InputType.InputType_MouseLeft) )
					{
						stayMask |= (1 << (int)InputType.InputType_TouchLeft);
						touchEmulatePosition = Input.mousePosition;
					}
					if (IsButtionUp(InputType.InputType_MouseLeft))
					{
						upMask |= (1 << (int)InputType.InputType_TouchLeft);
					}
				}
				// A new finger id is taken only when Finger reports no touch, and the old position
				// is seeded then so that the first delta is zero.
				if (Api.GetTouchCount() > 0)
				{
					if (!_finger.IsTouch())
					{
						//Touch開始.
						_finger.FingerId = Api.GetTouch(0).fingerId;
						_touchPositionOld = Api.GetTouch(0).position;
					}

					for (int i = 0; i < Api.GetTouchCount(); i++)
					{
						//Touch情報取得.
						Touch touch = Api.GetTouch(i);

						if (_finger.FingerId == touch.fingerId)
						{
							// Example: Began at (100,50) gives delta (0,0); Moved to (110,50) on
							// the next frame gives (10,0). Stationary frames set nothing, so
							// Finger.Update treats that frame as a release unless the mouse branch
							// below sets it.
							if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
							{
								// ドラッグ開始.
								_touchDelta = touch.position - _touchPositionOld;
								_touchPositionOld = touch.position;
								_finger.SetRawDelta(_touchDelta);
								_finger.SetRawPosition(touch.position);
								break;
							}
						}
					}
				}
				// Seeding the old position on press makes the first held frame's delta zero.
				if (Api.IsButtionDown(InputType.InputType_MouseLeft))
				{
					_mousePosition = Input.mousePosition;
					_mousePositionOld = _mousePosition;
				}

				if (Api.IsButtionStay(InputType.InputType_MouseLeft))
				{
					_mousePosition = Input.mousePosition;
					_mouseDelta = _mousePosition - _mousePositionOld;
					_mousePositionOld = _mousePosition;

					//Touchじゃないとき.
					if(Api.GetTouchCount() <= 0 )
					{
						_finger.SetRawDelta(_mouseDelta);
						_finger.SetRawPosition(_mousePosition);
						// A mouse pointer gets the fixed id 100 so IsTouch reports true while the
						// button is held.
						_finger.FingerId = 100;
					}
				}

				if (Api.IsButtionUp(InputType.InputType_MouseLeft))
				{
					_mousePosition = Vector2.zero;
					_mousePositionOld = Vector2.zero;
				}

				// Runs last so it sees every Set call made above on this frame.
				_finger.Update();
			}

			/// <summary>
			/// Tests bit (int)type of the mask built by the last Update; IsButtionUp and
			/// IsButtionStay do the same with their own masks.
			/// </summary>
			public bool IsButtionDown(InputType type)
			{
				if((downMask & (1<<(int)type)) != 0)
				{
					return true;
				}
				return false;
			}

			public bool IsButtionUp(InputType type)
			{
				if ((upMask & (1 << (int)type)) != 0)
				{
					return true;
				}
				return false;
			}

			public bool IsButtionStay(InputType type)
			{
				if ((stayMask & (1 << (int)type)) != 0)
				{
					return true;
				}
				return false;
			}

			public Vector2 GetRightAxis()
			{
				return new Vector2(rightAxis[0], rightAxis[1]);
			}

			
			
			public Vector2 MousePosition
			{
				get { return _mousePosition; }
			}

			public Vector2 MouseDelta
			{
				get { return _mouseDelta; }
			}

			public Touch GetTouch(int index)
			{
				// Only the array length bounds the index; index 10 or more throws.
				return touches[index];
			}

			public int GetTouchCount()
			{
				return touchCount;
			}

			public Vector2 GetTouchEmulatePosition()
			{
				// Keeps the last tracked touch or editor mouse position; it is not cleared when
				// the touch ends.
				return touchEmulatePosition;
			}


        }
    }
}
