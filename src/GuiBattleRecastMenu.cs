using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Gui;

/// <summary>
/// The element ring of the battle menu. Pressing it opens the element drive buttons around it;
/// releasing over an enabled button drives that element (recast), releasing over the job ability
/// uses it, and releasing anywhere closes the buttons again. It also shows the player's action
/// name, the job ability name and gauge, the elemental gauge and the mana.
/// </summary>
public class GuiBattleRecastMenu : MonoBehaviour
{
	public GuiBattleRecastElementManager recastElementManager;
	public GuiBattleJobAbilityGauge jobAbilityGauge;
	public GuiBattleElementalGauge elementalGauge;
	public GuiBattleManaElementManager manaElementManager;
	public GuiBattlePlayerAction playerAction;
	public UILabel jobAbilityNameLabel;

	private bool menuOpened;
	private bool uiEnabled = true;
	private bool enableRecastButton = true;

	/// <summary>
	/// Whether the element drive buttons are open. Setting it only changes the flag; the caller
	/// closes the buttons through recastElementManager.
	/// </summary>
	public bool MenuOpened
	{
		get { return menuOpened; }
		set { menuOpened = value; }
	}

	/// <summary>
	/// Disabling closes an open menu.
	/// </summary>
	public bool UIEnabled
	{
		get { return uiEnabled; }
		set
		{
			uiEnabled = value;
			if (!uiEnabled && menuOpened)
			{
				CloseMenu();
			}
		}
	}

	/// <summary>
	/// Whether releasing over an element drive button drives it.
	/// </summary>
	public bool EnableRecastButton
	{
		set { enableRecastButton = value; }
	}

	public string JobAbilityName
	{
		set
		{
			if (jobAbilityNameLabel != null)
			{
				Util.SetText(jobAbilityNameLabel, Util.GetGuiText(value), true);
			}
		}
	}

	public string ActionName
	{
		set
		{
			if (playerAction != null)
			{
				playerAction.ActionName = value;
			}
		}
	}

	public float JobAbilityGaugeValue
	{
		set
		{
			if (jobAbilityGauge != null)
			{
				jobAbilityGauge.GaugeAmount = value;
			}
		}
	}

	public void SetRecastElementTypes(ElementAttributeType[] types)
	{
		if (recastElementManager != null)
		{
			recastElementManager.SetElementTypes(types);
		}
	}

	public void SetManaElementTypes(ElementAttributeType[] elements)
	{
		if (manaElementManager != null)
		{
			manaElementManager.SetElements(elements);
		}
	}

	public void SetElementalGaugeValue(int[] value, bool immediate)
	{
		if (elementalGauge != null)
		{
			elementalGauge.SetGaugeValues(value, immediate);
		}
	}

	/*======================================================
	 *触る
	 */
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (!uiEnabled || recastElementManager == null)
			{
				return;
			}
			menuOpened = true;
			recastElementManager.UIActive();
			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false);
			return;
		}

		if (!menuOpened)
		{
			return;
		}
		GameObject released = (UICamera.currentTouch != null) ? UICamera.currentTouch.current : null;
		CloseMenu();
		if (released == null)
		{
			return;
		}

		GuiBattleElementDriveButton button = released.GetComponent<GuiBattleElementDriveButton>();
		if (button != null && button.targetElement != null)
		{
			if (enableRecastButton && button.targetElement.UIEnabled)
			{
				Ixrelin.Battle.Api.UseRecast(button.ElementType);
			}
		}
		else if (released == recastElementManager.jobAbility)
		{
			Ixrelin.Battle.Api.UseJobAbility();
		}
	}

	private void CloseMenu()
	{
		menuOpened = false;
		recastElementManager.UIPassive();
		if (GuiBattleMenu.Instance != null)
		{
			GuiBattleMenu.Instance.SetFocusElement(ElementAttributeType.None);
		}
	}
}
