/*
 * Builds and tears down the field menu's GUI. OnAwakeProduct caches layout controls, labels and
 * buttons in member fields, moves the top bar and ring menu under a new "__FieldMenuLayer" object,
 * and creates the countdown, tab-button and return-to-player controls. changeMainMenuLeftCallback
 * runs once at the end of awake, is subscribed in OnStartProduct and is unsubscribed in
 * OnDestroyProduct. OnFallThroughClick handles taps that no control consumed, and
 * callbackCreateTutorial maps the tutorial step to a tutorial screen; both write the shared
 * m_Status.
 */
using UnityEngine;
using Gui = Ixrelin.Gui;

public partial class GuiFieldMenu : GuiProduct
{
  /// <summary>
  /// Steps here depend on order: m_MapScrollMenu must be found before the map block uses it,
  /// m_MenuLayer must exist before controls are parented to it, and both side-aligned buttons must
  /// exist before changeMainMenuLeftCallback runs near the end.
  /// </summary>
  protected override void OnAwakeProduct()
  {
    // size is the current screen size; its x value sets the map panel's clip width below.
    var size = Ixrelin.Gui.Util.GetScreenSize();
    var fullSize = Ixrelin.Gui.Util.GetFullHDSize();
    _stampDrawBaseObject = new GameObject("_stampDrawBaseObject");
    // Parenting the stamp base under this object keeps it inside this menu's hierarchy.
    _stampDrawBaseObject.transform.parent = gameObject.transform;

    var regionName = Ixrelin.Db.Api.GetRegionName();
    var regionData = Ixrelin.DataSheet.SheetData2.Find(regionName);

    m_NavigationMapSprite = Ixrelin.Gui.Util.GetComponent<GuiNavigationMapSprite>(gameObject, "UISprite(Map)");
    // The drag-event mask is created at depth 1020 and starts disabled.
    m_FootHoldCollisionMask = Ixrelin.Gui.Util.CreateMouseDragEvent(gameObject);
    m_FootHoldCollisionMask.SetDepth(1020);
    m_FootHoldCollisionMask.SetEnable(false);

    // ワールドマップ本体
    m_ViewSprite = GetLayoutControl(0);
    _SetupLayoutControl(m_ViewSprite);
    var surface = m_ViewSprite.GetComponent<GuiViewSurfaceSprite>();
    // The view surface component is turned off whenever the layout control carries one.
    if ( surface )
    {
      surface.enabled = false;
    }
    m_RegionMapIconRoot = new GameObject("__RegionMapRoot");
    // Region map icons hang under the navigation map sprite, so they follow it when the map moves.
    Ixrelin.Effect.Util.SetParent(m_RegionMapIconRoot, m_NavigationMapSprite.gameObject, true);

    {
      // The map block below dereferences m_MapScrollMenu, so it relies on this lookup succeeding.
      var o = Ixrelin.Gui.Util.FindAllChildren(gameObject, "g_ScrollMenuItem");
      if ( o )
      {
        m_MapScrollMenu = o.gameObject;
      }
    }

    m_MapSprite = GetLayoutControl(1);
    _SetupLayoutControl(m_MapSprite);
    if ( m_MapSprite )
    {
      m_NavigationMapScrollView = m_MapSprite.GetComponentInChildren<UIScrollView>();
      m_NavigationMapScrollView.IsRegionMap = true;
      m_NavigationMapScrollView.dragEffect = UIScrollView.DragEffect.Momentum;
      m_NavigationMapScrollView.ScaleSpeed = Ixrelin.Field.Api.GetResidentFloat( "RegionMapScaleSpeed", 0.003f );

      m_NavigationMapPanel = m_NavigationMapScrollView.gameObject.GetComponent<UIPanel>();

      // The scroll menu is detached, the dummy is parented under the menu's old parent, and the
      // menu is then re-attached. The dummy therefore becomes a sibling that sits just before the
      // scroll menu.
      var dummyParent = Gui.GuiManager.Instance.CreateGameObject ( "__ListSizeDummy" );
      var mapScrollMenuParent = m_MapScrollMenu.transform.parent.gameObject;
      m_MapScrollMenu.transform.parent = null;
      Ixrelin.Effect.Util.SetParent ( dummyParent, mapScrollMenuParent, true );
      m_MapScrollMenu.transform.parent = mapScrollMenuParent.transform;
      // The dummy widget copies the navigation map sprite's width and height, and it is
      // deactivated after being positioned.
      _dummyWidget = dummyParent.AddComponent<UIWidget>();
      _dummyWidget.width = m_NavigationMapSprite.width;
      _dummyWidget.height = m_NavigationMapSprite.height;
      m_NavigationMapScrollView.GuiConsiderInactive = true;
      m_NavigationMapScrollView.GuiConsiderInactiveOnce = true;

      // Both objects share a parent, so copying the local position puts the dummy exactly where
      // the scroll menu is.
      dummyParent.transform.localPosition = m_MapScrollMenu.transform.localPosition;
      Ixrelin.Gui.Util.SetActive(dummyParent,false);
      AddComponentList<UIWidget> ( m_NavigationMapPanel.gameObject, ref _widgetList, IsTrue );

      // clipRange is a struct, so it is copied, edited and assigned back. For example, a 1920-wide
      // screen gives a clip width of 1922.
      var v = m_NavigationMapPanel.clipRange;
      v.z = size.x + 2.0f; // クリップ幅を画面幅の長さに合わせる
      m_NavigationMapPanel.clipRange = v;

      m_NavigationMapPanel.generateNormals = false;
      m_NavigationMapPanel.alwaysOnScreen = false;
    }
    {
      float size2 = Ixrelin.Field.Api.GetResidentFloat( "RegionMapIconSize", 100.0f );
      // The configured icon size is stored squared. For example, the default of 100 is stored as
      // 10000.
      m_SqrtRegionMapIconSize = size2 * size2;
      _maxScale = Ixrelin.Field.Api.GetResidentFloat ( "RegionMapScaleMax", 3.0f );
    }
    // ツギクルバナーバー( 携帯アイコン含む )
    m_TopBar = GetLayoutControl("UniqueName_02");
    Ixrelin.Gui.Api.SetupSort(m_TopBar, 30);
    if ( m_TopBar )
    {
      // The stamina skin and the labels below are built from the top bar, so all of them depend on
      // m_TopBar having been found.
      m_StaminaSkin = new Ixrelin.Gui.StaminaSkin(m_TopBar);

      {
        m_LabelLevel = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_Level");
        m_LabelName = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_Name");
        m_LabelMagicStone = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_Crystal");
        m_LabelGil = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_gil");
        m_JobIcon = Ixrelin.Gui.Util.GetComponent<UISprite>(m_TopBar, "Sprite_Job_icon");
        // These two labels get fixed captions from the text keys. They are set once here and never
        // updated.
        Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_Gil2"),
            Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Util.GetServiceWorldWideNullText( "$btl_info_12" ) ), true );
        Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(m_TopBar, "Label_Crystal2"),
            Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Util.GetServiceWorldWideNullText( "$shop_info_001" ) ), true );
        var o = Ixrelin.Gui.Util.FindAllChildren(m_TopBar, "g_ProgressBarControl");
        if ( o )
        {
          // STAMINA
          m_StaminaProgressBarControl = o.gameObject;
          m_StaminaSliderInfo = new Ixrelin.Gui.SliderInfo(m_StaminaProgressBarControl);
          var label_Stamina = Ixrelin.Gui.Util.GetComponent<UILabel>(m_StaminaProgressBarControl, "Label_Stamina");
          // When the service is worldwide, the stamina caption is left empty.
          Ixrelin.Gui.Util.SetText(label_Stamina, Gui.GuiManager.Instance.IsServiceWorldWide() ? Gui.Util.GetGuiText( string.Empty ) :
                                                                                                         Gui.Util.GetGuiText( Gui.Constants.TextLabel.Stamina ), true );
          m_LabelStaminaCost = Ixrelin.Gui.Util.GetComponent<UILabel>(m_StaminaProgressBarControl, "Label_StaminaCost");
          UISprite sprite = Gui.Util.GetComponent<UISprite> ( o.gameObject, "Control - Simple Progress Bar" );
          // The effect anchor sits half the bar sprite's width along x from the sprite's origin.
          // For example, a 300-wide bar puts it at x = 150.
          GameObject obj = Gui.GuiManager.Instance.CreateGameObject ( "__StaminaEffObj" );
          Ixrelin.Effect.Util.SetParent ( obj, sprite.gameObject, true );
          obj.transform.localPosition = new Vector3 ( sprite.width / 2, 0.0f, 0.0f );
          m_StaminaEffObj = obj;
        }

        {
          var o2 = Ixrelin.Gui.Util.FindAllChildren(m_TopBar, "Sprite_obi_Crystal");
          if ( o2 )
            m_FairyStoneButton = o2.gameObject;

          var o3 = Ixrelin.Gui.Util.FindAllChildren(m_TopBar, "Sprite_obi_Gil");
          if ( o3 )
            m_GillButton = o3.gameObject;
        }

        // マルチ編成ボタン.
        m_StaminaButtonObj = Gui.Util.FindAllChildrenGameObject ( m_TopBar, "Stamina_Button", true );
        if ( m_StaminaButtonObj )
        {
          // Clicks on the stamina button are routed to "__OnClickStaminaToggle" on this object.
          Gui.Util.SetUpButton ( m_StaminaButtonObj, gameObject, "__OnClickStaminaToggle", string.Empty, m_StaminaButtonObj.name );
          // Slot 0 holds the "Single" child and slot 1 holds the "Multi" child. SetDeckType is
          // then called with the manager's current single-deck flag.
          m_StaminaButtonToggleObj = new GameObject[2];
          m_StaminaButtonToggleObj[0] = Gui.Util.FindAllChildrenGameObject ( m_StaminaButtonObj, "Single", true );
          m_StaminaButtonToggleObj[1] = Gui.Util.FindAllChildrenGameObject ( m_StaminaButtonObj, "Multi", true );
          // The button stays visible only while party battle is enabled.
          Gui.Util.SetActive ( m_StaminaButtonObj, Ixrelin.Db.Api.IsEnablePartyBattle () );
          SetDeckType ( Gui.GuiManager.Instance.IsSingleDeck );
        }
      }
    }
    ShowHideFieldStatus(false);

    GameObject fieldLayer = Ixrelin.Gui.GuiManager.Instance.GetPanel( Gui.Constants.PanelKind.FieldMenu );
    UIPanel origPanel = fieldLayer.GetComponent<UIPanel>();
    m_MenuLayerPanel = origPanel;

    // The new layer is a child of the field-menu panel with its scale reset to one. The top bar,
    // status menu, ring menu and the created controls are all placed under it.
    m_MenuLayer = new GameObject("__FieldMenuLayer");
    Ixrelin.Effect.Util.SetParent(m_MenuLayer, fieldLayer, true);
    m_MenuLayer.transform.localScale = Vector3.one;
    // Moving the top bar here puts it inside the layer that OnDestroyProduct passes to
    // UnInstantiate.
    Ixrelin.Effect.Util.SetParent( m_TopBar, m_MenuLayer, true );

    GameObject newObj = CreateControl( Gui.GuiManager.ResourcePack.ResidentPack,
                                       Gui.GuiManager.ResidentResource.g_LayoutStatusMenu.ToString(),
                                       "__PlayerStatus",
                                       new CreateControlInstanceArg( m_MenuLayer, 200 ) );
    // When the status menu was created, it is marked to hide on deactivate and then starts
    // inactive.
    if ( newObj )
    {
      var gui = newObj.GetComponent<GuiProduct>();
      gui.SetHideDeactive(true);
      m_PlayerStatus = newObj;
      Ixrelin.Gui.Util.SetActive(newObj, false);
    }

    {
      GameObject newObj02 = GetLayoutControl(4);
      m_RingMenu = newObj02;
      // The sub-menu layer is created only when layout control 4 exists. It is parented to the
      // field panel directly rather than to m_MenuLayer.
      if ( m_RingMenu )
      {
        GuiProduct gui = m_RingMenu.GetComponent<GuiProduct>();
        Vector2 tempSize = Ixrelin.Gui.Util.GetScreenSize();
        gui.SetHideDeactive(true);

        Gui.Api.SetupSort ( m_RingMenu, 100 );

        Ixrelin.Effect.Util.SetParent(m_RingMenu, m_MenuLayer, true);
        m_SubMenuLayer = new GameObject("__SubMenuLayer");
        Ixrelin.Effect.Util.SetParent(m_SubMenuLayer, fieldLayer, true);

        Ixrelin.Gui.Util.SetActive(m_RingMenu, false);
      }
    }

    // 移動後、ルート位置に戻るまでのカウントダウン表示.
    float lw = Ixrelin.Gui.Util.GetFullHDSize().x;
    float bl = Ixrelin.Gui.Util.GetScreenSize().x;
    // cx is half of the screen width that exceeds the full-HD width. For example, 2400 − 1920
    // gives cx = 240; a narrower screen makes it negative.
    float cx = (bl - lw) * 0.5f;
    // The countdown control exists only in regions whose cost value is 1 or 6; in other regions
    // _restTimer stays unset.
    if ( regionData.GetCost() == 1 || regionData.GetCost() == 6 )   // 1:ボーナスタウン, 6:プレイアドーム
    {
      _restTimer = CreateControl( Gui.GuiManager.ResourcePack.ResidentPack,
                                          Gui.GuiManager.ResidentResource.g_LayoutFieldBonusTimeCount.ToString(),
                                          "__BonusRegionRestTime",
                                          new CreateControlInstanceArg( m_MenuLayer, 10 ) );
      var gui = Gui.Util.GetProduct<GuiProduct>( _restTimer );
      var sprite = gui.GetLayoutControl( "FieldBlackbg" );
      // ローカライズで変更.
      var labelCount = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Count" );
      var labelTitle = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Title" );
      _labelTimeValue0 = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Time2" );
      _labelTimeValue1 = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Time1" );
      _labelTimeString0 = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Unit2" );
      _labelTimeString1 = Gui.Util.GetComponent<UILabel> ( sprite, "Label_Unit1" );
      Gui.Util.SetText ( labelCount, Gui.Util.GetGuiText( "$field_info_39" ), true );
      if ( regionData.GetCost() == 1 ) // ボーナスタウン.
        Gui.Util.SetText ( labelTitle, Gui.Util.GetGuiText( "$field_info_36" ), true );
      else if ( regionData.GetCost() == 6 ) // プレイアドーム.
        Gui.Util.SetText ( labelTitle, Gui.Util.GetGuiText( "$fld_plei_001" ), true );

      Vector3 lp = _restTimer.transform.localPosition;
      // The timer is shifted right by cx so it keeps its place relative to the full-HD layout.
      _restTimer.transform.localPosition = new Vector3 ( lp.x + cx, lp.y, lp.z );
      // Passing true also collects widgets on inactive children.
      _restTimerWidgets = _restTimer.gameObject.GetComponentsInChildren<UIWidget>( true );
    }

    _telepoButtonObject = CreateControl( Gui.GuiManager.ResourcePack.ResidentPack,
                                         Gui.GuiManager.ResidentResource.g_LayoutFieldTelepoButton.ToString(),
                                         "__TelepoButton",
                                         new CreateControlInstanceArg( m_MenuLayer, 10 ) );
    var telepoButtonProduct = Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
    var sprite2 = telepoButtonProduct.GetLayoutControl( "FieldBlackbg" );

    // The array holds two tabs, and index 0 starts shown while index 1 starts hidden. Both tabs
    // send clicks to "__OnSwitchTelepoClick".
    _telepoTab = new GameObject[]
    {
      Gui.Util.FindAllChildrenGameObject(sprite2, "Tab01", false)
      , Gui.Util.FindAllChildrenGameObject(sprite2, "Tab02", false)
    };

    foreach( var t in _telepoTab)
    {
      if( sprite2 != null )
      {
        Ixrelin.Gui.Util.SetUpButton( t, gameObject, "__OnSwitchTelepoClick", "", "Button" );
      }
    }

    Ixrelin.Gui.Util.SetActive ( _telepoTab[1], false );
    Ixrelin.Gui.Util.SetActive ( _telepoTab[0], true );

    // ブリンク用のついーんのハンドルを取得.
    _telepoTweenAlphaShowLoop = new TweenAlpha[4];
    var tab01 = _telepoTab[0].transform.Find ( "Button" ).gameObject;
    _telepoTweenAlphaShowLoop[0] = _FindTweenAlphaShowLoop ( tab01.transform.Find ( "SlicedSprite1" ).gameObject.GetComponents<TweenAlpha>() );
    _telepoTweenAlphaShowLoop[1] = _FindTweenAlphaShowLoop ( tab01.transform.Find ( "Base" ).gameObject.GetComponents<TweenAlpha>() );
    var tab02 = _telepoTab[1].transform.Find ( "Button" ).gameObject;
    _telepoTweenAlphaShowLoop[2] = _FindTweenAlphaShowLoop ( tab02.transform.Find ( "SlicedSprite2" ).gameObject.GetComponents<TweenAlpha>() );
    _telepoTweenAlphaShowLoop[3] = _FindTweenAlphaShowLoop ( tab02.transform.Find ( "Base" ).gameObject.GetComponents<TweenAlpha>() );

    // 現在地に戻るボタン.
    _toPlayerButtonObject = CreateControl( Gui.GuiManager.ResourcePack.ResidentPack,
                                           Gui.GuiManager.ResidentResource.g_LayoutFieldPlaceButton.ToString(),
                                           "__toPlayerButton",
                                           new CreateControlInstanceArg( m_MenuLayer, 10 ) );
    var toPlayerButtonProduct = Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
    var toPlayerSprite = toPlayerButtonProduct.GetLayoutControl( "FieldBlackbg" );
    Ixrelin.Gui.Util.SetUpButton( toPlayerSprite, gameObject, "__OnToPlayerClick", "", "Button" );

    Vector3 basePosition = _toPlayerButtonObject.transform.localPosition;
    _toPlayerButtonObject.transform.localPosition = new Vector3 ( basePosition.x + cx, basePosition.y, basePosition.z );

    // This applies the initial left or right placement. It replaces the x positions of both
    // side-aligned controls, including the cx shift just made.
    changeMainMenuLeftCallback();

    base.OnAwakeProduct();
  }

  /// <summary>
  /// Returns the first tween whose action is ShowLoop. It returns null if none matches or if the
  /// array is empty.
  /// </summary>
  TweenAlpha _FindTweenAlphaShowLoop ( TweenAlpha[] tweenAlphas )
  {
    for ( int i = 0; i < tweenAlphas.Length; ++i )
    {
      if ( tweenAlphas[i].m_GuiAction == Ixrelin.Gui.Constants.Action.ShowLoop )
        return tweenAlphas[i];
    }
    return null;
  }

  /// <summary>
  /// lr is -1 when the main menu is on the left and +1 otherwise. Each control's x becomes cx·lr,
  /// and its root and "FieldBlackbg" sprite get an x scale of lr. For example, with cx = 240 and
  /// the menu on the left, x becomes -240.
  /// </summary>
  public void changeMainMenuLeftCallback()
  {
    // バナーやボタンを写す座標を持つ基礎画像の横幅と、端末で自由になる横幅。中央専用ボタンの片寄せは端末での横幅自由分の半分だ。
    // バナー自体は1280前提でないと行けないのに、UIRoot1文しかつないでない通常版だとScalingFitting出来ないので、ハードコードでここやるしかない。
    float lw = Ixrelin.Gui.Util.GetFullHDSize().x;
    float bl = Ixrelin.Gui.Util.GetScreenSize().x;
    float cx = (bl-lw)*0.5f;

    float lr = Gui.GuiManager.Instance.IsMainMenuLeft ? -1.0f : 1.0f;

    // 中央専用ボタン。
    if ( _telepoButtonObject != null )
    {
      var _telepoButtonProduct = Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
      var _telepoSprite = _telepoButtonProduct.GetLayoutControl ( "FieldBlackbg" );
      _telepoSprite.transform.localScale = new Vector3 ( lr, 1.0f, 1.0f );
      _telepoButtonObject.transform.localScale = new Vector3 ( lr, 1.0f, 1.0f );
      Vector3 lp = _telepoButtonObject.transform.localPosition;
      _telepoButtonObject.transform.localPosition = new Vector3 ( cx * lr, lp.y, lp.z );
    }

    // プレイヤー位置に戻るボタン。
    if ( _toPlayerButtonObject != null )
    {
      var _toPlayerButtonProduct = Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
      var _toPlayerSprite = _toPlayerButtonProduct.GetLayoutControl ( "FieldBlackbg" );
      _toPlayerSprite.transform.localScale = new Vector3 ( lr, 1.0f, 1.0f );
      _toPlayerButtonObject.transform.localScale = new Vector3 ( lr, 1.0f, 1.0f );
      Vector3 lp = _toPlayerButtonObject.transform.localPosition;
      _toPlayerButtonObject.transform.localPosition = new Vector3 ( cx * lr, lp.y, lp.z );
    }
  }

  protected override void OnStartProduct()
  {
    SetupFallThroughClick(false);
    // This subscription is paired with the removal in OnDestroyProduct. Without that removal, the
    // manager would keep calling into a destroyed menu.
    Gui.GuiManager.Instance.changeMainMenuLeftCallback += changeMainMenuLeftCallback;
  }

  protected override void OnDestroyProduct()
  {
    // Tears down the layer holding the top bar, menus and created controls together.
    Ixrelin.Gui.Api.UnInstantiate(m_MenuLayer, false);
    Gui.GuiManager.Instance.changeMainMenuLeftCallback -= changeMainMenuLeftCallback;
  }

  protected override void OnFallThroughClick()
  {
    // The handler name is logged only on TTY; otherwise an empty string is passed.
    Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty);

    // Only WaitSelect does any work; WaitShortCutSelect and every other status leave the click
    // unhandled.
    switch(m_Status)
    {
    case Status.WaitShortCutSelect: break;
    case Status.WaitSelect:

      // 移動メニューが表示されていない状態でウエイトセレクト中だったら
      if (IsClickableWithMainManu() && Ixrelin.Field.Api.IsEnableOuterPlayer() && // IsEnableOuterPlayerはロード中などの条件で false になる
          !IsTapTelepoTarget() && !Ixrelin.Field.Api.IsFieldFootHold() )
      {
        {
          Ixrelin.Field.OuterPlayer p02 = null;
          Ixrelin.Field.OuterPlayer p01 = null;
          Ixrelin.Field.OuterPlayer p00 = null;
          // GetPlayer fills three slots, and only p02 and p01 are read below.
          Ixrelin.Field.FieldManager.Instance.outerPlayerManager.GetPlayer ( out p02, out p01, out p00 );

          Ixrelin.Db.DbManager.OuterPlayer[] array = Ixrelin.Db.Api.GetOuterPlayer();
          if ( array != null && array.Length > 0 )
          {
            // The index is 0 when p02 is absent, p02.Index when p02 is not ending, and p01.Index
            // when p02 is ending. It is p01.Index + 1 when both are ending. For example, with 5
            // entries and p01.Index = 4, both ending gives 5 % 5 = 0.
            int index = 0; // 最新のOuterPlayerの次を表示
            if ( p02 != null ) // 新しい方が登録されているなら
            {
              index = p02.Index;
              if ( p02.IsEndRequest() ) { // 削除準備完了?
                index = p01.Index;
                if ( p01.IsEndRequest() ) { // 削除準備完了?
                  index = p01.Index + 1;
                }
              }
            }
            // The modulo wraps any index back into the array, so a value equal to the length maps
            // to 0.
            index %= array.Length;
            Gui.Api.CreateOuterPlayerInfo( index );

            // プレイヤーに話しかける...?
            Ixrelin.App.AppActor findObj = Ixrelin.App.Api.FindAppActor ( Ixrelin.Db.Api.GetPlayerName() );
            Ixrelin.Field.FieldPlayerActor cp = findObj.actors[0] as Ixrelin.Field.FieldPlayerActor;
            cp.OnHello ( p02 == null ? 0 : p02.RouteIndex );

            // 表示中の OuterPlayer  はダイアログを開いたように振る舞わせる...
            if ( p02 != null )
            {
              Ixrelin.App.AppActor findObj2 = Ixrelin.App.Api.FindAppActor ( p02.GetActorNames()[0] );
              if ( findObj2 != null )
              {
                Ixrelin.Field.OuterPlayerActor op = findObj2.actors[0] as Ixrelin.Field.OuterPlayerActor;
                if ( op != null )
                {
                  op.OnOpenGui();
                }
              }
            }

            // Moving to OuterPlayer means later fall-through clicks skip this block until m_Status
            // returns to WaitSelect.
            m_Status = Status.OuterPlayer;
          }
        }
      }
      // The tapped object is cleared on every WaitSelect click, even when no outer player was
      // shown.
      m_TapGameObject = null;
      break;
    }
  }


  // チュートリアル呼び出し
  public void callbackCreateTutorial()
  {
    // Outside the tutorial this does nothing. Inside it, each recognised step opens one tutorial
    // kind and sets m_Status to Tutorial, while unmatched steps leave the status unchanged.
    if (Ixrelin.Db.Api.IsTutorial())
    {
      if(Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_DECK1)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.CardDeck);
        m_Status = Status.Tutorial;
      }
      else if(Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE2)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.FieldMenu0);
        m_Status = Status.Tutorial;
      }
      else if(Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_SKILL_SEED)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.SkillSeed);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE3)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.FieldMenu1);
        m_Status = Status.Tutorial;
      }
      else if(Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_DECK2)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.CardDeck2);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_BATTLE4)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.FieldMenu2);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_COMP)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.CardComposit);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_SUMMON)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.GachaCard);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_RENTAL)
      {
        Gui.Api.CreateTutorial(Gui.Constants.TutorialKind.RentalCard);
        m_Status = Status.Tutorial;
      }
      else if (Ixrelin.Db.Api.GetTutorialStep() == Ixrelin.Db.DbManager.TUTORIAL_STEP.TUTORIAL_STEP_FINISH &&
               Gui.Api.IsFinishTutorial(Gui.Constants.TutorialKind.RentalCard))
      {
        // The finish step acts only once the rental-card tutorial reports finished. It re-enables
        // the UI and moves m_Status to ChangedDateLocal.
        Gui.Api.SetEnableUI(true);

        // GuiFieldMenu を取得
        GuiFieldMenu menu = Gui.Api.GetFieldMenu();

        // 日付選択へ.
        m_Status = Status.ChangedDateLocal;
      }
    }
  }

  /// <summary>
  /// Hides the main menu's tab set first and then opens quest reception with false.
  /// ClearCreateQuestReception is called after the reception is created.
  /// </summary>
  void CreateQuestReception()
  {
    Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(false);
    Gui.Api.CreateQuestReception(false);
    Ixrelin.Party.Api.ClearCreateQuestReception();
  }
}
