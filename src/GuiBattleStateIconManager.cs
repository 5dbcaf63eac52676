/*
 * Shows a row of battle state icons and animates the change from the states on screen to a newly
 * requested list. SetStates either applies a list at once or stores it in reservedStates. Update
 * then copies the stored list into nextStates and steps through remove, move, add and turn-label
 * stages. Each stage waits until no icon is still in that stage's animation status, and a stage
 * with nothing to do falls through to the next. lastStates records what the slots currently show.
 * When there are more states than slots, a plus indicator shows the overflow count and the last
 * slot cycles through the hidden states.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiBattleStateIconManager : MonoBehaviour
{
	/// <summary>
	/// Slots in display order: slot i shows lastStates[i] or nextStates[i]. For the player, Awake
	/// enlarges this array to fit the screen width.
	/// </summary>
	public GuiBattleControlReference[] stateReferences = new GuiBattleControlReference[0];
	public bool createIconsOnAwake = false;
	public bool enableStateIconPopup = true;
	public bool isPlayerStateIcon;
	public GuiBattleControlReference plusReference = null;

	/// <summary>
	/// Stage of the update pipeline; Loop is the idle stage in which new requests are picked up.
	/// </summary>
	private Status status = Status.Loop;
	/// <summary>
	/// States as the slots currently show them. A removed state keeps its entry with a null
	/// SpriteName until ChangeStateTurn commits nextStates.
	/// </summary>
	private List<GuiBattleStateData> lastStates = null;
	/// <summary>
	/// Target list of the pass in progress. It is filled from reservedStates only when a pass
	/// starts, so SetStates calls made during animation do not change it.
	/// </summary>
	private List<GuiBattleStateData> nextStates = null;
	/// <summary>
	/// Most recent non-immediate request; a later call overwrites an earlier one that has not
	/// started yet.
	/// </summary>
	private List<GuiBattleStateData> reservedStates = null;
	private bool requestUpdateStates = false;
	/// <summary>
	/// Offset into the overflow states that the last slot is cycling through. After a pass it is
	/// -1, so the first increment gives 0, which is the last slot's own state.
	/// </summary>
	private int animationOffsetIndex = 0;
	private bool showToolTip = false;

	void Awake()
	{
		if (isPlayerStateIcon)
		{
			// Integer math: on a 16:9 screen endPosX = 1920*1920/1080 = 3413, and (3413-1080)/80 =
			// 29 extra slots.
			var startPosX = 1080;
			var endPosX = Screen.width * 1920 / Screen.height;
			var adddCount = (endPosX - startPosX) / 80;

			var references = stateReferences;
			stateReferences = new GuiBattleControlReference[references.Length + adddCount];
			references.CopyTo(stateReferences, 0);

			for (int i = references.Length; i < stateReferences.Length; i++)
			{
				// Clones are made from slot 0, so at least one reference must be assigned in the
				// inspector. Each clone sits 80 units further left, matching the divisor above.
				var newGameObject = Instantiate(stateReferences[0].gameObject) as GameObject;
				newGameObject.name = "State" + (i + 1);
				newGameObject.transform.SetParent(transform, false);
				newGameObject.transform.localPosition = new Vector3(-80 * i, 0.0f);
				stateReferences[i] = newGameObject.GetComponent<GuiBattleControlReference>();
			}
		}

		lastStates = new List<GuiBattleStateData>(stateReferences.Length);
		nextStates = new List<GuiBattleStateData>(stateReferences.Length);
		reservedStates = new List<GuiBattleStateData>(stateReferences.Length);
		if (createIconsOnAwake)
		{
			for (int i = 0; i < stateReferences.Length; i++)
			{
				// Creates each slot's instance up front but leaves it inactive.
				stateReferences[i].CreateInstance().SetActive(false);
			}
		}
		if (plusReference != null)
		{
			// Parents the plus indicator to the last slot, so it moves with the slot that holds
			// the overflow.
			plusReference.transform.SetParent(stateReferences[stateReferences.Length - 1].transform);
			plusReference.transform.localPosition = new Vector3(-10f, -55f, 0f);
			plusReference.transform.localRotation = Quaternion.identity;
			plusReference.transform.localScale = Vector3.one;
		}
	}

	void Update()
	{
		switch (status)
		{
		 case Status.Loop:
			// A pending request starts only once every enabled icon has returned to its own Loop
			// status.
			if (requestUpdateStates)
			{
				bool isUpdateComplete = true;
				for (int i = 0; i < stateReferences.Length; i++)
				{
					if (stateReferences[i].Instance == null)
					{
						continue;
					}

					var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
					if (icon != null && icon.enabled && icon.CurrentStatus != GuiBattleStateIcon.Status.Loop)
					{
						isUpdateComplete = false;
						break;
					}
				}

				if (isUpdateComplete)
				{
					// While overflowing, the cycling fade is stopped and the last slot is restored
					// to its own state (offset 0 gives index Length-1). The pass then starts from
					// a static display.
					if (stateReferences.Length < lastStates.Count)
					{
						var tween = stateReferences[stateReferences.Length - 1].Instance.GetComponent<TweenAlpha>();
						if (tween != null)
						{
							animationOffsetIndex = 0;
							var stateIndex = stateReferences.Length + animationOffsetIndex - 1;
							var stateIcon = stateReferences[stateReferences.Length - 1].Instance.GetComponent<GuiBattleStateIcon>();
							stateIcon.SpriteName = lastStates[stateIndex].SpriteName;
							stateIcon.TurnCount = lastStates[stateIndex].TurnCount;
							stateIcon.IsBuff = lastStates[stateIndex].IsBuff;
							stateIcon.Name = lastStates[stateIndex].Name;
							tween.enabled = false;
							tween.value = 1.0f;
						}
					}

					requestUpdateStates = false;
					// Copies reservedStates into nextStates in place and trims any surplus, so
					// nextStates ends up equal in length and content.
					for (int i = 0; i < reservedStates.Count; i++)
					{
						if (i < nextStates.Count)
						{
							nextStates[i] = reservedStates[i];
						}
						else
						{
							nextStates.Add(reservedStates[i]);
						}
					}
					if (reservedStates.Count < nextStates.Count)
					{
						nextStates.RemoveRange(reservedStates.Count, nextStates.Count - reservedStates.Count);
					}

					if (plusReference != null)
					{
						// For example, 7 states in 5 slots shows a plus count of 2.
						if (nextStates.Count > stateReferences.Length)
						{
							var plus = plusReference.CreateInstance().GetComponent<GuiBattleStateIconPlus>();
							plus.Show();
							plus.PlusCount = nextStates.Count - stateReferences.Length;
						}
						else if (plusReference.Instance != null)
						{
							var plus = plusReference.Instance.GetComponent<GuiBattleStateIconPlus>();
							plus.Hide();
						}
					}

					RemoveStateIcon();
				}
			}
			else
			{
				// Idle cycling when states overflow the slots. For 5 slots and 7 states, each
				// finished fade advances the offset 0, 1, 2, showing indices 4, 5, 6. The next
				// step gives 5+3 > 7, so the offset wraps to 0.
				if (stateReferences.Length < lastStates.Count)
				{
					var tween = stateReferences[stateReferences.Length - 1].Instance.GetComponent<TweenAlpha>();
					if (tween != null)
					{
						if (showToolTip)
						{
							// While the tooltip is shown, the fade is frozen at full alpha and the
							// offset steps back. The same state is then replayed when cycling
							// resumes.
							if (tween.enabled)
							{
								tween.enabled = false;
								tween.value = 1.0f;
								--animationOffsetIndex;
							}
						}
						else
						{
							if (!tween.enabled)
							{
								++animationOffsetIndex;
								if (stateReferences.Length + animationOffsetIndex > lastStates.Count)
								{
									animationOffsetIndex = 0;
								}
								var stateIndex = stateReferences.Length + animationOffsetIndex - 1;
								var stateIcon = stateReferences[stateReferences.Length - 1].Instance.GetComponent<GuiBattleStateIcon>();
								stateIcon.SpriteName = lastStates[stateIndex].SpriteName;
								stateIcon.TurnCount = lastStates[stateIndex].TurnCount;
								stateIcon.IsBuff = lastStates[stateIndex].IsBuff;
								stateIcon.Name = lastStates[stateIndex].Name;
								tween.ResetToBeginning();
								tween.PlayForward();
							}
						}
					}
				}
			}
			break;
		 // The wait loops below match the stage methods: each moves to the next stage once no
		 // slot's icon remains in that stage's animation status.
		 case Status.RemoveStateIcon:
			 bool isRemoved = false;
			 for (int i = 0; i < stateReferences.Length; i++)
			 {
				if (stateReferences[i].Instance != null
					&& stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>().CurrentStatus == GuiBattleStateIcon.Status.UIPassive)
				{
					isRemoved = true;
					break;
				}
			 }
			 if (isRemoved == false)
			 {
				MoveStateIcon();
			 }
			 break;
		 case Status.MoveStateIcon:
			bool isMoved = false;
			for (int i = 0; i < stateReferences.Length; i++)
			{
				if (stateReferences[i].Instance != null
					&& stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>().CurrentStatus == GuiBattleStateIcon.Status.UIMove)
				{
					isMoved = true;
					break;
				}
			}
			if (isMoved == false)
			{
				AddStateIcon();
			}
			break;
		 case Status.AddStateIcon:
			 bool isAdded = false;
			 for (int i = 0; i < stateReferences.Length; i++)
			 {
				if (stateReferences[i].Instance != null
					&& stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>().CurrentStatus == GuiBattleStateIcon.Status.UIActive)
				{
					isAdded = true;
					break;
				}
			 }
			 if (isAdded == false)
			 {
				 ChangeStateTurn();
			 }
			 break;
		 case Status.ChangeStateTurn:
			 bool isTurnChanged = false;
			 for (int i = 0; i < stateReferences.Length; i++)
			 {
				if (stateReferences[i].Instance != null
					&& stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>().CurrentStatus == GuiBattleStateIcon.Status.UILabelChange)
				{
					isTurnChanged = true;
					break;
				}
			 }
			 if (isTurnChanged == false)
			 {
				 // Resets cycling so the overflow slot starts from its own state.
				 animationOffsetIndex = -1;
				 status = Status.Loop;
			 }
			 break;
		}
	}

	/// <summary>
	/// When immediate is false, the list is only reserved and flagged; Update starts the animated
	/// pass when idle. When true, icons, lastStates and the plus indicator are set directly and any
	/// pending request is dropped.
	/// </summary>
	public void SetStates(GuiBattleStateData[] states, bool immediate)
	{
		if (immediate == false)
		{
			for (int i = 0; i < states.Length; i++)
			{
				if (i < reservedStates.Count)
				{
					reservedStates[i] = states[i];
				}
				else
				{
					reservedStates.Add(states[i]);
				}
			}
			if (states.Length < reservedStates.Count)
			{
				reservedStates.RemoveRange(states.Length, reservedStates.Count - states.Length);
			}

			requestUpdateStates = true;
		}
		else
		{
			for (int i = 0; i < states.Length; i++)
			{
				if (i < lastStates.Count)
				{
					lastStates[i] = states[i];
				}
				else
				{
					lastStates.Add(states[i]);
				}
				if (i < stateReferences.Length)
				{
					// A null SpriteName means the slot shows nothing, so any existing icon is
					// hidden.
					if (states[i].SpriteName != null)
					{
						var icon = stateReferences[i].CreateInstance().GetComponent<GuiBattleStateIcon>();
						icon.SpriteName = states[i].SpriteName;
						icon.TurnCount = states[i].TurnCount;
						icon.IsBuff = states[i].IsBuff;
						icon.Name = states[i].Name;
						icon.OwnerObject = gameObject;
						icon.EnablePopup = enableStateIconPopup;
						icon.UIActiveImmediate();
					}
					else if (stateReferences[i].Instance != null)
					{
						var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
						icon.UIPassiveImmediate();
					}
				}
			}
			// Hides slots beyond the length of the new list.
			for (int i = states.Length; i < stateReferences.Length; i++)
			{
				if (stateReferences[i].Instance != null)
				{
					var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
					icon.UIPassiveImmediate();
				}
			}
			if (states.Length < lastStates.Count)
			{
				lastStates.RemoveRange(states.Length, lastStates.Count - states.Length);
			}

			if (plusReference != null)
			{
				if (states.Length > stateReferences.Length)
				{
					var plus = plusReference.CreateInstance().GetComponent<GuiBattleStateIconPlus>();
					plus.Show();
					plus.PlusCount = states.Length - stateReferences.Length;
				}
				else if (plusReference.Instance != null)
				{
					var plus = plusReference.Instance.GetComponent<GuiBattleStateIconPlus>();
					plus.Hide();
				}
			}

			// Clears the request flag only; reservedStates keeps its contents but is not applied
			// unless SetStates is called again.
			requestUpdateStates = false;
			animationOffsetIndex = -1;
			status = Status.Loop;
		}
	}

	/// <summary>
	/// Hides every icon at once and forgets the shown list. The plus indicator and any pending
	/// request are left as they are.
	/// </summary>
	public void ClearStates()
	{
		for (int i = 0; i < stateReferences.Length; i++)
		{
			if (stateReferences[i].Instance != null)
			{
				var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
				icon.UIPassiveImmediate();
			}
		}
		lastStates.Clear();
	}

	/// <summary>
	/// Starts the passive (removal) animation for each shown state whose sprite no longer appears
	/// in nextStates. Matching is by SpriteName alone, and the scan stops at the first null or
	/// empty sprite.
	/// </summary>
	void RemoveStateIcon()
	{
		bool isRemovalRequired = false;
		for (int i = 0; i < lastStates.Count; i++)
		{
			if (string.IsNullOrEmpty(lastStates[i].SpriteName))
			{
				break;
			}
			bool isRemoved = true;
			for (int j = 0; j < nextStates.Count; j++)
			{
				if (lastStates[i].SpriteName == nextStates[j].SpriteName)
				{
					isRemoved = false;
					break;
				}
			}
			if (isRemoved)
			{
				var state = lastStates[i];
				// GuiBattleStateData is a struct, and the list indexer returns a copy, so the copy
				// is changed and written back.
				state.SpriteName = null;
				lastStates[i] = state;
				if (i < stateReferences.Length)
				{
					stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>().UIPassive();
					isRemovalRequired = true;
				}
			}
		}

		if (isRemovalRequired == false)
		{
			MoveStateIcon();
			return;
		}

		status = Status.RemoveStateIcon;
	}

	/// <summary>
	/// For each surviving state whose sprite is found at a different index j, slot j is filled with
	/// the old data. It is then moved across the x distance between the two slots. For example,
	/// going from slot 2 (x -160) to slot 0 (x 0) gives a payload of -160.
	/// </summary>
	void MoveStateIcon()
	{
		bool isMovementRequired = false;
		for (int i = 0; i < lastStates.Count; i++)
		{
			if (lastStates[i].SpriteName == null)
			{
				continue;
			}

			for (int j = 0; j < nextStates.Count; j++)
			{
				if (lastStates[i].SpriteName == nextStates[j].SpriteName)
				{
					if (i != j)
					{
						if (i < stateReferences.Length && j < stateReferences.Length)
						{
							var payload = stateReferences[i].Instance.transform.localPosition.x - stateReferences[j].CreateInstance().transform.localPosition.x;
							var icon = stateReferences[j].Instance.GetComponent<GuiBattleStateIcon>();
							icon.SpriteName = lastStates[i].SpriteName;
							icon.TurnCount = lastStates[i].TurnCount;
							icon.IsBuff = lastStates[i].IsBuff;
							icon.Name = lastStates[i].Name;
							icon.OwnerObject = gameObject;
							icon.EnablePopup = enableStateIconPopup;
							icon.UIActiveImmediate();
							icon.UIMove(new Vector2(payload, 0.0f));
							isMovementRequired = true;
						}
						// Only the first matching index in nextStates is used.
						break;
					}
				}
			}
		}

		if (isMovementRequired == false)
		{
			AddStateIcon();
		}
		else
		{
			// Once moves have started, any slot whose icon does not already match its target is
			// hidden at once, which clears positions that were vacated.
			for (int i = 0; i < stateReferences.Length; i++)
			{
				if (stateReferences[i].Instance != null)
				{
					var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
					if (i < nextStates.Count && icon.SpriteName == nextStates[i].SpriteName)
					{
						continue;
					}
					icon.UIPassiveImmediate();
				}
			}

			status = Status.MoveStateIcon;
		}
	}

	/// <summary>
	/// Fills each target slot up to the first null sprite. A slot already showing the same sprite
	/// is just set active at once; any other slot gets the new data and plays the active animation.
	/// </summary>
	void AddStateIcon()
	{
		bool isAdditionRequired = false;
		for (int i = 0; i < nextStates.Count; i++)
		{
			if (nextStates[i].SpriteName == null)
			{
				break;
			}
			if (i < stateReferences.Length)
			{
				var icon = stateReferences[i].CreateInstance().GetComponent<GuiBattleStateIcon>();
				if (icon.enabled && nextStates[i].SpriteName == icon.SpriteName)
				{
					icon.UIActiveImmediate();
				}
				else
				{
					icon.SpriteName = nextStates[i].SpriteName;
					icon.TurnCount = nextStates[i].TurnCount;
					icon.IsBuff = nextStates[i].IsBuff;
					icon.Name = nextStates[i].Name;
					icon.OwnerObject = gameObject;
					icon.EnablePopup = enableStateIconPopup;
					icon.UIActive();
					isAdditionRequired = true;
				}
			}
		}

		if (isAdditionRequired == false)
		{
			ChangeStateTurn();
			return;
		}

		status = Status.AddStateIcon;
	}

	/// <summary>
	/// Plays the label animation where a slot keeps its sprite but the turn count differs. It then
	/// commits nextStates into lastStates whether or not any label changed.
	/// </summary>
	void ChangeStateTurn()
	{
		bool isTurnChangeRequired = false;
		for (int i = 0; i < nextStates.Count; i++)
		{
			if (i < stateReferences.Length && stateReferences[i].Instance != null)
			{
				var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
				if (icon.enabled)
				{
					if (icon.SpriteName == nextStates[i].SpriteName)
					{
						if (icon.TurnCount != nextStates[i].TurnCount)
						{
							icon.TurnCount = nextStates[i].TurnCount;
							icon.UILabelChange();
							isTurnChangeRequired = true;
						}
					}
				}
			}
		}

		for (int i = 0; i < nextStates.Count; i++)
		{
			if (i < lastStates.Count)
			{
				lastStates[i] = nextStates[i];
			}
			else
			{
				lastStates.Add(nextStates[i]);
			}
		}
		if (nextStates.Count < lastStates.Count)
		{
			lastStates.RemoveRange(nextStates.Count, lastStates.Count - nextStates.Count);
		}

		if (isTurnChangeRequired)
		{
			status = Status.ChangeStateTurn;
		}
		else
		{
			animationOffsetIndex = -1;
			status = Status.Loop;
		}
	}

	/// <summary>
	/// The index must be within stateReferences. The result is null if that slot has no instance
	/// yet.
	/// </summary>
	public GameObject GetStateIconObject(int index)
	{
		return stateReferences[index].Instance;
	}

	public bool ShowToolTip
	{
		set
		{
			showToolTip = value;
		}
	}

	/// <summary>
	/// Maps to the component's enabled flag; while it is disabled, Update does not run, so any pass
	/// in progress pauses. Hiding also destroys each existing icon's effect.
	/// </summary>
	public bool Visible
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
			if (enabled == false)
			{
				for (int i = 0; i < stateReferences.Length; i++)
				{
					if (stateReferences[i].Instance != null)
					{
						var icon = stateReferences[i].Instance.GetComponent<GuiBattleStateIcon>();
						icon.DestroyEffect();
					}
				}
			}
		}
	}

	/// <summary>
	/// Pipeline stages; a pass runs in the order RemoveStateIcon, MoveStateIcon, AddStateIcon,
	/// ChangeStateTurn, then back to Loop.
	/// </summary>
	enum Status
	{
		None,
		Show,
		Loop,
		Hide,
		RemoveStateIcon,
		MoveStateIcon,
		AddStateIcon,
		ChangeStateTurn,
	}
}

public struct GuiBattleStateData
{
	/// <summary>
	/// The description argument is stored as Name. The call to this() initialises the auto-property
	/// backing fields before they are assigned.
	/// </summary>
	public GuiBattleStateData(string spriteName, int turnCount = 0, bool isBuff = true, string description = "")
		: this()
	{
		SpriteName = spriteName;
		TurnCount = turnCount;
		IsBuff = isBuff;
		Name = description;
	}

	public string SpriteName { get; set; }
	public int TurnCount { get; set; }
	public bool IsBuff { get; set; }
	public string Name { get; set; }
}
