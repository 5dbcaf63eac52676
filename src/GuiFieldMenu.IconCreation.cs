/*
 * Builds the field menu's region-map icons over several calls and handles taps on them.
 * `_CreateIconAll` first queues `RegionIcon` entries from the region's sheet records and position
 * markers: gadgets, routes, the player, one-time battle-select setup steps and outer-player slots.
 * On each later call it turns one queued entry into controls, so the caller must keep calling
 * until it returns true. The results are kept in `m_GadgetInfoList`, `m_RouteInfoList`,
 * `m_PlayerIcon` and `m_OuterPlayerIconList`, which the click handlers and `LongPressGadget` look
 * up by object name or position. `IsClickable` and `IsClickableWithMainManu` report whether input
 * may be taken, and most handlers move `m_Status` to the next menu state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Common;
using Ixrelin.Script;
using Ixrelin.DataSheet;
using Ixrelin.Debug;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Sound;
using Ixrelin.Zone;
using Util = Ixrelin.Gui.Util;


public partial class GuiFieldMenu : GuiProduct
{
	/// <summary>
	/// Runs in two phases keyed on `_regionIconList`: while it is null it builds the queue and
	/// returns false; otherwise each call handles one queued node. It returns true only after the
	/// last node, and at that point it also clears the list, so the next call starts a fresh build.
	/// With no region record the queue is empty, and the following call returns true at once.
	/// </summary>
	bool _CreateIconAll() {
		
		bool result = false;
		
		// `ba` is found through the region record's caption. It stays null when the region record
		// or its caption is missing, and then no gadget gets the arena override in the second
		// phase.
		SheetData2.DataRecord ca = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
		RecordSheet14.RecordEntry ba = null;
		if (null != ca && !string.IsNullOrEmpty(ca.GetCaption())) {
			ba = RecordSheet14.Find(ca.GetCaption());
		}
		
		if (null == _regionIconList) {
			//搬入.
			_regionIconList = new LinkedList<RegionIcon>();
			// `GetBaseScale` scales each marker position component by component. For example,
			// marker (100, 50) with scale (2, 2, 1) becomes (200, 100, 0).
			Vector3 scale = GetBaseScale();

			if (null != ca) {
				DbManager.RegionSaveData rsd = Ixrelin.Db.Api.GetRegionSaveData();
				
				//まず自分のいるゲートを認識させる、リージョンマップがオリジナルポリゴンのままズームされるのを防ぐのにも必要.
				string movGateName = Ixrelin.Field.Api.GetCurrentGadgetName();
				RecordSheet10.DataRecord movGate = RecordSheet10.Find(movGateName);
				// A non-empty target gadget name wins over the current gadget name. The chosen
				// gate's marker x and y set the field menu position without the base scale.
				string targetName = Ixrelin.Field.Api.GetTargetGadgetName();
				if (!string.IsNullOrEmpty(targetName)) {
					movGate = RecordSheet10.Find(targetName);
				}
				if (null != movGate) {
					Ixrelin.Field.PositionMarkerManager.SRT srt = Ixrelin.Field.Api.FindPositionMarker(movGate.GetDescription());
					if (null != srt) {
						Vector3 pos = new Vector3(srt.position.x, srt.position.y, 0.0f);
						Ixrelin.Gui.Api.SetFieldMenuPosition(new Vector2(pos.x, pos.y), Vector3.zero);
					}
				}
				
				RegionIcon gadIcon = null;
				var rmgal = RecordSheet16.Find(Ixrelin.Db.Api.GetRegionName());
				// Each secondary value of the region's record names a gadget. Names that are
				// empty, absent from `RecordSheet10` or without a position marker are skipped, so
				// every queued gadget name was found in `RecordSheet10` when it was queued.
				for (int i = 0; i < rmgal.CountSecondaryValues(); i++) {
					string gadName = rmgal.GetSecondaryValueAt(i);
					if (gadName.Length > 0) {
						var ga = RecordSheet10.Find(gadName);
						if (null != ga) {
							Ixrelin.Field.PositionMarkerManager.SRT srt = Ixrelin.Field.Api.FindPositionMarker(ga.GetDescription());
							if (null == srt) {
								continue;
							}
							// Placements are packed into one Gadget icon until `IsFullPlacement`
							// reports it full; that icon is then queued and the next placement
							// starts a new one. The second phase stops reading an icon's array at
							// its first null slot.
							if (null == gadIcon) {
								gadIcon = new RegionIcon();
								gadIcon.type = RegionIcon.IconType.Gadget;
								gadIcon.placements = new RegionIcon.Placement[32];//IconにPlacementが増えたら変更しそう。
							}
							
							RegionIcon.Placement placement = new RegionIcon.Placement();
							placement.name = gadName;
							placement.posList = new List<Vector3>();
							
							Vector3 pos = new Vector3(srt.position.x, srt.position.y, 0.0f);
							pos.Scale(scale);
							placement.posList.Add(pos);
							
							gadIcon.AddPlacement(placement);
							if (gadIcon.IsFullPlacement()) {
								_regionIconList.AddLast(gadIcon);
								gadIcon = null;
							}
						}
					}
				}
				
				// Queues the last, partly filled icon, if any.
				if (null != gadIcon) {
					_regionIconList.AddLast(gadIcon);
				}
				
				
				
				//ルート.
				RecordSheet16.SheetRecord rmdral = RecordSheet16.Find(Ixrelin.Db.Api.GetRegionName());
				RegionIcon routeIcon = null;
				// Each tertiary value names a route. A route is kept only when `FullRecordSheet`
				// has it and its first position marker exists. Its `posList` gets every marker
				// that resolves, in order and scaled like the gadgets, so missing middle markers
				// are dropped rather than zeroed.
				for (int i = 0; i < rmdral.CountTertiaryValues(); i++) {
					string ra = rmdral.GetTertiaryValueAt(i);
					if (ra.Length > 0) {
						var rou = FullRecordSheet.Find(ra);
						
						if (null != rou) {
							string[] park = Ixrelin.Field.FieldManager.GetPositionMarkerNameList(ra);
							
							Ixrelin.Field.PositionMarkerManager.SRT srt = Ixrelin.Field.Api.FindPositionMarker(park[0]);
							if (null == srt) {
								continue;
							}
							Vector3 pos0 = srt.position;
							pos0.Scale(scale);
							
							// pos0 and pos1 are not used later. A missing last marker leaves
							// pos1 at zero.
							Ixrelin.Field.PositionMarkerManager.SRT srtLast = Ixrelin.Field.Api.FindPositionMarker(park[park.Length-1]);
							Vector3 pos1 = (null != srtLast) ? srtLast.position : Vector3.zero;
							pos1.Scale(scale);
							
							List<Vector3> posList = new List<Vector3>();
							for (int j = 0; j < park.Length; j++) {
								Ixrelin.Field.PositionMarkerManager.SRT s = Ixrelin.Field.Api.FindPositionMarker(park[j]);
								if (null != s) {
									Vector3 p = s.position;
									p.Scale(scale);
									posList.Add(p);
								}
							}
							
							// Same batching as the gadgets, with routes grouped into Route icons.
							if (null == routeIcon) {
								routeIcon = new RegionIcon();
								routeIcon.type = RegionIcon.IconType.Route;
								routeIcon.placements = new RegionIcon.Placement[16];//IconにPlacementが増えたら変更しそう。
							}
							RegionIcon.Placement placement = new RegionIcon.Placement();
							
							placement.name = ra;
							placement.posList = posList;
							
							routeIcon.AddPlacement(placement);
							if (routeIcon.IsFullPlacement()) {
								_regionIconList.AddLast(routeIcon);
								routeIcon = null;
							}
						}
						
					}
				}
				
				if (null != routeIcon) {
					_regionIconList.AddLast(routeIcon);
				}
				{
					// The player icon carries one placement with no positions; the second phase
					// uses only its name and places the control at the origin.
					RegionIcon iconEntry = new RegionIcon();
					iconEntry.placements = new RegionIcon.Placement[1];
					iconEntry.type = RegionIcon.IconType.Player;
					RegionIcon.Placement placement = new RegionIcon.Placement();
					placement.name = "playerIcon";
					
					iconEntry.AddPlacement(placement);
					_regionIconList.AddLast(iconEntry);
				}
				
				// `first_created` keeps the seventeen SelectBattle steps from being queued again
				// when the list is rebuilt. They run in list order, one per call. SelectBattle00
				// creates the `GuiSelectBattle` singleton that the later steps fetch, so it must
				// stay first.
				if (!first_created) {
					RegionIcon.IconType[] selectBattles = new GuiFieldMenu.RegionIcon.IconType[]{
						GuiFieldMenu.RegionIcon.IconType.SelectBattle00,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle01,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle02,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle03,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle04,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle05,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle06,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle07,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle08,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle09,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle10,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle11,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle12,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle13,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle14,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle15,
						GuiFieldMenu.RegionIcon.IconType.SelectBattle16,
					};
					for (int i = 0; i < selectBattles.Length; i++) {
						RegionIcon selectBatlle = new RegionIcon();
						selectBatlle.type = selectBattles[i];
						_regionIconList.AddLast(selectBatlle);
					}
					
					first_created = true;	//一回だけ
				}
				
				// The slot count, 6 by default, is read again in the second phase to size each
				// gadget's `outerPlayerIconInfoRef`, so both lengths match for the same resident
				// value. Slots are named `OuterPlayerIconInfo0`, `OuterPlayerIconInfo1` and so on.
				int outerPlayerMaxCount = Ixrelin.Field.Api.GetResidentInteger("OuterPlayerIconCount", 6);
				{
					RegionIcon iconEntry = new RegionIcon();
					iconEntry.type = RegionIcon.IconType.OuterPlayer;
					iconEntry.placements = new RegionIcon.Placement[outerPlayerMaxCount];
					for (int i = 0; i < outerPlayerMaxCount; i++) {
						RegionIcon.Placement placement = new RegionIcon.Placement();
						placement.name = "OuterPlayerIconInfo" + i.ToString();
						iconEntry.AddPlacement(placement);
						
					}
					_regionIconList.AddLast(iconEntry);
				}
				
			}

			// Starts the second phase at the head; this is null when nothing was queued.
			_regionIconNode = _regionIconList.First;

		} else {
			
			
			
			
			
			int num = 0;
			// Every control created below is placed at the depth of the navigation map sprite.
			int layer = m_NavigationMapSprite.depth;
			
			// Resident tuning values with their defaults are read on every call. They feed the
			// tap-scale effects of gadgets and routes and the route spline width.
			float routePolygonWidth = Ixrelin.Field.Api.GetResidentFloat("RoutePolygonWidth", 30.0f);
			float routeDownBlendTime = Ixrelin.Field.Api.GetResidentFloat("RouteDownBlendTime", 0.3f);
			float routeUpBlendTime = Ixrelin.Field.Api.GetResidentFloat("RouteUpBlendTime", 0.2f);
			float routeDownScale = Ixrelin.Field.Api.GetResidentFloat("RouteDownScale", 1.5f);
			float routeDownTangent = Ixrelin.Field.Api.GetResidentFloat("RouteDownTangent", 8.0f);

			float gadgetDownBlendTime = Ixrelin.Field.Api.GetResidentFloat("GadgetDownBlendTime", 0.3f);
			float gadgetUpBlendTime = Ixrelin.Field.Api.GetResidentFloat("GadgetUpBlendTime", 0.2f);
			float gadgetDownScale = Ixrelin.Field.Api.GetResidentFloat("GadgetDownScale", 1.3f);
			float gadgetDownTangent = Ixrelin.Field.Api.GetResidentFloat("GadgetDownTangent", 3.0f);
			
			//数が大きくなりすぎたら一度に作るアイコン数を変えてください.
			while (null != _regionIconNode) {
				switch (_regionIconNode.Value.type) {
				case RegionIcon.IconType.Gadget:
					for (int i = 0; i < _regionIconNode.Value.placements.Length; i++) {
						RegionIcon.Placement placement = _regionIconNode.Value.placements[i];
						
						if (null == placement) {
							break;
						}

						bool telepo = false;
						
						var gadp = RecordSheet10.Find(placement.name);

						GuiProduct.CreateControlInstanceArg ccia = new GuiProduct.CreateControlInstanceArg(m_RegionMapIconRoot, layer);
						// Uses the single scaled marker position queued for this gadget in the
						// first phase.
						ccia.m_Matrix = new VfxMatrix(placement.posList[0], Quaternion.identity, Vector3.one);
						
						string prefabName = string.Empty;
						// The gadget's capacity picks the prefab and whether it is a teleport
						// target. Values 0, 2 and 4 give the large control and 6 gives the arena
						// icon, all with `telepo` set. Value 7 gives the arena icon without
						// `telepo`, and any other value gives the small control.
						switch (gadp.GetCapacity()) {
							case 0:
							case 2:
							case 4:
								telepo = true;
								prefabName = GuiManager.ResidentResource.g_FieldAreaLargeControl2.ToString();
								break;
							case 6:
								telepo = true;
								prefabName = GuiManager.ResidentResource.g_FieldAreaArenaIcon.ToString();
								break;
							case 7:
								prefabName = GuiManager.ResidentResource.g_FieldAreaArenaIcon.ToString();
								break;
							default:
								prefabName = GuiManager.ResidentResource.g_FieldAreaSmallControl2.ToString();
								break;
						}

						// The gadget named by `ba`'s text gets the arena icon whatever its
						// capacity, but keeps the `telepo` flag its capacity set.
						if (null != ba && ba.GetText100() == placement.name) {
							prefabName = GuiManager.ResidentResource.g_FieldAreaArenaIcon.ToString();
						}
						GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, prefabName, placement.name, ccia);
						AddComponentList<UIWidget>(go, ref _widgetList, IsTrue);
						
						GuiProduct gp = Util.GetProduct<GuiProduct>(go);
						
						GadgetInfo gadInfo = new GadgetInfo(go, placement.name);
						gadInfo.nameLabel = Util.GetComponent<UILabel>(go, "Label_BaseText", false);
						gadInfo.telepo = telepo;
						gadInfo.diffLevelSprite = Util.GetComponent<UISprite>(go, "Sprite_Point", false);
						gadInfo.diffLevelSpriteWidget = Util.GetComponent<UIWidget>(go, "Sprite_Point", false);
						gadInfo.baseSprite = Util.GetComponent<UISprite>(go, "Sprite_Base", false);
						gadInfo.baseSpriteWidget = Util.GetComponent<UIWidget>(go, "Sprite_Base", false);
						gadInfo.tapScale = new GuiFieldMenu.TapScale(gadgetDownScale, gadgetDownTangent, gadgetDownBlendTime, gadgetUpBlendTime);
						// Sized from the same resident integer as the OuterPlayer icon, so each
						// gadget has one reference slot per outer-player icon.
						gadInfo.outerPlayerIconInfoRef = new OuterPlayerIconInfo[Ixrelin.Field.Api.GetResidentInteger("OuterPlayerIconCount", 6)];
						m_GadgetInfoList.Add(gadInfo);
						
					}
					break;
				case RegionIcon.IconType.Route:
					for (int i = 0; i < _regionIconNode.Value.placements.Length; i++) {
						RegionIcon.Placement placement = _regionIconNode.Value.placements[i];
						if (null == placement) {
							break;
						}
						
						GuiProduct.CreateControlInstanceArg ccia = new GuiProduct.CreateControlInstanceArg(m_RegionMapIconRoot, layer);
						
						GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FieldSpline.ToString(), placement.name, ccia);
						AddComponentList<UIWidget>(go, ref _widgetList, IsTrue);
						
						RouteInfo routeInfo = new RouteInfo(go, go.name);
						if (routeInfo.m_Spline != null) {
							// Both the line width and the length per U take the route width, and
							// `startRatio` and `endRatio` start at zero.
							routeInfo.m_Spline.m_fOffsetU = Ixrelin.Common.Random.GetSingleFloat(routeInfo.m_strName);
							routeInfo.m_Spline.m_LineWidth = routePolygonWidth;
							routeInfo.m_Spline.m_LengthPerU = routePolygonWidth;
							routeInfo.m_Spline.startRatio = 0.0f;
							routeInfo.m_Spline.endRatio = 0.0f;
							
							routeInfo.tapScale = new GuiFieldMenu.TapScale(routeDownScale, routeDownTangent, routeDownBlendTime, routeUpBlendTime);

							Vector3 posMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
							Vector3 posMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
							
							float colSize = Ixrelin.Field.Api.GetResidentFloat("RouteColliderSize", 10.0f);
							Vector3 add = new Vector3(colSize, colSize, 1.0f);
							Vector3 sub = new Vector3(-colSize, -colSize, -1.0f);
							
							{
								var rp = FullRecordSheet.Find(placement.name);
								// Routes whose record value is not 2 have their point list
								// replaced by `GetCurvePosList` with 40.0f; a value of 2 keeps the
								// marker points as queued.
								if (rp.GetIntValue03() != 2) {
									placement.posList = Ixrelin.Field.Api.GetCurvePosList(placement.posList, 40.0f);
								}
							}
							
							// The bounds cover every point padded by `colSize` in x and y and by 1
							// in z. Example: points (0,0,0) and (100,50,0) with `colSize` 10 give
							// min (-10,-10,-1), max (110,60,1), center (50,25,0) and size
							// (120,70,2).
							for (int j = 0; j < placement.posList.Count; j++) {
								Vector3 pos = placement.posList[j];
								posMax = Vector3.Max(posMax, pos + add);
								posMin = Vector3.Min(posMin, pos + sub);
							}

							Vector3 center = Vector3.Lerp(posMin, posMax, 0.5f);
							Vector3 size = posMax - posMin;
							
							// The object moves to the center and the control points are stored
							// relative to it, (-50,-25,0) and (50,25,0) in the example, so `aabb`
							// is centered on the local origin.
							routeInfo.aabb = new Bounds(Vector3.zero, size);
							routeInfo.m_Obj.transform.localPosition = center;
							for (int j = 0; j < placement.posList.Count; j++) {
								Vector3 pos = placement.posList[j];
								routeInfo.m_Spline.m_ControlPointList.Add(pos-center);
							}
						}
						
						// The route is listed even when its prefab has no spline, in which case it
						// has no bounds or points.
						m_RouteInfoList.Add(routeInfo);
					}
					break;
				case RegionIcon.IconType.Player:
					GuiProduct.CreateControlInstanceArg playerCcia = new GuiProduct.CreateControlInstanceArg(m_RegionMapIconRoot, layer);
					playerCcia.m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);
					
					// Besides the common widget list, the player icon's widgets also go into
					// `_widgetAlwayChangeList`, and its tweeners are gathered through
					// `IsUITweenerShowLoop`.
					m_PlayerIcon = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FieldPlaceIcon.ToString(), _regionIconNode.Value.placements[0].name, playerCcia);
					AddComponentList<UITweener>(m_PlayerIcon, ref _tweenrList, IsUITweenerShowLoop);
					AddComponentList<UIWidget>(m_PlayerIcon, ref _widgetList, IsTrue);
					AddComponentList<UIWidget>(m_PlayerIcon, ref _widgetAlwayChangeList, IsTrue);
					
					break;
				case RegionIcon.IconType.SelectBattle00:
					// SelectBattle00 creates the `GuiSelectBattle` singleton. Each later step runs
					// one of its Init methods, from SelectBattle01 running `Init00` to
					// SelectBattle16 running `Init15`.
					Util.CreateSingleton<GuiSelectBattle>(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_DummyControl.ToString(), Ixrelin.Gui.Constants.SortId.MainMenu);
					break;
				case RegionIcon.IconType.SelectBattle01:
					GuiSelectBattle selectBattle01 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle01.Init00();
					break;
				case RegionIcon.IconType.SelectBattle02:
					GuiSelectBattle selectBattle02 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle02.Init01();
					break;
				case RegionIcon.IconType.SelectBattle03:
					GuiSelectBattle selectBattle03 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle03.Init02();
					break;
				case RegionIcon.IconType.SelectBattle04:
					GuiSelectBattle selectBattle04 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle04.Init03();
					break;
				case RegionIcon.IconType.SelectBattle05:
					GuiSelectBattle selectBattle05 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle05.Init04();
					break;
				case RegionIcon.IconType.SelectBattle06:
					GuiSelectBattle selectBattle06 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle06.Init05();
					break;
				case RegionIcon.IconType.SelectBattle07:
					GuiSelectBattle selectBattle07 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle07.Init06();
					break;
				case RegionIcon.IconType.SelectBattle08:
					GuiSelectBattle selectBattle08 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle08.Init07();
					break;
				case RegionIcon.IconType.SelectBattle09:
					GuiSelectBattle selectBattle09 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle09.Init08();
					break;
				case RegionIcon.IconType.SelectBattle10:
					GuiSelectBattle selectBattle10 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle10.Init09();
					break;
				case RegionIcon.IconType.SelectBattle11:
					GuiSelectBattle selectBattle11 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle11.Init10();
					break;
				case RegionIcon.IconType.SelectBattle12:
					GuiSelectBattle selectBattle12 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle12.Init11();
					break;
				case RegionIcon.IconType.SelectBattle13:
					GuiSelectBattle selectBattle13 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle13.Init12();
					break;
				case RegionIcon.IconType.SelectBattle14:
					GuiSelectBattle selectBattle14 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle14.Init13();
					break;
				case RegionIcon.IconType.SelectBattle15:
					GuiSelectBattle selectBattle15 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle15.Init14();
					break;
				case RegionIcon.IconType.SelectBattle16:
					GuiSelectBattle selectBattle16 = GuiManager.Instance.GetProduct<GuiSelectBattle>();
					selectBattle16.Init15();
					break;
				
				case RegionIcon.IconType.OuterPlayer:
					for (int i = 0; i < _regionIconNode.Value.placements.Length; i++) {
						RegionIcon.Placement placement = _regionIconNode.Value.placements[i];
						
						if (null == placement) {
							break;
						}
						
						// Icon and name are both created at the origin from the same argument.
						// Their depth is saved before their widgets are disabled, and they stay
						// hidden until other code positions and shows them.
						GuiProduct.CreateControlInstanceArg ccia2 = new GuiProduct.CreateControlInstanceArg(m_RegionMapIconRoot, layer);
						
						ccia2.m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);
						
						GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack,
							GuiManager.ResidentResource.g_LayoutFieldFriendIcon.ToString(),
							placement.name + "_icon", ccia2);
						GameObject nameGo = CreateControl(
							GuiManager.ResourcePack.ResidentPack,
							GuiManager.ResidentResource.g_LayoutFieldFriendName.ToString(),
							placement.name + "_name", ccia2);
						
						AddComponentList<UIWidget>(go, ref _widgetList, IsTrue);
						AddComponentList<UIWidget>(nameGo, ref _widgetList, IsTrue);
						
						OuterPlayerIconInfo outerPlayerInfo = new OuterPlayerIconInfo();
						outerPlayerInfo.name = placement.name;
						outerPlayerInfo.iconObject = go;
						outerPlayerInfo.nameObject = nameGo;
						outerPlayerInfo.iconSprite = Util.GetComponent<UISprite>(outerPlayerInfo.iconObject, "Sprite_Icon", false);
						outerPlayerInfo.facebookIconSprite = Util.GetComponent<GuiTexture2DSprite>(outerPlayerInfo.iconObject, "Sprite_Facebook_Icon", false);
						outerPlayerInfo.nameLabel = Util.GetComponent<UILabel>(outerPlayerInfo.nameObject, "Label_Point", false);
						outerPlayerInfo.SaveWidgetDepth();
						Util.SetWidgetEnable(outerPlayerInfo.iconObject, false);
						Util.SetWidgetEnable(outerPlayerInfo.nameObject, false);
						m_OuterPlayerIconList.Add(outerPlayerInfo);
					}
					break;
				}
				
				_regionIconNode = _regionIconNode.Next;
				
				// Only one queued node is handled per call, since `num` reaches 1 after the first
				// node; the rest wait for later calls.
				num += 1;
				if (1 <= num) {
					break;
				}
			}
			
			//リストが空になったらアイコンの生成は無しにします.
			if (null == _regionIconNode) {
				// Clearing the list makes the next call rebuild the queue. `RefleshDiffLevel` and
				// `RefreshObject` run once, after the last control exists.
				_regionIconList = null;
				result = true;
				
				RefleshDiffLevel();
				RefreshObject();
			}
		}
		
		return result;
	}
			
	/// <summary>
	/// True only when `IsClickable` holds and field user input, the main menu's tab wait and the UI
	/// are all enabled.
	/// </summary>
	public bool IsClickableWithMainManu() {
		if (IsClickable() && Ixrelin.Field.Api.IsUserEnable() && GuiManager.Instance.mainMenu.IsWaitTabClick && GuiManager.Instance.IsEnableUI()) {
			return true;
		}
		return false;
	}

	public bool IsTutorialStatus() {
		if (m_Status == Status.Tutorial || m_Status == Status.TutorialWait) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Every nested test must pass: no tap sprite, zone in field idle or menu-on-field idle, and no
	/// action sequence playing. Status must be WaitSelect or a tutorial status, or the
	/// FieldMenuTelepo tutorial must be unfinished. No return to title or exit window may be
	/// pending, and the foothold step must be None or Entry.
	/// </summary>
	public bool IsClickable() {
		if (null == m_TapSprite) {
			if (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE
			 || Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_IDLE) {
				if (FieldManager.Instance.PlayActionSequenceStep == FieldManager.PLAY_ACTIONSEQUENCE_STEP.NONE) {
					if (m_Status == Status.WaitSelect 
					 || IsTutorialStatus() 
					 || !Ixrelin.Gui.Api.IsFinishTutorial(Ixrelin.Gui.Constants.TutorialKind.FieldMenuTelepo)) {
						if (!Ixrelin.Zone.Api.IsReturnToTitle() && !GuiManager.Instance.IsCreateExitGameWindow) {
							if (Resident.footHoldStep == Resident.FootHoldStep.None 
							 || Resident.footHoldStep == Resident.FootHoldStep.Entry) {
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Does nothing until the tap sprite's product reports `IsShowLoop`; then it requests the world
	/// map and moves to TapSpriteHide. `m_TapSprite` must be set when this runs.
	/// </summary>
	void __OnExitBonusRegoinClick() {
		GuiProduct cTapSprite = m_TapSprite.GetComponent<GuiProduct>();
		if (!cTapSprite.IsShowLoop){
			return;
		}

        Ixrelin.Zone.Api.SetGoToWorldMap(true);

        m_Status = Status.TapSpriteHide;

	}
	
	/// <summary>
	/// A press only shrinks the route through its tap scale. The release plays the tap sound named
	/// by a resident string with a default, opens the route window for the object's name and waits
	/// in RouteWait.
	/// </summary>
	void __OnRouteClick(GameObject obj, bool pressed) {
		if (pressed) {
			RouteInfo routeLocksInfo = FindRouteInfo(obj.name);
			routeLocksInfo.tapScale.Down();

		} else {
			
			string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
			Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field, soundResourceName, Ixrelin.Field.Api.GetResidentString("RouteTapSe", "system_se_cursor_01"), 1.0f);
			
			Ixrelin.Gui.Api.CreateRouteWindow(obj.name);
			
			m_Status = Status.RouteWait;
		}
		
	}
	
	void __OnRouteLockClick(GameObject lockIcon, bool pressed) {
		
		// The lock icon's name holds the route name before its first '/'.
		string[] routeName = lockIcon.name.Split('/');
		string sRouteName = routeName[0];
		
		// The server target id is one-based, so one is subtracted to index `statePools`; id 3
		// reads `statePools[2]`.
		int targetId = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(sRouteName) - 1;
		
		DbManager.RegionSaveData rsd = Ixrelin.Db.Api.GetRegionSaveData();
		
		// `ClickObject` is called on every press and release, even when the lock has no text and
		// nothing else happens.
		m_NavigationMapScrollView.ClickObject();
		
		string stateChangeName = Ixrelin.Field.Api.GetStateChangeNameFromServerUniqueIndex(rsd.statePools[targetId].currentStateChange);
		
		var scpa = RecordSheet21.Find(stateChangeName);
		
		// Only locks whose state-change record has non-empty text react. A press shrinks the route
		// and pushes it to the front of `_tapTargetRouteLocks`; a release plays a sound and opens
		// the lock window with that text.
		if (scpa.GetText116().Length > 0) {
			if (pressed) {
				RouteInfo routeLocksInfo = FindRouteInfo(sRouteName);
				routeLocksInfo.tapScale.Down();
				
				_tapTargetRouteLocks.AddFirst(routeLocksInfo);
			} else {
				string soundResourceName = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
				Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field, soundResourceName, Ixrelin.Field.Api.GetResidentString("RouteLockTapSe", "system_se_cursor_01"), 1.0f);

				Ixrelin.Gui.Api.CreateRouteLock(scpa.GetText116(), sRouteName, false);
				m_Status = Status.RouteLock;
			}
		}
	}
	
	//チュートリアルからの擬似クリック
	public void PressGadgetTutorial(string gadgetName) {
		// Passing false skips the press step, so the tutorial goes straight to the release path
		// with no tap-scale effect. Unknown names are ignored.
		GadgetInfo gadInfo = FindGadgetInfo(gadgetName);
		if(gadInfo != null)
			__OnGadgetClick(gadInfo.m_Obj, false);	
	}
	
	void __OnGadgetClick(GameObject gadget, bool pressed) {
		
		// The tapped object is recorded on both press and release, before the branch.
		m_TapGameObject = gadget;
		
		string sGadgetName = m_TapGameObject.name;
		
		if (pressed) {
			GadgetInfo gadgetInfo = FindGadgetInfo(sGadgetName);
			gadgetInfo.tapScale.Down();
			
			_tapTargetGadgets.AddFirst(gadgetInfo);
		} else {
			m_NavigationMapScrollView.ClickObject();
			
			// The release chooses Telepo when `IsTapTelepoTarget` reports true, otherwise
			// SelectBattle.
			if (IsTapTelepoTarget()) {		
				m_Status = Status.Telepo;
			} else {
				m_Status = Status.SelectBattle;
			}
			
		}
		
	}
	
	/// <summary>
	/// Only the release acts. When a gadget holds two or more outer players, the first `count`
	/// slots rotate left by one, so [A, B, C, null, ...] becomes [B, C, A, null, ...]. This treats
	/// the non-null entries as packed at the front. The gadget's icons are then refreshed and the
	/// widgets marked as changed.
	/// </summary>
	void __OnOuterPlayerClick(OuterPlayerIconInfo clickObject, bool pressed) {
		if (!pressed) {
			m_NavigationMapScrollView.ClickObject();
			
			GadgetInfo gadgetInfo = clickObject.gadgetInfo;
			
			int count = 0;
			for (int i = 0; i < gadgetInfo.outerPlayerIconInfoRef.Length; i++) {
				if (null != gadgetInfo.outerPlayerIconInfoRef[i]) {
					count++;
				}
			}
			
			if (count >= 2) {
				OuterPlayerIconInfo display = gadgetInfo.outerPlayerIconInfoRef[0];
				
				for (int i = 0; i < count-1; i++) {
					gadgetInfo.outerPlayerIconInfoRef[i] = gadgetInfo.outerPlayerIconInfoRef[i+1];
				}
				gadgetInfo.outerPlayerIconInfoRef[count-1] = display;
				gadgetInfo.RefreshOuterPlayerInfo();
				UpdateWidgetMarkAsChange();

			}
		}
	}
	
	/// <summary>
	/// Picks the first active gadget, in list order, whose local position lies within the squared
	/// distance `m_SqrtRegionMapIconSize` of `pos`. For example, icon (10,0,0) and pos (13,4,0)
	/// give 9 + 16 = 25. With no hit, or when input is not clickable, `_longPressObject` keeps its
	/// old value.
	/// </summary>
	public void LongPressGadget(Vector3 pos) {
		if (IsClickableWithMainManu()) {
			foreach (GadgetInfo gadgetinfo in m_GadgetInfoList) {
				if (gadgetinfo.m_Obj.activeInHierarchy) {
					float sqrt = (gadgetinfo.m_Obj.transform.localPosition - pos).sqrMagnitude;
					if (sqrt <= m_SqrtRegionMapIconSize) {
						_longPressObject = gadgetinfo.m_Obj;
						return;
					}
				}
			}
		}
	}
	
}
