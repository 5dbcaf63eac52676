/*
 * Opens the battle pause menu and then polls the shared GuiBattleMenu instance each frame to act
 * on the player's choice. ShowPauseMenu runs a chain of guards, shows the menu and switches to
 * QueryEscape. Update then hides the menu on Back, or hides it and requests a battle escape on
 * Quit. The local status is reset to Idle whenever the component is enabled, and it keeps a second
 * menu from opening while a choice is pending.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Gui;

public class GuiBattleMenuButton : MonoBehaviour
{
    /// <summary>
    /// Escape has no case in Update, so after a quit is requested the button stays inert until
    /// OnEnable resets it to Idle.
    /// </summary>
    private enum Status
    {
        Idle,
        QueryEscape,
        Escape,
    }
	
	public UILabel buttonLabel;
	public string buttonText;
    public BoxCollider buttonCollider;

	private Status status;

	void Awake()
	{
	}

    void Start()
    {
        if (this.buttonLabel != null)
        {
            Util.SetText(this.buttonLabel, Util.GetGuiText(this.buttonText));
        }
    }

    void OnEnable()
    {
        status = Status.Idle;
    }

	void Update()
	{
		switch (status)
		{
		case Status.Idle:
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) 
			{
				if (Input.GetKeyDown(KeyCode.Escape)) 
				{
					GuiBattleMenu.Instance.HidePauseMenu();
				}
			}
			break;

		case Status.QueryEscape:
			switch (GuiBattleMenu.Instance.PauseResult)
			{
				case GuiBattleMenuPause.Result.None:
					// No result and a menu that is no longer pausing means the menu was closed
					// some other way, so the button goes back to Idle.
					if (!GuiBattleMenu.Instance.Pausing)
					{
						status = Status.Idle;
					}
					break;
				case GuiBattleMenuPause.Result.Back:
					GuiBattleMenu.Instance.HidePauseMenu();
					status = Status.Idle;
					break;
				case GuiBattleMenuPause.Result.Quit:
					GuiBattleMenu.Instance.HidePauseMenu();
                    Ixrelin.Battle.Api.RequestEscape();
					status = Status.Escape;
					break;
			}
			break;
		}
	}

	void OnClickButton()
	{
        // Forwards to ShowPauseMenu, so a click passes the same guards as a direct call.
        ShowPauseMenu();
	}

    public void ShowPauseMenu()
    {
        if (Ixrelin.Db.Api.IsTutorial())
        {
            return;
        }

        if (this.UIEnabled == false)
        {
            return;
        }

        if (GuiBattleMenu.Instance == null)
        {
            return;
        }

        if (GuiBattleMenu.Instance.Pausing)
        {
            return;
        }

        if (this.status != Status.Idle)
        {
            return;
        }

        if (Ixrelin.Battle.Api.GetBattleStep() >= Ixrelin.Battle.BattleManager.BattleStep.Reward)
        {
            return;
        }
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false);

        GuiBattleMenu.Instance.ShowPauseMenu();
        this.status = Status.QueryEscape;
    }

    public bool UIEnabled
    {
        // Without a collider the button reports itself enabled, and the setter below does nothing.
        get { return this.buttonCollider != null ? this.buttonCollider.enabled : true; }
        set
        {
            if (this.buttonCollider != null)
            {
                this.buttonCollider.enabled = value;
            }
        }
    }
}
