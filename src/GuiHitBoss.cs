/*
 * Shows a label control that repeats one text in four labels, then hides it and destroys both it
 * and this product. A non-negative display time hides it automatically after that many seconds and
 * enables fall-through click handling. A negative time keeps it in WaitCinema until SetHideStatus
 * is called. Callers poll IsEnd to learn when the hide has finished.
 */
using UnityEngine;

public class GuiHitBoss : GuiProduct {
	private enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		WaitCinema,
		Hide,
		WaitHide,
		End,		//終了
	} 
	
	/// <summary>
	/// Arguments read by Init; CreateArg builds them and returns them as the base type.
	/// </summary>
	private class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public readonly string m_LabelId;
		public float m_WaitTime;
		public	CreateInstanceArg(string labelId, float waitTime)
		{
			m_LabelId = labelId;
			m_WaitTime = waitTime;
		}
	}
	
	private Status				m_Status;
	private GameObject			_obj;
	private Ixrelin.Common.PreciseTime _timer;
	
	/// <summary>
	/// Default label and time, kept when Init gets arguments of another type. An empty label id
	/// also keeps the default label.
	/// </summary>
	private string	m_LabelId = "$field_info_46";//敵が接近している.
	private float	m_DisplayTime     = 3.0f;
	
	public static Ixrelin.Gui.Api.CreateInstanceArg CreateArg(string labelId, float waitTime)
	{
		return new CreateInstanceArg(labelId, waitTime);
	}
	public bool IsEnd()
	{
		return (m_Status == Status.End);
	}
	
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg) {
		base.Init(arg);
		var info = arg as CreateInstanceArg;
		if (info != null)
		{
			if (!string.IsNullOrEmpty(info.m_LabelId))
			{
				m_LabelId = info.m_LabelId;
			}
			m_DisplayTime = info.m_WaitTime;
		}
	}
	
	protected override void OnStartProduct() {
		// A negative display time skips fall-through click setup.
		if(m_DisplayTime >= 0.0f)
		{
			SetupFallThroughClick(false);
			m_FallThroughCollisionMask.SetDepth((int)m_SortId);
		}
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct() {
		// Read before the base update; in WaitSelect this value is added to _timer every frame.
		Ixrelin.Common.PreciseTime currentTime = Ixrelin.App.Api.GetPreciseTime();
		base.OnUpdateProduct();
		
		switch (m_Status)
		{
			case Status.Init:
				_obj = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_FieldEnemyArrivalLabel.ToString(), "bossDisply", new CreateControlInstanceArg(this.gameObject, 0));
				
				var enemyArrivalLabel        = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_obj);
				UILabel[] textObjs = {
					Ixrelin.Gui.Util.GetComponent<UILabel>(_obj, "Label_Text0"),
					Ixrelin.Gui.Util.GetComponent<UILabel>(_obj, "Label_Text1"),
					Ixrelin.Gui.Util.GetComponent<UILabel>(_obj , "Label_Text2"),
					Ixrelin.Gui.Util.GetComponent<UILabel>(_obj, "Label_Text3"),
				};
				foreach(var textObj in textObjs)
				{
					Ixrelin.Gui.Util.SetText(textObj, Ixrelin.Gui.Util.GetGuiText(m_LabelId));
				}
				enemyArrivalLabel.ShowHideLayoutControl(true);
				
				m_Status = Status.WaitShow;
				break;
			case Status.WaitShow:
				var prd = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_obj);
				if(prd.IsShowHideLoopLayoutControl(true))
				{
					// Resets the timer to zero before counting against m_DisplayTime.
					if(m_DisplayTime >= 0)
					{
						// 入力を待つ.
						_timer = new Ixrelin.Common.PreciseTime(0L);
						m_Status = Status.WaitSelect;
					}
					else
					{
						m_Status = Status.WaitCinema;
					}
				}
				break;
			case Status.WaitSelect:
				_timer = _timer + currentTime;
				// Example: with m_DisplayTime 3.0, hiding starts on the first frame the
				// accumulated time goes past 3 seconds.
				if(_timer.GetSecond() > m_DisplayTime) 
				{
					m_Status = Status.Hide;
					break;
				}
				break;
			case Status.WaitCinema:
				break;
			case Status.Hide:
				var prd2 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_obj);
				prd2.ShowHideLayoutControl(false);
				m_Status = Status.WaitHide;
				break;
			case Status.WaitHide:
				var prd3 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_obj);
				// Once the label has finished hiding, destroys the child control, marks this
				// product to be destroyed on hide, hides it and ends.
				if(prd3.IsShowHideLoopLayoutControl(false))
				{
					prd3.SetHideDestroy(true);
					Ixrelin.Gui.Util.GetProduct<GuiProduct>(this.gameObject).DestroyControl(prd3.name);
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

	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty);
	}
	
	
	/// <summary>
	/// Has effect only for a negative display time; timed instances hide on their own and ignore
	/// this call.
	/// </summary>
	public void SetHideStatus()
	{
		if(m_DisplayTime < 0)
		{
			m_Status = Status.Hide;
		}
	}
}
