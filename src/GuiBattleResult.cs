/*
 * Shows the battle result and waits for its show animation. It then counts down
 * BattleResultWaitTime (default 1.0 s) and hides once the time is up, GDC mode is off and the
 * battle manager is no longer busy with the result; a tap during WaitSelect hides it at once.
 * After hiding, it notifies the battle module and waits for the hide and the battle menu to
 * finish. Outside menu-test mode it then exits the result.
 */
using Ixrelin.App;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Network;


/// <summary>
/// バトル結果表示メニュー項目派生クラス
/// </summary>
public class GuiBattleResult : GuiProduct
{
	// レイアウトコントロール.
	enum LayoutControl
	{
		Title = 0,
		GetItem,
		Card,
		Treasure,
		BattleCount,
		Max
	};

	// ステータス
	private enum Status
	{
		Init = 0,
		ShowTreasure,
		WaitShow,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}

	// ステータス
	private Status					m_Status				= Status.Init;
	private PreciseTime _timer;

	/// <summary>
	/// プロダクト開始時の処理
	/// </summary>
	protected override void OnStartProduct()
	{
		SetupFallThroughClick(false);							// タップ抑制しない
		// 表示優先度設定
		m_FallThroughCollisionMask.SetDepth((int)m_SortId);

		base.OnStartProduct();
	}


	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdateProduct()
	{
		PreciseTime time_gain = Ixrelin.App.Api.GetPreciseTime();
		base.OnUpdateProduct();

		switch( m_Status )
		{
		case Status.Init:
			m_Status = Status.WaitShow;
			break;

		case Status.WaitShow:
			if( IsShowLoop )
			{
				_timer = new PreciseTime(Ixrelin.Field.Api.GetResidentFloat("BattleResultWaitTime", 1.0f));
				m_Status = Status.WaitSelect;
			}
			break;
			
		case Status.WaitSelect:
			// Each frame's precise time is subtracted, so the countdown follows real elapsed time.
			_timer -= Ixrelin.App.Api.GetPreciseTime();

			if( !Ixrelin.App.Api.IsGDCMode() && !BattleManager.Instance.OnBattleResult() && _timer.Get() < 0 )
			{
				m_Status = Status.Hide;
			}
			break;

		case Status.Hide:
			Hide();
			// Hide and the battle-end notice happen in the same frame, and WaitHide then polls
			// until both finish.
			Ixrelin.Battle.Api.BattleResultEnd();
			m_Status = Status.WaitHide;
			break;

		case Status.WaitHide:
			if( IsHideLoop && Ixrelin.Gui.Api.IsBattleMenuFinish() )
			{
				m_bHideDestroy = true;
				m_Status = Status.End;

				// In menu-test mode the battle exit is skipped.
				if(!GuiManager.Instance.IsMenuTest)
				{
					Ixrelin.Battle.Api.ExitBattleResult();
				}
				
			}
			break;
		}


	}



	/// <summary>
	/// ユーザーがメニューの機能以外を操作するとコールされる．
	/// </summary>
	protected override void OnFallThroughClick()
	{
		Util.ConsoleLog((!MainLoop.IsTTY())? string.Empty : "__OnFallThroughClick");
		switch( m_Status ) {
		case Status.WaitSelect:
			// ボタンを押したらエリア移動
			m_Status = Status.Hide;
			break;
		}
	}
};
