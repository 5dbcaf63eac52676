/*
 * Runs a job card menu as a state machine that OnUpdateProduct advances once per frame. _InitFunc
 * builds the layout over one or more frames. BeginMenu then creates a character viewer, fills the
 * card list and shows the current card. Card clicks load that card's character, long presses open
 * a card detail preview, and the skill button swaps the main layout for a skill sheet window.
 * Callbacks only set m_Status or start a character load, and later updates finish the work. On
 * hide, the viewer is unloaded, new flags are cleared, a card deck sync command may be queued, and
 * the menu ends once the network check passes.
 */
using UnityEngine;
using System.Collections;
using Ixrelin.App;
using Ixrelin.Cinema;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;
using Api = Ixrelin.Gui.Api;
using Cmn = Ixrelin.Gui.Constants;

/// <summary>
/// GuiProduct whose shared state is m_Status, m_CurrentJobCard and m_CharaViewer; each is written
/// both by callbacks and by OnUpdateProduct.
/// </summary>
public class GuiJobCardMenu : GuiProduct
{
	// === define ============================================================
	private enum Status
	{
    /// <summary>
    /// Startup order is Init, InitWait, BeginMenu, WaitBuildList, WaitShow, SetBgActive, then
    /// WaitSelect.
    /// </summary>
    Init,
    InitWait,
    WaitBuildList,
    WaitShow,
    SetBgActive,
		WaitSelect,
    WaitHide,
    WaitUnLoadResource,
    WaitCommand,
		WaitCardPreviewBegin,		//カード詳細表示開始
		WaitCardPreviewEnd,			//カード詳細表示終了

		// スキルシート選択状態
		ToSkillFlow,
		WaitMainHide,
		WaitSkillShow,
		WaitSkillSelect,
		ToMainFlow,
		WaitSkillHide,
		WaitMainShow,
    AskReleasePanel,
    WaitReleasePanelCommand,
    BeginMenu,
    WaitLoadChara,
    End
	}

  // === variable ==========================================================
	private Status m_Status = Status.Init;

  /// <summary>
  /// Layout control 0 holds the title label; it is hidden together with the main layout while a
  /// card detail preview is shown.
  /// </summary>
  private GameObject  m_TitleObj;
  private GuiCharaViewer m_CharaViewer;

  /// <summary>
  /// Last card passed to the viewer; setting it to null makes the next _UpdateJobInfo call reload
  /// even the same card.
  /// </summary>
  private DbManager.JobCardInfo m_CurrentJobCard;

	private	UILabel						m_JobNameLabel			= null;

  /// <summary>
  /// Main layout created in _InitFunc; its show/hide loop is polled so that swaps with the skill
  /// sheet window happen one after the other.
  /// </summary>
  private GuiProduct m_MainProduct;
  private GuiJobCardList m_JobCardList;

  private GuiSkillSheetWindow m_SkillSheetWindow;
	private GuiCardDetailInfoMenu	m_CardDetailInfo		= null;
  /// <summary>
  /// Nullable because the arrow control may not exist in the layout.
  /// </summary>
  private GuiBaseList.LeftRightArrow? m_LeftRightArrow;
  /// <summary>
  /// Enumerator from _InitFunc, stepped once per frame in InitWait.
  /// </summary>
  private IEnumerator m_InitFunc;
	// === property ==========================================================
  public bool IsEnd { get { return (this.m_Status == Status.End); } }

	// === method ============================================================

	public override void Init(Api.CreateInstanceArg arg)
	{
		base.Init(arg);
		this.m_bIsCanFocus = (true);
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();

		GuiManager.Instance.SetPrevMenuFinish();
	}

  /// <summary>
  /// Returns true (input blocked) in every state except WaitSelect and WaitSkillSelect, and in
  /// those two too when the Android back key is heading home.
  /// </summary>
  bool _IsUserDisable()
  {
    switch( this.m_Status )
    {
    case Status.WaitSelect:
    case Status.WaitSkillSelect:
      bool bIsToHomeFlow = GuiManager.Instance.IsAndroidBackKeyToHome();
      if( bIsToHomeFlow )
      {
        return true;
      }
      return false;
    }

    return true;
  }


	/// <summary>
	/// Tab buttons work only in WaitSelect; bEnableCollision is left unchanged.
	/// </summary>
	public override bool IsEnableTabButton( ref bool bEnableCollision )
	{
		switch( this.m_Status )
		{

		case Status.WaitSelect:
			return (true);
		}

		return (false);
	}

  /// <summary>
  /// After each block of setup it checks Util.s_InitTimer.IsStep(); when that is true it yields one
  /// frame and restarts the timer, so the build can span several updates.
  /// </summary>
  public IEnumerator _InitFunc()
  {
		Util.ConsoleLogSeparator();
    Util.ConsoleLog( (MainLoop.IsTTY() == false) ? string.Empty : "GuiJobCardMenu._InitFunc() Begin");
		Util.ConsoleLogSeparator();

		Util.s_InitTimer.Start();
    m_TitleObj = GetLayoutControl( 0 );

		UILabel pTitleLabel = Util.GetComponent<UILabel>( m_TitleObj, "Label_Title" );
		string nMainMenuTitle = GuiManager.Instance.GetMainMenuTitleTextId( GuiManager.MenuMode.JobCard );

		Util.SetText( pTitleLabel, Util.GetGuiText( nMainMenuTitle ), true );
    
    GameObject go = CreateControl( GuiManager.ResourcePack.ResidentPack, 
        GuiManager.ResidentResource.g_LayoutJobCardMain, null, 
        new CreateControlInstanceArg( gameObject, 1 ));
    GuiProduct cmp= go.GetComponent<GuiProduct>();
    m_MainProduct = cmp;
    cmp.SetupShowHideLayoutControl( true, 0.25f, 0.25f );

    if( Util.s_InitTimer.IsStep() )
    {
      yield return( null );
      Util.s_InitTimer.Start();
    }

		go = cmp.GetLayoutControl( "UniqueName_12" );
		if( go )
		{
			this.m_LeftRightArrow = new GuiBaseList.LeftRightArrow( go );
		}

    go = cmp.GetLayoutControl( "Scroll01" );
    // List callbacks are bound by method name through EventDelegate, so __OnCardClick and
    // __OnCardLongPress must keep those names.
    this.m_JobCardList = go.AddComponent<GuiJobCardList>();
    this.m_JobCardList.Create( Api.GetResource(GuiManager.ResourcePack.ResidentPack,
                                               GuiManager.ResidentResource.g_CardFrameThumbnail.ToString() ));
    this.m_JobCardList.m_OnClickButton.Add( new EventDelegate( this, "__OnCardClick" ) );
    this.m_JobCardList.m_OnLongPressItem.Add( new EventDelegate( this, "__OnCardLongPress" ) );
		if( this.m_LeftRightArrow.HasValue )
		{
			this.m_JobCardList.leftRightArrow = this.m_LeftRightArrow;
		}

    if( Util.s_InitTimer.IsStep() )
    {
      yield return( null );
      Util.s_InitTimer.Start();
    }

    go = cmp.GetLayoutControl( "Button01" );
    // Also bound by name, to __OnShowSkillClick; the button is hidden in trial mode.
    Util.SetUpButton( go, gameObject, "__OnShowSkillClick", "$jobcard_001", "Button" );
    Util.SetActive( go, !Ixrelin.App.Api.IsTrialMode() );

    go = cmp.GetLayoutControl( GuiLayoutControl.GetUniqueName( 11 ) );
    if( go )
    {
      m_JobNameLabel = go.GetComponentInChildren<UILabel>();
    }

    if( Util.s_InitTimer.IsStep() )
    {
      yield return( null );
      Util.s_InitTimer.Start();
    }

    // Borrows the window owned by GuiSkillSheetMenu, so that product must be available when init
    // reaches this point.
    m_SkillSheetWindow = GuiManager.Instance.GetProduct<GuiSkillSheetMenu>().skillSheetWindow;
    Util.ConsoleLogSeparator();
    Util.ConsoleLog((MainLoop.IsTTY() == false) ? string.Empty : "GuiJobCardMenu._InitFunc() End");
    Util.ConsoleLogSeparator();
  }

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
    switch( this.m_Status )
    {
      case Status.Init:
      {
        m_InitFunc = _InitFunc();
        this.m_Status = Status.InitWait;
      }
      break;
      case Status.InitWait:
      {
        // The loop body returns at once, so this acts as one step per frame; once the enumerator
        // finishes, control moves to BeginMenu.
        while( m_InitFunc.MoveNext() )
        {
          return;
        }
        m_Status = Status.BeginMenu;
      }
      break;
      case Status.WaitBuildList:
      {
        ShowHideLayoutControl( true, false );
        _ShowHideSkillSheetWindow( false );

        this.m_JobCardList.ReBuild(true);
        DbManager.JobCardInfo current_job_card = Util.GetCurrentJobCard();
        // Without this, a current card equal to the last shown one would make _UpdateJobInfo
        // return early and skip reloading the viewer.
        this.m_CurrentJobCard = null;			//更新のためにNULLを設定
        this.m_JobCardList.SetCurrent( current_job_card );
        _UpdateJobInfo( current_job_card );
        // _UpdateJobInfo sets WaitLoadChara on success, but this assignment replaces it, so
        // startup goes through WaitShow and SetBgActive, not the idle action step.
        this.m_Status = Status.WaitShow;
      }
      break;
      case Status.WaitShow:
      {
        // Waits until the viewer exists and the skill sheet window has finished hiding before
        // taking the card detail reference and marking the list changed.
        if( m_CharaViewer.IsCreated()==false )
        {
          return;
        }
        if( false == m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl( false ) )
        {
          return;
        }

        m_CardDetailInfo = GuiManager.Instance.cardDetail;

        NGUITools.MarkParentAsChanged(this.m_JobCardList.gameObject);
        Util.SetMarkAsChanged(this.m_JobCardList.gameObject);
        GuiManager.Instance.SetNextMenuFinish();

        this.m_Status = Status.SetBgActive;
      }
      break;
      case Status.SetBgActive:
      {
        m_CharaViewer.SetBgActive();
        this.m_Status = Status.WaitSelect;
      }
      break;
      case Status.WaitSelect: break;
      case Status.WaitHide:
      {
        // Entered from OnHide; the viewer is deleted only after this product's hide animation
        // ends.
        if( false == IsHideLoop )
        {
          return;
        }
        if( m_CharaViewer!=null )
        {
          m_CharaViewer.Delete();
        }
        this.m_Status = Status.WaitUnLoadResource;
      }
      break;
      case Status.WaitUnLoadResource:
      {
        if( m_CharaViewer!=null )
        {
          // The viewer is destroyed only after its resources report unloaded.
          if( m_CharaViewer.IsUnLoaded()==false )
          {
            return;
          }
		      GuiCharaViewer.Destroy( ref m_CharaViewer );
        }
		    m_JobCardList.ClearNewFlag();
        if( Ixrelin.Db.Api.IsNeedSyncCardDeck( false ) )
        {
          m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand( NetworkManager.execCommandCoordinate, "CardDeck" );
        }
        this.m_Status = Status.WaitCommand;
      } break;
      case Status.WaitCommand:
      {
        // Stays here while the queued sync task still exists.
        if( true == Util.IsExistTaskId( ref m_TaskId ) )
        {
          return;
        }
		    // If the connection check fails, the state stays WaitCommand and is checked again on
		    // the next frame.
		    if( _CheckNetworkConnection() )
        {
          _SleepProductCheckCache();
          this.m_Status = Status.End;
        }
      } break;



    case Status.WaitCardPreviewBegin:
    {
      // The main layout and title are hidden only once the detail menu has loaded its resources.
      if( m_CardDetailInfo.IsLoadResource() )
      {
        _OnSwitchCardDetail(true);
        m_Status = Status.WaitCardPreviewEnd;
      }
    } break;

    case Status.WaitCardPreviewEnd:
    {
      // After the detail menu unloads, the layout comes back and selection resumes.
      if( m_CardDetailInfo.IsUnLoadResource() )
      {
        _OnSwitchCardDetail( false );
        m_Status = Status.WaitSelect;
      }
    } break;



		//================================================
		// スキルシート選択状態
		//================================================
		case Status.ToSkillFlow:
		{
      _ShowHideSkillSheetWindow( true );

			this.m_Status = Status.WaitMainHide;
		} break;

		case Status.WaitMainHide:
		{
			// The main layout is deactivated only after its hide loop completes;
			// _ShowHideSkillSheetWindow(false) reactivates it later.
			if( false == m_MainProduct.IsShowHideLoopLayoutControl( false ) )
			{
				return;
			}

			Util.SetActive( this.m_MainProduct.gameObject, false );

			this.m_Status = Status.WaitSkillShow;
		} break;

		case Status.WaitSkillShow:
		{
			if( false == m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl( true ) )
			{
				return;
			}
      m_SkillSheetWindow.skillSheetList.SetActiveTab();

			this.m_Status = Status.WaitSkillSelect;
		} break;

		// Only polls the connection; the way back to the main flow is OnBackButtonClick setting
		// ToMainFlow.
		case Status.WaitSkillSelect:
		{
      if( _CheckNetworkConnection() )
      {
      }
		} break;

		case Status.ToMainFlow:
		{
      _ShowHideSkillSheetWindow( false );

			this.m_Status = Status.WaitSkillHide;
		} break;

		case Status.WaitSkillHide:
		{
			if( false == m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl( false ) )
			{
				break;
			}
      // Refreshes the card list after the skill sheet closes, before the main layout shows.
      m_JobCardList.UpdateInfo();

			this.m_Status = Status.WaitMainShow;
		} break;

		case Status.WaitMainShow:
		{
			if( false == m_MainProduct.IsShowHideLoopLayoutControl( true ) )
			{
				break;
			}
      m_Status = Status.WaitSelect;
		} break;



    case Status.BeginMenu:
    // A new viewer is created on each BeginMenu, and the hide path destroys it.
    m_CharaViewer = GuiCharaViewer.Create( gameObject );
    m_CharaViewer.m_BgName = "fa9011";
    m_Status = Status.WaitBuildList;
    break;

    case Status.WaitLoadChara:
    {
      // Waits for the character to load, then plays an idle action on the third actor of the
      // player's menu actor.
      if( !m_CharaViewer.IsCharaLoaded() )
      {
        return;
      }
			AppActor actor = AppManager._i.appActorManager.FindActor(Ixrelin.Db.Api.GetPlayerName() + "_menu");
			// If the actor is missing or is not a MenuActor, the state stays WaitLoadChara and the
			// lookup is retried next frame.
			if (actor != null)
			{
				MenuActor chara = actor.actors[2] as MenuActor;
				if (chara != null)
				{
					chara.PlayAction_ToIdle("z_menu1");
					m_Status = Status.WaitSelect;
				}
			}
    } break;
  }
}

  /// <summary>
  /// Skips Init, so it relies on the controls that _InitFunc has already built.
  /// </summary>
  public void BeginMenu()
  {
    _WakeUpProduct();
    m_Status = Status.BeginMenu;
  }

	protected override void OnHide()
	{
		base.OnHide();
		GuiManager.Instance.MainMenuShowHideBackButton( false );

		this.m_Status = Status.WaitHide;
	}

  void _ShowHideSkillSheetWindow( bool bIsShow )
  {
    // Showing displays the window for m_CurrentJobCard and the back button and hides the main
    // layout; hiding reactivates the main object before its show animation starts.
    m_SkillSheetWindow.ShowHideWindow( bIsShow, m_CurrentJobCard );
    if( bIsShow )
    {
    }
    else
    {
      Util.SetActive( m_MainProduct.gameObject, true );
    }
    GuiManager.Instance.MainMenuShowHideBackButton( bIsShow );
    m_MainProduct.ShowHideLayoutControl( !bIsShow, false );
  }


  bool _SelectJobInfo( GuiCardThumbnailList.Item item )
  {
    // A null item returns false and selects nothing.
    if( item == null )
    {
      return false;
    }
    DbManager.JobCardInfo card_info = item.itemInfo.JobCard;
    item.CardDisplayItem.IsNew = false;
    this.m_JobCardList.SetCurrent( card_info );
    return _UpdateJobInfo( card_info );
  }
  bool _UpdateJobInfo( DbManager.JobCardInfo curCard )
  {
    if( curCard == null )
    {
      return false;
    }
    // Reselecting the shown card returns true without reloading.
    if( curCard == m_CurrentJobCard )
    {
      return true;
    }
    bool bIsFirstInfo = (m_CurrentJobCard == null);
		DbManager.JobCardInfo current_job_card = (bIsFirstInfo) ? curCard : m_CurrentJobCard;

    float fFadeTime = 0.5f;
    // If the viewer refuses the load, the function returns false and the label, new flag and
    // current card stay unchanged.
    if( !m_CharaViewer.SetLoadChara( curCard.getJobCard().getCharaId(), curCard.getJobCard().getPurpose() ) )
    {
      return false;
    }
    Util.SetText( m_JobNameLabel, Util.GetGuiText( curCard.getJobCard().getJobNameTextId() ), true );

    Util.ClearNewFlag( curCard );
    m_CurrentJobCard = curCard;
    m_Status = Status.WaitLoadChara;
    return true;
  }

	// カード詳細画面の切り替え
	private void _OnSwitchCardDetail( bool bIsShow )
	{
		// Cast to MonoBehaviour so the component overload of SetActive is used.
		Util.SetActive((MonoBehaviour)m_MainProduct, !bIsShow );
		Util.SetActive(m_TitleObj, !bIsShow );
		m_CardDetailInfo.AutoFadeIn = ( true );
	}

  public override bool OnBackButtonClick()
  {
    switch( this.m_Status )
    {
      case Status.WaitSkillSelect:
      {
        // In WaitSkillSelect the back button returns to the main flow only when the window itself
        // is at its selection step; otherwise base handling applies.
        if( m_SkillSheetWindow.status == GuiSkillSheetWindow.Status.WaitSkillSelect )
        {
          this.m_Status = Status.ToMainFlow;
          return true;
        }
      } break;
      case Status.WaitCardPreviewEnd:
      {
      } break;
    }

    return base.OnBackButtonClick();
  }

  void __OnCardClick()
  {
    Util.ConsoleLog(  MainLoop.IsTTY() == false? string.Empty : "__OnCardClick()");
    if( _IsUserDisable() )
    {
      return;
    }
    GuiCardThumbnailList.Item cardItem = m_JobCardList.GetSelectItem();
    // A successful select plays the cursor sound; a failed select on a question card plays the
    // error sound.
    if( _SelectJobInfo( cardItem ) )
    {
      Api.PlaySE( Cmn.SoundEffectKind.system_se_cursor_01 );
    }
    else
    if( cardItem.CardDisplayItem.IsQuestion )
    {
      Api.PlaySE( Cmn.SoundEffectKind.system_se_error_01 );
    }
  }

  void __OnCardLongPress()
  {
    Util.ConsoleLog(  MainLoop.IsTTY() == false? string.Empty : "__OnCardLongPress()");
    if( _IsUserDisable() )
    {
      return;
    }
    GuiCardThumbnailList.Item item = m_JobCardList.GetSelectItem();
    // A preview is started only when ShowCardDetail accepts the item; WaitCardPreviewBegin then
    // waits for its resources.
    if( m_CardDetailInfo.ShowCardDetail( item.itemInfo, false ) )
    {
      Api.PlaySE( Cmn.SoundEffectKind.system_se_decision_01 );
      m_Status = Status.WaitCardPreviewBegin;
    }
  }

	private void __OnShowSkillClick()
	{
    Util.ConsoleLog(  MainLoop.IsTTY() == false? string.Empty : "__OnShowSkillClick()");

    switch( this.m_Status )
    {
      // Allowed from WaitSelect, and also from WaitLoadChara while a character is still loading.
      case Status.WaitSelect:
      case Status.WaitLoadChara:
      {
        // In trial mode the button is hidden, and this plays the error sound if it is still
        // pressed.
        if( Ixrelin.App.Api.IsTrialMode() )
        {
          Api.PlaySE( Cmn.SoundEffectKind.system_se_error_01 );
          return;
        }
        bool bIsToHomeFlow = GuiManager.Instance.IsAndroidBackKeyToHome();
        if( bIsToHomeFlow )
        {
          return;
        }
      } break;
      default: return;
    }
    this.m_Status = Status.ToSkillFlow;
    Api.PlaySE( Cmn.SoundEffectKind.system_se_decision_01 );
	}
}
