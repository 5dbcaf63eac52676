/*
 * Shows a short-lived label with a fixed text and a sound, then removes itself after a set time or
 * a click. The Init state creates the label control and starts its show. WaitShow waits for the
 * show to finish and starts a timer. WaitSelect adds time each frame until it exceeds the
 * configured display time. Hide starts the label's hide; WaitHide then destroys the label and
 * hides and destroys this product. Callers poll IsEnd.
 */
using Ixrelin.Gui;
using Ixrelin.Common;

public class GuiMissBoss : GuiProduct
{
	private Status m_Status = Status.Init;

	// Unity
	UnityEngine.GameObject _obj;
	private PreciseTime _timer;

	public bool IsEnd()
	{
		return m_Status == Status.End;
	}

	protected override void OnStartProduct()
	{
		// Turns on fall-through clicks with the mask at this product's sort depth, so a click
		// reaches OnFallThroughClick.
		this.SetupFallThroughClick(false);
		this.m_FallThroughCollisionMask.SetDepth((int)m_SortId);
		base.OnStartProduct();

	}

	//! 毎フレーム呼ばれる.
	protected override void OnUpdateProduct()
	{
		// Read on every frame but used only in WaitSelect, where it is added to the timer.
		PreciseTime _dt = Ixrelin.App.Api.GetPreciseTime();

		base.OnUpdateProduct();

		switch (m_Status) {
			case Status.Init:
				_obj = this.CreateControl(
					Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack,
					Ixrelin.Gui.GuiManager.ResidentResource.g_FieldEnemyVanishLabel.ToString(),
					"bossDisply",
					new GuiProduct.CreateControlInstanceArg(gameObject, 0)
					);

				var liteProduct = Util.GetProduct<GuiProduct>(_obj);

				UILabel[] uILabels = new UILabel[]{
				Util.GetComponent<UILabel>(_obj, "Label_Text"),
				};

				foreach (var uILabel in uILabels) {
					Util.SetText(uILabel, Util.GetGuiText("$field_info_47"), true);
				}

				// SEの再生。
				Ixrelin.Sound.Api.CreateSound(
					Ixrelin.Sound.SoundManager.SoundCategory.Gui,
					Ixrelin.Sound.Api.GetSoundResourceName("Resident"),
					"system_se_kyouteki_hazure",
					1.0f
					);
				liteProduct.ShowHideLayoutControl(true);
				m_Status = Status.WaitShow;
				break;
			case Status.WaitShow:
				var tmp_liteProduct = Util.GetProduct<GuiProduct>(_obj);
				if (tmp_liteProduct.IsShowHideLoopLayoutControl(true)) {
					// The timer starts at zero only once the show has finished, so the display
					// time excludes the show animation.
					_timer = new PreciseTime(0);
					m_Status = Status.WaitSelect;
				}
				break;
			case Status.WaitSelect:
				_timer += _dt;
				// The limit is the resident value MissBossDisplayTime, 2.0 seconds if it is
				// absent; the label hides once the time is strictly greater.
				if (_timer.GetSecond() > Ixrelin.Field.Api.GetResidentFloat("MissBossDisplayTime", 2.0f)) {
					m_Status = Status.Hide;
				}
				break;
			case Status.Hide:
				var _liteProduct = Util.GetProduct<GuiProduct>(_obj);
				_liteProduct.ShowHideLayoutControl(false);
				m_Status = Status.WaitHide;
				break;
			case Status.WaitHide:
				var tmp2_liteProduct = Util.GetProduct<GuiProduct>(_obj);
				// The label is destroyed through this product's own object only after its hide
				// loop is reached; then this product hides with destroy-on-hide set.
				if (tmp2_liteProduct.IsShowHideLoopLayoutControl(false)) {
					tmp2_liteProduct.SetHideDestroy(true);
					Util.GetProduct<GuiProduct>(gameObject).DestroyControl(tmp2_liteProduct.name);
					_obj = null;
					SetHideDestroy(true);
					Hide();
					m_Status = Status.End;
				}
				break;
			case Status.End:
				break;

		}
	}

	/// <summary>
	/// A click during WaitSelect skips the rest of the wait; clicks in any other state are ignored.
	/// </summary>
	protected override void OnFallThroughClick()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : "");

		switch (m_Status) {
			case Status.WaitSelect:
				m_Status = Status.Hide;
				break;
		}
	}

	private enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	};
}
