using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// Body of the battle tooltip: skill icon, skill name and the main and sub texts. Texts are kept
/// as given and shown through their GUI text, like GuiBattleWindowControl.HeaderText.
/// </summary>
public class GuiBattleSkillInfomation : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel skillNameLabel;
	public UILabel mainTextLabel;
	public UILabel subTextLabel;

	private string skillName = string.Empty;
	private string mainText = string.Empty;
	private string subText = string.Empty;

	public UIAtlas IconAtlas
	{
		get { return iconSprite != null ? iconSprite.atlas : null; }
		set { if (iconSprite != null) { iconSprite.atlas = value; } }
	}

	public string IconSpriteName
	{
		get { return iconSprite != null ? iconSprite.spriteName : string.Empty; }
		set { if (iconSprite != null) { iconSprite.spriteName = value; } }
	}

	public string SkillName
	{
		get { return skillName; }
		set
		{
			skillName = value;
			SetLabel(skillNameLabel, skillName);
		}
	}

	public string MainText
	{
		get { return mainText; }
		set
		{
			mainText = value;
			SetLabel(mainTextLabel, mainText);
		}
	}

	public string SubText
	{
		get { return subText; }
		set
		{
			subText = value;
			SetLabel(subTextLabel, subText);
		}
	}

	/// <summary>
	/// An empty text hides its label.
	/// </summary>
	private void SetLabel(UILabel label, string text)
	{
		if (label == null)
		{
			return;
		}
		label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		if (!string.IsNullOrEmpty(text))
		{
			Util.SetText(label, Util.GetGuiText(text), true);
		}
	}
}
