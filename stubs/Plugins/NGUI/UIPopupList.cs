// Stand-in for the NGUI UI library (the project's modified copy): UIPopupList, a drop-down
// choice among items. No list is shown: the selection changes through value, which runs
// onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public enum Position
	{
		Auto,
		Above,
		Below,
	}

	public List<string> items = new List<string>();
	public Position position = Position.Auto;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;
	int mSelectIndex = -1;

	/// <summary>Project addition: index of the selected item in items (-1 when none).</summary>
	public int GuiSelectIndex
	{
		get { return mSelectIndex; }
	}

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectIndex = items.IndexOf(value);
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (mSelectedItem != null) EventDelegate.Execute(onChange);
		}
	}
}
