/*
 * Builds a horizontally paged card detail view on GuiBaseList, with three pages: Card, Ability and
 * AutoAbility. Create instantiates the scroll layout and adds one item per page, choosing each
 * page's prefab by IsJob. It then wires every page's controls into either the JobCard or the
 * AbilityCard helper, so IsJob must be set before Create. Set(itemInfo) fills the shared header
 * widgets, hands page contents to the active helper, rebuilds the auto-ability list and decides
 * whether the third page counts toward NumPage. _OnUpdate forwards per-frame updates to the
 * helper; for non-job cards it also runs a state machine that reveals rarity stars one at a time
 * after PlayRareAnim. The lock and auto-sale icons share g_CardLockIcon and toggle card flags
 * through click handlers registered by method name.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// カード・ジョブカード詳細でのリスト.
/// </summary>
public class GuiCardDetailList : GuiBaseList
{
#region Private/Protected Static Variables

	/// <summary>ページ最大数.</summary>
	public const int MAX_PAGE = 3;

#endregion

#region Types

	/// <summary>
	/// Status
	/// </summary>
	public enum Status
	{
		Idle,			//!< 停止中
		/// <summary>
		/// One-frame setup state: _OnUpdate builds and hides the star layout here, then switches
		/// immediately to ShowLoopRare.
		/// </summary>
		ShowRare,		//!< レア演出
		ShowLoopRare,	//!< レア演出繰り返し
		/// <summary>
		/// Destroys the star layout, re-enables the rare icon and returns to Idle, which
		/// IsFinishRareAnim reports as finished.
		/// </summary>
		FinishShowRare,	//!< レア演出終了
	};

	/// <summary>
	/// @enum カード詳細ページ種別
	/// </summary>
	public enum Page
	{
		/// <summary>
		/// Values double as list item indices; minus one they index the two-slot per-page arrays in
		/// the card helpers, which cover only Ability (0) and AutoAbility (1).
		/// </summary>
		Card,		//<! カード
		Ability,	//<! アビリティ
		AutoAbility,//<! 自動発動
		Max,
	}

	/// <summary>レイアウト
	/// </summary>
	private enum CardDetailLayoutControl
	{
		// ヘッダー/フッター
		Frame,				//!< フレーム

		Label,				//!< ラベル
		Gauge,				//!< ゲージ
		Max,
	}

	/// <summary>
	/// カード詳細リストアイテム
	/// </summary>
	public class Item : GuiBaseList.Item
	{
		/// <summary>
		/// Page this item shows; Create passes its loop counter, so item i is page i.
		/// </summary>
		private int			m_idxPage;		//!< ページインデックス
		private	GuiProduct	m_Layout = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Item( int idxPage )
		{
			m_idxPage = idxPage;
		}

		/// <summary>
		/// Property of layout private member.
		/// </summary>
		public GuiProduct Layout { get { return m_Layout; } }

		/// <summary>
		/// 初期設定.
		/// </summary>
		/// <param name="go">ゲームオブジェクト.</param>
		public override void Setup( GameObject owner, GameObject go )
		{
			GuiCardDetailList		list = (GuiCardDetailList)m_BaseList;
			GuiCardDetailList.Page  ePage = (GuiCardDetailList.Page)m_idxPage;

			// The layout component added here is exposed through Layout, which Create reads back
			// to set up each page's controls.
			GuiProduct cmp = go.AddComponent<GuiProduct>();
			m_Layout = cmp;

			base.Setup( owner, go );
		}

		/// <summary>
		/// @{
		/// 機能概要：制御-更新処理をします。
		/// </summary>
		/// @retval なし
		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}

	/// <summary>
	/// Cls for display.
	/// </summary>
	public class g_CardDetailJobDisplay
	{
		private GameObject	m_Obj;				//!< ゲームオブジェクト

		private UILabel		m_Label_Type;		//!< ラベル-種別
		private UILabel		m_Label_Num;		//!< ラベル-シリアルID
		private UILabel		m_Label_Name;		//!< ラベル-名前

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public g_CardDetailJobDisplay( GameObject go )
		{
			m_Obj = go;
			m_Label_Type = Util.GetComponent<UILabel>( go, "Label_Type", false );
			m_Label_Num = Util.GetComponent<UILabel>( go, "Label_Num", false );
			m_Label_Name = Util.GetComponent<UILabel>( go, "Label_Name", false );
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] iNo 設定するサーバーインデックス
		/// @retval なし
		private void _SetNo( int iNo )
		{
			// Appends a one-based, four-digit number to a localized prefix; for local_index 6,
			// (6+1).ToString("D4") gives 0007.
			Util.SetText(	m_Label_Num,
							Util.GetGuiText( new GuiText("$card_info_27").GetDisplayText() + (iNo+1).ToString("D4") ) );
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] iType 設定するタイプ
		/// @retval なし
		private void _SetType( int iType )
		{
			// The int is cast to JOB_TYPE, so both the job card's job_type and a card's
			// GetValueSbyte8 value go through one type-text mapping.
			Util.SetText(	m_Label_Type,
								Util.GetGuiText(
									  new GuiText("$card_info_26").GetDisplayText()
									+ new GuiText(Util.GetJobCardText((Ixrelin.Db.Api.JOB_TYPE)iType)).GetDisplayText() ) );
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] jobCard jobcardデータベース
		/// @retval なし
		public void Set( Ixrelin.Db.DbManager.JobCardInfo jobCard )
		{
			// A job card's name comes from its record's GetSoundName value, passed through
			// Util.GetGuiText.
			Util.SetText( m_Label_Name,
							Util.GetGuiText(
								jobCard.getJobCard().GetSoundName()
								) );
			_SetNo( jobCard.local_index );
			_SetType( jobCard.job_type );
		}
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] card カードデータベース
		/// @retval なし
		public void Set( Ixrelin.Db.DbManager.CardInfo card )
		{
			// A card's name is the display text of GetValueString2 followed by Util.GetRareStr for
			// GetValueSbyte6; the second argument is true whenever GetValueSbyte23 is nonzero.
			Util.SetText( m_Label_Name,
							Util.GetGuiText(
								Util.GetGuiText(
									card.getCard().GetValueString2()
									).GetDisplayText() +
								Util.GetRareStr(
									card.getCard().GetValueSbyte6(),
									(card.getCard().GetValueSbyte23() == 0)?false:true ).ToString()
								)
								);
			_SetNo( card.local_index );
			_SetType( card.getCard().GetValueSbyte8() );
		}
	}

	/// <summary>
	/// Cls for display of job drop.
	/// </summary>
	public class g_CardDetailJobDisplay2
	{
		/// <summary>
		/// Sets both the size of the drop sprite array and how many Sprite_Drop children the
		/// constructor looks up.
		/// </summary>
		const int MAX_DROP = 3;	//!< 最大表示数

		private GameObject	m_Obj;					//!< ゲームオブジェクト
		private UILabel		m_Label_Type;			//!< ラベル-種別
		private UILabel		m_Label_Name;			//!< ラベル-名前
		private UISprite[]	m_Sprite_DropArray = new UISprite[MAX_DROP];	//!< スプライト列-ドロップ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public g_CardDetailJobDisplay2( GameObject go )
		{
			m_Obj = go;
			m_Label_Type = Util.GetComponent<UILabel>( go, "Label_Type", false );
			m_Label_Name = Util.GetComponent<UILabel>( go, "Label_Name", false );
			Util.SetText( Util.GetComponent<UILabel>( go, "Label_Drop", false ), Util.GetGuiText("$abi_win_002") );

			// Child names are one-based: i = 0 looks up Sprite_Drop1 and i = 2 looks up
			// Sprite_Drop3.
			for( int i = 0; i < MAX_DROP; ++i)
			{
				m_Sprite_DropArray[i]
					= Util.GetComponent<UISprite>( go, "Sprite_Drop" + (i+1), false );
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] jobCard	jobcardデータベース
		/// @param[in] data		superJobデータテーブル
		/// @retval なし
		public void Set(	Ixrelin.Db.DbManager.JobCardInfo jobCard,
							Ixrelin.DataSheet.HashedSheet.HashedRecord data)
		{
			// Uses the GetJobCardText overload that takes the whole job card, unlike
			// g_CardDetailJobDisplay, which passes a type number.
			Util.SetText( m_Label_Type,
							Util.GetGuiText(
							  new GuiText("$card_info_26").GetDisplayText()
							+ new GuiText( Util.GetJobCardText(jobCard) ).GetDisplayText() ) );

			Util.SetText( m_Label_Name, Util.GetGuiText( data.GetTitle() ) );

			// Looks up the RecordSheet9 record by the super-job record's key;
			// Util.SetJobDropElementSpriteIcons then fills the drop sprites from it.
			Ixrelin.DataSheet.RecordSheet9.Record	//card
				cardData = Ixrelin.DataSheet.RecordSheet9.Find(data.GetKey());
			Util.SetJobDropElementSpriteIcons( cardData, m_Sprite_DropArray );
		}
	}

	/// <summary>
	/// カードカードアイテムクラス
	/// </summary>
	public class BaseCard
	{
		/// <summary>
		/// Owning list; JobCard uses it to register __OnEquipmentClick by name and to read the
		/// current itemInfo in SetSuperJob.
		/// </summary>
		protected GuiCardDetailList				m_Parent			= null;	//!< 親

		public GuiAbilityList.AbilityItem		m_AbilityItem		= null;	//!< アビリティ一覧アイテム
		public GuiAutoAbilityList				m_AutoAbilityList	= null;	//!< 自動発動一覧
		public BoxCollider						m_ThumbnailCollider	= null; //!< サムネイル・コライダー
		public GameObject						m_IllustlatorObj	= null;	//!< ゲームオブジェクト-イラストレータ名
		protected UILabel						m_LabelIllustlatorName = null;//!< ラベル-イラストレータ名

		/// <summary>
		/// Indexed by page minus one: slot 0 is filled from the Ability page and slot 1 from the
		/// AutoAbility page.
		/// </summary>
		public UILabel[]						m_FlavorText = new UILabel[2];	//!< ラベル-フレーバーテキスト

		/// <summary>
		/// Assigned during Ability and AutoAbility setup; JobCard.Setup hands it to the equipment
		/// list after base.Setup, so that call order must stay.
		/// </summary>
		protected UISprite						m_WindowSprite		= null;	//!< スプライト-ウインドウ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BaseCard( GuiCardDetailList parent )
		{
			m_Parent = parent;
		}

		/// <summary>
		/// @{
		/// 機能概要：作成処理をします。
		/// </summary>
		/// @param[in] cmp		レイアウト
		/// @param[in] bIsJob	ジョブオブジェクトか
		/// @param[in] page		ページ
		/// @retval なし
		public virtual void Setup( GuiProduct cmp, bool bIsJob, GuiCardDetailList.Page page )
		{
			GameObject	go;
			// Ability gives 0 and AutoAbility gives 1; Card gives -1, but idx is only used in the
			// cases that exclude Card.
			int			idx = (int)page - 1;

			switch(page)
			{
			case GuiCardDetailList.Page.Card:
				go = cmp.GetLayoutControl( "UniqueName" );
				if( go )
				{
					// Adds a UIDragScrollView to the thumbnail collider so a drag that starts on
					// the picture still scrolls the pages; SetEnableScroll later toggles this
					// collider.
					BoxCollider boxCollider = Util.GetComponent<BoxCollider>(  go, "Sprite_Thumbnail", false );
					m_ThumbnailCollider = boxCollider;
					if( boxCollider )
						boxCollider.gameObject.AddComponent<UIDragScrollView>();
				}

				go = cmp.GetLayoutControl( "UniqueName_03" );
				if( go )
				{
					m_IllustlatorObj = go;
					Util.SetText( Util.GetComponent<UILabel>(  go,  "Label_Name", false), Util.GetGuiText( "$card_info_32" ) );
					
					m_LabelIllustlatorName = Util.GetComponent<UILabel>(  go,  "Label_Num", false);
				}
				break;

			case GuiCardDetailList.Page.Ability:
			case GuiCardDetailList.Page.AutoAbility:
				go = cmp.GetLayoutControl( "window" );
				if( go )
				{
					string	strText = string.Empty;
					// The header text key depends on both the job flag and the page, so the four
					// combinations pick four different keys.
					if( bIsJob)
					{
						strText = (page == GuiCardDetailList.Page.Ability)?"$card_info_23":"$card_info_24";
					}
					else
					{
						strText = (page == GuiCardDetailList.Page.Ability)?"$card_info_21":"$card_info_22";
					}
					Util.SetText( go.GetComponentInChildren<UILabel>(), Util.GetGuiText( strText ) );

					UISprite spriteWindow
								= Util.GetComponent<UISprite>( go, "UISlicedSprite_window", false );
					if( spriteWindow )
					{
						// Makes the window sprite draggable for the same scrolling reason, and
						// keeps it for the job equipment list.
						spriteWindow.gameObject.AddComponent<UIDragScrollView>();
						m_WindowSprite = spriteWindow;
					}
				}

				go = cmp.GetLayoutControl( "Title1" );
				if( go )
				{
					Util.SetText( go.GetComponentInChildren<UILabel>(), Util.GetGuiText( "$card_info_20" ) );
				}

				go = cmp.GetLayoutControl( "FlavorText" );
				if( go )
				{
					m_FlavorText[idx] = go.GetComponentInChildren<UILabel>();
				}

				go = cmp.GetLayoutControl( "Title2" );
				if( go )
				{
					Util.SetText( go.GetComponentInChildren<UILabel>(), Util.GetGuiText( "$card_deck_006" ) );
				}

				go = cmp.GetLayoutControl( "ability1" );
				if( go )
				{
					m_AbilityItem = new GuiAbilityList.AbilityItem( go, true );
				}

				go = cmp.GetLayoutControl( "UniqueName" );
				if( go )
				{
					Util.SetText( go.GetComponentInChildren<UILabel>(),
									Util.GetGuiText(
										"$card_deck_005"
										) );
				}

				go = cmp.GetLayoutControl( "AbilityScroll" );
				if( go )
				{
					// Finds the enclosing scroll view from the parent, so the nested auto-ability
					// list's panel can be given a depth one higher and drawn above the page.
					UIScrollView scroll = NGUITools.FindInParents<UIScrollView>( go.transform.parent );
					m_AutoAbilityList = go.AddComponent<GuiAutoAbilityList>();
					m_AutoAbilityList.Create(
							Api.GetResource(
								GuiManager.ResourcePack.ResidentPack,
								GuiManager.ResidentResource.g_CardAutoAbilityList.ToString() ) );
					m_AutoAbilityList.scrollView.panel.depth = scroll.panel.depth+1;
				}
				break;
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @retval なし
		public virtual void Set( GuiCardThumbnailList.ItemInfo itemInfo )
		{
		}

		/// <summary>
		/// @{
		/// 機能概要：制御-更新処理をします。
		/// </summary>
		/// @retval なし
		public virtual void OnUpdate()
		{
		}
	}
	/// <summary>
	/// JobCardアイテムクラス
	/// </summary>
	public class JobCard : BaseCard
	{
		/// <summary>
		/// Two slots, one each for the Ability and AutoAbility pages, filled at idx = page - 1; Set
		/// and OnUpdate walk both slots.
		/// </summary>
		GuiCardThumbnailList.Item[]			m_CardItems			= new GuiCardThumbnailList.Item[2];	//!< カードアイテム配列
		g_CardDetailJobDisplay[]			m_JobDisplays		= new g_CardDetailJobDisplay[2];	//!< ジョブ表示用配列
		/// <summary>
		/// Created only on the Ability page; it shows the selected super job and is refreshed by
		/// SetSuperJob.
		/// </summary>
		g_CardDetailJobDisplay2				m_JobDisplayCurrent;	//!< 選択中ジョブ表示用
		public GuiEquipmentList				m_EquipmentList		= null;	//!< 装備一覧

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public JobCard( GuiCardDetailList parent )
			: base(parent)
		{
		}
		/// <summary>
		/// @{
		/// 機能概要：作成処理をします。
		/// </summary>
		/// @param[in] cmp		レイアウト
		/// @param[in] bIsJob	ジョブオブジェクトか
		/// @param[in] page		ページ
		/// @retval なし
		public override void Setup( GuiProduct cmp, bool bIsJob, GuiCardDetailList.Page page )
		{
			GameObject	go;
			int			idx = (int)page - 1;
			// Base setup runs first so m_WindowSprite already holds the window sprite when the
			// equipment list is built below.
			base.Setup( cmp, bIsJob, page );

			switch(page)
			{
			case GuiCardDetailList.Page.Ability:
			case GuiCardDetailList.Page.AutoAbility:
				go = cmp.GetLayoutControl( "CardLabel" );
				if( go )
				{
					m_JobDisplays[idx] = new g_CardDetailJobDisplay( go );
				}

				go = cmp.GetLayoutControl( "CardFrame" );
				if( go )
				{
					// Each of the two pages gets its own thumbnail item, created on that page's
					// CardFrame control.
					m_CardItems[idx] = new GuiCardThumbnailList.Item(0);
					m_CardItems[idx].Create( go, go );
				}
				break;
			}

			switch(page)
			{
			// Only the Ability page has the current super-job display, the third title and the
			// equipment list.
			case GuiCardDetailList.Page.Ability:
				{
					go = cmp.GetLayoutControl( "CardJob" );
					if( go )
					{
						m_JobDisplayCurrent = new g_CardDetailJobDisplay2( go );
					}

					go = cmp.GetLayoutControl( "Title3" );
					if( go )
					{
						Util.SetText( go.GetComponentInChildren<UILabel>(), Util.GetGuiText( "$card_deck_016" ) );
					}

					go = cmp.GetLayoutControl( "CardDeck" );
					if( go )
					{
						UIScrollView scroll = NGUITools.FindInParents<UIScrollView>( go.transform.parent );
						m_EquipmentList = go.AddComponent<GuiEquipmentList>();
						m_EquipmentList.SetWindowSprite( m_WindowSprite );
						m_EquipmentList.kind = GuiEquipmentList.Kind.Job;
						m_EquipmentList.ShowEquipCheck = false;
						m_EquipmentList.Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString() ) );
						// The handler is found by method name on the parent list, so renaming
						// __OnEquipmentClick breaks equipment clicks.
						m_EquipmentList.m_OnClickButton.Add( new EventDelegate( m_Parent, "__OnEquipmentClick" ) );
						m_EquipmentList.scrollView.panel.depth = scroll.panel.depth+1;
					}
				}
				break;
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @retval なし
		public override void Set( GuiCardThumbnailList.ItemInfo itemInfo )
		{
			Ixrelin.DataSheet.RecordSheet9.Record	//jobCard
				jobCard = itemInfo.JobSheet;	// カードデータテーブル取得


			base.Set( itemInfo );

			// Fills both pages' thumbnails and job labels from the same item info.
			for( int i = 0; i < m_CardItems.Length; ++i )
			{
				m_CardItems[i].SetItem( 0, itemInfo );
				m_JobDisplays[i].Set( itemInfo.JobCard );
			}

			// Flavor and illustrator texts use keys formed by suffixing the record's sound name:
			// "h2" for flavor and "h3" for the illustrator name.
			string strText = jobCard.GetSoundName() + "h2";
			foreach( UILabel label in m_FlavorText )
			{
				Util.SetText( label, Util.GetGuiText( strText ) );
			}

			// The equipment list receives the job card's job list; when it has entries, the first
			// one becomes the selected super job.
			m_EquipmentList.EquipmentList = itemInfo.JobCard.GetJobList();

			Ixrelin.DataSheet.HashedSheet.HashedRecord // job
				data = null;

			if( 0 < m_EquipmentList.EquipmentList.Count )
			{
				data = Ixrelin.Db.Api.GetEquipmentDatasheetElem(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, m_EquipmentList.EquipmentList[0]);
				m_EquipmentList.SelectEquip = data;
			}
			m_EquipmentList.ReBuild( true );

			// SetSuperJob reads m_Parent.itemInfo, which the list's Set assigns before calling
			// this method, so it already refers to this item.
			if( data != null )
				SetSuperJob( data );

			// With an empty job list, data stays null and the ability item is built without a
			// super-job key.
			GuiAbilityList.ItemInfo	abilityItemInfo = new GuiAbilityList.ItemInfo( itemInfo.JobCard, true );
			if( data != null )
				abilityItemInfo.m_SuperJob = data.GetKey();
			m_AbilityItem.Set( abilityItemInfo );
			Util.SetText(	m_AbilityItem.m_LabelTitle );

			Util.SetText(	m_LabelIllustlatorName,
							Util.GetGuiText( jobCard.GetSoundName() + "h3") );
		}


		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @param[in] data スーパージョブデータテーブル
		/// @retval なし
		public void SetSuperJob(Ixrelin.DataSheet.HashedSheet.HashedRecord data)	// スーパージョブ指定
		{
			// Called from Set for the first entry and from __OnEquipmentClick for a tapped entry;
			// it moves the selection, refreshes the list, then updates the current-job display and
			// the ability item.
			GuiAbilityList.ItemInfo	abilityItemInfo = new GuiAbilityList.ItemInfo( m_Parent.itemInfo.JobCard, true );
			abilityItemInfo.m_SuperJob = data.GetKey();
			m_EquipmentList.SelectEquip = data;

			// 一覧更新
			m_EquipmentList.UpdateInfo();

			// 詳細更新
			m_JobDisplayCurrent.Set( m_Parent.itemInfo.JobCard, data );
			m_AbilityItem.Set( abilityItemInfo );
			Util.SetText(	m_AbilityItem.m_LabelTitle );
		}
		/// @{
		/// 機能概要：制御-更新処理をします。
		/// </summary>
		/// @retval なし
		public override void OnUpdate()
		{
			base.OnUpdate();
			// Updates both thumbnail slots every frame; Setup fills them from the Ability and
			// AutoAbility pages.
			m_CardItems[0].OnUpdate();
			m_CardItems[1].OnUpdate();
		}
	}

	/// <summary>
	/// カードアイテムクラス
	/// </summary>
	public class AbilityCard : BaseCard
	{
		public GuiCardComposit.StoneBonusDisplayItem	m_StoneBonus;			//!< 属性石ボーナス表示
		public GuiCardDeck.ColorStoneDisplayItem		m_ColorStone	= null;	//!< 属性石装備

		/// <summary>
		/// Indexed by page minus one, like the flavor labels; Set and OnUpdate loop over both
		/// slots.
		/// </summary>
		public GuiCardComposit.CompositSrcDisplayItem[]m_CardFrameName = new GuiCardComposit.CompositSrcDisplayItem[2];	//!< カードフレーム表示アイテム配列

		/// <summary>
		/// Shown and looping only for cards that GuiCardThumbnailList.IsMaterialCard reports as
		/// non-material.
		/// </summary>
		private GameObject						m_SeedArrowObj			= null;	//!< ゲームオブジェクト-種アニメ用矢印

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AbilityCard( GuiCardDetailList parent )
			: base(parent)
		{
		}
		/// <summary>
		/// @{
		/// 機能概要：作成処理をします。
		/// </summary>
		/// @param[in] cmp		レイアウト
		/// @param[in] bIsJob	ジョブオブジェクトか
		/// @param[in] page		ページ
		/// @retval なし
		public override void Setup( GuiProduct cmp, bool bIsJob, GuiCardDetailList.Page page )
		{
			GameObject	go1;
			GameObject	go2;
			int			idx = (int)page - 1;

			base.Setup( cmp, bIsJob, page );

			switch( page)
			{
			case GuiCardDetailList.Page.Ability:
			case GuiCardDetailList.Page.AutoAbility:
				go1 = cmp.GetLayoutControl( "CardLabel" );
				if( go1 )
				{
					// The CardFrame control is paired with CardLabel to build the composite
					// display for this page.
					go2 = cmp.GetLayoutControl( "CardFrame" );

					m_CardFrameName[idx] = new GuiCardComposit.CompositSrcDisplayItem( cmp, null, go1, go2 );
					// Creates the status widgets and passes GuiCardComposit.s_NeedTypes to
					// DeleteStatus; Set later calls SetStatusSimple with the rarity sort kind.
					m_CardFrameName[idx].CurrentSupportCardItem.CardDisplayItem.CreateStatus();
					m_CardFrameName[idx].CurrentSupportCardItem.CardDisplayItem.DeleteStatus( GuiCardComposit.s_NeedTypes );
				}
				break;
			}

			switch(page)
			{
			case GuiCardDetailList.Page.Ability:
				go1 = cmp.GetLayoutControl( "element1" );
				if( go1 )
				{
					m_StoneBonus = new GuiCardComposit.StoneBonusDisplayItem( go1 );
				}

				go1 = cmp.GetLayoutControl( "element2" );
				if( go1 )
				{
					m_ColorStone = new GuiCardDeck.ColorStoneDisplayItem( go1, true );
				}

				// 種火アニメ用の矢印作成
				go1 = cmp.GetLayoutControl("Arrow1");
				if ( go1 )
				{
					m_SeedArrowObj = go1;
				}

				break;
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：設定処理をします。
		/// </summary>
		/// @retval なし
		public override void Set( GuiCardThumbnailList.ItemInfo itemInfo )
		{
			Ixrelin.DataSheet.ItemSheet12.ItemRecord	//currentCard
				currentCard = itemInfo.Sheet;	// カードデータテーブル取得
			Ixrelin.Db.DbManager.CardInfo	card	= itemInfo.Card;

			// Returns before touching any widget when the item has no sheet record, so the pages
			// keep whatever they showed before.
			if( currentCard == null)
			{
				return;
			}

			// 種火表示判定
			bool isMaterialCard = GuiCardThumbnailList.IsMaterialCard(currentCard);

			base.Set( itemInfo );

			GuiAbilityList.ItemInfo	abilityItemInfo = new GuiAbilityList.ItemInfo( card, true );
			m_AbilityItem.Set( abilityItemInfo );
			Util.SetText(	m_AbilityItem.m_LabelTitle );

			// Passes the same card as both arguments of the stone bonus display.
			m_StoneBonus.Set( card, card );

			m_ColorStone.Set( card );

			for( int i = 0; i < m_CardFrameName.Length; ++i )
			{
				m_CardFrameName[i].Set( itemInfo );
				Util.SetText( m_CardFrameName[i].CompositSrcGetExpLabel );
				// Each composite display shows a status chosen by GuiSortCardWindow.SortKind.Rare
				// for the current card record.
				m_CardFrameName[i].CurrentSupportCardItem.CardDisplayItem.SetStatusSimple( GuiSortCardWindow.SortKind.Rare, currentCard );
			}

			// The same "h2" suffix rule as JobCard, but applied to GetValueString2 instead of the
			// sound name.
			string strText = currentCard.GetValueString2() + "h2";
			for( int i = 0; i < m_FlavorText.Length; ++i )
			{
				UILabel label = m_FlavorText[i];
				Util.SetText( label, Util.GetGuiText( strText ) );
			}

			// Material cards hide the arrow; other cards show it and start its ShowLoop action.
			Util.SetActive(m_SeedArrowObj, (isMaterialCard) ? (false) : (true));
			if ( !isMaterialCard )
			{
				Util.PlayAction(m_SeedArrowObj, Constants.Action.ShowLoop, -1.0f);
			}

			Util.SetText(	m_LabelIllustlatorName,
				Util.GetGuiText( currentCard.GetValueString2() + "h3") );
		}
		/// @{
		/// 機能概要：制御-更新処理をします。
		/// </summary>
		/// @retval なし
		public override void OnUpdate()
		{
			base.OnUpdate();
			for( int i = 0; i < m_CardFrameName.Length; ++i )
			{
				m_CardFrameName[i].OnUpdate();
			}
		}
	}

	/// <summary>
	/// ロック解除アイコンクラス
	/// </summary>
	public class g_CardLockIcon
	{
		public GameObject		m_Obj;										//!< ロック解除アイコン用コンポーネント
		private UILabel			m_LabelLock;								//!< ロック解除アイコン用ラベル
		private UISprite		m_Sprite_LockBase;							//!< ロック解除アイコン用ベース
		/// <summary>
		/// Slot 0 holds the Lock child and slot 1 the UnLock child; SetLockIconStatus shows slot 0
		/// for the locked state and slot 1 otherwise.
		/// </summary>
		public	GameObject[]	m_LockIconToggleObj	= new GameObject[2];	//!< ロック解除アイコン用
		private UISprite[]		m_SpriteIcons;

		/// <summary>
		/// Starts at 110 and is replaced by the Lock child's local x when that child is found;
		/// LimitLockWidth exposes it.
		/// </summary>
		public	float			m_fLimitLockWidth = 110.0f;					//!< ロック解除アイコンの元の座標

		// 状態差分用テキスト群
		private string[]		m_strTexts = {"$card_info_34", null};

		// カラー群
		private Color[,] m_TextColors =
		{
			{
				Color.white,
				Color.white,
			},
			{
				Color.white,
				Color.white,
			},
		};

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public g_CardLockIcon(GameObject go, GameObject listener, string strClickFunc)
		{
			m_Obj = go;
			m_LabelLock = Util.GetComponent<UILabel>( go, "Label_Name", false );
			Util.SetText( m_LabelLock );

			m_Sprite_LockBase = Util.GetComponent<UISprite>( go, "Sprite_LockBase", false );

			m_SpriteIcons = new UISprite[2];

			GameObject obj = Util.FindAllChildrenGameObject( go, "Lock", true );
			if( obj )
			{
				m_LockIconToggleObj[0] = obj;
				// Both toggle children call the same click method on listener and pass their own
				// object name as the last argument.
				Util.SetUpButton( obj, listener, strClickFunc, string.Empty,
								obj.name );

				GuiTouchEventComponent	touchEventComponent;
				touchEventComponent = obj.AddComponent<GuiTouchEventComponent>();
				// Drags on the icon get GuiManager.Instance.cardDetail as their listener.
				touchEventComponent.DragListener = GuiManager.Instance.cardDetail;

				m_fLimitLockWidth = obj.transform.localPosition.x;

				m_SpriteIcons[0] = Util.GetComponent<UISprite>( obj, "Sprite_LockIcon", true );
			}

			obj = Util.FindAllChildrenGameObject( go, "UnLock", true );
			if( obj )
			{
				m_LockIconToggleObj[1] = obj;
				Util.SetUpButton( obj, listener, strClickFunc, string.Empty,
								obj.name );

				GuiTouchEventComponent	touchEventComponent;
				touchEventComponent = obj.AddComponent<GuiTouchEventComponent>();
				touchEventComponent.DragListener = GuiManager.Instance.cardDetail;

				m_SpriteIcons[1] = Util.GetComponent<UISprite>( obj, "Sprite_LockIcon", true );
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：オブジェクト取得処理をします。
		/// </summary>
		/// @param[in] bIsFavoriteCard お気に入りかどうか
		/// @retval お気に入り状態に合わせたオブジェクト
		public GameObject GetLockObj( bool bIsFavoriteCard )
		{
			// true selects slot 0 (Lock) and false slot 1 (UnLock); GetAutoSaleObj applies the
			// same rule to the auto-sale icon.
			return m_LockIconToggleObj[bIsFavoriteCard ? 0 : 1];
		}

		/// <summary>
		/// @{
		/// 機能概要：自動売却を有効化
		/// </summary>
		/// @param なし
		/// @retval なし
		public void SetUpAutoSale()
		{
			// 状態差分用テキスト群
			m_strTexts[0] = "$card_info_37";
			// In auto-sale mode the second state also has a text, so the label is shown in both
			// states; the default lock icon has a null second text and hides its label when
			// unlocked.
			m_strTexts[1] = "$card_info_38";
			
			// カラー群
			m_TextColors =
				new Color[,]
				{
				{
					// Decide to auto selling card.
					new Color(1.0F, 0.5F, 0),
					new Color(1.0F, 0.5F, 0),
				},
				{
					// Cancel
					Color.white,
					Color.white,
				},
			};
			for (int toggle_idx = 0; toggle_idx < 2; ++toggle_idx)
			{
				Util.SetSprite(m_SpriteIcons[toggle_idx], (toggle_idx == 0) ? "CardLockSale2" : "CardLockSale" );
				Util.SetColor(m_SpriteIcons[toggle_idx], Color.white);
			}
		}

		/// <summary>
		/// @{
		/// 機能概要：ロック解除アイコン状態設定処理をします。
		/// </summary>
		/// @param[in] bEnable	活性状態か
		/// @param[in] bIsLock	ロック状態か
		/// @retval なし
		public void SetLockIconStatus( bool bEnable, bool bIsLock = false )
		{
			string strText = m_strTexts[bIsLock?0:1];
			// The label is enabled only when the icon is enabled and the chosen text exists; for
			// example, the default icon unlocked has a null text and gets no label.
			bool	textEnable = bEnable && !string.IsNullOrEmpty(strText);

			// 表示切り替え
			Util.SetActive( m_LockIconToggleObj[0], (bEnable)?bIsLock:false );
			Util.SetActive( m_LockIconToggleObj[1], (bEnable)?!bIsLock:false );

			// ロックテキスト設定
			Util.SetEnable( m_LabelLock, textEnable );
			Util.SetText( m_LabelLock, Util.GetGuiText( strText ) );
			if( textEnable )
			{
				// Column 0 colors the text and column 1 the label effect; in auto-sale mode the
				// first row uses orange (1, 0.5, 0) for both.
				Util.SetColor(
					m_LabelLock, m_TextColors[bIsLock?0:1,0] );
				Util.SetLabelEffectColor(
					m_LabelLock, m_TextColors[bIsLock?0:1,1] );
			}

			// 状態(Sprite_LockBase)
			Util.SetEnable( m_Sprite_LockBase, bEnable );
		}
	}

#endregion

	/// <summary>
	/// @enum Status
	/// </summary>
	private	GuiCardDetailList.Status			m_Status;

	///マネージドオブジェクト
	private GameObject							m_Obj = null;										//!<ゲームオブジェクト
	///レイアウト・コンポーネント
	private GuiProduct							m_MainLayout = null;								//!<メインレイアウトコンポーネント

	private UISprite								m_CardSprite = null;				//!< スプライト-カード
	private UISprite								m_CardFrame = null;				//!< スプライト-カードフレーム
	private UILabel								m_CardName = null;					//!< ラベル-カード名
	private UILabel								m_CardCost = null;					//!< ラベル-カードコスト
	private UILabel								m_CardLevel = null;				//!< ラベル-カードレベル
	private UILabel								m_CardRare = null;					//!< ラベル-カード希少度
	private UILabel								m_Label_Class	= null;			//!< ラベル-クラス
	private GameObject							m_SpriteElementObj = null;			//!< オブジェクト-属性スプライト
	private UISprite								m_Sprite_Element = null;				//!< スプライト-属性
	private UISprite								m_Sprite_Rare = null;				//!< スプライト-レア
	private UISprite								m_Sprite_Type = null;				//!< スプライト-種別
	private	JobCard							m_JobCard			= null;							//!< ジョブカードアイテム
	private	AbilityCard						m_AbilityCard		= null;							//!< カードアイテム
	private	GuiCardThumbnailList.ItemInfo	m_ItemInfo			= null;							//!< アイテム情報
	/// <summary>
	/// Parent for the star layout; Create attaches it under the rare sprite, and the rarity
	/// animation activates it only while running.
	/// </summary>
	private GameObject						m_RareAnimRootObj	= null;							//!< レア演出用親ゲームオブジェクト
	private GuiProduct						m_RareAnimProduct	= null;							//!< レア演出用レイアウト
	/// <summary>
	/// Zero-based rarity set by Set as rarity minus one; it picks one of the six star layouts and
	/// bounds the reveal loop, so rarity 3 gives index 2 and reveals stars 0..2.
	/// </summary>
	private int								m_iRare				= 0;							//!< カード希少レア - 1
	private float							m_RareTimer			= 0.0f;							//!< 演出用タイマー
	private int								m_CurrentRareIndex	= 0;							//!< セット中のレア演出
	private g_CardLockIcon					m_CardLockIcon = null;								//!< カードロック解除アイコン
	private g_CardLockIcon					m_CardAutoSaleIcon = null;							//!< カード自動売却アイコン

	/// <summary>ジョブカードリストか？</summary>
	private	bool							m_bIsJob = true;

	/// <summary>ページ数</summary>
	private int								m_iNumPage = MAX_PAGE;

	/// <summary>ロック解除アイコンを表示するか</summary>
	private bool							m_bEnableLockIcon		= true;

	/// <summary>売却アイコンを表示するか</summary>
	private bool							m_bEnableAutoSaleIcon	= true;

	/// <summary>レアアイコンを表示するか</summary>
	private bool							m_bEnableRareIcon		= true;

	/// <summary>
	/// Step time between stars; ShowRare replaces it with the resident value
	/// gacha_star_anim_step_second, passing 0.25f as the default.
	/// </summary>
	private float							m_RareTimerEnd			= 0.25f;					//!< レア演出タイマー


	/// <summary>
	/// @{
	/// 機能概要：コンストラクタ
	/// </summary>
	public GuiCardDetailList()
	{
	}

	/// <summary>
	/// @{
	/// 機能概要：メインレイアウトの参照
	/// </summary>
	/// @retval	参照
	public GuiProduct MainLayout { get { return m_MainLayout; } }

	/// <summary>
	/// @{
	/// 機能概要：ジョブカードか
	/// </summary>
	/// @retval	参照
	public bool IsJob
	{
		get { return m_bIsJob; }
		set { m_bIsJob = value; }
	}

	/// <summary>
	/// @{
	/// 機能概要：ページ数(JobCard用)
	/// </summary>
	/// @retval	参照
	public int NumPage { get { return m_iNumPage;} }

	/// <summary>
	/// @{
	/// 機能概要：イラストレータの名前表示フラグの設定
	/// </summary>
	/// @param[in] value 設定するイラストレータの名前表示フラグ
	/// @retval	なし
	public bool DisplayIllustlatorName
	{
		set
		{
			// Sets both helpers, though only the helper chosen by IsJob in Create has its
			// illustrator object assigned.
			Util.SetActive( m_JobCard.m_IllustlatorObj, value );
			Util.SetActive( m_AbilityCard.m_IllustlatorObj, value );
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：カードロックアイコンを有効化するか
	/// </summary>
	/// @param[in] value 有効にするか
	/// @retval	なし
	public bool EnableLockIcon
	{
		get { return m_bEnableLockIcon; }
		set
		{
			m_bEnableLockIcon = value;
			// Stores the flag and shows or hides the whole lock icon object found as lockicon in
			// Create.
			Util.SetActive( m_CardLockIcon.m_Obj, value );
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：カード自動売却アイコンを有効化するか
	/// </summary>
	/// @param[in] value 有効にするか
	/// @retval	なし
	public bool EnableAutoSaleIcon
	{
		get { return m_bEnableAutoSaleIcon; }
		set
		{
			m_bEnableAutoSaleIcon = value;
			Util.SetActive( m_CardAutoSaleIcon.m_Obj, value );
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：レアアイコンを有効化するか
	/// </summary>
	/// @param[in] value 有効にするか
	/// @retval	なし
	public bool EnableRareIcon
	{
		get { return m_bEnableRareIcon; }
		set
		{
			m_bEnableRareIcon = value;
			// Set checks this flag again when enabling the rare sprite, and FinishShowRare sets it
			// back to true.
			Util.SetEnable(m_Sprite_Rare, value);
		}
	}

	public UISprite SpriteRare
	{
		get { return m_Sprite_Rare; }
	}

	/// <summary>
	/// @{
	/// 機能概要：アイテム情報の参照取得
	/// </summary>
	/// @retval	参照
	public GuiCardThumbnailList.ItemInfo itemInfo	{	get { return m_ItemInfo; }	}

	/// <summary>
	/// @{
	/// 機能概要：表示個数取得
	/// </summary>
	/// @retval	個数
	protected override int _VisibleItemCount
	{
		get
		{
			// Counts only items whose GameObject is active in the hierarchy, so hiding the
			// AutoAbility page in Set lowers the count from 3 to 2.
			int	iNum = 0;

			for( int i = 0; i < m_ItemList.Count; ++i )
			{
				GuiBaseList.Item	item = GetItem( i );
				if( item != null
				 && item.gameObject.activeInHierarchy
				)
				{
					++iNum;
				}
			}
			return iNum;
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：最小ロック幅の取得
	/// </summary>
	/// @retval	最小ロック幅
	public float LimitLockWidth { get { return m_CardLockIcon.m_fLimitLockWidth; } }

	/// <summary>
	/// @{
	/// 機能概要：ロックオブジェクト取得
	/// </summary>
	/// @param[in] bIsFavoriteCard お気に入りかどうか
	/// @retval	お気に入り状態に合わせたオブジェクト
	public GameObject GetLockObj( bool bIsFavoriteCard )
	{
		return m_CardLockIcon.GetLockObj(bIsFavoriteCard);
	}

	/// <summary>
	/// @{
	/// 機能概要：ロックオブジェクト取得
	/// </summary>
	/// @param[in] bIEnable 売却を有効にするか
	/// @retval	お気に入り状態に合わせたオブジェクト
	public GameObject GetAutoSaleObj( bool bIEnable )
	{
		// Same slot rule as GetLockObj, applied to the auto-sale icon: true returns its first
		// toggle child.
		return m_CardAutoSaleIcon.GetLockObj(bIEnable);
	}

	/// <summary>
	/// @{
	/// 機能概要：作成処理をします。
	/// </summary>
	/// @param[in] itemPrefab	アイテムのプレハブゲームオブジェクト
	/// @retval なし
	public override void Create( GameObject itemPrefab )
	{
		// Both helpers are built, but only the one matching IsJob is set up below, so IsJob must
		// be set before Create.
		m_JobCard = new JobCard( this );
		m_AbilityCard = new AbilityCard( this );

		m_Obj = Api.Instantiate(
							  Api.GetResource(
								  GuiManager.ResourcePack.ResidentPack,
								  GuiManager.ResidentResource.g_LayoutCardBackDetailScroll.ToString() ) );
		Ixrelin.Effect.Util.SetParent( m_Obj, this.gameObject, true );

		m_MainLayout = m_Obj.AddComponent<GuiProduct>();
		m_MainLayout.SetupShowHideLayoutControl(
			false, 0.25f, 0.25f );
		m_MainLayout.SkipShowAction = true;

		_ReSizeScreenWidth( 0 );

		m_bSkipReposition = true;

		base.Create( itemPrefab );

		// Each pass swaps m_ItemPrefab before AddItem, so item i is built from the layout for page
		// i; the job flag picks the job variants of the Ability and AutoAbility layouts.
		for( int i = 0; i < MAX_PAGE; ++i)
		{
			GuiCardDetailList.Page	page = (GuiCardDetailList.Page)i;

			GuiCardDetailList.Item	item = new GuiCardDetailList.Item( i );
			// Fallback for page values the switch does not name; with MAX_PAGE at 3, every pass
			// hits a case.
			GuiManager.ResidentResource	res = GuiManager.ResidentResource.g_DummyControl;

			switch(page)
			{
			case GuiCardDetailList.Page.Card:
				res = GuiManager.ResidentResource.g_LayoutCardDetail;
				break;
			case GuiCardDetailList.Page.Ability:
				res = m_bIsJob?GuiManager.ResidentResource.g_LayoutCardDetailTraitJob
							  :GuiManager.ResidentResource.g_LayoutCardDetailTrait;
				break;
			case GuiCardDetailList.Page.AutoAbility:
				res = m_bIsJob?GuiManager.ResidentResource.g_LayoutCardDetailJobAbility
							  :GuiManager.ResidentResource.g_LayoutCardDetailAbility;
				break;
			}

			m_ItemPrefab = Api.GetResource( GuiManager.ResourcePack.ResidentPack, res.ToString() );
			AddItem( item );
		}


		// アイコンのスプライト作成
		_CreateListIcon();

		_UpdateListIcon( 0 );

		// Pages snap through the center-on-child component, with a nextPageThreshold of 30 for
		// flicking to the next page.
		m_CenterOnChild.GuiSkipOnEnableRecenter = true;
		m_CenterOnChild.enabled = true;
		m_CenterOnChild.nextPageThreshold = 30.0f;

		_InVisibleScrollBar();

		// don't drag out
		m_ScrollView.restrictWithinPanel = true;

		// 矢印の作成
		GameObject go = m_MainLayout.GetLayoutControl( "Scroll01" );
		if( go )
		{
			GuiProduct arrowCmp = go.GetComponent<GuiProduct>();	// 操作UI群取得
			// _OnChangeCurrentItem later updates this arrow pair with the current index and
			// m_iNumPage.
			GuiBaseList.LeftRightArrow	arrow = new GuiBaseList.LeftRightArrow(go);	// 矢印作成
			leftRightArrow = arrow;
		}

		go = m_MainLayout.GetLayoutControl( "lockicon" );
		if( go )
		{
			// Click handlers are passed by method name together with this list's gameObject; the
			// private __OnClickLockIcon and __OnClickAutoSaleIcon below are reached this way.
			m_CardLockIcon = new g_CardLockIcon( go, gameObject, "__OnClickLockIcon" );
		}

		go = m_MainLayout.GetLayoutControl( "Saleicon" );
		if( go )
		{
			m_CardAutoSaleIcon = new g_CardLockIcon( go, gameObject, "__OnClickAutoSaleIcon" );
			m_CardAutoSaleIcon.SetUpAutoSale();
		}

		// Second pass: the items now exist, so each page's layout and widgets can be read and
		// handed to the matching helper.
		for (int i = 0; i < MAX_PAGE; ++i)
		{
			GuiCardDetailList.Page	page = (GuiCardDetailList.Page)i;
			
			GuiCardDetailList.Item item =
					(GuiCardDetailList.Item)GetItem( i );
			
			GameObject go_ = item.gameObject;
			GuiProduct	cmp = item.Layout;

			switch( page)
			{
			case GuiCardDetailList.Page.Card:
				m_CardFrame = Util.GetComponent<UISprite>( go_, "Sprite_CardFrame", false );
				m_CardSprite = Util.GetComponent<UISprite>( go_, "Sprite_Thumbnail", false );

				m_CardName = Util.GetComponent<UILabel>( go_, "Label_CardName", false );

				m_CardCost = Util.GetComponent<UILabel>( go_, "Label_Cost", false );
				m_CardLevel = Util.GetComponent<UILabel>( go_, "Label_Level", false );
				m_CardRare = Util.GetComponent<UILabel>( go_, "Label_Rare", false );

				m_Sprite_Rare = Util.GetComponent<UISprite>( go_, "Sprite_Rare", false );
				m_Label_Class = Util.GetComponent<UILabel>( go_, "Label_Class", false );
				Util.SetText( m_Label_Class );

				m_SpriteElementObj = Util.FindAllChildrenGameObject( go_, "Sprite_Element", false );
				m_Sprite_Element = Util.GetComponent<UISprite>( m_SpriteElementObj, "Sprite_Icon", false );

				m_Sprite_Type = Util.GetComponent<UISprite>(
										Util.FindAllChildrenGameObject( go_, "Sprite_Type", false ),
														"Sprite_Icon", false );

				// rare - anim
				m_RareAnimRootObj = GuiManager.Instance.CreateGameObject( "__RareAnimRootObj" );
				// The star root is parented to the rare sprite's object, so the star layout
				// appears at the rare icon.
				Ixrelin.Effect.Util.SetParent( m_RareAnimRootObj, m_Sprite_Rare.gameObject, true );
				break;
			}

			if( IsJob)
			{
				m_JobCard.Setup( cmp, true, page );
			}
			else
			{
				m_AbilityCard.Setup( cmp, false, page );
			}

			// Each page gets a dummy widget whose width is the screen width rounded up and whose
			// height is 100.
			GameObject goDmy = GuiManager.Instance.CreateGameObject("__DummySprite");
			Ixrelin.Effect.Util.SetParent(goDmy, go_, true);
			UIWidget dmyWidget = Util.CreateDummyWidget(go_);
			Vector2		screenSize = Util.GetScreenSize();
			dmyWidget.width = Mathf.CeilToInt(screenSize.x);
			dmyWidget.height = Mathf.CeilToInt(100);
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：制御-更新処理をします。
	/// </summary>
	/// @retval なし
	protected override void _OnUpdate()
	{
		base._OnUpdate();

		// Job cards only update their helper; the rarity state machine runs only for non-job
		// cards.
		if( IsJob)
		{
			m_JobCard.OnUpdate();
		}
		else
		{
			m_AbilityCard.OnUpdate();

			switch( m_Status )
			{
			case Status.ShowRare:
				Util.SetActive( m_RareAnimRootObj, true );

				// Six star layouts, indexed by the zero-based rarity in m_iRare.
				GuiManager.ResidentResource[]	res
					 = new GuiManager.ResidentResource[]
					{
						GuiManager.ResidentResource.g_LayoutCardRareIcon1,
						GuiManager.ResidentResource.g_LayoutCardRareIcon2,
						GuiManager.ResidentResource.g_LayoutCardRareIcon3,
						GuiManager.ResidentResource.g_LayoutCardRareIcon4,
						GuiManager.ResidentResource.g_LayoutCardRareIcon5,
						GuiManager.ResidentResource.g_LayoutCardRareIcon6,
					};

				GuiManager.ResidentResource	resCurrent = res[m_iRare];

				// Creates the star layout as a control named __RareAnim under the star root;
				// FinishShowRare destroys it by that name.
				GameObject	go = m_MainLayout.CreateControl(
										GuiManager.ResourcePack.ResidentPack,
										resCurrent,
										"__RareAnim",
										new GuiProduct.CreateControlInstanceArg(
										m_RareAnimRootObj, 0 ) );

				if( go)
				{
					m_RareAnimProduct = go.GetComponent<GuiProduct>();
					m_RareAnimProduct.HideLayoutAutoDeActive = true;
					m_RareAnimProduct.SkipShowAction = true;

					UIPanel panel = m_RareAnimProduct.gameObject.AddComponent<UIPanel>();
					// Gives the stars their own panel, ten depth levels above the field menu panel
					// so they draw on top.
					panel.depth = GuiManager.Instance.GetPanelDepth(Constants.PanelKind.FieldMenu) + 10;

					// Hides controls 0..m_iRare so they can be revealed one by one; m_iRare 2
					// hides three controls.
					for( int i = 0; i <= m_iRare; ++i)
					{
						GameObject	go2 = m_RareAnimProduct.GetLayoutControl( i );
						if( go2)
						{
							go2.SetActive(false);
						}
					}
				}

				m_CurrentRareIndex = 0;
				m_RareTimerEnd
					= Ixrelin.Field.Api.GetResidentFloat(
						"gacha_star_anim_step_second",
						0.25f );
				// The timer starts at its end value, so the first star appears on the very next
				// update.
				m_RareTimer = m_RareTimerEnd;

				m_Status = Status.ShowLoopRare;
				break;

			case Status.ShowLoopRare:
				m_RareTimer += Ixrelin.App.Api.GetDeltaTime();
				if( m_RareTimer >= m_RareTimerEnd)
				{
					m_RareTimer = 0.0f;

					// Reveals one star per step while the index is at most m_iRare; the next step
					// switches to FinishShowRare. With m_iRare 2, steps 1 to 3 show stars and step
					// 4 finishes.
					if( m_CurrentRareIndex <= m_iRare)
					{
						// go is the variable declared in the ShowRare section; C# switch sections
						// share one scope, so it can be assigned here.
						go = m_RareAnimProduct.GetLayoutControl(m_CurrentRareIndex++);
						GuiProduct	cmp = go.GetComponent<GuiProduct>();

						cmp.Show();

						// ヒットエフェクト再生
						Ixrelin.Effect.Api.CreateInstanceArg arg = new  Ixrelin.Effect.Api.CreateInstanceArg();
						arg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident,
																				string.Empty );
						arg.m_strSubResource = "m_star_001";
						// The hit effect spawns at the revealed star's world position, followed by
						// the star sound.
						arg.m_Matrix.m_vPos = go.transform.position;

						Ixrelin.Effect.Api.EffectHandle effectHandle = Ixrelin.Effect.Api.CreateInstance( arg );

						Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui,
													Ixrelin.Sound.Api.GetResidentResourceName(),
													"system_se_star",
													1.0f, 0, 0, false, -1,
													1.0f );
					}
					else
					{
						m_Status = Status.FinishShowRare;
					}
				}
				break;

			case Status.FinishShowRare:
				// Goes through the EnableRareIcon setter, so the flag becomes true as well as the
				// sprite being enabled.
				m_MainLayout.DestroyControl("__RareAnim");

				Util.SetActive( m_RareAnimRootObj, false );
				EnableRareIcon = true;

				m_Status = Status.Idle;
				break;
			}
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：現在アイテム変更時の処理
	/// </summary>
	/// @param[in] idxCurrent インデックス
	/// @retval なし
	protected override void _OnChangeCurrentItem( int idxCurrent )
	{
		base._OnChangeCurrentItem( idxCurrent );

		// The arrows use m_iNumPage, not the item count, so they show two pages when Set excluded
		// the auto-ability page.
		if( m_LeftRightArrow.HasValue )
		{
			m_LeftRightArrow.Value.Set( idxCurrent, m_iNumPage );
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：カードアトラスの設定
	/// </summary>
	/// @param[in] card		カード
	/// @param[in] frame	フレーム
	/// @retval なし
	public void SetCardAtlas( UIAtlas card, UIAtlas frame )
	{
		Util.SetAtlas( m_CardSprite, card );
		Util.SetAtlas( m_CardFrame, frame );
	}

	/// <summary>
	/// @{
	/// 機能概要：スクロール有効化切り替え
	/// </summary>
	/// @param[in] bEnable スクロールを有効にするか
	/// @retval なし
	public void SetEnableScroll( bool bEnable )
	{
		// Also switches the thumbnail colliders that carry drag-scroll, so drags starting on the
		// picture follow the same setting.
		Util.SetEnable( scrollView, bEnable );
		
		if( m_JobCard.m_ThumbnailCollider)
			m_JobCard.m_ThumbnailCollider.enabled = bEnable;
		if( m_AbilityCard.m_ThumbnailCollider)
			m_AbilityCard.m_ThumbnailCollider.enabled = bEnable;
	}

	/// <summary>
	/// @{
	/// 機能概要：カード自分用に表示ループ処理時の呼び出し
	/// </summary>
	/// @retval なし
	public void _OnShowLoop()
	{
		scrollView.GuiUpdateScrollBarCollisition();

		if( m_bIsJob )
		{
			m_JobCard.m_AutoAbilityList.SetScrollColliderIfNeed();
		}
		else
		{
			m_AbilityCard.m_AutoAbilityList.SetScrollColliderIfNeed();
		}
	}

	/// <summary>
	/// @{
	/// 機能概要：レア演出開始
	/// </summary>
	/// @retval なし
	public void PlayRareAnim()
	{
		// The animation starts on the next _OnUpdate, and only runs when IsJob is false.
		m_Status = Status.ShowRare;
	}

	/// <summary>
	/// @{
	/// 機能概要：レア演出を終了したか
	/// </summary>
	/// @retval レア演出が終わったか
	public bool IsFinishRareAnim()
	{
		// Also true before any animation was requested, since m_Status starts at Idle, the enum's
		// default value.
		return ( m_Status == Status.Idle );
	}

	/// <summary>
	/// @{
	/// 機能概要：設定処理をします。
	/// </summary>
	/// @param[in] itemInfo アイテム情報
	/// @retval なし
	public void Set( GuiCardThumbnailList.ItemInfo	itemInfo )
	{
		Ixrelin.DataSheet.ItemSheet12.ItemRecord	//currentCard
			currentCard = itemInfo.Sheet;	// カードデータテーブル取得
		Ixrelin.DataSheet.RecordSheet9.Record	//jobCard
			jobCard = itemInfo.JobSheet;	// カードデータテーブル取得
		// Keeps the shared static deck status in prevInfo, calls Clear on the static, and assigns
		// prevInfo back as the last step of this method.
		GuiCardThumbnailList.DeckStatusInfo	prevInfo = GuiCardThumbnailList.s_DeckStatusInfo;
		GuiCardThumbnailList.s_DeckStatusInfo.Clear();

		// Assigned before the helpers' Set, so SetSuperJob and the click handlers read this item.
		m_ItemInfo = itemInfo;

		// attr and type start at their MAX values and iRare at 1; each is overwritten only when
		// the matching sheet record exists.
		Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE
			attr = Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_MAX;
		Ixrelin.Db.Api.JOB_TYPE	type = Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MAX;
		int iRare = 1;

		// Item 2 is the AutoAbility page; it is deactivated below when the card has no auto
		// abilities.
		GuiBaseList.Item autoAbilityListParent = GetItem( 2 );	//(auto ability list container)
		GuiAutoAbilityList	autoAbilityList = null;
		List<Ixrelin.Db.DbManager.AutoAbilityItem>	autoAbility = null;

		if( IsJob)
		{
			// For job cards the element slot shows the completion icon only when
			// CompleteSheetCount is above zero.
			uint num = itemInfo.JobCard.CompleteSheetCount();
			Util.SetActive( m_SpriteElementObj, (0 < num)?true:false );
			if( 0 < num )
			{
				Util.SetSprite(	m_Sprite_Element, "icon_cardcomp" );
			}

			if( jobCard != null )
			{
				Util.SetText( m_CardName,
							  Util.GetGuiText( jobCard.GetSoundName() ) );

				Util.ClearNewFlag( itemInfo.JobCard );

				type = (Ixrelin.Db.Api.JOB_TYPE)jobCard.GetGroup();

				// Setting -1 makes the rare sprite disabled below, because 0 < iRare fails.
				iRare = -1;
			}


			m_JobCard.Set( itemInfo );

			autoAbilityList	= m_JobCard.m_AutoAbilityList;
			autoAbility		= itemInfo.JobCard.GetAutoAbility(true);

			// Job cards always show the lock and auto-sale icons disabled.
			_SetLockIconStatus( false, false );
			_SetAutoSaleIconStatus( false, false );
		}
		else
		{
			Ixrelin.Db.DbManager.CardInfo	card = itemInfo.Card;

			Util.SetActive( m_SpriteElementObj, true );

			if( currentCard != null)
			{
				int		iNum = (int)currentCard.GetValueSbyte6();
				Util.SetText(	m_CardName,
								Util.GetGuiText( currentCard.GetValueString2() ) );

				// コスト・レア度
				Util.SetText( m_CardCost, Util.GetGuiText(
					// コスト
					( Util.GetGuiText( "$card_info_001" ).GetText() + " " + currentCard.GetValueSbyte7().ToString() )
					) );
				// The rank key is rarity + 1 formatted as three digits; rarity 4 gives
				// $card_rank_005.
				Util.SetText( m_CardRare, Util.GetGuiText(
					// レア度
					("$card_rank_"+(iNum+1).ToString("D3"))	) );

				Util.SetEnable( m_CardLevel, (currentCard==null)?false:true );

				// NEW表示
				Util.ClearNewFlag( itemInfo.Card );

				type = (Ixrelin.Db.Api.JOB_TYPE)
						currentCard.GetValueSbyte8();
				attr = (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE)
						currentCard.GetValueSbyte9();

				Util.SetSprite( m_Sprite_Element, Util.GetCardAttributeIcon( attr ) );

				// Uses the same GetValueSbyte6 value as the rank label; m_iRare keeps it minus one
				// for the star animation.
				iRare = currentCard.GetValueSbyte6();

				m_iRare = iRare - 1;
			}

			if( card != null)
			{
				Util.SetText( m_CardLevel,
					Util.GetGuiText( ( Util.GetGuiText( "$card_info_002" ).GetText() + " " + card.level.ToString() ) ) );
			}

			m_AbilityCard.Set( itemInfo );

			autoAbilityList	= m_AbilityCard.m_AutoAbilityList;
			autoAbility		= card.GetAutoAbility();

			// ロック解除アイコン
			_SetLockIconStatus( (card.local_index != -1), card.isFavoriteCard() );

			// 自動売却アイコン
			_SetAutoSaleIconStatus( card.local_index == -1
									 && Ixrelin.Db.Api.IsAutoSaleCardValid( card ),
										Ixrelin.Db.Api.IsAutoSaleCardFlag( card.getCard().GetRecordKey() ) );
		}

		// 自動発動display
		m_iNumPage = MAX_PAGE - 1;
		// NumPage starts at 2 and becomes 3 only when the rebuilt list has at least one item; a
		// card with no auto abilities gets 2 pages, and its third item is deactivated.
		if( autoAbilityList != null && autoAbility != null)
		{
			autoAbilityList.AutoAbilityItemList = autoAbility;
			autoAbilityList.ReBuild( true );

			bool bEnable = ( 0 < autoAbilityList.ItemCount );

			Util.SetActive( autoAbilityListParent.gameObject, bEnable );

			if( bEnable )
			{
				++m_iNumPage;
			}
		}

		Util.SetSprite( m_Sprite_Type, Util.GetCardTypeIcon( type ) );

		// The rare icon is enabled only for positive rarity and while EnableRareIcon allows it.
		Util.SetEnable( m_Sprite_Rare, (0 < iRare && m_bEnableRareIcon) );
		Util.SetSprite( m_Sprite_Rare,
						Util.GetWeaponRareIcon( iRare ) );

		// Rebuilds the list icons, then _OnChangeCurrentItem(0) refreshes the arrows with the new
		// page count.
		_CreateListIcon();
		_OnChangeCurrentItem( 0 );

		GuiCardThumbnailList.s_DeckStatusInfo = prevInfo;
	}

	/// <summary>
	/// @{
	/// 機能概要：ロック解除アイコン状態設定処理をします。
	/// </summary>
	/// @param[in] bEnable	活性状態か
	/// @param[in] bIsLock	ロック状態か
	/// @retval なし
	public void _SetLockIconStatus( bool bEnable, bool bIsLock = false )
	{
		m_CardLockIcon.SetLockIconStatus(bEnable, bIsLock);
	}

	/// <summary>
	/// @{
	/// 機能概要：自動売却アイコン状態設定処理をします
	/// </summary>
	/// @param[in] bEnable	活性状態か
	/// @param[in] bIsLock	ロック状態か
	/// @retval なし
	public void _SetAutoSaleIconStatus( bool bEnable, bool bIsLock = false )
	{
		m_CardAutoSaleIcon.SetLockIconStatus(bEnable, bIsLock);
	}

	/// <summary>
	/// @{
	/// 機能概要：ロック解除アイコンを押した際のイベント
	/// </summary>
	/// @retval なし
	private void __OnClickLockIcon()
	{
		Util.ConsoleLog( (MainLoop.IsTTY())?"__OnClickLockIcon":string.Empty );

		// Nothing changes when the current item has no Card.
		if( m_ItemInfo.Card == null)
		{
			return ;
		}

		// Inverts the favorite flag and redraws the icon as enabled, with the locked state equal
		// to the new favorite value.
		bool bNextLock = (!m_ItemInfo.Card.isFavoriteCard())?true:false;
		m_ItemInfo.Card.setFavoriteCard( bNextLock );

		_SetLockIconStatus( true, bNextLock );
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}

	/// <summary>
	/// @{
	/// 機能概要：自動売却アイコンを押した際のイベント
	/// </summary>
	/// @retval なし
	private void __OnClickAutoSaleIcon()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickAutoSaleIcon" : string.Empty );

		if( m_ItemInfo.Card == null)
		{
			return ;
		}

		string	cardMasterDataKey = m_ItemInfo.Card.getCard().GetRecordKey();
		
		// The auto-sale flag is keyed by the card record's GetRecordKey value, not by the owned
		// card's local index.
		bool	bNext = !Ixrelin.Db.Api.IsAutoSaleCardFlag( cardMasterDataKey );
		Ixrelin.Db.Api.SetAutoSaleCardFlag( cardMasterDataKey, bNext );

		_SetAutoSaleIconStatus( true, bNext);
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}

	/// <summary>
	/// @{
	/// 機能概要：装備を押した際のイベント
	/// </summary>
	/// @retval なし
	private void __OnEquipmentClick()
	{
		Util.ConsoleLog( (MainLoop.IsTTY())?"__OnEquipmentClick":string.Empty );

		// Reads the equipment entry currently selected; entries without data are ignored.
		GuiEquipmentList.EquipmentItem			item = m_JobCard.m_EquipmentList.GetSelectItem();
		GuiEquipmentList.EquipmentItemInfo	itemInfo = item.m_Info;
		if( itemInfo.m_Data == null)
		{
			return;
		}

		m_JobCard.SetSuperJob( itemInfo.m_Data );
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}
}
