/*
 * Builds and fills the list rows and party card decks that the quest reception screen shows for
 * raid battle quests. g_RaidBattleQuestScrollItem finds its labels and sprites under a row object
 * once, in its constructor. Set then copies a quest's stats, clear flag, term text and one or two
 * summon banners into them, and OnUpdate refreshes the term text and applies banner atlases.
 * g_RaidBattleQuestCardDeckBase builds four card thumbnails, one per party slot. It fills them
 * from the current local party (SetCurrent) or from a saved party header (Set), which also drives
 * ready-status labels for slots 1 to 3. SearchQuest here only declares layout constants and
 * fields.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Party;
using Gui = Ixrelin.Gui;
using Party = Ixrelin.Party;
using Db = Ixrelin.Db;
using Effect = Ixrelin.Effect;
using DataSheet = Ixrelin.DataSheet;

public partial class GuiQuestReception : GuiBaseMenu
{
	public partial class g_RaidBattleQuestScrollItem
	{
		/// <summary>
		/// Widgets of one summon banner. This is a struct, so it is only changed in place through
		/// the field or array element that holds it; calling Create or Set on a local copy would
		/// leave the stored one untouched.
		/// </summary>
		public struct BannerInfo
		{
			public UILabel m_Label_Title;
			public UILabel m_Label_Enemy;
			public UISprite m_SpriteBanner;
			public UISprite m_SpriteBase;
			public UISprite m_SpriteIcon_Type1;
			public UISprite m_SpriteIcon_Type2;

			private UILabel m_Label_Support;
			/// <summary>
			/// The support label's position and height as found in Create, kept so that Set can
			/// offset from them instead of from a position that an earlier Set already moved.
			/// </summary>
			private Vector3 m_Label_SupportPos;
			private int m_Label_SupportHeight;
			private GuiQuestReception.SummonLabelTouchEvent m_SummonLabelTouchEvent;

			/// <summary>
			/// strTitle, strEnemy and strBanner are child names under go. The base sprite, both
			/// type icons and the optional support label must be children of the enemy label.
			/// Create must run before Set, because Set uses the touch event made here.
			/// </summary>
			public void Create( GameObject go, string strTitle, string strEnemy, string strBanner )
			{
				m_Label_Title = Gui.Util.GetComponent<UILabel>( go, strTitle, true );
				m_Label_Enemy = Gui.Util.GetComponent<UILabel>( go, strEnemy, true );
				m_SpriteBanner = Gui.Util.GetComponent<UISprite>( go, strBanner, true );

				m_SpriteBase = Gui.Util.GetComponent<UISprite>( m_Label_Enemy.gameObject, "Base", true );
				m_SpriteIcon_Type1 = Gui.Util.GetComponent<UISprite>( m_Label_Enemy.gameObject, "Icon_Type1", true );
				m_SpriteIcon_Type2 = Gui.Util.GetComponent<UISprite>( m_Label_Enemy.gameObject, "Icon_Type2", true );
				m_Label_Support = Gui.Util.GetComponent<UILabel>( m_Label_Enemy.gameObject, "Label_Support", true );
				// The support label may be missing; each later use checks it first.
				if( m_Label_Support )
				{
					m_Label_SupportPos = m_Label_Support.transform.localPosition;
					m_Label_SupportHeight = m_Label_Support.height;
				}

				// The second type icon stays hidden. Set draws the support icons as sprite macros
				// inside the support label instead.
				Gui.Util.SetEnable( m_SpriteIcon_Type2, false );

				// The icons lose their own colliders, leaving the collider added to the enemy
				// label below as the touch target for the whole enemy area.
				Gui.Util.RemoveComponent<BoxCollider>( m_SpriteIcon_Type1.gameObject, true );
				Gui.Util.RemoveComponent<BoxCollider>( m_SpriteIcon_Type2.gameObject, true );

				// The collider follows the label's size plus 80 by 70 of padding, and is refitted
				// whenever the text changes.
				BoxCollider collider = m_Label_Enemy.gameObject.AddComponent<BoxCollider>();
				m_Label_Enemy.boxColliderAddSize = new Vector3( 80.0f, 70.0f );
				m_Label_Enemy.autoResizeBoxCollider = true;
				m_Label_Enemy.ResizeCollider();

				m_SummonLabelTouchEvent = GuiQuestReception.CreateSummonLabelTouchEvent( collider.gameObject );
			}

			/// <summary>
			/// idx picks the summon row in the quest's two-dimensional arrays. Sprite column 0 is
			/// the main type icon and columns 2 and 3 are support icons. Attribute column 0 tints
			/// the base sprite, and columns 1 and 2 tint the support icons.
			/// </summary>
			public void Set( PartyManager.PartyQuest quest, int idx )
			{
				Gui.Util.SetText( m_Label_Title, Gui.Util.GetGuiText( quest.title ), true );
				Gui.Util.SetText( m_Label_Enemy, Gui.Util.GetSummonElementAttributeLabel( quest, idx, true, true, false, SUMMON_TYPE_ICON_SIZE ), true );

				Gui.Util.SetSprite( m_SpriteIcon_Type1, quest.summon_enemytype_spritenames[idx, 0] );

				m_SummonLabelTouchEvent.Set( quest, idx );
				// The label text was just replaced, so the collider is refitted to the new text
				// size.
				m_Label_Enemy.ResizeCollider();

				Ixrelin.Battle.ElementAttributeType attribute;
				Color color;

				attribute = quest.summon_attributes[idx, 0];
				color = Gui.Util.GetSummonElementAttributeColor( attribute );
				Gui.Util.SetColor( m_SpriteBase, color );

				string summonAttributeStr = string.Empty;
				// i = 0 pairs sprite column 2 with attribute column 1, and i = 1 pairs column 3
				// with attribute 2. Empty sprite names are skipped, so with no support icons the
				// support label gets an empty string.
				for( int i = 0; i < 2; ++i )
				{
					string icon = quest.summon_enemytype_spritenames[idx, i + 2];
					if( string.IsNullOrEmpty( icon ) )
						continue;

					attribute = quest.summon_attributes[idx, i + 1];
					color = Gui.Util.GetSummonElementAttributeIconColor( attribute );
					summonAttributeStr += Gui.Util.CreateSpriteMacro( 
						GuiManager.AtlasResource.ResidentIcon, 
						icon, 
						SUMMON_TYPE_ICON_SIZE, 
						SUMMON_TYPE_ICON_SIZE,
						color.r,
						color.g,
						color.b
					);
				}
				Gui.Util.SetText( m_Label_Support, Gui.Util.GetGuiText( summonAttributeStr ), true );

				// Offsets from the size recorded in Create. If the height grows from 30 to 60, y
				// drops by 30 from the original position. If it is unchanged, the label returns to
				// where it started, so repeated calls don't add up.
				if( m_Label_Support )
					m_Label_Support.transform.localPosition = m_Label_SupportPos - new Vector3( 0, m_Label_Support.height - m_Label_SupportHeight );
			}

			/// <summary>
			/// The banner sprite is enabled only when SetAtlas reports success with the atlas that
			/// the banner manager returns for id. Until then it stays hidden, and polling each
			/// frame shows it once that succeeds.
			/// </summary>
			public void OnUpdate( int id )
			{
				bool bIsBanner = false;
				if( Gui.Util.SetAtlas( m_SpriteBanner, GuiManager.Instance.QuestBannerManager.GetAtlas( id ) ) )
					bIsBanner = true;
				Gui.Util.SetEnable( m_SpriteBanner, bIsBanner );
			}


			/// <summary>
			/// Points the banner sprite back at the resident atlas so it no longer uses the quest
			/// banner atlas.
			/// </summary>
			public void ClearBanner()
			{
				Gui.Util.SetAtlas( m_SpriteBanner, GuiManager.Instance.GetAtlas( GuiManager.AtlasResource.ResidentAtlas ) );
			}

			public void OnDelete()
			{
				// Must run before m_SpriteBanner is set to null below.
				this.ClearBanner();
				m_Label_Title = null;
				m_Label_Enemy = null;
				m_SpriteBanner = null;
				m_SpriteBase = null;
				m_SpriteIcon_Type1 = null;
				m_SpriteIcon_Type2 = null;
				m_Label_Support = null;
			}
		}

		/// <summary>
		/// Index 0 is the root used for single-summon quests ("Banner") and index 1 the root for
		/// two-summon quests ("Banner2").
		/// </summary>
		private GameObject[] m_BannerObjs = new GameObject[2];
		private BannerInfo m_BannerInfo = new BannerInfo();
		/// <summary>
		/// Both entries live under "Banner2" and share its "Label_Title". Entry 1 uses
		/// "Label_Enemy2" and "Banner3" for the second summon.
		/// </summary>
		private BannerInfo[] m_BannerInfos = new BannerInfo[2];

		/// <summary>
		/// Set by _UpdateTermLabel when the term is neither enabled nor in notice, or when the time
		/// limit is over. It is reset on each refresh.
		/// </summary>
		public bool IsUpdateTerm { get { return m_bIsUpdateTerm; } }

		/// <summary>
		/// Looks up every widget of the row once by child name. Set and OnUpdate only write into
		/// these references afterwards.
		/// </summary>
		public g_RaidBattleQuestScrollItem( GameObject go )
		{
			m_Label_Lv = Gui.Util.GetComponent<UILabel>( go, "Label_Lv", true );
			m_Label_Date = Gui.Util.GetComponent<UILabel>( go, "Label_Date", true );

			m_Skin = new BaseSkin( go );
			// Registers three outline colours for the date label with the skin. _SetUpTermLabel
			// later picks skin index 0 or 1.
			m_Skin.RegisterLabelOutLine( m_Label_Date, Gui.Util.GetColor( 0, 80, 255, 255 ), Gui.Util.GetColor( 0, 160, 255, 255 ), Gui.Util.GetColor( MAX_READY_OK_SECONDS, 240, 255, 255 ) );

			// CLEAR
			m_Label_Clear = Gui.Util.GetComponent<UILabel>( go, "Label_Clear", true );
			Gui.Util.SetText( m_Label_Clear, Gui.Util.GetGuiText( "$quest_rece_013" ), true );

			// スタミナ
			GameObject icon = Gui.Util.FindAllChildrenGameObject( go, "Icon_Stamina" );
			Gui.Util.SetText( Gui.Util.GetComponent<UILabel>( icon, "Label" ), Gui.Util.GetGuiText( "$quest_rece_046" ), true );
			m_LabelStamina = Gui.Util.GetComponent<UILabel>( icon, "Labe_Num" );

			// バトル数
			icon = Gui.Util.FindAllChildrenGameObject( go, "Icon_Battle" );
			Gui.Util.SetText( Gui.Util.GetComponent<UILabel>( icon, "Label" ), Gui.Util.GetGuiText( "$area_inf_bt" ), true );
			m_LabelBattle = Gui.Util.GetComponent<UILabel>( icon, "Label_Num" );

			// 時間
			icon = Gui.Util.FindAllChildrenGameObject( go, "Icon_Time" );
			Gui.Util.SetText( Gui.Util.GetComponent<UILabel>( icon, "Label" ), Gui.Util.GetGuiText( "$quest_rece_072" ), true );
			m_LabelTime = Gui.Util.GetComponent<UILabel>( icon, "Label_Num" );

			// Lv
			m_Label_LvLimit = Gui.Util.GetComponent<UILabel>( go, "Label_LvLimit", true );

			m_Button_ItemObj = Gui.Util.FindAllChildrenGameObject( go, "Button_Item" );
			// The material touch event is attached to the item button here. Set supplies its
			// quest.
			m_QuestMaterialTouchEvent = GuiQuestReception.CreateMaterialTouchEvent( m_Button_ItemObj );

			// バナー
			icon = Gui.Util.FindAllChildrenGameObject( go, "Banner", true );
			m_BannerObjs[0] = icon;
			// The single-summon banner is built from the "Banner" root, which Set shows only when
			// summon_count is 1.
			m_BannerInfo.Create( icon, "Label_Title", "Label_Enemy", "Banner" );

			icon = Gui.Util.FindAllChildrenGameObject( go, "Banner2", true );
			m_BannerObjs[1] = icon;
			Gui.Util.SetActive( icon, true );
			m_BannerInfos[0] = new BannerInfo();
			m_BannerInfos[0].Create( icon, "Label_Title", "Label_Enemy", "Banner2" );
			m_BannerInfos[1] = new BannerInfo();
			m_BannerInfos[1].Create( icon, "Label_Title", "Label_Enemy2", "Banner3" );

			// extra
			GameObject go_btn = m_ButtonObj = Gui.Util.FindAllChildrenGameObject( go, "Button" );
			m_Buttons = go_btn.GetComponentsInChildren<UIButton>();
		}

		/// <summary>
		/// data is optional. When it is null, the level limit label is hidden. m_ItemInfo is
		/// assigned first because _SetUpTermLabel reads the quest from it.
		/// </summary>
		public void Set( GuiQuestList.ItemInfo info, PartyHeaderSaveData data = null )
		{
			m_ItemInfo = info;
			m_bIsUpdateTerm = false;
			_SetUpTermLabel();
			// Asks the banner manager to load every thumbnail id. OnUpdate applies each atlas once
			// SetAtlas succeeds.
			for( int j = 0; j < info.m_ThumIds.Length; j++ )
			{
				GuiManager.Instance.QuestBannerManager.LoadRequest( info.m_ThumIds[j] );
			}

			Gui.Util.SetText( m_LabelBattle, Gui.Util.GetBattleCountStr( info.m_Quest.battle_count ), true );
			Gui.Util.SetText( m_LabelStamina, Gui.Util.GetStaminaCostStr( info.m_Quest.battle_stamina ), true );
			Gui.Util.SetText( m_LabelTime, Gui.Util.GetLimitTimeStr( info.m_Quest.battle_time_second / MAX_READY_OK_SECONDS ), true );
			Gui.Util.SetText( m_Label_Lv, Gui.Util.GetQuestLevelStr( info.m_Quest.level ), true );
			// The date label is cleared first. For quests without a term it stays empty, because
			// _UpdateTermLabel returns early when m_TermStringTime is null.
			Gui.Util.SetText( m_Label_Date );
			Gui.Util.SetActive( m_Label_Clear.gameObject, info.m_Quest.clear );

			// summon_count 1 shows only the first root and 2 only the second. Any other count
			// hides both.
			Gui.Util.SetActive( m_BannerObjs[0], info.m_Quest.summon_count == 1 );
			Gui.Util.SetActive( m_BannerObjs[1], info.m_Quest.summon_count == 2 );

			this._UpdateTermLabel();

			if( m_Label_LvLimit )
			{
				// A saved level of 25 shows "25". With no data, or a level of 0, the display text
				// of "$quest_rece_054" is used instead. That text is appended to the display text
				// of "$quest_rece_095".
				int level = data == null ? 0 : ( int )data.level;
				string str = (0 < level) ? level.ToString( ) : Gui.Util.GetGuiText( "$quest_rece_054" ).GetDisplayText();
				Gui.Util.SetActive( m_Label_LvLimit, ( data != null ) );
				Gui.Util.SetText( m_Label_LvLimit, Gui.Util.GetGuiText( Gui.Util.GetGuiText( "$quest_rece_095" ).GetDisplayText( ) + str ), true );
			}

			// With summon_count 1 this fills m_BannerInfo and m_BannerInfos[0]. With 2 it also
			// fills m_BannerInfos[1] from summon row 1.
			for( int i = 0; i < info.m_Quest.summon_count; ++i )
			{
				if( i == 0 )
					m_BannerInfo.Set( info.m_Quest, 0 );
				m_BannerInfos[i].Set( info.m_Quest, i );
			}

			if( m_QuestMaterialTouchEvent )
				m_QuestMaterialTouchEvent.m_Quest = info.m_Quest;
		}

		/// <summary>
		/// Does nothing until Set has supplied m_ItemInfo, or after OnDelete has cleared it.
		/// </summary>
		public void OnUpdate()
		{
			if( this.m_ItemInfo == null )
				return;

			this._UpdateTermLabel();

			// m_ThumIds is indexed by summon index, so it needs at least summon_count entries.
			for( int i = 0; i < m_ItemInfo.m_Quest.summon_count; ++i )
			{
				if( i == 0 )
					m_BannerInfo.OnUpdate( m_ItemInfo.m_ThumIds[i] );
				m_BannerInfos[i].OnUpdate( m_ItemInfo.m_ThumIds[i] );
			}
		}

		/// <summary>
		/// Resets every banner, not just the ones the current quest uses.
		/// </summary>
		public void ClearBanner()
		{
			for( int i = 0; i < m_BannerInfos.Length; ++i )
			{
				if( i == 0 )
					m_BannerInfo.ClearBanner();
				m_BannerInfos[i].ClearBanner();
			}
		}

		/// <summary>
		/// Needs m_ItemInfo to be set. For a term quest it keeps the term time, builds a time limit
		/// from its end time, and picks skin 0 while the term is enabled or 1 otherwise. For other
		/// quests both references become null, which turns _UpdateTermLabel into a no-op.
		/// </summary>
		private void _SetUpTermLabel()
		{
			Party.PartyManager.PartyQuest quest = this.m_ItemInfo.m_Quest;
			if( quest.IsTermQuest() )
			{
				m_TermStringTime = quest.GetTermTime();
				m_TimeLimitInfo = new GuiReplacementItemsList.TimeLimitInfo();
				m_TimeLimitInfo.Set( m_TermStringTime.end_time );
				this.m_Skin.SetSkin( this.m_ItemInfo.m_Quest.IsEnableTerm() ? 0 : 1 );
			}
			else
			{
				this.m_TermStringTime = null;
				this.m_TimeLimitInfo = null;
			}
		}
		/// <summary>
		/// Three cases. While the term is enabled the text comes from the time limit with
		/// "$quest_rece_114". During notice it uses "$quest_rece_113". Otherwise it uses the fixed
		/// key "$quest_rece_091" and raises m_bIsUpdateTerm. An expired time limit raises the flag
		/// in every case.
		/// </summary>
		private void _UpdateTermLabel()
		{
			if( this.m_ItemInfo == null || this.m_TermStringTime == null )
				return;

			string stringId = null;
			bool bEnableTerm = this.m_ItemInfo.m_Quest.IsEnableTerm();
			bool bNoticeTerm = this.m_ItemInfo.m_Quest.IsNoticeTerm();

			m_bIsUpdateTerm = false;

			if( bEnableTerm )
			{
				stringId = this.m_TimeLimitInfo.GetText( "$quest_rece_114" ).GetDisplayText();
			}
			else if( bNoticeTerm )
			{
				stringId = this.m_TimeLimitInfo.GetText( "$quest_rece_113" ).GetDisplayText();
			}
			else
			{
				m_bIsUpdateTerm = true;
				stringId = "$quest_rece_091";
			}

			if( this.m_TimeLimitInfo.IsTimeOver )
				m_bIsUpdateTerm = true;

			Gui.Util.SetText( m_Label_Date, Gui.Util.GetGuiText( stringId ), true );
		}

		/// <summary>
		/// After this, OnUpdate returns early because m_ItemInfo is null, and Set needs the nulled
		/// widgets, so the row is finished.
		/// </summary>
		public void OnDelete()
		{
			m_LabelStamina = null;
			m_LabelBattle = null;
			m_LabelTime = null;
			m_Label_Clear = null;
			m_Label_Lv = null;
			m_Label_Date = null;
			for( int i = 0; i < m_BannerObjs.Length; ++i )
				m_BannerObjs[i] = null;
			m_BannerObjs = null;
			m_BannerInfo.OnDelete();
			for( int i = 0; i < m_BannerInfos.Length; ++i )
				m_BannerInfos[i].OnDelete();
			m_BannerInfos = null;
			m_ButtonObj = null;
			m_Button_ItemObj = null;

			m_ItemInfo = null;
			m_QuestMaterialTouchEvent = null;
		}
	}

	public class g_RaidBattleQuestCardDeckBase
	{
		/// <summary>
		/// One party slot: the name label, a type label and sprite shown when the slot is empty,
		/// and the card thumbnail with its info.
		/// </summary>
		public struct PlayerInfo
		{
			public UILabel m_Label_Name;
			public UILabel m_LabelType;
			public UISprite m_SpriteType;
			public GuiCardThumbnailList.Item m_Item;
			public GuiCardThumbnailList.ItemInfo m_ItemInfo;
			public MemberDeckTouchEvent m_MemberDeckTouchEvent;

			private int           m_Index;
			private GameObject    m_ContainerObj;

			/// <summary>
			/// idx is the zero-based slot. Child names use idx + 1, so slot 0 reads "Label_Name1".
			/// The deepest widget depth is measured before the card is added, and SetupSort uses it
			/// below.
			/// </summary>
			public void Create( int idx, GameObject rootObj, GameObject backObj, GameObject containerObj )
			{
				int nIndex = idx + 1;

				int biggestDepth = Gui.Util.GetBiggestWidgetDepth( containerObj );

				m_Index       = idx;
				m_ContainerObj = containerObj;

				m_Label_Name = Gui.Util.GetComponent<UILabel>( backObj, "Label_Name" + nIndex, false );
				UILabel label_No = Gui.Util.GetComponent<UILabel>( backObj, "Label_No" + nIndex, false );
				m_LabelType  = Gui.Util.GetComponent<UILabel>( containerObj, "Label"  , false );
				m_SpriteType = Gui.Util.GetComponent<UISprite>( containerObj, "Base", false );

				Gui.Util.SetText( m_Label_Name );
				// Builds the key from the slot: idx 0 gives "$quest_rece_019" and idx 3 gives
				// "$quest_rece_022".
				Gui.Util.SetText( label_No, Gui.Util.GetGuiText( "$quest_rece_0" + ( 19 + idx ).ToString( "D2" ) ), true );

				// カードを作成
				GameObject pref = Gui.Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString() );
				GameObject item_parent_go = Gui.Util.FindAllChildrenGameObject( containerObj, "Grid", true ); // item_parent_goの下にカードのオブジェクトを作成
				GuiCardThumbnailList.Item item = new GuiCardThumbnailList.Item( idx );
				GameObject card_go = Gui.Api.Instantiate( pref );
				// The card is created against rootObj first, then moved under the container's
				// Grid.
				item.Create( rootObj, card_go );
				Effect.Util.SetParent( card_go, item_parent_go, true );
				Gui.Util.SetActive( item.gameObject, true );

				item.CardDisplayItem.CreateStatus();
				item.CardDisplayItem.CreatePointUp();
				item.CardDisplayItem.IsEnableRole = true;
				// 編成条件を表示していない
				item.CardDisplayItem.DeleteStatus( GuiQuestReception.s_PartyNeedTypes );
				// カード欠け表示させない
				Gui.Util.SetEnable( item.CardDisplayItem.BasePlate, false );

				// The type label and sprite are moved under the card's base plate, so they sit
				// inside the card frame.
				Effect.Util.SetParent( m_LabelType.gameObject, item.CardDisplayItem.BasePlate.gameObject, true );
				Effect.Util.SetParent( m_SpriteType.gameObject, item.CardDisplayItem.BasePlate.gameObject, true );

				Gui.Api.SetupSort( item.gameObject, biggestDepth );
				this.m_Item = item;

				this.m_ItemInfo = new GuiCardThumbnailList.ItemInfo();
				this.m_ItemInfo.IsUpdateGetCard = false;
			}

			/// <summary>
			/// Wires the card button to a method on target named by slot. For example, slot 2 calls
			/// "__OnClickPartyMember_2".
			/// </summary>
			public void CreateClickParts( MonoBehaviour target )
			{
				Gui.Util.SetUpButton( this.m_Item.CardDisplayItem.ButtonObj, target.gameObject, "__OnClickPartyMember_" + m_Index, string.Empty, this.m_Item.CardDisplayItem.ButtonObj.name );
			}
			/// <summary>
			/// Returns early if a tooltip already exists, so repeated calls add nothing. It also
			/// removes UIDragScrollView from the card button.
			/// </summary>
			public void CreateMemberDeckToolTip()
			{
				if( this.m_MemberDeckTouchEvent )
					return;
				this.m_MemberDeckTouchEvent = GuiQuestReception.CreateMemberDeckTouchEvent( this.m_Item.CardDisplayItem.ButtonObj );
				Gui.Util.RemoveComponent<UIDragScrollView>( this.m_Item.CardDisplayItem.ButtonObj, true );
			}



			/// <summary>
			/// isInstantiate is read before SetJobCard, so it records whether the slot was empty
			/// before this call. The sound logic below compares that with the new card.
			/// </summary>
			public void Set( Db.DbManager.JobCardInfo jobCard, Party.Api.PARTY_SLOT_TYPE roleType, PartyHeaderSaveData saveData = null, bool bIsPlaySE = true )
			{
				bool bIsNoneCard = (jobCard == null);
				bool bIsUserCard = (jobCard != null && roleType == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_MY);
				bool isInstantiate = ( this.m_ItemInfo.JobCard == null );
				string labelString;
				string spriteString;
				Color color;

				//サポートメンバーデッキにセットされている武器情報を取得しジョブ職を取得
				DataSheet.HashedSheet.HashedRecord dateConntentRole = saveData != null && 0 < saveData.party_deck_slot[m_Index] ? Db.Api.GetEquipmentDatasheetElemSlot( saveData.party_deck_slot[m_Index], Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB ) : null;
				DataSheet.RecordSheet9.Record roleInfo = dateConntentRole != null ? DataSheet.RecordSheet9.Find( dateConntentRole.GetKey() ) : null;

				Gui.Util.GetSlotInfo( roleType, out labelString, out spriteString, out color, false );

				// クリック可能なボタンのStatic情報を更新
				if( m_MemberDeckTouchEvent )
					m_MemberDeckTouchEvent.Set( jobCard != null ? saveData : null, m_Index );

				// With no save data, the player's own slot shows the role from
				// GuiQuestReception.DeckJobCard.
				if( roleType == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_MY && saveData == null )
					roleInfo = GuiQuestReception.DeckJobCard;

				m_ItemInfo.SetJobCard( jobCard );
				m_Item.SetItem( m_Index, m_ItemInfo );
				m_Item.CardDisplayItem.SetStatus( GuiCardThumbnailList.StatusType.Max, m_ItemInfo, GuiSortCardWindow.SortKind.Rare );
				m_Item.CardDisplayItem.SetRoleIcon( roleInfo );
				// The frame stays enabled, but is fully transparent when the slot has no card.
				Gui.Util.SetAlpha( m_Item.CardDisplayItem.Frame, bIsNoneCard ? 0 : 1 ); // 武器未装備時Frameを非表示
				Gui.Util.SetEnable( m_Item.CardDisplayItem.Frame, true );                  // 装備時有効化

				Gui.Util.SetText( m_Label_Name, Gui.Util.GetGuiText( bIsUserCard ? Gui.Api.GetUserName( true ) : string.Empty ), false );
				// The slot type label and sprite are shown only for an empty slot.
				Gui.Util.SetEnable( m_LabelType, bIsNoneCard );
				Gui.Util.SetText( m_LabelType, Gui.Util.GetGuiText( labelString ), true );
				Gui.Util.SetLabelEffectColor( m_LabelType, color );
				Gui.Util.SetEnable( m_SpriteType, bIsNoneCard );
				Gui.Util.SetSprite( m_SpriteType, spriteString );

				// カード編成時の効果音を再生（サポートメンバーを除く）
				if( m_Index != 0 && bIsPlaySE )
				{
					// Slot 0 never plays a sound. Empty to filled plays victory03 when the saved
					// party is all ready, or the equip sound otherwise. Filled to empty plays the
					// party-out sound. Filled to filled and empty to empty stay silent.
					if( isInstantiate )
					{
						// カード編成
						// パーティメンバーが揃っているときは特別な効果音を鳴らす
						if( !bIsNoneCard )
							Gui.Api.PlaySE( (saveData != null && saveData.IsReadyAllMember()) ? Gui.Constants.SoundEffectKind.victory03 : Gui.Constants.SoundEffectKind.system_se_Equip_01, false );
					}
					else
					{
						// カード編成外し
						if( bIsNoneCard )
							Gui.Api.PlaySE( Gui.Constants.SoundEffectKind.system_se_party_out, false );
					}
				}
			}

			public void OnDelete()
			{
				m_Label_Name = null;
				m_LabelType = null;
				m_SpriteType = null;
				m_Item = null;
				m_ItemInfo = null;
				m_MemberDeckTouchEvent = null;
			}
		}

		/// <summary>
		/// m_StampTransformArray holds each slot's type sprite transform, which now sits under the
		/// card base plate.
		/// </summary>
		private GameObject    m_Obj;
		public  UILabel       m_Label_Title;
		public  PlayerInfo[]  m_PlayerInfos;
		public  Transform[]   m_StampTransformArray;
		private GameObject    m_ReadyObj;
		/// <summary>
		/// Ready-status labels for slots 1 to 3 only, so slot i uses entry i - 1.
		/// </summary>
		private UILabel[]     m_LabelMemberStatusArray;

		private bool m_bIsEnablePartyStatus = false;
		/// <summary>
		/// A slot index whose status label is suppressed, or -1 for none.
		/// </summary>
		private int m_EnableConfirmButtonIndex = -1;

		public bool IsEnablePartyStatus { get { return m_bIsEnablePartyStatus; } set { m_bIsEnablePartyStatus = value; } }
		public int EnableConfirmButtonIndex { get { return m_EnableConfirmButtonIndex; } set { m_EnableConfirmButtonIndex = value; } }

		/// <summary>
		/// parent receives the click callbacks. Drag, click and tooltip support are optional per
		/// deck.
		/// </summary>
		public g_RaidBattleQuestCardDeckBase( MonoBehaviour parent, GameObject go, bool bIsEnableDrag = false, bool bIsEnableClick = false, bool bIsEnableMemberDeckToolTip = false )
		{
			GameObject cardBack = Gui.Util.FindAllChildrenGameObject( go, "BackgroundSub" );

			Vector2 screenSize = Gui.Util.GetScreenSize();
			
			// The "Ready" object is optional. Without it m_LabelMemberStatusArray stays null, and
			// every status update checks for that.
			m_ReadyObj = Gui.Util.FindAllChildrenGameObject( go, "Ready", true );
			if( m_ReadyObj )
			{
				Gui.Util.SetActive( m_ReadyObj, true );

				m_LabelMemberStatusArray = new UILabel[3];
				for( int i = 0; i < 3; ++i )
				{
					// i = 0 reads "Label_No2", which is slot 1's label.
					m_LabelMemberStatusArray[i] = Gui.Util.GetComponent<UILabel>( m_ReadyObj, "Label_No" + ( i + 2 ), false );
					Gui.Util.SetText( m_LabelMemberStatusArray[i] );
				}
			}

			// Title
			m_Label_Title  = Gui.Util.GetComponent<UILabel>( cardBack, "Label_Title", false );
			Gui.Util.SetText( m_Label_Title, Gui.Util.GetGuiText( "$quest_rece_018" ), true );

			m_PlayerInfos = new PlayerInfo[4];
			m_StampTransformArray = new Transform[4];
			for( int i = 0; i < 4; ++i )
			{
				int nIndex = i + 1;

				// Containers are named by one-based, two-digit slot number, "Container_01" to
				// "Container_04".
				GameObject container  = Gui.Util.FindAllChildrenGameObject( go, "Container_" + nIndex.ToString("D2"), false );

				m_PlayerInfos[i].Create( i, go, cardBack, container );

				m_StampTransformArray[i] = m_PlayerInfos[i].m_SpriteType.transform;

				if( bIsEnableClick )
					m_PlayerInfos[i].CreateClickParts( parent );
				if( bIsEnableMemberDeckToolTip )
					m_PlayerInfos[i].CreateMemberDeckToolTip();
			}

			if( bIsEnableDrag )
				Gui.Util.CreateDragDropRoot( go, 30 );
		}

		public void OnUpdate()
		{
			for( int i = 0; i < 4; ++i )
			{
   				// Copying the struct is enough here, because m_Item is a reference and the update
   				// reaches the shared card.
   				PlayerInfo info = m_PlayerInfos[i];
   				info.m_Item.OnUpdate();
			}
		}

		/// <summary>
		/// Shows the local party without save data. The player's own slots get JobCard. AI slots
		/// after slot 0 get the job card at their deck's offset, or stay empty when the offset is
		/// -1. Other slots are empty. Sounds are off and status labels are cleared.
		/// </summary>
		public void SetCurrent()
		{
			Db.DbManager.JobCardInfo jobCard = GuiQuestReception.JobCard;
			Party.Api.PARTY_SLOT_TYPE[] partySlotTypes = GuiQuestReception.PartySlotTypes;
			int[] roleDecks = Party.Api.GetPartyRoleDecks( GuiQuestReception.PartySlotIndex );
			for( int i = 0 ; i < 4 ; ++i )
			{
				PlayerInfo info = m_PlayerInfos[i];
				Db.DbManager.JobCardInfo card = (partySlotTypes[i] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_MY) ? jobCard : null;
				if( 0 < i && partySlotTypes[i] == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI )
				{
					int offset = GuiCardDeckList.GetDeckOffset( roleDecks[i], GuiCardDeckList.DeckKind.Party );
					if( offset != -1 )
						card = Gui.Util.GetJobCard( offset );
				}
				// Set only changes objects the struct refers to, so calling it on the copy still
				// updates the card.
				info.Set( card, partySlotTypes[i], null, false );
			}

			if( m_LabelMemberStatusArray != null )
			{
				for( int i = 0; i < m_LabelMemberStatusArray.Length; ++i )
				{
					Gui.Util.SetText( m_LabelMemberStatusArray[i] );
				}
			}
		}

		/// <summary>
		/// The saved header becomes the current party, and player status is calculated, before any
		/// slot is filled.
		/// </summary>
		public void Set( PartyHeaderSaveData saveData, bool bIsPlaySE = true )
		{
			Party.Api.SetCurrentPary( saveData );
			 
			Db.Api.CalcPartyPlayerStatus();

			for( int i = 0 ; i < 4 ; ++i )
			{
				PlayerInfo playerInfo     = m_PlayerInfos[i];
				// A slot's info is passed on only when it holds a job card. Otherwise the slot is
				// treated as empty.
				bool       isNone         = saveData.GetJobCardInfoSlot( i ).getJobCard() == null;
				Db.DbManager.JobCardInfo jobCardInfo = isNone ? null : saveData.GetJobCardInfoSlot( i );
				Party.Api.PARTY_SLOT_TYPE party_role_type = ( Party.Api.PARTY_SLOT_TYPE )saveData.role_type[i];
				playerInfo.Set( jobCardInfo, party_role_type, saveData, bIsPlaySE );

				// Replaces the name that PlayerInfo.Set wrote with the name stored in the header.
				Gui.Util.SetText( playerInfo.m_Label_Name, Gui.Util.GetGuiText( saveData.playerName[i] ), true );

				if( 0 < i && m_LabelMemberStatusArray != null )
				{
					UILabel _label = m_LabelMemberStatusArray[i - 1];
					PartyHeaderSaveData.ReadyPlayerStatus status = saveData.GetReadyPlayerStatus( i );
					// A status of 0 hides the label, as does IsEnablePartyStatus being false. The
					// slot equal to EnableConfirmButtonIndex is hidden too.
					bool bIsEnableLabel = (status != 0) && IsEnablePartyStatus;

					// 確定させた時はショートカットできる
					if( EnableConfirmButtonIndex == i && EnableConfirmButtonIndex != -1 )
						bIsEnableLabel = false;

					// Both OK and OK_CANCEL count as ready.
					bool bIsReady = (status == PartyHeaderSaveData.ReadyPlayerStatus.ReadyPlayerStatus_OK || status == PartyHeaderSaveData.ReadyPlayerStatus.ReadyPlayerStatus_OK_CANCEL);

					// Ready shows "$quest_rece_119" for AI slots or "$quest_rece_105" for others,
					// tinted gold. Not ready shows "$quest_rece_104", tinted red.
					Gui.Util.SetEnable( _label, bIsEnableLabel );
					if( bIsEnableLabel )
					{
						Gui.Util.SetText(
							_label,
							Gui.Util.GetGuiText(
								bIsReady ? ( party_role_type == Party.Api.PARTY_SLOT_TYPE.PARTY_SLOT_TYPE_AI ? "$quest_rece_119" : "$quest_rece_105" ) : "$quest_rece_104"
							),
							true
						);
						Gui.Util.SetLabelEffectColor(
							_label, 
							bIsReady ? Gui.Util.GetColor( 200, 160, 0, 220 ) : Gui.Util.GetColor( 200, 0, 0, 220 )
						);
					}
				}
			}
		}

		/// <summary>
		/// Highlights the slots that GetPartySlotEnable allows for data when bIsSelect is true.
		/// Passing false clears every highlight.
		/// </summary>
		public void SetUpSelectRole( bool bIsSelect, PartyHeaderSaveData data = null )
		{
			bool[] enables = GuiQuestReception.Instance.GetPartySlotEnable( data );
			for( int i = 0 ; i < 4 ; ++i )
			{
				PlayerInfo playerInfo = m_PlayerInfos[i];
				bool isSelect = enables[i] && bIsSelect;
				playerInfo.m_Item.CardDisplayItem.IsPointUp = isSelect;
			}
		}

		/// <summary>
		/// Releases the title, slot and stamp references. The deck can't be filled again after
		/// this.
		/// </summary>
		public void OnDelete()
		{
			m_Obj         = null;
			m_Label_Title = null;
			for( int i = 0 ; i < m_PlayerInfos.Length ; ++i )
			{
				m_PlayerInfos[i].OnDelete();
			}
			m_PlayerInfos = null;
			for( int i = 0 ; i < m_StampTransformArray.Length ; ++i )
			{
				m_StampTransformArray[i] = null;
			}
			m_StampTransformArray = null;
		}
	}

	/////

	public partial class SearchQuest : MonoBehaviour
	{
		private const string BUTTON_PREFIX = "__Button:";
		private const int ATTR_MAX_COL = 4;
		private const int ATTR_BUTTON_X = 210;
		private const int BUTTON_X = 290;
		private const int BUTTON_Y = 100;
		private const int MAX_COL = 3;
		private const int PAY_STAMINA_INDEX = 0;

		private bool m_bIgnoreInit = true;

		/// <summary>
		/// Filter entries for quest level and summon attribute, held as the sort window's
		/// FilterInfo type.
		/// </summary>
		private GuiSortCardWindow.FilterInfo[] m_QuestLevels;
		private GuiSortCardWindow.FilterInfo[] m_SummonAttributes;

		public  GuiProduct              m_Product;
		public  GuiCardDeckList         m_DeckList;
		public  GameObject              m_ButtonObj;
		public  InputInfo               m_PartyIdInputInfo;

		public  GameObject[]            m_PayStaminaObjs;

		/// <summary>
		/// The level slider and the label that goes with it.
		/// </summary>
		private UISlider                m_LevelSlider;
		private UILabel                 m_LabelLevelSlider;
	}
}
