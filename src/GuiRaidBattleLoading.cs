/*
 * Loading indicator that restarts every child tween from its start on Show, and hides by disabling
 * the component and shrinking to zero scale.
 */
using Ixrelin;
using UnityEngine;

public class GuiRaidBattleLoading : MonoBehaviour
{
	UITweener[] tweeners;

	void Awake()
	{
		// Tweens are collected once here, so children added later are not restarted by Show.
		tweeners = this.gameObject.GetComponentsInChildren<UITweener>();
	}

	// ローディング表示を表示する
	public void Show()
	{
		this.enabled = true;
		this.gameObject.SetActive( true );
		this.transform.localScale = Vector3.one;
		for (int i = 0; i < tweeners.Length; ++i)
		{
			tweeners[i].ResetToBeginning();
			// The factor is also set to zero so each tween restarts from its first frame.
			tweeners[i].tweenFactor = 0.0f;
			tweeners[i].PlayForward();
		}
	}

	// ローディング表示を隠す
	public void Hide()
	{
		this.enabled = false;
		this.transform.localScale = Vector3.zero;
	}
}
