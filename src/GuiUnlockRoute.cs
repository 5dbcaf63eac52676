/*
 * Shows the route-unlocked message and closes it after a configured time or a tap, then exits the
 * battle result. Init sets the text, and WaitShow waits for the show loop before starting a timer.
 * WaitSelect adds each frame's time until it passes "UnlockDisplayTime" (default 3 seconds) or a
 * tap arrives. Hide and WaitHide then hide the product and mark it for destruction.
 * ExitBattleResult is called once the hide finishes.
 */
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using UnityEngine;
using Random = System.Random;
using Ixrelin.Sound;
using Ixrelin.App;
using Ixrelin.Battle;
using Ixrelin.Common;

public class GuiUnlockRoute : GuiProduct 
{
	#region -Enum
	enum LayoutControl {
		Title = 0,
		GetItem,
		Card,
		Treasure,
		BattleCount,
		Max,
	}

	enum Status {
		Init,			// 初期化中。
		ShowTreasure,	// 宝箱を表示。
		WaitShow,		// 表示終了待ち。
		WaitSelect,		// 選択待ち。
		Hide,			// 終了中。
		WaitHide,		// 終了待ち。
		End,			// 終了。
	}
	#endregion

    #region -Private
    private PreciseTime _timer;
	private Status		m_Status;
    #endregion

    #region -Unityイベント
    /// <summary>
    /// 起動時の処理を行います。
    /// </summary>
    protected override void OnStartProduct()
    {
        SetupFallThroughClick(false);

        // The fall-through click mask takes its depth from this product's sort id.
        m_FallThroughCollisionMask.SetDepth((int)m_SortId);

        base.OnStartProduct();
    }
    /// <summary>
    /// 更新処理を行います。
    /// </summary>
    protected override void OnUpdateProduct()
    {
        // 経過時間取得。
        PreciseTime lo_Offset = Ixrelin.App.Api.GetPreciseTime();

 		base.OnUpdateProduct();
	
		switch( m_Status )
		{
			case Status.Init:
			{
				UILabel lo_Label = Util.GetComponent<UILabel>(gameObject, "Label_Text", false);
				Util.SetText(lo_Label, Util.GetGuiText(TextLabel.UnlockRoute), true);
				m_Status = Status.WaitShow;
				break;
			}
            case Status.WaitShow:
            {
				if(IsShowLoop == true)
                {
                    _timer = new PreciseTime(0);
                    m_Status = Status.WaitSelect;
                }
				break;
			}
			case Status.WaitSelect:
            {
                _timer += lo_Offset;
                // With the default of 3, the state moves on the first frame whose accumulated time
                // exceeds 3 seconds.
                if(Ixrelin.Field.Api.GetResidentFloat("UnlockDisplayTime",3) < _timer.GetSecond())
                {
                    m_Status = Status.Hide;
                }
				break;
			}
			case Status.Hide:
			{
				Hide();
				m_Status = Status.WaitHide;
				break;
			}
			case Status.WaitHide:
			{
				if(IsHideLoop == true)
				{
					m_bHideDestroy = true;
					m_Status = Status.End;

                    // This runs only once, because the status moves to End in the same step.
                    Ixrelin.Battle.Api.ExitBattleResult();
                }
				break;
			}
		}
	}
    #endregion

    #region -イベント
    /// <summary>
    /// 画面に対して指をタップしたタイミングで呼び出されます。
    /// </summary>
    protected override void OnFallThroughClick()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty);
        // A tap counts only in WaitSelect, where it cuts the remaining display time short.
        if(m_Status == Status.WaitSelect)
        {
            m_Status = Status.Hide;
            return;
        }
    }
    #endregion
}
