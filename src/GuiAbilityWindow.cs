 /*
  * Shows a modal window listing abilities, built from a resident layout. Create instantiates the
  * layout under a parent and runs _Init. The caller must then drive the _InitFunc coroutine, which
  * labels the window, fills a GuiAbilityList from a detail prefab and wires the OK button to
  * __OnClickOK. Each time the window is shown, the skins are reapplied and the list is rebuilt.
  * m_Status blocks further OK clicks once hiding has begun.
  */
 using System.Collections;
 using UnityEngine;
 
 using Ixrelin.Gui;
 using WrapperApi = Ixrelin.Gui.Api;
 using Constants = Ixrelin.Gui.Constants;
 
 public class GuiAbilityWindow : GuiBaseWindow
 {
 	enum Status
 	{
 		Idle,
 		WaitHide,
 	};
 
 	/// <summary>
 	/// Idle while the window is shown. WaitHide from the moment a hide starts, which turns
 	/// __OnClickOK into a no-op.
 	/// </summary>
 	Status m_Status = Status.Idle;
 
 	GuiAbilityList m_AbilityList;
 
 	BoxCollider m_OKButton;
 	WindowSkin m_WindowSkin;
 	ButtonSkin m_ButtonSkin;
 
 	public static GuiAbilityWindow Create( GuiProduct parent )
 	{
 		// When the layout cannot be instantiated, obj is empty and Create returns null, so callers
 		// must check the result before running _InitFunc.
 		var obj = parent.CreateControl
 		(
 			GuiManager.ResourcePack.ResidentPack,
 			GuiManager.ResidentResource.g_LayoutCardAbilityWindow,
 			null,
 			new GuiProduct.CreateControlInstanceArg( parent.gameObject )
 		);
 
 		GuiAbilityWindow cmp = null;
 
 		if( obj )
 		{
 			cmp = obj.AddComponent<GuiAbilityWindow>();
 			cmp._Init();
 		}
 
 		return cmp;
 	}
 
 	void _Init()
 	{
 		// この処理重要。
 		m_CreatePanel = true;
 
 		// base._Init runs only after m_CreatePanel has been set, so the base setup sees the flag
 		// already set.
 		base._Init();
 
 		var obj = gameObject;
 		var layout = m_Cmp;
         layout.m_bIsSkipShowLoopColliderEnable = true;
 
         m_SkipStartHide = true;     // 一回も非表示にならない
 	}
 
 	// 初期化関数
 	public IEnumerator _InitFunc()
 	{
 		GameObject obj = gameObject;
 		GuiProduct layout = m_Cmp;
 
 		obj = layout.GetLayoutControl( "window" );
 		if( obj )
 		{
 			m_WindowSkin = new WindowSkin( obj );
 
 			Util.SetText( obj.GetComponentInChildren<UILabel>(), Util.GetGuiText( "$card_deck_011" ) );
 
 			Util.CreateBlackBackSprite( obj );
 		}
 
 		obj = layout.GetLayoutControl( "Title" );
 		if( obj )
 		{
 			Util.SetText( obj.GetComponentInChildren<UILabel>(), Util.GetGuiText( "$abi_win_001" ) );
 		}
 
 		// Yields a frame only when the init timer asks for a step, spreading setup over frames;
 		// otherwise the coroutine runs straight through.
 		if( Util.s_InitTimer.IsStep( "GuiAbilityWindow 1" ) )   // ステップ実験用
 		{
 			yield return null;
 			Util.s_InitTimer.Start();
 		}
 
 		obj = layout.GetLayoutControl( "Scroll" );
 		// The "Scroll" control is required, because its result is used without a null check.
 		m_AbilityList = obj.AddComponent<GuiAbilityList>();
 		// Drains the list's creation coroutine, yielding one frame per step it produces, before
 		// the first ReBuild.
 		IEnumerator initFunc = m_AbilityList._Create( WrapperApi.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardAbilityListDetailJob.ToString() ) );
 		while( initFunc.MoveNext() ) yield return null;
 		m_AbilityList.ReBuild( true );
 
 		obj = layout.GetLayoutControl( "OKButton" );
 		if( obj )
 		{
 			var buttonObj = Util.SetUpButton( obj, gameObject, "__OnClickOK", Util.GetGuiText( Constants.TextLabel.OK ).GetDisplayText() );
 			// Stored so the OKButton property can hand the collider to callers.
 			m_OKButton = buttonObj.GetComponentInChildren<BoxCollider>();
             m_ButtonSkin = new ButtonSkin( buttonObj );
         }
 
         for (int i = 0; i < 1; i++)
         {
 			obj = layout.GetLayoutControl( "Icon" + (i+1).ToString() );
         }
 	}
 
 	public override int DepthOffset
 	{
 		get
 		{
 			return 50;
 		}
 	}
 
 	public BoxCollider OKButton
 	{
 		get { return m_OKButton; }
 	}
 
 	// ======================================================================
 
 	protected override void _OnShowHide( bool bIsShow )
 	{
         if (bIsShow)
         {
             // Requires _InitFunc to have run and found both the "window" and "OKButton" controls,
             // because both skins are dereferenced without a check.
             m_WindowSkin.SetDeckSkin();
             m_ButtonSkin.SetDeckSkin();

             m_AbilityList.ReBuild(true);    // 装備を変更している場合があるので
 		}
 
 		m_Status = bIsShow ? Status.Idle : Status.WaitHide;
 	}
 
 	protected override void OnUpdate()
 	{
 		base.OnUpdate();
 	}
 
 	// ======================================================================
 
 	public void __OnClickOK()
 	{
 		// Once a hide is in progress, repeated clicks are ignored, so the sound and
 		// ShowHide(false) run once per showing.
 		if( m_Status != Status.Idle ) { return; }
 
 		Util.PlayDecideSE( true );
 
 		ShowHide( false );
 	}
 };
//EOF
