/*
 * Drives the game's top-level flow as a table-driven state machine held in the single static
 * Instance. It covers boot and resource loading, server connection and data download, the title,
 * entering and leaving a zone, field, events, battles, menus, and several test modes. The
 * constructor fills stateLink with (trigger, from, to) rows. SendTrigger finds the row matching
 * the trigger and the current state, runs ChangeStateEnd for the old state, then runs
 * ChangeStateStart for the new one, which also resets the shared StateInfo. StateIdle is the
 * polling entry: it runs the current state's handler and repeats while the state changed, so quick
 * states chain within one call while multi-step handlers move their step on once per call. Static
 * coroutines and helpers manage the download file list, per-action character specs and the opening
 * scene, and share static flags with the download steps.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Common;

namespace Ixrelin.Zone
{
	/// <summary>
	/// Owns the current ZoneState, its per-state progress in stateInfo, and the transition table;
	/// all other game code reaches it through Instance.
	/// </summary>
	public class ZoneStateMachine
	{
		/// <summary>
		/// Created when the class is first used, so the constructor's transition table exists
		/// before any trigger can be sent; the static helpers below also read its fileListInfo and
		/// residentResource.
		/// </summary>
		public static ZoneStateMachine Instance = new ZoneStateMachine ();
		/// <summary>
		/// Most areas come as an INIT/IDLE/END triple entered and left through the stateLink table;
		/// READY_MOVIE_ON_MENU is a single extra step between a menu and the field.
		/// </summary>
		public enum ZoneState {
			ZoneState_NONE,						

			ZoneState_INIT_GAME_INIT,			
			ZoneState_INIT_GAME_IDLE,			
			ZoneState_INIT_GAME_END,			

			ZoneState_INIT_SERVER_INIT,			
			ZoneState_INIT_SERVER_IDLE,			
			ZoneState_INIT_SERVER_END,			

			ZoneState_INIT_BOOT_INIT,		
			ZoneState_INIT_BOOT_IDLE,			
			ZoneState_INIT_BOOT_END,			

			ZoneState_CHARA_TEST_INIT,			
			ZoneState_CHARA_TEST_IDLE,			
			ZoneState_CHARA_TEST_END,			

			ZoneState_TITLE_INIT,				
			ZoneState_TITLE_IDLE,				
			ZoneState_TITLE_END,				

			ZoneState_INIT_ZONE_INIT,			
			ZoneState_INIT_ZONE_IDLE,			
			ZoneState_INIT_ZONE_END,			

			ZoneState_FIELD_INIT,				
			ZoneState_FIELD_IDLE,				
			ZoneState_FIELD_END,				

			ZoneState_EVENT_ON_FIELD_INIT,		
			ZoneState_EVENT_ON_FIELD_IDLE,		
			ZoneState_EVENT_ON_FIELD_END,		

			ZoneState_BATTLE_INIT,				
			ZoneState_BATTLE_IDLE,				
			ZoneState_BATTLE_END,				

			ZoneState_MENU_ON_FIELD_INIT,		
			ZoneState_MENU_ON_FIELD_IDLE,		
			ZoneState_MENU_ON_FIELD_END,		
			ZoneState_READY_MOVIE_ON_MENU,		

			ZoneState_UNINIT_ZONE_INIT,			
			ZoneState_UNINIT_ZONE_IDLE,			
			ZoneState_UNINIT_ZONE_END,			

			ZoneState_EVENT_TEST_INIT,			
			ZoneState_EVENT_TEST_IDLE,			
			ZoneState_EVENT_TEST_END,			

			ZoneState_BATTLE_TEST_INIT,			
			ZoneState_BATTLE_TEST_IDLE,			
			ZoneState_BATTLE_TEST_END,			

			ZoneState_FIELD_TEST_INIT,			
			ZoneState_FIELD_TEST_IDLE,			
			ZoneState_FIELD_TEST_END,			
			
			ZoneState_MENU_TEST_INIT,			
			ZoneState_MENU_TEST_IDLE,			
			ZoneState_MENU_TEST_END,			

			ZoneState_FOOT_HOLD_TEST_INIT,		
			ZoneState_FOOT_HOLD_TEST_IDLE,		
			ZoneState_FOOT_HOLD_TEST_END,		

			ZoneState_SOCIAL_TEST_INIT,			
			ZoneState_SOCIAL_TEST_IDLE,			
			ZoneState_SOCIAL_TEST_END,			
		}

		/// <summary>
		/// A trigger has no fixed target by itself: its effect is looked up in stateLink together
		/// with the current state, so one trigger such as FIELD_IN_DONE leads to different states
		/// depending on where the machine is.
		/// </summary>
		public enum ZoneTrigger {
			ZoneTrigger_NONE,				

			ZoneTrigger_INIT_GAME_IN_REQ,	
			ZoneTrigger_INIT_GAME_IN_DONE,	

			ZoneTrigger_INIT_GAME_OUT_REQ,	
			ZoneTrigger_INIT_GAME_OUT_DONE,	

			ZoneTrigger_INIT_SERVER_IN_REQ,	
			ZoneTrigger_INIT_SERVER_IN_DONE,
			
			ZoneTrigger_INIT_SERVER_OUT_REQ,
			ZoneTrigger_INIT_SERVER_OUT_DONE,
			ZoneTrigger_INIT_SERVER_OUT_DONE_MASTER,

			ZoneTrigger_INIT_BOOT_IN_REQ,	
			ZoneTrigger_INIT_BOOT_IN_DONE,	
			
			ZoneTrigger_INIT_BOOT_OUT_REQ,	
			ZoneTrigger_INIT_BOOT_OUT_DONE,
			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_CHARA_TEST,

			ZoneTrigger_TITLE_IN_CHARA_TEST_DONE,
			ZoneTrigger_TITLE_OUT_CHARA_TEST_REQ,
			ZoneTrigger_TITLE_OUT_CHARA_TEST_DONE,
			
			ZoneTrigger_TITLE_IN_REQ,		
			ZoneTrigger_TITLE_IN_DONE,		
			
			ZoneTrigger_TITLE_OUT_REQ,		
			ZoneTrigger_TITLE_OUT_DONE,		

			ZoneTrigger_INIT_ZONE_IN_REQ,	
			ZoneTrigger_INIT_ZONE_IN_DONE,	
			
			ZoneTrigger_INIT_ZONE_OUT_REQ,	
			ZoneTrigger_INIT_ZONE_OUT_DONE,	

			ZoneTrigger_FIELD_IN_REQ,		
			ZoneTrigger_FIELD_IN_DONE,		
			
			ZoneTrigger_FIELD_OUT_REQ,		
			ZoneTrigger_FIELD_OUT_DONE_TEST,
			ZoneTrigger_FIELD_OUT_TO_MENU_REQ,
			ZoneTrigger_FIELD_OUT_ACTION_IN_REQ,

			ZoneTrigger_EVENT_ON_FIELD_IN_REQ,		
			ZoneTrigger_EVENT_ON_FIELD_IN_DONE,		
			
			ZoneTrigger_EVENT_ON_FIELD_OUT_REQ,		
			ZoneTrigger_EVENT_ON_FIELD_OUT_DONE,		

			ZoneTrigger_ENCOUNT_IN_DONE,	
			
			ZoneTrigger_ENCOUNT_OUT_REQ,	
			ZoneTrigger_ENCOUNT_OUT_DONE,
			
			ZoneTrigger_BATTLE_IN_REQ,		
			ZoneTrigger_BATTLE_IN_DONE,		
			
			ZoneTrigger_BATTLE_OUT_REQ,		
			ZoneTrigger_BATTLE_OUT_DONE,	
			ZoneTrigger_BATTLE_OUT_DONE_TEST,
			
			ZoneTrigger_MENU_ON_FIELD_IN_REQ,	
			ZoneTrigger_MENU_ON_FIELD_IN_DONE,	
			
			ZoneTrigger_MENU_ON_FIELD_OUT_REQ,	
			ZoneTrigger_MENU_ON_FIELD_OUT_DONE,
			ZoneTrigger_RE_MENU_ON_FIELD_OUT_DONE,

			ZoneTrigger_MENU_ON_MENU_IN_REQ,	

			ZoneTrigger_UNINIT_ZONE_IN_REQ,	
			ZoneTrigger_UNINIT_ZONE_IN_DONE,	
			
			ZoneTrigger_UNINIT_ZONE_OUT_REQ,	
			ZoneTrigger_UNINIT_ZONE_OUT_DONE,
			ZoneTrigger_UNINIT_ZONE_OUT_DONE_TEST,
			ZoneTrigger_UNINIT_ZONE_OUT_DONE_MASTER,

			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_EVENT_TEST,

			ZoneTrigger_TITLE_IN_EVENT_TEST_DONE,
			ZoneTrigger_TITLE_OUT_EVENT_TEST_REQ,
			ZoneTrigger_TITLE_OUT_EVENT_TEST_DONE,

			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_BATTLE_TEST,

			ZoneTrigger_TITLE_IN_BATTLE_TEST_DONE,
			ZoneTrigger_TITLE_OUT_BATTLE_TEST_REQ,
			ZoneTrigger_TITLE_OUT_BATTLE_TEST_DONE,

			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_FIELD_TEST,

			ZoneTrigger_TITLE_IN_FIELD_TEST_DONE,
			ZoneTrigger_TITLE_OUT_FIELD_TEST_REQ,
			ZoneTrigger_TITLE_OUT_FIELD_TEST_DONE,

			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_MENU_TEST,

			ZoneTrigger_TITLE_IN_MENU_TEST_DONE,
			ZoneTrigger_TITLE_OUT_MENU_TEST_REQ,
			ZoneTrigger_TITLE_OUT_MENU_TEST_DONE,

			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_FOOT_HOLD_TEST,

			ZoneTrigger_TITLE_IN_FOOT_HOLD_TEST_DONE,
			ZoneTrigger_TITLE_OUT_FOOT_HOLD_TEST_REQ,
			ZoneTrigger_TITLE_OUT_FOOT_HOLD_TEST_DONE,
			
			ZoneTrigger_INIT_BOOT_OUT_DONE_TO_SOCIAL_TEST,
			
			ZoneTrigger_TITLE_IN_SOCIAL_TEST_DONE,
			ZoneTrigger_TITLE_OUT_SOCIAL_TEST_REQ,
			ZoneTrigger_TITLE_OUT_SOCIAL_TEST_DONE,
		}

		/// <summary>
		/// Steps of ZoneStateInitGameInitIdle, stored as an int in stateInfo.step and numbered from
		/// 0 in declaration order; RESOUCE_SELECT_WAIT and LONGIN_WAIT are jumped over by double
		/// increments, and GAME_INIT_STEP_MAX has no case.
		/// </summary>
		private enum ZoneInitState {
			ZoneInitState_INIT = 0,
			ZoneInitState_LOAD_GUI_RESOURCE,
			ZoneInitState_LOAD_GUI_RESOURCE_WAIT,
			ZoneInitState_LOAD_GUI_RESOURCE_END,
			ZoneInitState_RESOUCE_SELECT,
			ZoneInitState_RESOUCE_SELECT_WAIT,
			ZoneInitState_RESIDENT_INIT,
			ZoneInitState_LONGIN_WAIT,
			ZoneInitState_UPDATE_FILE_LIST_WAIT,
			ZoneInitState_RESIDENT_INIT_WAIT,
			ZoneInitState_RESIDENT_INIT_INSTACE_WAIT,
			ZoneInitState_INIT_FADE_OUT,
			ZoneInitState_INIT_FADE_OUT_WAIT,
			ZoneInitState_GAME_INIT_END,
			ZoneInitState_GAME_INIT_STEP_MAX,
		}
		
		/// <summary>
		/// Steps of ZoneStateInitServerIdle, stored as an int in stateInfo.step; the handler jumps
		/// between them by assignment, except UPDATE_WAIT + 1, which depends on UPDATE_END being
		/// declared directly after UPDATE_WAIT.
		/// </summary>
		private enum ZoneInitServerState
		{
			ZoneInitServerState_CHECK_SYSTEM = 0,
			ZoneInitServerState_RECONNECT,
			ZoneInitServerState_RECONNECT_WAIT,
			ZoneInitServerState_FILELIST,
			ZoneInitServerState_FILELIST_WAIT,
			ZoneInitServerState_MAINTENANCE,
			ZoneInitServerState_NONE_SUPPORT_DEVICE,
			ZoneInitServerState_NEW_APP,
			ZoneInitServerState_DOWNLOAD_READY,
			ZoneInitServerState_DOWNLOAD,
			ZoneInitServerState_DOWNLOAD_WAITE,
			ZoneInitServerState_DOWNLOAD_UNPACK_WAITE,
			ZoneInitServerState_DOWNLOAD_RETRY,
			ZoneInitServerState_CUTSCENE_READY,
			ZoneInitServerState_UPDATE,
			ZoneInitServerState_UPDATE_WAIT,
			ZoneInitServerState_UPDATE_END,
			ZoneInitServerState_CREATE_INSTANCE_WAIT,
			ZoneInitServerState_FADE_WATE,
			ZoneInitServerState_RELEASE,
			ZoneInitServerState_END,


			ZoneInitServerState_NEW_ACCOUNT ,
			ZoneInitServerState_NEW_ACCOUNT_WAIT,
			
			ZoneInitServerState_SETUP,
			ZoneInitServerState_SETUP_WAIT,
			ZoneInitServerState_SETUP_AUTO,
			ZoneInitServerState_SETUP_AUTO_WAIT,
			ZoneInitServerState_SETUP_AUTO_RETRY_WAIT
		}
		
		/// <summary>
		/// One row of the transition table: when trigger arrives while the machine is in from, it
		/// moves to to.
		/// </summary>
		private class StateLink {
			public ZoneTrigger trigger;		
			public ZoneState from;			
			public ZoneState to;			

			public StateLink( ZoneTrigger trigger_, ZoneState from_, ZoneState to_ ) {
				trigger = trigger_;
				from = from_;
				to = to_;
			}
		}
		
		/// <summary>
		/// Scratch state for the current ZoneState; ChangeStateStart calls Clear on every
		/// transition, so each state starts at step 0 with a zero timer and no task.
		/// </summary>
		public class StateInfo {
			/// <summary>
			/// Sub-step of the current state's handler; its meaning depends on the state, for
			/// example a ZoneInitState or ZoneInitServerState value cast to int.
			/// </summary>
			public int step;				
			/// <summary>
			/// Id of an async command that a handler waits on through App.Api.IsExistTaskId.
			/// </summary>
			public uint task;				
			/// <summary>
			/// Time accumulated by handlers that add App.Api.GetPreciseTime on each call; compared
			/// against multiples of PreciseTime.GetUnitSecond.
			/// </summary>
			public PreciseTime timer;			
			public object tag;				

			public StateInfo() {
				Clear();
			}

			public void Clear() {
				step = 0;
				task = 0;
				timer = new PreciseTime( 0 );
				tag = null;
			}
		}
		
		/// <summary>
		/// Values are set explicitly; the machine starts in PlayMode_NORMAL, and the BATTLE_END
		/// entry hook checks for battle test mode.
		/// </summary>
		public enum PlayMode {
			PlayMode_NONE = 0,						
			PlayMode_NORMAL = 1,					
			
			PlayMode_CHARA_TEST = 2,				
			PlayMode_EVENT_TEST = 3,				
			PlayMode_FOOT_HOLD_TEST = 4,			
			PlayMode_BATTLE_TEST = 5,				
			PlayMode_FIELD_TEST = 6,				
			PlayMode_MENU_TEST = 7,
			PlayMode_SOCIAL_TEST = 8,
		}

		/// <summary>
		/// Current state; NONE until the first StateIdle call sends INIT_GAME_IN_REQ.
		/// </summary>
		private ZoneState zoneState = ZoneState.ZoneState_NONE;
		private StateInfo stateInfo = new StateInfo ();
		/// <summary>
		/// Set by SetupSuccession and read only when FIELD_IDLE is entered, where it is passed to
		/// StartFieldIdle.
		/// </summary>
		private bool fieldActive;
		private PlayMode playMode = PlayMode.PlayMode_NORMAL;
		/// <summary>
		/// Cleared through Api.SetReturnToTitle whenever UNINIT_ZONE_END is entered.
		/// </summary>
		private bool returnToTittle;	
		/// <summary>
		/// True until the first TITLE_END; while true, the TITLE_IDLE branch can skip the title
		/// screen depending on IsInitialSaveData.
		/// </summary>
		private bool firstTittle = true;
		/// <summary>
		/// When set, TITLE_IDLE takes the skip-title path, and ZoneStateIgnoreTitleIdle clears it
		/// again before leaving the title; it also selects the master exit cinema in
		/// UNINIT_ZONE_END.
		/// </summary>
		private bool throughTittle;		
		private bool goToWorldMap;
		/// <summary>
		/// Becomes true in INIT_SERVER_END, once the server phase has finished.
		/// </summary>
		private bool initGame;
		
		/// <summary>
		/// Character specs loaded by the last execLoadNextActionSpec; used to compute which specs
		/// to unload and which to load on the next call.
		/// </summary>
		private static string[] nextActionSpecList = null;
		/// <summary>
		/// Set when the opening scene has been loaded or its loading is skipped, which makes
		/// IsPrologeDownload return false from then on.
		/// </summary>
		private static bool	LOAD_OPENING_SCENE = false;

		/// <summary>
		/// Set once any file download starts; UPDATE then shows a loading message.
		/// </summary>
		private static bool DATA_DOWN_LOAD = false;
		/// <summary>
		/// Bytes completed since the file list was last queued for saving; reset to 0 whenever
		/// ThreadSaveFileList is queued.
		/// </summary>
		private static int DATA_DOWN_SIZE_POOL = 0;
		/// <summary>
		/// Time of the last download progress or retry; a failed download within 15 seconds of it
		/// is retried without showing the error dialog.
		/// </summary>
		private static DateTime DATA_DOWN_RETRY = new DateTime (0);

		/// <summary>
		/// Searched in insertion order by SendTrigger; each (trigger, from) pair appears once, so
		/// the order does not change which row matches.
		/// </summary>
		private List<StateLink> stateLink = new List<StateLink>();	
		/// <summary>
		/// File list state shared by connection, download and resident loading; Clear is called
		/// before each StartConnect so the new list starts empty.
		/// </summary>
		private FileListInfo fileListInfo = new FileListInfo ();
		private ResidentResource residentResource = new ResidentResource ();


		/// <summary>
		/// Builds the whole transition table; no rows are added anywhere else, so any transition
		/// not listed here makes SendTrigger return false.
		/// </summary>
		public ZoneStateMachine ()
		{
			// Boot chain: NONE to game init, then server init; StateIdle sends most of these
			// triggers itself as soon as each state is reached.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_GAME_IN_REQ, ZoneState.ZoneState_NONE, ZoneState.ZoneState_INIT_GAME_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_GAME_IN_DONE, ZoneState.ZoneState_INIT_GAME_INIT, ZoneState.ZoneState_INIT_GAME_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_GAME_OUT_REQ, ZoneState.ZoneState_INIT_GAME_IDLE, ZoneState.ZoneState_INIT_GAME_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_GAME_OUT_DONE, ZoneState.ZoneState_INIT_GAME_END, ZoneState.ZoneState_INIT_SERVER_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_SERVER_IN_DONE, ZoneState.ZoneState_INIT_SERVER_INIT, ZoneState.ZoneState_INIT_SERVER_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_REQ, ZoneState.ZoneState_INIT_SERVER_IDLE, ZoneState.ZoneState_INIT_SERVER_END));

			// Two ways out of the server phase: normal boot goes to INIT_BOOT_INIT, master boot
			// goes straight to the title; INIT_SERVER_END in StateIdle picks one through
			// IsMasterBoot.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_DONE, ZoneState.ZoneState_INIT_SERVER_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_DONE_MASTER, ZoneState.ZoneState_INIT_SERVER_END, ZoneState.ZoneState_TITLE_INIT));
						
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_IN_DONE, ZoneState.ZoneState_INIT_BOOT_INIT, ZoneState.ZoneState_INIT_BOOT_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_REQ, ZoneState.ZoneState_INIT_BOOT_IDLE, ZoneState.ZoneState_INIT_BOOT_END));

			// INIT_BOOT_END leads to the title, or to one of the test modes through the
			// TO_..._TEST triggers further down.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_TITLE_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_CHARA_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_CHARA_TEST_INIT));
			
			// Each test mode follows INIT, IDLE, END and then returns to INIT_BOOT_INIT; StateIdle
			// has no cases for test states, so all of these triggers arrive through SendTrigger.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_CHARA_TEST_DONE, ZoneState.ZoneState_CHARA_TEST_INIT, ZoneState.ZoneState_CHARA_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_CHARA_TEST_REQ, ZoneState.ZoneState_CHARA_TEST_IDLE, ZoneState.ZoneState_CHARA_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_CHARA_TEST_DONE, ZoneState.ZoneState_CHARA_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			// Title, then zone setup, then field: TITLE_OUT_DONE enters INIT_ZONE_INIT and
			// INIT_ZONE_OUT_DONE enters FIELD_INIT.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_DONE, ZoneState.ZoneState_TITLE_INIT, ZoneState.ZoneState_TITLE_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_REQ, ZoneState.ZoneState_TITLE_IDLE, ZoneState.ZoneState_TITLE_END));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_DONE, ZoneState.ZoneState_TITLE_END, ZoneState.ZoneState_INIT_ZONE_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_ZONE_IN_DONE, ZoneState.ZoneState_INIT_ZONE_INIT, ZoneState.ZoneState_INIT_ZONE_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_ZONE_OUT_REQ, ZoneState.ZoneState_INIT_ZONE_IDLE, ZoneState.ZoneState_INIT_ZONE_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_ZONE_OUT_DONE, ZoneState.ZoneState_INIT_ZONE_END, ZoneState.ZoneState_FIELD_INIT));
							
			// From the field test, FIELD_IN_REQ goes back to the title rather than into the field
			// states.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_REQ, ZoneState.ZoneState_FIELD_TEST_IDLE, ZoneState.ZoneState_TITLE_INIT));
			// FIELD_IN_DONE reaches FIELD_IDLE from field init and from two test idles; from a
			// menu it first enters READY_MOVIE_ON_MENU, and a second FIELD_IN_DONE moves on from
			// there to FIELD_IDLE.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, ZoneState.ZoneState_FIELD_INIT, ZoneState.ZoneState_FIELD_IDLE));					
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, ZoneState.ZoneState_EVENT_TEST_IDLE, ZoneState.ZoneState_FIELD_IDLE));				
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, ZoneState.ZoneState_FOOT_HOLD_TEST_IDLE, ZoneState.ZoneState_FIELD_IDLE));				
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, ZoneState.ZoneState_MENU_ON_FIELD_IDLE, ZoneState.ZoneState_READY_MOVIE_ON_MENU));					
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, ZoneState.ZoneState_READY_MOVIE_ON_MENU, ZoneState.ZoneState_FIELD_IDLE));					
			
			// Leaving the field: FIELD_OUT_REQ starts the fade-out in FIELD_END, while
			// FIELD_OUT_TO_MENU_REQ goes to MENU_ON_FIELD_IDLE directly, so neither
			// ZoneStateMenuInit nor the MENU_ON_FIELD_INIT exit hook runs.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_OUT_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_FIELD_END));	
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_OUT_TO_MENU_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_MENU_ON_FIELD_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_FIELD_OUT_DONE_TEST, ZoneState.ZoneState_FIELD_END, ZoneState.ZoneState_FIELD_TEST_IDLE));
			
			// FIELD_END continues into zone teardown, which ends at INIT_BOOT_INIT or, for master
			// boot, at the title.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_IN_REQ, ZoneState.ZoneState_FIELD_END, ZoneState.ZoneState_UNINIT_ZONE_INIT));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_IN_DONE, ZoneState.ZoneState_UNINIT_ZONE_INIT, ZoneState.ZoneState_UNINIT_ZONE_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_REQ, ZoneState.ZoneState_UNINIT_ZONE_IDLE, ZoneState.ZoneState_UNINIT_ZONE_END));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_DONE, ZoneState.ZoneState_UNINIT_ZONE_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_DONE_MASTER, ZoneState.ZoneState_UNINIT_ZONE_END, ZoneState.ZoneState_TITLE_INIT));

			// An event on the field returns through FIELD_INIT, so the field entry work runs again
			// afterwards.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_IN_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_EVENT_ON_FIELD_INIT));			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_IN_DONE, ZoneState.ZoneState_EVENT_ON_FIELD_INIT, ZoneState.ZoneState_EVENT_ON_FIELD_IDLE));			
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_OUT_REQ, ZoneState.ZoneState_EVENT_ON_FIELD_IDLE, ZoneState.ZoneState_EVENT_ON_FIELD_END));			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_OUT_DONE, ZoneState.ZoneState_EVENT_ON_FIELD_END, ZoneState.ZoneState_FIELD_INIT));					
			
			// Battles start from the field or from the battle test idle; BATTLE_OUT_DONE returns
			// to FIELD_INIT, and the TEST variant returns to BATTLE_TEST_IDLE.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_IN_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_BATTLE_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_IN_REQ, ZoneState.ZoneState_BATTLE_TEST_IDLE, ZoneState.ZoneState_BATTLE_INIT));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_IN_DONE, ZoneState.ZoneState_BATTLE_INIT, ZoneState.ZoneState_BATTLE_IDLE));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_OUT_REQ, ZoneState.ZoneState_BATTLE_IDLE, ZoneState.ZoneState_BATTLE_END));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_OUT_DONE, ZoneState.ZoneState_BATTLE_END, ZoneState.ZoneState_FIELD_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_BATTLE_OUT_DONE_TEST, ZoneState.ZoneState_BATTLE_END, ZoneState.ZoneState_BATTLE_TEST_IDLE));
			
			// Menu flow: open through MENU_ON_FIELD_INIT; MENU_ON_FIELD_OUT_REQ from the field or
			// from a menu enters MENU_ON_FIELD_END, which ZoneStateMenuEnd leaves towards the
			// field or another menu.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_IN_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_MENU_ON_FIELD_INIT));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_IN_DONE, ZoneState.ZoneState_MENU_ON_FIELD_INIT, ZoneState.ZoneState_MENU_ON_FIELD_IDLE));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_OUT_REQ, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_MENU_ON_FIELD_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_OUT_REQ, ZoneState.ZoneState_MENU_ON_FIELD_IDLE, ZoneState.ZoneState_MENU_ON_FIELD_END));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_OUT_DONE, ZoneState.ZoneState_MENU_ON_FIELD_END, ZoneState.ZoneState_FIELD_INIT));
			// From MENU_ON_FIELD_END, MENU_ON_FIELD_IN_REQ opens the next menu, while
			// MENU_ON_MENU_IN_REQ returns to MENU_ON_FIELD_IDLE after a failed menu change.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_IN_REQ,   ZoneState.ZoneState_MENU_ON_FIELD_END, ZoneState.ZoneState_MENU_ON_FIELD_INIT));			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_MENU_ON_MENU_IN_REQ,    ZoneState.ZoneState_MENU_ON_FIELD_END, ZoneState.ZoneState_MENU_ON_FIELD_IDLE));
		
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_EVENT_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_EVENT_TEST_INIT));
			// This trigger also switches a running field into event test idle, without passing
			// through EVENT_TEST_INIT.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_EVENT_TEST, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_EVENT_TEST_IDLE));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_EVENT_TEST_DONE, ZoneState.ZoneState_EVENT_TEST_INIT, ZoneState.ZoneState_EVENT_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_EVENT_TEST_REQ, ZoneState.ZoneState_EVENT_TEST_IDLE, ZoneState.ZoneState_EVENT_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_EVENT_TEST_DONE, ZoneState.ZoneState_EVENT_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_BATTLE_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_BATTLE_TEST_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_BATTLE_TEST_DONE, ZoneState.ZoneState_BATTLE_TEST_INIT, ZoneState.ZoneState_BATTLE_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_BATTLE_TEST_REQ, ZoneState.ZoneState_BATTLE_TEST_IDLE, ZoneState.ZoneState_BATTLE_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_BATTLE_TEST_DONE, ZoneState.ZoneState_BATTLE_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_FIELD_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_FIELD_TEST_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_FIELD_TEST_DONE, ZoneState.ZoneState_FIELD_TEST_INIT, ZoneState.ZoneState_FIELD_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_FIELD_TEST_REQ, ZoneState.ZoneState_FIELD_TEST_IDLE, ZoneState.ZoneState_FIELD_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_FIELD_TEST_DONE, ZoneState.ZoneState_FIELD_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_MENU_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_MENU_TEST_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_MENU_TEST_DONE, ZoneState.ZoneState_MENU_TEST_INIT, ZoneState.ZoneState_MENU_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_MENU_TEST_REQ, ZoneState.ZoneState_MENU_TEST_IDLE, ZoneState.ZoneState_MENU_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_MENU_TEST_DONE, ZoneState.ZoneState_MENU_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_FOOT_HOLD_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_FOOT_HOLD_TEST_INIT));
			// As with the event test, the foot hold test can be entered from FIELD_IDLE straight
			// into its idle state.
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_FOOT_HOLD_TEST, ZoneState.ZoneState_FIELD_IDLE, ZoneState.ZoneState_FOOT_HOLD_TEST_IDLE));

			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_FOOT_HOLD_TEST_DONE, ZoneState.ZoneState_FOOT_HOLD_TEST_INIT, ZoneState.ZoneState_FOOT_HOLD_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_FOOT_HOLD_TEST_REQ, ZoneState.ZoneState_FOOT_HOLD_TEST_IDLE, ZoneState.ZoneState_FOOT_HOLD_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_FOOT_HOLD_TEST_DONE, ZoneState.ZoneState_FOOT_HOLD_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_INIT_BOOT_OUT_DONE_TO_SOCIAL_TEST, ZoneState.ZoneState_INIT_BOOT_END, ZoneState.ZoneState_SOCIAL_TEST_INIT));
			
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_IN_SOCIAL_TEST_DONE, ZoneState.ZoneState_SOCIAL_TEST_INIT, ZoneState.ZoneState_SOCIAL_TEST_IDLE));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_SOCIAL_TEST_REQ, ZoneState.ZoneState_SOCIAL_TEST_IDLE, ZoneState.ZoneState_SOCIAL_TEST_END));
			stateLink.Add (new StateLink (ZoneTrigger.ZoneTrigger_TITLE_OUT_SOCIAL_TEST_DONE, ZoneState.ZoneState_SOCIAL_TEST_END, ZoneState.ZoneState_INIT_BOOT_INIT));
		}		

		public StateInfo GetStateInfo ()
		{
			return this.stateInfo;
		}

		/// <summary>
		/// Moves the current state's handler on by one; the change lasts only until the next
		/// transition, which clears stateInfo.
		/// </summary>
		public void StateInfoStepNext ()
		{
			this.stateInfo.step++;
		}

		/// <summary>
		/// Overwrites the current state's step; values are read by the handler as that state's own
		/// step enum or number.
		/// </summary>
		public void SetStateInfoStep (int step)
		{
			this.stateInfo.step = step;
		}

		public ZoneState GetZoneState ()
		{
			return this.zoneState;
		}

		public string GetZoneStateString ()
		{
			return this.zoneState.ToString ();
		}

		public int GetZoneStateStep ()
		{
			return this.stateInfo.step;
		}

		public PlayMode GetPlayMode ()
		{
			return this.playMode;
		}

		public void SetPlayMode (PlayMode mode)
		{
			this.playMode = mode;
		}

		public void SetReturnToTitle (bool value)
		{
			this.returnToTittle = value;
		}

		public bool IsReturnToTitle ()
		{
			return this.returnToTittle;
		}

		public void SetThroughTittle (bool value)
		{
			this.throughTittle = value;
		}

		public bool IsThroughTittle ()
		{
			return this.throughTittle;
		}

		public void SetGoToWorldMap (bool value)
		{
			this.goToWorldMap = value;
		}

		public bool IsGoToWorldMap ()
		{
			return this.goToWorldMap;
		}

		public bool IsInitGame ()
		{
			return this.initGame;
		}

		/// <summary>
		/// Sets fieldActive from the record IntRecordSheet.Find returns for the succession key: a
		/// nonzero GetValue5 gives true, zero gives false. With a null key, or when no resident
		/// datasheet exists, the flag keeps its previous value.
		/// </summary>
		public void SetupSuccession (string succession)
		{
			if( succession == null ) {
				return;
			}
			
			if( !Ixrelin.DataSheet.Api.IsExistResidentDatasheet() ) {
				return;
			}
			
			Ixrelin.DataSheet.IntRecordSheet.IntRecord line = Ixrelin.DataSheet.IntRecordSheet.Find(succession);
			if( line.GetValue5() != 0 ) {
				this.fieldActive = true;
			}
			else {
				this.fieldActive = false;				
			}		
		}

		/// <summary>
		/// Sends a trigger without a succession key, so fieldActive stays as it is.
		/// </summary>
		public bool SendTrigger (ZoneTrigger trigger)
		{
			return SendTrigger ( trigger, null );
		}
		
		/// <summary>
		/// Returns true if a transition happened; a trigger that has no row for the current state
		/// changes nothing, not even fieldActive, and returns false.
		/// </summary>
		public bool SendTrigger (ZoneTrigger trigger, string succession)
		{
			// Linear scan; the first row whose trigger and from both match decides the new state.
			for( int i=0; i<this.stateLink.Count; i++ )
			{
				StateLink state = this.stateLink[i];
				if( state.trigger == trigger && state.from == this.zoneState )
				{	
					
					// Applied before the transition so that the entry hook of the new state, for
					// example FIELD_IDLE passing fieldActive to StartFieldIdle, already sees the
					// new value.
					SetupSuccession (succession);		
					
					// The exit hook runs while the old state is still current; the entry hook runs
					// after the assignment and clears stateInfo, so handler code that runs after a
					// successful SendTrigger sees step 0.
					this.ChangeStateEnd( this.zoneState );	
					this.zoneState = state.to;				
					this.ChangeStateStart( this.zoneState );

					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Entry hook, called by SendTrigger after zoneState has been set; it runs once per
		/// transition, while StateIdle runs the state's polling work.
		/// </summary>
		public void ChangeStateStart (ZoneState state)
		{
			// Resets step, task, timer and tag for the state being entered.
			this.stateInfo.Clear ();
			switch (state) {
			case ZoneState.ZoneState_NONE:
				break;
			case ZoneState.ZoneState_INIT_GAME_INIT:
				break;
			case ZoneState.ZoneState_INIT_GAME_IDLE:
				break;
			case ZoneState.ZoneState_INIT_GAME_END:
				break;
			case ZoneState.ZoneState_INIT_SERVER_INIT:
				break;
			case ZoneState.ZoneState_INIT_SERVER_IDLE:
				break;
			case ZoneState.ZoneState_INIT_SERVER_END:
				break;
			case ZoneState.ZoneState_INIT_BOOT_INIT:
				break;
			case ZoneState.ZoneState_INIT_BOOT_IDLE:
				break;
			case ZoneState.ZoneState_INIT_BOOT_END:
				break;
			// The title music name comes from the resident string TitleBgm, with a built-in
			// default; an empty name plays no music.
			case ZoneState.ZoneState_TITLE_INIT:
				string bgmName = Ixrelin.Field.Api.GetResidentString ("TitleBgm", "music_prepro_prelude_01");
				if (bgmName.Length > 0) {
					Ixrelin.Sound.Api.PlayBgm (Ixrelin.Sound.BgmManager.BgmLayer.Bgm_FieldGadgetBottom, bgmName, 0, 1.0f);
				}
				break;
			case ZoneState.ZoneState_TITLE_IDLE:
				break;
			case ZoneState.ZoneState_TITLE_END:
				break;
			// Adds the top-level loading icon only if it is not already there, so re-entering the
			// zone does not stack icons, then fades to black and starts the ZoneInitEnter cinema
			// from the Resident class.
			case ZoneState.ZoneState_INIT_ZONE_INIT:
				if (Ixrelin.Gui.Api.IsExistLoadingIconInstance (Ixrelin.Gui.NowLoadingManager.Layer.TopLevel, "TopLevel") == false) {
					Ixrelin.Gui.Api.AddLoadingIcon (Ixrelin.Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
				}
				Ixrelin.Gui.Api.SetReserveDelayRemove (Ixrelin.Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
				Ixrelin.Gui.Api.ChangeFadeColorAlpha (null, Color.black, 0.0f, 1.0f, true);
				Ixrelin.Cinema.ScriptInfo ZoneCinemaInfo = new Ixrelin.Cinema.ScriptInfo ();
				ZoneCinemaInfo.className = "Resident";
				ZoneCinemaInfo.methodName = "ZoneInitEnter";
				Ixrelin.Cinema.Api.CreateCienma ("ZoneInitEnter", null, ZoneCinemaInfo, null, "suc_ZoneInitEnter", null, null);
				break;
			case ZoneState.ZoneState_INIT_ZONE_IDLE:
				break;
			case ZoneState.ZoneState_INIT_ZONE_END:
				// Starts the ZoneInitExit cinema with the Resident methods ZoneInitExit and
				// ZoneInitExit_End.
				Ixrelin.Cinema.ScriptInfo InitZoneCinemaInfo = new Ixrelin.Cinema.ScriptInfo ();
				InitZoneCinemaInfo.className = "Resident";
				InitZoneCinemaInfo.methodName = "ZoneInitExit";		
				
				Ixrelin.Cinema.ScriptInfo InitZoneCinemaInfo_ = new Ixrelin.Cinema.ScriptInfo ();
				InitZoneCinemaInfo_.className = "Resident";
				InitZoneCinemaInfo_.methodName = "ZoneInitExit_End";		
				
				Ixrelin.Cinema.Api.CreateCienma ("ZoneInitExit", null, InitZoneCinemaInfo, InitZoneCinemaInfo_, "suc_ZoneInitExit", null, null);
				break;
			case ZoneState.ZoneState_FIELD_INIT:
				Ixrelin.Gui.GuiManager.Instance._OnZoneStateFieldInit ();
				break;
			// fieldActive was set by SetupSuccession during the same SendTrigger call, before this
			// hook ran.
			case ZoneState.ZoneState_FIELD_IDLE:
				Ixrelin.Field.FieldManager.Instance.StartFieldIdle (fieldActive);
				break;
			case ZoneState.ZoneState_FIELD_END:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_INIT:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_IDLE:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_END:
				break;
			case ZoneState.ZoneState_BATTLE_INIT:
				break;
			case ZoneState.ZoneState_BATTLE_IDLE:
				break;
			case ZoneState.ZoneState_BATTLE_END:
				// Battle test mode tears down its battle camera manager and status display here;
				// in every mode the field effect layer is switched back on.
				if (Api.GetPlayMode () == ZoneStateMachine.PlayMode.PlayMode_BATTLE_TEST) {
					Ixrelin.Battle.BattleManager.Instance.RemoveCameraManager ();
					Ixrelin.Gui.Api.DestroyBattleStatus();
				}
				Ixrelin.Effect.Api.SetEffectActive (Ixrelin.Effect.Constants.EffectLayer.Field, true);
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_INIT:
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_IDLE:
				break;
			// Starts the InitFadeIn fade; StateIdle waits for it to finish before starting the
			// event cinema for the menu.
			case ZoneState.ZoneState_READY_MOVIE_ON_MENU:
				
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 0, 1, 1, false);
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_END:
				break;
			// Starts the ZoneUnInitEnter cinema; StateIdle does nothing in UNINIT_ZONE_INIT, so
			// the state holds until UNINIT_ZONE_IN_DONE is sent.
			case ZoneState.ZoneState_UNINIT_ZONE_INIT:
				Ixrelin.Cinema.ScriptInfo UnInitZoneCinemaInfo = new Ixrelin.Cinema.ScriptInfo ();
				UnInitZoneCinemaInfo.className = "Resident";
				UnInitZoneCinemaInfo.methodName = "ZoneUnInitEnter";		
				Ixrelin.Cinema.Api.CreateCienma ("ZoneUnInitEnter", null, UnInitZoneCinemaInfo, null, "suc_ZoneUnInitEnter", null, null);
				break;
			case ZoneState.ZoneState_UNINIT_ZONE_IDLE:
				break;
			// Clears the return-to-title flag, then starts the ZoneUnInitExit cinema.
			case ZoneState.ZoneState_UNINIT_ZONE_END:
				Api.SetReturnToTitle (false);				
				
				Ixrelin.Cinema.ScriptInfo UnInitZoneCinemaInfo_ = new Ixrelin.Cinema.ScriptInfo ();
				UnInitZoneCinemaInfo_.className = "Resident";
				UnInitZoneCinemaInfo_.methodName = "ZoneUnInitExit";		
				
				Ixrelin.Cinema.ScriptInfo UnInitZoneCinemaInfo_End = new Ixrelin.Cinema.ScriptInfo ();
				UnInitZoneCinemaInfo_End.className = "Resident";
				UnInitZoneCinemaInfo_End.methodName = "ZoneUnInitExit_End";		
				
				// Normal boot without the through-title flag uses the suc_ZoneUnInitExit label;
				// master boot, or the through-title flag, uses suc_ZoneUnInitExitMaster.
				if ((Ixrelin.App.Api.IsMasterBoot () == false) && (IsThroughTittle () == false)) {
					Ixrelin.Cinema.Api.CreateCienma ("ZoneUnInitExit", null, UnInitZoneCinemaInfo_, UnInitZoneCinemaInfo_End, "suc_ZoneUnInitExit", null, null);
				} else {
					Ixrelin.Cinema.Api.CreateCienma ("ZoneUnInitExit", null, UnInitZoneCinemaInfo_, UnInitZoneCinemaInfo_End, "suc_ZoneUnInitExitMaster", null, null);
				}
				break;
			default:
				break;
			}		
		}
		
		/// <summary>
		/// Exit hook, called by SendTrigger while zoneState still holds the state being left; only
		/// menu states and UNINIT_ZONE_END do any work here.
		/// </summary>
		public void ChangeStateEnd (ZoneState state)
		{
			switch (state) {
			case ZoneState.ZoneState_NONE:
				break;
			case ZoneState.ZoneState_INIT_GAME_INIT:
				break;
			case ZoneState.ZoneState_INIT_GAME_IDLE:
				break;
			case ZoneState.ZoneState_INIT_GAME_END:
				break;
			case ZoneState.ZoneState_INIT_SERVER_INIT:
				break;
			case ZoneState.ZoneState_INIT_SERVER_IDLE:
				break;
			case ZoneState.ZoneState_INIT_SERVER_END:
				break;
			case ZoneState.ZoneState_INIT_BOOT_INIT:
				break;
			case ZoneState.ZoneState_INIT_BOOT_IDLE:
				break;
			case ZoneState.ZoneState_INIT_BOOT_END:
				break;
			case ZoneState.ZoneState_CHARA_TEST_INIT:
				break;
			case ZoneState.ZoneState_CHARA_TEST_IDLE:
				break;
			case ZoneState.ZoneState_CHARA_TEST_END:
				break;
			case ZoneState.ZoneState_TITLE_INIT:
				break;
			case ZoneState.ZoneState_TITLE_IDLE:
				break;
			case ZoneState.ZoneState_TITLE_END:
				break;
			case ZoneState.ZoneState_INIT_ZONE_INIT:
				break;
			case ZoneState.ZoneState_INIT_ZONE_IDLE:
				break;
			case ZoneState.ZoneState_INIT_ZONE_END:
				break;
			case ZoneState.ZoneState_FIELD_INIT:
				break;
			case ZoneState.ZoneState_FIELD_IDLE:
				break;
			case ZoneState.ZoneState_FIELD_END:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_INIT:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_IDLE:
				break;
			case ZoneState.ZoneState_EVENT_ON_FIELD_END:
				break;
			case ZoneState.ZoneState_BATTLE_INIT:
				break;
			case ZoneState.ZoneState_BATTLE_IDLE:
				break;
			case ZoneState.ZoneState_BATTLE_END:
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_INIT:
				// When the previous menu change failed, the field is left as it is; otherwise
				// field actors, field effects and background objects are hidden and the field menu
				// switches to full view.
				if( Gui.GuiManager.Instance.IsPrevMenuFail == true ) {
					break;
				}
				Ixrelin.App.Api.SetActiveFieldActors (Ixrelin.App.Api.ActiveFieldActorsLayer.Application, false);
				
				Ixrelin.Effect.Api.SetEffectActive (Ixrelin.Effect.Constants.EffectLayer.Field, false);	
						
				Ixrelin.App.Api.SetActiveBgObjects (false);
				Ixrelin.Gui.Api.SetFieldMenuMode (GuiFieldMenu.Mode.ViewFull, false);
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_IDLE:
				break;
			case ZoneState.ZoneState_READY_MOVIE_ON_MENU:
				break;
			case ZoneState.ZoneState_MENU_ON_FIELD_END:
				// Same failure check as above; on success the field actors, camera rendering,
				// effects and background objects come back and the menu dynamic shadow is turned
				// off, reversing MENU_ON_FIELD_INIT and ZoneStateMenuInit.
				if( Gui.GuiManager.Instance.IsPrevMenuFail == true ) {
					break;
				}
				
				Ixrelin.App.Api.SetActiveFieldActors (Ixrelin.App.Api.ActiveFieldActorsLayer.Application, true);
					
				Ixrelin.Renderer.CameraManager.GetInstance ().SetViewRenderEnabled (true);
				
				Ixrelin.Effect.Api.SetEffectActive (Ixrelin.Effect.Constants.EffectLayer.Field, true);
				
				Ixrelin.App.Api.SetActiveBgObjects (true);
				Ixrelin.Gui.Api.SetFieldMenuMode (GuiFieldMenu.Mode.MapAdvantage, false);
				Ixrelin.Field.Api.SetupDynamicShadow (Ixrelin.Field.Api.FieldDynamicShadowLayer.Menu, false, 0);
				break;
			case ZoneState.ZoneState_UNINIT_ZONE_INIT:
				break;
			case ZoneState.ZoneState_UNINIT_ZONE_IDLE:
				break;
			case ZoneState.ZoneState_UNINIT_ZONE_END:
				// Removes the InitFadeOut fade that ZoneStateFieldEnd added before zone teardown.
				Ixrelin.Gui.Api.RemoveFadeInstance ("InitFadeOut");
				break;
			default:
				break;
			}		
		}

		/// <summary>
		/// Static wrappers so callers need not reach into Instance.fileListInfo.
		/// </summary>
		public static bool isDownloadData (string name)
		{
			return FileListInfo.isDownloadData (Instance.fileListInfo, name);
		}

		public static bool IsDownloading ()
		{
			return FileListInfo.IsDownloading (Instance.fileListInfo);
		}
		
		/// <summary>
		/// Runs the file-list enumerator to the end, yielding once per step so the work spreads
		/// over frames.
		/// </summary>
		public static IEnumerator execDownloadManagementList (object tag)
		{
			IEnumerator enumerator = FileListInfo.execDownloadManagementList (Instance.fileListInfo);
			while (enumerator.MoveNext ()) {
				yield return null;
			}
		}
		
		/// <summary>
		/// Coroutine that swaps loaded character specs from the previous action to the next one.
		/// Specs in both lists stay loaded. Example: previous {A, B}, next {B, C} unloads A and
		/// loads C and leaves B untouched.
		/// </summary>
		public static IEnumerator execLoadNextActionSpec (object tag)
		{
			// On a session error it calls SetSessionError and stops before touching any spec.
			if (Ixrelin.Network.Api.IsSessionError ()) {
				Ixrelin.Network.Api.SetSessionError ();
				yield break;
			}
			if (Api.IsLastActionSequence ()) {
				yield break;
			}
			// Neither list may hold a name twice, because Dictionary.Add throws ArgumentException
			// on a repeated key.
			Dictionary<string, string> dcSpecList = new Dictionary<string, string> ();
			if (nextActionSpecList != null && nextActionSpecList.Length > 0) {
				int loop = 0;
				while (loop < nextActionSpecList.Length) {
					dcSpecList.Add (nextActionSpecList [loop], nextActionSpecList [loop]);
					loop++;
				}
			}
			Dictionary<string, string> dcSpecList_ = new Dictionary<string, string> ();
			// The next action's specs come from the field's first action resource list.
			string[] nextActionSpecList_ = Ixrelin.Field.Api.GetFirstActionResourceList ();
			if (nextActionSpecList_ != null && nextActionSpecList_.Length > 0) {
				int loop = 0;
				while (loop < nextActionSpecList_.Length) {
					dcSpecList_.Add (nextActionSpecList_ [loop], nextActionSpecList_ [loop]);
					loop++;
				}
			}
			// Keeps only the id of the last load or unload issued; the wait below polls that one
			// id.
			uint task = 0;
			if (nextActionSpecList != null && nextActionSpecList.Length > 0) {
				int loop = 0;
				while (loop < nextActionSpecList.Length) {
					if ((dcSpecList_.ContainsKey (nextActionSpecList [loop])) == false) {
						string spec = nextActionSpecList [loop];
						task = Ixrelin.Loader.Api.UnLoadCharaSpec (spec);
					}
					loop++;
				}
			}
			if (nextActionSpecList_ != null && nextActionSpecList_.Length > 0) {
				int loop = 0;
				while (loop < nextActionSpecList_.Length) {
					if ((dcSpecList.ContainsKey (nextActionSpecList_ [loop])) == false) {
						string spec = nextActionSpecList_ [loop];
						task = Ixrelin.Loader.Api.LoadCharaSpec (spec);
					}
					loop++;
				}
			}
			// Waits for the last issued loader task before recording the new list and refreshing
			// abilities.
			while (Ixrelin.App.Api.IsExistTaskId(task)) {
				yield return null;
			}
			// From here the new list counts as loaded, so the next call diffs against it.
			nextActionSpecList = nextActionSpecList_;
			Ixrelin.Db.Api.RefreshAbilityResource ();
			// Each refresh or reload step is followed by a wait until the party or sub-party
			// status reports none, so the next step starts only after the previous one has
			// settled.
			while (Ixrelin.Db.Api.IsPartyStatusNone () == false) {
				yield return null;
			}
			while (Ixrelin.Db.Api.IsSubPartyStatusNone () == false) {
				yield return null;
			}
			if (Ixrelin.Db.Api.IsRefreshSubResource ()) {
				Ixrelin.Db.Api.ReloadSubPartyResource ();
			}
			while (Ixrelin.Db.Api.IsSubPartyStatusNone () == false) {
				yield return null;
			}
			Ixrelin.Db.Api.RefreshSubAbilityResource ();
			while (Ixrelin.Db.Api.IsSubPartyStatusNone () == false) {
				yield return null;
			}
		}
		
		/// <summary>
		/// Unloads every spec from the last execLoadNextActionSpec and forgets the list, so the
		/// next load treats all specs as new.
		/// </summary>
		public static void execUnLoadNextActionSpec ()
		{
			if (nextActionSpecList == null) {
				return;
			}
			for (int loop=0; loop<nextActionSpecList.Length; loop++) {
				string spec = nextActionSpecList [loop];
				Ixrelin.Loader.Api.UnLoadCharaSpec (spec);
			}
			nextActionSpecList = null;
		}
		
		/// <summary>
		/// Polling driver: runs the current state's work and loops while that work changed the
		/// state. Example at start-up: NONE creates InitCamera and sends INIT_GAME_IN_REQ;
		/// INIT_GAME_INIT sends INIT_GAME_IN_DONE; INIT_GAME_IDLE runs step INIT of
		/// ZoneStateInitGameInitIdle; the state is unchanged, so the call returns. A step change
		/// alone does not repeat the loop.
		/// </summary>
		public void StateIdle ()
		{
			ZoneState last = ZoneState.ZoneState_NONE;
			do {
				last = this.zoneState;
				switch (this.zoneState) {
				case ZoneState.ZoneState_NONE:
					//	This is camera that black being displayed
					GameObject goInitCamera = new GameObject ("InitCamera");
					goInitCamera.AddComponent<Camera> ();
					goInitCamera.GetComponent<Camera> ().backgroundColor = Color.black;
					goInitCamera.GetComponent<Camera> ().depth = 10;
					// The black InitCamera stays until ZoneStateInitGameInitIdle destroys it at
					// RESIDENT_INIT.
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_GAME_IN_REQ);
					break;
				case ZoneState.ZoneState_INIT_GAME_INIT:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_GAME_IN_DONE);
					break;
				case ZoneState.ZoneState_INIT_GAME_IDLE:
					// Game init advances one ZoneInitState step per call and leaves with
					// INIT_GAME_OUT_REQ.
					ZoneStateInitGameInitIdle (stateInfo);
					break;
				case ZoneState.ZoneState_INIT_GAME_END:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_GAME_OUT_DONE);
					break;
				case ZoneState.ZoneState_INIT_SERVER_INIT:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_IN_DONE);
					break;
				case ZoneState.ZoneState_INIT_SERVER_IDLE:
					this.ZoneStateInitServerIdle (this.stateInfo);
					break;
				// Runs once as the server phase ends: it sets up datasheets, clears the changed
				// date, marks the game initialised, starts the Lobi API with the main loop's
				// object name and queues a client save before choosing the next state.
				case ZoneState.ZoneState_INIT_SERVER_END:
					Ixrelin.Field.FieldManager.Instance.InitSetupDatasheet();	
					Ixrelin.Db.Api.ClearChangedDate ();
					this.initGame = true;
					Ixrelin.Lobi.Api.InitLobi( MainLoop.Instance.gameObject.name );
					Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Db.DbManager.execClientSaveData2, false );
					if( Ixrelin.App.Api.IsMasterBoot() == false ) {
						this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_DONE);
					}
					else {
						this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_DONE_MASTER);					
					}
					break;
				case ZoneState.ZoneState_TITLE_INIT:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_TITLE_IN_DONE);
					break;
				case ZoneState.ZoneState_TITLE_IDLE:
					// Skip-title path when titles are ignored or the through-title flag is set;
					// otherwise the full title appears when IsInitialSaveData is true or the title
					// has been shown before, and the first visit with IsInitialSaveData false
					// skips it.
					if( Ixrelin.App.Api.IsIgnoreTitle () || this.IsThroughTittle() ) {
						this.ZoneStateIgnoreTitleIdle (this.stateInfo);
					}
					else {
						if( Ixrelin.Db.Api.IsInitialSaveData () || this.firstTittle == false ) {
							this.ZoneStateTitleIdle (this.stateInfo);
						}
						else {
							this.ZoneStateIgnoreTitleIdle (this.stateInfo);
						}
					}
					break;
				case ZoneState.ZoneState_TITLE_END:
					// Cleared here so that later visits to the title take the full-title branch
					// unless a skip flag is set.
					this.firstTittle = false;					
					this.SendTrigger (ZoneTrigger.ZoneTrigger_TITLE_OUT_DONE);
					break;
				// INIT_ZONE_INIT and INIT_ZONE_END have no polling work; they wait for triggers
				// while the cinemas started by their entry hooks run.
				case ZoneState.ZoneState_INIT_ZONE_INIT:
					break;
				case ZoneState.ZoneState_INIT_ZONE_IDLE:
					// INIT_ZONE_IDLE moves straight on, which starts the ZoneInitExit cinema in
					// the INIT_ZONE_END entry hook.
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_ZONE_OUT_REQ);
					break;
				case ZoneState.ZoneState_INIT_ZONE_END:
					break;
				case ZoneState.ZoneState_FIELD_INIT:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE);
					break;
				// FIELD_IDLE waits for a trigger; its outgoing rows in stateLink cover field exit,
				// menus, events, battles and two test modes.
				case ZoneState.ZoneState_FIELD_IDLE:
					break;
				case ZoneState.ZoneState_FIELD_END:
					// ZoneStateFieldEnd fades out and waits for field shutdown before starting
					// zone teardown.
					this.ZoneStateFieldEnd (this.stateInfo);
					break;
				case ZoneState.ZoneState_EVENT_ON_FIELD_INIT:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_IN_DONE);
					break;
				case ZoneState.ZoneState_EVENT_ON_FIELD_IDLE:
					break;
				case ZoneState.ZoneState_EVENT_ON_FIELD_END:
					this.SendTrigger (ZoneTrigger.ZoneTrigger_EVENT_ON_FIELD_OUT_DONE);
					break;
				case ZoneState.ZoneState_BATTLE_INIT:
					this.ZoneStateBattleInit (this.stateInfo);
					break;
				case ZoneState.ZoneState_BATTLE_IDLE:
					// Polls the battle module each call and starts leaving the battle as soon as
					// it reports an end.
					if( Ixrelin.Battle.Api.IsBattleEnd() ) {
						SendTrigger (ZoneTrigger.ZoneTrigger_BATTLE_OUT_REQ);
					}
					break;
				case ZoneState.ZoneState_BATTLE_END:
					this.ZoneStateBattleEnd (this.stateInfo);
					break;
				case ZoneState.ZoneState_MENU_ON_FIELD_INIT:
					this.ZoneStateMenuInit (this.stateInfo);
					break;
				case ZoneState.ZoneState_MENU_ON_FIELD_IDLE:
					break;
				case ZoneState.ZoneState_READY_MOVIE_ON_MENU:
					// Once InitFadeIn has finished, it shows the field behind the menu, flags the
					// event as running on the menu, sends FIELD_IN_DONE through
					// Api.SendZoneTrigger with a new task id, and starts the menu's event cutscene
					// as a SequenceCinema.
					if (Ixrelin.Gui.Api.IsFadeing ("InitFadeIn") == false) {
						Ixrelin.Gui.GuiManager.Instance.SetActiveMenuActive (false);
						Ixrelin.App.Api.SetActiveBgObjects (true);
						Ixrelin.Cinema.Api.SetEventOnMenu (true);
						Ixrelin.Renderer.CameraManager.GetInstance ().SetViewRenderEnabled (true);	
						uint taskId = Ixrelin.App.Api.CreateTaskId ();
						Api.SendZoneTrigger (ZoneTrigger.ZoneTrigger_FIELD_IN_DONE, "suc_Default_Fldd", taskId);
						Ixrelin.ScriptApi.CinemaInterface.CreateCinema ("SequenceCinema", "Resident.LoadCutScene", "CutScene." + Ixrelin.Cinema.Api.GetEventNameOnMenu(), "Resident.UnLoadCutScene", "suc_EventOnField_Fldd", Ixrelin.Cinema.Api.GetEventNameOnMenu());
					}
					break;
				// ZoneStateMenuEnd tears down the previous menu and then picks the field or the
				// next menu.
				case ZoneState.ZoneState_MENU_ON_FIELD_END:
					this.ZoneStateMenuEnd (this.stateInfo);
					break;
				case ZoneState.ZoneState_UNINIT_ZONE_INIT:
					break;
				case ZoneState.ZoneState_UNINIT_ZONE_IDLE:
					// UNINIT_ZONE_IDLE moves straight on, which starts the ZoneUnInitExit cinema
					// in the UNINIT_ZONE_END entry hook.
					this.SendTrigger (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_OUT_REQ);
					break;
				case ZoneState.ZoneState_UNINIT_ZONE_END:
					break;
				}
			} while (last != this.zoneState);
		}
		
		/// <summary>
		/// Queues the connection sequence as async commands in a fixed order: local save load,
		/// console info, prepare, file list update into fileListInfo, login, purchases, remote
		/// notification, save data, datasheet binary, and then the server commands. Returns the id
		/// of the last queued command, execPartyItem, and callers wait on that id alone.
		/// </summary>
		public static uint StartConnect (bool checkDevice, FileListInfo fileListInfo)
		{
			uint task = 0;
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Db.DbManager.execClientSaveData2, true);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execConsoleInfo, null);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execPrepare, null);
			Ixrelin.App.Api.AddAsyncCommand (FileListInfo.execUpdateFileList, fileListInfo);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execLogin, null);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execPurchases, null);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execInitRemoteNotification, null);
			Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Db.DbManager.execClientSaveData, true);
			Ixrelin.App.Api.AddAsyncCommand (FileListInfo.execLoadDataSheetBinary, null);
			// The device check command is queued only when checkDevice is true: the first connect
			// during game init passes true, and a reconnect passes false.
			if (checkDevice) {
				Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execCommand, "CheckAction");
			}
			// Each assignment overwrites task, so only the last command's id is returned.
			task = Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execCommand, "InitAction");
			task = Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execWareHouse, "check_flag");
			task = Ixrelin.App.Api.AddAsyncCommand (Ixrelin.Network.NetworkManager.execPartyItem, "check_flag");
			return task;
		}
		
		public void LoadResidentResource (FileListInfo fileListInfo_)
		{
			this.residentResource.LoadResidentResource (fileListInfo_, false);
		}
		
		/// <summary>
		/// Game-init handler for INIT_GAME_IDLE, one ZoneInitState step per call: it loads local
		/// settings and system resources, connects, loads resident resources, fades and ends with
		/// INIT_GAME_OUT_REQ. The timer counts time spent in this state, because stateInfo was
		/// cleared on entry.
		/// </summary>
		private void ZoneStateInitGameInitIdle (StateInfo stateInfo)
		{
			stateInfo.timer += App.Api.GetPreciseTime ();
			switch ((ZoneInitState)stateInfo.step) {
			// Clears Unity's asset bundle cache before the main loop is initialised.
			case ZoneInitState.ZoneInitState_INIT:
				UnityEngine.Caching.CleanCache ();
				MainLoop.Instance.Init ();
				stateInfo.step++;
				break;
			// Reads the client2 save synchronously through ThreadExecClientSaveData and applies it
			// only if data came back.
			case ZoneInitState.ZoneInitState_LOAD_GUI_RESOURCE:
				Ixrelin.Db.DbManager.ThreadExecClientSaveDataArg thcs = new Ixrelin.Db.DbManager.ThreadExecClientSaveDataArg ();
				thcs.data = null;
				thcs.load = true;
				thcs.name = "client2";
				Ixrelin.Db.DbManager.ThreadExecClientSaveData (thcs);
				if (thcs.data != null) {
					Ixrelin.Db.DbManager.Instance.LoadClientSaveData2 (thcs.data);
				}
				// Fills in language and voice defaults by area only where none was loaded: JP
				// gives jp/jp, NE us/us, KR kr/jp, TC tc/jp; any other area leaves both as loaded.
				if (Ixrelin.App.Api.GetArea () == "JP") {
					if (Ixrelin.Db.DbManager.Instance._lang_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._lang_select = "jp";
					}
					if (Ixrelin.Db.DbManager.Instance._voice_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._voice_select = "jp";
					}
				}
				else if (Ixrelin.App.Api.GetArea () == "NE") {
					if (Ixrelin.Db.DbManager.Instance._lang_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._lang_select = "us";
					}
					if (Ixrelin.Db.DbManager.Instance._voice_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._voice_select = "us";
					}
				}
				else if (Ixrelin.App.Api.GetArea () == "KR") {
					if (Ixrelin.Db.DbManager.Instance._lang_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._lang_select = "kr";
					}
					if (Ixrelin.Db.DbManager.Instance._voice_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._voice_select = "jp";
					}
				}
				else if (Ixrelin.App.Api.GetArea () == "TC") {
					if (Ixrelin.Db.DbManager.Instance._lang_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._lang_select = "tc";
					}
					if (Ixrelin.Db.DbManager.Instance._voice_select == string.Empty) {
						Ixrelin.Db.DbManager.Instance._voice_select = "jp";
					}
				}
				// Language is set up before the GUI, text and sound packs load, after the defaults
				// above are in place.
				MainLoop.Instance.setupLang ();
				Ixrelin.Gui.Api.LoadResourceResident (Ixrelin.Gui.GuiManager.ResourcePack.StaticResidentPack);
				Ixrelin.Gui.Api.LoadResource (Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack, false, true, true);
				Ixrelin.Loader.Api.LoadSystemTextResource (0, "StaticSystemTxtRes", "Resident/StaticSystem");
				Ixrelin.Loader.Api.LoadSystemResource (1, "GameObjectPack", "GameObject/GameObjectPack");
				Ixrelin.Sound.Api.LoadResourcePack (Ixrelin.Sound.Api.GetSoundResourceName ("StaticResident"), "Sound/StaticResident", false);
				stateInfo.step++;
				break;
			// Waits until the async command queue is empty before connecting; when
			// IsSelectDownLoad is true the connection is not started here and stateInfo.task stays
			// 0.
			case ZoneInitState.ZoneInitState_LOAD_GUI_RESOURCE_WAIT:
				if (Ixrelin.App.Api.GetAsyncCommandCount () == 0) {
					if (Ixrelin.App.Api.IsSelectDownLoad () == false) {
						Ixrelin.Network.Api.ResetSessionResult ();
						Ixrelin.Network.Api.ClearSessionError ();
						this.fileListInfo.Clear ();
						stateInfo.task = StartConnect (true, fileListInfo);
					}
					stateInfo.step++;
				}
				break;
			// Holds until both the static resident and corporate GUI packs are available.
			case ZoneInitState.ZoneInitState_LOAD_GUI_RESOURCE_END:
				if (Ixrelin.Gui.Api.GetResource (Ixrelin.Gui.GuiManager.ResourcePack.StaticResidentPack) != null && Ixrelin.Gui.Api.GetResource (Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack) != null) {
					// In safe mode, the font of Label1 under g_RefLabel in the corporate pack
					// becomes UILabel's fail-safe font.
					if (Ixrelin.App.Api.IsSafeMode () == true) {
						Ixrelin.Loader.AssetBundleManager.assetBundleInfo _info = Ixrelin.Loader.Api.GetGuiResource (Ixrelin.Gui.GuiManager.ResourcePackString [(int)Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack]);
						Ixrelin.Loader.PrefabResourceComponent component = (_info.mainAsset as GameObject).GetComponent<Ixrelin.Loader.PrefabResourceComponent> ();
						GameObject refLabel = component.GetResource ("g_RefLabel");
						GameObject label1 = refLabel.transform.FindChild ("Label1").gameObject;
						UILabel refLabel1 = label1.GetComponent<UILabel> ();
						UILabel.failSafeFont = refLabel1.trueTypeFont;
						UILabel.failSafeFontEnabled = true;
					}
					// The system menu pack is needed later by the server-phase dialogs and is
					// unloaded at ZoneInitServerState_END.
					Ixrelin.Gui.Api.LoadResource (Ixrelin.Gui.GuiManager.ResourcePack.SystemMenuPack, false, true, true);
					stateInfo.step++;
				}
				break;
			// Holds until GameObjectPack has loaded, then publishes it as
			// GameObjectPackManager.Instance.
			case ZoneInitState.ZoneInitState_RESOUCE_SELECT:
				Ixrelin.Loader.AssetBundleManager.assetBundleInfo objectInfo = Ixrelin.Loader.Api.GetSystemResource ("GameObjectPack");
				if (objectInfo != null) {
					GameObjectPackManager.Instance = objectInfo.mainAsset as GameObjectPackManager;
				} else {
					break;
				}
				// Two increments jump over RESOUCE_SELECT_WAIT to RESIDENT_INIT; while
				// IsSelectDownLoad is true the handler stays at this step.
				if (Ixrelin.App.Api.IsSelectDownLoad () == false) {
					stateInfo.step++;
					stateInfo.step++;
				} else {
					break;
				}
				break;
			// Starts the script VM and the resident GUI root and corporate panel, then replaces
			// the black InitCamera with a fade-in.
			case ZoneInitState.ZoneInitState_RESIDENT_INIT:
				Ixrelin.ScriptApi.CSharpVm.Instance.Initialize ();
				Ixrelin.Gui.Api.CreateInstance (Ixrelin.Gui.GuiManager.ResourcePack.StaticResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_GuiRoot2D.ToString ());	
				Ixrelin.Gui.Api.CreateInstance (Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack, Ixrelin.Gui.GuiManager.CorporateResource.g_CorporatePanel.ToString (), Ixrelin.Gui.GuiManager.CorporateResource.g_CorporatePanel.ToString (), new Ixrelin.Gui.Api.CreateInstanceArg (Ixrelin.Gui.Constants.SortId.BeginFade));	
				GameObject initCamera = GameObject.Find ("InitCamera");
				GameObject.Destroy (initCamera);
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
				// Two increments jump from RESIDENT_INIT over LONGIN_WAIT to
				// UPDATE_FILE_LIST_WAIT.
				stateInfo.step++;
				stateInfo.step++;
				break;
			// After a failed connection whose task has finished, the whole connect sequence
			// restarts while this state has run for less than six seconds. After that the failure
			// is no longer retried here, and the handler continues once the fade and the task have
			// both finished.
			case ZoneInitState.ZoneInitState_UPDATE_FILE_LIST_WAIT:
				if (Ixrelin.Network.Api.IsSessionError () && !App.Api.IsExistTaskId (stateInfo.task)) {
					// Six times PreciseTime's one-second unit, compared with the timer accumulated
					// since entering INIT_GAME_IDLE.
					if (stateInfo.timer.Get () < Common.PreciseTime.GetUnitSecond ().Get () * 6) {
						Ixrelin.Network.Api.ResetSessionResult ();
						Ixrelin.Network.Api.ClearSessionError ();
						this.fileListInfo.Clear ();
						stateInfo.task = StartConnect (true, fileListInfo);
						break;
					} 
				}
				// Resident resources load from the file list the connection produced.
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeIn") == false && App.Api.IsExistTaskId (stateInfo.task) == false) {
					this.residentResource.LoadResidentResource (fileListInfo, false);
					stateInfo.step++;
				}
				break;
			// Resident instances are created only after the loader queue is empty and the store
			// service is not starting, or was never initialised.
			case ZoneInitState.ZoneInitState_RESIDENT_INIT_WAIT:
				if (Ixrelin.Loader.Api.getCommandCount () == 0) {
					if ( (Ixrelin.Network.Api.IsInitStoreService () == false) || (Ixrelin.Network.StoreService.IsStarting () == false) ) {
						//CreateResidentInstance	 
						residentResource.CreateResidentInstance ();
						stateInfo.step++;
					}
				}
				break;
			case ZoneInitState.ZoneInitState_RESIDENT_INIT_INSTACE_WAIT:
				if (residentResource.IsReadyResidentInstance ()) {
					stateInfo.step++;
				}
				break;
			// Fades out, removes the corporate panel once the fade ends, and waits until its
			// object is gone before unloading the corporate pack and leaving the state.
			case ZoneInitState.ZoneInitState_INIT_FADE_OUT:
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 0, 1, 1, false);
				stateInfo.step++;
				break;
			case ZoneInitState.ZoneInitState_INIT_FADE_OUT_WAIT:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeOut") == false) {
					Ixrelin.Gui.Api.RemoveInstance (Ixrelin.Gui.GuiManager.CorporateResource.g_CorporatePanel.ToString ());
					stateInfo.step++;
				}
				break;
			case ZoneInitState.ZoneInitState_GAME_INIT_END:
				if (Ixrelin.Gui.Api.FindGameObject (Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack.ToString ()) == null) {
					Ixrelin.Gui.Api.RemoveFadeInstance ("InitFadeOut");
					Ixrelin.Gui.Api.UnLoadResource (Ixrelin.Gui.GuiManager.ResourcePack.CorporatePack);
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_GAME_OUT_REQ);
				}
				break;
			}
		}
		
		private void ZoneStateInitServerInit (StateInfo stateInfo)
		{
			switch ((ZoneInitServerState)stateInfo.step) {
			case ZoneInitServerState.ZoneInitServerState_CHECK_SYSTEM:
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_NEW_ACCOUNT;
				break;
			case ZoneInitServerState.ZoneInitServerState_NEW_ACCOUNT:
				this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_IN_DONE);
				break;
			case ZoneInitServerState.ZoneInitServerState_NEW_ACCOUNT_WAIT:
				if (Ixrelin.App.Api.IsExistTaskId (stateInfo.task) == false) {
					this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_IN_DONE);
				}
				break;
			}
		}
		
		/// <summary>
		/// Async command queued by the DOWNLOAD step: it loads resident resources with the flag
		/// true, waits for the loader, sets up datasheets, marks the opening scene as loaded and
		/// starts the ev_0000_010 cinema once its cutscene data has loaded.
		/// </summary>
		public static IEnumerator execLoadOpeningScene (object tag)
		{
			Instance.residentResource.LoadResidentResource (Instance.fileListInfo, true);
			while (Loader.Api.getCommandCount() != 0) {
				yield return null;
			}
			Ixrelin.Field.FieldManager.Instance.InitSetupDatasheet();
			// Set before the cutscene data loads, so IsPrologeDownload is already false when
			// DOWNLOAD runs again.
			LOAD_OPENING_SCENE = true;
			IEnumerator e = Ixrelin.ScriptApi.CinemaInterface.asyncLoadCutSceneData ("ev_0000_010");
			while (e.MoveNext ()) {
				yield return null;
			}
			Ixrelin.Gui.Api.EndLoadingMsg ();
			Ixrelin.ScriptApi.CinemaInterface.CreateCinema ("ev_0000_010", null, "CutScene.ev_0000_010", null, "suc_Default", "ev_0000_010");
			yield return null;
		}
		
		/// <summary>
		/// True only while files remain to download, IsInitialSaveData is true, and the opening
		/// scene has not been loaded or skipped.
		/// </summary>
		public bool IsPrologeDownload ()
		{
			if (this.fileListInfo.update.Count != 0 && Ixrelin.Db.Api.IsInitialSaveData () && !LOAD_OPENING_SCENE) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Server-phase handler for INIT_SERVER_IDLE, driven by ZoneInitServerState values in
		/// stateInfo.step. CHECK_SYSTEM decides what happens next; the other steps run dialogs,
		/// reconnects, file downloads and resident reloading, then return to CHECK_SYSTEM or finish
		/// at END with INIT_SERVER_OUT_REQ.
		/// </summary>
		private void ZoneStateInitServerIdle (StateInfo stateInfo)
		{
			// CHECK_SYSTEM tests conditions in a fixed priority: unsupported device, older app,
			// maintenance, failed file list or session error, account setup, pending downloads,
			// and otherwise done. Each dialog branch adds the InitFadeIn fade only when no system
			// menu exists yet, so passing through again does not add a second one.
			switch ((ZoneInitServerState)stateInfo.step) {
			case ZoneInitServerState.ZoneInitServerState_CHECK_SYSTEM:
				if (Ixrelin.Network.Api.IsUnSpportDevice ()) {
					if (Ixrelin.Gui.Api.IsExistSystemMenu () == false) {
						Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					}
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_NONE_SUPPORT_DEVICE;
					Ixrelin.Gui.Api.CreateSystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.Unsupport_Begin);
				} else if (Ixrelin.App.Api.IsCheckApp () && Ixrelin.App.Api.GetVersionValue (Ixrelin.App.Api.GetVersion ()) < Ixrelin.App.Api.GetVersionValue (Ixrelin.Network.Api.GetAppVersion ())) {
					if (Ixrelin.Gui.Api.IsExistSystemMenu () == false) {
						Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					}
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_NEW_APP;
					Ixrelin.Gui.Api.CreateSystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.NewVersionFound_Begin);
				} else if (Ixrelin.Network.Api.IsMaintenance ()) {
					if (Ixrelin.Gui.Api.IsExistSystemMenu () == false) {
						Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					}
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_MAINTENANCE;
					Ixrelin.Gui.Api.CreateSystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.Maintenance_Begin);
				} else if (!this.fileListInfo.success || Ixrelin.Network.Api.IsSessionError ()) { //SetupReconnect
					this.fileListInfo.Clear ();
					if (Ixrelin.Gui.Api.IsExistSystemMenu () == false) {
						Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					}
					Ixrelin.Gui.Api.SetSystemMenuUpdateFileList (this.fileListInfo);
					Ixrelin.Gui.Api.CreateSystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuStatus ((Ixrelin.Db.Api.HasTemporaryOtherDevice() ? GuiSystemMenu.SystemStatus.DataTransFer_Begin : Ixrelin.Db.Api.HasTemporarySingle() ? GuiSystemMenu.SystemStatus.DataRestore_Error : GuiSystemMenu.SystemStatus.ReconnectInput_Begin));
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_RECONNECT;
				} else if (Ixrelin.Network.Api.IsSessionNoneAccount () || Ixrelin.Db.Api.IsInitialUserName () == false) {
					if (Ixrelin.Gui.Api.IsExistSystemMenu () == false) {
						Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					}
					if (Ixrelin.App.Api.IsIgnoreSetup ()) {
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_SETUP_AUTO;
						stateInfo.timer = new PreciseTime (0);
					} else {
						Ixrelin.Gui.Api.SetSystemMenuUpdateFileList (this.fileListInfo);
						Ixrelin.Gui.Api.CreateSystemMenu ();
						Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.UserPolicy_Begin);
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_SETUP;
					}
				} else if (this.fileListInfo.update.Count != 0 || this.fileListInfo.update2.Count != 0 || !Ixrelin.App.Api.IsMatchHttpUrl ()) {
					if (fileListInfo.CheckPredownLoad ()) {
						break;
					}
					Ixrelin.Gui.Api.SetSystemMenuUpdateFileList (this.fileListInfo);
					Ixrelin.Gui.Api.CreateSystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.DownLoading_Begin);
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD_READY;
					Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 1, true);
					// Keeps the screen awake for the download; CREATE_INSTANCE_WAIT restores the
					// system setting.
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
				} else {
					Ixrelin.Gui.Api.EndLoadingMsg ();
					// Nothing to download: if a system menu is open, resident resources are
					// reloaded through UPDATE, otherwise the phase ends directly.
					if (Ixrelin.Gui.Api.IsExistSystemMenu ()) {
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_UPDATE;
					} else {
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_END;
					}
				}
				break;
			case ZoneInitServerState.ZoneInitServerState_SETUP:
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_SETUP_WAIT;
				break;
			// Returns to CHECK_SYSTEM once the create-account result reads 0, so the next pass
			// sees the new account.
			case ZoneInitServerState.ZoneInitServerState_SETUP_WAIT:
				if (Ixrelin.Gui.Api.GetSystemMenuResult (GuiSystemMenu.ResultKind.UserPolicy_CreateNewAccount) == 0) {
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_CHECK_SYSTEM;
				}
				break;
			// -1 means the dialog has no answer yet; any other answer reconnects.
			case ZoneInitServerState.ZoneInitServerState_RECONNECT:
				int reconnectNG = Ixrelin.Gui.Api.GetSystemMenuResult ((Ixrelin.Db.Api.HasTemporaryOtherDevice() ? GuiSystemMenu.ResultKind.DataTransFer_Retry : Ixrelin.Db.Api.HasTemporarySingle() ? GuiSystemMenu.ResultKind.DataRestore_Continue : GuiSystemMenu.ResultKind.ReconnectInput_Reconnect));
				if (reconnectNG != -1) {
					// When the dialog concerned a temporary save on this device, answer 1 marks
					// that save to be cleared; the confirmation request is cleared in both cases.
					if(Ixrelin.Db.Api.HasTemporaryOtherDevice () == false && Ixrelin.Db.Api.IsComfirmTemporarySaveData()){
						if(reconnectNG == 1){
							Ixrelin.Db.Api.SetClearTemporarySaveData(true);
						}
						Ixrelin.Db.Api.ClearComfirmTemporarySaveData();
					}
					// Reconnects without the device check and shows a loading message until
					// FILELIST_WAIT ends it.
					Ixrelin.Network.Api.ResetSessionResult ();
					Ixrelin.Network.Api.ClearSessionError ();
					this.fileListInfo.Clear ();
					stateInfo.task = StartConnect (false, fileListInfo);
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_RECONNECT_WAIT;
					Ixrelin.Gui.Api.BeginLoadingMsg ("$sys_mes_01");
				}
				break;
			// RECONNECT_WAIT and FILELIST_WAIT wait on the same task, so FILELIST_WAIT finds it
			// finished at once and CHECK_SYSTEM runs again with the fresh file list.
			case ZoneInitServerState.ZoneInitServerState_RECONNECT_WAIT:
				if (App.Api.IsExistTaskId (stateInfo.task) == false) {
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_FILELIST;
				}
				break;
			case ZoneInitServerState.ZoneInitServerState_FILELIST:
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_FILELIST_WAIT;
				break;
			case ZoneInitServerState.ZoneInitServerState_FILELIST_WAIT:
				if (App.Api.IsExistTaskId (stateInfo.task) == false) {
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_CHECK_SYSTEM;
					Ixrelin.Gui.Api.EndLoadingMsg ();
				}
				break;
			case ZoneInitServerState.ZoneInitServerState_END:
				Ixrelin.Gui.Api.UnLoadResource (Ixrelin.Gui.GuiManager.ResourcePack.SystemMenuPack);
				this.SendTrigger (ZoneTrigger.ZoneTrigger_INIT_SERVER_OUT_REQ);
				break;
			// Nothing in this method moves on from these four steps.
			case ZoneInitServerState.ZoneInitServerState_MAINTENANCE:
				break;
			case ZoneInitServerState.ZoneInitServerState_NONE_SUPPORT_DEVICE:
				break;
			case ZoneInitServerState.ZoneInitServerState_NEW_APP:
				break;
			case ZoneInitServerState.ZoneInitServerState_DOWNLOAD_READY:
				break;
			// Waits for execLoadOpeningScene to drain from the async queue, then restarts the
			// retry clock and resumes downloading.
			case ZoneInitServerState.ZoneInitServerState_CUTSCENE_READY:
				if (Ixrelin.App.Api.GetAsyncCommandCount () == 0) {
					DATA_DOWN_RETRY = Ixrelin.Db.Api.GetLocalDate();
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD;
				}
				break;
			// Downloads the first file in fileListInfo.update, one file per pass, after the async
			// queue is empty.
			case ZoneInitServerState.ZoneInitServerState_DOWNLOAD:
				if (Ixrelin.App.Api.GetAsyncCommandCount () == 0) {
					// Once the opening cutscene text for the current language is downloaded, the
					// opening scene is loaded while the rest continues; if download events are
					// ignored, it is only marked as loaded so this check does not match again.
					if (IsPrologeDownload () && Api.IsDownloadData("Text/CutScene/ev_0000_010/ev_0000_010TxtRes__"+Ixrelin.App.Api.GetLang())){
						if( Ixrelin.App.Api.IsIgnoreDownloadEvent () )
						{
							LOAD_OPENING_SCENE = true;
						}
						else {
							App.Api.AddAsyncCommand (execLoadOpeningScene, null);
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_CUTSCENE_READY;
							break;
						}
					}
					// With nothing left to download, it waits until no cinema is playing and no
					// thread command is running before moving to UPDATE.
					if (this.fileListInfo.update.Count == 0) {
						if( Ixrelin.Cinema.Api.GetCinemaCount () != 0 ) {
							break;
						}
						if( Ixrelin.App.Api.IsExistThreadCommand () ) {
							break;
						}
						Ixrelin.Gui.Api.EndLoadingMsg ();
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_UPDATE;
						Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.DownLoading_End);
					} else {
						DATA_DOWN_LOAD = true;
						FileListNode fileListNode = this.fileListInfo.update [0];
						// Target file: data path plus name, platform name and .unity3d, or for
						// packed data the pack name with .pack. Example: name Chara/c01 and
						// platform name P give data path + Chara/c01P.unity3d. Any existing copy
						// is deleted first so that its presence afterwards indicates a completed
						// download.
						string depositPath = Ixrelin.App.Api.GetDataPath () + fileListNode.name + Ixrelin.App.Api.GetPlatoformName () + ".unity3d";
						string key = fileListNode.name;
						if (fileListNode.IsPackData ()) {
							depositPath = Ixrelin.App.Api.GetDataPath () + fileListNode.pack + Ixrelin.App.Api.GetPlatoformName () + ".pack";
							key = fileListNode.pack;
						}
						if (File.Exists (depositPath)) {
							File.Delete (depositPath);
						}
						stateInfo.task = Ixrelin.Loader.Api.downLoadResource (0, key, fileListNode.management, this.fileListInfo);
						stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD_WAITE;
					}
				}
				break;
			// Waits for the current download, then either retries, reports an error, or records
			// the finished file.
			case ZoneInitServerState.ZoneInitServerState_DOWNLOAD_WAITE:
				// 10 MiB threshold: 1024 * 1024 * 10 = 10485760 bytes.
				int download_critical_size = 10;
				// DOWNLOAD enters this step only when the update list is non-empty, so update[0]
				// is the file being downloaded.
				FileListNode fileListNode_DOWNLOAD_WAITE = this.fileListInfo.update [0];
				// While a thread command still runs, it holds when finishing this file would queue
				// another file-list save: that happens when this is the last file or when the pool
				// would reach 10 MiB.
				if (Ixrelin.App.Api.IsExistThreadCommand () && (this.fileListInfo.update.Count == 1 || DATA_DOWN_SIZE_POOL + fileListNode_DOWNLOAD_WAITE.GetDataSize () >= 1024 * 1024 * download_critical_size)) {
					break;
				}
				if (!App.Api.IsExistTaskId (stateInfo.task)) {
					string depositPath = Ixrelin.App.Api.GetDataPath () + fileListNode_DOWNLOAD_WAITE.name + Ixrelin.App.Api.GetPlatoformName () + ".unity3d";
					if (fileListNode_DOWNLOAD_WAITE.IsPackData ()) {
						depositPath = Ixrelin.App.Api.GetDataPath () + fileListNode_DOWNLOAD_WAITE.pack + Ixrelin.App.Api.GetPlatoformName () + ".pack";
					}
					// A missing file, a session error or a failed file list all count as failure.
					if (!System.IO.File.Exists (depositPath) || Ixrelin.Network.Api.IsSessionError () || !this.fileListInfo.success) {
						DateTime dt = Ixrelin.Db.Api.GetLocalDate();
						// Ticks are 100 ns, so dividing by 10000 gives milliseconds. Example: 12 s
						// since the last progress gives 12000 < 15000 and a silent retry; 20 s, or
						// a storage error, shows the error dialog instead.
						if (System.Math.Abs ((int)((dt.Ticks - DATA_DOWN_RETRY.Ticks) / 10000)) < 1000 * 15 && this.fileListInfo.storage_error == false) {
							this.fileListInfo.success = true;
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD;
							break;
						} else {
							if (IsPrologeDownload ()) {
								Ixrelin.Gui.Api.EndLoadingMsg ();
							}
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD_RETRY;
							Ixrelin.Gui.Api.SetSystemMenuStatus (GuiSystemMenu.SystemStatus.DownLoading_Error);
						}
					} else {
						// A pack is unpacked on a thread into its member .unity3d files before it
						// is recorded.
						if (fileListNode_DOWNLOAD_WAITE.IsPackData ()) {
							List<string> unpackAssets = new List<string> ();
							for (int loop = 0; loop < fileListNode_DOWNLOAD_WAITE.packs.Count; loop++) {
								string fileName = fileListNode_DOWNLOAD_WAITE.packs [loop].name + Ixrelin.App.Api.GetPlatoformName () + ".unity3d";
								unpackAssets.Add (fileName);
							}
							Ixrelin.App.Api.AddThreadCommand (Ixrelin.Loader.Api.ThreadUnpackAssets, new Ixrelin.Loader.Api.UnpackAssetsInfo () { packRoot = Ixrelin.App.Api.GetDataPath (), packPath = fileListNode_DOWNLOAD_WAITE.pack + Ixrelin.App.Api.GetPlatoformName () + ".pack", unpackAssets = unpackAssets });
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD_UNPACK_WAITE;
						} else {
							// Moves the finished file from the update lists into the local list,
							// adding it or updating its revision and size.
							this.fileListInfo.update.Remove (fileListNode_DOWNLOAD_WAITE);
							this.fileListInfo.download_progress = 0;
							this.fileListInfo.update_name.Remove (fileListNode_DOWNLOAD_WAITE.name);
							if (this.fileListInfo.local.ContainsKey (fileListNode_DOWNLOAD_WAITE.name) == false) {
								this.fileListInfo.local.Add (fileListNode_DOWNLOAD_WAITE.name, fileListNode_DOWNLOAD_WAITE);
							} else {
								this.fileListInfo.local [fileListNode_DOWNLOAD_WAITE.name].revision = fileListNode_DOWNLOAD_WAITE.revision;
								this.fileListInfo.local [fileListNode_DOWNLOAD_WAITE.name].size = fileListNode_DOWNLOAD_WAITE.size;
							}
							// Saves the file list on a thread after every 10 MiB or at the end.
							// Example: three 4 MiB files give pools of 4, 8, then 12 MiB; the save
							// is queued and the pool resets to 0.
							DATA_DOWN_SIZE_POOL += fileListNode_DOWNLOAD_WAITE.GetDataSize ();
							if (this.fileListInfo.update.Count == 0 || DATA_DOWN_SIZE_POOL >= 1024 * 1024 * download_critical_size) {
								DATA_DOWN_SIZE_POOL = 0;
								Ixrelin.App.Api.AddThreadCommand (Ixrelin.App.FileListInfo.ThreadSaveFileList, this.fileListInfo);
							}
							// Progress restarts the 15-second silent-retry window.
							DATA_DOWN_RETRY = Ixrelin.Db.Api.GetLocalDate();
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD;
							break;
						}
					}
				}
				break;
			// Waits for the unpack thread, then records each pack member as local and counts the
			// pack's whole size towards the save threshold, using the same rule as single files.
			case ZoneInitServerState.ZoneInitServerState_DOWNLOAD_UNPACK_WAITE:
				int critical_size = 10;
				if (App.Api.IsExistThreadCommand ()) {
					break;
				}
				
				FileListNode fileListNode_DOWNLOAD_UNPACK_WAITE = this.fileListInfo.update [0];
				this.fileListInfo.update.Remove (fileListNode_DOWNLOAD_UNPACK_WAITE);
				this.fileListInfo.download_progress = 0;
				for (int loop=0; loop<fileListNode_DOWNLOAD_UNPACK_WAITE.packs.Count; loop++) {
					this.fileListInfo.update_name.Remove (fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].name);
					if (this.fileListInfo.local.ContainsKey (fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].name) == false) {
						this.fileListInfo.local.Add (fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].name, fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop]);
					} else {
						this.fileListInfo.local [fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].name].revision = fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].revision;
						this.fileListInfo.local [fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].name].size = fileListNode_DOWNLOAD_UNPACK_WAITE.packs [loop].size;
					}
				}
				DATA_DOWN_SIZE_POOL += fileListNode_DOWNLOAD_UNPACK_WAITE.GetDataSize ();
				if (this.fileListInfo.update.Count == 0 || DATA_DOWN_SIZE_POOL >= 1024 * 1024 * critical_size) {
					DATA_DOWN_SIZE_POOL = 0;
					Ixrelin.App.Api.AddThreadCommand (Ixrelin.App.FileListInfo.ThreadSaveFileList, this.fileListInfo);
				}
				DATA_DOWN_RETRY = Ixrelin.Db.Api.GetLocalDate();
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD;
				break;
			// Any answer to the download error dialog resumes downloading with a fresh retry
			// window.
			case ZoneInitServerState.ZoneInitServerState_DOWNLOAD_RETRY:
				if (Ixrelin.Gui.Api.GetSystemMenuResult (GuiSystemMenu.ResultKind.DownLoading_Error) != -1) {
					if (IsPrologeDownload ()) {
						Ixrelin.Gui.Api.BeginLoadingMsg ("$sys_mes_40");
					}
					this.fileListInfo.success = true;
					DATA_DOWN_RETRY = Ixrelin.Db.Api.GetLocalDate();
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_DOWNLOAD;
				}
				break;
			// Shuts down background objects and the cutscene player and resets the event time
			// scale before the resident reload.
			case ZoneInitServerState.ZoneInitServerState_UPDATE:
				Ixrelin.App.Api.SetActiveBgObjects (false);
				Ixrelin.Scheduler.CutScenePlayer.Instance.Deactive (0);
				Ixrelin.App.Api.SetEventTimeScale (1.0f);
				if (DATA_DOWN_LOAD) {
					Ixrelin.Gui.Api.BeginLoadingMsg ("$sys_mes_39");
				}
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_UPDATE_WAIT;
				stateInfo.timer = new PreciseTime (0);
				break;
			// Waits one second before reloading resident resources with the updated file list,
			// then moves to UPDATE_END with the timer reset.
			case ZoneInitServerState.ZoneInitServerState_UPDATE_WAIT:
				stateInfo.timer += App.Api.GetPreciseTime ();
				if (stateInfo.timer.Get () > Common.PreciseTime.GetUnitSecond ().Get () * 1) { // wait for 1 second
					this.residentResource.LoadResidentResource (fileListInfo, false);
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_UPDATE_WAIT + 1;
					stateInfo.timer = new PreciseTime (0);
				}
				break;
			// Creates resident instances once the loader is idle, the store service is not
			// starting, and another second has passed.
			case ZoneInitServerState.ZoneInitServerState_UPDATE_END:
				stateInfo.timer += App.Api.GetPreciseTime ();
				if (Ixrelin.Loader.Api.getCommandCount () == 0) {
					if ( (Ixrelin.Network.Api.IsInitStoreService () == false) || (Ixrelin.Network.StoreService.IsStarting () == false) ) {
						if (stateInfo.timer.Get () > Common.PreciseTime.GetUnitSecond ().Get () * 1) { // wait for 1 second
							//CreateResidentInstance	 
							residentResource.CreateResidentInstance ();
							stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_CREATE_INSTANCE_WAIT;
						}
					}
				}
				break;
			// When the instances are ready, the loading message ends, the screen fades out and
			// sleep goes back to the system setting.
			case ZoneInitServerState.ZoneInitServerState_CREATE_INSTANCE_WAIT:
				if (residentResource.IsReadyResidentInstance ()) {
					Ixrelin.Gui.Api.EndLoadingMsg ();
					Ixrelin.Gui.Api.AddFadeInstance ("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 0, 1, 1, false);
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_FADE_WATE;
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}
				break;
			// After the fade, the system menu and its file-list link are dropped; RELEASE then
			// removes the fades and END leaves the server phase.
			case ZoneInitServerState.ZoneInitServerState_FADE_WATE:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeOut") == false) {
					stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_RELEASE;
					Ixrelin.Gui.Api.DestroySystemMenu ();
					Ixrelin.Gui.Api.SetSystemMenuUpdateFileList (null);
				}
				break;
			case ZoneInitServerState.ZoneInitServerState_RELEASE:
				Ixrelin.Gui.Api.RemoveFadeInstance ("InitFadeOut");
				Ixrelin.Gui.Api.RemoveFadeInstance ("FirstDownLoad");
				stateInfo.step = (int)ZoneInitServerState.ZoneInitServerState_END;
				break;
			}
		}
		
		private void ZoneStateBattleInit (StateInfo stateInfo)
		{
			SendTrigger (ZoneTrigger.ZoneTrigger_BATTLE_IN_DONE);
		}
		
		/// <summary>
		/// Steps 0 to 2 only advance, so leaving the battle takes at least four StateIdle calls.
		/// </summary>
		private void ZoneStateBattleEnd (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
				stateInfo.step++;
				break;
			case 1:
				stateInfo.step++;
				break;
			case 2:
				stateInfo.step++;
				break;
			case 3:
				// Without a battle test instance, the game queues a client save and returns to the
				// field with the suc_Default_Fldd key; with one, the test reinitialises on the
				// test map set and returns to battle test idle.
				if (Debug.BattleTest.Instance == null) {
					App.Api.AddAsyncCommand (Db.DbManager.execClientSaveData2, false);
					SendTrigger (ZoneTrigger.ZoneTrigger_BATTLE_OUT_DONE, "suc_Default_Fldd");
				} else {
					Debug.BattleTest.Instance.Init ();
					Ixrelin.Field.Api.ChangeMapSet (Ixrelin.Field.BgManager.Slot.Battle, Db.Api.GetTestMapSet ());
					Ixrelin.Field.Api.SetMapsetActive (Ixrelin.Field.BgManager.Slot.Battle, true);
					SendTrigger (ZoneTrigger.ZoneTrigger_BATTLE_OUT_DONE_TEST);
				}
				// Clears Sleep on Debug.FieldGui._i when it is present.
				if (Debug.FieldGui._i != null) {
					Debug.FieldGui._i.Sleep = false;
				}
				break;
			}
		}
		
		/// <summary>
		/// Step 0 stops the view rendering, enables the menu dynamic shadow and asks the GUI to
		/// build the menu; step 1 waits for IsNextMenuFinish and then enters MENU_ON_FIELD_IDLE,
		/// whose exit hook hides the field.
		/// </summary>
		private void ZoneStateMenuInit (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
			Ixrelin.Renderer.CameraManager.GetInstance ().SetViewRenderEnabled (false);
			Ixrelin.Field.Api.SetupDynamicShadow (Ixrelin.Field.Api.FieldDynamicShadowLayer.Menu, true, 0);
			Ixrelin.Gui.GuiManager.Instance._OnZoneStateCreateMenu ();
			stateInfo.step++;
				break;
			case 1:
				if (Gui.GuiManager.Instance.IsNextMenuFinish) {
					this.SendTrigger (ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_IN_DONE);
				}
				break;
			}
		}
		
		/// <summary>
		/// Step 0 sets the field sound and asks the GUI to destroy the current menu; step 1 waits
		/// until that finishes or fails.
		/// </summary>
		private void ZoneStateMenuEnd (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
				// Heading to the field while nothing is loading fades field sound up to full
				// volume; otherwise it goes to 0, faded only if the previous mode was the field.
				bool prevIsField = (Gui.GuiManager.Instance.menuMode == Gui.GuiManager.MenuMode.FieldIdle);
				if( prevIsField && !Gui.Api.IsNowLoading() ) {
					Ixrelin.Sound.Api.SetFieldSoundVolume (1.0f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
				}
				else {
					int interval = (Gui.GuiManager.Instance.prevMenuMode == Gui.GuiManager.MenuMode.FieldIdle) ? Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME : 0;
					Ixrelin.Sound.Api.SetFieldSoundVolume (0, interval, false);
				}
				Gui.GuiManager.Instance._OnZoneStateDestroyMenu ();
				stateInfo.step++;
				break;
			case 1:
					
				// After a successful destroy, it returns to the field or opens the next menu,
				// chosen by the current menuMode.
				if (Gui.GuiManager.Instance.IsFinishPrevMenuDestroy ()) {
					bool isField = (Gui.GuiManager.Instance.menuMode == Gui.GuiManager.MenuMode.FieldIdle);
					// Code after this call runs with the new state already entered and stateInfo
					// cleared.
					this.SendTrigger (isField ? ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_OUT_DONE : ZoneTrigger.ZoneTrigger_MENU_ON_FIELD_IN_REQ);
					if (isField) {
						Gui.GuiManager.Instance.SetNextMenuFinish();
						Gui.Api.SetFieldMenuMode (GuiFieldMenu.Mode.MapAdvantage, false);
					}
					
					// The player position is reset unless the field is in foot hold.
					if( !Ixrelin.Field.Api.IsFieldFootHold() ) {		
						Ixrelin.Field.Api.ResetPositionPlayer ();
					}
					Gui.GuiManager.Instance._OnZoneStatePrevMenuFinish (false);
				} else if (Gui.GuiManager.Instance.IsPrevMenuFail) {
					bool isField = (Gui.GuiManager.Instance.prevMenuMode == Gui.GuiManager.MenuMode.FieldIdle);
					if (isField) {
						Ixrelin.Sound.Api.SetFieldSoundVolume (1.0f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
					} else {
						Ixrelin.Sound.Api.SetFieldSoundVolume (0, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
					}
					Gui.Api.EndLoadingIcon ();
					this.SendTrigger (ZoneTrigger.ZoneTrigger_MENU_ON_MENU_IN_REQ);
					Gui.GuiManager.Instance._OnZoneStatePrevMenuFinish (true);
				}
				break;
			}
		}
		
		/// <summary>
		/// Fades out over 0.5, ends area free talk, waits for IsEndOuterPlayer, then starts zone
		/// teardown; with a Debug.FieldTest._i present it holds at step 5.
		/// </summary>
		private void ZoneStateFieldEnd (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 0, 1, 0.5f, false);
				stateInfo.step++;
				break;
			case 1:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeOut") == false) {
					stateInfo.step++;
				}
				break;
			case 2:
				Ixrelin.Field.Api.SetEndAreaFreeTalk (true);
				stateInfo.step++;
				break;
			case 3:
				if (Ixrelin.Field.Api.IsEndOuterPlayer ()) {
					stateInfo.step++;
				}
				break;
			case 4:
				stateInfo.step++;
				break;
			case 5:
				if (Debug.FieldTest._i == null) {
					SendTrigger (ZoneTrigger.ZoneTrigger_UNINIT_ZONE_IN_REQ);
				}
				break;
			}
		}
		
		/// <summary>
		/// Skip-title path: runs the InitFadeOut fade, waits for it, clears the through-title flag
		/// and leaves the title.
		/// </summary>
		private void ZoneStateIgnoreTitleIdle (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 1, 0, false);
				stateInfo.step++;
				break;
			case 1:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeOut") == true) {
					return;
				}
				stateInfo.step++;
				break;
			case 2:
				SetThroughTittle (false);
				this.SendTrigger (ZoneTrigger.ZoneTrigger_TITLE_OUT_REQ);
				break;
			}
			return;
		}
		
		/// <summary>
		/// Full title screen: loads the title pack, shows the panel with a fade-in, waits for
		/// StartNewGame on GuiTitleMenu, fades out, removes the panel, and unloads the pack once
		/// the panel object is gone.
		/// </summary>
		private void ZoneStateTitleIdle (StateInfo stateInfo)
		{
			switch (stateInfo.step) {
			case 0:
				// Sets the GeneralClip fade and removes the top-level loading icon whose delayed
				// removal INIT_ZONE_INIT reserved.
				Ixrelin.Gui.Api.ChangeFadeColorAlpha ("GeneralClip", Ixrelin.Gui.Api.GetFadeColor ("GeneralClip"), 0.0f, 1.0f, true);
				Ixrelin.Gui.Api.RemoveDelayLoadingIcon (global::Ixrelin.Gui.NowLoadingManager.Layer.TopLevel, "TopLevel");
				Ixrelin.Gui.Api.LoadResource (Ixrelin.Gui.GuiManager.ResourcePack.TitlePack);				
				stateInfo.step++;
				break;
			// Holds while any listed bundle is still null; the array form allows more packs to be
			// listed.
			case 1:
				Ixrelin.Loader.AssetBundleManager.assetBundleInfo[] assetBundle = new Ixrelin.Loader.AssetBundleManager.assetBundleInfo[]{
					Ixrelin.Gui.Api.GetResource (Ixrelin.Gui.GuiManager.ResourcePack.TitlePack)
				};				
				for (int loop = 0; loop < assetBundle.Length; loop++) {
					if (assetBundle [loop] == null) {
						return;
					}
				}				
				stateInfo.step++;
				break;
			case 2:
				Ixrelin.Gui.Api.CreateInstance (Ixrelin.Gui.GuiManager.ResourcePack.TitlePack, Ixrelin.Gui.GuiManager.TitleResource.g_TitlePanel.ToString ());
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeIn", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 1, 0, 2, true);
				stateInfo.step++;
				break;
			case 3:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeIn") == true) {
					return;
				}				
				GameObject titlePanel = Ixrelin.Gui.Api.FindGameObject (Ixrelin.Gui.GuiManager.TitleResource.g_TitlePanel.ToString ());
				if (titlePanel != null) {
					GuiTitleMenu titleMenu = titlePanel.GetComponent<GuiTitleMenu> ();
					// Holds until the title menu reports StartNewGame; a missing panel or
					// component keeps waiting.
					if (titleMenu != null && titleMenu.StartNewGame) {
						stateInfo.step++;
					}
				}
				break;
			case 4:
				Ixrelin.Gui.Api.AddFadeInstance ("InitFadeOut", Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0, 0, 0, 0, 1, 2, false);	
				stateInfo.step++;
				break;
			case 5:
				if (Ixrelin.Gui.Api.IsFadeing ("InitFadeOut") == true) {
					return;
				}
				Ixrelin.Gui.Api.RemoveInstance (Ixrelin.Gui.GuiManager.TitleResource.g_TitlePanel.ToString ());		
				stateInfo.step++;
				break;
			// The pack is unloaded only after the panel object can no longer be found; the step
			// increment is undone by SendTrigger clearing stateInfo.
			case 6:				
				if (Ixrelin.Gui.Api.FindGameObject (Ixrelin.Gui.GuiManager.TitleResource.g_TitlePanel.ToString ()) != null) {
					return;
				}
				Ixrelin.Gui.Api.UnLoadResource (Ixrelin.Gui.GuiManager.ResourcePack.TitlePack);				
				stateInfo.step++;				
				this.SendTrigger (ZoneTrigger.ZoneTrigger_TITLE_OUT_REQ);
				break;
			}
			return;
		}		
	}
}
