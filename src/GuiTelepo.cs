/*
 * Runs the teleport confirmation dialog as a per-frame state machine. Create builds the layout
 * with a title, the destination from the field's target gadget, and OK and Cancel buttons.
 * WaitShow waits until the layout's show animation loops, then WaitSelect idles until a button
 * callback moves the state to Hide. Hide and WaitHide then mark the product for destruction and
 * reach End. Callers poll IsEnd and IsTelepo to learn when the dialog closed and whether OK was
 * chosen. The OK button is exposed through TutorialNextButton for the tutorial overlay.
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
using Ixrelin.App;
using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;

public class GuiTelepo : GuiProduct
{
	enum Status {
		Create,
		WaitShow,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}
	private Status		m_Status;

	public override void Init(Api.CreateInstanceArg arg)
	{
		base.Init(arg);
		m_bIsCanFocus = true;
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		switch( m_Status ) {
			case Status.Create:
			{
				// The tap sound name comes from the resident string "GadgetTapSe", with a fixed
				// fallback name.
				Ixrelin.Sound.Api.CreateSound( SoundManager.SoundCategory.Field, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), Ixrelin.Field.Api.GetResidentString("GadgetTapSe","system_se_cursor_01") );
				// The created layout object is stored so WaitShow can fetch its product again on
				// later frames.
				_object = CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldTelepo.ToString(), "__MsgBox", new CreateControlInstanceArg( this.gameObject, 1 ) );
				var product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _object );
				product.SetupShowHideLayoutControl( false, 0.25f, 0.25f );
				// タイトル部分
				var ctrlTitle = product.GetLayoutControl("UniqueName_01");
				Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( ctrlTitle, "Label_header", false ), Ixrelin.Gui.Util.GetGuiText("$msg_title_011"), true );
				// テレポート先
				var dat = Ixrelin.Field.Api.GetElementGadget( Ixrelin.Field.Api.GetTargetGadgetName() );
				var ctrlAbout = product.GetLayoutControl("UniqueName_05");
				// The destination line is the "$area_msg_008" text used as a format string, with
				// the target gadget's name text filled in.
				Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( ctrlAbout, "Label_header", false ), Ixrelin.Gui.Util.GetGuiText(string.Format(Ixrelin.Gui.Util.GetGuiText("$area_msg_008").GetText(), Ixrelin.Gui.Util.GetGuiText( dat.GetName() ).GetText())), true );
				// ボタン
				var ctrlButtonOK = product.GetLayoutControl("UniqueName_03");
				var buttonOK = Ixrelin.Gui.Util.SetUpButton( ctrlButtonOK, this.gameObject, "__OnClickOK", "$area_mns_trp", "Button" );
				Ixrelin.Gui.Util.SetUpButtonSE( buttonOK, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01 );
				// GuiTelepoTutorial waits for this object, so the tutorial highlight can only
				// start after the Create step. It is cleared again in WaitHide.
				_tutorialNextButton = Ixrelin.Gui.Util.FindAllChildrenGameObject( ctrlButtonOK, "Button", false );

				var ctrlButtonCancel = product.GetLayoutControl("UniqueName_04");
				var buttonCancel = Ixrelin.Gui.Util.SetUpButton( ctrlButtonCancel, this.gameObject, "__OnClickCancel", "$sys_mes_08", "Button" );
				Ixrelin.Gui.Util.SetUpButtonSE( buttonCancel, Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01 );

				Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
				product.ShowHideLayoutControl(true, false);

				GuiManager.Instance.CreateCollisionMask(this.gameObject, false);

				m_Status = Status.WaitShow;
				break;
			}
			case Status.WaitShow:
			{
				var product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _object );
				// Selection is accepted only after the layout reports its show loop, so taps
				// during the show animation are ignored by both handlers.
				if( product.IsShowHideLoopLayoutControl(true) == true )
				{
					m_Status = Status.WaitSelect;
				}
				break;
			}
			case Status.WaitSelect:
			{
				break;
			}
			case Status.Hide:
			{
				// Hide passes straight to WaitHide on the next frame.
				m_Status = Status.WaitHide;
				break;
			}
			case Status.WaitHide:
			{
				this._tutorialNextButton = null;
				m_bHideDestroy = true;
				m_Status = Status.End;
				break;
			}
			case Status.End:
			{
				break;
			}
		}
	}

	private GameObject _object;

	/// <summary>
	/// Becomes true only in __OnClickOK. Cancel leaves it false.
	/// </summary>
	private bool _telepo = false;

	private GameObject _tutorialNextButton;

	public bool IsEnd()
	{
		return (m_Status == Status.End);
	}


	/// <summary>
	/// Always reports false and leaves bEnableCollision unchanged.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return (false);
	}

	public bool IsTelepo()
	{
		return _telepo;
	}

	public GameObject TutorialNextButton { get { return this._tutorialNextButton; } }

	private void __OnClickOK()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickOK" : string.Empty);
		// The click is ignored only when both conditions hold. OK is accepted either in WaitSelect
		// or whenever the field menu's teleport step is TapWait.
		if(this.m_Status != Status.WaitSelect && Api.GetFieldMenu().GetTelepoStep() != GuiFieldMenu.TelepoStep.TapWait)
		{
			return;
		}
		this._telepo = true;
		m_Status = Status.Hide;
	}
	private void __OnClickCancel()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCancel" : string.Empty);
		// Cancel is accepted only in WaitSelect and leaves _telepo false, so IsTelepo reports no
		// teleport.
		if(this.m_Status != Status.WaitSelect)
		{
			return;
		}
		m_Status = Status.Hide;
	}
}
