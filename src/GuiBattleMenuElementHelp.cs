/*
 * Sets the title label and every element help label from GUI text looked up by key, once, in
 * Start. The title is skipped when no label is assigned, and the help array holds seven entries by
 * default.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiBattleMenuElementHelp : MonoBehaviour
{
	[System.Serializable]
	public struct ElementHelp
	{
		public UILabel label;
		public string text;
	}

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	public string titleText;
	[SerializeField]
	private ElementHelp[] elementHelp = new ElementHelp[7];

	void Start()
	{
		if (this.titleLabel != null)
		{
			Util.SetText(this.titleLabel, Util.GetGuiText(this.titleText));
		}
		for (int i = 0; i < elementHelp.Length; ++i)
		{
			Util.SetText(this.elementHelp[i].label, Util.GetGuiText(this.elementHelp[i].text));
		}
	}
}
