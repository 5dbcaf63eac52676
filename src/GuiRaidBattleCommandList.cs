/*
 * Shows a row of command icons for one battle actor, driven by a step value that Update polls
 * every frame. ShowInputCommand clears the row and enters input mode. In input mode each frame the
 * actor's command stock is compared with the icons already shown, and icons are added, respaced or
 * hidden to match. ShowInputCommandEnd packs the icons together and waits until none is moving,
 * then execute mode hides icons for stock rows already consumed. commandCount is shared by every
 * step and holds how many leading slots are in use.
 */
using Ixrelin;
using UnityEngine;

public class GuiRaidBattleCommandList : MonoBehaviour
{
	/// <summary>
	/// Spacing per icon while the whole row fits inside stockWidth.
	/// </summary>
	public int iconWidth;
	/// <summary>
	/// When the row overflows, spacing is stockWidth divided by the count, but never larger than
	/// this value.
	/// </summary>
	public int minIconStep;
	public int stockWidth;
	/// <summary>
	/// Slot i displays stock row i, so the array length limits how many commands can be shown.
	/// </summary>
	public GuiBattleControlReference[] commandInstanceList = null;

	private Ixrelin.Battle.BattleActor targetActor = null;
	/// <summary>
	/// Number of leading slots currently shown; ClearCommand resets it to zero.
	/// </summary>
	private int commandCount = 0;

	private enum Step
	{
		None,
		InputCommand,
		InputCommandEnd,
		ExecuteCommand,
	}
	/// <summary>
	/// Hide sets this to None, and then Update does no work.
	/// </summary>
	private Step step = Step.None;

	void Awake()
	{
		if (commandInstanceList != null)
		{
			for (int i = 0; i < commandInstanceList.Length; ++i)
			{
				if (commandInstanceList[i] != null)
				{
					// Each instance is created once here and starts inactive.
					commandInstanceList[i].CreateInstance().SetActive(false);
				}
			}
		}
	}
	
	void OnDisable()
	{
		// Clearing on disable makes a re-enabled list rebuild its icons from zero.
		ClearCommand();
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (step)
		{
		case Step.InputCommand:
			if (targetActor != null)
			{
				// The stock is read again every frame by party slot, so stock changes show up
				// without any other notice; a null stock skips the frame.
				int[,] commandStock = Ixrelin.Party.Api.GetCommandStock(targetActor.PartySlot);
				if (commandStock != null)
				{
					UpdateInputCommand(commandStock);
				}
			}
			break;

		case Step.InputCommandEnd:
			UpdateInputCommandEnd();
			break;

		case Step.ExecuteCommand:
			if (targetActor != null)
			{
				int[,] commandStock = Ixrelin.Party.Api.GetCommandStock(targetActor.PartySlot);
				if (commandStock != null)
				{
					UpdateExecuteCommand(commandStock);
				}
			}
			break;
		}
	}

	public void ClearCommand()
	{
		if (commandInstanceList != null)
		{
			for (int i = 0; i < commandInstanceList.Length; ++i)
			{
				if (commandInstanceList[i] != null && commandInstanceList[i].Instance != null)
				{
					commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>().Clear();
				}
			}
		}
		// With the count at zero, the next UpdateInputCommand treats every stock row as new.
		commandCount = 0;
	}

	// 入力中コマンドのアップデート
	public void UpdateInputCommand(int[,] commandStock)
	{
		// Slots are indexed without bounds checks past this point, assuming commandCount never
		// exceeds the array length.
		if (commandInstanceList == null) return;

		// コマンドが変化しているか
		int changeTop = -1;
		// Finds the first shown slot whose type (column 0) or element (column 1) differs from its
		// stock row, checking only where both overlap. Example: shown A,B,C against stock A,X
		// gives changeTop 1.
		for (int i = 0; i < commandStock.GetLength(0) && i < commandCount; ++i)
		{
			if (commandInstanceList[i] != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();

				if (commandStock[i, 0] != command.CommandType || commandStock[i, 1] != command.CommandElement)
				{
					changeTop = i;
					break;
				}
			}
		}
		if (changeTop >= 0)
		{
			// Hides everything from the first changed slot onward and truncates the count, so
			// those rows are shown again as new further down.
			for (int i = changeTop; i < commandCount; ++i)
			{
				if (commandInstanceList[i] != null)
				{
					GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
					command.Hide();
				}
			}
			commandCount = changeTop;
		}
		else if (commandStock.GetLength(0) == commandCount)
		{
			// 変化が無いなら何もしない
			return;
		}

		// 前回の数
		int prevCommandCount = commandCount;

		// 表示可能数
		commandCount = Mathf.Min(commandStock.GetLength(0), commandInstanceList.Length);

		// 歩幅
		float step = (float)iconWidth;
		// Example: iconWidth 40, stockWidth 200 and 6 commands give 240 > 200, so step becomes
		// 200/6 ≈ 33.3, capped by minIconStep.
		int calcWidth = commandCount * iconWidth;
		if (calcWidth > stockWidth)
		{
			step = (float)stockWidth / commandCount;
			if (step > minIconStep)
			{
				step = minIconStep;
			}
		}

		// 移動更新
		if (commandCount != prevCommandCount)
		{
			// prevCommandCount is taken after any truncation, so only icons still valid are moved
			// to the new spacing.
			for (int i = 0; i < prevCommandCount; ++i)
			{
				if (commandInstanceList[i] != null)
				{
					GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
					command.MoveTo(new Vector3(step * i, 0.0f, 0.0f));
				}
			}
		}

		// 新規入力されたコマンドを更新
		for (int i = prevCommandCount; i < commandCount; ++i)
		{
			if (commandInstanceList[i] != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
				Vector3 pos = new Vector3(step * i, 0.0f, 0.0f);
				// New icons slide in from stockWidth to the right of their own slot, using columns
				// 0 to 2 of the stock row.
				command.Show(commandStock[i, 0], commandStock[i, 1], commandStock[i, 2], 0, pos + new Vector3(stockWidth, 0.0f, 0.0f), pos);
				// The sound plays only when this list belongs to the local player's own actor.
				if (targetActor == Ixrelin.Battle.BattleManager.Instance.GetSelfActor())
				{
					Ixrelin.Gui.Api.PlaySE("system_se_jobchange_recast");
				}
			}
		}

		// 余っているコマンドを更新
		for (int i = commandStock.GetLength(0); i < prevCommandCount; ++i)
		{
			// Hides slots that were shown before but lie past the end of a stock that shrank with
			// no content change.
			if (commandInstanceList[i] != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
				command.Hide();
			}
		}
	}

	// 入力中コマンドのガイド表示アップデート
	void UpdateInputCommandEnd()
	{
		// Execute mode starts only once no shown icon reports Moving, so the packing motion
		// finishes first.
		bool wait = false;
		for (int i = 0; i < commandCount; ++i)
		{
			if (commandInstanceList[i] != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
				if (command.Moving)
				{
					wait = true;
					break;
				}
			}
		}
		if (!wait)
		{
			ShowExecuteCommand();
		}
	}

	// 実行中コマンドのアップデート
	public void UpdateExecuteCommand(int[,] commandStock)
	{
		if (commandInstanceList == null ||
			commandStock == null)
		{
			return;
		}
		// Shown icons minus remaining stock rows gives the icons already used up. Example: 4 shown
		// and 1 left hides slots 0 to 2. Zero or a negative value hides nothing.
		int removeCount = commandCount - commandStock.GetLength(0);
		for (int i = 0; i < removeCount; ++i)
		{
			if (commandInstanceList[i] != null && commandInstanceList[i].Instance != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
				// Only icons in Show or Idle are hidden, so icons in any other step are left as
				// they are.
				if (command.CurrentStep == GuiRaidBattleCommand.Step.Show ||
					command.CurrentStep == GuiRaidBattleCommand.Step.Idle)
				{
					// Used icons slide 90 units left from wherever they currently are.
					command.Hide(command.transform.localPosition, command.transform.localPosition + new Vector3(-90.0f, 0.0f, 0.0f));
				}
			}
		}

		Ixrelin.Battle.BattleActor player = Ixrelin.Battle.BattleManager.Instance.GetPlayerActor();
		if (player != null && commandCount > 0)
		{
			// Only the last shown icon is updated, and it is focused only when the target actor is
			// the player actor.
			commandInstanceList[commandCount - 1].Instance.GetComponent<GuiRaidBattleCommand>().Focused = (player == targetActor);
		}
	}

	// コマンドの入力中ステータスを表示する
	public void ShowInputCommand()
	{
		this.gameObject.SetActive(true);
		// Scale is restored here because Hide shrinks the object to zero instead of deactivating
		// it.
		this.transform.localScale = Vector3.one;

		ClearCommand();
		step = Step.InputCommand;
	}

	// コマンドの入力終了ステータスを表示する
	public void ShowInputCommandEnd()
	{
		this.gameObject.SetActive(true);
		this.transform.localScale = Vector3.one;

		Vector3 basePos = Vector3.zero;
		// Packs icons at 5-unit spacing (slot i goes to x = 5·i); null slots still take their
		// place.
		Vector3 offset = new Vector3(5.0f, 0.0f, 0.0f);
		for (int i = 0; i < commandCount; ++i)
		{
			if (commandInstanceList[i] != null)
			{
				GuiRaidBattleCommand command = commandInstanceList[i].Instance.GetComponent<GuiRaidBattleCommand>();
				command.MoveTo(basePos);
			}
			basePos += offset;
		}

		step = Step.InputCommandEnd;
	}

	// コマンドの実行中ステータスを表示する
	public void ShowExecuteCommand()
	{
		this.gameObject.SetActive(true);
		this.transform.localScale = Vector3.one;

		step = Step.ExecuteCommand;
	}

	// コマンドリストを隠す
	public void Hide()
	{
		// The object stays active and the icons keep their state; only scale and step change.
		this.transform.localScale = Vector3.zero;

		step = Step.None;
	}

	public Ixrelin.Battle.BattleActor TargetActor
	{
		get { return targetActor; }
		set { targetActor = value; }
	}
}
