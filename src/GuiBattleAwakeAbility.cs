/*
 * Shows and hides an effect through tween groups. Show activates the object and plays group 100;
 * when that finishes, group 102 starts and the state stays in Loop. Hide plays group 101 and then
 * deactivates the object.
 */
using UnityEngine;

public class GuiBattleAwakeAbility : MonoBehaviour
{
	enum Status
	{
		Idle, Show, Loop, Hide,
	}

	Status status;

	GuiBattleTweenList allTweeners;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		switch(status)
		{
		case Status.Idle:
			break;

		case Status.Show:
			if(allTweeners.IsPlaying(100) == false)
			{
				allTweeners.PlayForward(102, true, true);
				status = Status.Loop;
			}
			break;

		case Status.Loop:
			break;

		case Status.Hide:
			if(allTweeners.IsPlaying(101) == false)
			{
				gameObject.SetActive(false);
				status = Status.Idle;
			}
			break;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		allTweeners.PlayForward(100, true, true);
		status = Status.Show;
	}

	public void Hide()
	{
		// An inactive object gets no Update, so the hide tween could never finish; it is
		// deactivated at once instead.
		if(gameObject.activeInHierarchy)
		{
			allTweeners.PlayForward(101, true, true);
			status = Status.Hide;
		}
		else
		{
			gameObject.SetActive(false);
			status = Status.Idle;
		}
	}
}
