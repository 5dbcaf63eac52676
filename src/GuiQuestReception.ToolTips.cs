/*
 * Builds the tooltip windows and party-panel widgets for the quest reception screen. Touch-event
 * components store a quest, party header or member index on a tappable object. The matching
 * ToolTipWindow reads that component back from UICamera.currentTouch in OnShowToolTip to fill and
 * size itself. RecruitParty.Set passes one quest and party header to its sub-widgets.
 * g_RaidBattleQuestPartyLoading.OnUpdate draws countdowns and loading indicators from the static
 * party header, according to a Kind that SetUpReadyBattle switches. The window and widget classes
 * clear their references in OnDelete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Party;

using Constants = Ixrelin.Gui.Constants;


public partial class GuiQuestReception : GuiBaseMenu
{

	#region class定義

	public partial class RecruitParty : MonoBehaviour
	{
		/// <summary>
		/// Fills the recruit panel from one quest and one party header. The title, clear label and
		/// summon info come from quest. The party id and card deck come from data. The comment
		/// comes from the current party slot. bIsPlaySE is only passed on to the card deck.
		/// </summary>
		public void Set(int iQuestLevel, Ixrelin.Party.PartyManager.PartyQuest quest, Ixrelin.Party.PartyHeaderSaveData data, bool bIsPlaySE = true)
		{
			// The comment is looked up by the static GuiQuestReception.PartySlotIndex, so it
			// follows that slot rather than anything held in data.
			int slot = GuiQuestReception.PartySlotIndex;
			
			m_PartyHeaderSaveData = data;
			
			Ixrelin.Gui.Util.SetText( m_Label_header, Ixrelin.Gui.Util.GetGuiText(quest.title), true);
			// The party id string is built from data.magic by PartyIdToStr.
			Ixrelin.Gui.Util.SetText( m_LabelPartyId, Ixrelin.Gui.Util.GetGuiText(RecruitParty.PartyIdToStr(data.magic)), true);
			
			
			m_RaidBattleQuestComment.Set(Ixrelin.Party.Api.GetPartyComment(slot));
			
			m_RaidBattleQuestInfoTitle.Set(quest);
			m_RaidBattleQuestClearLabel.Set(quest);
			
			m_RaidBattleQuestCardDeckBase.Set(data, bIsPlaySE);
			
			
			var	bIsReady	= data.IsReadyPlayerStatus();									//自分自身の準備OK
			// The int casts compare the two enum values. OK is enabled only while the loading kind
			// is RecruitParty and the local player is ready. For example, after
			// SetUpReadyBattle(true) sets the kind to ReadyBattle, a ready player still sees OK
			// disabled.
			var bIsEnable	= ((int)m_RaidBattleQuestPartyLoading.LoadingKind == (int)g_RaidBattleQuestPartyLoading.Kind.RecruitParty)
							&& bIsReady;
			m_ButtonOkObj.SetButtonEnable(bIsEnable);
			
			
			return ;
		}

		/// <summary>
		/// Switches the panel between recruiting and battle-ready. true sets the kind to
		/// ReadyBattle and disables OK, cancel and copy-id. false restores RecruitParty and enables
		/// all three. A later Set call still gates OK on the player's ready status.
		/// </summary>
		public void SetUpReadyBattle(bool bIsReadyBattle)
		{
			bool bEnable = bIsReadyBattle ? false : true;
			// The kind decides which deadline g_RaidBattleQuestPartyLoading.OnUpdate counts down
			// to: 15 seconds after readyTime for ReadyBattle, or 900 seconds after createTime for
			// RecruitParty.
			m_RaidBattleQuestPartyLoading.LoadingKind = bIsReadyBattle ? g_RaidBattleQuestPartyLoading.Kind.ReadyBattle : g_RaidBattleQuestPartyLoading.Kind.RecruitParty;
			m_ButtonOkObj.SetButtonEnable(bEnable);
			m_ButtonCancelObj.SetButtonEnable(bEnable);
			m_ButtonCopyPartyId.SetButtonEnable(bEnable);
		}

		/// <summary>
		/// Drops every widget reference held by the panel. The card deck and loading widgets hold
		/// references of their own, so they get OnDelete before being cleared.
		/// </summary>
		public void OnDelete()
		{
			this.m_Product = null;
			this.m_ButtonOkObj = null;
			this.m_ButtonCancelObj = null;
			this.m_ButtonCopyPartyId = null;
			
			this.m_Label_header = null;
			this.m_LabelPartyId = null;
			this.m_LabelComment = null;
			
			this.m_PartyHeaderSaveData = null;

			this.m_RaidBattleQuestInfoTitle	= null;
			this.m_RaidBattleQuestClearLabel = null;
			this.m_RaidBattleQuestComment = null;
			
			this.m_Skin = null;
			
			// OnDelete is called before the field is set to null, so both of these objects must
			// still exist when the panel is deleted.
			this.m_RaidBattleQuestCardDeckBase.OnDelete(); this.m_RaidBattleQuestCardDeckBase = null;
			this.m_RaidBattleQuestPartyLoading.OnDelete(); this.m_RaidBattleQuestPartyLoading = null;
		}
		
	}

	//=-=-=-=-=-=
	public class QuestMaterialTouchEvent : GuiTouchEventComponent
	{
		/// <summary>
		/// Filled by g_RaidBattleQuestClearLabel.Set. MaterialToolTipWindow refuses to open while
		/// it is null.
		/// </summary>
		public Ixrelin.Party.PartyManager.PartyQuest m_Quest = null;
	}
	
	//=-=-=-=-=-=
	public class MaterialToolTipWindow : Ixrelin.Gui.ToolTipWindow
	{
		/// <summary>
		/// One row of the drop-item list, bound once in Create to child controls of the layout
		/// object and refilled by Set on every show.
		/// </summary>
		private struct Item
		{
			public GameObject		m_Obj;							// オブジェクト
			public UISprite			m_Sprite_Icon;					// icon
			public UISprite			m_Sprite_Time;					// 期限
			public UILabel			m_Label_Name;					// Text
			public Vector3			m_vOrigPos;
			public void Create(GameObject go)								// 作成
			{
				m_Obj = go;
				m_Sprite_Icon = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Icon" , true);
				m_Sprite_Time = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Time" , true);
				m_Label_Name = Ixrelin.Gui.Util.GetComponent<UILabel>( go,  "Label_Name" , true);
				m_vOrigPos	= go.transform.localPosition;
			}
			public void Set(Ixrelin.Db.DbManager.ItemLabel item)										// 各値のセット
			{
				Ixrelin.Gui.Util.SetText( m_Label_Name, Ixrelin.Gui.Util.GetGuiText(item.sLable), true);
				Ixrelin.Gui.Util.SetSprite( m_Sprite_Icon, item.imageType, null);
				// The time sprite is shown only for items that isTermItem reports as limited by
				// term, checked by the item's name.
				Ixrelin.Gui.Util.SetActive( m_Sprite_Time.gameObject, Ixrelin.Db.Api.isTermItem(item.name) );
			}
			public void OnDelete()
			{
				m_Obj			= null;
				m_Sprite_Icon		= null;
				m_Sprite_Time			= null;
				m_Label_Name	= null;
			}
		}
		
		
		/// <summary>
		/// Eight fixed rows, matching the layout controls Item1 to Item8 that Setup binds.
		/// </summary>
		private Item[]		m_Items = new Item[8];
		/// <summary>
		/// Pixel height removed from the window for each unused row.
		/// </summary>
		private const int 	LINE_HEIGHT = 50;
		
		/// <summary>
		/// Full window size at Setup, before any resizing. Each show shrinks the window from this
		/// eight-row height, so repeated shows do not compound.
		/// </summary>
		private Vector2		m_fWindowSize;
		
		public MaterialToolTipWindow() : base()
		{
		}
		
		#region GuiProduct override
		
		public override void Setup()
		{
			base.Setup();
			
			
			var cmp = m_Cmp;
			// Captured before OnShowToolTip first changes the height. A capture taken later would
			// already include a shrink.
			m_fWindowSize = new Vector2(this.m_SpriteWindow.width, this.m_SpriteWindow.height);
			
			GameObject go;
			go = cmp.GetLayoutControl("window");
			var label = go.GetComponent<UILabel>("Label_header", true);
			label.SetText(Ixrelin.Gui.Util.GetGuiText( "$quest_rece_059" ));		//獲得アイテム一覧
			
			for (int iIdx = 0; iIdx < 8; iIdx++)	// アイテムは８つで固定
			{
				// Control names are 1-based, so row index 0 binds Item1.
				go = cmp.GetLayoutControl("Item" + (iIdx + 1).ToString() );
				m_Items[iIdx].Create(go);
			}
			
		}

		/// <summary>
		/// Returns false to cancel the tooltip when there is no current touch, or the touched
		/// object has no QuestMaterialTouchEvent with a quest. Otherwise it fills up to eight rows,
		/// and any drops past the eighth are not shown. Example: with 3 drops, 5 rows are empty,
		/// the height becomes the original minus 250, and the y offset is -125.
		/// </summary>
		public override bool OnShowToolTip()
		{
			if(UICamera.currentTouch==null|| UICamera.currentTouch.current==null)
			{
				return false;
			}
			
			QuestMaterialTouchEvent e = UICamera.currentTouch.current.GetComponent<GuiQuestReception.QuestMaterialTouchEvent>();
			if(e==null || e.m_Quest==null)
			{
				return false;
			}
			
			int iCount = 0;
			var list = e.m_Quest.GetDropItemList();
			for(int i = 0; i < 8; ++i)
			{
				bool bExist = (i < list.Count);
				// Item is a struct, so this is a copy. Its fields reference the same components,
				// so Set and SetActive on the copy still change the real widgets.
				MaterialToolTipWindow.Item item = m_Items[i];
				Ixrelin.Gui.Util.SetActive(item.m_Obj, bExist);
				if(bExist)
				{
					item.Set(list[i]);
					iCount += 1;
				}
			}
			
			int iEmptyItem = 8 - iCount;
			// m_fWindowSize is a float vector, so the result is rounded up to the int height the
			// sprite expects.
			m_SpriteWindow.height = Mathf.CeilToInt(m_fWindowSize.y - iEmptyItem * LINE_HEIGHT);
			
			// The offsets use integer division. With a window width of 400 and 5 empty rows, the
			// offset is (-300, -125), which moves the window left of the touch and keeps it
			// centred on the remaining rows.
			m_TooltipPosOffset = new Vector2(-m_SpriteWindow.width / 2 - 100, -iEmptyItem * LINE_HEIGHT / 2);
			return true;
		}


		/// <summary>
		/// Clears each row's component references, then the array, before the base class releases
		/// its own state.
		/// </summary>
		public override void OnDelete()
		{
			for(int iIdx = 0; iIdx < this.m_Items.Length; iIdx++)
			{
				this.m_Items[iIdx].OnDelete();
			}
			this.m_Items = null;
			
			base.OnDelete();
		}
		#endregion GuiProduct override
	}
	
	//=-=-=-=-=-=
	public class MemberDeckTouchEvent : GuiTouchEventComponent
	{
		/// <summary>
		/// Party header and member index of the tapped member deck, read back by
		/// MemberDeckToolTipWindow.OnShowToolTip.
		/// </summary>
		Ixrelin.Party.PartyHeaderSaveData	m_PartyHeaderSaveData = null;
		int								m_iMemberIndex = 0;
		
		public Ixrelin.Party.PartyHeaderSaveData	PartyHeaderSaveData { get { return m_PartyHeaderSaveData;}}
		public int 									MemberIndex { get { return m_iMemberIndex; } }
		
		/// <summary>
		/// Stores new data for the next show. If the member tooltip is open on the same member
		/// index, it is refreshed in place. It is hidden instead when phsd is null or that member
		/// has no job card.
		/// </summary>
		public void Set(Ixrelin.Party.PartyHeaderSaveData phsd, int iMemberIndex )
		{
			m_PartyHeaderSaveData = phsd;
			m_iMemberIndex = iMemberIndex;
			
			MemberDeckToolTipWindow toolTip = memberDeckToolTipWindow;
			if( toolTip.IsShow && toolTip.MemberIndex == iMemberIndex)
			{
				// When phsd is null the && stops before GetJobCardInfoSlot, and the else branch
				// hides the tooltip.
				if( phsd!= null && phsd.GetJobCardInfoSlot( iMemberIndex ).getJobCard() != null ){
				toolTip.Set( phsd, iMemberIndex );}else{Ixrelin.Gui.GuiManager.Instance.uiCamera.GuiShowTooltip(false);}	
			}
		}
	}

	//=-=-=-=-=-=
	public class MemberDeckToolTipWindow : Ixrelin.Gui.ToolTipWindow
	{
		/// <summary>
		/// Index 0 is the job card and indices 1 to 4 are Card1 to Card4. Each entry is parallel to
		/// the same index in m_CardItemInfos.
		/// </summary>
		private	GuiCardThumbnailList.Item[] 			m_CardItems;
		private GuiCardThumbnailList.ItemInfo[] 		m_CardItemInfos;
		
		private UILabel							m_Label_header			= null;
		private UILabel							m_Label_JobLv			= null;
		private UILabel							m_Label_Item			= null;
		private UILabel							m_Label_Name			= null;
		private UILabel							m_Label_PlayerLv		= null;
		private UILabel							m_Label_DeckLv			= null;
		/// <summary>
		/// Stays -1 until the first Set, so MemberDeckTouchEvent.Set cannot match it before then.
		/// </summary>
		private	int								m_iMemberIndex			= -1;
		
		private g_RaidBattleQuestComment		m_RaidBattleQuestComment	= null;
		
		public int						MemberIndex	{ get { return m_iMemberIndex; } }
		
		public MemberDeckToolTipWindow() : base()
		{
		}
		
		#region GuiProduct override
		
		public override void Setup()
		{
			base.Setup();
			
			int				iCardItemIndex = 0;
			GameObject		go;
			GuiProduct	cmp = m_Cmp;
			
			// Added to the base offset rather than assigned, and applied once per Setup.
			m_TooltipPosOffset.y 	+= 160.0f;
			
			// Five thumbnails: one job card plus four deck cards. Set relies on the creation order
			// below to give these indices.
			m_CardItems = new GuiCardThumbnailList.Item[ 5 ];
			m_CardItemInfos = new GuiCardThumbnailList.ItemInfo[ 5 ];
			
			go = cmp.GetLayoutControl("PlayerInfo");
			m_Label_JobLv		= go.GetComponent<UILabel>("Label_JobLv" , true);
			m_Label_Item		= go.GetComponent<UILabel>("Label_Item" , true);
			m_Label_Name		= go.GetComponent<UILabel>("Label_Name" , true);
			m_Label_PlayerLv	= go.GetComponent<UILabel>("Label_PlayerLv" , true);
			m_Label_DeckLv		= go.GetComponent<UILabel>("Label_DeckLv" , true);
			
			
			go = cmp.GetLayoutControl("JobCard");
			var	cardItem				= new GuiCardThumbnailList.Item(iCardItemIndex);
			m_CardItems[ iCardItemIndex ] = cardItem;
			cardItem.Create( go, go );
			++ iCardItemIndex;
			
			go = cmp.GetLayoutControl("Card1");
			    cardItem			= new GuiCardThumbnailList.Item(iCardItemIndex);
			m_CardItems[ iCardItemIndex ] = cardItem;
			cardItem.Create( go, go );
			++ iCardItemIndex;
			
			go = cmp.GetLayoutControl("Card2");
			    cardItem			= new GuiCardThumbnailList.Item(iCardItemIndex);
			m_CardItems[ iCardItemIndex ] = cardItem;
			cardItem.Create( go, go );
			++ iCardItemIndex;
			
			go = cmp.GetLayoutControl("Card3");
			    cardItem			= new GuiCardThumbnailList.Item(iCardItemIndex);
			m_CardItems[ iCardItemIndex ] = cardItem;
			cardItem.Create( go, go );
			++ iCardItemIndex;
			
			go = cmp.GetLayoutControl("Card4");
			    cardItem			= new GuiCardThumbnailList.Item(iCardItemIndex);
			m_CardItems[ iCardItemIndex ] = cardItem;
			cardItem.Create( go, go );
			++ iCardItemIndex;
			
			go = cmp.GetLayoutControl("Window");
			m_Label_header	= go.GetComponent<UILabel>("Label_header",  true );
			
			go = cmp.GetLayoutControl("Comment");
			m_RaidBattleQuestComment = new g_RaidBattleQuestComment(go);

		}
		
		/// <summary>
		/// Cancels the tooltip when there is no touch, no MemberDeckTouchEvent, or no party data.
		/// Otherwise it fills the window for the stored member.
		/// </summary>
		public override bool OnShowToolTip()
		{
			if(UICamera.currentTouch==null|| UICamera.currentTouch.current==null)
			{
				return false;
			}	
			
			var e = UICamera.currentTouch.current.GetComponent<MemberDeckTouchEvent>();
			if(e==null || e.PartyHeaderSaveData==null)
			{
				return false;
			}
			
			var data		= e.PartyHeaderSaveData;
			var iMember 	= e.MemberIndex;
			
			Set( data, iMember );
			
			return true;
		}
		
			
		/// <summary>
		/// Forwards each frame to every card thumbnail. Before Setup or after OnDelete the array is
		/// null and nothing runs.
		/// </summary>
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			if( m_CardItems == null){ return;}
			for( int iItem = 0; iItem < m_CardItems.Length; ++iItem )
			{
				m_CardItems[ iItem ].OnUpdate();
			}
		}
		
		
		/// <summary>
		/// Makes data the current party and recalculates player status before filling any label.
		/// Null data leaves the window unchanged. idxMember indexes player_comment,
		/// party_deck_slot, playerName and playerLevel, so it must be within those arrays.
		/// </summary>
		public void Set( Ixrelin.Party.PartyHeaderSaveData data, int idxMember )
		{
			if( data == null ){ return;}
			Ixrelin.Party.Api.SetCurrentPary(data, false);
			Ixrelin.Db.Api.CalcPartyPlayerStatus();
			
			m_iMemberIndex = idxMember;
			
			m_Label_header.SetText( Ixrelin.Gui.Util.GetGuiText( "$card_deck_014" ) );
			
			//Comment
			m_RaidBattleQuestComment.Set( data.player_comment[ idxMember ] );
			
			var	sheet		= Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot( data.party_deck_slot[ idxMember ], Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB );
			m_Label_JobLv.SetText( Ixrelin.Gui.Util.GetGuiText( sheet.GetTitle() ) );
			sheet		= Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot( data.party_deck_slot[ idxMember ], Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON );
			m_Label_Item.SetText( Ixrelin.Gui.Util.GetGuiText( sheet.GetTitle() ) );
			m_Label_Name.SetText( Ixrelin.Gui.Util.GetGuiText( data.playerName[ idxMember ] ) );
			// The level text is the prefix text for its key joined to the GetLvStr string of the
			// member's level.
			m_Label_PlayerLv.SetText( Ixrelin.Gui.Util.GetGuiText
					( 
							Ixrelin.Gui.Util.GetGuiText( "$quest_rece_051" ).GetText()
							+ 
							Ixrelin.Gui.Util.GetLvStr( (int)data.playerLevel[ idxMember ], false ) 
					) 
			);
			m_Label_DeckLv.SetText( Ixrelin.Gui.Util.GetGuiText
					( 
							Ixrelin.Gui.Util.GetGuiText( "$card_deck_030" ).GetText()
							+
							Ixrelin.Db.Api.GetJobLevel( data.party_deck_slot[ idxMember ] ).ToString()
					) 
			);

			
			// ---&&& 読み込み 各アイテムにGetCard情報を取得
			for( int iItem = 0; iItem < m_CardItems.Length; ++iItem )
			{
				// Infos are created on the first Set and reused by later calls. IsUpdateGetCard is
				// set to false only on creation.
				if( m_CardItemInfos[ iItem ] == null)
				{
					m_CardItemInfos[ iItem ] = new GuiCardThumbnailList.ItemInfo();
					m_CardItemInfos[ iItem ].IsUpdateGetCard = false;
				} 
				
				GuiCardThumbnailList.Item 		item 	= m_CardItems[ iItem ];
				GuiCardThumbnailList.ItemInfo	itemInfo = m_CardItemInfos[ iItem ];

				// Thumbnail 0 always shows the member's job card.
				if( iItem == 0 )	// Job読み込み
				{
					itemInfo.SetJobCard( data.GetJobCardInfoSlot(idxMember) );
				}
				else				// Card 読み込み
				{
					Ixrelin.Db.DbManager.CardInfo[]	cardinfos	= data.GetCardInfoSlot(idxMember);
					// Deck cards are shifted by one slot, so thumbnail 2 shows cardinfos[1]. A
					// null entry and an empty card are both passed as null.
					Ixrelin.Db.DbManager.CardInfo 	cardinfo 	= cardinfos[ iItem - 1 ];
					
					itemInfo.SetCard( cardinfo == null ? null : ( cardinfo.isEmptyCard() ? null : cardinfo ) );
				}
				
				item.SetItem( iItem, itemInfo );
			}
			
		}
		
		public override void OnDelete()
		{
			// The thumbnail arrays are dropped without calling anything on the items. Only the
			// comment widget gets its own OnDelete.
			this.m_CardItems = null;
			this.m_CardItemInfos = null;
			this.m_Label_header = null;
			this.m_Label_JobLv = null;
			this.m_Label_Item = null;
			this.m_Label_Name = null;
			this.m_Label_PlayerLv = null;
			this.m_Label_DeckLv = null;
			this.m_RaidBattleQuestComment.OnDelete();
			
			base.OnDelete();
		}
		
		#endregion GuiProduct override
	}

	//=-=-=-=-=-=

	public class SummonLabelTouchEvent : GuiTouchEventComponent
	{
		public Ixrelin.Party.PartyManager.PartyQuest m_Quest = null;
		public int m_Index = 0;
		
		/// <summary>
		/// Touch is enabled only when idx is inside quest.summon_label. For a quest with one
		/// summon, index 1 is disabled, so its tooltip cannot open. The quest and index are stored
		/// either way.
		/// </summary>
		public void Set(Ixrelin.Party.PartyManager.PartyQuest quest, int idx)
		{
			this.SetEnable(idx < quest.summon_label.Length);
			m_Quest = quest;
			m_Index = idx;
		}
	}
	
	//=-=-=-=-=-=
	public class SummonLabelToolTipWindow : g_LayoutSkillInformationToolTipWindow
	{
		public SummonLabelToolTipWindow() : base()
		{
		}

		#region GuiProduct override
		/// <summary>
		/// Cancels when there is no touch or no SummonLabelTouchEvent. It relies on Set having
		/// disabled touch for out-of-range indices before reading row iIdx of the summon arrays.
		/// </summary>
		public override bool OnShowToolTip()
		{
			if(UICamera.currentTouch==null|| UICamera.currentTouch.current==null)
			{
				return false;
			}
			
			SummonLabelTouchEvent e = UICamera.currentTouch.current.GetComponent<SummonLabelTouchEvent>();
			if(e==null)
			{
				return false;
			}
			
			var quest = e.m_Quest;
			int iIdx = e.m_Index;
			m_Label_header.SetText(Ixrelin.Gui.Util.GetGuiText( "$quest_rece_081" ));	// 召喚獣リスト
			Ixrelin.Gui.Util.SetSprite( m_Sprite_Icon, quest.summon_enemytype_spritenames[iIdx,0], null );	 // 召喚獣
			m_Label_Name.SetText( Ixrelin.Gui.Util.GetSummonElementAttributeLabel(quest, iIdx, false, true, false, SUMMON_TYPE_ICON_SIZE) );	// 召喚獣１属性
			m_Label_Spec01.SetText( Ixrelin.Gui.Util.GetGuiText( quest.summon_helps[iIdx]) );	// 詳細
			
			// A fixed offset, assigned on every show.
			m_TooltipPosOffset = new Vector2(0, 100);
			
			return true;
		}


		public override void OnDelete()
		{
			base.OnDelete();
		}
		#endregion GuiProduct override
	}

	/// <summary>
	/// Shows the clear mark for a quest and attaches a material touch event to its drop button, so
	/// tapping the button opens the drop tooltip for the quest last passed to Set.
	/// </summary>
	public class g_RaidBattleQuestClearLabel
	{
		#region member
		GameObject					m_Obj				= null;
		
		// MemberInfo		
		UILabel						m_Label_Clear		= null;		//"クリア"
		private	GameObject				m_Button_ItemObj	= null;		// ドロップアイテムのアイコンbutton
		private QuestMaterialTouchEvent	m_QuestMaterialTouchEvent	= null;
		#endregion

		public g_RaidBattleQuestClearLabel(GameObject go)
		{
			m_Obj = go;
			// MemberInfo
			m_Label_Clear		= Ixrelin.Gui.Util.GetComponent<UILabel>( go,  "Label_Clear" , true);
			m_Label_Clear.SetText(Ixrelin.Gui.Util.GetGuiText("$quest_rece_013"));				// 'クリア'
			
			// 「ドロップ情報」ボタン
			m_Button_ItemObj = go.FindAllChildrenGameObject("Button_Item", false);
			m_QuestMaterialTouchEvent = GuiQuestReception.CreateMaterialTouchEvent(m_Button_ItemObj);
		}
		
		public		void	Set(Ixrelin.Party.PartyManager.PartyQuest quest)
		{
			Ixrelin.Gui.Util.SetActive( m_Label_Clear.gameObject, quest.clear );
			
			// Uses Unity's object-to-bool check, so the assignment is skipped when the touch event
			// is missing or destroyed.
			if(m_QuestMaterialTouchEvent) { m_QuestMaterialTouchEvent.m_Quest = quest; }
		}
		
		
		public void OnDelete()
		{
			this.m_Obj	=	null;
			
			this.m_Label_Clear	= null;
			this.m_Button_ItemObj = null;
			this.m_QuestMaterialTouchEvent	= null;
		}

	}
	
	/// <summary>
	/// Two summon-name labels, Label_Name1 and Label_Name2. Each is made tappable so it can open
	/// the summon tooltip for its index.
	/// </summary>
	public class g_RaidBattleQuestInfoTitle
	{
		#region member
		GameObject					m_Obj				= null;
		
		UILabel[]					m_EnemyNameLabels	= new UILabel[2];
		private SummonLabelTouchEvent[]	m_SummonLabelTouchEvent = new SummonLabelTouchEvent[2];
		#endregion
		
		public g_RaidBattleQuestInfoTitle(GameObject go)
		{
			{
				var labelBonus = go.GetComponent<UILabel>( "Label_BonusTitle" , true);
				labelBonus.SetText(Ixrelin.Gui.Util.GetGuiText("$quest_rece_016"));		//"召喚獣情報"
				
				for( int iIdx = 0; iIdx < 2; ++iIdx )
				{
					string strEnemyName = "Label_Name" + ( iIdx  + 1 );
					m_EnemyNameLabels[ iIdx ] = go.GetComponent<UILabel>( strEnemyName , true);
					
					// NGUI labels need a collider to receive touches. autoResizeBoxCollider keeps
					// it sized to the text, and the touch event goes on the same object.
					var boxCollider = m_EnemyNameLabels[iIdx].gameObject.AddComponent<BoxCollider>();
					m_EnemyNameLabels[ iIdx ].autoResizeBoxCollider = true;
					m_EnemyNameLabels[ iIdx ].ResizeCollider();
					m_SummonLabelTouchEvent[iIdx] = GuiQuestReception.CreateSummonLabelTouchEvent(boxCollider.gameObject);
				}
			}
		}
		
		public		void	Set(Ixrelin.Party.PartyManager.PartyQuest quest)
		{
			// Always fills both labels whatever the quest's summon count.
			// SummonLabelTouchEvent.Set disables touch on an index the quest lacks.
			for( int iIdx = 0; iIdx < 2; ++iIdx )
			{
				m_EnemyNameLabels[ iIdx ].SetText
				( 
					Ixrelin.Gui.Util.GetSummonElementAttributeLabel(quest, iIdx, true, true, true, SUMMON_TYPE_ICON_SIZE)
				);
				// Resized after the text changes, so the tap area follows the new text width.
				m_EnemyNameLabels[ iIdx ].ResizeCollider();
				m_SummonLabelTouchEvent[iIdx].Set(quest, iIdx);
			}
		}
		
		public void OnDelete()
		{
			this.m_Obj	=	null;
			
			for( int iIdx = 0; iIdx < m_EnemyNameLabels.Length; ++iIdx )
			{
				m_EnemyNameLabels[ iIdx ] = null;
			}
			m_EnemyNameLabels = null;
			m_SummonLabelTouchEvent	= null;
		}
	}
	
		
	/// <summary>
	/// Comment box. The constructor sets its fixed title, and Set replaces the body text through
	/// GetGuiText.
	/// </summary>
	public class g_RaidBattleQuestComment
	{
		#region member
		GameObject					m_Obj				= null;

		UILabel						m_LabelComment;
		#endregion
		
		public g_RaidBattleQuestComment(GameObject go)
		{
			//Comment
			m_LabelComment = go.GetComponent<UILabel>( "Label_input" , true);
			UILabel labelTitle = go.GetComponent<UILabel>( "Label_title" , true);
			labelTitle.SetText(Ixrelin.Gui.Util.GetGuiText("$user_name_006"));			// コメント
		}
		
		public		void	Set(string str)
		{
			m_LabelComment.SetText( Ixrelin.Gui.Util.GetGuiText(str) );
		}
		
		public void OnDelete()
		{
			this.m_Obj				=	null;
			
			m_LabelComment		=	null;
		}
	}
	
	public class g_RaidBattleQuestPartyLoading
	{
		/// <summary>
		/// Picks which deadline, texts and spinner rule OnUpdate uses. Max is not handled by the
		/// switch, so it leaves every label empty.
		/// </summary>
		public enum Kind
		{
			RecruitParty,	// 募集 - Word:準備中,準備ok
			ReadyBattle,	// 募集中の取材準備中 - Word:戦闘準備中,ごめんなさい	自身
			WaitBattle,		// 募集中の取材準備中 - Word:戦闘準備中
			SelectSlot,		// 募集に参加中
			MemberReady,	// 募集に参加中のメンバー準備中 - 自身
			WaitMemberReady,// 募集に参加中のメンバー準備中 - その他
			Max,
		}

		private	UILabel	m_Label_Nowloading			= null;
		private GuiProduct	m_Product					= null;
		private UILabel	m_Label_Time				= null;
		private	UILabel	m_Label_Finish				= null;
		private UISprite	m_Sprite_circle1			= null;
		private UISprite	m_Sprite_circle2			= null;
		
		private GameObject								m_Obj				= null;
		
		private UITweener[]							m_LoadingTweens		= null;
		private UITweener							m_Label_Finish_Tween	= null;
		/// <summary>
		/// Remaining whole seconds from the last update. OnUpdate returns early when this is
		/// unchanged and not forced, so the labels are rewritten at most once per second.
		/// </summary>
		private long								m_TotalSeconds;
		private Kind								m_Kind;
		
		public	g_RaidBattleQuestPartyLoading(GameObject go)
		{
			m_Obj = go;
			m_Product = go.GetComponent<GuiProduct>();
			m_Sprite_circle2 = Ixrelin.Gui.Util.GetComponent<UISprite>( go,  "Sprite_circle2" , true);
			m_Sprite_circle1 = Ixrelin.Gui.Util.GetComponent<UISprite>( go,  "Sprite_circle1" , true);
			m_Label_Time = Ixrelin.Gui.Util.GetComponent<UILabel>( go,  "Label_Time" , true);
			m_Label_Nowloading = Ixrelin.Gui.Util.GetComponent<UILabel>( go,  "Label_Nowloading" , true);
			m_Label_Finish = Ixrelin.Gui.Util.GetComponent<UILabel>( go,  "Label_Finish" , true);
			// Collects every ShowLoop tween in the children so OnUpdate can switch the spinner's
			// animation. The one on the finish label is also kept separately.
			var tweens	= go.GetComponentsInChildren<UITweener>();
			var list	= new List<UITweener>();
			for(int i = 0; i < tweens.Length; ++i)
			{
				if(tweens[i].m_GuiAction == Constants.Action.ShowLoop)
				{
					list.Add(tweens[i]);
					if(tweens[i].GetComponent<UILabel>() == m_Label_Finish)
					{
						m_Label_Finish_Tween = tweens[i];
					}
				}
			}
			m_LoadingTweens = list.ToArray();
			
			//-.-.-.
			m_Label_Nowloading.SetText(Ixrelin.Gui.Util.GetGuiText("$quest_rece_032"));
			m_Label_Finish.SetText(Ixrelin.Gui.Util.GetGuiText("$quest_rece_052"));
		}
		
		public Kind	LoadingKind		{ get { return m_Kind;}		set { m_Kind = value; } }
		
		/// <summary>
		/// Remaining time is endTime minus the current UTC time, truncated to whole seconds.
		/// Example: 125.7 s becomes 125, then 2 minutes and 5 seconds. Past the deadline the split
		/// truncates toward zero: -75 gives -1 and -15. Returns true only when endTime is strictly
		/// earlier than now.
		/// </summary>
		public static bool GetTimeLimit(DateTime endTime, out long totalSeconds, out long iMinutes, out long iSeconds )
		{
			var nowTime = Ixrelin.Db.Api.GetUTCDate();
			var deltaTime	= endTime - nowTime;
			long seconds = (long)deltaTime.TotalSeconds;
			bool bIsTimeOver = ( endTime < nowTime );
			totalSeconds = seconds;
			iMinutes	= seconds / 60;
			iSeconds	= seconds - ( iMinutes * 60 );
			return bIsTimeOver;
		}
		
		/// <summary>
		/// When time is over, the raw key is returned and the caller converts it with GetGuiText.
		/// Otherwise minutes and seconds are padded to two digits (2 and 5 become "02:05") and
		/// inserted into the text for $quest_rece_034.
		/// </summary>
		public static string GetPartyTimeLimitText(bool bIsTimeOver, long iMinutes, long iSeconds)
		{
			string strTimeLimit = 
				( 
					bIsTimeOver 
					? 
					"$quest_rece_043" 	// 期限切れ
					: 
					string.Format
					( 
						Ixrelin.Gui.Util.GetGuiText("$quest_rece_034").GetText(),
						string.Format( "{0:D2}:{1:D2}", iMinutes, iSeconds )
					) // "残り{0}"
				);
			return strTimeLimit;
		}
		
		/// <summary>
		/// Reads the static party header and does nothing while it is null. For each kind it
		/// computes the texts and spinner visibility, then writes all labels, sprites and tweens.
		/// An early return on unchanged seconds skips all of these writes.
		/// </summary>
		public void OnUpdate(bool bIsForce = false)
		{
			var data = GuiQuestReception.PartyHeaderSaveData;
			if(data==null)
			{
				return;
			}
			
			//現在の時間を取りたい。
			long totalSeconds		= 0;
			long iMinutes			= 0;
			long iSeconds			= 0;
			
			bool bIsTimeOver		= false;
			bool bIsVisible			= false;
			string strNowloading	= string.Empty;
			string strTwinkling		= string.Empty;
			string strTimeLimit		= string.Empty;
			
			//-.-.-.-.-.-.-.
			// 時間制限文字表示準備
			switch( m_Kind )
			{
			case g_RaidBattleQuestPartyLoading.Kind.RecruitParty:
				// The party deadline is createTime, converted to app UTC, plus 900 seconds.
				bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.createTime ).AddSeconds( 900 ), out totalSeconds, out iMinutes, out iSeconds );
				if( totalSeconds == m_TotalSeconds  && !bIsForce){ return;}
				{
				var bIsAllReady = data.IsReadyAllMember();
				
				m_TotalSeconds	= totalSeconds;
				// The spinner runs only while some member is not ready and the deadline has not
				// passed. Once everyone is ready, the finish text replaces the loading text.
				bIsVisible		= ( ! bIsAllReady && ! bIsTimeOver );
				strNowloading	= bIsAllReady ? string.Empty : "$quest_rece_032";
				strTwinkling	= bIsAllReady ? "$quest_rece_052":string.Empty;	// New仕様	今パーティBattle開始準備中
				strTimeLimit	= GetPartyTimeLimitText( bIsTimeOver, iMinutes, iSeconds );
				}
				break;
			case g_RaidBattleQuestPartyLoading.Kind.ReadyBattle:
				// The battle-ready countdown is 15 seconds after readyTime.
				bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.readyTime ).AddSeconds( 15 ), out totalSeconds, out iMinutes, out iSeconds );
				if( totalSeconds == m_TotalSeconds  && !bIsForce){ return;}
				
				m_TotalSeconds	= totalSeconds;
				bIsVisible		= true;
				strNowloading	= "$quest_rece_064";
				strTimeLimit	= bIsTimeOver ? "$quest_rece_068" : string.Format( Ixrelin.Gui.Util.GetGuiText("$quest_rece_067").GetText(), string.Format( "{0:D2}:{1:D2}", iMinutes, iSeconds ) );
				break;
			
			// No time check and no early return, so every call rewrites the labels, and the time
			// label is cleared.
			case g_RaidBattleQuestPartyLoading.Kind.WaitBattle:
				bIsVisible		= true;
				strNowloading	= "$quest_rece_066";			// 今パーティBattle準備中
				break;
			
			case g_RaidBattleQuestPartyLoading.Kind.SelectSlot:
				bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.createTime ).AddSeconds( 900 ), out totalSeconds, out iMinutes, out iSeconds);
				if( totalSeconds == m_TotalSeconds  && !bIsForce){ return;}
				
				m_TotalSeconds	= totalSeconds;
				// The spinner stays hidden. Only the finish text and the party countdown are
				// shown.
				bIsVisible		= false;
				strTwinkling	= "$quest_rece_057";				// Battle開始準備中
				strTimeLimit	= GetPartyTimeLimitText( bIsTimeOver, iMinutes, iSeconds );
				
				break;
			
			case g_RaidBattleQuestPartyLoading.Kind.MemberReady:
				bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.createTime ).AddSeconds( 900 ), out totalSeconds, out iMinutes, out iSeconds );
				if( totalSeconds == m_TotalSeconds  && !bIsForce){ return;}
				
				m_TotalSeconds	= totalSeconds;
				strTimeLimit	= GetPartyTimeLimitText( bIsTimeOver, iMinutes, iSeconds );
				
				// A slot of -1 or a readyPartyTime of 0 skips the block below. The loading text
				// then stays empty and the spinner stays hidden.
				var partySlot	= GuiQuestReception.SelectRoleSlot;
				
				if( partySlot != -1 && 0 < data.readyPartyTime[ partySlot ])
				{
					// Overwrites totalSeconds with the ready-window countdown. m_TotalSeconds
					// already holds the party countdown, so the early return keeps tracking the
					// 900-second deadline.
					bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.readyPartyTime[ partySlot ] ).AddSeconds((double)Ixrelin.Party.Api.GetReadyPartyTime()), out totalSeconds, out iMinutes, out iSeconds);
				
					bIsVisible		= ! bIsTimeOver;
					strNowloading	= bIsTimeOver ? string.Empty : string.Format( Ixrelin.Gui.Util.GetGuiText("$quest_rece_103").GetText(), Ixrelin.Gui.Util.GetTimeSecondsStr( totalSeconds ) );
				}
				
				break;
			
			case g_RaidBattleQuestPartyLoading.Kind.WaitMemberReady:
				bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.createTime ).AddSeconds( 900 ), out totalSeconds, out iMinutes, out iSeconds );
				if( totalSeconds == m_TotalSeconds  && !bIsForce){ return;}
				
				m_TotalSeconds	= totalSeconds;
				strTimeLimit	= GetPartyTimeLimitText( bIsTimeOver, iMinutes, iSeconds );
				
				var bIsAllMemberReady	= data.IsReadyAllMember();
				var playerSlot			= GuiQuestReception.SelectRoleSlot;
				
				if( playerSlot != -1 && 0 < data.readyPartyTime[ playerSlot ])
				{
					// Same as the MemberReady case, but the window length comes from
					// GetReadyCancelPartyTime.
					bIsTimeOver = GetTimeLimit( Ixrelin.Db.Api.GetAppUTCTimeFromTime( data.readyPartyTime[ playerSlot ] ).AddSeconds((double)Ixrelin.Party.Api.GetReadyCancelPartyTime()), out totalSeconds, out iMinutes, out iSeconds);
				
					string strWord = string.Empty;
					
					if( !bIsTimeOver)
					{
						strWord	=  Ixrelin.Gui.Util.GetTimeSecondsStr( totalSeconds );
					}
					
					// Window expired and all ready gives empty text. Expired and not all ready
					// gives $quest_rece_032. Still running fills the $quest_rece_108 or
					// $quest_rece_106 text with the remaining seconds.
					strNowloading	= bIsTimeOver 
									? 
									bIsAllMemberReady 
									? 
									string.Empty 
									:
									"$quest_rece_032" 
									: 
									string.Format( Ixrelin.Gui.Util.GetGuiText( bIsAllMemberReady ? "$quest_rece_108":"$quest_rece_106" ).GetText(), strWord );
					strTwinkling	= bIsTimeOver 
									? 
									bIsAllMemberReady 
									? 
									"$quest_rece_052"
									:
									string.Empty 
									:
									string.Empty;
					// The spinner stays visible unless the finish text is set, which happens only
					// after the window expires with all members ready.
					bIsVisible		= string.IsNullOrEmpty( strTwinkling );
				}
				break;
			}
			
			// Keys and already formatted strings both go through GetGuiText. An empty string
			// clears the label.
			m_Label_Nowloading.SetText(Ixrelin.Gui.Util.GetGuiText(strNowloading));
			m_Label_Finish.SetText(Ixrelin.Gui.Util.GetGuiText(strTwinkling));
			m_Label_Time.SetText(Ixrelin.Gui.Util.GetGuiText(strTimeLimit));
			
			m_Sprite_circle1.SetEnable( bIsVisible );
			m_Sprite_circle2.SetEnable( bIsVisible );
			
			// ロードアイコン揺れ制御
			// タイマー部分以外必要ないため。
			if(m_Product.IsShowLoop)
			{
				// Tweens are switched only while the product shows its loop. When hidden, alpha is
				// forced to 1 so a tween stopped mid-cycle leaves the widget fully opaque.
				for(int i = 0; i < m_LoadingTweens.Length; ++i)
				{
					m_LoadingTweens[i].SetEnable(bIsVisible);
					if(!bIsVisible)
					{
						m_LoadingTweens[i].GetComponent<UIWidget>().SetAlpha(1.0f);
					}
				}
			}
		}
		
		public void OnDelete()
		{
			this.m_Label_Nowloading	=	null;
			this.m_Product				= null;
			this.m_Label_Time			= null;
			this.m_Label_Finish		= null;
			this.m_Sprite_circle1		= null;
			this.m_Sprite_circle2		= null;
			
			this.m_Obj					=	null;
			
			// Clears each tween slot and then the array. This assumes the constructor ran, because
			// m_LoadingTweens is not null-checked here.
			for(int i = 0; i < m_LoadingTweens.Length; ++i)
			{
				m_LoadingTweens[i] = null;
			}
			m_LoadingTweens = null;
			m_Label_Finish_Tween = null;
		}
	}
	
	public partial class g_RaidBattleQuestScrollItem
	{
		#region member
		UILabel						m_LabelStamina 		= null;
		UILabel						m_LabelBattle		= null;
		UILabel						m_LabelTime			= null;
		UILabel						m_Label_Clear		= null;		//"クリア"
		UILabel						m_Label_Lv			= null;
		UILabel						m_Label_Date		= null;						// "時期"
		UILabel						m_Label_LvLimit		= null;						//"条件"
		public GameObject				m_ButtonObj			= null;
		public UIButton[]				m_Buttons			= null;

		// MemberInfo
		private	GameObject				m_Button_ItemObj	= null;		// ドロップアイテムのアイコンbutton
		private GuiQuestList.ItemInfo	m_ItemInfo			= null;
		private QuestMaterialTouchEvent	m_QuestMaterialTouchEvent	= null;
		Ixrelin.Gui.BaseSkin					m_Skin				= null;
		
		private		bool							m_bIsUpdateTerm			= false;
		private		Ixrelin.App.Api.TermStringTime	m_TermStringTime		= null;
		private		GuiReplacementItemsList.TimeLimitInfo			m_TimeLimitInfo			= null;
		
		#endregion
		
	}
	#endregion class定義
}
