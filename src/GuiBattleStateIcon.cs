using UnityEngine;

/// <summary>
/// One status effect icon of a GuiBattleStateIconManager. Like GuiBattleManaElement, Status moves
/// from UIActive, UIPassive, UIMove or UILabelChange back to Loop (or None once hidden) when its
/// tween ends, as checked in Update. Pressing the icon shows its tooltip while EnablePopup is set.
/// </summary>
public class GuiBattleStateIcon : MonoBehaviour
{
	/// <summary>
	/// 表示状態
	/// </summary>
	public enum Status
	{
		None,			// 非表示
		Loop,			// ループ
		UIMove,			// 移動
		UIActive,		// 表示する
		UIPassive,		// 非表示にする
		UILabelChange,	// ターン数変更
	};

	private const int TweenTagActive = (int)Ixrelin.Gui.Constants.Action.UIActive;
	private const int TweenTagPassive = (int)Ixrelin.Gui.Constants.Action.UIPassive;
	private const int TweenTagLabelChange = (int)Ixrelin.Gui.Constants.Action.UILabelChange;

	public UISprite iconSprite;				// ステータスアイコン
	public UILabel turnLabel;				// 残りターン数
	public UISprite frameSprite;			// 枠
	public Color buffColor = Color.white;
	public Color debuffColor = Color.white;
	public string headerText;				// ツールチップの見出し

	public float moveDuration = 0.5f;			// 移動時間
	public AnimationCurve moveAnimationCurve =
		new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));

	private int turnCount;
	private bool isBuff = true;
	private string stateName = string.Empty;

	private TweenPosition shiftPositionTweener;      // 移動演出
	private GuiBattleTweenList allTweeners;
	private Status status;

	public Status CurrentStatus
	{
		get { return status; }
	}

	/// <summary>
	/// The state icon manager that owns this icon; its rotation of overflow states pauses while the
	/// tooltip is shown.
	/// </summary>
	public GameObject OwnerObject { get; set; }

	public bool EnablePopup { get; set; }

	public string SpriteName
	{
		get { return iconSprite != null ? iconSprite.spriteName : null; }
		set { if (iconSprite != null) { iconSprite.spriteName = value; } }
	}

	/// <summary>
	/// A count of zero or less hides the turn label.
	/// </summary>
	public int TurnCount
	{
		get { return turnCount; }
		set
		{
			turnCount = value;
			if (turnLabel != null)
			{
				turnLabel.enabled = (turnCount > 0);
				turnLabel.text = turnCount.ToString();
			}
		}
	}

	public bool IsBuff
	{
		get { return isBuff; }
		set
		{
			isBuff = value;
			if (frameSprite != null)
			{
				frameSprite.color = isBuff ? buffColor : debuffColor;
			}
		}
	}

	public string Name
	{
		get { return stateName; }
		set { stateName = value; }
	}

	private void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject);
		// The shift tween is added at runtime and starts disabled so it only runs when UIMove calls
		// it.
		shiftPositionTweener = gameObject.AddComponent<TweenPosition>();
		shiftPositionTweener.enabled = false;
		shiftPositionTweener.tweenGroup = GuiBattleTweenList.TAG_ELEMENT_MOVE;
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public void UIActive()
	{
		gameObject.SetActive(true);
		enabled = true;
		allTweeners.PlayForward(TweenTagActive, true);
		status = Status.UIActive;
	}

	/// <summary>
	/// 非表示開始
	/// </summary>
	public void UIPassive()
	{
		if (gameObject.activeInHierarchy == true)
		{
			allTweeners.PlayForward(TweenTagPassive, true);
			status = Status.UIPassive;
		}
		else
		{
			UIPassiveImmediate();
		}
	}

	/// <summary>
	/// 移動開始: slides in from offset (local units) to the slot position.
	/// </summary>
	public void UIMove(Vector2 offset)
	{
		gameObject.SetActive(true);

		shiftPositionTweener.from = new Vector3(offset.x, offset.y, 0.0f);
		shiftPositionTweener.to = Vector3.zero;
		shiftPositionTweener.duration = moveDuration;
		shiftPositionTweener.animationCurve = moveAnimationCurve;

		shiftPositionTweener.ResetToBeginning();
		shiftPositionTweener.PlayForward();

		status = Status.UIMove;
	}

	/// <summary>
	/// ターン数変更演出
	/// </summary>
	public void UILabelChange()
	{
		allTweeners.PlayForward(TweenTagLabelChange, true);
		status = Status.UILabelChange;
	}

	public void UIActiveImmediate()
	{
		gameObject.SetActive(true);
		enabled = true;

		allTweeners.Sample(TweenTagActive, 1.0f);

		status = Status.Loop;
	}

	public void UIPassiveImmediate()
	{
		DestroyEffect();
		gameObject.SetActive(false);
		enabled = false;

		status = Status.None;
	}

	/// <summary>
	/// Stops the icon's running tweens where they are.
	/// </summary>
	public void DestroyEffect()
	{
		if (allTweeners != null)
		{
			allTweeners.StopAll();
		}
		if (shiftPositionTweener != null)
		{
			shiftPositionTweener.enabled = false;
		}
	}

	private void Update()
	{
		switch (status)
		{
			case Status.UIActive:
				if (allTweeners.IsPlaying(TweenTagActive) == false)
				{
					UIActiveImmediate();
				}
				break;
			case Status.UIPassive:
				if (allTweeners.IsPlaying(TweenTagPassive) == false)
				{
					UIPassiveImmediate();
				}
				break;
			case Status.UIMove:
				if (shiftPositionTweener.enabled == false)
				{
					UIActiveImmediate();
				}
				break;
			case Status.UILabelChange:
				if (allTweeners.IsPlaying(TweenTagLabelChange) == false)
				{
					status = Status.Loop;
				}
				break;
		}
	}

	/*======================================================
	 *触る
	 */
	void OnPress(bool pressed)
	{
		if (!EnablePopup || GuiBattleMenu.Instance == null)
		{
			return;
		}
		GuiBattleStateIconManager manager = (OwnerObject != null) ? OwnerObject.GetComponent<GuiBattleStateIconManager>() : null;
		if (pressed)
		{
			GuiBattleMenu.Instance.ShowToolTip(gameObject, transform.position, headerText, SpriteName, stateName, string.Empty, string.Empty, true);
		}
		else
		{
			GuiBattleMenu.Instance.HideToolTip();
		}
		if (manager != null)
		{
			manager.ShowToolTip = pressed;
		}
	}
}
