/*
 * Runs the card-composition tutorial as a state machine that is checked once per frame on top of
 * the card composition window. OnUpdateProduct reads m_Status, and each state either waits for a
 * condition or builds overlays through a TutorialUtil. Those conditions come from the composition
 * window, the title message or the main menu, and the overlays are message boxes, highlight
 * frames, finger cursors and click targets. Click callbacks registered on those overlays hide the
 * current objects and set the next status, so control passes back and forth between update states
 * and click handlers. The player first chooses to skip or continue: skipping queues a network
 * command and jumps to Finish, while continuing walks through opening the window, picking a card,
 * the material explanations, choosing a material card, composing and returning Home. Finish
 * destroys the TutorialUtil, clears the global tutorial kind and hands the hide to the base
 * product.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;

public class GuiCardCompositTutorial : GuiProduct
{
    // const.
    private const int TUTORIAL_RESOURCE_ID = 8002;

    // member.
    private enum Status
    {
        Init,                   // Start.
        WaitSelectSkip,         // Wait select.
        WaitSkipCommand,        // Wait skip command.
        WaitSelect,             // Wait select.
        ShowTitle,              // Show title.
        WaitShowTitle,          // Wait show title.
        WaitTitleHide,          // Wait hide title.
        WaitShowCardComposit,   // Wait open card composit.
        WaitEditComposit,       // Wait select card.
        WaitEditComposit2,      // Wait composit button.
        WaitEditComposit3,      // Wait close window.
        WaitEditComposit4,      // Wait close window.
        CreateMaterialCardOK,   // Create material card OK.
        WaitCompositExp,        // Wait composit.
        WaitCompositSeed,       // Wait composit.
        WaitCompositAbility,    // Wait composit.

        SeedAnimation,          // Seed.

        WaitFinish,             // Wait finish.
        Finish,                 // Finish.
        End,                    // End.
    }
    /// <summary>
    /// WaitSelect and End have no case in the switch, so in those states the update does nothing
    /// and only a click callback can move the flow on. Polling states keep their status until their
    /// condition holds, so their setup code runs once, on the frame the condition first becomes
    /// true.
    /// </summary>
    private Status m_Status = Status.Init;

    /// <summary>
    /// Created in the Init state and destroyed in Finish; every overlay, click target and screen
    /// block in the flow goes through it, so it must exist before any other state or callback runs.
    /// </summary>
    private TutorialUtil m_TutorialUtil;
    private TutorialUtil.TitleMessage m_TitleMsg;
    /// <summary>
    /// Reassigned by each step that shows a message; the steps call HideObjs on the TutorialUtil
    /// before creating the next box and then overwrite this field.
    /// </summary>
    private TutorialUtil.MessageBox m_MsgObj;
    private TutorialUtil.HighLightFrame m_HighLightFrame;
    private TutorialUtil.FingerCursor m_FingerCursor;
    /// <summary>
    /// Holds the skip prompt built in WaitTitleHide, whose Result is read in WaitSelectSkip; it is
    /// reassigned by the image explanations in __OnClickMsg_04 and __OnClickMsg_09.
    /// </summary>
    private TutorialUtil.ImageMessageBox m_ImageMsgBox;
    /// <summary>
    /// Card entries offered as composition material in __OnClickMsg_09: the single entry 7
    /// normally, or 0 through 499 in menu test mode.
    /// </summary>
    private int[] m_MaterialCardList;

    // プロダクト取得.
    private GuiCardComposit _refProduct
    {
        // Fetched from GuiManager on every access rather than cached. WaitShowCardComposit checks
        // it for null, and the states and callbacks that run after that state use it directly.
        get { return GuiManager.Instance.cardComposit; }
    }

    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
    {
        base.Init(arg);
    }

    protected override void OnStartProduct()
    {
        // Set before the base start so the flag is already in place when base.OnStartProduct runs.
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        // Runs after the base update on every frame; a state that is still waiting breaks out and
        // is checked again on the next frame.
        switch (m_Status)
        {
            // 初期化.
            case Status.Init:
                // Marks the card composition tutorial as the active tutorial globally; Finish
                // resets it to None.
                GuiManager.Instance.tutorialKind = Constants.TutorialKind.CardComposit;
                m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
                // These IDs are loaded up front and later fetched with GetAtlas: 8009 for the skip
                // prompt, 8010 in __OnClickMsg_04 and 8011 in __OnClickMsg_09. WaitShowTitle does
                // not advance until IsLoadResource reports them loaded.
                m_TutorialUtil.LoadResource(8009);  // スキップポップアップ.
                m_TutorialUtil.LoadResource(8010);  // 星の素.
                m_TutorialUtil.LoadResource(8011);  // カードの組み合わせ.
                m_Status = Status.ShowTitle;
                break;

            // 終了待ち.
            case Status.WaitFinish:
                // Waits for the composition window to report IsEnd after __OnClickHomeButton
                // called SetUpFinish; returning here has the same effect as break, since nothing
                // follows the switch.
                if (!_refProduct.IsEnd)
                {
                    return;
                }
                m_Status = Status.Finish;
                break;

            // 終了.
            case Status.Finish:
                // Click targets and screen collision are cleared while the TutorialUtil still
                // exists, and only then is it destroyed. This state is also reached straight from
                // WaitSkipCommand, and nothing in it touches the composition window.
                m_TutorialUtil.SetClickObjList((GameObject)null, null);
                m_TutorialUtil.SetEnableScreenCollision(false);
                m_TutorialUtil.Destroy();
                GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;
                // Hands the rest to the base with HideLoop and m_bHideDestroy set; End has no
                // case, so the update loop goes idle from here.
                m_BaseStatus = BaseStatus.HideLoop;
                m_bHideDestroy = true;
                m_Status = Status.End;
                break;

            //--------------------------------------------------------

            // チュートリアルの開始メッセージ.
            case Status.ShowTitle:
                m_TitleMsg = m_TutorialUtil.CreateTitleMessage("$tuto_03_001", "$tuto_01_000");
                m_Status = Status.WaitShowTitle;
                break;

            // タイトルチュートリアル表示待ち.
            case Status.WaitShowTitle:
                // Advances only when the title is fully shown and the resources from Init are
                // loaded, so the skip prompt built in WaitTitleHide can fetch atlas 8009.
                if (!m_TitleMsg.IsShowLoop) { break; }
                if (!m_TutorialUtil.IsLoadResource()) { break; }
                // Starts hiding the title; WaitTitleHide waits for its hide loop before building
                // the skip prompt.
                m_TutorialUtil.HideObjs();
                m_Status = Status.WaitTitleHide;
                break;

            // タイトルチュートリアル非表示待ち.
            case Status.WaitTitleHide:
                if (!m_TitleMsg.IsHideLoop) { break; }
                // The skip prompt is an image box on the 8009 atlas at width 700, offset by (0,
                // -0.3) in screen scale. Its buttons call __OnClickSkip, which only changes the
                // status; which button was pressed is read from Result afterwards.
                m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8009));
                m_ImageMsgBox.SetImageWidth(700);
                m_ImageMsgBox.SetButtonText("$tuto_skip_ask");
                m_ImageMsgBox.Set(string.Empty, "$tuto_03_002", null, GuiLayoutControl.Anchor.None, false);
                m_ImageMsgBox.AddScreenScaleOffset(0.0f, -0.3f);
                m_TutorialUtil.SetClickObjList(m_ImageMsgBox.ButtonObjList, __OnClickSkip);
                m_Status = Status.WaitSelect;
                break;

            // スキップ選択待機.
            case Status.WaitSelectSkip:
                // Result 0 continues the tutorial and 1 skips it. Any other value leaves the
                // status unchanged, so this case reads Result again on the next frame.
                switch (m_ImageMsgBox.Result)
                {
                    // 通常.
                    case 0:
                        // __OnClickMsg_01 already sets WaitSelect, and the assignment below sets
                        // the same value again.
                        __OnClickMsg_01();
                        m_Status = Status.WaitSelect;
                        break;
                    // スキップ.
                    case 1:
                        // Screen collision is turned on before the command is queued and stays on
                        // while the skip request is running.
                        m_TutorialUtil.SetEnableScreenCollision(true);
                        // Queues the TutorialStep command on the main async queue and keeps its
                        // task id in the inherited m_TaskId for WaitSkipCommand to check.
                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "TutorialStep");
                        m_Status = Status.WaitSkipCommand;
                        break;
                }
                break;

            // スキップ時のコマンド完了待機.
            case Status.WaitSkipCommand:
                // Waits while _IsExistTaskId still finds the task. After that, the field is put
                // into idle and the flow jumps to Finish, past every later tutorial step.
                if (_IsExistTaskId(ref m_TaskId)) { break; }
                Ixrelin.Field.FieldManager.Instance.StartFieldIdle(true);
                m_Status = Status.Finish;
                break;

            // カード合成ウィンドウオープン待ち.
            case Status.WaitShowCardComposit:
                // Waits until the composition window exists and reports WaitSelectCard; this is
                // the one state that checks the window for null, because it is the first to use it
                // after the player opens it from the menu.
                if (null == _refProduct || GuiCardComposit.Status.WaitSelectCard != _refProduct.status) { break; }
                m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_005", GuiLayoutControl.Anchor.TopLeft, true);
                m_MsgObj.AddScreenScaleOffset(-0.45f, 0.32f);
                // The single entry 1 is highlighted and registered with the window as the tutorial
                // card, and __OnClickSelectCard is given as TutorialSelectCardEvent to move the
                // flow to WaitEditComposit.
                int[] tutorialSelectCardList = new int[] { 1 };
                m_TutorialUtil.CreateSelectCard(false);
                m_TutorialUtil.CreateSelectCardHighLightFrame(tutorialSelectCardList, false);
                // Cleared before AddRange so entries left by an earlier step do not stay in the
                // window's list.
                _refProduct.TutorialSelectCardList.Clear();
                _refProduct.TutorialSelectCardList.AddRange(tutorialSelectCardList);
                _refProduct.TutorialSelectCard = true;
                _refProduct.TutorialSelectCardEvent = new EventDelegate(__OnClickSelectCard);
                m_Status = Status.WaitSelect;
                break;

            // カードの合成ウィンドウ編集中待ち.
            case Status.WaitEditComposit:
                // Waits for the window's edit state, then outlines TutorialWindow at 0.75 scale.
                // Any screen click then starts the explanation chain __OnClickMsg_02, 03, 06 and
                // 07.
                if (GuiCardComposit.Status.WaitEditComposit != _refProduct.status) { break; }
                m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_006", GuiLayoutControl.Anchor.Top, false);
                m_MsgObj.AddScreenScaleOffset(0.0f, -1.2f);
                m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
                m_HighLightFrame.SetBounds(_refProduct.TutorialWindow);
                m_HighLightFrame.AddSizeScale(new Vector2(0.75f, 0.75f));
                m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_02);
                m_Status = Status.WaitSelect;
                break;

            // 素材カードがあればチュートリアル用カードが作成出来たということでダイアログを表示する(素材カードが無ければそのメッセージは表示されない).
            case Status.CreateMaterialCardOK:
            {
                // This step uses the warehouse-move button of the select-card GUI: the message is
                // pinned over its collider, highlighted and pointed at by a finger cursor. Both
                // this button and the window's TutorialSelectCardEvent, set in
                // __OnClickSelectCard_1, lead to __OnClickSelectMaterialOK.
                BoxCollider butCol1 = GuiManager.Instance.selectCard.m_WarehouseMoveButtonObj.GetComponentInChildren<BoxCollider>();
                // Clears the tutorial selection flag set in __OnClickMsg_09 before pointing at the
                // button.
                _refProduct.TutorialSelectCard = false;
                m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_015", butCol1);
                m_MsgObj.AddFitOffset(butCol1, 0, 1.0f, 0, 48);
                m_TutorialUtil.CreateHighLightFrame(butCol1);
                m_TutorialUtil.CreateFingerCursor(butCol1.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(-0.1f, 0.0f));
                m_TutorialUtil.SetClickObjList(butCol1.gameObject, __OnClickSelectMaterialOK);
                m_Status = Status.WaitSelect;
                break;
            }

            // 合成ウィンドウ編集中待ち.
            case Status.WaitEditComposit2:
                // Same prompt as __OnClickMsg_14: once the window is back in its edit state, it
                // points at TutorialCompositDoItButtonCol, whose click calls __OnClickMsg_15.
                if (GuiCardComposit.Status.WaitEditComposit != _refProduct.status) { break; }
                m_TutorialUtil.HideObjs();
                BoxCollider butCol = _refProduct.TutorialCompositDoItButtonCol;
                m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_019", GuiLayoutControl.Anchor.TopRight, true);
                m_MsgObj.AddScreenScaleOffset(0.5f, -0.71f);
                m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame(butCol);
                m_HighLightFrame.AddSizeScale(new Vector2(1.05f, 1.05f));
                m_TutorialUtil.CreateFingerCursor(butCol.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(-0.2f, 0.0f));
                m_TutorialUtil.SetClickObjList(butCol.gameObject, __OnClickMsg_15);
                m_Status = Status.WaitSelect;
                break;

            // 合成待機.
            case Status.WaitCompositExp:
                // The three composition waits run in order: experience (WaitExpUser), color-stone
                // level-up, then ability level-up. Each waits for its window status and then makes
                // the card-detail TutorialCollisionMask the click target; the handler blocks
                // screen clicks and moves to the next wait.
                if (GuiCardComposit.Status.WaitExpUser != _refProduct.status) { break; }
                m_TutorialUtil.SetClickObjList(GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject, __OnClickMsg_16);
                m_Status = Status.WaitSelect;
                break;

            // 合成待機.
            case Status.WaitCompositSeed:
                if (GuiCardComposit.Status.WaitColorStoneLevelUpUser != _refProduct.status) { break; }
                m_TutorialUtil.SetClickObjList(GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject, __OnClickMsg_17);
                m_Status = Status.WaitSelect;
                break;

            // 合成待機.
            case Status.WaitCompositAbility:
                if (GuiCardComposit.Status.WaitAbilityLevelUpUser != _refProduct.status) { break; }
                m_TutorialUtil.SetClickObjList(GuiManager.Instance.cardDetail.TutorialCollisionMask.gameObject, __OnClickMsg_18);
                m_Status = Status.WaitSelect;
                break;

            // 合成ウィンドウ編集中待ち.
            case Status.WaitEditComposit3:
                // Waits for the edit state, then sends any screen click to __OnClickMsg_99, which
                // leads to the same Home step as __OnClickMsg_18.
                if (GuiCardComposit.Status.WaitEditComposit != _refProduct.status) { break; }
                m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_99);
                m_Status = Status.WaitSelect;
                break;

            // ホームボタンを作る.
            case Status.WaitEditComposit4:
                // Waits until the main menu's tab buttons are fully shown before pointing at the
                // Home tab; clicking it calls __OnClickHomeButton.
                if (!GuiManager.Instance.mainMenu.IsTabButtonShowLoop) { break; }
                m_TutorialUtil.CreateTabClick(GuiMainMenu.TabKind.Home, "$tuto_03_023", __OnClickHomeButton);
                m_Status = Status.WaitSelect;
                break;

            // シードアニメーション中.
            case Status.SeedAnimation:
                // Called on every frame while in SeedAnimation, which __OnClickMsg_05 enters;
                // __OnClickMsg_06 calls TutorialUpdate(true) once and switches to WaitSelect,
                // which ends these calls.
                _refProduct.TutorialUpdate(false);
                break;
        }
    }

	protected override void OnHide()
    {
        base.OnHide();
    }

    // タイトルボタンを押された.
    private void __OnClickTitle()
    {
        // The log text is built only when MainLoop.IsTTY() is true, and an empty string is passed
        // otherwise; every callback below opens the same way.
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickTitle()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Returns to WaitTitleHide, which builds the skip prompt once the title reaches its hide
        // loop.
        m_Status = Status.WaitTitleHide;
    }

    // スキップボタンを押された.
    private void __OnClickSkip()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSkip()" : string.Empty);
        // Only records that a prompt button was pressed; the choice is taken from the box's Result
        // on the next update.
        m_Status = Status.WaitSelectSkip;
    }

    // 説明１が押された.
    private void __OnClickMsg_01()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_01()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Continue branch: it points at the Card tab, whose click goes to __OnClickCardTab and
        // then to the CardComposit item and __OnClickCardComposit.
        m_TutorialUtil.CreateTabClick(GuiMainMenu.TabKind.Card, "$tuto_03_003", __OnClickCardTab);
        m_Status = Status.WaitSelect;
    }

    // カードボタンを押された.
    private void __OnClickCardTab()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCardTab()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.CreateTabItemClick(GuiMainMenu.TabKind.Card, GuiManager.MenuMode.CardComposit, "$tuto_03_004", __OnClickCardComposit);
        m_Status = Status.WaitSelect;
    }

    // カードの合成ポップアップを押された.
    private void __OnClickCardComposit()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCardComposit()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Blocks screen clicks while the composition window opens; WaitShowCardComposit takes over
        // once the window reports WaitSelectCard.
        m_TutorialUtil.SetScreenClickBlock();
        m_Status = Status.WaitShowCardComposit;
    }

    // カードを押された.
    private void __OnClickSelectCard()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCardComposit()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Clears the tutorial selection flag set in WaitShowCardComposit before moving on to
        // WaitEditComposit.
        _refProduct.TutorialSelectCard = false;
        m_Status = Status.WaitEditComposit;
    }

    // 合成に必要な素材１が押された.
    private void __OnClickMsg_02()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_02()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_007", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, 0.1f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        // This and the following explanation steps mostly share one pattern: hide the previous
        // overlay, show a message, outline a part of the window and register the next step as the
        // screen-click callback. Here TutorialSrcCardLvObj is outlined at width 1.05 and height
        // 1.1.
        m_HighLightFrame.SetBounds(_refProduct.TutorialSrcCardLvObj);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.05f, 1.1f));
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_03);
        m_Status = Status.WaitSelect;
    }

    // 合成に必要な素材２が押された.
    private void __OnClickMsg_03()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_03()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_008", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, 0.02f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        m_HighLightFrame.SetBounds(_refProduct.TutorialSrcCardStoneObj);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.05f, 0.7f));
        m_HighLightFrame.AddScreenPos(0.0f, -0.02f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_06);
        m_Status = Status.WaitSelect;
    }

    // 合成に必要な素材３が押された.
    private void __OnClickMsg_04()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_04()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Image explanation on the 8010 atlas at width 900, outlining the stone area like
        // __OnClickMsg_03; the next screen click goes to __OnClickMsg_05.
        m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8010));
        m_ImageMsgBox.SetImageWidth(900);
        m_ImageMsgBox.Set(string.Empty, "$tuto_03_009", null, GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, 0.08f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        m_HighLightFrame.SetBounds(_refProduct.TutorialSrcCardStoneObj);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.0f, 0.7f));
        m_HighLightFrame.AddScreenPos(0.0f, -0.02f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_05);
        m_Status = Status.WaitSelect;
    }

    // 合成に必要な素材１,２,３の説明ウィンドウが押された.
    private void __OnClickMsg_05()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_05()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_010", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, 0.02f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        m_HighLightFrame.SetBounds(_refProduct.TutorialSrcCardStoneObj);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.0f, 0.7f));
        m_HighLightFrame.AddScreenPos(0.0f, -0.02f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_06);
        // Unlike the other steps, this one enters SeedAnimation, so the update loop calls
        // TutorialUpdate(false) on every frame until the click reaches __OnClickMsg_06.
        m_Status = Status.SeedAnimation;
    }

    // 合成に必要な素材１,２,３が押された.
    private void __OnClickMsg_06()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_06()" : string.Empty);
        // TutorialUpdate(true) is called once before the overlays change, and setting WaitSelect
        // at the end leaves SeedAnimation if it was active.
        _refProduct.TutorialUpdate(true);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_011", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, -0.1f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        m_HighLightFrame.SetBounds(_refProduct.TutorialSrcCardAbilityObj);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.05f, 1.1f));
        m_HighLightFrame.AddScreenPos(0.0f, 0.01f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_07);
        m_Status = Status.WaitSelect;
    }

    // 合成した結果態が押された.
    private void __OnClickMsg_07()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_07()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Points at the material-group button with the message pinned above its collider by
        // AddFitOffset; pressing the button itself, not tapping the screen, advances to
        // __OnClickMsg_09.
        BoxCollider butCol = _refProduct.TutorialMaterialGroupButtonCol;
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_012", butCol);
        m_MsgObj.AddFitOffset(butCol, 0, 1.0f, 0, 48);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame(butCol);
        m_HighLightFrame.AddSizeScale(new Vector2(1.1f, 1.1f));
        m_TutorialUtil.CreateFingerCursor(butCol.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(-0.2f, 0.0f));
        m_TutorialUtil.SetClickObjList(butCol.gameObject, __OnClickMsg_09);
        m_Status = Status.WaitSelect;
    }

    // 素材カード所持数が１以上あることを知らせるメッセージ.
    private void __OnClickMsg_08()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_08()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_013", GuiLayoutControl.Anchor.Top, true);
        // A screen tap leads to the material-card selection in __OnClickMsg_09.
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_09);
        m_Status = Status.WaitSelect;
    }

    // チュートリアル用素材カードを取る説明が押された.
    private void __OnClickMsg_09()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_09()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_ImageMsgBox = m_TutorialUtil.CreateImageMessageBox(m_TutorialUtil.GetAtlas(8011));
        m_ImageMsgBox.SetImageWidth(600);
        m_ImageMsgBox.Set(string.Empty, "$tuto_03_014", null, GuiLayoutControl.Anchor.Top, true);
        m_ImageMsgBox.AddScreenScaleOffset(0.0f, 0.1f);
        // Entry 7 is the tutorial material card. In menu test mode the list is replaced by the
        // entries 0 to 499, 500 in total, and all of them are highlighted and registered with the
        // window.
        m_MaterialCardList = new int[] { 7 };
        if (GuiManager.Instance.IsMenuTest)
        {
            List<int> testCardList = new List<int>();
            for (int i = 0; i < 500; i++)
            {
                testCardList.Add(i);
            }
            m_MaterialCardList = testCardList.ToArray();
        }
        m_TutorialUtil.CreateSelectCard(false);
        m_TutorialUtil.CreateSelectCardHighLightFrame(m_MaterialCardList, true);
        _refProduct.TutorialSelectCard = true;
        _refProduct.TutorialSelectCardList.Clear();
        _refProduct.TutorialSelectCardList.AddRange(m_MaterialCardList);
        m_TutorialUtil.SetEnableScreenCollision(false);   // コリジョンは間違えて押された場合のために止めておく（タップでポップアップが消えるので）.
        // Picking a material card calls __OnClickSelectCard_1, which replaces this event with
        // __OnClickSelectMaterialOK.
        _refProduct.TutorialSelectCardEvent = new EventDelegate(__OnClickSelectCard_1);
        m_Status = Status.WaitSelect;
    }

    // チュートリアル用素材カードを取ったら.
    private void __OnClickSelectCard_1()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectCard_1()" : string.Empty);
        // The event is replaced before the status changes, so the next selection event from the
        // window goes to __OnClickSelectMaterialOK. The warehouse button set up in
        // CreateMaterialCardOK uses the same handler.
        _refProduct.TutorialSelectCardEvent = new EventDelegate(__OnClickSelectMaterialOK);
        m_TutorialUtil.HideObjs();
        m_Status = Status.CreateMaterialCardOK;
    }

    // 素材を取ったら.
    private void __OnClickSelectMaterialOK()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectMaterialOK()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Blocks screen clicks until WaitEditComposit2 sees the window back in its edit state.
        m_TutorialUtil.SetScreenClickBlock();
        m_Status = Status.WaitEditComposit2;
    }

    private void __OnClickMsg_12()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_12()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_017", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, -0.25f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        // Outlines the WindowKind.Element window with SetBoundsWindow at 1.8 times its width; the
        // next tap goes to __OnClickMsg_13, which does the same for WindowKind.Ability.
        m_HighLightFrame.SetBoundsWindow(_refProduct.TutorialGetCompositWindow(GuiCardComposit.WindowKind.Element));
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.8f, 1.05f));
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_13);
        m_Status = Status.WaitSelect;
    }

    private void __OnClickMsg_13()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_13()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_018", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, -0.6f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        m_HighLightFrame.SetBoundsWindow(_refProduct.TutorialGetCompositWindow(GuiCardComposit.WindowKind.Ability));
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.8f, 1.05f));
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_13a);
        m_Status = Status.WaitSelect;
    }

    private void __OnClickMsg_13a()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_13a()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_018a", GuiLayoutControl.Anchor.Top, true);
        m_MsgObj.AddScreenScaleOffset(-0.1f, -0.6f);
        BoxCollider butCol = _refProduct.TutorialCompositDoItButtonCol;
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame(butCol);
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.00f, 0.4f));
        m_HighLightFrame.AddScreenPos(-0.5f, -0.07f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_13b);
        m_Status = Status.WaitSelect;
    }

    private void __OnClickMsg_13b()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_13b()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_018b", GuiLayoutControl.Anchor.Bottom, true);
        m_MsgObj.AddScreenScaleOffset(0.0f, -0.78f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame();
        // Ability window again, this time at 0.75 of its height and moved by -0.42 vertically in
        // screen scale; the next tap goes to __OnClickMsg_14.
        m_HighLightFrame.SetBoundsWindow(_refProduct.TutorialGetCompositWindow(GuiCardComposit.WindowKind.Ability));
        //                                                        w     h
        m_HighLightFrame.AddSizeScale(new Vector2(1.8f, 0.75f));
        m_HighLightFrame.AddScreenPos(0.0f, -0.42f);
        m_TutorialUtil.SetClickScreenCallBack(__OnClickMsg_14);
        m_Status = Status.WaitSelect;
    }

    private void __OnClickMsg_14()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_14()" : string.Empty);
        m_TutorialUtil.HideObjs();
        BoxCollider butCol = _refProduct.TutorialCompositDoItButtonCol;
        // Same compose-button prompt as WaitEditComposit2, reached here through the explanation
        // chain that starts at __OnClickMsg_12.
        m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_03_019", GuiLayoutControl.Anchor.TopRight, true);
        m_MsgObj.AddScreenScaleOffset(0.5f, -0.71f);
        m_HighLightFrame = m_TutorialUtil.CreateHighLightFrame(butCol);
        m_HighLightFrame.AddSizeScale(new Vector2(1.05f, 1.05f));
        m_TutorialUtil.CreateFingerCursor(butCol.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(-0.2f, 0.0f));
        m_TutorialUtil.SetClickObjList(butCol.gameObject, __OnClickMsg_15);
        m_Status = Status.WaitSelect;
    }

    // 合成ボタンが押された.
    private void __OnClickMsg_15()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_15()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // Screen clicks stay blocked while the composition runs; WaitCompositExp takes over when
        // the window reaches WaitExpUser.
        m_TutorialUtil.SetScreenClickBlock();
        m_Status = Status.WaitCompositExp;
    }

    // 合成結果を表示しているときのコリジョンが押された.
    private void __OnClickMsg_16()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_16()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetScreenClickBlock();
        // Moves from the experience result to waiting for the color-stone level-up result.
        m_Status = Status.WaitCompositSeed;
    }

    // 合成結果を表示しているときのコリジョンが押された.
    private void __OnClickMsg_17()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_17()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetScreenClickBlock();
        // Moves on to waiting for the ability level-up result.
        m_Status = Status.WaitCompositAbility;
    }

    // 合成結果を表示しているときのコリジョンが押された.
    private void __OnClickMsg_18()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_18()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetScreenClickBlock();
        // The last result has been confirmed, and the flow continues at the Home-tab step.
        m_Status = Status.WaitEditComposit4;
    }

    // チュートリアルウィンドウが押された.
    private void __OnClickMsg_99()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_99()" : string.Empty);
        m_TutorialUtil.HideObjs();
        m_TutorialUtil.SetScreenClickBlock();
        // Leads to the same Home-tab step as __OnClickMsg_18.
        m_Status = Status.WaitEditComposit4;
    }

    // ホームボタンが押された.
    private void __OnClickHomeButton()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickHomeButton()" : string.Empty);
        m_TutorialUtil.HideObjs();
        // After SetUpFinish, WaitFinish waits for the composition window's IsEnd before Finish
        // tears everything down.
        m_TutorialUtil.SetUpFinish();
        m_Status = Status.WaitFinish;
    }
}
