/*
 * Runs the profile screen, where the player edits a user name and comment, picks a fairy companion
 * and chooses the support card lent to friends. A per-frame state machine in OnUpdateProduct
 * drives everything. It first steps the _InitFunc coroutine across frames to build the controls.
 * It then loads the character viewer, shows the menu and waits in WaitSelect. Button and touch
 * callbacks move m_Status into sub-flows: the shared card selection window, card detail preview,
 * or the fairy equipment window. Closing the menu validates the text fields, sends the profile as
 * queued async network commands, and turns server input errors back into message boxes.
 */
using Ixrelin.Cinema;
using Ixrelin.Db;
using Ixrelin.Gui;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IPressEvent so a long press on the current support card thumbnail reaches
/// GuiOnLongPress.
/// </summary>
public class GuiProfileMenu : GuiProduct, GuiTouchEventComponent.IPressEvent
{
  /// <summary>
  /// Each value is a state of the OnUpdateProduct machine. Several states only wait for a resource,
  /// a message box or an async task before moving to the next one.
  /// </summary>
  public enum Status
  {
    Init = 0,
    InitWait = 1,
    WaitShow = 2,
    WaitSelect = 3,
    WaitHide = 4,
    WaitMsg = 5,
    WaitLoadResource = 6,
    WaitUnLoadResource = 7,
    SetBgActive = 8,
    CheckData = 9,
    NameErrorMsg = 10,
    CommentErrorMsg = 11,
    InputUserName_Set = 12,
    InputUserName_Wait = 13,
    WaitCardPreviewBegin = 14,
    WaitCardPreviewEnd = 15,
    WaitSelectCard = 16,
    SelectFairy = 17,
    WaitLoadFairy = 18,
    WaitLoadFairyForSelect = 19,
    WaitUpdateCommand = 20,
    End = 21,
  }

  /// <summary>
  /// Current state. User input and tab buttons are only accepted in WaitSelect.
  /// </summary>
  private GuiProfileMenu.Status m_Status;
  /// <summary>
  /// State saved when a card detail preview starts. It is restored when the preview ends, and it
  /// also tells _OnSwitchCardDetail which view to hide and show again.
  /// </summary>
  private GuiProfileMenu.Status m_BeforeCardDetailInfoStatus;

  /// <summary>
  /// Fairy that was equipped when the fairy window opened. __OnEquipButtonClick restores it if the
  /// window closes without IsOK.
  /// </summary>
  private string m_BackupFairy = string.Empty;
  private GameObject m_TitleObj;
  private UILabel m_LabelTitle;
  private UILabel m_LabelFairyButton;
  private InputInfo m_InputInfo;
  private InputInfo m_InputInfoComment;
  private GuiCharaViewer m_CharaViewer;
  private GuiSelectEquipmentWindow m_SelectEquipmentWindow;
  private GuiCardDetailInfoMenu m_CardDetailInfo;
  private BadgeDisplayItem m_FairyBadge;
  private EventDelegate m_OnCardClick;
  private EventDelegate m_OnCardLongPress;
  private GuiCardThumbnailList.Item m_CurrentSupportCardItem;
  private GuiCardThumbnailList.ItemInfo m_CurrentSupportCardItemInfo;
  private GuiProfileMenu.FriendSupportCardDisplayItem m_SupportCardDisplayItem;
  /// <summary>
  /// Null from _UpdateFairyStatus until _PlayFairyMotion finds the loaded actor. While it is null,
  /// fairy taps are ignored and closing the fairy window waits for the load.
  /// </summary>
  private Ixrelin.Cinema.MenuActor m_FairyActor;
  /// <summary>
  /// Coroutine from _InitFunc, advanced one MoveNext per frame in the InitWait state.
  /// </summary>
  private System.Collections.IEnumerator m_InitEnumerator;
  /// <summary>
  /// When true, _PlayFairyMotion plays only the fairy's label line. When false, it picks a random
  /// non-empty line.
  /// </summary>
  private bool m_FirstLoad = true;
  /// <summary>
  /// When set, only cards whose local index is in m_TutorialSelectCardList can be chosen in the
  /// card window.
  /// </summary>
  private bool m_bTutorialSelectCard;
  private List<int> m_TutorialSelectCardList = new List<int>();
  private EventDelegate m_TutorialSelectCardEvent;

  public GuiProfileMenu.Status status
  {
    get
    {
      return this.m_Status;
    }
  }

  private GuiSelectCardWindow selectCard
  {
    get
    {
      return GuiManager.Instance.selectCard;
    }
  }

  /// <summary>
  /// Only valid after _InitFunc has created m_CurrentSupportCardItem, which requires the layout
  /// control with unique name 9.
  /// </summary>
  public BoxCollider TutorialRentalCardCol
  {
    get
    {
      return this.m_CurrentSupportCardItem.CardDisplayItem.ButtonObj.GetComponentInChildren<BoxCollider>();
    }
  }

  public List<int> TutorialSelectCardList
  {
    get
    {
      return this.m_TutorialSelectCardList;
    }
  }

  public bool TutorialSelectCard
  {
    get
    {
      return this.m_bTutorialSelectCard;
    }
    set
    {
      this.m_bTutorialSelectCard = value;
    }
  }

  public EventDelegate TutorialSelectCardEvent
  {
    get
    {
      return this.m_TutorialSelectCardEvent;
    }
    set
    {
      this.m_TutorialSelectCardEvent = value;
    }
  }

  /// <summary>
  /// Clears the field before executing, so the event fires once and a handler that assigns a new
  /// event does not have it wiped afterwards.
  /// </summary>
  private void _TutorialEventDelegate()
  {
    if (this.m_TutorialSelectCardEvent == null)
      return;
    EventDelegate tutorialSelectCardEvent = this.m_TutorialSelectCardEvent;
    this.m_TutorialSelectCardEvent = (EventDelegate) null;
    tutorialSelectCardEvent.Execute();
  }

  public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
  {
    base.Init(arg);
    this.m_bIsCanFocus = true;
  }

  protected override void OnStartProduct()
  {
    base.OnStartProduct();
  }

  protected override void OnDestroyProduct()
  {
    base.OnDestroyProduct();
    // Pairs with SetNextMenuFinish, which is called in the WaitShow state once this menu is
    // visible.
    GuiManager.Instance.SetPrevMenuFinish();
  }

  /// <summary>
  /// Builds all controls for the menu. After each block, if s_InitTimer.IsStep reports the frame
  /// budget is used up, it yields one frame and restarts the timer, spreading the setup across
  /// frames.
  /// </summary>
  private System.Collections.IEnumerator _InitFunc()
  {
    GuiMainMenu.TabKind tabKind = GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.Profile);
    Util.ConsoleLogSeparator();
    Util.ConsoleLog((!MainLoop.IsTTY() ? string.Empty : "GuiProfileMenu._InitFunc() Begin"));
    Util.ConsoleLogSeparator();
    Util.s_InitTimer.Start();
    // Layout 0 stays hidden until OnUpdateProduct calls SetupShowHideLayoutControl after the
    // coroutine ends.
    this.GetLayoutControl(0).SetActive(false);
    // The title bar comes from a resident layout, created as a child control of this menu.
    this.m_TitleObj = this.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardTitle, "__TitleMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
    if ((UnityEngine.Object) this.m_TitleObj != (UnityEngine.Object) null)
    {
      GuiProduct component = this.m_TitleObj.GetComponent<GuiProduct>();
      component.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
      component.HideLayoutAutoDeActive = true;
      GameObject layoutControl = component.GetLayoutControl(0);
      this.m_LabelTitle = Util.GetComponent<UILabel>(layoutControl, "Label_Title", true);
      Util.SetText(this.m_LabelTitle, Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.Profile)), true);
      // Hides the ticket and unique-name controls of that shared title layout, so only the title
      // label is shown here.
      string[] strArray = new string[2]
      {
        "TicketItem2",
        "TicketItem1"
      };
      foreach (string uniqueName in strArray)
      {
        GameObject controlObj = component.GetLayoutControl(uniqueName);
        if ((UnityEngine.Object) controlObj != (UnityEngine.Object) null)
          controlObj.SetActive(false);
      }
      GameObject uniqueNameControl = component.GetLayoutControl("UniqueName");
      if ((bool) ((UnityEngine.Object) uniqueNameControl))
        uniqueNameControl.SetActive(false);
    }
    if (Util.s_InitTimer.IsStep(string.Empty))
    {
      yield return (object) null;
      Util.s_InitTimer.Start();
    }
    GameObject layoutControl0 = this.GetLayoutControl("UniqueName_08");
    if ((bool) ((UnityEngine.Object) layoutControl0))
      Util.SetText(layoutControl0.GetComponentInChildren<UILabel>(), Util.GetGuiText("$user_name_013"), true);
    this.m_InputInfo = new InputInfo(this.GetLayoutControl("UniqueName_02"));
    // Name field limited to Util.GetMaxCharCount(8) and prefilled with the current user name. The
    // comment field below uses 32 and the stored player comment.
    new InputInfo.Setting(UIInput.InputType.Standard, UIInput.Validation.None, UIInput.KeyboardType.Default) { m_Title = "$user_name_005", m_MaxChar = (int) Util.GetMaxCharCount(8), m_DefaultValue = Ixrelin.Gui.Api.GetUserName(false), m_Comment = true }.Apply((BaseControlInfo) this.m_InputInfo);
    this.m_InputInfoComment = new InputInfo(this.GetLayoutControl("UniqueName_04"));
    new InputInfo.Setting(UIInput.InputType.Standard, UIInput.Validation.None, UIInput.KeyboardType.Default) { m_Title = "$user_name_006", m_MaxChar = (int) Util.GetMaxCharCount(32), m_DefaultValue = Ixrelin.Db.Api.GetPlayerComment(), m_Comment = true }.Apply((BaseControlInfo) this.m_InputInfoComment);
    if (Util.s_InitTimer.IsStep(string.Empty))
    {
      yield return (object) null;
      Util.s_InitTimer.Start();
    }
    // The fairy label, the related control and the change-fairy button are visible only when this
    // story flag is set.
    bool bIsStoryFlagFairyFriend = Ixrelin.Db.Api.IsStoryFlagFairyFriend();
    GameObject layoutControl1 = this.GetLayoutControl("UniqueName_11");
    if ((bool) ((UnityEngine.Object) layoutControl1))
    {
      Util.SetText(layoutControl1.GetComponentInChildren<UILabel>(), Util.GetGuiText("$user_name_012"), true);
      Util.SetActive(layoutControl1, bIsStoryFlagFairyFriend);
    }
    GameObject layoutControl2 = this.GetLayoutControl("UniqueName_12");
    if ((bool) ((UnityEngine.Object) layoutControl2))
      Util.SetActive(layoutControl2, bIsStoryFlagFairyFriend);
    GameObject layoutControl4 = this.GetLayoutControl("UniqueName_10");
    if ((bool) ((UnityEngine.Object) layoutControl4))
    {
      this.m_LabelFairyButton = layoutControl4.GetComponentInChildren<UILabel>();
      // The button handler is bound by method name, so renaming __OnChangeFairyButton breaks the
      // button.
      Util.SetUpButton(layoutControl4, this.gameObject, "__OnChangeFairyButton", string.Empty, "Button");
      BadgeDisplayItem badgeDisplayItem = new BadgeDisplayItem();
      badgeDisplayItem.SetUpButtonPos(layoutControl4);
      this.m_FairyBadge = badgeDisplayItem;
      // The badge shows the count of new fairies and is refreshed again whenever the fairy window
      // closes.
      this._UpdateFairyBadge();
      Util.SetActive(layoutControl4, bIsStoryFlagFairyFriend);
    }
    if (Util.s_InitTimer.IsStep(string.Empty))
    {
      yield return (object) null;
      Util.s_InitTimer.Start();
    }
    this.m_SelectEquipmentWindow = GuiSelectEquipmentWindow.Create((GuiProduct) this, GuiEquipmentList.Kind.Fairy);
    // Drains the equipment window's own init coroutine, yielding one frame per step so its work is
    // also spread out.
    System.Collections.IEnumerator initFunc = this.m_SelectEquipmentWindow._InitFunc();
    while (initFunc.MoveNext())
      yield return (object) null;
    // The select event previews a fairy as soon as it is highlighted. The decide event closes the
    // window and keeps or reverts that choice.
    this.m_SelectEquipmentWindow.m_SelectEvent.Add(new EventDelegate(new EventDelegate.Callback(this.__OnEquipmentSelect)));
    this.m_SelectEquipmentWindow.m_DecideEvent.Add(new EventDelegate(new EventDelegate.Callback(this.__OnEquipButtonClick)));
    this.m_SelectEquipmentWindow.SetUp(GuiEquipmentList.Kind.Fairy);
    this.m_OnCardClick = new EventDelegate(new EventDelegate.Callback(this.__OnCardClick));
    // These handlers go on the shared GuiManager card window. OnHide removes the same delegate
    // instances, so the fields must keep them.
    this.selectCard.m_ThumbnailList.m_OnClickButton.Add(this.m_OnCardClick);
    this.m_OnCardLongPress = new EventDelegate(new EventDelegate.Callback(this.__OnCardLongPress));
    this.selectCard.m_ThumbnailList.m_OnLongPressItem.Add(this.m_OnCardLongPress);
    this.selectCard.SetUp(GuiCardThumbnailList.Kind.Rental, true);
    if (Util.s_InitTimer.IsStep(string.Empty))
    {
      yield return (object) null;
      Util.s_InitTimer.Start();
    }
    GameObject layoutControl5 = this.GetLayoutControl(GuiLayoutControl.GetUniqueName(5));
    if ((bool) ((UnityEngine.Object) layoutControl5))
    {
      UILabel componentInChildren = layoutControl5.GetComponentInChildren<UILabel>();
      Util.SetText(componentInChildren, Util.GetGuiText("$user_name_010"), true);
    }
    // The current support card thumbnail is filled with the card at the player's rental card local
    // index.
    GameObject card_item = this.GetLayoutControl(GuiLayoutControl.GetUniqueName(9));
    if ((bool) ((UnityEngine.Object) card_item))
    {
      this.m_CurrentSupportCardItem = new GuiCardThumbnailList.Item(0);
      this.m_CurrentSupportCardItem.Create(card_item, card_item);
      // Routes touch events on the thumbnail to this class, so a long press calls GuiOnLongPress.
      this.m_CurrentSupportCardItem.CardDisplayItem.SetUpTouchEvent((GuiTouchEventComponent.IPressEvent) this, null);
      Util.SetUpButton(this.m_CurrentSupportCardItem.CardDisplayItem.ButtonObj, this.gameObject, "__OnClickSupportCard", string.Empty, GuiCardThumbnailList.CARD_BUTTON_NAME);
      Ixrelin.Db.DbManager.CardInfo card = Ixrelin.Db.Api.GetCardInfoLoaclIndex(Ixrelin.Db.Api.GetRentalCardLoaclIndex());
      this.m_CurrentSupportCardItemInfo = new GuiCardThumbnailList.ItemInfo();
      this.m_CurrentSupportCardItemInfo.SetCard(card);
      this.m_CurrentSupportCardItem.SetItem(0, (GuiCycleList.ItemInfo) this.m_CurrentSupportCardItemInfo);
    }
    GameObject layoutControl6 = this.GetLayoutControl(GuiLayoutControl.GetUniqueName(7));
    if ((bool) ((UnityEngine.Object) layoutControl6))
    {
      // The detailed ability summary shows the same card that the thumbnail holds.
      this.m_SupportCardDisplayItem = new GuiProfileMenu.FriendSupportCardDisplayItem(layoutControl6);
      this.m_SupportCardDisplayItem.Set(this.m_CurrentSupportCardItemInfo.Card);
    }
    Util.ConsoleLogSeparator();
    Util.ConsoleLog((!MainLoop.IsTTY() ? string.Empty : "GuiProfileMenu._InitFunc() End"));
    Util.ConsoleLogSeparator();
  }

  /// <summary>
  /// Advances at most one state per frame. Waiting cases that use return skip _UpdateInputStatus at
  /// the end, while cases that use break reach it.
  /// </summary>
  protected override void OnUpdateProduct()
  {
    base.OnUpdateProduct();
    switch (this.m_Status)
    {
      case GuiProfileMenu.Status.Init:
        this.m_InitEnumerator = this._InitFunc();
        this.m_Status = GuiProfileMenu.Status.InitWait;
        break;
      // Once the init coroutine finishes, creates the character viewer and starts loading the
      // fairy that is currently equipped.
      case GuiProfileMenu.Status.InitWait:
        if (this.m_InitEnumerator.MoveNext())
          return;
        this.m_CharaViewer = GuiCharaViewer.Create(this.gameObject);
        this.m_CharaViewer.SetUpFairy(false);
        this._UpdateFairyStatus(Ixrelin.Db.Api.GetFairyEquipment());
        this.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
        this.m_Status = GuiProfileMenu.Status.WaitLoadResource;
        break;
      case GuiProfileMenu.Status.WaitLoadResource:
        // The detail menu reference is taken only after the viewer exists, and the equipment
        // window starts hidden.
        if (!this.m_CharaViewer.IsCreated())
          return;
        this.m_CardDetailInfo = GuiManager.Instance.cardDetail;
        this.m_SelectEquipmentWindow.ShowHide(false, false);
        this.m_Status = GuiProfileMenu.Status.WaitShow;
        break;
      case GuiProfileMenu.Status.WaitShow:
        // Waits until the equipment window has finished its hide transition.
        if (!this.m_SelectEquipmentWindow.Cmp.IsShowHideLoopLayoutControl(false))
          return;
        GuiManager.Instance.SetNextMenuFinish();
        this.m_Status = GuiProfileMenu.Status.SetBgActive;
        break;
      case GuiProfileMenu.Status.SetBgActive:
        // Shows the viewer background and plays the fairy's opening line before input is accepted.
        this.m_CharaViewer.SetBgActive();
        this._PlayFairyMotion();
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        break;
      case GuiProfileMenu.Status.WaitSelect:
        // Keeps the support card thumbnail updated and checks for taps on the fairy each frame.
        this.m_CurrentSupportCardItem.OnUpdate();
        this._CheckFairyClick();
        break;
      // Entered from OnHide. Deletes the viewer once the hide transition is done.
      case GuiProfileMenu.Status.WaitHide:
        if (!this.IsHideLoop)
          return;
        this.m_CharaViewer.Delete();
        this.m_Status = GuiProfileMenu.Status.WaitUnLoadResource;
        break;
      case GuiProfileMenu.Status.WaitUnLoadResource:
        if (!this.m_CharaViewer.IsUnLoaded())
          return;
        // Queues a player rebuild only when resources are flagged for refresh. Otherwise the next
        // state finds no task and moves on.
        if (Ixrelin.Db.Api.IsRefreshResource())
          this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(DbPartyManager.rebulidPlayer), (object) null);
        this.m_Status = GuiProfileMenu.Status.WaitUpdateCommand;
        break;
      case GuiProfileMenu.Status.WaitUpdateCommand:
        if (this._IsExistTaskId(ref this.m_TaskId))
          return;
        // If the network check fails, the state is unchanged and the check repeats next frame.
        if (!this._CheckNetworkConnection())
          break;
        this.m_bHideDestroy = true;
        this.m_Status = GuiProfileMenu.Status.End;
        break;
      case GuiProfileMenu.Status.WaitMsg:
        // -1 means the message box is still open.
        if (Util.CheckMessageBox(ref this.m_MsgHandle) == -1)
          break;
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        break;
      // Preview states. The menu is swapped for the detail view once its resources load, and the
      // saved state is restored after they unload.
      case GuiProfileMenu.Status.WaitCardPreviewBegin:
        if (!this.m_CardDetailInfo.IsLoadResource())
          break;
        this._OnSwitchCardDetail(true);
        this.m_Status = GuiProfileMenu.Status.WaitCardPreviewEnd;
        break;
      case GuiProfileMenu.Status.WaitCardPreviewEnd:
        if (!this.m_CardDetailInfo.IsUnLoadResource())
          break;
        this._OnSwitchCardDetail(false);
        this.m_Status = this.m_BeforeCardDetailInfoStatus;
        // When returning to the card list, the back button is shown again, because the card list
        // uses it to close.
        if (this.m_Status != GuiProfileMenu.Status.WaitSelectCard)
          break;
        GuiManager.Instance.MainMenuShowHideBackButton(true);
        break;
      // Entered from CheckCloseMenu. Both the name and the comment must pass IsValidUserName,
      // otherwise closing is cancelled and an error message is shown.
      case GuiProfileMenu.Status.CheckData:
        if (!Util.IsValidUserName(this.m_InputInfo.text))
        {
          this._SetCloseMenu(false);
          this.m_Status = GuiProfileMenu.Status.NameErrorMsg;
          break;
        }
        if (!Util.IsValidUserName(this.m_InputInfoComment.text))
        {
          this._SetCloseMenu(false);
          this.m_Status = GuiProfileMenu.Status.CommentErrorMsg;
          break;
        }
        this.m_Status = GuiProfileMenu.Status.InputUserName_Set;
        break;
      case GuiProfileMenu.Status.NameErrorMsg:
        // Shows the name error message box. Once it is dismissed, the menu returns to WaitSelect
        // and the user can edit again.
        if (Util.CheckMessageBox(ref this.m_MsgHandle, "$sys_title_03", "$user_name_003", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, false, (Ixrelin.Gui.Constants.SoundEffectKind[]) null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in) == -1)
          break;
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        break;
      case GuiProfileMenu.Status.CommentErrorMsg:
        if (Util.CheckMessageBox(ref this.m_MsgHandle, "$sys_title_03", "$user_name_007", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, false, (Ixrelin.Gui.Constants.SoundEffectKind[]) null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in) == -1)
          break;
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        break;
      case GuiProfileMenu.Status.InputUserName_Set:
        // Sends the name, the comment, the equipped fairy and the support card's local index. When
        // the card deck needs syncing, a deck command is queued before the profile command.
        string userName = this.m_InputInfo.text;
        string comment = this.m_InputInfoComment.text;
        Ixrelin.Db.Api.SetConnectProfile(userName, comment, Ixrelin.Db.Api.GetEquipment(Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false), (uint) this.m_CurrentSupportCardItemInfo.Card.local_index);
        if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false))
          this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinate), (object) "CardDeck");
        this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinate), (object) "ChangeProfile");
        this.m_Status = GuiProfileMenu.Status.InputUserName_Wait;
        break;
      // Waits for the queued commands. Then a server INPUT_ERROR reports a bad name and
      // INPUT_ERROR2 a bad comment. Either one cancels the close and shows the matching message,
      // and any other result lets the menu close.
      case GuiProfileMenu.Status.InputUserName_Wait:
        if (Util.IsExistTaskId(ref this.m_TaskId))
          return;
        if (!this._CheckNetworkConnection())
          break;
        bool flag = true;
        Ixrelin.Network.NetworkManager.SessionResultType sessionResult = Ixrelin.Network.Api.GetSessionResult();
        bool bIsNameError = sessionResult == Ixrelin.Network.NetworkManager.SessionResultType.SessionResultType_INPUT_ERROR;
        bool bIsCommentError = sessionResult == Ixrelin.Network.NetworkManager.SessionResultType.SessionResultType_INPUT_ERROR2;
        if (bIsNameError || bIsCommentError)
          flag = false;
        if (flag)
        {
          this._SetCloseMenu(true);
          break;
        }
        this._SetCloseMenu(false);
        Ixrelin.Gui.Api.EndLoadingIcon();
        this.m_Status = bIsNameError ? GuiProfileMenu.Status.NameErrorMsg : GuiProfileMenu.Status.CommentErrorMsg;
        break;
      // Fairy chosen inside the window has loaded. Plays its line and keeps the window's
      // SelectFairy state.
      case GuiProfileMenu.Status.WaitLoadFairy:
        if (!this.m_CharaViewer.IsCharaLoaded())
          return;
        this._PlayFairyMotion();
        this.m_Status = GuiProfileMenu.Status.SelectFairy;
        break;
      // Fairy restored after the window closed has loaded. Plays its line and returns to the main
      // WaitSelect state.
      case GuiProfileMenu.Status.WaitLoadFairyForSelect:
        if (!this.m_CharaViewer.IsCharaLoaded())
          return;
        this._PlayFairyMotion();
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        break;
      case GuiProfileMenu.Status.SelectFairy:
        this._CheckFairyClick();
        break;
    }
    // Syncs global text input to the new state after every case that did not return early.
    this._UpdateInputStatus();
  }

  /// <summary>
  /// Unhooks this menu from the shared card window and closes it, then waits for the hide
  /// transition in WaitHide.
  /// </summary>
  protected override void OnHide()
  {
    base.OnHide();
    this.selectCard.m_ThumbnailList.m_OnClickButton.Remove(this.m_OnCardClick);
    this.selectCard.m_ThumbnailList.m_OnLongPressItem.Remove(this.m_OnCardLongPress);
    this.selectCard.Close();
    this.m_Status = GuiProfileMenu.Status.WaitHide;
  }

  /// <summary>
  /// Tab buttons work only in WaitSelect. bEnableCollision is left unchanged.
  /// </summary>
  public override bool IsEnableTabButton(ref bool bEnableCollision)
  {
    GuiProfileMenu.Status status = this.m_Status;
    if (status != GuiProfileMenu.Status.WaitSelect)
      return false;
    return true;
  }

  /// <summary>
  /// Enables global text input only in WaitSelect and End and disables it in every other state. A
  /// log line is written only when the value actually changes.
  /// </summary>
  private void _UpdateInputStatus()
  {
    bool guiEnableInput = UIInput.GuiEnableInput;
    switch (this.m_Status)
    {
      case GuiProfileMenu.Status.WaitSelect:
      case GuiProfileMenu.Status.End:
        UIInput.GuiEnableInput = true;
        break;
      default:
        UIInput.GuiEnableInput = false;
        break;
    }
    if (guiEnableInput == UIInput.GuiEnableInput)
      return;
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : string.Format("GuiProfileMenu._UpdateInputStatus(): select:{0}", (object) UIInput.GuiEnableInput));
  }

  /// <summary>
  /// True outside WaitSelect, while either text field is being edited, or while the Android back
  /// key is sending the app home. Button handlers ignore clicks in these cases.
  /// </summary>
  private bool _IsUserDisable()
  {
    GuiProfileMenu.Status status = this.m_Status;
    if (status != GuiProfileMenu.Status.WaitSelect)
      return true;
    if (this.m_InputInfo.input.GuiInputNow || this.m_InputInfoComment.input.GuiInputNow || GuiManager.Instance.IsAndroidBackKeyToHome())
      return true;
    return false;
  }

  /// <summary>
  /// If the detail menu refuses the item, the state stays as it is. Otherwise the current state is
  /// saved for restoring after the preview.
  /// </summary>
  private bool _BeginShowCardDetail(GuiCardThumbnailList.Item item)
  {
    if (!this.m_CardDetailInfo.ShowCardDetail(item))
      return false;
    this.m_BeforeCardDetailInfoStatus = this.m_Status;
    this.m_Status = GuiProfileMenu.Status.WaitCardPreviewBegin;
    return true;
  }

  private void _UpdateFairyBadge()
  {
    this.m_FairyBadge.SetCount(Ixrelin.Db.Api.GetFairyNewCount());
  }

  /// <summary>
  /// Closing is not immediate. It moves to CheckData, and the later states call _SetCloseMenu with
  /// the result of validation and of the server reply.
  /// </summary>
  public override bool CheckCloseMenu()
  {
    if (!base.CheckCloseMenu())
      return false;
    this.m_Status = GuiProfileMenu.Status.CheckData;
    return true;
  }

  /// <summary>
  /// Only long presses are handled on the support card, so plain presses do nothing.
  /// </summary>
  public void GuiOnPress(bool isPressed)
  {
  }

  /// <summary>
  /// Opens card detail for the current support card, but only from WaitSelect.
  /// </summary>
  public bool GuiOnLongPress(GameObject go)
  {
    GuiProfileMenu.Status status = this.m_Status;
    if (status != GuiProfileMenu.Status.WaitSelect || !this._BeginShowCardDetail(this.m_CurrentSupportCardItem))
      return false;
    Util.PlayDecideSE(true);
    return true;
  }

  /// <summary>
  /// While the card list is open, back closes only the list and returns to WaitSelect. Otherwise
  /// the base handling applies.
  /// </summary>
  public override bool OnBackButtonClick()
  {
    switch (this.m_Status)
    {
      case GuiProfileMenu.Status.WaitSelectCard:
        this._ShowHideSelectCard(false);
        this.m_Status = GuiProfileMenu.Status.WaitSelect;
        return true;
      default:
        return base.OnBackButtonClick();
    }
  }

  /// <summary>
  /// Hides the view that was active when the preview began. That is this menu's layout from
  /// WaitSelect, or the card window from WaitSelectCard. The title bar is hidden while the detail
  /// is shown.
  /// </summary>
  private void _OnSwitchCardDetail(bool bIsShow)
  {
    switch (this.m_BeforeCardDetailInfoStatus)
    {
      case GuiProfileMenu.Status.WaitSelect:
        this.ShowHideLayoutControl(!bIsShow, true);
        break;
      case GuiProfileMenu.Status.WaitSelectCard:
        this.selectCard.SwitchCardDetail(bIsShow);
        break;
    }
    this.m_CardDetailInfo.AutoFadeIn = true;
    Util.SetActive(this.m_TitleObj, !bIsShow);
  }

  /// <summary>
  /// Equips the given fairy key, updates the button label and starts loading its model. m_FirstLoad
  /// is true only when the key differs from the viewer's current character. For example, switching
  /// from fairy A to B plays B's label line, while reselecting A plays a random line.
  /// </summary>
  private void _UpdateFairyStatus(string str)
  {
    Ixrelin.DataSheet.HashedSheet.HashedRecord fairyData = Ixrelin.Db.Api.GetEquipmentDatasheetElem(this.m_SelectEquipmentWindow.m_EquipmentList.EquipType, str);
    Util.SetText(this.m_LabelFairyButton, Util.GetGuiText(fairyData.GetTitle()), true);
    this.m_FirstLoad = str != this.m_CharaViewer.GetCurrentCharaSpec();
    Ixrelin.Db.Api.SetFairyEquipment(str);
    this.m_CharaViewer.SetLoadChara(str, string.Empty);
    // Cleared so taps and motions wait until _PlayFairyMotion finds the newly loaded actor.
    this.m_FairyActor = (Ixrelin.Cinema.MenuActor) null;
  }

  /// <summary>
  /// Shows the card list in place of this menu's layout, together with the back button that closes
  /// it.
  /// </summary>
  private void _ShowHideSelectCard(bool bIsShow)
  {
    this.ShowHideLayoutControl(!bIsShow, false);
    this.selectCard.ShowHide(bIsShow);
    GuiManager.Instance.MainMenuShowHideBackButton(bIsShow);
  }

  /// <summary>
  /// Opens the card list for choosing a new support card and updates input at once rather than
  /// waiting for the next frame.
  /// </summary>
  private void __OnClickSupportCard()
  {
    if (this._IsUserDisable())
      return;
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickSupportCard");
    Util.PlayDecideSE(true);
    this._ShowHideSelectCard(true);
    this.m_Status = GuiProfileMenu.Status.WaitSelectCard;
    this._UpdateInputStatus();
  }

  private void __OnCardClick()
  {
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnCardClick");
    if (!this._OnSelectCardClickEvent(false))
      return;
    Util.PlayDecideSE(true);
  }

  private void __OnCardLongPress()
  {
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnCardLongPress");
    if (!this._OnSelectCardClickEvent(true))
      return;
    Util.PlayDecideSE(true);
  }

  /// <summary>
  /// Handles clicks and long presses from the shared card window, only while it is open in
  /// WaitSelectCard and waiting for selection. A long press opens card detail and clears the card's
  /// new mark. A click on a locked card only plays the sound with false.
  /// </summary>
  private bool _OnSelectCardClickEvent(bool bIsLongPress)
  {
    GuiProfileMenu.Status status = this.m_Status;
    if (status != GuiProfileMenu.Status.WaitSelectCard || !this.selectCard.IsWaitSelect)
      return false;
    GuiCardThumbnailList.Item selectItem = (GuiCardThumbnailList.Item) this.selectCard.m_ThumbnailList.GetSelectItem();
    GuiCardThumbnailList.ItemInfo itemInfo = selectItem.itemInfo as GuiCardThumbnailList.ItemInfo;
    if (itemInfo == null)
      return false;
    if (bIsLongPress)
    {
      if (!this._BeginShowCardDetail(selectItem))
        return false;
      selectItem.CardDisplayItem.IsNew = false;
      return true;
    }
    if (selectItem.CardDisplayItem.IsLock)
    {
      Util.PlayDecideSE(false);
      return false;
    }
    // During the tutorial, only cards in the allowed list can be picked, and the tutorial event
    // fires once the pick is accepted.
    if (this.m_bTutorialSelectCard)
    {
      if (!this.m_TutorialSelectCardList.Contains((int) itemInfo.Card.local_index))
        return false;
      this._TutorialEventDelegate();
    }
    // Updates both the thumbnail and the ability summary with the chosen card, then closes the
    // list.
    this.m_CurrentSupportCardItemInfo.SetCard(itemInfo.Card);
    this.m_CurrentSupportCardItem.SetItem(0, (GuiCycleList.ItemInfo) this.m_CurrentSupportCardItemInfo);
    this.m_SupportCardDisplayItem.Set(this.m_CurrentSupportCardItemInfo.Card);
    this._ShowHideSelectCard(false);
    this.m_Status = GuiProfileMenu.Status.WaitSelect;
    return true;
  }

  /// <summary>
  /// Saves the equipped fairy for a possible revert, then swaps this menu's layout for the
  /// equipment window.
  /// </summary>
  private void __OnChangeFairyButton()
  {
    if (this._IsUserDisable())
      return;
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnChangeFairyButton()");
    Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_decision_01, false);
    this.m_BackupFairy = Ixrelin.Db.Api.GetFairyEquipment();
    this.m_SelectEquipmentWindow.SetUp(GuiEquipmentList.Kind.Fairy);
    this.ShowHideLayoutControl(false, false);
    this.m_SelectEquipmentWindow.ShowHide(true, true);
    this.m_Status = GuiProfileMenu.Status.SelectFairy;
    this._UpdateInputStatus();
  }

  /// <summary>
  /// Previews the highlighted fairy by equipping it at once and waiting for its model. An entry
  /// without data is ignored.
  /// </summary>
  private void __OnEquipmentSelect()
  {
    Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnEquipmentSelect");
    GuiEquipmentList.EquipmentItem selectItem = this.m_SelectEquipmentWindow.m_EquipmentList.GetSelectItem();
    GuiEquipmentList.EquipmentItemInfo itemInfo = selectItem.m_Info;
    int currentCardDeck = Ixrelin.Db.Api.GetCurrentCardDeck();
    if (itemInfo.m_Data == null)
      return;
    this._UpdateFairyStatus(itemInfo.m_Data.GetKey());
    this.m_SelectEquipmentWindow.Select(itemInfo.m_Data, false);
    this.m_Status = GuiProfileMenu.Status.WaitLoadFairy;
  }

  /// <summary>
  /// Reverts to the saved fairy unless the window closed with IsOK. If the actor is not loaded yet,
  /// it waits in WaitLoadFairyForSelect before accepting input.
  /// </summary>
  private void __OnEquipButtonClick()
  {
    if (!this.m_SelectEquipmentWindow.IsOK)
      this._UpdateFairyStatus(this.m_BackupFairy);
    this._UpdateFairyBadge();
    this.m_SelectEquipmentWindow.ShowHide(false, true);
    this.ShowHideLayoutControl(true, false);
    if (this.m_FairyActor == null)
      this.m_Status = GuiProfileMenu.Status.WaitLoadFairyForSelect;
    else
      this.m_Status = GuiProfileMenu.Status.WaitSelect;
  }

  /// <summary>
  /// Finds the menu actor of the player's fairy, turns its character toward the view camera and
  /// plays an idle action with a chosen line id. It does nothing if the actor or its third
  /// sub-actor is missing.
  /// </summary>
  private void _PlayFairyMotion()
  {
    Ixrelin.App.AppActor appActor = Ixrelin.App.AppManager._i.appActorManager.FindActor(Ixrelin.Db.Api.GetPlayerFairyName() + "_menu");
    if (appActor == null)
      return;
    this.m_FairyActor = appActor.actors[2] as Ixrelin.Cinema.MenuActor;
    if (this.m_FairyActor == null)
      return;
    Camera component = Ixrelin.Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
    if ((Object) component != (Object) null && (Object) this.m_FairyActor.GetCharacter() != (Object) null)
      this.m_FairyActor.GetCharacter().SetLookAtTarget(component.transform);
    // Line id comes from the current fairy's record. It is the label on first load, otherwise a
    // uniformly random pick among the non-empty fields.
    string ids = (string) null;
    Ixrelin.DataSheet.HashedSheet.HashedRecord fairyData = Ixrelin.DataSheet.HashedSheet.Find(this.m_CharaViewer.GetCurrentCharaSpec());
    if (fairyData != null)
    {
      ids = fairyData.GetLabel();
      if (!this.m_FirstLoad)
      {
        string[] strArray = new string[6]
        {
          fairyData.GetLabel(),
          fairyData.GetCaption(),
          fairyData.GetSummary(),
          fairyData.GetDetail(),
          fairyData.GetComment(),
          fairyData.GetFooter()
        };
        // Counts the non-empty fields, then picks the nth one with n = random % count. For
        // example, with label, summary and footer filled, count is 3, and a random 10 gives 10 % 3
        // = 1, which selects summary.
        uint num1 = 0;
        for (int index = 0; index < strArray.Length; ++index)
        {
          if (!string.IsNullOrEmpty(strArray[index]))
            ++num1;
        }
        if (num1 != 0U)
        {
          uint unsignedInteger = Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
          uint num2 = unsignedInteger % num1;
          num1 = 0U;
          for (int index = 0; index < strArray.Length; ++index)
          {
            if (!string.IsNullOrEmpty(strArray[index]))
            {
              if ((int) num1 == (int) num2)
              {
                ids = strArray[index];
                break;
              }
              ++num1;
            }
          }
        }
      }
    }
    this.m_FairyActor.PlayAction_ToIdle(ids);
  }

  /// <summary>
  /// Detects a tap on the fairy. The tap position and the body center's viewport position are both
  /// moved to presentation space, with y divided by the aspect. A tap within distance 0.15 plays a
  /// new random line.
  /// </summary>
  private void _CheckFairyClick()
  {
    if (!Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate) || this.m_FairyActor == null)
      return;
    Ixrelin.Renderer.CameraManager instance = Ixrelin.Renderer.CameraManager.GetInstance();
    Camera component = instance.GetViewCameraGameObject().GetComponent<Camera>();
    Vector2 emulatePosition = Ixrelin.App.Api.GetTouchEmulatePosition();
    Vector2 vector2 = instance.GetPresentationPosition(emulatePosition);
    vector2.y /= instance.GetPresentationAspect();
    string name = Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.BODY_CENTER);
    Transform elementIdTransform = this.m_FairyActor.GetCharacter().GetElementIdTransform(name);
    if (!(bool) ((Object) elementIdTransform))
      return;
    Vector3 vector3 = component.WorldToViewportPoint(elementIdTransform.position);
    vector3.y /= instance.GetPresentationAspect();
    // A viewport z above zero means the body center is in front of the camera. Points behind it
    // are ignored.
    if ((double) vector3.z > 0.0)
    {
      float num = Vector2.Distance(vector2, (Vector2) vector3);
      if ((double) num >= 0.150000005960464)
        return;
      this.m_FirstLoad = false;
      this._PlayFairyMotion();
    }
  }

  /// <summary>
  /// Shows the support card's name, ability text, ability level, attribute icon, element cost,
  /// range icon and skill tooltip inside one layout control.
  /// </summary>
  public class FriendSupportCardDisplayItem
  {
    private GameObject m_Obj;
    private UILabel m_Label_Magic;
    private UILabel m_Label_MagicLv;
    private UILabel m_Label_Num1;
    private UILabel m_Label_Num2;
    private UILabel m_Label_Magic1;
    private UILabel m_Label_Help;
    private UISprite m_Sprite_Element1;
    private UISprite m_Sprite_Icon;
    private GameObject m_Button;
    private GameObject m_RangeIconObj;
    private GuiAbilityList.AbilityItem.SkillToolTip m_SkillToolTip;

    /// <summary>
    /// Finds each child control by name, with false passed to the lookups. The Help label gets
    /// scrolling board setup, and the Button child is hidden.
    /// </summary>
    public FriendSupportCardDisplayItem(GameObject go)
    {
      this.m_Obj = go;
      this.m_Label_Magic = Util.GetComponent<UILabel>(go, "Label_Magic", false);
      this.m_Label_MagicLv = Util.GetComponent<UILabel>(go, "Label_MagicLv", false);
      this.m_Label_Num1 = Util.GetComponent<UILabel>(go, "Label_Num1", false);
      this.m_Label_Num2 = Util.GetComponent<UILabel>(go, "Label_Num2", false);
      this.m_Label_Magic1 = Util.GetComponent<UILabel>(go, "Label_Magic 1", false);
      this.m_Label_Help = Util.GetComponent<UILabel>(go, "Label_Help", false);
      Util.SetupElectricBulletinBoard(this.m_Label_Help);
      this.m_Sprite_Element1 = Util.GetComponent<UISprite>(go, "Sprite_Element3", false);
      this.m_Button = Util.FindAllChildrenGameObject(go, "Button", false);
      this.m_Sprite_Icon = Util.GetComponent<UISprite>(go, "Sprite_Icon", false);
      this.m_RangeIconObj = Util.FindAllChildrenGameObject(go, "DamageTarget", false);
      Util.SetText(this.m_Label_Num1, Util.GetGuiText("$user_name_011"), true);
      this.m_SkillToolTip = new GuiAbilityList.AbilityItem.SkillToolTip();
      this.m_SkillToolTip.Create(go);
      Util.SetActive(this.m_Button, false);
    }

    /// <summary>
    /// A null card leaves the current display unchanged. A card without an ability shows empty
    /// ability texts and uses target type 0.
    /// </summary>
    public void Set(Ixrelin.Db.DbManager.CardInfo card)
    {
      if (card == null)
        return;
      Ixrelin.DataSheet.RecordSheet18.Record ability = card.getAbility();
      Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE attribute = (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE) card.getCard().GetAttribute();
      Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE target_type = (Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE) (ability != null ? ability.GetSbyteValue33() : 0);
      string cardAttributeIcon = Util.GetCardAttributeIcon(attribute);
      Color attributeFontColor = Util.GetAttributeFontColor(attribute);
      int cardAbilityMaxLevel = Util.GetCardAbilityMaxLevel(card.getCard());
      Util.SetText(this.m_Label_Magic, Util.GetGuiText(card.getCard().GetNameTextId()), true);
      Util.SetText(this.m_Label_Magic1, Util.GetGuiText(ability != null ? ability.GetTextValue08() : string.Empty), true);
      Util.SetColor(this.m_Label_Magic1, attributeFontColor);
      Util.SetActive(this.m_Label_Magic1.gameObject, false);
      Util.SetActive(this.m_Label_Magic1.gameObject, true);
      Util.SetText(this.m_Label_Help, Util.GetGuiText(ability != null ? ability.GetTextValue08() + "h" : string.Empty), true);
      Util.SetText(this.m_Label_MagicLv, Util.GetGuiText(ability != null ? Util.GetLvStr(card.ability_level, false) : string.Empty), true);
      // The level color compares the ability level against the card's maximum ability level, with
      // 0 used when there is no ability.
      Util.SetLabelLvColor(this.m_Label_MagicLv, ability != null ? card.ability_level : 0, cardAbilityMaxLevel);
      Util.SetSprite(this.m_Sprite_Element1, cardAttributeIcon, null);
      // The element cost array is indexed by the card's own attribute, so only the cost of that
      // attribute is shown.
      Util.SetText(this.m_Label_Num2, Util.GetGuiText("x" + Ixrelin.Db.Api.GetElementCosts(card.getCard())[(int) card.getCard().GetAttribute()].ToString()), true);
      Util.SetColor(this.m_Label_Num2, attributeFontColor);
      Util.SetSprite(this.m_Sprite_Icon, Util.GetAbilityRangeIcon(target_type), null);
      // The range icon object is shown for every target type except single target.
      Util.SetActive(this.m_RangeIconObj, target_type != Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_SINGLE);
      this.m_SkillToolTip.Set(card.GetAbilitySkill(false), card.GetAbilitySkill(true));
    }
  }
}
