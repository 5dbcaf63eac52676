/*
 * Controls the job change button's label and the element list shown while the button is open. On
 * enable, the label's scale tween goes back to its start, its fade-in replays, and the element
 * counts shrink to what the chosen job can use. On disable, the tweens are reset and disabled and
 * the full mana element counts come back. Dragging over and out of the button grows and shrinks
 * the label.
 */
using UnityEngine;

public class GuiBattleJobChangeButton : MonoBehaviour
{
	public GameObject labelObject;
	public string buttonLabel;

	void Start()
	{
		if (labelObject != null)
		{
			Ixrelin.Gui.Util.SetText(labelObject.GetComponent<UILabel>(), Ixrelin.Gui.Util.GetGuiText(buttonLabel));
		}
	}

	private void OnEnable()
	{
		// ラベルの演出制御
		if (labelObject != null)
		{
			TweenScale tweenScale = labelObject.GetComponent<TweenScale>();
			tweenScale.Sample(0.0f, true);

			TweenAlpha tweenAlpha = labelObject.GetComponent<TweenAlpha>();
			tweenAlpha.ResetToBeginning();
			tweenAlpha.tweenFactor = 0.0f;
			tweenAlpha.PlayForward();
		}

		// サブジョブで使用可能なエレメントを強調
		ShowSubJobElements();
	}
	private void OnDisable()
	{
		// ラベルの演出制御
		if (labelObject != null)
		{
			TweenScale tweenScale = labelObject.GetComponent<TweenScale>();
			tweenScale.tweenFactor = 0.0f;
			tweenScale.enabled = false;

			TweenAlpha tweenAlpha = labelObject.GetComponent<TweenAlpha>();
			tweenAlpha.tweenFactor = 0.0f;
			tweenAlpha.enabled = false;
		}

		if (GuiBattleMenu.Instance != null && GuiBattleMenu.Instance.ElementListObject != null)
		{
			GuiBattleManaElementManager elementManager = GuiBattleMenu.Instance.ElementListObject.GetComponent<GuiBattleManaElementManager>();
			elementManager.SetElementCounts(Ixrelin.Battle.Api.GetManaElementNums());
		}
	}

	void OnDragOver()
	{
		if (labelObject != null)
		{
			TweenScale tweenScale = labelObject.GetComponent<TweenScale>();
			tweenScale.PlayForward();

			Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_02, false);
		}
	}

	void OnDragOut()
	{
		if (labelObject != null)
		{
			TweenScale tweenScale = labelObject.GetComponent<TweenScale>();
			tweenScale.PlayReverse();
		}
	}

	/// <summary>
	/// Builds counts for each element for GuiBattleManaElementManager. Elements below LifeElement
	/// are kept only if the job uses them, and the rest are always kept. The counts of dropped
	/// elements are summed so they can be reassigned.
	/// </summary>
	private void ShowSubJobElements()
	{
		if (GuiBattleMenu.Instance != null && GuiBattleMenu.Instance.ElementListObject != null)
		{
			int jobId;
			Ixrelin.Battle.BattleActor actor;
			// The Current_Job parameter decides which job id and actor are checked. A nonzero
			// value uses the deck id and the main player; zero uses the deck id plus 12 and the
			// sub player.
			if (Ixrelin.Db.Api.GetParameter(global::Ixrelin.Db.DbManager.ParameterType.Current_Job) != 0)
			{
				jobId = Ixrelin.Db.Api.GetCurrentCardDeck();
				actor = Ixrelin.Battle.BattleManager.Instance.FindActor(Ixrelin.Battle.BattleManager.GetBattlePlayerName());
			}
			else
			{
				jobId = Ixrelin.Db.Api.GetCurrentCardDeck() + 12;
				actor = Ixrelin.Battle.BattleManager.Instance.FindActor(Ixrelin.Battle.BattleManager.GetBattlePlayerSubName());
			}

			// 使用可能なジョブアビリティのエレメントを取得
			Ixrelin.Battle.ElementAttributeType[] useElementArray = Ixrelin.Battle.BattleUtility.GetJobUseAttributeArray(jobId);

			GuiBattleManaElementManager elementManager = GuiBattleMenu.Instance.ElementListObject.GetComponent<GuiBattleManaElementManager>();

			// 選択されているジョブで使用できないエレメントを非表示
			int[] elementCounts = new int[(int)Ixrelin.Battle.ElementAttributeType.ElementMax];
			int revivalCount = 0;
			for (int i = 0; i < (int)Ixrelin.Battle.ElementAttributeType.ElementMax; i++)
			{
				bool useElementFlag = false;
				if (i < (int)Ixrelin.Battle.ElementAttributeType.LifeElement)
				{
					for (int j = 0; j < useElementArray.Length; j++)
					{
						if ((int)useElementArray[j] == i)
						{
							useElementFlag = true;
							break;
						}
					}
				}
				else
				{
					useElementFlag = true;
				}

				if (useElementFlag == false)
				{
					elementCounts[i] = 0;
					revivalCount += Ixrelin.Battle.Api.GetManaElementNums()[i];
				}
				else
				{
					elementCounts[i] = Ixrelin.Battle.Api.GetManaElementNums()[i];
				}
			}

			// The sum goes to the first index i, from 0 up to the BlackElementOld -
			// WhiteElementOld offset, whose matching auto ability the actor has, and the break
			// stops after one match. Example: dropped counts of 2 and 3 give 5, and an actor with
			// CapacityUpWhiteOld + 1 gets elementCounts[1] raised by 5. With no match, the dropped
			// counts are not shown anywhere.
			if (revivalCount > 0)
			{
				// 対応する自動アビリティを持っていれば加算
				for (int i = 0; i <= (int)Ixrelin.Battle.ElementAttributeType.BlackElementOld - (int)Ixrelin.Battle.ElementAttributeType.WhiteElementOld; i++)
				{
					if (actor.IsAutoAbility((Ixrelin.Db.DbManager.AutoAbilityType)((int)Ixrelin.Db.DbManager.AutoAbilityType.CapacityUpWhiteOld + i)))
					{
						elementCounts[i] += revivalCount;
						break;
					}
				}
			}

			elementManager.SetElementCounts(elementCounts);
		}
	}
}
