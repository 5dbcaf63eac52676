/*
 * Runs a step-by-step card deck tutorial as a state machine that OnUpdateProduct advances once per
 * frame. The Wait states poll the card deck screen (m_RefCmp) until it reaches an expected status.
 * They then place messages, finger cursors, highlight frames and click targets through one
 * TutorialUtil instance and park in Status.WaitSelect. WaitSelect has no case, so nothing happens
 * until a click callback sets the next status. A skip at the start sends a network command and
 * rebuilds the player through ChangePlayer, which is stepped by hand. Otherwise the flow changes
 * the main job card, fills support slots in repeated passes until none qualify, returns to Home
 * and destroys this product.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiCardDeckTutorial2 : GuiProduct
{
	#region ENUM
	private const int TUTORIAL_RESOURCE_ID = 8004;
	/// <summary>
	/// Only WaitSelect and End have no case in OnUpdateProduct, so either one leaves the update
	/// idle. Transitions are always set explicitly, never by the order of the members.
	/// </summary>
	private enum Status
	{
		Init,
		WaitSelectSkip,
		WaitSkipCommand,
		WaitSelect,
		ShowTitle,
		WaitShowTitle,
		WaitTitleHide,
		WaitShowCardDeck,
		WaitEditDeck,
		WaitSelectJobCardList,
		WaitChangeJobCardConfirm,
		WaitEditDeck2,
		WaitSelectCardList,
		WaitChangeCardConfirm,
		WaitEditDeck3,
		WaitFinish,
		Finish,
		End,
	}
	#endregion

	#region Variables
	/// <summary>
	/// Never assigned before the first update, so it starts at Init, the enum's default value.
	/// </summary>
	private Status m_Status;
	private Ixrelin.Gui.TutorialUtil m_TutorialUtil;
	private Ixrelin.Gui.TutorialUtil.TitleMessage m_TitleMsg;
	private Ixrelin.Gui.TutorialUtil.MessageBox m_MsgObj;
	private Ixrelin.Gui.TutorialUtil.HighLightFrame m_HighLightFrame;
	private Ixrelin.Gui.TutorialUtil.FingerCursor m_FingerCursor;
	private Ixrelin.Gui.TutorialUtil.ImageMessageBox m_ImageMsgBox;
	/// <summary>
	/// Set only in WaitShowCardDeck. It stays null on the skip path, which is why Finish tests it
	/// before use.
	/// </summary>
	private GuiCardDeck m_RefCmp;
	/// <summary>
	/// True for the first support card pass. That pass limits selection to card 5, offers only the
	/// first qualifying slot and shows the first-time messages. WaitEditDeck3 clears it once the
	/// first change is confirmed.
	/// </summary>
	private bool m_bIsSupportCardFirstTime = true;
	#endregion
	#region Initialize
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		base.Init(arg);
	}
	#endregion

	#region ProductUpdate
	protected override void OnStartProduct()
	{
		// Set before base.OnStartProduct runs, so the base start already sees it.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}
	/// <summary>
	/// Null means not started. WaitSkipCommand creates it, steps it one MoveNext per frame and sets
	/// it back to null when it is exhausted.
	/// </summary>
	private System.Collections.IEnumerator ChangePlayerEnumerator = null;
	/// <summary>
	/// Shows a loading icon and the InitFadeOut fade, waits for the fade, runs the player rebuild
	/// and then takes the fade's alpha back to 0. Every fade call here refers to the same name,
	/// InitFadeOut.
	/// </summary>
	public IEnumerator ChangePlayer()
	{
		Ixrelin.Gui.Api.AddLoadingIcon(Ixrelin.Gui.NowLoadingManager.Layer.Resource, "ChangePlayer");

		Ixrelin.Gui.Api.AddFadeInstance("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_3D, 0, 0, 0, 0, 1f, 1f, false, 0);
		
		// Lets one frame pass, so IsFadeing first checks the new fade on the next step.
		yield return null;
		
		while(Ixrelin.Gui.Api.IsFadeing("InitFadeOut"))
			yield return null;
		
		// Forwards the nested rebuild enumerator one step per outer step and drops the values it
		// yields.
		IEnumerator ie = Ixrelin.Db.DbPartyManager.rebulidPlayer(null);
		while (ie.MoveNext())
			yield return null;

		Ixrelin.Gui.Api.RemoveLoadingIcon(Ixrelin.Gui.NowLoadingManager.Layer.Resource, "ChangePlayer");
		// Keeps the fade's current color and changes only its alpha, to 0.
		Ixrelin.Gui.Api.ChangeFadeColorAlpha("InitFadeOut", Ixrelin.Gui.Api.GetFadeColor("InitFadeOut"), 0f, 1f, true);
	}
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status) {
		// WaitShowTitle won't move on until IsLoadResource reports that these resources are
		// loaded. GetAtlas later reads 8006 for the skip prompt, 8007 in __OnClickMsg_05 and 8008
		// on the final screen.
		case Status.Init:
			Ixrelin.Gui.GuiManager.Instance.tutorialKind = Ixrelin.Gui.Constants.TutorialKind.CardDeck2;

			m_TutorialUtil = Ixrelin.Gui.TutorialUtil.Create(gameObject);
			m_TutorialUtil.LoadResource(8006);
			m_TutorialUtil.LoadResource(8007);
			m_TutorialUtil.LoadResource(8008);
			m_Status = Status.ShowTitle;
			break;
		case Status.WaitFinish:
			// Reached only from __OnClickHomeButton, after SetUpFinish, and only on the full path,
			// where m_RefCmp has already been set.
			if (false == m_RefCmp.IsEnd)
				return;
			m_Status = Status.Finish;
			break;
		case Status.Finish:
			// Dragging was limited earlier in the tutorial, so both kinds are turned back on.
			if(m_RefCmp) {
				m_RefCmp.deckList.EnableDragDeck = true;
				m_RefCmp.deckList.EnableDragCard = true;
			}
			// Click targets and screen collision are cleared before the util is destroyed.
			m_TutorialUtil.SetClickObjList((GameObject)null, null);
			m_TutorialUtil.SetEnableScreenCollision(false);
			m_TutorialUtil.Destroy();
			Ixrelin.Gui.GuiManager.Instance.tutorialKind = Ixrelin.Gui.Constants.TutorialKind.None;

			// Hands control to the base hide loop and asks for destruction on hide. End has no
			// case, so this switch does no more work.
			m_BaseStatus = BaseStatus.HideLoop;
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;
		case Status.ShowTitle:
			m_TitleMsg = m_TutorialUtil.CreateTitleMessage("$tuto_05_001", "$tuto_01_000");
			m_Status = Status.WaitShowTitle;
			break;
		case Status.WaitShowTitle:
			// Both the title's show loop and the resource load must be complete before the title
			// is hidden.
			if (false == m_TitleMsg.IsShowLoop)
				return;
			if (false == m_TutorialUtil.IsLoadResource())
				return;
			m_TutorialUtil.HideObjs();
			m_Status = Status.WaitTitleHide;
			break;
		case Status.WaitTitleHide:
			if (false == m_TitleMsg.IsHideLoop)
				return;
			// Skip prompt with a single button list. Clicking the list calls __OnClickSkip, which
			// moves to WaitSelectSkip.
			m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8006));
            m_ImageMsgBox.SetImageWidth(600);
            m_ImageMsgBox.SetButtonText("$tuto_skip_ask");
			m_ImageMsgBox.Set(string.Empty, "$tuto_05_002");
			m_ImageMsgBox.AddScreenScaleOffset(0, -0.3f);
			m_TutorialUtil.SetClickObjList(m_ImageMsgBox.ButtonObjList, new EventDelegate.Callback(__OnClickSkip));
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitSelectSkip:
			// A result of 0 continues the tutorial and 1 skips it. Any other value leaves the
			// status unchanged, so it is read again next frame.
			int n = m_ImageMsgBox.Result;
			switch (n) {
			case 0: __OnClickMsg_01(); m_Status = Status.WaitSelect; break;
			case 1:
				{
					m_TutorialUtil.SetEnableScreenCollision(true);
					m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
						Ixrelin.Network.NetworkManager.execCommandCoordinate, "TutorialStep");
					m_Status = Status.WaitSkipCommand; 
				}
				break;
			}
			break;
		case Status.WaitSkipCommand:
			// Returns each frame while the queued TutorialStep task still exists.
			if (true == _IsExistTaskId(ref m_TaskId)) {
				return;
			}
			// The frame that creates the enumerator runs none of its body. For example, frame A
			// creates it, frame B runs the first step, and the frame on which MoveNext returns
			// false starts field idle and goes to Finish.
			if(ChangePlayerEnumerator == null) {
				ChangePlayerEnumerator = ChangePlayer();
			}else{
				if(ChangePlayerEnumerator.MoveNext() == true) {
					break;
				}
				ChangePlayerEnumerator = null;
				Ixrelin.Field.FieldManager.Instance.StartFieldIdle(true);
				m_Status = Status.Finish;
			}
			break;
		case Status.WaitShowCardDeck:
			GuiCardDeck cardDeck = Ixrelin.Gui.GuiManager.Instance.cardDeck;
			// Waits until the card deck screen exists and has reached its WaitSelect status.
			if (null == cardDeck || cardDeck.status != GuiCardDeck.Status.WaitSelect)
		        return;
			m_RefCmp = cardDeck;
			m_FingerCursor = m_TutorialUtil.CreateFingerCursor(m_RefCmp.TutorialDeckDragObj, new Vector2(0, 200));
			// Any existing position tween on the cursor is removed before a new looping tween is
			// started. The new tween slides the cursor 200 units left over 1.0 second, then starts
			// again.
			Ixrelin.Gui.Util.RemoveComponent<TweenPosition>(m_FingerCursor.m_Obj, true);
			TweenPosition tPos = TweenPosition.Begin(m_FingerCursor.m_Obj, 1.0f, m_FingerCursor.m_Obj.transform.localPosition + new Vector3(-200, 0, 0));
			tPos.style = UITweener.Style.Loop;
			tPos.m_GuiAction = Ixrelin.Gui.Constants.Action.ShowLoop;
			tPos.tweenGroup = (int)tPos.m_GuiAction;
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_005", GuiLayoutControl.Anchor.None);
			m_MsgObj.AddScreenScaleOffset(-0.1f, 0.4f);
			// Only whole decks can be dragged here. The screen's drag event calls __OnClickMsg_02.
			m_RefCmp.deckList.EnableDragDeck = true;
			m_RefCmp.deckList.EnableDragCard = false;
			m_RefCmp.deckList.UpdateInfo();
			m_RefCmp.TutorialDeckDragEvent = new EventDelegate(__OnClickMsg_02);
			// With no screen click callback, tapping the screen doesn't move the tutorial on; only
			// the deck drag does.
			m_TutorialUtil.SetClickScreenCallBack(null);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitEditDeck:
			if (m_RefCmp.status != GuiCardDeck.Status.WaitSelect)
				return;
		        
			SpringPanel oSpringPanel = m_RefCmp.deckList.scrollView.GetComponent<SpringPanel>();
			// An enabled SpringPanel means the scroll view is still moving, so the main frame
			// collider isn't placed yet.
			if (oSpringPanel && oSpringPanel.enabled)
				return;

			BoxCollider oDeckFrameMainCol = m_RefCmp.TutorialDeckCardFrameCol(GuiCardDeckList.CardKind.Main);
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_006", GuiLayoutControl.Anchor.TopLeft, true);
			m_MsgObj.AddScreenScaleOffset(-0.5f, 0.3f);
			m_TutorialUtil.CreateFingerCursor(oDeckFrameMainCol.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale(-0.06f, -0.06f));
			m_TutorialUtil.CreateHighLightFrame(oDeckFrameMainCol);
			m_TutorialUtil.SetClickObjList(oDeckFrameMainCol.gameObject, __OnClickMsg_03);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitSelectJobCardList:
			if (m_RefCmp.status != GuiCardDeck.Status.WaitSelectCard)
				return;
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_007", GuiLayoutControl.Anchor.Top, true);
			m_MsgObj.AddScreenScaleOffset(0, 0.3f);
			// Only card 2 is offered. The shared list is cleared first so that no earlier entries
			// remain.
			int[] arCatdList1 = new int[] { 2 };
			m_TutorialUtil.CreateSelectCard(false);
			m_TutorialUtil.CreateSelectCardHighLightFrame(arCatdList1, false);

			m_RefCmp.TutorialSelectCardList.Clear();
			m_RefCmp.TutorialSelectCardList.AddRange(arCatdList1);
			
			m_RefCmp.TutorialSelectCard = true;
			m_RefCmp.TutorialSelectCardEvent = new EventDelegate(__OnClickSelectJobCard);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitChangeJobCardConfirm:
			if (m_RefCmp.status != GuiCardDeck.Status.WaitSelectCardJobConfirm)
				return;
			// Uses the same message and placement as WaitChangeCardConfirm, but OK leads to
			// __OnClickMsg_04 here.
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_007a", GuiLayoutControl.Anchor.TopLeft, true);
			m_MsgObj.AddScreenScaleOffset(-0.45f, -0.63f);
			BoxCollider oOKButtonCol1 = m_RefCmp.TutorialGetSelectCardConfirmOK;
			m_TutorialUtil.CreateFingerCursor(oOKButtonCol1.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale(-0.15f, 0));
			m_TutorialUtil.SetClickObjList(oOKButtonCol1.gameObject, __OnClickMsg_04);
			m_TutorialUtil.CreateHighLightFrame(oOKButtonCol1);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitEditDeck2:
			if (m_RefCmp.status != GuiCardDeck.Status.WaitSelect)
				return;
			UIWidget[] widgets = m_RefCmp.TutorialStatusJobWidgets;
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_008", GuiLayoutControl.Anchor.TopLeft, true);
			m_MsgObj.AddScreenScaleOffset(-0.5f, -0.35f);
			// One frame covers all job status widgets, scaled 1.3 wide and 1.1 high.
			m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
			m_HighLightFrame.SetWidgets(widgets);
			m_HighLightFrame.AddSizeScale(new Vector2(1.3f, 1.1f));
			m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_05);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitSelectCardList:
			if(m_RefCmp.status != GuiCardDeck.Status.WaitSelectCard)
				return;
			m_RefCmp.TutorialSelectCardList.Clear();
			// The first pass allows only card 5 and highlights it. Later passes open the selection
			// with CreateSelectCard(true) and leave the list empty.
			if (m_bIsSupportCardFirstTime) {
				int[] arCatdList2 = new int[] { 5 };
				m_TutorialUtil.CreateSelectCard(false);
				m_TutorialUtil.CreateSelectCardHighLightFrame(arCatdList2, false);
				m_RefCmp.TutorialSelectCardList.AddRange(arCatdList2);
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_012", GuiLayoutControl.Anchor.Top, true);
				m_MsgObj.AddScreenScaleOffset(0, 0.1f);
			} else {
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_012a", GuiLayoutControl.Anchor.Top, true);
				m_MsgObj.AddScreenScaleOffset(0, 0.1f);
				m_TutorialUtil.CreateSelectCard(true);
			}
			m_RefCmp.TutorialSelectCard = true;
			m_RefCmp.TutorialSelectCardEvent = new EventDelegate(__OnClickSupportCard);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitChangeCardConfirm:
			if(m_RefCmp.status != GuiCardDeck.Status.WaitSelectCardJobConfirm)
				return;
			m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_007a", GuiLayoutControl.Anchor.TopLeft, true);
			m_MsgObj.AddScreenScaleOffset(-0.45f, -0.63f);
			BoxCollider oOKButtonCol2 = m_RefCmp.TutorialGetSelectCardConfirmOK;
			m_TutorialUtil.CreateFingerCursor(oOKButtonCol2.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale(-0.15f, 0));
			m_TutorialUtil.SetClickObjList(oOKButtonCol2.gameObject, __OnClickSelectCardConfirm);
			m_TutorialUtil.CreateHighLightFrame(oOKButtonCol2);
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitEditDeck3:
			if (m_RefCmp.status != GuiCardDeck.Status.WaitSelect)
				return;
			// The flag must be cleared before the call so that the scan takes its later-pass
			// branch. The call sets WaitSelect, so this case runs only once per pass.
			m_bIsSupportCardFirstTime = false;
			__OnClickMsg_SelectCard();
			break;
		}
	}
	#endregion
	#region Event
	#region Event Hide
	protected override void OnHide()
	{
		base.OnHide();
	}
	#endregion
	/// <summary>
	/// Hides the tutorial objects and moves to WaitTitleHide, the same state that WaitShowTitle
	/// reaches.
	/// </summary>
	private void __OnClickTitle()
	{
		// The method name is logged only when IsTTY is true; otherwise an empty string is passed.
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickTitle()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitTitleHide;
	}
	private void __OnClickSkip()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickSkip()":string.Empty);
		m_Status = Status.WaitSelectSkip;
	}
	private void __OnClickMsg_01()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_01()":string.Empty);
		m_TutorialUtil.HideObjs();
		// Points at the Card tab. Clicking it calls __OnClickCardTab, which points at the card
		// deck menu item.
		m_TutorialUtil.CreateTabClick(GuiMainMenu.TabKind.Card, "$tuto_01_003", __OnClickCardTab);
		m_Status = Status.WaitSelect;
	}
	private void __OnClickCardTab()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickCardTab()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.CreateTabItemClick(GuiMainMenu.TabKind.Card, Ixrelin.Gui.GuiManager.MenuMode.CardDeck, "$tuto_01_004", __OnClickCardDeck);
		m_Status = Status.WaitSelect;
	}
	private void __OnClickCardDeck()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickCardDeck()":string.Empty);
		m_TutorialUtil.HideObjs();
		// Screen collision is turned on while the card deck screen opens. WaitShowCardDeck polls
		// for it.
		m_TutorialUtil.SetEnableScreenCollision(true);
		m_Status = Status.WaitShowCardDeck;
	}
	private void __OnClickMsg_02()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_02()":string.Empty);
		m_TutorialUtil.HideObjs();
		// Stops all dragging so that only the main frame click set up in WaitEditDeck can advance
		// the tutorial.
		m_RefCmp.deckList.EnableDragDeck = false;
		m_RefCmp.deckList.EnableDragCard = false;
		m_RefCmp.deckList.UpdateInfo();
		m_TutorialUtil.SetEnableScreenCollision(true);
		m_Status = Status.WaitEditDeck;
	}
	private void __OnClickMsg_03()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_03()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitSelectJobCardList;
	}
	private void __OnClickSelectJobCard()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickSelectJobCard()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitChangeJobCardConfirm;
	}
	private void __OnClickMsg_04()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_04()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_Status = Status.WaitEditDeck2;
	}
	private void __OnClickMsg_05()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_05()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8007));
        m_ImageMsgBox.SetImageWidth(800);
		m_ImageMsgBox.Set(string.Empty, "$tuto_05_009", null, GuiLayoutControl.Anchor.Bottom, false);
		m_ImageMsgBox.AddScreenScaleOffset(0, 0.1f);
		m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_06);
		m_Status = Status.WaitSelect;
	}
	private void __OnClickMsg_06()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_06()":string.Empty);
		m_TutorialUtil.HideObjs();
		// Adds one highlight frame per widget in TutorialCardFrames. m_HighLightFrame ends up
		// holding only the last one.
		List<UIWidget> lFrames = Ixrelin.Gui.GuiManager.Instance.cardDeck.TutorialCardFrames;
		for (int i = 0; i < lFrames.Count; ++i) {
			m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
			m_HighLightFrame.SetWidget(lFrames[i]);
			m_HighLightFrame.AddSizeScale(new Vector2(1.1f, 1.1f));
		}
		m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_010", GuiLayoutControl.Anchor.TopRight, true);
		m_MsgObj.AddScreenScaleOffset(0.5f, 0.3f);
		m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_SelectCard);
		m_Status = Status.WaitSelect;
	}
	/// <summary>
	/// Offers the support slots that qualify and counts them in n. If none qualify, it shows the
	/// closing image box instead. It is called again by WaitEditDeck3 after each confirmed change,
	/// so the loop ends only when no slot qualifies.
	/// </summary>
	private void __OnClickMsg_SelectCard()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_07()":string.Empty);
		m_TutorialUtil.HideObjs();
		List<GameObject> gameObjList = new List<GameObject>();
		GuiCardDeckList.ItemInfo oDeckItemInfo = (GuiCardDeckList.ItemInfo)m_RefCmp.TutorialDeckItem.baseItemInfo;
		Ixrelin.Db.DbManager.JobCardInfo oCurrentJob = Ixrelin.Gui.Util.GetCurrentJobCard();
		int n = 0;
		bool isIntellectTypeJust = false; 
		// This scans the four support slots, Support1 through Support4. A slot is offered when
		// it is empty or when the equipped job cannot use its card. With 5 - 1 = 4, the main slot
		// is never included.
		for (int i = 0; i < (5 - 1); ++i) {
			// Adds i to Support1, so i = 2 gives Support3. Its integer value indexes
			// m_ItemInfoArray and also selects the frame colliders.
			GuiCardDeckList.CardKind cardType = GuiCardDeckList.CardKind.Support1 + i;
			int index = (int)cardType;
			Ixrelin.Db.DbManager.CardInfo oCardInfo = oDeckItemInfo.m_ItemInfoArray[index].Card;
			bool isCheck = false;
			if (null == oCardInfo) {
				isCheck = true;
			} else {
				// The current deck's job equipment is looked up again on every iteration. A card
				// the job can't use makes its slot qualify and sets isIntellectTypeJust.
				Ixrelin.DataSheet.RecordSheet9.Record oEquipment = Ixrelin.DataSheet.RecordSheet9.Find(Ixrelin.Db.Api.GetEquipment(Ixrelin.Db.Api.GetCurrentCardDeck(), Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
				bool IsUseCard = Ixrelin.Db.DbManager.JobCardInfo.isUseCard(oEquipment, oCardInfo.getCard());
				if(!IsUseCard)
				{
					isCheck=true;
					isIntellectTypeJust = true;
				}
			}
			if (!isCheck)
				continue;
			BoxCollider oCardFrame = m_RefCmp.TutorialDeckCardFrameCol(cardType);
			m_TutorialUtil.CreateFingerCursor(oCardFrame.gameObject, Ixrelin.Gui.TutorialUtil.GetOffsetLeftRightScreenScale(-0.05f, -0.05f));
			m_TutorialUtil.CreateHighLightFrame(oCardFrame).AddSizeScale(new Vector2(1.1f, 1.1f));
			// Both the slot frame and its container are registered as click targets, so a click on
			// either one calls __OnClickSetSupportCard.
			gameObjList.Add(oCardFrame.gameObject);
			gameObjList.Add(m_RefCmp.TutorialDeckCardContainerCol(cardType).gameObject);
			n++;
			if(m_bIsSupportCardFirstTime)
			{
				//スキルカードの場合は１枚目だけでOK
				break;
			}
		}
		if (0 < n) {
			if(m_bIsSupportCardFirstTime)
			{
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_011", GuiLayoutControl.Anchor.TopRight, true);
				m_MsgObj.AddScreenScaleOffset(0.5f, 0.3f);
			}
			else
			{
				// n is passed as the format argument, so with Support1 and Support3 qualifying,
				// the text is formatted with 2.
				string cardChengeMessage = System.String.Format(Ixrelin.Gui.Util.GetGuiText("$tuto_05_013").GetDisplayText(), n);
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, cardChengeMessage, GuiLayoutControl.Anchor.TopRight, true);
				m_MsgObj.AddScreenScaleOffset(0.5f, 0.3f);
				if(isIntellectTypeJust)
				{
					// This extra box is added only when at least one offered slot held a card the
					// job can't use.
					m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_05_014", GuiLayoutControl.Anchor.TopRight, true);
					m_MsgObj.AddScreenScaleOffset(0.5f, 0);
				}
			}
			m_TutorialUtil.SetClickObjList(gameObjList, __OnClickSetSupportCard);
		} else {
			// No slot qualifies, so the closing image box from atlas 8008 is shown. A screen click
			// calls __OnClickMsg_End.
			m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8008));
            m_ImageMsgBox.SetImageWidth(800);
			m_ImageMsgBox.Set(string.Empty, "$tuto_05_015", null, GuiLayoutControl.Anchor.Top, true);
			m_ImageMsgBox.AddScreenScaleOffset(0, 0.3f);
			m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_End);
		}
		m_Status = Status.WaitSelect;
	}
	private void __OnClickSetSupportCard()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickSetSupportCard()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision(true);
		// WaitSelectCardList waits for the deck screen to reach WaitSelectCard before it offers
		// cards.
		m_Status = Status.WaitSelectCardList;
	}
	private void __OnClickSupportCard()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickSupportCard()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision(true);
		// The next step waits for the deck screen's confirm status before it highlights OK.
		m_Status = Status.WaitChangeCardConfirm;
	}
	private void __OnClickSelectCardConfirm()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickSupportCard()":string.Empty);
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision(true);
		// WaitEditDeck3 waits for the deck screen to return to WaitSelect before it rescans the
		// slots.
		m_Status = Status.WaitEditDeck3;
	}	private void __OnClickMsg_End()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickMsg_End()":string.Empty);
		m_TutorialUtil.HideObjs();
		// Card selection is handed back to the deck screen before the Home tab prompt appears.
		m_RefCmp.TutorialSelectCard = false;
		m_TutorialUtil.CreateTabClick(GuiMainMenu.TabKind.Home, "$tuto_05_016", __OnClickHomeButton);
		m_Status = Status.WaitSelect;
	}
	private void __OnClickHomeButton()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickHomeButton()":string.Empty);
		m_TutorialUtil.HideObjs();
		// WaitFinish then polls m_RefCmp.IsEnd before Finish tears down the tutorial.
		m_TutorialUtil.SetUpFinish();
		m_Status = Status.WaitFinish;
	}
	#endregion
}
