/*
 * Runs the license purchase menu as a state machine advanced once per OnUpdateProduct. Init fills
 * the title and description labels and sets up the OK button: it hides the second button and
 * ticket parts, strips alpha tweens from the stone icon and count, and shows the stone cost. It
 * also binds the click by method name and starts loading the banner atlas. WaitShow waits for the
 * atlas, applies the banner and updates the button. A click moves through AskBuy (confirm dialog),
 * then either the stone-check flow or BuyDoIt and WaitBuyCommand (queued network command), then a
 * result message back to WaitSelect. Hiding detaches and unloads the atlas, and the menu is
 * destroyed only after WaitUnLoadResource sees it unloaded.
 */
using System;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiBuyLicense : GuiBaseMenu
{
    /// <summary>
    /// Resource id passed to the billboard atlas load in Init.
    /// </summary>
    public const int c_ScratchBillBoard = 2000;

    private Status m_Status;

    private UILabel m_LabelBuyInfo;
    private UILabel m_LabelBuyButton;
    private UIButton[] m_BuyButton;
    private BoxCollider m_ButtonCol;
    private bool m_EnableButton;
    private GuiAtlasData m_ButtonAtlas;
    private UISprite m_SpriteBanner;

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        switch (m_Status)
        {
            case Status.Init:
                {
                    GameObject obj;
                    GuiProduct kind;
                    obj = base.gameObject;
                    kind = obj.GetComponent<GuiProduct>();

                    // GuiMainMenuBgの立ち上げ
                    GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Shop);

                    obj = kind.GetLayoutControl("Title");

                    UILabel labelRef;
                    labelRef = Util.GetComponent<UILabel>(obj, "Label_Title",true);
                    Util.SetText(labelRef, Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.BuyLicense)), true);

                    obj = kind.GetLayoutControl("ListTitle");

                    labelRef = Util.GetComponent<UILabel>(obj, "Label_Select", true);
                    Util.SetText(labelRef, Util.GetGuiText("$buy_lic_03"), true);

                    obj = kind.GetLayoutControl("ScrollLabel");
                    var scrollLabel = obj.GetComponentInChildren<UILabel>();
                    Util.SetText(scrollLabel, Util.GetGuiText("$buy_lic_02_m10"), true);

                    obj = kind.GetLayoutControl("UniqueName"); //説明
                    m_LabelBuyInfo = Util.GetComponent<UILabel>(obj, "Label", true);

                    obj = kind.GetLayoutControl("ButtonOK");
                    if (obj)
                    {
                        GuiProduct layoutButtonKind;
                        layoutButtonKind = obj.GetComponent<GuiProduct>();
                        layoutButtonKind.m_bIsSkipShowLoopColliderEnable = true;
                        m_ButtonCol = obj.GetComponentInChildren<BoxCollider>();

                        // 不要領域非表示
                        UILabel labelExpr;
                        GameObject childObj;
                        childObj = Util.FindAllChildrenGameObject(obj, "Button2", false);
                        Util.SetActive(childObj, false);

                        labelExpr = Util.GetComponent<UILabel>(obj, "Label_Title", true);
                        Util.SetText(labelExpr, Util.GetGuiText("$buy_lic_07"), true);

                        labelExpr = Util.GetComponent<UILabel>(obj, "Label_Text", true);
                        Util.SetText(labelExpr, Util.GetGuiText("$buy_lic_08"), true);

                        childObj = Util.FindAllChildrenGameObject(obj, "Maseki_icon", true);

                        Util.RemoveComponent<TweenAlpha>(childObj, true);

                        // 消費数
                        childObj = Util.FindAllChildrenGameObject(obj, "Maseki_Num", true);

                        Util.RemoveComponent<TweenAlpha>(childObj, true);

                        // 文言の更新
                        Util.SetText(childObj.GetComponent<UILabel>(), Util.GetGuiText("x" + _GetNeedStoneCount().ToString()), true);

                        GameObject checkObj;
                        checkObj = Util.FindAllChildrenGameObject(obj, "Ticket_icon", false);
                        Util.SetActive(checkObj, false);
                        checkObj = Util.FindAllChildrenGameObject(obj, "Ticket_Num", false);
                        Util.SetActive(checkObj, false);

                        m_SpriteBanner = Util.GetComponent<UISprite>(obj, "Banner", true);

                        obj = Util.SetUpButton(obj, base.gameObject, "__OnClickBuy");
                        Util.SetUpButtonSE(obj);

                        m_LabelBuyButton = obj.GetComponentInChildren<UILabel>();
                        m_BuyButton = obj.GetComponentsInChildren<UIButton>();
                    }

                    m_ButtonAtlas = new GuiAtlasData("__ClipImage", GuiAtlasData.Kind.BillBoard);
                    // Loading is asynchronous; WaitShow polls it before the atlas is used.
                    m_ButtonAtlas.LoadResource(c_ScratchBillBoard);

                    m_Status = Status.WaitShow;
                    break;
                }

            case Status.WaitShow:
                {
                    // Both checks must pass; until then the state stays WaitShow and retries each
                    // frame.
                    if (!m_ButtonAtlas.IsLoaded())
                        return;
                    if (!m_ButtonAtlas.CreateInstance())
                        return;

                    _UpdateBuyButtonStatus();

                    Util.SetAtlas(m_SpriteBanner, m_ButtonAtlas.GetAtlas());

                    Util.SetSprite(m_SpriteBanner, "snap_p01_3");

                    GuiManager.Instance.SetNextMenuFinish();
                    m_Status = Status.WaitSelect;
                    break;
                }

            case Status.WaitHide:
                if (!IsHideLoop)
                    return;

                // The sprite is detached from the atlas before the unload starts, so it no longer
                // refers to the atlas being released.
                Util.SetAtlas(m_SpriteBanner, null);
                m_ButtonAtlas.UnLoadResource();

                m_Status = Status.WaitUnLoadResource;
                break;

            case Status.WaitUnLoadResource:
                if (!m_ButtonAtlas.IsUnLoaded())
                    return;

                m_bHideDestroy = true;
                m_Status = Status.End;
                break;

            case Status.AskBuy:

                int ret;
                // The confirm dialog shows the license cost and the player's current magic stone
                // count. A result of 0 (first button) proceeds and 1 (second button) cancels; any
                // other value leaves the state in AskBuy, so the box is checked again next frame.
                ret = Util.CheckMessageBox(ref m_MsgHandle, "$buy_lic_04", String.Format(Util.GetGuiText("$buy_lic_05").GetText(), _GetNeedStoneCount(), Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MagicStone)),
                    GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE,Constants.SoundEffectKind.system_se_window_in);

                switch (ret)
                {
                    case 0:
                        {
                            int needStone = _GetNeedStoneCount();

                            // A true result routes through WaitFairyStoneBuy; false goes straight
                            // to BuyDoIt.
                            if (Ixrelin.Gui.Api.CreateFairyStoneCheckFlow(needStone))
                                m_Status = Status.WaitFairyStoneBuy;
                            else
                                m_Status = Status.BuyDoIt;
                            break;
                        }
                    case 1:
                        m_Status = Status.WaitSelect;
                        break;
                }
                break;

            case Status.WaitFairyStoneBuy:

                bool bIsSucceed;
                bIsSucceed = Ixrelin.Gui.Api.IsFinishFairyStoneCheckFlow();
                if (bIsSucceed == false)
                    return;

                // After the stone flow the confirm dialog is shown again, now with the updated
                // stone count. If the connection check fails, the state is left unchanged and both
                // checks repeat next frame.
                if (_CheckNetworkConnection())
                {
                    m_Status = Status.AskBuy;
                }
                break;

            case Status.BuyDoIt:

                // Queues the purchase as an async command tagged "Licence"; its task id is polled
                // in WaitBuyCommand.
                m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier), "Licence");
                m_Status = Status.WaitBuyCommand;
                break;

            case Status.WaitBuyCommand:
                // Keeps returning while the task id still exists, so the next steps run only after
                // the command has finished.
                if (Util.IsExistTaskId(ref m_TaskId))
                    return;

                if (_CheckNetworkConnection())
                {
                    m_MsgHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, "$buy_lic_04", "$buy_lic_06"));
                    // Refreshes the button after a purchase so its text and the license info
                    // reflect the new reserve state.
                    _UpdateBuyButtonStatus();
                    m_Status = Status.WaitMsg;
                    Ixrelin.Db.Api.UpdateAppNotification();
                }
                break;

            case Status.WaitMsg:
                int msgRet;
                msgRet = Util.CheckMessageBox(ref m_MsgHandle);
                // -1 means the message box is still open; any other result returns to selection.
                if (msgRet != -1)
                {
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

    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        switch (m_Status)
        {
            case Status.WaitSelect:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Read each time, so the button text and the confirm dialog both use the current cost.
    /// </summary>
    private int _GetNeedStoneCount()
    {
        return Ixrelin.Db.Api.GetLicenceCost();
    }

    private void _UpdateBuyButtonStatus()
    {
        // Returns early if Init found no OK button, since the button widgets below are only set
        // there.
        if (m_BuyButton == null)
            return;

        // No reserved license selects "$buy_lic_09" and allows buying; any reserve selects
        // "$buy_lic_10".
        bool bIsOk = (Ixrelin.Db.Api.GetLicenceReserve() == 0);
        Util.SetText(m_LabelBuyButton, Util.GetGuiText(bIsOk ? "$buy_lic_09" : "$buy_lic_10"), true);
        Util.SetText(m_LabelBuyInfo, Util.GetBuyLicenseStr(), true);

        // m_EnableButton keeps the real result for __OnClickBuy, while the button and its collider
        // are enabled in both cases.
        m_EnableButton = bIsOk;
        bIsOk = true;

        Util.SetButtonEnable(m_BuyButton, bIsOk);
        m_ButtonCol.enabled = bIsOk;
    }

    private bool _IsUserDisable()
    {
        switch (m_Status)
        {
            case Status.WaitSelect:
                if (GuiManager.Instance.IsAndroidBackKeyToHome())
                    return true;
                return false;
            default:
                return true;
        }
    }

    private void __OnClickBuy()
    {
        Util.ConsoleLog((MainLoop.IsTTY()) ? "__OnClickBuy()" : string.Empty);

        if (_IsUserDisable())
            return;

        // The flag is passed to PlayDecideSE before the early return, so a click with buying
        // disallowed still reaches this call.
        Util.PlayDecideSE(m_EnableButton);

        if (!m_EnableButton)
            return;

        m_Status = Status.AskBuy;
    }

    enum Status
    {
        Init,
        WaitShow,
        WaitSelect,
        WaitHide,
        AskBuy,
        WaitFairyStoneBuy,
        BuyDoIt,
        WaitBuyCommand,
        WaitMsg,
        WaitUnLoadResource,
        End
    }

}
