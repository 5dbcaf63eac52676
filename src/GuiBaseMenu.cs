/*
 * Base class for full-screen menus: it makes the product focusable at Init and skips the default
 * show action on start. On destruction it tells GuiManager that the previous menu has finished.
 * Tab buttons are enabled by default, and derived menus can turn them off by overriding
 * IsEnableTabButton.
 */
using UnityEngine;

using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Field;
using Ixrelin.Sound;


/// <summary>
/// 上からかぶせるような全画面表示のメニュー.
/// このクラスを継承すれば自動的にメニューをひらけます.
/// 下の階層にするので、多段にしようとしても注意してください。
/// </summary>
public class GuiBaseMenu : GuiProduct
{
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
	{
		base.Init(arg);
		m_bIsCanFocus			= true;
	}

	/// <summary>
	/// このメソッドが最初に呼び出される直前に呼び出される関数
	/// </summary>
	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction	= true;
		base.OnStartProduct();
	}

	/// <summary>
	/// プロダクト破棄時の処理
	/// </summary>
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// GuiManager is notified after the base teardown has run.
		GuiManager.Instance.SetPrevMenuFinish();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
	}

	/// <summary>
	/// 隠す初期化前の処理
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
	}

	//============================================================
	/// <summary>
	/// ユーザーがボタンを操作可能かどうか
	/// </summary>
	private bool	 _IsUserDisable()
	{
		return false;
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return true;
	}

	public override bool OnBackButtonClick()
	{
		return base.OnBackButtonClick();
	}
};
