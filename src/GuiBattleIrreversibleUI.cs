/*
 * Mirrors a widget hierarchy horizontally while Ixrelin.Db.Api.GetMainMenuSwitch reports true, and
 * restores the base pose when it reports false. The switch is polled on enable and every frame,
 * but SwapLayout acts only when the side changes. Because isLeftSide starts false, the pose
 * captured in Awake counts as the unmirrored layout, and OnDestroy returns to it.
 */
using UnityEngine;

/// ※不可逆使用箇所に用いたもの
public class GuiBattleIrreversibleUI : MonoBehaviour
{
	public bool fixedPosition = true;
	public bool fixedDirection = true;

	private bool isLeftSide;
	private Vector3 baseLocalPosition;
	private Quaternion baseLocalRotation;

	private void Awake()
	{
		baseLocalPosition = transform.localPosition;
		baseLocalRotation = transform.localRotation;
	}
	private void OnEnable()
	{
		Update();
	}
	private void Update()
	{
		SwapLayout(Ixrelin.Db.Api.GetMainMenuSwitch());
	}
	private void OnDestroy()
	{
		SwapLayout(false);
	}

	private void SwapLayout(bool isLeftSide)
	{
		if (this.isLeftSide == isLeftSide)
		{
			return;
		}
		this.isLeftSide = isLeftSide;

		if (fixedPosition == true)
		{
			if (isLeftSide == true)
			{
				// The span comes from the bounds of every child widget, inactive ones included,
				// measured in this transform's space.
				float minX = float.MaxValue;
				float maxX = float.MinValue;

				UIWidget[] widgetList = GetComponentsInChildren<UIWidget>(true);
				for (int i = 0; i < widgetList.Length; i++)
				{
					Bounds localBounds = widgetList[i].CalculateBounds(transform);
					if (localBounds.min.x < minX)
					{
						minX = localBounds.min.x;
					}
					if (localBounds.max.x > maxX)
					{
						maxX = localBounds.max.x;
					}
				}

				float offsetX;
				// Shifts the mirrored content so it covers the same span. Examples: bounds 10..90
				// give 90, bounds -90..-10 give -90, and bounds -20..60 give 40.
				if (minX > 0.0f)
				{
					offsetX = maxX;
				}
				else if (maxX < 0.0f)
				{
					offsetX = minX;
				}
				else
				{
					offsetX = maxX + minX;
				}

				transform.localPosition = baseLocalPosition + new Vector3(offsetX, 0.0f, 0.0f);
			}
			else
			{
				transform.localPosition = baseLocalPosition;
			}
		}

		if (fixedDirection == true)
		{
			if (isLeftSide == true)
			{
				// A 180° turn about Y mirrors the children. The label pivots are then swapped left
				// for right so each label anchors to the opposite side, and centered pivots are
				// left unchanged.
				transform.localRotation = baseLocalRotation * Quaternion.Euler(0.0f, 180.0f, 0.0f);
			}
			else
			{
				transform.localRotation = baseLocalRotation;
			}
			UILabel label = gameObject.GetComponent<UILabel>();
			if (label != null)
			{
				switch (label.pivot)
				{
				case UIWidget.Pivot.Left:
					label.rawPivot = UIWidget.Pivot.Right;
					break;
				case UIWidget.Pivot.Right:
					label.rawPivot = UIWidget.Pivot.Left;
					break;
				case UIWidget.Pivot.BottomLeft:
					label.rawPivot = UIWidget.Pivot.BottomRight;
					break;
				case UIWidget.Pivot.BottomRight:
					label.rawPivot = UIWidget.Pivot.BottomLeft;
					break;
				case UIWidget.Pivot.TopLeft:
					label.rawPivot = UIWidget.Pivot.TopRight;
					break;
				case UIWidget.Pivot.TopRight:
					label.rawPivot = UIWidget.Pivot.TopLeft;
					break;
				}
			}
		}
	}
}
