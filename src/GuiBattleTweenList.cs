/*
 * Collects the UITweener components under a GameObject once, at construction, and drives them by
 * their tweenGroup number. Each play, stop, sample or query method scans that cached array, skips
 * destroyed entries and acts only on tweeners whose group matches. The play methods can also
 * disable every tweener that does not match. Tweeners added after construction are not seen.
 */
using UnityEngine;

public class GuiBattleTweenList {

	/// <summary>
	/// Tween groups shared by the battle screens: PLAY1 shows, PLAY2 hides and PLAY3 loops
	/// (Ixrelin.Gui.Constants.Action Show, Hide, ShowLoop); PLAY4 and PLAY5 turn a control active
	/// and passive.
	/// </summary>
	public enum CommonCommand {
		PLAY1 = (int)Ixrelin.Gui.Constants.Action.Show,
		PLAY2,
		PLAY3,
		PLAY4,
		PLAY5,
	}

	// 元素アイコンとジョブアビリティゲージのTweenGroup番号
	public const int TAG_ELEMENT_DISPLAY = (int)Ixrelin.Gui.Constants.Action.UIActive;
	public const int TAG_ELEMENT_HIDDEN = (int)Ixrelin.Gui.Constants.Action.UIPassive;
	public const int TAG_ELEMENT_MOVE = (int)Ixrelin.Gui.Constants.Action.UIMove;
	public const int TAG_JA_FULL = (int)Ixrelin.Gui.Constants.Action.ShowLoop;

	private UITweener[] allTweeners;
	
	// GameObject内に含まれるすべてのTweenを捕まえておく
	public GuiBattleTweenList(GameObject go,bool includeChildren = true,bool includeInactive = true) {
		// With includeChildren false, includeInactive is ignored and only the components on go
		// itself are taken.
		allTweeners = (includeChildren? 
		               go.GetComponentsInChildren<UITweener>(includeInactive) : 
		               go.GetComponents<UITweener>());

	}

	// 同じTweenGroup番号を持つものを再生する。そのほか停止可能であれば停止する
	public void PlayForward(int tweenGroup,bool stopOthers = true, bool resetToBegining = true){
		Play(tweenGroup,true,stopOthers,resetToBegining);
	}

	// 同じTweenGroup番号を持つものを再生する。そのほか停止可能であれば停止する
	public void PlayReverse(int tweenGroup,bool stopOthers = true, bool resetToBegining = true){
		Play(tweenGroup,false,stopOthers,resetToBegining);
	}

	// 同じTweenGroup番号を持つものを再生する。そのほか停止可能であれば停止する
	public void Play(int tweenGroup,bool forward,bool stopOthers, bool resetToBegining){
		
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					if( t.tweenGroup == tweenGroup ){
						// Without the reset, a tween that has already finished would resume from
						// its current position instead of its start.
						if( resetToBegining ) t.ResetToBeginning();
						t.Play(forward);
					}else if( stopOthers ){
						// Disabling the component stops it advancing but does not reset it, so the
						// control keeps its current pose.
						t.enabled = false;
					}
				}
			}
		}
	}
	


	// 同じTweenGroup番号を持つものを再生する。そのほか停止可能であれば停止する
	public void PlayForward(int tweenGroup, float delay, bool stopOthers = true ){
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					if( t.tweenGroup == tweenGroup ){
						// This overload always resets and plays forward, and the delay written
						// here stays on the tweener for later plays.
						t.delay = delay;
						t.ResetToBeginning();
						t.PlayForward();
					}else if( stopOthers ){
						t.enabled = false;
					}
				}
			}

		}
	}

	// 同じTweenGroup番号を持つものを停止する
	public void Stop(int tweenGroup){
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					if( t.tweenGroup == tweenGroup ){
						t.enabled = false;
					}
				}
			}
		}
	}

	// すべてを停止する
	public void StopAll(){
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					t.enabled = false;
				}
			}
		}
	}

	// 同じTweenGroup番号を持つものをサンプルリングする
	public void Sample(int tweenGroup, float factor){
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					if( t.tweenGroup == tweenGroup ){
						// factor is a position along the tween, for example 0.5 for halfway;
						// matching tweeners are posed but not enabled here.
						t.Sample(factor,true);
					}
				}
			}
		}
	}



	// 再生中のものがあるかどうか？
	public bool IsPlaying(int tweenGroup){
		if( allTweeners != null ){
			foreach(UITweener t in allTweeners){
				if( t != null ){
					if( t.tweenGroup == tweenGroup ){
						// An enabled tween under an inactive parent returns false, because both
						// conditions must hold.
						if( t.gameObject.activeInHierarchy && t.enabled ) return true;
					}
				}
			}
		}
		return false;
	}

	public int Length{
		get{
			return (allTweeners != null? allTweeners.Length : 0);
		}
	}

	public UITweener this[int index]{
		get{
			// An index out of range still throws while the array exists.
			return (allTweeners != null? allTweeners[index] : null);
		}
	}
	
}
