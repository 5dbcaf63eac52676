/*
 * Acts as a drop target for one element: a drag passing over scales the button up, focuses that
 * element in GuiBattleMenu and plays the cursor sound, and a drag leaving reverses the scale and
 * clears the focus.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Db;

public class GuiBattleElementDriveButton : MonoBehaviour {
	public GuiBattleRecastElement targetElement;

	void OnDisable() {
		//コライダーをONにした時に、Drag中だとOnDragOverが発生するため、TweenScaleを止める
		TweenScale t = gameObject.GetComponent<TweenScale>();
		if (t) 
		{
			// Sampling at factor 0 puts the scale back to the tween's start, so a disabled button
			// returns at its starting scale.
			t.Sample(0.0f,true);
		}
	}

	public Ixrelin.Battle.ElementAttributeType ElementType {
		get {return targetElement.ElementType;}
	}

	void OnDragOver (GameObject draggedObject) {
		TweenScale tween = gameObject.GetComponent<TweenScale>();
		if (tween != null) {
			tween.PlayForward();
		}

		if (targetElement != null && GuiBattleMenu.Instance != null) {
			GuiBattleMenu.Instance.SetFocusElement( targetElement.ElementType );
		}
		// The cursor sound plays on every drag-over, even when targetElement or the menu is
		// missing.
		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_02, false);
	}

	void OnDragOut (GameObject draggedObject) {
		TweenScale tween = gameObject.GetComponent<TweenScale>();
		if (tween != null) {
			tween.PlayReverse();
		}

		if (GuiBattleMenu.Instance != null) {
			GuiBattleMenu.Instance.SetFocusElement( Ixrelin.Battle.ElementAttributeType.None );
		}
	}
}
