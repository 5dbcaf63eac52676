/*
 * Runs a scripted field talk event from a chain of TextSheet3 records, as the background loader
 * for talk-event steps of the zone action sequence. SetTalk walks the chain and its choice
 * branches to collect character specs, voice and sound packs and the actors taking part, places
 * each actor around the player or a marker, and turns the chain into parallel queues of actions
 * and messages. Each Update call advances two state machines: `step`, which creates actors, runs
 * actions and messages and tears down, and `resourceStep`, which loads and unloads. They meet at
 * EndRequestWait, where actor creation waits until loading is done, and at TalkStepEndWait, where
 * unloading waits until the talk reaches TalkStep_END. TalkStep_MESSAGE arms a third, camera step
 * that LateUpdate advances. The executor's hooks (Load, Active, Deactive, Unload and the Is*
 * queries) only move these steps or read them.
 */
using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Motion;
using Ixrelin.Talk;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixrelin
{
    namespace Field
    {
        /// <summary>
        /// Registers itself with the zone action sequence executor in its constructor. The
        /// executor's Load, IsLoaded, Active, Deactive, Unload and IsUnloaded calls are then
        /// answered from `step` and `resourceStep`, which only advance inside Update.
        /// </summary>
        public class FieldTalkManager : Zone.BackgroundLoader
        {
            // externalなキャラ
            public const string c_suffix                        = "_talk";            // OriginalNameに付けるsuffix
            /// <summary>
            /// Talker or listener name the sheets use for the player. When the camera does not
            /// change, FindTalkActorGameObject returns the live player for it. Otherwise it looks
            /// up the separate "player_talk" instance.
            /// </summary>
            public const string c_playerTalkName                = "player";
            /// <summary>
            /// Name of the mog actor. SetTalk may move it out of the layout slots to the
            /// "point_mog_0" standby point, which lowers the slot count used to pick the layout
            /// record.
            /// </summary>
            public const string c_mogTalkName                   = "mog";
            /// <summary>
            /// A talker or listener with this name is never registered as an actor. In
            /// BuildTalkActionList a message by it is redirected to the center actor, without a
            /// listener and, when it is the talker, without lip sync and with the voice effect.
            /// </summary>
            public const string c_voiceTalkName                 = "voice";
            /// <summary>
            /// Name of the echo actor. Unless another echo exists, it resolves to the player's
            /// fairy object name. With the story flag set, it is added automatically whenever the
            /// player takes part.
            /// </summary>
            public const string c_echoTalkName                  = "echo";
            /// <summary>
            /// Names starting with this prefix are never registered as actors. A message spoken by
            /// such a name is given to the center actor with lip sync off.
            /// </summary>
            public const string c_invisible_prefix              = "iv_";             // 名前の先頭につけると、見えないキャラ
            /// <summary>
            /// Extra actor that _addTalkActor adds next to the echo when isOtherEchoExist is set.
            /// It is placed at "point_other_fairy", keeps the yaw from the data, is not
            /// ground-snapped, and resolves to the player's fairy name.
            /// </summary>
            public const string c_otherFairyTalkName            = "other_fairy";
            /// <summary>
            /// Actors whose names start with this prefix are placed at "point_echo_front". They
            /// skip ground raycasts, and their gravity is cleared after they spawn.
            /// </summary>
            public const string c_otherEcho_prefix              = "echo_";            // 名前の先頭につけると、エコーになる
            public const string c_gaintChara_prefix             = "big_";             // 名前の先頭につけると、大柄なキャラになる
            /// <summary>
            /// Fade instance shared by FadeOut and FadeIn, the letter background, CloseLetter and
            /// FadingOutStart. TalkStep_EXIT sets its alpha to 0 with no duration, so the event
            /// never leaves the screen faded.
            /// </summary>
            public const string c_TalkEventFadeName             = "TalkEventFade";

            // const
            public const float  c_mogDefaultHeight              = 1.68f;

            // system member
            private uint        task;
            /// <summary>
            /// Loader task id for a voice pack. It is used both by the event-wide pack in
            /// ResourceLoad and by the per-message pack in TalkStep_VOICE_LOAD, and is reset to 0
            /// once IsExistTaskId reports the task gone.
            /// </summary>
            private uint        voicePackTaskId;
            /// <summary>
            /// Task id for the event sound pack load or unload. Both ResourceLoadWait and
            /// ResourceUnloadWait poll it.
            /// </summary>
            private uint        soundPackTaskId;
            /// <summary>
            /// Set in ResourceLoadWait when a sound resource for _voicePackName is found after
            /// loading. While it is true, messages play voices from that pack, skip the per-message
            /// load, and leave the pack loaded until ResourceUnload.
            /// </summary>
            private bool        _useVoicePack               = false;

            /// <summary>
            /// Derived in SetTalk from the first voice resource name (column 07) seen in the chain,
            /// split on '_'. For example "ab_12_003" gives "ab_12Voice" here and "ab_12" as the
            /// file name. The name needs at least one '_'. It stays set until ResourceUnloadWait
            /// clears it.
            /// </summary>
            private string      _voicePackName              = string.Empty;
            /// <summary>
            /// File part of the event-wide voice pack path. ResourceLoad appends it to
            /// "Sound/RegionNNNN/talkEvent/&lt;voice&gt;/".
            /// </summary>
            private string      _voicePackFileName          = string.Empty;

            // talkEvent member
            private int         _soundRefRegion             = 0;

            // timer
            private PreciseTime timer_keep;
            /// <summary>
            /// Elapsed time of the current action or message. It is reset to zero in
            /// TalkStep_ACTION_EXEC and TalkStep_MESSAGE and compared against _timerWait in the
            /// matching wait step. Timer exposes it.
            /// </summary>
            private PreciseTime timer;
            /// <summary>
            /// Wait target of the current action or message. In ACTION_EXEC it is the action's
            /// timer. In MESSAGE it is the voice length plus a blank, or 5 seconds, and a positive
            /// action timer or column 13 of the row overrides it.
            /// </summary>
            private PreciseTime _timerWait                  = new PreciseTime(5.0f);
            /// <summary>
            /// Counts up in LateUpdate's CameraSetup step, and the talk camera is set up only when
            /// it reaches _cameraTimerWait. TalkStep_MESSAGE resets it to zero for each message.
            /// </summary>
            private PreciseTime _cameraTimer;
            /// <summary>
            /// Delay before the camera is set up for a message: 1 second for a LEAVE_TALK camera,
            /// so the leaver starts walking first, otherwise 0.
            /// </summary>
            private PreciseTime _cameraTimerWait;

            // Manager state
            private TalkStep    _step                       = TalkStep.TalkStep_END;
            /// <summary>
            /// Starts at End so that the first Load is accepted. Load ignores any request while
            /// this is anything other than End.
            /// </summary>
            private ResourceStep _resourceStep              = ResourceStep.End;
            /// <summary>
            /// Drives LateUpdate. TalkStep_MESSAGE sets CameraSetup for each message, and
            /// TalkStep_ACTOR_DELETE sets End.
            /// </summary>
            private CameraStep  _cameraStep                 = CameraStep.End;

            // TalkEvent state
            private bool        skipTalk                    = false;
            /// <summary>
            /// Read from column 11 of the first record only. It picks the field menu mode and hides
            /// the field status in Active. Together with m_isSubtitle it makes messages advance on
            /// their own when the timer expires.
            /// </summary>
            private bool        m_isFullScreen              = false;
            /// <summary>
            /// Column 10 of the first record. When set, text goes to the cinema message with a
            /// cinema controller; otherwise it goes to the talk log. It decides which GUI is
            /// created in Active and destroyed in ACTOR_DELETE.
            /// </summary>
            private bool        m_isSubtitle                = false;
            /// <summary>
            /// False only when the first record's camera column is NoChange. When true, separate
            /// "_talk" instances are created and driven by the talk camera controller while field
            /// actors are hidden. When false, the existing field actors are switched to talk mode
            /// where they stand.
            /// </summary>
            private bool        m_isCameraChange            = false;
            /// <summary>
            /// True when the first record's action type is Walking. It selects the "laymv" layout,
            /// the MoveStart and MoveEnd markers, and SetStartEnd walking from pos[0] to pos[2] for
            /// every actor.
            /// </summary>
            private bool        m_isWalking                 = false;

            // Talk state
            private bool        isTalkActorActive           = false;

            /// <summary>
            /// Set in SetTalk when the mog takes the standby point "point_mog_0" instead of a
            /// layout slot, either because more than one slot remains or because the player would
            /// otherwise be alone.
            /// </summary>
            private bool        isMogStandBy                = false;
            /// <summary>
            /// The echo's equivalent of isMogStandBy. When set, the echo uses "point_echo_0" with
            /// the yaw from the data instead of facing the start point from "point_echo_front".
            /// </summary>
            private bool        isEchoStandBy               = false;
            /// <summary>
            /// Set in SetTalk when the echo appears anywhere in the chain while the equipped fairy
            /// is not the default (slot other than 1). The "echo" name is then looked up literally,
            /// and an "other_fairy" actor is added for the player's own fairy.
            /// </summary>
            private bool        isOtherEchoExist            = false;
            /// <summary>
            /// Set by BuildTalkActionList when an OpenLetter row exists. Active then creates the
            /// letter GUI, ACTOR_DELETE destroys it, and isLetterSkip lets a click on the letter
            /// end the current message.
            /// </summary>
            private bool        hasLetterMessage            = false;
            private bool        isReadingLetter             = false;
            /// <summary>
            /// Background alpha used by FadeInLetter. Each time it runs, it is overwritten by the
            /// resident float "talkev_letterBgAlpha", with the current value as the fallback.
            /// </summary>
            private float       letterBgAlpha               = 0.3f;
            /// <summary>
            /// Fallback fade-in time for a FadeInLetter action inserted before the first letter
            /// page, when the resident float "talkev_fadeInTimeBeforeLetter" is absent.
            /// </summary>
            private float       letterBgFadeInTime          = 0.5f;
            /// <summary>
            /// Fallback fade-back time for CloseLetter when "talkev_fadeOutTimeBeforeLetter" is
            /// absent.
            /// </summary>
            private float       letterBgFadeOutTime         = 2.0f;
            /// <summary>
            /// Chosen from the first record. A non-empty column 15 gives CutScene and wins over
            /// column 16, which gives PositionMarker. With both empty it is Normal.
            /// </summary>
            private StartType   startType                   = StartType.Normal;
            /// <summary>
            /// Marker or cutscene prefix named in column 15 or 16. For CutScene, each actor's
            /// marker is this value plus "_" plus the actor's name under the foothold root.
            /// </summary>
            private string      startTypeTarget             = string.Empty;
            /// <summary>
            /// True when the player is among the registered actors. ACTOR_CREATE uses it to tell
            /// the player's echo apart from an echo present without the player.
            /// </summary>
            private bool        playerExist                 = false;

            /// <summary>
            /// Actor the layout is built around, and the actor voice and invisible talkers are
            /// redirected to. SetTalk resets it to the player, and a SetCenterActor row in the
            /// chain replaces it with that row's talker.
            /// </summary>
            private string      centerActorName             = c_playerTalkName;

            /// <summary>
            /// Per-actor layout record built by SetTalk. pos[0] is the talk position, pos[1] the
            /// entry point a joiner walks from, and pos[2] the exit point a leaver or walker heads
            /// to. All three are world positions once layout is done.
            /// </summary>
            class TalkActorInfo
            {
                public string   name                        = null;
                /// <summary>
                /// Set when the actor has a JoinTalk row and has not already been marked as
                /// leaving. Such an actor is spawned at pos[1], parked below ground until its
                /// JoinTalk action, then walked to pos[0].
                /// </summary>
                public bool     bJoin                       = false;
                /// <summary>
                /// Set by a LeaveTalk row unless the actor is already a joiner, so bJoin and bLeave
                /// are never both set by SetTalk.
                /// </summary>
                public bool     bLeave                      = false;
                /// <summary>
                /// StatSheet4 id taken from an extra actor's position column. When it is non-empty
                /// it wins over the echo, mog and layout-slot choices in SetTalk.
                /// </summary>
                public string   posDataId                   = null;
                public Vector3  rot;
                /// <summary>
                /// True for talkers, listeners and lookers; false for extras added from the Actor 1
                /// to 5 columns. Only main actors count toward the layout slot number. A later main
                /// appearance promotes an existing extra.
                /// </summary>
                public bool     bMainActor                  = false;
                /// <summary>
                /// Index 0 is the talk spot, 1 the join entry and 2 the leave or walk end.
                /// Positions stay at zero vectors when no layout record or marker provides them.
                /// </summary>
                public Vector3[] pos                        = new Vector3[3];

                /// <summary>
                /// The mainActor parameter defaults to true, so callers have to pass false
                /// explicitly for extra actors.
                /// </summary>
                public TalkActorInfo(string n, string posDataId = "", bool mainActor = true) { name = n; this.posDataId = posDataId; bMainActor = mainActor; }
                /// <summary>
                /// Joiners spawn at their entry point and walk in, so their spawn position is
                /// pos[1]. Everyone else starts on their talk spot pos[0].
                /// </summary>
                public Vector3 GetStartPos() { return bJoin ? pos[1] : pos[0]; }
            }

            /// <summary>
            /// One entry per message-like row (AutoTalk, AutoCameraOnly, OpenLetter, MessageBox),
            /// in chain order. TalkStep_MESSAGE_WAIT removes the front entry at the same time as
            /// the front action, so the two lists stay aligned message by message.
            /// </summary>
            public class TalkInfo
            {
                /// <summary>
                /// Key of the source row. TalkStep_MESSAGE rereads the text (06), voice (07),
                /// emotions (03 and 05) and wait (13) from it.
                /// </summary>
                public string   talkId;
                /// <summary>
                /// May differ from the row's column 02. Voice and invisible talkers, and rows whose
                /// listener is the voice, are rewritten to the center actor.
                /// </summary>
                public string   talker;
                public string   listener;
                public TalkCameraController.TalkCameraType camera_type;
                public string   camParamId;
                public bool     changeCamera;
                /// <summary>
                /// Starts true and is turned off for monologue, voice, invisible, letter-page and
                /// MessageBox messages. With NoChange it is inherited from the previous message of
                /// the same talker unless that one was a voice message.
                /// </summary>
                public bool     lipSync;
                /// <summary>
                /// True when the row's talker is the voice name. TalkStep_MESSAGE then attaches the
                /// voice effects to the center actor.
                /// </summary>
                public bool     voiceSpeak;
                public bool     keepLastDir;
                /// <summary>
                /// Set when the camera column is Auto and no join or leave happened since the
                /// previous message; camera_type is then left at its default value.
                /// </summary>
                public bool     autoCamera;
                /// <summary>
                /// True when a JoinTalk row appeared between the previous message and this one.
                /// TalkStep_MESSAGE then keeps the joiners walking instead of snapping them to the
                /// end of their walk.
                /// </summary>
                public bool     isJoining;
                /// <summary>
                /// True when a LeaveTalk row appeared between the previous message and this one.
                /// </summary>
                public bool     isLeaving;
                /// <summary>
                /// Actor and motion pairs from the looker and actor columns. TalkStep_MESSAGE plays
                /// them when the message starts, including during fast forward.
                /// </summary>
                public List<LookerAction> lookerActions     = new List<LookerAction>();
            }

            /// <summary>
            /// One per row of the chain, plus FadeInLetter or TurnLetter actions inserted before
            /// letter pages. The meaning of arg1 and arg2 depends on the type, and timer is the
            /// seconds ACTION_EXEC_WAIT waits after the action runs.
            /// </summary>
            public class TalkAction
            {
                public TalkActionType type;
                /// <summary>
                /// Taken from column 13. Some types overwrite it: OpenLetter and CloseLetter use
                /// resident floats, and JoinTalk, FadeIn and FadeOut zero it after starting, so the
                /// next action begins while the motion or fade is still running.
                /// </summary>
                public float    timer;
                /// <summary>
                /// For example the talker for join, leave, hide and warn rows, the BGM name, the SE
                /// pack name, the selection row key, or the letter text id for DisplayLetter.
                /// </summary>
                public string   arg1;
                /// <summary>
                /// Second argument: the listener column, the SE name for PlaySe, or the look target
                /// for JoinTalk.
                /// </summary>
                public string   arg2;
            }

            /// <summary>
            /// One motion to play on one named actor when its message starts. A pair is built only
            /// when both the name and the motion column are non-empty.
            /// </summary>
            public struct LookerAction
            {
                public string   actorName;
                public string   motionName;
            }

            /// <summary>
            /// States of LateUpdate's camera handling. CameraSetup waits out _cameraTimerWait and
            /// configures the camera, and CameraUpdate advances it each frame.
            /// </summary>
            public enum CameraStep
            {
                None            = 0,
                CameraSetup     = 1,
                CameraUpdate    = 2,
                End             = 3,
            }

            /// <summary>
            /// Values of column 14. BuildTalkActionList maps them onto TalkCameraController types.
            /// NoChange on the first record also turns off separate talk instances for the whole
            /// event.
            /// </summary>
            public enum DatasheetCameraType
            {
                Auto            = 0,
                NoChange        = 1,
                Perspective     = 2,
                Monologue       = 3,
                JoinTalk        = 4,
                LeaveTalk       = 5,
                Walking         = 6,
                LongShot        = 7,
                BustUp          = 8,
                Letter          = 9,
            }

            /// <summary>
            /// Values of column 03 (talker) and column 05 (listener). TalkStep_MESSAGE maps each to
            /// a motion name and a facial expression. A value with no case, including None, plays
            /// no motion and sets the Normal expression.
            /// </summary>
            private enum EmotionType
            {
                None                    = 0,
                TalkerUnazuki           = 1,
                TalkerHitei             = 2,
                TalkerGimon             = 3,
                TalkerYorokobi          = 4,
                TalkerWarai             = 5,
                TalkerKanasimi          = 6,
                TalkerKaiwa             = 7,
                TalkerIkari             = 8,
                TalkerMogShare          = 9,
                TalkerYorokobi_loop     = 10,
                TalkerWarai2            = 11,
                TalkerVanish            = 12,
                TalkerIkari2            = 13,
                TalkerExIdle_1          = 14,
                TalkerExIdle_2          = 15,
                TalkerMogShare_loop     = 16,
                TalkerLetterIdle        = 17,
                TalkerGiveLetter        = 18,
                TalkerPickUpLetter      = 19,
                ListenerUnazuki         = 50,
                ListenerHitei           = 51,
                ListenerGimon           = 52,
                ListenerWarai           = 53,
                ListenerKanasimi        = 54,
                ListenerOdoroki         = 55,
                ListenerExIdle_1        = 56,
                ListenerExIdle_2        = 57,
                ListenerVanish          = 58,
                ListenerWarai2          = 59,
                ForceToIdle             = 99,
            }

            /// <summary>
            /// Order of the resource state machine advanced at the end of Update. EndRequestWait is
            /// where loading has finished and the talk steps may run. TalkStepEndWait holds
            /// unloading until the talk reaches TalkStep_END.
            /// </summary>
            public enum ResourceStep
            {
                None                = 0,
                CharSpecLoad        = 1,
                ResourceLoad        = 2,
                ResourceLoadWait    = 3,
                /// <summary>
                /// Reached after ResourceLoadWait. The talk machine leaves TalkStep_NONE only in
                /// this state, and Unload is accepted only here.
                /// </summary>
                EndRequestWait      = 4,
                TalkStepEndWait     = 5,
                ResourceUnload      = 6,
                ResourceUnloadWait  = 7,
                End                 = 8,
            }

            /// <summary>
            /// How SetTalk picks the layout origin: the player's transform (Normal), a named marker
            /// (PositionMarker), or per-actor cutscene markers (CutScene).
            /// </summary>
            private enum StartType
            {
                Normal          = 0,
                PositionMarker  = 1,
                CutScene        = 2,
            }

            /// <summary>
            /// Values of column 12. FadeInLetter, DisplayLetter and TurnLetter (1001 and above) are
            /// created by BuildTalkActionList around the message rows that fall between OpenLetter
            /// and CloseLetter.
            /// </summary>
            public enum TalkActionType
            {
                AutoTalk        = 0,
                Walking         = 1,
                JoinTalk        = 2,
                LeaveTalk       = 3,
                HideActor       = 4,
                ShowActor       = 5,
                /// <summary>
                /// A message row whose text is not shown. Its talk window is cleared, and it
                /// advances on its timer even outside full-screen subtitle mode.
                /// </summary>
                AutoCameraOnly  = 19,
                DoNothing       = 20,
                FadeIn          = 21,
                FadeOut         = 22,
                PlayBgm         = 23,
                StopBgm         = 24,
                PlaySe          = 25,
                Selection       = 26,
                VoiceEffectOn   = 27,
                VoiceEffectOff  = 28,
                HazyEffectOn    = 29,
                HazyEffectOff   = 30,
                TalkerDisappear = 31,
                VoidEffectOn    = 32,
                VoidEffectOff   = 33,
                OpenLetter      = 34,
                CloseLetter     = 35,
                Lightning       = 36,
                SetCenterActor  = 37,
                MessageBox      = 38,
                StartWarn       = 39,
                EndWarn         = 40,
                FadingOutStart  = 41,
                FadeInLetter    = 1001,
                DisplayLetter   = 1002,
                TurnLetter      = 1003,
            }

            /// <summary>
            /// Talk state machine. The numeric order matters: IsLoaded tests a range, and
            /// IsEndActionCamera, IsEndResource, IsTalkEventEnd and TalkStepEndWait use &gt;=
            /// comparisons, so reordering members changes when the executor moves on.
            /// </summary>
            public enum TalkStep
            {
                TalkStep_NONE                   = 0,
                TalkStep_ACTOR_CREATE           = 1,
                TalkStep_ACTOR_WAIT             = 2,
                TalkStep_ACTION_EXEC            = 3,
                TalkStep_ACTION_EXEC_WAIT       = 4,
                /// <summary>
                /// Waiting for the letter GUI to finish hiding a page before the next letter action
                /// runs.
                /// </summary>
                talkStep_LETTER_FADING_WAIT     = 5,
                TalkStep_SELECTION              = 6,
                TalkStep_VOICE_LOAD             = 7,
                TalkStep_VOICE_WAIT             = 8,
                TalkStep_MESSAGE                = 9,
                TalkStep_MESSAGE_WAIT           = 10,
                TalkStep_FADEIN                 = 11,
                TalkStep_FADEIN_WAIT            = 12,
                TalkStep_ACTOR_DELETE           = 13,
                TalkStep_ACTOR_DELETE_WAIT      = 14,
                TalkStep_ACTION_CAMERA_END_WAIT = 15,
                TalkStep_EXIT                   = 16,
                TalkStep_END                    = 17,
            }

            // talkActor
            private List<TalkActorInfo> talkActorList       = new List<TalkActorInfo>();
            // talkSpec
            private List<string> talkSpec                   = new List<string>();
            // Talk Member
            private List<TalkInfo> talkInfoList             = new List<TalkInfo>();
            // talkCameraParam
            private TalkCameraController talkCameraController = new TalkCameraController();  
            // TalkState
            private TalkInfo _currentTalkInfo               = null;
            private bool m_joinActorExist                   = false;
            /// <summary>
            /// True when a voice was loaded for the current message, either the per-message pack or
            /// the event-wide pack. MESSAGE_WAIT then stops the voice handle and, without the event
            /// pack, unloads the per-message pack.
            /// </summary>
            private bool _voiceLoad                         = false;
            /// <summary>
            /// Sound handle of the playing voice. Reset to 0 after it is stopped at message end.
            /// </summary>
            private int _voiceHandle                        = 0;
            /// <summary>
            /// First PlaySe pack in the chain other than "Resident". A Lightning row sets it to
            /// "Resident". ResourceLoad loads it from the "/field/" path, and ResourceUnloadWait
            /// clears it for the next event.
            /// </summary>
            private string _talkEventSoundPack              = string.Empty;
            /// <summary>
            /// Recomputed at the top of each Update from the event time scale. While it is true,
            /// action and message waits end at once, and voices, voice effects and emotion motions
            /// are skipped.
            /// </summary>
            private bool _fastForward                       = false;

            // Talk Effect State
            private Effect.Api.EffectHandle _voiceEffectHandle  = null;
            /// <summary>
            /// The second voice effect made for a voice or void-target message. It is stopped when
            /// the message ends, or in ACTOR_DELETE.
            /// </summary>
            private Effect.Api.EffectHandle _voiceEffectHandle2 = null;
            /// <summary>
            /// Loop SE handle for the per-message voice effect. When it is non-zero, message end
            /// stops it and plays the loop-end SE.
            /// </summary>
            private int _voiceSE_Handle                         = 0;
            /// <summary>
            /// Effect created by VoiceEffectOn on the center actor. It lasts across messages until
            /// VoiceEffectOff or ACTOR_DELETE, and the null check keeps VoiceEffectOn from stacking
            /// a second one.
            /// </summary>
            private Effect.Api.EffectHandle _cameraEffectHandle = null;
            /// <summary>
            /// Loop SE started by VoiceEffectOn. 0 means none is playing.
            /// </summary>
            private int _cameraSE_Handle                        = 0;
            /// <summary>
            /// Effect created by HazyEffectOn on the row's talker. It persists until HazyEffectOff
            /// or ACTOR_DELETE.
            /// </summary>
            private Effect.Api.EffectHandle _hazyEffectHandle   = null;
            /// <summary>
            /// Actors whose JoinTalk walk has started. The first later message that changes camera
            /// and has no join or leave of its own snaps any joiner still moving to its end point,
            /// then clears the set.
            /// </summary>
            private HashSet<string> m_jointActors               = new HashSet<string>();

            // TutorialUtil
            private TutorialUtil m_tutorialUtil                 = null;
            /// <summary>
            /// Message box created for the current MessageBox row. A click on the screen calls
            /// __OnClickMsg, which ends the message. m_tutorialUtil exists only between
            /// ResourceLoad and ResourceUnload.
            /// </summary>
            private TutorialUtil.MessageBox m_msgBox            = null;

            // Action State
            private List<TalkAction> talkActionList             = new List<TalkAction>();

            /// <summary>
            /// Set when a FadingOutStart row is in the chain. Active then adds the talk fade
            /// instance with the same colour and alpha values as FadeOut but without a duration.
            /// </summary>
            private bool        m_isFadingOutStart              = false;
            /// <summary>
            /// Listener named by the latest VoidEffectOn row. A message whose listener equals it
            /// gets the voice effects on that actor. VoidEffectOff clears it.
            /// </summary>
            private string      _voidEffectTargetPlayer         = string.Empty;


            /// <summary>
            /// True between Active and Deactive. TalkStep_MESSAGE holds the first message until it
            /// becomes true, and IsEndActionCamera reports false while it is false.
            /// </summary>
            private bool        _active                         = false;


            /// <summary>
            /// The executor keeps this instance as the loader for talk-event sequence actions, so
            /// each constructed manager is registered as soon as it is created.
            /// </summary>
            public FieldTalkManager()
            {
                Zone.ZoneActionSequenceExecutor.Instance.AddBackgourdLoader(ActionInfo.Type.Sequence_TalkEvent, this);
            }



            /// <summary>
            /// The public setter lets outside code force a talk step. Update acts on whatever value
            /// it finds on its next call.
            /// </summary>
            public TalkStep step { get { return _step; } set { _step = value; } }
            private ResourceStep resourceStep { get { return _resourceStep; } set { _resourceStep = value; } }
            private CameraStep cameraStep { get { return _cameraStep; } set { _cameraStep = value; } }

            //改修向けアクセッサー
            public bool Skip { get; set; }

            /// <summary>
            /// Elapsed time of the current action or message. It is replaced with a new zero timer
            /// at each action and message start.
            /// </summary>
            public PreciseTime Timer
            {
                get { return timer; }
            }
            public bool IsFullScreen
            {
                get { return m_isFullScreen; }
            }
            public bool IsMogStandBy
            {
                get { return isMogStandBy; }
            }
            public bool IsSubTitle
            {
                get { return m_isSubtitle; }
            }

            public string CenterActorName
            {
                get { return centerActorName; }
            }

            /// <summary>
            /// Accepted only while the resource machine is idle (End). A second Load during a
            /// running event is dropped. It passes the action's first parameter to
            /// Api.SetTalkEvent, rearms a finished talk machine, and starts char spec loading on
            /// the next Update.
            /// </summary>
            public override void Load(int actionIndex)
            {
                if (resourceStep != ResourceStep.End)
                {
                    return;
                }
                ActionInfo action = Zone.ZoneActionSequenceExecutor.Instance.GetAction(actionIndex);
                Api.SetTalkEvent(action.GetElementAction().GetParameter1());
                InitStep();
                // CharSpecLoad reads talkSpec as it is at the next Update. An empty list issues no
                // loads and still moves on to ResourceLoad.
                resourceStep = ResourceStep.CharSpecLoad;
            }

            /// <summary>
            /// True only while a message is being shown or waited on. A chain that opens with, say,
            /// a 1-second FadeOut reports false during that second, and a chain with no message
            /// rows never reports true.
            /// </summary>
            public override bool IsLoaded(int actionIndex)
            {
                return ( step >= TalkStep.TalkStep_MESSAGE && step <= TalkStep.TalkStep_MESSAGE_WAIT );
            }

            /// <summary>
            /// Builds the GUI for the modes SetTalk chose: the menu mode, field status and
            /// billboard, the cinema message and controller for subtitles or a talk log otherwise,
            /// the choice widget, the letter GUI, and the opening fade. It relies on the flags
            /// already being set for this event.
            /// </summary>
            public override void Active(int actionIndex)
            {
                _active = true;

                Gui.Api.SetFieldMenuMode((GuiFieldMenu.Mode)(m_isFullScreen ? GuiFieldMenu.Mode.TalkFromFullScreen : GuiFieldMenu.Mode.TalkFromWindow), true);
                if (m_isFullScreen)
                {
                    Gui.Api.ShowHideFieldStatus(false);
                }
                else
                {
                    Gui.Api.ShowHideFieldStatus(true);
                }
                Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, "TopLevel");
                Gui.Api.ShowHideBillboard(false);


                if (m_isSubtitle)
                {
                    // In GDC mode no cinema controller or message is created even with subtitles.
                    // Text still goes through ShowCinemaMessage calls later.
                    if( !(App.Api.IsGDCMode()) )
                    {
                        Gui.Api.CreateCinemaController<GuiTalkCinemaControler>();
                        Gui.Api.CreateCinemaMessage<GuiTalkCinemaMessage>();
                    }
                }
                else
                {
                    Gui.Api.CreateTalkLog();
                    // In full-screen mode the talk log is moved with SetTalkLogPos(true); windowed
                    // mode keeps its default place.
                    if (m_isFullScreen)
                    {
                        Gui.Api.SetTalkLogPos(true);
                    }
                }
                Gui.Api.CreateCinemaChoice();
                if (hasLetterMessage)
                {
                    Gui.Api.CreateCinemaTerraBattleMessage();
                }
                if (m_isFadingOutStart)
                {
                    // Opens the event behind the talk fade instance. Later FadeIn rows, or
                    // TalkStep_EXIT, bring its alpha back down.
                    Gui.Api.AddFadeInstance(FieldTalkManager.c_TalkEventFadeName, FadeManager.FadeLayer.FadeLayer_Default, Color.black.r, Color.black.g, Color.black.b, 0.0f, 1.0f);
                }
            }

            /// <summary>
            /// Whatever step the talk is in, the next Update runs TalkStep_EXIT. That step clears
            /// the actor list, re-enables the talk icon, drops the fade and reaches END, which lets
            /// TalkStepEndWait unload.
            /// </summary>
            public override void Deactive(int actionIndex)
            {
                _active = false;
                step = TalkStep.TalkStep_EXIT;
            }

            /// <summary>
            /// Only a manager whose resources are loaded and held (EndRequestWait) reacts. Calling
            /// it during loading, for example in ResourceLoadWait, does nothing. Unloading itself
            /// starts once the talk machine reports END.
            /// </summary>
            public override void Unload(int actionIndex)
            {
                if (resourceStep != ResourceStep.EndRequestWait)
                {
                    return;
                }
                resourceStep = ResourceStep.TalkStepEndWait;
            }

            /// <summary>
            /// No work here; teardown runs through Deactive (talk machine) and Unload (resource
            /// machine).
            /// </summary>
            public override void End(int actionIndex)
            {
            }

            /// <summary>
            /// True once ResourceUnloadWait has seen every unload task finish, and also before the
            /// first Load, since the machine starts at End.
            /// </summary>
            public override bool IsUnloaded(int actionIndex)
            {
                return (resourceStep == ResourceStep.End);
            }

            /// <summary>
            /// The executor may move on only after Active, once the cinema controller and message
            /// report finished, and once the talk has passed actor deletion
            /// (ACTION_CAMERA_END_WAIT, EXIT or END).
            /// </summary>
            public override bool IsEndActionCamera(int actionIndex)
            {
                if (!_active)
                {
                    return false;
                }
                if (!Gui.Api.IsCinemaControllerFinish<GuiTalkCinemaControler>() || !Gui.Api.IsCinemaMessageFinish<GuiTalkCinemaMessage>())
                {
                    return false;
                }
                return (step >= TalkStep.TalkStep_ACTION_CAMERA_END_WAIT);
            }

            /// <summary>
            /// The same step test as IsEndActionCamera, without the _active and GUI checks.
            /// </summary>
            public override bool IsEndResource(int actionIndex)
            {
                return (step >= TalkStep.TalkStep_ACTION_CAMERA_END_WAIT);
            }


            /// <summary>
            /// Any resource of this action may be unloaded; no name is held back.
            /// </summary>
            public override bool IsUnloadable(int actionIndex, string resourceName)
            {
                return true; // unload-able resource type
            }

            /// <summary>
            /// The next action is requested under the same conditions as the end of the action
            /// camera.
            /// </summary>
            public override bool IsRequestNext(int actionIndex)
            {
                return IsEndActionCamera(actionIndex);
            }

            //改修向けアクセッサー
            public void InitStep()
            {
                // Only a finished event (END) is rearmed to NONE. A talk still in progress keeps
                // its step, so Load does not restart it midway.
                if (step != TalkStep.TalkStep_END)
                {
                    return;
                }
                step = TalkStep.TalkStep_NONE;
            }

            //改修向けアクセッサー
            public TalkStep GetStep()
            {
                return step;
            }

            //改修向けアクセッサー
            public ResourceStep GetResourceStep()
            {
                return resourceStep;
            }

            /// <summary>
            /// The flag is read in TalkStep_MESSAGE_WAIT and cleared when the next message starts,
            /// so a call ends only the message currently shown.
            /// </summary>
            public void SkipTalk()
            {
                if (!skipTalk)
                {
                    skipTalk = true;
                }
            }

            /// <summary>
            /// Lets a click on the letter GUI end the current message. It is false in events
            /// without a letter, or while the letter GUI product is absent.
            /// </summary>
            private bool isLetterSkip()
            {
                if (!hasLetterMessage)
                {
                    return false;
                }
                GuiCinemaTerraBattleMessage guiMessage = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
                return (guiMessage != null && guiMessage.IsClicked);
            }

            /// <summary>
            /// Relies on END being the last TalkStep value.
            /// </summary>
            public bool IsTalkEventEnd()
            {
                if (step >= TalkStep.TalkStep_END)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The talk stays in SELECTION until InitSelection is called with the chosen branch.
            /// </summary>
            public bool IsWaitingSelection()
            {
                return (step == TalkStep.TalkStep_SELECTION);
            }

            /// <summary>
            /// Front of the message queue. After a message ends, this is already the next message,
            /// while _currentTalkInfo still holds the one that just finished.
            /// </summary>
            public TalkInfo GetCurrentTalkInfo()
            {
                if (0 < talkInfoList.Count)
                {
                    return talkInfoList[0];
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Resolves a sheet name to a scene object. The echo, unless another echo exists, and
            /// other_fairy become the player's fairy name. With camera change, "_talk" is appended,
            /// so "echo" becomes fairy name + "_talk". Without camera change, "player" returns the
            /// live player, and other names are looked up as they are.
            /// </summary>
            public GameObject FindTalkActorGameObject(string talkActorName)
            {
                string name = talkActorName;
                if( (talkActorName == c_echoTalkName && !isOtherEchoExist) || (talkActorName == c_otherFairyTalkName) )
                {
                    name = Db.Api.GetPlayerFairyName();
                }
                // cameraが動く場合はSuffixをつける
                if (m_isCameraChange)
                {
                    name += c_suffix;
                }
                // cameraが動かない場合はplayerを返す
                else if (talkActorName == c_playerTalkName)
                {
                    return Api.GetPlayer();
                }
                return App.Api.FindChrGameObject(name);
            }

            /// <summary>
            /// Returns null until the first message has started.
            /// </summary>
            public GameObject FindCurrentTalkActor()
            {
                if (_currentTalkInfo == null)
                {
                    return null;
                }
                return FindTalkActorGameObject(_currentTalkInfo.talker);
            }

            /// <summary>
            /// Talk spot (pos[0]) of a registered actor. An unknown name returns Vector3.zero,
            /// which cannot be told apart from an actor placed at the origin.
            /// </summary>
            public Vector3 FindTalkActorLayoutPos(string name)
            {
                TalkActorInfo findInfo = _findTalkActor(name);
                if (findInfo != null)
                {
                    return findInfo.pos[0];
                }
                return Vector3.zero;
            }

            /// <summary>
            /// Breadth-first walk from talkName over next ids (column 09) and the selection
            /// branches (21, 23, 25, 27), visiting each id once and collecting the ItemSheet
            /// category of every talker, listener, looker and extra actor. It is static, so it can
            /// be called before any instance exists. Every reachable id has to exist in TextSheet3.
            /// </summary>
            public static string[] GetLoadResourceList(string talkName)
            {
                HashSet<string> resourceList = new HashSet<string>();
                HashSet<string> checkTargetList = new HashSet<string>();
                HashSet<string> checked_ = new HashSet<string>();

                checkTargetList.Add(talkName);
                while (0 < checkTargetList.Count)
                {
                    // HashSet.First gives no particular order, but the queue is drained until
                    // empty, so every reachable id is processed regardless.
                    string targetName = checkTargetList.First();
                    // The checked set makes a loop terminate. A chain A→B→A processes A and B once
                    // each, then finds A already checked and drops it.
                    if (!checked_.Contains(targetName))
                    {
                        DataSheet.TextSheet3.TextRecord talkDatasheet = DataSheet.TextSheet3.Find(targetName);
                        string talkerName = talkDatasheet.GetColumn02();
                        DataSheet.ItemSheet.ItemRecord chara04ElemTalker = DataSheet.ItemSheet.Find(talkerName);
                        if (chara04ElemTalker != null)
                        {
                            // The category stored in the talker's ItemSheet record is what
                            // CharSpecLoad later passes to LoadCharaSpec, not the talker name
                            // itself.
                            resourceList.Add(chara04ElemTalker.GetCategory());
                        }

                        string listenerName = talkDatasheet.GetColumn04();
                        DataSheet.ItemSheet.ItemRecord chara04ElemListener = DataSheet.ItemSheet.Find(listenerName);
                        if (chara04ElemListener != null)
                        {
                            resourceList.Add(chara04ElemListener.GetCategory());
                        }

                        string[] lookerNames = new string[] 
                        {
                            talkDatasheet.GetColumn31(), // Looker 1
                            talkDatasheet.GetColumn33(), // Looker 2
                            talkDatasheet.GetColumn35(), // Looker 3
                            talkDatasheet.GetColumn37(), // Actor 1
                            talkDatasheet.GetColumn40(), // Actor 2
                            talkDatasheet.GetColumn43(), // Actor 3
                            talkDatasheet.GetColumn46(), // Actor 4
                            talkDatasheet.GetColumn49()  // Actor 5
                        };
                        // Empty looker and actor slots are skipped, and names with no ItemSheet
                        // record add nothing.
                        foreach (string lookerName in lookerNames)
                        {
                            if (string.IsNullOrEmpty(lookerName))
                            {
                                continue;
                            }
                            DataSheet.ItemSheet.ItemRecord chara04ElemLooker = DataSheet.ItemSheet.Find(lookerName);
                            if (chara04ElemLooker != null)
                            {
                                resourceList.Add(chara04ElemLooker.GetCategory()); // for Looker
                            }
                        }

                        string nextTalkName = talkDatasheet.GetColumn09();
                        if (!string.IsNullOrEmpty(nextTalkName))
                        {
                            checkTargetList.Add(nextTalkName);
                        }

                        // For a Selection row, every non-empty branch target is queued too, so
                        // specs for all possible answers are loaded up front.
                        if (talkDatasheet.GetColumn12() == (int)TalkActionType.Selection)
                        {
                            string[] seNames = new string[]
                            {
                                talkDatasheet.GetColumn21(),
                                talkDatasheet.GetColumn23(),
                                talkDatasheet.GetColumn25(),
                                talkDatasheet.GetColumn27()
                            };
                            foreach (string seName in seNames)
                            {
                                if (!string.IsNullOrEmpty(seName))
                                {
                                    checkTargetList.Add(seName);
                                }
                            }
                        }
                    }
                    // Removal and marking happen for checked ids as well, which guarantees the
                    // queue shrinks on every pass.
                    checkTargetList.Remove(targetName);
                    checked_.Add(targetName);
                }
                // Removes a category equal to the voice name, the empty string and "system", so
                // none of them reaches the loader. CharSpecLoad also skips "system".
                resourceList.Remove(c_voiceTalkName); //ボイスは不要
                resourceList.Remove(string.Empty);
                resourceList.Remove("system");
                return resourceList.ToArray();
            }

            /// <summary>
            /// Registers a participant once by name. Invisible and voice names are ignored. A
            /// repeat with mainActor true promotes the existing entry and keeps its first
            /// posDataId. Adding the echo while isOtherEchoExist also adds other_fairy at
            /// "point_other_fairy" as a non-main actor.
            /// </summary>
            private void _addTalkActor(string name, string posDataId = "", bool mainActor = true)
            {
                // 見えないキャラならば登録しない
                if (name.StartsWith(c_invisible_prefix))
                {
                    return;
                }
                // voiceキャラは登録しない
                if (name == c_voiceTalkName)
                {
                    return;
                }
                bool addFlag = true;
                foreach (TalkActorInfo it in talkActorList)
                {
                    if (it.name == name)
                    {
                        addFlag = false;
                        if (mainActor)
                        {
                            it.bMainActor = true;
                        }
                        break;
                    }
                }
                if (addFlag)
                {
                    talkActorList.Add(new TalkActorInfo(name, posDataId, mainActor));
                    if (name == c_echoTalkName && isOtherEchoExist)
                    {
                        talkActorList.Add(new TalkActorInfo(c_otherFairyTalkName, "point_other_fairy", false));
                    }
                }
            }

            /// <summary>
            /// Linear scan; the list holds each name at most once because _addTalkActor
            /// deduplicates.
            /// </summary>
            private bool _isTalkActorExist(string name)
            {
                bool isExist = false;
                foreach (TalkActorInfo it in talkActorList)
                {
                    if (it.name == name)
                    {
                        isExist = true;
                        break;
                    }
                }
                return isExist;
            }

            /// <summary>
            /// Returns the single entry for the name, or null. Callers such as the join and leave
            /// handling skip their work on null.
            /// </summary>
            private TalkActorInfo _findTalkActor(string name)
            {
                foreach (TalkActorInfo it in talkActorList)
                {
                    if (it.name == name)
                    {
                        return it;
                    }
                }
                return null;
            }

            /// <summary>
            /// Casts straight down from height 10 above the point's x and z for up to 100 units,
            /// against the "Phy Bg" layer only, and returns the hit point. For (3, 0.5, 4) over
            /// ground at 1.2 it returns (3, 1.2, 4). With no hit in that span the input comes back
            /// unchanged.
            /// </summary>
            private Vector3 _getRayCastGroundPos(Vector3 originPos)
            {
                Ray ray = new Ray(new Vector3(originPos.x, 10.0f, originPos.z), Vector3.down);
                RaycastHit hit = new RaycastHit();
                int layerMask = 1 << LayerMask.NameToLayer("Phy Bg");
                if (Physics.Raycast(ray, out hit, 100.0f, layerMask))
                {
                    return hit.point;
                }
                return originPos;
            }

            /// <summary>
            /// Called with the chosen branch id. It rebuilds the action and message queues from
            /// that id, which drops whatever remained of the old chain, hides the choice, shows the
            /// subtitle controller again, and resumes at ACTION_EXEC. The actor list is kept, since
            /// SetTalk already walked every branch.
            /// </summary>
            public void InitSelection(string talkId)
            {
                // トーク情報ビルド
                BuildTalkActionList(talkId);

                // 選択枝非表示
                Gui.Api.HideCinemaChoice();

                // Subtitleの時はControl再表示
                if (m_isSubtitle)
                {
                    GuiTalkCinemaControler guiControl = GuiManager.Instance.GetProduct<GuiTalkCinemaControler>();
                    if (guiControl != null)
                    {
                        Gui.Util.SetActive(guiControl.gameObject, true);
                    }
                }

                _step = TalkStep.TalkStep_ACTION_EXEC;
            }

            /// <summary>
            /// Follows the linear chain from talkId through column 09 until it is empty. It makes
            /// one TalkAction per row and a TalkInfo per message-like row, carries join and leave
            /// rows onto the next message, and turns pages between OpenLetter and CloseLetter into
            /// letter actions. Selection rows are not followed here; the choice resumes through
            /// InitSelection. The result is handed to the camera controller's BuildTalkChain.
            /// </summary>
            public void BuildTalkActionList(string talkId)
            {
                talkInfoList.Clear();
                talkActionList.Clear();

                // Names from JoinTalk and LeaveTalk rows since the last message. The next message
                // reads them for its camera choice and its joining or leaving flags, then clears
                // them.
                HashSet<string> joinNames = new HashSet<string>();
                HashSet<string> leaveNames = new HashSet<string>();

                bool latestHasVoice = true;
                // True from an OpenLetter row until a CloseLetter row. Message rows in that span
                // become DisplayLetter pages.
                bool hasLetter = false;
                // Lets a NoChange message copy lip sync from the message before it.
                TalkInfo prevTalkInfo = null;

                string nextTalkId = talkId;
                do
                {
                    DataSheet.TextSheet3.TextRecord talkDatasheet = DataSheet.TextSheet3.Find(nextTalkId);

                    TalkAction talkAction = new TalkAction();
                    talkActionList.Add(talkAction);
                    // Column 12 is the action type and column 13 its wait in seconds. The action
                    // is appended before it is inspected, so the letter handling below can address
                    // it as the last element.
                    talkAction.type = (TalkActionType)talkDatasheet.GetColumn12();
                    talkAction.timer = talkDatasheet.GetColumn13();

                    switch (talkAction.type)
                    {
                        case TalkActionType.AutoTalk:
                        case TalkActionType.AutoCameraOnly:
                        case TalkActionType.OpenLetter:
                        case TalkActionType.MessageBox:
                            {
                                string talker = talkDatasheet.GetColumn02();
                                string listener = talkDatasheet.GetColumn04();

                                TalkInfo talkInfo = new TalkInfo();
                                talkInfo.talkId = nextTalkId;
                                talkInfo.talker = talker;
                                talkInfo.listener = listener;
                                talkInfo.lipSync = true;
                                talkInfo.isJoining = false;
                                talkInfo.isLeaving = false;

                                DatasheetCameraType talkCamType = (DatasheetCameraType)talkDatasheet.GetColumn14();
                                switch (talkCamType)
                                {
                                    case DatasheetCameraType.NoChange:
                                        //[リップシンク処理]
                                        //直前トークアクターが存在し、ボイスアクタでない最終会話者=発話者が変わっていない場合、前メッセージより口パク情報を引き継ぐ
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_NO_CHANGE;
                                        // Copies only when the same talker continues and the
                                        // previous message was not a voice message. A monologue by
                                        // A (lip sync off) followed by a NoChange line by A also
                                        // gets lip sync off.
                                        if (prevTalkInfo != null && talkInfo.talker == prevTalkInfo.talker && !prevTalkInfo.voiceSpeak)
                                        {
                                            talkInfo.lipSync = prevTalkInfo.lipSync;
                                        }
                                        break;
                                    case DatasheetCameraType.Perspective:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_PERSPECTIVE;
                                        break;
                                    case DatasheetCameraType.Monologue:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_MONOLOGUE;
                                        talkInfo.lipSync = false;
                                        break;
                                    case DatasheetCameraType.JoinTalk:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_JOIN_TALK;
                                        break;
                                    case DatasheetCameraType.LeaveTalk:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_LEAVE_TALK;
                                        break;
                                    case DatasheetCameraType.Walking:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_WALKING;
                                        break;
                                    case DatasheetCameraType.LongShot:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_LONGSHOT;
                                        break;
                                    case DatasheetCameraType.BustUp:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_BUSTUP;
                                        break;
                                    case DatasheetCameraType.Letter:
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_LETTER;
                                        break;
                                    // Auto picks JOIN_TALK after a join row, LEAVE_TALK after a
                                    // leave row, and otherwise leaves camera_type at its default
                                    // with autoCamera set. Join wins when both occurred.
                                    case DatasheetCameraType.Auto:
                                        if (0 < joinNames.Count)
                                        {
                                            talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_JOIN_TALK;
                                        }
                                        else if (0 < leaveNames.Count)
                                        {
                                            talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_LEAVE_TALK;
                                        }
                                        else
                                        {
                                            talkInfo.autoCamera = true;
                                        }
                                        break;
                                }

                                // The flags are set before the lists are cleared, so each join or
                                // leave group affects exactly one following message.
                                if (0 < joinNames.Count)
                                {
                                    talkInfo.isJoining = true;
                                }
                                if (0 < leaveNames.Count)
                                {
                                    talkInfo.isLeaving = true;
                                }
                                joinNames.Clear();
                                leaveNames.Clear();

                                // Checked in order: a voice talker, then a voice listener, then an
                                // invisible talker. In each case the center actor becomes the
                                // talker and the listener is emptied. The voice talker also gets
                                // the voice effect and no lip sync, and the invisible one no lip
                                // sync.
                                if (talker == c_voiceTalkName)
                                {
                                    talkInfo.voiceSpeak = true;
                                    talkInfo.talker = centerActorName;
                                    talkInfo.listener = string.Empty;
                                    talkInfo.lipSync = false;
                                }
                                else if (listener == c_voiceTalkName)
                                {
                                    talkInfo.talker = centerActorName;
                                    talkInfo.listener = string.Empty;
                                }
                                else if (talker.StartsWith(c_invisible_prefix))
                                {
                                    talkInfo.talker = centerActorName;
                                    talkInfo.listener = string.Empty;
                                    talkInfo.lipSync = false;
                                }

                                // looker
                                string[] lookerNames = new string[] 
                                {
                                    talkDatasheet.GetColumn31(), // Looker 1
                                    talkDatasheet.GetColumn33(), // Looker 2
                                    talkDatasheet.GetColumn35(), // Looker 3
                                    talkDatasheet.GetColumn37(), // Actor 1
                                    talkDatasheet.GetColumn40(), // Actor 2
                                    talkDatasheet.GetColumn43(), // Actor 3
                                    talkDatasheet.GetColumn46(), // Actor 4
                                    talkDatasheet.GetColumn49()  // Actor 5
                                };
                                // Motion columns pair with the looker and actor columns by index:
                                // looker 1 with 32, actor 2 (column 40) with 42, and so on. A pair
                                // is skipped when either side is empty.
                                string[] motionNames = new string[] 
                                {
                                    talkDatasheet.GetColumn32(), // MotionName1
                                    talkDatasheet.GetColumn34(), // MotionName2
                                    talkDatasheet.GetColumn36(), // MotionName3
                                    talkDatasheet.GetColumn39(), // MotionName4
                                    talkDatasheet.GetColumn42(), // MotionName5
                                    talkDatasheet.GetColumn45(), // MotionName6
                                    talkDatasheet.GetColumn48(), // MotionName7
                                    talkDatasheet.GetColumn51()  // MotionName8
                                };
                                for (int i = 0; i < lookerNames.Length; ++i)
                                {
                                    if (string.IsNullOrEmpty(lookerNames[i]) ||
                                        string.IsNullOrEmpty(motionNames[i]))
                                    {
                                        continue;
                                    }
                                    LookerAction lookerAction;
                                    lookerAction.actorName = lookerNames[i];
                                    lookerAction.motionName = motionNames[i];
                                    talkInfo.lookerActions.Add(lookerAction);
                                }

                                // An OpenLetter row marks the event as having a letter. It forces
                                // the letter camera when the camera column is Auto, and replaces
                                // its wait with the resident "talkev_letterCameraSwichTime" (0.5 s
                                // by default).
                                if (talkAction.type == TalkActionType.OpenLetter)
                                {
                                    hasLetterMessage = true;
                                    hasLetter = true;
                                    if (talkCamType == DatasheetCameraType.Auto)
                                    {
                                        talkInfo.camera_type = TalkCameraController.TalkCameraType.TalkCamera_LETTER;
                                    }
                                    talkAction.timer = Api.GetResidentFloat("talkev_letterCameraSwichTime", 0.5f);
                                }
                                // Rows [OpenLetter, AutoTalk p1, AutoTalk p2, CloseLetter] become
                                // [OpenLetter, FadeInLetter, DisplayLetter p1, TurnLetter,
                                // DisplayLetter p2, CloseLetter]. The first page gets a background
                                // fade-in, and each later page gets a TurnLetter, depending on
                                // whether the action before it is already a DisplayLetter. The
                                // page text id is column 06.
                                if (hasLetter && (talkAction.type != TalkActionType.OpenLetter))
                                {
                                    TalkAction letterAction = new TalkAction();
                                    talkInfo.lipSync = false;
                                    letterAction.type = TalkActionType.TurnLetter;
                                    if (talkActionList[talkActionList.Count - 2].type != TalkActionType.DisplayLetter)
                                    {
                                        hasLetter = true;
                                        letterAction.type = TalkActionType.FadeInLetter;
                                        letterAction.timer = Api.GetResidentFloat("talkev_fadeInTimeBeforeLetter", letterBgFadeInTime);
                                    }
                                    talkActionList.Insert(talkActionList.Count - 1, letterAction);
                                    talkAction.arg1 = talkDatasheet.GetColumn06();
                                    talkAction.type = TalkActionType.DisplayLetter;
                                }
                                // Message box rows show text in a tutorial box, so the talker's
                                // mouth stays still.
                                if (talkAction.type == TalkActionType.MessageBox)
                                {
                                    talkInfo.lipSync = false;
                                }

                                talkInfoList.Add(talkInfo);
                                latestHasVoice = talkInfo.lipSync;
                                prevTalkInfo = talkInfo;
                            }
                            break;
                        case TalkActionType.Walking:
                            break;

                        // arg1 is the joiner (column 02) and arg2 the actor both turn their heads
                        // to (column 04).
                        case TalkActionType.JoinTalk:
                            talkAction.arg1 = talkDatasheet.GetColumn02();
                            talkAction.arg2 = talkDatasheet.GetColumn04();
                            joinNames.Add(talkAction.arg1);
                            break;
                        case TalkActionType.LeaveTalk:
                            talkAction.arg1 = talkDatasheet.GetColumn02();
                            talkAction.arg2 = talkDatasheet.GetColumn04();
                            leaveNames.Add(talkAction.arg1);
                            break;
                        case TalkActionType.HideActor:
                        case TalkActionType.ShowActor:
                            talkAction.arg1 = talkDatasheet.GetColumn02();
                            talkAction.arg2 = talkDatasheet.GetColumn04();
                            break;
                        case TalkActionType.DoNothing:
                            break;
                                          
                        case TalkActionType.FadeIn:
                            break;
                        case TalkActionType.FadeOut:
                            break;

                        case TalkActionType.PlayBgm:
                            talkAction.arg1 = talkDatasheet.GetColumn17();
                            break;
                        case TalkActionType.PlaySe:
                            talkAction.arg1 = talkDatasheet.GetColumn18();
                            talkAction.arg2 = talkDatasheet.GetColumn19();
                            // arg1 is the pack and arg2 the SE. Only the first pack other than
                            // "Resident" becomes the event sound pack loaded in ResourceLoad.
                            if (talkAction.arg1 != "Resident" && string.IsNullOrEmpty(_talkEventSoundPack))
                            {
                                _talkEventSoundPack = talkAction.arg1;
                            }
                            break;
                        case TalkActionType.StopBgm:
                            break;

                        // The row's own key, which ShowCinemaChoice uses to look up the choices.
                        case TalkActionType.Selection:
                            talkAction.arg1 = talkDatasheet.GetKey();
                            break;

                        case TalkActionType.HazyEffectOn:
                        case TalkActionType.HazyEffectOff:
                        case TalkActionType.TalkerDisappear:
                        case TalkActionType.VoidEffectOn:
                        case TalkActionType.VoidEffectOff:
                            talkAction.arg1 = talkDatasheet.GetColumn02(); // talkerName
                            talkAction.arg2 = talkDatasheet.GetColumn04(); // listenerName
                            break;

                        // Its wait becomes the background fade-back time, and it ends the letter
                        // span, so message rows after it are plain messages again.
                        case TalkActionType.CloseLetter:
                            talkAction.timer = Api.GetResidentFloat("talkev_fadeOutTimeBeforeLetter", letterBgFadeOutTime);
                            hasLetter = false;
                            break;
                        case TalkActionType.TurnLetter:
                            break;

                        // Forces the event sound pack to "Resident", replacing any pack recorded
                        // from an earlier PlaySe row, because the thunder SE comes from that pack.
                        case TalkActionType.Lightning:
                            _talkEventSoundPack = "Resident";
                            talkAction.timer = talkDatasheet.GetColumn13();
                            break;
                        
                        case TalkActionType.StartWarn:
                        case TalkActionType.EndWarn:
                            talkAction.arg1 = talkDatasheet.GetColumn02();// talkerName
                            break;

                        // Only flags the event. Active applies the opening fade, and Update does
                        // nothing for this action type.
                        case TalkActionType.FadingOutStart:
                            m_isFadingOutStart = true;
                            break;
                        default:
                            break;
                    }

                    // An empty next id ends the chain, and this row is its last action.
                    nextTalkId = talkDatasheet.GetColumn09(); // nextTalkId
                    if (nextTalkId == string.Empty)
                    {
                        break;
                    }

                } while (true);

                // チェーン基本設定
                talkCameraController.BuildTalkChain(talkInfoList);
            }

            /// <summary>
            /// Prepares a talk id: clears the spec, actor and joint lists, returns early if the id
            /// is unknown, loads the spec list, reads the event-wide modes from the first row,
            /// walks the chain and all branches to register actors, picks a layout by slot count,
            /// and computes every actor's positions. In test play modes it also restarts loading.
            /// </summary>
            public void SetTalk(string talkId)
            {
                talkSpec.Clear();
                talkActorList.Clear();
                m_jointActors.Clear();

                // 読込対象アクター情報ビルド
                if (DataSheet.TextSheet3.Find(talkId) == null)
                {
                    return;
                }
                talkSpec.AddRange(FieldTalkManager.GetLoadResourceList(talkId));

                bool isDefaultFairy = true;

                isOtherEchoExist = false;
                DataSheet.HashedSheet.HashedRecord elem =
                    Db.Api.GetEquipmentDatasheetElem(Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false);
                // A fairy whose slot is not 1 is not the default one. Its presence makes a named
                // echo in the chain count as another echo, and the default echo spec is added to
                // the load list.
                if (elem != null && elem.GetSlot() != 1)
                {
                    isDefaultFairy = false;
                    talkSpec.Add(Db.Api.GetDefaultEco(false));
                }

                // トークアクター情報ビルド
                // dataからつくる初期アクター(プレイヤー)
                centerActorName = c_playerTalkName;

                DataSheet.TextSheet3.TextRecord talkDatasheet = DataSheet.TextSheet3.Find(talkId);
                // Modes come from the first row only and hold for the whole event, including
                // branches reached later.
                m_isFullScreen = (talkDatasheet.GetColumn11() == 0) ? false : true;
                m_isSubtitle = (talkDatasheet.GetColumn10() == 0) ? false : true;
                m_isCameraChange = (talkDatasheet.GetColumn14() == (int)DatasheetCameraType.NoChange) ? false : true;
                m_isWalking = (talkDatasheet.GetColumn12() == (int)TalkActionType.Walking);
                m_isFadingOutStart = false;

                // Column 15 (cutscene) takes priority over column 16 (position marker).
                if (!string.IsNullOrEmpty(talkDatasheet.GetColumn15()))
                {
                    startTypeTarget = talkDatasheet.GetColumn15();
                    startType = StartType.CutScene;
                }
                else if (!string.IsNullOrEmpty(talkDatasheet.GetColumn16()))
                {
                    startTypeTarget = talkDatasheet.GetColumn16();
                    startType = StartType.PositionMarker;
                }
                else
                {
                    startTypeTarget = string.Empty;
                    startType = StartType.Normal;
                }

                // Default sound region. The first voice row with a non-zero region in column 08
                // overrides it.
                _soundRefRegion = Db.Api.GetRegion();

                List<string> joinNames = new List<string>();
                List<string> leaveNames = new List<string>();

                HashSet<string> checkTargetList = new HashSet<string>();
                HashSet<string> checked_ = new HashSet<string>();

                checkTargetList.Add(talkId);
                while (0 < checkTargetList.Count)
                {
                    string targetName = checkTargetList.First();
                    if (!checked_.Contains(targetName))
                    {
                        DataSheet.TextSheet3.TextRecord talkDatasheet2 = DataSheet.TextSheet3.Find(targetName);
                        string talker = talkDatasheet2.GetColumn02();
                        string listener = talkDatasheet2.GetColumn04();
                        // Only the first voice resource found sets the pack. The name stays set
                        // until ResourceUnloadWait clears it, so a second SetTalk before unloading
                        // keeps the earlier name.
                        if (string.IsNullOrEmpty(_voicePackName))
                        {
                            string voiceResourceName = talkDatasheet2.GetColumn07();
                            int voiceRegion = talkDatasheet2.GetColumn08();
                            if (!string.IsNullOrEmpty(voiceResourceName))
                            {
                                string[] tokenList = voiceResourceName.Split('_');
                                _voicePackName = tokenList[0] + "_" + tokenList[1] + "Voice";
                                _voicePackFileName = tokenList[0] + "_" + tokenList[1];

                                if (voiceRegion != 0)
                                {
                                    _soundRefRegion = voiceRegion;
                                }
                            }
                        }

                        // The echo appearing as talker, listener, looker or extra actor with a
                        // non-default fairy turns on isOtherEchoExist.
                        if (talker == c_echoTalkName || listener == c_echoTalkName)
                        {
                            if (!isDefaultFairy)
                            {
                                isOtherEchoExist = true;
                            }
                        }

                        // Only names with an ItemSheet record become actors, so names without a
                        // record (for example ones used only for redirection) are left out.
                        if (DataSheet.ItemSheet.Find(talker) != null)
                        {
                            _addTalkActor(talker, string.Empty, true);
                        }
                        if (DataSheet.ItemSheet.Find(listener) != null) //listener
                        {
                            _addTalkActor(listener, string.Empty, true);
                        }

                        string[] lookerNames = new string[] 
                        {
                            talkDatasheet2.GetColumn31(), // Looker 1
                            talkDatasheet2.GetColumn33(), // Looker 2
                            talkDatasheet2.GetColumn35(), // Looker 3
                        };
                        // The three looker columns register main actors. The five actor columns
                        // below register extras, and only when a position id is also given.
                        foreach (string lookerName in lookerNames)
                        {
                            if (DataSheet.ItemSheet.Find(lookerName) != null)
                            {
                                if (lookerName == c_echoTalkName && !isDefaultFairy)
                                {
                                    isOtherEchoExist = true;
                                }
                                _addTalkActor(lookerName, string.Empty, true);
                            }
                        }

                        string[] actorNames = new string[]
                        {
                            talkDatasheet2.GetColumn37(), // Actor 1
                            talkDatasheet2.GetColumn40(), // Actor 2
                            talkDatasheet2.GetColumn43(), // Actor 3
                            talkDatasheet2.GetColumn46(), // Actor 4
                            talkDatasheet2.GetColumn49(), // Actor 5
                        };
                        string[] actorPos = new string[]
                        {
                            talkDatasheet2.GetColumn38(), // Actor1 Pos
                            talkDatasheet2.GetColumn41(), // Actor2 Pos
                            talkDatasheet2.GetColumn44(), // Actor3 Pos
                            talkDatasheet2.GetColumn47(), // Actor4 Pos
                            talkDatasheet2.GetColumn50(), // Actor5 Pos
                        };
                        for (int tt = 0; tt < actorNames.Length; ++tt)
                        {
                            if (string.IsNullOrEmpty(actorNames[tt]) || 
                                DataSheet.ItemSheet.Find(actorNames[tt]) == null ||
                                string.IsNullOrEmpty(actorPos[tt]))
                            {
                                continue;
                            }
                            if (actorNames[tt] == c_echoTalkName && !isDefaultFairy)
                            {
                                isOtherEchoExist = true;
                            }
                            _addTalkActor(actorNames[tt], actorPos[tt], false);
                        }

                        // Whichever of join or leave is seen first for an actor wins. A join row
                        // followed by a leave row leaves bJoin set and bLeave clear. Actors not
                        // registered are skipped.
                        TalkActionType talkType = (TalkActionType)talkDatasheet2.GetColumn12(); // talkType
                        if (talkType == TalkActionType.JoinTalk)
                        {
                            joinNames.Add(talker);
                            TalkActorInfo actorInfo = _findTalkActor(talker);
                            if (actorInfo != null && !actorInfo.bLeave)
                            {
                                actorInfo.bJoin = true;
                            }
                        }
                        else if (talkType == TalkActionType.LeaveTalk)
                        {
                            leaveNames.Add(talker);
                            TalkActorInfo actorInfo = _findTalkActor(talker);
                            if (actorInfo != null && !actorInfo.bJoin)
                            {
                                actorInfo.bLeave = true;
                            }
                        }
                        else if (talkType == TalkActionType.SetCenterActor)
                        {
                            centerActorName = talker;
                        }

                        // 次ページ情報登録
                        string nextId = talkDatasheet2.GetColumn09();
                        if (!string.IsNullOrEmpty(nextId))
                        {
                            checkTargetList.Add(nextId);
                        }

                        // Branch rows are walked too, so actors and voice packs of every possible
                        // answer are registered.
                        if (talkType == TalkActionType.Selection)
                        {
                            string[] seNames = new string[]
                            {
                                talkDatasheet2.GetColumn21(),
                                talkDatasheet2.GetColumn23(),
                                talkDatasheet2.GetColumn25(),
                                talkDatasheet2.GetColumn27()
                            };
                            foreach (string seName in seNames)
                            {
                                if (!string.IsNullOrEmpty(seName))
                                {
                                    checkTargetList.Add(seName);
                                }
                            }
                        }
                    }
                    checkTargetList.Remove(targetName);
                    checked_.Add(targetName);
                }

                // playerが居たらechoをつける
                bool playerIsSingle = false;
                playerExist = false;
                // Finds the player entry. The player counts as alone if it was the only actor
                // before the echo is added, and with the fairy-friend story flag set the echo
                // joins as a main actor.
                foreach (TalkActorInfo actor in talkActorList)
                {
                    if (actor.name == c_playerTalkName)
                    {
                        playerExist = true;
                        if (talkActorList.Count == 1)
                        {
                            playerIsSingle = true;
                        }
                        // エコーを登場させる
                        if (Db.Api.IsStoryFlagFairyFriend())
                        {
                            _addTalkActor(c_echoTalkName, string.Empty, true);
                        }

                        break;
                    }
                }

                // トーク情報ビルド
                BuildTalkActionList(talkId);

                // 位置取り設定

                // プレイヤーを基準として、他の位置を決める
                GameObject player = Api.GetPlayer();
                Character charaPlayer = player.GetComponent<Character>();

                // Slots = main actors, minus the center actor, minus the echo or mog when either
                // takes a standby point. For player, A, echo and mog: 4, then 3, then 2 (echo
                // standby), then 1 (mog standby), so "layout_0001_01" is used and A gets the first
                // slot.
                int posCount = talkActorList.Count(e => e.bMainActor == true);

                isMogStandBy = false;
                isEchoStandBy = false;

                // プレイヤーはトークの変数を使わないので除く
                if (_isTalkActorExist(centerActorName))
                {
                    posCount--;
                }

                // ECOがいたらとりあえず余分に登録
                if (_isTalkActorExist(c_echoTalkName))
                {
                    // With only one slot left, the echo keeps it, unless the player is alone. In
                    // that case the echo is still marked standby but no slot is freed.
                    if (posCount > 1)
                    {
                        posCount--;
                        isEchoStandBy = true;
                    }
                    else if (playerIsSingle)
                    {
                        isEchoStandBy = true;
                    }
                }

                // MOGがいたら余分に登録
                if (_isTalkActorExist(c_mogTalkName))
                {
                    if (posCount > 1)
                    {
                        posCount--;
                        isMogStandBy = true;
                    }
                    else if (playerIsSingle)
                    {
                        isMogStandBy = true;
                    }
                }

                // layoutかlaymv
                string layoutStr = m_isWalking ? "laymv" : "layout";
                // The count is zero-padded to four digits, so 2 slots give "layout_0002_01", or
                // "laymv_0002_01" for a walking talk.
                string layoutDatasheetId = layoutStr + "_" + posCount.ToString("D4") + "_01";
                DataSheet.ItemSheet5.ItemRecord layoutDatasheet = DataSheet.ItemSheet5.Find(layoutDatasheetId);
                // Without a matching layout record no position is computed, and every actor keeps
                // zero positions and rotation.
                if (layoutDatasheet != null)
                {
                    // Default origin is the player's position and local rotation. The start-type
                    // and layout rules below may replace it.
                    Vector3 start = player.transform.position;
                    Vector3 dir = player.transform.localEulerAngles;
                    // Record named by the layout title. Values 1, 3 and 4 give an optional talk
                    // start point and yaw, and values 5 to 8 give the center actor's join and
                    // leave offsets.
                    DataSheet.StatSheet4.StatRecord pointPos =
                        DataSheet.StatSheet4.Find(layoutDatasheet.GetTitle());

                    // Up to four position ids for the ordinary actors, handed out in list order to
                    // actors that are not the center actor, echo, mog or other_fairy and have no
                    // posDataId of their own.
                    string[] talkActorDataStringName = new string[4]
                    {
                        layoutDatasheet.GetIconPath(),
                        layoutDatasheet.GetTooltip(),
                        layoutDatasheet.GetCategory(),
                        layoutDatasheet.GetNotes(),
                    };

                    // The foothold root is used only when the foothold sequence currently has an
                    // action; otherwise marker-based starts fall back to the player.
                    GameObject footHold = null;
                    if (Zone.ZoneFootHoldSequenceExecutor._i.GetAction() != null)
                    {
                        string resName = Zone.ZoneFootHoldSequenceExecutor._i.GetAction().GetElementAction().GetParameter1();
                        footHold = Script.Resident.footHoldRootObject;
                    }
                    // Both markers are needed for a walking talk to use its own route; with either
                    // missing the layout-based walk is kept.
                    PositionMarkerManager.SRT startMarker = Api.FindPositionMarker("MoveStart");
                    PositionMarkerManager.SRT endMarker = Api.FindPositionMarker("MoveEnd");

                    // 開始位置調整
                    // 開始位置マーカーの情報でスタート位置上書き
                    if ((startType == StartType.PositionMarker) && (footHold != null))
                    {
                        // A child transform under the foothold root takes priority over a
                        // position-marker entry of the same name.
                        Transform posMarker = footHold.transform.FindChild(startTypeTarget);
                        PositionMarkerManager.SRT srt = Api.FindPositionMarker(startTypeTarget);
                        if (posMarker != null)
                        {
                            start = posMarker.position;
                            dir = posMarker.localEulerAngles;
                        }
                        else if (srt != null)
                        {
                            start = srt.position;
                            dir = srt.rot.eulerAngles;
                        }
                    }

                    // Walkingで開始マーカーと終了マーカーが両方あったら指定のものを使う
                    if (m_isWalking)
                    {
                        // The walk starts at MoveStart, and the event faces from it toward
                        // MoveEnd.
                        if (startMarker != null && endMarker != null)
                        {
                            start = startMarker.position;
                            dir = Quaternion.LookRotation(endMarker.position - startMarker.position, Vector3.up).eulerAngles;
                        }
                    }
                    else
                    {
                        // Talker位置は、トーク開始地点(有効指定されていれば)にあわせる
                        if (layoutDatasheet.GetLevel() > 0 && pointPos != null)
                        {
                            Vector3 humanPosition = new Vector3(pointPos.GetValue1(), 0, pointPos.GetValue3());

                            // 接地点取得
                            Ray ray = new Ray(new Vector3(humanPosition.x, 10.0f, humanPosition.z), Vector3.down);
                            RaycastHit hit = new RaycastHit();
                            int layerMask = 1 << LayerMask.NameToLayer("Phy Bg");
                            if (Physics.Raycast(ray, out hit, 100.0f, layerMask))
                            {
                                humanPosition = hit.point;
                            }

                            start = humanPosition;
                            dir = new Vector3(0, pointPos.GetValue4(), 0);
                        }
                    }

                    int idx = 0;
                    foreach (TalkActorInfo actorInfo in talkActorList)
                    {
                        // Cutscene placement uses the child "<target>_<actor>" under the foothold
                        // root. Target "cs01" and actor "mog" look for "cs01_mog". All three
                        // points are set to it, so such actors do not walk in or out. Actors with
                        // no such child keep zero positions.
                        if (startType == StartType.CutScene)
                        {
                            if (footHold != null)
                            {
                                string srchName = startTypeTarget + "_" + actorInfo.name;
                                Transform posMarker = footHold.transform.FindChild(srchName);
                                if (posMarker != null)
                                {
                                    actorInfo.pos[0] = posMarker.position;
                                    actorInfo.pos[1] = posMarker.position;
                                    actorInfo.pos[2] = posMarker.position;
                                    actorInfo.rot = posMarker.localEulerAngles;
                                }
                            }
                        }
                        else if (actorInfo.name == centerActorName)
                        {
                            // The center actor stands on the origin. Its entry and exit points are
                            // offsets rotated by the origin yaw: with yaw 90, an offset (0, 0, 2)
                            // lands 2 units along world +x. Only those two points are
                            // ground-snapped.
                            actorInfo.pos[0] = start;
                            actorInfo.pos[1] = Quaternion.Euler(dir) * new Vector3(pointPos.GetValue5(), 0, pointPos.GetValue6()) + start;
                            actorInfo.pos[2] = Quaternion.Euler(dir) * new Vector3(pointPos.GetValue7(), 0, pointPos.GetValue8()) + start;
                            actorInfo.rot = dir;

                            // 接地位置調整
                            for (int i = 1; i < actorInfo.pos.Length; ++i)
                            {
                                actorInfo.pos[i] = _getRayCastGroundPos(actorInfo.pos[i]);
                            }

                            // For walking, the end marker replaces the exit point directly,
                            // without ground snapping.
                            if (m_isWalking)
                            {
                                if (endMarker != null)
                                {
                                    actorInfo.pos[2] = endMarker.position;
                                }
                            }
                        }
                        else
                        {
                            string posName = string.Empty;
                            bool useDir = true;

                            // other_fairy keeps the yaw from its point data instead of turning
                            // toward the origin.
                            if (actorInfo.name == c_otherFairyTalkName)
                            {
                                useDir = false;
                            }
                            if (!string.IsNullOrEmpty(actorInfo.posDataId))
                            {
                                posName = actorInfo.posDataId;
                            }
                            else if (actorInfo.name == c_echoTalkName)
                            {
                                // A standby echo, or any echo in a walking talk, goes to its
                                // standby point with the data yaw. Otherwise it stands in front
                                // and faces the origin.
                                if (isEchoStandBy || m_isWalking)
                                {
                                    posName = "point_echo_0";
                                    useDir = false;
                                }
                                else
                                {
                                    posName = "point_echo_front";
                                }
                            }
                            else if (actorInfo.name.StartsWith(c_otherEcho_prefix))
                            {
                                posName = "point_echo_front";
                            }
                            else if (actorInfo.name == c_mogTalkName)
                            {
                                // Same rule as the echo, using the mog's own points.
                                if (isMogStandBy || m_isWalking)
                                {
                                    posName = "point_mog_0";
                                    useDir = false;
                                }
                                else
                                {
                                    posName = "point_mog_front";
                                }
                            }
                            else
                            {
                                posName = talkActorDataStringName[idx++];
                            }

                            DataSheet.StatSheet4.StatRecord actor04pos =
                                DataSheet.StatSheet4.Find(posName);
                            if (actor04pos != null)
                            {
                                // Point data is local to the origin: x and z from values 1/3 for
                                // the talk spot, 5/6 for entry and 7/8 for exit, with height value
                                // 2 for all three. It is then rotated by the origin yaw and offset
                                // by the origin.
                                actorInfo.pos[0] = new Vector3(actor04pos.GetValue1(), actor04pos.GetValue2(), actor04pos.GetValue3());
                                actorInfo.pos[1] = new Vector3(actor04pos.GetValue5(), actor04pos.GetValue2(), actor04pos.GetValue6());
                                actorInfo.pos[2] = new Vector3(actor04pos.GetValue7(), actor04pos.GetValue2(), actor04pos.GetValue8());

                                // 親を使って、回転した先の値をもちいる
                                for (int i = 0; i < actorInfo.pos.Length; ++i)
                                {
                                    actorInfo.pos[i] = Quaternion.Euler(dir) * actorInfo.pos[i] + start;
                                }

                                if (useDir)
                                {
                                    // Faces the origin ignoring height. An actor at (0, 0, 3)
                                    // around an origin at zero gets diff (0, 0, -3) and a yaw of
                                    // 180.
                                    Vector3 diff = start - actorInfo.GetStartPos();
                                    diff.y = 0.0f;
                                    actorInfo.rot = Quaternion.LookRotation(diff.normalized, Vector3.up).eulerAngles;
                                }
                                else
                                {
                                    // Without useDir, the point's own yaw (value 4) is applied on
                                    // top of the origin rotation.
                                    Quaternion posRotQua = Quaternion.Euler(new Vector3(0, actor04pos.GetValue4(), 0));
                                    actorInfo.rot = (Quaternion.Euler(dir) * posRotQua).eulerAngles;
                                }
                            }

                            // エコーとPlayerFairyとEchoFrendのトークアクターでない限り座標補正
                            if (actorInfo.name != c_echoTalkName &&
                                actorInfo.name != c_otherFairyTalkName &&
                                !actorInfo.name.StartsWith(c_otherEcho_prefix))
                            {
                                // 接地位置調整
                                for (int i = 0; i < actorInfo.pos.Length; ++i)
                                {
                                    actorInfo.pos[i] = _getRayCastGroundPos(actorInfo.pos[i]);
                                }
                            }

                            if (m_isWalking)
                            {
                                if (startMarker != null && endMarker != null)
                                {
                                    // For a walking talk every actor keeps its offset along the
                                    // walk. With markers (0, 0, 0) to (10, 0, 0), an actor at (1,
                                    // 0, 2) ends at (11, 0, 2) and faces the walk direction.
                                    actorInfo.pos[2] = actorInfo.pos[0] + endMarker.position - startMarker.position;
                                    actorInfo.rot = dir;
                                }
                            }
                        }
                    }
                }

                // 見先ツールで回すのであれば、取得可能なアクターをcreateし続ける
                if (Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_CHARA_TEST ||
                    Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_EVENT_TEST)
                {
                    // In chara and event test play modes, loading and the talk are restarted from
                    // here directly, without waiting for Load from the sequence executor.
                    resourceStep = ResourceStep.CharSpecLoad;
                    step = TalkStep.TalkStep_NONE;
                }
            }

            private void createVoiceEffect()
            {
            }

            /// <summary>
            /// Each call advances the talk machine by at most one case, then the resource machine
            /// by one case. Most cases set the next step and return, so a transition takes effect
            /// on the next call.
            /// </summary>
            public void Update()
            {
                // 早送り中か判定
                if (App.Api.GetTimeEventScale() > 1.0f)
                {
                    _fastForward = true;
                }
                else
                {
                    _fastForward = false;
                }

                switch (step)
                {
                    case TalkStep.TalkStep_NONE:
                        // Nothing is created until the resource machine reports that all loads
                        // have finished.
                        if (_resourceStep == ResourceStep.EndRequestWait)
                        {
                            _step = TalkStep.TalkStep_ACTOR_CREATE;
                        }
                        break;
                    case TalkStep.TalkStep_ACTOR_CREATE:
                        // パーティー遷移完了待ち
                        if (!Db.Api.IsPartyStatusNone())
                        {
                            break;
                        }
                        foreach (TalkActorInfo actorInfo in talkActorList)
                        {
                            // プレイヤー
                            if (actorInfo.name == c_playerTalkName)
                            {
                                // カメラが動く場合はパーティー移動
                                if (m_isCameraChange)
                                {
                                    Db.Api.CreatePartyResource(Db.DbPartyManager.DbPartyTypes.DbPartyTypes_TALK);
                                }
                                // カメラが動かない場合はFIELD時に動かしている人をTALKへ
                                else
                                {
                                    App.Api.ChangeActorMode(actorInfo.name, App.ActorMode.ActorMode_TALK);
                                }
                                GameObject playerObject = Api.GetPlayer();
                            }
                            // エコー
                            else if (actorInfo.name == c_echoTalkName && playerExist && !isOtherEchoExist)
                            {
                                // 通常は自機の妖精が送り込まれる
                                if (!Db.Api.IsStoryFlagFairyFriend())
                                {
                                }
                            }
                            else if (actorInfo.name == c_otherFairyTalkName && isOtherEchoExist)
                            {
                                if (!Db.Api.IsStoryFlagFairyFriend())
                                {
                                }
                            }
                            else if (m_isCameraChange)
                            {
                                DataSheet.ItemSheet.ItemRecord chara04Elem =
                                    DataSheet.ItemSheet.Find(actorInfo.name);
                                string resource = chara04Elem.GetCategory();
                                if (actorInfo.name == c_echoTalkName)
                                {
                                    resource = Db.Api.GetDefaultEco(false);
                                }

                                App.GameInstanceManager.CreateInstanceArg arg = new App.GameInstanceManager.CreateInstanceArg();
                                arg.resource = resource;
                                arg.callback = new App.GameInstanceManager.CreateInstanceCallBack(App.AppManager._i.appActorManager.delegateCreateActor);
                                App.delegateCreateActorArg callbackArg = new App.delegateCreateActorArg();
                                callbackArg.spec = resource;
                                callbackArg.mode = App.ActorMode.ActorMode_TALK;
                                callbackArg.fieldType = App.FieldControllerType.FieldControllerType_NONE;
                                callbackArg.cinemaType = App.CinemaControllerType.CinemaControllerType_NONE;
                                callbackArg.battleType = App.BattleControllerType.BattleControllerType_NONE;
                                callbackArg.talkType = App.TalkControllerType.TalkControllerType_TALK;
                                callbackArg.pos = actorInfo.GetStartPos();
                                callbackArg.rot = actorInfo.rot;
                                arg.callbacktag = callbackArg;

                                string name = actorInfo.name;
                                name = (m_isCameraChange ? name + c_suffix : name);
                                App.Api.CreateCharaInstanceCommand(name, arg);
                            }
                            else
                            {
                                // Without camera change, actors not currently in the scene are
                                // skipped; the others are switched to talk mode where they are.
                                GameObject obj = App.Api.FindChrGameObject(actorInfo.name);
                                if (obj == null) { continue; }
                                App.Api.ChangeActorMode(obj.name, App.ActorMode.ActorMode_TALK);
                            }
                        }

                        if (m_isCameraChange)
                        {
                            // New talk actors and the talk effect layer stay hidden until the
                            // first message swaps them in during TalkStep_MESSAGE, so nothing pops
                            // in while loading.
                            App.Api.SetActiveTalkActors(false);
                            isTalkActorActive = false;
                            Effect.Api.SetEffectActive(Effect.Constants.EffectLayer.Talk, false);
                        }

                        step = TalkStep.TalkStep_ACTOR_WAIT;
                        break;
                    case TalkStep.TalkStep_ACTOR_WAIT:
                        {
                            // ロード待ち
                            bool loaded = true;
                            // Waits until every actor resolves to an object. The player counts as
                            // ready once the party status is back to none.
                            foreach (TalkActorInfo actorInfo in talkActorList)
                            {
                                if (actorInfo.name == c_playerTalkName)
                                {
                                    if (!Db.Api.IsPartyStatusNone())
                                    {
                                        loaded = false;
                                        break;
                                    }
                                    continue;
                                }
                                GameObject talkActor = FindTalkActorGameObject(actorInfo.name);
                                if (talkActor == null)
                                {
                                    loaded = false;
                                    break;
                                }
                            }

                            if (loaded)
                            {
                                // Moves each instance to its spawn point. A walking talk gets its
                                // pos[0] to pos[2] route. A joiner has gravity cleared and is
                                // parked at height -10 until its JoinTalk action. Echo-like actors
                                // always have gravity cleared so they can float.
                                if (m_isCameraChange)
                                {
                                    foreach (TalkActorInfo actorInfo in talkActorList)
                                    {
                                        GameObject actor = FindTalkActorGameObject(actorInfo.name);
                                        if (actor != null)
                                        {
                                            actor.transform.position = actorInfo.GetStartPos();
                                            actor.transform.localEulerAngles = actorInfo.rot;
                                            TalkActor talkActor = App.Api.FindAppActor(actor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                            if (talkActor != null)
                                            {
                                                if (m_isWalking)
                                                {
                                                    talkActor.SetStartEnd(actorInfo.pos[0], actorInfo.pos[2], false, true, false, false, 0.0f, false);
                                                }
                                                else if (actorInfo.bJoin)
                                                {
                                                    talkActor.ClearGravity();

                                                    // Echoの重力が戻らないように退避
                                                    actor.transform.position = new Vector3(actor.transform.position.x, -10.0f, actor.transform.position.z);
                                                }

                                                // Echo等は重力調整はしない
                                                if (actorInfo.name == c_echoTalkName ||
                                                    actorInfo.name == c_otherFairyTalkName ||
                                                    actorInfo.name.StartsWith(c_otherEcho_prefix))
                                                {
                                                    talkActor.ClearGravity();
                                                }
                                            }
                                        }
                                    }
                                }
                                // 動かないカメラのトーク演出用に、各キャラの向きを予め調整しておく
                                else
                                {
                                    // With the camera fixed, the center actor turns toward the
                                    // first message's listener when it speaks, or toward the
                                    // talker when it listens, and everyone else turns toward the
                                    // center actor. If it is both or neither, it keeps its
                                    // direction.
                                    foreach (TalkActorInfo actorInfo in talkActorList)
                                    {
                                        GameObject actor = FindTalkActorGameObject(actorInfo.name);
                                        if (actor != null)
                                        {
                                            TalkActor talkActor = App.Api.FindAppActor(actor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                            if (talkActor != null)
                                            {
                                                // エコー等はスキップ
                                                if (actorInfo.name == c_echoTalkName || actorInfo.name == c_otherFairyTalkName)
                                                {
                                                    continue;
                                                }

                                                string lookAtTargetName = string.Empty;
                                                if (actorInfo.name == centerActorName)
                                                {
                                                    // Playerの場合はリスナー(いなければトーカー)を向くように
                                                    TalkInfo info = talkInfoList.First();
                                                    if (info.talker == centerActorName && info.listener != centerActorName)
                                                    {
                                                        lookAtTargetName = info.listener;
                                                    }
                                                    else if (info.talker != centerActorName && info.listener == centerActorName)
                                                    {
                                                        lookAtTargetName = info.talker;
                                                    }
                                                }
                                                else
                                                {
                                                    // それ以外の存在はPlayerを向くように
                                                    lookAtTargetName = centerActorName;
                                                }

                                                // 方向調整
                                                if (!string.IsNullOrEmpty(lookAtTargetName))
                                                {
                                                    GameObject lookAtTarget = FindTalkActorGameObject(lookAtTargetName);
                                                    if (lookAtTarget != null)
                                                    {
                                                        Vector3 vec = lookAtTarget.transform.position - talkActor.Chara.transform.position;
                                                        talkActor.SetTurn(vec);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // 初期設定が無いと、ループ文でTalkStep.TalkStep_MESSAGE初回Updateのtimer加算がされないので。。
                                timer_keep = new PreciseTime(0);

                                // From here on, actions run one at a time from the front of
                                // talkActionList.
                                step = TalkStep.TalkStep_ACTION_EXEC;
                            }
                            break;
                        }
                    case TalkStep.TalkStep_ACTION_EXEC:
                        {
                            //最初のEVはUpdateで実行する
                            TalkAction action = talkActionList.First();
                            // Each action runs once. The default next step waits out action.timer.
                            // Message-like types go to voice loading, Selection waits for a
                            // choice, and TurnLetter waits for the page to hide.
                            step = TalkStep.TalkStep_ACTION_EXEC_WAIT;
                            switch (action.type)
                            {
                                case TalkActionType.AutoTalk:
                                case TalkActionType.AutoCameraOnly:
                                case TalkActionType.MessageBox:
                                    _currentTalkInfo = talkInfoList.First();
                                    step = TalkStep.TalkStep_VOICE_LOAD;
                                    break;
                                case TalkActionType.Walking:
                                    break;
                                case TalkActionType.JoinTalk:
                                case TalkActionType.LeaveTalk:
                                    {
                                        // Join puts the actor at its entry point, restores gravity
                                        // for non-echo actors, starts the walk to its talk spot
                                        // over action.timer, records it in m_jointActors and
                                        // zeroes the wait so the next action runs at once. Leave
                                        // walks to the exit point and waits 0.5 s. A join also
                                        // points the heads of the joiner and arg2 at each other.
                                        string targetName = action.arg1;
                                        GameObject talkActor = FindTalkActorGameObject(targetName);
                                        TalkActor actor = App.Api.FindAppActor(talkActor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (actor != null)
                                        {
                                            TalkActorInfo info = _findTalkActor(targetName);
                                            if (info != null)
                                            {
                                                if (action.type == TalkActionType.JoinTalk)
                                                {
                                                    talkActor.transform.position = info.pos[1];
                                                    if (info.name != c_echoTalkName &&
                                                        info.name != c_otherFairyTalkName &&
                                                        !info.name.StartsWith(c_otherEcho_prefix))
                                                    {
                                                        actor.RecoverGravity();
                                                    }
                                                    actor.SetStartEnd(info.pos[1], info.pos[0], false, false, true, false, action.timer, false);
                                                    m_jointActors.Add(targetName);
                                                    action.timer = 0.0f;
                                                }
                                                else if (action.type == TalkActionType.LeaveTalk)
                                                {
                                                    actor.SetStartEnd(info.pos[0], info.pos[2], false, false, false, true, action.timer, true);
                                                    action.timer = 0.5f;
                                                }
                                            }
                                            Character chara = talkActor.GetComponent<Character>();
                                            if (action.type == TalkActionType.LeaveTalk)
                                            {
                                                chara.ClearLookAtTarget();
                                            }
                                            else if (action.type == TalkActionType.JoinTalk)
                                            {
                                                string joinTargetName = action.arg2;
                                                if (targetName != joinTargetName && !string.IsNullOrEmpty(joinTargetName))
                                                {
                                                    GameObject joinTargetActor = FindTalkActorGameObject(joinTargetName);
                                                    if(joinTargetActor != null)
                                                    {
                                                        Character joinTargetChara = joinTargetActor.GetComponent<Character>();
                                                        joinTargetChara.SetLookAtTarget(talkActor.name, ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
                                                        chara.SetLookAtTarget(joinTargetActor.name, ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case TalkActionType.HideActor:
                                    {
                                        string targetName = action.arg1;
                                        GameObject talkActor = FindTalkActorGameObject(targetName);
                                        // The actor is taken out of view by clearing gravity and
                                        // parking it at height -10, keeping its x and z.
                                        TalkActor actor = App.Api.FindAppActor(talkActor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (actor != null)
                                        {
                                            // Echoの重力が戻らないように退避
                                            actor.ClearGravity();
                                            talkActor.transform.position = new Vector3(talkActor.transform.position.x, -10.0f, talkActor.transform.position.z);
                                        }
                                    }
                                    break;
                                case TalkActionType.ShowActor:
                                    break;

                                case TalkActionType.DoNothing:
                                    break;

                                case TalkActionType.FadeOut:
                                    // The fade runs over action.timer while the zeroed wait lets
                                    // the next action start on the following call.
                                    Gui.Api.AddFadeInstance(c_TalkEventFadeName, FadeManager.FadeLayer.FadeLayer_Default, Color.black.r, Color.black.g, Color.black.b, 0.0f, 1.0f, action.timer);
                                    action.timer = 0.0f;
                                    break;
                                case TalkActionType.FadeIn:
                                    // Brings the talk fade back to alpha 0 over action.timer. Like
                                    // FadeOut, it does not hold up the next action.
                                    Gui.Api.ChangeFadeColorAlpha(c_TalkEventFadeName, Gui.Api.GetFadeColor(c_TalkEventFadeName), 0.0f, action.timer);
                                    action.timer = 0.0f;
                                    break;

                                case TalkActionType.PlayBgm:
                                    Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_TalkEvent, action.arg1, 500, 1.0f);
                                    break;
                                case TalkActionType.PlaySe:
                                    string seName = action.arg1;
                                    string bankName = action.arg2;
                                    Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, Sound.Api.GetSoundResourceName(seName), bankName, 1.0f, 0, 0, false, -1, 1.0f);
                                    break;
                                case TalkActionType.StopBgm:
                                    Sound.Api.StopBgm(Sound.BgmManager.BgmLayer.Bgm_TalkEvent, 500);
                                    break;

                                case TalkActionType.Selection:
                                    // Shows the choices for the row key. With subtitles, the
                                    // controller is hidden and the event time scale reset to 1,
                                    // which also ends fast forward before the choice.
                                    Gui.Api.ShowCinemaChoice(action.arg1);
                                    // Subtitleの時はControl非表示
                                    if (m_isSubtitle)
                                    {
                                        GuiTalkCinemaControler guiControl = GuiManager.Instance.GetProduct<GuiTalkCinemaControler>();
                                        if (guiControl != null)
                                        {
                                            Gui.Util.SetActive(guiControl.gameObject, false);
                                            App.Api.SetEventTimeScale(1.0f);
                                        }
                                    }
                                    step = TalkStep.TalkStep_SELECTION;
                                    break;

                                case TalkActionType.VoiceEffectOn:
                                    // The guards make a repeated VoiceEffectOn keep the existing
                                    // effect and loop SE instead of creating duplicates.
                                    if (_cameraEffectHandle == null)
                                    {
                                        Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
                                        arg.m_EffectLayer = Effect.Constants.EffectLayer.Talk;
                                        arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                                        arg.m_strSubResource = "voice_fil_001";
                                        arg.m_BindActor = FindTalkActorGameObject(centerActorName);

                                        _cameraEffectHandle = Effect.Api.CreateInstance(arg);
                                    }
                                    if (_cameraSE_Handle == 0)
                                    {
                                        _cameraSE_Handle = Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, Sound.Api.GetSoundResourceName("Resident"), "resident_se_voice_effect_loop", 1.0f, 0, 0, false, -1, 1.0f);
                                    }
                                    break;
                                case TalkActionType.VoiceEffectOff:
                                    // Ends the loop and plays the loop-end SE, but only if the
                                    // loop SE is running.
                                    Effect.Api.SetEffectLoopOff(_cameraEffectHandle);
                                    _cameraEffectHandle = null;
                                    if (_cameraSE_Handle != 0)
                                    {
                                        Sound.Api.StopSound(_cameraSE_Handle, 1000);
                                        _cameraSE_Handle = 0;
                                        Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, Sound.Api.GetSoundResourceName("Resident"), "resident_se_voice_effect_loop_end", 1.0f, 0, 0, false, -1, 1.0f);
                                    }
                                    break;

                                case TalkActionType.HazyEffectOn:
                                    // Bound to the row's talker (arg1). A second HazyEffectOn
                                    // before HazyEffectOff keeps the first effect.
                                    if (_hazyEffectHandle == null)
                                    {
                                        Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
                                        arg.m_EffectLayer = Effect.Constants.EffectLayer.Talk;
                                        arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                                        arg.m_strSubResource = "aura_001";
                                        arg.m_BindActor = FindTalkActorGameObject(action.arg1);

                                        _hazyEffectHandle = Effect.Api.CreateInstance(arg);
                                    }
                                    break;

                                case TalkActionType.HazyEffectOff:
                                    Effect.Api.SetEffectLoopOff(_hazyEffectHandle);
                                    _hazyEffectHandle = null;
                                    break;

                                case TalkActionType.TalkerDisappear:
                                    break;

                                case TalkActionType.VoidEffectOn:
                                    // The row's listener becomes the void target; later messages
                                    // addressed to that listener get the voice effects.
                                    _voidEffectTargetPlayer = action.arg2;
                                    break;

                                case TalkActionType.VoidEffectOff:
                                    _voidEffectTargetPlayer = string.Empty;
                                    break;

                                case TalkActionType.OpenLetter:
                                    // The OpenLetter row is treated like a message: the cinema
                                    // text is hidden and its TalkInfo runs through voice loading
                                    // and the message steps.
                                    Gui.Api.HideCinemaMessage();
                                    _currentTalkInfo = talkInfoList.First();
                                    step = TalkStep.TalkStep_VOICE_LOAD;
                                    break;

                                case TalkActionType.FadeInLetter:
                                    Gui.Api.HideCinemaMessage();
                                    // The letter background is a partial black fade up to
                                    // letterBgAlpha over action.timer, drawn on the same fade
                                    // instance as FadeOut.
                                    letterBgAlpha = Api.GetResidentFloat("talkev_letterBgAlpha", letterBgAlpha);
                                    Gui.Api.AddFadeInstance(c_TalkEventFadeName, FadeManager.FadeLayer.FadeLayer_Default, Color.black.r, Color.black.g, Color.black.b, 0.0f, letterBgAlpha, action.timer);
                                    break;

                                case TalkActionType.DisplayLetter:
                                    Gui.Api.HideCinemaMessage();
                                    // Shows the page text (arg1 from column 06) on the letter GUI,
                                    // then goes through voice loading and the message steps with
                                    // the page's TalkInfo for voice and timing.
                                    _currentTalkInfo = talkInfoList.First();
                                    GuiCinemaTerraBattleMessage letterMessage = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
                                    if (letterMessage)
                                    {
                                        letterMessage.ShowMessage(action.arg1);
                                    }
                                    step = TalkStep.TalkStep_VOICE_LOAD;
                                    break;

                                case TalkActionType.CloseLetter:
                                    GuiCinemaTerraBattleMessage letterMessage2 = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
                                    if (letterMessage2)
                                    {
                                        letterMessage2.Hide();
                                    }
                                    // Hides the letter and fades the background back to 0 over
                                    // action.timer, which ACTION_EXEC_WAIT then waits out.
                                    Gui.Api.ChangeFadeColorAlpha(c_TalkEventFadeName, Gui.Api.GetFadeColor(c_TalkEventFadeName), 0.0f, action.timer);
                                    break;

                                case TalkActionType.TurnLetter:
                                    GuiCinemaTerraBattleMessage letterMessage3 = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
                                    if (letterMessage3)
                                    {
                                        letterMessage3.Hide();
                                    }
                                    // The page is hidden first, and the next action starts only
                                    // after the letter GUI reports its hide loop.
                                    step = TalkStep.talkStep_LETTER_FADING_WAIT;
                                    break;

                                case TalkActionType.Lightning:
                                    Effect.Api.CreateInstanceArg arg2 = new Effect.Api.CreateInstanceArg();
                                    arg2.m_EffectLayer = Effect.Constants.EffectLayer.Talk;
                                    arg2.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                                    arg2.m_strSubResource = "talk_elec_001";
                                    // The effect is bound to the talker of the latest message
                                    // started, so a Lightning row comes after at least one
                                    // message.
                                    arg2.m_BindActor = FindTalkActorGameObject(_currentTalkInfo.talker);
                                    Effect.Api.CreateInstance(arg2);

                                    string resName2 = Sound.Api.GetSoundResourceName("Resident");
                                    string seNameString = "event_se_thunder_a";
                                    Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, resName2, seNameString, 1.0f, 0, 0, false, -1, 1.0f);
                                    break;
                                
                                case TalkActionType.StartWarn:
                                    {
                                        string targetName = action.arg1;
                                        GameObject talkActor = FindTalkActorGameObject(targetName);
                                        // The actor named in arg1 enters its warn state; EndWarn
                                        // below leaves it.
                                        TalkActor actor = App.Api.FindAppActor(talkActor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (actor != null)
                                        {
                                            actor.StartWarn();
                                        }
                                    }
                                    break;

                                case TalkActionType.EndWarn:
                                    {
                                        string targetName = action.arg1;
                                        GameObject talkActor = FindTalkActorGameObject(targetName);
                                        TalkActor actor = App.Api.FindAppActor(talkActor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (actor != null)
                                        {
                                            actor.EndWarn();
                                        }
                                    }
                                    break;
                            }

                            // The timer is reset for every action after its switch. Message steps
                            // replace both values again in TalkStep_MESSAGE.
                            timer = new PreciseTime(0);
                            _timerWait = new PreciseTime(action.timer);
                        }
                        break;
                    case TalkStep.TalkStep_ACTION_EXEC_WAIT:
                        timer += App.Api.GetPreciseTime();
                        // An action ends when its wait is exceeded, or at once under fast forward
                        // or Skip. A zero wait ends on the next call. When the queue empties, the
                        // talk moves on to the closing fade.
                        if (timer.Get() > _timerWait.Get() || _fastForward || Skip)
                        {
                            // Action終了
                            talkActionList.RemoveAt(0);

                            if (talkActionList.Count > 0)
                            {
                                // Action継続
                                step = TalkStep.TalkStep_ACTION_EXEC;
                            }
                            else
                            {
                                step = TalkStep.TalkStep_FADEIN;
                            }
                        }
                        break;
                    case TalkStep.talkStep_LETTER_FADING_WAIT:
                        {
                            GuiCinemaTerraBattleMessage letterMessage = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
                            // The TurnLetter action is removed only after the letter GUI reports
                            // its hide loop; the following DisplayLetter then runs.
                            if (letterMessage && letterMessage.IsHideLoop)
                            {
                                // Action終了
                                talkActionList.RemoveAt(0);

                                // Action継続
                                step = TalkStep.TalkStep_ACTION_EXEC;
                            }
                        }
                        break;
                    case TalkStep.TalkStep_SELECTION:
                        // Idle until InitSelection rebuilds the queues from the chosen branch and
                        // sets ACTION_EXEC.
                        break;

                    // Under fast forward no voice is loaded. With the event-wide pack loaded, the
                    // voice counts as available immediately. Otherwise a row with column 07 loads
                    // its own pack from "Sound/RegionNNNN/talkEvent/<voice>/<column 07>"; region 3
                    // gives "Region0003".
                    case TalkStep.TalkStep_VOICE_LOAD:
                        // もし、早送りしてるならVoiceはロードしない
                        if (_fastForward)
                        {
                            step = TalkStep.TalkStep_MESSAGE;
                        }
                        else if (_useVoicePack)
                        {
                            _voiceLoad = true;
                            step = TalkStep.TalkStep_MESSAGE;
                        }
                        else
                        {
                            DataSheet.TextSheet3.TextRecord talkDatasheet = DataSheet.TextSheet3.Find(_currentTalkInfo.talkId);
                            if (talkDatasheet != null && !string.IsNullOrEmpty(talkDatasheet.GetColumn07())) // voicePack
                            {
                                _voiceLoad = true;
                                string resoucePath = "Sound/Region" + _soundRefRegion.ToString("D4") + "/talkEvent/" + App.Api.GetVoice() + "/" + talkDatasheet.GetColumn07();
                                voicePackTaskId =
                                    Sound.Api.LoadVoiceResourcePack(
                                       Sound.Api.GetSoundResourceName(talkDatasheet.GetColumn07()), 
                                       resoucePath, 
                                       false, false);
                                step = TalkStep.TalkStep_VOICE_WAIT;
                            }
                            else
                            {
                                step = TalkStep.TalkStep_MESSAGE;
                            }
                        }
                        break;

                    case TalkStep.TalkStep_VOICE_WAIT:
                        // Once the load task is gone, the voice can be played in TalkStep_MESSAGE.
                        if (!App.Api.IsExistTaskId(voicePackTaskId))
                        {
                            voicePackTaskId = 0;
                            step = TalkStep.TalkStep_MESSAGE;
                        }
                        break;
                    case TalkStep.TalkStep_MESSAGE:
                        {
                            // The first message waits here until Active has run and no loading
                            // screen is up, which is what IsLoaded reports to the executor
                            // meanwhile.
                            if (!_active) {
                                break;
                            }
                            if (Gui.Api.IsNowLoading())
                            {
                                break;
                            }

                            Gui.Api.SetEnableTalkIcon(false);

                            // Joiners are left to finish their walk during join and leave shots.
                            // On the first other camera-changing message, any still moving are
                            // snapped to their end point and the set is cleared.
                            if (_currentTalkInfo.camera_type != TalkCameraController.TalkCameraType.TalkCamera_JOIN_TALK &&
                                _currentTalkInfo.camera_type != TalkCameraController.TalkCameraType.TalkCamera_LEAVE_TALK &&
                                _currentTalkInfo.changeCamera &&
                                !_currentTalkInfo.isJoining &&
                                !_currentTalkInfo.isLeaving)
                            {
                                if (0 < m_jointActors.Count)
                                {
                                    foreach (string targetName in m_jointActors)
                                    {
                                        GameObject actor = FindTalkActorGameObject(targetName);
                                        TalkActor talkActor = App.Api.FindAppActor(actor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (talkActor != null && talkActor.IsMoving())
                                        {
                                            talkActor.SetEnd();
                                        }
                                    }
                                    m_jointActors.Clear();
                                }
                            }

                            // 歩きトークでActorのカメラが終わったら元の位置に戻す処理を追加
                            if (m_isWalking)
                            {
                                // For close-up camera types in a walking talk, once the talker
                                // reports it should return to its start point, every actor still
                                // moving is sent back to its start with SetStart.
                                if (_currentTalkInfo.camera_type == TalkCameraController.TalkCameraType.TalkCamera_BUSTUP ||
                                    _currentTalkInfo.camera_type == TalkCameraController.TalkCameraType.TalkCamera_VOICE_BUSTUP ||
                                    _currentTalkInfo.camera_type == TalkCameraController.TalkCameraType.TalkCamera_MONOLOGUE ||
                                    _currentTalkInfo.camera_type == TalkCameraController.TalkCameraType.TalkCamera_KNEESHOT)
                                {
                                    if (_currentTalkInfo.changeCamera)
                                    {
                                        GameObject actor = FindTalkActorGameObject(_currentTalkInfo.talker);
                                        TalkActor talkActor = App.Api.FindAppActor(actor.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                        if (talkActor != null && talkActor.IsToReturnStartPoint())
                                        {
                                            foreach (TalkActorInfo actorInfo in talkActorList)
                                            {
                                                GameObject actor2 = FindTalkActorGameObject(actorInfo.name);
                                                TalkActor otherTalkActor = App.Api.FindAppActor(actor2.name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                                if (otherTalkActor != null && otherTalkActor.IsMoving())
                                                {
                                                    otherTalkActor.SetStart();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            DataSheet.TextSheet3.TextRecord talkDatasheet2 = DataSheet.TextSheet3.Find(_currentTalkInfo.talkId);

                            // Only AutoTalk puts the row text in the subtitle or talk log. A
                            // MessageBox row shows it in a top-anchored tutorial box instead and
                            // clears the regular window, and AutoCameraOnly clears the window
                            // without text.
                            if (talkActionList.First().type == TalkActionType.AutoTalk)
                            {
                                if (m_isSubtitle)
                                {
                                    Gui.Api.ShowCinemaMessage(talkDatasheet2.GetColumn06());
                                }
                                else
                                {
                                    Gui.Api.AddTalkLog(talkDatasheet2.GetColumn06());
                                }
                            }
                            else if (talkActionList.First().type == TalkActionType.MessageBox)
                            {
                                m_msgBox = m_tutorialUtil.CreateMessageBox(string.Empty, talkDatasheet2.GetColumn06(), GuiLayoutControl.Anchor.Top);
                                m_msgBox.AddScreenScaleOffset(0.0f, -0.1f);
                                // A screen click on the box calls __OnClickMsg, which sets
                                // skipTalk and so ends this message in MESSAGE_WAIT.
                                m_tutorialUtil.SetClickScreenCallBack(this.__OnClickMsg);
                                if (m_isSubtitle)
                                {
                                    Gui.Api.HideCinemaMessage();
                                }
                                else
                                {
                                    Gui.Api.ClearTalkLog();
                                }
                            }
                            else if (talkActionList.First().type == TalkActionType.AutoCameraOnly)
                            {
                                // ウインドウ表示は消す
                                if (m_isSubtitle)
                                {
                                    Gui.Api.HideCinemaMessage();
                                }
                                else
                                {
                                    Gui.Api.ClearTalkLog();
                                }
                            }


                            // voice load
                            int pulseCount = 0;
                            // Plays the voice only when one was loaded, fast forward is off and
                            // the row names a voice. A job record with duration 1 makes it stream.
                            // The event pack or the row's own pack is the resource, and the play
                            // time in milliseconds drives the wait below.
                            if (_voiceLoad && !_fastForward && !string.IsNullOrEmpty(talkDatasheet2.GetColumn07()))
                            {
                                string jobName = Db.Api.GetEquipment(Db.Api.GetCurrentCardDeck(), Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
                                DataSheet.RecordSheet9.Record playerJob =
                                    DataSheet.RecordSheet9.Find(jobName);
                                bool stream_play = playerJob != null ? (playerJob.GetDuration() == 1) : false;

                                string resName2 = _useVoicePack ?
                                    Sound.Api.GetSoundResourceName(_voicePackName) : Sound.Api.GetSoundResourceName(talkDatasheet2.GetColumn07());
                                _voiceHandle = Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Voice, resName2, talkDatasheet2.GetColumn07(), 1.0f, 0, 0, stream_play, -1, 1.0f);

                                pulseCount = Sound.Api.GetPlayTime(_voiceHandle);
                            }

                            // Skipされる可能性が有るエフェクトはここで作る
                            if (!_fastForward)
                            {
                                // Voice effects go on the center actor for voice messages, or on
                                // the void target when this message's listener matches it. They
                                // are made only outside fast forward because skipped messages end
                                // at once.
                                string voiceEffectTarget = string.Empty;
                                if (_currentTalkInfo.voiceSpeak)
                                {
                                    voiceEffectTarget = centerActorName;
                                }
                                else if (_currentTalkInfo.listener == _voidEffectTargetPlayer &&
                                    _voidEffectTargetPlayer != string.Empty)
                                {
                                    voiceEffectTarget = _voidEffectTargetPlayer;
                                }

                                if (!string.IsNullOrEmpty(voiceEffectTarget))
                                {
                                    Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
                                    arg.m_EffectLayer = Effect.Constants.EffectLayer.Talk;
                                    arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                                    arg.m_strSubResource = "voice_003";
                                    arg.m_BindActor = FindTalkActorGameObject(voiceEffectTarget);
                                    _voiceEffectHandle = Effect.Api.CreateInstance(arg);

                                    Effect.Api.CreateInstanceArg arg2 = new Effect.Api.CreateInstanceArg();
                                    arg2.m_EffectLayer = Effect.Constants.EffectLayer.Talk;
                                    arg2.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
                                    arg2.m_strSubResource = "voice_fil_001";
                                    arg2.m_BindActor = FindTalkActorGameObject(voiceEffectTarget);
                                    _voiceEffectHandle2 = Effect.Api.CreateInstance(arg2);

                                    _voiceSE_Handle = Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, Sound.Api.GetSoundResourceName("Resident"), "resident_se_voice_effect_loop", 1.0f, 0, 0, false, -1, 1.0f);
                                }
                            }


                            // initialize
                            skipTalk = false;
                            float talkTime = 0.0f;
                            // With voice: play time plus the resident blank, so 2300 ms waits 2.3
                            // + 0.5 = 2.8 s. Without voice: 5 s. A positive action timer, then a
                            // positive column 13, overrides it. Lip sync length is the voice time,
                            // or 0.3 s per shown character (20 characters give 6 s).
                            if (pulseCount > 0 && !App.Api.IsSafeMode() && !Db.Api.IsDisableSound())
                            {
                                float time = pulseCount * 0.001f;
                                _timerWait = new PreciseTime(time + Api.GetResidentFloat("talkev_blankTimeAfterVoice", 0.5f));
                                talkTime = time;
                            }
                            else
                            {
                                _timerWait = new PreciseTime(5.0f);

                                int textSize = Gui.Util.GetGuiText(talkDatasheet2.GetColumn06()).GetDisplayText().Length;
                                talkTime = textSize * 0.3f;
                            }
                            TalkAction option = talkActionList.First();
                            if (option.timer > 0.0f)
                            {
                                _timerWait = new PreciseTime(option.timer);
                            }
                            if (talkDatasheet2.GetColumn13() > 0.0f)
                            {
                                _timerWait = new PreciseTime(talkDatasheet2.GetColumn13());
                            }

                            timer = new PreciseTime(0);
                            _cameraTimer = new PreciseTime(0);
                            _cameraTimerWait = new PreciseTime(0);
                            // A leave shot waits 1 s before the camera is set up, giving the
                            // leaver a head start.
                            if (_currentTalkInfo.camera_type == TalkCameraController.TalkCameraType.TalkCamera_LEAVE_TALK)
                            {
                                _cameraTimerWait = new PreciseTime(1.0f);
                            }

                            // TalkChange
                            if (m_isCameraChange && !isTalkActorActive)
                            {
                                App.Api.SetActiveTalkActors(true);
                                App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, false);
                                Effect.Api.SetEffectActive(Effect.Constants.EffectLayer.Talk, true);
                                Effect.Api.SetEffectActive(Effect.Constants.EffectLayer.Field, false);
                                isTalkActorActive = true;
                            }

                            // LateUpdate picks this up on the same frame and sets up the camera
                            // for _currentTalkInfo after _cameraTimerWait.
                            cameraStep = CameraStep.CameraSetup;

                            // Actorアニメーション再生。感情フラグ。
                            GameObject talkActor2 = FindTalkActorGameObject(_currentTalkInfo.talker);
                            Character FindSpeaker = null;
                            if (talkActor2 != null)
                            {
                                FindSpeaker = talkActor2.GetComponent<Character>();
                            }
                            GameObject talkActor3 = FindTalkActorGameObject(_currentTalkInfo.listener);
                            Character FindPartner = null;
                            if (talkActor3 != null)
                            {
                                FindPartner = talkActor3.GetComponent<Character>();
                            }

                            // Column 03 drives the talker and column 05 the listener. A motion
                            // plays only when the talk is not walking and the actor is not moving.
                            // The face is always updated, and the talker's lip sync runs for
                            // talkTime when lipSync is set.
                            if (!_fastForward)
                            {
                                // 感情がない会話は 0を代入して設定なしにしてください
                                Character[] characterList = new Character[2] { FindSpeaker, FindPartner };
                                EmotionType[] emotionList = new EmotionType[2] { (EmotionType)(talkDatasheet2.GetColumn03()), (EmotionType)(talkDatasheet2.GetColumn05()) };
                                for (int i = 0; i < characterList.Length; ++i)
                                {
                                    if (characterList[i] == null) { continue; }
                                    bool fieldMotionPlay = !m_isWalking;

                                    TalkActor talkActor = App.Api.FindAppActor(characterList[i].name).actors[(int)App.AppActor.ActorKind.ACTOR] as TalkActor;
                                    if (talkActor != null)
                                    {
                                        fieldMotionPlay = fieldMotionPlay && !talkActor.IsMoving();
                                    }

                                    if (fieldMotionPlay)
                                    {
                                        string emoName = string.Empty;
                                        switch (emotionList[i])
                                        {
                                            case EmotionType.TalkerUnazuki:
                                                emoName = "e_sk_unaduku1";
                                                break;
                                            case EmotionType.TalkerHitei:
                                                emoName = "e_sk_hitei1";
                                                break;
                                            case EmotionType.TalkerGimon:
                                                emoName = "e_sk_gimon1";
                                                break;
                                            case EmotionType.TalkerYorokobi:
                                                emoName = "e_sk_yorokobu1";
                                                break;
                                            case EmotionType.TalkerWarai:
                                                emoName = "e_sk_warau1";
                                                break;
                                            case EmotionType.TalkerKanasimi:
                                                emoName = "e_sk_kanasi1";
                                                break;
                                            case EmotionType.TalkerKaiwa:
                                                emoName = "e_sk_kaiwa1";
                                                break;
                                            case EmotionType.TalkerIkari:
                                                emoName = "e_sk_ikari1";
                                                break;
                                            case EmotionType.TalkerMogShare:
                                                emoName = "e_sk_kyoyu1";
                                                break;
                                            case EmotionType.TalkerYorokobi_loop:
                                                emoName = "e_sk_yorokobu1_lp";
                                                break;
                                            case EmotionType.TalkerWarai2:
                                                emoName = "e_sk_warau1";
                                                break;
                                            case EmotionType.TalkerVanish:
                                                emoName = "z_erace1";
                                                break;
                                            case EmotionType.TalkerIkari2:
                                                emoName = "e_sk_ikari2";
                                                break;
                                            case EmotionType.TalkerExIdle_1:
                                                emoName = "e_ls_kaiwa1";
                                                break;
                                            case EmotionType.TalkerExIdle_2:
                                                emoName = "e_ls_kaiwa2";
                                                break;
                                            case EmotionType.TalkerMogShare_loop:
                                                emoName = "z_kyoyu1_loop";
                                                break;
                                            case EmotionType.TalkerLetterIdle:
                                                emoName = "z_lttr_idle1";
                                                break;
                                            case EmotionType.TalkerGiveLetter:
                                                emoName = "z_lttr_pass";
                                                break;
                                            case EmotionType.TalkerPickUpLetter:
                                                emoName = "z_lttr_pick";
                                                break;
                                            case EmotionType.ListenerUnazuki:
                                                emoName = "e_ls_unaduku1";
                                                break;
                                            case EmotionType.ListenerHitei:
                                                emoName = "e_ls_hitei1";
                                                break;
                                            case EmotionType.ListenerGimon:
                                                emoName = "e_ls_gimon1";
                                                break;
                                            case EmotionType.ListenerWarai:
                                                emoName = "e_ls_warau1";
                                                break;
                                            case EmotionType.ListenerKanasimi:
                                                emoName = "e_ls_kanasi1";
                                                break;
                                            case EmotionType.ListenerOdoroki:
                                                emoName = "e_ls_odoroku1";
                                                break;
                                            case EmotionType.ListenerExIdle_1:
                                                emoName = "e_ls_kaiwa1";
                                                break;
                                            case EmotionType.ListenerExIdle_2:
                                                emoName = "e_ls_kaiwa2";
                                                break;
                                            case EmotionType.ListenerVanish:
                                                emoName = "z_erace1";
                                                break;
                                            case EmotionType.ListenerWarai2:
                                                emoName = "e_ls_warau1";
                                                break;
                                            case EmotionType.ForceToIdle:
                                                emoName = "z_idle1";
                                                break;
                                        }
                                        if (!string.IsNullOrEmpty(emoName))
                                        {
                                            characterList[i].PlayMotion(emoName);
                                        }
                                    }

                                    FacialController fc_temporary = characterList[i].GetComponent<FacialController>();
                                    if (fc_temporary != null)
                                    {
                                        switch (emotionList[i])
                                        {
                                            case EmotionType.TalkerUnazuki:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                                break;
                                            case EmotionType.TalkerHitei:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                                break;
                                            case EmotionType.TalkerGimon:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Doubt2);
                                                break;
                                            case EmotionType.TalkerYorokobi:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Smile);
                                                break;
                                            case EmotionType.TalkerWarai:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Laugh);
                                                break;
                                            case EmotionType.TalkerKanasimi:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Sad);
                                                break;
                                            case EmotionType.TalkerIkari:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Anger2);
                                                break;
                                            case EmotionType.TalkerWarai2:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Smile);
                                                break;
                                            case EmotionType.ListenerUnazuki:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                                break;
                                            case EmotionType.ListenerHitei:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                                break;
                                            case EmotionType.ListenerGimon:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Doubt2);
                                                break;
                                            case EmotionType.ListenerWarai:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Laugh);
                                                break;
                                            case EmotionType.ListenerKanasimi:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Sad);
                                                break;
                                            case EmotionType.ListenerOdoroki:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Surprise);
                                                break;
                                            case EmotionType.ListenerWarai2:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Smile);
                                                break;
                                            default:
                                                fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                                break;
                                        }

                                        if (i == 0 && _currentTalkInfo.lipSync)
                                        {
                                            fc_temporary.StartLipsync(talkTime);
                                        }
                                    }
                                }
                            }

                            // Looker motions run even under fast forward, so the final poses stay
                            // consistent when messages are skipped.
                            for (int i = 0; i < _currentTalkInfo.lookerActions.Count; ++i)
                            {
                                GameObject talkActor = FindTalkActorGameObject(_currentTalkInfo.lookerActions[i].actorName);
                                if (talkActor != null)
                                {
                                    Character lookerChara = talkActor.GetComponent<Character>();
                                    lookerChara.PlayMotion(_currentTalkInfo.lookerActions[i].motionName);
                                }
                            }

                            step = TalkStep.TalkStep_MESSAGE_WAIT;
                        }
                        break;
                    case TalkStep.TalkStep_MESSAGE_WAIT:
                        {
                            // The wait does not count while a map action is still running.
                            if (!Gui.Api.IsEndShowMapAction()) { break; }

                            timer += App.Api.GetPreciseTime();
                            TalkAction action = talkActionList[0];
                            // Parses as (full screen and subtitle) or AutoCameraOnly. Elsewhere,
                            // for example a windowed talk log, the timer alone never ends a
                            // message; it needs Skip, a click, fast forward or a letter click.
                            bool msgAutoWait =  m_isFullScreen && m_isSubtitle || action.type == TalkActionType.AutoCameraOnly;
                            if ( (timer.Get() > _timerWait.Get() && msgAutoWait) || Skip || skipTalk || _fastForward || isLetterSkip() ) {
                                // 会話シーケンス終了
                                DataSheet.TextSheet3.TextRecord talkDatasheet2 = DataSheet.TextSheet3.Find(_currentTalkInfo.talkId);

                                // voice unload
                                if (_voiceLoad)
                                {
                                    // Stops the voice at once. A per-message pack is unloaded now,
                                    // while the event-wide pack stays until ResourceUnload.
                                    Sound.Api.StopSound(_voiceHandle, 0);

                                    if (!_useVoicePack)
                                    {
                                        Sound.Api.UnLoadResource(Sound.Api.GetSoundResourceName(talkDatasheet2.GetColumn07()));
                                    }
                                    _voiceLoad = false;
                                    _voiceHandle = 0;
                                }
                                // エフェクト停止
                                Effect.Api.SetEffectLoopOff(_voiceEffectHandle);
                                _voiceEffectHandle = null;
                                Effect.Api.SetEffectLoopOff(_voiceEffectHandle2);
                                _voiceEffectHandle2 = null;
                                if (_voiceSE_Handle != 0)
                                {
                                    Sound.Api.StopSound(_voiceSE_Handle, 1000);
                                    _voiceSE_Handle = 0;
                                    Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, Sound.Api.GetSoundResourceName("Resident"), "resident_se_voice_effect_loop_end", 1.0f, 0, 0, false, -1, 1.0f);
                                }

                                // Gui滞在対策
                                m_tutorialUtil.HideObjs();
                                m_tutorialUtil.SetClickObjList((List<GameObject>)null, null);
                                m_tutorialUtil.SetEnableScreenCollision(false);

                                // Both queues lose their front entry together, which keeps them
                                // aligned. With Skip set, the talk jumps to the closing fade even
                                // when actions remain.
                                talkInfoList.RemoveAt(0);
                                talkActionList.RemoveAt(0);

                                // 会話シーケンス継続
                                if ((talkActionList.Count > 0) && !Skip)
                                {
                                    step = TalkStep.TalkStep_ACTION_EXEC;
                                }
                                else
                                {
                                    step = TalkStep.TalkStep_FADEIN;
                                }

                                // 感情フラグ解除
                                GameObject targetTalkActor = FindTalkActorGameObject(_currentTalkInfo.talker);
                                Character FindTarget = null;
                                if (targetTalkActor != null)
                                {
                                    FindTarget = targetTalkActor.GetComponent<Character>();
                                }
                                GameObject partnerTalkActor = FindTalkActorGameObject(_currentTalkInfo.listener);
                                Character FindPartner = null;
                                if (partnerTalkActor != null)
                                {
                                    FindPartner = partnerTalkActor.GetComponent<Character>();
                                }

                                Character[] characters = new Character[] { FindTarget, FindPartner };
                                for (int i = 0; i < characters.Length; ++i)
                                {
                                    if (characters[i] != null)
                                    {
                                        FacialController fc_temporary = characters[i].GetComponent<FacialController>();
                                        if (fc_temporary != null)
                                        {
                                            fc_temporary.ChangeFacialExpression(FacialExpressionType.Normal);
                                            if (i == 0)
                                            {
                                                fc_temporary.StopLipsync();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case TalkStep.TalkStep_FADEIN:
                        {
                            bool isCamFadeEnable = false;
                            bool isFadeEnable = false;
                            // A closing fade runs when both the current and next action cameras
                            // exist and the next one is not an idle start, or when the current
                            // action camera has a non-zero duration. Otherwise actor deletion
                            // follows directly.
                            ActionInfo currentCamFade = Zone.Api.GetCurrentActionCamera();
                            ActionInfo nextCamFade = Zone.Api.GetNextActionCamera();
                            if (null != currentCamFade && null != nextCamFade)
                            {
                                // 次が待機コマンドなら動作完了故に必要なし
                                isCamFadeEnable = !(ActionInfo.IsIdleStart(nextCamFade.ActionType));

                                if (currentCamFade.GetElementAction().GetDuration() != 0)
                                {
                                    isFadeEnable = true;
                                }
                            }

                            if (isFadeEnable || isCamFadeEnable)
                            {
                                Zone.Api.StartActionEndFadeIn(isCamFadeEnable);
                                step = TalkStep.TalkStep_FADEIN_WAIT;
                            }
                            else
                            {
                                step = TalkStep.TalkStep_ACTOR_DELETE;
                            }
                        }
                        break;
                    case TalkStep.TalkStep_FADEIN_WAIT:
                        // Waits until the zone reports that the action-end fade has finished.
                        if (!Zone.Api.IsFadingActionEndFade())
                        {
                            step = TalkStep.TalkStep_ACTOR_DELETE;
                        }
                        break;
                    case TalkStep.TalkStep_ACTOR_DELETE:
                        // cameraを初期化する
                        cameraStep = CameraStep.End;
                        talkCameraController.Suspend();

                        // TalkChange
                        if (m_isCameraChange)
                        {
                            App.Api.SetActiveTalkActors(false);
                            isTalkActorActive = false;
                            App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, true);
                            Effect.Api.SetEffectActive(Effect.Constants.EffectLayer.Field, true);
                        }

                        // Subtitle画面の削除
                        if (m_isSubtitle)
                        {
                            Gui.Api.DestroyCinemaMessage<GuiTalkCinemaMessage>();
                            Gui.Api.DestroyCinemaController<GuiTalkCinemaControler>();
                        }
                        else
                        {
                            Gui.Api.DestroyTalkLog();
                        }
                        Gui.Api.DestroyCinemaChoice();
                        if (hasLetterMessage) {
                            Gui.Api.DestoryCinemaTerraBattleMessage();
                        }

                        // エフェクト停止
                        if (_cameraEffectHandle != null)
                        {
                            Effect.Api.SetEffectLoopOff(_cameraEffectHandle);
                            _cameraEffectHandle = null;
                        }
                        if (_cameraSE_Handle != 0)
                        {
                            Sound.Api.StopSound(_cameraSE_Handle, 1000);
                            _cameraSE_Handle = 0;
                        }
                        if (_hazyEffectHandle != null)
                        {
                            Effect.Api.SetEffectLoopOff(_hazyEffectHandle);
                            _hazyEffectHandle = null;
                        }
                        if (_voiceEffectHandle != null)
                        {
                            Effect.Api.SetEffectLoopOff(_voiceEffectHandle);
                            _voiceEffectHandle = null;
                        }
                        if (_voiceEffectHandle2 != null)
                        {
                            Effect.Api.SetEffectLoopOff(_voiceEffectHandle2);
                            _voiceEffectHandle2 = null;
                        }

                        // リスナー・ExActorがプレイヤーでない場合はリソースを破棄する。
                        foreach (TalkActorInfo actorInfo in talkActorList)
                        {
                            // With camera change, the player's talk party resource is removed.
                            // Otherwise the field player returns to field mode, its look-at is
                            // cleared and its turn speed reset to the resident value (1080 by
                            // default).
                            if (actorInfo.name == c_playerTalkName)
                            {
                                // プレイヤーならば、Modeを戻し、プレイヤーと交換したパーティーを開放
                                if (m_isCameraChange)
                                {
                                    Db.Api.RemovePartyResource(Db.DbPartyManager.DbPartyTypes.DbPartyTypes_TALK);
                                }
                                // カメラが動かない場合はTALK時に動かしている人をFIELDへ
                                else
                                {
                                    App.Api.ChangeActorMode(actorInfo.name, App.ActorMode.ActorMode_FIELD);
                                    GameObject playerObject = Api.GetPlayer();
                                    Character chara = playerObject.GetComponent<Character>();
                                    chara.ClearLookAtTarget();
                                    chara.rotAngle = Api.GetResidentFloat("FieldRotAngleSpeed", 1080.0f);
                                }
                            }
                            // プレイヤー以外ならば削除しておく
                            else
                            {
                                // Other actors' "_talk" instances are removed with camera change.
                                // Without it, the shared field actors are returned to field mode
                                // and their look-at cleared.
                                GameObject talkActor = FindTalkActorGameObject(actorInfo.name);
                                if (m_isCameraChange)
                                {
                                    App.GameInstanceManager.RemoveInstanceArg arg = new Ixrelin.App.GameInstanceManager.RemoveInstanceArg();
                                    arg.callback = new App.GameInstanceManager.CreateInstanceCallBack(Ixrelin.App.AppManager._i.appActorManager.delegateRemoveActor);
                                    arg.callbacktag = null;
                                    App.Api.RemoveCharaInstanceCommand(talkActor.name, arg);
                                }
                                else
                                {
                                    App.Api.ChangeActorMode(talkActor.name, App.ActorMode.ActorMode_FIELD);
                                    Character chara = talkActor.GetComponent<Character>();
                                    chara.ClearLookAtTarget();
                                }
                            }
                        }

                        // カメラの初期化位置を設定しておく
                        FieldManager.Instance.fieldCameraController.SetupIdleCamera();

                        step = TalkStep.TalkStep_ACTOR_DELETE_WAIT;
                        break;

                    case TalkStep.TalkStep_ACTOR_DELETE_WAIT:
                        // Guiの削除関係はリクエストベースなので、リクエスト終了検知。
                        if (m_isSubtitle)
                        {
                            if (GuiManager.Instance.GetProduct<GuiCinemaMessage>() != null) { break; }
                            if (GuiManager.Instance.GetProduct<GuiCinemaControler>() != null) { break; }
                        }
                        else
                        {
                            if (GuiManager.Instance.GetProduct<GuiTalkLog>() != null) { break; }
                        }
                        if (GuiManager.Instance.GetProduct<GuiCinemaChoice>() != null) { break; }

                        bool allEnd = true;
                        foreach (TalkActorInfo actorInfo in talkActorList)
                        {
                            GameObject talkActor = FindTalkActorGameObject(actorInfo.name);
                            
                            if (talkActor != null && App.Api.FindAppActor(talkActor.name).getMode() == App.ActorMode.ActorMode_CINEMA)
                            {
                                allEnd = false;
                                break;
                            }
                        }
                        if (allEnd)
                        {
                            step = TalkStep.TalkStep_ACTION_CAMERA_END_WAIT;
                        }
                        break;

                    case TalkStep.TalkStep_ACTION_CAMERA_END_WAIT:
                        // 検見先ツールで回す場合は、Resourceを解放する
                        if (Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_CHARA_TEST ||
                            Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_EVENT_TEST)
                        {
                            step = TalkStep.TalkStep_EXIT;
                            resourceStep = ResourceStep.ResourceUnload;
                        }
                        break;

                    case TalkStep.TalkStep_EXIT:
                        // Talk actors are reactivated on exit, matching how ACTOR_DELETE leaves
                        // them.
                        if (m_isCameraChange)
                        {
                            App.Api.SetActiveTalkActors(true);
                        }

                        // トークアクターは、参加者リストを再作成する仕様なので破棄
                        talkActorList.Clear();

                        Gui.Api.SetEnableTalkIcon(true);

                        // トーク演出を終了する
                        Gui.Api.ChangeFadeColorAlpha(c_TalkEventFadeName, Gui.Api.GetFadeColor(c_TalkEventFadeName), 0.0f, 0.0f);
                        step = TalkStep.TalkStep_END;
                        break;
                    case TalkStep.TalkStep_END:
                        break;
                }

                switch (resourceStep)
                {
                    case ResourceStep.None:
                        break;
                    // Requests every spec except "system". Only the last task id is kept, so
                    // ResourceLoadWait waits on the final request together with the party, voice
                    // and sound tasks.
                    case ResourceStep.CharSpecLoad:
                        task = 0u;
                        for (int i = 0; i < talkSpec.Count; ++i)
                        {
                            if (talkSpec[i] != "system")
                            {
                                task = Loader.Api.LoadCharaSpec(talkSpec[i]);
                            }
                        }
                        resourceStep = ResourceStep.ResourceLoad;
                        break;
                    case ResourceStep.ResourceLoad:
                        // The heavier loads start only when no party change is pending: the party
                        // is reloaded, the event voice and sound packs are requested, and a fresh
                        // TutorialUtil is made for message boxes.
                        if (Db.Api.IsPartyStatusNone())
                        {
                            Db.Api.ReloadPartyResource();

                            if (!string.IsNullOrEmpty(_voicePackName))
                            {
                                // Region 3 with pack file "ab_12" gives
                                // "Sound/Region0003/talkEvent/<voice>/ab_12".
                                string voicePackResourcePath = "Sound/Region" + _soundRefRegion.ToString("D4") + "/talkEvent/" + App.Api.GetVoice() + "/" + _voicePackFileName;
                                voicePackTaskId =
                                   Sound.Api.LoadVoiceResourcePack(Sound.Api.GetSoundResourceName(_voicePackName), 
                                        voicePackResourcePath, false, false);
                            }

                            if (!string.IsNullOrEmpty(_talkEventSoundPack))
                            {
                                // Sound packs come from the region's "/field/" folder rather than
                                // "/talkEvent/".
                                string soundPackResourcePath = "Sound/Region" + _soundRefRegion.ToString("D4") + "/field/" + _talkEventSoundPack;
                                soundPackTaskId = Sound.Api.LoadResourcePack(Sound.Api.GetSoundResourceName(_talkEventSoundPack), soundPackResourcePath, false, false, false);
                            }

                            m_tutorialUtil = TutorialUtil.Create(GuiManager.Instance.GetPanel(Gui.Constants.PanelKind.MessageBox), "__TutorialUtil");
                            m_tutorialUtil.SetClickObjList((List<GameObject>)null, null);
                            m_tutorialUtil.SetEnableScreenCollision(false);

                            resourceStep = ResourceStep.ResourceLoadWait;
                        }
                        break;
                    case ResourceStep.ResourceLoadWait:
                        // All tracked tasks must be gone and the party idle. The event voice pack
                        // is then treated as usable only if its resource can be found, which
                        // decides the per-message voice path.
                        if (!App.Api.IsExistTaskId(task) &&
                            Db.Api.IsPartyStatusNone() &&
                            !App.Api.IsExistTaskId(voicePackTaskId) &&
                            !App.Api.IsExistTaskId(soundPackTaskId))
                        {
                            task = 0;
                            voicePackTaskId = 0;
                            soundPackTaskId = 0;
                            _useVoicePack = (Loader.Api.GetSoundResource(Sound.Api.GetSoundResourceName(_voicePackName)) != null);
                            resourceStep = ResourceStep.EndRequestWait;
                        }
                        break;
                    // Resources stay loaded until Unload moves the machine on, because the talk
                    // steps are still using them.
                    case ResourceStep.EndRequestWait:
                        // Talkステップ側の動作を待たないといけないので、解放はしない
                        break;
                    case ResourceStep.TalkStepEndWait:
                        // Unloading starts only after the talk reaches END, so nothing is released
                        // while actors or voices are still in use.
                        if (step >= TalkStep.TalkStep_END)
                        {
                            resourceStep = ResourceStep.ResourceUnload;
                        }
                        break;
                    // Every loaded spec except "system" is released, then the event sound pack,
                    // the event voice pack if it was used, and the TutorialUtil made in
                    // ResourceLoad.
                    case ResourceStep.ResourceUnload:
                        task = 0;
                        for (int i = 0; i < talkSpec.Count; ++i)
                        {
                            if (talkSpec[i] != "system")
                            {
                                task = Loader.Api.UnLoadCharaSpec(talkSpec[i]);
                            }
                        }
                        talkSpec.Clear();

                        if (!string.IsNullOrEmpty(_talkEventSoundPack))
                        {
                            soundPackTaskId = Sound.Api.UnLoadResource(Sound.Api.GetSoundResourceName(_talkEventSoundPack));
                        }

                        if (_useVoicePack)
                        {
                            voicePackTaskId = Sound.Api.UnLoadResource(Sound.Api.GetSoundResourceName(_voicePackName));
                        }

                        m_tutorialUtil.Destroy();
                        Gui.Api.UnInstantiate(m_tutorialUtil.gameObject, false);

                        resourceStep = ResourceStep.ResourceUnloadWait;
                        break;
                    case ResourceStep.ResourceUnloadWait:
                        // Once every unload task is gone, the voice pack, region and sound pack
                        // values are reset so the next SetTalk starts clean, and the machine
                        // returns to End, where Load is accepted again.
                        if (!App.Api.IsExistTaskId(task) &&
                            !App.Api.IsExistTaskId(voicePackTaskId) &&
                            !App.Api.IsExistTaskId(soundPackTaskId))
                        {
                            task = 0;
                            voicePackTaskId = 0;
                            soundPackTaskId = 0;
                            _voicePackName = string.Empty;
                            _useVoicePack = false;
                            _soundRefRegion = 0;
                            _talkEventSoundPack = string.Empty;

                            resourceStep = ResourceStep.End;
                        }
                        break;
                    case ResourceStep.End:
                        break;
                }
            }

            /// <summary>
            /// Camera work runs only with camera change. Setup waits out _cameraTimerWait, then
            /// calls SetUpCamera; a true result restarts the shot clock. Every frame, UpdateCamera
            /// receives the seconds on timer_keep.
            /// </summary>
            public void LateUpdate()
            {
                switch (cameraStep)
                {
                    case CameraStep.CameraSetup:
                        // camera change
                        if (m_isCameraChange)
                        {
                            _cameraTimer += App.Api.GetPreciseTime();
                            if (_cameraTimer.Get() >= _cameraTimerWait.Get())
                            {
                                if (talkCameraController.SetUpCamera(_currentTalkInfo))
                                {
                                    timer_keep = new PreciseTime(0);
                                }
                                cameraStep = CameraStep.CameraUpdate;
                            }
                            talkCameraController.UpdateCamera(timer_keep.GetSecond());
                        }
                        break;
                    case CameraStep.CameraUpdate:
                        if (m_isCameraChange)
                        {
                            timer_keep += App.Api.GetPreciseTime();
                            talkCameraController.UpdateCamera(timer_keep.GetSecond());
                        }
                        break;
                }
            }

            /// <summary>
            /// Callback for a screen click on a MessageBox row; it ends the current message through
            /// SkipTalk.
            /// </summary>
            void __OnClickMsg()
            {
                SkipTalk();
            }
        }
    }
}
