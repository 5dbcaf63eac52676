/*
 * Static entry points for the sound system, almost all forwarding to SoundManager.Instance or, for
 * layered music, to BgmManager.Instance. Resource helpers turn an id into two strings: a pack name
 * made by GetSoundResourceName, and an asset path under Sound/ chosen by id prefix, region or
 * voice setting. Load and unload build the same pack name, so a pack loaded by id can be released
 * by id. The BGM methods only queue commands, which take effect when BgmManager.UpdateEnd next
 * runs.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace Sound
	{

		public class Api
		{
			/// <summary>
			/// A public mutable static, so a change made anywhere affects every reader.
			/// </summary>
			public static int FIELDSOUND_FADE_TIME = 500;

			/// <summary>
			/// サウンドリソース名前の取得
			/// 使用可能なアセットバンドル名前を作成する。
			/// </summary>
			public static string GetSoundResourceName(string name)
			{
				// Example: "p001" gives "p001Snd". Every load and unload here names its pack
				// through this, so both sides use the same key.
				return name + "Snd";
			}

			/// <summary>
			/// リソースをロードする
			/// </summary>
			public static uint LoadResource(string resourceName, string path, bool resident, bool stream = false)
			{
				// The result of SoundManager is returned unchanged.
				uint ret = SoundManager.Instance.LoadResource(resourceName, path, resident, stream);

				return ret;
			}

			/// <summary>
			/// リソースをアンロードする
			/// </summary>
			public static uint UnLoadResource(string resourceName)
			{
				uint ret = SoundManager.Instance.UnLoadResource(resourceName);

				return ret;
			}

			/// <summary>
			/// SmpleIdが複数のパックをロードする
			/// </summary>
			public static uint LoadResourcePack(string packName, string path, bool resident = false, bool stream = false, bool blockload = false)
			{
				// The suffix is added here, so callers pass the path without it.
				string packPath = path + SoundManager.SND_SUFFIX_STR;
				uint ret = SoundManager.Instance.LoadResourcePack(packName, packPath, resident, stream, blockload);

				return ret;
			}

			/// <summary>
			/// SmpleIdが複数のボイスパックをロードする
			/// </summary>
			public static uint LoadVoiceResourcePack(string packName, string path, bool resident, bool stream = false)
			{
				// Voice packs also get "__" and the current voice setting after the suffix, so the
				// same path loads a different pack for each voice setting.
				string packPath = path + SoundManager.SND_SUFFIX_STR + "__" + Ixrelin.App.Api.GetVoice();
				uint ret = SoundManager.Instance.LoadResourcePack(packName, packPath, resident, stream, false);

				return ret;
			}

			/// <summary>
			/// 全リソースをアンロードする
			/// </summary>
			public static void UnLoadAllResource()
			{
				SoundManager.Instance.UnLoadAllResource();
			}

			/// <summary>
			/// 常駐パックパスの取得
			/// </summary>
			public static string GetResidentPackPath()
			{
				// Matches the path LoadResidentResource ends up with, because LoadResourcePack
				// appends the same suffix.
				return "Sound/Resident" + SoundManager.SND_SUFFIX_STR;
			}

			/// <summary>
			/// 常駐パックの取得
			/// </summary>
			public static string GetResidentResourceName()
			{
				return GetSoundResourceName("Resident");
			}

			/// <summary>
			/// 常駐リソースをロードする
			/// </summary>
			public static uint LoadResidentResource()
			{
				string	pakName = GetSoundResourceName("Resident");
				string	path	= "Sound/Resident";

				// The only load in this class that passes blockload as true.
				return LoadResourcePack(pakName, path, false, false, true);
			}

			/// <summary>
			/// 常駐リソースをアンロードする
			/// </summary>
			public static uint UnLoadResidentResource()
			{
				string pakName = GetSoundResourceName("Resident");

				return UnLoadResource(pakName);
			}

			/// <summary>
			/// キャラクターのリソースをロードする
			/// </summary>
			public static uint LoadChrResource(string strId)
			{
				//	キャラクターIDが無い場合は何もしない
				if (string.IsNullOrEmpty(strId))
					return 0;

				string conPath = "Chara";
				// The empty check above guards strId[0]. The first character picks the folder, and
				// any other initial falls back to Chara. Example: "n012" loads pack "n012Snd" from
				// "Sound/Npc/n012" plus the suffix.
				switch (strId[0])
				{
					case 'p':
						conPath = "Pc";
						break;
					case 'n':
						conPath = "Npc";
						break;
					case 'm':
						conPath = "Monster";
						break;
					case 'w':
						conPath = "Weapon";
						break;
					case 's':
						conPath = "Summon";
						break;
				}

				string	pakName = GetSoundResourceName(strId);
				string	path	= "Sound/" + conPath + "/" + strId;

				return LoadResourcePack(pakName, path, false, false);
			}

			/// <summary>
			/// キャラクターのリソースをアンロードする
			/// </summary>
			public static uint UnLoadChrResource(string strId)
			{
				if (string.IsNullOrEmpty(strId))
					return 0;

				// Unloading needs only the pack name, not the folder picked at load time.
				string pakName = GetSoundResourceName(strId);

				return UnLoadResource(pakName);
			}

			/// <summary>
			/// ボイスのリソースをロードする
			/// </summary>
			public static uint LoadChrVoiceResource(string voicePack)
			{
				//	ボイスパックIDが無い場合は何もしない
				if (string.IsNullOrEmpty(voicePack))
					return 0;

				string	pakName = GetSoundResourceName(voicePack);
				string	conPath	= "PcVoice";
				// Only ids starting with 'p' use PcVoice; every other id uses NpcVoice.
				if (voicePack[0] != 'p')
					conPath = "NpcVoice";
				// The voice setting appears twice: here as a folder, and after the suffix through
				// LoadVoiceResourcePack. Example: "p010" with setting V gives
				// "Sound/PcVoice/V/p010" plus the suffix plus "__V".
				string	path	= "Sound/" + conPath + "/" + Ixrelin.App.Api.GetVoice() + "/" + voicePack;

				return LoadVoiceResourcePack(pakName, path, false, false);
			}

			/// <summary>
			/// キャラクターのボイスリソースをアンロードする
			/// </summary>
			public static uint UnLoadChrVoiceResource(string voicePack)
			{
				if (string.IsNullOrEmpty(voicePack))
					return 0;

				string pakName = GetSoundResourceName(voicePack);

				return UnLoadResource(pakName);
			}

			/// <summary>
			/// 足音のリソースをロードする
			/// </summary>
			public static uint LoadFootStepResource(string footStepName)
			{
				//	フットステップ名が無い場合は何もしない
				if (string.IsNullOrEmpty(footStepName))
					return 0;

				string	pakName = GetSoundResourceName(footStepName);
				// Example: "grass" loads pack "grassSnd" from "Sound/Foot/grass" plus the suffix.
				string	path	= "Sound/Foot/" + footStepName;

				return LoadResourcePack(pakName, path, false, false);
			}

			/// <summary>
			/// 足音のリソースをアンロードする
			/// </summary>
			public static uint UnLoadFootStepResource(string footStepName)
			{
				//	フットステップ名が無い場合は何もしない
				if (string.IsNullOrEmpty(footStepName))
					return 0;

				string pakName = GetSoundResourceName(footStepName);

				return UnLoadResource(pakName);
			}

			/// <summary>
			/// フィールドのBGリソースをロードする
			/// </summary>
			public static void LoadBgResource()
			{
				//	必要なフィールドサウンドをロードする
				string[] loadList = Ixrelin.Field.BgManager.Instance.GetLoadResource();

				// A null list loads nothing.
				if (null != loadList)
				{
					foreach (string name in loadList)
					{
						//	文字数が5でかつ、フィールドサウンドの条件に合ってれば
						if ((name.Length == 5) && (name[1] == '2'))
						{
							// Only names of exactly five characters whose second character is '2'
							// get here, so "a2bcd" loads and "a1bcd" is skipped. UnLoadBgResource
							// applies the same test, so it releases the same kind of packs.
							string pakName = GetSoundResourceName(name);
							string path = "Sound/Field/" + name;

							LoadResourcePack(pakName, path, false, false);
						}
					}
				}
			}

			/// <summary>
			/// フィールドのBGリソースをアンロードする
			/// </summary>
			public static void UnLoadBgResource()
			{
				//	アンロードするフィールドサウンドを取得する
				string[] unloadList = Ixrelin.Field.BgManager.Instance.GetRemoveResource();

				if (null != unloadList)
				{
					foreach (string name in unloadList)
					{
						//	文字数が5でかつ、フィールドサウンドの条件に合ってれば
						if ((name.Length == 5) && (name[1] == '2'))
						{
							string pakName = GetSoundResourceName(name);

							UnLoadResource(pakName);
						}
					}
				}
			}

			/// <summary>
			/// アビリティのリソースをロードする
			/// </summary>
			public static uint LoadAbilityResource(string packName)
			{
				//	パック名が無い場合は何もしない
				if (string.IsNullOrEmpty(packName))
					return 0;

				string	pakName = GetSoundResourceName(packName);
				// Example: "fire" loads pack "fireSnd" from "Sound/Ability/fire" plus the suffix.
				string	path	= "Sound/Ability/" + packName;

				return LoadResourcePack(pakName, path, false, false);
			}

			/// <summary>
			/// アビリティのリソースをアンロードする
			/// </summary>
			public static uint UnLoadAbilityResource(string packName)
			{
				//	パック名が無い場合は何もしない
				if (string.IsNullOrEmpty(packName))
					return 0;

				string pakName = GetSoundResourceName(packName);

				return UnLoadResource(pakName);
			}

			/// <summary>
			/// 地域リソースのロードを行う
			/// </summary>
			public static void LoadRegionResource()
			{
				// 選択中の地域IDを取得する
				int currentRegion = Db.Api.GetRegion();
				// Both bank names come from one record found by the current region name, and an
				// empty bank is skipped. The region name is recorded at the end so
				// UnLoadRegionResource finds the same record even after the current region
				// changes.
				Ixrelin.DataSheet.SheetData2.DataRecord regionRecord = Ixrelin.DataSheet.SheetData2.Find(Db.Api.GetRegionName());

				// 地域フィールドSE
				string bankFieldSE = regionRecord.GetTextB();
				if (false == string.IsNullOrEmpty(bankFieldSE))
				{
					string pakName = Api.GetSoundResourceName(bankFieldSE);
					// The region id is padded to four digits, so region 12 with bank B gives
					// "Sound/Region0012/field/B".
					string path = "Sound/Region" + currentRegion.ToString("D4") + "/field/" + bankFieldSE;

					Api.LoadResourcePack(pakName, path, false, false);
				}

				// 地域ボイス
				string bankVoice = regionRecord.GetTextC();
				if (false == string.IsNullOrEmpty(bankVoice))
				{
					string pakName = Api.GetSoundResourceName(bankVoice);
					// The voice setting is used both as a folder here and, through
					// LoadVoiceResourcePack, after the suffix.
					string path = "Sound/Region" + currentRegion.ToString("D4") + "/voice/" + Ixrelin.App.Api.GetVoice() + "/" + bankVoice;

					Api.LoadVoiceResourcePack(pakName, path, false, false);
				}

				// ロードした地域名を記録しておく
				SoundManager.Instance.LoadedRegionName = Ixrelin.Db.Api.GetRegionName();
			}

			/// <summary>
			/// 地域リソースのアンロードを行う
			/// </summary>
			public static void UnLoadRegionResource()
			{
				// ロードした地域を取得する
				Ixrelin.DataSheet.SheetData2.DataRecord regionRecord = Ixrelin.DataSheet.SheetData2.Find(SoundManager.Instance.LoadedRegionName);
				// Unloading uses the recorded name, not the current region. If no record is found,
				// nothing is released, but the recorded name is still cleared.
				if (null != regionRecord)
				{
					// 地域フィールドSE
					string bankFieldSE = regionRecord.GetTextB();
					if (false == string.IsNullOrEmpty(bankFieldSE))
					{
						string pakName = Api.GetSoundResourceName(bankFieldSE);

						Api.UnLoadResource(pakName);
					}

					// 地域ボイス
					string bankVoice = regionRecord.GetTextC();
					if (false == string.IsNullOrEmpty(bankVoice))
					{
						string pakName = Api.GetSoundResourceName(bankVoice);
						Api.UnLoadResource(pakName);
					}
				}

				// ロードした地域名をクリアしておく
				SoundManager.Instance.LoadedRegionName = string.Empty;
			}

			/// <summary>
			/// スタンプに登録されているSEのパスを取得する
			/// </summary>
			/// <param name="soundPath">StampSERecordで持っているSEのパス</param>
			/// <param name="isVoice">0以外ならボイス</param>
			public static string GetStampSEResourcePath(string soundPath, int isVoice)
			{
				// Example: soundPath "x" with isVoice 0 gives "Sound/Stamp/x"; any other value
				// gives "Sound/StampVoice/<voice setting>/x".
				string path = (isVoice == 0) ? "Sound/Stamp/" + soundPath : "Sound/StampVoice/" + Ixrelin.App.Api.GetVoice() + "/" + soundPath;
				return path;
			}

			/// <summary>
			/// サウンドリソースが存在するかどうか
			/// </summary>
			public static bool IsSoundResourceExist(string soundName,string resName)
			{
				return SoundManager.Instance.IsSoundResourceExist(soundName, resName);
			}

			/// <summary>
			/// サウンドを作成する
			/// </summary>
			/// <returns>Sound HandleID</returns>
			public static int CreateSound(SoundManager.SoundCategory category, string resName, string soundName, float volume, int transTimeMSec, int offsetTimeMSec, Vector3 position, Transform bindTarget, bool maskEffect = false, int externalID = -1, int soundIndex = 0, float pitch = 1.0f)
			{
				// Argument order differs from CreateSoundObject: soundIndex is passed before
				// volume there.
				return SoundManager.Instance.CreateSoundObject(category, resName, soundName, soundIndex, volume, transTimeMSec, offsetTimeMSec, position, bindTarget, maskEffect, externalID, pitch);
			}

			/// <summary>
			/// サウンドを作成する
			/// </summary>
			/// <param name="category">SE分類</param>
			/// <param name="resName">リソース名</param>
			/// <param name="soundName">サウンド名</param>
			/// <param name="volume">ボリューム</param>
			/// <param name="transTimeMSec">切り替えにかかる時間</param>
			/// <param name="offsetTimeMSec">再生開始時間</param>
			/// <param name="maskEffect">マスクフィルタを掛けない</param>
			/// <param name="externalID">外部から管理用のID</param>
			public static int CreateSound(SoundManager.SoundCategory category, string resName, string soundName, float volume = 1.0f, int transTimeMSec = 0, int offsetTimeMSec = 0, bool maskEffect = false, int externalID = -1, float pitch = 1.0f)
			{
				// Non-positional form: position is zero, there is no bind target and the sound
				// index is 0.
				return CreateSound(category, resName, soundName, volume, transTimeMSec, offsetTimeMSec, Vector3.zero, null, maskEffect, externalID, 0, pitch);
			}

			/// <summary>
			/// 簡易的なサウンド作成メソッド
			/// </summary>
			public static int CreateSound(string resName, string soundName)
			{
				// Plays in the General category at full volume, with no fade and no offset.
				return CreateSound(SoundManager.SoundCategory.General, resName, soundName, 1.0f, 0, 0);
			}

			/// <summary>
			/// サウンドをストップする
			/// </summary>
			public static void StopSound(int soundHandle, int transTimeMSec)
			{
				SoundManager.Instance.StopSound(soundHandle, transTimeMSec);
			}

			/// <summary>
			/// サウンドがまだ存在しているかを返す
			/// </summary>
			public static bool IsSoundExist(int soundHandle)
			{
				// BgmManager polls this to learn when a faded-out track has ended before it
				// unloads the resource.
				return SoundManager.Instance.IsSoundExist(soundHandle);
			}

			/// <summary>
			/// サウンドの再生がループ再生かどうかを返す
			/// </summary>
			public static bool IsSoundLoop(int soundHandle)
			{
				return SoundManager.Instance.IsSoundLoop(soundHandle);
			}

			/// <summary>
			/// サウンドが3Dサウンドかどうかを返す
			/// </summary>
			public static bool IsSound3D(int soundHandle)
			{
				return SoundManager.Instance.IsSound3D(soundHandle);
			}

			/// <summary>
			/// サウンドがポーズ停止中かを返す
			/// </summary>
			public static bool IsPaused(int soundHandle)
			{
				return SoundManager.Instance.IsPaused(soundHandle);
			}

			/// <summary>
			/// サウンドのポーズをかける。解除もする
			/// </summary>
			public static void PauseSound(int soundHandle, bool bPauseOn, int transTimeMSec)
			{
				SoundManager.Instance.PauseSound(soundHandle, bPauseOn, transTimeMSec);
			}

			/// <summary>
			/// サウンドのボリュームを設定する
			/// 0.0 〜 1.0の値
			/// </summary>
			public static void SetVolume(int soundHandle, float volume, int transTimeMSec)
			{
				SoundManager.Instance.SetVolume(soundHandle, volume, transTimeMSec);
			}

			/// <summary>
			/// サウンドの聞こえる場所を設定する
			/// </summary>
			public static void SetListenerPose(Transform transform)
			{
				SoundManager.Instance.SetListenerPose(transform);
			}

			/// <summary>
			/// サウンドの再生時間を返す
			/// </summary>
			public static int GetPlayTime(int soundHandle)
			{
				return SoundManager.Instance.GetPlayTime(soundHandle);
			}

			/// <summary>
			/// サウンドの再生経過時間を返す
			/// </summary>
			public static int GetElapsedPlayBackTime(int soundHandle)
			{
				// BgmManager saves this value before stopping a track so it can resume the track
				// later.
				return SoundManager.Instance.GetElapsedPlayBackTime(soundHandle);
			}

			/// <summary>
			/// サウンドにマスクエフェクトをかける
			/// </summary>
			public static void SetSoundEffect(int soundHandle, bool effectOn, int transTimeMSec)
			{
				SoundManager.Instance.SetSoundEffect(soundHandle, effectOn, transTimeMSec);
			}

			/// <summary>
			/// サウンドにピッチを設定する
			/// </summary>
			public static void SetSoundPitch(int soundHandle, float pitch, int transTimeMSec)
			{
				SoundManager.Instance.SetSoundPitch(soundHandle, pitch, transTimeMSec);
			}

			/// <summary>
			/// サウンドの一斉ポーズをかける。解除もする
			/// </summary>
			public static void PauseByCategory(SoundManager.SoundCategory category, bool bPauseOn, int transTimeMSec)
			{
				SoundManager.Instance.PauseByCategory(category, bPauseOn, transTimeMSec);
			}

			/// <summary>
			/// サウンドのマスターボリュームを設定する
			/// </summary>
			public static void SetMasterVolume(float masterVolume, int transTimeMSec = 0)
			{
				SoundManager.Instance.SetMasterVolume(masterVolume, transTimeMSec);
			}

			/// <summary>
			/// サウンドのマスターボリュームを取得する
			/// </summary>
			public static float GetMasterVolume()
			{
				return SoundManager.Instance.MasterVolume;
			}

			/// <summary>
			/// サウンドのBGMボリュームを設定する
			/// </summary>
			public static void SetBgmVolume(float volume, int transTimeMSec = 0, bool bPlayerCustom = false)
			{
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Bgm, volume, transTimeMSec, bPlayerCustom);
			}

			/// <summary>
			/// サウンドのBGMボリュームを取得する
			/// </summary>
			public static float GetBgmVolume()
			{
				return SoundManager.Instance.GetVolumeByCategory(SoundManager.SoundCategory.Bgm);
			}

			/// <summary>
			/// サウンドのボイスボリュームを設定する
			/// </summary>
			public static void SetVoiceVolume(float volume, int transTimeMSec = 0, bool bPlayerCustom = false)
			{
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Voice, volume, transTimeMSec, bPlayerCustom);
			}

			/// <summary>
			/// サウンドのボイスボリュームを取得する
			/// </summary>
			public static float GetVoiceVolume()
			{
				return SoundManager.Instance.GetVolumeByCategory(SoundManager.SoundCategory.Voice);
			}

			/// <summary>
			/// サウンドのSEボリュームを設定する
			/// </summary>
			public static void SetSeVolume(float volume, int transTimeMSec = 0, bool bPlayerCustom = false)
			{
				// One SE volume drives four categories.
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.General, volume, transTimeMSec, bPlayerCustom);
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Gui, volume, transTimeMSec, bPlayerCustom);
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Field, volume, transTimeMSec, bPlayerCustom);
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Field_3D, volume, transTimeMSec, bPlayerCustom);
			}

			/// <summary>
			/// サウンドのSEボリュームを取得する
			/// </summary>
			public static float GetSeVolume()
			{
				// Reads General only, which matches the other three categories only while they are
				// set together through SetSeVolume.
				return SoundManager.Instance.GetVolumeByCategory(SoundManager.SoundCategory.General);
			}

			public static void SetVolumeByCategory(SoundManager.SoundCategory category, float volume, int transTimeMSec = 0, bool bPlayerCustom = false)
			{
				SoundManager.Instance.SetVolumeByCategory(category, volume, transTimeMSec, bPlayerCustom);
			}

			public static float GetVolumeByCategory(SoundManager.SoundCategory category)
			{
				return SoundManager.Instance.GetVolumeByCategory(category);
			}

			public static void SetFieldSoundVolume(float volume, int transTimeMSec = 0, bool bPlayerCustom = false)
			{
				// Sets the Field and Field_3D categories together.
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Field, volume, transTimeMSec, bPlayerCustom);
				SoundManager.Instance.SetVolumeByCategory(SoundManager.SoundCategory.Field_3D, volume, transTimeMSec, bPlayerCustom);
			}

			//----------------------------------------------------------------
			//	レイヤ付きのBGM再生
			//----------------------------------------------------------------

			public static void PlayBgm(Sound.BgmManager.BgmLayer layer, string bgmName, int crossFadeMSec = 0, float volume = 1.0f)
			{
				// The one cross-fade time serves as both the new track's fade-in and the old
				// track's fade-out, and the track plays as soon as it is loaded.
				BgmManager.Instance.CreateBgm(layer, bgmName, crossFadeMSec, crossFadeMSec, true, volume);
			}

			public static void PlayBgm_FadeInOut(Sound.BgmManager.BgmLayer layer, string bgmName, int fadeInMSec, int fadeOutMSec, float volume = 1.0f)
			{
				BgmManager.Instance.CreateBgm(layer, bgmName, fadeInMSec, fadeOutMSec, true, volume);
			}

			public static void StopBgm(Sound.BgmManager.BgmLayer layer, int transTimeMSec)
			{
				BgmManager.Instance.StopBgm(layer, transTimeMSec);
			}

			public static void LoadBgm(Sound.BgmManager.BgmLayer layer, string bgmName, int fadeOutMSec, float volume = 1.0f)
			{
				// Loads without playing, using fade-in 0 and playOnLoad false; StartBgm on the
				// same layer, once it is current, plays the track from offset 0.
				BgmManager.Instance.CreateBgm(layer, bgmName, 0, fadeOutMSec, false, volume);
			}

			public static void StartBgm(Sound.BgmManager.BgmLayer layer, int crossFadeMSec, float volume = 1.0f)
			{
				// Has an effect only if the layer is current and not yet playing when UpdateEnd
				// handles the command.
				BgmManager.Instance.StartBgm(layer, crossFadeMSec, volume);
			}

			public static bool IsBgmLoading()
			{
				return BgmManager.Instance.IsLoading();
			}

			public static BgmManager.BgmLayer GetBgmCurrentLayer()
			{
				return BgmManager.Instance.CurrentLayer;
			}

			/// <summary>
			/// Plays a fixed sound from the resident pack in the Gui category and returns its
			/// handle.
			/// </summary>
			public static int CreateTapSe()
			{
				//	テスト用のSE再生
				return Api.CreateSound(SoundManager.SoundCategory.Gui, Api.GetSoundResourceName("Resident"), "test_ogg_se.akb", 1.0f, 0, 0);
			}

			/// <summary>
			/// 指定のステートSEが演奏されているか返す
			/// </summary>
			public static bool IsPlayStateSound(StateSound.StateSoundType type, string id, Ixrelin.DataSheet.UnitSheet2.UnitRecord charaSpecElem)
			{
				return StateSound.IsPlay(type, id, charaSpecElem);
			}

			/// <summary>
			/// ステートによるSE演奏
			/// </summary>
			/// <returns>ハンドル</returns>
			public static int PlayStateSound(StateSound.StateSoundType type, string id, Ixrelin.DataSheet.UnitSheet2.UnitRecord charaSpecElem, Transform transform, bool maskEffect)
			{
				// Forwards to StateSound and returns its handle.
				return StateSound.Play(type, id, charaSpecElem, transform, maskEffect);
			}
		} // class Api

	} // namespace Sound

} // namespace Ixrelin
