/*
 * Mirrors a set of UI objects between right-hand and left-hand layouts. On the first Update it
 * records each assigned object's local position, rotation and scale. On every frame after that it
 * rebuilds the target from those recorded values. When the GUI manager reports the main menu on
 * the left, positions and scales get their X negated and rotations gain a 180° turn about Y. A
 * transform is rewritten only when it has drifted from the target.
 */
using UnityEngine;

public class GuiLeftRight : MonoBehaviour
{
	public GameObject[] positions;
	public GameObject[] rotations;
	public GameObject[] scales;

	/// <summary>
	/// Set on the first Update so the snapshot below is taken only once, from whatever transforms
	/// the objects have on that first frame.
	/// </summary>
	bool _init;
	Vector3[]			_initSavePositions = null;
	Quaternion[]		_initSaveRotations = null;
	Vector3[]			_initSaveScales = null;

	void Update()
	{
		// Snapshot entries for null slots stay at default values, and the loops below skip those
		// slots, so the saved arrays keep the same indices as the public arrays.
		if (!_init)
		{
			_init = true;

			// 最初に値だけ保存
			if (positions != null && positions.Length > 0)
			{
				_initSavePositions = new Vector3[positions.Length];
				for (var i = 0; i < positions.Length; ++i)
				{
					if (positions[i] != null)
					{
						_initSavePositions[i] = positions[i].transform.localPosition;
					}
				}
			}
			if (rotations != null && rotations.Length > 0)
			{
				_initSaveRotations = new Quaternion[rotations.Length];
				for (var i = 0; i < rotations.Length; ++i)
				{
					if (rotations[i] != null)
					{
						_initSaveRotations[i] = rotations[i].transform.localRotation;
					}
				}
			}
			if (scales != null && scales.Length > 0)
			{
				_initSaveScales = new Vector3[scales.Length];
				for (var i = 0; i < scales.Length; ++i)
				{
					if (scales[i] != null)
					{
						_initSaveScales[i] = scales[i].transform.localScale;
					}
				}
			}
		}

		// Multiplying component-wise by (-1, 1, 1) flips only X, so a saved position (100, 20, 0)
		// becomes (-100, 20, 0) when the menu is on the left.
		Vector3 scale = new Vector3(Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft ? -1.0f : 1.0f, 1.0f, 1.0f);
		// Half a turn about the up axis, applied on the right of the saved rotation, so the object
		// turns about its own Y.
		Quaternion mainMenuRotate = Quaternion.AngleAxis(180.0f, Vector3.up);

		for (var i = 0; i < positions.Length; ++i)
		{
			if (positions[i] != null)
			{
				Vector3 baseValue = _initSavePositions[i];
				if (Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft)
				{
					baseValue.Scale(scale);
				}

				// A squared distance above 0.01 means the object is more than 0.1 units away from
				// its target; smaller drift is left alone and not rewritten each frame.
				if ((positions[i].transform.localPosition - baseValue).sqrMagnitude > 0.01f)
				{
					positions[i].transform.localPosition = baseValue;
				}
			}
		}

		for (var i = 0; i < rotations.Length; ++i)
		{
			if (rotations[i] != null)
			{
				Quaternion baseValue = _initSaveRotations[i];
				if (Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft)
				{
					baseValue = baseValue * mainMenuRotate;
				}

				// Only the W components of the two quaternions are compared, so the rotation is
				// rewritten when the gap between them exceeds 0.01.
				float diff = Mathf.Abs(rotations[i].transform.localRotation.w - baseValue.w);
				if (diff > 0.01f)
				{
					rotations[i].transform.localRotation = baseValue;
				}
			}
		}

		for (var i = 0; i < scales.Length; ++i)
		{
			if (scales[i] != null)
			{
				Vector3 baseValue = _initSaveScales[i];
				if (Ixrelin.Gui.GuiManager.Instance.IsMainMenuLeft)
				{
					// For scales the X flip mirrors the object itself, for example a saved scale
					// of (1, 1, 1) becomes (-1, 1, 1).
					baseValue.Scale(scale);
				}
				if ((scales[i].transform.localScale - baseValue).sqrMagnitude > 0.01f)
				{
					scales[i].transform.localScale = baseValue;
				}
			}
		}
	}
}
