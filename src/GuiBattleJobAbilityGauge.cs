/*
 * Shows a job ability fill gauge together with a separate object for the full state. Below full,
 * the gauge plays its TAG_JA_FULL tween and the full object is hidden by zero scale. At full, the
 * gauge tweens stop and the full object is shown with its own tween. InitGaugeAmount applies this
 * state silently, while the GaugeAmount setter also plays an effect and a sound when the fill
 * reaches exactly 1.
 */
using UnityEngine;

public class GuiBattleJobAbilityGauge : MonoBehaviour
{
	public GameObject gaugeObject;
	public GameObject maxGaugeObject;

	private GuiBattleTweenList gaugeAllTweeners;
	private GuiBattleTweenList maxGaugeAllTweeners;
	private void Awake()
	{
		gaugeAllTweeners = new GuiBattleTweenList(gaugeObject);
		maxGaugeAllTweeners = new GuiBattleTweenList(maxGaugeObject);
	}
	private void OnValidate()
	{
		// Rebuilds the tween lists whenever inspector values change, so edits made in the editor
		// take effect.
		Awake();
	}

	public void InitGaugeAmount(float value)
	{
		if (gaugeObject != null)
		{
			UISprite sprite = gaugeObject.GetComponent<UISprite>();

			sprite.fillAmount = value;

			if (sprite.fillAmount < 1.0f)
			{
				if (gaugeAllTweeners.IsPlaying(GuiBattleTweenList.TAG_JA_FULL) == false)
				{
					gaugeAllTweeners.PlayForward(GuiBattleTweenList.TAG_JA_FULL, true);
				}
				maxGaugeObject.transform.localScale = Vector3.zero;
				maxGaugeAllTweeners.StopAll();
			}
			else
			{
				gaugeAllTweeners.StopAll();
				maxGaugeObject.SetActive(true);
				maxGaugeObject.transform.localScale = Vector3.one;
				if (maxGaugeAllTweeners.IsPlaying(GuiBattleTweenList.TAG_JA_FULL) == false)
				{
					maxGaugeAllTweeners.PlayForward(GuiBattleTweenList.TAG_JA_FULL, true);
				}
			}
		}
	}

	public float GaugeAmount
	{
		get
		{
			if (gaugeObject != null)
			{
				return gaugeObject.GetComponent<UISprite>().fillAmount;
			}
			return 0.0f;
		}
		set
		{
			if (gaugeObject != null)
			{
				UISprite sprite = gaugeObject.GetComponent<UISprite>();
				// Setting the same value does nothing, so the full effect plays only once for each
				// change to 1.
				if (sprite.fillAmount != value)
				{
					InitGaugeAmount(value);
					if (sprite.fillAmount == 1.0f)
					{
						Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_ja_001, gaugeObject);
						Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_ja_full);
					}
				}
			}
		}
	}
}
