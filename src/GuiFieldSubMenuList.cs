/*
 * Builds the scrolling sub-menu for one main-menu tab. Create asks the GUI manager for the tab's
 * menu modes, texts and icons. It drops modes whose database feature switches are off, and adds
 * one Item per remaining slot, padding up to at least six slots. Each Item, once set up, finds its
 * labels and icon, attaches a count badge and a lock badge to the icon, and adds invisible marker
 * widgets. Lookups by menu mode go through _GetIndex, which returns positions in the built list
 * rather than in the source arrays, because skipped modes leave no entry.
 */
using UnityEngine;

public class GuiFieldSubMenuList : GuiBaseList
{
	/// <summary>
	/// Lower bound on slots iterated in Create; tabs with fewer texts are padded with empty slots.
	/// </summary>
	public const int MIN_ITEM_COUNT = 6;
	
	/// <summary>
	/// Max means no tab; Create reads this, so it must be assigned before Create runs.
	/// </summary>
	public GuiMainMenu.TabKind m_Kind = GuiMainMenu.TabKind.Max;

	public override void Create(GameObject itemPrefab)
	{
		base.Create(itemPrefab);
		m_bEnableButtonSE = false;
		string[] texts, icons;
		Ixrelin.Gui.GuiManager.MenuMode[] modes;
		Ixrelin.Gui.GuiManager.Instance.GetTabMenuTextArray( m_Kind, out modes, out texts, out icons );
		// The Home tab gets no entries: nulling texts skips the loop, but the panel settings after
		// it are still applied.
		if( m_Kind == GuiMainMenu.TabKind.Home ) {
			texts = null;
		}
		if( texts != null ) {
			// For example, 4 texts give 6 iterations and 9 texts give 9.
			int count = Mathf.Max( MIN_ITEM_COUNT, texts.Length );
			for( int i = 0; i < count; i++ )
			{
				// Slots past the end of the modes array get Max_CardMenu, which matches no case
				// below, so they are always kept as padding items.
				Ixrelin.Gui.GuiManager.MenuMode mode = i < modes.Length ? modes[i] : Ixrelin.Gui.GuiManager.MenuMode.Max_CardMenu;
				// Each case either continues, so the slot gets no item at all, or breaks, so it is
				// kept; Credit and SkillCard are dropped unconditionally.
				switch( mode )
				{
				case Ixrelin.Gui.GuiManager.MenuMode.Inquiry:
					if( !Ixrelin.Db.Api.IsSupportMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.FaceBook:
					if( !Ixrelin.Db.Api.IsFaceBookMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.Credit:
					continue;
				case Ixrelin.Gui.GuiManager.MenuMode.BuyLicense:
					if( !Ixrelin.Db.Api.IsLiceneMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.ClearSaveData:
					if( !Ixrelin.Db.Api.IsResetSaveData() || Ixrelin.Db.Api.IsTestingMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.RelatedInformation:
					if( !Ixrelin.Db.Api.IsLinkMode() || Ixrelin.Db.Api.IsTestingMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.CodeIssuing:
					// Code issuing also needs at least one entry in the code web list, besides its
					// mode flags.
					if( !Ixrelin.Db.Api.IsCodeMode() || Ixrelin.Db.Api.IsTestingMode() || Ixrelin.Db.Api.GetWebListItem( Ixrelin.Db.Api.WebListItemType.WebListItemType_Code ).items.Count == 0 ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.PlayMovie:
					if( !Ixrelin.Db.Api.IsLobiMode() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.CardDeckParty:
					if( !Ixrelin.Db.Api.IsEnablePartyBattle() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.LoginBonusSpecial:
					if( !Ixrelin.Db.Api.HasOriginalLoginBounus() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.Stamp:
					if( !Ixrelin.Db.Api.IsEnablePartyBattle() ) continue;
					break;
				case Ixrelin.Gui.GuiManager.MenuMode.SkillCard:
					continue;
				}
				// Index -1 marks a padding slot with no text; Item.Setup then blanks its title and
				// hides its frame sprites.
				int index = i < texts.Length ? i : -1;
				GuiFieldSubMenuList.Item item = new GuiFieldSubMenuList.Item( index, mode );
				AddItem( item );
				if( index != -1 ) {
					// icons is indexed with the same i as texts, so it is expected to be at least
					// as long as texts.
					_SetUpButton( item.gameObject, gameObject, CLICK_BUTTON_FUNC, new Ixrelin.Gui.GuiText( texts[i] ).GetText(), "Button" );
					item.Icon.spriteName = icons[i];
				}
			}
		}
		m_Panel.widgetsAreStatic = false;
		m_CenterOnChild.enabled = false;
	}
	protected override void _OnUpdate()
	{
		base._OnUpdate();
	}
	/// <summary>
	/// Linear search that returns the first item with the given mode, or -1 if none; every item is
	/// cast to this list's Item type.
	/// </summary>
	public int _GetIndex( Ixrelin.Gui.GuiManager.MenuMode mode )
	{
		for( int i = 0; i < ItemCount; i++ )
		{
			GuiFieldSubMenuList.Item item = base.GetItem( i ) as GuiFieldSubMenuList.Item;
			if( item.menuMode == mode ) {
				return i;
			}
		}
		return -1;
	}
	public GuiFieldSubMenuList.Item GetItem( Ixrelin.Gui.GuiManager.MenuMode mode )
	{
		int index = _GetIndex( mode );
		if( index != -1 ) {
			GuiFieldSubMenuList.Item item = base.GetItem( index ) as GuiFieldSubMenuList.Item;
			return item;
		}
		return null;
	}
	/// <summary>
	/// Stores -1 when the mode has no item in the list.
	/// </summary>
	public void SetClickItemIndex( Ixrelin.Gui.GuiManager.MenuMode mode )
	{
		ClickItemIndex = _GetIndex( mode );
	}

	public class Item : GuiBaseList.Item
	{
		UILabel m_LabelTitle;
		UILabel m_LabelNum;
		UISprite m_Icon;
		Ixrelin.Gui.BadgeDisplayItem m_Badge;
		Ixrelin.Gui.LockBadgeDisplayItem m_LockBadge;
		/// <summary>
		/// Placeholder until the constructor assigns the real mode.
		/// </summary>
		Ixrelin.Gui.GuiManager.MenuMode m_MenuMode = Ixrelin.Gui.GuiManager.MenuMode.Begin_CardMenu;
		int m_Index = -1;
		bool m_bEnableMenu = true;
		/// <summary>
		/// Two markers, placed near the top and bottom of the icon in Setup.
		/// </summary>
		UIWidget[] m_VisibleSprites = new UIWidget[2];

		public Item( int index, Ixrelin.Gui.GuiManager.MenuMode menuMode )
		{
			m_Index = index;
			m_MenuMode = menuMode;
		}
		public override void Setup (GameObject owner, GameObject go)
		{
			base.Setup (owner, go);
			m_LabelTitle = Ixrelin.Gui.Util.GetComponent<UILabel>( go, "Label" );
			m_LabelNum= Ixrelin.Gui.Util.GetComponent<UILabel>( go, "Label_Num" );
			m_Icon = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Icon" );

			// Depth + 2 draws both badges above the icon; the count starts at -1, the same value
			// SetEnableMenu assigns when disabling.
			m_Badge = Ixrelin.Gui.BadgeDisplayItem.Create( m_Icon.gameObject, m_Icon.depth + 2, new Vector2( 32f, 32f ) );
			m_Badge.SetCount( -1 );

			m_LockBadge = Ixrelin.Gui.LockBadgeDisplayItem.Create( m_Icon.gameObject, m_Icon.depth + 2, new Vector2( 32f, 32f ) );
			m_LockBadge.SetEnable( false );

			GameObject gameObj = null;
			UIWidget widget;
			int size = 8;
			// Half the icon height; markers sit size (8) pixels inside the top and bottom edges,
			// e.g. a 64-high icon gives h = 32 and markers at y = 24 and y = -24.
			float h = ( m_Icon.height / 2 );
				// UP
				gameObj = Ixrelin.Gui.GuiManager.Instance.CreateGameObject( "__VisibleSpriteUp" );
				Ixrelin.Effect.Util.SetParent( gameObj, m_Icon.gameObject, true );
				gameObj.transform.localPosition = new Vector3( 0, h-size );
				m_VisibleSprites[0] = widget = Ixrelin.Gui.Util.CreateDummyWidget( gameObj );
				widget.height = size;
				widget.width = size;
				// Down
				gameObj = Ixrelin.Gui.GuiManager.Instance.CreateGameObject( "__VisibleSpriteDown" );
				Ixrelin.Effect.Util.SetParent( gameObj, m_Icon.gameObject, true );
				gameObj.transform.localPosition = new Vector3( 0, -h+size );
				m_VisibleSprites[1] = widget = Ixrelin.Gui.Util.CreateDummyWidget( gameObj );
				widget.height = size;
				widget.width = size;

			// A third 64x64 marker hangs 20 pixels below the number label and is not kept in
			// VisibleSprites.
			gameObj = Ixrelin.Gui.GuiManager.Instance.CreateGameObject( "__VisibleSprite" );
			Ixrelin.Effect.Util.SetParent( gameObj, m_LabelNum.gameObject, true );
			gameObj.transform.localPosition = new Vector3( 0, -20 );
			widget = Ixrelin.Gui.Util.CreateDummyWidget(gameObj);
			widget.height = widget.width = 64;
			
			Ixrelin.Gui.Util.SetText( m_LabelNum);
			// Padding slot: its title is reset and every Sprite_IconWaku child is hidden.
			if( m_Index == -1 )
			{
				Ixrelin.Gui.Util.SetText( m_LabelTitle );
				Ixrelin.Gui.Util.SetActive( Ixrelin.Gui.Util.FindAllChildrenGameObject( gameObject, "Sprite_IconWaku" ), false );
			}
		}
		public UISprite Icon { get { return m_Icon; } }
		public UILabel LabelNum { get { return m_LabelNum; } }
		public Ixrelin.Gui.BadgeDisplayItem Badge { get { return m_Badge; } }
		public UIWidget[] VisibleSprites { get { return m_VisibleSprites; } }
		public Ixrelin.Gui.GuiManager.MenuMode menuMode { get { return m_MenuMode; } }
		public bool IsEnableMenu { get { return m_bEnableMenu; } }

		/// <summary>
		/// Disabling grays the labels and icon, shows the lock badge and resets the count badge to
		/// -1; enabling does not restore a count, so the caller must set it again.
		/// </summary>
		public void SetEnableMenu( bool bEnable )
		{
			Color color = bEnable ? Color.white : Color.gray;
			m_bEnableMenu = bEnable;
			Ixrelin.Gui.Util.SetColor( m_LabelNum, color );
			Ixrelin.Gui.Util.SetLabelEffectColor( m_LabelNum, color );
			Ixrelin.Gui.Util.SetColor( m_LabelTitle, color );
			Ixrelin.Gui.Util.SetLabelEffectColor( m_LabelTitle, color);
			Ixrelin.Gui.Util.SetColor( m_Icon, color );
			m_LockBadge.SetEnable( bEnable ? false : true );
			if( bEnable ) {
				return;
			}
			else {
				m_Badge.SetCount( -1 );
			}
		}
	}
}
