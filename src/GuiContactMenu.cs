/*
 * Runs a full-screen menu through a per-frame step machine (Init, Show, Loop, Hide, Exit), after
 * sizing its widget to the screen and setting its button label from a text key. In Loop, Escape on
 * Android or the Windows editor destroys the singleton. OnHide switches to Hide, and once the base
 * reports the hide loop the product is flagged for hide-destroy. On destroy, GuiManager is told
 * that the previous menu has finished.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Sound;
using static Ixrelin.Gui.Constants;
using Ixrelin;
using Ixrelin.Field;
using Ixrelin.Db;
using Ixrelin.Zone;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;

public class GuiContactMenu : GuiProduct
{
  enum Step
  {
    Init,
    Show,
    Loop,
    Hide,
    Exit,
  }

  [SerializeField]
  UILabel buttonLabel;
  [SerializeField]
  string buttonText;

  Step currentStep;


  protected override void OnStartProduct()
  {
    base.OnStartProduct();
    this.currentStep = Step.Init;

    float height = Util.GetFullHDSize().y;
    UIWidget widget = this.gameObject.GetComponent<UIWidget>();
    // Width keeps the screen's aspect ratio at the Full HD height. For example, with that height
    // at 1080, a 2400x1080 screen gives ceil(2400*1080/1080) = 2400.
    widget.width = Mathf.CeilToInt(Screen.width * height / Screen.height);
    widget.height = Mathf.CeilToInt(height);

    if (this.buttonLabel != null) {
      Util.SetText( this.buttonLabel, Util.GetGuiText( this.buttonText ) );
    }
  }

  protected override void OnDestroyProduct()
  {
    base.OnDestroyProduct();

    GuiManager.Instance.SetPrevMenuFinish();
  }

  protected override void OnUpdateProduct()
  {
    base.OnUpdateProduct();

    switch (this.currentStep)
    {
      case Step.Init:
        this.currentStep = Step.Show;
        break;

      case Step.Show:
        if (this.IsShowLoop) {
          this.currentStep = Step.Loop;
        }
        break;

      case Step.Loop:
        {
          if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
            if (Input.GetKeyDown(KeyCode.Escape)){
              this.OnClickButton();
            }
          }
        }
        break;

      case Step.Hide:
        if (this.IsHideLoop) {
          this.m_bHideDestroy = true;
          this.currentStep = Step.Exit;
        }
        break;

      case Step.Exit:
        break;
    }
  }

  protected override void OnHide()
  {
    this.currentStep = Step.Hide;
  }

  private void OnClickButton()
  {
    // Clicks outside Loop are ignored, so Escape pressed during the show or hide animation cannot
    // destroy the menu.
    if (this.currentStep == Step.Loop)
    {
      Util.DestroySingleton<GuiContactMenu>();
    }
  }
}
