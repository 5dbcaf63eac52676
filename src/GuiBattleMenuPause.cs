/*
 * Runs the battle pause overlay as a per-frame state machine driven by the status field. Show
 * plays the opening tween, builds one selector button per player actor and requests card loads.
 * Update waits for the tween and the card manager, fills the ability slots and settles in Loop.
 * Back and quit clicks, wired by name in Init, move to ResultWait with a Result exposed through
 * PauseResult; a quit first passes through an OK/Cancel message box in QueryQuit. Hide plays the
 * closing tween, and Update deactivates the object once the tween and any open message box are
 * done.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Gui;
using Ixrelin.Renderer;
using System;

[RequireComponent(typeof(UIWidget))]
[RequireComponent(typeof(BoxCollider))]
public class GuiBattleMenuPause : MonoBehaviour
{
	/// <summary>
	/// Status starts as None, the enum default, and nothing sets it back, so Init runs at most once
	/// per component. Init and ResultWait have no case in Update and simply hold until Show, Loop
	/// or Hide moves on.
	/// </summary>
	public enum Status
	{
		None,
		Init,
		Show,
		LoadResource,
		CardActive,
		Loop,

		QueryQuit,

		ResultWait,

		Hide,
	}

	/// <summary>
	/// The result stays set from the click until Hide resets it to None.
	/// </summary>
	public enum Result
	{
		None,
		Quit,
		Back,
	}

	[SerializeField]
	private string titleText;
	[SerializeField]
	private GuiBattleControlReference menuTitle;
	[SerializeField]
	GuiBattleControlReference menuButton;
	[SerializeField]
	string queryQuitTitle;
	[SerializeField]
	string queryQuitText;
	[SerializeField]
	string queryQuitWithRecText;

	[SerializeField]
	GuiBattleControlReference[] abilityHelp = new GuiBattleControlReference[0];

	[SerializeField]
	GuiBattleControlReference[] pausePlayerButtonList = new GuiBattleControlReference[0];
	[SerializeField]
	GuiBattleControlReference[] cardAbilityList = new GuiBattleControlReference[0];
	[SerializeField]
	GuiBattleControlReference videoButton = null;
	[SerializeField]
	string queryQuitMultiBattleText;

	GuiBattleTweenList allTweeners;
	/// <summary>
	/// Handle of the quit confirmation box. CheckMessageBox updates it by ref, and Hide uses it to
	/// cancel a box that is still open.
	/// </summary>
	Ixrelin.Gui.Api.GuiHandle messageHandle;
	/// <summary>
	/// Text key for the body of the quit box, chosen in Show from party mode and capture state.
	/// </summary>
	string queryText;
	/// <summary>
	/// Actor whose card abilities fill the help slots; UpdateAbilityHelp sets it.
	/// </summary>
	BattleActor targetActor;

	Status status;
	Result pauseResult;

    /// <summary>
    /// Setting the title also refreshes the label at once when the title instance exists.
    /// </summary>
    public string TitleText
    {
        get { return this.titleText; }
        set
        {
            this.titleText = value;
            this.UpdateTitleText();
        }
    }

    public GuiBattleControlReference MenuTitle
    {
        get { return this.menuTitle; }
        set { this.menuTitle = value; }
    }

    public Status CurrentStatus
    {
        get { return this.status; }
    }

    private void Awake()
    {
        // An empty multi-battle text field falls back to a fixed text key.
        if (string.IsNullOrEmpty(this.queryQuitMultiBattleText) == true)
        {
            this.queryQuitMultiBattleText = "$bt_info_28";
        }
    }

    private void OnEnable()
    {
        // Makes the video button clickable again each time the overlay is enabled, because back
        // and quit clicks switch it off.
        if (this.videoButton != null && this.videoButton.Instance != null)
        {
            this.videoButton.Instance.GetComponent<GuiBattleMenuVideoButton>().Clickable = true;
        }
    }

	void Update()
	{
		switch (status)
		{
			case Status.Show:
				// A missing tween list counts as finished, so this state never stalls on it.
				if (allTweeners == null || !allTweeners.IsPlaying(GuiBattleTweenKind.PauseForward))
				{
					status = Status.LoadResource;
				}
				break;
			case Status.LoadResource:
				// Slots are filled only after the card manager reports loaded, because
				// UpdateAbilityHelp queued the card loads. Until then this state repeats every
				// frame.
				if (GuiManager.Instance.cardManager.IsLoaded() == true)
				{
					GuiBattleMenu.AbilityButtonInfo[] abilityInfos = targetActor.GetAbilityButtonInfo();
					int i = 0;
					// Fills slots up to the shortest of the three arrays. For example, three
					// ability infos with four help slots and four card slots fill slots 0 to 2,
					// and the loops below hide slot 3 in both lists.
					for (; i < abilityInfos.Length && i < this.abilityHelp.Length && i < this.cardAbilityList.Length; ++i)
					{
						GuiBattleAbilityHelp abilityHelp = this.abilityHelp[i].Instance.GetComponent<GuiBattleAbilityHelp>();
						GuiBattleCardAbility cardAbility = this.cardAbilityList[i].Instance.GetComponent<GuiBattleCardAbility>();

						GuiBattleMenu.AbilityButtonInfo info = abilityInfos[i];
						// An empty icon name marks an empty ability, which hides both the help and
						// the card for that slot.
						if (string.IsNullOrEmpty(abilityInfos[i].cardIconName) == false)
						{
							// Help is shown only for abilities with an element cost; a zero-cost
							// ability still shows its card but not its help.
							if (abilityInfos[i].costElementTotalCount > 0)
							{
								abilityHelp.AbilityName = abilityInfos[i].cardAbilityName;
								abilityHelp.AbilityDescription = string.IsNullOrEmpty(abilityInfos[i].cardAbilityName) == false ? (abilityInfos[i].cardAbilityName + "h") : string.Empty;
								abilityHelp.TargetType = abilityInfos[i].damageTarget;
								abilityHelp.SetAbilitySkill(targetActor.CardAbilityInfos[i].abilitySkillList);
								abilityHelp.gameObject.SetActive(true);
							}
							else
							{
								this.abilityHelp[i].Instance.SetActive(false);
							}
							cardAbility.gameObject.SetActive(true);
							cardAbility.UpdateCardAbility(info);
							// While paused, each card is shown with its full cost count and a turn
							// count of zero.
							cardAbility.CurrentCostElementCount = cardAbility.TotalCostElementCount;
							cardAbility.TurnCount = 0;
							cardAbility.PauseAcitve();
						}
						else
						{
							abilityHelp.gameObject.SetActive(false);
							cardAbility.gameObject.SetActive(false);
						}
					}
					for (int j = i; j < this.abilityHelp.Length; ++j)
					{
						if (this.abilityHelp[j].Instance != null)
						{
							this.abilityHelp[j].Instance.SetActive(false);
						}
					}
					for (int j = i; j < this.cardAbilityList.Length; ++j)
					{
						if (this.cardAbilityList[j].Instance != null)
						{
							this.cardAbilityList[j].Instance.SetActive(false);
						}
					}
					// Moves on to Loop, which plays the idle tween.
					this.Loop();
				}
				break;
			case Status.Loop:
				// On Android and in the Windows editor, the Escape key acts as the back button.
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) 
				{
					if (Input.GetKeyDown(KeyCode.Escape)) 
					{
						this.OnClickBackButton();
					}
				}
				break;
			case Status.QueryQuit:
			{
				// Polls the box each frame through the handle. Results other than OK and Cancel
				// leave the state unchanged, so it keeps waiting.
				int result = Util.CheckMessageBox(ref this.messageHandle, this.queryQuitTitle, queryText, GuiMessageBox.Buttons.OKCancel, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
				switch (result)
				{
					case (int)GuiMessageBox.Result.OK:
						// Quit is only recorded here; the overlay then waits in ResultWait while
						// PauseResult reports Quit.
						pauseResult = Result.Quit;
						status = Status.ResultWait;
						break;
					case (int)GuiMessageBox.Result.Cancel:
						// Cancel returns to the menu loop and lets the video button be clicked
						// again.
						if (this.videoButton != null)
						{
							this.videoButton.Instance.GetComponent<GuiBattleMenuVideoButton>().Clickable = true;
						}
						status = Status.Loop;
						break;
				}
			}
			break;

			case Status.Hide:
				if (allTweeners == null || !allTweeners.IsPlaying(GuiBattleTweenKind.PauseBackward))
				{
					// Deactivation waits for the closing tween and, when a message box handle
					// exists, for a response from that box.
					if (messageHandle == null || Util.CheckMessageBox(ref this.messageHandle) != (int)GuiMessageBox.Result.NoResponse)
					{
						this.gameObject.SetActive(false);
					}
				}
				break;
		}
	}

	void OnDisable()
	{
		// Disabling by any path leaves the state at Hide, so a later Show or Loop starts from
		// there and Init is not repeated.
		status = Status.Hide;
	}

	void Init()
	{
		var widget = this.gameObject.GetComponent<UIWidget>();
		var camera = CameraManager.GetInstance().GetMenuCameraGameObject().GetComponent<Camera>();
		// Sizes the widget to full-HD height, with the width scaled by the menu camera's aspect
		// and rounded up. For example, an aspect of 2.0 with a height of 1080 gives a width of
		// 2160.
		widget.width = Mathf.CeilToInt(camera.aspect * Util.GetFullHDSize().y);
		widget.height = Mathf.CeilToInt(Util.GetFullHDSize().y);

		allTweeners = new GuiBattleTweenList(this.gameObject, true, true);

		//メニューボタン
		GuiBattleMenuPauseButton pauseButton = menuButton.Instance.GetComponent<GuiBattleMenuPauseButton>();
		// The back and quit messages call OnClickBackButton and OnClickQuitButton on this object
		// by name, so renaming those methods breaks the buttons.
		pauseButton.backButtonMessage.target = this.gameObject;
		pauseButton.backButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		pauseButton.backButtonMessage.functionName = "OnClickBackButton";
		pauseButton.quitButtonMessage.target = this.gameObject;
		pauseButton.quitButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		pauseButton.quitButtonMessage.functionName = "OnClickQuitButton";

		this.UpdateTitleText();

		status = Status.Init;
	}

    private void UpdateTitleText()
    {
        if (this.menuTitle != null && this.menuTitle.Instance != null)
        {
            UILabel label = this.menuTitle.Instance.GetComponentInChildren<UILabel>();
            Util.SetText(label, Util.GetGuiText(this.titleText));
        }
    }

	public void Show()
	{
		// A second Show while already opening is ignored. Any other state, including Loop or Hide,
		// restarts the open.
		if (this.status == Status.Show)
		{
			return;
		}
        // No pause opens once the battle has reached the reward step.
        if (Ixrelin.Battle.Api.GetBattleStep() >= Ixrelin.Battle.BattleManager.BattleStep.Reward)
        {
            return;
        }
		this.gameObject.SetActive(true);
		if (this.status == Status.None)
		{
			this.Init();
		}

        GuiRaidBattleMenu raidBattleMenu = Ixrelin.Gui.Api.GetRaidBattleMenu();
        // In party mode the selector buttons mirror the raid menu's player gauges slot by slot,
        // and a slot whose gauge is missing or inactive hides its button.
        if (Ixrelin.App.Api.IsPartyMode() && raidBattleMenu != null)
        {
            int i = 0;
            for (; i < this.pausePlayerButtonList.Length && i < raidBattleMenu.playerGaugeReference.Length; ++i)
            {
                if (this.pausePlayerButtonList[i] == null)
                {
                    continue;
                }
                if (raidBattleMenu.playerGaugeReference[i] == null || 
                    raidBattleMenu.playerGaugeReference[i].Instance == null || 
                    raidBattleMenu.playerGaugeReference[i].Instance.activeSelf == false)
                {
                    if (this.pausePlayerButtonList[i].Instance != null)
                    {
                        this.pausePlayerButtonList[i].Instance.SetActive(false);
                    }
                    continue;
                }

                // Each shown button gets its gauge's player actor and reports clicks to
                // OnClickPlayerButton.
                this.pausePlayerButtonList[i].CreateInstance().SetActive(true);
                GuiRaidBattlePlayerGauge playerGauge = raidBattleMenu.playerGaugeReference[i].Instance.GetComponent<GuiRaidBattlePlayerGauge>();
                GuiBattlePausePlayerButton button = this.pausePlayerButtonList[i].Instance.GetComponent<GuiBattlePausePlayerButton>();
                button.TargetActor = playerGauge.TargetPlayerActor;
                button.onClickButton = this.OnClickPlayerButton;
            }
            // Slots beyond the raid menu's gauge count are hidden.
            for (; i < this.pausePlayerButtonList.Length; ++i)
            {
                if (this.pausePlayerButtonList[i] != null &&
                this.pausePlayerButtonList[i].Instance != null)
                {
                    this.pausePlayerButtonList[i].Instance.SetActive(false);
                }
            }
        }
        else
        {
            //ボタン
            int i = 0;
            // Outside party mode, slot 0 holds the main player and slot 1 holds the sub player
            // when that actor exists. i advances past each slot that is present, so the last loop
            // hides only the remaining slots.
            if (i < this.pausePlayerButtonList.Length && this.pausePlayerButtonList[i] != null)
            {
                BattleActor battleActor = Ixrelin.Battle.BattleManager.Instance.FindActor(BattleManager.GetBattlePlayerName());
                GuiBattlePausePlayerButton button = this.pausePlayerButtonList[i].CreateInstance().GetComponent<GuiBattlePausePlayerButton>();
                button.TargetActor = battleActor;
                button.onClickButton = this.OnClickPlayerButton;
                this.pausePlayerButtonList[i].Instance.SetActive(true);
                ++i;
            }
            if (i < this.pausePlayerButtonList.Length && this.pausePlayerButtonList[i] != null)
            {
                BattleActor battleActor = Ixrelin.Battle.BattleManager.Instance.FindActor(BattleManager.GetBattlePlayerSubName());
                if (battleActor != null)
                {
                    GuiBattlePausePlayerButton button = this.pausePlayerButtonList[i].CreateInstance().GetComponent<GuiBattlePausePlayerButton>();
                    button.TargetActor = battleActor;
                    button.onClickButton = this.OnClickPlayerButton;
                    this.pausePlayerButtonList[i].Instance.SetActive(true);
                }
                else if (this.pausePlayerButtonList[i].Instance != null)
                {
                    this.pausePlayerButtonList[i].Instance.SetActive(false);
                }
                ++i;
            }
            for (; i < this.pausePlayerButtonList.Length; ++i)
            {
                if (this.pausePlayerButtonList[i] != null &&
                    this.pausePlayerButtonList[i].Instance != null)
                {
                    this.pausePlayerButtonList[i].Instance.SetActive(false);
                }
            }
        }

		allTweeners.PlayForward(GuiBattleTweenKind.PauseForward, true, true);

		if (Ixrelin.App.Api.IsRun())
		{
			Ixrelin.Gui.Api.CreateBattleRewardStatus();
		}

		if (this.videoButton != null)
		{
			// The video button is shown only outside trial mode and party mode, when no capture is
			// running and the capture mode flag is on.
			this.videoButton.Instance.SetActive(Ixrelin.App.Api.IsTrialMode() == false &&
												   Ixrelin.Lobi.Api.IsLobiCapturing() == false &&
												   Ixrelin.Db.Api.IsLobiMode() && 
                                                   !Ixrelin.App.Api.IsPartyMode());
		}

        // The quit query text depends first on party mode, then on whether a capture is running.
        if (Ixrelin.App.Api.IsPartyMode())
        {
            this.queryText = this.queryQuitMultiBattleText;
        }
        else
        {
		    this.queryText = Ixrelin.Lobi.Api.IsLobiCapturing() ? this.queryQuitWithRecText : this.queryQuitText;
        }

        if (this.menuButton != null)
        {
            // In trial mode the quit button's parent object is hidden, so quitting is not offered
            // there.
            this.menuButton.Instance.GetComponent<GuiBattleMenuPauseButton>().quitButtonLabel.transform.parent.gameObject.SetActive(Ixrelin.App.Api.IsTrialMode() == false);
        }
        // Starts with the local player's abilities selected and their cards requested.
        this.UpdateAbilityHelp(Ixrelin.Battle.BattleManager.Instance.GetSelfActor());

		// Show is set last so that Update waits for the opening tween before loading.
		this.status = Status.Show;
	}
	public void Loop()
	{
		// Calling this while already looping does nothing, so the idle tween is not restarted.
		if (this.status != Status.Loop)
		{
			this.gameObject.SetActive(true);
			if (this.status == Status.None)
			{
				this.Init();
			}

			allTweeners.PlayForward(GuiBattleTweenKind.PauseLoop, false, true);

			status = Status.Loop;
		}
	}
	public void Hide()
	{
		// When active, starts the closing tween and lets Update deactivate the object afterwards.
		// When inactive, it jumps the closing tween straight to its end pose.
		if (this.gameObject.activeSelf)
		{
			if (this.status != Status.Hide)
			{
				if (this.status == Status.None)
				{
					this.Init();
				}

				allTweeners.PlayForward(GuiBattleTweenKind.PauseBackward, true, true);

				Ixrelin.Gui.Api.DestroyBattleRewardStatus();

				if (this.messageHandle != null)
				{
					GuiProduct product = GuiManager.Instance.GetProduct(this.messageHandle);
					if (product != null)
					{
						GuiMessageBox messageBox = product as GuiMessageBox;
						if (messageBox != null)
						{
							// Sends Cancel to a quit box that is still open, so the box closes
							// with the overlay.
							messageBox._OnClickButton((int)GuiMessageBox.Result.Cancel);
						}
					}
				}

				for (int i = 0; i < this.cardAbilityList.Length; ++i)
				{
					if (this.cardAbilityList[i] != null)
					{
						// Calls PausePassive on each card slot, the counterpart of the PauseAcitve
						// call made when slots are filled.
						this.cardAbilityList[i].Instance.GetComponent<GuiBattleCardAbility>().PausePassive();
					}
				}

				// Clearing the result here keeps a stale Back or Quit from being read on the next
				// open.
				pauseResult = Result.None;
				status = Status.Hide;
			}
		}
		else
		{
			if (this.status == Status.None)
			{
				this.Init();
			}
			// Sampling at 1.0 puts the inactive overlay in its fully closed pose.
			allTweeners.Sample(GuiBattleTweenKind.PauseBackward, 1.0f);
		}
	}

	public Result PauseResult
	{
		get { return pauseResult; }
	}

    void OnClickBackButton()
	{
        // Clicks are ignored until IsMovieFilterWindowFinish reports true, and also outside Loop,
        // so a click during the opening animation or a pending query does nothing.
        if (!Ixrelin.Gui.Api.IsMovieFilterWindowFinish())
        {
            return;
        }
		if (status == Status.Loop)
		{
			Ixrelin.Gui.Api.PlaySE("ResidentSnd", "system_se_cancel_01");
			pauseResult = Result.Back;
			status = Status.ResultWait;
			if (this.videoButton != null)
			{
				// The video button stays locked while a result is pending; OnEnable or a quit
				// cancel unlocks it.
				this.videoButton.Instance.GetComponent<GuiBattleMenuVideoButton>().Clickable = false;
			}
		}
	}

	void OnClickQuitButton()
	{
        if (!Ixrelin.Gui.Api.IsMovieFilterWindowFinish())
        {
            return;
        }
		if (status == Status.Loop)
		{
			Ixrelin.Gui.Api.PlaySE("ResidentSnd", "system_se_decision_01");
			// Update opens and polls the quit box itself while the state is QueryQuit.
			status = Status.QueryQuit;
			if (this.videoButton != null)
			{
				this.videoButton.Instance.GetComponent<GuiBattleMenuVideoButton>().Clickable = false;
			}
		}
	}

	void OnClickPlayerButton(GuiBattlePausePlayerButton self)
	{
		// Choosing the actor already shown does nothing. Choosing another actor rebuilds the slots
		// by going back through LoadResource.
		if (this.targetActor != self.TargetActor)
		{
			Ixrelin.Gui.Api.PlaySE("ResidentSnd", "system_se_decision_01");
			this.UpdateAbilityHelp(self.TargetActor);
			status = Status.LoadResource;
		}
	}

	void UpdateAbilityHelp(BattleActor playerActor)
	{
		// Only the button for the given actor is marked selected; the others turn grey through
		// their Selected setter.
		for (int i = 0; i < this.pausePlayerButtonList.Length; ++i)
		{
			if (this.pausePlayerButtonList[i] == null ||
				this.pausePlayerButtonList[i].Instance == null)
			{
				continue;
			}
			GuiBattlePausePlayerButton button = this.pausePlayerButtonList[i].Instance.GetComponent<GuiBattlePausePlayerButton>();
			button.Selected = (button.TargetActor == playerActor);
		}

		this.targetActor = playerActor;
		for (int i = 0; i < this.targetActor.CardAbilityInfos.Length; ++i)
		{
			if (!string.IsNullOrEmpty(this.targetActor.CardAbilityInfos[i].cardIconName))
			{
				// The card id is the icon name after its first three characters. Int32.Parse
				// throws if the rest is not a number.
				Int32 cardId = Int32.Parse(this.targetActor.CardAbilityInfos[i].cardIconName.Substring(3));
				GuiManager.Instance.cardManager.LoadRequest(cardId);
			}
		}
		// All slots stay hidden until LoadResource refills them for the new actor.
		for (int i = 0; i < this.cardAbilityList.Length; ++i)
		{
			if (this.cardAbilityList[i] != null)
			{
				this.cardAbilityList[i].Instance.SetActive(false);
			}
		}
		for (int i = 0; i < this.abilityHelp.Length; ++i)
		{
			if (this.abilityHelp[i] != null)
			{
				this.abilityHelp[i].Instance.SetActive(false);
			}
		}
	}
}
