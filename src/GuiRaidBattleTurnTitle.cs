/*
 * Shows a raid battle turn banner. Show styles a line sprite, the title and subtitle labels and a
 * background object from the TitleData entry indexed by TitleType, plays a phase sound for some
 * types and starts tween group 100. ShowPlayerTurn does the same for PlayerAttack, using a name
 * supplied by the caller. Update then chains tween groups 100, 102 and 101 as the step moves from
 * Show to Loop to Hide. Hide zeroes the scale and resets the step to None, which leaves Update
 * idle until the next show.
 */
using UnityEngine;
using System;
using Ixrelin.Battle;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

public class GuiRaidBattleTurnTitle : MonoBehaviour
{
	private GuiRaidBattleTurnTitle.Step step;

	public UISprite lineSprite;

	private UITweener[] tweeners;

	public UILabel titleLabel;

	public UILabel subTitleLabel;

	/// <summary>
	/// Sized to the number of TitleType names so there is one entry per type, indexed by the enum
	/// value. Serialized inspector data can replace it with an array of another length, which Show
	/// checks.
	/// </summary>
	public GuiRaidBattleTurnTitle.TitleData[] titleDataList = new GuiRaidBattleTurnTitle.TitleData[Enum.GetNames(typeof(GuiRaidBattleTurnTitle.TitleType)).Length];

	private GuiRaidBattleTurnTitle.TitleType titleType;

	public GameObject backgroundObject;

	private void Awake() {
		// Passing true collects tweeners on inactive children as well.
		this.tweeners = base.GetComponentsInChildren<UITweener>(true);
	}

	public void Hide() {
		base.transform.localScale = Vector3.zero;
		// Setting None ends the Update sequence until Show or ShowPlayerTurn sets Show again.
		this.step = Step.None;
	}

	private bool IsPlayingTweeners(int group) {
		if (this.tweeners != null) {
			for (int num = 0; num < this.tweeners.Length; num++) {
				if (this.tweeners[num].tweenGroup == group && this.tweeners[num].enabled) {
					return true;
				}
			}
		}
		return false;
	}

	private void PlayTweeners(int group) {
		if (this.tweeners != null) {
			for (int num = 0; num < this.tweeners.Length; num++) {
				// Only tweeners on objects active in the hierarchy are started; the rest are
				// disabled. A deactivated backgroundObject therefore cannot hold its group in the
				// playing state.
				if (this.tweeners[num].gameObject.activeInHierarchy && this.tweeners[num].tweenGroup == group) {
					this.tweeners[num].ResetToBeginning();
					this.tweeners[num].tweenFactor = 0f;
					this.tweeners[num].PlayForward();
				} else {
					this.tweeners[num].enabled = false;
				}
			}
		}
	}

	public void Show(GuiRaidBattleTurnTitle.TitleType type) {
		// Guards the array index: if the configured data is shorter than the type value, the
		// banner is hidden instead of read past its end.
		if (this.titleDataList.Length <= (int)type) {
			this.Hide();
			return;
		}
		base.transform.localScale = Vector3.one;
		// Re-enables the component so that Update runs the tween sequence.
		this.enabled = true;
		base.gameObject.SetActive(true);
		this.titleType = type;
		if (this.lineSprite != null) {
			this.lineSprite.color = this.titleDataList[(int)type].lineColor;
		}
		if (this.titleLabel != null) {
			Util.SetText(this.titleLabel, Util.GetGuiText(this.titleDataList[(int)type].titleText), true);
			this.titleLabel.effectColor = this.titleDataList[(int)type].titleEffectColor;
			this.titleLabel.gradientTop = this.titleDataList[(int)type].titleGradientTop;
			this.titleLabel.gradientBottom = this.titleDataList[(int)type].titleGradientBottom;
			this.titleLabel.fontSize = this.titleDataList[(int)type].titleFontSize;
		}
		if (this.subTitleLabel != null) {
			string str = this.titleDataList[(int)type].subTitleText;
			// For PlayerAttack the configured subtitle is replaced by the current player actor's
			// party member name, used as is without a GUI text lookup. With no player actor, the
			// configured string is kept unconverted.
			if (type == TitleType.PlayerAttack) {
				if (BattleManager.Instance.GetPlayerActor() != null) {
					str = BattleManager.Instance.GetPlayerActor().PartyMemberName;
				}
			} else {
				str = Util.GetGuiText(str).GetText();
			}
			// An empty or null result disables the subtitle label instead of showing a blank line.
			if (!string.IsNullOrEmpty(str)) {
				this.subTitleLabel.enabled = true;
				this.subTitleLabel.text = str;
				this.subTitleLabel.effectColor = this.titleDataList[(int)type].subTitleEffectColor;
				this.subTitleLabel.gradientTop = this.titleDataList[(int)type].subTitleGradientTop;
				this.subTitleLabel.gradientBottom = this.titleDataList[(int)type].subTitleGradientBottom;
				this.subTitleLabel.fontSize = this.titleDataList[(int)type].subTitleFontSize;
			} else {
				this.subTitleLabel.enabled = false;
			}
		}
		if (this.backgroundObject != null) {
			this.backgroundObject.SetActive(this.titleDataList[(int)type].displayBackground);
		}
		this.PlayTweeners(100);
		// PlayerAttack plays no sound here.
		switch (type) {
		case TitleType.InputCommand:
			Ixrelin.Gui.Api.PlaySE(SoundEffectKind.system_se_player_phase, false);
			break;
		case TitleType.PlayerAttack:
			break;
		case TitleType.EnemyAttack:
			Ixrelin.Gui.Api.PlaySE(SoundEffectKind.system_se_enemy_phase, false);
			break;
		}
		this.step = Step.Show;
	}

	/// <summary>
	/// Unlike Show, this skips the bounds check, the sound and re-enabling the component. It always
	/// enables the subtitle with playerName, even when the name is empty.
	/// </summary>
	public void ShowPlayerTurn(string playerName) {
		base.gameObject.SetActive(true);
		base.transform.localScale = Vector3.one;
		this.titleType = TitleType.PlayerAttack;
		if (this.lineSprite != null) {
			this.lineSprite.color = this.titleDataList[(int)this.titleType].lineColor;
		}
		if (this.titleLabel != null) {
			Util.SetText(this.titleLabel, Util.GetGuiText(this.titleDataList[(int)this.titleType].titleText), true);
			this.titleLabel.effectColor = this.titleDataList[(int)this.titleType].titleEffectColor;
			this.titleLabel.gradientTop = this.titleDataList[(int)this.titleType].titleGradientTop;
			this.titleLabel.gradientBottom = this.titleDataList[(int)this.titleType].titleGradientBottom;
			this.titleLabel.fontSize = this.titleDataList[(int)this.titleType].titleFontSize;
		}
		if (this.subTitleLabel != null) {
			this.subTitleLabel.enabled = true;
			this.subTitleLabel.text = playerName;
			this.subTitleLabel.effectColor = this.titleDataList[(int)this.titleType].subTitleEffectColor;
			this.subTitleLabel.gradientTop = this.titleDataList[(int)this.titleType].subTitleGradientTop;
			this.subTitleLabel.gradientBottom = this.titleDataList[(int)this.titleType].subTitleGradientBottom;
			this.subTitleLabel.fontSize = this.titleDataList[(int)this.titleType].subTitleFontSize;
		}
		if (this.backgroundObject != null) {
			this.backgroundObject.SetActive(this.titleDataList[(int)this.titleType].displayBackground);
		}
		this.PlayTweeners(100);
		this.step = Step.Show;
	}

	/// <summary>
	/// Each case polls its group every frame and moves to the next group once none of its tweeners
	/// is still enabled.
	/// </summary>
	private void Update() {
		switch (this.step) {
		case Step.Show:
			if (!this.IsPlayingTweeners(100)) {
				this.PlayTweeners(102);
				this.step = Step.Loop;
			}
			break;
		case Step.Loop:
			if (!this.IsPlayingTweeners(102)) {
				this.PlayTweeners(101);
				this.step = Step.Hide;
			}
			break;
		case Step.Hide:
			if (!this.IsPlayingTweeners(101)) {
				this.Hide();
			}
			break;
		}
	}

	/// <summary>
	/// Per-type styling read by Show and ShowPlayerTurn. titleText and subTitleText are passed
	/// through GetGuiText, except the PlayerAttack subtitle. displayBackground switches
	/// backgroundObject on or off.
	/// </summary>
	[Serializable]
	public struct TitleData
	{
		public Color lineColor;

		public string titleText;

		public int titleFontSize;

		public Color titleEffectColor;

		public Color titleGradientTop;

		public Color titleGradientBottom;

		public string subTitleText;

		public int subTitleFontSize;

		public Color subTitleEffectColor;

		public Color subTitleGradientTop;

		public Color subTitleGradientBottom;

		public bool displayBackground;
	}

	public enum TitleType
	{
		InputCommand,
		PlayerAttack,
		EnemyAttack
	}

	private enum Step
	{
		None,
		Show,
		Loop,
		Hide
	}
}
