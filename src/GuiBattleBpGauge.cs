/*
 * BP bar with a main slider and a damage slider. Init sets all values and draws at once. ChangeBp
 * sets only targets. Each frame Update clamps the targets and moves the shown values toward them.
 * The main slider draws lastBp minus lastDamagedBp, and the damage slider draws lastBp.
 */
using UnityEngine;

public class GuiBattleBpGauge : MonoBehaviour {

	private int currentBp;
	private float lastBp;

	private int currentDamagedBp;
	private float lastDamagedBp;

	private int maxBp;

	public UISlider mainSlider;		/*!<メイン数値のスライダー */
	public UISlider damageSlider;	/*!<受けたダメージのスライダー */

	public float sliderSpeed = 0.5f;	/*!<1秒で最大値の何割変化するか */

	private UITweener[] tweeners;


	public int CurrentBp {
		get {
			return currentBp;
		}
	}

	public int MaxBp {
		get {
			return maxBp;
		}
	}

	public int CurrentDamagedBp {
		get {
			return currentDamagedBp;
		}
	}


	/*======================================================
	 *初期化
	 */
	public void Init( int current, int damaged, int max ){
		currentBp = current;
		lastBp = (float)current;
		currentDamagedBp = damaged;
		lastDamagedBp = (float)damaged;
		maxBp = max;
		Update ();
	}

	/*======================================================
	 *変更
	 */
	public void ChangeBp( int current, int damaged, int max ){
		bool barMaxChanged = false;

		//最大値は最初に更新
		if( maxBp != max ){
			maxBp = max;

			//最大値が変わったときは最後の値も現在値で補正する
			barMaxChanged = true;
		}
		if( currentBp != current ){
			// When the maximum changed, the animation start snaps to the new value instead of
			// moving from a value on the old scale.
			lastBp = barMaxChanged ? current : currentBp;
			currentBp = current;
		}
		if( currentDamagedBp != damaged ){
			lastDamagedBp = barMaxChanged ? damaged : currentDamagedBp;
			currentDamagedBp = damaged;
		}
	}

	void OnEnable()
	{
		if(damageSlider != null && tweeners == null)
		{
			// Cached on first enable, including inactive children.
			tweeners = damageSlider.GetComponentsInChildren<UITweener>(true);
		}
	}

	/*======================================================
	 *アニメーション用
	 */
	void Update ()
	{
		// Keeps max at 0 or more, current within [0, max] and damaged within [0, current].
		maxBp = System.Math.Max( 0, maxBp );

		currentBp = Mathf.Clamp(currentBp, 0, maxBp);

		currentDamagedBp = Mathf.Clamp(currentDamagedBp, 0, currentBp);



		/*======================================================
		 *値の変化に時間がかかる場合は、徐々に変化させる
		 */
		var delta = Ixrelin.App.Api.GetDeltaTime() * maxBp * sliderSpeed ;
		/*======================================================
		 *現在値
		 */
		if(lastBp > currentBp){
			// The step is delta time times maxBp times sliderSpeed. With max 1000, speed 0.5 and a
			// 0.1 s frame, it is 50 per frame, so a full bar takes 2 s. Max and Min stop the value
			// at its target.
			lastBp = Mathf.Max( lastBp - delta, (float)currentBp);
		}
		else if(lastBp < currentBp){
			lastBp = Mathf.Min( lastBp + delta, (float)currentBp);
		}

		/*======================================================
		 *tween start
		 */
		if(tweeners != null && lastDamagedBp != currentDamagedBp) {
			// While the damage value is still moving, any stopped tweener on the damage slider is
			// restarted.
			for(int i = 0; i < tweeners.Length; ++i) {
				if(!tweeners[i].enabled) {
					tweeners[i].PlayForward();
				}
			}
		}

		/*======================================================
		 *ダメージ
		 */
		if(lastDamagedBp > currentDamagedBp){
			lastDamagedBp = Mathf.Max( lastDamagedBp - delta, (float)currentDamagedBp);
		}
		else if(lastDamagedBp < currentDamagedBp){
			lastDamagedBp = Mathf.Min( lastDamagedBp + delta, (float)currentDamagedBp);
		}






		/*======================================================
		 *表示変更
		 */
		var bp_view = lastBp - lastDamagedBp;

		if( mainSlider != null ){;
			// With lastBp 600, lastDamagedBp 200 and max 1000, the main slider shows 0.4 and the
			// damage slider 0.6. A zero value hides the foreground.
			mainSlider.value = ( bp_view >= 0 && maxBp > 0 ) ? bp_view / maxBp : 0;
			mainSlider.foregroundWidget.enabled = mainSlider.value > 0;
		}
		if( damageSlider != null ){
			damageSlider.value = ( lastBp >= 0 && maxBp > 0 ) ? lastBp / maxBp : 0;
			damageSlider.foregroundWidget.enabled = damageSlider.value > 0;
		}
	}
}
