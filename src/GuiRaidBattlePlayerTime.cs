/*
 * Shows a countdown with an icon in one of two modes chosen by Show: the time left in the current
 * multi-battle turn, or a dead actor's remaining time worked out from party timing and the server
 * clock. Update recomputes the count every frame, and SetCurrentCount rewrites the label only when
 * the number changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Party;
using Ixrelin.Db;
using Ixrelin.Battle;


public class GuiRaidBattlePlayerTime : MonoBehaviour
{
	[System.Serializable]
	public struct CountColor
	{
		public Color iconColor;
		public Color countGradientTop;
		public Color countGradientBottom;
	}
	
	
	public enum CountType
	{
		Turn,
		Dead,
	};


	public UISprite iconSprite = null;

	public UILabel countLabel = null;

	private CountType countType = CountType.Turn;

	private BattleActor battleActor = null;

	private int currentCount = 0;

	/// <summary>
	/// Show indexes this by (int)CountType, so it needs an entry for each mode: element 0 for Turn
	/// and element 1 for Dead.
	/// </summary>
	public List<CountColor> countColorList = new List<CountColor>();


	private void Awake()
	{
		if (this.countLabel != null)
		{
			this.countLabel.text = this.currentCount.ToString();
		}
	}
	
	
	private void Update()
	{
		switch (this.countType)
		{
		case CountType.Turn:
			if (this.countLabel != null)
				SetCurrentCount(BattleManager.Instance.MultiBattleTimeLeftOfTurn, "00");
			break;
		case CountType.Dead:
			if (this.battleActor != null)
			{
				ulong deadLimitTime = Ixrelin.Party.Api.GetDeadLimitTime(this.battleActor.PartySlot);
				// A dead-limit time of zero hides both the label and the icon instead of counting.
				if (0 < deadLimitTime)
				{
					if (this.countLabel != null)
						this.countLabel.enabled = true;
					if (this.iconSprite != null)
						this.iconSprite.enabled = true;

					ulong deadTimeLimit = Ixrelin.Party.Api.GetBaseDeadTime();
					ulong currentTime = Ixrelin.Db.Api.GetRealtimeFromServer();
					int deadTime = 0;
					// Remaining time is base minus (now minus limit). For example, limit 100, now
					// 130 and base 60 give 30. If now is not past the limit, or the whole base
					// time has passed, the count stays 0.
					if (deadLimitTime < currentTime)
					{
						ulong intervalTime = currentTime - deadLimitTime;
						if (intervalTime < deadTimeLimit)
						{
							deadTime = (int)(deadTimeLimit - intervalTime);
						}
					}
					SetCurrentCount(deadTime, "000");
				}
				else
				{
					if (this.countLabel != null)
						this.countLabel.enabled = false;
					if (this.iconSprite != null)
						this.iconSprite.enabled = false;
				}
			}
			break;
		}
	}


	public void Show(CountType type, BattleActor actor)
	{
		enabled = true;
		gameObject.SetActive(true);
		transform.localScale = Vector3.one;
		
		this.countType = type;
		this.battleActor = actor;

		if (this.iconSprite != null)
		{
			this.iconSprite.color = countColorList[(int)type].iconColor;
		}
		if (this.countLabel != null)
		{
			this.countLabel.gradientTop = countColorList[(int)type].countGradientTop;
			this.countLabel.gradientBottom = countColorList[(int)type].countGradientBottom;
		}
	}


	public void Hide()
	{
		// Disabling stops Update from recounting. Zero scale hides the widget while its GameObject
		// stays active, and Show restores the scale to one.
		enabled = false;
		transform.localScale = Vector3.zero;
	}


	public CountType CurrentCountType
	{
		get { return countType; }
	}
	
	
	private void SetCurrentCount(int count, string format)
	{
		if (this.countLabel != null)
		{
			if (this.currentCount != count)
			{
				this.currentCount = count;
				this.countLabel.text = this.currentCount.ToString(format);
			}
		}
	}
}
