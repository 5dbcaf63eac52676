/*
 * Drives one element-drive light through tween groups chosen by number. UIActive writes colours
 * into the looping colour tweens and plays the activation group; Update starts the loop group once
 * that group stops. UIPassive plays the passive group, and Update then deactivates the object and
 * returns to Sleep. ChangeElementColor queues a colour change on the loop tweens instead of
 * applying it at once.
 */
using UnityEngine;

public class GuiBattleElementDriveLight : MonoBehaviour {
	private enum Status {
		Sleep,
		UIActive,
		Loop,
		UIPassive
	}

	/// <summary>
	/// Group numbers matched against each tween's tweenGroup; tweens in other groups are left
	/// alone.
	/// </summary>
	private const int TweenGroupLoopColor = 102;
	private const int TweenGroupUIActive = 109;
	private const int TweenGroupUIPassive = 110;

	private GuiBattleTweenList allTweeners;

	private Status status = Status.Sleep;

	#region Unity
	void Awake() {
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update() {
		switch(status) {
			case Status.Sleep: {
				break;
			} //=== case Status.Sleep ===
			case Status.UIActive: {
				// 終了待ち
				if( !allTweeners.IsPlaying( TweenGroupUIActive ) ) {
					// Loop has no exit in Update; only a later UIActive or UIPassive call changes
					// it.
					Loop();
				}
				break;
			} //=== case Status.UIActive ===
			case Status.Loop: {
				break;
			} //=== case Status.Loop ===
			case Status.UIPassive: {
				// 終了待ち
				if( !allTweeners.IsPlaying( TweenGroupUIPassive ) ) {
					gameObject.SetActive( false );
					status = Status.Sleep;
				}
				break;
			} //=== case Status.UIPassive ===
			default: {
				break;
			}
		}
	}
	#endregion

	public void UIActive(Color mainColor, Color subColor) {
		gameObject.SetActive( true );
		
		// グループ番号で強制変更.
		for( int i=0; i<allTweeners.Length; i++ ) {
			// Colours are written directly, so they take effect on the tweens' next update without
			// waiting for a crossover.
			if(  allTweeners[i].tweenGroup == TweenGroupLoopColor
			  && allTweeners[i] is GuiBattleElementDriveLightColor ) {
				GuiBattleElementDriveLightColor t = (GuiBattleElementDriveLightColor)allTweeners[i];
				t.high = subColor;
				t.low = mainColor;
			}
		}
        //ベースアルファも合わせる
        UISprite sprite = gameObject.GetComponent<UISprite>();
        // Requires a UISprite on this object, whose colour and alpha then start from mainColor.
        sprite.color = mainColor;

		allTweeners.PlayForward( TweenGroupUIActive, true, true );
		status = Status.UIActive;
	}

	public void UIPassive() {
		gameObject.SetActive( true );
		allTweeners.PlayForward( TweenGroupUIPassive, true, true );
		status = Status.UIPassive;
	}

	public void Loop() {
		gameObject.SetActive( true );
		allTweeners.PlayForward( TweenGroupLoopColor, true, true );
		status = Status.Loop;
	}

	public void ChangeElementColor(Color mainColor, Color subColor) {
		// グループ番号で補間変更.
		for( int i=0; i<allTweeners.Length; i++ ) {
			if(  allTweeners[i].tweenGroup == TweenGroupLoopColor
			  && allTweeners[i] is GuiBattleElementDriveLightColor ) {
				GuiBattleElementDriveLightColor t = (GuiBattleElementDriveLightColor)allTweeners[i];
				// The arguments go as high = sub and low = main, matching UIActive.
				t.ChangeColorSmooth(subColor, mainColor);
			}
		}
	}
}
