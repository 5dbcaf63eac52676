/*
 * A window for browsing auto abilities with category toggles. Create instantiates the layout and
 * runs _Init. _InitFunc must then be driven to label the window, build a GuiAutoAbilityList, and
 * wire OK plus one icon button per entry of m_AutoAbilityAttirbuteTable. Clicking icon i calls
 * __OnClickMaskIcon_i, which flips that category's mask on the list and rebuilds it while keeping
 * the scroll bar position. It then re-tints the icons: gray for hidden, white for shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin.Gui;
using DbManager = Ixrelin.Db.DbManager;
using GuiUtil = Ixrelin.Gui.Util;

public class GuiAutoAbilityWindow : GuiBaseWindow
{
    /// <summary>
    /// Defines the category order. Entry i is shown by layout control Icon(i+1), handled by
    /// __OnClickMaskIcon_i, and stored in mask slot i of the list. Adding an entry also needs a
    /// matching handler method.
    /// </summary>
    public static readonly DbManager.AutoAbilityAttirbute[] m_AutoAbilityAttirbuteTable = new DbManager.AutoAbilityAttirbute[]
    {
                DbManager.AutoAbilityAttirbute.AUTOABILITYATTIRBUTE_PARAM,
                DbManager.AutoAbilityAttirbute.AUTOABILITYATTIRBUTE_ABILITY,
                DbManager.AutoAbilityAttirbute.AUTOABILITYATTIRBUTE_STRENGTHEN,
                DbManager.AutoAbilityAttirbute.AUTOABILITYATTIRBUTE_RAID
    };

    enum Status
    {
        Idle,
        WaitHide,
    };

    Status m_Status = Status.Idle;

    public GuiAutoAbilityList m_AutoAbilityList;

    WindowSkin m_WindowSkin;
    ButtonSkin m_ButtonSkin;

    /// <summary>
    /// These arrays run parallel to the table; a slot stays null when the matching icon control is
    /// missing.
    /// </summary>
    GameObject[] m_AutoAbilityMaskIconObjArray = new GameObject[GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length];
    UISprite[] m_AutoAbilityMaskIconSpriteArray = new UISprite[GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length];



    public static GuiAutoAbilityWindow Create( GuiProduct parent )
    {
        // Returns null when the layout fails to instantiate.
        var obj = parent.CreateControl
        (
            GuiManager.ResourcePack.ResidentPack,
            GuiManager.ResidentResource.g_LayoutCardAutoAbilityWindow,
            null,
            new GuiProduct.CreateControlInstanceArg( parent.gameObject )
        );

        GuiAutoAbilityWindow cmp = null;

        if( obj )
        {
            cmp = obj.AddComponent<GuiAutoAbilityWindow>();
            cmp._Init();
        }

        return cmp;
    }

    void _Init()
    {
        // この処理重要。
        m_CreatePanel = true;

        base._Init();

        var obj = gameObject;
        var layout = m_Cmp;
        layout.m_bIsSkipShowLoopColliderEnable = true;

        m_SkipStartHide = true;     // 一回も非表示にならない
    }

    // 初期化関数
    public IEnumerator _InitFunc()
    {
        GameObject go = gameObject;
        GuiProduct cmp = m_Cmp;

        go = cmp.GetLayoutControl( "window" );
        if (go)
        {
            m_WindowSkin = new WindowSkin( go );
            GuiUtil.SetText( go.GetComponentInChildren<UILabel>(), GuiUtil.GetGuiText( "$card_deck_010") );
            GuiUtil.CreateBlackBackSprite( go );
        }

        go = cmp.GetLayoutControl( "Title" );
        if (go)
        {
            GuiUtil.SetText( go.GetComponentInChildren<UILabel>(), GuiUtil.GetGuiText( "$card_deck_010" ) );
        }

        go = cmp.GetLayoutControl("UniqueName");
        // The "UniqueName" control is used without a null check, so the layout must provide it.
        var m_Label_header = GuiUtil.GetComponent<UILabel>( go, "Label_header" );
        GuiUtil.SetText( m_Label_header, GuiUtil.GetGuiText("$card_deck_010") );

        if (GuiUtil.s_InitTimer.IsStep( "GuiAutoAbilityWindow 1" ) )    // ステップ実験用
        {
            yield return null;
            GuiUtil.s_InitTimer.Start();
        }

        go = cmp.GetLayoutControl( "Scroll" );
        m_AutoAbilityList = go.AddComponent<GuiAutoAbilityList>();
        var initFunc = m_AutoAbilityList._Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardAutoAbilityList.ToString() ) );
        // Drives the list's creation coroutine, yielding a frame only when the step timer asks;
        // otherwise it completes within this frame.
        while (initFunc.MoveNext())
        {
            if (GuiUtil.s_InitTimer.IsStep("GuiAutoAbilityList"))   // ステップ実験用
            {
                yield return null;
                GuiUtil.s_InitTimer.Start();
            }
        }


        // The first build runs with all masks cleared by _Create, so every category is listed.
        m_AutoAbilityList.ReBuild( true );

        go = cmp.GetLayoutControl( "OKButton" );
        if( go )
        {
            var buttonObj = GuiUtil.SetUpButton( go, gameObject, "__OnClickOK", GuiUtil.GetGuiText( Constants.TextLabel.OK ).GetDisplayText() );
            m_ButtonSkin = new ButtonSkin( buttonObj );
        }

        for( int i=0; i<GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length; i++ )
        {
            var iconName = "Icon" + (i+1).ToString();
            go = cmp.GetLayoutControl( iconName );

            if (go)
            {
                m_AutoAbilityMaskIconObjArray[i] = go;
                // The handler is bound by name, so "__OnClickMaskIcon_" + i must match one of the
                // four methods below.
                var obj = GuiUtil.SetUpButton( go, gameObject, "__OnClickMaskIcon_" + i.ToString(), string.Empty );
                m_AutoAbilityMaskIconSpriteArray[i] = GuiUtil.GetComponent<UISprite>( go, "SlicedSprite_diff", false );
                // The icon sprite is chosen from the category's numeric value.
                GuiUtil.SetSprite( m_AutoAbilityMaskIconSpriteArray[i], GuiUtil.GetAutoAbilityTypeIcon( (int)m_AutoAbilityAttirbuteTable[i] ) );

                UIButton button = obj.GetComponent<UIButton>();
                // Applied to each icon button whose sprite colour _UpdateButtonColor manages.
                button.GuiSkipUpdateColor = true;
            }
        }
    }

    public override int DepthOffset
    {
        get
        {
            return 50;
        }
    }

    // ======================================================================

    protected override void _OnShowHide( bool bIsShow )
    {
        if (bIsShow)
        {
            // Requires _InitFunc to have found the "window" and "OKButton" controls, because both
            // skins are dereferenced without a check.
            m_WindowSkin.SetDeckSkin();
            m_ButtonSkin.SetDeckSkin();
            // Tints are applied at the start of showing, and again in _OnFinishShowHide once
            // showing finishes.
            _UpdateButtonColor();
        }

        m_Status = bIsShow ? Status.Idle : Status.WaitHide;
    }

    protected override void _OnFinishShowHide( bool bIsShow ) 
    {
        base._OnFinishShowHide( bIsShow );

        if (bIsShow)
        {
            _UpdateButtonColor();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    // ======================================================================
    void _UpdateButtonColor()
    {
        for( int i=0; i<GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length; i++ )
        {
            var mask = m_AutoAbilityList.GetMask( m_AutoAbilityAttirbuteTable[i] );

            // Masked (hidden) categories are tinted gray, shown ones white.
            var col = mask ? Color.gray : Color.white;
            GuiUtil.SetColor( m_AutoAbilityMaskIconSpriteArray[i], col );
        }
    }

    // ======================================================================

    public void __OnClickOK()
    {
        // Once a hide is in progress, repeated clicks are ignored, so the sound and
        // ShowHide(false) run once per showing.
        if( m_Status != Status.Idle ) { return; }

        GuiUtil.PlayDecideSE( true );

        ShowHide( false );
    }

    void __OnClickMaskIcon_0()
    {
        __OnClickMaskIcon( 0 );
    }
    void __OnClickMaskIcon_1()
    {
        __OnClickMaskIcon( 1 );
    }
    void __OnClickMaskIcon_2()
    {
        __OnClickMaskIcon( 2 );
    }
    void __OnClickMaskIcon_3()
    {
        __OnClickMaskIcon( 3 );
    }
    void __OnClickMaskIcon( int idx )
    {
        GuiUtil.ConsoleLog( MainLoop.IsTTY() ? "__OnClickMaskIcon() idx: " + (int)idx : string.Empty );

        var kind = m_AutoAbilityAttirbuteTable[idx];
        // Toggles the category: a shown one becomes hidden and a hidden one shown.
        var newMask = !m_AutoAbilityList.GetMask( kind );

        // GuiCycleList.ReBuild() を内部で行うと下にスクロールしていたときに見た目に影響が出るので、
        // ReBuild前のスクロール位置を記憶しておいて、ReBuild後に代入することで
        // スクロール位置を調整する。
        var lastScrollPos = m_AutoAbilityList.scrollView.verticalScrollBar.value;
        m_AutoAbilityList.SetMask( kind, newMask );
        m_AutoAbilityList.ReBuild( true );
        // The saved position is restored only when the list can scroll vertically; otherwise the
        // value set by the rebuild is kept.
        if (m_AutoAbilityList.scrollView.shouldMoveVertically)
        {
            m_AutoAbilityList.scrollView.verticalScrollBar.value = lastScrollPos;
        }

        _UpdateButtonColor();

        Api.PlaySE( Constants.SoundEffectKind.system_se_cursor_01, false );
    }
}
