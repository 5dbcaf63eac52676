/*
 * Handles taps on the field region map and rebuilds its icons from save data. PressGadget
 * hit-tests a tap position against gadget icons, route lock icons and outer-player icons, in that
 * order, and hands the first hit to its click handler. RefreshObject reads state-pool flag bits to
 * set each gadget's and route's visibility, sprite and tint, and creates or destroys route lock
 * icons. It also places the followed outer players into the icon slots and passes the placed
 * players to OuterPlayerThumnailManager. That manager is a step machine: Load only records the
 * request, and the diff and card loads happen over later Update calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Gui;
using Ixrelin.Effect;
using Ixrelin.DataSheet;
using Ixrelin.Zone;
using Ixrelin.Sound;
using Ixrelin.Db;
using Ixrelin.Field;


public partial class GuiFieldMenu : GuiProduct
{
	// リングメニュー
	private class RingMenuRequest
	{
		/// <summary>
		/// The only constructor overwrites this, so the initial true never survives construction.
		/// </summary>
		public bool m_IsShowHide = true;

		public RingMenuRequest(bool bIsShowHide)
		{
			m_IsShowHide = bIsShowHide;
		}
	}

	/// <summary>
	/// OuterPlayerサムネイルマネージャ
	/// </summary>
	public class OuterPlayerThumnailManager
	{
		// 読み込み要求されたOuterプレイヤー
		private DbManager.OuterPlayer[] _loadRequestOuterPlayers;

		// 読み込み要求
		private List<int> _loadRequest;

		// 破棄要求
		private List<int> _unloadRequest;

		// 処理ステップ
		private Step _step = Step.EndRequestWait;

		// カードマネージャ
		private Ixrelin.Gui.CardManager _cardManager = new Ixrelin.Gui.CardManager(384, Ixrelin.Gui.GuiAtlasData.Kind.CardThum);

		// 読み込み済み
		private List<int> _loaded = new List<int>();

		public OuterPlayerThumnailManager()
		{
		}

		public Ixrelin.Gui.CardManager CardManager
		{
			get {
				return _cardManager;
			}
		}

		/// <summary>
		/// 読み込み要求
		/// </summary>
		public void Load(DbManager.OuterPlayer[] outerPlayers)
		{
			// Only stores the array; the diff against loaded IDs happens when Update reaches
			// Step.Unload. A second call before then replaces the first, so only the latest
			// request is processed.
			_loadRequestOuterPlayers = outerPlayers;
		}

		/// <summary>
		/// 全て破棄
		/// </summary>
		public void UnloadAll()
		{
			// Releases the cards and forgets the loaded IDs, so a later request loads them again.
			// _step is left untouched.
			_cardManager.UnLoadAll();
			_loaded.Clear();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// One full cycle is EndRequestWait → Unload → UnloadWait → Load → LoadWait →
			// EndRequestWait. Every step except EndRequestWait waits for IsCreated() to be true,
			// so a step can take several calls. The machine starts in EndRequestWait, so
			// _loadRequest and _unloadRequest are first filled in Unload before the Load steps
			// ever read them.
			switch (_step) {
			case Step.Load:
				// All missing IDs are requested at once; they are recorded in _loaded only once
				// LoadWait sees IsCreated() true again.
				if (_cardManager.IsCreated()) {
					for (int Index=0; Index<_loadRequest.Count; ++Index) {
						_cardManager.LoadRequest(_loadRequest[Index]);
					}
					_step = Step.LoadWait;
				}
				break;

			case Step.LoadWait:
				if (_cardManager.IsCreated()) {
					for (int Index=0; Index<_loadRequest.Count; ++Index) {
						_loaded.Add(_loadRequest[Index]);
					}
					_step = Step.EndRequestWait;
				}
				break;

			case Step.EndRequestWait:
				// A pending Load call is picked up only here, so a request made during the other
				// steps waits until the current cycle ends.
				if (_loadRequestOuterPlayers != null) {
					_step = Step.Unload;
				}
				break;

			case Step.Unload:
				if (_cardManager.IsCreated()) {
					// Load(null) after the step changed sends the machine back to waiting without
					// touching the card lists.
					if (_loadRequestOuterPlayers == null) {
						_step = Step.EndRequestWait;
					}
					else {
						// 必要なサムネイルID
						List<int> requestIds = new List<int>();
						// Duplicate image IDs collapse: three players with IDs 5, 5 and 9 give
						// requestIds {5, 9}.
						for (int Index=0; Index<_loadRequestOuterPlayers.Length; ++Index) {
							int imageId = _loadRequestOuterPlayers[Index].GetCurrentDeckJobImageId();
							if (!requestIds.Contains(imageId)) {
								requestIds.Add(imageId);
							}
						}

						// 未読み込みのものを読み込む
						_loadRequest = new List<int>();
						for (int Index=0; Index<requestIds.Count; ++Index) {
							int imageId = requestIds[Index];
							if (!_loaded.Contains(imageId)) {
								_loadRequest.Add(imageId);
							}
						}

						// 不要になったものを破棄する
						_unloadRequest = new List<int>();
						for (int Index=0; Index<_loaded.Count; ++Index) {
							int imageId = _loaded[Index];
							if (!requestIds.Contains(imageId)) {
								_unloadRequest.Add(imageId);
							}
						}

						// Cleared before the wait steps, so a Load call made while unloading or
						// loading counts as the next request and is not lost.
						_loadRequestOuterPlayers = null;
						for (int Index=0; Index<_unloadRequest.Count; ++Index) {
							_cardManager.UnLoadRequest(_unloadRequest[Index]);
						}
						_step = Step.UnloadWait;
					}
				}
				break;

			case Step.UnloadWait:
				if (_cardManager.IsCreated()) {
					for (int Index=0; Index<_unloadRequest.Count; ++Index) {
						// Unloads are confirmed before the Load step runs, so in each cycle the
						// unneeded cards are released before the new ones are requested.
						_loaded.Remove(_unloadRequest[Index]);
					}
					_step = Step.Load;
				}
				break;
			}
			// Runs on every call, whatever the step, including the waiting steps.
			_cardManager.OnUpdate();
		}

		/// <summary>
		/// The transition order comes from the switch in Update, not from the order of these
		/// members.
		/// </summary>
		public enum Step
		{
			Load,
			LoadWait,
			EndRequestWait,
			Unload,
			UnloadWait,
		}
	}

	/// <summary>
	/// ガジェット周辺アイコン
	/// </summary>
	public partial class GadgetAroundIcon
	{
		// アイコンを保持するかどうか
		private bool _iconHold;

		// アイコンオブジェクト
		protected GameObject _iconObj;

		// 消滅エフェクトの割り当て先
		private GameObject _depopEffectAttachObj;

		// 管理しているアイコンスプライト
		protected List<KeyValuePair<UISprite, string>> _managmentIconSpriteList;

		// 積まれたアクション
		public HashSet<string> _stackAction = new HashSet<string>();

		public GadgetAroundIcon()
		{
		}

		public bool Hold
		{
			get {
				return _iconHold;
			}
			set {
				_iconHold = value;
			}
		}

		public GameObject IconObject
		{
			get {
				return _iconObj;
			}
		}

		public string IconObjectName
		{
			get {
				// Returns an empty string, never null, when there is no icon object.
				string name = "";
				if (_iconObj != null) {
					name = _iconObj.name;
				}
				return name;
			}
		}

		/// <summary>
		/// The set ignores duplicates, so pushing the same action twice keeps one entry.
		/// </summary>
		public void AddStackAction(string action)
		{
			_stackAction.Add(action);
		}

		/// <summary>
		/// The base class always reports not visible; subclasses override this to decide from the
		/// gadget info.
		/// </summary>
		public virtual bool IsVisible(GadgetInfo info)
		{
			return false;
		}

		public bool IsVisibleHold(GadgetInfo info)
		{
			// While held, visibility depends only on whether the icon object exists, and info is
			// ignored.
			if (_iconHold) {
				return (_iconObj != null);
			}
			return IsVisible(info);
		}

		public virtual void UpdateStackAction(GadgetInfo info)
		{
		}

		/// <summary>
		/// The base version creates nothing. Overrides receive the shared widget and tweener lists
		/// by ref so they can add what they create.
		/// </summary>
		public virtual void UpdateCreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
		{
		}

		/// <summary>
		/// An empty string from the base version means there is no icon to create.
		/// </summary>
		public virtual string GetCreateIconName(GadgetInfo info)
		{
			return "";
		}
	}

	/// <summary>
	/// タップダウン
	/// </summary>
	public void PressGadget(Vector3 pos, bool pressed)
	{
		// メインメニューの多重操作抑止
		if (!IsClickableWithMainManu()) {
			return;
		}

		// A release first restores the tap scale of every gadget and route, then still hit-tests
		// below, so the release reaches the click handler with pressed false.
		if (!pressed) {
			RequestTapUp();
		}
		
		// In teleport-target mode, a gadget is tested only if telepo is set, bit 0x00010000 is set
		// and it is not the current gadget; the route-lock and outer-player checks are skipped
		// entirely.
		bool bIsTapTelepo = IsTapTelepoTarget();
		for (int Index=0; Index<m_GadgetInfoList.Count; ++Index) {
			GadgetInfo gadgetInfo = m_GadgetInfoList[Index];
			DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (gadgetInfo.m_strName);
			if (stateSaveData == null)
				continue;
			if (bIsTapTelepo
			    && (!gadgetInfo.telepo
			        || ((stateSaveData.localFlag & 0x00010000) == 0)
			        || (Ixrelin.Field.Api.GetCurrentGadgetName() == gadgetInfo.m_strName)))
				continue;
			// 非表示ではなく	安全でなく	解放ではない・・・タップ対象
			if (	   ((stateSaveData.localFlag & 0x00020000) == 0)
				    && (!stateSaveData.IsSafety())
				    && ((stateSaveData.localFlag & 0x10000000) == 0)) {
				// A squared distance is compared directly with m_SqrtRegionMapIconSize, so that
				// field must hold the squared hit radius: a 40-unit radius needs 1600.
				float distance = (gadgetInfo.m_Obj.transform.localPosition - pos).sqrMagnitude;
				if (distance <= m_SqrtRegionMapIconSize) {
					__OnGadgetClick(gadgetInfo.m_Obj, pressed);
					// The first hit in list order wins, so gadgets take precedence over route
					// locks and outer players at the same spot.
					return;
				}
			}
		}
		
		
		// テレポ操作でない場合
		if (!bIsTapTelepo) {
			// リージョンマップアイコン上でのフリック操作をチェック
			for (int Index=0; Index<m_RouteInfoList.Count; ++Index) {
				RouteInfo routeInfo = m_RouteInfoList[Index];
				// Only lock icons that exist and are active in the hierarchy can be tapped.
				if ((routeInfo.lockIcon != null)
				    && (routeInfo.lockIcon.activeInHierarchy)) {
					float distance = (routeInfo.lockIcon.transform.localPosition - pos).sqrMagnitude;
					if (distance <= m_SqrtRegionMapIconSize) {
						__OnRouteLockClick(routeInfo.lockIcon, pressed);
						return;
					}
				}
			}
			
			// リージョンマップアイコン上でのフリック操作をチェック
			for (int Index=0; Index<m_OuterPlayerIconList.Count; ++Index) {
				OuterPlayerIconInfo info = m_OuterPlayerIconList[Index];
				if (info.IsExist()) {
					float distance = (info.iconObject.transform.localPosition - pos).sqrMagnitude;
					if (distance <= m_SqrtRegionMapIconSize) {
						__OnOuterPlayerClick(info, pressed);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// ダブルクリック
	/// </summary>
	public void PressDoubleClick(Vector3 pos, bool pressed)
	{
		// メインメニューの多重操作抑止
		if (!IsClickableWithMainManu()) {
			return;
		}

		if (pressed) {
			return;
		}
	}

	/// <summary>
	/// タップ状態を解除する
	/// </summary>
	public void RequestTapUp()
	{
		// Called on every release so that no icon stays in its pressed scale.
		foreach (var gadgetInfo in m_GadgetInfoList) {
			gadgetInfo.tapScale.Up();
		}
		foreach (var routeInfo in m_RouteInfoList) {
			routeInfo.tapScale.Up();
		}
	}

	/// <summary>
	/// 表示オブジェクトを取得してアイコンを配置
	/// </summary>
	public void RefreshObject()
	{
		// 更新判定の時間を設定
		{
			// The time is truncated to the hour: 14:37:12 UTC becomes 14:00:00. The new DateTime
			// has Kind Unspecified rather than Utc.
			System.DateTime now = Ixrelin.Db.Api.GetUTCDate();
			_refreshTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
		}

		DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();

		Ixrelin.Gui.Util.SetText(m_LabelName, Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Api.GetUserName(true)), false);

		// システムThermにきっちりとした取り決めが決められる前はここで指標となる色を取得
		float safetyGray = Ixrelin.Field.Api.GetResidentFloat("GadgetSafetyGrayScale", 0.5f);
		Color SafetyGrayScaleColor = new Color(safetyGray, safetyGray, safetyGray, 1.0f);

		// Offsets are looked up by exact key strings, so resident data must use the same spelling.
		Vector3 gadgetOffsetTopRight = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRightX", 80.0f),
		                                           Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRgihtY", 80.0f),
		                                           0.0f);

		Vector3 gadgetSmallOffsetTopRight = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRightX", 60.0f),
		                                                Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRgihtY", 60.0f),
		                                                0.0f);
		
		Vector3 gadgetOffsetBottomRight = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRightX", 80.0f),
		                                              Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRgihtY", -80.0f),
		                                              0.0f);
		
		
		Vector3 gadgetSmallOffsetBottomRight = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRightX", 60.0f),
		                                                   Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRgihtY", -60.0f),
		                                                   0.0f);

		// ガジェットアイテムごとの補正
		Vector3 gadgetBigSabotenAddOffset = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetX", 0.0f),
		                                                Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetY", 0.0f),
		                                                0.0f);
		
		Vector3 gadgetChaosAddOffset = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetX", 0.0f),
		                                           Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetY", 0.0f),
		                                           0.0f);
		
		Vector3 gadgetGoalAddOffset = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetX", -20.0f),
		                                          Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetY", -20.0f),
		                                          0.0f);
		
		RecordSheet14.RecordEntry lineData = null;
		// The region name maps to a SheetData2 entry whose caption selects the RecordSheet14 row.
		// An empty caption leaves lineData null, which skips the whole flag block and the arena
		// check by Text100 below.
		var lineDataTemp = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
		if(!string.IsNullOrEmpty(lineDataTemp.GetCaption()))lineData = RecordSheet14.Find(lineDataTemp.GetCaption());
		if(lineData != null) {

			// クリアイベントで
			if ((regionSaveData.regionFlag & 0x00010000) != 0) {

				// 元オリに戻る
				{
					// Sets bit 0x00100000 on each named gadget in Text85..Text99 (15 fields),
					// skipping empty names.
					string[] strGadgetNames = new string[] {
						lineData.GetText85(),
						lineData.GetText86(),
						lineData.GetText87(),
						lineData.GetText88(),
						lineData.GetText89(),
						lineData.GetText90(),
						lineData.GetText91(),
						lineData.GetText92(),
						lineData.GetText93(),
						lineData.GetText94(),
						lineData.GetText95(),
						lineData.GetText96(),
						lineData.GetText97(),
						lineData.GetText98(),
						lineData.GetText99(),
					};
					for (int Index=0; Index<strGadgetNames.Length; ++Index) {
						if (!string.IsNullOrEmpty(strGadgetNames[Index])) {
							DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (strGadgetNames[Index]);
							stateSaveData.localFlag |= 0x00100000;
						}
					}
					
					// コロシアム1開通だったら戦うまでは開始地点は表示しなくていいので非表示指定
					// 非表示指定されていることを確認して問題なければ削除
					string[,] strGadgetNames2 = new string[,] {
						{    ""																, lineData.GetText86()	, lineData.GetText87(), 	lineData.GetText88(), 	lineData.GetText89(), lineData.GetText90() 	, lineData.GetText91(), lineData.GetText92()		, lineData.GetText93()	},
						{    ""																, lineData.GetText94()			, lineData.GetText95(), 		lineData.GetText96(), 	lineData.GetText97()									, ""									, ""									, ""									,	""											},
						{    ""																, lineData.GetText98()	, lineData.GetText99(), 	""										, 	""									, ""									, ""									, ""									,	""											},
					};
					// Clears that bit again for the row picked by colosseumBattleStage: stage 0
					// clears Text86..Text93, stage 1 Text94..Text97, stage 2 Text98 and Text99.
					// Column 0 is empty in every row, so Text85 keeps the bit. Stage 3 or higher
					// clears nothing.
					if (regionSaveData.colosseumBattleStage < strGadgetNames2.GetLength(0)) {
						for (int Index=0; Index<strGadgetNames2.GetLength(1); ++Index) {
							if (!string.IsNullOrEmpty(strGadgetNames2[regionSaveData.colosseumBattleStage, Index])) {
								DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (strGadgetNames2[regionSaveData.colosseumBattleStage, Index]);
								stateSaveData.localFlag &= ~(uint)0x00100000;
							}
						}
					}
				}
			}
			else {

				// 元オリに戻る
				{
					// Unlike the branch above, this list starts at Text86. Text85 is decided by
					// the route check below, and this branch only sets bits, never clears them.
					string[] strGadgetNames = new string[] {
						lineData.GetText86(),
						lineData.GetText87(),
						lineData.GetText88(),
						lineData.GetText89(),
						lineData.GetText90(),
						lineData.GetText91(),
						lineData.GetText92(),
						lineData.GetText93(),
						lineData.GetText94(),
						lineData.GetText95(),
						lineData.GetText96(),
						lineData.GetText97(),
						lineData.GetText98(),
						lineData.GetText99(),
					};
					for (int Index=0; Index<strGadgetNames.Length; ++Index) {
						if (!string.IsNullOrEmpty(strGadgetNames[Index])) {
							DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (strGadgetNames[Index]);
							stateSaveData.localFlag |= 0x00100000;
						}
					}
					
					// 次の街に進むルートが移動中の場合は元オリに戻るを不可にする
					string routeName = Ixrelin.Field.Api.FindRoute(lineData.GetText85(), lineData.GetText100());
					DbManager.StatePoolSaveData stateSaveData2 = Ixrelin.Field.Api.GetStatePoolSaveData(routeName);
					// Text85 is left unflagged only when the route to Text100 has state data,
					// lacks bit 0x00020000 and the current gadget is Text100. Otherwise it gets
					// bit 0x00100000 too.
					if ((stateSaveData2 == null) || ((stateSaveData2.localFlag & 0x00020000) != 0) || (Ixrelin.Field.Api.GetCurrentGadgetName() != lineData.GetText100()))
					{
						DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (lineData.GetText85());
						stateSaveData.localFlag |= 0x00100000;
					}
				}
			}
		}

		// 全部でガジェットを回す
		for (int Index=0; Index<m_GadgetInfoList.Count; ++Index) {
			GadgetInfo gadgetInfo = m_GadgetInfoList[Index];
			DbManager.StatePoolSaveData stateSaveData = Ixrelin.Field.Api.GetStatePoolSaveData (gadgetInfo.m_strName);
			if (stateSaveData == null) {
				continue;
			}
			// The widget is enabled when neither 0x08000000 nor 0x00020000 is set and disabled
			// when 0x00020000 is set. With only 0x08000000 set, its enable state is left as it
			// was.
			if (((stateSaveData.localFlag & 0x08000000) == 0) && ((stateSaveData.localFlag & 0x00020000) == 0)) {
				Ixrelin.Gui.Util.SetWidgetEnable(gadgetInfo.m_Obj, true, true);
			}
			else if ((stateSaveData.localFlag & 0x00020000) != 0) {
				Ixrelin.Gui.Util.SetWidgetEnable(gadgetInfo.m_Obj, false, true);
			}

			RecordSheet10.DataRecord stateData = RecordSheet10.Find(gadgetInfo.m_strName);
			// With bit 0x10000000 set, the label shows the "$field_info_48" text instead of the
			// sheet name.
			bool isSelectMode = (stateSaveData.localFlag & 0x10000000) != 0;
			Ixrelin.Gui.Util.SetText(gadgetInfo.nameLabel, Ixrelin.Gui.Util.GetGuiText(isSelectMode ? "$field_info_48" : stateData.GetName()), true);

			gadgetInfo.UpdateAroundIcon(ref _widgetAlwayChangeList, ref _widgetList, ref _tweenrList);

			// テレポ情報にセットされているアイコンを変更
			int serverTargetId = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(gadgetInfo.m_strName);
			// Icon priority is arena (the Text100 gadget or capacity 6 or 7), then the reward
			// sprite while bit 0x00080000 is clear, then the checkmark when 0x00010000 is set,
			// then "icon_claer". For example, a cleared gadget with a reward sprite and 0x00080000
			// clear shows the reward, not the checkmark.
			if ((serverTargetId > 0) && (gadgetInfo.baseSprite != null)) {
				Color iconColor = Color.white;

				GuiManager.AtlasResource atlasResource = GuiManager.AtlasResource.ResidentIcon;
				string strIconSpriteName = "";

				string rewardSpriteName = GetRewardSpriteName(gadgetInfo.m_strName);

				// アリーナ
				if (((lineData != null) && (gadgetInfo.m_strName == lineData.GetText100()))
				         || ((stateData.GetCapacity() == 6) || (stateData.GetCapacity() == 7))){

					// アリーナ
					strIconSpriteName = "icon_Arena";
					atlasResource = GuiManager.AtlasResource.ResidentIcon;
					iconColor =  Color.white;
				}
				// 報酬
				else if (((stateSaveData.localFlag & 0x00080000) == 0)
				         && (!string.IsNullOrEmpty(rewardSpriteName))) {

					// 報酬
					strIconSpriteName = rewardSpriteName;
					atlasResource = GuiManager.AtlasResource.ResidentIcon;
					iconColor =  Color.white;
				}
				// クリアチェックマーク
				else if ((stateSaveData.localFlag & 0x00010000) != 0) {

					// クリアマーク
					atlasResource = GuiManager.AtlasResource.ResidentAtlas;
					strIconSpriteName = "checkmark";
					// Resident integers in 0..255 are scaled to 0..1. The defaults give (0, 1, 0)
					// with alpha 1.
					iconColor = new Color(Ixrelin.Field.Api.GetResidentInteger("GadgetClearCheckR", 0) / 255.0f,
					                      Ixrelin.Field.Api.GetResidentInteger("GadgetClearCheckG", 255) / 255.0f,
					                      Ixrelin.Field.Api.GetResidentInteger("GadgetClearCheckB", 0) / 255.0f);
				}

				// 何も無しクリア
				if (string.IsNullOrEmpty(strIconSpriteName)) {
					strIconSpriteName = "icon_claer";
				}
				Color diffLevelColor = Color.white;
				gadgetInfo.baseSprite.atlas = GuiManager.Instance.GetAtlas(atlasResource);
				gadgetInfo.baseSprite.spriteName = strIconSpriteName;
				// Safety or bit 0x10000000 dims both sprites: white times the 0.5 grey gives (0.5,
				// 0.5, 0.5, 1).
				if ((stateSaveData.IsSafety()) || ((stateSaveData.localFlag & 0x10000000) != 0)) {
					iconColor *= SafetyGrayScaleColor;
					diffLevelColor *= SafetyGrayScaleColor;
				}
				gadgetInfo.baseSprite.color = iconColor;
				gadgetInfo.diffLevelSprite.color = diffLevelColor;
			}

			// Every gadget's outer-player slots are cleared, whether or not it has a server target
			// ID, so the assignment below starts from empty.
			for (int i = 0; i < gadgetInfo.outerPlayerIconInfoRef.Length; i++) {
				gadgetInfo.outerPlayerIconInfoRef[i] = null;
			}
		}

		// OuterInfoを非表示
		for (int Index=0; Index<m_OuterPlayerIconList.Count; ++Index) {
			// Every icon is reset and unlinked first. When there are no followed players, the
			// block below is skipped, so the icons stay blank and the thumbnail manager gets no
			// new request.
			m_OuterPlayerIconList [Index].iconSprite.atlas = GuiManager.Instance.GetAtlas (GuiManager.AtlasResource.ResidentIcon);
			m_OuterPlayerIconList [Index].iconSprite.spriteName = "icon_claer";
			m_OuterPlayerIconList [Index].setupSprite = false;
			m_OuterPlayerIconList [Index].gadgetInfo = null;
		}
		if (DbManager.Instance._followingOuterPlayers != null && DbManager.Instance._followingOuterPlayers.Length > 0) {

			// OuterInfoを表示
			DbManager.OuterPlayer[] targetOuterPlayers = new DbManager.OuterPlayer[DbManager.Instance._followingOuterPlayers.Length];
			for (int Index=0; Index<targetOuterPlayers.Length; ++Index) {
				targetOuterPlayers [Index] = DbManager.Instance._followingOuterPlayers [Index];
			}
			// ログイン順でソート
			for (int Index=0; Index<targetOuterPlayers.Length-1; ++Index) {
				for (int Index2=Index+1; Index2<targetOuterPlayers.Length; ++Index2) {
					if (targetOuterPlayers [Index].lastLoginTime < targetOuterPlayers [Index2].lastLoginTime) {
						DbManager.OuterPlayer tmp = targetOuterPlayers [Index];
						targetOuterPlayers [Index] = targetOuterPlayers [Index2];
						targetOuterPlayers [Index2] = tmp;
					}
				}
			}
			// 編集の効率化のためソート結果を独立させる
			List<DbManager.OuterPlayer> sortOuterPlayers = new List<DbManager.OuterPlayer> ();

			ushort inGameRegionId = (ushort)Ixrelin.Db.Api.GetRegion();
			int counter = 0;
			// A player takes the next icon slot only if it is in the current region and its gadget
			// resolves to a GadgetInfo. The loop stops once every slot is used.
			for (int Index=0; Index<targetOuterPlayers.Length; ++Index) {

				// 今のリージョンと同じなら
				if (targetOuterPlayers [Index].currentRegion == inGameRegionId) {

					DbManager.OuterPlayer player = targetOuterPlayers [Index];

					// 編集したリストのインデックスを指定するものとして
					string gadgetName = Ixrelin.Field.Api.GetGadgetRouteNameFromServerTargetId (player.currentGadget);
					if (!string.IsNullOrEmpty(gadgetName)) {
						GadgetInfo gadgetInfo = FindGadgetInfo(gadgetName);
						if (gadgetInfo != null) {
							OuterPlayerIconInfo outerInfo = m_OuterPlayerIconList[counter];
							Vector3 base_pos = Vector3.zero;

							// If all of the gadget's slots are taken, the icon still gets this
							// gadget but is not listed in the gadget's array.
							for (int i = 0; i < gadgetInfo.outerPlayerIconInfoRef.Length; i++) {
								if (gadgetInfo.outerPlayerIconInfoRef[i] == null) {
									gadgetInfo.outerPlayerIconInfoRef[i] = outerInfo;
									break;
								}
							}

							Ixrelin.Gui.Util.SetText(outerInfo.nameLabel, Ixrelin.Gui.Util.GetGuiText(player.playerName), true);
							outerInfo.thumnailId			= player.GetCurrentDeckJobImageId ();
							outerInfo.gadgetInfo			= gadgetInfo;

							sortOuterPlayers.Add (targetOuterPlayers [Index]);

							++counter;

							// 表示できるアイコン数に達したら終了
							if (m_OuterPlayerIconList.Count <= counter) {
								break;
							}
						}
					}
				}
			}
			
			// カードマネージャに編集リストを投げる
			_outerPlayerThumnailManager.Load(sortOuterPlayers.ToArray());

			// Runs after all assignments so each gadget sees its complete set of slot references.
			for (int Index=0; Index<m_GadgetInfoList.Count; ++Index) {
				GadgetInfo gadgetInfo = m_GadgetInfoList[Index];
				gadgetInfo.RefreshOuterPlayerInfo();
			}
		}

		// ルート用スプライトの設定
		string strRouteSpliteNormal = Ixrelin.Field.Api.GetResidentString("RouteSpliteNormal", "uv_tex004");
		string strRouteSpliteMove = Ixrelin.Field.Api.GetResidentString("RouteSpliteMove", "uv_tex002");
		string strRouteSpliteLock = Ixrelin.Field.Api.GetResidentString("RouteSpliteLock", "uv_tex000");
		string strRouteSpliteCustum1 = "uv_tex007";
		string strRouteSpliteRivise = "uv_tex001";
		float strRouteScrollSpeed = Ixrelin.Field.Api.GetResidentFloat("RouteScrollSpeed", 0.2f);
		float RoutePolygonWidth = Ixrelin.Field.Api.GetResidentFloat("RoutePolygonWidth", 30.0f);

		foreach (RouteInfo routeInfo in m_RouteInfoList) {
			FullRecordSheet.FullRecord gadgetDataSheet = FullRecordSheet.Find(routeInfo.m_strName);
			int serverTargetId = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(routeInfo.m_strName);
			if (serverTargetId > 0) {
				RecordSheet21.Record stateChangeData = RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeName(routeInfo.m_strName));
				// statePools is indexed from zero while server target IDs start at 1, so routes
				// with an ID of 0 or less are skipped and keep their current display.
				DbManager.StatePoolSaveData stateSaveData = regionSaveData.statePools[serverTargetId - 1];
			
				// ルート先が使用されていない
				if ((stateSaveData.localFlag & 0x00020000) != 0) {

					// ガジェットを非表示
					routeInfo.m_Obj.SetActive(false);
				}
				else {

					// ガジェットを表示
					routeInfo.m_Obj.SetActive(true);
				}
			
				// ライン情報
				bool isReverseU = routeInfo.m_Spline.m_bIsReverseU;
				bool isLocked = false;
				string spliteName = strRouteSpliteNormal;
				// IntValue03 picks the line style: 0 is normal, 2 is border with Divide blending,
				// 3 is custom, and any other value keeps the normal sprite. Divide is never reset
				// here once set, and the lock bit below overrides the sprite.
				switch (gadgetDataSheet.GetIntValue03()) {
					// 通常
				case 0:
					break;
					
					// 境界線
				case 2:
					routeInfo.m_Spline.positionBlendType = GuiSplineSprite.PositionBlendType.Divide;
					spliteName = strRouteSpliteRivise;
					break;
					
					// カスタム
				case 3:
					spliteName = strRouteSpliteCustum1;
					break;
				}
			
				// ルート状態
				if ((stateSaveData.localFlag & 0x00040000) != 0) {

					// ロック
					spliteName = strRouteSpliteLock;
					isLocked = true;
				}
				routeInfo.m_Spline.m_bIsReverseU = isReverseU;
				routeInfo.m_Spline.spriteName = spliteName;

				// endRatio becomes 1 when neither 0x08000000 nor 0x00020000 is set and 0 when
				// 0x00020000 is set. With only 0x08000000 set, the current ratio is kept.
				// MarkAsChanged then applies it.
				float endRatio = routeInfo.m_Spline.endRatio;
				if (((stateSaveData.localFlag & 0x08000000) == 0) && ((stateSaveData.localFlag & 0x00020000) == 0)) {
					endRatio = 1.0f;
				}
				else if ((stateSaveData.localFlag & 0x00020000) != 0) {

					// 未判定
					endRatio = 0.0f;
				}

				// 座標変更の反映命令
				routeInfo.m_Spline.endRatio = endRatio;

				routeInfo.m_Spline.MarkAsChanged();
			
				// ルート鍵存在判定の更新
				if ((routeInfo.lockIcon == null) && (isLocked) && ((stateSaveData.localFlag & 0x00020000) == 0)){

					// 中央座標取得
					Vector3 centerPos = routeInfo.m_Obj.transform.localPosition;
					float totalLength = 0.0f;
					// The icon sits halfway along the control-point polyline. For points (0,0),
					// (10,0), (10,30), the lengths are 10 and 30 and the midpoint is 20. The
					// second segment is hit with lerp (20−10)/30 = 1/3, giving (10,10).
					for (int Index=0; Index<routeInfo.m_Spline.m_ControlPointList.Count - 1; Index++) {
						totalLength += (routeInfo.m_Spline.m_ControlPointList[Index] - routeInfo.m_Spline.m_ControlPointList[Index + 1]).magnitude;
					}
					float centerLength = totalLength * 0.5f;
					totalLength = 0.0f;
					for (int Index=0; Index<routeInfo.m_Spline.m_ControlPointList.Count - 1; Index++) {
						float curLength = (routeInfo.m_Spline.m_ControlPointList[Index] - routeInfo.m_Spline.m_ControlPointList[Index + 1]).magnitude;
						if (centerLength < (totalLength + curLength)) {
							float lerp = (centerLength - totalLength) / curLength;
							centerPos = Vector3.Lerp(routeInfo.m_Spline.m_ControlPointList[Index], routeInfo.m_Spline.m_ControlPointList[Index + 1],lerp);
							break;
						}
						totalLength += curLength;
					}

					// アイコン生成
					GuiProduct.CreateControlInstanceArg arg = new GuiProduct.CreateControlInstanceArg(m_RegionMapIconRoot, m_NavigationMapSprite.depth);
					// The midpoint is in the spline's local space and is offset by the route
					// object's position.
					arg.m_Matrix = new VfxMatrix(centerPos + routeInfo.m_Obj.transform.localPosition, Quaternion.identity, Vector3.one);
					// The name is built from the route name, and DestroyControl later finds the
					// icon through lockIcon.name.
					string strIconName = routeInfo.m_strName + "/routeLock";
					routeInfo.lockIcon = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FieldLockIcon.ToString(), strIconName, arg);
					
					// ウィジェットの取得
					AddComponentList<UIWidget>(routeInfo.lockIcon, ref _widgetList, item => true);
					
					// ロックアイコンの取得
					routeInfo.lockIconSprite = Ixrelin.Gui.Util.GetComponent<UISprite>(routeInfo.lockIcon, "Sprite_LockIcon", false);
					routeInfo.lockIconSpriteWidget = Ixrelin.Gui.Util.GetComponent<UIWidget>(routeInfo.lockIcon, "Sprite_LockIcon", false);
					// Clearing the hold lets the sprite selection below run for the new icon.
					routeInfo.holdLockIcon = false;
					// During the event-on-field idle zone state, a route with bit 0x08000000 gets
					// its lock icon created but disabled.
					if (((stateSaveData.localFlag & 0x08000000) != 0) && (Ixrelin.Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE)) {
						Ixrelin.Gui.Util.SetWidgetEnable(routeInfo.lockIcon, false, true);
					}
				}
				else if(routeInfo.lockIcon != null) {

					// ロック解除
					if (((!isLocked) || ((stateSaveData.localFlag & 0x00020000) != 0))) {
						DestroyControl(routeInfo.lockIcon.name);
						routeInfo.lockIcon = null;
					}
				}
			
				// ロックアイコン判定の更新
				if (routeInfo.lockIconSprite != null) {
					// The sprite is chosen from the lock info named in the state-change sheet.
					// Stop shows "icon_rootstop". An unlockable lock shows lock6 or lock4, and any
					// other lock shows lock5 or lock3. The first of each pair is for a global
					// counter and uses ResidentAtlas2. A held icon keeps its sprite.
					Ixrelin.Field.Api.RouteLockInfo info = new Ixrelin.Field.Api.RouteLockInfo (Ixrelin.Db.Api.GetRegionName (), stateChangeData.GetText116 ());
					if (!routeInfo.holdLockIcon) {
						if (info.lockType == Ixrelin.Field.Api.RouteLockInfo.LockType.Stop) {
							routeInfo.lockIconSprite.spriteName		= "icon_rootstop";
						} else if (info.IsUnlock ()) {
							if (info.IsGlobalCounter ()) {
								Ixrelin.Gui.Util.SetSprite(routeInfo.lockIconSprite, "icon_region_lock6", GuiManager.Instance.GetAtlas (GuiManager.AtlasResource.ResidentAtlas2));
							} else {
								Ixrelin.Gui.Util.SetSprite(routeInfo.lockIconSprite, "icon_region_lock4", GuiManager.Instance.GetAtlas (GuiManager.AtlasResource.ResidentIcon));
							}
						} else {
							if (info.IsGlobalCounter ()) {
								Ixrelin.Gui.Util.SetSprite(routeInfo.lockIconSprite, "icon_region_lock5", GuiManager.Instance.GetAtlas (GuiManager.AtlasResource.ResidentAtlas2));
							} else {
								Ixrelin.Gui.Util.SetSprite(routeInfo.lockIconSprite, "icon_region_lock3", GuiManager.Instance.GetAtlas (GuiManager.AtlasResource.ResidentIcon));
							}
						}
					}	
				}
			}
		}
	}
}
