/*
 * Drives a battle HP bar made of a main slider, a second effect slider that marks the changing
 * part, and current/max labels. Init sets the gauge at once. ChangeHp records lastHp as the start
 * of an animation and restarts the timer. Update then moves the shown value from lastHp to
 * currentHp over interpTime, refreshes the labels and manages the heal effect. Both Init and
 * ChangeHp start a dying tween when the HP ratio falls below dyingRate and stop it when the ratio
 * rises again.
 */
using UnityEngine;

public class GuiBattleHpGauge : MonoBehaviour
{
	private const int TweenTagDying = 113;

	public UISlider hpMainSlider = null;
	public UISlider hpEffectSlider = null;
	public Color damageColor;
	public Color cureColor;
	public UILabel currentHpLabel = null;
	public UILabel maxHpLabel = null;
	public float interpTime = 0.5f;
	public float dyingRate = 0.3f;
	public UILabel hpSliderLabel = null;
	public string hpSliderText;

private float baseLabelPositionX;

	private int currentHp;
	private int lastHp;
	private int maxHp;
	private float elapsedTime;
	/// <summary>
	/// These start at -1 so that the first Update writes both labels even when HP or max is 0.
	/// </summary>
	private int lastDisplayHp = -1;
	private int lastMaxHp = -1;
private Ixrelin.Gui.GuiText hpSliderGuiText;
	private GuiBattleTweenList allTweeners;
	private bool requestEffect;
	/// <summary>
	/// Handle of the heal effect. Update keeps the effect following effectTarget until it finishes,
	/// then sets the handle to null.
	/// </summary>
	private Ixrelin.Effect.Api.EffectHandle effectHandle;

	private GameObject effectTarget;
	private Vector3 effectScale;

	public int CurrentHp
	{
		get
		{
			return currentHp;
		}
	}
	public int LastHp
	{
		get
		{
			return lastHp;
		}
	}
	public int MaxHp
	{
		get
		{
			return maxHp;
		}
	}

	/// <summary>
	/// Sets the gauge with no animation. Because lastHp equals currentHp, Update draws currentHp
	/// directly, and the closing Update call sets the labels and slider states in the same frame.
	/// </summary>
	public void Init(int currentHp,
					 int maxHp)
	{
		this.currentHp = currentHp;
		lastHp = currentHp;
		this.maxHp = maxHp;

		if (hpMainSlider != null)
		{
			float amount = (currentHp >= 0 && maxHp > 0) ? (float)currentHp / (float)maxHp : 0.0f;
			hpMainSlider.foregroundWidget.enabled = amount > 0.0f;
			hpMainSlider.value = amount;
		}
		if (hpEffectSlider != null)
		{
			hpEffectSlider.gameObject.SetActive(false);
		}
		if (hpSliderLabel != null)
		{
			if (hpSliderGuiText.OriginalText != hpSliderText)
			{
				hpSliderGuiText = Ixrelin.Gui.Util.GetGuiText(hpSliderText);
				Ixrelin.Gui.Util.SetText(hpSliderLabel, hpSliderGuiText);
			}
		}
		if (allTweeners == null)
		{
			allTweeners = new GuiBattleTweenList(gameObject);
		}
		if (allTweeners != null)
		{
			// Example: 25 of 100 HP gives 0.25, which is below the default dyingRate of 0.3, so
			// the dying tween starts. At 30 HP the tween stops and is sampled at 0 to put the
			// gauge back in its start pose.
			if ((float)currentHp / (float)maxHp < dyingRate)
			{
				if (allTweeners.IsPlaying(TweenTagDying) == false)
				{
					allTweeners.PlayForward(TweenTagDying);
				}
			}
			else
			{
				if (allTweeners.IsPlaying(TweenTagDying) == true)
				{
					allTweeners.Stop(TweenTagDying);
					allTweeners.Sample(TweenTagDying, 0.0f);
				}
			}
		}
		Update();
	}
	/// <summary>
	/// Records a new target that Update animates toward from lastHp. When max changes, lastHp is
	/// set to the new value, so the gauge jumps without animating and no heal effect is requested.
	/// </summary>
	public void ChangeHp(int current, int max)
	{
		bool maxHpChanged = false;

		if (maxHp != max)
		{
			maxHp = max;
			maxHpChanged = true;
		}
		if (currentHp != current)
		{
			// The heal effect is requested only for an HP increase while max stays the same;
			// damage and max changes play none.
			requestEffect = (maxHpChanged == false && current > currentHp);
			lastHp = (maxHpChanged == true) ? current : currentHp;
			currentHp = current;
			// Restarting the timer makes the next interpolation begin exactly at lastHp.
			elapsedTime = 0.0f;
			if (allTweeners != null)
			{
				if ((float)currentHp / (float)maxHp < dyingRate)
				{
					if (allTweeners.IsPlaying(TweenTagDying) == false)
					{
						allTweeners.PlayForward(TweenTagDying);
					}
				}
				else
				{
					if (allTweeners.IsPlaying(TweenTagDying) == true)
					{
						allTweeners.Stop(TweenTagDying);
						allTweeners.Sample(TweenTagDying, 0.0f);
					}
				}
			}
		}
	}
	private void Awake()
	{
		if (currentHpLabel != null)
		{
			baseLabelPositionX = currentHpLabel.transform.localPosition.x;
		}
		float basePlateWidth = 1.0f;
		if (hpMainSlider != null)
		{
			effectTarget = hpMainSlider.gameObject;
			UIWidget basePlate = hpMainSlider.GetComponent<UIWidget>();
			if (basePlate != null)
			{
				// The effect width follows the slider plate: a plate 250 wide gives an x scale of
				// 0.5.
				basePlateWidth = basePlate.width / 500.0f;
			}
		}
		else
		{
			effectTarget = gameObject;
		}
		effectScale = new Vector3(basePlateWidth, 1.0f, 1.0f);
	}
	private void Update()
	{
		// Once elapsedTime is clamped to interpTime this block stops running, and lastHp equal to
		// currentHp marks the animation as finished.
		if (interpTime != elapsedTime)
		{
			elapsedTime += Ixrelin.App.Api.GetDeltaTime();
			if (elapsedTime >= interpTime)
			{
				lastHp = currentHp;
				elapsedTime = interpTime;
			}
		}

		// Example: lastHp 100, currentHp 60, interpTime 0.5 and elapsed 0.25 give a displayHp of
		// 80.
		int displayHp = (lastHp != currentHp) ? (int)Mathf.Lerp((float)lastHp, (float)currentHp, elapsedTime / interpTime) : currentHp;

		// Healing: the main bar grows with displayHp while the effect bar already shows the target
		// in cureColor, so the gain appears as a colored band ahead of the bar.
		if (lastHp < currentHp)
		{
			if (hpMainSlider != null)
			{
				hpMainSlider.value = (displayHp >= 0 && maxHp > 0) ? (float)displayHp / (float)maxHp : 0.0f;
				hpMainSlider.foregroundWidget.enabled = hpMainSlider.value > 0.0f;
			}
			if (hpEffectSlider != null)
			{
				hpEffectSlider.gameObject.SetActive(true);
				hpEffectSlider.value = (currentHp >= 0 && maxHp > 0) ? (float)currentHp / (float)maxHp : 0.0f;
				hpEffectSlider.GetComponent<UISprite>().color = cureColor;
			}
		}
		else if (lastHp > currentHp)
		{
			// Damage: the main bar drops to the target at once and the effect bar shrinks from
			// displayHp in damageColor. With max 200 and the numbers above, the main bar shows 0.3
			// and the effect bar 0.4.
			if (hpMainSlider != null)
			{
				hpMainSlider.value = (currentHp >= 0 && maxHp > 0) ? (float)currentHp / (float)maxHp : 0.0f;
				hpMainSlider.foregroundWidget.enabled = hpMainSlider.value > 0.0f;
			}
			if (hpEffectSlider != null)
			{
				hpEffectSlider.gameObject.SetActive(true);
				hpEffectSlider.value = (displayHp >= 0 && maxHp > 0) ? (float)displayHp / (float)maxHp : 0.0f;
				hpEffectSlider.GetComponent<UISprite>().color = damageColor;
			}
		}
		else
		{
			// Idle: the effect bar is hidden and the main bar matches currentHp.
			if (hpMainSlider != null)
			{
				hpMainSlider.value = (currentHp >= 0 && maxHp > 0) ? (float)currentHp / (float)maxHp : 0.0f;
				hpMainSlider.foregroundWidget.enabled = hpMainSlider.value > 0.0f;
			}
			if (hpEffectSlider != null)
			{
				hpEffectSlider.gameObject.SetActive(false);
			}
		}

		if (maxHpLabel != null && currentHpLabel != null)
		{
			// The labels are rewritten only when the shown numbers change, and negative values
			// display as 0.
			if (lastDisplayHp != displayHp || lastMaxHp != maxHp)
			{
				if (lastDisplayHp != displayHp)
				{
					Ixrelin.Gui.Util.SetText(currentHpLabel, Ixrelin.Gui.Util.GetGuiText((displayHp > 0) ? displayHp.ToString() : "0"));
					lastDisplayHp = displayHp;
				}
				if (lastMaxHp != maxHp)
				{
					Ixrelin.Gui.Util.SetText(maxHpLabel, Ixrelin.Gui.Util.GetGuiText((maxHp > 0) ? "/" + maxHp.ToString() : "/0"));
					lastMaxHp = maxHp;
				}
			}
		}
		if (requestEffect == true)
		{
			// A heal effect that is still running is destroyed first, so a new heal restarts the
			// effect instead of stacking a second one.
			if (!Ixrelin.Effect.Api.IsFinishEffect(effectHandle))
			{
				Ixrelin.Effect.Api.DestroyEffect(effectHandle);
			}
			effectHandle = Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_heal_001, effectTarget, null, effectScale);
			requestEffect = false;
		}
		else if (effectHandle != null)
		{
			if (!Ixrelin.Effect.Api.IsFinishEffect(effectHandle))
			{
				// Each frame the effect moves to the target's current world position, so it
				// follows the gauge if the gauge moves.
				Ixrelin.Effect.Api.SetEffectMatrix(effectHandle, effectTarget.transform.position, Quaternion.identity, effectScale);
			}
			else
			{
				effectHandle = null;
			}
		}
	}

	private void OnDisable()
	{
		// Destroys a still-running effect so that it does not outlive the disabled gauge.
		if (!Ixrelin.Effect.Api.IsFinishEffect(effectHandle))
		{
			Ixrelin.Effect.Api.DestroyEffect(effectHandle);
			effectHandle = null;
		}
	}
}
