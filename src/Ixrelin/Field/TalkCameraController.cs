/*
 * Chooses and drives a camera for field conversations. BuildTalkChain rewrites the camera_type and
 * changeCamera of every line in a talk list through a fixed series of passes, then resets the
 * per-chain state. SetUpCamera is called per line: it picks a parameter id, the talker's head
 * height and the look-at centre, and, once per chain, the side of the talker–listener line the
 * camera keeps to. UpdateCamera reads that id from the data sheets and blends camera placement,
 * look point, distance and depth of field between two keyframe records, writing to the named
 * camera that Suspend removes and Resume recreates.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Talk;
using UnityEngine;

namespace Ixrelin.Field
{
	public class TalkCameraController
	{
		/// <summary>
		/// NONE and NO_CHANGE make SetUpCamera return false and UpdateCamera do nothing; the VOICE_
		/// values are produced by BuildTalkChain from BUSTUP, KNEESHOT and LONGSHOT on voiced
		/// lines.
		/// </summary>
		public enum TalkCameraType
		{
			TalkCamera_NONE,

			TalkCamera_BUSTUP,
			TalkCamera_KNEESHOT,
			TalkCamera_SHOULDER,
			TalkCamera_LONGSHOT,
			TalkCamera_PERSPECTIVE,
			TalkCamera_MONOLOGUE,

			TalkCamera_JOIN_TALK,
			TalkCamera_LEAVE_TALK,

			TalkCamera_WALKING,

			TalkCamera_LETTER,

			TalkCamera_VOICE_BUSTUP,
			TalkCamera_VOICE_KNEESHOT,
			TalkCamera_VOICE_LONGSHOT,

			TalkCamera_NO_CHANGE

		}

		/// <summary>
		/// Name under which the talk camera is created, looked up and removed through App.Api.
		/// </summary>
		const string c_cameraName = "TalkCamera";
		CameraObject m_talkCamera;

		/// <summary>
		/// Talker-to-listener vector and talker head position, recorded with the normal when the
		/// line is first fixed in a chain.
		/// </summary>
		Vector3 m_imaginaryLine;
		Vector3 m_imaginaryLineStart;
		/// <summary>
		/// Horizontal normal of the talker–listener line, turned toward the initial camera side;
		/// UpdateCamera flips its per-frame side vector to agree with it, so the camera keeps one
		/// side for the whole chain.
		/// </summary>
		Vector3 m_imaginaryLineNormal;
		/// <summary>
		/// Look-at point chosen in SetUpCamera; used instead of the talker's head when
		/// m_alwaysFocusTalker is false.
		/// </summary>
		Vector3 m_center;

		/// <summary>
		/// Eye height of the current talker, taken from its head element in SetUpCamera; it keeps
		/// the previous call's value (0 at first) when no head element is found.
		/// </summary>
		float m_headHeight;

		bool m_isCameraSetup;
		/// <summary>
		/// Forward direction of the active camera when SetUpCamera finished; lines marked
		/// keepLastDir start their move from this direction.
		/// </summary>
		Vector3 m_startCameraDir = Vector3.zero;

		/// <summary>
		/// Set per line: false for leaving lines and for JOIN_TALK and LEAVE_TALK, which then frame
		/// around m_center instead of the talker.
		/// </summary>
		bool m_alwaysFocusTalker = true;
		bool m_keepLastCameraDirection;

		/// <summary>
		/// Cleared by BuildTalkChain so the first SetUpCamera of a chain fixes the line and its
		/// normal; later lines reuse them.
		/// </summary>
		bool m_isImaginaryLineInitialized;

		/// <summary>
		/// Line being shown and the one before it; comparing their talkers decides keepLastDir.
		/// </summary>
		FieldTalkManager.TalkInfo m_playingInfo;
		FieldTalkManager.TalkInfo m_prevInfo;

		#region REIN
		/// <summary>
		/// Drops the reference together with the camera; Resume recreates it on demand.
		/// </summary>
		public void Suspend()
		{
			if( App.Api.GetCamera( c_cameraName ) != null )
			{
				App.Api.RemoveCamera( c_cameraName );
				m_talkCamera = null;
			}
		}

		/// <summary>
		/// Creates the camera only when none exists under the name, so calling it before every
		/// setup makes no duplicates; m_talkCamera is assigned only on creation, while UpdateCamera
		/// fetches the camera by name.
		/// </summary>
		public void Resume()
		{
			if( App.Api.GetCamera( c_cameraName ) == null )
			{
				m_talkCamera = App.Api.CreateCamera( c_cameraName, CameraLayer.CameraLayer_CINEMA );
			}
		}
		#endregion

		/// <summary>
		/// Edits the entries in place, which works because TalkInfo is a reference type held by the
		/// list; the passes run in a fixed order and each sees the earlier ones' changes. An empty
		/// list returns before any state is reset.
		/// </summary>
		public void BuildTalkChain( List<FieldTalkManager.TalkInfo> talkInfoList )
		{
			if( talkInfoList.Count <= 0 )
			{
				return;
			}
			for( int i = 0; i < talkInfoList.Count; i++)
			{
				FieldTalkManager.TalkInfo info = talkInfoList[i];

				// Only automatic lines get the BUSTUP default; every line starts with changeCamera
				// true and an empty parameter id, which SetUpCamera fills.
				if( info.autoCamera ) 
				{
					if( info.camera_type == TalkCameraType.TalkCamera_NONE ) 
					{
						info.camera_type = TalkCameraType.TalkCamera_BUSTUP;
					}
				}

				info.changeCamera = true;
				info.camParamId = string.Empty;
			}

			FieldTalkManager.TalkInfo prevInfo = null;

			int sameCount = 0;

			//最初の発言の画角を変更
			FieldTalkManager.TalkInfo firstTalkInfo = talkInfoList.First();
			//モノローグ以外
			if( firstTalkInfo != null && !string.IsNullOrEmpty( firstTalkInfo.listener ) && firstTalkInfo.autoCamera )
			{
				// For an opening automatic BUSTUP that has a listener: talker "mog" gets KNEESHOT,
				// a voiced line keeps BUSTUP, anything else becomes SHOULDER.
				if( firstTalkInfo.camera_type == TalkCameraType.TalkCamera_BUSTUP )
				{
					if( firstTalkInfo.talker == "mog" )
					{ // モグは膝カメ
						firstTalkInfo.camera_type = TalkCameraType.TalkCamera_KNEESHOT;
					}
					else if( firstTalkInfo.voiceSpeak )
					{ //音声の場合は、バストアップ
						firstTalkInfo.camera_type = TalkCameraType.TalkCamera_BUSTUP;
					}
					else
					{ //それ以外は肩ごしカメラ
						firstTalkInfo.camera_type = TalkCameraType.TalkCamera_SHOULDER;
					}
				}
			}
			#region 単発のBastup変更
			// sameCount counts consecutive pairs in which the same talker has BUSTUP twice in a
			// row. Example: talker A with BUSTUP at indices 0–3 gives counts 1, 2, 3 at i = 1, 2,
			// 3, so at i = 3 index 2 becomes KNEESHOT and the count restarts.
			prevInfo = null;
			sameCount = 0;

			for( int i = 0; i < talkInfoList.Count; i++)
			{
				FieldTalkManager.TalkInfo info = talkInfoList[i];

				if ( prevInfo != null )
				{
					// 前発言と同じ
					if ( info.talker == prevInfo.talker )
					{
						if( info.camera_type == TalkCameraType.TalkCamera_BUSTUP && prevInfo.camera_type == TalkCameraType.TalkCamera_BUSTUP )
						{
							sameCount ++;
							if( sameCount >= 3 )
							{
								// A manual previous line is left alone and the count is not reset,
								// so the next same-talker BUSTUP pair (count 4) tries again on the
								// following entry.
								if( prevInfo.autoCamera )
								{
									prevInfo.camera_type = TalkCameraType.TalkCamera_KNEESHOT;
									sameCount = 0;
								}
							}
						}
						else
						{
							sameCount = 0;
						}
					}
					else
					{
						sameCount = 0;
					}

				}

				prevInfo = info;

			}
			#endregion

			#region BUSTUP 3連続の置き換え
			//話者が交互にバストアップで続く場合は最後のやつを膝カメにする
			prevInfo = null; 
			FieldTalkManager.TalkInfo nextInfo = null;
			sameCount = 0;
			for( int i = 0; i < talkInfoList.Count; i++ )
			{   
				// ElementAtOrDefault returns null for index −1 and past the end, so the first and
				// last entries are never the middle of a triple.
				prevInfo = talkInfoList.ElementAtOrDefault( i - 1 );
				nextInfo = talkInfoList.ElementAtOrDefault( i + 1 );
				if( prevInfo == null || nextInfo == null ) {
					continue;
				}

				FieldTalkManager.TalkInfo info = talkInfoList[i];
				//ターゲットをはさむ
				if( info.talker != prevInfo.talker && info.talker != nextInfo.talker  )
				{
					if ( prevInfo.camera_type == TalkCameraType.TalkCamera_BUSTUP 
					    && info.camera_type == TalkCameraType.TalkCamera_BUSTUP 
					    && nextInfo.camera_type == TalkCameraType.TalkCamera_BUSTUP ) {
						
						// ラストのカメラ指定されていない
						if( nextInfo.autoCamera )
						{
							nextInfo.camera_type = TalkCameraType.TalkCamera_KNEESHOT;
							i += 2;
						}
						
					}
				}
			}
			#endregion
			#region OutPerspective back Bastup
			//OutLookの会話がある場合
			prevInfo = null;

			// An automatic BUSTUP right after PERSPECTIVE, LONGSHOT or KNEESHOT (including those
			// set by the passes above) keeps the wider shot, and the i++ skips checking the entry
			// after it. Example: KNEESHOT at 2, BUSTUP at 3: index 3 gets changeCamera false and
			// the loop continues at i = 5.
			for( int i = 0; i < talkInfoList.Count; i++)
			{
				prevInfo = talkInfoList.ElementAtOrDefault( i - 1 );
				if( prevInfo == null ) {
					continue;
				}

				FieldTalkManager.TalkInfo info = talkInfoList[i];

				if( prevInfo.camera_type == TalkCameraType.TalkCamera_PERSPECTIVE
				    || prevInfo.camera_type == TalkCameraType.TalkCamera_LONGSHOT
				    || prevInfo.camera_type == TalkCameraType.TalkCamera_KNEESHOT)
				{	
					if( info.camera_type == TalkCameraType.TalkCamera_BUSTUP )
					{
						if( info.autoCamera )
						{
							//OutLookに戻るときはバツアプでは戻らない。
							info.changeCamera = false;

							//OutLook出戻り時は、カットの配分が間違っているので、
							//パターンを読まないように飛ばす。
							i++;
						}
					}
				}
			}
			#endregion

			#region 同じ画角を再生しない
			// prevCameraInfo is the last line that still changes the camera; a later line with the
			// same talker and camera_type is dropped. Lines already at false are skipped and do
			// not move the reference, so A BUSTUP, B unchanged, A BUSTUP also leaves the second A
			// line unchanged.
			prevInfo = null;
			FieldTalkManager.TalkInfo prevCameraInfo = null;
			for( int i = 0; i < talkInfoList.Count; i++)
			{
				FieldTalkManager.TalkInfo info = talkInfoList[i];
				
				if( info.changeCamera ) //前回の値が同じ場合再生なし
				{
					if( prevCameraInfo != null && info.talker == prevCameraInfo.talker && info.camera_type == prevCameraInfo.camera_type ) 
					{
						info.changeCamera = false;  
					}
					else 
					{
						prevCameraInfo = info;
					}
				}
			}
			#endregion

			#region 音声の場合はカメラのポーラーを変更する

			// Runs after the duplicate pass, so duplicates are judged on the unvoiced types;
			// SHOULDER, PERSPECTIVE and the remaining values are not remapped.
			for( int i = 0; i < talkInfoList.Count; i++)
			{
				FieldTalkManager.TalkInfo info = talkInfoList[i];
				
				if( info.voiceSpeak )
				{
					switch( info.camera_type )
					{
					case TalkCameraType.TalkCamera_BUSTUP:
						info.camera_type = TalkCameraType.TalkCamera_VOICE_BUSTUP;
						break;
					case TalkCameraType.TalkCamera_KNEESHOT:
						info.camera_type = TalkCameraType.TalkCamera_VOICE_KNEESHOT;
						break;
					case TalkCameraType.TalkCamera_LONGSHOT:
						info.camera_type = TalkCameraType.TalkCamera_VOICE_LONGSHOT;
						break;
					}
				}
			}
			#endregion
			// Resets the chain state so the next SetUpCamera fixes a new line and no keepLastDir
			// comparison reaches back into the previous chain.
			m_isImaginaryLineInitialized = false;
			m_playingInfo = null;
			m_prevInfo    = null;
		}

		/// <summary>
		/// up × diff is horizontal and perpendicular to the talker-to-listener direction; it is
		/// flipped so its dot with cameraDir is not negative. Example: diff (1,0,0) gives (0,0,−1);
		/// with cameraDir (0,0,1) the dot is −1, so it becomes (0,0,1). Callers store the line
		/// vector and start themselves.
		/// </summary>
		void _initializeImaginaryline( Vector3 diff, Vector3 cameraDir )
		{	
			m_imaginaryLineNormal = Vector3.Cross( Vector3.up, diff );
			m_imaginaryLineNormal.y = 0f;

			if( Vector3.Dot( cameraDir, m_imaginaryLineNormal ) < 0 ) {
				m_imaginaryLineNormal = -m_imaginaryLineNormal;
			}

			m_isImaginaryLineInitialized = true;
		}

		/// <summary>
		/// Only BUSTUP, SHOULDER, KNEESHOT and LONGSHOT get a talker prefix, tested in the order
		/// mog, echo, big_; a talk that is not full screen adds hf_ in front of everything.
		/// Example: talker "mog01", KNEESHOT, not full screen gives "hf_mog_kneeshot_01"; a
		/// full-screen VOICE_BUSTUP line stays "voice_bastup_01".
		/// </summary>
		string _getParamId( FieldTalkManager.TalkInfo info, string keyword )
		{
			string paramId = keyword;

			if(	info.camera_type == TalkCameraType.TalkCamera_BUSTUP
			||	info.camera_type == TalkCameraType.TalkCamera_SHOULDER
			||	info.camera_type == TalkCameraType.TalkCamera_KNEESHOT
			||	info.camera_type == TalkCameraType.TalkCamera_LONGSHOT
			){
				if( info.talker.StartsWith( "mog" ) )
				{
					paramId = "mog_" + paramId;
				}
				else if( info.talker.StartsWith( "echo" ) )
				{
					paramId = "echo_" + paramId;
				}
				else if( info.talker.StartsWith( "big_" ) )
				{
					paramId = "gaint_" + paramId;
				}
			}

			if( !FieldManager.Instance.talkManager.IsFullScreen )
			{
				paramId = "hf_" + paramId;
			}

			return paramId;
		}

		/// <summary>
		/// Returns true only when a new shot was set up; lines that are NONE, NO_CHANGE or were
		/// given changeCamera false by BuildTalkChain leave the current shot and m_playingInfo as
		/// they were.
		/// </summary>
		public bool SetUpCamera( FieldTalkManager.TalkInfo info )
		{
			if( info.camera_type == TalkCameraType.TalkCamera_NONE 
			   || info.camera_type == TalkCameraType.TalkCamera_NO_CHANGE ) 
			{
				return false;
			}

			if( !info.changeCamera ) 
			{ 
				return false; 
			}

			// Recreates the talk camera if Suspend removed it.
			Resume();

			GameObject talkActorGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(info.talker);
			Character talkCharaConrol = talkActorGameObject.GetComponent<Character>();
			
			// The talker object must exist and carry a Character; slot 3 of its app actor is read
			// as a TalkActor for the leaving check.
			Ixrelin.Talk.TalkActor talkerTalkActor = (App.Api.FindAppActor( talkActorGameObject.name ).actors[3] as Ixrelin.Talk.TalkActor);

			GameObject listenrTalkActorGameObject= null;
			Character listenrCharaConrol = null;
			// When talker and listener differ and the listener is found, each turns its look-at to
			// the other's head unless that actor is leaving the talk.
			if( info.talker != info.listener )
			{
				listenrTalkActorGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(info.listener);
				if( listenrTalkActorGameObject != null )
				{
					listenrCharaConrol   = listenrTalkActorGameObject.GetComponent<Character>();

					Ixrelin.Talk.TalkActor listenrTalkActor = (App.Api.FindAppActor( listenrTalkActorGameObject.name ).actors[3] as Ixrelin.Talk.TalkActor);
					if( !talkerTalkActor.IsLeavingTalk )
					{
						talkCharaConrol.SetLookAtTarget( listenrTalkActorGameObject.name, 
						                                ExtensionElementIdDefinition.GetName( ExtensionElementIdDefinition.Index.BODY_HEAD ) );
					}

					if( !listenrTalkActor.IsLeavingTalk )
					{
						listenrCharaConrol.SetLookAtTarget( talkActorGameObject.name,
						                                   ExtensionElementIdDefinition.GetName( ExtensionElementIdDefinition.Index.BODY_HEAD ) );
					}


				}
			}

			//顔の位置を取得
			Vector3 talkPointPos = talkActorGameObject.transform.position;
			float popEyePos = 0.0f;
			
			if( talkCharaConrol.GetElementIdTransform( "body_head" ) != null )
			{
				talkPointPos = talkCharaConrol.GetElementIdTransform( "body_head" ).position;
				popEyePos    = talkPointPos.y;
				
				m_headHeight = popEyePos;
			}

			// For mog talkers the height is raised when it is below the centre actor's ground y +
			// 1.0. Example: centre actor at y = 0 and mog head at 0.6: 0.6 < 1.0, so the height
			// becomes 1.68.
			if( info.talker.StartsWith( "mog" ) )
			{
				GameObject mainCharGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(FieldManager.Instance.talkManager.CenterActorName);
				float mainCharPopEyePos = mainCharGameObject.transform.position.y;
				if( m_headHeight < ( mainCharPopEyePos + 1.0f ) )
				{
					m_headHeight = mainCharPopEyePos + 1.68f;
				}
			}

			talkPointPos.y = m_headHeight;
			
			//聞き手の位置を取得
			Vector3 listnerPointPos = new Vector3();
			// Without a listener the target is one unit ahead of the talker along its facing, so
			// the line still has a direction.
			if( listenrTalkActorGameObject != null )
			{
				listnerPointPos = listenrTalkActorGameObject.transform.position;
				if( listenrCharaConrol.GetElementIdTransform( "body_head" ) != null )
				{
					listnerPointPos = listenrCharaConrol.GetElementIdTransform( "body_head" ).position;
				}
			}
			else 
			{
				listnerPointPos = (talkActorGameObject.transform.rotation * Vector3.forward) + talkActorGameObject.transform.position;
			}

			
			m_alwaysFocusTalker = true;
			if( info.isLeaving ) 
			{
				m_alwaysFocusTalker = false;
			}

			Vector3 m_talkLookAtPointPos = talkPointPos;
			// cameraDir only matters when this call fixes the imaginary line; it decides which way
			// the normal points.
			Vector3 cameraDir            = m_talkLookAtPointPos - App.Api.GetActiveCamera().position;

			//imaginaryLine の計算用
			if( !m_isImaginaryLineInitialized)
			{
				// Before the line is fixed, a talk not involving the centre actor takes its side
				// from the centre actor toward the talker; one involving the centre actor but not
				// "echo" takes it from the talker toward echo (the vector is negated). Otherwise
				// the active camera's direction to the talker head is kept.
				if( info.talker != FieldManager.Instance.talkManager.CenterActorName && info.listener != FieldManager.Instance.talkManager.CenterActorName )
				{
					//ファインが喋っていない
					GameObject mainCharGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(FieldManager.Instance.talkManager.CenterActorName);
					if( mainCharGameObject != null)
					{
						cameraDir = m_talkLookAtPointPos - mainCharGameObject.transform.position;
						cameraDir.y = 0;
					}
				}
				else if( info.talker != "echo" && info.listener != "echo" )
				{
					GameObject echoArtActorGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject("echo");
					if( echoArtActorGameObject != null)
					{
						cameraDir = m_talkLookAtPointPos - echoArtActorGameObject.transform.position;
						cameraDir.y = 0;
						cameraDir = -cameraDir;
					}
				}
			}

			// Each case fixes the line once per chain and picks the keyword for the parameter id;
			// NONE and NO_CHANGE returned above, so default only takes values outside the enum and
			// leaves camParamId as it was.
			switch( info.camera_type )
			{
			case TalkCameraType.TalkCamera_BUSTUP:
			case TalkCameraType.TalkCamera_MONOLOGUE:

				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine 	 = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				info.camParamId = _getParamId( info, "bastup_01" );

				break;

			case TalkCameraType.TalkCamera_SHOULDER:
				
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos  - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "shoulder_01" );

				break;

				
			case TalkCameraType.TalkCamera_KNEESHOT:
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "kneeshot_01" );
				break;

			case TalkCameraType.TalkCamera_VOICE_BUSTUP:
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "voice_bastup_01" );
				break;

			case TalkCameraType.TalkCamera_VOICE_KNEESHOT:
				
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "voice_kneeshot_01" );
				break;
				
			case TalkCameraType.TalkCamera_VOICE_LONGSHOT:
				
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "voice_longshot_01" );
				break;

			case TalkCameraType.TalkCamera_PERSPECTIVE:

				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}

				info.camParamId = _getParamId( info, "background_01" );

				break;

			case TalkCameraType.TalkCamera_LONGSHOT:

				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}

				info.camParamId = _getParamId( info, "longshot_01" );

				break;


			// Join and leave lines use the talker's layout position at head height as the centre
			// and stop following the talker.
			case TalkCameraType.TalkCamera_JOIN_TALK:
				
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}

				info.camParamId = _getParamId( info, "kneeshot_01" );
				//中割りのポジション
				m_talkLookAtPointPos = FieldManager.Instance.talkManager.FindTalkActorLayoutPos( info.talker );
				m_talkLookAtPointPos.y = m_headHeight;	
				m_alwaysFocusTalker = false;

				break;

			case TalkCameraType.TalkCamera_LEAVE_TALK:
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}

				info.camParamId = _getParamId( info, "shoulder_01" );

				//中割りのポジション
				m_talkLookAtPointPos = FieldManager.Instance.talkManager.FindTalkActorLayoutPos( info.talker );
				m_talkLookAtPointPos.y = m_headHeight;	


				m_alwaysFocusTalker = false;

				break;

			case TalkCameraType.TalkCamera_WALKING:

				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}
				
				info.camParamId = _getParamId( info, "longshot_01" );
				break;





			case TalkCameraType.TalkCamera_LETTER:
				if( !m_isImaginaryLineInitialized ) 
				{
					Vector3 diff = listnerPointPos - talkPointPos;
					_initializeImaginaryline( diff, cameraDir );
					m_imaginaryLine = diff;
					m_imaginaryLineStart = talkPointPos;
				}

				info.camParamId = _getParamId( info, "letter_background_01" );
				break;
			default:
				break;
			}

			// A same-talker follow-up of BUSTUP, KNEESHOT, LONGSHOT, MONOLOGUE or VOICE_BUSTUP is
			// marked keepLastDir unless the previous shot was PERSPECTIVE, so UpdateCamera starts
			// it from the current view direction.
			m_prevInfo = m_playingInfo;
			m_playingInfo = info;

			if( m_prevInfo != null )
			{
				if( m_prevInfo.talker == m_playingInfo.talker )
				{
					switch( info.camera_type )
					{
					case TalkCameraType.TalkCamera_BUSTUP:
					case TalkCameraType.TalkCamera_KNEESHOT:
					case TalkCameraType.TalkCamera_LONGSHOT:
				
					case TalkCameraType.TalkCamera_MONOLOGUE:
					case TalkCameraType.TalkCamera_VOICE_BUSTUP:
						{
							if( m_prevInfo.camera_type != TalkCameraType.TalkCamera_PERSPECTIVE )
							{
								m_playingInfo.keepLastDir = true;
							}
						}
						break;
					}
				}	
			}

			m_center = m_talkLookAtPointPos;

			CameraObject cam = App.Api.GetActiveCamera();
			// Captured from the active camera before UpdateCamera moves the talk camera for this
			// line.
			m_startCameraDir	= ( cam.rotation * Vector3.forward ).normalized;

			return true;
		}
		

		/// <summary>
		/// Recomputes the shot on every call from live actor positions, so it follows moving
		/// characters; time divided by the parameter record's weight gives the 0..1 progress
		/// through the move.
		/// </summary>
		public void UpdateCamera( float time )
		{
			//未設定の場合はスキップ
			FieldTalkManager.TalkInfo info = m_playingInfo;
			// Nothing is drawn until SetUpCamera has accepted a line since the last
			// BuildTalkChain.
			if( info == null ) return;

			if( info.camera_type == TalkCameraType.TalkCamera_NONE 
			   || info.camera_type == TalkCameraType.TalkCamera_NO_CHANGE ) 
			{
				return;
			}

			//話者の取得
			GameObject talkerGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(info.talker);
			Character  talkerCharacter  = null;
			if( talkerGameObject != null )
			{
				talkerCharacter  = talkerGameObject.GetComponent<Character>();
			}
			else 
			{
				return;
			}

			GameObject listenerGameObject= null;
			Character  listenerCharacter = null;
			if( info.talker != info.listener )
			{
				listenerGameObject = FieldManager.Instance.talkManager.FindTalkActorGameObject(info.listener);
				if( listenerGameObject != null )
				{
					listenerCharacter   = listenerGameObject.GetComponent<Character>();
				}
			}

			//顔の位置を取得
			Vector3 talkerPointPos = talkerGameObject.transform.position;
			// Only the talker's ground position is live; its height is the one fixed in
			// SetUpCamera.
			talkerPointPos.y = m_headHeight;
			
			//聞き手の位置を取得
			Vector3 listenrPointPos = Vector3.zero;
			Quaternion handedness   = Quaternion.identity;

			bool isMultiTalk = false;
			// While mog stands by, a talk between the centre actor and mog ignores the listener
			// and frames from the talker's own facing.
			if( FieldManager.Instance.talkManager.IsMogStandBy )
			{
				if( ( info.talker   == FieldManager.Instance.talkManager.CenterActorName && info.listener == "mog" )
				   ||( info.talker  == "mog" && info.listener == FieldManager.Instance.talkManager.CenterActorName )	)
				{
					isMultiTalk = true;
				}
			}

			if( listenerGameObject != null 
			   && !isMultiTalk )
			{
				listenrPointPos = listenerGameObject.transform.position;
				// This height never affects the result: every later use either flattens the
				// talker-to-listener vector or crosses it with up.
				listenrPointPos.y = listenrPointPos.y + m_headHeight;

				//聞き手方向の回転生成
				Vector3 lpointdiff = listenrPointPos - talkerPointPos;
				lpointdiff.y = 0.0f;
				// handedness is the horizontal facing from talker to listener; the keyframe
				// offsets are read in this frame.
				handedness = Quaternion.LookRotation( lpointdiff, Vector3.up );
			}
			else 
			{
				listenrPointPos = (talkerGameObject.transform.rotation * Vector3.forward) + talkerPointPos;
				handedness = talkerGameObject.transform.rotation;
			}
			// A camParamId with no record leaves the camera where it was.
			ItemSheet7.ItemRecord paramData = DataSheet.ItemSheet7.Find( info.camParamId );
			if( paramData != null )
			{
				// up × (listener − talker) is horizontal and perpendicular to the line; flipping
				// it to match m_imaginaryLineNormal keeps the chain's side even after the actors
				// move or swap roles.
				Vector3 cameraDir =  Vector3.Cross( Vector3.up, listenrPointPos - talkerPointPos );
				if(  Vector3.Dot( m_imaginaryLineNormal, cameraDir ) < 0 ) {
					cameraDir = -cameraDir;
				}

				// The two records named by the parameter record are the start and end keyframes:
				// position offset from the first three values, look offset from the next three,
				// Accuracy as distance and Evasion as depth of field; the end record's Resistance
				// sets the shadow distance.
				StatSheet5.StatRecord firstPointPolarData = DataSheet.StatSheet5.Find( paramData.GetCategory() );
				Vector3      firstPos 	= new Vector3( firstPointPolarData.GetSpeed(), firstPointPolarData.GetCritRate(),  firstPointPolarData.GetCritDamage() );
				Vector3      firstLook	= new Vector3( firstPointPolarData.GetHp(), firstPointPolarData.GetAttack(), firstPointPolarData.GetDefense() );
				float        firstDist  = firstPointPolarData.GetResistance();

			
				StatSheet5.StatRecord lastPointPolarData = DataSheet.StatSheet5.Find( paramData.GetDescription() );
				Vector3      lastPos 	= new Vector3( lastPointPolarData.GetSpeed(), lastPointPolarData.GetCritRate(),  lastPointPolarData.GetCritDamage() );
				Vector3      lastLook	= new Vector3( lastPointPolarData.GetHp(), lastPointPolarData.GetAttack(), lastPointPolarData.GetDefense() );
				float        lastDist  = lastPointPolarData.GetResistance();


				// A listener with an ItemSheet record adjusts the shot: a non-zero weight moves
				// both camera positions that much farther out from their look offsets, and a
				// non-zero price turns all four offsets by that many degrees about the vertical.
				// Example: pos (0,1,−3), look (0,1,0), weight 1 gives pos (0,1,−4).
				if( info.talker != info.listener && !string.IsNullOrEmpty( info.listener ) ) 
				{
					ItemSheet.ItemRecord conceptData = DataSheet.ItemSheet.Find( info.listener );
					if( conceptData != null ) 
					{
						if( conceptData.GetWeight() != 0.0f ) 
						{
							float diff = conceptData.GetWeight();
							firstPos = firstLook + ( firstPos - firstLook ).normalized * ( ( firstPos - firstLook ).magnitude + diff );
							lastPos  = lastLook + ( lastPos - lastLook ).normalized * ( ( lastPos - lastLook ).magnitude + diff );
						}
						
						if( conceptData.GetPrice() != 0.0f ) 
						{
							Quaternion conceptRotate = Quaternion.Euler( 0.0f, conceptData.GetPrice(), 0.0f );
							firstPos 	= conceptRotate * firstPos;
							firstLook	= conceptRotate * firstLook;

							lastPos 	= conceptRotate * lastPos;
							lastLook 	= conceptRotate * lastLook;
						}
					}
				}


				// lookPoint is the anchor every offset is added to: the talker's head unless
				// m_alwaysFocusTalker was cleared.
				Vector3 lookPoint = m_center;
				if( m_alwaysFocusTalker )
				{
					lookPoint = talkerPointPos;
				}

				// Tests where the start keyframe would put the camera; if its horizontal view
				// direction opposes cameraDir, the x of all offsets is mirrored so the shot comes
				// from the side fixed by the imaginary line.
				Vector3 firstCamPos = ( handedness  * firstPos ) + lookPoint;
				Vector3 firstDir = ( lookPoint - firstCamPos );

				firstDir.y = 0.0f;
				if( Vector3.Dot( firstDir	, cameraDir ) < 0 )
				{
					firstPos.x = -firstPos.x;
					firstLook.x = -firstLook.x;

					lastPos.x = -lastPos.x;
					lastLook.x = -lastLook.x;
				}
				
				// The start offsets are replaced by ones along the view direction captured at
				// setup, at the same lengths, so a same-talker cut begins where the view already
				// points; types listed below keep their original heights, BUSTUP and MONOLOGUE do
				// not.
				if( info.keepLastDir )
				{
					Vector3 backDir = ( Quaternion.Inverse( handedness ) * m_startCameraDir ).normalized;
					Vector3 startCameraDirPlacementOffsetPos = -backDir * firstPos.magnitude;
					Vector3 startCameraDirLookOffsetPos      = -backDir * firstLook.magnitude;
					switch( info.camera_type )
					{
					case TalkCameraType.TalkCamera_BUSTUP:
						break;
					case TalkCameraType.TalkCamera_KNEESHOT:
					case TalkCameraType.TalkCamera_SHOULDER:
					case TalkCameraType.TalkCamera_LONGSHOT:

					case TalkCameraType.TalkCamera_VOICE_BUSTUP:
						startCameraDirPlacementOffsetPos.y = firstPos.y;
						startCameraDirLookOffsetPos.y      = firstLook.y;
						break;
					}
		
					// The end keyframe is turned by the rotation taking the old start offset to
					// the new one, so the move keeps its shape relative to its start.
					Quaternion cameraStartRotation = Quaternion.FromToRotation( firstPos, startCameraDirPlacementOffsetPos );
					Vector3 newLastPos     = cameraStartRotation * lastPos;
					Vector3 newLastLookPos = cameraStartRotation * lastLook;
							
					firstPos 	= startCameraDirPlacementOffsetPos;
					firstLook	= startCameraDirLookOffsetPos;

					lastPos 	= newLastPos;
					lastLook 	= newLastLookPos;
				}


				// A zero weight divides to infinity or NaN. The rate is clamped to 0..1 for the
				// offsets, distance and depth of field alike.
				float timeRate = Mathf.Clamp01( time / paramData.GetWeight() );

				// Slerp blends direction and length of the offsets, so the camera arcs around the
				// anchor instead of cutting straight across.
				Vector3 cameraPlacementOffsetPos = Vector3.Slerp( firstPos, lastPos, timeRate );
				Vector3 cameraLookOffsetPos      = Vector3.Slerp( firstLook, lastLook, timeRate );

				//ダイナミックシャドウセット
				Api.SetupDynamicShadow( Api.FieldDynamicShadowLayer.Field, true, lastDist);

				// This equals handedness whenever the listener was used; in the standby or
				// no-listener case it comes from the flattened facing, not the full talker
				// rotation.
				Vector3 lpointdiff = listenrPointPos - talkerPointPos;
				lpointdiff.y = 0.0f;
				Quaternion look = Quaternion.LookRotation( lpointdiff, Vector3.up );

				cameraPlacementOffsetPos = look * cameraPlacementOffsetPos + lookPoint;
				cameraLookOffsetPos      = look * cameraLookOffsetPos + lookPoint;
				
				// Distance and depth of field blend linearly by the same rate; for example
				// Accuracy 2 to 4 at rate 0.25 gives 2.5.
				float dist = firstPointPolarData.GetAccuracy() + ( ( lastPointPolarData.GetAccuracy() - firstPointPolarData.GetAccuracy() ) * timeRate );
				
				float dof = firstPointPolarData.GetEvasion() + ( ( lastPointPolarData.GetEvasion() - firstPointPolarData.GetEvasion() ) * timeRate );



				// Fetched by name each frame; the Resume inside SetUpCamera is what makes it
				// exist.
				CameraObject cam =  App.Api.GetCamera( c_cameraName );
				cam.SetCamera( cameraPlacementOffsetPos,  cameraLookOffsetPos, dist, Vector3.up, 0.1f, 2000f, dof, 1.0f ) ;

				//デバック用のカメラライン
				UnityEngine.Debug.DrawLine( cameraPlacementOffsetPos, cameraLookOffsetPos, Color.yellow );

				UnityEngine.Debug.DrawLine( talkerPointPos, listenrPointPos, Color.green );
			}
		}
	}
}
