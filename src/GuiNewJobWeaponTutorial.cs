/*
 * Runs a frame-driven tutorial step that shows a title, stores a confirmation flag, then points
 * the player at one card-deck button and waits for a click before tearing itself down. One of
 * three variants is chosen from the static flags: IsJobChangeMode is checked first, then
 * IsJobMode, otherwise the weapon variant. The Status advances Init, ShowTitle, WaitShowTitle,
 * WaitSelect; the click callback then sets Finish, which restores deck dragging, clears the global
 * tutorial kind and moves the base product into its hide loop.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.App;
using Ixrelin.Db;
using App = Ixrelin.App;
using Db = Ixrelin.Db;

public class GuiNewJobWeaponTutorial : GuiProduct {
	/// <summary>
	/// Tested before IsJobMode in every branch, so when both are true the job-change variant is
	/// used.
	/// </summary>
	public static bool IsJobChangeMode;

	public static bool IsJobMode = false;

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg) {
		base.Init(arg);
	}

	protected override void OnStartProduct() {
		// Set before calling the base start so the base start already sees it as true.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnDestroyProduct() {
		base.OnDestroyProduct();
	}

	private enum Status {
		Init,
		WaitSelect,
		ShowTitle,
		WaitShowTitle,
		WaitTitleHide,
		Finish,
		End
	};
	private Status m_Status;
	private TutorialUtil m_TutorialUtil;
	private TutorialUtil.TitleMessage m_TitleMsg;
	private TutorialUtil.MessageBox m_MsgObj;
	private TutorialUtil.HighLightFrame m_HighLightFrame;

	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();
		switch (m_Status)
		{
		case Status.Init:
			// Marks the global tutorial kind while this step runs; Finish resets it to None.
			GuiManager.Instance.tutorialKind = Constants.TutorialKind.NewJobWeapon;
			m_TutorialUtil = TutorialUtil.Create(gameObject, "__TutorialUtil");
			m_Status = Status.ShowTitle;
			break;
		case Status.ShowTitle:
			// The matching confirm flag is set and the save command queued as soon as the title is
			// created, before the player has clicked anything.
			if (IsJobChangeMode)
			{
				m_TitleMsg = m_TutorialUtil.CreateTitleMessage("$tuto_21_003", "$tuto_01_000");
				Db.Api.SetJobChangeConfirm(true);
				App.Api.AddAsyncCommand(DbManager.execClientSaveData2, false);
			}
			else if (IsJobMode)
			{
				m_TitleMsg = m_TutorialUtil.CreateTitleMessage("$tuto_21_002", "$tuto_01_000");
				Db.Api.SetJobConfirm(true);
				App.Api.AddAsyncCommand(DbManager.execClientSaveData2, false);
			}
			else
			{
				m_TitleMsg = m_TutorialUtil.CreateTitleMessage ("$tuto_21_001", "$tuto_01_000");
				Db.Api.SetWeaponConfirm (true);
				App.Api.AddAsyncCommand(DbManager.execClientSaveData2, false);
			}
			m_Status = Status.WaitShowTitle;
			break;
		case Status.WaitShowTitle:
			// Returns every frame until the title reports IsShowLoop; only then are the title
			// objects hidden and the button prompt built.
			if (!m_TitleMsg.IsShowLoop) return;
			m_TutorialUtil.HideObjs();

			GuiCardDeck cardDeck = GuiManager.Instance.cardDeck;

			if (IsJobChangeMode)
			{
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_21_003a", GuiLayoutControl.Anchor.TopLeft, true);
				// The job-change message box sits lower (0.6) than the other two variants (0.2).
				m_MsgObj.AddScreenScaleOffset( -0.5f, 0.6f );
				// Registers the highlighted button as the click target, routing its click to
				// __OnClickMsg_08.
				m_TutorialUtil.SetClickObjList( cardDeck.TutorialShowJobChangeWindowButton.gameObject, __OnClickMsg_08 );
				m_TutorialUtil.CreateHighLightFrame(cardDeck.TutorialShowJobChangeWindowButton).AddSizeScale(new Vector2(1.1f, 1.1f));
				m_TutorialUtil.CreateFingerCursor(cardDeck.TutorialShowJobChangeWindowButton.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(0, 0.03f));
			}
			else if (IsJobMode)
			{
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_21_002a", GuiLayoutControl.Anchor.TopLeft, true);
				m_MsgObj.AddScreenScaleOffset( -0.5f, 0.2f );
				m_TutorialUtil.SetClickObjList( cardDeck.TutorialShowJobWindowButton.gameObject, __OnClickMsg_08 );
				m_TutorialUtil.CreateHighLightFrame(cardDeck.TutorialShowJobWindowButton).AddSizeScale(new Vector2(1.1f, 1.1f));
				m_TutorialUtil.CreateFingerCursor(cardDeck.TutorialShowJobWindowButton.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(0, 0.03f));
			}
			else
			{
				m_MsgObj = m_TutorialUtil.CreateMessageBox(string.Empty, "$tuto_21_001a", GuiLayoutControl.Anchor.TopLeft, true);
				m_MsgObj.AddScreenScaleOffset( -0.5f, 0.2f );
				m_TutorialUtil.SetClickObjList( cardDeck.TutorialShowWeaponWindowButton.gameObject, __OnClickMsg_08 );
				m_TutorialUtil.CreateHighLightFrame(cardDeck.TutorialShowWeaponWindowButton).AddSizeScale(new Vector2(1.1f, 1.1f));
				m_TutorialUtil.CreateFingerCursor(cardDeck.TutorialShowWeaponWindowButton.gameObject, TutorialUtil.GetOffsetLeftRightScreenScale(0, 0.03f));
			}

			// WaitSelect has no case, so updates do nothing here until __OnClickMsg_08 sets
			// Finish.
			m_Status = Status.WaitSelect;
			break;
		case Status.Finish:
			{
				GuiCardDeck deck = GuiManager.Instance.cardDeck;
				m_TutorialUtil.HideObjs();
				deck.deckList.EnableDragDeck = true;
				deck.deckList.EnableDragCard = true;
				// Click routing and screen collision are cleared before TutorialUtil is destroyed.
				m_TutorialUtil.SetClickObjList( (GameObject)null, null );
				m_TutorialUtil.SetEnableScreenCollision( false );
				m_TutorialUtil.Destroy();
				GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;
				// With m_bHideDestroy set, the base hide loop takes over; End has no case, so
				// later updates do nothing in this switch.
				m_BaseStatus = BaseStatus.HideLoop;
				m_bHideDestroy = true;
				m_Status = Status.End;
			}
			break;
		default:
			break;
		}
	}

	protected override void OnHide()
	{
		base.OnHide();
	}

	/// <summary>
	/// The click callback; it logs its name only when MainLoop.IsTTY() is true.
	/// </summary>
	private void __OnClickMsg_08() {
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickMsg_08()" : string.Empty);
		m_TutorialUtil.HideObjs();
		m_Status = Status.Finish;
	}
}
