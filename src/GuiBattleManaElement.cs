/*
 * Animates one mana element icon through a small state machine that Update polls. UIActive plays a
 * light effect and the display tween, then becomes Loop when the tween ends. UIPassive plays a
 * fade effect and the hidden tween, then clears the element and hides the object as None. Shift
 * tweens the icon from a given offset to zero and becomes Loop when it arrives. Focus separately
 * toggles the selection sprite and a focus tween.
 */
using UnityEngine;
public class GuiBattleManaElement : MonoBehaviour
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
	};

	private const int TweenTagFocus = 113;

	public UISprite elementSprite;			// 元素アイコン
	public UISprite activeSprite;			// 選択している元素の見た目

	public float moveDuration = 0.5f;			// 移動時間
	public AnimationCurve moveAnimationCurve =
		new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 0.0f));

	private Ixrelin.Battle.ElementAttributeType elementType = Ixrelin.Battle.ElementAttributeType.None;

	private bool focus = false;

	private TweenPosition shiftPositionTweener;      // 移動演出

	private Status status;

	private GuiBattleTweenList allTweeners;       // アニメーション情報
	public Status CurrentStatus
	{
		get
		{
			return status;
		}
	}
	private void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject);
		// The move tween is created here and disabled, so it runs only when Shift starts it. Its
		// tween group assigns it to TAG_ELEMENT_MOVE.
		shiftPositionTweener = gameObject.AddComponent<TweenPosition>();
		shiftPositionTweener.enabled = false;
		shiftPositionTweener.tweenGroup = GuiBattleTweenList.TAG_ELEMENT_MOVE;
	}
	public Ixrelin.Battle.ElementAttributeType ElementType
	{
		get
		{
			return elementType;
		}
		set
		{
			elementType = value;

			if (elementSprite != null)
			{
				elementSprite.spriteName = GuiBattleMenu.GetElementIconName(elementType);
			}
		}
	}

	public bool Focus
	{
		get
		{
			return focus;
		}
		set
		{
			if (focus != value)
			{
				focus = value;

				if (activeSprite != null)
				{
					activeSprite.gameObject.SetActive(focus);
				}

				// 演出停止と演出座標を初期にする
				if (focus == true)
				{
					allTweeners.PlayForward(TweenTagFocus);
				}
				else
				{
					allTweeners.Stop(TweenTagFocus);
					// Stopping the focus tween can leave the icon partway through its scale
					// change, so the scale is reset to one.
					gameObject.transform.localScale = Vector3.one;
				}
			}
		}
	}
	/// <summary>
	/// 表示開始
	/// </summary>
	public void UIActive()
	{
		gameObject.SetActive(true);

		if (elementType != Ixrelin.Battle.ElementAttributeType.None)
		{
			if (activeSprite != null)
			{
				activeSprite.gameObject.SetActive(focus);
			}
			// The effect is chosen as an offset from m_element_light_01, so the effect enum must
			// list one light effect per element in ElementAttributeType order. For example, an
			// element with value 2 uses m_element_light_01 + 2. The same rule holds for
			// m_element_fade_01 below.
			Ixrelin.Effect.Api.CreateMenuEffect((Ixrelin.Effect.Constants.MenuEffectResident)(Ixrelin.Effect.Constants.MenuEffectResident.m_element_light_01 + (int)elementType), gameObject);
			allTweeners.PlayForward(GuiBattleTweenList.TAG_ELEMENT_DISPLAY, true);
			status = Status.UIActive;
		}
		else
		{
			UIActiveImmediate();
		}
	}
	/// <summary>
	/// 非表示開始
	/// </summary>
	public void UIPassive()
	{
		// An inactive object gets no Update calls, so polling could never finish the hide. An
		// inactive object or an empty element is therefore hidden at once.
		if (gameObject.activeInHierarchy == true && elementType != Ixrelin.Battle.ElementAttributeType.None)
		{
			Ixrelin.Effect.Api.CreateMenuEffect((Ixrelin.Effect.Constants.MenuEffectResident)(Ixrelin.Effect.Constants.MenuEffectResident.m_element_fade_01 + (int)elementType), gameObject);
			allTweeners.PlayForward(GuiBattleTweenList.TAG_ELEMENT_HIDDEN, true);
			status = Status.UIPassive;
		}
		else
		{
			UIPassiveImmediate();
		}
	}
	/// <summary>
	/// 移動開始
	/// </summary>
	/// <param name="from">移動開始位置</param>
	public void Shift(Vector3 from)
	{
		if (elementType != Ixrelin.Battle.ElementAttributeType.None)
		{
			gameObject.SetActive(true);

			shiftPositionTweener.from = from;
			shiftPositionTweener.to = Vector3.zero;
			shiftPositionTweener.duration = moveDuration;
			shiftPositionTweener.animationCurve = moveAnimationCurve;

			// Calling ResetToBeginning before PlayForward makes a repeated Shift start again from
			// `from` instead of continuing the previous move.
			shiftPositionTweener.ResetToBeginning();
			shiftPositionTweener.PlayForward();

			status = Status.UIMove;
		}
		else
		{
			// An empty slot has nothing to move, so it goes straight to Loop without being
			// activated.
			status = Status.Loop;
		}
	}

	public void UIActiveImmediate()
	{
		gameObject.SetActive(true);

		// Sampling the display tween at its end puts the icon in its fully shown pose without
		// animating.
		allTweeners.Sample(GuiBattleTweenList.TAG_ELEMENT_DISPLAY, 1.0f);

		status = Status.Loop;
	}

	public void UIPassiveImmediate()
	{
		gameObject.SetActive(false);
		transform.localScale = Vector3.one;

		ElementType = Ixrelin.Battle.ElementAttributeType.None;

		status = Status.None;
	}

	private void Update()
	{
		switch (status)
		{
			case Status.UIActive:
				if (allTweeners.IsPlaying(GuiBattleTweenList.TAG_ELEMENT_DISPLAY) == false)
				{
					UIActiveImmediate();
				}
				break;
			case Status.UIPassive:
				if (allTweeners.IsPlaying(GuiBattleTweenList.TAG_ELEMENT_HIDDEN) == false)
				{
					ElementType = Ixrelin.Battle.ElementAttributeType.None;
					UIPassiveImmediate();
				}
				break;
			case Status.UIMove:
				// The TweenPosition disables itself when it finishes, and that marks the move as
				// done.
				if (shiftPositionTweener.enabled == false)
				{
					UIActiveImmediate();
				}
				break;
		}
	}
}
