using UnityEngine;
using Ixrelin.Battle;

/// <summary>
/// The element drive buttons and the job ability button around the recast ring. Buttons are filled
/// in order with the recast element types; the ones left over are hidden.
/// </summary>
public class GuiBattleRecastElementManager : MonoBehaviour
{
	public GuiBattleRecastElement[] elementDriveButtons = new GuiBattleRecastElement[0];
	public GameObject jobAbility;

	private int elementDriveCount;

	public GuiBattleRecastElement GetElementDriveButton(int index)
	{
		return elementDriveButtons[index];
	}

	public int GetElementDriveCount()
	{
		return elementDriveCount;
	}

	public void SetElementTypes(ElementAttributeType[] types)
	{
		elementDriveCount = 0;
		for (int i = 0; i < elementDriveButtons.Length; i++)
		{
			bool used = (types != null && i < types.Length);
			elementDriveButtons[i].ElementType = used ? types[i] : ElementAttributeType.None;
			elementDriveButtons[i].gameObject.SetActive(used);
			if (used)
			{
				elementDriveCount++;
			}
		}
	}

	/// <summary>
	/// Opens the buttons around the ring.
	/// </summary>
	public void UIActive()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes the buttons around the ring.
	/// </summary>
	public void UIPassive()
	{
		gameObject.SetActive(false);
	}
}
