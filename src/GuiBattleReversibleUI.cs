using UnityEngine;

/// ※可逆使用箇所に用いたもの
/// <summary>
/// Counterpart of GuiBattleIrreversibleUI: when the main menu switches to the left side the object
/// follows the mirrored layout, its x position mirrored and, with reverseDirection, turned about Y.
/// </summary>
public class GuiBattleReversibleUI : MonoBehaviour
{
	public bool reverseDirection = true;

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

		if (isLeftSide == true)
		{
			transform.localPosition = new Vector3(-baseLocalPosition.x, baseLocalPosition.y, baseLocalPosition.z);
		}
		else
		{
			transform.localPosition = baseLocalPosition;
		}

		if (reverseDirection == true)
		{
			transform.localRotation = isLeftSide ? baseLocalRotation * Quaternion.Euler(0.0f, 180.0f, 0.0f) : baseLocalRotation;
		}
	}
}
