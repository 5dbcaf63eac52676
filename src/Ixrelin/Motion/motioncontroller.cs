/*
 * Drives a Unity Animator for one actor and keeps an MccController scheduler in step with it. A
 * short motion name is resolved by trying each pack prefix in turn, as in "pack/name". The blend
 * time is taken from the MotionPlayInfo transition table, and the base or additive layer then
 * crossfades to the state. The base motion is also mirrored onto the trans layer. The last
 * requested state of each layer is kept in m_currentStateName, and every getter compares the
 * Animator's current or next state against it. Callers construct the controller, call Play as
 * needed, call Update and LateUpdate each frame, and end with UnInit.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Loader;

namespace Ixrelin.Motion
{
	public class MotionController
	{

		/// <summary>
		/// Animator layer indices. The trans layer mirrors the base layer, and only names ending in
		/// "_add" play on the add layer.
		/// </summary>
		public const int		LayerBase	= 0;
		public const int		LayerTrans	= 1;
		public const int		LayerAdd	= 2;

		/// <summary>
		/// The idle state. Getters treat a layer holding it as not playing.
		/// </summary>
		public const string DefaultStateName = "None";
		/// <summary>
		/// Blend seconds used when a motion is already playing but no table entry matches. This
		/// equals 6 frames at 30fps.
		/// </summary>
		private const float		DefaultInterpTime	= 0.2f;
		
		private Animator			m_animator;							//	制御対象のAnimator

		private MotionPlayInfo		m_motionPlayInfo = null;	

		/// <summary>
		/// The state last requested per layer, indexed by the layer constants. The name can end in
		/// '_', as PlayEntity explains.
		/// </summary>
		private string[]			m_currentStateName = new string[]{DefaultStateName,DefaultStateName,DefaultStateName};


		/// <summary>
		/// Stays null without an Animator or controller, and then every lookup that needs it
		/// reports not found.
		/// </summary>
		private List<ClipInfo>		m_clipInfos = null;				

		/// <summary>
		/// Set only by the record-based constructor. FindMccData uses it as the key.
		/// </summary>
		private string 				skeleton_name = string.Empty;

		/// <summary>
		/// Pack prefixes, tried in list order for motion names that contain no '/'.
		/// </summary>
		private List<string>		m_packNames = new List<string>();

		private MccController 		mccController;

		/// <summary>
		/// The base layer's normalized time, saved when the actor is deactivated and restored when
		/// it is activated again.
		/// </summary>
		private float				m_deactiveNormalizedTime;

		/// <summary>
		/// When set, PlayEntity starts the trans layer one 30fps frame ahead of the base layer.
		/// </summary>
		private bool				m_transLayerPrecede;				// トランスレイヤーを先行再生するためのフラグ

		//	コンストラクタ
		public MotionController(string actorName,Animator animator,Ixrelin.DataSheet.UnitSheet2.UnitRecord de)
		{
			mccController = new MccController(this, actorName);

			InitAnimator(animator);

			if( de!=null )
			{
				// The skeleton name also names the info asset, as "<skeleton>_info", which
				// supplies the transition table.
				skeleton_name = de.GetText02();

				AssetBundleManager.assetBundleInfo info = Ixrelin.Loader.Api.GetChrResource(de.GetText02() + "_info");
				if( info != null )
				{
					if( info.mainAsset != null )
					{
						m_motionPlayInfo = info.mainAsset as MotionPlayInfo;
					}
				}

				// The four pack fields are added in order and empty ones are skipped. This order
				// decides which pack Play tries first.
				if( de.GetText03().Length > 0 )
				{
					m_packNames.Add(de.GetText03());
				}
				
				if( de.GetText04().Length > 0 )
				{
					m_packNames.Add(de.GetText04());
				}
				
				if( de.GetText05().Length > 0 )
				{
					m_packNames.Add(de.GetText05());
				}
				
				if( de.GetText06().Length > 0 )
				{
					m_packNames.Add(de.GetText06());
				}
			}
		}

		public MotionController(string actorName,Animator animator,MotionPlayInfo motionPlayInfo,string[] packNames)
		{
			mccController = new MccController(this, actorName);

			InitAnimator(animator);

			m_motionPlayInfo = motionPlayInfo;

			// With no pack names, only names that contain '/' can be played.
			if( packNames!=null )
			{
				for( int i=0; i<packNames.Length; i++ )
				{
					string packName = packNames[i];
					if( packName.Length > 0 )
					{
						m_packNames.Add(packName);
					}
				}
			}
		}


		/// <summary>
		/// Animator情報を初期登録.
		/// </summary>
		private void InitAnimator(Animator animator)
		{
			m_animator = animator;

			if( m_animator && m_animator.runtimeAnimatorController )
			{
				AnimationClip[] clips = m_animator.runtimeAnimatorController.animationClips;
				m_clipInfos = new List<ClipInfo>(clips.Length>>1);

				// A clip used by several states appears more than once in animationClips, so the
				// set records each clip only once. Later lookups compare these clip names with
				// state names, so a state is only playable when a clip of the same name exists.
				HashSet<AnimationClip> clipDic = new HashSet<AnimationClip>();

				for( int i=0; i<clips.Length; i++ )
				{
					if(clipDic.Add(clips[i]))
					{
						ClipInfo clipInfo= new ClipInfo();
						clipInfo.name = clips[i].name;
						clipInfo.length= clips[i].length;
						m_clipInfos.Add(clipInfo);
					}
				}
			}
		}

		public MotionPlayInfo MotionPlayInfo
		{
			set{ m_motionPlayInfo=value; }
		}



		/// <summary>
		/// Linear exact-match search. Callers check first that m_clipInfos is not null.
		/// </summary>
		private bool _ContainsStateName(string stateName)
		{
			bool ret = false;

			for( int i=0; i<m_clipInfos.Count; i++ )
			{
				if( m_clipInfos[i].name == stateName )
				{
					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// 再生モーションを含むかどうかの取得.
		/// BObjectからたたかれる.
		/// </summary>
		public bool Contains(string name)
		{
			bool ret = false;
			
			if( m_animator && m_clipInfos != null )
			{
				// A name with '/' is taken as the full state name. Otherwise the result is true if
				// any pack prefix gives a known clip.
				if( name.Contains("/") )
				{
					if( _ContainsStateName(name) )
					{
						ret = true;
					}
				}
				else
				{
					for( int i=0; i<m_packNames.Count; i++ )
					{
						string packName = m_packNames[i];
						string stateName = packName + '/' + name;
						
						if( _ContainsStateName(stateName) )
						{
							ret = true;
						}
					}
				}
			}
			return ret;	
		}

		/// <summary>
		/// 再生モーション名の取得.
		/// </summary>
		public string GetPlayName(int layer=LayerBase)
		{
			string stateName = m_currentStateName[layer];
			// Removes the single trailing '_' that PlayEntity adds on replay, so "pack/run_" is
			// reported as "pack/run".
			if( 1<=stateName.Length && stateName[stateName.Length-1]=='_' )
			{
				stateName = stateName.Substring(0, stateName.Length-1);
			}
			return stateName;
		}
		
		/// <summary>
		/// 再生秒数の取得.
		/// </summary>
		public float GetPlaySecond(int layer=LayerBase)
		{
			// Returns -1 when there is no Animator, the layer is missing, or the layer is idle.
			float sec = -1;
			if( m_animator && HasLayer(layer) && m_currentStateName[layer]!=DefaultStateName )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				// Checks the current state first, then the target of an ongoing transition.
				if( info.IsName(m_currentStateName[layer]) )
				{
					// A non-looping state past its end clamps to its full length.
					if( !info.loop && 1f<=info.normalizedTime )
					{
						sec = info.length;
					}
					else
					{
						// Uses the fractional part of the normalized time. For example, a 2s loop
						// at 2.25 gives 0.5s.
						sec = info.length * (info.normalizedTime - (int)info.normalizedTime);
					}
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(m_currentStateName[layer]) )
					{
						if( !info2.loop && 1f<=info2.normalizedTime )
						{
							sec = info2.length;
						}
						else
						{
							sec = info2.length * (info2.normalizedTime - (int)info2.normalizedTime);
						}
					}
				}
			}
			return sec;
		}

		/// <summary>
		/// 再生frameの取得.
		/// </summary>
		public int GetPlayFrame(int layer=LayerBase)
		{

			//	再生秒数に30fpsを乗算して再生frameを算出.
			
			float sec = GetPlaySecond(layer);
			if (sec < 0f) return -1;
			// Converts at 30 frames per second, so 0.5s becomes frame 15.
			return (int)(sec * 30f);
		}


		/// <summary>
		/// 指定したステート名の再生秒数の取得.
		/// </summary>
		public float GetPlaySecond(string stateName, int layer=LayerBase)
		{
			// Unlike the layer-only overload, returns 0 rather than -1 when no state matches.
			float sec = 0;
			if( m_animator && HasLayer(layer) )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(stateName) )
				{
					if( !info.loop && 1f<=info.normalizedTime )
					{
						sec = info.length;
					}
					else
					{
						sec = info.length * (info.normalizedTime - (int)info.normalizedTime);
					}
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(stateName) )
					{
						if( !info2.loop && 1f<=info2.normalizedTime )
						{
							sec = info2.length;
						}
						else
						{
							sec = info2.length * (info2.normalizedTime - (int)info2.normalizedTime);
						}
					}
				}
			}
			return sec;
		}

		/// <summary>
		/// 再生終了までの時間を取得.
		/// </summary>
		public float GetPlayEndSecond(int layer=LayerBase)
		{
			float sec = -1;
			if( m_animator && HasLayer(layer) && m_currentStateName[layer]!=DefaultStateName )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(m_currentStateName[layer]) )
				{
					// Gives the state's whole length, not the time still left.
					sec = info.length;
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(m_currentStateName[layer]) )
					{
						sec = info2.length;
					}
				}
			}
			return sec;
		}

		/// <summary>
		/// Reads the clip length from m_clipInfos, so it also works for a motion that is not
		/// playing. Returns -1 when the name is unknown.
		/// </summary>
		public float GetPlayEndSecond(string name)
		{
			float sec = -1f;

			if(m_animator && m_clipInfos != null )
			{
				if( name.Contains("/") )
				{
					for(int i = 0; i < m_clipInfos.Count; i++)
					{
						if( m_clipInfos[i].name == name )
						{
							sec = m_clipInfos[i].length;
							break;
						}
					}
				}
				else
				{
					// Every pack is checked and only the inner loop breaks, so if several packs
					// hold the clip, the last pack's length is returned.
					for(int i = 0; i < m_packNames.Count; i++)
					{
						string packName=m_packNames[i];
						string stateName = packName + '/' + name;
						for(int j = 0; j < m_clipInfos.Count; j++)
						{
							if( m_clipInfos[j].name == stateName )
							{
								sec = m_clipInfos[j].length;
								break;
							}
						}
					}
				}
			}

			return sec;
		}

		/// <summary>
		/// 再生終了までのフレーム数を取得.
		/// </summary>
		public int GetPlayEndFrame(int layer=LayerBase)
		{

			//	再生終了までの秒数に30fpsを乗算して再生終了までのフレーム数を算出.
			
			float sec = GetPlayEndSecond(layer);
			if (sec < 0f) return -1;
			// For example, 1.5s gives 45 frames.
			return (int)(sec * 30f);
		}

		/// <summary>
		/// 再生の正規化された時間を取得.
		/// </summary>
		public float GetPlayNormalizedTime(int layer=LayerBase)
		{
			float normalizedTime = -1;
			if( m_animator && HasLayer(layer) && m_currentStateName[layer]!=DefaultStateName )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(m_currentStateName[layer]) )
				{
					// The raw value, with completed loops in the integer part.
					normalizedTime = info.normalizedTime;
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(m_currentStateName[layer]) )
					{
						normalizedTime = info2.normalizedTime;
					}
				}
			}
			return normalizedTime;
		}

		/// <summary>
		/// モーションのループ回数の取得.
		/// </summary>
		public int GetLoopCount(int layer=LayerBase)
		{
			int loopCount=0;
			if( m_animator && HasLayer(layer) )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(m_currentStateName[layer]) )
				{
					if( 1f <= info.normalizedTime )
					{
						// The integer part of the normalized time, so 2.25 gives 2. Below 1 the
						// count stays 0.
						loopCount = (int)info.normalizedTime;
					}
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(m_currentStateName[layer]) && 1f <= info2.normalizedTime )
					{
						loopCount = (int)info2.normalizedTime;
					}
				}
			}

			return loopCount;
		}

		public IEnumerable<T> GetClips<T>(MccController.MccLayer layer) where T : Scheduler.ClipBase
		{
			return mccController.GetClips<T>(layer);
		}


		public bool IsPlayEnd(int layer=LayerBase)
		{
			bool isEnd=false;
			if( m_animator && HasLayer(layer) )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(m_currentStateName[layer]) )
				{
					if( 1f <= info.normalizedTime )
					{
						// Only a non-looping state that has reached its end counts as ended, so a
						// looping state never reports an end.
						isEnd = !info.loop;
					}
				}
				else
				{
					AnimatorStateInfo info2 = m_animator.GetNextAnimatorStateInfo(layer);
					if( info2.IsName(m_currentStateName[layer]) && 1f <= info2.normalizedTime )
					{
						isEnd = !info2.loop;
					}
				}
			}
			return isEnd;
		}

		public class PlayArg
		{
			public string		name;
			/// <summary>
			/// -1 takes the blend time from the transition table. Any other value is a blend length
			/// in 30fps frames.
			/// </summary>
			public int			interpFrame = -1;
			public bool			sameTakeOverFrame;
			/// <summary>
			/// 0 means none. Otherwise the first shortcut clip whose number matches, or whose
			/// number is -1, sets the start point.
			/// </summary>
			public int			shortCutInNumber;
			/// <summary>
			/// 0 means no offset. -1 picks a random frame and writes it back into this field. A
			/// positive value is a 30fps frame to start from.
			/// </summary>
			public int			startFrame;
		}

		/// <summary>
		/// モーション再生依頼.
		/// </summary>
		public bool Play( PlayArg arg )
		{
			bool ret = false;

			if( m_animator )
			{
				// A name with '/' plays directly. Otherwise each pack is tried in order until
				// PlayEntity succeeds.
				if( arg.name.Contains("/") )
				{
					ret = PlayEntity(arg.name, arg);
				}
				else
				{
					for( int i=0; i<m_packNames.Count; i++ )
					{
						string packName = m_packNames[i];
						string stateName = packName + '/' + arg.name;

						if( PlayEntity(stateName, arg) )
						{
							ret = true;
							break;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// モーション再生依頼の実処理.
		/// </summary>
		private bool PlayEntity(string stateName,PlayArg arg)
		{
			bool ret = false;
			int	layer=LayerBase;

			//	_addが付いていたら、AddLayerへの再生依頼.
			
			if( 4<=stateName.Length
				&& stateName[stateName.Length-4]=='_'
				&& stateName[stateName.Length-3]=='a'
				&& stateName[stateName.Length-2]=='d'
				&& stateName[stateName.Length-1]=='d'
			){
				// The add layer needs the Animator to have at least three layers. Otherwise the
				// request fails.
				layer=LayerAdd;

				if( m_animator.layerCount < LayerAdd+1 )
				{
					return ret;
				}
			}

			if( m_clipInfos==null )
			{
				return ret;
			}

			// Captured before the crossfade, because its length converts the blend seconds into
			// the normalized duration that CrossFade takes.
			AnimatorStateInfo currentInfo = m_animator.GetCurrentAnimatorStateInfo(layer);

			int count = m_clipInfos.Count;
			for( int j=0; j<count; j++ )
			{
				if( m_clipInfos[j].name == stateName )
				{

					byte	playType;	float interpTime;
					if( layer==LayerAdd )
					{	//	AddLayer
						// The add layer starts without blending.
						interpTime = 0f;
					}
					else if (arg.interpFrame != -1)
					{
						playType = 0;
						// For example, 12 frames gives 0.4s.
						interpTime = (float) arg.interpFrame / 30f;
					}
					else
					{
						//	次のモーションの補間秒数と再生方法を取得.
						GetInterpTime( out playType, out interpTime, stateName, LayerBase );
					}
					
					float interpTimeNormalized = 0;
					// For example, 0.2s over a 2s current state gives 0.1. A zero-length state
					// gives an instant switch.
					if( currentInfo.length != 0 )
					{
						interpTimeNormalized = interpTime/currentInfo.length;
					}

					//	再生情報を登録.
					
					string	defaultStateName=stateName;

					float	normalizedTime=0;

					// Keeps the current position within the loop when the same motion is requested
					// again.
					if (arg.sameTakeOverFrame && GetPlayName(layer) == stateName)
					{
						normalizedTime = currentInfo.normalizedTime - (int)currentInfo.normalizedTime;
					}

					// When the state is already playing, the request targets the same name with
					// '_' appended. Because the stored name then carries '_', the next replay
					// finds IsName false and uses the plain name, so replays alternate between the
					// two states.
					if( currentInfo.IsName(stateName) && layer!=LayerAdd )
					{
						stateName += '_';
						
						AnimatorStateInfo nextInfo = m_animator.GetNextAnimatorStateInfo(layer);
						// During a transition, the current position is carried over.
						if( 0f<nextInfo.length )
						{	// 遷移中：現在の再生位置を引き継ぐ.

							normalizedTime = currentInfo.normalizedTime - (int)currentInfo.normalizedTime;
						}
					}

					//	レイヤーのスケジューラーデータの更新.
					
					MccController.MccLayer mccLayer;

					if( layer==0 )
					{
						mccLayer = MccController.MccLayer.MccLayer_MOTION;
					}
					else
					{
						mccLayer = MccController.MccLayer.MccLayer_ADD_MOTION;
					}

					Scheduler.CutSceneResourceData data = null;
					// The scheduler data is found by skeleton and plain state name, while the
					// scheduler itself receives the possibly suffixed name.
					data = Api.FindMccData(skeleton_name, defaultStateName);

					mccController.SetSheduler(mccLayer, 
					                          data, 
					                          stateName, 
					                          Ixrelin.App.Api.GetDeltaTimeForBattle()
					                          );

					int mccLength = -1;
					if( arg.startFrame!=0 )
					{
						float playEndSecond = GetPlayEndSecond(defaultStateName);
						// Converts the clip length to rounded 30fps frames, so 1.5s gives 45. A
						// start frame of -1 becomes a random frame from 0 to 44, and frame 15
						// gives a normalized time of 15/45, about 0.333. The scheduler receives
						// the frame scaled by CDevFramePerFrame.
						mccLength = (int)(playEndSecond * 30f + 0.5f);

						if( arg.startFrame==-1 && mccLength!=0 )
						{
							arg.startFrame = (int)(Common.Random.GetInstance().GetUnsignedInteger()%mccLength);
						}
						normalizedTime = (float)arg.startFrame/mccLength;

						mccController.SetShortCutInFrame(mccLayer,arg.startFrame*Scheduler.ScheduleTimer.CDevFramePerFrame);
					}
					else if( arg.shortCutInNumber!=0 )
					{
						var clips = mccController.GetClips<Scheduler.BattleMotionShortCutInClip>(mccLayer);
						if( clips!=null )
						{
							foreach( var clip in clips )
							{
								// BeginFrame is in scheduler units. Dividing by CDevFramePerFrame
								// and then by 30 gives seconds, which are normalized against the
								// clip length.
								if( (clip.number==arg.shortCutInNumber || clip.number==-1) )
								{
									float playEndSecond = GetPlayEndSecond(defaultStateName);
									
									float playSecond = clip.BeginFrame/(float)Scheduler.ScheduleTimer.CDevFramePerFrame/30f;

									normalizedTime = playSecond/playEndSecond;

									mccLength = (int)(playEndSecond * 30f + 0.5f);

									mccController.SetShortCutInFrame(mccLayer,clip.BeginFrame);
									break;
								}
							}
						}
					}

					//	Animatorに再生依頼.
					
					m_animator.CrossFade(stateName, interpTimeNormalized, layer, normalizedTime);

					//	トランスレイヤーを考慮して、TransLayerにも依頼.
					
					if( layer==LayerBase && m_animator.layerCount > LayerTrans )
					{
						// The trans layer plays the plain name with no blend at the same
						// normalized time. With the precede flag set it is advanced by one frame,
						// so a 45-frame clip gains about 0.022.
						float advanceTime = normalizedTime;
						if( m_transLayerPrecede )
						{
							if( mccLength==-1 )
							{
								mccLength = (int)(GetPlayEndSecond(defaultStateName) * 30f + 0.5f);
							}
							if( mccLength!=0 )
							{
								advanceTime += 1f/mccLength;
							}
						}

						m_animator.Play(defaultStateName,LayerTrans,advanceTime );
					}

					// Stored with any '_' suffix, so later getters match the exact Animator state.
					m_currentStateName[layer] = stateName;

					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// ポーズの初期化.
		/// BWalkChipからたたかれる.
		/// </summary>
		public void InitPose()
		{
			//	Noneに切り替え.
			m_animator.Play( DefaultStateName, 0 );
			// Resets base-layer tracking and clears its scheduler. The add layer is reset only
			// when it exists.
			m_currentStateName[0] = DefaultStateName;

			mccController.SetSheduler(MccController.MccLayer.MccLayer_MOTION, null, string.Empty, 0);

			if( HasLayer(LayerAdd)==true )
			{
				m_animator.Play( DefaultStateName, LayerAdd );
				m_currentStateName[LayerAdd] = DefaultStateName;

				mccController.SetSheduler(MccController.MccLayer.MccLayer_ADD_MOTION, null, string.Empty, 0);
			}
		}

		/// <summary>
		/// 補間情報を取得.
		/// </summary>
		private bool GetInterpTime( out byte playType,
		                            out float interpTime,
		                            string nextMotion,
		                            int layer=LayerBase
		)
		{
			bool ret = false;

			// The result stays 0.2s unless a table entry matches. The return value is true only
			// when one does.
			interpTime = DefaultInterpTime;

			playType=0;

			if( m_currentStateName[layer]==DefaultStateName )
			{
				// Nothing is playing yet, so the new motion starts without a blend.
				interpTime = 0;
				return ret;
			}
			
			if( m_motionPlayInfo )
			{
				//	再生予約情報群から、対象モーションの情報を取得.

				foreach(MotionPlayInfo.Element e0 in m_motionPlayInfo.elements )
				{
					// Only the first element named after the next motion is used; the break at the
					// end stops the search.
					if( e0.name == nextMotion )
					{
						string currentName = GetPlayName(layer);
						// Takes the text after the first '/', so "pack/run" becomes "run". A name
						// without '/' is kept whole.
						string currentNameExceptPack = currentName.Substring( currentName.IndexOf('/')+1 );

						MotionGroupDefinition groupDefinition = Api.GetGroupDefinition();

						//	再生予約情報群から対象モーションの補間情報群を取得
						
						//	補間情報群の数だけループ
						
						foreach( MotionPlayInfo.Element.TranslateInfo e1 in e0.transInfos )
						{
							bool isCurrentMotion=false;
							if( e1.motionType==0 )
							{	//	モーション名（前来ていたモーションが補間情報群に含まれているか否か）でチェック

								// Compares against the full name of the playing motion, including
								// its pack prefix.
								if( m_motionPlayInfo.elements[e1.motionIndex].name==currentName )
								{
									isCurrentMotion=true;
								}
							}
							else if(groupDefinition)
							{	//	グループ名（前来ていたモーションが補間情報群に含まれているか否か）でチェック

								// Group names are stored without pack prefixes.
								foreach( string name in groupDefinition.elements[e1.motionIndex].names )
								{
									if(name == currentNameExceptPack)
									{	//	モーション名に一致した
										isCurrentMotion = true;
										break;
									}
								}
							}

							if( isCurrentMotion )
							{
								//	補間秒数を算出

								int frameCount=0;
								if( e1.blendType==0 )
								{	//	frame値
									frameCount = e1.blendIndex;
								}
								else if( Api.GetBlendDefinition() )
								{	//	配列のインデックス値
									// Looks up the frame count in the blend definition's frame
									// table.
									frameCount = Api.GetBlendDefinition().frame[e1.blendIndex];
								}

								// For example, 6 frames gives 0.2s.
								interpTime = frameCount / 30.0f;  


								ret = true;
								// The first matching transition wins.
								break;
							}
						}
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Update()
		{
			if( HasLayer(LayerAdd) )
			{
				// Returns the add layer to idle once a non-looping additive motion has finished.
				if( !m_animator.GetCurrentAnimatorStateInfo(LayerAdd).IsName(DefaultStateName)
					&& IsPlayEnd(LayerAdd) )
				{	//	停止
					m_currentStateName[LayerAdd] = DefaultStateName;
					m_animator.Play( DefaultStateName, LayerAdd );
				}
			}
		}

		/// <summary>
		/// 更新(遅延更新).
		/// </summary>
		public void LateUpdate()
		{
			// Advances all schedulers by the battle delta time, after the frame's Animator
			// updates.
			mccController.Update(Ixrelin.App.Api.GetDeltaTimeForBattle());
		}

		
		/// <summary>
		/// PackName0, 1 が持つmotionresidentpackから、bindデータを抽出して、mcc bind Schedulerを登録する.
		/// 
		/// BWalkChipからたたかれる.
		/// </summary>
		public void SetupBind()
		{
			for (int i=0; i < m_packNames.Count; i++)
			{
				string packName = m_packNames[i];
				// Uses the first pack that has "bind_000" scheduler data for this skeleton.
				string stateName = packName + "/bind_000";
				
				Scheduler.CutSceneResourceData data = null;
				data = Api.FindMccData(skeleton_name, stateName);
				if (data)
				{
					mccController.SetSheduler(MccController.MccLayer.MccLayer_RESIDENT, 
					                          data,
					                          stateName, 0);

					break;	//	先に見つけたほうの bind_000 を使う
				}
			}
		}
		
		/// <summary>
		/// bind mccSchedulerを解除する.
		/// 
		/// BWalkChipからたたかれる.
		/// </summary>
		public void UnBind()
		{
			// Clears the resident scheduler that SetupBind set.
			mccController.SetSheduler(MccController.MccLayer.MccLayer_RESIDENT, null, null, 0);
		}


		/// <summary>
		/// アクティブ切り替えがここにきてもらいます.
		/// </summary>
		public void OnSetActive(bool active)
		{
			if( active )
			{
				if( m_animator )
				{
					// Replays the remembered base state at the position saved on deactivation.
					m_animator.Play( m_currentStateName[LayerBase], LayerBase, m_deactiveNormalizedTime );
				}
			}
			else
			{
				// Saves -1 when the base layer is idle or no state matches.
				m_deactiveNormalizedTime = GetPlayNormalizedTime();
			}

		}

		/// <summary>
		/// 指定したレイヤーを扱えるかどうかの判定.
		/// </summary>
		private bool HasLayer(int layer)
		{
			// True only for an index below the Animator's layer count.
			if( m_animator && 0<=layer && layer<m_animator.layerCount )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// AddLayerをNoneに戻す.
		/// </summary>
		public void PlayAddLayerNone()
		{
			//	AddLayerの存在チェック.
			if( HasLayer(LayerAdd)==true )
			{
				//	AddLayerをNoneに戻す.
				if( !m_animator.GetCurrentAnimatorStateInfo(LayerAdd).IsName(DefaultStateName) )
				{
					// Leaves m_currentStateName unchanged.
					m_animator.Play( DefaultStateName, LayerAdd );
				}
			}
		}

		public bool TransLayerPrecede
		{
			get
			{
				return m_transLayerPrecede;
			}
			set
			{
				m_transLayerPrecede = value;
			}
		}

		/// <summary>
		/// 再生しているモーションがループするかどうかを取得.
		/// </summary>
		public bool IsLoop(int layer=LayerBase)
		{
			// Returns false when the state is idle, unknown, or the layer is missing.
			if( m_animator && HasLayer(layer) && (m_currentStateName[layer]!=DefaultStateName) )
			{
				AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(layer);
				if( info.IsName(m_currentStateName[layer]) )
				{
					return info.loop;
				}
				else
				{
					info = m_animator.GetNextAnimatorStateInfo(layer);
					if( info.IsName(m_currentStateName[layer]) )
					{
						return info.loop;
					}
				}
			}

			return false;

		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		public void UnInit()
		{
			mccController.UnInit();
		}

		public string SkeletonName{
			get{ return skeleton_name; }
		}


		//	アニメーションクリップ情報.

		private struct ClipInfo
		{
			/// <summary>
			/// The clip name and its length in seconds.
			/// </summary>
			public string	name;
			public float	length;
		}
	}
}
