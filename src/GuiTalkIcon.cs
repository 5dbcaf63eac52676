/*
 * Shows a tappable "talk" icon over an actor in the field, fading it in while the player, or the
 * effect camera if no player actor exists, is within a configured distance. CreateInstance builds
 * the icon from the resident balloon resource under a name derived from the actor's name, and
 * DestroyInstance finds it again by that same name. The first update after Init wires up the
 * collider, sprite, label and click handler and hides the icon. Each later Idle update fades it
 * and pins it to the actor's named child transform on screen. A tap reaches the field as a talk
 * event only after a chain of state checks passes.
 */
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using UnityEngine;
using Random = System.Random;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;
using Ixrelin.App;
using Api = Ixrelin.Gui.Api;
using Constants = Ixrelin.Gui.Constants;

public class GuiTalkIcon : GuiProduct
{
	/// <summary>
	/// Carries the actor to talk to and the name of the child element under that actor that the
	/// icon follows on screen.
	/// </summary>
	public class Param
	{
		public GameObject m_Actor;
		public string m_strElement;

		public Param(
			GameObject actor,
			string strElement
		)
		{
			m_Actor = actor;
			m_strElement = strElement;
		}
	}

	/// <summary>
	/// Fixes the sort id to TalkIcon and carries the Param through Api.CreateInstance to Init,
	/// which recovers it by casting.
	/// </summary>
	public class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param m_Param;

		public CreateInstanceArg(
			Param param
		) : base(SortId.TalkIcon, null, null)
		{
			m_Param = param;
		}
	}

	private enum Status
	{
		Init,
		Idle,
		End,
	}

	/// <summary>
	/// Starts at Init, the enum's default value, so the first update runs the one-time setup.
	/// </summary>
	private Status m_Status;
	private Param m_Param;
	private const float LIMIT_TALK_DISTANCE = 1.0f;
	private const float FADE_TIME = 0.25f;
	private const float FADE_SPEED = 4.0f;
	private Transform m_BindTransform;
	private UISprite m_Sprite;
	private UILabel m_Label;
	private BoxCollider m_Collider;

	/// <summary>
	/// Default visible range, replaced at setup by the resident value "TalkIconVisibleDistance"
	/// when one is provided.
	/// </summary>
	private float m_VisibleDistance = 10.0f;
	/// <summary>
	/// Starts huge so the icon fades out until a real distance is measured, and keeps its last
	/// value on frames when the bind transform is missing.
	/// </summary>
	private float m_CameraDistance = 100000.0f;

	/// <summary>
	/// CreateInstance and DestroyInstance both use this name, so two actors with the same name
	/// share one lookup name.
	/// </summary>
	private static string _CreateName(GameObject actor)
	{
		return "__TalkIcon:" + actor.name;
	}
	public static void CreateInstance(GameObject actor, string strElement)
	{
		var lo_Arg = new CreateInstanceArg(new Param(actor, strElement));
		lo_Arg.m_AddComponentType = typeof(GuiTalkIcon);
		Api.CreateInstance(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_NpcBaloonPop.ToString(), _CreateName(actor), lo_Arg);
	}
	/// <summary>
	/// Does nothing when no icon with the actor's derived name can be found.
	/// </summary>
	public static void DestroyInstance(GameObject actor)
	{
		var lo_Obj = Api.FindGameObject(_CreateName(actor));
		var lo_Icon = Util.GetProduct<GuiTalkIcon>(lo_Obj);
		if(lo_Icon == null) { return; }
		lo_Icon.SetupDestroy();
	}

	/// <summary>
	/// Init expects this file's CreateInstanceArg; with any other type, `as` yields null, and
	/// reading m_Param from it throws.
	/// </summary>
	public override void Init(Api.CreateInstanceArg tag)
	{
		var lo_Arg = tag as CreateInstanceArg;
		base.Init(lo_Arg);
		this.m_Param = lo_Arg.m_Param;
		this.SkipShowAction = true;
	}
	/// <summary>
	/// The icon is destroyed once it is hidden. Moving to End stops the Idle updates and makes
	/// __OnClickIcon return early.
	/// </summary>
	public void SetupDestroy()
	{
		this.SetHideDestroy(true);
		this.Hide();
		this.m_Status = Status.End;
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status)
		{
			case Status.Init:
			{
				this.m_Collider = Util.GetComponent<BoxCollider>(this.gameObject, "Splite_Pop", true);
				this.m_Collider.center = new Vector3(0, -40, 0);
				this.m_Collider.size = new Vector3(200, 240, 0);
				this.m_VisibleDistance = Ixrelin.Field.Api.GetResidentFloat("TalkIconVisibleDistance", this.m_VisibleDistance);
				// Each Idle frame uses this transform both to measure distance and to place the
				// icon on screen.
				this.m_BindTransform = Util.FindAllChildren(this.m_Param.m_Actor , this.m_Param.m_strElement, false);
				this.m_Sprite = this.gameObject.GetComponentInChildren<UISprite>();
				this.m_Label = Util.GetComponent<UILabel>(this.gameObject, "Label_word", false);
				Util.SetText(this.m_Label, Util.GetGuiText("$field_info_49"), true);

				// イベントを追加
				UIButtonMessage lo_UIButtonMessage = this.m_Sprite.gameObject.AddComponent<UIButtonMessage>();
				lo_UIButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
				lo_UIButtonMessage.target = this.gameObject;
				lo_UIButtonMessage.functionName = "__OnClickIcon";

				// 押下色を通常色にする 
				UIButton lo_UIButton = this.m_Sprite.gameObject.GetComponent<UIButton>();
				// Setting the pressed colour equal to the default colour keeps the sprite from
				// tinting while it is pressed.
				lo_UIButton.pressed = lo_UIButton.defaultColor;

				// 非表示にする
				this.m_Sprite.alpha = 0.0f;
				Util.SetEnable(this.m_Sprite, false);
				Util.SetEnable(this.m_Label, false);
				this.m_Status = Status.Idle;
				break;
			}
			case Status.Idle:
			{
				if (GuiManager.Instance.EnableTalkIcon == true)
				{
					Vector3 lo_CameraPos = Vector3.zero;
					// The reference position is the player actor if one is found, otherwise the
					// effect camera if one exists, otherwise the world origin.
					AppActor lo_Player = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());
					if (lo_Player != null)
					{
						lo_CameraPos = lo_Player.getGameObject().transform.position;
					}
					else if ((bool)EffectManager.Instance.EffectCamera)
					{
						lo_CameraPos = EffectManager.Instance.EffectCamera.transform.position;
					}
					if ((bool)this.m_BindTransform)
					{
						var lo_VecLength = lo_CameraPos - this.m_BindTransform.position;
						this.m_CameraDistance = lo_VecLength.magnitude;
					}

					// With a visible range of 10, a distance of 8 fades the icon in and a distance
					// of 12 fades it out.
					if (this.m_CameraDistance < this.m_VisibleDistance)
					{
						this._UpdateAlpha(true);
					}
					else
					{
						this._UpdateAlpha(false);
					}
				}
				else
				{
					this._UpdateAlpha(false);
				}
				// The on-screen placement result enables or disables the sprite and label
				// regardless of their alpha.
				bool lb_IsEnableGui = Util.SetTransformGuiPos(this.gameObject, this.m_BindTransform, Vector3.zero, new Vector2(0, 0));
				Util.SetEnable(this.m_Sprite, lb_IsEnableGui);
				Util.SetEnable(this.m_Label, lb_IsEnableGui);
				break;
			}
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Alpha changes by 4 per second. At a delta of 0.02 s it moves 0.08 per frame, so a full fade
	/// takes 0.25 s. Clamp01 lets the alpha land on exactly 1.0, which is the only value that makes
	/// the icon clickable.
	/// </summary>
	private void _UpdateAlpha(bool bIsShow)
	{
		var lf_Alpha = FADE_SPEED * Api.GetDeltaTime() * (bIsShow == true ? 1 : -1);
		this.m_Sprite.alpha = Mathf.Clamp01(this.m_Sprite.alpha + lf_Alpha);
		this.m_Collider.enabled = (this.m_Sprite.alpha == 1.0f);
	}
	/// <summary>
	/// Invoked by the UIButtonMessage added at setup. Each guard, in order, returns early: not
	/// Idle, not fully faded in, clicks blocked, maintenance region, menu not in FieldIdle, and
	/// raid region with the main menu's tab click unavailable.
	/// </summary>
	private void __OnClickIcon()
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickIcon()" : string.Empty);
		if (this.m_Status != Status.Idle)
		{
			Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 1" : string.Empty);
			return;
		}
		if (this.m_Collider.enabled == false)
		{
			Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 2" : string.Empty);
			return;
		}
		if (Api.IsClickable() == false)
		{
			Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 3" : string.Empty);
			return;
		}
		if (Ixrelin.Db.Api.IsMaintenanceRegion(Ixrelin.Db.Api.GetRegion()) == true)
		{
			Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 4" : string.Empty);
			return;
		}
		if (GuiManager.Instance.menuMode != GuiManager.MenuMode.FieldIdle)
		{
			Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 5" : string.Empty);
			return;
		}
		if (GuiManager.Instance.IsRaidBattleRegion == true)
		{
			if (GuiManager.Instance.mainMenu._IsEnableTabClick() == false ||
				GuiManager.Instance.mainMenu.IsWaitTabClick == false)
			{
				Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkIcon: return 6" : string.Empty);
				return;
			}
		}

		// プレイヤーが移動中だったら、話しかけられないようにする
		var lf_Distance = Ixrelin.Field.Api.GetPlayerMoveDistanceOnPress();
		// If the player moved more than 1.0 since the press, the tap is treated as movement and
		// ignored.
		if(1.0f < lf_Distance)
		{
			return;
		}
		Api.PlaySE(Constants.SoundEffectKind.system_se_decision_01, false);
		Ixrelin.Field.Api.SetCharaTalkEvent(m_Param.m_Actor);
	}
}
