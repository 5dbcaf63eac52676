/*
 * Shows an actor's role icon and its current and maximum action counts as "current/max". Show
 * binds the actor, sets the icon from the job's role type and primes the cached counts. Update
 * then polls the actor each frame and only rewrites a label when its cached value differs,
 * replaying a scale tween on each change of the current count. Hide clears the actor, so Update
 * returns at once.
 */
using UnityEngine;
using Ixrelin.Party;

using Ixrelin.Battle;


public class GuiRaidBattlePlayerTurn : MonoBehaviour
{
	public UISprite rollIcon = null;
	public UILabel currentTurnLabel = null;
	public UILabel maxTurnLabel = null;


	BattleActor battleActor = null;

	private int lastCurrentTurn = 0;
	private int lastMaxTurn = 0;

	private void Update()
	{
		if (this.battleActor == null)
		{
			return;
		}

		// 実行箇所のターン
		if (this.currentTurnLabel != null)
		{
			int currentGuiNum = this.battleActor.GuiActionNum;
			// When the count changes, the scale tween restarts from the beginning. The colour
			// tween ping-pongs while the count is zero and otherwise plays back once.
			if (this.lastCurrentTurn != currentGuiNum)
			{
				TweenScale tweenScale = this.currentTurnLabel.gameObject.GetComponent<TweenScale>();
				if (tweenScale != null)
				{
					tweenScale.ResetToBeginning();
					tweenScale.tweenFactor = 0f;
					tweenScale.PlayForward();
				}
				TweenColor tweenColor = this.currentTurnLabel.gameObject.GetComponent<TweenColor>();
				if (tweenColor != null)
				{
					if (currentGuiNum == 0)
					{
						tweenColor.ResetToBeginning();
						tweenColor.style = UITweener.Style.PingPong;
						tweenColor.tweenFactor = 0f;
						tweenColor.PlayForward();
					}
					else
					{
						tweenColor.style = UITweener.Style.Once;
						tweenColor.PlayReverse();
					}
				}
				this.currentTurnLabel.text = currentGuiNum.ToString();
				this.lastCurrentTurn = currentGuiNum;
			}
		}

		// 最大値
		if (this.maxTurnLabel != null)
		{
			int maxNum = this.battleActor.GetActionNumMax();
			if (this.lastMaxTurn != maxNum)
			{
				this.maxTurnLabel.text = "/" + maxNum.ToString();
				this.lastMaxTurn = maxNum;
			}
		}
	}


	public void Show(BattleActor actor)
	{
		this.gameObject.SetActive(true);

		this.battleActor = actor;

		// ロールアイコン
		if (this.rollIcon != null)
		{
			if (this.battleActor.CurrentJobRow != null)
			{
				this.rollIcon.spriteName = GuiBattleMenu.GetRollTypeIcon((Ixrelin.Party.Api.PARTY_ROLE_TYPE)this.battleActor.CurrentJobRow.GetRoleType());
			}
		}
		if (this.currentTurnLabel != null)
		{
			this.currentTurnLabel.text = this.battleActor.GuiActionNum.ToString();
		}
		// The count is cached here so the first Update sees no change and plays no tween for the
		// starting value.
		this.lastCurrentTurn = this.battleActor.GuiActionNum;

		int maxNum = this.battleActor.GetActionNumMax();
		if (this.maxTurnLabel != null)
		{
			this.maxTurnLabel.text = "/" + maxNum.ToString();
		}
		this.lastMaxTurn = maxNum;
	}


	public void Hide()
	{
		this.battleActor = null;
		this.gameObject.SetActive(false);
	}
}
