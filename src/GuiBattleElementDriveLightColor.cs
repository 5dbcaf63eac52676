/*
 * Tweens a widget's colour so it fades between two colours through full transparency: up to factor
 * 0.5 it shows low with alpha falling from alpha to 0, and above 0.5 it shows high with alpha
 * rising from 0 to alpha. With alpha 1, factor 0.25 gives low at 0.5 alpha and 0.75 gives high at
 * 0.5 alpha.
 */
using UnityEngine;

public class GuiBattleElementDriveLightColor : UITweener {
	public Color high = Color.white;
	public Color low = Color.white;
	public float alpha = 1.0f;

	private float lastFactor = 0;
	private bool changeColorSmooth = false;
	private Color nextHigh;
	private Color nextLow;

	public Color value {
		get {
			return (GetComponent<UIWidget>() != null) ? GetComponent<UIWidget>().color : Color.black;
		}
		set {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
				w.color = value;
		}
	}

	//すぐに色を変えるのではなく、半円が交差している時にスムーズに色変更する
	public void ChangeColorSmooth(Color nextHigh, Color nextLow){
		changeColorSmooth = true;
		this.nextHigh = nextHigh;
		this.nextLow = nextLow;
	}

	override protected void OnUpdate (float factor, bool isFinished) {
		// A queued change waits until factor crosses 0.5 in either direction, where the colour is
		// fully transparent, so the swap shows no jump.
		if(changeColorSmooth == true && ((lastFactor < 0.5f && factor >= 0.5f) || (lastFactor > 0.5f && factor <= 0.5f))){
			high = nextHigh;
			low = nextLow;
			changeColorSmooth = false;
		}

		Color c;
		if ( factor > 0.5f ) {
			c = high;
			c.a = Mathf.Lerp( 0f, alpha, (factor - 0.5f) * 2f );
		}
		else {
			c = low;
			c.a = Mathf.Lerp( alpha, 0f, factor * 2f );
		}
		value = c;

		lastFactor = factor;
	}
}
