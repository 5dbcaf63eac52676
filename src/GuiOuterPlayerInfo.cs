/*
 * Shows another player's profile in a popup: name, comment, levels, job, weapon, rental support
 * card with its ability and skills, card thumbnails, last login time and a follow button.
 * GuiOuterPlayerInfo is a GuiProduct whose OnUpdateProduct runs a Status state machine. Init
 * builds the window, creates a GuiPlayerInfomation in AreaFreeTalk mode and assigns the selected
 * DbManager.OuterPlayer. Click handlers then move the state to closing, or to follow or unfollow
 * network requests, and the FLOW flag is flipped only after the request finishes.
 * GuiPlayerInfomation binds widgets by layout name in Create according to its ResourceType,
 * refills them in Update whenever _refresh is set, and disables every object on its hide list each
 * frame. OnUpdateProduct calls _info.Update on every frame after the switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Field;
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Network;
using Ixrelin.Db;
using Ixrelin.Battle;
using Ixrelin.Sound;
using Util = Ixrelin.Gui.Util;

/// <summary>
/// 外部プレイヤー情報
/// </summary>
public class GuiOuterPlayerInfo : GuiProduct
{
	/// <summary>
	/// 状態
	/// </summary>
	private enum Status
	{
		/// <summary>
		/// Entry state: OnUpdateProduct builds the window here on the first frame and then moves
		/// straight to WaitSelect.
		/// </summary>
		Init		= 0,		///	初期化
		/// <summary>
		/// Polled once per frame by calling UpdateAddFollower until it returns Ok or Faild; any
		/// other result keeps this state.
		/// </summary>
		NetworkAddFollowCheck,	///　フォローする確認
		NetworkAddFollow,		///	フォローする
		/// <summary>
		/// Both EndWait states leave only when the async task id no longer exists and at least one
		/// second has built up in _timer.
		/// </summary>
		NetworkAddFollowEndWait,		///	フォローをする終了待ち
		NetworkRemoveFollow,	///	フォローを解除する
		NetworkRemoveFollowEndWait,		///	フォローを解除する終了待ち
		/// <summary>
		/// The only state in which __OnClickOK and __OnClickFollow0 act; clicks in any other state
		/// return at once.
		/// </summary>
		WaitSelect,				///	選択待ち
		/// <summary>
		/// Lasts a single frame, then moves to WaitHide, which polls IsHideLoop before ending and
		/// marking the product for destruction.
		/// </summary>
		Hide,					///	消えます
		WaitHide,				///	消える終了待ち
		End,					///	終わり
	};

	/// <summary>
	/// レイアウトコントロールの名前
	/// </summary>
	private enum LayoutControl
	{
		Title			= 0,	///　タイトル
		GetItem,				///	取得したアイテム
		Card,					///	カード
		Treasure,				///	お宝カード
		BattleCount,			///	挑戦回数
		Max						///	最大
	}
	
	/// <summary>
	/// パラメータ
	/// </summary>
	public class Param
	{
		///	外部プレイヤの番号
		public int outerPlayerIndex;
	}
	
	/// <summary>
	/// 処理する初期化引数
	/// </summary>
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		/// <summary>
		/// パラメータ
		/// </summary>
		public Param m_Param;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CreateInstanceArg(Param param)
		{
			m_Param = param;
		}
	}
			
    ///	状態
    private Status m_Status;
    
    ///	必要カード枚数のみを描画するステータス
    public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[]
    {
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Label_Num,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Link,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Caution,
    };
    
    /// <summary>
    /// プレイヤー情報
    /// </summary>
    public class GuiPlayerInfomation
    {
		/// <summary>
		/// リソースタイプ
		/// </summary>
		public enum ResourceType
		{
			/// <summary>
			/// Chooses which named widgets Create looks up and which branches Update takes; the
			/// outer class itself only creates AreaFreeTalk.
			/// </summary>
			AreaFreeTalk = 0,
			WeeklyRanking,
			EventRanking,
			BattleStepResult,
			ActiveFollow,
			Support,
			Follow,
			SelectBattleEnd,
			MyRankWeekly,
			MyRankEvent,
			Skill,
		}
		
		///	ゲームオブジェクト
		private GameObject[] _objects				= null;
		///	リソースタイプ
		private ResourceType _resourceType			= ResourceType.AreaFreeTalk;

		///	向こうプレイヤー情報
		private DbManager.OuterPlayer _outerPlayer 	= null;
		///	ランキング順位
		private int _rank						= 0;
		///	バトル挑戦回数
		private int _count						= 0;
		///	バトルスコア
		private int _score						= 0;
		///	古いランキングテキストID
		private string _oldRankTextId			= string.Empty;
		///	サポートするカード
		private List<GuiCardThumbnailList.CardDisplayItem> _cardItems 	= new List<GuiCardThumbnailList.CardDisplayItem>();
		///	ランキング表記ラベル
		private UILabel _rankingTitleLabel		= null;
		///	ランキングラベル
		private UILabel _rankingLabel			= null;
		///	古いランキングラベル
		private UILabel _oldRankingLabel			= null;
		///	バトル挑戦回数表記ラベル
		private UILabel _battleCountTitleLabel		= null;
		///	バトル挑戦回数ラベル
		private UILabel _battleCountLabel		= null;
		///	バトル挑戦回数背景スプライト0
		private UISprite _battleCountBack0Sprite = null;
		///	バトル挑戦回数背景スプライト1
		private UISprite _battleCountBack1Sprite = null;
		///	バトルスコア表記ラベル
		private UILabel _battleScoreTitleLabel		= null;
		///	バトルスコアラベル
		private UILabel _battleScoreLabel		= null;
		///	プレイヤーレベルラベル
		private UILabel _playerLevelLabel		= null;
		///	ジョブレベルラベル
		private UILabel _jobLevelLabel			= null;
		///	ジョブスプライト
		private UISprite _jobSprite				= null;
		///	デッキレベルラベル
		private UILabel _deckLevelLabel			= null;
		///	プレイヤー名ラベル
		private UILabel _nameLabel				= null;
		///	装備武器ラベル
		private UILabel _weponLabel				= null;
		///	装備武器スプライト
		private UISprite _weaponSprite			= null;
		///	現在ラベル
		private UILabel _currentLabel			= null;
		///	現在スプライト0
		private UISprite _current0Sprite		= null;
		///	現在スプライト1
		private UISprite _current1Sprite		= null;
		///	イベントスプライト
		private UISprite _eventSprite			= null;
		///	週間スプライト
		private UISprite _weeklySprite			= null;
		///	コメントラベル
		private UILabel _commentLabel			= null;
        ///	サポートカード名ラベル
        private UILabel _rentalCardNameLabel	= null;
        ///	アビリティー名ラベル
        private UILabel _abilityNameLabel		= null;
        ///	アビリティーレベルラベル
        private UILabel _abilityLevelLabel		= null;
        ///　アビリティ効果範囲-上
        private UISprite _abilityRangeTopSprite		= null;
        ///　アビリティ効果範囲-下
        private UISprite _abilityRangeBaseSprite	= null;
        ///　アビリティヘルプ
        private UILabel _abilityHelpLabel	= null;
        ///　アビリティコストラベル
        private UILabel _abilityCostLabel	= null;
        /// 残FP数スプライト
        private UISprite _abilityCostSprite = null;
        /// アビリティスキルスプライト配列
        private UISprite[] _abilitySkillSprites		= null;
        /// アビリティスキル点滅スプライト配列
        private UISprite[] _abilitySkillBlinkSprites	= null;
        /// アビリティスキル常駐スプライト配列
        private UISprite[] _abilitySkillAlwaysSprites	= null;
        ///	サポートラベル
        private UILabel _supportLabel			= null;
		/// スキルツールチップ
		private GuiAbilityList.AbilityItem.SkillToolTip m_SkillToolTip = null;
		/// スキル発動順
		private int _skillInvocationIndex			= -1;
        ///	フォローボタン背景青いゲームオブジェクト
        private GameObject _followButtonBlueObject 	= null;
        ///	フォローボタン背景赤ゲームオブジェクト
        private GameObject _followButtonRedObject 	= null;
        ///	コントロール内の一番深い子供の深さ
        private int _biggestDepth		= 0;
        ///	リフレッシュ
        private bool _refresh			= true;
        ///	隠すオブジェクトリスト
        private List<GameObject> _hideObjectList = new List<GameObject>();
        ///	最終ログイン時間
        private UILabel _lastLoginTimeLabel = null;
        ///	フォローラベル
        private UILabel _followLabel = null;
        ///	表示デフォルト深さ
        private int _depth = 80;
        ///	現在見えてるかどうか
        private bool _visible = true;
        /// デッキ
        public GuiCardDeckList deckList = null;
        /// デッキ番号
        public int deckListCurrentIndex = 0;
        /// ジョブ
        public RecordSheet9.Record playerElemJob = null;
        /// ジョブ
		public DbManager.JobCardInfo player_add_job_type = null;
        /// デッキトグル時コールバック
		public EventDelegate clickDeckToggleCallback = null;
        /// ゲームオブジェクトを得る
        public GameObject[] GetGameObject()
		{
			// Returns the array given to Create as it is; element 0 is the main layout that the
			// outer class moves and sorts.
			return _objects;
		}
		
		/// プロパティの外部プレイヤーを得る
		public DbManager.OuterPlayer OuterPlayer
		{
			// The setter only stores the reference and does not set _refresh, so a new player
			// after the first drawing pass needs Refresh = true before Update redraws. A null
			// player makes Update skip all drawing.
			get { return _outerPlayer; }
			set { _outerPlayer = value; }
		}
		
		/// プロパティの順位を得る
		public int Rank
		{
			// Rank, BattleCount and Score are written to their labels as plain numbers, and only
			// during a refresh pass of Update.
			get { return _rank; }
			set { _rank = value; }
		}
        
		/// プロパティのバトル挑戦回数を得る
		public int BattleCount
		{
			get { return _count; }
			set { _count = value; }
		}
        
		/// プロパティのバトルスコアを得る
		public int Score
		{
			get { return _score; }
			set { _score = value; }
		}
        
		/// プロパティの古いランキングテキストIDを得る
		public string OldRankTextId
		{
			// Update looks this id up as a GUI text key and puts the result into the
			// $result_bt_305 format for the old-rank label.
			get { return _oldRankTextId; }
			set{ _oldRankTextId = value; }
		}
		
		/// スキル発動順
		public int SkillInvocationIndex
		{
			// Write-only. The default -1 means every ability skill is listed; a value of zero or
			// more marks the skill that is currently firing.
			set { _skillInvocationIndex = value; }
		}
		
		/**
		 * 非表示にするオブジェクトラベルを登録する
		 * @param	label	ラベル
		 */
		private void _AddHideObjectLabel(UILabel label)
		{
			// The label and sprite wrappers turn the widget into its game object, so widgets that
			// a layout did not provide (null) are simply ignored.
			if (label == null)
            {
				return;
			}
			_AddHideObject(label.gameObject);
		}
		
		/**
		 * 非表示にするオブジェクトラベルを外す
		 * @param	label	ラベル
		 */
		private void _RemoveHideObjectLabel(UILabel label)
		{
			// Removing an object also re-enables it, through _RemoveHideObject.
			if (label == null)
            {
				return;
			}
			_RemoveHideObject(label.gameObject);
		}
        
		/**
		 * 非表示にするオブジェクトスプライトを登録する
		 * @param	sprite	スプライト
		 */
		private void _AddHideObjectSprite(UISprite sprite)
		{
			if (sprite == null)
            {
				return;
			}
			_AddHideObject(sprite.gameObject);
		}
		
		/**
		 * 非表示にするオブジェクトスプライトを外す
		 * @param	sprite	スプライト
		 */
		private void _RemoveHideObjectSprite(UISprite sprite)
		{
			if (sprite == null)
            {
				return;
			}
			_RemoveHideObject(sprite.gameObject);
		}
        
		/**
		 * 非表示にするオブジェクトを登録する
		 * @param	obj	非表示にするオブジェクト
		 */
		private void _AddHideObject(GameObject obj)
        {
			if (obj == null)
            {
				return;
			}

            // The Contains check keeps each object in the list at most once, so calling Update
            // over and over does not grow the list.
            if (_hideObjectList.Contains(obj) == false)
            {
                _hideObjectList.Add(obj);
            }
		}
		
		/**
		 * 非表示にするオブジェクトを外す
		 * @param	obj	非表示にするオブジェクト
		 */
		private void _RemoveHideObject(GameObject obj)
        {
			if (obj == null)
            {
				return;
			}

            // Only objects that are currently listed get re-enabled; an object that was never
            // added is left as it is.
            if(true == _hideObjectList.Contains(obj))
            {
				_hideObjectList.Remove(obj);
				// This re-enable is needed because Update only ever disables listed objects and
				// never turns them back on itself.
				Util.SetWidgetEnable(obj, true);
			}
		}
        
		/**
		 * 作成
		 */
		public void Create(ResourceType resourceType, GameObject resource, GameObject listener, int index)
		{
            // Wraps the single resource in a one-element array. This only suits types that read
            // resources[0] alone; ActiveFollow also reads indexes 1 and 2.
            GameObject[] resourceList = new GameObject[]
            {
                resource,
            };
			Create(resourceType, resourceList, listener, index);
		}
        
		/**
		 * 作成
		 */
		public void Create(ResourceType resourceType, GameObject[] resources, GameObject listener, int index)
		{
            // The callback only sets Refresh, so toggling the deck makes the next Update redraw
            // using the current deckListCurrentIndex.
            clickDeckToggleCallback = new EventDelegate(__OnClickDeckToggle);
			_resourceType = resourceType;
            _objects      = resources;
            _biggestDepth = Util.GetBiggestWidgetDepth(resources[0]);
            
			// The MyRank layouts search for widgets directly under resources[0] instead of going
			// through a GuiProduct layout control.
			if(_resourceType == ResourceType.MyRankWeekly || _resourceType == ResourceType.MyRankEvent)
			{
				GameObject layout = resources[0];
				_rankingLabel		= Util.GetComponent<UILabel> (layout, "Label_Rank");
				_rankingTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_RankTitle");
				_oldRankingLabel	= Util.GetComponent<UILabel> (layout, "Label_RankOld");
				_battleCountLabel		= Util.GetComponent<UILabel> (layout, "Label_Turn");
				_battleCountTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_TurnTitle");
				_battleCountBack0Sprite	= Util.GetComponent<UISprite>(layout, "Sprite_Line41");
				_battleCountBack1Sprite	= Util.GetComponent<UISprite>(layout, "Sprite_Line42");
				_battleScoreTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_ScoreTitle");
				_battleScoreLabel		= Util.GetComponent<UILabel> (layout, "Label_Point");
				_playerLevelLabel	= Util.GetComponent<UILabel> (layout, "Label_Rank");
				_nameLabel			= Util.GetComponent<UILabel> (layout, "Label_Name");
				_jobLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_JobLv");
				_jobSprite			= Util.GetComponent<UISprite>(layout, "Sprite_ItemIcon");
				_playerLevelLabel	= Util.GetComponent<UILabel> (layout, "Label_PlayerLv");
				_deckLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_DeckLv");
				_weponLabel			= Util.GetComponent<UILabel> (layout, "Label_Item");
				_weaponSprite		= Util.GetComponent<UISprite>(layout, "Sprite_WeaponIcon");
			}
			else if(_resourceType == ResourceType.ActiveFollow)
			{
				// ActiveFollow expects three resources: the main layout and two card thumbnail
				// roots. These become card slots 0 and 1, which Update fills with the job card and
				// the fairy item.
				GameObject layout = _objects[0];
				_eventSprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon02");
				_weeklySprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon01");
				_nameLabel			= Util.GetComponent<UILabel>(layout, "Label_Name");
				_playerLevelLabel	= Util.GetComponent<UILabel>(layout, "Label_Level");
				_lastLoginTimeLabel	= Util.GetComponent<UILabel>(layout, "Label_LoginTime");
				_commentLabel		= Util.GetComponent<UILabel>(layout, "Label_Talk");
				_jobLevelLabel		= Util.GetComponent<UILabel>(layout, "Label_Job");
				_jobSprite			= Util.GetComponent<UISprite>(layout, "Sprite_JobIcon");
				
				GuiCardThumbnailList.CardDisplayItem item = new GuiCardThumbnailList.CardDisplayItem(_objects[1]);
                _cardItems.Add(item);
                
				GuiCardThumbnailList.CardDisplayItem item2 = new GuiCardThumbnailList.CardDisplayItem(_objects[2]);
                _cardItems.Add(item2);
			}
			else if(_resourceType == ResourceType.EventRanking || _resourceType == ResourceType.WeeklyRanking)
			{
				// The ranking layouts take their widgets from the "UniqueName" layout control of
				// the GuiProduct on resources[0].
				GuiProduct product = Util.GetProduct<GuiProduct>(resources[0]);
				GameObject layout = product.GetLayoutControl("UniqueName");
				_rankingTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_RankTitle");
				_battleScoreTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_ScoreTitle");
				_battleCountTitleLabel	= Util.GetComponent<UILabel> (layout, "Label_TurnTitle");
				_battleCountLabel		= Util.GetComponent<UILabel> (layout, "Label_Turn");
				_battleCountBack0Sprite	= Util.GetComponent<UISprite>(layout, "Sprite_Line41");
				_battleCountBack1Sprite	= Util.GetComponent<UISprite>(layout, "Sprite_Line42");
				_playerLevelLabel	= Util.GetComponent<UILabel> (layout, "Label_PlayerLv");
				_jobLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_JobLv");
				_jobSprite			= Util.GetComponent<UISprite>(layout, "Sprite_JobIcon");
				_deckLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_DeckLv");
				_rankingLabel		= Util.GetComponent<UILabel> (layout, "Label_Rank");
				_battleScoreLabel	= Util.GetComponent<UILabel> (layout, "Label_Point");
				_nameLabel			= Util.GetComponent<UILabel> (layout, "Label_Name");
				_weponLabel			= Util.GetComponent<UILabel> (layout, "Label_Item");
				_weaponSprite		= Util.GetComponent<UISprite>(layout, "Sprite_WeaponIcon");
				_currentLabel		= Util.GetComponent<UILabel> (layout, "Label_Now");
				Util.SetText(_currentLabel, Util.GetGuiText("$rank_now_pos"));
				_current0Sprite		= Util.GetComponent<UISprite>(layout, "Sprite_BaseNow");
				_current1Sprite		= Util.GetComponent<UISprite>(layout, "Sprite_NowIcon");
                _eventSprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon02");
                _weeklySprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon01");

				// Five thumbnail slots. Update puts the job card in slot 0 and support cards 0 to
				// 3 in slots 1 to 4.
				string[] strs = {
					"UniqueName_01",
					"UniqueName_02",
					"UniqueName_03",
					"UniqueName_04",
					"UniqueName_05",
				};

				for(int i = 0; i < strs.Length; i++)
				{
					var obj = product.GetLayoutControl(strs[i]);
					var item = new GuiCardThumbnailList.CardDisplayItem(obj);
					_cardItems.Add(item);
				}
			}
			else if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.BattleStepResult ||
					_resourceType == ResourceType.Support || _resourceType == ResourceType.Follow ||
					_resourceType == ResourceType.SelectBattleEnd || _resourceType == ResourceType.Skill)
			{
				// Shared branch for the talk, support, follow, result, battle-end and skill
				// layouts. Skill skips the profile widgets below and binds only the ability
				// widgets and the rental card.
				GuiProduct product = Util.GetProduct<GuiProduct>(resources[0]);
				GameObject layout = null;
				if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.BattleStepResult ||
				   _resourceType == ResourceType.Support || _resourceType == ResourceType.Follow || _resourceType == ResourceType.SelectBattleEnd)
				{
					layout = product.GetLayoutControl("UniqueName");
					// The layout's generic "Button" child is turned off; the separate red and blue
					// controls act as the follow button.
					Transform findTransform = Util.FindAllChildren(layout, "Button");
					if (findTransform != null)
					{
						Util.SetActive(findTransform.gameObject, false);
					}
					_followButtonRedObject	= product.GetLayoutControl("Button_Red");
					_followButtonBlueObject	= product.GetLayoutControl("Button_Blue");
	
					GameObject targetObject	= null;
					// Blue is the active button for AreaFreeTalk and Support, red for Follow, and
					// the other colour goes on the hide list. BattleStepResult and SelectBattleEnd
					// hide both colours, so no handler is wired and _followLabel stays null.
					if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.Support)
					{
						targetObject = _followButtonBlueObject;
						_AddHideObject(_followButtonRedObject);
					}
					else if(_resourceType == ResourceType.Follow)
					{
						targetObject = _followButtonRedObject;
						_AddHideObject(_followButtonBlueObject);
					}
					else if(_resourceType == ResourceType.BattleStepResult)
					{
						_AddHideObject(_followButtonRedObject);
						_AddHideObject(_followButtonBlueObject);
						_AddHideObjectSprite(Util.GetComponent<UISprite>(resources[0], "Sprite_LineTop"));
						_AddHideObjectSprite(Util.GetComponent<UISprite>(resources[0], "Sprite_LineBottom"));
					}
					else if(_resourceType == ResourceType.SelectBattleEnd)
					{
						_AddHideObject(_followButtonRedObject);
						_AddHideObject(_followButtonBlueObject);
						_AddHideObjectSprite(Util.GetComponent<UISprite>(resources[0], "Sprite_LineBottom"));
					}
					if(targetObject != null)
					{
						// The handler name is "__OnClickFollow" plus index; the outer class passes
						// index 0, which matches its __OnClickFollow0 method.
						GameObject followButtonObject = Util.SetUpButton(targetObject, listener, "__OnClickFollow"+index, string.Empty);
						_followLabel = Util.GetComponent<UILabel>(followButtonObject, "Label");
					}

					Util.SetText(Util.GetComponent<UILabel> (layout, "Label_header"), Util.GetGuiText("$area_talk_00"));
					_nameLabel			= Util.GetComponent<UILabel> (layout, "Label_Name");
					_commentLabel		= Util.GetComponent<UILabel> (layout, "Label_Talk");
					_jobLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_JobLv");
					_jobSprite			= Util.GetComponent<UISprite>(layout, "Sprite_JobIcon");
					_playerLevelLabel	= Util.GetComponent<UILabel> (layout, "Label_Level");
					_eventSprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon02");
					_weeklySprite		= Util.GetComponent<UISprite>(layout, "Sprite_RankIcon01");
					_weponLabel			= Util.GetComponent<UILabel> (layout, "Label_Item");
					_weaponSprite		= Util.GetComponent<UISprite>(layout, "Sprite_WeaponIcon");
					_supportLabel		= Util.GetComponent<UILabel> (layout, "Label_Support");
					_lastLoginTimeLabel = Util.GetComponent<UILabel>(layout, "Label_LoginTime");
				}
				
				// Binds the rental ability widgets. Skill takes them from "UniqueName_03" and
				// every other type here from "UniqueName".
				if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.BattleStepResult ||
				   _resourceType == ResourceType.Support || _resourceType == ResourceType.Follow || _resourceType == ResourceType.SelectBattleEnd || 
                   _resourceType == ResourceType.Skill)
				{
				if(_resourceType == ResourceType.Skill)
					{
						layout = product.GetLayoutControl("UniqueName_03");
					}
					else
					{
						layout = product.GetLayoutControl("UniqueName");
					}
					_rentalCardNameLabel	= Util.GetComponent<UILabel> (layout, "Label_SupportCard");
					_abilityNameLabel		= Util.GetComponent<UILabel> (layout, "Label_Magic");
					_abilityLevelLabel		= Util.GetComponent<UILabel> (layout, "Label_MagicLv");
					Util.SetText(Util.GetComponent<UILabel>(layout, "Label_Magic2"), Util.GetGuiText("$area_talk_08"));
					_abilityCostLabel		= Util.GetComponent<UILabel> (layout, "Label_Num1");
					_abilityCostSprite		= Util.GetComponent<UISprite>(layout, "Sprite_Element1");
					m_SkillToolTip = new GuiAbilityList.AbilityItem.SkillToolTip();
					m_SkillToolTip.Create(layout);
					GameObject[] templateObjs = m_SkillToolTip.GetChildGameObjects();
					foreach(var obj in templateObjs)
					{
						// The tooltip's child objects are sorted at the AreaSelectWindow layer.
						Ixrelin.Gui.Api.SetupSort(obj, Ixrelin.Gui.Constants.SortId.AreaSelectWindow);
					}
					
					List<GameObject> skillIconList = new List<GameObject>();
					// Looks up Skill_Icon01, Skill_Icon02 and so on until the first missing name.
					// For example, if 01 to 03 exist and 04 does not, all three sprite arrays get
					// length 3.
					for(int i = 1; true; ++i)
					{
						string name = "Skill_Icon" + i.ToString("D2");
						GameObject findObj = Util.FindAllChildrenGameObject(layout, name);
						if(findObj == null)
						{
							break;
						}
						else
						{
							skillIconList.Add(findObj);
						}
					}
					
					GameObject skillAlwaysIcon = Util.FindAllChildrenGameObject(layout, "Skill_IconAlways");
					
					_abilitySkillSprites = new UISprite[skillIconList.Count];
					_abilitySkillBlinkSprites = new UISprite[skillIconList.Count];
					_abilitySkillAlwaysSprites = new UISprite[skillIconList.Count];
					for(int i = 0; i < skillIconList.Count; ++i)
					{
						_abilitySkillSprites[i] 		= skillIconList[i].GetComponent<UISprite>();
						_abilitySkillBlinkSprites[i] 	= Util.GetComponent<UISprite>(skillIconList[i], "Sprite_Light");
						// When Skill_IconAlways is missing, every entry of
						// _abilitySkillAlwaysSprites stays null.
						if(skillAlwaysIcon != null)
						{
							_abilitySkillAlwaysSprites[i] 	= Util.GetComponent<UISprite>(skillAlwaysIcon, "Skill_IconAlways" + (i + 1).ToString("D2"));
						}
					}

					_abilityHelpLabel	= Util.GetComponent<UILabel>	(layout, "Label_Help");
					GameObject rangeTypeObj 	= Util.FindAllChildrenGameObject(layout, "DamageTarget");
					_abilityRangeTopSprite 	= Util.GetComponent<UISprite>(rangeTypeObj, "Sprite_Icon");
					_abilityRangeBaseSprite = Util.GetComponent<UISprite>(rangeTypeObj, "Sprite_Base");
				}
				// Only AreaFreeTalk, Follow and BattleStepResult get real thumbnails in slots 0
				// and 1. The other types add null placeholders, so the rental card always sits at
				// index 2, where Update writes levels[2] and cards[2].
				if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.Follow || _resourceType == ResourceType.BattleStepResult)
				{
					var obj00 = product.GetLayoutControl("UniqueName_01");
					var item = new GuiCardThumbnailList.CardDisplayItem(obj00);
					_cardItems.Add(item);
					var obj01 = product.GetLayoutControl("UniqueName_02");
					var item01 = new GuiCardThumbnailList.CardDisplayItem(obj01);
					_cardItems.Add(item01);
				}
				else
				{
					_cardItems.Add(null);
					_cardItems.Add(null);
				}
				
				GameObject rentalCardObj;
				// Skill keeps its rental card under "UniqueName_04"; the other types use
				// "UniqueName_03" and turn "UniqueName_04" off further down.
				if(_resourceType == ResourceType.Skill)
				{
					rentalCardObj	= product.GetLayoutControl("UniqueName_04");
				}
				else
				{
					rentalCardObj	= product.GetLayoutControl("UniqueName_03");
                }
				{
					var item1 = new GuiCardThumbnailList.CardDisplayItem(rentalCardObj);
					// Only in Support mode does the rental card thumbnail act as a button, routed
					// to the listener with the index appended to the handler name.
					if (_resourceType == ResourceType.Support){
						Util.SetUpButton(item1.ButtonObj, listener, "__OnClickFollowThumnail"+index, string.Empty, GuiCardThumbnailList.CARD_BUTTON_NAME);
					}
					_cardItems.Add(item1);
				}
				
				if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.BattleStepResult ||
				   _resourceType == ResourceType.Support || _resourceType == ResourceType.Follow || _resourceType == ResourceType.SelectBattleEnd)
				{
					GameObject bigCardObj	= product.GetLayoutControl("UniqueName_04");
					if(bigCardObj != null)
					{
						Util.SetActive(bigCardObj, false);
					}
				}
			}

			// Weekly layouts hide the battle count title, value and background lines. Event
			// layouts keep them visible.
			if(_resourceType == ResourceType.MyRankWeekly || _resourceType == ResourceType.WeeklyRanking)
			{
				_AddHideObjectLabel(_battleCountTitleLabel);
				_AddHideObjectLabel(_battleCountLabel);
				_AddHideObjectSprite(_battleCountBack0Sprite);
				_AddHideObjectSprite(_battleCountBack1Sprite);
			}
			
			// Both rank icons start cleared; Update later hides or shows them based on the
			// player's last rank indexes.
			Util.SetSprite(_eventSprite	, "icon_claer");
			Util.SetSprite(_weeklySprite	, "icon_claer");
			// Each real card item builds its status widgets and then has s_NeedTypes passed to
			// DeleteStatus. The null placeholders are skipped.
			for(int i = 0; i < _cardItems.Count; i++)
			{
				if(_cardItems[i] != null)
				{
					_cardItems[i].CreateStatus();
					_cardItems[i].DeleteStatus(s_NeedTypes);
				}
			}
			// Calls SetupShowHideLayoutControl(false) on the GuiProduct of every non-null
			// resource.
			foreach(GameObject obj in resources)
			{
				if(obj != null)
				{
					var product = Util.GetProduct<GuiProduct>(obj);
					product.SetupShowHideLayoutControl(false);
				}
			}
		}
		
		/**
		 * 更新
		 */
        public bool Refresh
        {
            // Setting true forces the next Update to rebuild all widgets. Update clears the flag
            // itself once the card manager reports it has been created.
            set
            {
                _refresh = value;
            }
        }
		
		/**
		 * 更新
		 */
		public void Update()
		{
            // With no player, ActiveFollow rows get the negative sort depth once (for example 80
            // becomes -80), with _visible preventing repeats, and nothing else is drawn. The
            // ActiveFollow branch below restores _depth when a player appears.
            if(_outerPlayer == null)
            {
                if(_visible == true)
                {
				    if(_resourceType == ResourceType.ActiveFollow)
					{
						foreach(GameObject obj in _objects)
						{
							Ixrelin.Gui.Api.SetupSort(obj, -_depth);
						}
					}
                    _visible = false;
			    }
				return;
			}
            
			// The expensive rebuild runs only on refresh passes; the login time, follow label,
			// card OnUpdate and hide list below run on every call.
			if(_refresh == true)
			{
                {
					// When a deck list is attached, the local job record and job card info are
					// recomputed from the selected deck slot before the slots are filled.
					if(deckList != null)
					{
						HashedSheet.HashedRecord equipmentElem = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(deckList.GetCurrentCardDeck(deckListCurrentIndex), Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
						playerElemJob = RecordSheet9.Find(equipmentElem.GetKey());
						player_add_job_type = Ixrelin.Db.Api.GetJobCardInfoSlot(deckListCurrentIndex);	
					}
					// Parallel per-slot arrays sized like _cardItems. A slot can hold a job record
					// (row_cards), an item icon (items) or a card record (cards); levels default
					// to -1 for no level.
					RecordSheet9.Record[] row_cards = new RecordSheet9.Record[_cardItems.Count];
					ItemSheet12.ItemRecord[] cards = new ItemSheet12.ItemRecord[_cardItems.Count];
					HashedSheet.HashedRecord[] items = new HashedSheet.HashedRecord[_cardItems.Count];
					int[] levels = new int[_cardItems.Count];
					for(int i = 0; i < _cardItems.Count; i++)
					{
						row_cards[i] = null;
						cards[i] = null;
						items[i] = null;
						levels[i] = -1;
					}

					// The outer player's current deck index is cast to byte and used to index the
					// decks array.
					DbManager.OuterPlayerDeck deck = _outerPlayer.decks[(byte)_outerPlayer.currentDeck];
					RecordSheet9.Record cardJob = RecordSheet9.Find(deck.jobCard.cardName);
					RecordSheet9.Record equType = RecordSheet9.Find(deck.jobId);
					ItemSheet12.ItemRecord rentalCard = ItemSheet12.Find(_outerPlayer.rentalCard.cardName);
					// All three lookups must succeed, or the job, weapon, ability and slot filling
					// is skipped. Name, comment and rank text below are still set, and slots with
					// no data are not drawn.
					if(cardJob != null && equType != null && rentalCard != null)
					{
						int totalLevel = 0;
						for(int i = 0; i < deck.supportCards.Length; ++i)
						{
							if(deck.supportCards[i] != null)
							{
								totalLevel += deck.supportCards[i].level;
							}
						}
						string weaponId = deck.weaponId;
                        // cardJob cannot be null inside this block, so the weapon widgets are
                        // first taken off the hide list, and the weaponId lookup below then
                        // decides.
                        if (cardJob != null)
						{
							_RemoveHideObjectLabel(_weponLabel);
							_RemoveHideObjectSprite(_weaponSprite);
						}
						else
						{
							_AddHideObjectLabel(_weponLabel);
							_AddHideObjectSprite(_weaponSprite);
						}

                        var weponRow = HashedSheet.Find(weaponId);
						if (weponRow != null)
						{
							_RemoveHideObjectLabel(_weponLabel);
							_RemoveHideObjectSprite(_weaponSprite);	
							Util.SetText(_weponLabel, Util.GetGuiText(weponRow.GetTitle()));	// 文言変更に対応
						
							string iconName = "icon_dlock000";
							// The second character of the weapon id picks the icon: 's' or any
							// unlisted character gives icon_dlock000, 'r' gives icon_dlock001 and
							// 'm' gives icon_dlock002.
							if(weaponId[1] == 's')
							{
								iconName = "icon_dlock000";
							}
							else if(weaponId[1] == 'r')
							{
								iconName = "icon_dlock001";
							}
							else if(weaponId[1] == 'm')
							{
								iconName = "icon_dlock002";
							}
							if(_weaponSprite != null)
							{
								_weaponSprite.spriteName = iconName;
							}
						}
						else
						{
							_AddHideObjectLabel(_weponLabel);
							_AddHideObjectSprite(_weaponSprite);
						}
						
						Util.SetText(_jobLevelLabel, Util.GetGuiText(equType.GetSoundName()));	// 文言変更に対応
						// The deck level is the sum of the non-null support card levels. For
						// example, levels 10 and 20 plus one empty slot give 30.
						Util.SetText(_deckLevelLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$rank_lv_deck").GetText(), totalLevel)));	// 文言変更に対応
						if(_jobSprite != null)
						{
							string iconName = "icon_job000";
							// Attack maps to icon_job000, defence to 002, heal to 001 and support
							// to 005; any other group keeps icon_job000.
							switch(cardJob.GetGroup())
							{
								case (int)Ixrelin.Db.Api.CARD_JOB_TYPE.CARD_JOB_TYPE_ATTACK:	iconName = "icon_job000";	break;
								case (int)Ixrelin.Db.Api.CARD_JOB_TYPE.CARD_JOB_TYPE_DEFENCE:iconName = "icon_job002";	break;
								case (int)Ixrelin.Db.Api.CARD_JOB_TYPE.CARD_JOB_TYPE_HEAL:	iconName = "icon_job001";	break;
								case (int)Ixrelin.Db.Api.CARD_JOB_TYPE.CARD_JOB_TYPE_SUPPORT:iconName = "icon_job005";	break;
							}
							Util.SetSprite(_jobSprite, iconName);
						}
						Util.SetText(_rentalCardNameLabel, Util.GetGuiText(rentalCard.GetValueString2()));	// 文言変更に対応
						RecordSheet18.Record abilityInfo = RecordSheet18.Find(rentalCard.GetValueString5());
                        // Seven cost values in the same order as attrTypes below. The first
                        // positive one picks the element. For costs {0,0,3,0,0,0,0}, elementIndex
                        // is 2, so the wind font colour is used and the cost label shows 3. If no
                        // cost is positive, index 0 (fire) is used.
                        int[] costList = new int[]
                        {
							rentalCard.GetValueSbyte10(),
							rentalCard.GetValueSbyte11(),
							rentalCard.GetValueSbyte12(),
							rentalCard.GetValueSbyte13(),
							rentalCard.GetValueSbyte14(),
							rentalCard.GetValueSbyte15(),
							rentalCard.GetValueSbyte16(),
						};
                        //-- ゼロ以外ではじめて出現する属性値をもってくる
                        int elementIndex = 0;
                        for(int i = 0; i < costList.Length; ++i)
                        {
                            if(costList[i] > 0)
                            {
                                elementIndex = i;
                                break;
                            }
                        }
                        Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE[] attrTypes = {
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WIND,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SOIL,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_LIGHT,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_DARK,
                            Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SUPPORT,
                        };
						Color attrColor = Util.GetAttributeFontColor(attrTypes[elementIndex]);
						if(abilityInfo != null)
						{
							Util.SetText(_abilityNameLabel, Util.GetGuiText(abilityInfo.GetTextValue08()));	// 文言変更に対応
							Util.SetColor(_abilityNameLabel, attrColor);
							// The help text key is the ability name key with "h" added.
							Util.SetText(_abilityHelpLabel, Util.GetGuiText(abilityInfo.GetTextValue08() + "h"));	// 文言変更に対応
							
							if(_abilityRangeBaseSprite != null && _abilityRangeTopSprite != null)
							{
								// SINGLE clears both range sprites. MULTI and RANGE share the
								// icon_range03 base and differ in the top sprite. Any other value
								// leaves both sprites as they were.
								switch(abilityInfo.GetSbyteValue33())
								{
									case (int)BattleDefine.AreaSelectType.SINGLE:
										_abilityRangeBaseSprite.spriteName = "icon_claer";
										_abilityRangeTopSprite.spriteName  = "icon_claer";
									break;
									case (int)BattleDefine.AreaSelectType.MULTI :
										_abilityRangeBaseSprite.spriteName = "icon_range03";
										_abilityRangeTopSprite.spriteName  = "icon_range02";
									break;
									case (int)BattleDefine.AreaSelectType.RANGE :
										_abilityRangeBaseSprite.spriteName = "icon_range03";
										_abilityRangeTopSprite.spriteName  = "icon_range01";
									break;
								}
							}
							if(m_SkillToolTip != null)
							{
								// The skills come from the rental card together with the outer
								// player's ability level and skill level.
								var abilitySkills = DbManager.CardInfo.GetAbilitySkill(rentalCard, (ushort)_outerPlayer.rentalCard.ability_level, _outerPlayer.rentalCard.skill_level);
								
								var displayAbilitySkills = new List<DbManager.AbilitySkillItem>();
								// end is the firing index, or the last skill when no index is set.
								// For example, index 1 lists two skills, and -1 with four skills
								// lists all four. The loop expects abilitySkills to have at least
								// end+1 entries.
								int end = _skillInvocationIndex;
								if(end < 0) end = abilitySkills.Count - 1;
								
								for(int i = 0; i < end + 1; ++i)
								{
									displayAbilitySkills.Add(abilitySkills[i]);
								}	

								m_SkillToolTip.Set(displayAbilitySkills, displayAbilitySkills);
								
								// For a firing index, earlier slots clear their main and blink
								// sprites and show their image in the always row. The firing slot
								// gets the CardFrameFlash blink and an empty always sprite, and
								// later slots are fully cleared. For example, index 2 of 4 leaves
								// 0 and 1 in the always row, 2 flashing and 3 blank.
								if(_skillInvocationIndex >= 0)
								{
									for(int i = 0; i < _skillInvocationIndex; ++i)
									{
										_abilitySkillSprites[i].spriteName = "icon_claer";
										_abilitySkillBlinkSprites[i].spriteName = "icon_claer";
										_abilitySkillAlwaysSprites[i].spriteName = displayAbilitySkills[i].image_name;
									}
										_abilitySkillBlinkSprites[_skillInvocationIndex].spriteName = "CardFrameFlash";
										_abilitySkillAlwaysSprites[_skillInvocationIndex].spriteName = "icon_claer";
									for(int i = _skillInvocationIndex + 1; i < _abilitySkillAlwaysSprites.Length; ++i)
									{
										_abilitySkillSprites[i].spriteName = "icon_claer";
										_abilitySkillBlinkSprites[i].spriteName = "icon_claer";
										_abilitySkillAlwaysSprites[i].spriteName = "icon_claer";
									}
								}
							}
						}
						else
						{
							// With no ability record, only the name label gets the one-argument
							// SetText; the help, range and skill widgets keep whatever they held
							// before.
							Util.SetText(_abilityNameLabel	);
						}
						
						Util.SetText(_abilityLevelLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$result_bt_190").GetText(), _outerPlayer.rentalCard.ability_level)));	// 文言変更に対応
						if(_abilityCostSprite != null && _abilityCostLabel != null)
						{
							// The cost icon uses the same elementIndex, cast to
							// ElementAttributeType, and the label uses the matching cost and
							// colour.
							_abilityCostSprite.spriteName = GuiBattleMenu.GetElementIconName((ElementAttributeType)elementIndex);
							Util.SetText(_abilityCostLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$result_bt_030").GetText(), costList[elementIndex])));
							Util.SetColor(_abilityCostLabel, attrColor);
						}
						
                        // Ranking layouts put the job card in slot 0 and support card i in slot
                        // i+1. Missing or unnamed support cards hide their slot. With five slots
                        // the loop runs four times.
                        if(_resourceType == ResourceType.EventRanking || _resourceType == ResourceType.WeeklyRanking)
						{
							if(cardJob != null)
							{
								levels[0] = -1;
								row_cards[0] = cardJob;
                            }
                            for(int i = 0; i < _cardItems.Count-1; i++)
                            {
                                DbManager.OuterPlayerSupportCard support = null;
                                if(deck.supportCards.Length > i)
                                {
                                    support = deck.supportCards[i];
                                }
                                if(support != null)
                                {
                                    if(string.IsNullOrEmpty(support.cardName))
                                    {
                                        support = null;
                                    }
                                }
                                if(support == null)
                                {
                                    _AddHideObject(_cardItems[i + 1].GetGameObject());
                                }
                                else
                                {
                                    _RemoveHideObject(_cardItems[i + 1].GetGameObject());
                                    ItemSheet12.ItemRecord cardSupport = ItemSheet12.Find(support.cardName);
                                    levels[i+1] = support.level;
                                    cards[i+1] = cardSupport;
                                }
                            }
                        }
                        
						else if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.BattleStepResult ||
						   _resourceType == ResourceType.Support || _resourceType == ResourceType.Follow || _resourceType == ResourceType.SelectBattleEnd  || 
                           _resourceType == ResourceType.Skill)
						{
							// These types put the job record in slot 0 and the fairy item icon in
							// slot 1. Support and SelectBattleEnd instead put the local player's
							// job record (playerElemJob) in slot 0 and leave slot 1 empty. All of
							// them put the rental card in slot 2.
							if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.BattleStepResult || 
							   _resourceType == ResourceType.Follow || _resourceType == ResourceType.Skill)
							{
								levels[0] = -1;
								row_cards[0] = cardJob;
								levels[1] = -1;
								items[1] = HashedSheet.Find(_outerPlayer.fairyId);
							}
							else if(_resourceType == ResourceType.Support || _resourceType == ResourceType.SelectBattleEnd)
							{
								row_cards[0] = playerElemJob;
							}
							ItemSheet12.ItemRecord rentalCarrd = ItemSheet12.Find(_outerPlayer.rentalCard.cardName);
							levels[2] = _outerPlayer.rentalCard.level;
							cards[2] = rentalCarrd;
						}
						else if(_resourceType == ResourceType.ActiveFollow)
						{
							// ActiveFollow restores the positive sort depth here, so the row
							// becomes visible again only after the lookups above succeed.
							if(_visible == false)
							{
								foreach(GameObject obj in _objects)
								{
									Ixrelin.Gui.Api.SetupSort(obj, _depth);
								}
								_visible = true;
							}
							levels[0] = -1;
							row_cards[0] = cardJob;
							levels[1] = -1;
							items[1] = HashedSheet.Find(_outerPlayer.fairyId);
						}
					}
					
					// The current-position markers are shown only when the displayed player is the
					// local user.
					if(_outerPlayer.userId != Ixrelin.Db.Api.GetUserId())
					{
						_AddHideObjectLabel(_currentLabel);
						_AddHideObjectSprite(_current0Sprite);
						_AddHideObjectSprite(_current1Sprite);
					}
					else
					{
						_RemoveHideObjectLabel(_currentLabel);
						_RemoveHideObjectSprite(_current0Sprite);
						_RemoveHideObjectSprite(_current1Sprite);
					}
					
					// A last rank index of 0 hides the matching event or weekly rank icon.
					if(_outerPlayer.lastEventRankingRankIndex == 0)
					{
						_AddHideObjectSprite(_eventSprite);
					}
					else
					{
						_RemoveHideObjectSprite(_eventSprite);
					}
					
					if(_outerPlayer.lastWeeklyRankingRankIndex == 0)
					{
						_AddHideObjectSprite(_weeklySprite);
					}
					else
					{
						_RemoveHideObjectSprite(_weeklySprite);
					}

					Util.SetText(_nameLabel, Util.GetGuiText(_outerPlayer.playerName));	// 文言変更に対応
					Util.SetText(_commentLabel, Util.GetGuiText(_outerPlayer.comment));	// 文言変更に対応
					Util.SetText(_battleCountLabel, Util.GetGuiText(_count.ToString()));	// 文言変更に対応
					Util.SetText(_rankingLabel, Util.GetGuiText(_rank.ToString()));	// 文言変更に対応
					Util.SetText(_battleScoreLabel, Util.GetGuiText(_score.ToString()));	// 文言変更に対応
					Util.SetText(_playerLevelLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$rank_lv_player").GetText(), _outerPlayer.jobLevel)));	// 文言変更に対応
					Util.SetText(_oldRankingLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$result_bt_305").GetText(), Util.GetGuiText(_oldRankTextId).GetText())));	// 文言変更に対応
					Util.SetText(_rankingTitleLabel, Util.GetGuiText("$rank_ranking"));
					Util.SetText(_battleCountTitleLabel, Util.GetGuiText("$rank_gcnt"));
					Util.SetText(_battleScoreTitleLabel, Util.GetGuiText("$rank_bscr"));

					//--バトル結果画面である場合はフォローボタンを消す
					if(_resourceType == ResourceType.BattleStepResult || string.IsNullOrEmpty(_outerPlayer.userId)
					   || _outerPlayer.userId == Ixrelin.Db.Api.GetUserId())
					{
						_AddHideObject(_followButtonBlueObject);
					}
					else
					if(_resourceType == ResourceType.AreaFreeTalk)
					{
						_RemoveHideObject(_followButtonBlueObject);
					}
					Util.SetText(_supportLabel, Util.GetGuiText("$card_deck_038"));
				
				
				// Draws each slot that has any data; null placeholder items and slots with no data
				// are left alone.
				for(int i = 0; i < _cardItems.Count; i++)
				{
					GuiCardThumbnailList.CardDisplayItem item = _cardItems[i];
					if(item != null)
					{
						if(row_cards[i] != null || cards[i] != null || items[i] != null)
						{
							item.SetDefault();
							bool isMonster	= (row_cards[i] != null) ? true : false;
							int level		= levels[i];
							int element		= -1;
							int job			= -1;
							int rare		= 1;
							string localID	= string.Empty;
							// Priority order: an item icon first, then a job record (drawn as
							// rarity 6), otherwise the card record's element, job, id and rarity
							// fields.
							if(items[i] != null)
							{
								localID = items[i].GetIcon();
							}
							else if(isMonster == true)
							{
								job		= row_cards[i].GetGroup();
								localID = row_cards[i].GetName();
								rare	= 6;
							}
							else
							{
								element = cards[i].GetValueSbyte9();
								job		= cards[i].GetValueSbyte8();
								localID = cards[i].GetValueString3();
								rare	= cards[i].GetValueSbyte6();
								// Talk-style layouts show no level on card thumbnails, so the
								// level is forced to -1.
								if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.BattleStepResult || 
								   _resourceType == ResourceType.Support		  || _resourceType == ResourceType.SelectBattleEnd ||
								   _resourceType == ResourceType.Follow)
								{
									level = -1;
								}
							}
							bool isJobMatchCard = false;
							DbManager.OuterPlayerJobCard jobCard = _outerPlayer.decks[(byte)_outerPlayer.currentDeck].jobCard;
							
							// The thumbnail id is the local id with its first three characters
							// removed, parsed as an integer; for example "abc123" gives 123.
							// int.Parse throws if the remainder is not numeric.
							item.ThumbnailId = int.Parse(localID.Remove(0,3) );
							item.SetLevel(level, -1);
							item.SetSpriteFrame(isMonster, element, job, rare, jobCard.classChange);

							// Support and SelectBattleEnd check job matching against the local
							// player's deck slot through player_add_job_type, which must be set in
							// those modes. The other types use the outer player's job card
							// add_job_type.
							if(_resourceType == ResourceType.Support || _resourceType == ResourceType.SelectBattleEnd)
							{
								if((cards[i] != null) && (row_cards[0] != null))
								{
									isJobMatchCard = player_add_job_type.isJobMatchCard (this.deckListCurrentIndex, cards[i]);
								}
							}
							else
							{
								if((cards[i] != null) && (row_cards[0] != null))
								{
									isJobMatchCard = DbManager.JobCardInfo.isJobMatchCard(cards[i],row_cards[0],jobCard.add_job_type);
								}
							}

							// Ranking, ActiveFollow and Skill use the outer player's equipped job.
							// The talk-style layouts use the local player's job.
							RecordSheet9.Record finalJob = equType;
							if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.BattleStepResult ||
							   _resourceType == ResourceType.Support || _resourceType == ResourceType.SelectBattleEnd || _resourceType == ResourceType.Follow){
								finalJob = playerElemJob;
							}
                            ItemSheet12.ItemRecord cardRow = cards[i];
                            // The card record is passed to SetStatus only for Support and
                            // SelectBattleEnd; every other type passes null.
                            if(_resourceType == ResourceType.AreaFreeTalk  || _resourceType == ResourceType.WeeklyRanking ||
							   _resourceType == ResourceType.EventRanking || _resourceType == ResourceType.BattleStepResult ||
							   _resourceType == ResourceType.ActiveFollow || _resourceType == ResourceType.Follow ||
							   _resourceType == ResourceType.MyRankWeekly || _resourceType == ResourceType.MyRankEvent || _resourceType == ResourceType.Skill)
							{
								cardRow = null;
							}
							// Only slot 0 marks itself as the job card and passes the job card's
							// complete_sheet_count; other slots pass false and 0.
							item.SetStatus(GuiCardThumbnailList.StatusType.Deck, finalJob, finalJob, finalJob, cardRow, (i == 0) ? true : false, (i == 0) ? (uint)_outerPlayer.decks[(byte)_outerPlayer.currentDeck].jobCard.complete_sheet_count : 0, 0, false, false, level, 0, 0, null, 0, 0, 0, null, item.ThumbnailId, false, 0, 0, 0, 0, 0, isJobMatchCard, GuiSortCardWindow.SortKind.Rare, 0);
							// Slots that do not hold a job record also get the simple
							// rarity-sorted status from their card record.
							if(row_cards[i] == null)
							{
								item.SetStatusSimple(GuiSortCardWindow.SortKind.Rare, cards[i]);
							}
						}
					}
				}
				}
			}
			
			// Runs every frame. Thirty days or more shows the fixed 30-day text. Otherwise the
			// largest nonzero unit is shown: days, then hours, then minutes, with under a minute
			// shown as 1 and a future time clamped to zero. For example, 2 days 5 hours shows 2
			// days.
			if(_lastLoginTimeLabel != null)
			{
				System.DateTime nowUTCTime = Ixrelin.Db.Api.GetUTCDate();
				System.DateTime appTime = Ixrelin.Db.Api.GetAppUTCTimeFromTime((ulong)_outerPlayer.lastLoginTime);
				System.TimeSpan span = nowUTCTime - appTime;
				int longoutTime = 30;
				System.TimeSpan longoutTimeSpan = new System.TimeSpan(longoutTime, 0, 0, 0);
				if(longoutTimeSpan <= span)
				{
					Util.SetText(_lastLoginTimeLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_talk_07").GetText(), longoutTime)));
				}
				else
				{
					if(span < System.TimeSpan.Zero)
					{
						span = System.TimeSpan.Zero;
					}
					if(span.Days > 0)
						Util.SetText(_lastLoginTimeLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_talk_03").GetText(), span.Days)));
					else if(span.Hours > 0)
						Util.SetText(_lastLoginTimeLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_talk_02").GetText(), span.Hours)));
					else if(span.Minutes > 0)
						Util.SetText(_lastLoginTimeLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_talk_01").GetText(), span.Minutes)));
					else
						Util.SetText(_lastLoginTimeLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_talk_01").GetText(), 1)));
				}
			}
			if(_followLabel != null)
			{
				if(_resourceType == ResourceType.AreaFreeTalk || _resourceType == ResourceType.Follow)
				{
           			// Bit 0x01 of the player's flags chooses between the two follow texts, so a
           			// SetFollow change shows up on the next frame.
           			Util.SetText(_followLabel , Util.GetGuiText((((byte)_outerPlayer.flags) & 0x01) == 0 ? "$area_talk_05" : "$area_talk_06"));
				}
				else if(_resourceType == ResourceType.Support)
				{
           			Util.SetText(_followLabel , Util.GetGuiText("$area_spt_sele"));
				}
			}
			
			// Every card item gets OnUpdate on every frame, whether or not a refresh happened.
			foreach(var cardDisplayItem in _cardItems)
			{
				if(cardDisplayItem != null)
				{
					cardDisplayItem.OnUpdate();
				}
			}
			// The hide list is applied again every frame, so any listed widget that something else
			// turned on is disabled once more.
			foreach(GameObject obj in _hideObjectList)
			{
				Util.SetWidgetEnable(obj, false);
			}
            // The flag is cleared only after the card manager exists, so refresh passes keep
            // repeating until then.
            if (_refresh && GuiManager.Instance.cardManager.IsCreated())
            {
                _refresh = false;
            }
		}
		
		/**
		 * クリアする
		 */
		public void Clear()
		{
			// Clears each real card item; the null placeholders are skipped.
			foreach(var cardDisplayItem in _cardItems)
			{
				if(cardDisplayItem != null)
				{
					cardDisplayItem.Clear();
				}
			}
		}
		
        /**
         * フォローする
         */
        public void SetFollow(bool b)
        {
            // Changes the flags of the shared OuterPlayer object in place, so anything else
            // holding the same object sees the change too.
            if(b == true)
            {
                _outerPlayer.flags |= DbManager.OuterPlayerFlag.FLOW;
            }
            else
            {
                _outerPlayer.flags &= ~DbManager.OuterPlayerFlag.FLOW;
            }
        }
        
        /// <summary>
        /// Deck toggle callback created in Create; it only asks for a redraw.
        /// </summary>
        public void __OnClickDeckToggle()
        {
			Refresh = true;
        }
	}
	
	/// プロパティのインデックスを得る
	public int Index
	{
		// Reads the Param set in Init, so calling it before Init fails on a null _param.
		get { return _param.outerPlayerIndex; }
	}

	/**
	 * 初期化処理
	 *  @param	arg	初期化引数
	 */
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		// The argument must be this class's nested CreateInstanceArg; _param is set before
		// base.Init runs.
		_param	= ((CreateInstanceArg)arg).m_Param;
		base.Init(arg);
		
		m_bIsCanFocus = true;
	}

	/**
	 * タブが操作できるかを返す
	 *  @param	bEnableCollision	コリジョンが有効になるかどうか
	 *  @return	タブが操作できるか
	 */
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tab buttons are always reported as not usable, and bEnableCollision is left unchanged.
		return  false;
	}
	
	/**
	 * プロダクトが開始した
	 */
	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}
	
	private Param _param;
		
	private UISprite _jobCardSprite		= null;
	private UISprite _rentalCardSprite	= null;
	///	ステート
	private int _jobCardId				= -1;
	private int _rentalCardId			= -1;
    /// <summary>
    /// The single helper that draws this window; OnUpdateProduct calls its Update every frame.
    /// </summary>
    private GuiPlayerInfomation _info   = new GuiPlayerInfomation();
	/// <summary>
	/// Id of the follow or unfollow async command; the EndWait states poll it until it is gone.
	/// </summary>
	private uint _taskid = 0;
	/// <summary>
	/// Time built up since a request was sent; it is reset when each request starts.
	/// </summary>
	private PreciseTime _timer = new PreciseTime(0);
	
	/**
	 * プレイヤーインフォメーションを得る
	 *  @return	プレイヤーインフォメーション
	 */
	public GuiPlayerInfomation GetPlayerInfomation()
	{
		return _info;
	}

	/**
	 * アップデート
	 */
	protected override void OnUpdateProduct()
	{
		// Fetched before the switch and added to _timer in the EndWait states.
		PreciseTime diff = Ixrelin.App.Api.GetPreciseTime();
		base.OnUpdateProduct();
		switch(m_Status)
		{
			case Status.Init:	// 初期化
				Ixrelin.Field.OuterPlayer outerPlayer;
				Ixrelin.Field.OuterPlayer outerPlayer2;
				Ixrelin.Field.OuterPlayer outerPlayer3;
				// Only the first of the three field players is used, as the local actor's look-at
				// target.
				FieldManager.Instance.outerPlayerManager.GetPlayer(out outerPlayer, out outerPlayer2, out outerPlayer3);
				AppActor appActor = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
				FieldPlayerActor playerActor = appActor.actors[0] as FieldPlayerActor;
				if(outerPlayer != null)
				{
					playerActor.SetLookatTarget(FieldPlayerActor.LookAtLayer.OuterPlayer, outerPlayer.ActorName);
				}
				
				DbManager.OuterPlayer[] outerPlayerAll = Ixrelin.Db.Api.GetOuterPlayer();
				int index = _param.outerPlayerIndex;
				// The Param index selects which outer player record the window shows.
				DbManager.OuterPlayer outerPlayerSelect = outerPlayerAll[index];

				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);

                GuiProduct product = Util.GetProduct<GuiProduct>(gameObject);
				GameObject window = product.CreateControl(
					GuiManager.ResourcePack.ResidentPack,
					GuiManager.ResidentResource.g_LayoutFriendFollowListItem.ToString(),
					"PlayerInfo",
					new CreateControlInstanceArg(product.gameObject));
				// Index 0 here wires the follow button to __OnClickFollow0.
				_info.Create(GuiPlayerInfomation.ResourceType.AreaFreeTalk, window, this.gameObject, 0);
				// The local player's equipped job goes to playerElemJob, which talk-style
				// thumbnails use as their job.
				HashedSheet.HashedRecord equipmentElem = Ixrelin.Db.Api.GetEquipmentDatasheetElem(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
				_info.playerElemJob = RecordSheet9.Find(equipmentElem.GetKey());
				_info.OuterPlayer = outerPlayerSelect;
				_info.GetGameObject()[0].transform.localPosition = new Vector3(0, -260f, 0);
				int depth = Util.GetBiggestWidgetDepth(product.gameObject);
				// Sorts the info layout at the deepest widget depth of this window so it draws at
				// that depth.
				Ixrelin.Gui.Api.SetupSort(_info.GetGameObject()[0], (Ixrelin.Gui.Constants.SortId)depth);

				GameObject uniqueObj	= product.GetLayoutControl("UniqueName");
				Util.SetText(Util.GetComponent<UILabel>(uniqueObj, "Label_header"), Util.GetGuiText("$area_talk_00"));

				// The OK button calls __OnClickOK, which only acts in WaitSelect.
				GameObject okObj	= Util.SetUpButton(product.GetLayoutControl("UniqueName_02"), this.gameObject, "__OnClickOK", new GuiText("$sys_answer_01").GetText());
				// ボタンタップ音
				string resourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
				Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Field, resourceName, Ixrelin.Field.Api.GetResidentString("GadgetTapSe", "system_se_cursor_01"));
				SetupFallThroughClick(false);
				// Setup finishes in one frame; from here the window waits for clicks.
				m_Status = Status.WaitSelect;
			break;
			case Status.NetworkAddFollowCheck:
                // Polled every frame; states other than Ok and Faild keep NetworkAddFollowCheck.
                Ixrelin.Gui.Api.AddFollowerStatus addResult = Ixrelin.Gui.Api.UpdateAddFollower(_info.OuterPlayer.userId);
                switch(addResult)
                {
				    case Ixrelin.Gui.Api.AddFollowerStatus.Ok:
					    m_Status = Status.NetworkAddFollow;	///	次の状態に移行する
					break;
                    case Ixrelin.Gui.Api.AddFollowerStatus.Faild:
                        m_Status = Status.WaitSelect;	///	次の状態に移行する
                    break;
                }
			break;
			case Status.NetworkAddFollow:
                // The follow count goes up when the request is sent, while an unfollow lowers it
                // at click time in __OnClickFollow0.
                DbManager.Instance._followCount++;
				_timer = new PreciseTime(0);

                NetworkManager.clearSocialTime();
				// Queues the follow command for this player's user id and keeps its task id for
				// polling.
				_taskid = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate, new NetworkManager.OriginalCommandArg(NetworkManager.execFollow, _info.OuterPlayer.userId));
		        m_Status = Status.NetworkAddFollowEndWait; 
			break;
			case Status.NetworkAddFollowEndWait:
				_timer += diff;
				// Both the task must be finished and one second must have passed, so even a fast
				// reply waits one second before the flag flips.
				if(Ixrelin.App.Api.IsExistTaskId(_taskid) == false && _timer.GetSecond() >= 1f)
				{
                    _info.SetFollow(true);
			        m_Status = Status.WaitSelect;	///	次の状態に移行する
				}
			break;
			case Status.NetworkRemoveFollow:	// フォロー解除する通信
				_timer = new PreciseTime(0);

                NetworkManager.clearSocialTime();
                // Same flow as following, but sends the unfollow command.
                _taskid = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate, new NetworkManager.OriginalCommandArg(NetworkManager.execUnfollow, _info.OuterPlayer.userId));
		        m_Status = Status.NetworkRemoveFollowEndWait;
			break;
			case Status.NetworkRemoveFollowEndWait:	// フォロー解除する通信
				_timer += diff;
				if(Ixrelin.App.Api.IsExistTaskId(_taskid) == false && _timer.GetSecond() >= 1f)
				{
                    _info.SetFollow(false);
			        m_Status = Status.WaitSelect;	///	次の状態に移行する
				}
			break;
			case Status.WaitSelect:	// 選択待ち
			break;
			case Status.Hide:	// 消えます
				m_Status = Status.WaitHide;
			break;
			case Status.WaitHide:	// 消えます
				// Once the hide is finished, clears the local actor's look-at target set in Init
				// and asks for destruction.
				if(IsHideLoop)
				{
					AppActor hideAppActor = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
					FieldPlayerActor hidePlayerActor = hideAppActor.actors[0] as FieldPlayerActor;
					hidePlayerActor.SetLookatTarget(FieldPlayerActor.LookAtLayer.OuterPlayer, string.Empty);
					m_bHideDestroy = true;
					m_Status = Status.End;
				}
			break;
		}
		// Runs after the state switch on every frame, in every state.
		_info.Update();
	}

	/**
	 * OKをクリックした
	 */
	private void __OnClickOK()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickOK" : string.Empty);
		// Ignored unless waiting for a choice, so a close cannot start during a network wait.
		if(m_Status != Status.WaitSelect)
			return;
		Util.PlayDecideSE(true);
        m_Status = Status.Hide;
		Hide();
	}
	
	/**
	 * フォローボタンを押された
	 */
	private void __OnClickFollow0()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickFollow" : string.Empty);
		if(m_Status != Status.WaitSelect)
			return;
		Util.PlayDecideSE(true);
        // The FLOW flag decides the request: clear starts the follow check, set starts an
        // unfollow.
        if((_info.OuterPlayer.flags & DbManager.OuterPlayerFlag.FLOW) == 0)
        {
            m_Status = Status.NetworkAddFollowCheck;
        }
        else
        {
            m_Status = Status.NetworkRemoveFollow;
            DbManager.Instance._followCount--;
        }
	}
}
