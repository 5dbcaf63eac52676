/*
 * Shows a two-line cut-in banner with a sound effect and hides it on its own after a fixed delay.
 * ShowMessage fills the labels, starts the show animation and enters WaitShow. The update loop
 * then sums frame deltas until m_autoHideTimerEnd, starts hiding, and waits in WaitHide for the
 * hide loop before returning to None. HideMessage ends the wait early, and the query methods read
 * the same status.
 */
using UnityEngine;

using Ixrelin;
using Ixrelin.Common;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Sound;

public class GuiCutInMessage : GuiProduct
{
	enum Status
	{
		None = 0,
		WaitShow,
		WaitHide
	}
	
	private UILabel m_TextLabel;
	private UILabel m_SubLabel;

	private Status m_Status;
	private float m_autoHideTimer = 0.0f;
	/// <summary>
	/// Seconds spent in WaitShow before the message hides itself, compared against the summed
	/// GetDeltaTime values.
	/// </summary>
	private float m_autoHideTimerEnd = 3.0f;			//	自動でメッセージが消えるまでの時間

	protected override void OnStartProduct()
	{
		var layout = GetLayoutControl(0);
		if (layout) {
			m_TextLabel = Util.GetComponent<UILabel>(layout, "Label_Text0", true);
			m_SubLabel = Util.GetComponent<UILabel>(layout, "Label_Loc", true);
		}

		UIPanel panel = base.gameObject.AddComponent<UIPanel>();
		panel.depth = Util.GetCardDetailPanelDepthHigh();

		base.OnStartProduct();

		this.HideLayoutAutoDeActive = true;

		base.gameObject.SetActive(false);
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status) {
			case Status.WaitShow:
				m_autoHideTimer += Ixrelin.App.Api.GetDeltaTime();
				if (m_autoHideTimer >= m_autoHideTimerEnd) {
					m_autoHideTimer = 0.0f;
					ShowHideLayoutControl( false, false );
					m_Status = Status.WaitHide;
				}
				break;

			case Status.WaitHide:
				if (IsShowHideLoopLayoutControl(false)) {
					m_Status = Status.None;
				}
				break;
		}
	}

	public void ShowMessage(string textStr, string subStr = null)
	{
		if (m_TextLabel != null) {
			Util.SetText(m_TextLabel, Util.GetGuiText(textStr));
		}

		// A null or empty sub text deactivates the sub label instead of showing a blank line.
		if ( string.IsNullOrEmpty(subStr) ) {
			m_SubLabel.gameObject.SetActive (false);
		} else {
			m_SubLabel.gameObject.SetActive (true);
			Util.SetText(m_SubLabel, Util.GetGuiText(subStr));
		}

		ShowHideLayoutControl (true, false);

		// SE
		Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetResidentResourceName(), "system_se_gacha_obi", 1.0f, 0, 0, false, -1,1.0f);

		m_Status = Status.WaitShow;
	}

	public void HideMessage()
	{
		if (m_Status == Status.WaitShow) {
			m_autoHideTimer = 0.0f;
			ShowHideLayoutControl( false, false );
			m_Status = Status.WaitHide;
		}
	}

	public bool IsMessageShow()
	{
		// True only once the show animation has reached its loop, not while the banner is still
		// animating in.
		return m_Status == Status.WaitShow && IsShowHideLoopLayoutControl(true);
	}

	public bool IsMessageHiding()
	{
		return m_Status == Status.WaitHide;
	}

	public bool IsMessageHide(){ return m_Status == Status.None; }
}
