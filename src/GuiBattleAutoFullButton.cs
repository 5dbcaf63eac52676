/*
 * Panel of full-auto options: strategy toggles plus job change and job ability toggles. Show
 * enables colliders and plays tween group 100. Update then moves to ShowLoop once none of those
 * tweens is still enabled. In ShowLoop it resyncs the toggles each frame from the stored settings.
 * Hide disables colliders and plays group 101, then Update moves to HideLoop; if the panel was not
 * shown, Hide only zeroes the alpha. Toggle changes are written back through the battle and Db
 * APIs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiBattleAutoFullButton : MonoBehaviour
{
	// tween group
	static readonly int TWEEN_GROUP_SHOW = 100;
	/// <summary>
	/// Tween groups are read from the tweenGroup of UITweener components on this object.
	/// </summary>
	static readonly int TWEEN_GROUP_HIDE = 101;

	[System.Serializable]
	public struct StrategyButton
	{
		public Ixrelin.Battle.BattleManager.AutoAttackStrategyType type;
		public UIToggle toggleButton;
		public UILabel activateLabel;
		public UILabel deactivateLabel;
		public string labelText;
	}

	public enum Status
	{
		None,
		Show,
		ShowLoop,
		Hide,
		HideLoop,
	}

	public UIToggle jobChangeButton;
	public UIToggle jobAbilityButton;

	public List<StrategyButton> strategyButtons = new List<StrategyButton>();

	Status currentStatus;

	// tweener list
	List<UITweener> allTweenList = new List<UITweener>();

	public Status CurrentStatus
	{
		get{ return currentStatus; }
	}

	void Awake()
	{
		// Tweens are collected once, from this object only and not from its children.
		GetComponents<UITweener>(allTweenList);

		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			// Each strategy entry must have its toggleButton assigned, because it is used here
			// without a null check.
			EventDelegate.Add(strategyButtons[i].toggleButton.onChange, OnToggleStrategy);
		}

		if (jobChangeButton != null)
		{
			EventDelegate.Add(jobChangeButton.onChange, OnToggleJobChange);
		}

		if (jobAbilityButton != null)
		{
			EventDelegate.Add(jobAbilityButton.onChange, OnToggleJobAbility);
		}
	}

	void Start()
	{
		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			var text = Ixrelin.Gui.Util.GetGuiText(strategyButtons[i].labelText);
			Ixrelin.Gui.Util.SetText(strategyButtons[i].activateLabel, text, true);
			Ixrelin.Gui.Util.SetText(strategyButtons[i].deactivateLabel, text, true);

			if (strategyButtons[i].toggleButton != null)
			{
				// startsActive sets only the toggle's initial state, so only the entry matching
				// the current strategy starts on.
				strategyButtons[i].toggleButton.startsActive = (strategyButtons[i].type == Ixrelin.Battle.Api.GetAutoAttackStrategy());
			}
		}

		if (jobChangeButton != null)
		{
			jobChangeButton.startsActive = Ixrelin.Db.Api.IsAutoJobChange();
		}

		if (jobAbilityButton != null)
		{
			jobAbilityButton.startsActive = Ixrelin.Db.Api.IsAutoJobAbility();
		}
	}

	void OnDisable()
	{
		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			// Colliders off and alpha 0 keep the panel invisible and untappable after re-enable
			// until Show is called.
			strategyButtons[i].toggleButton.GetComponent<Collider>().enabled = false;
		}

		if (jobChangeButton != null)
		{
			jobChangeButton.GetComponent<Collider>().enabled = false;
		}

		if (jobAbilityButton != null)
		{
			jobAbilityButton.GetComponent<Collider>().enabled = false;
		}

		var w = GetComponent<UIWidget>();
		if (w != null)
		{
			w.alpha = 0;
		}
	}

	void Update()
	{
		switch(currentStatus)
		{
		case Status.Show:
			// A UITweener disables itself when it finishes, so the show phase ends when no
			// group-100 tweener is still enabled.
			bool isAllTweenFinished = true;
			for(int i = 0; i < allTweenList.Count; i++)
			{
				UITweener tweener = allTweenList[i];
				if(tweener.tweenGroup == TWEEN_GROUP_SHOW && tweener.enabled)
				{
					isAllTweenFinished = false;
					break;
				}
			}

			if(isAllTweenFinished)
			{
				currentStatus = Status.ShowLoop;
			}
			break;

		case Status.ShowLoop:
			for (int i = 0; i < strategyButtons.Count; i++)
			{
				// Only the toggle of the current strategy is switched on; other toggles are not
				// switched off here.
				if(strategyButtons[i].toggleButton.value == false)
				{
					if(strategyButtons[i].type == Ixrelin.Battle.Api.GetAutoAttackStrategy())
					{
						strategyButtons[i].toggleButton.value = true;
					}
				}
			}

			if (jobChangeButton != null)
			{
				// Forcing stored values every frame makes outside changes appear. The resulting
				// onChange writes the same value back.
				jobChangeButton.value = Ixrelin.Db.Api.IsAutoJobChange();
			}

			if (jobAbilityButton != null)
			{
				jobAbilityButton.value = Ixrelin.Db.Api.IsAutoJobAbility();
			}
			break;

		case Status.Hide:
			bool isAllTweenFinished2 = true;
			for(int i = 0; i < allTweenList.Count; i++)
			{
				UITweener tweener = allTweenList[i];
				if(tweener.tweenGroup == 101 && tweener.enabled)
				{
					isAllTweenFinished2 = false;
					break;
				}
			}

			if(isAllTweenFinished2)
			{
				currentStatus = Status.HideLoop;
			}

			break;

		case Status.HideLoop:
			break;
		}
	}

	/*======================================================
	 *フルオート・戦略ボタンを表示する
	 */
	public void Show()
	{
		// Child全体を有効にする
		gameObject.SetActive(true);

		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			strategyButtons[i].toggleButton.GetComponent<Collider>().enabled = true;
		}

		if (jobChangeButton != null)
		{
			// When job change is not enabled, its toggle is hidden and untappable. The job ability
			// toggle is always made tappable.
			jobChangeButton.gameObject.SetActive(Ixrelin.Db.Api.IsEnableJobChange());
			jobChangeButton.GetComponent<Collider>().enabled = Ixrelin.Db.Api.IsEnableJobChange();
		}

		if (jobAbilityButton != null)
		{
			jobAbilityButton.GetComponent<Collider>().enabled = true;
		}

		// Show用Tween有効にする
		for (int i = 0; i < allTweenList.Count; i++)
		{
			if(allTweenList[i].tweenGroup == TWEEN_GROUP_SHOW)
			{
				var tween = allTweenList[i];
				// Resetting first restarts the tween from its start, even if it already played.
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
		currentStatus = Status.Show;
	}

	/*======================================================
	 *非表示
	 */
	public void Hide()
	{
		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			strategyButtons[i].toggleButton.GetComponent<Collider>().enabled = false;
		}

		if (jobChangeButton != null)
		{
			jobChangeButton.GetComponent<Collider>().enabled = false;
		}

		if (jobAbilityButton != null)
		{
			jobAbilityButton.GetComponent<Collider>().enabled = false;
		}

		// フルオート・戦略ボタンが表示されてなかった場合tweenアニメーションしない
		if(currentStatus != Status.Show && currentStatus != Status.ShowLoop )
		{
			var w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.alpha = 0;
			}
			return;
		}

		// Hide用Tween有効にする
		for (int i = 0; i < allTweenList.Count; i++)
		{
			if(allTweenList[i].tweenGroup == TWEEN_GROUP_HIDE)
			{
				var tween = allTweenList[i];
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
		currentStatus = Status.Hide;
		return;
	}

	/*======================================================
	 *戦略変更
	 */
	public void OnToggleStrategy()
	{
		// The first toggle found on decides the strategy. The change and its sound happen only if
		// it differs from the current one, so the ShowLoop resync stays silent.
		for (int i = 0; i < strategyButtons.Count; ++i)
		{
			if(strategyButtons[i].toggleButton != null)
			{
				// ボタン操作で変更した場合は戦略を変更する
				if(strategyButtons[i].toggleButton.value == true)
				{
					if(strategyButtons[i].type != Ixrelin.Battle.Api.GetAutoAttackStrategy())
					{
						Ixrelin.Battle.Api.SetAutoAttackStrategy(strategyButtons[i].type);
						Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false);
					}
					break;
				}
			}
		}
	}

	public void OnToggleJobChange()
	{
		// Registered only when jobChangeButton is assigned, so the reference is set whenever this
		// runs.
		Ixrelin.Db.Api.SetAutoJobChange(jobChangeButton.value);
	}

	public void OnToggleJobAbility()
	{
		Ixrelin.Db.Api.SetAutoJobAbility(jobAbilityButton.value);
	}
}
