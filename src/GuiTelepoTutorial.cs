/*
 * Runs the teleport tutorial overlay on top of the GuiTelepo dialog. Init waits until no exit-game
 * window is being created, then marks the tutorial kind as Telepo and creates the tutorial helpers
 * with screen collision on. TelepoWindowWait polls each frame until a GuiTelepo exposes its OK
 * button. It then places a highlight frame and finger cursor from resident values and registers
 * that button with __OnClickNext. The click moves the state to Finish, which tears everything
 * down, resets the tutorial kind and hides and destroys the product.
 */
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using UnityEngine;
using Random = System.Random;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;
using Ixrelin.App;
using GuiTutorialUtil = Ixrelin.Gui.TutorialUtil;
using Api = Ixrelin.Gui.Api;

public class GuiTelepoTutorial : GuiProduct
{
	protected enum Status
	{
		Init = 0,
		TelepoWindowWait,
		WaitSelect,
		Finish,
		End,
	}
	private Status m_Status;

	private GuiTutorialUtil m_TutorialUtil;			// チュートリアルの部品を生成・破棄するもの
	private GuiTutorialUtil.TitleMessage m_TitleMsg;	// タイトルテキストがついたメッセージウィンドウのコンテナ
	private GuiTutorialUtil.MessageBox m_MsgObj;		// タイトルテキストがついてないメッセージウィンドウのコンテナ
	private GuiTutorialUtil.HighLightFrame m_HighLightFrame;		// ハイライト枠のコンテナ
	private GuiTutorialUtil.FingerCursor m_FingerCursor;			// ポインタのコンテナ
	private GuiTutorialUtil.ImageMessageBox m_ImageMsgBox;	// 画像メッセージボックスのコンテナ

	public override void Init(Api.CreateInstanceArg arg)
	{
		base.Init(arg);
		m_bIsCanFocus = true;
	}

	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		switch( m_Status )
		{
			case Status.Init:
			{
				// Setup waits while an exit-game window is being created and retries on each
				// update.
				if (GuiManager.Instance.IsCreateExitGameWindow == false)
				{
					GuiManager.Instance.tutorialKind = TutorialKind.Telepo;
					this.m_TutorialUtil = GuiTutorialUtil.Create(this.gameObject, "__TutorialUtil");
					this.m_TutorialUtil.SetEnableScreenCollision(true);
					m_Status = Status.TelepoWindowWait;
				}
				break;
			}
			case Status.TelepoWindowWait:
			{
				var telepo = GuiManager.Instance.GetProduct<GuiTelepo>();
				// TutorialNextButton exists only after GuiTelepo's Create step, so this waits
				// until the dialog has been built.
				if( telepo != null && telepo.TutorialNextButton != null )
				{
					// The highlight geometry comes from the "Telepo3" resident values. Any value
					// not found reads as 0 through _GetFloat.
					this.m_HighLightFrame = this.m_TutorialUtil.RepositionHighLightMessageBox(string.Empty, this._GetFloat( "Telepo3PosX" ), this._GetFloat( "Telepo3PosY" ), this._GetFloat( "Telepo3SizeX" ), this._GetFloat( "Telepo3SizeY" ), this._GetFloat( "Telepo3MessageFitX" ), this._GetFloat( "Telepo3MessageFitY" ), this._GetFloat( "Telepo3MessageOffsetX" ), this._GetFloat( "Telepo3MessageOffsetY" ));
					this.m_FingerCursor = this.m_TutorialUtil.CreateFingerCursor(this.m_HighLightFrame.m_Obj, new Vector3(this._GetFloat( "Telepo3FingerOffsetX" ),this._GetFloat( "Telepo3FingerOffsetY" ), 0));
					this.m_TutorialUtil.SetClickObjList(telepo.TutorialNextButton, this.__OnClickNext);
					m_Status = Status.WaitSelect;
				}
				break;
			}
			case Status.WaitSelect:
			{
				break;
			}
			case Status.Finish:
			{
				// The click target is unregistered before the helpers are destroyed, so no
				// callback fires into torn-down objects.
				this.m_TutorialUtil.SetClickObjList((GameObject)null, null);
				this.m_TutorialUtil.SetEnableScreenCollision(false);
				this.m_TutorialUtil.Destroy();
				GuiManager.Instance.tutorialKind = TutorialKind.None;
				// The base status is set straight to HideLoop rather than going through Hide, and
				// the product is destroyed as hidden.
				m_BaseStatus = BaseStatus.HideLoop;
				m_bHideDestroy = true;
				m_Status = Status.End;
				break;
			}
			default:
			{
				break;
			}
		}
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return (false);
	}

	private float _GetFloat( string str ){ return Ixrelin.Field.Api.GetResidentFloat( str, 0.0f ); }
	private void __OnClickNext()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickNext" : string.Empty );
		this.m_TutorialUtil.HideObjs();
		this.m_Status = Status.Finish;
	}
}
