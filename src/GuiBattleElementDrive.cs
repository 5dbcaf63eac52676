using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Gui;

/// <summary>
/// Banner shown when the player drives an element or changes job: Show plays the show tween, then
/// the hide tween, and the object deactivates itself when that has finished.
/// </summary>
public class GuiBattleElementDrive : MonoBehaviour
{
	private enum Status
	{
		None,
		Show,
		Hide,
	}

	public UILabel titleLabel;
	public UILabel nameLabel;
	public UISprite elementSprite;
	public string elementDriveTitleText = string.Empty;

	private GuiBattleTweenList allTweeners;
	private Status status = Status.None;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		switch (status)
		{
		case Status.Show:
			if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY1))
			{
				allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY2, true, true);
				status = Status.Hide;
			}
			break;
		case Status.Hide:
			if (!allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY2))
			{
				status = Status.None;
				gameObject.SetActive(false);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// エレメントドライブ
	/// </summary>
	public void Show(ElementAttributeType elementType)
	{
		Show(elementDriveTitleText, string.Empty, elementType);
	}

	/// <summary>
	/// ジョブチェンジ: the title and job name are GUI text keys; an empty one hides its label.
	/// </summary>
	public void Show(string title, string jobName, ElementAttributeType elementType)
	{
		gameObject.SetActive(true);
		SetLabel(titleLabel, title);
		SetLabel(nameLabel, jobName);
		if (elementSprite != null)
		{
			elementSprite.enabled = (elementType != ElementAttributeType.None);
			if (elementType != ElementAttributeType.None)
			{
				elementSprite.spriteName = GuiBattleMenu.GetElementIconName(elementType);
			}
		}
		allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
		status = Status.Show;
	}

	private void SetLabel(UILabel label, string text)
	{
		if (label == null)
		{
			return;
		}
		label.enabled = !string.IsNullOrEmpty(text);
		if (label.enabled)
		{
			Util.SetText(label, Util.GetGuiText(text), true);
		}
	}
}
