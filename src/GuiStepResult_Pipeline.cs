/*
 * Drives the battle result screen as a per-frame state machine. OnUpdateProduct first steps a
 * screen fade, then runs the current Status case. The cases move through ranking, gil and exp
 * count-up, level-up popups, skill invocation, stone and card rewards, item lists, a capture
 * upload prompt, a follow offer, deck sync and party refresh, then hide the title and call
 * ExitReward. Tap handlers only move the machine from a waiting state into a hide state, and later
 * updates detect when hiding finishes. The backup reward supplies the before values, the database
 * the after values, and layouts are created on first use and reused.
 */
using System;
using System.Collections.Generic; // List
using UnityEngine;

using Ixrelin.Common; // PreciseTime
using Ixrelin.Db; // DbManager
using Ixrelin.Gui; // Util, GuiManager, GuiText

/// <summary>
/// 結果画面解析.
/// </summary>
public partial class GuiStepResult : GuiProduct
{
	////////////////////////////////////////////////////////////
	// main.

	/// <summary>
	/// レイアウトコントロール(一時的)
	/// </summary>
	public enum LayoutControl : int
	{
		ClearTitle = 0, // クリア表記
		ResultBar , // リザルトバー
		GetItem , // 報酬名表記
		GetTreasure , // ジュエルの宝箱取得
	};

	/// <summary>
	/// 解析ステータス
	/// </summary>
	public enum Status : int
	{
		/// <summary>
		/// Init is where StartStepResult restarts the screen. Every other step is entered only by
		/// an explicit assignment in OnUpdateProduct or a tap handler, so the order here is not the
		/// order of the flow: CoopItemListHideWait jumps to LobiCheck, and RankingNext can return
		/// to Ranking.
		/// </summary>
		Init = 0,
		Ranking,
		RankingShowWait,
		RankingScoreWait,
		RankingUpdateBestScoreWait,
		RankingMyRank,
		RankingMyRankShowWait,
		RankingMyRankWait,
		RankingUpMyRankWait,
		RankingTapWait,
		RankingHideWait,
		RankingNext,
		ChallengeCheck,
		ChallengeWait,
		GilExpCardCheck,
		GillExpLoadCard,
		GillExpLoadCardWait,
		GillExp,
		GillExpWaitShow,
		ShowGill,
		ShowExp,
		PlayerLevelUp,
		PlayerLevelUpShowWait,
		PlayerLevelUpTapWait,
		PlayerLevelUpHideWait,
		JobLevelUp,
		JobLevelUpShowWait,
		JobLevelUpTapWait,
		JobLevelUpHideWait,
		SkillInvocation,
		SkillInvocationWait,
		GilExpEndWait,
		GilExpHideWait,
		StoneCardItemCheck,
		StoneCard,
		StoneCardShowWait,
		CountupStone,
		RewardCardLoadWait,
		OpenCard,
		WaitCardPreviewBegin,
		WaitCardPreviewFade,
		WaitCardPreviewEnd,
		StoneCardTapWait,
		StoneCardHideWait,
		CoopStoneItem,
		CoopStoneItemShowWait,
		CoopCountupStone,
		CoopItemOpen,
		CoopItemListTapWait,
		CoopItemListHideWait,
		ItemCheck,
		ItemList,
		ItemListShowWait,
		ItemOepn,
		ItemListTapWait,
		ItemListHideWait,
		LobiCheck,
		LobiShow,
		LobiTapWait,
		LobiUploadWait,
		LobiHideWait,
		ReLobiCheck,
		ReLobiShow,
		ReLobiTapWait,
		ReLobiHideWait,
		FollowCheck,
		Follow,
		FollowShowWait,
		FollowTapWait,
		FollowNetworkCheck,
		FollowNetwork,
		FollowNetworkWait,
		FollowHide,
		FollowHideWait,
		LockCardCheck,
		LockCard,
		LockCardWait,
		CheckChara,
		CharaDeleteWait,
		CharaCreateWait,
		TitleHide,
		WaitHide,
		End,
	};
	/// <summary>
	/// Read and written directly by FollowNetworkCheck, WaitCardPreviewFade and
	/// OnAndroidBackButtonClick. All other code goes through the _Status property, which reads and
	/// writes this same field with no extra logic.
	/// </summary>
	private Status m_Status = Status.Init;
	/// <summary>
	/// Lets other objects poll the step. WaitHide sets End once the title has hidden and the
	/// fade-out timer has run out.
	/// </summary>
	public Status GetStatus()
	{
		return this.m_Status;
	}
	private Status _Status
	{
		get{
			return this.m_Status;
		}
		set{
			this.m_Status = value;
		}
	}

	/// <summary>
	/// フェードのステップ.
	/// </summary>
	public enum FadeStep : int
	{
		/// <summary>
		/// None is transient: the next update starts a one-second fade-in from it. FadeOutWait sets
		/// None again once its timer passes one second.
		/// </summary>
		None = 0,	// 無し.
		FadeInWait,	// フェードイン待ち(外からフェード情報を書き換えられないための処置)
		EndRequestWait,	// 終了リクエスト待ち
		FadeOutWait,	// フェードアウト待ち
	};
	/// <summary>
	/// Current fade step. OnUpdateProduct runs it before the Status switch in every update, so a
	/// fade and a result step advance in the same frame.
	/// </summary>
	private FadeStep _fadeStep = FadeStep.None;
	/// <summary>
	/// _fadeTimer counts up from zero by frame time, and _fadeTimeEnd holds the one-second length.
	/// Both are reset by the None step and by TitleHide, and WaitHide compares them to decide when
	/// the screen may end.
	/// </summary>
	private PreciseTime _fadeTimer;
	private PreciseTime _fadeTimeEnd;

	/// <summary>
	/// ランキングの詳細用.
	/// </summary>
	private enum RankingStep : int
	{
		/// <summary>
		/// Used as an index into rank_new, rank_old, _rankingAddString and the first dimension of
		/// every ranking layout array. WeeklyRanking must therefore stay 0 and EventRanking 1,
		/// matching the {weekly, event} order those arrays are built in.
		/// </summary>
		WeeklyRanking = 0,
		EventRanking,
	};
	/// <summary>
	/// ランキングのステップ.
	/// </summary>
	private RankingStep _rankingStep = RankingStep.WeeklyRanking;
	/// <summary>
	/// ランキングの加算文字列
	/// </summary>
	private string[] _rankingAddString;
	/// <summary>
	/// Lobi用、戻りで利用する可能性があるため
	/// </summary>
	private bool _lobiUpload;
	/// <summary>
	/// Set when the first upload prompt is answered with its second button; ReLobiCheck then shows
	/// the follow-up prompt instead of moving on.
	/// </summary>
	private bool _lobiReCheck;
	/// <summary>
	/// Set when the follow-up prompt is answered with its second button. ReLobiHideWait then sends
	/// the flow back to LobiCheck, which prompts again because captureLobi is not cleared until
	/// FollowCheck.
	/// </summary>
	private bool _lobiReCheckRetry;

	// カウントアップSE
	private int _seId;
	/// <summary>
	/// One timer shared by two kinds of state: the ranking waits count it down from a resident
	/// float, and ChallengeWait counts it up from zero. Only one of those states is active at a
	/// time.
	/// </summary>
	private PreciseTime _timer;
	// スキップ
	private bool _allSkip;
	/// <summary>
	/// Skip button on the title layout. Its visibility is set in Init on every run; it is hidden
	/// during a card preview and shown again when the preview ends.
	/// </summary>
	private GameObject _allSkipObject;
	/// <summary>
	/// Created once in Init and reused. Hiding it in TitleHide, and waiting for that in WaitHide,
	/// is what ends the screen.
	/// </summary>
	private GameObject _title;
	// ランキング
	private GameObject[] _rankingObjects;
	private UISprite[] _rankingNextSprites;
	/// <summary>
	/// True only when this battle's total score is strictly greater than the best score from the
	/// backup. It decides whether RankingScoreWait shows the banner and waits a second time.
	/// </summary>
	private bool _showUpBestScore;
	private GameObject _upBestScoreObject;
	/// <summary>
	/// True when the user was unranked before (old rank 0) or the rank number became smaller. It
	/// decides whether RankingMyRankWait reveals the rank-up objects.
	/// </summary>
	private bool _showUpMyRank;
	private GameObject[] _upMyRankObjects;
	private GameObject[] _rankingMyRankObjects;
	/// <summary>
	/// Indexed [ranking step, row]. Row 0 fills the UniqueName_08 part, used when the rank rose or
	/// stayed; row 1 fills the UniqueName_11 part, used when it fell.
	/// </summary>
	private GuiOuterPlayerInfo.GuiPlayerInfomation[,] _myRankOuterPlayerInfos;
	/// <summary>
	/// Indexed [ranking step, neighbour]: 0 is the entry just before the user in myRanking and 1
	/// the entry just after. _outerPlayerInfos uses the same indices.
	/// </summary>
	private GameObject[,] _rankingOuterPlayerObject;
	private GuiOuterPlayerInfo.GuiPlayerInfomation[,] _outerPlayerInfos;
	/// <summary>
	/// Found in RankingMyRank. Once set, each _updateRanking call rewrites it with the time left
	/// until the ranking ends.
	/// </summary>
	private UILabel _rankingRestTime;
	// ギル、経験値
	private GameObject _gilExpObject;
	/// <summary>
	/// The coop and normal gil/exp layouts are separate objects. GilExpObject chooses between them
	/// with _IsCoop, and the card item arrays below are split the same way.
	/// </summary>
	private GameObject _gilExpCoopObject;
	private GuiCardThumbnailList.CardDisplayItem[] _gilExpCardItems;
	private GuiCardThumbnailList.CardDisplayItem[] _gilExpCardCoopItems;
	private UISprite[] _gilExpNextSprites;
	// レベルアップ
	private GameObject _playerLevelUp;
	private GameObject _playerLevelUpCoopObject;
	/// <summary>
	/// Set by a tap during PlayerLevelUp, its show wait or its tap wait. PlayerLevelUpTapWait
	/// closes the popup only once this is true, so a tap made while the popup is still opening is
	/// kept and acted on later. _skipJobLevelUp works the same way for the job popup.
	/// </summary>
	private bool _skipPlayerLevelUp;
	private GameObject _JobLevelUp;
	private GameObject _JobLevelUpCoopObject;
	private bool _skipJobLevelUp;
	// 色石、カード、アイテム
	private GameObject _stoneCard;
	/// <summary>
	/// Coop stone and item layout. It is used in place of both _stoneCard and _itemList when a
	/// cost-7 region has reward items.
	/// </summary>
	private GameObject _stoneItem;
	private UISprite[] _stoneCardNextSprites;
	/// <summary>
	/// Reward cards shown on the stone and card layout. OpenCard removes opened entries from the
	/// front one page at a time, and _InitCard reads this list, so it must be filled first.
	/// </summary>
	private List<DbManager.TemporaryRewardItemCore> _cardList;
	/// <summary>
	/// Set in ItemCheck when any reward item belongs to the accessory or
	/// ITEM_GROUP_MATERIAL_ARESULT group. ItemList then loads the extra icon atlas these items
	/// need.
	/// </summary>
	private bool _loadManagementIconResource;
	private GameObject _itemList;
	private UISprite[] _itemListNextSprites;
	// Lobi
	private Ixrelin.Gui.Api.GuiHandle _checkLobiHandle;
	// フォロー
	private GameObject _follow;
	private GameObject _followPlayer;
	private GuiOuterPlayerInfo.GuiPlayerInfomation _followPlayerInfo;
	/// <summary>
	/// Task id of the queued follow command; FollowNetworkWait moves on once IsExistTaskId no
	/// longer finds it. LockCardWait uses _lockCardTaskid the same way.
	/// </summary>
	private uint _followTaskid;
	private uint _lockCardTaskid;
	// ギル、経験値表示
	private UILabel _gilNumLabel;
	/// <summary>
	/// Counts up from zero during ShowGill. _updateGilExpInfo divides it by RewardGilAnimTime to
	/// get the share of gil to show, and _EndShowGil jumps it to the end.
	/// </summary>
	private PreciseTime _gilTimer;
	private UILabel _expNumLabel;
	private UILabel _jobTotalLevelLabel;
	/// <summary>
	/// Exp number shown in the label. During ShowExp it is the rounded linear share of the reward;
	/// _EndShowExp sets it to the full reward.
	/// </summary>
	private uint _rewardExp;
	/// <summary>
	/// _expTimer counts up during ShowExp. _expCountUpEndTimer holds the count-up length that
	/// GillExp computes from the reward size.
	/// </summary>
	private PreciseTime _expTimer;
	private PreciseTime _expCountUpEndTimer;
	// 色石表示
	private int[] _startStones;
	private int[] _endStones;
	private PreciseTime[] _currentTimer;
	private PreciseTime[] _endTimer;
	private UILabel[] _currentStoneLabels;
	private UILabel[] _rewardStoneLabels;
	/// <summary>
	/// Per-row level containers. _updateStoneInfo animates and redraws an entry only when it is
	/// non-null.
	/// </summary>
	private GuiStepResult.LevelUpContainer[] _stoneExpList;
	// カード表示
	private UISprite[] _cardSprite;
	private GameObject[] _cardThumbnailObject;
	private GuiCardThumbnailList.CardDisplayItem[] _cardDisplayItems;
	/// <summary>
	/// True for slots holding a card id the backup had not yet recorded as received. _InitCard
	/// records the id at once, so the same card later in the list is not marked again.
	/// </summary>
	private bool[] _cardNewReceives;
	private UILabel[] _cardNewLabel;
	/// <summary>
	/// Number of slots opened so far on the current page. _updateCardInfo draws a thumbnail for
	/// every slot below this index, and OpenCard ends or turns the page when it reaches the list or
	/// page size.
	/// </summary>
	private int _cardOpenIndex;
	private PreciseTime _cardOpenTimer;
	private PreciseTime _cardOpenEndTime;
	// アイテム表示
	private int _itemOpenIndex;
	/// <summary>
	/// Counts down. _InitItemList starts it at StepResultItemOpenIntervalFirst (default 1 s), and
	/// each opened item resets it to StepResultItemOpenInterval (default 0.5 s).
	/// </summary>
	private PreciseTime _itemOpenTimer;
	/// <summary>
	/// Accumulates frame time once the card preview has stopped fading. Past 0.5 s it resets to 0
	/// and the cut-in message is shown.
	/// </summary>
	private float m_NewCardLabelTimer;
	private GuiCardDetailInfoMenu _cardDetail;
	/// <summary>
	/// Non-null only from ItemList, when an accessory or material item needs it, until
	/// ItemListHideWait unloads it. While it exists, _updateItemListInfo uses its atlas for those
	/// icons.
	/// </summary>
	private GuiAtlasData _managementIconAtlasManager;

	/// <summary>
	/// 報酬アイテム群.
	/// </summary>
	private List<DbManager.TemporaryRewardItemCore> _rewardItem = new List<DbManager.TemporaryRewardItemCore>();

	/// <summary>
	/// Slots 0 to 3 hold the four deck card containers and slot 4 the player. _updateGilExpInfo and
	/// GilExpHideWait use every slot without a null check, so GillExp must fill all five first.
	/// </summary>
	private GuiStepResult.LevelUpContainer[] _expList = new GuiStepResult.LevelUpContainer[5];

	/// <summary>
	/// アイテム名前群.
	/// </summary>
	private string[] normal_itemUniqueName = new string[]{
		"UniqueName",
		"UniqueName_02",
		"UniqueName_03",
		"UniqueName_04",
		"UniqueName_05",
		"UniqueName_06",
		"UniqueName_07",
		"UniqueName_08"
	};
	// アイテム名前群.
	private string[] coop_itemUniqueName = new string[]{
		"Item1",
		"Item2",
		"Item3",
		"Item4",
		"Item5",
		"Item6"
	};

	///////////////////////////////////////////////////////////////
	/// <summary>
	/// ジョブ名
	/// </summary>
	private string _jobName = string.Empty;
	/// <summary>
	/// シードスケール
	/// </summary>
	private float _bonusSeedScale = 1f;
	///////////////////////////////////////////////////////////////

	public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes = new GuiCardThumbnailList.CardDisplayItem.StatusObj[]
	{
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Label_Num,	// 所持数
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Gil,	// 売値.
		GuiCardThumbnailList.CardDisplayItem.StatusObj.Revival,	// 生き返りチケット売値.
	} ;

	/// <summary>
	/// 戻るステータス判定.
	/// </summary>
	protected override void OnFallThroughClick()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty );
		// A tap outside the buttons acts only in the states listed here and is ignored in all
		// others. While _allSkip is set, the update loop also calls this every frame, so each
		// listed state is passed through automatically.
		switch( this._Status ){
		case Status.RankingTapWait:
			this._EndShowRanking();
			this._Status = Status.RankingHideWait;
			break;
		// A tap during the count-up snaps gil and exp to their end values, stops the looped sound
		// and redraws once. It then goes straight to PlayerLevelUp, skipping the remaining
		// count-up frames.
		case Status.ShowGill:
		case Status.ShowExp:
			this._EndShowGil();
			this._EndShowExp();
			this._StopCountUpSe();
			this._updateGilExpInfo();
			this._Status = Status.PlayerLevelUp;
			break;
		case Status.GilExpEndWait:
			this._EndShowGilExp();
			this._Status = Status.GilExpHideWait;
			break;
		// These only set a flag, because the popup may still be opening; the matching TapWait
		// state closes it once reached.
		case Status.PlayerLevelUp:
		case Status.PlayerLevelUpShowWait:
		case Status.PlayerLevelUpTapWait:
			this._skipPlayerLevelUp = true;
			break;
		case Status.JobLevelUp:
		case Status.JobLevelUpShowWait:
		case Status.JobLevelUpTapWait:
			this._skipJobLevelUp = true;
			break;
		// Only starts the hide animation; StoneCardHideWait deactivates the layout after the
		// animation has finished. The two cases below do the same for the coop item layout and the
		// item list.
		case Status.StoneCardTapWait:
			GuiProduct product = Util.GetProduct<GuiProduct>(this._stoneCard);
			product.ShowHideLayoutControl(false,false);
			this._Status = Status.StoneCardHideWait;
			break;
		case Status.CoopItemListTapWait:
			GuiProduct cproduct = Util.GetProduct<GuiProduct>(this._stoneItem);
			cproduct.ShowHideLayoutControl(false,false);
			this._Status = Status.CoopItemListHideWait;
			break;
		case Status.ItemListTapWait:
			GuiProduct p = Util.GetProduct<GuiProduct>(this._itemList);
			p.ShowHideLayoutControl(false,false);
			this._Status = Status.ItemListHideWait;
			break;
		}
	}

	/// <summary>
	/// 最初、スタート処理.
	/// </summary>
	public void StartStepResult()
	{
		// Resets the flow so the next update runs Init with the weekly ranking and a new fade-in.
		// Layouts from an earlier run are kept and reused, and _allSkip is cleared later by Init
		// itself.
		this._WakeUpProduct();
		this._Status = Status.Init;
		this._rankingStep = RankingStep.WeeklyRanking;
		this._fadeStep = FadeStep.None;
		this._skipPlayerLevelUp = false;
		this._skipJobLevelUp = false;
	}

	/// <summary>
	/// Awake
	/// </summary>
	public override void Init( Ixrelin.Gui.Api.CreateInstanceArg tag )
	{
		base.Init( tag );
		base.m_bIsCanFocus = true;
	}
	/// <summary>
	/// Start
	/// </summary>
	protected override void OnStartProduct()
	{
		// Registers the whole-screen tap that calls OnFallThroughClick. It is drawn at
		// Depth.TapCollider (520), which lies between Depth.PopUp (500) and Depth.Follow (540).
		this.SetupFallThroughClick(false);
		this.m_FallThroughCollisionMask.SetDepth((int)Depth.TapCollider);
		base.OnStartProduct();
	}

	/// <summary>
	/// 関連のUpdate処理.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		// Frame time used by every timer below. It is read once per update, so all timers advance
		// by the same amount.
		PreciseTime delta = Ixrelin.App.Api.GetPreciseTime();
		// Values saved before the reward was applied, such as old level, exp, stone counts, deck
		// cards and rankings. They are the start side of every animation and comparison; the
		// database gives the end side.
		var backup = Ixrelin.Db.Api.GetBackupReward();
		// Region record whose GetCost value selects variants. Cost 7 is what _IsCoop tests for, 5
		// skips the weekly ranking and adds the challenge pause, and 2 allows the event ranking.
		var region = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
		///////////////////////////////////////

		base.OnUpdateProduct();
		//////////////////////////////////
		DbManager.RankingData[] rank_new = new DbManager.RankingData[]{DbManager.Instance.WeeklyRanking, DbManager.Instance.EventRanking};
		// Both arrays are indexed by RankingStep: rank_new holds the current weekly and event
		// rankings, rank_old the ones saved in the backup.
		DbManager.RankingData[] rank_old = new DbManager.RankingData[]{backup.weeklyRanking, backup.eventRanking};
		// フェードステップ
		switch( this._fadeStep ){
		case FadeStep.None:
			this._fadeTimer = new PreciseTime(0);
			this._fadeTimeEnd = new PreciseTime(1f);
			this._fadeStep = FadeStep.FadeInWait;	// フェードイン待ち.
			break;
		case FadeStep.FadeInWait:
			this._fadeTimer += delta;
			// ratio rises from 0 to 1 over one second and luminance is 1 minus ratio, so after
			// 0.25 s the view is at 0.75. Once ratio passes 1, 3D view rendering is switched off
			// until TitleHide switches it back on.
			float ratio = this._fadeTimer.GetSecond() / this._fadeTimeEnd.GetSecond();
			if( 1f < ratio ){
				Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderEnabled( false );
				this._fadeStep = FadeStep.EndRequestWait;	// 終了リクエスト待ちへ
			}
			ratio = Mathf.Clamp01(1f - ratio);
			Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderLuminance( ratio );
			break;
		case FadeStep.EndRequestWait:
			// 何もしない.
			break;
		case FadeStep.FadeOutWait:
			this._fadeTimer += delta;
			// Fade-out runs the other way: luminance equals ratio clamped to 0..1, so the view
			// brightens from 0 to 1 over the second started in TitleHide.
			float ratio2 = this._fadeTimer.GetSecond() / this._fadeTimeEnd.GetSecond();
			if( 1f < ratio2 ){
				this._fadeStep = FadeStep.None;
			}
			ratio2 = Mathf.Clamp01(ratio2);
			Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderLuminance( ratio2 );
			break;
		}
		//////////////////////////////////
		switch( this._Status ){
// 順序功気を付けること.
		case Status.Init:
			this._allSkip = false;
			// During the tutorial, GetTutorialStepResult 1 or 2 opens one of two tutorial
			// overlays. RewardCardLoadWait, OpenCard and WaitCardPreviewEnd later look for these
			// overlays.
			if( Ixrelin.Db.Api.IsTutorial() ){
				Ixrelin.Field.ActionInfo info = Ixrelin.Zone.Api.GetCurrentAction();
				if( info.GetElementAction().GetTutorialStepResult() == 1 ){
					Ixrelin.Gui.Api.CreateTutorial(Ixrelin.Gui.Constants.TutorialKind.StepResultExp);
				}
				else if( info.GetElementAction().GetTutorialStepResult() == 2 ){
					Ixrelin.Gui.Api.CreateTutorial(Ixrelin.Gui.Constants.TutorialKind.StepResultSeed);
				}
			}
			// 一旦待避させたアイテム群報酬を反映
			bool res = false;
			// If any delayed reward slot has a nonzero itemId, the whole delayRewardItems grid is
			// copied into the backup's rewardSaveData, empty slots included. _GetRewardItems and
			// the reward card list then read the delayed items. The grid's dimensions must not
			// exceed the backup's reward and item arrays.
			for( int i = 0 ; i < DbManager.Instance.delayRewardItems.GetLength(0) ; i++ ){
				for( int j = 0 ; j < DbManager.Instance.delayRewardItems.GetLength(1) ; j++ ){
					if( DbManager.Instance.delayRewardItems[i,j].itemId != 0 ){
						res = true;
						break;
					}
				}
			}
			// 反映
			if( res ){
				for( int i = 0 ; i < DbManager.Instance.delayRewardItems.GetLength(0) ; i++ ){
					for( int j = 0 ; j < DbManager.Instance.delayRewardItems.GetLength(1) ; j++ ){
						backup.temporarySaveData.rewardSaveData[i].items[j].core = DbManager.Instance.delayRewardItems[i,j];
					}
				}
			}
			// ランキングの文字列定義
			this._rankingAddString = new string[]{"weekly","event"};
			// サウンド
			Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_complete" , 1f, 0, 0, false, -1, 1f);
			// 生成
			if( null == this._title ){
				// Built on the first run only; later runs reuse the title and show it again below.
				// Its sort order of 23 equals Depth.BaseGraySprite.
				this._title = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultTitle.ToString() , "result_title", new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
				Ixrelin.Gui.Api.SetupSort(this._title,23);
				////// スキップボタン
				GuiProduct product = Util.GetProduct<GuiProduct>(this._title);
				GameObject goSkip = product.GetLayoutControl("SkipButton");
				this._allSkipObject = Util.SetUpButton( goSkip, base.gameObject ,"__skipAll", Util.GetGuiText("$result_bt_020").GetText(), "Button" );
				if( null != this._allSkipObject ){
					Util.SetUpButtonSE( this._allSkipObject, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01 );
				}
				////////////////////////////
			}
			// The skip button is visible only when IsStoryFlagFairyFriend holds and the resident
			// integer StepResultShowAllSkip is above 0.
			if( Ixrelin.Db.Api.IsStoryFlagFairyFriend() && 0 < Ixrelin.Field.Api.GetResidentInteger("StepResultShowAllSkip", 0) ){
				Util.SetActive( this._allSkipObject, true );
			}
			else{
				Util.SetActive( this._allSkipObject, false );
			}
			////////////////
			Util.SetActive(this._title,true);
			GuiProduct titleProduct = Util.GetProduct<GuiProduct>(this._title);
			titleProduct.ShowHideLayoutControl( true , false );
			GameObject resultTitle = titleProduct.GetLayoutControl("UniqueName");
			UILabel titleLabel0 = Util.GetComponent<UILabel>( resultTitle, "Label_Result" , false );
			Util.SetText( titleLabel0 , Util.GetGuiText("$result_bt_000") , true );
			UILabel titleLabel1 = Util.GetComponent<UILabel>( resultTitle, "Label_Result2" , false );
			Util.SetText( titleLabel1 , Util.GetGuiText("$result_bt_010") , true );
			if(true){
				// The seed scale adds the score-based bonus to the strengthen parameter read as a
				// percent: a bonus of 1.0 and a parameter of 20 give 1.2. It is shown on the
				// weekly ranking and multiplies each stone campaign value in _InitStone.
				var info = Ixrelin.Db.Api.GetEquipmentDatasheetElem( Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, false, this._IsCoop() );
				this._jobName = Util.GetGuiText(info.GetTitle()).GetText();
				// スキル獲得のための数値
				this._bonusSeedScale = Ixrelin.Db.Api.GetSeedScaleBouns(Ixrelin.Battle.Api.GetMissionCount(Ixrelin.Battle.MissionCountType.ScoreTotal)) +
					Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResult_Strengthen_Seed ) * 0.01f;
			}
			this._Status = Status.Ranking;
			break;

		case Status.Ranking:
			{// ランキング選定
				DbManager.RankingData data0 = rank_new[(int)this._rankingStep];
				DbManager.RankingData data1 = rank_old[(int)this._rankingStep];
				// This ranking is skipped when skipping all, in coop, or when the user has no rank
				// (0) in the new data. The weekly ranking is also skipped when the total score is
				// 0 or the region cost is 5. myRecords must have at least one entry.
				if( this._allSkip || Ixrelin.Field.Api.IsCoop() || ( data0.myRecords[0].rank == 0 || ( ( this._rankingStep == RankingStep.WeeklyRanking && Ixrelin.Battle.Api.GetMissionCount( Ixrelin.Battle.MissionCountType.ScoreTotal ) == 0 ) || ( this._rankingStep == RankingStep.WeeklyRanking && region.GetCost() == 5 ) ) ) ){
					this._Status = Status.RankingNext;
				}
				else {
					// Both the weekly and event layouts are built on first entry and hidden. Only
					// the current step's layout is switched on below, so the event pass reuses
					// what the weekly pass created.
					if( null == this._rankingObjects ){
						this._rankingObjects = new GameObject[]{
							CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultScore.ToString() , "result_" + this._rankingAddString[(int)RankingStep.WeeklyRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
							CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultTimes.ToString() , "result_" + this._rankingAddString[(int)RankingStep.EventRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
						};
						Ixrelin.Gui.Api.SetupSort(this._rankingObjects[(int)RankingStep.WeeklyRanking],(int)Depth.Normal);
						Ixrelin.Gui.Api.SetupSort(this._rankingObjects[(int)RankingStep.EventRanking],(int)Depth.Normal);
						Util.SetActive( this._rankingObjects[(int)RankingStep.WeeklyRanking], false ); // 一旦隠す.
						Util.SetActive( this._rankingObjects[(int)RankingStep.EventRanking], false ); // 一旦隠す.
					}
					// MyRanking
					if( null == this._rankingMyRankObjects ){
						this._rankingMyRankObjects = new GameObject[]{
							CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultRanking.ToString() , "result_myrank_" + this._rankingAddString[(int)RankingStep.WeeklyRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
							CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultRanking.ToString() , "result_myrank_" + this._rankingAddString[(int)RankingStep.EventRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
						};
						Ixrelin.Gui.Api.SetupSort(this._rankingMyRankObjects[(int)RankingStep.WeeklyRanking],(int)Depth.Normal);
						Ixrelin.Gui.Api.SetupSort(this._rankingMyRankObjects[(int)RankingStep.EventRanking],(int)Depth.Normal);
						this._myRankOuterPlayerInfos = new GuiOuterPlayerInfo.GuiPlayerInfomation[2,2]{
							{new GuiOuterPlayerInfo.GuiPlayerInfomation(),new GuiOuterPlayerInfo.GuiPlayerInfomation()},
							{new GuiOuterPlayerInfo.GuiPlayerInfomation(),new GuiOuterPlayerInfo.GuiPlayerInfomation()},
						};
						// 回数.
						GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType[] types = new GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType[]{
							GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.MyRankWeekly,
							GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.MyRankEvent,
						} ;
						// Each my-rank layout carries two player rows: one for a rank that rose or
						// stayed, one for a rank that fell. RankingMyRank shows only one of them.
						for( int i = 0 ; i < 2 ; i++ ){
							GuiProduct ranking = Util.GetProduct<GuiProduct>(this._rankingMyRankObjects[i]);
							GameObject score0 = ranking.GetLayoutControl("UniqueName_08");
							GameObject bscore0 = ranking.GetLayoutControl("UniqueName_11");
							this._myRankOuterPlayerInfos[i,0].Create( types[i] , score0, null, 0);
							this._myRankOuterPlayerInfos[i,1].Create( types[i] , bscore0, null, 0);
						}
						Util.SetActive( this._rankingMyRankObjects[(int)RankingStep.WeeklyRanking], false ); // 一旦隠す.
						Util.SetActive( this._rankingMyRankObjects[(int)RankingStep.EventRanking], false ); // 一旦隠す.
					}
					///////////////////
					{ // 可視化.
						Util.SetActive( this._rankingObjects[(int)this._rankingStep], true );
					}
					// 複数の情報を抱える.流石にレイアウトスクリプトを使い回すのは無理..とりあえず、２
					if( null == this._rankingOuterPlayerObject ){
						// Two neighbour rows per ranking step, all created hidden. RankingMyRank
						// shows and fills those that have a neighbour.
						this._rankingOuterPlayerObject = new GameObject[,]{
							{	CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString() , "result_0_" + this._rankingAddString[(int)RankingStep.WeeklyRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
								CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString() , "result_1_" + this._rankingAddString[(int)RankingStep.WeeklyRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
							},
							{	CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString() , "result_0_" + this._rankingAddString[(int)RankingStep.EventRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
								CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString() , "result_1_" + this._rankingAddString[(int)RankingStep.EventRanking] , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) ),
							},
						};
						Ixrelin.Gui.Api.SetupSort(this._rankingOuterPlayerObject[(int)RankingStep.WeeklyRanking,0],(int)Depth.Normal);
						Ixrelin.Gui.Api.SetupSort(this._rankingOuterPlayerObject[(int)RankingStep.WeeklyRanking,1],(int)Depth.Normal);
						Ixrelin.Gui.Api.SetupSort(this._rankingOuterPlayerObject[(int)RankingStep.EventRanking,0],(int)Depth.Normal);
						Ixrelin.Gui.Api.SetupSort(this._rankingOuterPlayerObject[(int)RankingStep.EventRanking,1],(int)Depth.Normal);
						this._outerPlayerInfos = new GuiOuterPlayerInfo.GuiPlayerInfomation[2,2]{
							{new GuiOuterPlayerInfo.GuiPlayerInfomation(),new GuiOuterPlayerInfo.GuiPlayerInfomation()},
							{new GuiOuterPlayerInfo.GuiPlayerInfomation(),new GuiOuterPlayerInfo.GuiPlayerInfomation()},
						};
						// 回数.
						GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType[] types = new GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType[]{
							GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.WeeklyRanking,
							GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.EventRanking,
						} ;
						for( int i = 0 ; i < 2 ; i++ ){
							for( int j = 0 ; j < 2 ; j++ ){
								this._outerPlayerInfos[i,j].Create( types[i] , this._rankingOuterPlayerObject[i,j], null, 0);
								Util.SetActive( this._rankingOuterPlayerObject[i,j], false ); // 一旦隠す.
							}
						}
					}
					// ランキングシーンは、最初は非表示から.
					GuiProduct[] rankProducts = this.GetRankingProduct();
					// GetRankingProduct returns the score, my-rank and two neighbour products for
					// the current step. Only the score layout starts showing now; the rest follow
					// in RankingMyRank.
					rankProducts[ 0 ].ShowHideLayoutControl( true , false ); // 呼ぶ.
					GuiProduct productFirst = rankProducts[0];
					{// その他
						if( (int)this._rankingStep == (int)RankingStep.WeeklyRanking ){
							GameObject score01 = productFirst.GetLayoutControl("UniqueName");
							Util.SetText( Util.GetComponent<UILabel>( score01 , "Label_Title" , false ), Util.GetGuiText("$rank_bscr") , true );
						}
						else if( this._rankingStep == RankingStep.EventRanking ){
							GameObject score01 = productFirst.GetLayoutControl("UniqueName");
							Util.SetText( Util.GetComponent<UILabel>( score01 , "Label_Title" , false ), Util.GetGuiText("$rank_gcnt") , true );
						}
					}
					if( (int)this._rankingStep == (int)RankingStep.WeeklyRanking ){
						int score = Ixrelin.Battle.Api.GetMissionCount( Ixrelin.Battle.MissionCountType.ScoreTotal );
						// The best score comes from the backup, so it is the best from before this
						// battle.
						int best_score = data1.myRecords[0].score;
						GameObject go1 = productFirst.GetLayoutControl("UniqueName_01");
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_ScoreTitle" , false ), Util.GetGuiText("$result_bt_240") , true );
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_Score" , false ), Util.GetGuiText(score.ToString()) , true );
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_BestScoreTitle" , false ), Util.GetGuiText("$result_bt_250") , true );
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_BestScore" , false ), Util.GetGuiText(best_score.ToString()) , true );
						UILabel seedTitle = Util.GetComponent<UILabel>( go1 , "Label_SeedTitle" , false );
						UILabel seedNum = Util.GetComponent<UILabel>( go1 , "Label_SeedNum" , false );
						Util.SetText( seedTitle , Util.GetGuiText("$result_bt_265") , true );
						// The seed scale is printed with two decimals and trailing zeros trimmed,
						// so 1.50 shows as 1.5 and 2.00 as 2. When it is within 0.001 of 1, both
						// seed labels are overwritten with the one-argument SetText.
						string seedString = NormalizeString(string.Format("{0:0.00}",this._bonusSeedScale));
						Util.SetText( seedNum , Util.GetGuiText(string.Format(Util.GetGuiText("$result_bt_170").GetText(),seedString)) , true );
						if( IsSameFloat( this._bonusSeedScale, 1f ) )
						{
							Util.SetText( seedTitle );
							Util.SetText( seedNum );
						}
						GameObject go2 = productFirst.GetLayoutControl("UniqueName_02");
						Util.SetText( Util.GetComponent<UILabel>( go2 , "Label_Score" , false ), Util.GetGuiText("$result_bt_260") , true );
						// The best-score banner is hidden now. RankingScoreWait shows it only when
						// score is greater than best_score, so equalling the best shows nothing.
						Util.SetWidgetEnable(go2,false,true);
						this._upBestScoreObject = go2;
						this._showUpBestScore = false;
						if( score > best_score ){
							this._showUpBestScore = true;
						}
					}
					else if( this._rankingStep == RankingStep.EventRanking ){
						// The event ranking shows the battle count from the new data instead of a
						// score.
						int count = data0.myRecords[0].count;
						GameObject go1 = productFirst.GetLayoutControl("UniqueName_01");
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_ScoreTitle" , false ), Util.GetGuiText("$rank_gcnt") , true );
						Util.SetText( Util.GetComponent<UILabel>( go1 , "Label_Score" , false ), Util.GetGuiText(count.ToString()) , true );
					}
					// 次へ
					GameObject go = productFirst.GetLayoutControl("UniqueName_05");
					// The next arrows stay hidden until RankingTapWait, so they appear only once a
					// tap will be accepted.
					this._rankingNextSprites = new UISprite[2];
					this._rankingNextSprites[0] = Util.GetComponent<UISprite>( go , "Sprite_Next" , false );
					this._rankingNextSprites[1] = Util.GetComponent<UISprite>( go , "Sprite_Next2" , false );
					foreach( var sprite in this._rankingNextSprites ){
						if( null != sprite ){
							Util.SetWidgetEnable( sprite.gameObject , false , true );
						}
					}
					// 更新.
					this._updateRanking();
					//////
					this._Status = Status.RankingShowWait;
				}
			}
			break;

		case Status.RankingShowWait:
			{
				GuiProduct[] rankProducts = this.GetRankingProduct();
				// Waits for the score layout's show animation. It then starts a
				// StepResultRankingScoreWait countdown (default 0.7 s) before the best-score or
				// my-rank part.
				if( rankProducts[ 0 ].IsShowHideLoopLayoutControl(true) ){
					this._timer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultRankingScoreWait" , 0.7f ) );// 最大で 待つ.
					this._Status = Status.RankingScoreWait;
				}
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingScoreWait:
			this._timer -= delta;
			if( this._timer.Get() < 0 ){
				// With a new best score, the banner and its sound get a second countdown of
				// StepResultRankingUpBestScoreWait; otherwise the my-rank part starts at once.
				if( this._showUpBestScore ){
					Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_bestscore" , 1f, 0, 0, false,-1, 1f);
					this._timer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultRankingUpBestScoreWait" , 0.7f ) );
					Util.SetWidgetEnable( this._upBestScoreObject , true , true );
					this._Status = Status.RankingUpdateBestScoreWait;
				}
				else{
					// すぐに次へ.
					this._Status = Status.RankingMyRank;
				}
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingUpdateBestScoreWait:
			this._timer -= delta;
			if( this._timer.Get() < 0){
				this._Status = Status.RankingMyRank;
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingMyRank:
			{
				// 自分
				DbManager.RankingData data0 = rank_new[(int)this._rankingStep];
				DbManager.RankingData data1 = rank_old[(int)this._rankingStep];
				// Finds the user in myRanking by user id and takes the entries just before and
				// after as neighbours. At either end of the list that neighbour stays null and its
				// row is hidden. If the user is not listed, d and both neighbours stay null and
				// only the my-rank layout is shown.
				DbManager.RankingRecordDetail d = null;
				DbManager.RankingRecordDetail[] myRankingInfo = new DbManager.RankingRecordDetail[2];
				string userId = Ixrelin.Db.Api.GetUserId();
				for( int i = 0 ; i < data0.myRanking.Count ; i++ ){
					if( data0.myRanking[i].player.userId == userId ){
						d = data0.myRanking[i];
						if( 0 < i ){
							myRankingInfo[0] = data0.myRanking[i-1];
						}
						if( i < data0.myRanking.Count - 1 ){
							myRankingInfo[1] = data0.myRanking[i+1];
						}
						break;
					}
				}
				// 更新入るかもしれないので、ここでセット.
				for( int i = 0 ; i < myRankingInfo.Length ; i++ ){
					DbManager.RankingRecordDetail mr = myRankingInfo[i];
					if( null != mr ){
						Util.SetActive( this._rankingOuterPlayerObject[(int)this._rankingStep,i], true ); // 可視化.
						Util.SetWidgetEnable( this._rankingOuterPlayerObject[(int)this._rankingStep,i], true , true ); // 可視化.
						GuiProduct p = Util.GetProduct<GuiProduct>(this._rankingOuterPlayerObject[(int)this._rankingStep,i]); 
						p.ShowHideLayoutControl( true , false ); // 呼ぶ.
						this._outerPlayerInfos[(int)this._rankingStep,i].Rank = mr.rank;
						this._outerPlayerInfos[(int)this._rankingStep,i].BattleCount = mr.count;
						this._outerPlayerInfos[(int)this._rankingStep,i].Score = mr.score;
						this._outerPlayerInfos[(int)this._rankingStep,i].OuterPlayer = mr.player;
						this._outerPlayerInfos[(int)this._rankingStep,i].Refresh = true;
					}
					else{
						Util.SetWidgetEnable( this._rankingOuterPlayerObject[(int)this._rankingStep,i], false , true ); // 可視化.
					}
				}
				// 自分より上の場合、自分を下にずらす.
				if( null != this._rankingOuterPlayerObject[(int)this._rankingStep,0] ){
					this._rankingOuterPlayerObject[(int)this._rankingStep,0].gameObject.transform.localPosition = new Vector3(0,-90f,0);
				}
				if( null != this._rankingOuterPlayerObject[(int)this._rankingStep,1] ){
					this._rankingOuterPlayerObject[(int)this._rankingStep,1].gameObject.transform.localPosition = new Vector3(0,-620f,0);
				}
				////////////////////
				/// 可視化.
				Util.SetActive( this._rankingMyRankObjects[(int)this._rankingStep], true );
				GuiProduct myRankProduct = Util.GetProduct<GuiProduct>(this._rankingMyRankObjects[(int)this._rankingStep]);
				myRankProduct.ShowHideLayoutControl( true , false ); // 呼ぶ.
				if( (int)this._rankingStep == (int)RankingStep.WeeklyRanking ){
					GameObject myRankTitle = myRankProduct.GetLayoutControl("UniqueName_03");
					Util.SetText( Util.GetComponent<UILabel>( myRankTitle , "Label_Title" , false ), Util.GetGuiText("$rank_type02") , true );
				}
				else if( this._rankingStep == RankingStep.EventRanking ){
					GameObject myRankTitle = myRankProduct.GetLayoutControl("UniqueName_03");
					Util.SetText( Util.GetComponent<UILabel>( myRankTitle , "Label_Title" , false ), Util.GetGuiText("$rank_type01") , true );
				}
				GameObject rankTime = myRankProduct.GetLayoutControl("UniqueName_04");
				this._rankingRestTime = Util.GetComponent<UILabel>( rankTime, "Label_Point" , false );
				GameObject diffSame = myRankProduct.GetLayoutControl("UniqueName_08");
				GameObject diffDiff = myRankProduct.GetLayoutControl("UniqueName_11");
				// An unchanged rank counts as up: isUp is true when the old rank was 0 or the old
				// number is at least the new one. Old 12 and new 12 give the up row without the
				// rank-up objects. Old 12 and new 9 give both. Old 9 and new 12 give the down row.
				bool isUp = false;
				if( data1.myRecords[0].rank == 0 || data1.myRecords[0].rank >= data0.myRecords[0].rank ){
					isUp = true;
				}
				this._showUpMyRank = false;
				if( null != d ){
					int diffIndex = 0;
					GameObject go = null;
					if( isUp ){
						go = diffSame;
						Util.SetActive( diffSame, true );
						Util.SetWidgetEnable( diffSame, true,true );
						Util.SetActive( diffDiff, false );
						Util.SetWidgetEnable( diffDiff, false, true );
						// 武器アイコン削除.
						{
							UISprite sprite = Util.GetComponent<UISprite>( go, "Sprite_WeaponIcon", false );
							if( null != sprite ){
								Util.SetActive( sprite.gameObject , false );
							}
						}
						UILabel label = Util.GetComponent<UILabel>( go, "Label_RankUp", false );
						UISprite sprite0 = Util.GetComponent<UISprite>( go, "Sprite_Up1", false );
						UISprite sprite1 = Util.GetComponent<UISprite>( go, "Sprite_Up2", false );
						Util.SetText( label, Util.GetGuiText("$result_bt_310") , true );
						// The label and both sprites stay hidden until RankingMyRankWait reveals
						// them, and it does so only when _showUpMyRank is set.
						this._upMyRankObjects = new GameObject[3]{ label.gameObject, sprite0.gameObject, sprite1.gameObject };	// 隠しているので、し表示へ.
						foreach( var o in this._upMyRankObjects ){
							Util.SetWidgetEnable( o, false, true );
						}
						// rankがなくなったら上にいってしまったになる.
						if( data1.myRecords[0].rank == 0 || data1.myRecords[0].rank > data0.myRecords[0].rank ){
							this._showUpMyRank = true;
						}
						Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_rank_up" , 1f, 0, 0, false,-1, 1f);
					}
					else{
						diffIndex = 1;
						go = diffDiff;
						Util.SetActive( diffSame, false );
						Util.SetWidgetEnable( diffSame, false, true );
						Util.SetActive( diffDiff, true );
						Util.SetWidgetEnable( diffDiff, true, true );
						// 武器アイコン削除.
						{
							UISprite sprite = Util.GetComponent<UISprite>( go, "Sprite_WeaponIcon", false );
							if( null != sprite ){
								Util.SetActive( sprite.gameObject , false );
							}
						}
						UILabel label = Util.GetComponent<UILabel>( go, "Label_RankDown", false );
						Util.SetText( label, Util.GetGuiText("$result_bt_320") , true );
						// 自分のランクダウンは常に表示
						Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_rank_down" , 1f, 0, 0, false,-1, 1f);
					}
					// The old rank is shown as its number, or as the rank_out text when the user
					// was unranked before.
					string oldRankTextId = data1.myRecords[0].rank.ToString();
					if( data1.myRecords[0].rank == 0 ){
						oldRankTextId = Util.GetGuiText("$rank_out").GetText();
					}
					// Fills the row picked by diffIndex (0 for up or same, 1 for down) and flags
					// it for refresh. _updateRanking calls Update on all four my-rank entries each
					// frame.
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].Rank = d.rank;
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].OldRankTextId = oldRankTextId;
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].BattleCount = d.count;
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].Score = d.score;
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].OuterPlayer = d.player;
					this._myRankOuterPlayerInfos[(int)this._rankingStep,diffIndex].Refresh = true;
				}
			}
			// 更新.
			this._updateRanking();
			// The state moves on even when the user was not found, so the waits below still run.
			this._Status = Status.RankingMyRankShowWait;
			break;

		case Status.RankingMyRankShowWait:
			GuiProduct[] rankProducts2 = this.GetRankingProduct();
			bool showEnd = true;
			// Index 0 was already awaited in RankingShowWait, so only the my-rank and neighbour
			// products are checked here. Null products are ignored.
			for( int i = 1 ; i < rankProducts2.Length ; i++ ){
				if( null != rankProducts2[i] ){
					if( !rankProducts2[i].IsShowHideLoopLayoutControl(true) ){
						showEnd = false;
						break;
					}
				}
			}
			if( showEnd ){
				this._timer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultRankingMyRankWait" , 0.7f ) );
				this._Status = Status.RankingMyRankWait;
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingMyRankWait:
			this._timer -= delta;
			if( this._timer.Get() < 0){
				// With a rank-up, its objects appear and a further StepResultRankingUpMyRankWait
				// countdown runs before taps are accepted.
				if( this._showUpMyRank ){
					foreach( var o in this._upMyRankObjects ){
						Util.SetWidgetEnable( o, true, true );
					}
					this._timer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultRankingUpMyRankWait" , 0.7f ) );	// 再度、次の待ち演出へ
					this._Status = Status.RankingUpMyRankWait;
				}
				else{
					this._Status = Status.RankingTapWait;
				}
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingUpMyRankWait:
			this._timer -= delta;
			if( this._timer.Get() < 0){
				this._Status = Status.RankingTapWait;
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingTapWait:
			// Only reveals the next arrows. Leaving this state needs OnFallThroughClick or
			// __RankingNext, and both start hiding every ranking product.
			if( null != this._rankingNextSprites ){
				foreach( var sprite in this._rankingNextSprites ){
					if( null != sprite ){
						Util.SetWidgetEnable( sprite.gameObject , true , true );
					}
				}
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingHideWait:
			// Waits until every non-null ranking product has finished hiding, then deactivates
			// them all before moving on.
			bool endEnd = true;
			foreach( var it in GetRankingProduct() ){
				if( null != it && !it.IsShowHideLoopLayoutControl(false) ){
					endEnd = false;
					break;
				}
			}
			if( endEnd ){
				foreach( var it in GetRankingProduct() ){
					if( null != it ){
						Util.SetActive( it.gameObject, false );
					}
				}
				this._Status = Status.RankingNext;
			}
			// 更新.
			this._updateRanking();
			break;

		case Status.RankingNext:
			// After the weekly ranking, the event ranking follows only when the region cost is 2
			// and the user has a nonzero event rank; rank_new[step+1] is the event entry. Every
			// other path goes to ChallengeCheck.
			if( (int)this._rankingStep == (int)RankingStep.WeeklyRanking ){
				var regionFront = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
				// 次の情報を見せる... 一旦シーズンイベントのみ.
				if( regionFront.GetCost() == 2 && 0 < rank_new[(int)this._rankingStep+1].myRecords[0].rank ){
					this._Status = Status.Ranking;
					this._rankingStep = RankingStep.EventRanking;
				}
				else{
					this._Status = Status.ChallengeCheck;
				}
			}
			else if( this._rankingStep == RankingStep.EventRanking ){
				this._Status = Status.ChallengeCheck;
			}
			// 更新.
			this._updateRanking();
			break;
		case Status.ChallengeCheck:
			// Regions with cost 5 pause for StepResultChallengeWait seconds (default 2) before the
			// gil and exp part; other regions go straight on.
			if( region.GetCost() == 5 ){
				this._timer = new PreciseTime(0);
				this._Status = Status.ChallengeWait;
			}
			else{
				this._Status = Status.GilExpCardCheck;
			}
			break;
		case Status.ChallengeWait:
			this._timer += Ixrelin.App.Api.GetPreciseTime();
			if( Ixrelin.Field.Api.GetResidentFloat( "StepResultChallengeWait", 2f ) < this._timer.GetSecond() ){
				this._Status = Status.GilExpCardCheck;
			}
			break;
		case Status.GilExpCardCheck:
			// The gil and exp part is skipped when skipping all or when both the exp and gil
			// rewards are zero.
			if( this._allSkip			||
				(
					backup.temporarySaveData.rewardExperience == 0 &&
					backup.temporarySaveData.rewardGil == 0
				)
			){ /* if none skip. */
				///////////////
				this._Status = Status.StoneCardItemCheck;
			}
			else{
				this._Status = Status.GillExpLoadCard;
			}
			break;
		// Queues thumbnail loads for the four backup deck cards and for every reward card. Each id
		// is the card's value string with its first three characters removed, parsed as an int.
		// That string must therefore have more than three characters and only digits after them,
		// or Remove or int.Parse throws.
		case Status.GillExpLoadCard:
			///////////////////////
			foreach( DbManager.CardInfo card in backup.currentDeckCards ){
				if( null != card ){
					var card2 = card.getCard();
					if( null != card2 ){
						string cardElemName2 = card2.GetValueString3();
						cardElemName2 = cardElemName2.Remove(0,3);
						this.CardManager.LoadRequest(int.Parse(cardElemName2));
					}
				}
			}
			//////////////////////
			var dbCards = Ixrelin.Db.Api.GetRewardCardList(backup.temporarySaveData);
			for( int i = 0 ; i < dbCards.Length ; i++ ){
				string resultCardId = Ixrelin.Field.Api.GetItemId2DahasheetStringId(dbCards[i].itemId);
				var card = Ixrelin.DataSheet.ItemSheet12.Find(resultCardId);
				if( null != card ){
					string cardElemName = card.GetValueString3();
					cardElemName = cardElemName.Remove(0,3);
					this.CardManager.LoadRequest(int.Parse(cardElemName));
				}
			}
			this._Status = Status.GillExpLoadCardWait;
			break;
		case Status.GillExpLoadCardWait:
			// Waits until the card manager's IsCreated returns true before building the gil/exp
			// layout.
			if( this.CardManager.IsCreated() ) {
				this._Status = Status.GillExp;
			}
			break;
		case Status.GillExp:
			{
			// The coop and normal gil/exp layouts are each created once and chosen by _IsCoop;
			// GilExpObject returns the one used here.
			if( this._IsCoop() ){
				if( null == this._gilExpCoopObject ){
					this._gilExpCoopObject = CreateControl( GuiManager.ResourcePack.RaidBattlePack , GuiManager.ResidentResource.g_LayoutRaidBattleResultPlayer.ToString() , "result_gil_exp_coop", new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
					Ixrelin.Gui.Api.SetupSort(this._gilExpCoopObject,(int)Depth.Normal);
				}
			}
			else{
				if( null == this._gilExpObject ){
					this._gilExpObject = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultPlayer.ToString() , "result_gil_exp" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
					Ixrelin.Gui.Api.SetupSort(this._gilExpObject,(int)Depth.Normal);
				}
			}
			Util.SetActive(this.GilExpObject,true);
			GuiProduct product2 = Util.GetProduct<GuiProduct>(this.GilExpObject);
			product2.SetupShowHideLayoutControl( false , 0.25f , 0.25f );
			product2.ShowHideLayoutControl( true , false );
			int[] cardCount = null;
			// Cost-7 regions read the four support card indices from deck
			// GetCurrentCardDeck2()+24, and other regions from GetCurrentCardDeck(). JobLevelUp
			// picks the deck the same way.
			if( region.GetCost() == 7 ){
				cardCount = Ixrelin.Db.Api.GetSupportCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck2()+24);
			}
			else{
				cardCount = Ixrelin.Db.Api.GetSupportCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
			}
			// The player exp scale is the exp campaign value plus the strengthen parameter read as
			// a percent: 1.5 and 10 give 1.6.
			float playerExpScale = backup.temporarySaveData.campaign[(int)Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_EXP_STONE] +
				Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResult_Strengthen_Exp ) * 0.01f;
			string[] layoutNames = new string[4] { "UniqueName_05", "UniqueName_06", "UniqueName_07", "UniqueName_08" };
			string[] layoutNames2 = new string[4] { "UniqueName_10", "UniqueName_11", "UniqueName_12", "UniqueName_13" };
			string[] layoutFrames = new string[4] { "CardFrame1" ,"CardFrame2" ,"CardFrame3" ,"CardFrame4" } ;
			if( this._IsCoop() ){
				if( null == this._gilExpCardCoopItems ){
					this._gilExpCardCoopItems = new GuiCardThumbnailList.CardDisplayItem[4];
				}
			}
			else{
				if( null == this._gilExpCardItems ){
					this._gilExpCardItems = new GuiCardThumbnailList.CardDisplayItem[4];
				}
			}
			float[] expScale = backup.expScale;
			// For each of the four deck slots, card is the card now in the deck and bCard the same
			// slot in the backup. A container is built whether or not a card is there.
			for( int i = 0 ; i < 4 ; i++ ){
				DbManager.CardInfo card = Ixrelin.Db.Api.GetCardInfoLoaclIndex(cardCount[i]);
				DbManager.CardInfo bCard = backup.currentDeckCards[i];
				GuiStepResult.LevelUpContainer container = new GuiStepResult.LevelUpContainer();
				GameObject l1 = product2.GetLayoutControl(layoutNames2[i]);
				container.expSlider = Util.GetComponent<UISlider>( l1, "ControlProgressBar", true );
				container.expOutlineSprite = Util.GetComponent<UISprite>( l1, "Sprite_waku", true );
				container.nextNumLabel = Util.GetComponent<UILabel>( l1, "Label_NextNum" , true );
				container.nextStrLabel = Util.GetComponent<UILabel>( l1, "Label_Next", true );
				container.levelUpLabel = Util.GetComponent<UILabel>( l1, "Label_Levelup", true );
				GameObject l2 = product2.GetLayoutControl(layoutNames[i]);
				container.levelNumLabel = Util.GetComponent<UILabel>( l2, "Label_LvNum", true );
				container.levelStrLabel = Util.GetComponent<UILabel>( l2, "Label_Lv", true );
				container.levelMaxNumLabel = Util.GetComponent<UILabel>( l2, "Label_LvMax", true );
				container.levelMaxStrLabel = Util.GetComponent<UILabel>( l2, "Label_LvMaxTitle", true );
				container.activeObjects = new GameObject[]{ l1, l2 };
				///////////////
				GameObject l3 = product2.GetLayoutControl( layoutFrames[i] );
				bool l3Act = false;
				if( null != card && null != bCard ){
					var cElem = card.getCard();
					container.expScale = expScale[i];
					// The start exp comes from the backup card's level tables minus its reserved
					// exp, and Init uses it to find the starting level. During ShowExp it is
					// replaced by a lerp from totalStartExp to totalEndExp.
					container.currentExp = bCard.GetTotalLevelExperience(-1) + bCard.GetNextLevelExperience(0) - bCard.experience_reserve;	// 経験値予約分を消す.
					container.startLevel = bCard.level;
					container.maxLevel = bCard.getMaxLevel();
					container.totalStartExp = (int)bCard.experience;
					// The card's gain is floor(rewardExperience x card expScale x playerExpScale),
					// so 200 x 1.5 x 1.2 gives 360. For slot 0, a positive rewardSupportValue[2]
					// replaces the gain outright.
					int addExp =  (int)Mathf.Floor(backup.temporarySaveData.rewardExperience * container.expScale * playerExpScale);
					int scriptSupportValue = DbManager.Instance.rewardSupportValue[2];
					if( i == 0 && 0 < scriptSupportValue ){
						addExp = scriptSupportValue;
					}
					container.totalEndExp = container.totalStartExp + addExp;
					if( null != cElem ){
						// Display items are made once per slot and kept, so a later run only
						// updates their thumbnail, frame and status.
						if( this._IsCoop() ){
							if( null == this._gilExpCardCoopItems[i] ){
								this._gilExpCardCoopItems[i] = new GuiCardThumbnailList.CardDisplayItem(l3);
								this._gilExpCardCoopItems[i].CreateStatus();
								this._gilExpCardCoopItems[i].DeleteStatus(GuiCardComposit.s_NeedTypes);
							}
						}
						else{
							if( null == this._gilExpCardItems[i] ){
								this._gilExpCardItems[i] = new GuiCardThumbnailList.CardDisplayItem(l3);
								this._gilExpCardItems[i].CreateStatus();
								this._gilExpCardItems[i].DeleteStatus(GuiCardComposit.s_NeedTypes);
							}
						}
						int nR = cElem.GetValueSbyte9();
						int nID = cElem.GetValueSbyte8();
						string uName = cElem.GetValueString3();
						int nTheme = cElem.GetValueSbyte6();
						
						if( this._IsCoop() ){
							// The thumbnail id is parsed the same way as the ids queued in
							// GillExpLoadCard: the value string without its first three
							// characters.
							this._gilExpCardCoopItems[i].ThumbnailId = int.Parse(uName.Remove(0,3));
							this._gilExpCardCoopItems[i].SetSpriteFrame(false, nR,nID,nTheme, false);
							this._gilExpCardCoopItems[i].SetStatusSimple( GuiSortCardWindow.SortKind.Rare, cElem );
						}
						else{
							this._gilExpCardItems[i].ThumbnailId = int.Parse(uName.Remove(0,3));
							this._gilExpCardItems[i].SetSpriteFrame(false, nR,nID,nTheme, false);
							this._gilExpCardItems[i].SetStatusSimple( GuiSortCardWindow.SortKind.Rare, cElem );
						}
						l3Act = true;
					}
					// カードレベルアップ描画
					container.expLevelUpList = new List<GuiStepResult.LevelUp>();
					// Adds one band per level, from the backup level to the current level
					// inclusive. Bounds come from the current card's table at offsets counted back
					// from its level. Backup level 3 and current level 5 give offsets -3, -2 and
					// -1, with upper bounds at -2, -1 and 0: three bands.
					if( null != backup.currentDeckCards[i] ){
						int uAdd = 0;
						for( int j = backup.currentDeckCards[i].level ; j <= card.level ; j++ ){
							GuiStepResult.LevelUp lvUp = new GuiStepResult.LevelUp();
							int index = backup.currentDeckCards[i].level - card.level - 1 + uAdd;
							lvUp.startExp = (uint)card.GetTotalLevelExperience(index);
							lvUp.endExp = (uint)card.GetTotalLevelExperience(index + 1);
							container.expLevelUpList.Add(lvUp);
							uAdd++;
						}
					}

					// Init records the starting level from these bands, so the bands must be set
					// before it runs.
					container.Init();
				}
				if( this._IsCoop() ){
					if( null != this._gilExpCardCoopItems[i] ){
						this._gilExpCardCoopItems[i].GetGameObject().SetActive( l3Act );
					}
				}
				else{
					if( null != this._gilExpCardItems[i] ){
						this._gilExpCardItems[i].GetGameObject().SetActive( l3Act );
					}
				}
				// A slot without a card still gets a container, but with no bands, so
				// LevelUpContainer.Update hides its gauge and level objects.
				this._expList[i] = container;
				if( this._IsCoop() ){
					if( null == this._gilExpCardCoopItems[i] ){
						Util.SetWidgetEnable(l3,false,true);
					}
				}
				else{
					if( null == this._gilExpCardItems[i] ){
						Util.SetWidgetEnable(l3,false,true);
					}
				}
			}

			////////////// PLAYER
			GuiStepResult.LevelUpContainer container2 = new GuiStepResult.LevelUpContainer();
			// The player container starts from backup.exp. Its gain is rewardSupportValue[1] when
			// nonzero, otherwise rewardExperience x playerExpScale truncated.
			container2.currentExp = backup.exp;
			container2.startLevel = backup.level;
			container2.totalStartExp = backup.exp;
			// プレイヤー経験値
			int scriptPlayerExpRewardValue = DbManager.Instance.rewardSupportValue[1];
			if( 0 == scriptPlayerExpRewardValue ){
				scriptPlayerExpRewardValue = (int)((float)backup.temporarySaveData.rewardExperience * playerExpScale);
			}
			container2.totalEndExp = container2.totalStartExp + scriptPlayerExpRewardValue;
			container2.expLevelUpList = new List<GuiStepResult.LevelUp>();
			// Bands run from the backup level to the current StepResultLevel, with offsets ending
			// at -1: level 10 to 12 gives -3, -2 and -1. In coop the bounds come from the multi
			// level tables.
			for( int i = backup.level ; i <= Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ) ; i++ ){
				GuiStepResult.LevelUp lvUp = new GuiStepResult.LevelUp();
				int index = i - Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ) - 1;
				lvUp.startExp = this._IsCoop() ? Ixrelin.Db.Api.GetTotalMultiLevelExperience(index) : Ixrelin.Db.Api.GetTotalLevelExperience(index);
				lvUp.endExp = this._IsCoop() ? Ixrelin.Db.Api.GetTotalMultiLevelExperience(index+1) : Ixrelin.Db.Api.GetTotalLevelExperience(index + 1);
				container2.expLevelUpList.Add(lvUp);
			}
			container2.type = GuiStepResult.LevelUpContainer.LevelUpType.Player;
			container2.Init();

			this._expList[4] = container2;
			// 時間設定.
			float playerLvUpRate = Ixrelin.Field.Api.GetResidentFloat( "RewardExpRankUpTime" , 10f ); // 1レベルアップ辺り10秒のレートに変換.
			uint nextExp = this._IsCoop() ? Ixrelin.Db.Api.GetNextMultiLevelExperience(backup.level-Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ) - 1) : Ixrelin.Db.Api.GetNextLevelExperience(backup.level-Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ) - 1);
			uint nextExp2 = this._IsCoop() ? Ixrelin.Db.Api.GetNextMultiLevelExperience(backup.level-Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel )) : Ixrelin.Db.Api.GetNextLevelExperience(backup.level-Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ));
			uint nextExp3 = nextExp2 - nextExp;
			this._expCountUpEndTimer = new PreciseTime(((float)backup.temporarySaveData.rewardExperience / (float)nextExp3) * playerLvUpRate);
			PreciseTime expCountUpEndTimerMax = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "RewardExpMaxTime" , 8f ) );
			if( this._expCountUpEndTimer.Get() > expCountUpEndTimerMax.Get() ){
				this._expCountUpEndTimer = expCountUpEndTimerMax;
			}
			this._expTimer = new PreciseTime(0);
			GameObject goTitle = product2.GetLayoutControl("UniqueName");
			UILabel labelTitle = Util.GetComponent<UILabel>( goTitle, "Label_Title", false );
			Util.SetText( labelTitle, Util.GetGuiText( "$result_bt_040" ), true );
			GameObject goTitle2 = product2.GetLayoutControl("RaidBattleRankTitle");
			UILabel labelTitle2 = Util.GetComponent<UILabel>( goTitle2, "Label_Title", false );
			Util.SetText( labelTitle2, Util.GetGuiText( "$result_bt_123" ), true );
			GameObject goGilExp = product2.GetLayoutControl("UniqueName_01");
			UILabel labelGil = Util.GetComponent<UILabel>( goGilExp, "Label_Giru", false );
			Util.SetText( labelGil , Util.GetGuiText("$result_bt_050") , true );
			labelGil = Util.GetComponent<UILabel>( goGilExp, "Label_Exp", false );
			Util.SetText( labelGil , Util.GetGuiText("$result_bt_060") , true );
			labelGil = Util.GetComponent<UILabel>( goGilExp, "Label_X1", false );
			// Each multiplier label shows the campaign value plus the strengthen percent, and is
			// disabled when that sum is within 0.001 of 1. Label_X1 is for gil and Label_X2 for
			// exp.
			if( null != labelGil ){
				float campaignValue = backup.temporarySaveData.campaign[(int)Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_GIL_STONE] +
					Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResult_Strengthen_Gill ) * 0.01f;
				if( !IsSameFloat( campaignValue, 1f ) ){
					labelGil.enabled = true;
					string textWithoutInt = string.Format("{0:0.00}",campaignValue);
					textWithoutInt = NormalizeString(textWithoutInt);
					Util.SetText( labelGil , Util.GetGuiText(string.Format(new GuiText("$result_bt_030").GetText(),textWithoutInt)) , true );
				}
				else{
					labelGil.enabled = false;
				}
			}
			labelGil = Util.GetComponent<UILabel>( goGilExp, "Label_X2", false );
			if( null != labelGil ){
				float campaignValue = backup.temporarySaveData.campaign[(int)Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_EXP_STONE] +
					Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResult_Strengthen_Exp ) * 0.01f;
				if( !IsSameFloat( campaignValue, 1f ) ){
					labelGil.enabled = true;
					string textWithoutInt = string.Format("{0:0.00}",campaignValue);
					textWithoutInt = NormalizeString(textWithoutInt);
					Util.SetText( labelGil , Util.GetGuiText(string.Format(new GuiText("$result_bt_030").GetText(),textWithoutInt)) , true );
				}
				else{
					labelGil.enabled = false;
				}
			}
			/////////
			this._gilNumLabel = Util.GetComponent<UILabel>( goGilExp, "Label_GiruNum", false );
			this._expNumLabel = Util.GetComponent<UILabel>( goGilExp, "Label_ExpNum", false );
			// Both numbers start at 0 and the gil timer is reset, so the count-up begins from zero
			// even on a repeat run.
			Util.SetText( this._gilNumLabel , new GuiText("0") , true );
			Util.SetText( this._expNumLabel , new GuiText("0") , true );
			this._rewardExp = 0;
			this._gilTimer = new PreciseTime(0);
			GameObject goSumLevelTitle = product2.GetLayoutControl("UniqueName_03");
			UILabel labelSumLevelTitle = Util.GetComponent<UILabel>( goSumLevelTitle, "Label_Title", false );
			Util.SetText( labelSumLevelTitle, Util.GetGuiText( "$result_bt_065" ), true );
			GameObject goPlayerLevel = product2.GetLayoutControl("UniqueName_04");
			UILabel labelPlayerLevelTitle = Util.GetComponent<UILabel>( goPlayerLevel, "Label_Title", false );
			Util.SetText( labelPlayerLevelTitle, Util.GetGuiText( "$result_bt_080" ), true );
			// The player gauge and level parts have different layout names in coop. The player
			// container has no activeObjects, so Finish leaves its objects alone.
			GameObject goPlayerGauge = product2.GetLayoutControl(this._IsCoop() ? "RaidBattleRankGauge" : "UniqueName_09");
			this._expList[4].levelUpLabel = Util.GetComponent<UILabel>( goPlayerGauge, "Label_Levelup", false );
			this._expList[4].expSlider = Util.GetComponent<UISlider>( goPlayerGauge, "ControlProgressBar", false );
			this._expList[4].nextNumLabel = Util.GetComponent<UILabel>( goPlayerGauge, "Label_NextNum" , false );
			this._expList[4].activeObjects = null;
			Util.SetText( Util.GetComponent<UILabel>( goPlayerGauge, "Label_Next", false ), Util.GetGuiText("$result_bt_090"), true );
			GameObject goPlayerLevelLevel = product2.GetLayoutControl(this._IsCoop() ? "RaidBattleRank" : "UniqueName_02");
			this._expList[4].levelNumLabel = Util.GetComponent<UILabel>( goPlayerLevelLevel, "Label_RankNum", false );
			UILabel goPlayerLevelLevelText = Util.GetComponent<UILabel>( goPlayerLevelLevel, "Label_Rank", false );
			Util.SetText( goPlayerLevelLevelText, Util.GetGuiText(this._IsCoop() ? "$result_bt_067" : "$result_bt_066"), true );
			// 追加のボーナス..
			GameObject ebase = product2.GetLayoutControl("UniqueName_14");
			// The bonus label belongs to slot 0 and starts enabled only when that slot has a card.
			// LevelUpContainer.Update then fills it from expScale or hides it.
			this._expList[0].expBonusLabel = Util.GetComponent<UILabel>( ebase, "Label_Bonus", true );
			this._expList[0].expBonusLabel.enabled = (null != Ixrelin.Db.Api.GetCardInfoLoaclIndex(cardCount[0]));
			GameObject eJobLv = product2.GetLayoutControl("UniqueName_15");
			// The job total label shows the sum of card levels that _updateGilExpInfo computes.
			this._jobTotalLevelLabel = Util.GetComponent<UILabel>( eJobLv, "Label_LvNum", false );
			UILabel eJobLvLabel = Util.GetComponent<UILabel>( eJobLv, "Label_Job", false );
			Util.SetText( eJobLvLabel , Util.GetGuiText(this._jobName) , true );
			Util.SetText( Util.GetComponent<UILabel>( eJobLv, "Label_Lv", false ), Util.GetGuiText("$result_bt_070") , true );

			GameObject goNext = product2.GetLayoutControl("UniqueName_18");
			this._gilExpNextSprites = new UISprite[2];
			this._gilExpNextSprites[0] = Util.GetComponent<UISprite>( goNext , "Sprite_Next" , false );
			this._gilExpNextSprites[1] = Util.GetComponent<UISprite>( goNext , "Sprite_Next2" , false );
			foreach( var sprite in this._gilExpNextSprites ){
				if( null != sprite ){
					Util.SetWidgetEnable( sprite.gameObject , false , true );
				}
			}
			// Draws the starting values once, before the layout becomes visible.
			this._updateGilExpInfo();
			this._Status = Status.GillExpWaitShow;
			}
			break;

		case Status.GillExpWaitShow:
			// 前提表示が解除するまで.
			GuiProduct[] products = new GuiProduct[]{ Util.GetProduct<GuiProduct>(this._title),Util.GetProduct<GuiProduct>(this.GilExpObject) };
			foreach( var it in products ){
				if( !it.IsShowHideLoopLayoutControl(true) ){
					break;
				}
			}
			this._Status = Status.ShowGill;
			// Starts the looped count-up sound. _StopCountUpSe ends it when the exp count finishes
			// or a tap skips it.
			this._PlayCountUpSe();
			break;

		case Status.ShowGill:
			// Gil counts for RewardGilAnimTime seconds (default 0.5); exp starts only after the
			// gil count has ended.
			float earnTime = Ixrelin.Field.Api.GetResidentFloat( "RewardGilAnimTime" , 0.5f ); // 0.5秒でカウント
			this._gilTimer += delta;
			if( this._gilTimer.GetSecond() >= earnTime ){
				this._EndShowGil();
				this._Status = Status.ShowExp;
			}
			// 更新.
			this._updateGilExpInfo();
			break;

		case Status.ShowExp:
			this._expTimer += delta;
			float ratio3 = this._expTimer.GetSecond() / this._expCountUpEndTimer.GetSecond();
			// The exp number is the rounded linear share of the reward, so at 30% of 1000 it shows
			// 300. The gauges follow the eased ratio from GetCurveValue instead.
			this._rewardExp = (uint)(((float)backup.temporarySaveData.rewardExperience * ratio3) + 0.5f);
			if( this._expTimer.Get() >= this._expCountUpEndTimer.Get() ){
				this._EndShowExp();
				this._StopCountUpSe();
				this._Status = Status.PlayerLevelUp;
			}
			else{
				// 割合をイージング
				ratio3 = Ixrelin.Field.Api.GetCurveValue( Ixrelin.Field.Api.CurveType.FastInSlowOut , ratio3 , 0f , 0f );
				foreach( var e in this._expList){
					if( null != e ){
						// lerp works on uint values, so each container's start and end exp must be
						// non-negative, with the end not below the start.
						e.currentExp = (int)lerp((uint)e.totalStartExp, (uint)e.totalEndExp, ratio3);
					}
				}
			}
			// 更新.
			this._updateGilExpInfo();
			////////
			break;

		case Status.PlayerLevelUp:
			// A popup appears only when the backup level differs from the current StepResultLevel;
			// otherwise the job check follows.
			if( backup.level != Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel ) ){
				GameObject go = null;
				if( this._IsCoop() ){
					if( null == this._playerLevelUpCoopObject ){
						this._playerLevelUpCoopObject = CreateControl( GuiManager.ResourcePack.RaidBattlePack ,GuiManager.ResidentResource.g_LayoutRaidBattleResultLevelup.ToString() , "popup_playerlevelup_coop", new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
						Ixrelin.Gui.Api.SetupSort(this._playerLevelUpCoopObject,(int)Depth.PopUp);
					}
					go = this._playerLevelUpCoopObject;
				}
				else{
					if( null == this._playerLevelUp ){
						this._playerLevelUp = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultLevelup.ToString() , "popup_playerlevelup" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
						Ixrelin.Gui.Api.SetupSort(this._playerLevelUp,(int)Depth.PopUp);
					}
					go = this._playerLevelUp;
				}
				Util.SetActive(go,true);
				GuiProduct product = Util.GetProduct<GuiProduct>(go);
				product.ShowHideLayoutControl( true , false );
				product.SetupShowHideLayoutControl( false , 0.25f , 0.25f );
				GameObject resultLevelup = product.GetLayoutControl("UniqueName");
				UILabel levelupLabel = null;
				levelupLabel = Util.GetComponent<UILabel>( resultLevelup , "Label_header" , false );
				Util.SetText( levelupLabel , Util.GetGuiText(this._IsCoop() ? "$result_bt_121" : "$result_bt_120") , true );
				// プレイヤー
				GameObject goPlayer = product.GetLayoutControl("UniqueName_01");
				UILabel labelProfile = null;
				labelProfile = Util.GetComponent<UILabel>( goPlayer , "Label_Title" , false );
				Util.SetText( labelProfile , Util.GetGuiText("$result_bt_125") , true );
				GameObject goPlayerLevel = product.GetLayoutControl("UniqueName_02");
				labelProfile = Util.GetComponent<UILabel>( goPlayerLevel , "Label_Rank" , false );
				Util.SetText( labelProfile , Util.GetGuiText(this._IsCoop() ? "$result_bt_122" : "$result_bt_130") , true );
				labelProfile = Util.GetComponent<UILabel>( goPlayerLevel , "Label_Lv" , false );
				int newLevel = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLevel );
				Util.SetText( labelProfile , Util.GetGuiText(newLevel.ToString()) , true );
				Util.SetText( Util.GetComponent<UILabel>( goPlayerLevel , "Label_Event" , false ), Util.GetGuiText("$shop_stam_04"), true );
				// スタミナ
				GameObject goStamina = product.GetLayoutControl("UniqueName_03");
				UILabel stamLabel = null;
				int a1 = backup.staminaMax;
				int a2 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultStaminaMax );
				stamLabel = Util.GetComponent<UILabel>( goStamina , "Label_Name" , false );
				Util.SetText( stamLabel , Util.GetGuiText("$result_bt_140") , true );
				stamLabel = Util.GetComponent<UILabel>( goStamina , "Label_Num1" , false ); // 初期値.
				Util.SetText( stamLabel , Util.GetGuiText(a1.ToString()) , true );
				UILabel goNumStamina2Label = Util.GetComponent<UILabel>( goStamina , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNumStamina2Label , Util.GetGuiText(a2.ToString()) , true );
				UILabel goNumStamina3Label = Util.GetComponent<UILabel>( goStamina , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNumStamina3Label , Util.GetGuiText(a2.ToString()) , true );
				// When the before and after values are equal, only Label_Num3 is shown; otherwise
				// only Label_Num2. Every stat row in both popups follows this rule.
				if( a1 == a2 ){
					goNumStamina3Label.enabled = true;
					goNumStamina2Label.enabled = false;
				}
				else{
					goNumStamina3Label.enabled = false;
					goNumStamina2Label.enabled = true;
				}
				// 装備数
				GameObject goEquip = product.GetLayoutControl("UniqueName_04");
				if( null != goEquip ){
					UILabel goEquipLabel = null;
					// The equipment row is optional: a layout without UniqueName_04 skips it.
					int e1 = backup.cardDeckMax;
					int e2 = Ixrelin.Db.Api.GetCardDeckMax();
					goEquipLabel = Util.GetComponent<UILabel>( goEquip , "Label_Name" , false );
					Util.SetText( goEquipLabel , Util.GetGuiText("$result_bt_150") , true );
					goEquipLabel = Util.GetComponent<UILabel>( goEquip , "Label_Num1" , false ); // 初期値.
					Util.SetText( goEquipLabel , Util.GetGuiText(e1.ToString()) , true );
					UILabel goNumEquip2Label = Util.GetComponent<UILabel>( goEquip , "Label_Num2" , false ); // 遷移後の値.
					Util.SetText( goNumEquip2Label , Util.GetGuiText(e2.ToString()) , true );
					UILabel goNumEquip3Label = Util.GetComponent<UILabel>( goEquip , "Label_Num3" , false ); // MAX値.
					Util.SetText( goNumEquip3Label , Util.GetGuiText(e2.ToString()) , true );
					if( e1 == e2 ){
						goNumEquip3Label.enabled = true;
						goNumEquip2Label.enabled = false;
					}
					else{
						goNumEquip3Label.enabled = false;
						goNumEquip2Label.enabled = true;
					}
				}
				GameObject goCardExp = product.GetLayoutControl("UniqueName_05");
				if( null != goCardExp ){
					UILabel goCardExpLabel = null;
					string textWithoutInt = string.Empty;
					// expScale[0] がメイン.
					float base0 = backup.expScale[0];
					// Only the first card's exp scale is compared, backup against current, using
					// the 0.001 tolerance.
					float mvalue0 = Ixrelin.Db.Api.GetCardExpScale()[0];
					goCardExpLabel = Util.GetComponent<UILabel>( goCardExp , "Label_Name" , false );
					Util.SetText( goCardExpLabel , Util.GetGuiText("$result_bt_160") , true );
					goCardExpLabel = Util.GetComponent<UILabel>( goCardExp , "Label_Num1" , false ); // 初期値.
					textWithoutInt = NormalizeString(string.Format("{0:0.00}",base0));
					Util.SetText( goCardExpLabel , Util.GetGuiText(textWithoutInt) , true );
					UILabel goCardExp2Label = Util.GetComponent<UILabel>( goCardExp , "Label_Num2" , false ); // 遷移後の値.
					textWithoutInt = NormalizeString(string.Format("{0:0.00}",mvalue0));
					Util.SetText( goCardExp2Label , Util.GetGuiText(string.Format(new GuiText("$result_bt_170").GetText(),textWithoutInt)) , true );
					UILabel goCardExp3Label = Util.GetComponent<UILabel>( goCardExp , "Label_Num3" , false ); // MAX値.
					textWithoutInt = NormalizeString(string.Format("{0:0.00}",mvalue0));
					Util.SetText( goCardExp3Label , Util.GetGuiText(string.Format(new GuiText("$result_bt_170").GetText(),textWithoutInt)) , true );
					if( IsSameFloat( base0 , mvalue0 ) ){
						goCardExp3Label.enabled = true;
						goCardExp2Label.enabled = false;
					}
					else{
						goCardExp3Label.enabled = false;
						goCardExp2Label.enabled = true;
					}
				}
				Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_rank-joblevelup" , 1f, 0, 0, false, -1, 1f);
				this._Status = Status.PlayerLevelUpShowWait;
			}
			else{
				this._Status = Status.JobLevelUp;
			}
			break;

		case Status.PlayerLevelUpShowWait:
			GuiProduct prod = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._playerLevelUpCoopObject : this._playerLevelUp);
			// Once the popup is open, the field menu stops holding the old player status and
			// refreshes stamina and party stamina.
			if( prod.IsShowHideLoopLayoutControl(true) ){
				Ixrelin.Gui.Api.GetFieldMenu().HoldPlayerStatus = false;
				Ixrelin.Gui.Api.GetFieldMenu().RefreshStamina(1f);
				Ixrelin.Gui.Api.GetFieldMenu().RefreshPartyStamina(1f);
				this._Status = Status.PlayerLevelUpTapWait;
			}
			break;

		case Status.PlayerLevelUpTapWait:
			// The popup closes only after a tap has set the skip flag; while skipping all,
			// OnFallThroughClick sets it every frame. The close sound plays as the hide starts.
			if( this._skipPlayerLevelUp ){
				GuiProduct product = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._playerLevelUpCoopObject : this._playerLevelUp);
				product.ShowHideLayoutControl( false , false );
				this._Status = Status.PlayerLevelUpHideWait;
				Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_out, false );
			}
			break;

		case Status.PlayerLevelUpHideWait:
			GuiProduct prod2 = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._playerLevelUpCoopObject : this._playerLevelUp);
			// After the hide animation, the popup is deactivated and hidden, and the job check
			// follows.
			if( prod2.IsShowHideLoopLayoutControl(false) ) {
				Util.SetActive(this._IsCoop() ? this._playerLevelUpCoopObject : this._playerLevelUp,false);
				prod2.Hide();
				this._Status = Status.JobLevelUp;
			}
			break;

		case Status.JobLevelUp:
			int[] n10 = null;
			if( region.GetCost() == 7 ){
				n10 = Ixrelin.Db.Api.GetSupportCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck2()+24);
			}
			else{
				n10 = Ixrelin.Db.Api.GetSupportCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
			}
			// oldLevel sums the levels of the four cards now in the deck, and currentLevel those
			// of the four backup cards; empty slots add 0. The popup appears only when the sums
			// differ, and oldLevel is the number printed in the job level line.
			int oldLevel = 0;
			int currentLevel = 0;
			for( int i = 0 ; i < 4 ; i++ ){
				DbManager.CardInfo card = Ixrelin.Db.Api.GetCardInfoLoaclIndex( n10[i] );
				if( null != card ){
					oldLevel += card.level;
				}
				if( null != backup.currentDeckCards[i] ){
					currentLevel += backup.currentDeckCards[i].level;
				}
			}
			if( oldLevel != currentLevel ){
				GameObject go = null;
				if( this._IsCoop() ){
					if( null == this._JobLevelUpCoopObject ){
						this._JobLevelUpCoopObject = CreateControl( GuiManager.ResourcePack.RaidBattlePack , GuiManager.ResidentResource.g_LayoutRaidBattleResultJobLevelup.ToString() , "popup_joblevelup_coop" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
						Ixrelin.Gui.Api.SetupSort(this._JobLevelUpCoopObject,(int)Depth.PopUp);
					}
					go = this._JobLevelUpCoopObject;
				}
				else{
					if( null == this._JobLevelUp ){
						this._JobLevelUp = CreateControl( GuiManager.ResourcePack.ResidentPack ,GuiManager.ResidentResource.g_LayoutBattleResultJobLevelup.ToString() , "popup_joblevelup" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
						Ixrelin.Gui.Api.SetupSort(this._JobLevelUp,(int)Depth.PopUp);
					}
					go = this._JobLevelUp;
				}
				Util.SetActive(go,true);
				GuiProduct product = Util.GetProduct<GuiProduct>(go);
				product.ShowHideLayoutControl( true , false );
				product.SetupShowHideLayoutControl( false , 0.25f , 0.25f );
				GameObject resultLevelup = product.GetLayoutControl("UniqueName");
				UILabel levelupLabel = null;
				levelupLabel = Util.GetComponent<UILabel>( resultLevelup , "Label_header" , false );
				Util.SetText( levelupLabel , Util.GetGuiText("$result_bt_180") , true );
				GameObject goJob = product.GetLayoutControl("UniqueName_01");
				UILabel labelJob = null;
				labelJob = Util.GetComponent<UILabel>( goJob , "Label_Title" , false );
				Util.SetText( labelJob , Util.GetGuiText("$result_bt_200") , true );
				GameObject gojobLevel = product.GetLayoutControl("UniqueName_02");
				Util.SetText( Util.GetComponent<UILabel>( gojobLevel , "Label_Lv" , false ), Util.GetGuiText(string.Format(new GuiText("$result_bt_190").GetText(),oldLevel)) , true );
				var jobInfo0 = Ixrelin.Db.Api.GetEquipmentDatasheetElem( Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB , false , this._IsCoop() );
				Util.SetText( Util.GetComponent<UILabel>( gojobLevel , "Label_Job", false ), Util.GetGuiText(jobInfo0.GetTitle()) , true );
				GameObject goHp = product.GetLayoutControl("UniqueName_03");
				UILabel labelHp = null;
				int p1 = backup.hp;
				int p2 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultHpConvert );
				labelHp = Util.GetComponent<UILabel>( goHp , "Label_Name" , false );
				Util.SetText( labelHp , Util.GetGuiText("$chr_status_000") , true );
				labelHp = Util.GetComponent<UILabel>( goHp , "Label_Num1" , false ); // 初期値.
				Util.SetText( labelHp , Util.GetGuiText(p1.ToString()) , true );
				UILabel goNum2Label = Util.GetComponent<UILabel>( goHp , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum2Label , Util.GetGuiText(p2.ToString()) , true );
				UILabel goNum3Label = Util.GetComponent<UILabel>( goHp , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum3Label , Util.GetGuiText(p2.ToString()) , true );
				if( p1 == p2 ){
					goNum3Label.enabled = true;
					goNum2Label.enabled = false;
				}
				else{
					goNum3Label.enabled = false;
					goNum2Label.enabled = true;
				}
				// パワー
				GameObject go2 = product.GetLayoutControl("UniqueName_04");
				UILabel label2 = null;
				int p3 = backup.power;
				int p4 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultPowerConvert );
				label2 = Util.GetComponent<UILabel>( go2 , "Label_Name" , false );
				Util.SetText( label2 , Util.GetGuiText("$chr_status_010") , true );
				label2 = Util.GetComponent<UILabel>( go2 , "Label_Num1" , false ); // 初期値.
				Util.SetText( label2 , Util.GetGuiText(p3.ToString()) , true );
				UILabel goNum3Label1 = Util.GetComponent<UILabel>( go2 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum3Label1 , Util.GetGuiText(p4.ToString()) , true );
				UILabel goNum3Label2 = Util.GetComponent<UILabel>( go2 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum3Label2 , Util.GetGuiText(p4.ToString()) , true );
				if( p3 == p4 ){
					goNum3Label2.enabled = true;
					goNum3Label1.enabled = false;
				}
				else{
					goNum3Label2.enabled = false;
					goNum3Label1.enabled = true;
				}
				// 貫通
				GameObject go3 = product.GetLayoutControl("UniqueName_05");
				UILabel label30 = null;
				int p30 = backup.pierce;
				int p40 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultPierceConvert );
				label30 = Util.GetComponent<UILabel>( go3 , "Label_Name" , false );
				Util.SetText( label30 , Util.GetGuiText("$chr_status_020") , true );
				label30 = Util.GetComponent<UILabel>( go3 , "Label_Num1" , false ); // 初期値.
				Util.SetText( label30 , Util.GetGuiText(p30.ToString()) , true );
				UILabel goNum4Label0 = Util.GetComponent<UILabel>( go3 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum4Label0 , Util.GetGuiText(p40.ToString()) , true );
				UILabel goNum4Label1 = Util.GetComponent<UILabel>( go3 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum4Label1 , Util.GetGuiText(p40.ToString()) , true );
				if( p30 == p40 ){
					goNum4Label1.enabled = true;
					goNum4Label0.enabled = false;
				}
				else{
					goNum4Label1.enabled = false;
					goNum4Label0.enabled = true;
				}
				// クリティカル
				GameObject go5 = product.GetLayoutControl("UniqueName_06");
				int p50 = backup.critical;
				int p51 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultCriticalConvert );
				UILabel goCriticalLabel = Util.GetComponent<UILabel>( go5 , "Label_Name" , false );
				Util.SetText( goCriticalLabel , Util.GetGuiText("$chr_status_030") , true );
				goCriticalLabel = Util.GetComponent<UILabel>( go5 , "Label_Num1" , false ); // 初期値.
				// _GetValueToString turns a count into that many star characters, so 3 shows three
				// stars and 0 an empty string. Critical, speed and guard use it.
				Util.SetText( goCriticalLabel , Util.GetGuiText(_GetValueToString(p50)) , true );
				UILabel goNum5Label0 = Util.GetComponent<UILabel>( go5 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum5Label0 , Util.GetGuiText(_GetValueToString(p51)) , true );
				UILabel goNum5Label1 = Util.GetComponent<UILabel>( go5 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum5Label1 , Util.GetGuiText(_GetValueToString(p51)) , true );
				if( p50 == p51 ){
					goNum5Label1.enabled = true;
					goNum5Label0.enabled = false;
				}
				else{
					goNum5Label1.enabled = false;
					goNum5Label0.enabled = true;
				}
				// 素早さ
				GameObject go6 = product.GetLayoutControl("UniqueName_07");
				int p60 = backup.speed;
				int p61 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultSpeedConvert );
				UILabel goSpeedLabel = Util.GetComponent<UILabel>( go6 , "Label_Name" , false );
				Util.SetText( goSpeedLabel , Util.GetGuiText("$chr_status_040") , true );
				goSpeedLabel = Util.GetComponent<UILabel>( go6 , "Label_Num1" , false ); // 初期値.
				Util.SetText( goSpeedLabel , Util.GetGuiText(_GetValueToString(p60)) , true );
				UILabel goNum6Label0 = Util.GetComponent<UILabel>( go6 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum6Label0 , Util.GetGuiText(_GetValueToString(p61)) , true );
				UILabel goNum6Label1 = Util.GetComponent<UILabel>( go6 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum6Label1 , Util.GetGuiText(_GetValueToString(p61)) , true );
				if( p60 == p61 ){
					goNum6Label1.enabled = true;
					goNum6Label0.enabled = false;
				}
				else{
					goNum6Label1.enabled = false;
					goNum6Label0.enabled = true;
				}
				// 守備
				GameObject go7 = product.GetLayoutControl("UniqueName_08");
				int p70 = backup.guard;
				int p71 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultGuardConvert );
				UILabel goGuardLabel = Util.GetComponent<UILabel>( go7 , "Label_Name" , false );
				Util.SetText( goGuardLabel , Util.GetGuiText("$chr_status_050") , true );
				goGuardLabel = Util.GetComponent<UILabel>( go7 , "Label_Num1" , false ); // 初期値.
				Util.SetText( goGuardLabel , Util.GetGuiText(_GetValueToString(p70)) , true );
				UILabel goNum7Label0 = Util.GetComponent<UILabel>( go7 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum7Label0 , Util.GetGuiText(_GetValueToString(p71)) , true );
				UILabel goNum7Label1 = Util.GetComponent<UILabel>( go7 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum7Label1 , Util.GetGuiText(_GetValueToString(p71)) , true );
				if( p70 == p71 ){
					goNum7Label1.enabled = true;
					goNum7Label0.enabled = false;
				}
				else{
					goNum7Label1.enabled = false;
					goNum7Label0.enabled = true;
				}
				// 合体
				GameObject go8 = product.GetLayoutControl("UniqueName_09");
				UILabel label8 = null;
				int p80 = backup.link;
				int p81 = Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StepResultLinkConvert );
				label8 = Util.GetComponent<UILabel>( go8 , "Label_Name" , false );
				Util.SetText( label8 , Util.GetGuiText("$chr_status_060") , true );
				label8 = Util.GetComponent<UILabel>( go8 , "Label_Num1" , false ); // 初期値.
				Util.SetText( label8 , Util.GetGuiText(p80.ToString()) , true );
				UILabel goNum8Label0 = Util.GetComponent<UILabel>( go8 , "Label_Num2" , false ); // 遷移後の値.
				Util.SetText( goNum8Label0 , Util.GetGuiText(p81.ToString()) , true );
				UILabel goNum8Label1 = Util.GetComponent<UILabel>( go8 , "Label_Num3" , false ); // MAX値.
				Util.SetText( goNum8Label1 , Util.GetGuiText(p81.ToString()) , true );
				if( p80 == p81 ){
					goNum8Label1.enabled = true;
					goNum8Label0.enabled = false;
				}
				else{
					goNum8Label1.enabled = false;
					goNum8Label0.enabled = true;
				}
				Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_rank-joblevelup" , 1f, 0, 0, false, -1, 1f);
				this._Status = Status.JobLevelUpShowWait;
			}
			else{
				this._Status = Status.SkillInvocation;
			}
			break;

		case Status.JobLevelUpShowWait:
			GuiProduct prod3 = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._JobLevelUpCoopObject : this._JobLevelUp);
			if( prod3.IsShowHideLoopLayoutControl(true) ){
				this._Status = Status.JobLevelUpTapWait;
			}
			break;

		case Status.JobLevelUpTapWait:
			if( this._skipJobLevelUp ){
				GuiProduct product = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._JobLevelUpCoopObject : this._JobLevelUp);
				product.ShowHideLayoutControl( false , false );
				this._Status = Status.JobLevelUpHideWait;
				Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_out, false );
			}
			break;

		case Status.JobLevelUpHideWait:
			GuiProduct prod4 = Util.GetProduct<GuiProduct>(this._IsCoop() ? this._JobLevelUpCoopObject : this._JobLevelUp);
			if( prod4.IsShowHideLoopLayoutControl(false) ) {
				Util.SetActive(this._IsCoop() ? this._JobLevelUpCoopObject : this._JobLevelUp,false);
				prod4.Hide();
				// この下いかないよ.
				this._Status = Status.SkillInvocation;
			}
			break;

		case Status.SkillInvocation:
			// Hands over to the skill invocation display, then waits until it reports that it has
			// ended.
			Ixrelin.Gui.Api.StartSkillInvocation();
			this._Status = Status.SkillInvocationWait;
			break;
		case Status.SkillInvocationWait:
			if( Ixrelin.Gui.Api.IsEndSkillInvocation() ){
				this._Status = Status.GilExpEndWait;
			}
			break;
		case Status.GilExpEndWait:
			// Reveals the next arrows. Leaving this state needs OnFallThroughClick or
			// __gilExpNext, and both start hiding the gil/exp layout.
			if( null != this._gilExpNextSprites ){
				foreach( var sprite in this._gilExpNextSprites ){
					if( null != sprite ){
						Util.SetWidgetEnable( sprite.gameObject , true , true );
					}
				}
			}
			// 更新.
			this._updateGilExpInfo();
			break;

		case Status.GilExpHideWait:
			GuiProduct cproduct2 = Util.GetProduct<GuiProduct>(this.GilExpObject);
			if( cproduct2.IsShowHideLoopLayoutControl( false ) ){
				Util.SetActive( cproduct2.gameObject , false );
				// すべて完了なので、終わらせる.
				foreach( var e in this._expList ){
					// Finish switches container objects back on, undoing what Update hid for empty
					// slots, so the layout is complete the next time it is shown.
					e.Finish();
				}
				this._Status = Status.StoneCardItemCheck;
			}
			break;

		case Status.StoneCardItemCheck:
			{// 報酬を元に、色石カード、結果を見て、強化回避可能
				// add is true when any of the six stone counts differs from the backup or there is
				// a reward card. addItem needs a cost-7 region with reward items. It takes the
				// coop path even while skipping, and CoopStoneItem then checks the skip itself.
				DbManager.JobCardInfo jCard = Ixrelin.Db.Api.GetJobCardInfoLoaclIndex(Ixrelin.Db.Api.GetMainCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck()));
				int[] colorStones = new int[6]{
					(int)Ixrelin.Db.Api.getFireStone(),
					(int)Ixrelin.Db.Api.getWaterStone(),
					(int)Ixrelin.Db.Api.getWindStone(),
					(int)Ixrelin.Db.Api.getSoilStone(),
					(int)Ixrelin.Db.Api.getLightStone(),
					(int)Ixrelin.Db.Api.getDarkStone(),
				} ;
				bool add = false;
				for( int i = 0 ; i < colorStones.Length ; i++ ){
					if( backup.stones[i] != colorStones[i] ){
						add = true;
						break;
					}
				}
				// カード
				var rewardCards = Ixrelin.Db.Api.GetRewardCardList(backup.temporarySaveData);
				if( 0 < rewardCards.Length ){
					add = true;
				}
				// アイテムの存在有無.
				bool addItem = false;
				if( region.GetCost() == 7 ){
					this._rewardItem = _GetRewardItems(backup);
					if( 0 < this._rewardItem.Count ){
						addItem = true;
					}
				}
				/////////////////////
				if( addItem ){ // アイテムありはアイテム先で.
					this._Status = Status.CoopStoneItem;
				}
				else if( this._allSkip || !add ){
					this._Status = Status.ItemCheck;
				}
				else{
					this._Status = Status.StoneCard;
				}
			}
			break;
		case Status.StoneCard:
			{
			// 色石とカード
			if( null == this._stoneCard ){
				this._stoneCard = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultCard.ToString() , "result_stone_card" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
				Ixrelin.Gui.Api.SetupSort(this._stoneCard,(int)Depth.Normal);
			}
			Util.SetActive(this._stoneCard,true);
			GuiProduct product0 = Util.GetProduct<GuiProduct>(this._stoneCard);
			product0.ShowHideLayoutControl( true , false );
			// _cardList is a fresh copy of the reward cards. _InitCard reads it, so it must be
			// filled before _InitCard runs.
			this._cardList = new List<DbManager.TemporaryRewardItemCore>();
			var rewardCards = Ixrelin.Db.Api.GetRewardCardList(backup.temporarySaveData);
			for( int i = 0; i < rewardCards.Length; ++i ){
				this._cardList.Add(rewardCards[i]);
			}
			this._InitStone( this._stoneCard, backup );
			this._InitCard( this._stoneCard, backup );
			this._InitStoneCardItemNextSprite( this._stoneCard );
			this._updateStoneInfo();
			this._updateCardInfo();
			this._Status = Status.StoneCardShowWait;
			}
			break;
		case Status.StoneCardShowWait:
			GuiProduct product1 = Util.GetProduct<GuiProduct>(this._stoneCard);
			if( product1.IsShowHideLoopLayoutControl(true) ){
				// The stone count starts only once the layout is fully shown.
				this._InitStoneCountup();
				this._Status = Status.CountupStone;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateCardInfo();
			break;
		
		case Status.CountupStone:
			// True once every stone row timer has reached its end.
			bool countupEnd = this._updateStoneCountup( delta );
			if( countupEnd ){
				this._FinishStoneCountup();
				// カードの演出はリソースのロードまで待つ
				this._Status = Status.RewardCardLoadWait;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateCardInfo();
			break;

		case Status.RewardCardLoadWait:
			// Card opening waits while either tutorial overlay is still at or before its
			// PreviewTitleWait status, or while the card manager's IsCreated is false.
			bool bb = false;
			if( Util.IsExistSingleton<GuiStepResultExpTutorial>() ){
				var product = GuiManager.Instance.GetProduct<GuiStepResultExpTutorial>();
				if( null != product && product.m_Status <= GuiStepResultExpTutorial.Status.PreviewTitleWait ){
					bb = true;
				}
			}
			if( Util.IsExistSingleton<GuiStepResultSeedTutorial>() ){
				var product = GuiManager.Instance.GetProduct<GuiStepResultSeedTutorial>();
				if( null != product && product.m_Status <= GuiStepResultSeedTutorial.Status.PreviewTitleWait ){
					bb = true;
				}
			}
			if( !this.CardManager.IsCreated() ){
				bb = true;
			}
			if( !bb ){
				this._Status = Status.OpenCard;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateCardInfo();
			break;

		case Status.OpenCard:
			// Every StepResultCardOpenInterval seconds (default 0.5), one more slot opens with a
			// sound. When the index reaches the page size of 10 with cards left, those ten are
			// removed and _InitCard starts the next page. With 13 cards, 10 open, then 3 more,
			// then TapWait.
			if( this._cardOpenIndex >= this._cardList.Count ){
				this._Status = Status.StoneCardTapWait;
			}
			else{
				this._cardOpenTimer += delta;
				if( this._cardOpenTimer.Get() >= this._cardOpenEndTime.Get() ){
					// The list shrinks by exactly one page, which needs at least ten entries. That
					// holds because the index reaches ten only while entries remain beyond it.
					if( this._cardOpenIndex >= this._cardNewReceives.Length ){
						for (int i = 0; i < this._cardNewReceives.Length; i++) {
							this._cardList.RemoveAt(0);
						}
						this._InitCard( this._stoneCard, backup );
					}
					else{
						Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_card_open" , 1f, 0, 0, false,-1, 1f);
						// For a new card, the detail view opens with the battle card at the
						// current slot index. If ShowCardDetail returns false, the view is dropped
						// and opening carries on.
						if( this._cardNewReceives[this._cardOpenIndex] ){
							this._cardDetail = GuiManager.Instance.cardDetail;
							this._cardDetail.IsGetCard = true;
							DbManager.CardInfo cardInfo = Ixrelin.Db.Api.GetBattleCardInfo(this._cardOpenIndex);
							GuiCardThumbnailList.ItemInfo itemInfo = new GuiCardThumbnailList.ItemInfo();
							itemInfo.SetCard(cardInfo);
							if( this._cardDetail.ShowCardDetail(itemInfo, false) ){
								if( Util.IsExistSingleton<GuiStepResultExpTutorial>() ){
									var product = GuiManager.Instance.GetProduct<GuiStepResultExpTutorial>();
									product.m_TutorialUtil.CreateBackButtonClick( "$tuto_01_099", null );
								}
								this._Status = Status.WaitCardPreviewBegin;
							}
							else{
								this._cardDetail = null;
							}
						}
						this._cardOpenTimer = new PreciseTime(0);
						this._cardOpenIndex++;
					}
				}
			}
			// 更新.
			this._updateStoneInfo();
			this._updateCardInfo();
			break;

		case Status.WaitCardPreviewBegin:
			// Once the detail resources are loaded, an effect and a sound play at the detail view,
			// and the skip button is hidden for the preview.
			if( this._cardDetail.IsLoadResource() ){
				this._cardDetail.AutoFadeIn = true;
				// アニメIN
				Ixrelin.Effect.Api.CreateInstanceArg arg1 = new Ixrelin.Effect.Api.CreateInstanceArg();
				arg1.m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident , string.Empty );
				arg1.m_strSubResource = "m_gachacard_002";
				arg1.m_Matrix.m_vPos = this._cardDetail.gameObject.transform.position;
				Ixrelin.Effect.Api.CreateInstance( arg1 ); 
				Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetResidentResourceName(), "system_se_card_hyouzi" , 1f, 0, 0, false,-1, 1f);
				// 演出中は非表示
				Util.SetWidgetEnable( this._allSkipObject , false , true );
				this._Status = Status.WaitCardPreviewFade;
			}
			break;

		case Status.WaitCardPreviewFade:
			if( this._cardDetail.IsCardPreview() ){
				// While skipping all, the preview is closed through its back button as soon as it
				// shows. After fading stops, 0.5 s of frame delta passes before the cut-in message
				// appears and the end wait starts.
				if( this._allSkip ){
					this._cardDetail.OnBackButtonClick();
				}
			}
			if( !this._cardDetail.IsFadeing ){
				this.m_NewCardLabelTimer += Ixrelin.App.Api.GetDeltaTime();
				if( this.m_NewCardLabelTimer > 0.5f )
				{
					this.m_NewCardLabelTimer = 0;
					Ixrelin.Gui.Api.ShowCutInMessage( "$scratch_019", null );
					this.m_Status = Status.WaitCardPreviewEnd;
				}
			}
			break;

		case Status.WaitCardPreviewEnd:
			// リソースのアンロードは終了まで待つ→次
			if( this._cardDetail.IsUnLoadResource() ){
				// After the detail unloads, its flags and the skip button are restored, tutorial
				// objects are hidden, and opening resumes.
				this._cardDetail.AutoFadeIn = true;
				this._cardDetail.IsGetCard = false;
				if( Util.IsExistSingleton<GuiStepResultExpTutorial>() ){
					var product = GuiManager.Instance.GetProduct<GuiStepResultExpTutorial>();
					product.m_TutorialUtil.HideObjs();
				}
				if( Util.IsExistSingleton<GuiStepResultSeedTutorial>() ){
					var product = GuiManager.Instance.GetProduct<GuiStepResultSeedTutorial>();
					product.m_TutorialUtil.HideObjs();
				}
				Util.SetWidgetEnable( this._allSkipObject , true , true );
				Ixrelin.Gui.Api.HideCutInMessage();
				this._Status = Status.OpenCard;
			}
			break;

		case Status.StoneCardTapWait:
			// Reveals the next arrows; leaving this state needs a tap or __stoneCardNext.
			this._FinishStoneCardItemNextSprite();
			// 更新.
			this._updateStoneInfo();
			this._updateCardInfo();
			break;

		case Status.StoneCardHideWait:
			GuiProduct cproduct = Util.GetProduct<GuiProduct>(this._stoneCard);
			if( cproduct.IsShowHideLoopLayoutControl( false ) ){
				Util.SetActive( cproduct.gameObject , false );
				// 終了
				this._Status = Status.ItemCheck;
			}
			break;

		case Status.CoopStoneItem:
			// アイテム表示を無しにしていたら、終わり
			if( this._allSkip ){
				// Skipping here leaves the coop path at once, so this path never reaches
				// ItemCheck.
				this._Status = Status.LobiCheck;
			}
			else{
				if( null == this._stoneItem ){
					this._stoneItem = CreateControl( GuiManager.ResourcePack.RaidBattlePack , GuiManager.ResidentResource.g_LayoutRaidBattleResultItem.ToString() , "result_stone_item" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
					Ixrelin.Gui.Api.SetupSort(this._stoneItem,(int)Depth.Normal);
				}
				Util.SetActive(this._stoneItem,true);
				GuiProduct product0 = Util.GetProduct<GuiProduct>(this._stoneItem);
				product0.ShowHideLayoutControl( true , false );
				GameObject goInfo = product0.GetLayoutControl("Info");
				UILabel labelInfo = Util.GetComponent<UILabel>( goInfo, "Label" , false );
				string cty = string.Empty;
				// The info line shows a text only when IsShowNoneDeadBonus holds for the reward
				// items; otherwise it is set empty.
				if( Ixrelin.Party.Api.IsShowNoneDeadBonus( this._rewardItem ) ){ // ボーナス無し
					cty = Util.GetGuiText("$quest_rece_110").GetText();
				}
				Util.SetText( labelInfo, Util.GetGuiText(cty), true );

				this._InitStone( this._stoneItem, backup );
				this._InitItemList( this._stoneItem );
				this._InitStoneCardItemNextSprite( this._stoneItem );
				this._updateStoneInfo();
				this._updateItemListInfo(this._stoneItem,this.coop_itemUniqueName);
				this._Status = Status.CoopStoneItemShowWait;
			}
			break;

		case Status.CoopStoneItemShowWait:
			{
			GuiProduct coopProduct1 = Util.GetProduct<GuiProduct>(this._stoneItem);
			if( coopProduct1.IsShowHideLoopLayoutControl(true) ){
				// As in StoneCardShowWait, the stones start counting once the layout is fully
				// shown.
				this._InitStoneCountup();
				this._Status = Status.CoopCountupStone;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateItemListInfo(this._stoneItem,this.coop_itemUniqueName);
			}
			break;
		
		case Status.CoopCountupStone:
			{
			bool coopCountupEnd = this._updateStoneCountup( delta );
			if( coopCountupEnd ){
				this._FinishStoneCountup();
				this._Status = Status.CoopItemOpen;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateItemListInfo(this._stoneItem,this.coop_itemUniqueName);
			}
			break;

		case Status.CoopItemOpen:
			UpdateItemListOpenReturenType three_type = this._updateItemListOpen(delta,this.coop_itemUniqueName);
			// Finish moves to the tap wait. LoopEnd means the open index passed the six coop slots
			// with items left: the first six items are dropped, and _InitItemList restarts the
			// index with the first delay. Continue changes nothing.
			switch( three_type ){
			case UpdateItemListOpenReturenType.Finish:
				this._Status = Status.CoopItemListTapWait;
				break;
			case UpdateItemListOpenReturenType.LoopEnd:
				for( int i = 0 ; i < this.coop_itemUniqueName.Length ; i++ ){
					this._rewardItem.RemoveAt(0);
				}
		    	this._InitItemList( this._stoneItem );
				break;
			}
			// 更新.
			this._updateStoneInfo();
			this._updateItemListInfo(this._stoneItem,this.coop_itemUniqueName);
			break;

		case Status.CoopItemListTapWait:
			this._FinishStoneCardItemNextSprite();
			// 更新.
			this._updateStoneInfo();
			this._updateItemListInfo(this._stoneItem,this.coop_itemUniqueName);
			break;
			
		case Status.CoopItemListHideWait:
			GuiProduct cproduct0 = Util.GetProduct<GuiProduct>(this._stoneItem);
			if( cproduct0.IsShowHideLoopLayoutControl(false) ){
				Util.SetActive(cproduct0.gameObject,false);
				// 終了
				this._Status = Status.LobiCheck;
			}
			break;

		case Status.ItemCheck:
			{// 報酬を元に、色石カード、結果を見て、アイテム表示
				// _rewardItem is rebuilt from the battle actions here. Any accessory or
				// ITEM_GROUP_MATERIAL_ARESULT item requests the management icon atlas.
				this._loadManagementIconResource = false;
				this._rewardItem = _GetRewardItems(backup);
				for( int i = 0 ; i < this._rewardItem.Count ; i++ ){
					string itemId0 = Ixrelin.Field.Api.GetItemId2DahasheetStringId(this._rewardItem[i].itemId);
					var data0 = Ixrelin.DataSheet.StringRecordSheet.Find(itemId0);
					if( data0.GetIntValue1() == (int)Ixrelin.Db.Api.ITEM_GROUP.ITEM_GROUP_ACCESSORY || data0.GetIntValue1() == (int)Ixrelin.Db.Api.ITEM_GROUP.ITEM_GROUP_MATERIAL_ARESULT ){ // アクセサリ or 素材A
						this._loadManagementIconResource = true;
					}
				}
				// The item list is skipped when skipping all or when there is nothing to show.
				if( this._allSkip || this._rewardItem.Count <= 0 ){
					this._Status = Status.LobiCheck;
				}
				else{
					this._Status = Status.ItemList;
				}
			}
			break;
		case Status.ItemList:
			{
			if( null == this._itemList ){
				this._itemList = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultItem.ToString() , "result_item_list" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
				Ixrelin.Gui.Api.SetupSort(this._itemList,(int)Depth.Normal);
			}
			Util.SetActive(this._itemList,true);
			GuiProduct productIItemList = Util.GetProduct<GuiProduct>(this._itemList);
			productIItemList.ShowHideLayoutControl( true , false );
			this._InitItemList( this._itemList );
			GameObject goNext = productIItemList.GetLayoutControl("UniqueName_10");
			this._itemListNextSprites = new UISprite[2];
			this._itemListNextSprites[0] = Util.GetComponent<UISprite>( goNext , "Sprite_Next" , false );
			this._itemListNextSprites[1] = Util.GetComponent<UISprite>( goNext , "Sprite_Next2" , false );
			foreach( var sprite in this._itemListNextSprites ){
				if( null != sprite ){
					Util.SetWidgetEnable( sprite.gameObject , false , true );
				}
			}
			// ロード
			if(this._loadManagementIconResource){
				// The atlas is loaded only when ItemCheck found an item that needs it.
				this._managementIconAtlasManager = new GuiAtlasData("___Image", GuiAtlasData.Kind.ManagementIcon );
				this._managementIconAtlasManager.LoadResource(Ixrelin.Db.Api.GetRegion());
			}
			this._updateItemListInfo(this._itemList,this.normal_itemUniqueName);
			this._Status = Status.ItemListShowWait;
			}
			break;

		case Status.ItemListShowWait:
			GuiProduct productIItemList2 = Util.GetProduct<GuiProduct>(this._itemList);
			bool flag = true;
			// The list opens only when the show animation is done and any requested atlas has
			// loaded and returned true from CreateInstance. CreateInstance is tried each frame,
			// but only once IsLoaded is true.
			if( !productIItemList2.IsShowHideLoopLayoutControl(true) ){
				flag = false;
			}
			if( null != this._managementIconAtlasManager && !this._managementIconAtlasManager.IsLoaded() )
			{
				flag = false;
			}
			else if( null != this._managementIconAtlasManager && !this._managementIconAtlasManager.CreateInstance() )
			{
				flag = false;
			}
			if( flag ){
				this._Status = Status.ItemOepn;
			}

			// 更新.
			this._updateItemListInfo(this._itemList,this.normal_itemUniqueName);
			break;
		
		case Status.ItemOepn:
			// Same paging as CoopItemOpen, but with the eight normal slots.
			UpdateItemListOpenReturenType return_type = this._updateItemListOpen(delta,this.normal_itemUniqueName);
			switch( return_type ){
			case UpdateItemListOpenReturenType.Finish:
				this._Status = Status.ItemListTapWait;
				break;
			case UpdateItemListOpenReturenType.LoopEnd:
				for( int i = 0 ; i < this.normal_itemUniqueName.Length ; i++ ){
					this._rewardItem.RemoveAt(0);
				}
		    	this._InitItemList( this._itemList );
				break;
			}
			// 更新.
			this._updateItemListInfo(this._itemList,this.normal_itemUniqueName);
			break;

		case Status.ItemListTapWait:
			// Reveals the next arrows; leaving this state needs a tap or __itemListNext.
			if( null != this._itemListNextSprites ){
				foreach( var sprite in this._itemListNextSprites ){
					if( null != sprite ){
						Util.SetWidgetEnable( sprite.gameObject , true , true );
					}
				}
			}
			// 更新.
			this._updateItemListInfo(this._itemList,this.normal_itemUniqueName);
			break;
			
		case Status.ItemListHideWait:
			GuiProduct cproduct1 = Util.GetProduct<GuiProduct>(this._itemList);
			if( cproduct1.IsShowHideLoopLayoutControl(false) ){
				// The atlas is unloaded and cleared after the hide animation, so the next run
				// starts without it.
				if( null != this._managementIconAtlasManager ){
					this._managementIconAtlasManager.UnLoadResource();
					this._managementIconAtlasManager = null;
				}
				Util.SetActive(cproduct1.gameObject,false);
				// 終了
				this._Status = Status.LobiCheck;
			}
			break;

		case Status.LobiCheck:
			// The flags and handle are reset on every pass, because ReLobiCheck and ReLobiHideWait
			// can send the flow back here. The prompt is offered only while the field manager's
			// captureLobi flag is set, and capture is switched off first.
			this._lobiUpload = false;
			this._lobiReCheck = false;
			this._checkLobiHandle = null;
			if( Ixrelin.Field.FieldManager.Instance.captureLobi ){
				Ixrelin.Lobi.Api.LobiCaptureOff();
				this._Status = Status.LobiShow;
			}
			else{
				this._Status = Status.FollowCheck;
			}
			break;
		case Status.LobiShow:
			this._checkLobiHandle = Ixrelin.Gui.Api.CreateMessageBox( new GuiMessageBox.Param(
				GuiMessageBox.Buttons.YesNo ,
				"$msg_ttl_mov01" ,
				"$msg_inf_mov01" ,
				GuiMessageBox.Skin.Default ,
				Ixrelin.Gui.Constants.SortId.MessageBox ,
				false ,
				null
			) );
			this._Status = Status.LobiTapWait;
			break;
		case Status.LobiTapWait:
			// A result of 0 starts the upload, and 1 marks the answer for the follow-up prompt;
			// any other value keeps waiting.
			var ret0 = Util.CheckMessageBox(ref this._checkLobiHandle);
			switch( ret0 ){
			case 0:
				this._lobiUpload = true;
				Ixrelin.Lobi.Api.LobiCaptureUpload();
				this._Status = Status.LobiUploadWait;
				break;
			case 1:
				this._lobiReCheck = true;
				this._Status = Status.LobiHideWait;
				break;
			}
			break;
		case Status.LobiUploadWait:
			// 待ち状態の間に、再判定が終了してるリスクがある、this._lobiReCheckとこの処理は合致しないので注意
			if( Ixrelin.Lobi.Api.IsLobiCaptureUploadFinish() ){
				this._Status = Status.LobiHideWait;
			}
			break;
		case Status.LobiHideWait:
			this._Status = Status.ReLobiCheck;
			break;
		case Status.ReLobiCheck:
			// After a second-button answer, the follow-up prompt is shown. After an upload that
			// did not report success, the flow returns to LobiCheck to ask again. Otherwise it
			// moves to the follow offer.
			this._lobiReCheckRetry = false;
			this._checkLobiHandle = null;
			if( this._lobiReCheck ){
				this._Status = Status.ReLobiShow;
			}
			else if( this._lobiUpload && !Ixrelin.Lobi.Api.IsLobiCaptureUploadSuccess() ){
				this._Status = Status.LobiCheck;
			}
			else{
				this._Status = Status.FollowCheck;
			}
			break;
		case Status.ReLobiShow:
			this._checkLobiHandle = Ixrelin.Gui.Api.CreateMessageBox( new GuiMessageBox.Param(
				GuiMessageBox.Buttons.YesNo ,
				"$msg_ttl_mov01" ,
				"$msg_inf_mov02" ,
				GuiMessageBox.Skin.Default ,
				Ixrelin.Gui.Constants.SortId.MessageBox ,
				false ,
				null
			) );
			this._Status = Status.ReLobiTapWait;
			break;
		case Status.ReLobiTapWait:
			var ret1 = Util.CheckMessageBox(ref this._checkLobiHandle);
			// 0 clears the capture storage and moves on; 1 sets the retry flag, which sends the
			// flow back to LobiCheck.
			switch( ret1 ){
			case 0:
				Ixrelin.Lobi.Api.LobiCaptureClearStorage();
				this._Status = Status.ReLobiHideWait;
				break;
			case 1:
				this._lobiReCheckRetry = true;
				this._Status = Status.ReLobiHideWait;
				break;
			}
			break;
		case Status.ReLobiHideWait:
			if( this._lobiReCheckRetry ){
				this._Status = Status.LobiCheck;
			}
			else{
				this._Status = Status.FollowCheck;
			}
			break;

		case Status.FollowCheck:
			// captureLobi is cleared here, so later runs do not prompt again. In the seed
			// tutorial, a support player is created and filled by UpdateTutorialOuterPlayer when
			// none exists.
			Ixrelin.Field.FieldManager.Instance.captureLobi = false;
			int followMax = Ixrelin.Field.Api.GetResidentInteger( "FollowerMax" , 30 );
			if( Util.IsExistSingleton<GuiStepResultSeedTutorial>() && null == Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer ){
				Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer = new DbManager.OuterPlayer();
				Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.Clear();
				GuiSelectBattle.UpdateTutorialOuterPlayer( ref Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer );
			}
			// The follow offer appears only when all of these hold: not skipping, not in coop, a
			// support player exists without the SUPPORTER flag, the follow count is below
			// FollowerMax (default 30), and trial mode is off.
			bool followFlag = true;
			if( this._allSkip ){
				followFlag = false;
			}
			else if( this._IsCoop() ){
				followFlag = false;
			}
			else if( null == Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer ){ // 助っ人参照.
				followFlag = false;
			}
			else if( 0 != ( Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.flags & DbManager.OuterPlayer.Flag.SUPPORTER ) ){ // フォローする.
				followFlag = false;
			}
			else if( followMax <= DbManager.Instance._followCount ){
				followFlag = false;
			}
			else if( Ixrelin.App.Api.IsTrialMode() ){
				followFlag = false;
			}
			
			if( followFlag ){
				this._Status = Status.Follow;
			}
			else{
				this._Status = Status.LockCardCheck;
			}
			break;

		case Status.Follow:
			GuiProduct product5 = null;
			// The two buttons are wired once, to __FollowYes and __FollowNo by name; later runs
			// only show the layout again.
			if( null == this._follow ){
				this._follow = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutBattleResultFollow.ToString() , "result_follow" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
				Ixrelin.Gui.Api.SetupSort(this._follow,(int)Depth.Follow);
				product5 = Util.GetProduct<GuiProduct>(this._follow);
				///////////// フォローする.
				GameObject n1 = product5.GetLayoutControl("UniqueName_02");
				GameObject no = Util.SetUpButton( n1, this.gameObject ,"__FollowYes", (new GuiText("$result_bt_370")).GetText(), "Button" );
				if( null != no ){
					Util.SetUpButtonSE( no, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01 );
				}
				// フォローしない.
				GameObject y3 = product5.GetLayoutControl("UniqueName_05");
				GameObject yes = Util.SetUpButton( y3, this.gameObject ,"__FollowNo", (new GuiText("$result_bt_380")).GetText(), "Button" );
				if( null != yes ){
					Util.SetUpButtonSE( yes, Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01 );
				}
			}
			product5 = Util.GetProduct<GuiProduct>(this._follow);
			Util.SetActive(this._follow,true);
			product5.SetupShowHideLayoutControl( false , 0.25f , 0.25f );
			product5.ShowHideLayoutControl( true , false );

			GameObject t21 = product5.GetLayoutControl("UniqueName");
			Util.SetText( Util.GetComponent<UILabel>( t21, "Label_header", false ), Util.GetGuiText("$result_bt_350"), true );
			GameObject t22 = product5.GetLayoutControl("UniqueName_02_02");
			Util.SetText( Util.GetComponent<UILabel>( t22, "Label_Title", false ), Util.GetGuiText("$result_bt_340"), true );
			GameObject t23 = product5.GetLayoutControl("UniqueName_03");
			Util.SetText( Util.GetComponent<UILabel>( t23, "Label_header", false ), Util.GetGuiText("$result_bt_360"), true );

			if( null == this._followPlayer ){
				this._followPlayer = CreateControl( GuiManager.ResourcePack.ResidentPack , GuiManager.ResidentResource.g_LayoutFriendFollowListItem.ToString() , "result_follow_player" , new GuiProduct.CreateControlInstanceArg( this.gameObject, 1 ) );
				Ixrelin.Gui.Api.SetupSort(this._followPlayer,(int)Depth.Follow);
			}
			Util.SetActive(this._followPlayer,true);
			GuiProduct product6 = Util.GetProduct<GuiProduct>(this._followPlayer);
			product6.gameObject.transform.localPosition = new Vector3( 0 , 250 , 0 );
			// The player info is created once and pointed at the current support player on every
			// run.
			if( null == this._followPlayerInfo ){
				this._followPlayerInfo = new GuiOuterPlayerInfo.GuiPlayerInfomation();
				this._followPlayerInfo.Create( GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.BattleStepResult , this._followPlayer, null, 0);
			}
			this._followPlayerInfo.OuterPlayer = Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer;
			this._followPlayerInfo.Refresh = true;
			product6.ShowHideLayoutControl( true , false );
			this._UpdateFollow();
			this._Status = Status.FollowShowWait;
			break;

		case Status.FollowShowWait:
			{
			GuiProduct d = Util.GetProduct<GuiProduct>(this._follow);
			if( d.IsShowHideLoopLayoutControl(true) ) {
				this._Status = Status.FollowTapWait;
			}
			// 更新.
			this._UpdateFollow();
			}
			break;

		case Status.FollowTapWait:
			// While skipping all, the offer is declined at once.
			if( this._allSkip ){
				this.__FollowNo();
			}
			// 更新.
			this._UpdateFollow();
			break;
		
		case Status.FollowNetworkCheck:
			// UpdateAddFollower is polled each frame. Ok goes to the network step, Faild returns
			// to the tap wait, and any other status keeps polling.
			Ixrelin.Gui.Api.AddFollowerStatus followType = Ixrelin.Gui.Api.UpdateAddFollower( Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.userId );
			switch( followType ){
			case Ixrelin.Gui.Api.AddFollowerStatus.Ok:
				this.m_Status = Status.FollowNetwork;
				break;
			case Ixrelin.Gui.Api.AddFollowerStatus.Faild:// 制限
				this.m_Status = Status.FollowTapWait;
				break;
			}
			break;
		// The user id that GetNoneFollowUserId returns just closes the offer. Otherwise the local
		// follow count grows, the social time is cleared, and the follow command is queued as an
		// async task.
		case Status.FollowNetwork:
			// None はノーリアクション.
			if( Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.userId == Ixrelin.Db.Api.GetNoneFollowUserId() ){
				this._Status = Status.FollowHide;
			}
			else{
				// カウントを増やす
				DbManager.Instance._followCount++;
				// ここで代用、次回のゲーム起動時にちゃんとソーシャルへいく.
				Ixrelin.Network.NetworkManager.clearSocialTime();
				
				///////////////////////
				_followTaskid = Ixrelin.App.Api.AddMainAsyncCommand( new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack( Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate ) , new Ixrelin.Network.NetworkManager.OriginalCommandArg( new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack( Ixrelin.Network.NetworkManager.execFollow ) , Ixrelin.Field.FieldManager.Instance.lastSupportOuterPlayer.userId ) );
				this._Status = Status.FollowNetworkWait;
				// 更新.
				this._UpdateFollow();
			}
			break;

		case Status.FollowNetworkWait:
			// When the task id is gone, the command has finished and the layouts start hiding.
			if( !Ixrelin.App.Api.IsExistTaskId(this._followTaskid) ){
				this._Status = Status.FollowHide;
			}
			// 更新.
			this._UpdateFollow();
			break;
		case Status.FollowHide:
			// Starts hiding both the offer and the player row; FollowHideWait waits for both.
			GuiProduct[] fproducts = new GuiProduct[]{
				Util.GetProduct<GuiProduct>(this._follow),
				Util.GetProduct<GuiProduct>(this._followPlayer)
			};
			foreach( var it in fproducts ){
				it.ShowHideLayoutControl( false , false );
			}
			this._UpdateFollow();
			this._Status = Status.FollowHideWait;
			break;
		case Status.FollowHideWait:
			GuiProduct[] fproducts2 = new GuiProduct[]{
				Util.GetProduct<GuiProduct>(this._follow),
				Util.GetProduct<GuiProduct>(this._followPlayer)
			};
			bool end = true;
			foreach( var it in fproducts2 ){
				if( !it.IsShowHideLoopLayoutControl(false) ){
					end = false;
					break;
				}
			}
			if( end ){
				foreach( var it in fproducts2 ){
					Util.SetActive( it.gameObject, false );
				}
				this._Status = Status.LockCardCheck;
			}
			break;

		case Status.LockCardCheck:
			// The card deck is sent to the server only when IsNeedSyncCardDeck reports a pending
			// change.
			if( Ixrelin.Db.Api.IsNeedSyncCardDeck(false) ){
				this._Status = Status.LockCard;
			}
			else{
				this._Status = Status.CheckChara;
			}
			break;

		// Queues the CardDeck coordinate command as an async task; LockCardWait polls its id.
		case Status.LockCard:
			// テーブルと同期を取るため
			_lockCardTaskid = Ixrelin.App.Api.AddMainAsyncCommand( new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack( Ixrelin.Network.NetworkManager.execCommandCoordinate ) , "CardDeck" );
			this._Status = Status.LockCardWait;
			break;
		case Status.LockCardWait:
			if( !Ixrelin.App.Api.IsExistTaskId(_lockCardTaskid) ){// 終わり
				this._Status = Status.CheckChara;
			}
			break;

		case Status.CheckChara:
			// Current_Job is reset to 0. With a pending job refresh, the field party resources are
			// removed and then created again, each step waiting until IsPartyStatusNone. If the
			// party status is not none yet, no state is set and this check repeats next frame.
			Ixrelin.Db.Api.SetParameter( DbManager.ParameterType.Current_Job , 0 );
			if( Ixrelin.Db.Api.IsRefreshJobChange() ){
				// フィールド上の場合のみ冒険者情報を消去する
				if( Ixrelin.Db.Api.IsPartyStatusNone() ){
					Ixrelin.Db.Api.RemovePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
					this._Status = Status.CharaDeleteWait;
				}
			}
			else{
				this._Status = Status.TitleHide;
			}
			break;
		case Status.CharaDeleteWait:
			if( Ixrelin.Db.Api.IsPartyStatusNone() ){
				// frontで冒険者情報を表示用に再生成する
				Ixrelin.Db.Api.CreatePartyResource( DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD );
				this._Status = Status.CharaCreateWait;
			}
			break;
		case Status.CharaCreateWait:
			// Waits for the party status to return to none after creation, then hides the title.
			if( Ixrelin.Db.Api.IsPartyStatusNone() ){
				this._Status = Status.TitleHide;
			}
			break;

		case Status.TitleHide:
			{
			// Clears the current party and adds the end fade in coop. It also switches 3D view
			// rendering back on, which the fade-in had switched off, before the one-second
			// fade-out starts alongside the title hide.
			Ixrelin.Party.Api.SetCurrentPary(null,false);
			if( Ixrelin.Field.Api.IsCoop() ){
				Ixrelin.Gui.Api.AddFadeInstance( Ixrelin.Script.Resident.sc_CoopBattleEndFade, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_3D, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, false, 0 );
			}
			Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderEnabled( true );

			this._fadeTimer = new PreciseTime(0);
			this._fadeTimeEnd = new PreciseTime(1f);
			this._fadeStep = FadeStep.FadeOutWait;	// フェードアウト待ち
			GuiProduct product = Util.GetProduct<GuiProduct>(this._title);
			product.ShowHideLayoutControl( false , false );
			this._Status = Status.WaitHide;
			}
			break;

		case Status.WaitHide:
			{
			GuiProduct product2 = Util.GetProduct<GuiProduct>(this._title);
			// The screen ends only when the title has hidden and the fade timer has passed its
			// end. Then the product sleeps, the count-up sound stops and coop stamp buttons are
			// hidden; ExitReward is called unless GuiManager is in menu test mode.
			if( product2.IsShowHideLoopLayoutControl(false) && this._fadeTimer.Get() > this._fadeTimeEnd.Get() ){
				this._SleepProduct();
				this._StopCountUpSe();
				this._Status = Status.End;
				// Coop用ボタン削除.
				if( Ixrelin.Field.Api.IsCoop() ){
					Ixrelin.Gui.Api.ShowHideStampButtonLayer( Ixrelin.Gui.Api.StampLayer.ActionSequence , false );
				}
				if(!GuiManager.Instance.IsMenuTest){
					Ixrelin.Zone.Api.ExitReward();
				}
			}
			}
			break;
		}
		// While skipping all, every update ends with a simulated tap, which moves through each
		// tap-wait state handled in OnFallThroughClick.
		if( this._allSkip ){
			this.OnFallThroughClick();
		}
	}
	private static List<DbManager.TemporaryRewardItemCore> _GetRewardItems( DbManager.BackupReward backup ){
		// Collects item-type rewards from battle actions only, in action order. actionSequence[i]
		// and rewardSaveData[i] share index i, so rewardSaveData must be at least as long as
		// actionSequence.
		List<DbManager.TemporaryRewardItemCore> ret = new List<DbManager.TemporaryRewardItemCore>();
		// バトルの数を取得.
		for( int i = 0 ; i < backup.temporarySaveData.actionSequence.Length ; i++ ){
			string name = Ixrelin.Field.Api.GetActionNameFromServerUniqueIndex( backup.temporarySaveData.actionSequence[i] );
			var info = new Ixrelin.Field.ActionInfo( string.Empty , name );
			if( info.IsBattle() ){
				DbManager.TemporaryRewardSaveData d = backup.temporarySaveData.rewardSaveData[i];
				for( int j = 0 ; j < d.items.Length ; j++ ){
					DbManager.TemporaryRewardItem item = d.items[j];
					if( item.core.IsItem() ){
						ret.Add(item.core);
					}
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// スキップを行うと、直接、なのでSEだけは流す、ただし、メッセージを見せる場合は、一応出すタイミングは後でもいい.
	/// </summary>
	private void __skipAll()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__skipAll" : string.Empty );
		// Only releases the field menu's held player status and sets _allSkip; the update loop
		// does the skipping on later frames.
		GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
		menu.HoldPlayerStatus = false;
		this._allSkip = true;
	}
	private void __RankingNext(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__RankingNext" : string.Empty );
		// Each button callback ignores calls outside its matching wait state, so a second tap
		// cannot advance the flow twice.
		if( this._Status != Status.RankingTapWait ){ return; }
		foreach( var it in GetRankingProduct() ){
			if( null != it ){
				it.ShowHideLayoutControl( false , false );
			}
		}
		this._Status = Status.RankingHideWait;
	}
	private void __gilExpNext(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__gilExpNext" : string.Empty );
		if( this._Status != Status.GilExpEndWait ){ return; }
		this._EndShowGilExp();
		this._Status = Status.GilExpHideWait;
	}
	private void __stoneCardNext(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__stoneCardNext" : string.Empty );
		if( this._Status != Status.StoneCardTapWait ){ return; }
		GuiProduct product = Util.GetProduct<GuiProduct>(this._stoneCard);
		product.ShowHideLayoutControl(false,false);
		this._Status = Status.StoneCardHideWait;
	}
	private void __itemListNext(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__itemListNext" : string.Empty );
		if( this._Status != Status.ItemListTapWait ){ return; }
		GuiProduct product = Util.GetProduct<GuiProduct>(this._itemList);
		product.ShowHideLayoutControl(false,false);
		this._Status = Status.ItemListHideWait;
	}
	private void __FollowYes(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__FollowYes" : string.Empty );
		if( this._Status != Status.FollowTapWait ){ return; }
		this._Status = Status.FollowNetworkCheck;
	}
	/// <summary>
	/// Public, because FollowTapWait calls it while skipping and the back button calls it as well.
	/// </summary>
	public void __FollowNo(){
		Util.ConsoleLog( MainLoop.IsTTY() ? "__FollowNo" : string.Empty );
		if( this._Status != Status.FollowTapWait ){ return; }
		this._Status = Status.FollowHide;
	}
	public override bool OnAndroidBackButtonClick()
	{
		// Back during the follow offer declines it and reports the press as handled; other states
		// keep the base class result.
		bool ret = base.OnAndroidBackButtonClick();
		switch( this.m_Status ){
		case Status.FollowTapWait:
			this.__FollowNo();
			ret = true;
			break;
		}
		return ret;
	}
}
