/*
 * Builds and maintains the icons that surround each gadget on the field menu map, plus small
 * helpers for tap feedback, routes and other players' icons. GadgetInfo owns one GadgetAroundIcon
 * per IconLayer and forwards update, destroy, push/pop and stack-action calls to all of them in
 * layer order. The region map icon layer looks up the gadget's data sheet records, places its icon
 * at a position marker or at the gadget, registers the icon's widgets and looping tweeners into
 * caller-owned lists, then applies the record's per-flag overrides. The pop effect and sound are
 * played at creation, and the depop effect and sound are kept for destruction. TapScale is a
 * per-frame state machine that turns press and release into a Hermite-eased scale value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Common;
using Ixrelin.Debug;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using Ixrelin.Field;

public partial class GuiFieldMenu : GuiProduct
{
	public partial class GadgetAroundIconRegionMapIcon : GadgetAroundIcon
	{
		/// <summary>
		/// Creates this layer's icon for the gadget and registers it in the caller's lists. The
		/// depop effect and sound chosen here are stored in fields so that a later DestoryIcon from
		/// UpdateCreateIcon or DestoryAroundIconSingle can pass them on.
		/// </summary>
		public void CreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			// The record is looked up by the name returned for the gadget's state change, not by
			// the raw gadget name; its text fields then give the icon record key and the position
			// marker name.
			Ixrelin.DataSheet.RecordSheet21.Record element = Ixrelin.DataSheet.RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeName(info.m_strName));
			RecordSheet2.Record elemRegionMapIcon = RecordSheet2.Find(element.GetText118());
			string createIconName = GetCreateIconName(info);

			RecordSheet10.DataRecord elemNameString = RecordSheet10.Find(info.m_strName);
			// The rank is zero-padded to at least two digits, so rank 7 gives
			// "aVisibleRegionMapIcon07" and rank 123 gives "aVisibleRegionMapIcon123". Removing
			// the key means creating the icon consumes that queued action, so
			// UpdateBossHiddenIconAction will not report it afterwards.
			string regionMapIconKey = "aVisibleRegionMapIcon" + elemNameString.GetRank().ToString("D2");
			if (_stackAction.Contains(regionMapIconKey))
			{
				_stackAction.Remove(regionMapIconKey);
			}

			// A found marker replaces the gadget's own position, scaled per component by the
			// menu's base scale, e.g. marker (10,20,0) with base scale (2,2,1) gives (20,40,0).
			Ixrelin.Field.PositionMarkerManager.SRT srt = Ixrelin.Field.Api.FindPositionMarker(element.GetText117());
			Vector3 localPosition = info.m_Obj.transform.localPosition;
			if(srt != null)
			{
				localPosition = srt.position;
				localPosition.Scale(Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale());
			}

			_iconObj = Ixrelin.Gui.Api.GetFieldMenu().CreateIcon(elemRegionMapIcon.GetLabel(), createIconName, localPosition, Quaternion.identity, Vector3.one);
			// Every widget goes into both widget lists, but a tweener is added only when
			// IsUITweenerShowLoop accepts it.
			GuiFieldMenu.AddComponentList<UIWidget>(_iconObj, ref widgetList, (object value) => { return true; });
			GuiFieldMenu.AddComponentList<UIWidget>(_iconObj, ref widgetAlwayChangeList, (object value) => { return true; });
			GuiFieldMenu.AddComponentList<UITweener>(_iconObj, ref tweenrList, (object value) => { return GuiFieldMenu.IsUITweenerShowLoop(value); });

			string stringPopEffect = string.Empty;
			string stringPopSe = string.Empty;
			// These fields are cleared before the override pass, so a record without DepopEffect
			// or DepopSe flags leaves them empty rather than keeping the previous icon's values.
			_depopEffect = string.Empty;
			_depopSe = string.Empty;
			UpdateOverrideRegionMapIcon(out stringPopEffect, out stringPopSe, out _depopEffect, out _depopSe, elemRegionMapIcon, _iconObj, ref _managmentIconSpriteList);

			// The pop effect and sound play only in the field-idle event zone state; an icon
			// created in any other state appears silently.
			if (Ixrelin.Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE)
			{
				if (!string.IsNullOrEmpty(stringPopEffect))
				{
					Ixrelin.Effect.Api.CreateMenuEffect(stringPopEffect, _iconObj);
				}
				if (!string.IsNullOrEmpty(stringPopSe))
				{
					Ixrelin.Gui.Api.GetFieldMenu().PlaySe("Resident", stringPopSe, PlaySeOption.OneFrameMarge);
				}
			}
		}

		/// <summary>
		/// Runs on each update through GadgetInfo.UpdateAroundIcon. The icon is rebuilt when
		/// forced, or when the name it would be created under differs from the current one while
		/// the gadget is visible and active. It is destroyed when it exists but visibility is lost.
		/// The early return below leaves _forceCreate unchanged.
		/// </summary>
		public override void UpdateCreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			string iconObjectName = this.IconObjectName;
			string createIconName = GetCreateIconName(info);
			bool visible = IsVisibleHold(info);
			Ixrelin.DataSheet.RecordSheet21.Record element = Ixrelin.DataSheet.RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeName(info.m_strName));
			RecordSheet2.Record elemRegionMapIcon = RecordSheet2.Find(element.GetText118());

			if (Hold && elemRegionMapIcon == null)
			{
				// 保持する対象でRegionMapIconが指定されていない場合、何もしない
				return;
			}

			if (_forceCreate || (iconObjectName != createIconName && visible && info.IsActive()))
			{
				// A non-empty current name means an icon exists, so it is destroyed first with the
				// depop effect and sound stored by the previous CreateIcon before the new one is
				// built.
				if (!string.IsNullOrEmpty(iconObjectName))
				{
					DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, _depopEffect, _depopSe);
				}
				// 出現条件であった場合はアイコンを作る
				CreateIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList);
			}
			else if ((_iconObj != null) && !visible)
			{
				// 出現条件を外れたらアイコンを消す
				DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, _depopEffect, _depopSe);
			}
			_forceCreate = false;
		}

		/// <summary>
		/// Visibility defaults to true and is set only by the two term flags: a term string of
		/// "off" hides the icon, and any other value, including null, shows it. Flags are read in
		/// order, so the last term flag wins. For example, a first flag reading "off" followed by a
		/// wrapper flag reading "on" yields true.
		/// </summary>
		public static bool IsVisibleRegionMapIcon(RecordSheet2.Record elemRegionMapIcon)
		{
			bool visible = true;
			for (int j = 0; j < elemRegionMapIcon.CountFlags(); j++)
			{
				switch ((RegionMapIconOption)elemRegionMapIcon.GetFlag(j))
				{
					case RegionMapIconOption.VisibleTermDefine:
						string term = Ixrelin.App.Api.GetTermString(elemRegionMapIcon.GetName(j), null);
						if (term == "off")
						{
							visible = false;
						}
						else
						{
							visible = true;
						}
						break;
					case RegionMapIconOption.VisibleTermDefineWrapper:
						string termWrapper = Ixrelin.App.Api.GetTermWrapperString(elemRegionMapIcon.GetName(j), Ixrelin.App.Api.JobType.None);
						if (termWrapper == "off")
						{
							visible = false;
						}
						else
						{
							visible = true;
						}
						break;
				}
			}
			return visible;
		}

		/// <summary>
		/// Applies each flag of the record in list order, using that index's fields (name, title,
		/// weight, speed, power, level, cost, rank) as parameters. A visual change is skipped
		/// without notice when iconObj is null or the named child or component is not found. For
		/// each of the four out strings, the last matching flag wins.
		/// </summary>
		public static void UpdateOverrideRegionMapIcon(out string popEffect, out string popSe, out string depopEffect, out string depopSe, RecordSheet2.Record elemRegionMapIcon, GameObject iconObj, ref List<KeyValuePair<UISprite, string>> managmentIconSpriteList)
		{
			popEffect = string.Empty;
			popSe = string.Empty;
			depopEffect = string.Empty;
			depopSe = string.Empty;
			// Most cases overwrite a value, so a later flag of the same kind replaces an earlier
			// one. Offset adds to the position instead, so two Offset flags accumulate.
			for (int j = 0; j < elemRegionMapIcon.CountFlags(); j++)
			{
				switch ((RegionMapIconOption)elemRegionMapIcon.GetFlag(j))
				{
					case RegionMapIconOption.None:
						break;
					case RegionMapIconOption.Scale:
						if (iconObj != null)
						{
							float scale = elemRegionMapIcon.GetWeight(j);
							iconObj.transform.localScale = new Vector3(scale, scale, scale);
						}
						break;
					case RegionMapIconOption.Color:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								UISprite uiSprite = trans.gameObject.GetComponent<UISprite>();
								if (uiSprite != null)
								{
									// Level, cost and rank are cast to float before dividing by
									// 255, e.g. 255, 128 and 0 give (1, about 0.502, 0). The
									// three-argument Color leaves alpha at 1.
									uiSprite.color = new Color((float)elemRegionMapIcon.GetLevel(j) / 255, (float)elemRegionMapIcon.GetCost(j) / 255, (float)elemRegionMapIcon.GetRank(j) / 255);
								}
							}
						}
						break;
					// The corner cases use the same channel mapping on a GuiQuadColorSprite, and
					// each flag sets only its own corner.
					case RegionMapIconOption.LeftTopColor:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								GuiQuadColorSprite quadSprite = trans.gameObject.GetComponent<GuiQuadColorSprite>();
								if (quadSprite != null)
								{
									quadSprite.SetLeftTopColor(new Color((float)elemRegionMapIcon.GetLevel(j) / 255, (float)elemRegionMapIcon.GetCost(j) / 255, (float)elemRegionMapIcon.GetRank(j) / 255));
								}
							}
						}
						break;
					case RegionMapIconOption.RightTopColor:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								GuiQuadColorSprite quadSprite = trans.gameObject.GetComponent<GuiQuadColorSprite>();
								if (quadSprite != null)
								{
									quadSprite.SetRightTopColor(new Color((float)elemRegionMapIcon.GetLevel(j) / 255, (float)elemRegionMapIcon.GetCost(j) / 255, (float)elemRegionMapIcon.GetRank(j) / 255));
								}
							}
						}
						break;
					case RegionMapIconOption.LeftBottomColor:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								GuiQuadColorSprite quadSprite = trans.gameObject.GetComponent<GuiQuadColorSprite>();
								if (quadSprite != null)
								{
									quadSprite.SetLeftBottomColor(new Color((float)elemRegionMapIcon.GetLevel(j) / 255, (float)elemRegionMapIcon.GetCost(j) / 255, (float)elemRegionMapIcon.GetRank(j) / 255));
								}
							}
						}
						break;
					case RegionMapIconOption.RightBottomColor:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								GuiQuadColorSprite quadSprite = trans.gameObject.GetComponent<GuiQuadColorSprite>();
								if (quadSprite != null)
								{
									quadSprite.SetRightBottomColor(new Color((float)elemRegionMapIcon.GetLevel(j) / 255, (float)elemRegionMapIcon.GetCost(j) / 255, (float)elemRegionMapIcon.GetRank(j) / 255));
								}
							}
						}
						break;
					case RegionMapIconOption.ChangeUISprite:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								UISprite uiSprite = trans.gameObject.GetComponent<UISprite>();
								if (uiSprite != null)
								{
									string spriteName = elemRegionMapIcon.GetTitle(j);
									UIAtlas uiAtlas = null;
									// Level selects the atlas. The resident management value takes
									// the field menu's own atlas and records the sprite with its
									// name in the list, which is created on first use. Any other
									// level is cast to an atlas resource and fetched from
									// GuiManager.
									if(elemRegionMapIcon.GetLevel(j) == (uint)GuiManager.AtlasResource.ResidentManagement)
									{
										if(managmentIconSpriteList == null)
										{
											managmentIconSpriteList = new List<KeyValuePair<UISprite, string>>();
										}
										GuiFieldMenu fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
										uiAtlas = fieldMenu.ResidentManagementIconAtlas.GetAtlas();
										// Entries are only appended here, so each override pass
										// that reaches this case adds another pair.
										managmentIconSpriteList.Add(new KeyValuePair<UISprite, string>(uiSprite, spriteName));
									}
									else
									{
										uiAtlas = GuiManager.Instance.GetAtlas((GuiManager.AtlasResource)elemRegionMapIcon.GetLevel(j));
									}
									Ixrelin.Gui.Util.SetSprite(uiSprite, spriteName, uiAtlas);
								}
							}
						}
						break;
					case RegionMapIconOption.ChangeUILabel:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform trans = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if (trans != null)
							{
								UILabel label = trans.gameObject.GetComponent<UILabel>();
								if (label != null)
								{
									// The title is used as a GUI text key, and the looked-up text
									// is set on the label.
									var guiString = Ixrelin.Gui.Util.GetGuiText(elemRegionMapIcon.GetTitle(j));
									Ixrelin.Gui.Util.SetText(label, guiString, true);
								}
							}
						}
						break;
					case RegionMapIconOption.PopEffect:
						// Pop names are only returned; CreateIcon decides whether to play them.
						popEffect = elemRegionMapIcon.GetName(j);
						break;
					case RegionMapIconOption.PopSe:
						popSe = elemRegionMapIcon.GetName(j);
						break;
					case RegionMapIconOption.Offset:
						if (iconObj != null)
						{
							// Weight gives x and speed gives y, added to the position already set
							// from the marker or gadget, e.g. weight 5 and speed -3 move (20,40,0)
							// to (25,37,0).
							Vector3 offset = new Vector3(elemRegionMapIcon.GetWeight(j), elemRegionMapIcon.GetSpeed(j), 0);
							iconObj.transform.localPosition += offset;
						}
						break;
					case RegionMapIconOption.Rotation:
						if (iconObj != null)
						{
							string gameObjectName = elemRegionMapIcon.GetName(j);
							Transform target = CustomTransform.FindDeep(iconObj.transform, gameObjectName);
							if(target != null)
							{
								// Weight, speed and power are Euler angles in degrees for x, y and
								// z, replacing the named child's local rotation.
								Quaternion rot = Quaternion.Euler(elemRegionMapIcon.GetWeight(j), elemRegionMapIcon.GetSpeed(j), elemRegionMapIcon.GetPower(j));
								target.localRotation = rot;
							}
						}
						break;
					case RegionMapIconOption.DepopEffect:
						// Depop names are only returned; the caller keeps them for when the icon
						// is destroyed.
						depopEffect = elemRegionMapIcon.GetName(j);
						break;
					case RegionMapIconOption.DepopSe:
						depopSe = elemRegionMapIcon.GetName(j);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Owners call Down and Up on input and Update once per frame, then read tapScale. It rests at
	/// 1 in None, eases toward the press scale while held, and after release eases back to 1.
	/// </summary>
	public class TapScale
	{
		public enum PressStep
		{
			None,
			Down,
			UpRequest,
			Up,
		}
		public float tapScale = 1.0f;
		public float pressedTimer;
		public PressStep pressStep = PressStep.None;

		float _scale;
		float _tangent;
		float _downTime;
		float _upTime;
		float _downTargetScale;
		float _upTargetScale;
		public TapScale(float scale, float tangent, float downTime, float upTime)
		{
			_scale = scale;
			_tangent = tangent;
			_downTime = downTime;
			_upTime = upTime;
		}

		/// <summary>
		/// Restarts the press from any step, and sets both easing targets to the configured press
		/// scale so that the blend at the top of Update holds still while pressed.
		/// </summary>
		public void Down()
		{
			pressedTimer = 0;
			pressStep = PressStep.Down;
			_downTargetScale = _scale;
			_upTargetScale = _scale;
		}

		/// <summary>
		/// A release counts only during Down; in None, Up or UpRequest it is ignored.
		/// </summary>
		public void Up()
		{
			if (pressStep == PressStep.Down)
			{
				pressStep = PressStep.UpRequest;
			}
		}

		public void Update(PreciseTime delta)
		{
			// Moves the pressed target 20% of the way toward the release target on each call, e.g.
			// 0.8 toward 1.0 gives 0.84, then 0.872. While both are equal nothing changes.
			_downTargetScale = (_upTargetScale - _downTargetScale) * 0.2f + _downTargetScale;
			switch (pressStep)
			{
			case PressStep.None:
				tapScale = 1;
				break;
			case PressStep.Down:
			case PressStep.UpRequest:
				// 押し込んでいる最中
				float downtimer = pressedTimer / _downTime;
				Vector3 pos;
				// Hermite curve from 1 with start tangent _tangent to the pressed target with zero
				// end tangent; only y is used. The parameter runs from 0 to 1 because the timer is
				// clamped at _downTime.
				Ixrelin.Gui.Util.GetHermitePos(out pos, new Vector3(0, 1.0f, 0), new Vector3(0, _tangent, 0), new Vector3(0, _downTargetScale, 0), new Vector3(0, 0, 0), downtimer);
				// Once release is requested and the curve value is below the previous frame's, the
				// release target becomes 1, so the pressed target starts drifting back toward 1 on
				// each frame.
				if (pressStep == PressStep.UpRequest && tapScale > pos.y)
				{
					// 達している
					_upTargetScale = 1.0f;
				}
				tapScale = pos.y;
				pressedTimer += delta.GetSecond();
				// Holding keeps the timer at the end of the press curve. After a requested
				// release, the next step begins only when the press curve has finished.
				if (pressedTimer > _downTime)
				{
					pressedTimer = _downTime;
					if (pressStep == PressStep.UpRequest)
					{
						// 押し込むが終わったので戻る
						pressStep = PressStep.Up;
						pressedTimer = 0;
					}
				}
				break;
			case PressStep.Up:
				float uptimer = pressedTimer / _upTime;
				Vector3 upos;
				// Eases from the current pressed target to 1 with zero tangents over _upTime.
				// After the timer passes _upTime, the scale snaps to 1 and the state returns to
				// None.
				Ixrelin.Gui.Util.GetHermitePos(out upos, new Vector3(0, _downTargetScale, 0), new Vector3(0, 0, 0), new Vector3(0, 1.0f, 0), new Vector3(0, 0, 0), uptimer);
				tapScale = upos.y;
				pressedTimer += delta.GetSecond();
				if (pressedTimer > _upTime)
				{
					tapScale = 1;
					pressedTimer = 0;
					pressStep = PressStep.None;
				}
				break;
			}
		}
	}

	public class RegionMapIcon
	{
		public GameObject iconObj = null;
		public string regionMapIconId = string.Empty;
	}

	/// <summary>
	/// Per-gadget map entry. The IconLayer order Boss, Goal, RegionMapIcon, ElementInfluence is the
	/// order in which every loop below visits the layers; Max is only the array size.
	/// </summary>
	public class GadgetInfo
	{
		public enum IconLayer : int
		{
			Boss,
			Goal,
			RegionMapIcon,
			ElementInfluence,
			Max
		}
		public string m_strName;
		public int regionLocalServerUniqueIndex;
		public GameObject m_Obj;

		public bool telepo;
		public UILabel nameLabel;
		public UISprite diffLevelSprite;
		public UISprite baseSprite;

		public UIWidget baseSpriteWidget;

		public UIWidget diffLevelSpriteWidget;
		public GuiFieldMenu.OuterPlayerIconInfo[] outerPlayerIconInfoRef;
		public TapScale tapScale;

		/// <summary>
		/// Four slots, each filled in the constructor; the loops that skip null checks depend on
		/// that.
		/// </summary>
		GadgetAroundIcon[] _aroundIcons = new GadgetAroundIcon[(int)IconLayer.Max];

		public GadgetInfo(GameObject obj, string strName)
		{
			m_strName = strName;
			// Server target id minus one, e.g. id 1 gives index 0 and id 0 gives -1.
			regionLocalServerUniqueIndex = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(m_strName) - 1;
			m_Obj = obj;

			_aroundIcons[(int)IconLayer.Boss] = new GadgetAroundIconBoss();
			_aroundIcons[(int)IconLayer.Goal] = new GadgetAroundIconGoal();
			_aroundIcons[(int)IconLayer.RegionMapIcon] = new GadgetAroundIconRegionMapIcon();
			_aroundIcons[(int)IconLayer.ElementInfluence] = new GadgetAroundIconElementInfluence();
		}

		/// <summary>
		/// Only the ElementDestroy flag makes the gadget inactive. Missing save data, no flags, or
		/// Lost alone all leave the initial true.
		/// </summary>
		public bool IsActive()
		{
			Ixrelin.Db.DbManager.StatePoolSaveData saveData = Ixrelin.Field.Api.GetStatePoolSaveData(m_strName);
			bool activeFlag = true;
			if (saveData == null)
			{
				return activeFlag;
			}

			if ((saveData.localFlag & (uint)ElementFlags.Lost) == 0 && (saveData.localFlag & (uint)ElementFlags.ElementDestroy) == 0)
			{
				activeFlag = true;
			}
			else if ((saveData.localFlag & (uint)ElementFlags.ElementDestroy) != 0)
			{
				activeFlag = false;
			}

			return activeFlag;
		}

		/// <summary>
		/// Each layer decides for itself whether to create, rebuild or remove its icon.
		/// </summary>
		public void UpdateAroundIcon(ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			for(int i = 0; i < _aroundIcons.Length; i++)
			{
				_aroundIcons[i].UpdateCreateIcon(this, ref widgetList, ref widgetAlwayChangeList, ref tweenrList);
			}
		}

		public void DestoryAroundIcon(ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				this.DestoryAroundIconSingle((IconLayer)i, ref widgetList, ref widgetAlwayChangeList, ref tweenrList);
			}
		}

		/// <summary>
		/// Clears the region map layer's stored depop effect and sound, so any later destroy of
		/// that layer passes empty strings.
		/// </summary>
		public void PreFinishAroundIcon()
		{
			GadgetAroundIconRegionMapIcon icon = _aroundIcons[(int)IconLayer.RegionMapIcon] as GadgetAroundIconRegionMapIcon;
			if (icon != null)
			{
				icon._depopEffect = string.Empty;
				icon._depopSe = string.Empty;
			}
		}

		public void FinishAroundIcon()
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				_aroundIcons[i].Finish();
			}
		}

		/// <summary>
		/// Only the region map layer can be created directly; for other layers the cast gives null
		/// and nothing happens. It calls CreateIcon without the visibility and name checks made by
		/// UpdateCreateIcon.
		/// </summary>
		public void CreateAroundIconSingle(IconLayer layer, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			string depopEffect = string.Empty;
			string depopSe = string.Empty;
			GadgetAroundIconRegionMapIcon icon = _aroundIcons[(int)layer] as GadgetAroundIconRegionMapIcon;
			if (icon != null)
			{
				depopEffect = icon._depopEffect;
				depopSe = icon._depopSe;
				icon.CreateIcon(this, ref widgetList, ref widgetAlwayChangeList, ref tweenrList);
			}
		}

		/// <summary>
		/// Only the region map layer supplies stored depop names; every other layer is destroyed
		/// with empty strings.
		/// </summary>
		public void DestoryAroundIconSingle(IconLayer layer, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
			string depopEffect = string.Empty;
			string depopSe = string.Empty;
			GadgetAroundIconRegionMapIcon icon = _aroundIcons[(int)layer] as GadgetAroundIconRegionMapIcon;
			if (icon != null)
			{
				depopEffect = icon._depopEffect;
				depopSe = icon._depopSe;
			}
			_aroundIcons[(int)layer].DestoryIcon(this, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, depopEffect, depopSe);
		}

		public GadgetAroundIcon GetAroundIcon(IconLayer layer)
		{
			return _aroundIcons[(int)layer];
		}

		public void Push()
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				if(_aroundIcons[i] != null)
				{
					_aroundIcons[i].Push();
				}
			}
		}

		public void Pop()
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				if (_aroundIcons[i] != null)
				{
					_aroundIcons[i].Pop();
				}
			}
		}

		public void GetVisibleBossHidden(out bool viewBossIcon, out bool viewHiddenIcon, out string bossActionSequence)
		{
			Ixrelin.Field.Api.GetVisibleBossHidden(m_strName, out viewBossIcon, out viewHiddenIcon, out bossActionSequence);
		}

		public string GetBossActionSequence()
		{
			bool viewBossIcon;
			bool viewHiddenIcon;
			string bossActionSequence;
			GetVisibleBossHidden(out viewBossIcon, out viewHiddenIcon, out bossActionSequence);
			return bossActionSequence;
		}

		/// <summary>
		/// True as soon as any layer has a queued action key.
		/// </summary>
		public bool IsExistStackAction()
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				if (_aroundIcons[i]._stackAction.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void UpdateStackAction()
		{
			Ixrelin.Db.DbManager.StatePoolSaveData statePoolSaveData = Ixrelin.Field.Api.GetStatePoolSaveData(m_strName);
			// Unlike IsActive, missing save data skips the update here, as does a set
			// ElementDestroy flag.
			if (statePoolSaveData != null && (statePoolSaveData.localFlag & (uint)ElementFlags.ElementDestroy) == 0)
			{
				for (int i = 0; i < _aroundIcons.Length; i++)
				{
					_aroundIcons[i].UpdateStackAction(this);
				}
			}
		}

		/// <summary>
		/// Merges every layer's queued keys into the caller's list without duplicates, then empties
		/// each queue, so each key is reported once.
		/// </summary>
		public void UpdateBossHiddenIconAction(ref List<string> actionList)
		{
			for (int i = 0; i < _aroundIcons.Length; i++)
			{
				foreach (string keyString in _aroundIcons[i]._stackAction)
				{
					if (!actionList.Contains(keyString))
					{
						actionList.Add(keyString);
					}
				}
				_aroundIcons[i]._stackAction.Clear();
			}
		}
		
		/// <summary>
		/// Places other players' icons around the gadget. Each icon gets the large or small base
		/// offset depending on telepo, plus its index times the overlap offset; every resident
		/// value defaults to 60. For example, with defaults, index 2 gets (60,60)+(120,120).
		/// Placement stops at the first empty slot.
		/// </summary>
		public void RefreshOuterPlayerInfo()
		{
			Vector3 offsetSmall = new Vector3(Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetSmallX", 60), Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetSmallY", 60), 0);
			Vector3 offsetLarge = new Vector3(Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetLargeX", 60), Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetLargeY", 60), 0);
			Vector3 offsetOverlap = new Vector3(Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetOverlapX", 60), Ixrelin.Field.Api.GetResidentFloat("OuterPlayerIconOffsetOverlapY", 60), 0);
			int depth = 0;
			for(int i = 0;i < this.outerPlayerIconInfoRef.Length; i++)
			{
				Vector3 offset = Vector3.zero;
				if(this.outerPlayerIconInfoRef[i] == null)
				{
					break;
				}
				Vector3 iconOffset = new Vector3((float)i, (float)i, 0);
				iconOffset.Scale(offsetOverlap);
				if (telepo)
				{
					offset = offsetLarge;
				}
				else
				{
					offset = offsetSmall;
				}
				offset += iconOffset;
				// プレイヤーアイコンを下に潜らせる
				depth -= i * 2;
				this.outerPlayerIconInfoRef[i].SetPosition(m_Obj.transform.localPosition + offset, depth, i == 0);
			}
		}
	}

	public class RouteInfo
	{
		public string		m_strName;
		public GameObject	m_Obj;
		public GuiSplineSprite m_Spline;
		public GameObject lockIcon;
		public UISprite lockIconSprite;
		public UIWidget lockIconSpriteWidget;
		public bool holdLockIcon = false;
		public Bounds aabb;
		public TapScale tapScale;

		/// <summary>
		/// The spline component is read from the given object, and the lock icon starts unset.
		/// </summary>
		public RouteInfo(GameObject obj, string strName)
		{
			m_strName = strName;
			m_Obj = obj;
			m_Spline = obj.GetComponent<GuiSplineSprite>();
			this.lockIcon = null;
		}
	}

	public partial class OuterPlayerIconInfo
	{
		UIWidget[] _saveWidgets;
		int[] _saveWidgetDepths;
		public bool setupSprite = false;
		public GameObject iconObject;
		public GameObject nameObject;
		public UISprite iconSprite;
		public UILabel nameLabel;
		public string name = string.Empty;
		public int thumnailId = -1;
		public GuiTexture2DSprite facebookIconSprite;
		public WWW facebookIconWWW;
		public GuiFieldMenu.GadgetInfo gadgetInfo;

		/// <summary>
		/// A slot counts as in use only while it is linked to a gadget.
		/// </summary>
		public bool IsExist()
		{
			return gadgetInfo != null;
		}

		/// <summary>
		/// Finds three named children under the icon object and one under the name object, then
		/// records each one's widget and current depth in two arrays indexed in the same order.
		/// Each named child must exist.
		/// </summary>
		public void SaveWidgetDepth()
		{
			GameObject[] widgetObjects = new GameObject[]
			{
				CustomTransform.FindDeep(this.iconObject.transform, "Sprite_Icon").gameObject,
				CustomTransform.FindDeep(this.iconObject.transform, "Sprite_Facebook_Icon").gameObject,
				CustomTransform.FindDeep(this.iconObject.transform, "Sprite_Frame").gameObject,
				CustomTransform.FindDeep(this.nameObject.transform, "Label_Point").gameObject,
			};
			_saveWidgets = new UIWidget[]
			{
				widgetObjects[0].GetComponent<UIWidget>(),
				widgetObjects[1].GetComponent<UIWidget>(),
				widgetObjects[2].GetComponent<UIWidget>(),
				widgetObjects[3].GetComponent<UIWidget>(),
			};
			_saveWidgetDepths = new int[_saveWidgets.Length];
			for(int i = 0;i < _saveWidgets.Length;i++)
			{
				_saveWidgetDepths[i] = _saveWidgets[i].depth;
			}
		}
	}
}
