/*
 * Builds a vertical information page from a list of label strings plus a billboard image atlas. A
 * subclass fills the labels and calls _Create and _LoadImage. Update then polls: in WaitLoad it
 * waits for the atlas, and _Build stacks one part per label below m_BeginHeight and sizes the root
 * widget to the total height. UnLoad destroys the parts and enters WaitUnLoad. Once the atlas
 * reports unloaded, Update either loads again (after _ReLoad) or ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiInformationInfo
{
	/// <summary>
	/// Gap added after every built part.
	/// </summary>
	private const int MARGIN_HEIGHT = 16;
	private const int BEGIN_HEIGHT = 140;
	private const int IMAGE_WIDTH = 800;

	/// <summary>
	/// Init is the starting value; Idle follows a finished build; End means there is no image or
	/// unloading is complete.
	/// </summary>
	protected enum Status {
		Init,
		WaitLoad,
		WaitUnLoad,
		Idle,
		End
	}

	protected class Item
	{
		public GameObject m_Parts;
	}
	protected Status m_Status;
	protected List<string> m_Labels = new List<string>();
	protected List<Item> m_ListItem = new List<Item>();
	protected string m_strName;
	protected Ixrelin.Gui.GuiAtlasData m_AtlasData;
	public	int		m_BeginHeight	=	BEGIN_HEIGHT;
	protected float m_fBeginHeight;
	protected float m_fWidth;
	protected GuiBaseList m_List;
	protected UISprite m_BackGround;
	protected UIWidget m_RootSprite;
	protected bool m_Build;
	protected bool m_ReLoad;
	public GameObject m_PlayEventButtonListener;

	protected List<string> m_EventList	=	new List<string>();
	public string[] EventArray { get { return m_EventList.ToArray(); } }
	
	public UIWidget rootSprite { get { return m_RootSprite; } }


	public	bool	IsBuild
	{
		get { return m_Build; }
	}

	public bool IsUnLoaded()
	{
		if(  m_Status == Status.End ) {
			return true;
		}
		return false;
	}

	protected virtual string _GetBillBoardString()
	{
		return null;
	}
	public virtual bool IsBuildParts
	{
		get { return true; }
	}

	protected int _GetImageId()
	{
		string keyString = _GetBillBoardString();
		// sBillBoard is expected to be "Id_" followed by an integer, e.g. "Id_12" gives 12; a null
		// string gives -1, meaning no image.
		int id = keyString == null ? -1 : int.Parse( keyString.Remove( 0, "Id_".Length ) );
		return id;
	}

	/// <summary>
	/// Empty widget sized and layered like the reference sprite, with a top pivot so built parts
	/// hang downward from its top edge.
	/// </summary>
	public static UIWidget CreateBindObj( GameObject parent, UISprite refSprite )
	{
		GameObject go = Ixrelin.Gui.GuiManager.Instance.CreateGameObject("__InformationBackGround");
		UIWidget widget = Ixrelin.Gui.Util.CreateDummyWidget(go);
		widget.width = refSprite.width;
		widget.height = refSprite.height;
		widget.depth = refSprite.depth;
		widget.pivot = UIWidget.Pivot.Top;
		Ixrelin.Effect.Util.SetParent( go, parent, true);
		return widget;
	}

	protected void _Create( string strName, GuiBaseList list, string strParentName)
	{
		m_List = list;
		m_BackGround = m_List.backGround;
		m_strName = strName;
		m_fWidth = m_BackGround.width;
		GameObject parent = Ixrelin.Gui.Util.FindAllChildrenGameObject(m_List.gameObject, strParentName);
		m_RootSprite = CreateBindObj( parent, m_BackGround );
	}
	protected	bool	_LoadImage( int id )
	{
		// No image: the page ends immediately and nothing is built.
		if(  id == -1 ) {
			m_Status = Status.End;
			return false;
		}
		m_AtlasData = new Ixrelin.Gui.GuiAtlasData( "__Information:" + m_strName, Ixrelin.Gui.GuiAtlasData.Kind.BillBoard );
		m_AtlasData.LoadResource( id );
		m_Status = Status.WaitLoad;
		return true;
	}
	public	virtual	void	UnLoad( )
	{
		_UnLoad();
	}
	protected void _UnLoad()
	{
		// Each part's atlas is detached before the part is destroyed; labels and events are then
		// cleared, so a later build needs labels set again.
		foreach( Item item in m_ListItem )
		{
			UISprite sprite = item.m_Parts.GetComponent<UISprite>();
			if( sprite) {
				sprite.atlas = null;
			}
			Ixrelin.Gui.GuiManager.Instance.DestroyGameObject( item.m_Parts );
		}
		m_Labels.Clear();
		m_ListItem.Clear();
		m_EventList.Clear();
		m_Build = false;
		
		if( m_AtlasData != null ) m_AtlasData.UnLoadResource();
		m_Status = Status.WaitUnLoad;
	}
	/// <summary>
	/// Calls the virtual UnLoad so subclass overrides run; m_ReLoad makes Update load the image
	/// again after unloading instead of ending.
	/// </summary>
	protected void _ReLoad( )
	{
		UnLoad();
		m_ReLoad = true;
	}
	protected virtual void _OnBeforeBuild()
	{
	}
	bool _Build( )
	{
		// Builds once; only _UnLoad resets m_Build.
		if( m_Build ) return true;
		float h = m_BeginHeight;
		int depth = 17;
		Font defaultFont = Ixrelin.Gui.GuiManager.Instance.GetFont( Ixrelin.Gui.GuiManager.FontResource.DefaultFont );
		// Set before _OnBeforeBuild, so a subclass that returns false from IsBuildParts still
		// counts as built.
		m_Build = true;
		_OnBeforeBuild();
		if( IsBuildParts == false ) {
			return true;
		}
		for ( int i = 0; i < m_Labels.Count; i++ )
		{
			string label = m_Labels[i];
			// Empty labels produce no part and no margin.
			if( string.IsNullOrEmpty( label ) ) continue;

			Ixrelin.Gui.Util.ConsoleLog( ! MainLoop.IsTTY() ? string.Empty : string.Format( "GuiInformationInfo Build() kind: {0} label: {1}", m_strName, label ) );
			GameObject	go = Ixrelin.Gui.GuiManager.Instance.CreateGameObject( "__" + label );
			UISprite sprite;
			UILabel labelWidget;

			// The part's top is taken from the running height before its own height is added.
			float pY = -h;

			Item listItem = new Item();
			listItem.m_Parts = go;
			switch( label )
			{
			// A separator is an empty 32-pixel gap.
			case "Separator":
				UIWidget widget0 = Ixrelin.Gui.Util.CreateDummyWidget( go );
				widget0.width = Mathf.CeilToInt( m_fWidth );
				widget0.height = 32;
				h += widget0.height;
				break;
			default:
				// Labels starting with '$' become bold 36-point text at full width, growing in
				// height to fit; this test comes first, so "$ev_x" is text, not a button.
				if( label[0] == '$' ) {
					labelWidget = go.AddComponent<UILabel>();
					labelWidget.trueTypeFont = Ixrelin.Gui.GuiManager.Instance.GetFont( Ixrelin.Gui.GuiManager.FontResource.DefaultFontBold );
					labelWidget.applyGradient = true;
					labelWidget.gradientTop = labelWidget.gradientBottom = Color.white;
					labelWidget.overflowMethod = UILabel.Overflow.ResizeHeight;
					labelWidget.fontSize = 36;
					labelWidget.fontStyle = FontStyle.Normal;
					labelWidget.pivot = UIWidget.Pivot.Top;
					labelWidget.width = Mathf.CeilToInt( m_fWidth );
					labelWidget.text = new Ixrelin.Gui.GuiText( label ).GetDisplayText();
					h += Ixrelin.Gui.Util.GetTextHeight( labelWidget );

				}
				else if( label.IndexOf( "ev_" ) != -1 ) 
				{
					GameObject button = Ixrelin.Gui.Api.Instantiate( Ixrelin.Gui.Api.GetResource( Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack.ToString(), Ixrelin.Gui.GuiManager.ResidentResource.g_ButtonControl.ToString() ) );
					UIPlayTween playTween = button.AddComponent< UIPlayTween >();
					playTween.tweenGroup 	= 100;
					playTween.tweenTarget	= button;
					playTween.Play( true );
					Ixrelin.Effect.Util.SetParent( button, go, true );
					Ixrelin.Gui.Util.SetUpButton( button, m_PlayEventButtonListener, "__OnPlayEventClick_"+m_EventList.Count, new Ixrelin.Gui.GuiText( "$"+label ).GetDisplayText(), "Button" );
					m_EventList.Add( label );
					h += 50f;
					pY = -h;
					h += 50f;
				}
				else {
					// Any other label names a sprite in the loaded atlas; if found, its native
					// aspect is kept, and the width is then forced to 800, e.g. a 400x300 sprite
					// becomes 800x600 and adds 600.
					sprite = go.AddComponent<UISprite>();
					sprite.atlas = m_AtlasData.GetAtlas();
					sprite.spriteName = label;
					sprite.pivot = UIWidget.Pivot.Top;
					UISpriteData spriteData = sprite.GetAtlasSprite();
					if( spriteData != null ) {
						sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
						sprite.width = Mathf.CeilToInt( spriteData.width );
						sprite.height = Mathf.CeilToInt( spriteData.height );
						sprite.aspectRatio = (float)sprite.width / (float)sprite.height;
						sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
					}
					sprite.width = IMAGE_WIDTH;
				
					h += sprite.height;
				}
				break;
			}
			h += MARGIN_HEIGHT;
			
			Ixrelin.Effect.Util.SetParent( go, m_RootSprite.gameObject, true);
			go.transform.localPosition = new Vector3( 0, pY );
			Ixrelin.Gui.Api.SetupSort( go, depth );
			m_ListItem.Add( listItem );
		}
		
		// Example: begin height 140 plus one separator (32 + 16) gives a 188-pixel root.
		m_RootSprite.height = Mathf.CeilToInt( h );
		if( m_List ) {
			m_List.scrollView.UpdateScrollbars( true );						
		}
		return true;
	}

	public void	Update()
	{
		switch( m_Status )
		{
		case Status.WaitLoad:
			// Builds only once the atlas is loaded and instanced; until then the status stays
			// WaitLoad.
			if( m_AtlasData.IsLoaded() && m_AtlasData.CreateInstance() ) {
				_Build();
				m_Status = Status.Idle;
			}
			break;
		case Status.WaitUnLoad:
			// Keeps waiting while the atlas is still unloading.
			if( m_AtlasData != null && ! m_AtlasData.IsUnLoaded() ) return;
			m_AtlasData = null;
			if( m_ReLoad ) {
				m_ReLoad = false;
				_LoadImage( _GetImageId() );
			} else {
				m_Status = Status.End;
			}
			break;
		}
	}
}
