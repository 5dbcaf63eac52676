/*
 * Holds a route name passed in through its own CreateInstanceArg and offers OK and Cancel handlers
 * for it. Init casts the incoming argument to GuiRoute.CreateInstanceArg, so callers must create
 * this product with that type. Both handlers act only in WaitSelect. OK resolves a server target
 * id from the route name, stores it on FieldManager and starts the field action before hiding.
 * OnHide switches to WaitHide and also hides the attached message box product if there is one.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Sound;
using Api = Ixrelin.Gui.Api;

public class GuiRoute : GuiProduct {

	enum g_LayoutFieldRouteWindowLayout{
		__Layout00g_WindowControlUniqueName,
		__Layout01g_MainMenuScrollLabelUniqueName,
		__Layout02g_SeparateLineControlUniqueName,
		__Layout03g_FieldBattleInfoLabelUniqueName,
		__Layout04g_ButtonControlUniqueName,
		__Layout05g_SafetyBoxUniqueName
	}


	//------------------------------------------------------------------------------
	// Enum
	//------------------------------------------------------------------------------
	enum Status {
		Create,
		WaitShow,
		WaitSelect,
		WaitHide,
		End
	}

	//------------------------------------------------------------------------------
	// CreateInstanceArg.
	//------------------------------------------------------------------------------
	public class Param
	{
		public string routeName;
		public Param( string name ) {
			routeName = name;
		}
	}

	public class CreateInstanceArg : Api.CreateInstanceArg {
		public Param m_Param;
		public CreateInstanceArg( Param param )
		:	base( Constants.SortId.MessageBox, null, null )
		{
			m_Param = param;
		}
	}

	//------------------------------------------------------------------------------
	// Private Member variable.
	//------------------------------------------------------------------------------
	Status m_Status = Status.Create;
	Param m_Param;
	GameObject m_MsgBox;
	UISprite m_Sprite;
	UILabel m_LabelTitle;
	UILabel m_LabelDesc;
	GuiText m_DescText = new GuiText();

	//------------------------------------------------------------------------------
	// Unity API.
	//------------------------------------------------------------------------------
	public override void Init( Api.CreateInstanceArg tag ) {
		// A direct cast, so passing any other argument type throws InvalidCastException.
		var arg = (CreateInstanceArg)tag;
		base.Init( arg );
		m_Param = arg.m_Param;
	}

	protected override void OnStartProduct() {
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();
	}

	protected override void OnHide() {
		base.OnHide();

		m_Status = Status.WaitHide;
		// m_MsgBox may be null. When it is set, its GuiProduct component is hidden together with
		// this one.
		if( m_MsgBox ) {
			var refCmp = m_MsgBox.GetComponent<GuiProduct>();
			refCmp.Hide();
		}
	}

	void __OnClickOK() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickOK":"" );
		// Clicks are ignored once the status has left WaitSelect, so a repeated click cannot run
		// the action twice.
		if( m_Status != Status.WaitSelect ) return;
		Ixrelin.Field.FieldManager.Instance.RouteUnlockTargetId = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName( m_Param.routeName ) - 96;
		Ixrelin.Field.FieldManager.Instance.StartAction();
		Hide();
	}

	void __OnClickCancel() {
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnClickCancel":"" );
		if( m_Status != Status.WaitSelect ) return;
		Hide();
	}
}
