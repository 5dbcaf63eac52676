/*
 * Builds and manages the overlay objects of a guided UI walkthrough: message boxes, image message
 * boxes with answer buttons, finger cursors, highlight frames and title labels. Each one is
 * instantiated from a resident resource, parented under this component's object and kept in
 * m_ResObjList. Update runs their per-frame hook and destroys each one whose hide animation has
 * finished. A full-screen collider blocks or catches clicks, and SetClickObjList writes the
 * allowed click targets and the callback into static UICamera fields. Create must run first so the
 * screen collider exists; Destroy tears everything down and re-enables the scroll views that the
 * tab and card helpers locked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Ixrelin.Gui
{
//  UI Systemのための簡易クラスを集めたクラス。画面幅は1920x1080を基準としています。
	public class TutorialUtil : MonoBehaviour
	{
		public const float WINDOW_HEIGHT_SCALE_OFFSET = 1.5f;

		/// <summary>
		/// ステータス
		/// </summary>
		enum Status
		{
			Idle,		// アイドル
			Destroy,	// 破棄中
			End,		// 終了
		};
		/// <summary>
		/// Update does its work only in Idle. Destroy switches to Destroy, which stops the
		/// per-frame processing and makes any later Destroy call return at once.
		/// </summary>
		private Status	m_Status = Status.Idle;
		/// <summary>
		/// The full-screen click catcher built by _CreateScreenCollider; a non-null value means it
		/// already exists and will not be built again.
		/// </summary>
		public GameObject	m_ScreenObj;
		private BoxCollider	m_ScreenCol;
		/// <summary>
		/// Run once by __OnClickScreenCollider and then cleared, so each assignment fires at most
		/// one time.
		/// </summary>
		private EventDelegate m_ScreenClickEventDelegate;
		private UIButtonMessage m_ScreenMessage;
		/// <summary>
		/// Update decrements this when it destroys a HighLightFrame, and the highlight sound effect
		/// is stopped when it reaches exactly zero.
		/// </summary>
		private int m_iHighLightFrameCount;
		/// <summary>
		/// Max means no tab scroll view is locked. CreateTabItemClick stores the tab here so that
		/// Destroy can re-enable that tab's scroll view and scroll bar.
		/// </summary>
		private GuiMainMenu.TabKind m_OpenTabKind = GuiMainMenu.TabKind.Max;
		/// <summary>
		/// Every object made by the Create* methods is added here; Update and Destroy remove
		/// entries and UnInstantiate their GameObjects.
		/// </summary>
		private	List<TutorialObj>	m_ResObjList = new List<TutorialObj>();
		/// <summary>
		/// Atlas loaders keyed by resource id and filled by LoadResource. In each idle frame Update
		/// calls CreateInstance on the loaded ones; Destroy unloads them all and clears the
		/// dictionary.
		/// </summary>
		private	Dictionary<int, GuiAtlasData>	m_AtlasDict = new Dictionary<int, GuiAtlasData>();
		/// <summary>
		/// -1 means no highlight sound effect handle is held.
		/// </summary>
		private int m_iHighLightFrameSEHandle = -1;
		/// <summary>
		/// Wraps one instantiated overlay object. The constructor adds a GuiProduct to drive show
		/// and hide, and it caches all child widgets. Subclasses add layout helpers and override
		/// OnUpdate and OnHide.
		/// </summary>
		public	class	TutorialObj
		{
			public	GameObject	m_Obj;
			public	GuiProduct	m_Product;
			public	BoxCollider	m_Col;
			/// <summary>
			/// Passed to Util.GetInsideScreenPos whenever a MessageBox positions itself; it stays
			/// null unless a caller sets it.
			/// </summary>
			public	Vector2?	m_vOffset;
			protected	UIWidget[]	m_Widgets;
			/// <summary>
			/// While true, Update destroys the object as soon as IsHideLoop reports that it is
			/// hidden. ImageMessageBox clears it while it waits for an answer.
			/// </summary>
			public	bool	m_bHideDestroy = true;
			public	TutorialObj( GameObject go )
			{
				m_Obj = go;
				m_Product = go.AddComponent<GuiProduct>();
				m_Widgets = go.GetComponentsInChildren<UIWidget>();
			}
			public void Hide()
			{
				// The subclass hook runs before the product starts hiding, so overrides still see
				// the object as visible.
				OnHide();
				m_Product.Hide();
			}
			public bool IsShowLoop
			{
				get
				{
					return m_Product.IsShowLoop;
				}
			}
			public bool IsHideLoop
			{
				get
				{
					// A missing product counts as hidden, so Update removes such an object when
					// m_bHideDestroy is set.
					return m_Product!=null?m_Product.IsHideLoop:true;
				}
			}
			public virtual void OnHide()
			{
			}
			public virtual void OnUpdate()
			{
			}
		};
		/// <summary>
		/// A title label with a subtitle. Both strings are text ids that are resolved through
		/// Util.GetGuiText into child labels found by name.
		/// </summary>
		public	class	TitleMessage	: TutorialObj
		{
			private	UILabel	m_Label_Text0;
			private	UILabel	m_Label_Sub;
			public	TitleMessage( GameObject go ) : base(go)
			{
				m_Label_Text0 = Util.GetComponent<UILabel>( go, "Label_Text0" );
				m_Label_Sub = Util.GetComponent<UILabel>( go, "Label_Sub" );
			}
			public	void	SetText( string strTitle, string strSub )
			{
				Util.SetText( m_Label_Text0, Util.GetGuiText(strTitle) );
				Util.SetText( m_Label_Sub, Util.GetGuiText(strSub) );
			}
		}
		/// <summary>
		/// A titled window whose sliced sprite is sized from the description label plus fixed
		/// margins. Every positioning method ends in _SetInsideScreenPos, which keeps the window
		/// inside the screen using its current size.
		/// </summary>
		public class MessageBox : TutorialObj
		{
			protected const int MarginWindowWidth = 60;
			protected const int MarginWindowHeight = 50;

			protected UILabel m_Label_header;
			protected UILabel m_Label_Discription;
			protected UISprite m_Window;
			private Vector3 m_ColPos;

			public MessageBox( GameObject go ) : base(go)
			{
				m_Window = Util.GetComponent<UISprite>( go, "UISlicedSprite_window" );
				m_Label_header = Util.GetComponent<UILabel>( go, "Label_header" );
				m_Label_Discription = Util.GetComponent<UILabel>( go, "Label_Discription" );
				// ResizeFreely makes the label's width and height follow its text, and WindowWidth
				// and WindowHeight read those values.
				m_Label_Discription.overflowMethod = UILabel.Overflow.ResizeFreely;
			}
			public virtual int WindowWidth
			{
				get
				 { 
					// Example: a description label 400 wide gives a window 460 wide.
					int iWidth = m_Label_Discription.width + MarginWindowWidth;
					return iWidth;
				}
			}
			public virtual int WindowHeight
			{
				get
				{
					// Example: a description label 120 high gives a window 170 high.
					int iHeight = m_Label_Discription.height + MarginWindowHeight;
					return iHeight;
				}
			}
			public void AddScreenScaleOffsetInMainMenuMode( float fWidthScale, float fHeightScale )
			{
				// When the main menu sits on the right, the horizontal offset is negated so that
				// the same call mirrors to the other side.
				if ( GuiManager.Instance.IsMainMenuLeft )
				{
					AddScreenScaleOffset( fWidthScale, fHeightScale );
				}
				else
				{
					AddScreenScaleOffset( -fWidthScale, fHeightScale );
				}
			}
			public void AddScreenScaleOffset( float fWidthScale, float fHeightScale )
			{
				// The screen-scaled offset is added to the current local position, and the result
				// is clamped inside the screen again.
				Vector2 addOffset = TutorialUtil.GetOffsetLeftRightScreenScale( fWidthScale, fHeightScale );
				Vector3 vPos = m_Obj.transform.localPosition + new Vector3(addOffset.x,addOffset.y,0);
				_SetInsideScreenPos( vPos );
			}
			public void AddWindowScaleOffset( float fWindowWidthScale, float fWindowHeightScale )
			{
				// Offsets are fractions of the current window size. Example: a 460x170 window
				// scaled by (0.5, -1) moves by (230, -170).
				Vector2	scale = new Vector2( fWindowWidthScale, fWindowHeightScale );
				Vector2 size = new Vector2( m_Window.width, m_Window.height );
				size.Scale( scale );
				AddWindowOffset( size.x, size.y );
			}
			public void AddWindowOffset( float fOffsetX, float fOffsetY )
			{
				Vector3 vPos = m_Obj.transform.localPosition + new Vector3( fOffsetX, fOffsetY, 0 );
				_SetInsideScreenPos( vPos );
			}
			public void AddFitOffset( BoxCollider col, float fX, float fY, float fMarginX=0, float fMarginY=0 )
			{
				// fX and fY act as direction multipliers. The distance is half the collider plus
				// half the window, so at 1 or -1 the box sits flush beside the collider. Example:
				// a collider 200 wide, a window 460 wide and fX=1 give (100+230)*1 = 330 to the
				// right, plus fMarginX. WindowWidth/2 is integer division, so an odd width is
				// rounded down.
				float fOffsetX = (col.size.x/2+WindowWidth/2) * fX + fMarginX;
				float fOffsetY = (col.size.y/2+WindowHeight/2) * fY + fMarginY;
				AddWindowOffset( fOffsetX, fOffsetY );
			}
			/// <summary>
			/// Takes a position in this object's local space, clamps it with the window size and
			/// m_vOffset, and assigns the result as a world position.
			/// </summary>
			private void _SetInsideScreenPos( Vector3 vScreenPos )
			{
				Vector3 vWorldPos = Util.GetInsideScreenPos( new Vector2(vScreenPos.x, vScreenPos.y), 
					m_Window.width, m_Window.height, m_vOffset ); 
				m_Obj.transform.position = vWorldPos;
			}
			protected void	_SetDesc( string strDesc )
			{
				// The new text is applied while the pivot is Top, and the pivot is switched back
				// to TopLeft afterwards.
				m_Label_Discription.pivot = UIWidget.Pivot.Top;
				Util.SetText( m_Label_Discription, Util.GetGuiText(strDesc) );
				m_Label_Discription.pivot = UIWidget.Pivot.TopLeft;
			}
			private	void	_SetTex( string strTitle, string strDesc )
			{
				Util.SetText( m_Label_header, Util.GetGuiText(strTitle) );
				_SetDesc( strDesc );
				// The window is resized only after the text is set, because WindowWidth and
				// WindowHeight read the label's new size.
				m_Window.width = WindowWidth;
				m_Window.height = WindowHeight;
			}
			public	void	SetText( string strTitle, string strDesc, BoxCollider col )
			{
				m_Col = col;
				_SetTex( strTitle, strDesc );
				// The collider's world position is converted into this box's local space before
				// clamping, so the box starts centred on the collider.
				Vector3 vPos = m_Obj.transform.worldToLocalMatrix.MultiplyPoint( col.transform.position );
				_SetInsideScreenPos( vPos );
			}
			/// <summary>
			/// Clears any collider, sets the text and places the box at the anchor. The origin is
			/// the screen centre, and None or any other anchor not listed leaves the box at the
			/// centre. Example: with a 1920x1080 screen size, TopLeft gives (-960, 540) before
			/// clamping. When center is true, the anchor offset is subtracted from the clamped
			/// local position afterwards.
			/// </summary>
			public	void	SetText( string strTitle, string strDesc, GuiLayoutControl.Anchor anchor=GuiLayoutControl.Anchor.None, bool center=false )
			{
				m_Col = null;
				_SetTex( strTitle, strDesc );

				Vector3 pos = Vector3.zero;
				Vector2 screenSizeHalf = Util.GetScreenSize()*0.5f;
				switch(anchor)
				{
				case GuiLayoutControl.Anchor.TopLeft:
					pos.x = -screenSizeHalf.x;
					pos.y = +screenSizeHalf.y;
					break;
				case GuiLayoutControl.Anchor.Top:
					pos.y = +screenSizeHalf.y;
					break;
				case GuiLayoutControl.Anchor.TopRight:
					pos.x = +screenSizeHalf.x;
					pos.y = +screenSizeHalf.y;
					break;
				case GuiLayoutControl.Anchor.Left:
					pos.x = -screenSizeHalf.x;
					break;
				case GuiLayoutControl.Anchor.Right:
					pos.x = +screenSizeHalf.x;
					break;
				case GuiLayoutControl.Anchor.BottomLeft:
					pos.x = -screenSizeHalf.x;
					pos.y = -screenSizeHalf.y;
					break;
				case GuiLayoutControl.Anchor.Bottom:
					pos.y = -screenSizeHalf.y;
					break;
				case GuiLayoutControl.Anchor.BottomRight:
					pos.x = +screenSizeHalf.x;
					pos.y = -screenSizeHalf.y;
					break;
				}

				_SetInsideScreenPos( pos );
				if ( center )
				{
					m_Obj.transform.localPosition-=pos;
				}
			}
			public override void OnUpdate()
			{
				base.OnUpdate();
			}
		}
		/// <summary>
		/// A MessageBox that shows an atlas sprite inside a frame above the description, with
		/// optional answer buttons below it. Its layout is rebuilt by Set from the gaps measured on
		/// the prefab at construction.
		/// </summary>
		public	class	ImageMessageBox	: MessageBox
		{
			private	UIAtlas	m_Atlas;
			private UISprite m_SpriteWaku;
			private UISprite m_SpriteImage;
			private float m_fSpriteWakuOffsetY;
			private float m_fLabelOffsetY;
			private int m_iSpriteWakuWidth = 512;
			private string m_strButtonText = string.Empty;
			private int m_iResult = -1;
			private List<GameObject> m_ButtonObjList = new List<GameObject>();
			public	ImageMessageBox( GameObject go, UIAtlas atlas ) : base(go)
			{
				// Adds a dummy widget and a 0.25 second alpha tween, which drive this box's show
				// and hide fade.
				Util.CreateDummyWidget( go );
				Util.AddShowHideTweenAlpha( go, 0.25f );
				m_Atlas = atlas;
				m_SpriteWaku = Util.GetComponent<UISprite>( go, "Sprite_beta_waku" );
				m_SpriteImage = Util.GetComponent<UISprite>( go, "Sprite_beta" );
				m_SpriteWaku.keepAspectRatio = UIWidget.AspectRatioSource.Free;

				// The prefab's frame width and the gaps between the window top and the frame, and
				// between the frame and the label, are captured here. Set reuses them after the
				// frame is resized.
				m_iSpriteWakuWidth = m_SpriteWaku.width;
				m_fSpriteWakuOffsetY = m_Window.height/2 - m_SpriteWaku.transform.localPosition.y;
				m_fLabelOffsetY = m_Label_Discription.transform.localPosition.y + m_SpriteWaku.height/2;
			}
			public	List<GameObject>	ButtonObjList{ get{ return m_ButtonObjList; } }
			public override int WindowWidth
			{
				get
				{ 
					// The window is at least the frame width plus the side margin, even when the
					// description is narrower.
					int iWidth = Mathf.Max(base.WindowWidth, m_SpriteWaku.width + MarginWindowWidth);
					return iWidth;
				}
			}
			public	override	int WindowHeight
			{
				get
				{
					// The height is the top gap, the frame height, the label height and a bottom
					// gap (top gap minus font size). Each answer adds 150. Example: gap 40, frame
					// 288, label 100 and font 24 give 444, and two answers raise it to 744.
					int iHeight = Mathf.CeilToInt(m_fSpriteWakuOffsetY + m_SpriteWaku.height + m_Label_Discription.height + 
						(m_fSpriteWakuOffsetY-(float)m_Label_Discription.fontSize));


					if ( !string.IsNullOrEmpty(m_strButtonText) )
					{
						GuiText guiText = Util.GetGuiText(m_strButtonText);
						if ( 0 < guiText.NumAnswer )
						{
							iHeight += 150*guiText.NumAnswer;
						}
					}

					return iHeight;
				}
			}
			/// <summary>
			/// Takes effect only on the next Set, which applies it to the frame width.
			/// </summary>
			public void	SetImageWidth( int iWidth )
			{
				m_iSpriteWakuWidth = iWidth;
			}
			/// <summary>
			/// Must be called before Set: Set reads it to create the answer buttons, and
			/// WindowHeight reads it to add room for them.
			/// </summary>
			public	void	SetButtonText( string strButtonText )
			{
				m_strButtonText = strButtonText;
			}
			/// <summary>
			/// Reads -1 until the hide has finished. After that it returns the chosen index and
			/// sets m_bHideDestroy again, so the next idle Update destroys the box. A caller
			/// therefore polls this until it stops being -1. The button callback writes the index
			/// through the setter.
			/// </summary>
			public int Result
			{
				get
				{
					if ( IsHideLoop )
					{
						m_bHideDestroy = true;
						return m_iResult;
					}
					return -1;
				}
				set
				{
					m_iResult = value;
				}
			}
			public override void OnUpdate()
			{
				base.OnUpdate();
			}
			public	void	Set( string strTitle, string strDesc, string strSpriteName=null, 
				GuiLayoutControl.Anchor anchor=GuiLayoutControl.Anchor.None, bool center=false )
			{
				// With no sprite name, the first sprite in the atlas is used, which requires a
				// non-null atlas.
				if ( string.IsNullOrEmpty(strSpriteName) && 0 < m_Atlas.spriteList.Count ) {
					strSpriteName = m_Atlas.spriteList[0].name;
				}

				Util.SetAtlas( m_SpriteImage, m_Atlas );

				// The description is set first so that the label height is known before the frame
				// and label are positioned.
				_SetDesc(strDesc );
				UISpriteData data = m_Atlas.GetSprite( strSpriteName );
				m_SpriteWaku.width = m_iSpriteWakuWidth;
				if (data != null)
				{
					// The frame keeps the sprite's aspect ratio at the configured width. Example:
					// a 256x128 sprite at width 512 gives a frame 256 high. An unknown sprite
					// gives a square frame.
					float fospect = (float)data.height/(float)data.width;
					m_SpriteWaku.height = Mathf.CeilToInt(m_iSpriteWakuWidth*fospect);
				}
				else
				{
					m_SpriteWaku.height = m_iSpriteWakuWidth;
				}


				Util.SetSprite( m_SpriteImage, strSpriteName );
				// The frame is placed from the top of the window, and the label is placed below
				// the frame. Both use WindowHeight, which already includes the new frame height.
				m_SpriteWaku.transform.localPosition = new Vector3(
					m_SpriteWaku.transform.localPosition.x, (WindowHeight/2) - m_fSpriteWakuOffsetY, 0);
				m_Label_Discription.transform.localPosition = new Vector3(
					m_Label_Discription.transform.localPosition.x, 
					m_SpriteWaku.transform.localPosition.y-m_SpriteWaku.height+m_fLabelOffsetY, 0);
				// SetText applies the description again and resizes the window from the final
				// layout before positioning the box.
				SetText( strTitle, strDesc, anchor, center );

				if ( !string.IsNullOrEmpty(m_strButtonText) )
				{
					GuiText guiText = Util.GetGuiText(m_strButtonText);
					if ( 0 < guiText.NumAnswer )
					{
						// With answers present, the result is reset and automatic destruction is
						// switched off, so the box survives its hide until Result is read.
						m_iResult = -1;
						m_bHideDestroy = false;
					}
					for ( int i = 0; i < guiText.NumAnswer; ++i )
					{
						GameObject go = Api.Instantiate( Api.GetResource( GuiManager.ResourcePack.ResidentPack, 
							GuiManager.ResidentResource.g_ButtonControl.ToString()) );
						// Buttons are stacked below the label, 75 below its bottom and then every
						// 150. Example: label y -100, height 80 and i=1 give -100-80-75-150 =
						// -405.
						float fpos = m_Label_Discription.transform.localPosition.y - (int)m_Label_Discription.height - 75 - 150*i;
						ButtonClickCallBack callback = go.AddComponent<ButtonClickCallBack>();
						callback.Create( this );
						Util.SetParent( go, m_Obj );
						go.transform.localPosition = new Vector3( 0, fpos, 0 );
						// The button is bound by method name, so the name built here must match a
						// method on ButtonClickCallBack.
						GameObject monoObj = Util.SetUpButton( go, go, "__OnClickButton_" + i.ToString(),
							guiText.AnswerArray[i], "Button" );
						m_ButtonObjList.Add( monoObj );
					}
					GuiManager.Instance.CreateCollisionMask( m_Obj, false );
				}
			}
			/// <summary>
			/// Receives button clicks by method name through Util.SetUpButton, so its method names
			/// must keep the "__OnClickButton_" plus index pattern.
			/// </summary>
			public class ButtonClickCallBack : MonoBehaviour
			{
				private ImageMessageBox m_Parent;
				public	void	Create( ImageMessageBox parent )
				{
					m_Parent = parent;
				}
				private	void	__OnClickButton_0()
				{
					_OnClickButton( 0 );
				}
				private	void	__OnClickButton_1()
				{
					_OnClickButton( 1 );
				}
				private	void	_OnClickButton( int idx )
				{
					// Logs the index only when MainLoop.IsTTY is true; otherwise it logs an empty
					// string.
					Util.ConsoleLog(MainLoop.IsTTY()? ("__OnClickButton_()" + idx.ToString()) : string.Empty);
					// The index is stored first. Result reveals it only after the hide that
					// follows has completed.
					m_Parent.Result = idx;
					m_Parent.Hide();
				}
			};

		}
		/// <summary>
		/// A pointer sprite set that is reparented under a target and drawn 500 depth units above
		/// the first widget found under that target.
		/// </summary>
		public	class	FingerCursor	:	TutorialObj
		{
			private	UISprite[]	m_Sprites;
			public	FingerCursor( GameObject go ) : base(go)
			{
				m_Sprites = go.GetComponentsInChildren<UISprite>();
			}
			public	void	SetPos( GameObject parent, Vector3? vOffset )
			{
				// The widget is looked up before reparenting, and the parent must contain a
				// UIWidget for the depth step to work.
				UIWidget widget = parent.GetComponentInChildren<UIWidget>();
				Util.SetParent( m_Obj, parent );

				if (vOffset.HasValue)
				{
					// The offset is added to the local position, so it is in the new parent's
					// space after the reparenting.
					m_Obj.transform.localPosition += vOffset.Value;
				}

				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					m_Sprites[i].depth = widget.depth + 500;
				}
			}
		};
		/// <summary>
		/// A frame made of child sprites that are always resized together. It can be placed by
		/// screen position, world position, collider, widget or computed bounds.
		/// </summary>
		public	class	HighLightFrame	:	TutorialObj
		{
			private	UISprite[]	m_Sprites;
			public	HighLightFrame( GameObject go ) : base(go)
			{
				m_Sprites = go.GetComponentsInChildren<UISprite>();
			}
			public	void	SetSize( Vector2 vSize )
			{
				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					// Sizes are rounded up, so a size of 99.2 becomes 100 pixels.
					m_Sprites[i].width = Mathf.CeilToInt(vSize.x);
					m_Sprites[i].height = Mathf.CeilToInt(vSize.y);
				}
			}
			public	void	AddSize( Vector2 vSize )
			{
				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					m_Sprites[i].width = Mathf.CeilToInt(m_Sprites[i].width+vSize.x);
					m_Sprites[i].height = Mathf.CeilToInt(m_Sprites[i].height+vSize.y);
				}
			}
			/// <summary>
			/// Multiplies the current size. Example: 200x80 scaled by (0.8, 1.0) becomes 160x80.
			/// </summary>
			public	void	AddSizeScale( Vector2 vSize )
			{
				for (int i = 0; i < m_Sprites.Length; ++i)
				{
					float fWidth = m_Sprites[i].width;
					float fHeight = m_Sprites[i].height;
					m_Sprites[i].width = Mathf.CeilToInt( vSize.x*fWidth );
					m_Sprites[i].height = Mathf.CeilToInt( vSize.y*fHeight );
				}
			}
			public	void	SetLocalScale( Vector2 vSize )
			{
				m_Obj.transform.localScale = new Vector3(vSize.x, vSize.y, 0);
			}
			public void AddScreenPos( float x, float y )
			{
				// The screen-scaled offset is added to the current local position.
				m_Obj.transform.localPosition += TutorialUtil.GetOffsetLeftRightScreenScale3( x, y );
			}
			public void SetScreenPos( Vector2 vScreenPos, Vector2 vSize )
			{
				// The position is in the local space of the current parent, which is the
				// TutorialUtil object for frames from CreateHighLightFrame.
				m_Obj.transform.localPosition = new Vector3( vScreenPos.x, vScreenPos.y, 0 );
				SetSize( vSize );
			}
			public void Set( Vector3 vWorldPos, Vector2 vSize )
			{
				m_Obj.transform.position = vWorldPos;
				SetSize(vSize);
			}
			public	void	SetCol( BoxCollider col )
			{
				// A null collider only clears m_Col and leaves the frame where it is.
				m_Col = col;
				if (col == null)
				{
					return;
				}

				// The frame is centred on the collider and sized to the collider's box, and it is
				// drawn 20 above the first sprite under the collider, which must exist.
				UISprite sprite = col.GetComponentInChildren<UISprite>();
				Util.SetParent( m_Obj, col.gameObject );
				m_Obj.transform.position = col.transform.position;
				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					m_Sprites[i].width = Mathf.CeilToInt(col.size.x);
					m_Sprites[i].height = Mathf.CeilToInt(col.size.y);
					m_Sprites[i].depth = sprite.depth + 20;
				}
			}
			public	void	SetWidget( UIWidget widget )
			{
				Util.SetParent( m_Obj, widget.gameObject );
				// The pivot is switched to Center only long enough to read a centred position, and
				// the widget's own pivot is restored right after.
				UIWidget.Pivot _pivot = widget.pivot;
				widget.pivot = UIWidget.Pivot.Center;
				m_Obj.transform.localPosition = widget.cachedTransform.localPosition;
				widget.pivot = _pivot;

				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					m_Sprites[i].width = Mathf.CeilToInt(widget.width);
					m_Sprites[i].height = Mathf.CeilToInt(widget.height);
					m_Sprites[i].depth = widget.depth + 20;
				}
			}
			public	void	SetWidgets( UIWidget[] widgets )
			{
				// Builds a union of the widget bounds relative to this frame. The first widget's
				// bounds are always taken; a later widget is skipped when its bounds centre is
				// infinite. An empty array leaves zero-sized bounds at the origin.
				Bounds bounds = new Bounds();
				for ( int i = 0; i < widgets.Length; ++i )
				{
					Bounds b = NGUIMath.CalculateRelativeWidgetBounds( m_Obj.transform, widgets[i].transform );
					if (i == 0)
					{
						bounds = b;
					}
					else if ( !float.IsInfinity(b.center.x) )
					{
						bounds.Encapsulate( b );
					}
				}
				// The union centre is converted back to world space, so Set can place the frame
				// over all the widgets.
				Set( m_Obj.transform.localToWorldMatrix.MultiplyPoint( bounds.center ), new Vector2(bounds.size.x, bounds.size.y) );
			}
			public	void	SetBounds( GameObject go )
			{
				// The bounds are relative to go and the frame becomes its child, so the bounds
				// centre can be used directly as the local position.
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( go.transform );
				UISprite sprite = go.GetComponentInChildren<UISprite>();
				Util.SetParent( m_Obj, go );
				m_Obj.transform.localPosition = bounds.center;
				for ( int i = 0; i < m_Sprites.Length; ++i )
				{
					m_Sprites[i].width	= Mathf.CeilToInt(bounds.size.x);
					m_Sprites[i].height = Mathf.CeilToInt(bounds.size.y);
					m_Sprites[i].depth	= sprite.depth + 20;
				}
			}
			public void SetBoundsWindow( GameObject go )
			{
				GameObject window = Util.FindAllChildrenGameObject( go, "UISlicedSprite_window" );
				// The absolute bounds are in world units, and scaling them by half the full-HD
				// size turns them into pixel sizes. Example: a width of 0.5 with a full-HD width
				// of 1920 gives 0.5*960 = 480.
				Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(window.transform);
				Vector2 fullHD = Util.GetFullHDSize();
				Vector2 vHalf = fullHD*0.5f;
				Set( bounds.center, new Vector2( bounds.size.x * vHalf.x, bounds.size.y * vHalf.y ) );
			}
			/// <summary>
			/// The collider matches the first child sprite's size and position, so at least one
			/// sprite must exist.
			/// </summary>
			public	BoxCollider	CreateBoxCollider()
			{
				BoxCollider col = m_Obj.AddComponent<BoxCollider>();
				col.size = m_Sprites[0].localSize;
				col.center = m_Sprites[0].transform.localPosition;
				return col;
			}
			public override void OnUpdate()
			{
				base.OnUpdate();
			}
		}

    /// <summary>
    /// Places a highlight frame at a screen position and size. When a text id is given, it adds a
    /// message box fitted beside the frame's new collider, with fit multipliers and margins as in
    /// AddFitOffset; a fit of (1, 0) puts the box to the right. A frame under 0.01 in either
    /// dimension is deactivated, while its message box still appears.
    /// </summary>
    public TutorialUtil.HighLightFrame RepositionHighLightMessageBox(string messageBoxTextId,
        float highLightScreenX, float highLightScreenY, float highLightSizeX, float highLightSizeY,
        float messageBoxFitX, float messageBoxFitY, float messageBoxOffsetX, float messageBoxOffsetY)
    {
        HighLightFrame highLight = CreateHighLightFrame();
        highLight.SetScreenPos(new Vector2(highLightScreenX, highLightScreenY),
            new Vector2(highLightSizeX, highLightSizeY));
        if (!string.IsNullOrEmpty(messageBoxTextId))
        {
            MessageBox messageBox = CreateMessageBox(string.Empty, messageBoxTextId, highLight.CreateBoxCollider());
            messageBox.AddFitOffset(highLight.m_Obj.GetComponent<BoxCollider>(),
                messageBoxFitX, messageBoxFitY, messageBoxOffsetX, messageBoxOffsetY);
        }
        if (highLightSizeX < 0.01 || highLightSizeY < 0.01)
        {
            highLight.m_Obj.SetActive(false);
        }
        return highLight;
    }
		/// <summary>
		/// Picks the screen side that the main menu occupies.
		/// </summary>
		public static GuiLayoutControl.Anchor GetSideAnchorInMainMenuMode()
		{
			if (GuiManager.Instance.IsMainMenuLeft)
			{
				return GuiLayoutControl.Anchor.Left;
			}
			else
			{
				return GuiLayoutControl.Anchor.Right;
			}
		}
		/// <summary>
		/// メインメニューの隅から調整する
		/// </summary>
		public static Vector3 GetOffsetLeftRightScreenScale3InMainMenuMode( float fX, float fY )
		{
			Vector2 v = GetOffsetLeftRightScreenScaleInMainMenuMode( fX, fY );
			return new Vector3(v.x, v.y, 0);
		}
		/// <summary>
		/// メインメニューの隅から調整する
		/// </summary>
		public static Vector2 GetOffsetLeftRightScreenScaleInMainMenuMode( float fX, float fY )
		{
			// Negates x when the menu is on the right, so one set of numbers mirrors between the
			// two layouts.
			if ( GuiManager.Instance.IsMainMenuLeft )
			{
				return GetOffsetLeftRightScreenScale( fX, fY );
			}
			else
			{
				return GetOffsetLeftRightScreenScale( -fX, fY );
			}
		}
		public static Vector3 GetOffsetLeftRightScreenScale3( float fX, float fY )
		{
			Vector2 v = GetOffsetLeftRightScreenScale( fX, fY );
			return new Vector3(v.x, v.y, 0);
		}
		/// <summary>
		/// 画面サイズでスケール計算したpositionを返す
		/// </summary>
		/// <param name="fX">横100%なら１</param>
		/// <param name="fY">縦100%なら１</param>
		public static Vector2 GetOffsetLeftRightScreenScale( float fX, float fY )
		{
			Vector2 v	= new Vector2( fX, fY );
			Vector2 half = new Vector2( Util.GetScreenSize().y/2, Util.GetScreenSize().y/2 );
			half.Scale( v );
			return half;
		}
		/// <summary>
		/// 生成
		/// </summary>
		public static TutorialUtil Create( GameObject parent, string strName = "__TutorialUtil" )
		{
			GameObject go	= GuiManager.Instance.CreateGameObject( strName );
			TutorialUtil tp	= go.AddComponent<TutorialUtil>();
			Util.SetParent( go, parent );
			tp._CreateScreenCollider();
			return	tp;
		}
		private void _CreateScreenCollider()
		{
			// The early return makes repeated calls build only one screen collider.
			if (m_ScreenObj != null)
			{
				return;
			}

			Vector2 screenSize = Util.GetScreenSize();
			GameObject go = GuiManager.Instance.CreateGameObject( "__ScreenObj" );
			Util.SetParent( go, gameObject );
			UIWidget widget = Util.CreateDummyWidget(go);
			
			BoxCollider col = go.AddComponent<BoxCollider>();
			UIButtonMessage messageButton = go.AddComponent<UIButtonMessage>();
			m_ScreenObj = go;
			m_ScreenCol	= col;
			m_ScreenMessage = messageButton;
			

			widget.width = Mathf.CeilToInt(screenSize.x);
			widget.height = Mathf.CeilToInt(screenSize.y);
			// Depth 8000 and a full-screen collider let this object sit in front of ordinary
			// widgets and take clicks. UIButtonMessage then forwards each click by name to
			// __OnClickScreenCollider on this object.
			widget.depth = 8000;
			col.size = new Vector3( screenSize.x, screenSize.y, 0);
			messageButton.target = gameObject;
			messageButton.functionName = "__OnClickScreenCollider";
		}

		public static Vector2 GetOffsetLeftRight(float fX, float fY)
		{
			// Mirrors x for a right-side menu without any screen scaling.
			return new Vector2( GuiManager.Instance.IsMainMenuLeft?fX:-fX, fY);
		}

		private void	Update()
		{
			switch( m_Status )
			{
			case Status.Idle:
				// After a removal the index is stepped back, so the element that shifts into slot
				// i is not skipped.
				for ( int i = 0; i < m_ResObjList.Count; ++i )
				{
					TutorialObj t = m_ResObjList[i];
					if (t != null)
					{
						t.OnUpdate();
						if (t.IsHideLoop)
						{
							if (t.m_bHideDestroy)
							{
								if ( t is HighLightFrame )
								{
									m_iHighLightFrameCount--;
									// The sound effect stops only when the count reaches exactly
									// zero.
									if ( m_iHighLightFrameCount == 0 )
									{
										_StopHighLightFrameSE();
									}
								}
								Api.UnInstantiate( m_ResObjList[i].m_Obj );
								m_ResObjList.RemoveAt(i);
								i--;
							}
						}
					}
				}
				if ( 0 < m_AtlasDict.Count )
				{
					// Each idle frame, CreateInstance is called again on every atlas that reports
					// itself loaded.
					foreach ( int id in m_AtlasDict.Keys )
					{
						GuiAtlasData data = null;
						if ( m_AtlasDict.TryGetValue( id, out data ) )
						{
							if ( data.IsLoaded() )
							{
								data.CreateInstance();
							}
						}
					}
				}
				break;
			}
		}
		
		private void _StopHighLightFrameSE()
		{
			// Resetting the handle to -1 makes a second call a no-op.
			if ( m_iHighLightFrameSEHandle != -1 )
			{
				Api.StopSE( m_iHighLightFrameSEHandle );
				m_iHighLightFrameSEHandle = -1;
			}
		}
		/// <summary>
		/// Tears down every tracked object at once, whether or not its hide has finished. It then
		/// stops the highlight sound, unloads all atlases and re-enables the scroll views that the
		/// tab item and card helpers locked. Calling it again does nothing.
		/// </summary>
		public	void	Destroy()
		{
			if ( m_Status == Status.Destroy )
			{
				return;
			}
			m_Status = Status.Destroy;

			_StopHighLightFrameSE();

			for ( int i = 0; i < m_ResObjList.Count; ++i )
			{
				TutorialObj t = m_ResObjList[i];
				if (t != null)
				{
					Api.UnInstantiate( m_ResObjList[i].m_Obj );
					m_ResObjList.RemoveAt(i);
					i--;
				}
			}

			if ( 0 < m_AtlasDict.Count )
			{
				foreach ( int id in m_AtlasDict.Keys )
				{
					GuiAtlasData data = null;
					if ( m_AtlasDict.TryGetValue( id, out data ) )
					{
						data.UnLoadResource();
					}
				}
				m_AtlasDict.Clear();
			}

			if (m_OpenTabKind != GuiMainMenu.TabKind.Max)
			{
				GuiMainMenu.TabInfo info = GuiManager.Instance.mainMenu.GetTabInfo(m_OpenTabKind);
				Util.SetEnable(info.m_SlideMenuList.scrollView, true);
				Util.SetActive(info.m_SlideMenuList.scrollView.verticalScrollBar.gameObject, true);
			}
			GuiSelectCardWindow selectCard = GuiManager.Instance.selectCard;
			// The card list scroll view is re-enabled only when it is currently disabled.
			if (selectCard.m_ThumbnailList.scrollView.enabled == false)
			{
				Util.SetEnable( selectCard.m_ThumbnailList.scrollView, true );
			}
		}

		/// <summary>
		/// Outside menu-test mode, setup ends by making the screen collider swallow every click.
		/// </summary>
		public	void	SetUpFinish()
		{
			if( !GuiManager.Instance.IsMenuTest )
			{
				SetScreenClickBlock();
			}
		}

		public	TitleMessage	CreateTitleMessage( string strTitle, string strSub )
		{
			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialTitleLabel.ToString() ) );
			TitleMessage res = new TitleMessage(go);
			Util.SetParent( go, gameObject );
			m_ResObjList.Add( res );
			res.SetText( strTitle, strSub );
			// Every title message plays the tutorial-in sound effect.
			Api.PlaySE( Constants.SoundEffectKind.system_se_tutorial_in, false );
			return	res;
		}

		/// <summary>
		/// Shared creation step. The box is registered before any text or position is set, so even
		/// a failed layout leaves it tracked for cleanup.
		/// </summary>
		private	MessageBox	_CreateMessageBox()
		{

			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialMessageBox.ToString() ) );
			MessageBox res = new MessageBox(go);
			m_ResObjList.Add( res );
			Util.SetParent( go, gameObject );
			return	res;
		}

		/// <summary>
		/// メッセージボックス
		/// </summary>
		/// <param name="strTitle">タイトル</param>
		/// <param name="strDesc">説明文</param>
		public	MessageBox	CreateMessageBox( string strTitle, string strDesc, 
			GuiLayoutControl.Anchor anchor = GuiLayoutControl.Anchor.None, bool center = false)
		{
			MessageBox res = _CreateMessageBox();
			res.SetText(strTitle, strDesc, anchor, center);
			return	res;
		}
		public	MessageBox	CreateMessageBox( string strTitle, string strDesc, BoxCollider col )
		{
			MessageBox res = _CreateMessageBox();
			res.SetText(strTitle, strDesc, col);
			return	res;
		}
		public	FingerCursor	CreateFingerCursor( GameObject parent, Vector3? vOffset = null )
		{
			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialFingerCursor.ToString() ) );
			FingerCursor	res = new FingerCursor(go);
			Util.SetParent( go, gameObject );
			m_ResObjList.Add( res );
			res.SetPos( parent, vOffset );
			return res;
		}
		/// <summary>
		/// The anchor picks a screen edge or corner, with the origin at the centre, and that offset
		/// is added to the caller's offset. Example: TopRight with a 1920x1080 screen size and an
		/// offset of (10, 0, 0) gives (970, 540, 0).
		/// </summary>
		public	FingerCursor	CreateFingerCursor( GameObject parent, GuiLayoutControl.Anchor anchor, Vector3? vOffset = null )
		{
			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialFingerCursor.ToString() ) );
			FingerCursor	res = new FingerCursor(go);
			Util.SetParent( go, gameObject );
			m_ResObjList.Add( res );


			Vector2 screenSizeHalf = Util.GetScreenSize()*0.5f;
			Vector2 offsetPos = new Vector2(0,0);
			// オリジンは中央
			switch(anchor)
			{
			case GuiLayoutControl.Anchor.TopLeft:
				offsetPos.x = -screenSizeHalf.x;
				offsetPos.y = +screenSizeHalf.y;
				break;
			case GuiLayoutControl.Anchor.Top:
				offsetPos.y = +screenSizeHalf.y;
				break;
			case GuiLayoutControl.Anchor.TopRight:
				offsetPos.x = +screenSizeHalf.x;
				offsetPos.y = +screenSizeHalf.y;
				break;
			case GuiLayoutControl.Anchor.Left:
				offsetPos.x = -screenSizeHalf.x;
				break;
			case GuiLayoutControl.Anchor.Right:
				offsetPos.x = +screenSizeHalf.x;
				break;
			case GuiLayoutControl.Anchor.BottomLeft:
				offsetPos.x = -screenSizeHalf.x;
				offsetPos.y = -screenSizeHalf.y;
				break;
			case GuiLayoutControl.Anchor.Bottom:
				offsetPos.y = -screenSizeHalf.y;
				break;
			case GuiLayoutControl.Anchor.BottomRight:
				offsetPos.x = +screenSizeHalf.x;
				offsetPos.y = -screenSizeHalf.y;
				break;
			}

			if ( !vOffset.HasValue ) {
				vOffset = new Vector3(0,0,0);
			}
			res.SetPos( parent, vOffset.Value + new Vector3(offsetPos.x, offsetPos.y,0) );
			return res;
		}
		public	HighLightFrame	CreateHighLightFrame()
		{
			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialHighLightFrame.ToString() ) );
			HighLightFrame	res = new HighLightFrame(go);
			m_ResObjList.Add( res );
			Util.SetParent( go, gameObject );
			return res;
		}
		public	HighLightFrame	CreateHighLightFrame( BoxCollider col )
		{
			HighLightFrame res = CreateHighLightFrame();
			res.SetCol( col );
			return res;
		}

		/// <summary>
		/// The atlas is kept by the box and used by Set for sprite lookups, so it must be non-null
		/// by then.
		/// </summary>
		public ImageMessageBox CreateImageMessageBox( UIAtlas atlas )
		{
			GameObject go = Api.Instantiate( Api.GetResource( 
				GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TutorialThumbnailMessageBox.ToString() ) );
			ImageMessageBox res = new ImageMessageBox(go, atlas );
			m_ResObjList.Add( res );
			Util.SetParent( go, gameObject );
			return res;
		}
		/// <summary>
		/// タブボタンのクリックを明示する
		/// </summary>
		public	void	CreateTabClick( GuiMainMenu.TabKind kind, string str, EventDelegate.Callback callBack )
		{
			GuiMainMenu.TabInfo	info = GuiManager.Instance.mainMenu.GetTabInfo(kind);
			BoxCollider	col = info.m_TabButtonObj.GetComponentInChildren<BoxCollider>();

			SetClickObjList( col.gameObject, callBack );

			MessageBox messageBox = CreateMessageBox( string.Empty, str, col );
			messageBox.AddScreenScaleOffsetInMainMenuMode( 0.08f, 0.12f );

			if ( kind != GuiMainMenu.TabKind.Home )
			{
				CreateHighLightFrame( col ).AddSizeScale( new Vector2(0.8f,1.0f) );
			}
			else
			{
				CreateHighLightFrame( col ).AddSizeScale( new Vector2(0.95f,1.0f) );
			}
			if ( GuiManager.Instance.IsMainMenuLeft )
			{
				CreateFingerCursor( col.gameObject, GetOffsetLeftRightScreenScale( -0.04f, +0.07f ) );
			}
			else
			{
				CreateFingerCursor( col.gameObject, GetOffsetLeftRightScreenScale( -0.04f, +0.07f ) );
			}
		}
		public	BoxCollider	GetTabItemCol( GuiMainMenu.TabKind kind, GuiManager.MenuMode mode )
		{
			GuiMainMenu.TabInfo	info	= GuiManager.Instance.mainMenu.GetTabInfo(kind);
			GuiFieldSubMenuList.Item	item	= info.m_SlideMenuList.GetItem(mode);
			BoxCollider	col = item.gameObject.GetComponentInChildren<BoxCollider>();
			return col;
		}
		/// <summary>
		/// Restricts clicks to one sub-menu item. Scratch, CardDeck, Profile and CardComposit each
		/// shift the side-anchored box by their own amount, and other modes keep the plain side
		/// anchor. The tab's scroll view and scroll bar are locked so the item cannot move, and the
		/// tab is remembered so Destroy can unlock them.
		/// </summary>
		public	void	CreateTabItemClick( GuiMainMenu.TabKind kind, GuiManager.MenuMode mode, string str, EventDelegate.Callback callBack )
		{
			GuiMainMenu.TabInfo	info	= GuiManager.Instance.mainMenu.GetTabInfo(kind);
			GuiFieldSubMenuList.Item	item	= info.m_SlideMenuList.GetItem(mode);
			BoxCollider	col = item.gameObject.GetComponentInChildren<BoxCollider>();

			SetClickObjList( col.gameObject, callBack );

			MessageBox messageBox = CreateMessageBox( string.Empty, str, GetSideAnchorInMainMenuMode() );
			if ( mode == GuiManager.MenuMode.Scratch )
			{
				messageBox.AddScreenScaleOffsetInMainMenuMode( 0.23f, -0.57f );
			}
			else if ( mode == GuiManager.MenuMode.CardDeck )
			{
				messageBox.AddScreenScaleOffsetInMainMenuMode( 0.23f, +0.17f );
			}
			else if ( mode == GuiManager.MenuMode.Profile )
			{
				messageBox.AddScreenScaleOffsetInMainMenuMode( 0.18f, +0.17f );
			}
			else if ( mode == GuiManager.MenuMode.CardComposit )
			{
				messageBox.AddScreenScaleOffsetInMainMenuMode( 0.32f, -0.41f );
			}

			CreateHighLightFrame( col ).AddSizeScale( new Vector2(1.05f,0.9f) );
			CreateFingerCursor( col.gameObject, GetOffsetLeftRightScreenScale( -0.3f, 0.0f ) );

			Util.SetEnable(info.m_SlideMenuList.scrollView, false);
			Util.SetActive(info.m_SlideMenuList.scrollView.verticalScrollBar.gameObject, false);

			m_OpenTabKind = kind;
		}
		/// <summary>
		/// A null callback leaves the current click routing unchanged, and an empty string creates
		/// no message box; the highlight frame and the cursor are always added.
		/// </summary>
		public void CreateBackButtonClick(string str, EventDelegate.Callback callBack)
		{
			BoxCollider col = GuiManager.Instance.mainMenu.BackButtonObj.GetComponentInChildren<BoxCollider>();

			if (callBack != null)
			{
				SetClickObjList(col.gameObject, callBack);
			}
			if (!string.IsNullOrEmpty(str))
			{
				MessageBox messageBox = CreateMessageBox( string.Empty, str, col );
				messageBox.AddScreenScaleOffsetInMainMenuMode( 0.08f, 0.15f );
			}

			CreateHighLightFrame( col ).AddSizeScale( new Vector2(0.65f,1.0f) );
			if ( GuiManager.Instance.IsMainMenuLeft )
			{
				CreateFingerCursor( col.gameObject, GetOffsetLeftRightScreenScale( 0f, 0.1f ) );
			}
			else
			{
				CreateFingerCursor( col.gameObject, GetOffsetLeftRightScreenScale( -0.02f, 0.1f ) );
			}
		}

		/// <summary>
		/// Allows clicks on all card buttons with no callback and turns the screen collider off. It
		/// then optionally frames the list's clip area, whose z and w hold the width and height,
		/// and locks scrolling so the card positions stay fixed.
		/// </summary>
		public	void	CreateSelectCard(bool bCreateCardListHighLightFrame=true)
		{
			GuiSelectCardWindow selectCard = GuiManager.Instance.selectCard;

			List<GameObject> goList = selectCard.m_ThumbnailList.TutorialGetCardButtonList();
			SetClickObjList( goList, null );
			SetEnableScreenCollision( false );

			// リストを強調
			if ( bCreateCardListHighLightFrame )
			{
				Vector4 r = selectCard.m_ThumbnailList.scrollView.panel.baseClipRegion;
				HighLightFrame frame = CreateHighLightFrame();
				frame.Set( selectCard.m_ThumbnailList.transform.position, new Vector2( r.z, r.w ) );
			}

			Util.SetEnable( selectCard.m_ThumbnailList.scrollView, false );
			Util.SetEnable( selectCard.m_ThumbnailList.scrollView.verticalScrollBar, false );
		}
		public	void	CreateSelectCardHighLightFrame( int[] local_indexArray, bool cursorRight = false )
		{
			GuiCardThumbnailList thumbnailList = GuiManager.Instance.selectCard.m_ThumbnailList;
			GuiCardThumbnailList.Item item = (GuiCardThumbnailList.Item)thumbnailList.GetItem(0);
			// For each requested local_index, only the first matching list entry is used, and the
			// inner loop breaks after it.
			for ( int i = 0; i < local_indexArray.Length; ++i )
			{
				for ( int ii = 0; ii < thumbnailList.ItemCount; ++ii )
				{
					GuiCardThumbnailList.ItemInfo info = (GuiCardThumbnailList.ItemInfo)thumbnailList.GetItemInfo(ii);
					if ( (info.Card != null && info.Card.local_index == local_indexArray[i])
						|| (info.JobCard != null && info.JobCard.local_index == local_indexArray[i]) )
					{
						BoxCollider col = item.CardDisplayItem.ButtonObj.GetComponentInChildren<BoxCollider>();
						HighLightFrame frame = CreateHighLightFrame();
						FingerCursor cursor = CreateFingerCursor( col.gameObject, null );

						// The grid has five columns. Example: entry 7 is in column 2 and row 1,
						// giving (2*cellWidth, -cellHeight).
						Vector3 offset = new Vector3( (ii%5)*thumbnailList.cellWidth, -(ii/5)*thumbnailList.cellHeight, 0 );
						frame.SetCol( col );
						Util.SetParent( frame.m_Obj, thumbnailList.grid.gameObject );
						// The frame and cursor are reparented to the grid and placed at the cell
						// offset, so they follow the grid rather than the collider.
						frame.m_Obj.transform.localPosition = offset;
						frame.AddSizeScale( new Vector2(1.1f,1.1f) );

						Util.SetParent( cursor.m_Obj, thumbnailList.grid.gameObject );
						if ( !cursorRight )
						{
							cursor.m_Obj.transform.localPosition = offset + TutorialUtil.GetOffsetLeftRightScreenScale3(-0.05f,-0.05f);
						}
						else
						{
							cursor.m_Obj.transform.localPosition = offset + TutorialUtil.GetOffsetLeftRightScreenScale3(0.05f,-0.05f);
						}
						break;
					}
				}
			}
		}
		/// <summary>
		/// A duplicate id is ignored, so each atlas id is loaded only once until Destroy clears the
		/// dictionary.
		/// </summary>
		public	void	LoadResource( int id )
		{
			GuiAtlasData data = null;
			if ( m_AtlasDict.TryGetValue( id, out data ) )
			{
				return;
			}
			data = new GuiAtlasData( "__Tutorial:"+id.ToString(), GuiAtlasData.Kind.AutoClip );
			data.LoadResource( id );
			m_AtlasDict.Add( id, data );
		}
		/// <summary>
		/// True when every requested atlas has an atlas available; with no requests it is true.
		/// </summary>
		public	bool	IsLoadResource()
		{
			foreach ( int id in m_AtlasDict.Keys )
			{
				GuiAtlasData data = null;
				if ( m_AtlasDict.TryGetValue( id, out data ) )
				{
					UIAtlas atlas = data.GetAtlas();
					if ( atlas == null )
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Returns null for an id that LoadResource was never given.
		/// </summary>
		public	UIAtlas	GetAtlas( int id )
		{
			GuiAtlasData data = null;
			if ( m_AtlasDict.TryGetValue( id, out data ) )
			{
				return data.GetAtlas();
			}
			return null;
		}
		private void	__OnClickScreenCollider()
		{
			if ( m_ScreenClickEventDelegate != null )
			{
				m_ScreenClickEventDelegate.Execute();
			}
			// Cleared after running, so each screen callback fires only once.
			m_ScreenClickEventDelegate = null;
		}
		public void SetEnableScreenCollision( bool bEnable )
		{
			// Requires m_ScreenCol, which Create builds.
			m_ScreenCol.enabled = bEnable;
		}
		public	void	SetClickScreenCallBack( EventDelegate.Callback callBack = null )
		{
			// SetClickObjList first toggles the collider from the callback, and the next line sets
			// the final state: enabled only when a callback is given. The screen object becomes
			// the only allowed click target.
			SetClickObjList( m_ScreenObj, callBack );
			SetEnableScreenCollision( callBack!=null );
		}
		
		public void SetScreenClickBlock()
		{
			// The net result is the screen object as the only allowed target, no callback and the
			// collider enabled, so every click is swallowed.
			SetClickScreenCallBack(null);
			SetEnableScreenCollision(true);
		}

		/// <summary>
		/// 画面表示を隠す。
		/// </summary>
		public	void	HideObjs()
		{
			// Starts the hide on every object. Those with m_bHideDestroy set are destroyed by
			// Update once their hide has finished.
			for ( int i = 0; i < m_ResObjList.Count; ++i )
			{
				TutorialObj t = m_ResObjList[i];
				if ( t != null)
				{
					t.Hide();
				}
			}
		}
		public	void	SetClickObjList( GameObject go, EventDelegate.Callback callBack = null )
		{
			List<GameObject>	goList = null;
			// Unity's bool conversion treats a null or destroyed object as false, so a null list
			// is passed on.
			if ( go )
			{
				goList = new List<GameObject>();
				goList.Add( go );
			}
			SetClickObjList( goList, callBack );
		}
		public	void	SetClickObjList( List<GameObject> list, EventDelegate.Callback callBack )
		{
			EventDelegate	del = null;
			if ( callBack != null )
			{
				del = new EventDelegate( callBack );
			}
			// These are static UICamera fields, so only one set of allowed click targets and one
			// callback is active at a time. The screen collider is enabled exactly when there is
			// no callback.
			UICamera.GuiTutorialEnableClickObjList = list;
			UICamera.GuiTutorialClickObjCallBack = del;
			SetEnableScreenCollision( del==null );
		}

	};
}
