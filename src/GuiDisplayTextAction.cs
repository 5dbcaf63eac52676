/*
 * Shows the current action camera's action name as a title banner, holds it for a configured time,
 * then hides it. The per-frame step machine creates the title layout in Init and waits for its
 * show loop. In WaitSelect it compares the timer with the DisplayTextActionTime resident value,
 * passing 3.0 as the fallback. It then plays the hide animation and marks itself for destruction.
 * A screen tap during WaitSelect jumps straight to Hide.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Sound;
using static Ixrelin.Gui.Constants;
using Ixrelin;
using Ixrelin.Common;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;
using Ixrelin.Field;
using Ixrelin.Zone;

public class GuiDisplayTextAction : GuiProduct
{
	enum Status
	{
		Init,
		WaitShow,					// 表示待ち
		WaitSelect,					// 表示時間待ち
		Hide,						// 非表示通知
		WaitHide,					// 非表示待ち
		End
	}
	Status m_Status;

	GameObject	_object;
	PreciseTime _timer;
	
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		base.Init(tag);
	}
	
	protected override void OnStartProduct()
	{
		// Skips the base show action; the title layout's own show/hide drives what appears.
		m_bIsSkipShowAction = true;

		// タップで消えるのをやめる
		this.SetupFallThroughClick(false);
		// Places the fall-through mask at this product's sort depth.
		m_FallThroughCollisionMask.SetDepth( (int)m_SortId );

		base.OnStartProduct();
	}
	
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		PreciseTime currentTime = Ixrelin.App.Api.GetPreciseTime();
		
		switch( m_Status )
		{
			case Status.Init:
			{

				_object = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldColosseumTitleLabel, 
				                        "DisplayTextAction", new CreateControlInstanceArg(base.gameObject) );
				var p = Util.GetProduct<GuiProduct>(_object);
				p.SetupShowHideLayoutControl(false);
				
				var a = Ixrelin.Zone.Api.GetCurrentActionCamera();
				var title = p.GetLayoutControl("title");
				// All four title labels receive the same text in the loop below.
				UILabel[] titles = new UILabel[]{
					Util.GetComponent<UILabel>(title,"Label_Text0"),
					Util.GetComponent<UILabel>(title,"Label_Text1"),
					Util.GetComponent<UILabel>(title,"Label_Text2"),
					Util.GetComponent<UILabel>(title,"Label_Text3"),
				};

				string addName = Ixrelin.Gui.Util.GetGuiText (a.GetElementAction ().GetActionName ()).GetText();
				// For the SpecificJob type, the action name is a format string whose {0} gets the
				// current deck's main job name. Other types use the name as is.
				switch (((Ixrelin.Field.ActionInfo.Type)a.GetElementAction().GetActionType()).ToString()) {
					case "SpecificJob":
						addName = string.Format(addName,Ixrelin.Gui.Util.GetGuiText (Ixrelin.Gui.Util.GetJobTypeTextId (Ixrelin.App.Api.GetMainJobTypeCurrentDeck ())).GetText());
						break;
				}

				for(int i = 0; i < titles.Length;++i)
				{
					Util.SetText (titles [i], Ixrelin.Gui.Util.GetGuiText(addName));
				}
				
				// メニュー音
				if( string.IsNullOrEmpty(a.GetElementAction().GetTriggerSoundName() ) == false) {

					// Plays only when the action names a trigger sound.
					Ixrelin.Sound.Api.CreateSound( 
					                Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName( "Resident" ), a.GetElementAction().GetTriggerSoundName(), 1.0f, 0, 0, false, -1, 1.0f );		
				}

				p.ShowHideLayoutControl(true, false);
				
				m_Status = Status.WaitShow;
			}
			break;
			
			case Status.WaitShow:
			{
				var p = Util.GetProduct<GuiProduct>(_object);
				if(p.IsShowHideLoopLayoutControl(true))
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;

			case Status.WaitSelect:
			{
				_timer += currentTime;

				if( _timer.GetSecond() > Ixrelin.Field.Api.GetResidentFloat( "DisplayTextActionTime" , 3.0f )  )
				{
					m_Status = Status.Hide;
				}
			}
			break;

			case Status.Hide:
			{
				var p = Util.GetProduct<GuiProduct>(_object);
				p.ShowHideLayoutControl(false, false);

				m_Status = Status.WaitHide;
			}
			break;
			
			case Status.WaitHide:
			{
				var p = Util.GetProduct<GuiProduct>(_object);
				if(p.IsShowHideLoopLayoutControl(false))
				{
					// Once the title finishes hiding, sets the base status to HideLoop directly
					// together with the hide-destroy flag.
					m_BaseStatus = BaseStatus.HideLoop;
					m_bHideDestroy = true;
					m_Status = Status.End;
				
				}
			}
			break;

			
			case Status.End:
			default:
			break;
		}


	}

	// user操作を抑止するか？
	private bool _IsUserDisable()
	{
		// User input is allowed only in WaitSelect, while the title is fully shown.
		if (m_Status != Status.WaitSelect)
		{
			return true;	// user操作不可
		}
		
		return false;
	}
	
	// 画面タップ（消滅）
	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFallThroughClick" : "" );
		
		// user操作 抑止
		if (m_Status != Status.WaitSelect)
		{
			return;
		}
			
		// A tap while the title is fully shown ends the hold early and starts hiding.
		m_Status = Status.Hide;
	}
}
