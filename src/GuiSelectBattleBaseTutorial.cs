/*
 * Drives the select-battle tutorial as a per-frame state machine running over the GuiSelectBattle
 * screen. OnUpdateProduct polls that screen's status and, once the needed button exists, shows a
 * highlight box with a message and sometimes a finger cursor, then hands control to a click
 * handler. The handlers chain further messages or forward the tap to GuiSelectBattle and move
 * m_Status on. Status changes of the screen arrive through ChangeStatusCallback, registered in the
 * Init step and removed in Finish; it jumps back to the deck step or ends the tutorial. Subclasses
 * choose the entry status, the status after the deck step and the tutorial kind.
 */
using UnityEngine;
using Ixrelin.Gui;


public class GuiSelectBattleBaseTutorial : GuiProduct
{
	/// <summary>
	/// FirstWindowTutorialWait, CheckCancelClick, SelectBattle_SelectRentalWait, WaitSelect and End
	/// do nothing in OnUpdateProduct; they are left only through a click handler or
	/// ChangeStatusCallback.
	/// </summary>
	protected enum Status : int
	{
		Init,
		FirstWindowTutorial,
		FirstWindowTutorialWait,
		SelectBattle_SelectDeckWait,
		CheckCancelClick,
		SelectBattle_SelectRental,
		SelectBattle_SelectRentalWait,
		SelectBattle_CheckBattleWait,
		WaitSelect,
		Finish,
		End
	}
	
	//-------------------------------------
	private Status m_Status								= Status.Init;
	/// <summary>
	/// Created in the Init step and destroyed in Finish; the click handlers and
	/// ChangeStatusCallback dereference it, so they rely on the Init step having already run.
	/// </summary>
	private Ixrelin.Gui.TutorialUtil m_TutorialUtil;
	private Ixrelin.Gui.TutorialUtil.TitleMessage m_TitleMsg;
	private Ixrelin.Gui.TutorialUtil.MessageBox m_MsgObj;
	private Ixrelin.Gui.TutorialUtil.HighLightFrame m_HighLightFrame;
	private Ixrelin.Gui.TutorialUtil.FingerCursor m_FingerCursor;
	private Ixrelin.Gui.TutorialUtil.ImageMessageBox m_ImageMsgBox;
	
	//-------------------------------------
	public override void Init( Ixrelin.Gui.Api.CreateInstanceArg arg )
	{
		base.Init( arg );
	}
	
	//-------------------------------------
	protected override void OnStartProduct()
	{
		// Set before base.OnStartProduct() so the flag is already in place while the base start-up
		// runs.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}
	
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}
	
	//-----
	private float _GetFloat( string str ){	return Ixrelin.Field.Api.GetResidentFloat( str, 0.0f );	}
	
	//-------------------------------------
	protected virtual Constants.TutorialKind _GetTutorialKind()
	{
		// The base defaults equal the overrides in GuiSelectBattle0Tutorial.
		return Constants.TutorialKind.FieldMenu0;
	}
	
	protected virtual Status _GetFirstStatus()
	{
		return Status.FirstWindowTutorial;
	}
	
	protected virtual Status _GetNextStatus()
	{
		return Status.SelectBattle_SelectRental;
	}
	
	/// <summary>
	/// Subscribed to GuiSelectBattle.changeStatusCallback. Reaching SelectDeckShow restarts the
	/// deck-highlight step from whatever status is current. Reaching StartBattle turns screen
	/// collision off and moves to Finish, which tears the tutorial down on the next update. Any
	/// other status is ignored.
	/// </summary>
	public void ChangeStatusCallback()
	{
		GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		if( select_battle_gui.GetStatus() == GuiSelectBattle.Status.SelectDeckShow ){
			m_Status = Status.SelectBattle_SelectDeckWait;
		} else
		if( select_battle_gui.GetStatus() == GuiSelectBattle.Status.StartBattle ){
			m_TutorialUtil.SetEnableScreenCollision( false );
			m_Status = Status.Finish;
		}
	}
	
	//-------------------------------------
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		switch( m_Status ){
		case Status.Init:
			{
				//----------
				GuiManager.Instance.tutorialKind = _GetTutorialKind();
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// Removed again in Finish; without that removal the select-battle screen would
				// keep calling into this product after the tutorial has been torn down.
				select_battle_gui.changeStatusCallback += ChangeStatusCallback;
				
				//----------
				m_TutorialUtil = TutorialUtil.Create( gameObject, "__TutorialUtil" );
				// Screen collision is switched on here and later turned off by __OnClickMsg_04, by
				// the tap in CheckCancelClick, on StartBattle and in Finish.
				m_TutorialUtil.SetEnableScreenCollision( true );
				
				//----------
				m_Status = _GetFirstStatus();
			}
			break;
		case Status.FirstWindowTutorial:
			{
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// The >= test relies on the order of GuiSelectBattle.Status, so any status at or
				// after SelectBattleShow counts. The step retries every frame until the deck-next
				// button exists as well.
				if( select_battle_gui.GetStatus() >= GuiSelectBattle.Status.SelectBattleShow ){
					if( select_battle_gui.TutorialSelectDeckNextButton != null ){
						// Every layout value comes from _GetFloat, which returns 0 for a resident
						// key that is not set, so a missing key places or sizes that part at 0.
						m_HighLightFrame			= m_TutorialUtil.RepositionHighLightMessageBox(
							"$tuto_13_000",
							_GetFloat( "SelectBattle0BattleStaminaPosX" ),
							_GetFloat( "SelectBattle0BattleStaminaPosY" ),
							_GetFloat( "SelectBattle0BattleStaminaSizeX" ),
							_GetFloat( "SelectBattle0BattleStaminaSizeY" ),
							_GetFloat( "SelectBattle0BattleStaminaMessageFitX" ),
							_GetFloat( "SelectBattle0BattleStaminaMessageFitY" ),
							_GetFloat( "SelectBattle0BattleStaminaMessageOffsetX" ),
							_GetFloat( "SelectBattle0BattleStaminaMessageOffsetY" )
						);
						m_TutorialUtil.SetEnableScreenCollision( true );
						// A screen tap starts the chain __OnClickMsg_01, 02, 03, 04, where each
						// handler shows the next message and the last one moves to
						// SelectBattle_SelectDeckWait.
						m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_01 );
						
						m_Status = Status.FirstWindowTutorialWait;
					}
				}
			}
			break;
		case Status.FirstWindowTutorialWait:
			break;
		case Status.SelectBattle_SelectDeckWait:
			{
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				if( select_battle_gui.GetStatus() >= GuiSelectBattle.Status.SelectBattleShow ){
					if( select_battle_gui.TutorialSelectDeckNextButton != null ){
						m_HighLightFrame			= m_TutorialUtil.RepositionHighLightMessageBox(
							"$tuto_13_004",
							_GetFloat( "SelectBattle0SelectDeckPosX" ),
							_GetFloat( "SelectBattle0SelectDeckPosY" ),
							_GetFloat( "SelectBattle0SelectDeckSizeX" ),
							_GetFloat( "SelectBattle0SelectDeckSizeY" ),
							_GetFloat( "SelectBattle0SelectDeckMessageFitX" ),
							_GetFloat( "SelectBattle0SelectDeckMessageFitY" ),
							_GetFloat( "SelectBattle0SelectDeckMessageOffsetX" ),
							_GetFloat( "SelectBattle0SelectDeckMessageOffsetY" )
						);
						// The finger cursor is anchored to the highlight frame object and shifted
						// by the resident offsets, with z fixed at 0.
						m_FingerCursor 				= m_TutorialUtil.CreateFingerCursor( m_HighLightFrame.m_Obj, new Vector3(
							_GetFloat( "SelectBattle0SelectDeckFingerOffsetX" ),
							_GetFloat( "SelectBattle0SelectDeckFingerOffsetY" ),
							0.0f
						));
						// Only a tap on the highlighted frame reaches __OnClickNext, which
						// forwards it to GuiSelectBattle; the resulting screen change is picked up
						// by polling in the next step.
						m_TutorialUtil.SetClickObjList( m_HighLightFrame.m_Obj, __OnClickNext );
						// Variant 0 continues to the rental step; variants 1 and 2 wait in
						// CheckCancelClick.
						m_Status = _GetNextStatus();
					}
				}
			}
			break;
		// Idle. __OnClickNext checks for this status to clear its click routing, and
		// ChangeStatusCallback moves on from here.
		case Status.CheckCancelClick:
			break;
		case Status.SelectBattle_SelectRental:
			{
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// Same polling pattern as the deck step, but it waits for the rental window and
				// its first rental button.
				if( select_battle_gui.GetStatus() >= GuiSelectBattle.Status.SelectRentalShow ){
					if( select_battle_gui.TutorialSelectRentalFirstButton != null ){
						m_HighLightFrame			= m_TutorialUtil.RepositionHighLightMessageBox(
							"$tuto_13_005",
							_GetFloat( "SelectBattle0RentalPlayerPosX" ),
							_GetFloat( "SelectBattle0RentalPlayerPosY" ),
							_GetFloat( "SelectBattle0RentalPlayerSizeX" ),
							_GetFloat( "SelectBattle0RentalPlayerSizeY" ),
							_GetFloat( "SelectBattle0RentalPlayerMessageFitX" ),
							_GetFloat( "SelectBattle0RentalPlayerMessageFitY" ),
							_GetFloat( "SelectBattle0RentalPlayerMessageOffsetX" ),
							_GetFloat( "SelectBattle0RentalPlayerMessageOffsetY" )
						);
						m_TutorialUtil.SetEnableScreenCollision( true );
						// A screen tap leads to __OnClickRentalPlayer, which then highlights the
						// rental slot itself.
						m_TutorialUtil.SetClickScreenCallBack( __OnClickRentalPlayer );
						
						m_Status = Status.SelectBattle_SelectRentalWait;
					}
				}
			}
			break;
		case Status.SelectBattle_SelectRentalWait:
			break;
		case Status.SelectBattle_CheckBattleWait:
			{
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// Reached from __OnClickRentalPlayer; it waits for the check-battle window and its
				// OK button before highlighting it.
				if( select_battle_gui.GetStatus() >= GuiSelectBattle.Status.CheckBattleShow ){
					if( select_battle_gui.TutorialCheckBattleOkButton != null ){
						m_HighLightFrame			= m_TutorialUtil.RepositionHighLightMessageBox(
							"$tuto_13_007",
							_GetFloat( "SelectBattle0CheckBattlePosX" ),
							_GetFloat( "SelectBattle0CheckBattlePosY" ),
							_GetFloat( "SelectBattle0CheckBattleSizeX" ),
							_GetFloat( "SelectBattle0CheckBattleSizeY" ),
							_GetFloat( "SelectBattle0CheckBattleMessageFitX" ),
							_GetFloat( "SelectBattle0CheckBattleMessageFitY" ),
							_GetFloat( "SelectBattle0CheckBattleMessageOffsetX" ),
							_GetFloat( "SelectBattle0CheckBattleMessageOffsetY" )
						);
						m_FingerCursor 				= m_TutorialUtil.CreateFingerCursor( m_HighLightFrame.m_Obj, new Vector3(
							_GetFloat( "SelectBattle0CheckBattleFingerOffsetX" ),
							_GetFloat( "SelectBattle0CheckBattleFingerOffsetY" ),
							0.0f
						));
						m_TutorialUtil.SetClickObjList( m_HighLightFrame.m_Obj, __OnClickCheckBattle );
						// WaitSelect stays idle until ChangeStatusCallback sees StartBattle.
						m_Status  = Status.WaitSelect;
					}
				}
			}
			break;
		case Status.WaitSelect:
			break;
		case Status.Finish:
			{
				// Click routing and screen collision are cleared before m_TutorialUtil is
				// destroyed.
				m_TutorialUtil.SetClickObjList( (GameObject)null, null );
				m_TutorialUtil.SetEnableScreenCollision( false );
				m_TutorialUtil.Destroy();
				
				GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// Mirrors the registration in the Init step.
				select_battle_gui.changeStatusCallback -= ChangeStatusCallback;
				
				GuiManager.Instance.tutorialKind = Constants.TutorialKind.None;
				
				// Moving to End keeps this teardown from running a second time on later updates.
				m_BaseStatus		= BaseStatus.HideLoop;
				m_bHideDestroy		= true;
				m_Status			= Status.End;
			}
			break;
		default:
			break;
		}
	}
	
	private void __OnClickMsg_01()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_01":string.Empty );
		// Each message handler hides the previous step's objects before it shows the next message.
		m_TutorialUtil.HideObjs();
		m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
			"$tuto_13_001",
			_GetFloat( "SelectBattle0BonusPosX" ),
			_GetFloat( "SelectBattle0BonusPosY" ),
			_GetFloat( "SelectBattle0BonusSizeX" ),
			_GetFloat( "SelectBattle0BonusSizeY" ),
			_GetFloat( "SelectBattle0BonusMessageFitX" ),
			_GetFloat( "SelectBattle0BonusMessageFitY" ),
			_GetFloat( "SelectBattle0BonusMessageOffsetX" ),
			_GetFloat( "SelectBattle0BonusMessageOffsetY" )
		);
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_02 );
			
	}
	private void __OnClickMsg_02()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_02":string.Empty );
		m_TutorialUtil.HideObjs();
		m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
			"$tuto_13_002",
			_GetFloat( "SelectBattle0NoticePosX" ),
			_GetFloat( "SelectBattle0NoticePosY" ),
			_GetFloat( "SelectBattle0NoticeSizeX" ),
			_GetFloat( "SelectBattle0NoticeSizeY" ),
			_GetFloat( "SelectBattle0NoticeMessageFitX" ),
			_GetFloat( "SelectBattle0NoticeMessageFitY" ),
			_GetFloat( "SelectBattle0NoticeMessageOffsetX" ),
			_GetFloat( "SelectBattle0NoticeMessageOffsetY" )
		);
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_03 );
	}
	private void __OnClickMsg_03()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_03":string.Empty );
		m_TutorialUtil.HideObjs();
		m_HighLightFrame = m_TutorialUtil.RepositionHighLightMessageBox(
			"$tuto_13_003",
			_GetFloat( "SelectBattle0ChangeDeckPosX" ),
			_GetFloat( "SelectBattle0ChangeDeckPosY" ),
			_GetFloat( "SelectBattle0ChangeDeckSizeX" ),
			_GetFloat( "SelectBattle0ChangeDeckSizeY" ),
			_GetFloat( "SelectBattle0ChangeDeckMessageFitX" ),
			_GetFloat( "SelectBattle0ChangeDeckMessageFitY" ),
			_GetFloat( "SelectBattle0ChangeDeckMessageOffsetX" ),
			_GetFloat( "SelectBattle0ChangeDeckMessageOffsetY" )
		);
		m_TutorialUtil.SetEnableScreenCollision( true );
		m_TutorialUtil.SetClickScreenCallBack( __OnClickMsg_04 );
	}
	private void __OnClickMsg_04()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickMsg_04":string.Empty );
		m_TutorialUtil.HideObjs();
		m_TutorialUtil.SetEnableScreenCollision( false );
		m_TutorialUtil.SetClickScreenCallBack( null );
		// Screen collision and the screen-tap callback are cleared before handing over to
		// SelectBattle_SelectDeckWait, which sets up object-click routing on the next update.
		m_Status = Status.SelectBattle_SelectDeckWait;
	}
	
	private void __OnClickNext()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickNext":string.Empty );
		m_TutorialUtil.HideObjs();
		GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		select_battle_gui.__OnTapWindowMoveClick();
		
		Util.PlayDecideSE( true );
		
		// In variants 1 and 2 this deck tap also clears click routing and screen collision. In
		// variant 0 the status is already SelectBattle_SelectRental at this point, so input is
		// left to that step.
		if( m_Status == Status.CheckCancelClick ){
			m_TutorialUtil.SetClickObjList( (GameObject)null, null );
			m_TutorialUtil.SetEnableScreenCollision( false );
		}
	}
	
	private void __OnClickRentalPlayer()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickRentalPlayer":string.Empty );
		m_TutorialUtil.HideObjs();
		
		GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		
		m_HighLightFrame			= m_TutorialUtil.RepositionHighLightMessageBox(
			"$tuto_13_006",
			_GetFloat( "SelectBattle0SelectRentalPosX" ),
			_GetFloat( "SelectBattle0SelectRentalPosY" ),
			_GetFloat( "SelectBattle0SelectRentalSizeX" ),
			_GetFloat( "SelectBattle0SelectRentalSizeY" ),
			_GetFloat( "SelectBattle0SelectRentalMessageFitX" ),
			_GetFloat( "SelectBattle0SelectRentalMessageFitY" ),
			_GetFloat( "SelectBattle0SelectRentalMessageOffsetX" ),
			_GetFloat( "SelectBattle0SelectRentalMessageOffsetY" )
		);
		m_FingerCursor 				= m_TutorialUtil.CreateFingerCursor( m_HighLightFrame.m_Obj, new Vector3(
			_GetFloat( "SelectBattle0SelectRentalFingerOffsetX" ),
			_GetFloat( "SelectBattle0SelectRentalFingerOffsetY" ),
			0.0f
		));
		m_TutorialUtil.SetClickObjList( m_HighLightFrame.m_Obj, __OnClickRentalFirst );
		// Set right away, so the update loop starts waiting for the check-battle window while the
		// rental tap is still pending.
		m_Status = Status.SelectBattle_CheckBattleWait;
	}
	
	private void __OnClickRentalFirst()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickRentalFirst":string.Empty );
		m_TutorialUtil.HideObjs();
		
		GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		
		// The tutorial makes the rental pick itself by calling the screen's own handler, then
		// plays the decide sound.
		select_battle_gui.__OnClickFollow0();
		Util.PlayDecideSE( true );
	}
	
	private void __OnClickCheckBattle()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickCheckBattle":string.Empty );
		m_TutorialUtil.HideObjs();
		
		GuiSelectBattle select_battle_gui = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		select_battle_gui.__OnClickCheckBattleOk();
		
		Util.PlayDecideSE( true );
	}
}
