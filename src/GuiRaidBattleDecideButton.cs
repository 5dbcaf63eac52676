/*
 * Runs the decide button. Each frame it reads the local actor's command stock: with no stock the
 * button shows the pass label, and when the last stock row's type is not 0xFF it shows the decide
 * label. It also plays a tween whenever the actor's command count changes. A click calls the same
 * pass API for both labels, but only when the type is not None.
 */
using Ixrelin;
using UnityEngine;

public class GuiRaidBattleDecideButton : MonoBehaviour
{
	public UIButton buttonObject;
	public UILabel buttonLabel;
	public string decideText;
	public string passText;

	public enum Type
	{
		None,
		Decide,
		Pass,
	}
	/// <summary>
	/// Starts as None, the enum default, so clicks do nothing until Update or a caller sets a type.
	/// </summary>
	private Type buttonType;

	private GuiBattleTweenList tweeners;
	private int lastCommandNum = 0;
	
	void Awake()
	{
		// 決定ボタンイベントを登録する
		if( buttonObject != null )
		{
			// The handler is bound by method name, so renaming OnButtonClick breaks the binding.
			EventDelegate.Add( buttonObject.onClick, new EventDelegate(this, "OnButtonClick") );
		}

		// The tween list is built from this object and used by Update to play tweens by number.
		tweeners = new GuiBattleTweenList(this.gameObject);
	}
	
	void Update()
	{
		Ixrelin.Battle.BattleActor player = Ixrelin.Battle.BattleManager.Instance.GetSelfActor();
		if (player != null)
		{
			if (!Ixrelin.Party.Api.HasCommandStock())
			{
				if (this.ButtonType != Type.Pass)
				{
					this.ButtonType = Type.Pass;
				}
			}
			else
			{
				int[,] commandStock = Ixrelin.Party.Api.GetCommandStock(player.PartySlot);
				// If the stock exists but its last type equals 0xFF, the current type is left
				// unchanged.
				if (commandStock != null && commandStock.GetLength(0) > 0 && commandStock[commandStock.GetLength(0) - 1, 0] != 0xFF)
				{
					if (this.ButtonType != Type.Decide)
					{
						this.ButtonType = Type.Decide;
					}
				}
			}

			if (lastCommandNum != player.CommandNum)
			{
				if (player.CommandNum > 0)
				{
					// Tween 110 plays when the count becomes positive, and 109 when it changes to
					// zero or below.
					tweeners.PlayForward(110);
				}
				else
				{
					tweeners.PlayForward(109);
				}
				lastCommandNum = player.CommandNum;
			}
		}
	}

	// 表示する
	public void Show()
	{
		this.gameObject.SetActive(true);
		this.transform.localScale = Vector3.one;

		// Setting -1 differs from any non-negative CommandNum, so the next Update plays the tween
		// again.
		lastCommandNum = -1;
	}

	// 隠す
	public void Hide()
	{
		this.transform.localScale = Vector3.zero;
	}

	// ボタンタイプを変化させる
	public Type ButtonType
	{
		get { return buttonType; }
		set
		{
			buttonType = value;
			// Setting the property also updates the label; None only disables the label.
			switch( buttonType )
			{
			case Type.Pass:
				if( buttonLabel != null )
				{
					Ixrelin.Gui.Util.SetText( buttonLabel, Ixrelin.Gui.Util.GetGuiText(passText) );
					buttonLabel.enabled = true;
				}
				break;
			
			case Type.Decide:
				if( buttonLabel != null )
				{
					Ixrelin.Gui.Util.SetText( buttonLabel, Ixrelin.Gui.Util.GetGuiText(decideText) );
					buttonLabel.enabled = true;
				}
				break;
			
			default:
				if( buttonLabel != null )
				{
					buttonLabel.enabled = false;
				}
				break;
			}
		}
	}

	// 入力コマンド決定ボタンが押された
	void OnButtonClick()
	{
		if( buttonType != Type.None )
		{
			// Decide and Pass both call this same API.
			Ixrelin.Battle.Api.SetPlayerActionPass();
		}
	}
}
