/*
 * Creates the skill sheet window, steps its setup across frames, then hides it and waits for
 * hiding to finish. OnUpdateProduct moves through Init, InitWait, WaitClose and End, and IsEnd
 * becomes true at the last state.
 */
using Ixrelin.Gui;
using Ixrelin.Effect;
using System.Collections;

public class GuiSkillSheetMenu : GuiProduct
{
    enum Status
    {
        Init,
        InitWait,

        WaitClose,

        WaitHide,

        BeginMenu,
        End,
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////////
    // Local Instance Variables.
    ////////////////////////////////////////////////////////////////////////////////////////////////////////

    private GuiSkillSheetWindow m_SkillSheetWindow;
    private Status m_Status;
    private IEnumerator m_InitFunc;




    public override void
    Init( Ixrelin.Gui.Api.CreateInstanceArg arg )
    {
        base.Init( arg );
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////////
    // // Property.
    // ////////////////////////////////////////////////////////////////////////////////////////////////////////

    public GuiSkillSheetWindow skillSheetWindow
    {
        get { return m_SkillSheetWindow; }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////////
    // // Function.
    // ////////////////////////////////////////////////////////////////////////////////////////////////////////

    public bool IsEnd
    {
        get { return m_Status == Status.End; }
    }

    /// <summary>
    /// Always returns false and leaves bEnableCollision unchanged.
    /// </summary>
    public override bool IsEnableTabButton( ref bool bEnableCollision )
    {
        Status status = m_Status;

        return false;
    }


    /// <summary>
    /// Relays the window's setup coroutine, yielding once per step.
    /// </summary>
    public IEnumerator
    _InitFunc()
    {
    	m_SkillSheetWindow = GuiSkillSheetWindow.Create(this);

    	IEnumerator initFunc = m_SkillSheetWindow._InitFunc();
    	while (initFunc.MoveNext())
    	{
    		yield return null;
    	}
    }

    protected override void OnUpdateProduct()
    {
    	base.OnUpdateProduct();
    
    	switch( m_Status )
    	{
    		case Status.Init:
    		m_InitFunc = _InitFunc();

    		m_Status = Status.InitWait;
    		break;

    		case Status.InitWait:
    		// Advances setup one step per frame and returns until it finishes.
    		while( m_InitFunc.MoveNext() ) { return; }

            m_SkillSheetWindow.ShowHideWindow(false, null);

			m_Status = Status.WaitClose;

    		break;

            case Status.WaitClose:
            // Waits until the window's layout control reports that hiding has finished.
            if( m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl( false ) == false ) { return; }

            m_Status = Status.End;
            break;
    	}
    }
}
