/*
 * Shows the daily-mission window as a modal step machine driven by the per-frame update. Check
 * reads the EnableDailyMission story flag and jumps to Finish when it is off. Create plays the pop
 * sound, builds the window layout, wires its OK button and fills it through
 * GuiMainMenu.SetupDailyMission. After the show loop the window waits in WaitSelect for OK or
 * back, then hides, deactivates the window and hides itself. Subclasses swap the sound and
 * _IsClear to get the cleared version, which adds an effect and counts up the granted rewards.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Sound;
using static Ixrelin.Gui.Constants;
using Ixrelin;
using Ixrelin.Field;
using Ixrelin.Db;
using Ixrelin.Zone;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;
using Ixrelin.Common;

public class GuiDailyMission : GuiProduct
{
	public class Param
	{
		/// <summary>
		/// Key count shown in the window, passed unchanged to SetupDailyMission.
		/// </summary>
		public uint keyCount;
	}
	
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public Param m_Param;
		
		/// <summary>
		/// The window is created at the MessageBox sort order.
		/// </summary>
		public CreateInstanceArg(Param param) : base(Ixrelin.Gui.Constants.SortId.MessageBox, null, null)
		{
			m_Param = param;
		}
	}
	enum Status
	{
		Check,
		Create,		//	モーダル表示生成
		WaitShow,	//	表示物インスタンス化チェック
		WaitSelect,	//	選択待ち
		Hide,		//	非表示開始
		WaitHide,	//	非表示完了待ち
		Finish,		//	UI終了
		End
	}
	Status m_Status;
	Param m_Param;
	
	UISprite m_Sprite;
	UILabel m_LabelTitle;
	UILabel m_LabelDesc;
	GameObject _obj;
	
	GuiText m_DescText = new GuiText();
	
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		// The cast assumes tag is this class's CreateInstanceArg; any other argument type throws
		// InvalidCastException.
		var arg = (CreateInstanceArg)tag;
		base.Init(arg);
		m_Param = arg.m_Param;
		
		m_bIsCanFocus = true;
	}
	
	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}
	
	/// <summary>
	/// These are virtual hooks. The base plays the pop sound and grants nothing, while
	/// GuiDailyMissionClear returns the clear sound and true.
	/// </summary>
	protected virtual string _GetShowSeResourceName()	{	return "system_se_dailymission_pop";	}
	protected virtual bool _IsClear()					{	return false;	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch(m_Status )
		{
			case Status.Check:
			{
				if(Ixrelin.Db.Api.IsStoryFlag("EnableDailyMission"))
				{
					m_Status = Status.Create;
				}
				else
				{
					m_Status = Status.Finish;
				}
			}
			break;
			
			case Status.Create:
			{
				Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName( "Resident" ),
				                      _GetShowSeResourceName(), 1.0f, 0, 0, false, -1, 1.0f );
				
				// The window is created with this object as its parent argument. Every later step
				// reuses _obj to drive and query the window's show/hide animation.
				_obj = this.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldDailyMissionWindow.ToString(), "DailyMission", new CreateControlInstanceArg(this.gameObject));
				GuiProduct product = Util.GetProduct<GuiProduct>(_obj);
				product.SetupShowHideLayoutControl(false);
				product.ShowHideLayoutControl(true, false);

				var ok = product.GetLayoutControl("UniqueName_03");
				// OK calls __OnClickOK on this object and uses the shared OK text.
				GameObject b = Util.SetUpButton(ok, this.gameObject, "__OnClickOK" , Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Constants.TextLabel.OK).GetText(), "Button");
				if(b)
				{
					Util.SetUpButtonSE(b, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
				}
				
				var head = product.GetLayoutControl("UniqueName");
				UILabel header = Util.GetComponent<UILabel>(head, "Label_header");

				var info = product.GetLayoutControl("UniqueName_05");
				UILabel title = Util.GetComponent<UILabel>(info, "Label_Title3");
 
				UILabel clearLabel = Util.GetComponent<UILabel>(info, "Label_Clear");
				UILabel keyLabel = Util.GetComponent<UILabel>(info, "Label_Text");
				UILabel accomplishment = Util.GetComponent<UILabel>(info, "Label_Text2");
				UILabel slash = Util.GetComponent<UILabel>(info, "Label_Slash");
				Util.SetText(slash, Ixrelin.Gui.Util.GetGuiText("$level_slash") );

				UISlider accomplishmentBar = Util.GetComponent<UISlider>(info, "Control - Simple Progress Bar");

				var reward = product.GetLayoutControl("Reward");
				var key = product.GetLayoutControl("Sekiban");

				//最大で4個
				UISprite[] rewardIcon = new UISprite[]{
					Util.GetComponent<UISprite>(reward,"Sprite_Icon1"),
					Util.GetComponent<UISprite>(reward,"Sprite_Icon3"),
					Util.GetComponent<UISprite>(reward,"Sprite_Icon2"),
					Util.GetComponent<UISprite>(reward,"Sprite_Icon4")
				};

				UILabel[] rewardValue = new UILabel[]{
					Util.GetComponent<UILabel>( rewardIcon[0].gameObject, "Label" ),
					Util.GetComponent<UILabel>( rewardIcon[1].gameObject, "Label" ),
					Util.GetComponent<UILabel>( rewardIcon[2].gameObject, "Label" ),
					Util.GetComponent<UILabel>( rewardIcon[3].gameObject, "Label" )
				};
				
				UILabel gotLabel = Util.GetComponent<UILabel>(reward, "Label_Title");
				UILabel getLabel = Util.GetComponent<UILabel>(reward, "Label_Get");

				UILabel keyNum = Util.GetComponent<UILabel>(key, "Label_Num");
				UILabel keyX = Util.GetComponent<UILabel>(key, "Label_x");
				UILabel keyTitle = Util.GetComponent<UILabel>(key, "Label_Title");

				// Nulls fill the parameters this layout has no widget for. The key count comes
				// from the creation parameter.
				GuiMainMenu.SetupDailyMission( header, title, keyLabel, accomplishment, 
				                      accomplishmentBar, clearLabel, 
				                      null, null,
				                      keyNum, keyX,
				                      null, keyTitle, m_Param.keyCount,
				                      
				                      gotLabel,
				                      rewardIcon,
				                      rewardValue,
				                      getLabel
				);

				if(_IsClear())
				{
					Ixrelin.Effect.Api.CreateMenuEffect( Ixrelin.Effect.Constants.MenuEffectResident.m_housyu_002, Util.ConvRangeZeroToOne( Vector2.zero )  );
				}
				
				
				// Turns off fall-through clicks, so a tap outside the window does not close it.
				base.SetupFallThroughClick(false);
				m_Status = Status.WaitShow;
			}
			break;
			
			case Status.WaitShow:
			{
				var p = Util.GetProduct<GuiProduct>(_obj);
				
				if(p.IsShowHideLoopLayoutControl(true))
				{
					// 待受付へ
					m_Status = Status.WaitSelect;
				}
			}
			break;
			
			// 選択済み( Userからの発生物も含む )
			case Status.WaitSelect:
			{
			}
			// Nothing happens per frame in WaitSelect; __OnClickOK moves the state to Hide.
			break;
			
			case Status.Hide:
			{
				var p = Util.GetProduct<GuiProduct>(_obj);
				p.ShowHideLayoutControl(false, false);
				m_Status = Status.WaitHide;
			}
			break;
			
			case Status.WaitHide:
			{
				var p = Util.GetProduct<GuiProduct>(_obj);
				if(p.IsShowHideLoopLayoutControl(false))
				{
					Util.SetActive(_obj, false);
					m_Status = Status.Finish;
				}
			}
			break;
			
			case Status.Finish:
			{
				// End then idles, so Hide is called only once.
				m_bHideDestroy = true;
				Hide();
				m_Status = Status.End;
				break;
			}
			
			case Status.End:
			default:
				break;
		}
	}
	
	public override bool OnAndroidBackButtonClick()
	{
		// Keeps the base result and claims the press only in WaitSelect, where it acts as OK.
		bool bIsConsumption = base.OnAndroidBackButtonClick();
		
		switch( m_Status )
		{
			// 選択済み
			case Status.WaitSelect:
			{
				__OnClickOK();
				bIsConsumption = true;		// 処理が終わったので外部イベントを抑止
				break;
			}
		}
		return bIsConsumption;
	}
	
	public override bool IsEnableTabButton( ref bool bEnableCollision )
	{
		// Tab buttons stay disabled while this window exists, and bEnableCollision is left as
		// passed.
		return false;
	}

	void __OnClickOK()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickOK" : "" );
	 
		// Clicks before the window has finished showing, or after OK, are ignored.
		if(m_Status != Status.WaitSelect)	return;
		
		//報酬付与
		if(_IsClear())
		{
			uint stoneCount = 0;
			uint gilCount = 0;
			// Sums counts by item type id: 3 adds to stones and 2 adds to gil. For example, ids
			// {3,2,3} with counts {5,100,10} give 15 stones and 100 gil.
			for(int i=0; i<DbManager.Instance.dailyMissionItem.Length; ++i)
			{
				if(DbManager.Instance.dailyMissionItem[i] == 3)
				{
					stoneCount+= (uint)DbManager.Instance.dailyMissionItemCount[i];
				}
				else if(DbManager.Instance.dailyMissionItem[i] == 2)
				{
					gilCount+= (uint)DbManager.Instance.dailyMissionItemCount[i];
				}
			}
			
			var fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
			// Each gain is added to the current count-up target rather than the displayed value,
			// so it stacks on a count-up in progress. A zero total starts no count-up.
			if(stoneCount > 0)
				fieldMenu.SetCountup(GuiFieldMenu.CountupType.MagicStone, fieldMenu.GetCountupTarget(GuiFieldMenu.CountupType.MagicStone)+stoneCount, 1.0f);
			if(gilCount > 0)
				fieldMenu.SetCountup(GuiFieldMenu.CountupType.Gil, fieldMenu.GetCountupTarget(GuiFieldMenu.CountupType.Gil)+gilCount, 1.0f);
		}
		
		m_Status = Status.Hide;
	}
}
