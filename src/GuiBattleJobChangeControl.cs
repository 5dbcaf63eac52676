/*
 * Handles press and release on the job change control. A press opens jobChangeButton when
 * BattleManager allows a change. Releasing while the touch is over that button uses the job
 * change; any other release only closes the button. SetJobChangeChargeTurn shows the remaining
 * charge turns and hides the backlights, or clears the count and lights them once the change is
 * ready. The press and ready effects share one effect handle, so a new touch effect starts only
 * after the previous one ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiBattleJobChangeControl : MonoBehaviour
{
	public UILabel chargeTurnLabel;
	public List<GameObject> backlightObjects;

	public GameObject jobChangeButton;

	public GuiBattleElementalGauge elementalGauge;

	public GameObject effectRootObject;

	private Ixrelin.Effect.Api.EffectHandle effectHandle;

	private void Awake()
	{
		if (effectRootObject == null)
		{
			// Falls back to a child named Circle as the anchor for the effect.
			effectRootObject = transform.Find("Circle").gameObject;
		}
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed == true)
		{
			// ジョブ変更可？
			if (EnableJobChange())
			{
				jobChangeButton.SetActive(true);

				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_ed_menu_in);

				// 正面にエフェクト
				if (Ixrelin.Effect.Api.IsFinishEffect(effectHandle))
				{
					effectHandle = Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_touch_001, effectRootObject, null, Vector3.one * 0.55f);
				}
			}
		}
		else
		{
			// 開いているボタン確認
			if (jobChangeButton.activeSelf == true)
			{
				// currentTouch.current is the object under the finger at release, so sliding off
				// the button before letting go cancels the change.
				if (UICamera.currentTouch.current == jobChangeButton)
				{
					Ixrelin.Battle.Api.UseJobChange();

					Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);

					GuiBattleJobChangeButton jobChageButtonData = jobChangeButton.GetComponent<GuiBattleJobChangeButton>();
					if (jobChageButtonData != null)
					{
						Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_touch_002, jobChageButtonData.labelObject, null, Vector3.one * 0.55f);
					}
				}
				else
				{
					Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_ed_menu_out);
				}

				// The button closes on every release that found it open, whether or not the change
				// was used.
				jobChangeButton.SetActive(false);
			}
		}
	}

	private void OnEnable()
	{
		if (jobChangeButton != null)
		{
			jobChangeButton.SetActive(false);
		}
	}

	private void OnDisable()
	{
		if (jobChangeButton != null)
		{
			jobChangeButton.SetActive(false);
		}

		HideBacklights();
	}

	// ジョブ変更アイコンの表示状態制御用 メニュー中に使える状態が変わるパターンであったため作成
	private void Update()
	{
		if (jobChangeButton.activeSelf == true)
		{
			if (EnableJobChange() != true)
			{
				jobChangeButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A turn count above 0 means the change is still charging, and 0 or less means it is ready.
	/// noEffect suppresses the tween, sound and effect while still updating the label and
	/// backlights.
	/// </summary>
	public void SetJobChangeChargeTurn(int turn, bool noEffect)
	{
		if (chargeTurnLabel != null)
		{
			// ジョブ変更不可
			if (turn > 0)
			{
				chargeTurnLabel.text = turn.ToString();
				chargeTurnLabel.enabled = true;

				// エフェクト
				if (!noEffect)
				{
					UITweener tweener = chargeTurnLabel.GetComponent<UITweener>();
					if (tweener != null)
					{
						// Resetting before replaying makes the pop start again from the beginning
						// for each new count.
						tweener.ResetToBeginning();
						tweener.tweenFactor = 0.0f;
						tweener.PlayForward();
					}
				}

				// バックライトを消す
				HideBacklights();
			}
			// ジョブ変更可
			else
			{
				chargeTurnLabel.text = string.Empty;
				chargeTurnLabel.enabled = false;

				// 状態が変わったら、SE＋エフェクト
				if (!noEffect)
				{
					// The sound and effect play together, and only if no earlier touch effect is
					// still running.
					if (Ixrelin.Effect.Api.IsFinishEffect(effectHandle))
					{
						Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_jobchange_recast);
						effectHandle = Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_touch_001, effectRootObject, null, Vector3.one * 0.55f);
					}
				}

				// バックライト点灯
				ShowBacklights();
			}
		}
	}

	public void SetElementalGauge(Ixrelin.Battle.ElementAttributeType[] elements)
	{
		if (elementalGauge != null)
		{
			elementalGauge.GaugeElements = elements;
		}
	}

	private void ShowBacklights()
	{
		if (backlightObjects != null)
		{
			for (int i = 0; i < backlightObjects.Count; i++)
			{
				backlightObjects[i].SetActive(true);

				// 演出制御
				UITweener uiTweener = backlightObjects[i].GetComponent<UITweener>();
				if (uiTweener != null)
				{
					uiTweener.ResetToBeginning();
					uiTweener.tweenFactor = 0.0f;
					uiTweener.PlayForward();
				}
			}
		}
	}

	private void HideBacklights()
	{
		if (backlightObjects != null)
		{
			for (int i = 0; i < backlightObjects.Count; i++)
			{
				backlightObjects[i].SetActive(false);

				// 演出制御
				UITweener uiTweener = backlightObjects[i].GetComponent<UITweener>();
				if (uiTweener != null)
				{
					// Disabling the tweener stops it partway through play, so ShowBacklights can
					// later restart it from the beginning.
					uiTweener.enabled = false;
				}
			}
		}
	}

	private bool EnableJobChange()
	{
		return Ixrelin.Battle.BattleManager.Instance.EnableJobChange();
	}
}
