/*
 * Shows a colosseum entry dialog and moves it through a small state machine, one step per
 * OnUpdateProduct call. On Init it picks one of three window layouts from which difficulty levels
 * Api.IsEntryColosseum reports as open. It then fills the labels and buttons and starts the show
 * animation. The button handlers are wired by method name through InitButton and act only in
 * WaitSelect. A difficulty choice records the entry level in FieldManager, sets CurrentDeck to -1
 * and hands the stamina cost to GuiSelectBattle before asking to hide. Hiding waits for the hide
 * animation, removes the window, hides this product and settles in End, which IsEnd reports.
 */
using Ixrelin.Field;
using Ixrelin.Gui;
using System.Text;
using UnityEngine;
using Api = Ixrelin.Field.Api;

public class GuiColosseumEntry : GuiProduct
{
    /// <summary>
    /// The update loop moves through these states in declaration order. Hide and WaitHide are
    /// reached only from WaitSelect, through a button handler.
    /// </summary>
    private enum Status
    {
        Init,
        WaitShow,
        WaitSelect,
        Hide,
        WaitHide,
        End,
    }

    private GuiColosseumEntry.Status m_Status;
    /// <summary>
    /// The window control created in Init. WaitShow, Hide and WaitHide read it, and it is cleared
    /// once the window is destroyed.
    /// </summary>
    private GameObject _obj;

    /// <summary>
    /// Becomes true only after WaitHide has finished tearing down the window.
    /// </summary>
    public bool IsEnd()
    {
        return this.m_Status == GuiColosseumEntry.Status.End;
    }

    /// <summary>
    /// Each handler checks for WaitSelect, so clicks during the show or hide animation are ignored.
    /// A second click after the first has moved the status to Hide is ignored too.
    /// </summary>
    private void __OnClickCancel()
    {
        if (this.m_Status == GuiColosseumEntry.Status.WaitSelect)
        {
            this.m_Status = GuiColosseumEntry.Status.Hide;
        }
    }

    private void __OnClickEasy()
    {
        if (this.m_Status == GuiColosseumEntry.Status.WaitSelect)
        {
            // This button stores 1; the middle and hard handlers store 2 and 3.
            FieldManager.Instance._colosseumEntry = 1;
            FieldManager.Instance.CurrentDeck = -1;
            GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
            // The stamina cost is written to GuiSelectBattle before this dialog starts hiding.
            product._selectEntryNeedStamina = Api.GetColosseumStamina(Api.ColosseumLevel.Beginner);
            this.m_Status = GuiColosseumEntry.Status.Hide;
        }
    }

    private void __OnClickMiddle()
    {
        if (this.m_Status == GuiColosseumEntry.Status.WaitSelect)
        {
            FieldManager.Instance._colosseumEntry = 2;
            FieldManager.Instance.CurrentDeck = -1;
            GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
            product._selectEntryNeedStamina = Api.GetColosseumStamina(Api.ColosseumLevel.Intermediate);
            this.m_Status = GuiColosseumEntry.Status.Hide;
        }
    }

    private void __OnClickHard()
    {
        if (this.m_Status == GuiColosseumEntry.Status.WaitSelect)
        {
            FieldManager.Instance._colosseumEntry = 3;
            FieldManager.Instance.CurrentDeck = -1;
            GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
            product._selectEntryNeedStamina = Api.GetColosseumStamina(Api.ColosseumLevel.Advanced);
            this.m_Status = GuiColosseumEntry.Status.Hide;
        }
    }

    /// <summary>
    /// The GUI text's display string is used as a format string, with the level's stamina cost as
    /// argument {0}. For example, a cost of 10 fills {0} with 10.
    /// </summary>
    private static string GetEntryButtonText(Api.ColosseumLevel level, string id)
    {
        return string.Format(Util.GetGuiText(id).GetDisplayText(), Api.GetColosseumStamina(level));
    }

    /// <summary>
    /// Finds the "Label_header" child under the named layout control and sets it from the GUI text
    /// id.
    /// </summary>
    private static void InitLabel(GuiProduct rootLayout, string layoutName, string id)
    {
        GameObject layoutControl = rootLayout.GetLayoutControl(layoutName);
        Util.SetText(Util.GetComponent<UILabel>(layoutControl, "Label_header", false), Util.GetGuiText(id), true);
    }

    /// <summary>
    /// The callback is the name of a method on this object, so renaming a handler breaks its button
    /// unless the string changes too. Cancel buttons get the cancel sound; all others get the click
    /// sound.
    /// </summary>
    private void InitButton(GuiProduct rootLayout, string layoutName, string caption, string callback, bool isCancel)
    {
        GameObject layoutControl = rootLayout.GetLayoutControl(layoutName);
        GameObject gameObject = Util.SetUpButton(layoutControl, base.gameObject, callback, caption, "Button");
        Constants.SoundEffectKind kind = isCancel ? Constants.SoundEffectKind.system_se_cancel : Constants.SoundEffectKind.click;
        Util.SetUpButtonSE(gameObject, kind);
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        GuiColosseumEntry.Status status = this.m_Status;
        switch (status)
        {
            // Runs once, because it always leaves the status at WaitShow.
            case GuiColosseumEntry.Status.Init:
            {
                GuiProduct entryWindow = null;
                // Beginner open with both others closed gives a yes/no confirmation. Beginner and
                // intermediate open with advanced closed gives a two-level window. Every other
                // combination falls to the three-level window, including none open or advanced
                // open without beginner.
                if (Api.IsEntryColosseum(Api.ColosseumLevel.Beginner) && !Api.IsEntryColosseum(Api.ColosseumLevel.Intermediate) && !Api.IsEntryColosseum(Api.ColosseumLevel.Advanced))
                {
                    this._obj = base.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldArenaEntryWindow.ToString(), "entryColosseum", new GuiProduct.CreateControlInstanceArg(base.gameObject, 0));
                    entryWindow = Util.GetProduct<GuiProduct>(this._obj);
                    GuiColosseumEntry.InitLabel(entryWindow, "UniqueName", "$csm_00_ttl");
                    GameObject layoutControl = entryWindow.GetLayoutControl("UniqueName_01");
                    // The body is the description line, a line break, then the stamina line with
                    // the beginner cost formatted in.
                    StringBuilder stringBuilder = new StringBuilder(Util.GetGuiText("$csm_00_txt").GetDisplayText());
                    stringBuilder.AppendLine();
                    stringBuilder.AppendFormat(Util.GetGuiText("$csm_00_stm").GetDisplayText(), Api.GetColosseumStamina(Api.ColosseumLevel.Beginner));
                    Util.GetComponent<UILabel>(layoutControl, "Label_header", false).text = stringBuilder.ToString();
                    this.InitButton(entryWindow, "UniqueName_03", Util.GetGuiText("$csm_00_btn_y").GetDisplayText(), "__OnClickEasy", false);
                    this.InitButton(entryWindow, "UniqueName_04", Util.GetGuiText("$csm_00_btn_n").GetDisplayText(), "__OnClickCancel", true);
                }
                else if (Api.IsEntryColosseum(Api.ColosseumLevel.Beginner) && Api.IsEntryColosseum(Api.ColosseumLevel.Intermediate) && !Api.IsEntryColosseum(Api.ColosseumLevel.Advanced))
                {
                    this._obj = base.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldArenaLevelSelectWindow2.ToString(), "entryColosseum", new GuiProduct.CreateControlInstanceArg(base.gameObject, 0));
                    entryWindow = Util.GetProduct<GuiProduct>(this._obj);
                    GuiColosseumEntry.InitLabel(entryWindow, "UniqueName", "$csm_01_ttl");
                    GuiColosseumEntry.InitLabel(entryWindow, "UniqueName_01", "$csm_01_txt");
                    this.InitButton(entryWindow, "UniqueName_03", GuiColosseumEntry.GetEntryButtonText(Api.ColosseumLevel.Beginner, "$csm_01_es"), "__OnClickEasy", false);
                    this.InitButton(entryWindow, "UniqueName_04", GuiColosseumEntry.GetEntryButtonText(Api.ColosseumLevel.Intermediate, "$csm_01_md"), "__OnClickMiddle", false);
                    this.InitButton(entryWindow, "UniqueName_06", Util.GetGuiText("$csm_01_btn_n").GetDisplayText(), "__OnClickCancel", true);
                }
                else
                {
                    this._obj = base.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldArenaLevelSelectWindow.ToString(), "entryColosseum", new GuiProduct.CreateControlInstanceArg(base.gameObject, 0));
                    entryWindow = Util.GetProduct<GuiProduct>(this._obj);
                    GuiColosseumEntry.InitLabel(entryWindow, "UniqueName", "$csm_01_ttl");
                    GuiColosseumEntry.InitLabel(entryWindow, "UniqueName_01", "$csm_01_txt");
                    this.InitButton(entryWindow, "UniqueName_03", GuiColosseumEntry.GetEntryButtonText(Api.ColosseumLevel.Beginner, "$csm_01_es"), "__OnClickEasy", false);
                    this.InitButton(entryWindow, "UniqueName_04", GuiColosseumEntry.GetEntryButtonText(Api.ColosseumLevel.Intermediate, "$csm_01_md"), "__OnClickMiddle", false);
                    this.InitButton(entryWindow, "UniqueName_05", GuiColosseumEntry.GetEntryButtonText(Api.ColosseumLevel.Advanced, "$csm_01_hd"), "__OnClickHard", false);
                    this.InitButton(entryWindow, "UniqueName_06", Util.GetGuiText("$csm_01_btn_n").GetDisplayText(), "__OnClickCancel", true);
                }
                // Sound and show animation start in the same frame. The WaitShow state then polls
                // the animation on later frames.
                Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_window_in, false);
                entryWindow.ShowHideLayoutControl(true, false);
                this.m_Status = GuiColosseumEntry.Status.WaitShow;
                break;
            }
            case GuiColosseumEntry.Status.WaitShow:
            {
                GuiProduct product = Util.GetProduct<GuiProduct>(this._obj);
                // Stays in WaitShow until the check returns true, so the buttons do nothing while
                // the window is still appearing.
                if (product.IsShowHideLoopLayoutControl(true))
                {
                    this.m_Status = GuiColosseumEntry.Status.WaitSelect;
                }
                break;
            }
            // Nothing happens here; leaving this state depends only on the button handlers.
            case GuiColosseumEntry.Status.WaitSelect:
                break;
            case GuiColosseumEntry.Status.Hide:
            {
                GuiProduct product = Util.GetProduct<GuiProduct>(this._obj);
                // Starts the hide once, then moves on so it is not restarted on every frame.
                product.ShowHideLayoutControl(false, false);
                this.m_Status = GuiColosseumEntry.Status.WaitHide;
                break;
            }
            case GuiColosseumEntry.Status.WaitHide:
            {
                GuiProduct product = Util.GetProduct<GuiProduct>(this._obj);
                // Polled every update until the hide animation reports done.
                if (product.IsShowHideLoopLayoutControl(false))
                {
                    // The window is flagged, then destroyed by name through the product on this
                    // gameObject. The reference is cleared so no later state uses a destroyed
                    // object.
                    product.SetHideDestroy(true);
                    Util.GetProduct<GuiProduct>(base.gameObject).DestroyControl(product.name);
                    this._obj = null;
                    // This product is flagged for destruction on hide before hiding itself, and
                    // only then is the state set to End.
                    this.SetHideDestroy(true);
                    base.Hide();
                    this.m_Status = GuiColosseumEntry.Status.End;
                }
                break;
            }
            // End is terminal; no handler or state leads out of it.
            case GuiColosseumEntry.Status.End:
                break;
        }
    }
}
