/*
 * Displays the attack count next to a job icon. SetAttackCount acts only when the count changes:
 * it replays the entry tween, spawns an effect on the count label, then stores the value through
 * AttackCount, which also updates the label.
 */
using Ixrelin.Gui;
using UnityEngine;

public class GuiBattlePlayerTurn : MonoBehaviour
{
	public UILabel multiplyLabel;
	public UILabel attackCountLabel;
	public UISprite jobIconSprite;


	int attackCount;
	GuiBattleTweenList allTweeners;

	void Awake()
	{
		// Runs before the tween list exists; the setter uses only the label, not the tween list.
		this.AttackCount = 0;
		this.allTweeners = new GuiBattleTweenList(this.gameObject, true, true);
	}
	void Start()
	{
		if (this.multiplyLabel != null)
		{
			this.multiplyLabel.text = "x";
		}
	}

	public int AttackCount
	{
		get { return this.attackCount; }
		set
		{
			if (this.attackCountLabel != null)
			{
				Util.SetText(this.attackCountLabel, Util.GetGuiText(value.ToString()));
			}
			this.attackCount = value;
		}
	}

	public void SetAttackCount(int count, GuiBattlePlayerTurnEffect effect)
	{
		if (this.AttackCount != count)
		{
			// Stopping all tweens first makes every change restart the entry tween from the
			// beginning.
			this.allTweeners.StopAll();
			this.allTweeners.PlayForward(GuiBattleTweenKind.PlayerTurnForward, true, true);

			if (this.attackCountLabel != null)
			{
				// Fairy and Normal each pick their own effect; any other value shows no effect.
				if (effect == GuiBattlePlayerTurnEffect.Fairy)
				{
					Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_ouen_001, this.attackCountLabel.gameObject);
				}
				else if (effect == GuiBattlePlayerTurnEffect.Normal)
				{
					Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_break_002, this.attackCountLabel.gameObject);
				}
			}

			this.AttackCount = count;
		}
	}

	public Ixrelin.Db.Api.JOB_TYPE JobType
	{
        set
        {
            if (this.jobIconSprite != null)
            {
                string iconName = GuiBattleMenu.GetJobTypeIcon(value);
                // An empty icon name leaves the current sprite unchanged.
                if (!string.IsNullOrEmpty(iconName))
                {
                    Util.SetSprite(this.jobIconSprite, iconName);
                }
            }
        }
	}
}
