/*
 * AddStatus and AddChainBonus both go through CreatePopup, which returns a hidden popup or a new
 * clone parented under this emitter; they then set its text and colours and call Show. Popups are
 * only ever added to the pool, never removed from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// Emits the battle's status popups (GuiBattleStatusPopup) from its template, reusing popups that
/// have finished. Popups added together are staggered by popupInterval seconds.
/// </summary>
public class GuiBattlePopupEmitter : MonoBehaviour
{
	public GuiBattleStatusPopup popupTemplate;
	public float popupInterval = 0.1f;
	public string chainBonusText = "Chain";

	public Color normalColor = Color.white;
	public Color buffColor = Color.white;
	public Color debuffColor = Color.white;
	public Color effectColor = Color.black;

	private List<GuiBattleStatusPopup> popups = new List<GuiBattleStatusPopup>();
	/// <summary>
	/// addedFrame and addedCount count the popups made in the current frame; -1 stands for no frame
	/// yet.
	/// </summary>
	private int addedFrame = -1;
	private int addedCount;

	public void AddStatus(Constants.PopupStatusKind kind, Constants.PopupStatusEffect effect, string value, Transform bindTarget, Vector2 bindOffset, bool updatePosition)
	{
		GuiBattleStatusPopup popup = CreatePopup(bindTarget, bindOffset, updatePosition);
		if (popup == null)
		{
			return;
		}
		// Buff and Debuff get their own colours; any other effect keeps normalColor.
		Color color = normalColor;
		if (effect == Constants.PopupStatusEffect.Buff)
		{
			color = buffColor;
		}
		else if (effect == Constants.PopupStatusEffect.Debuff)
		{
			color = debuffColor;
		}
		popup.SetMainText(value, string.Empty, color, effectColor, color, color);
		popup.Show();
	}

	public void AddChainBonus(int chain, Transform bindTarget, Vector2 bindOffset, bool updatePosition)
	{
		GuiBattleStatusPopup popup = CreatePopup(bindTarget, bindOffset, updatePosition);
		if (popup == null)
		{
			return;
		}
		// With the default text, a chain of 3 reads "Chain 3".
		popup.SetMainText(chainBonusText + " " + chain.ToString(), string.Empty, normalColor, effectColor, normalColor, normalColor);
		popup.Show();
	}

	/// <summary>
	/// Takes a finished popup, or makes one from the template; null without a template.
	/// </summary>
	private GuiBattleStatusPopup CreatePopup(Transform bindTarget, Vector2 bindOffset, bool updatePosition)
	{
		if (popupTemplate == null)
		{
			return null;
		}
		GuiBattleStatusPopup popup = null;
		for (int i = 0; i < popups.Count; i++)
		{
			// A popup whose IsHide is true has finished and is reused; destroyed entries, which
			// compare null, are skipped.
			if (popups[i] != null && popups[i].IsHide)
			{
				popup = popups[i];
				break;
			}
		}
		if (popup == null)
		{
			GameObject inst = Object.Instantiate<GameObject>(popupTemplate.gameObject);
			inst.transform.SetParent(transform, false);
			popup = inst.GetComponent<GuiBattleStatusPopup>();
			popups.Add(popup);
		}

		// The counter restarts with the first popup of each frame, so the delay grows only within
		// one frame. With the default interval, three popups in one frame get delays of 0, 0.1 and
		// 0.2 seconds.
		if (addedFrame != Time.frameCount)
		{
			addedFrame = Time.frameCount;
			addedCount = 0;
		}
		popup.Init(bindTarget, bindOffset, updatePosition, popupInterval * addedCount);
		addedCount++;
		return popup;
	}
}
