/*
 * Keeps one background-music track for each priority layer and plays only the current layer,
 * switching between tracks through a small state machine that runs once per frame. CreateBgm,
 * StopBgm and StartBgm only queue commands. UpdateEnd drains that queue and moves m_state through
 * load, stop and unload steps, using Api to create, stop and query sound handles and SoundManager
 * to load and unload resources. Slots in m_bgmCollection keep the names of lower layers so that a
 * stopped layer can fall back to one of them. m_bgmElapsedTimeDic keeps playback offsets so that a
 * resumed track continues from where it left off. Init must run before UpdateEnd or any property
 * that reads a layer slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin
{
	namespace Sound
	{

		public class BgmManager
		{
			//enum define

			public enum BgmLayer : int
			{
				/// <summary>
				/// Priority follows the numeric value: UpdateEnd treats a larger value as a higher
				/// layer, so reordering these members changes which track wins. Bgm_None (0) means
				/// no layer is active, and the fallback search never picks it.
				/// </summary>
				Bgm_None = 0,

				//システム系
				Bgm_System,

				// 上
				Bgm_FieldGadgetBottom,					// ギミック(固定)
				Bgm_ActionSequenceBottom,				// アクションシーケンス時(固定)
				Bgm_FootHold,							// 足場BGM(固定)
				Bgm_Battle,								// 戦闘BGM（最上位レイヤー固定）
				Bgm_StepResult,							// ステップ完了BGM（最上位レイヤー固定）

				Bgm_FieldGadgetTop,						// ギミック(切り替え)
				Bgm_ActionSequenceTop,					// アクションシーケンス時(切り替え)

				Bgm_FieldGadgetLocal,					// ギミック(ローカル)

				Bgm_FieldRegion,						// 移動中(リージョン特殊変化)
				Bgm_ActionSequenceRegion,				// アクションシーケンス時(リージョン固定)（デフォルト）
				Bgm_RegionOneShot,                       // 1ショットBGM

				// 下
				Bgm_ActionBottom,                       // 一番下のレイヤー
				Bgm_ActionTop,                          // 一番上のレイヤー

				// ワールドマップ
				Bgm_WorldMap,

				// リージョンマップ
				Bgm_MenuStory,                         // ストーリー攻略状況

				// イベント
				Bgm_TalkEvent,                          // 会話イベント
				Bgm_CutScene,                          // カットシーン

				/// <summary>
				/// A count, not a layer: Init creates one slot for every value below it.
				/// </summary>
				Bgm_Layer_Max
			};

			//	メインプロセスステート
			private enum BgmState : int
			{
				/// <summary>
				/// This is the default value of m_state, so UpdateEnd does nothing until Init moves
				/// it to state_ExecCommand.
				/// </summary>
				state_None,									// 何もしない
				state_ExecCommand,							// コマンドの実行
				state_LoadNextBgm,							// 新しいレイヤーのBGMのロード
				state_LoadNextBgmWait,						// 新しいレイヤーのBGMのロードを待つ
				state_LoadNextBgmEnd,						// 新しいレイヤーのBGMロード完了
				state_StopCurrentBgm,						// 今のレイヤーのBGMを停止して、Unloadへ移行する
				state_UnloadCurrentBgm						// 今のレイヤーのBGMを停止して、BGMをUnloadする。
			};

			// 処理中のコマンド
			private enum BgmCommandType : int
			{
				BgmCommand_Create,						// BGMの作成処理
				BgmCommand_Start,						// BGMの開始処理
				BgmCommand_Stop,						// BGMの終了処理
			};

			//BGMコマンド
			private class BgmCommand
			{
				public BgmCommandType type;
				public BgmLayer layer;
				public string bgmName;				// BGM名
				public int fadeInMSec;					// フェードインの時間
				public int fadeOutMSec;					// フェードアウトの時間
				/// <summary>
				/// When false, the track is loaded and its name is stored but no handle is created;
				/// a later Start command on that layer plays it.
				/// </summary>
				public bool playOnLoad;					// ロードが終わったら再生するかどうか
				public float volume = 1.0f;				// 再生音量
			};

			//レイヤ情報
			public class BgmObject
			{
				public string name;						// 再生中のBGM名
				/// <summary>
				/// For a layer below the current one, this holds the wish to play when the layer is
				/// resumed, not actual playback.
				/// </summary>
				public bool bPlaying;					// 再生中かどうか
			};




			BgmState m_state;													// Bgmプロセスのステート

			//BGMのレイヤーごとの再生情報
			Dictionary<BgmLayer, BgmObject> m_bgmCollection = new Dictionary<BgmLayer, BgmObject>();
			/// <summary>
			/// Starts as Bgm_None, the enum default, so the first Create on any layer passes the
			/// priority check.
			/// </summary>
			BgmLayer m_currentLayer;											// 現在のレイヤー
			/// <summary>
			/// The audible track's handle, where 0 means none; stop, volume and effect calls act on
			/// it.
			/// </summary>
			int m_currentBgmHandle = 0;											// 再生中のBGMハンドル
			/// <summary>
			/// The incoming track, created while the old one fades. The unload step moves it into
			/// m_currentBgmHandle, and if it is still 0 there the new layer is marked as not
			/// playing.
			/// </summary>
			int m_requestBgmHandle = 0;											// 再生中の新しいBGMハンドル
			BgmCommand m_requestCmd = null;										// 処理中のコマンド

			List<BgmCommand> m_commands = new List<BgmCommand>();				// BGMの処理コマンド

			bool m_loading = false;												// ロード中かどうか
			/// <summary>
			/// Set by a Stop on the current layer so that layer's name and flag are wiped when the
			/// switch completes, which keeps it from being chosen again as a fallback.
			/// </summary>
			bool m_clearBgmName = false;										// BGM名のクリアが必要かどうか
			bool m_bgmEffectOn;													// BGMエフェクトがONかどうか

			/// <summary>
			/// Maps a track name to the milliseconds it had played when it was cut away from, used
			/// as the start offset when it is loaded again.
			/// </summary>
			Dictionary<string, int> m_bgmElapsedTimeDic = new Dictionary<string, int>();


			//function declaration

			public BgmManager()
			{
			}

			//音源の初期化
			public void Init()
			{
				m_state = BgmState.state_ExecCommand;

				// 各レイヤーは初期化状態
				for (int i = 0; i < (int)BgmLayer.Bgm_Layer_Max; i++)
				{
					BgmLayer l = (BgmLayer)i;
					// Every layer gets a slot, so no lookup by a layer value in UpdateEnd or the
					// properties can miss a key.
					m_bgmCollection[l] = new BgmObject();
					m_bgmCollection[l].name = string.Empty;
					m_bgmCollection[l].bPlaying = false;
				}
			}

			//メインループ
			public void Update()
			{
			}

			/// <summary>
			/// The loop repeats only while the state is back at state_ExecCommand and commands
			/// remain. Commands that need no loading are therefore handled together in one call,
			/// while any step waiting on a load or a fade-out leaves the loop and resumes on a
			/// later call.
			/// </summary>
			public void UpdateEnd()
			{
				BgmState oldState;

				do
				{
					oldState = m_state;

					switch (m_state)
					{
						case BgmState.state_None:
							break;

						//	コマンドの実行
						case BgmState.state_ExecCommand:
						{
							//	コマンドが無い場合は何もしない
							if (m_commands.Count > 0)
							{
								//	0番目に登録されたコマンドを取ってくる
								BgmCommand cmd = m_commands[0];
								// Commands run in queue order, and each is removed before it is
								// acted on.
								m_commands.RemoveAt(0);

								//BGMの作成
								if (cmd.type == BgmCommandType.BgmCommand_Create)
								{
									//	現在再生中のレイヤーよりも低いのであれば、再生の予約だけしておく
									if (cmd.layer < m_currentLayer)
									{
										// Example: with Bgm_Battle current, a Create on
										// Bgm_FootHold is lower, so only its name and flag are
										// stored; it plays once Battle is stopped and the fallback
										// search reaches it.
										m_bgmCollection[cmd.layer].name = cmd.bgmName;
										m_bgmCollection[cmd.layer].bPlaying = cmd.playOnLoad;
										m_loading = false;
										// A replaced name may no longer be held by any slot, so
										// its saved offset is dropped.
										refreshBgmElapsedTimeDic();
									}
									else
									{
										//	再生中のレイヤー以上の場合は、現在のレイヤーを切り替える処理を行う
										m_requestCmd = cmd;
										// A layer equal to or above the current one, including the
										// current one itself, goes through the load states and
										// becomes current.
										m_state = BgmState.state_LoadNextBgm;
									}
								}
								//  BGMの停止や解放
								else if (cmd.type == BgmCommandType.BgmCommand_Stop)
								{
									//	現在再生中のレイヤーではない場合は、予約登録だけ消去
									if (cmd.layer != m_currentLayer)
									{
										// A layer that is not audible simply forgets its stored
										// track.
										m_bgmCollection[cmd.layer].name = string.Empty;
										m_bgmCollection[cmd.layer].bPlaying = false;
										m_loading = false;
										refreshBgmElapsedTimeDic();
									}
									//	再生中のレイヤーの場合ば、BGMを停止する
									else
									{
										//	元に戻すレイヤーを探す
										BgmLayer resumeLayer = BgmLayer.Bgm_None;
										// Walks down from the layer just below the stopped one and
										// takes the nearest slot that has a name; the loop ends
										// before 0. Example: stopping Bgm_Battle when only
										// Bgm_System holds a name passes Bgm_FootHold and lower
										// layers and resumes Bgm_System.
										for (int i = (int)(cmd.layer) - 1; i > 0; i--)
										{
											BgmLayer l = (BgmLayer)i;
											if (m_bgmCollection[l].name != string.Empty)
											{
												resumeLayer = l;
												break;
											}
										}

										//	戻すレイヤーがない場合	＝＞　BGMの停止＋Unload
										//	戻すレイヤーがある場合	＝＞　そのレイヤーのBGMのロードと再生
										if (resumeLayer == BgmLayer.Bgm_None)
										{
											// With nothing to fall back to, the command is reused
											// as a move to Bgm_None with an empty name, so after
											// the fade-out no layer is active and the handle is 0.
											m_state = BgmState.state_StopCurrentBgm;
											m_requestCmd = cmd;
											m_requestCmd.layer = BgmLayer.Bgm_None;
											m_requestCmd.bgmName = string.Empty;
											m_loading = false;
											m_clearBgmName = true;
										}
										else
										{
											m_state = BgmState.state_LoadNextBgm;
											// The fallback is reloaded like a new Create, using
											// its stored playing flag, the stop's fade-out time
											// and default fade-in 0 and volume 1.0. Its type stays
											// at the default BgmCommand_Create, which
											// LoadingBgmName reads.
											m_requestCmd = new BgmCommand();
											m_requestCmd.layer = resumeLayer;
											m_requestCmd.bgmName = m_bgmCollection[resumeLayer].name;
											m_requestCmd.playOnLoad = m_bgmCollection[resumeLayer].bPlaying;
											m_requestCmd.fadeOutMSec = cmd.fadeOutMSec;
											m_clearBgmName = true;
										}
									}
								}
								//BGMの再生
								else if (cmd.type == BgmCommandType.BgmCommand_Start)
								{
									//	現在のレイヤーが未再生の場合は再生を開始する
									if (cmd.layer == m_currentLayer && m_bgmCollection[m_currentLayer].bPlaying == false)
									{
										// A Start for any layer other than the current one, or for
										// one already playing, is dropped. Playback begins at
										// offset 0.
										string bgmName = m_bgmCollection[m_currentLayer].name;
										m_currentBgmHandle = Api.CreateSound(SoundManager.SoundCategory.Bgm, bgmName, bgmName, cmd.volume, cmd.fadeInMSec, 0, false);
										m_bgmCollection[m_currentLayer].bPlaying = true;
									}
								}
							}
						}
						break;

						// If the requested name is already the audible track, the layer switches
						// without a reload: the running handle keeps playing under the new layer
						// and only its volume moves to the request's value over 1000 ms.
						case BgmState.state_LoadNextBgm:
							//	もし読み込むべきは既に再生中のBGMである場合、ロードなしで切り替える
							if (m_requestCmd.bgmName == m_bgmCollection[m_currentLayer].name)
							{
								//	現在のBgmデータを切り替え対象レイヤーに代入する。
								m_bgmCollection[m_requestCmd.layer].name = m_bgmCollection[m_currentLayer].name;
								m_bgmCollection[m_requestCmd.layer].bPlaying = m_bgmCollection[m_currentLayer].bPlaying;

								// Set only when the switch comes from a Stop; an ordinary Create
								// leaves the lower layer's name in place as a fallback.
								if (m_clearBgmName == true)
								{
									//	現在のBgm名クリア
									m_bgmCollection[m_currentLayer].name = string.Empty;
									m_bgmCollection[m_currentLayer].bPlaying = false;
									m_clearBgmName = false;
								}

								//	現在レイヤーの再設定
								m_currentLayer = m_requestCmd.layer;

								//  音量を切り替える
								ChangeCurrentBgmVolume(m_requestCmd.volume, 1000);

								//	各変数初期化
								m_requestCmd = null;
								m_requestBgmHandle = 0;
								m_loading = false;
								m_state = BgmState.state_ExecCommand;
							}
							else
							{
								//	次に読み込むBGMのロード処理
								string path = "Sound/Bgm/" + m_requestCmd.bgmName;
								SoundManager.Instance.LoadResource(m_requestCmd.bgmName, path, false, false);
								// The wait state polls each call until the loader reports the
								// resource.
								m_state = BgmState.state_LoadNextBgmWait;
							}
							break;

						case BgmState.state_LoadNextBgmWait:
						{
							//	BGMのロードを待つ
							Ixrelin.Loader.AssetBundleManager.assetBundleInfo info = Ixrelin.Loader.Api.GetSoundResource(m_requestCmd.bgmName);
							//	ロードが完了したら
							if (info != null)
							{
								//BGMの再生開始
								if (m_requestCmd.playOnLoad == true)
								{
									//	BGMが途中から始まる場合
									int elapsedMSec = 0;
									// Example: a field track cut away at 42000 ms for a higher
									// layer restarts at 42000 ms when resumed, because its own
									// slot still holds the name and so the offset survived
									// pruning.
									if (m_bgmElapsedTimeDic.ContainsKey(m_requestCmd.bgmName))
									{
										elapsedMSec = m_bgmElapsedTimeDic[m_requestCmd.bgmName];
									}

									//	新しいBGMハンドルを保存しておく
									m_requestBgmHandle = Api.CreateSound(SoundManager.SoundCategory.Bgm, m_requestCmd.bgmName, m_requestCmd.bgmName, m_requestCmd.volume, m_requestCmd.fadeInMSec, elapsedMSec, false);
								}
								//	現在のBGMの経過時間を保存しておく
								m_bgmElapsedTimeDic[m_bgmCollection[m_currentLayer].name] = Api.GetElapsedPlayBackTime(m_currentBgmHandle);

								//	現在再生中のBGMを停止する
								Api.StopSound(m_currentBgmHandle, m_requestCmd.fadeOutMSec);
								// The new track is already playing here, so both fades overlap;
								// the swap itself waits for the old handle to end.
								m_state = BgmState.state_UnloadCurrentBgm;
								m_loading = false;
							}
						}
						break;

						case BgmState.state_LoadNextBgmEnd:
							break;

						//	BGMの停止
						case BgmState.state_StopCurrentBgm:
							//	現在再生中のBGMを停止する
							Api.StopSound(m_currentBgmHandle, m_requestCmd.fadeOutMSec);
							m_state = BgmState.state_UnloadCurrentBgm;
							break;

						//	再生中のBGMをアンロードする
						case BgmState.state_UnloadCurrentBgm:
							//	再生中のBGMが終了したら
							if (Api.IsSoundExist(m_currentBgmHandle) == false)
							{
								//	ハンドルを0にする
								m_currentBgmHandle = 0;

								//	アンロード処理
								SoundManager.Instance.UnLoadResource(m_bgmCollection[m_currentLayer].name);

								// Runs only after IsSoundExist reports the old handle gone, so the
								// old resource is unloaded after its fade-out has ended.
								if (m_clearBgmName == true)
								{
									//	現在再生中のBGM名をクリア
									m_bgmCollection[m_currentLayer].name = string.Empty;
									m_bgmCollection[m_currentLayer].bPlaying = false;
									m_clearBgmName = false;
								}

								//	レイヤの変更
								m_currentLayer = m_requestCmd.layer;
								m_bgmCollection[m_currentLayer].name = m_requestCmd.bgmName;

								//	新しいBGMを現在のBGMの情報として保存しておく
								m_currentBgmHandle = m_requestBgmHandle;

								//	再生状態の保存
								if (m_requestBgmHandle != 0)
								{
									// The flag follows whether a handle was actually created, so a
									// layer loaded with playOnLoad false reports not playing until
									// StartBgm.
									m_bgmCollection[m_currentLayer].bPlaying = true;
								}
								else
								{
									m_bgmCollection[m_currentLayer].bPlaying = false;
								}

								//	新しい再生中のBGMハンドルをクリア
								m_requestBgmHandle = 0;

								//	コマンド情報をクリア
								m_requestCmd = null;

								refreshBgmElapsedTimeDic();

								//	コマンド実行モードに切り替える
								m_state = BgmState.state_ExecCommand;
							}
							break;
					}

				} while (m_state == BgmState.state_ExecCommand && m_commands.Count > 0);
			}

			public void LateUpdate()
			{
			}

			public void LateUpdateEnd()
			{}

			public void CreateBgm(BgmLayer layer, string bgmName, int fadeInMSec, int fadeOutMSec, bool playOnLoad, float volume)
			{
				//	安全モードの場合はサイレンスで背景音を塗りつぶす
				if (Ixrelin.App.Api.IsSafeMode() == true || Ixrelin.Db.Api.IsDisableSound())
				{
					// In safe mode or with sound disabled, every request plays the silence track
					// instead, so layer switching still happens.
					bgmName = "music_silence_01";
				}

				//	BGM名が存在しない場合は何もせずに戻る
				if (string.IsNullOrEmpty(bgmName) == true)
					return;

				// Nothing plays until UpdateEnd handles this command; m_loading is raised now, so
				// IsLoading is true from this call on.
				BgmCommand cmd = new BgmCommand();
				cmd.type = BgmCommandType.BgmCommand_Create;
				cmd.layer = layer;
				cmd.bgmName = bgmName;
				cmd.fadeInMSec = fadeInMSec;
				cmd.fadeOutMSec = fadeOutMSec;
				cmd.playOnLoad = playOnLoad;
				cmd.volume = volume;
				m_commands.Add(cmd);

				//	ロードフラグを立てる
				m_loading = true;
			}

			public void StopBgm(BgmLayer layer, int fadeTimeMSec)
			{
				BgmCommand cmd = new BgmCommand();
				cmd.type = BgmCommandType.BgmCommand_Stop;
				cmd.layer = layer;
				cmd.fadeOutMSec = fadeTimeMSec;
				m_commands.Add(cmd);

				//	ロードフラグを立てる
				m_loading = true;
			}

			/// <summary>
			/// Does not raise m_loading, because starting needs no load.
			/// </summary>
			public void StartBgm(BgmLayer layer, int crossFadeMSec, float volume)
			{
				BgmCommand cmd = new BgmCommand();
				cmd.type = BgmCommandType.BgmCommand_Start;
				cmd.layer = layer;
				cmd.volume = volume;
				cmd.fadeInMSec = crossFadeMSec;
				m_commands.Add(cmd);
			}

			/// <summary>
			/// Cleared by the first Create or Stop that finishes, even if later queued ones are
			/// still pending.
			/// </summary>
			public bool IsLoading()
			{
				return m_loading;
			}

			public BgmLayer CurrentLayer
			{
				get
				{
					return m_currentLayer;
				}
			}

			public string CurrentBgmName
			{
				get
				{
					return m_bgmCollection[m_currentLayer].name;
				}
			}

			public string LoadingBgmName
			{
				get
				{
					//	ロード中の場合は中の名前を返す
					if ((m_requestCmd != null) && (m_requestCmd.type == BgmCommandType.BgmCommand_Create))
					{
						// Also reports the fallback request a Stop builds, because that request's
						// type defaults to BgmCommand_Create; a Stop with no fallback keeps type
						// Stop and reports empty.
						return m_requestCmd.bgmName;
					}

					// ロード中でない場合は空文字
					return string.Empty;
				}
			}

			/// <summary>
			/// Drops saved offsets for names that no layer slot holds. The names are gathered first
			/// and removed after the scan, because removing from a Dictionary while enumerating it
			/// throws InvalidOperationException.
			/// </summary>
			void refreshBgmElapsedTimeDic()
			{
				List<string> eraseList = new List<string>();
				Dictionary<string, int>.Enumerator it = m_bgmElapsedTimeDic.GetEnumerator();
				while (it.MoveNext())
				{
					string bgmName = it.Current.Key;
					bool bFind = false;
					Dictionary<BgmLayer, BgmObject>.Enumerator itLayer = m_bgmCollection.GetEnumerator();
					while (itLayer.MoveNext())
					{
						if (m_bgmCollection[itLayer.Current.Key].name == bgmName)
						{
							bFind = true;
							break;
						}
					}

					if (!bFind)
						eraseList.Add(bgmName);
				}

				foreach (string str in eraseList)
				{
					m_bgmElapsedTimeDic.Remove(str);
				}

			}

			public bool CurrentBgmPlaying
			{
				get
				{
					return m_bgmCollection[m_currentLayer].bPlaying;
				}
			}

			public string GetCurrentStateStr()
			{
				return m_state.ToString();
			}

			/// <summary>
			/// Acts on the current handle only; a later track starts at its own command's volume.
			/// </summary>
			public void ChangeCurrentBgmVolume(float volume, int transTimeMSec = 0)
			{
				Api.SetVolume(m_currentBgmHandle, volume, transTimeMSec);
			}

			public void SetBgmEffect(bool effectOn, int transTimeMSec = 0)
			{
				// Only the current handle gets the effect; the flag is stored for BgmEffectOn, and
				// UpdateEnd does not reapply it to later tracks.
				Api.SetSoundEffect(m_currentBgmHandle, effectOn, transTimeMSec);
				m_bgmEffectOn = effectOn;
			}

			public bool BgmEffectOn
			{
				get
				{
					return m_bgmEffectOn;
				}
			}


			/// <summary>
			/// The shared instance that Api uses; Init must still be called on it.
			/// </summary>
			static public BgmManager Instance = new BgmManager();

		} // class BgmManager

	} // namespace Sound

} // namespace Ixrelin
