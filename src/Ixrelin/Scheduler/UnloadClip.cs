/*
 * Unloads one pack, chosen by PackName, when the clip is entered. Each path builds the real pack
 * name from the scheduler name and looks it up in the loader, doing nothing if there is no entry.
 * It then drops that pack from CutScenePackManager using the bundle's main asset and unloads it
 * through the matching effect, sound or loader call.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using Ixrelin.App;
using Ixrelin.Loader;
using Ixrelin.Effect;
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
	// VFX/MOT/SNDをアンロードするクリップ
	public class UnloadClip : ClipBase
	{
		public string PackName;

		private static Dictionary<string, int> vd = null;

		public UnloadClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			switch ( PackName ) {
				case CutScenePackManager.EFFECT_PACK_NAME:	UnloadEffectResource( clipParameter );	break;
				case CutScenePackManager.SOUND_PACK_NAME:	UnloadSoundResource( clipParameter );	break;
				case CutScenePackManager.TEXT_PACK_NAME:	UnloadTextResource( clipParameter );	break;
				case CutScenePackManager.VOICE_PACK_NAME:	UnloadVoiceResource( clipParameter );	break;
				// Example: a scheduler named "Op01" with PackName "stage" unloads "Op01_stage",
				// while PackName "sound" unloads "Op01Snd".
				default:		UnloadSystemResource( clipParameter.Scheduler.Name + "_" + PackName );	break;
			}
		}

		// エフェクトパックのアンロード
		private static void UnloadEffectResource( ClipParameter clipParameter )
		{
			string realPackName = clipParameter.Scheduler.Name + "Vfx";
			AssetBundleManager.assetBundleInfo info = Loader.Api.GetEffectResource( realPackName );
			// The manager entry is removed before the unload, while info.mainAsset is still at
			// hand for the manager's component lookup.
			if ( info != null ) {
				// コールバック器から削除
				CutScenePackManager.Instance.RemoveCutScenePackCallback( realPackName, info.mainAsset, null );
				// パックをアンロード
				Effect.Api.UnLoadResource( realPackName );
			}
		}

		// サウンドパックのアンロード
		private static void UnloadSoundResource( ClipParameter clipParameter )
		{
			UnloadSoundResource( clipParameter.Scheduler.Name + "Snd" );
		}

		// サウンドパックのアンロード
		private static void UnloadVoiceResource( ClipParameter clipParameter )
		{
			// The current voice setting is appended, so this matches the pack VoiceClip plays from
			// only while that setting is unchanged.
			UnloadSoundResource( clipParameter.Scheduler.Name + "Voice__" + App.Api.GetVoice() );
		}

		// サウンドパックのアンロード
		private static void UnloadSoundResource( string realPackName )
		{
			AssetBundleManager.assetBundleInfo info = Loader.Api.GetSoundResource( realPackName );
			if ( info != null ) {
				// コールバック器から削除
				CutScenePackManager.Instance.RemoveCutScenePackCallback( realPackName, info.mainAsset, null );
				// パックをアンロード
				Sound.Api.UnLoadResource( realPackName );
			}
		}

		// テキストパックのアンロード
		private static void UnloadTextResource( ClipParameter clipParameter )
		{
			// Text packs are looked up as system resources but unloaded through the text-specific
			// unload call.
			string realPackName = clipParameter.Scheduler.Name + "TxtRes";
			AssetBundleManager.assetBundleInfo info = Loader.Api.GetSystemResource( realPackName );
			if ( info != null ) {
				// コールバック器から削除
				CutScenePackManager.Instance.RemoveCutScenePackCallback( realPackName, info.mainAsset, null );
				// パックをアンロード
				Loader.Api.UnloadSystemTextResource( 0, realPackName );
			}
		}

		// システムパックのアンロード
		private static void UnloadSystemResource( string realPackName )
		{
			AssetBundleManager.assetBundleInfo info = Loader.Api.GetSystemResource( realPackName );
			if ( info != null ) {
				// コールバック器から削除
				CutScenePackManager.Instance.RemoveCutScenePackCallback( realPackName, info.mainAsset, null );
				// パックをアンロード
				Loader.Api.UnloadSystemResource( 0, realPackName, null );
			}
		}
	}
}
