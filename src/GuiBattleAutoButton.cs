/*
 * Drives the battle's auto button. Outside party mode a click steps the auto-attack type and
 * passes it to SetEnableAutoAttack. That method updates the button's visibility, depth, collider,
 * label and sound, shows or hides the full-auto panel through GuiBattleMenu, and stores the type
 * last. In party mode the button becomes a pass or decide button, and its label is refreshed every
 * frame. The BoxCollider on this object is enabled only while auto is on, so a tap on it reaches
 * OnClick, which turns auto off.
 */
using UnityEngine;

public class GuiBattleAutoButton : MonoBehaviour
{
	public GameObject buttonObject;
	public UILabel buttonLabel;

	public GameObject fullAutoButtonFrame;

	public string buttonText = "$bt_info_05";
	public string passButtonText;

	Color defaultButtonLabelColor;
	public int buttonFontSize = 30;

	public string fullAutoButtonText = "$bt_info_05";
	public int fullAutoButtonFontSize = 25;

	public Color activeButtonLabelColor = Color.red;

	public string decideButtonText = "DECIDE";

	bool uiEnabled = true;

	void Awake()
	{
		var collider = gameObject.GetComponent<BoxCollider>();
		if(collider != null)
		{
			// Sizes the collider to the screen, converted into UI units by the ratio of the
			// full-HD size's y to Screen.height. For example, with a y of 1080, a 1280x720 screen
			// gives 1920x1080.
			collider.size = new Vector3(Screen.width, Screen.height, 0) * Ixrelin.Gui.Util.GetFullHDSize().y / Screen.height;
			// Stays off until SetEnableAutoAttack turns on an auto type.
			collider.enabled = false;
		}

		if(buttonLabel != null)
		{
			// Captured before any recolouring so the off and party-mode states can restore it.
			defaultButtonLabelColor = buttonLabel.color;
		}

		// ボタンオブジェクトが指定されている場合ボタンに直接メッセージを送る
		if(buttonObject != null)
		{
			// Clicks on buttonObject go to OnClickAutoButton. This object's own OnClick comes only
			// from the screen-sized collider.
			var buttonMessage = buttonObject.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "OnClickAutoButton";
			buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		}

		UIEnabled = true;
	}

	void OnEnable()
	{
		UpdateButtonFrame();
	}

	void OnDisable()
	{
		if(GuiBattleMenu.Instance != null)
		{
			GuiBattleMenu.Instance.HideFullAutoButton();
		}
	}

	void Update()
	{
		UpdateButtonFrame();
	}

	//オートフル切り替え
	void UpdateButtonFrame()
	{
		// Called on enable and every frame, so the party-mode label follows the command stock as
		// it changes.
		if(Ixrelin.App.Api.IsPartyMode())
		{
			if(fullAutoButtonFrame != null)
			{
				fullAutoButtonFrame.SetActive(false);
			}

			if(buttonLabel != null)
			{
				// Keeps the label's current alpha so an ongoing fade is not overwritten by the
				// colour reset.
				Color c = defaultButtonLabelColor;
				c.a = buttonLabel.alpha;

				buttonLabel.color = c;

				// 通常はパス、ストックがある場合は「決定」の表示を行う
				if(Ixrelin.Party.Api.HasCommandStock())
				{
					Ixrelin.Gui.Util.SetText(buttonLabel, Ixrelin.Gui.Util.GetGuiText(decideButtonText), true);
				}
				else
				{
					Ixrelin.Gui.Util.SetText(buttonLabel, Ixrelin.Gui.Util.GetGuiText(passButtonText), true);
				}
				buttonLabel.fontSize = buttonFontSize;
			}

			if(buttonObject != null)
			{
				UIWidget widget = buttonObject.GetComponent<UIWidget>();
				if(widget != null)
				{
					// 110 is the same depth SetEnableAutoAttack uses when auto is off.
					widget.depth = 110;
				}
			}
		}
		else if(fullAutoButtonFrame != null)
		{
			// Outside party mode only the full-auto frame is refreshed here; SetEnableAutoAttack
			// sets the label.
			fullAutoButtonFrame.SetActive(Ixrelin.Db.Api.IsAutoBattleEnable());
		}
	}

	/*======================================================
	 *クリック 2rd
	 */
	void OnClickAutoButton(GameObject target)
	{
		// UIEnabled gates only this path; OnClick and SetEnableAutoAttack ignore it.
		if(UIEnabled == false)
		{
			return;
		}

		if(Ixrelin.App.Api.IsPartyMode())
		{
			Ixrelin.Battle.Api.SetPlayerActionPass();
			return;
		}
		else
		{
			Ixrelin.Battle.BattleManager.AutoAttackType currentType = Ixrelin.Battle.Api.GetAutoAttack();

			Ixrelin.Battle.BattleManager.AutoAttackType nextType;
			// The cycle runs Off to Full. Normal goes to Full if auto battle is enabled, otherwise
			// to Off. Full and any other value go to Off.
			switch(currentType)
			{
			case Ixrelin.Battle.BattleManager.AutoAttackType.Off:
				nextType = Ixrelin.Battle.BattleManager.AutoAttackType.FullAutoAttack;
				break;
			case Ixrelin.Battle.BattleManager.AutoAttackType.NormalAutoAttack:
				if(Ixrelin.Db.Api.IsAutoBattleEnable())
				{
					nextType = Ixrelin.Battle.BattleManager.AutoAttackType.FullAutoAttack;
				}
				else
				{
					nextType = Ixrelin.Battle.BattleManager.AutoAttackType.Off;
				}
				break;
			case Ixrelin.Battle.BattleManager.AutoAttackType.FullAutoAttack:
				nextType = Ixrelin.Battle.BattleManager.AutoAttackType.Off;
				break;
			default:
				nextType = Ixrelin.Battle.BattleManager.AutoAttackType.Off;
				break;
			}

			SetEnableAutoAttack (nextType, false);
		}
	}

	/*======================================================
	 *クリック
	 */
	void OnClick()
	{
		// In trial mode a tap on the screen collider does not cancel auto.
		if(Ixrelin.App.Api.IsTrialMode()) return;

		// The collider is enabled only while auto is on, so this is how a tap anywhere on it
		// cancels auto.
		SetEnableAutoAttack(Ixrelin.Battle.BattleManager.AutoAttackType.Off, false);
		Ixrelin.Effect.Api.CreateMenuEffect(
			Ixrelin.Effect.Constants.MenuEffectResident.m_auto_break,
			gameObject, null, null);
	}

	public void SetEnableAutoAttack(Ixrelin.Battle.BattleManager.AutoAttackType type, bool skipPlaySE)
	{
		if(Ixrelin.App.Api.IsPartyMode())
		{
			return;
		}

		// Both Normal and Full count as enabled.
		bool enable = (type != Ixrelin.Battle.BattleManager.AutoAttackType.Off);

		if(Ixrelin.App.Api.IsTrialMode())
		{
			// buttonObject is used without a null check in both branches, so it must be assigned.
			buttonObject.SetActive(false);
		}
		else
		{
			buttonObject.SetActive(true);

			UIWidget widget = buttonObject.GetComponent<UIWidget>();
			if(widget != null)
			{
				if(enable)
				{
					// NGUI draws higher depths on top, so an active button at 510 sits above
					// widgets placed between it and its off depth of 110.
					widget.depth = 510;
				}
				else
				{
					widget.depth = 110;
				}
			}
		}

		var buttonCollider = gameObject.GetComponent<BoxCollider>();
		if(buttonCollider != null)
		{
			// Negating the local position moves the collider's centre back by the button's offset.
			// When the main menu switch is set, only y is negated.
			if(Ixrelin.Db.Api.GetMainMenuSwitch())
			{
				buttonCollider.center = new Vector3((transform.localPosition.x), -transform.localPosition.y, 0);
			}
			else
			{
				buttonCollider.center = new Vector3(-(transform.localPosition.x), -transform.localPosition.y, 0);
			}
			buttonCollider.enabled = enable;
		}

		if(buttonLabel != null)
		{
			Color c = (enable)? activeButtonLabelColor : defaultButtonLabelColor;
			c.a = buttonLabel.alpha;

			buttonLabel.color = c;

			// The text key depends on the service type. The font size depends only on the type:
			// full auto uses fullAutoButtonFontSize (default 25), all others use buttonFontSize
			// (default 30).
			if (Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2) {
				Ixrelin.Gui.Util.SetText(buttonLabel, Ixrelin.Gui.Util.GetGuiText(buttonText), true);
			} else {
				Ixrelin.Gui.Util.SetText(buttonLabel, Ixrelin.Gui.Util.GetGuiText(fullAutoButtonText), true);
			}

			buttonLabel.fontSize = (type == Ixrelin.Battle.BattleManager.AutoAttackType.FullAutoAttack)?
				fullAutoButtonFontSize : buttonFontSize;
		}

		// skipPlaySE lets callers change the state silently.
		if(skipPlaySE == false)
		{
			if(enable)
			{
				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_auto_on, false);
			}
			else
			{
				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_auto_off, false);
			}
		}

		if(GuiBattleMenu.Instance != null)
		{
			if(type == Ixrelin.Battle.BattleManager.AutoAttackType.FullAutoAttack)
			{
				GuiBattleMenu.Instance.ShowFullAutoButton();
			}
			else
			{
				GuiBattleMenu.Instance.HideFullAutoButton();
			}
		}

		// The battle state is written after all UI updates.
		Ixrelin.Battle.Api.SetAutoAttack(type);
	}

	public bool UIEnabled
	{
		get{ return uiEnabled; }
		set{ uiEnabled = value; }
	}
}
