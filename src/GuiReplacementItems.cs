/*
 * Builds a two-tab item list screen. On the first update it creates the shared layout, attaches
 * one GuiReplacementItemsList per kind (Consume and Exchange), wires the tab control and starts
 * the layout's show. Once the show loop is reached, the last active tab is restored from the
 * static s_ActiveTabIndex, and __OnChangeTab sets the top label and which list is visible. OnHide
 * moves the state to WaitHide, after which the product flags itself for destruction. Main menu tab
 * buttons are enabled only while the state is WaitSelect.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiReplacementItems : GuiBaseMenu {
	enum Status{
		Init,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitMsg,
		WaitUnLoadResource,
		End
	};
	private Status m_Status;

	GuiProduct m_MainProduct;
	UILabel m_LabelTop;
	UILabel m_LabelBottom;
	GuiReplacementItemsList m_ConsumeList;
	GuiReplacementItemsList m_ExchangeList;
	/// <summary>
	/// Static, so the chosen tab outlives this instance and is read back in WaitShow the next time
	/// the screen opens.
	/// </summary>
	static int s_ActiveTabIndex=0;

	//タブ
	TabControl m_TabControl;

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch(m_Status)
		{
		case Status.Init:
			GuiManager.Instance.CreateMainMenuBg( this, GuiMainMenu.TabKind.Social );

			
			var refObj = CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutItemList, null,
							new CreateControlInstanceArg( gameObject, 1 ) );
			if( refObj ) {
				var refCmp = refObj.GetComponent<GuiProduct>();
				refCmp.SkipShowAction = true;
				m_MainProduct = refCmp;
				refObj = refCmp.GetLayoutControl( "UniqueName_02" );
				// Each list is created only if its layout control is found, which is why
				// __OnChangeTab checks both list fields before toggling them.
				if( refObj ) {
					var scrollView = refObj.AddComponent<GuiReplacementItemsList>();
					m_ConsumeList = scrollView;
					scrollView.kind = GuiReplacementItemsList.Kind.Consume;
					scrollView.Create( Api.GetResource(
								GuiManager.ResourcePack.ResidentPack,
								GuiManager.ResidentResource.g_ItemListScoll.ToString()) );
					scrollView.ReBuild( true );
				}
				refObj = refCmp.GetLayoutControl( "Scroll2" );
				if( refObj ) {
					var scrollView = refObj.AddComponent<GuiReplacementItemsList>();
					m_ExchangeList = scrollView;
					scrollView.kind = GuiReplacementItemsList.Kind.Exchange;
					scrollView.Create( Api.GetResource(
								GuiManager.ResourcePack.ResidentPack,
								GuiManager.ResidentResource.g_ItemListScoll2.ToString()) );
					scrollView.ReBuild( true );
				}

				refObj = refCmp.GetLayoutControl( "UniqueName" );
				Util.SetText( refObj.GetComponentInChildren<UILabel>(), Util.GetGuiText(
						GuiManager.Instance.GetMainMenuTitleTextId( GuiManager.MenuMode.PossessedItems ) ) );

				refObj = refCmp.GetLayoutControl( "UniqueName_01" );
				m_LabelTop = refObj.GetComponentInChildren<UILabel>();

				refObj = refCmp.GetLayoutControl( "UniqueName_05" );
				m_LabelBottom = refObj.GetComponentInChildren<UILabel>();
				Util.SetText( m_LabelBottom, Util.GetGuiText( "a" ) );
				Util.SetText( m_LabelBottom );

				//タブ
				refObj = refCmp.GetLayoutControl( "Tab" );
				m_TabControl = gameObject.AddComponent<TabControl>();
				m_TabControl.Create( refObj , 2 , 253 );
				// Tab 0 uses the same text key that _UpdateTopLabel shows for Consume, and tab 1
				// uses the key it shows for the other kind.
				Util.SetText( m_TabControl.m_Labels[0], Util.GetGuiText( "$posse_item_001" ) );
				Util.SetText( m_TabControl.m_Labels[1], Util.GetGuiText( "$posse_item_002" ) );
				m_TabControl.m_OnChangeEvent.Add( new EventDelegate( __OnChangeTab ) );
				// The tab strip is shown only when IsEnablePartyBattle returns true; otherwise the
				// restored tab stays in effect with no way to switch.
				Util.SetActive( m_TabControl.m_Obj , Ixrelin.Db.Api.IsEnablePartyBattle() );

				refCmp.ShowHideLayoutControl( true );
			}
			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			if( !m_MainProduct.IsShowHideLoopLayoutControl( true ) ) {
				break;
			}

			// Restores the saved index and then calls __OnChangeTab directly, so that list
			// visibility and the top label match that index.
			m_TabControl.ActiveIndex = s_ActiveTabIndex;
			__OnChangeTab();

			GuiManager.Instance.SetNextMenuFinish();
			m_Status = Status.WaitSelect;
			break;
		case Status.WaitHide:
			if( !IsHideLoop ) {
				break;
			}
			
			m_Status = Status.WaitUnLoadResource;
			break;

		case Status.WaitUnLoadResource:
			m_TabControl = null;
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;

		case Status.WaitMsg:
			// While CheckMessageBox returns -1 the state stays WaitMsg; any other value goes back
			// to WaitSelect.
			int r = Util.CheckMessageBox( ref m_MsgHandle );
			if( r != -1 ) {
				m_Status = Status.WaitSelect;
			}
			break;
		}
	}


	protected override void OnHide()
	{
		base.OnHide();
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// Returns true only in WaitSelect; bEnableCollision is left untouched.
	/// </summary>
	public override bool IsEnableTabButton( ref bool bEnableCollision ) {
		switch( m_Status ) {
		case Status.WaitSelect:
			return true;
		}
		return false;
	}

	void _UpdateTopLabel( GuiReplacementItemsList.Kind kind ) {
		Util.SetText( m_LabelTop, Util.GetGuiText(kind == GuiReplacementItemsList.Kind.Consume ? "$posse_item_001" : "$posse_item_002" ));
	}

	void __OnChangeTab(){
		// ActiveIndex is cast straight to Kind, so the tab order must match the numeric values of
		// the Kind enum.
		var kind = (GuiReplacementItemsList.Kind)m_TabControl.ActiveIndex;
		s_ActiveTabIndex=m_TabControl.ActiveIndex;
		_UpdateTopLabel( kind );
		if( m_ConsumeList ) Util.SetActive( m_ConsumeList.gameObject  , kind == GuiReplacementItemsList.Kind.Consume );
		if( m_ExchangeList ) Util.SetActive( m_ExchangeList.gameObject , kind == GuiReplacementItemsList.Kind.Exchange );
	}
}
