/*
 * Runs the field (region map) screen as a single shared instance that other code drives once per
 * frame through Update, LateUpdate and LateUpdateEnd. Update advances several independent state
 * machines in a fixed order: region build and teardown through InitUpdate, action sequence
 * playback through PLAY_ACTIONSEQUENCE_STEP, foothold sequence playback, and the field STEP flow
 * that turns a tapped gadget into a move. While a zone action sequence runs, Update also places
 * the player icon along a found path. The constructor subscribes camera and sequence callbacks on
 * ZoneActionSequenceExecutor.Instance, which switch BGM layers, menu modes and shadows as actions
 * change, and Dispose removes them. Init must run before Final, since Final destroys the root
 * object Init created.
 */
namespace Ixrelin.Field
{	
	using UnityEngine;
	using System.Collections.Generic;

	using Ixrelin.Common;
	using Ixrelin.Db;
	using Ixrelin.Zone;
	using Ixrelin.Gui;
	using Ixrelin.Debug.DebugMenu;
	using Ixrelin.Battle;
	using Ixrelin.Network;
	using Ixrelin.Script;
	using Ixrelin.Sound;
	using Ixrelin.Lobi;
	using Ixrelin.Field;
	using Ixrelin.Effect;
	using Ixrelin.Party;

	
	/// <summary>
	/// Exposes per-frame entry points (Update, UpdateEnd, LateUpdate, LateUpdateEnd) and static
	/// path and datasheet helpers; most state lives in public fields read and written by other
	/// managers.
	/// </summary>
	public class FieldManager : System.IDisposable, IManager {
		
		/// <summary>
		/// Field flow states advanced only at the end of Update, and only when no sequence, region
		/// build or action sequence step is active. NONE, INITIALIZE and TAP_INIT each move one
		/// step per qualifying frame, so WORLD_MAP is reached on the third such frame; TAP_GADGET
		/// leads to MOVING and MOVING returns to WORLD_MAP. TAP_ROUTE and MOVING_TAP_PLAYER have no
		/// case in Update's switch, so nothing there changes them.
		/// </summary>
		public enum STEP {
			NONE	,
			INITIALIZE	,
			TAP_INIT	,
			WORLD_MAP	,
			TAP_GADGET	,
			TAP_ROUTE	,
			MOVING	,
			MOVING_TAP_PLAYER	,
		};

		/// <summary>
		/// Region build runs LOAD_MAPSET, LOAD_MAPSET_WAIT, CREATE_INSTANCE, CREATE_INSTANCE_LOOP,
		/// CREATE_INSTANCE_WAIT and back to NONE; teardown runs REMOVE_INSTANCE,
		/// REMOVE_INSTANCE_WAIT, UNLOAD_MAPSET, UNLOAD_MAPSET_WAIT and back to NONE. InitUpdate
		/// performs at most one transition per call.
		/// </summary>
		public enum INIT_STEP {
			NONE	,
			LOAD_MAPSET	,
			LOAD_MAPSET_WAIT	,
			CREATE_INSTANCE	,
			CREATE_INSTANCE_LOOP	,
			CREATE_INSTANCE_WAIT	,
			REMOVE_INSTANCE	,
			REMOVE_INSTANCE_WAIT	,
			UNLOAD_MAPSET	,
			UNLOAD_MAPSET_WAIT	,
		}

		/// <summary>
		/// Read in the TAP_GADGET step of Update, where only NORMAL starts a move; NONE and TELEPO
		/// leave the step unchanged.
		/// </summary>
		public enum MOVE_TYPE {
			NONE	,
			NORMAL	,
			TELEPO	,
		}

		/// <summary>
		/// Current step of the action sequence machine in Update; read by IsPlayActionSequence and
		/// the public PlayActionSequenceStep property.
		/// </summary>
		private PLAY_ACTIONSEQUENCE_STEP	_actionSequeceStep			;
		/// <summary>
		/// StartAction enters at SEQUENCE_START, PlayActionSequence enters at PLAY_ACTION_SEQUENCE
		/// and skips the start sequence, and ACTION_SEQUECNE_WAIT returns to NONE once the executor
		/// reports its end in an idle zone state.
		/// </summary>
		public enum PLAY_ACTIONSEQUENCE_STEP {
			NONE	,
			SEQUENCE_START	,
			SEQUENCE_START_WAIT	,
			PLAY_ACTION_SEQUENCE	,
			ACTION_SEQUECNE_WAIT	,
		}
		/// <summary>
		/// Set to PlayActionSequenceWait when a foothold enter sequence starts, and cleared in
		/// Update once no zone action sequence exists.
		/// </summary>
		private FootFoldActionSequenceStep	_footFoldActionSequenceStep	;
		public enum FootFoldActionSequenceStep {
			None,
			PlayActionSequenceWait,
		}
		// AppActor.actors の添字
		public enum ActorType {
			/// <summary>
			/// Values are taken straight from App.ActorMode, so each member equals the matching
			/// actor mode number.
			/// </summary>
			Player	= (int)Ixrelin.App.ActorMode.ActorMode_FIELD,
			Talk	= (int)Ixrelin.App.ActorMode.ActorMode_TALK,
		}
		
		
		/// <summary>
		/// Also reachable through the Step property; Update's final switch writes it directly.
		/// </summary>
		public STEP						_step						;
		public FieldCameraController 	fieldCameraController = new FieldCameraController();
		public PathManager 				pathManager = new PathManager();
		public PositionMarkerManager 	positionMarkerManager = new PositionMarkerManager();
		public ActionManager 			actionManager = new ActionManager();
		public StatePoolManager 		statePoolManager = new StatePoolManager();				
		public FieldTalkManager			talkManager = new FieldTalkManager();		
		/// <summary>
		/// Starts at -1 and is not written in this class.
		/// </summary>
		public int						CurrentDeck						= - 1 						;
		public CameraSequencePrevParameter		cameraSequencePrevParameter		= new CameraSequencePrevParameter()			;
		public RailCameraController		railCameraController			= new RailCameraController()				;
		public NpcManager				npcManager						= new NpcManager()							;
		public AreaFreeTalkManager		outerPlayerManager						= new AreaFreeTalkManager( )					;
		public AppearBossManager		appearBossManager						= new AppearBossManager( )					;
		public FieldDynamicShadowContainer	fieldDynamicShadowContainer				= new FieldDynamicShadowContainer()			;
		/// <summary>
		/// Cleared in callbackPlayerFree together with turning Lobi capture off.
		/// </summary>
		public bool						captureLobi                     = false;
		
		
		
		/// <summary>
		/// Set only through SetFieldFootHold; read by IsFieldFootHold.
		/// </summary>
		bool							_fieldFootHold					= false						;
		/// <summary>
		/// Instance name handed to App.Api.RemoveBgInstanceCommand during teardown.
		/// </summary>
		string							_crystalPlayerName				= "CrystalPlayer"			;
		GameObject						_crystalPlayer					= null						;
		/// <summary>
		/// Path search created lazily in Update while a Path-type move runs, and dropped when no
		/// zone sequence exists or when the action sequence wait finishes, so each move searches
		/// once.
		/// </summary>
		public PathFinder.Finder			_crystalPathFinder				= null						;
		string							_crystalPathStart				= null						;
		string							_crystalPathEnd					= null						;
		/// <summary>
		/// Player icon position computed each Update: interpolated along the path during a move,
		/// otherwise the current gadget position plus its offset.
		/// </summary>
		Vector3							_playerPosition					= Vector3.zero				;
		/// <summary>
		/// A positive value makes SEQUENCE_START queue "aRouteUnlockStart" instead of
		/// "aSequenceStart"; reset to 0 when the action sequence finishes.
		/// </summary>
		int								_routeUnlockTargetId			= 0							;
		public int						_colosseumEntry					= 0							;
		public int						_colosseumBattle				= 0							;
		public bool						ignoreBattle					= false						;
		GameObject						_fieldRootObject				= null						;
		int								_snapshotSlot					= - 1						;
		/// <summary>
		/// Start and end fractions of the total path length covered by a move; set from the current
		/// move action in changeActionCameraEndCallback1 and both reset to 0 when no zone sequence
		/// exists.
		/// </summary>
		public float					movePathStartRatio				= 0.0f						;
		public float					movePathEndRatio				= 1.0f						;
		/// <summary>
		/// Time accumulated across frames during a move; reset to zero when a move action's camera
		/// ends its change, and divided by _saveMoveTime to get progress.
		/// </summary>
		public PreciseTime				moveDeltaTime												;
		/// <summary>
		/// Total move duration captured from NpcManager.GetMoveTimer when the path search is
		/// created; the denominator of the move progress ratio.
		/// </summary>
		PreciseTime						_saveMoveTime												;
		
		INIT_STEP						_init_step						= INIT_STEP.NONE			;
		public bool						currentActionSkip				= false						;
		public string					_moveTargetGadget				; // タップした遷移対象のガジェット
		public string					_tapRouteName					; // タップしたルート
		public MOVE_TYPE 				_moveType						;
		public Ixrelin.App.Api.JobType	_specificJob					;
		/// <summary>
		/// Destroyed and cleared in the REMOVE_INSTANCE step.
		/// </summary>
		GameObject						_pathRoot						= null						;
		/// <summary>
		/// Queue of non-empty route names filled in CREATE_INSTANCE and drained five per frame in
		/// CREATE_INSTANCE_LOOP.
		/// </summary>
		List<string>					_restInitRoutes					= null						;
		public bool						checkRanking					= true						;
		public string					currentGadgetName				;
		public string					tapGadget						;
		public uint						tapGadgetTargetId				;
		public Db.DbManager.OuterPlayer	lastSupportOuterPlayer			;
		public bool						searchGadget					;
		/// <summary>
		/// Save data id snapshot; SEQUENCE_START_WAIT waits until the network save data id differs
		/// from it.
		/// </summary>
		uint							_updateSaveDataId				;
		public int						overDriveValue					;
		public bool						_fieldMenu						;
		/// <summary>
		/// Teleport effect kept alive until DestoryTelepo stops its loop and nulls the handle.
		/// </summary>
		public Effect.Api.EffectHandle	telepoFadeEffectHandle			;
		
		
		/// <summary>
		/// Created when the type initializes, so the constructor's executor callbacks are
		/// registered from then on.
		/// </summary>
		public static FieldManager Instance = new FieldManager();

		public string Name()
		{
			return "FieldManager";
		}

		public PLAY_ACTIONSEQUENCE_STEP	PlayActionSequenceStep						{ get { return _actionSequeceStep;	} }

		/// <summary>
		/// True only in PLAY_ACTION_SEQUENCE and ACTION_SEQUECNE_WAIT; the start and start-wait
		/// steps count as not playing.
		/// </summary>
		public bool IsPlayActionSequence() {
			switch (_actionSequeceStep) {
			case PLAY_ACTIONSEQUENCE_STEP.PLAY_ACTION_SEQUENCE:
			case PLAY_ACTIONSEQUENCE_STEP.ACTION_SEQUECNE_WAIT:
				return true;
			}
			return false;
		}

		public FootFoldActionSequenceStep	PlayFootFoldActionSequenceStep				{ get { return _footFoldActionSequenceStep;	} }

		/// <summary>
		/// Registers six executor callbacks; each extra construction would add a further
		/// subscription, and Dispose must remove the same six.
		/// </summary>
		public FieldManager() {
			ZoneActionSequenceExecutor.Instance.startActionSequenceCallback	+= new ZoneActionSequenceExecutor.StartActionSequenceCallback( StartActionSequenceCallback );
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback1		+= new ZoneActionSequenceExecutor.ChangeActionCallback( changeActionEndCallback );
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback0		+= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback0 );
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1		+= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback1 );
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback2		+= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback2 );
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1	+= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraStartCallback );
		}


		/// <summary>
		/// Removing with new delegate instances works because C# delegate equality compares target
		/// and method, so each line detaches what the constructor attached.
		/// </summary>
		public void Dispose() {
			ZoneActionSequenceExecutor.Instance.startActionSequenceCallback	-= new ZoneActionSequenceExecutor.StartActionSequenceCallback( StartActionSequenceCallback );
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback1		-= new ZoneActionSequenceExecutor.ChangeActionCallback( changeActionEndCallback );	
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback0		-= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback0 );
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1		-= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback1 );	
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback2		-= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraEndCallback2 );	
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1	-= new ZoneActionSequenceExecutor.ChangeCameraCallback( changeActionCameraStartCallback );		
		}

		public STEP Step
		{
			get { return _step; }
			set { _step = value; }
		}
		public INIT_STEP InitStep
		{
			get { return _init_step; }
		}
		public string TargetObject
		{
			get { return _moveTargetGadget; }
		}
		public string TargetRouteName
		{
			get { return _tapRouteName; }
		}
		public MOVE_TYPE MoveType
		{
			get { return _moveType; }
			set { _moveType = value; }
		}
		public Vector3 PlayerPosition
		{
			get { return _playerPosition; }
		}
		public int SnapshotSlot
		{
			get{ return _snapshotSlot; }
			set{ _snapshotSlot = value; }
		}


		public int RouteUnlockTargetId
		{ 
			get{ return _routeUnlockTargetId; } 
			set{ _routeUnlockTargetId = value; }
		}

		ushort	_telepoTargetId			= 0;
		public ushort TelepoTargetId
		{
			get{ return _telepoTargetId; } 
			set{ _telepoTargetId = value; }
		}

		public void SetFieldFootHold(bool value)
		{
			_fieldFootHold = value;
		}

		public bool IsFieldFootHold()
		{
			return _fieldFootHold;
		}
		/// <summary>
		/// User input is allowed only when the zone is in FIELD_IDLE and StartFieldIdle(true) has
		/// set _fieldActive; either alone is not enough.
		/// </summary>
		public bool IsUserEnable()
		{
			if (Zone.Api.GetZoneState() == Zone.ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE && _fieldActive)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Queues a region build only when no build or teardown is in progress; the work then
		/// happens across later frames in InitUpdate. Returns false while another init step runs.
		/// </summary>
		public bool CreateRegion(string name)
		{
			if (_init_step != INIT_STEP.NONE)
			{
				return false;
			}

			_init_step = INIT_STEP.LOAD_MAPSET;

			return true;
		}
		/// <summary>
		/// Queues teardown under the same rule as CreateRegion: refused with false while any init
		/// step is pending.
		/// </summary>
		public bool ReleseRegion()
		{
			if (_init_step != INIT_STEP.NONE)
			{
				return false;
			}

			_init_step = INIT_STEP.REMOVE_INSTANCE;

			return true;
		}

		/// <summary>
		/// True for every pending init step, including the wait steps of both build and teardown.
		/// </summary>
		public bool IsBuildRegion()
		{
			if (_init_step != INIT_STEP.NONE)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// The shadow container is attached to the newly created root, so Final has to run before
		/// the root is lost.
		/// </summary>
		public void Init() {
			_fieldRootObject = new GameObject("FieldRoot");
			fieldDynamicShadowContainer.Init( _fieldRootObject );
		}
		/// <summary>
		/// Shadow container is finalized before the root it was initialized with is destroyed.
		/// </summary>
		public void Final() {
			fieldDynamicShadowContainer.Final( _fieldRootObject );
			UnityEngine.Object.Destroy( _fieldRootObject );
			_fieldRootObject = null;
		}

		/// <summary>
		/// データシートの読み込みをする
		/// </summary>
		public void InitSetupDatasheet()
		{
			// Hands datasheet setup to BgManager; nothing else happens here.
			BgManager.Instance.Setup();
		}

		// 周辺のオブジェクトからノードを探し出す
		static GameObject FindNearGameObject(GameObject root, Vector3 findPos, string route)
		{
			// Scans only direct children of root, skips nodes on another route, and returns the
			// first whose position lies within squared distance 0.0001 (0.01 units) of findPos, or
			// null. Every child of root must carry a PathNode, because its route is read without a
			// null check.
			GameObject objRet = null;
			for (int i=0; i< root.transform.childCount; i++) {
				Transform obj = root.transform.GetChild(i);
				PathNode node = obj.gameObject.GetComponent<PathNode>();
				if (node.route != route) {
					continue;
				}
				float mag = Vector3.SqrMagnitude(obj.position - findPos);
				if (mag < 0.0001f) {
					objRet = obj.gameObject;
					break;
				}
			}
			return objRet;
		}

		// パスをつなげていく
		public static void PathConnect(GameObject root, Vector3 pos0, Vector3 pos1, string route)
		{
			// Reuses an existing node at each end when one on the same route sits at that
			// position, otherwise creates a "node" child there. Linking both directions keeps the
			// graph undirected, so connecting A to B and then B to C shares the single B node.
			Vector3[] posList = {pos0, pos1};
			GameObject[] nodeList = {
			                         FindNearGameObject(root, posList[0], route),
			                         FindNearGameObject(root, posList[1], route),
			};
			
			for (int i = 0; i < nodeList.Length; i++) {
				if (nodeList[i] == null) {
					nodeList[i] = new GameObject("node");
					nodeList[i].transform.position = posList[i];
					PathNode node = nodeList[i].AddComponent<PathNode>();
					node.route = route;
					nodeList[i].transform.parent = root.transform;
				}
			}
			AddConnect(nodeList[0].GetComponent<PathNode>(), nodeList[1].GetComponent<PathNode>() );
			AddConnect(nodeList[1].GetComponent<PathNode>(), nodeList[0].GetComponent<PathNode>() );
		}
		
		/// <summary>
		/// Appends dst to str.nodes unless already present, by copying into an array one longer;
		/// calling twice with the same pair leaves one link. str.nodes must be non-null.
		/// </summary>
		static void AddConnect(PathNode str, PathNode dst) {
			bool tmpflg = true;
			foreach( PathNode node in str.nodes) {
				if(node == dst	) {
					tmpflg = false;
					break;
				}
			}
			if( tmpflg ) {
				PathNode[] nodes = new PathNode[str.nodes.Length + 1];
				for( int i = 0; i <  str.nodes.Length ; i++ ) {
					nodes[i] = str.nodes[i];
				}
				nodes[str.nodes.Length] = dst;
				str.nodes = nodes;
			}
		}
		
		public static string[] GetPositionMarkerNameList(string routeName)
		{
			// Result order is the start gadget's marker description (text 03), then each non-empty
			// intermediate value from text 06 to 37 in order, then the end gadget's description
			// (text 04).
			DataSheet.FullRecordSheet.FullRecord info= DataSheet.FullRecordSheet.Find(routeName);
			var marker_list = new List<string>();
			marker_list.Add( DataSheet.RecordSheet10.Find(info.GetTextValue03()).GetDescription());

			// Thirty-two getters, text values 06 to 37, read in index order through the GetString
			// delegate.
			GetString[] delegate_list = new GetString[] {
				info.GetTextValue06, info.GetTextValue07, info.GetTextValue08,
				info.GetTextValue09, info.GetTextValue10, info.GetTextValue11,
				info.GetTextValue12, info.GetTextValue13, info.GetTextValue14,
				info.GetTextValue15, info.GetTextValue16, info.GetTextValue17,
				info.GetTextValue18, info.GetTextValue19, info.GetTextValue20,
				info.GetTextValue21, info.GetTextValue22, info.GetTextValue23,
				info.GetTextValue24, info.GetTextValue25, info.GetTextValue26,
				info.GetTextValue27, info.GetTextValue28, info.GetTextValue29,
				info.GetTextValue30, info.GetTextValue31, info.GetTextValue32,
				info.GetTextValue33, info.GetTextValue34, info.GetTextValue35,
				info.GetTextValue36, info.GetTextValue37,
			};
			foreach (var item in delegate_list) {
				string name = item();
				// Empty values are skipped without ending the scan, so gaps in the middle of the
				// list are allowed; with only 06 and 09 filled the result has four names.
				if (0 < name.Length) {
					marker_list.Add(name);
				}
			}

			marker_list.Add( DataSheet.RecordSheet10.Find(info.GetTextValue04()).GetDescription());
			
			// Copies the list into an array of exactly the collected length.
			string[] ret = new string[ marker_list.Count ];
			for (int i = 0; i < marker_list.Count; ++i) {
				ret[i] = marker_list[i];
			}
			return ret;
		}

		public static string FindRoute(string gadget0, string gadget1)
		{
			// Checks each route of the current region and matches its two end gadgets in either
			// order, so FindRoute(a, b) and FindRoute(b, a) give the same id. Returns the first
			// match's record id, or string.Empty when none matches.
			string route = string.Empty;
			
			DataSheet.SheetData2.DataRecord region = DataSheet.SheetData2.Find( Db.Api.GetRegionName() );
			DataSheet.RecordSheet16.SheetRecord db = DataSheet.RecordSheet16.Find( Db.Api.GetRegionName() );
			for (int i=0; i < db.CountTertiaryValues(); i++) {
				string routeName = db.GetTertiaryValueAt(i);
				DataSheet.FullRecordSheet.FullRecord infoRoute = DataSheet.FullRecordSheet.Find(routeName);
				if (infoRoute != null) {
					if( (infoRoute.GetTextValue03() == gadget0 && infoRoute.GetTextValue04() == gadget1) ||
					  (infoRoute.GetTextValue04() == gadget0 && infoRoute.GetTextValue03() == gadget1)) {
						route = infoRoute.GetRecordId();
						break;
					}
				}
			}
			return route;
		}
		
		public static Vector3 GetGadgetPosition(string name)
		{
			// Returns Vector3.zero both when the gadget record and when its position marker is
			// missing, so callers cannot tell a failed lookup from a gadget at the origin.
			Vector3 position = Vector3.zero;
			DataSheet.RecordSheet10.DataRecord infoGadget = Api.GetElementGadget( name );
			if (infoGadget == null) {
				return position;
			}
			
			PositionMarkerManager.SRT infoMarker = Api.FindPositionMarker( infoGadget.GetDescription() );
			if( infoMarker == null ) {
				return position;
			}
			
			return infoMarker.position;
		}


		/// <summary>
		/// Called from Update every frame and does at most one transition per call; NONE does
		/// nothing.
		/// </summary>
		public void InitUpdate()
		{
			switch (_init_step)
			{
			case INIT_STEP.NONE:
				break;
			case INIT_STEP.LOAD_MAPSET:
				// Stays in LOAD_MAPSET until both resident and region datasheets exist and the
				// current gadget record is found, then loads that gadget's mapset as both main and
				// background.
				if (DataSheet.Api.IsExistResidentDatasheet() && DataSheet.Api.IsExistRegionDatasheet())
				{
					DbManager.RegionSaveData data = Ixrelin.Db.Api.GetRegionSaveData();
					DataSheet.RecordSheet10.DataRecord gadget = DataSheet.RecordSheet10.Find(Ixrelin.Field.Api.GetCurrentGadgetName());
					
					if (gadget != null) {
						Api.ChangeMapsetField(Api.GetGadgetMapset(gadget, null), Api.GetGadgetMapset(gadget, null));
						Api.SetActiveField(Api.GetGadgetMapset(gadget, null));
						_init_step = INIT_STEP.LOAD_MAPSET_WAIT;
					}
				}
				
				break;
			case INIT_STEP.LOAD_MAPSET_WAIT:
				// Waits for master boot and a stable BgManager before creating instances.
				if (App.Api.IsMasterBoot() && Ixrelin.Field.Api.IsStableBgManager()) {
					_init_step = INIT_STEP.CREATE_INSTANCE;
				}
				break;
			case INIT_STEP.CREATE_INSTANCE:
				// Collects the region's route names, skipping empty entries, for the loop step to
				// consume.
				_restInitRoutes = new List<string>();

				DataSheet.RecordSheet16.SheetRecord db = DataSheet.RecordSheet16.Find( Db.Api.GetRegionName() );
				for (int i=0; i < db.CountTertiaryValues(); i++) {
					string route = db.GetTertiaryValueAt(i);
					if (0 < route.Length) {
						_restInitRoutes.Add(route);
					}
				}
				_init_step = INIT_STEP.CREATE_INSTANCE_LOOP;
				break;
			case INIT_STEP.CREATE_INSTANCE_LOOP:
				// Consumes up to five routes per frame. With 12 routes: frame one leaves 7, frame
				// two leaves 2, frame three removes those 2 and, finding the queue empty, loads
				// the region texture, creates the field menu in ViewFull and moves to the wait
				// step.
				const int c_count = 5;
				for (int i = 0; i < c_count; i++) {
					if (_restInitRoutes.Count <= 0)
					{
						DataSheet.SheetData2.DataRecord region = DataSheet.SheetData2.Find(Db.Api.GetRegionName());
						Gui.Api.LoadRegionTexture(Field.Api.GetRegionTextureNumber());
						Gui.Api.CreateFieldMenu();
						Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.ViewFull, false);
						
						_init_step = INIT_STEP.CREATE_INSTANCE_WAIT;
						// This break leaves only the for loop; the switch case ends at the next
						// break.
						break;
					}
					
					string route = _restInitRoutes[0];
					DataSheet.FullRecordSheet.FullRecord p = DataSheet.FullRecordSheet.Find( route );
					// Remove takes out the first equal string, which is the one just read from
					// index 0.
					_restInitRoutes.Remove(route);
				}
				break;
			case INIT_STEP.CREATE_INSTANCE_WAIT:
				// Build is finished only when the new field menu reaches WaitSelect.
				if (Gui.Api.GetFieldMenuStatus() == GuiFieldMenu.Status.WaitSelect)
				{
					_init_step = INIT_STEP.NONE;
				}

				break;
			case INIT_STEP.REMOVE_INSTANCE:
				// Teardown destroys the path root, drops the route queue and removes the crystal
				// player background instance in one step.
				UnityEngine.Object.Destroy(_pathRoot);
				_pathRoot = null;
				_restInitRoutes = null;
				App.Api.RemoveBgInstanceCommand(_crystalPlayerName,null);
				_crystalPlayer = null;
				_init_step = INIT_STEP.REMOVE_INSTANCE_WAIT;
				break;
			case INIT_STEP.REMOVE_INSTANCE_WAIT:
				bool endInstanceFlag = true;
				if (endInstanceFlag) {
					// Path and action managers are cleared before mapset unloading begins.
					pathManager.Clear();
					actionManager.Clear();
					_init_step = INIT_STEP.UNLOAD_MAPSET;
				}
				break;
			case INIT_STEP.UNLOAD_MAPSET:
				// Advances without waiting.
				_init_step = INIT_STEP.UNLOAD_MAPSET_WAIT;
				break;
			case INIT_STEP.UNLOAD_MAPSET_WAIT:
				// The field menu is destroyed once BgManager is stable, but the step returns to
				// NONE only when master boot also holds, so this branch can repeat on later
				// frames.
				if (Api.IsStableBgManager()) {
					Gui.Api.DestroyFieldMenu();
					if (App.Api.IsMasterBoot()) {
						_init_step = INIT_STEP.NONE;
					}
				}
				break;
			}
		}


		public class DebugTriggerHistory
		{
			public uint			prevStateChange;
			public uint			trigger;
			public uint			nextStateChange;
			public ushort		errorType;
		}

		public static void GetDebugSaveData(ref List<List<DebugTriggerHistory>> gadget, ref List<List<DebugTriggerHistory>> route)
		{
			// Returns with both lists untouched when the debug offset is 0. Otherwise skips 128
			// bytes, then reads 192 blocks, each a 16-byte header whose first 4 bytes give a
			// starting slot, followed by a 1024-byte ring of 64 entries of 16 bytes. The first 96
			// blocks go to gadget, the other 96 to route.
			byte[] data = Ixrelin.Network.Api.GetSaveData();
			
			int offset = Ixrelin.Network.Api.GetDebugSaveDataOffset();
			if (offset == 0)
			{
				return;
			}
			
			offset += 128;
			
			for (int idx = 0; idx < 192; idx++)
			{
				// Starting slot index inside this block's ring; the 12 header bytes after it are
				// not read.
				uint up = System.BitConverter.ToUInt32(data, offset);
				offset += 4;
				
				offset += 12;
				
				
				List<DebugTriggerHistory> list = new List<DebugTriggerHistory>();
				
				for (int i = 0; i < 64; i++)
				{
					// Entry address is the ring start plus 16 bytes per slot, so slot 3 is read
					// from offset + 48.
					uint iw = System.BitConverter.ToUInt32(data, (int)(offset + 16 * up));
					uint ix = System.BitConverter.ToUInt32(data, (int)(offset + 16 * up + 4));
					uint iy = System.BitConverter.ToUInt32(data, (int)(offset + 16 * up + 8));
					ushort iz = System.BitConverter.ToUInt16(data, (int)(offset + 16 * up + 12));
					
					// A zero trigger marks an empty slot and ends this block's list early.
					if (ix == 0)
					{
						break;
					}
					
					DebugTriggerHistory trighist = new DebugTriggerHistory();
					trighist.prevStateChange = iw;
					trighist.trigger = ix;
					trighist.nextStateChange = iy;
					trighist.errorType = iz;
					
					list.Add(trighist);
					
					// Walks backward through the ring and wraps from slot 0 to slot 63, so at most
					// 64 entries are read per block.
					if (up <= 0)
					{
						up = 63;
					} else {
						up--;
					}
				}
				
				if (idx < 96)
				{
					gadget.Add(list);
				} else {
					route.Add(list);
				}
				
				// Skips past this block's ring to the next block header.
				offset += 1024;
			}
		}

		
		
		public void UpdateSaveData()
		{
			// Rebuilds lookups derived from the region save data: foothold step, boss names,
			// gadget-to-boss dictionaries, the current gadget name and route lock icons held by
			// pending unlock actions. checkRanking and the sheet cache are refreshed even when
			// save data is missing.
			DbManager.RegionSaveData saveData = Ixrelin.Db.Api.GetRegionSaveData();
			
			DbManager.TemporarySaveData tmp = Ixrelin.Db.Api.GetTemporarySaveData();
			
			
			checkRanking = true;
			
			Api.RefreshSheetData2Cache();
			
			if (saveData == null)
			{
				return;
			}
			
			// Only flips between Exit and FootHoldStart_Exec; any other foothold step is left as
			// it is.
			if ( tmp.hasFootHold != 0 ) {
				if ( Ixrelin.Script.Resident.footHoldStep == Ixrelin.Script.Resident.FootHoldStep.Exit ) {
					Ixrelin.Script.Resident.footHoldStep = Ixrelin.Script.Resident.FootHoldStep.FootHoldStart_Exec;
				}
			} else {
				if ( Ixrelin.Script.Resident.footHoldStep == Ixrelin.Script.Resident.FootHoldStep.FootHoldStart_Exec ) {
					Ixrelin.Script.Resident.footHoldStep = Ixrelin.Script.Resident.FootHoldStep.Exit;
				}
			}

			DataSheet.SheetData2.DataRecord region = DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
			DataSheet.RecordSheet5.SheetRecord datasheetBossEncount = DataSheet.RecordSheet5.Find( Ixrelin.Db.Api.GetRegionName() );
			if (region == null || datasheetBossEncount == null) {
				return;
			}
			
			// CurrentGadget初期化状態とBoss進行状況から、Gadgetリストを再構築していく
			for (int bossNo = 0; bossNo < saveData.boss.Length; bossNo++) {
				// Each boss slot is matched to data by its index.
				DbManager.BossSaveData boss = saveData.boss[bossNo];
				
				// バトルに必要なBossNameを持つデータシートに依存したセーブデータを再構築する
				for (int bossEncountIdx = 0; bossEncountIdx < datasheetBossEncount.CountBossEncounts(); bossEncountIdx++) {
					// The first encounter whose priority equals the slot index names the boss;
					// when none matches the existing bossName is kept.
					DataSheet.RecordSheet7.SheetRecord bossEncount = DataSheet.RecordSheet7.Find( datasheetBossEncount.GetBossEncountAt(bossEncountIdx) );
					if (bossEncount != null) {
						if( bossEncount.GetPriority() == bossNo ) {
							boss.bossName = bossEncount.GetRecordId();
							break;
						}
					}
				}

				// ガジェットステップ再構築
				if ((boss.bossFlag & 0x00010000) != 0) {
					// ボスの出現状態から、ガジェットに填まるボスステップを作成する
					if( boss.step == 4 ) {
						// Step 4 bosses are keyed by their current gadget route name; an existing
						// key keeps its earlier boss, so across repeated calls the first
						// registration stays.
						string gadgetRouteName = Api.GetGadgetRouteNameFromServerTargetId(boss.currentGadget);
						if( !saveData.dicGadgetName2CurrentBossSaveData.ContainsKey(gadgetRouteName) ) {
							saveData.dicGadgetName2CurrentBossSaveData.Add( gadgetRouteName, boss );
						}
					}
					
					// Step 3 bosses register every hit and miss hidden gadget in the hidden
					// dictionary under the same first-wins rule.
					if( boss.step == 3 ) {
						for (int slotIdx = 0; slotIdx < boss.hiddenHitGadget.Length; slotIdx++) {
							string gadgetRouteName = Api.GetGadgetRouteNameFromServerTargetId(boss.hiddenHitGadget[slotIdx]);
							if( !saveData.dicGadgetName2HiddenBossSaveData.ContainsKey(gadgetRouteName) ) {
								saveData.dicGadgetName2HiddenBossSaveData.Add( gadgetRouteName, boss );
							}
						}
						for (int slotIdx = 0; slotIdx < boss.hiddenMissGadget.Length; slotIdx++) {
							string gadgetRouteName = Api.GetGadgetRouteNameFromServerTargetId(boss.hiddenMissGadget[slotIdx]);
							if( !saveData.dicGadgetName2HiddenBossSaveData.ContainsKey(gadgetRouteName) ) {
								saveData.dicGadgetName2HiddenBossSaveData.Add( gadgetRouteName, boss );
							}
						}
					}
					
				}
			}

			
			if (DataSheet.Api.IsExistResidentDatasheet()) {
				// Current gadget name is resolved from the saved server target id whenever the
				// resident datasheet exists.
				currentGadgetName = Ixrelin.Field.Api.GetGadgetRouteNameFromServerTargetId(saveData.currentGadget);
				if (DataSheet.Api.IsExistRegionDatasheet() && tmp != null && tmp.actionSequence != null) {
					foreach (var action in tmp.actionSequence) {
						ActionInfo	info = new ActionInfo(string.Empty, Api.GetActionNameFromServerUniqueIndex(action));
						switch (info.ActionType) {
						case ActionInfo.Type.Sequence_RouteUnlock:
							// Converts the action's reference number to a target id. For reference
							// 8203: 8203 - 8200 = 3, then 3 + 96 + 1 = 100, so the route at target
							// id 100 keeps its lock icon.
							int refNum = info.GetElementAction().GetRefNumber() - 8200;
							int idx = refNum + 96 + 1;
							string refRouteName = Ixrelin.Field.Api.GetGadgetRouteNameFromServerTargetId((uint)idx);
							
							if (Ixrelin.Gui.Api.GetFieldMenu() != null) {
								GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
								GuiFieldMenu.RouteInfo routeInfo = menu.FindRouteInfo(refRouteName);
								routeInfo.holdLockIcon = true;
							}
							break;
						case ActionInfo.Type.Sequence_SelfRouteUnlock:
							if (Ixrelin.Gui.Api.GetFieldMenu() != null) {
								GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
								// Self unlock names the route directly in the action's parameter
								// text instead of deriving it from a reference number.
								string currentRouteName = info.GetElementAction().GetParamText();
								GuiFieldMenu.RouteInfo routeInfo = menu.FindRouteInfo(currentRouteName);
								routeInfo.holdLockIcon = true;
							}
							break;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Actionシーケンスの開始リクエスト
		/// すぐにシーケンスを行わない、メニュー表示中にシーケンスを開始しないのが通常の流れ
		/// </summary>
		public void StartAction()
		{
			// Update runs the start sequence on its next call and then waits for fresh save data
			// before playing.
			_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.SEQUENCE_START;
		}


		/// <summary>
		/// Actionシーケンスを再生する
		/// </summary>
		public void PlayActionSequence() {
			// Skips the start sequence and save data wait; Update plays once the zone is idle and
			// empty.
			_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.PLAY_ACTION_SEQUENCE;
		}

		/// <summary>
		/// Builds the sequence to run from temporary save data, taking the first branch that
		/// applies: a foothold sequence, an explicit action list with a target gadget, a teleport,
		/// or else a list of visibility actions derived from state pool flags.
		/// </summary>
		void _PlayActionSequence()
		{
			GuiFieldMenu menu = Gui.Api.GetFieldMenu();
			DbManager.TemporarySaveData tmp = Ixrelin.Db.Api.GetTemporarySaveData();

			Instance.FadeOutBattleEscape();
			
			if ( tmp.hasFootHold != 0 ) {
				// The foothold branch uses only the first action of the list.
				string actionName = Api.GetActionNameFromServerUniqueIndex(tmp.actionSequence[0]);
				ActionInfo p = new ActionInfo("field", actionName);
				ZoneFootHoldSequence sequence = new ZoneFootHoldSequence(p, tmp.hash);
				Zone.Api.SetFootHoldActionSequence(sequence);
			} else if (tmp.actionSequence != null && 0 < tmp.actionSequence.Length && 0 < tmp.targetGadgetId) {
				string gadget = Api.GetTargetGadgetName();
				List<string> actions = new List<string>();
				for (int i=0; i < tmp.actionSequence.Length; i++) {
					actions.Add( Api.GetActionNameFromServerUniqueIndex(tmp.actionSequence[i]) );
				}
				//最後のActionがNone用で、最後はNoneのActionとして登録されるため
				//直前で実行完了したActionと「おわり」の名称は入る。
				if( Zone.Api.IsLastActionSequence() ) {
					// Leaves the sequence with zero actions when the executor reports its last
					// sequence.
					actions.Clear();
				}
				
				ActionInfo[] p_list = new ActionInfo[actions.Count];
				for( int i = 0; i < actions.Count ; i++ ) {
					ActionInfo p = new ActionInfo(gadget, actions[i]);
					p_list[i] = p;
				}
				
				ZoneActionSequence sequence = new ZoneActionSequence(p_list, tmp.hash);
				Zone.Api.SetZoneActionSequence(sequence);
				// When ActionSequence._i is not null, an ActionSequenceParam holding type, gadget
				// and raw action indices is appended to its list.
				if (ActionSequence._i != null) {
					var item = new ActionSequenceParam();
					item.type = tmp.type.ToString();
					item.statePool = gadget;
					item.actionSequence = tmp.actionSequence;
					ActionSequence._i.list.Add(item);
				}
			} else if( Instance.TelepoTargetId > 0) {
				// A positive teleport target with no action list yields a single "aTelepo" action.
				ActionInfo[] p_list = new ActionInfo[1];
				string actionName = "aTelepo";
				ActionInfo p = new ActionInfo("field", actionName);
				p_list[0] = p;
				
				ZoneActionSequence sequence = new ZoneActionSequence(p_list, tmp.hash);
				Zone.Api.SetZoneActionSequence(sequence);
			} else {
				// state outer
				
				List<string>	gadget_states = new List<string>();
				
				
				// Visibility branch: each region gadget and route whose state pool has bit 27 of
				// localFlag set produces a visibility action name.
				DbManager.RegionSaveData saveData			= Ixrelin.Db.Api.GetRegionSaveData();
				DataSheet.RecordSheet21.Record stateChange			= DataSheet.RecordSheet21.Find( Api.GetStateChangeName( Api.GetCurrentGadgetName() ) );
				DataSheet.RecordSheet6.RecordEntry	stateChangeTriger	= DataSheet.RecordSheet6.Find( stateChange.GetId() );
				DataSheet.SheetData2.DataRecord region			= DataSheet.SheetData2.Find( Db.Api.GetRegionName() );

				DataSheet.RecordSheet16.SheetRecord db = DataSheet.RecordSheet16.Find( Db.Api.GetRegionName() );
				for (int i=0; i < db.CountSecondaryValues(); i++) {
					string gadget = db.GetSecondaryValueAt(i);
					DataSheet.RecordSheet10.DataRecord pGadget = DataSheet.RecordSheet10.Find( gadget );
					if( pGadget != null ) {
						// The gadget's rank is its state pool index and names the action, so rank
						// 5 gives "aGadgetVisible05".
						int gadget_serial	= pGadget.GetRank();
					DbManager.StatePoolSaveData gadget_statepool	= saveData.statePools[ gadget_serial ];

						bool isVisible = (gadget_statepool.localFlag & (1 << 27)) != 0;
						if ( isVisible ) {
							gadget_states.Add( "aGadgetVisible" + gadget_serial.ToString("D2") );
						}
					}
				}
				
				for (int i=0; i < db.CountTertiaryValues(); i++) {
				string route = db.GetTertiaryValueAt(i);
					DataSheet.FullRecordSheet.FullRecord pRoute	= DataSheet.FullRecordSheet.Find( route );
					if( pRoute != null ) {
						// Route state pools sit 96 after the gadget pools; route number 3 reads
						// pool 99 but names "aRouteVisible03".
						int route_serial	= pRoute.GetIntValue02() + 96;
						DbManager.StatePoolSaveData route_statepool		= saveData.statePools[ route_serial ];
						
						bool isVisible = (route_statepool.localFlag & (1 << 27)) != 0;
						if ( isVisible ) {
							gadget_states.Add( "aRouteVisible" + ( route_serial - 96 ).ToString("D2") );
						}
					}
				}
				
				
				List<string>	actions		= new List<string>();

				if (0 < gadget_states.Count) {
					List<string>	action_sequencelist	= new List<string>();
					List<string>	remove_visible_list	= new List<string>();
					string current_gadget_name = Ixrelin.Field.Api.GetCurrentGadgetName();
					
					// Visible keys named by the current gadget's state change trigger cells come
					// first, in cell order; the scan stops at the first empty cell. Cells starting
					// with 'g' map to gadgets, 'r' to routes, and other cells give an empty key
					// that matches nothing.
					if ( stateChangeTriger != null ) {
						for (int i = 0; i < stateChangeTriger.CountCells(); i++) {
							string s = stateChangeTriger.GetCellAt(i);
							if (string.IsNullOrEmpty(s)) {
								break;
							}
							
							string	key	= string.Empty;
							if (s[0] == 'g') {
								key	= "aGadgetVisible" + DataSheet.RecordSheet10.Find( s ).GetRank().ToString("D2");
							} else if (s[0] == 'r') {
								key	= "aRouteVisible" + DataSheet.FullRecordSheet.Find( s ).GetIntValue02().ToString("D2");
							}
							
							if (gadget_states.Contains(key)) {
								gadget_states.Remove(key);
								action_sequencelist.Add(key);
							}
						}
					}
					
					List<string>	aroundGadgetList;
					List<string>	aroundRouteList;
					// Neighbour gadgets and routes of the current gadget decide which remaining
					// keys are moved to the end.
					Api.GetAroundGadgetRoute( current_gadget_name, out aroundGadgetList, out aroundRouteList );
					
					// For each visible gadget next to the current one, the gadget key, the route
					// linking it to the current gadget and every visible route around that gadget
					// are marked to go last.
					for( int i = 0; i < gadget_states.Count; i++ ) {
						if (remove_visible_list.Contains(gadget_states[i])) {
							continue;
						}
						string key = gadget_states[i];
						if( key.Contains("aGadgetVisible") ) {
							string s = key;
							// Strips the prefix to get the rank; the gadget's target id is rank +
							// 1, so "aGadgetVisible05" maps to id 6.
							int gadget_serial	= int.Parse(s.Replace("aGadgetVisible", string.Empty));
							string gadget_name	= Api.GetGadgetRouteNameFromServerTargetId( (uint)gadget_serial + 1 );
							if( aroundGadgetList.Contains( gadget_name ) ) {
								string route_name		= FindRoute( gadget_name, current_gadget_name );
								DataSheet.FullRecordSheet.FullRecord route_datasheet	= DataSheet.FullRecordSheet.Find( route_name );
								if( route_datasheet != null ) {
									string route_key	= "aRouteVisible" + route_datasheet.GetIntValue02().ToString ("D2");
									if( gadget_states.Contains( route_key ) ) {
										remove_visible_list.Add( route_key );
									}
								}
								
								remove_visible_list.Add( key );
								
								List<string>	aroundSubGadgetList;
								List<string>	aroundSubRouteList;
								Api.GetAroundGadgetRoute( gadget_name, out aroundSubGadgetList, out aroundSubRouteList );
								for( int r = 0; r < aroundSubRouteList.Count; r++) {
									DataSheet.FullRecordSheet.FullRecord sub_route_datasheet	= DataSheet.FullRecordSheet.Find( aroundSubRouteList[r] );
									string route_key	= "aRouteVisible" + sub_route_datasheet.GetIntValue02().ToString ("D2");
									if( gadget_states.Contains( route_key ) && !remove_visible_list.Contains( route_key ) ) {
										remove_visible_list.Add( route_key );
									}
								}
							}
						}
					}
					// Final order is trigger keys, then unmarked keys, then marked neighbour keys.
					// With triggers [T], others [O] and neighbours [N] the list becomes T, O, N.
					for( int i = 0; i < remove_visible_list.Count; i++ ) {
						gadget_states.Remove(remove_visible_list[i]);
					}
					foreach (string s in gadget_states) {
						action_sequencelist.Add(s);
					}
					foreach (string s in remove_visible_list) {
						action_sequencelist.Add(s);
					}
					
					gadget_states = action_sequencelist;
				
					
					{
						// Entries whose second character is 'G' are gadget keys; each lets its
						// menu gadget info edit the action list through ref, so actions may grow
						// past gadget_states.
						for( int i = 0; i < gadget_states.Count; i++ ) {
							actions.Add( gadget_states[i] );
							
							// Playerのボス出現状態をチェック
							// 表示では表示Action自体の変化をとるが、先にPlayerの初期化のタイミングで
							// 表示の厳選をさせてボス出現に併せてPlayerの出現場所の変更が入るようにする
							
							if ( gadget_states[i][1] == 'G') {
								// Removing the prefix length leaves the two-digit rank for
								// int.Parse.
								int gadget_serial	= int.Parse(gadget_states[i].Remove(0, "aGadgetVisible".Length));
								GuiFieldMenu.GadgetInfo info = menu.FindGadgetInfo( Api.GetGadgetRouteNameFromServerTargetId((uint)gadget_serial + 1) );
								info.UpdateBossHiddenIconAction( ref actions );
							}
						}
					}
				}
				
				
				{
					// Current gadget plus every region gadget, deduplicated by the set, each get a
					// chance to edit actions; HashSet iteration order is not defined, so the order
					// of these edits is not fixed.
					HashSet<string> bossActionCheckGadgetRouteList = new HashSet<string>();
					bossActionCheckGadgetRouteList.Add( Ixrelin.Field.Api.GetCurrentGadgetName() );
					for (int i=0; i < db.CountSecondaryValues(); i++) {
						string s = db.GetSecondaryValueAt(i);
						if( !string.IsNullOrEmpty(s) ) {
							bossActionCheckGadgetRouteList.Add(s);
						}
					}
					foreach(string s in bossActionCheckGadgetRouteList) {
						GuiFieldMenu.GadgetInfo info = menu.FindGadgetInfo( s );
						info.UpdateBossHiddenIconAction( ref actions );
					}
				}

				// No sequence is set when nothing was collected; the wait step then ends as soon
				// as the executor reports its end.
				if (0 < actions.Count)
				{
					string gadget = Api.GetTargetGadgetName();
					ActionInfo[] infos = new ActionInfo[actions.Count];
					for( int i = 0; i < actions.Count ; i++ ) {
						infos[i] = new ActionInfo(gadget, actions[i]);
					}
					
					Zone.Api.SetZoneActionSequence(new ZoneActionSequence(infos, tmp.hash));
				}
			}
			
		}


		public void StartActionSequenceCallback()
		{
			// Each new sequence start releases a leftover teleport effect unless the temporary
			// save data is itself a teleport.
			DestoryTelepo();
		}


		public void changeActionCameraStartCallback()
		{
			ActionInfo current = Ixrelin.Zone.Api.GetCurrentActionCamera();
			if (current != null)
			{
				if( current.ActionType == ActionInfo.Type.Sequence_Move ) {
				}
			}
		}
		public void changeActionCameraEndCallback0()
		{
			// Bit 0 of the world flag is set when an action displays a 3D model and is not cleared
			// here, so afterwards the application field actor layer stays inactive.
			ActionInfo current = Ixrelin.Zone.Api.GetCurrentActionCamera();
			if (current != null)
			{
				if( current.GetElementAction().GetDisplay3DModel() == 1 ) {	// display3DModel
					Db.DbManager.Instance._worldFlag |= 0x00000001;
				}
				if( ( Db.DbManager.Instance._worldFlag & 0x00000001 ) == 0 ) {
					App.Api.SetActiveFieldActors( App.Api.ActiveFieldActorsLayer.Application, true );
				} else {
					App.Api.SetActiveFieldActors( App.Api.ActiveFieldActorsLayer.Application, false );
				}
				
				if (!string.IsNullOrEmpty(current.Gadget))
				{
					if (current.ActionType != ActionInfo.Type.Sequence_End && !ZoneActionSequenceExecutor.Instance.IsCancelSequence())
					{
						// Index 0 pairs the top track with the top action layer and index 1 the
						// bottom track with the bottom layer.
						string[] bgm_list = { current.GetElementAction().GetTopBgm(), current.GetElementAction().GetBottomBgm() };
						BgmManager.BgmLayer[] bgm_layers = { BgmManager.BgmLayer.Bgm_ActionTop, BgmManager.BgmLayer.Bgm_ActionBottom, };
						
						ActionInfo prev = Zone.Api.GetPrevActionCamera();
						ActionInfo.ActionEndBgmFadeType endBgmFadeType = ActionInfo.ActionEndBgmFadeType.None;
						if (prev != null) {
							// Fade-out type comes from the previous action, fade-in type from the
							// current one.
							endBgmFadeType = (ActionInfo.ActionEndBgmFadeType)prev.GetElementAction().GetEndBgmFadeType();
						}
						
						ActionInfo.ActionStartBgmFadeType startBgmFadeType = (ActionInfo.ActionStartBgmFadeType)current.GetElementAction().GetStartBgmFadeType();
						// PrevActionBgm keeps the previous action's tracks, so it needs a previous
						// action to exist.
						if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.PrevActionBgm) {
							bgm_list[0] = prev.GetElementAction().GetTopBgm();
							bgm_list[1] = prev.GetElementAction().GetBottomBgm();
						}
						
						// Fade times are resident float seconds turned into milliseconds, 1000 by
						// default; if "BgmFadeTimeShort" is absent its fallback 0.5 gives 500.
						int fadeIn = 1000;
						if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInShort) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeShort", 0.5f) * 1000);
						} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInNormal) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeNormal", 1.0f) * 1000);
						} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInLong) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeLong", 2.0f) * 1000);
						} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInLong2) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeLong2", 2.0f) * 1000);
						} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInLong3) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeLong3", 2.0f) * 1000);
						} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.FadeInLong4) {
							fadeIn = (int)(Api.GetResidentFloat("BgmFadeTimeLong4", 2.0f) * 1000);
						}
						
						// Stop gives a zero fade-out; unlisted types keep 1000.
						int fadeOut = 1000;
						if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutShort) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeShort", 0.5f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutNormal) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeNormal", 1.0f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutLong) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeLong", 2.0f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutLong2) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeLong2", 2.0f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutLong3) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeLong3", 2.0f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.FadeOutLong4) {
							fadeOut = (int)(Api.GetResidentFloat("BgmFadeTimeLong4", 2.0f) * 1000);
						} else if (endBgmFadeType == ActionInfo.ActionEndBgmFadeType.Stop) {
							fadeOut = 0;
						}
						
						// An empty track name stops that layer over 500; cross fade types play
						// with one fade time (500 by default) and all other types use separate
						// fade-in and fade-out.
						for (int i = 0; i < bgm_list.Length; i++)
						{
							if (0 < bgm_list[i].Length)
							{
								if( startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeShort ||
								   startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeNormal ||
								   startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong ||
								   startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong2 ||
								   startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong3 ||
								   startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong4 ) {
									int fadeTime = 500;
									
									if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeShort) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeShort", 0.5f) * 1000);
									} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeNormal) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeNormal", 1.0f) * 1000);
									} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeLong", 2.0f) * 1000);
									} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong2) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeLong2", 2.0f) * 1000);
									} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong3) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeLong3", 2.0f) * 1000);
									} else if (startBgmFadeType == ActionInfo.ActionStartBgmFadeType.CrossFadeLong4) {
										fadeTime = (int)(Api.GetResidentFloat("BgmFadeTimeLong4", 2.0f) * 1000);
									}
									
									Sound.Api.PlayBgm(bgm_layers[i], bgm_list[i], fadeTime);
								} else {
									Sound.Api.PlayBgm_FadeInOut(bgm_layers[i], bgm_list[i], fadeIn, fadeOut);
								}
							}
							else
							{
								Sound.Api.StopBgm(bgm_layers[i], 500);
							}
						}
						
						// With a server sequence index, the first TypedColumnSheet row whose first
						// number equals it supplies three extra tracks: third text to the region
						// layer, second to the top layer, first to the bottom layer.
						uint sequence = Zone.Api.GetActionSequenceServerUniqueIndex();
						if (0 < sequence)
						{
							DataSheet.TypedColumnSheet.TypedRow s_sequence = null;
							foreach (DataSheet.TypedColumnSheet.TypedRow s_seq in DataSheet.TypedColumnSheet.GetRecords())
							{
								if (s_seq.GetFirstNumber() == sequence)
								{
									s_sequence = s_seq;
									break;
								}
							}
							
							bool hitBgm = false;
							// A track plays only when the current action appears in that
							// sequence's action list; any layer without a hit is stopped over 500.
							if (s_sequence != null && !string.IsNullOrEmpty(s_sequence.GetThirdText()))
							{
								string[] actionList = Api.GetActionSequenceActionList(s_sequence.GetId());
								foreach (string action in actionList)
								{
									if (action == current.Action)
									{
										hitBgm = true;
										Sound.Api.PlayBgm(BgmManager.BgmLayer.Bgm_ActionSequenceRegion, s_sequence.GetThirdText(), 500);
										break;
									}
								}
							}
							
							bool hitTop = false;
							if (s_sequence != null && !string.IsNullOrEmpty(s_sequence.GetSecondText()))
							{
								string[] actionList = Api.GetActionSequenceActionList(s_sequence.GetId());
								foreach (string action in actionList)
								{
									if (action == current.Action)
									{
										hitTop = true;
										Sound.Api.PlayBgm(BgmManager.BgmLayer.Bgm_ActionSequenceTop, s_sequence.GetSecondText(), 500);
										break;
									}
								}
							}
							
							bool hitBottom = false;
							if (s_sequence != null && !string.IsNullOrEmpty(s_sequence.GetFirstText()))
							{
								string[] actionList = Api.GetActionSequenceActionList(s_sequence.GetId());
								foreach (string action in actionList)
								{
									if (action == current.Action)
									{
										hitBottom = true;
										Sound.Api.PlayBgm(BgmManager.BgmLayer.Bgm_ActionSequenceBottom, s_sequence.GetFirstText(), 500);
										break;
									}
								}
							}
							
							if (!hitBottom)
							{
								Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_ActionSequenceBottom, 500);
							}
							
							if (!hitTop)
							{
								Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_ActionSequenceTop, 500);
							}
							
							if (!hitBgm)
							{
								Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_ActionSequenceRegion, 500);
							}
						}
					}
					
					// Outside a foothold, resident BGM is refreshed from the region, the current
					// action's gadget and the save data.
					if ( !Ixrelin.Field.Api.IsFieldFootHold() ) {
						DbManager.RegionSaveData saveData = Ixrelin.Db.Api.GetRegionSaveData();
						Script.Resident.UpdateBgm(	Ixrelin.DataSheet.SheetData2.Find(Ixrelin.Db.Api.GetRegionName() ),
						                    			Ixrelin.DataSheet.RecordSheet10.Find(current.Gadget),
						                    			saveData);
					}
				}
				
				if( current.ActionType == ActionInfo.Type.Sequence_Reward ) {
					Gui.Api.ShowHideFieldStatus( true );
				}
				// Field dynamic shadows are switched on for every action type except the six
				// listed, which leave shadows as they are.
				switch( (ActionInfo.Type)current.GetElementAction().GetActionType() ) {
				case ActionInfo.Type.Sequence_Battle:
				case ActionInfo.Type.Sequence_BossBattle:
				case ActionInfo.Type.Sequence_CutScene:
				case ActionInfo.Type.Sequence_TalkEvent:
				case ActionInfo.Type.Sequence_FootHold:
				case ActionInfo.Type.Sequence_FootHoldForce:
					break;
				default:
					Api.SetupDynamicShadow( Ixrelin.Field.Api.FieldDynamicShadowLayer.Field, true, FieldDynamicShadowContainer.GetFieldDefaultDynamicShadowFarLength() );
					break;
				}
			}
		}
		
		public void changeActionCameraEndCallback1()
		{
			// Clears the tap-to-skip flag that Update sets during moves, and ends the encounter
			// filter even when no camera action exists.
			currentActionSkip = false;
			ActionInfo current = Ixrelin.Zone.Api.GetCurrentActionCamera();
			
			Gui.Api.EndEncountFilter();
			
			if (current != null)
			{
				if (current.ActionType == ActionInfo.Type.Sequence_Move)
				{
					GuiFieldMenu.Mode mode = GuiFieldMenu.Mode.ViewAdvantage;
					// Unknown parameter text keeps ViewAdvantage. For "ReferenceRoute" the route
					// between current and target gadget supplies byte value 01: 0 ViewAdvantage, 1
					// MapAdvantage, 2 ViewFull; other values or no route keep ViewAdvantage.
					switch (current.GetElementAction().GetParamText())
					{
					case "MapAdvantage":
						mode = GuiFieldMenu.Mode.MapAdvantage;
						break;
					case "ViewAdvantage":
						mode = GuiFieldMenu.Mode.ViewAdvantage;
						break;
					case "ViewFull":
						mode = GuiFieldMenu.Mode.ViewFull;
						break;
					case "ReferenceRoute":
						string routeName = Api.FindRoute( Api.GetCurrentGadgetName(), Api.GetTargetGadgetName() );
						if( !string.IsNullOrEmpty( routeName ) ) {
							DataSheet.FullRecordSheet.FullRecord dsRoute = DataSheet.FullRecordSheet.Find( routeName ) ;
							switch( dsRoute.GetByteValue01() ) {		//initmode
							case 0:		mode = GuiFieldMenu.Mode.ViewAdvantage;	break;
							case 1:		mode = GuiFieldMenu.Mode.MapAdvantage;	break;
							case 2:		mode = GuiFieldMenu.Mode.ViewFull;	break;
							}
						}
						break;
					}
					Gui.Api.SetFieldMenuMode(mode, true);

					Gui.Api.ShowHideFieldStatus(false);
					
					// Restarts the move clock and loads this action's path fractions, which Update
					// uses to interpolate the player icon.
					moveDeltaTime = new PreciseTime(0);
					movePathStartRatio = current.MoveStartRatio;
					movePathEndRatio = current.MoveEndRatio;
				}

				
				if (current.ActionType == ActionInfo.Type.Sequence_Move || current.ActionType == ActionInfo.Type.Sequence_Reward ) {
					App.AppActor prev = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName());	// プレイヤー座標を整える
					// Uses the first actor of the player's AppActor as a FieldPlayerActor.
					FieldPlayerActor playerPrev = prev.actors[0] as FieldPlayerActor;
					playerPrev.ResetPosition();
				}

			}
		}
		public void changeActionCameraEndCallback2()
		{
			ActionInfo current = Ixrelin.Zone.Api.GetCurrentActionCamera();
			if (current != null)
			{
				// Foothold BGM always stops outside a foothold; battle BGM stops too unless the
				// action is a battle, reward, hit boss visible model, appear boss or pre-end
				// reward.
				if (!Api.IsFieldFootHold()) {
					// BGM止める
					Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_FootHold, 1000);
					
					if (!current.IsBattle() && current.ActionType != ActionInfo.Type.Sequence_Reward
					    && current.ActionType != ActionInfo.Type.Sequence_HitBossVisibleModel
					    && current.ActionType != ActionInfo.Type.Sequence_AppearBoss
					    && current.ActionType != ActionInfo.Type.Sequence_PreEndReward) {	// ボスのバトルは止めない場合もある
						Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_Battle, 1000);
					}
				}
				
				// Sequence end actions stop both action layers.
				if (current.ActionType == ActionInfo.Type.Sequence_End || current.ActionType == ActionInfo.Type.Sequence_EndReward) {
					Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_ActionBottom, 500);
					Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_ActionTop, 500);
				}
				
				// Talk event BGM continues only through talk event actions.
				if (current.ActionType != ActionInfo.Type.Sequence_TalkEvent && current.ActionType != ActionInfo.Type.TalkEvent) {
					Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_TalkEvent, 500);
				}

				// Cutscene BGM continues through cutscene actions or when the action's keep flag
				// is non-zero.
				if (current.ActionType != ActionInfo.Type.Sequence_CutScene && current.GetElementAction().GetKeepCutSceneBgm() == 0) {
					Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_CutScene, 1000);
				}
			}
		}

		public void changeActionEndCallback()
		{
		}

		public static int GetFootHoldEnterActionSequence()
		{
			// Consumes one index per call: a non-negative startSequenceIndex wins and is reset to
			// -1; otherwise the first non-negative entry of EnterActoinSequence is returned and
			// overwritten with -1. With [-1, 4, 7] it returns 4 and leaves [-1, -1, 7]; -1 means
			// nothing is left.
			int actionSeq = -1;
			if (Ixrelin.Script.Resident.footHoldComponet != null) {
				if( 0 <= Ixrelin.Script.Resident.footHoldComponet.startSequenceIndex ) {
					actionSeq = Ixrelin.Script.Resident.footHoldComponet.startSequenceIndex;
					Ixrelin.Script.Resident.footHoldComponet.startSequenceIndex = - 1;
				} else {
					int[] list = Ixrelin.Script.Resident.footHoldComponet.EnterActoinSequence;
					if (list != null) {
						for (int i=0; i < list.Length; i++) {
							if( 0 <= list[i] ) {
								actionSeq = list[i];
								list[i] = - 1;
								break;
							}
						}
					}
				}
			}
			return actionSeq;
		}

		public bool PlayFootHoldEnterActionSequence()
		{
			// Update calls this in idle foothold frames, so queued enter sequences run one after
			// another; once the queue is empty a PreEntry foothold step moves to Entry.
			bool exec = false;
			int	actionSeq = GetFootHoldEnterActionSequence();
			if (0 <= actionSeq) {
				ZoneFootHoldSequenceExecutor._i.ExecSequenceList(actionSeq, true);
				exec = true;
				_footFoldActionSequenceStep = FootFoldActionSequenceStep.PlayActionSequenceWait;
			} else if( Ixrelin.Script.Resident.footHoldStep == Ixrelin.Script.Resident.FootHoldStep.PreEntry ) {
				Ixrelin.Script.Resident.footHoldStep = Ixrelin.Script.Resident.FootHoldStep.Entry;
			}
			return exec;
		}


		public void Update()
		{
			// Return to title is sent only when no zone sequence exists and the field is active;
			// otherwise normal input handling runs.
			if( Zone.Api.IsReturnToTitle() && !Zone.Api.IsExistZoneActionSequence() && _fieldActive ) {
				Zone.Api.SendZoneTrigger(ZoneStateMachine.ZoneTrigger.ZoneTrigger_FIELD_OUT_REQ, "suc_Default", 0u);
			} else {
				if (IsUserEnable()) {
					GuiFieldMenu menu = Gui.Api.GetFieldMenu();
					
					// A world map request waits until the field menu reaches WaitSelect, then is
					// cleared and opens the world map.
					if( Zone.Api.IsGoToWorldMap() ) {
						if( menu != null && menu.GetStatus() == GuiFieldMenu.Status.WaitSelect )
						{
							Zone.Api.SetGoToWorldMap( false );
							Gui.GuiManager.Instance.MainMenuDoIt( Gui.GuiManager.MenuMode.WorldMap );
						}
					}
				}
			}
			
			
			// Passed to each sub-manager and added to moveDeltaTime on each frame of a move.
			PreciseTime currentTime = App.Api.GetPreciseTime();
			
			talkManager.Update();
			
			
			BgManager.Instance.Exec();
			pathManager.Exec();
			
			// Region init steps run after background and path execution in the same frame.
			InitUpdate();
			
			npcManager.Update(currentTime);
			outerPlayerManager.Update(currentTime);
			appearBossManager.Update(currentTime);
			fieldDynamicShadowContainer.Update(currentTime);
			
			
			DbManager.RegionSaveData saveData;
			DbManager.TemporarySaveData tmp;
			DataSheet.RecordSheet10.DataRecord currentGadgetInfo = null;
			DataSheet.RecordSheet10.DataRecord targetGadgetInfo = null;
			
			saveData = Ixrelin.Db.Api.GetRegionSaveData();
			tmp = Ixrelin.Db.Api.GetTemporarySaveData();
			
			ActionInfo current = Zone.Api.GetCurrentAction(); // Field section
			ActionInfo action_camera = Zone.Api.GetCurrentActionCamera(); // CAMERA/BATTLE section same leader
			
			
			string current_gadget = Api.GetCurrentGadgetName();
			string target_gadget = Api.GetTargetGadgetName();

			if (saveData != null) {
				currentGadgetInfo = DataSheet.RecordSheet10.Find(current_gadget);
				targetGadgetInfo = DataSheet.RecordSheet10.Find(target_gadget);
			}
			
			
			// Battle status exists while a battle action sequence is present and the camera action
			// is a battle, move or hit boss visible model; reward status during moves, or during
			// battles once the battle step reaches ACTSEQ_StartBattle outside GDC mode.
			bool createbattlestatusflag = false;
			bool createrewardstatusflag = false;
			{
				bool existaction = Db.Api.IsExistBattleActionSequence();
				if( existaction && action_camera != null ) {
					// バトルナウにしてもよい
					if ( action_camera.IsBattle() || 
					 action_camera.ActionType == ActionInfo.Type.Sequence_Move || 
					 action_camera.ActionType == ActionInfo.Type.Sequence_HitBossVisibleModel ) {
						createbattlestatusflag = true;
					}
					if (action_camera.ActionType == ActionInfo.Type.Sequence_Move) {
						createrewardstatusflag = true;
					}
					if (!App.Api.IsGDCMode() && action_camera.IsBattle() && (int)Battle.Api.GetBattleStep() >= (int)BattleManager.BattleStep.ACTSEQ_StartBattle) {
						createrewardstatusflag = true;
					}
				}
			}
			// The existence flags make creation and destruction happen once per change instead of
			// every frame.
			if (createbattlestatusflag && !_battleStatusExist) {
				Gui.Api.CreateBattleStatus();
				_battleStatusExist = true;
			}
			if (!createbattlestatusflag && _battleStatusExist) {
				Gui.Api.DestroyBattleStatus();
				_battleStatusExist = false;
			}
			
			if (createrewardstatusflag && !_rewardStatusExist) {
				Gui.Api.CreateBattleRewardStatus();
				_rewardStatusExist = true;
			}
			if (!createrewardstatusflag && _rewardStatusExist) {
				Gui.Api.DestroyBattleRewardStatus();
				_rewardStatusExist = false;
			}
			
			// Action sequence machine: NONE keeps the field mapset and outer players in sync, the
			// start steps run the start sequence and wait for new save data, and the play steps
			// build the real sequence and clean up when it ends.
			switch (_actionSequeceStep)
			{
			case PLAY_ACTIONSEQUENCE_STEP.NONE:
				if (IsUserEnable() && !Api.IsFieldFootHold()) {
					if( saveData != null ) {
						if( _telepoTargetId <= 0 ) {		// テレポ遷移は「get fire」までマップ切っておかないとおかしくなるため通常遷移状態にしない
							// Switches to the gadget's background mapset only when one is defined.
							DataSheet.RecordSheet10.DataRecord			gadget	= Ixrelin.Field.Api.GetElementGadget( Ixrelin.Field.Api.GetCurrentGadgetName() );
							if( gadget != null && !string.IsNullOrEmpty(Ixrelin.Field.Api.GetGadgetBackgroundMapset(gadget)) ) {
								Ixrelin.Field.Api.ChangeMapsetField(Ixrelin.Field.Api.GetGadgetMapset(gadget, null), Ixrelin.Field.Api.GetGadgetBackgroundMapset(gadget));
							}
						}
					}
					
					// Outer players are reapplied every idle frame while this step is NONE.
					Api.SetOuterPlayer( Db.Api.GetOuterPlayer() );
				}
				break;
			
			case PLAY_ACTIONSEQUENCE_STEP.SEQUENCE_START:
				Api.SetEndAreaFreeTalk( true );
				Gui.Api.ShowHideFieldStatus( false );
				
				string actionName = "aSequenceStart";
				if( 0 < _routeUnlockTargetId ) {
					actionName = "aRouteUnlockStart";
				} else {
					actionName = "aSequenceStart";
				}
				ActionInfo[] actionList = new ActionInfo[1];
				ActionInfo p = new ActionInfo("sequence", actionName);
				actionList[0] = p;
				
				// The start sequence is a single action built with hash 0.
				ZoneActionSequence sequence = new ZoneActionSequence(actionList, 0);
				Zone.Api.SetZoneActionSequence(sequence);
				
				// Snapshot taken so the wait step can notice when fresh save data has arrived.
				_updateSaveDataId = Ixrelin.Network.Api.GetSaveDataId();
				
				_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.SEQUENCE_START_WAIT;
				break;
			case PLAY_ACTIONSEQUENCE_STEP.SEQUENCE_START_WAIT:
				// Advances only after the save data id changes, both datasheets exist and the
				// start sequence has finished.
				if (_updateSaveDataId != Ixrelin.Network.Api.GetSaveDataId() && DataSheet.Api.IsExistResidentDatasheet() && Ixrelin.DataSheet.Api.IsExistRegionDatasheet()
					&& ZoneActionSequenceExecutor.Instance.IsEnd()) {
					_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.PLAY_ACTION_SEQUENCE;
				}
				break;
			case PLAY_ACTIONSEQUENCE_STEP.PLAY_ACTION_SEQUENCE:
				Api.SetEndAreaFreeTalk( true );
				// Plays only in field idle with no foothold or zone sequence queued and outer
				// players finished, so it cannot overlap another sequence.
				if (Ixrelin.Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE
				    && !Zone.Api.IsExistFootHoldActionSequence() 
				    && !Zone.Api.IsExistZoneActionSequence()
				    && outerPlayerManager.IsEnd() )
				{
					_updateSaveDataId = Ixrelin.Network.Api.GetSaveDataId();
					_PlayActionSequence();
					_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.ACTION_SEQUECNE_WAIT;
				}
				break;
			case PLAY_ACTIONSEQUENCE_STEP.ACTION_SEQUECNE_WAIT:
				if (Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE
				    || Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_MENU_ON_FIELD_IDLE) {
					// Cleanup resets the route unlock, teleport and colosseum values and the path
					// finder, then shows field status again.
					if(ZoneActionSequenceExecutor.Instance.IsEnd()) {
						callbackPlayerFree();
						_routeUnlockTargetId = 0;
						_telepoTargetId = 0;
						_colosseumEntry = 0;
						_colosseumBattle = 0;
						Instance._crystalPathFinder = null;
						_actionSequeceStep = PLAY_ACTIONSEQUENCE_STEP.NONE;
						Gui.Api.ShowHideFieldStatus( true );
					}
				}
				break;
			default:
				break;
			}

			switch (_footFoldActionSequenceStep)
			{
			case FootFoldActionSequenceStep.None:
				// Foothold enter sequences start only from field idle while a foothold is active.
				if (Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE) {
					if ( Api.IsFieldFootHold() ) {
						PlayFootHoldEnterActionSequence();
					}
				}
				break;
			case FootFoldActionSequenceStep.PlayActionSequenceWait:
				if( !Zone.Api.IsExistZoneActionSequence() ) {
					_footFoldActionSequenceStep = FootFoldActionSequenceStep.None;
				}
				break;
			default:
				break;
			}

			var accessor = new Util.Datasheet_DatasheetAccessor();

			// Player icon rests at the current gadget's marker plus its offset whenever no move is
			// in progress.
			Vector3 currentGadgetPosition = GetGadgetPosition(current_gadget) + Api.GetGadgetOffset(current_gadget , accessor );
			
			if (Zone.Api.IsExistZoneActionSequence())
			{
				if (action_camera != null)
				{
					// ガジェット→ルートへのプレイヤー移動の設定がないとき、単純に移動する
					if (action_camera.PlayerIconPositionType == ActionInfo.PlayerIconMovePositionType.Path) {
						// Searches once per move, from the current gadget with offset to the
						// target gadget without offset, on slot 0 of the connecting route; no
						// route means no search and the icon stays put.
						if (_crystalPathFinder == null)
						{
							string routeName = FindRoute(current_gadget, target_gadget);
							if (! string.IsNullOrEmpty(routeName)) {
								_crystalPathFinder = Api.SearchPath(GetGadgetPosition(current_gadget) + Api.GetGadgetOffset(current_gadget, accessor ),
								                                    GetGadgetPosition(target_gadget),
								                                    PathNode.SLOT.SLOT0,
								                                    routeName);
								_saveMoveTime = NpcManager.GetMoveTimer();
							}
						}
						if (_crystalPathFinder != null) {
							// Interpolation starts only after the search has finished.
							if( _crystalPathFinder.IsEnd() ) {
								moveDeltaTime += currentTime;
								float lengthSum = 0;
								for (int i=0; i < _crystalPathFinder.pathPositionList.Count -1; i++) {
									lengthSum += Vector3.Magnitude( _crystalPathFinder.pathPositionList[i] - _crystalPathFinder.pathPositionList[i + 1] );
								}
								// Progress is elapsed over total move time, clamped at 1 so the
								// icon stops at the end fraction.
								float time_ratio = moveDeltaTime.GetSecond() / _saveMoveTime.GetSecond();
								if( 1.0f < time_ratio ) {
									time_ratio = 1.0f;
								}
								// Distance along the path is lerped between the start and end
								// fractions. Path (0,0,0), (3,0,0), (3,4,0) has length 7;
								// fractions 0 to 1 at progress 0.5 give 3.5.
								float moveLengthPlus = lengthSum * ( ( movePathEndRatio - movePathStartRatio ) * time_ratio + movePathStartRatio );
								for (int i=0; i < _crystalPathFinder.pathPositionList.Count -1; i++) {
									float length = Vector3.Magnitude( _crystalPathFinder.pathPositionList[i] - _crystalPathFinder.pathPositionList[i + 1] );
									// Walks segments subtracting lengths: 3.5 passes the 3-long
									// first segment leaving 0.5, and 0.5 of the 4-long second
									// gives rate 0.125, so position (3,0.5,0). The last segment is
									// always used and its rate clamped to 1.
									if( moveLengthPlus <= length || i == _crystalPathFinder.pathPositionList.Count - 2 ) {
										float lengthRate = moveLengthPlus / length;
										if( 1.0f < lengthRate ) {
											lengthRate = 1.0f;
										}
										_playerPosition = Vector3.Lerp( _crystalPathFinder.pathPositionList[i],
										                               _crystalPathFinder.pathPositionList[i + 1],
										                               lengthRate );
										break;
									} else {
										moveLengthPlus -= length;
									}
								}
							}
						}
					} else {
						// MoveEndGadgetTop snaps the icon to the current gadget; other types leave
						// the last position.
						if (action_camera.PlayerIconPositionType == ActionInfo.PlayerIconMovePositionType.MoveEndGadgetTop) {
							_playerPosition = currentGadgetPosition;
						}
					}
				}
			} else {
				// With no zone sequence the move state resets, both fractions to 0 unlike the
				// initial end fraction of 1, until the next move action sets them.
				_crystalPathFinder = null;
				movePathStartRatio = 0.0f;
				movePathEndRatio = 0.0f;
				_crystalPathStart = string.Empty;
				_crystalPathEnd = string.Empty;
				_playerPosition = currentGadgetPosition;
			}
			
			// A tap during a move action sets currentActionSkip when the camera manager maps the
			// tap to a position that is not NaN.
			if( !ZoneActionSequenceExecutor.Instance.IsEnd() ) {
				ActionInfo info = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
				if( info.ActionType == ActionInfo.Type.Sequence_Move ) {
					if( App.Api.IsButtionDown( App.InputType.InputType_TouchEmulate ) ) {
						Vector2 tap_position	= App.Api.GetTouchEmulatePosition();
						Vector2	world_position	= App.Api.GetTouchEmulatePosition();
						
						Ixrelin.Renderer.CameraManager _cameraManager		= Ixrelin.Renderer.CameraManager.GetInstance();
						Vector2	pre_position = _cameraManager.GetPresentationPosition(world_position);
						if( !float.IsNaN(pre_position.x) && !float.IsNaN(pre_position.y)) {
							currentActionSkip = true;
						}
					}
				}
			}
			
			// Field flow steps only when nothing else is running: executor ended, zone idle, no
			// init step and no action sequence step.
			if (ZoneActionSequenceExecutor.Instance.IsEnd()
			    && Zone.Api.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_FIELD_IDLE
			    && _init_step == INIT_STEP.NONE
			    && _actionSequeceStep == PLAY_ACTIONSEQUENCE_STEP.NONE
			    )
			{
				switch (_step)
				{
				case STEP.NONE:
					_step = STEP.INITIALIZE;
					break;
				case STEP.INITIALIZE:
					_step = STEP.TAP_INIT;
					break;
				case STEP.TAP_INIT:
					_step = STEP.WORLD_MAP;
					break;
				case STEP.WORLD_MAP:
					
					break;
				case STEP.TAP_GADGET:
					// Only NORMAL moves with a route between tapped and current gadget start the
					// action sequence and enter MOVING.
					if( _moveType == MOVE_TYPE.NONE ) {
					} else {
						if( _moveType == MOVE_TYPE.TELEPO ) {
						} else {
							if ( _moveType == MOVE_TYPE.NORMAL ) {
								string routeName = FindRoute(tapGadget, current_gadget);
								if( routeName != null ) {
									searchGadget = false;
									Instance.StartAction();
									_step = STEP.MOVING;
								}
							}
						}
					}
					break;
				case STEP.MOVING:
					// Returns to WORLD_MAP once the executor has ended.
					if ( ZoneActionSequenceExecutor.Instance.IsEnd()) {
						_step = FieldManager.STEP.WORLD_MAP;
					}
					break;
				}
			}
		}

		public void UpdateEnd()
		{
		}
		
		public void LateUpdate() {
			talkManager.LateUpdate();
		}

		public void LateUpdateEnd()
		{
			fieldCameraController.LateUpdateEnd();
			railCameraController.LateUpdateEnd();
		}

		public void FadeOutBattleEscape()
		{
			// Acts only when the battle escape fade exists, changing it to black with alpha 0 and
			// a time argument of 1.0.
			if( Gui.Api.IsExistFade( BattleManager.c_BattleEscapeFade ) ) {
				Gui.Api.ChangeFadeColorAlpha(BattleManager.c_BattleEscapeFade, Color.black, 0, 1.0f, true);
			}
		}
	
	    public void callbackPlayerFree()
		{
			// Co-op play only clears the foothold end fade and battle escape fade, then returns
			// before Lobi capture, outer players, teleport effect and menu are touched.
			Db.DbManager.TemporarySaveData tmp = Ixrelin.Db.Api.GetTemporarySaveData();
			Ixrelin.Sound.Api.StopBgm(Ixrelin.Sound.BgmManager.BgmLayer.Bgm_CutScene, 1000);
			if( Api.IsCoop() ) {
				if ( Ixrelin.Gui.Api.IsExistFade(Ixrelin.Script.Resident.sc_SequenceEndFootHold) ) {
					Ixrelin.Gui.Api.ChangeFadeColorAlpha(Ixrelin.Script.Resident.sc_SequenceEndFootHold, Color.black, 0, 1, true);
				}
				FadeOutBattleEscape();
				return;
			}

			Ixrelin.Lobi.Api.LobiCaptureOff();
			Instance.captureLobi = false;
			
			// Starts the action start fade-out, resets the default fade and restores the saved
			// outer players.
			Zone.Api.StartActionStartFadeOut();
			Gui.Api.ChangeFadeColorAlpha(string.Empty, Color.black, 0, 1, true);
			Api.SetOuterPlayer( Db.DbManager.Instance._outerPlayers );

			Api.SetEndAreaFreeTalk( false );

			DestoryTelepo();

			// Keeps the menu within bounds and releases its hold on player status after a
			// sequence.
			GuiFieldMenu menu = Gui.Api.GetFieldMenu();
			menu.RestrictWithinBounds();
			menu.HoldPlayerStatus = false;
		}

		public void DestoryTelepo()
		{
			// Does nothing while the temporary save data type is Telepo, so the effect lasts
			// through a teleport sequence. Otherwise stops the loop, plays the warp end sound and
			// nulls the handle, so later calls cannot play the sound again.
			Db.DbManager.TemporarySaveData tmp = Ixrelin.Db.Api.GetTemporarySaveData();
			if( tmp.type != Db.DbManager.ActionSequenceType.Telepo ) {
				if (telepoFadeEffectHandle != null) {
					Effect.Api.SetEffectLoopOff(telepoFadeEffectHandle);
					Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_warp_end");
					
					telepoFadeEffectHandle = null;
				}
			}
		}

		/// <summary>
		/// Track whether Update has created the battle and reward status GUIs.
		/// </summary>
		bool _battleStatusExist = false;
		bool _rewardStatusExist = false;

		public void StartFieldIdle(bool fieldActive)
		{
			// Activation resets the encounter filter, sets MapAdvantage, removes the cinema camera
			// layer, clears the current party unless a battle runs, reloads sub party resources
			// when flagged and runs the menu tutorial callback; the flag itself is stored in both
			// cases.
			if (fieldActive) {
				Ixrelin.Gui.Api.EndEncountFilter();
				Ixrelin.Gui.Api.SetFieldMenuMode(GuiFieldMenu.Mode.MapAdvantage, true);
				
				App.Api.RemoveLayerCamera( App.CameraLayer.CameraLayer_CINEMA );
				
				if( !PartyManager.Instance.exec_battle ) {
					Ixrelin.Party.Api.SetCurrentPary( null, false );
				}
				if( Ixrelin.Db.Api.IsSubPartyStatusNone() && Ixrelin.Db.Api.IsRefreshSubResource() ) {
					Ixrelin.Db.Api.ReloadSubPartyResource();
				}
				
				GuiFieldMenu menu = Gui.Api.GetFieldMenu();
				if (menu != null) {
					menu.callbackCreateTutorial();
				}
			}
			
			_fieldActive = fieldActive;
		}

		/// <summary>
		/// Gates IsUserEnable and the return-to-title trigger in Update.
		/// </summary>
		bool _fieldActive							= false;

		uint _taskid								= 0;

		/// <summary>
		/// Signature of the text getters that GetPositionMarkerNameList collects and reads in
		/// order.
		/// </summary>
		public delegate string GetString();
	}
}
