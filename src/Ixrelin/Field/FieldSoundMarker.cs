/*
 * Creates a sound that follows this GameObject's transform when the component starts, using the
 * pack and sound names set on the component. It pauses or resumes the sound as the component is
 * disabled or enabled, and stops it on destroy. Each callback checks IsSoundExist on the stored
 * handle before using it.
 */
using Ixrelin.Sound;
using System;
using UnityEngine;

namespace Ixrelin.Field
{
	public class FieldSoundMarker : MonoBehaviour
	{
		public string PackName;
		public string SoundName;
		public bool Is3DSound = true;
		/// <summary>
		/// Stays 0 until Start runs; Unity calls OnEnable before Start, so on the first enable only
		/// IsSoundExist guards the pause call.
		/// </summary>
		private Int32 sound_handle;

		public FieldSoundMarker()
		{
		}

		void Start()
		{
			Transform trasform = this.transform;

			// 利便性を上げるためにパック名から読み込みを行う
			String resource_name = Ixrelin.Sound.Api.GetSoundResourceName(PackName);

			// 音のカテゴリ3D/2D
			SoundManager.SoundCategory sound_category = Is3DSound ? SoundManager.SoundCategory.SoundCategory_3DEffect : SoundManager.SoundCategory.SoundCategory_2DEffect;

			// サウンドを生成
			sound_handle = Ixrelin.Sound.Api.CreateSound(		// エラーコードが返る
				sound_category,									// サウンドの種類
				resource_name,									// サウンドの入っているリソースファイルの名前
				SoundName,										// ファイル名
				1.0f,											// 音量
				500,											// フェード時間
				0,												// ループ回数
				Vector3.zero,									// 発音位置
				trasform,                                       // 追従対象のTransform情報
				false,                                          // 発生時に位置情報を更新しない
				-1,												// 再生中のチャンネルがある場合は無視(チャンネル指定)再生キャンセル
				0,												// ダブり対応方法:キャンセルを使用しない
				1.0f											// 距離減衰率
			);
		}

		void Update()
		{
		}

		void OnEnable()
		{
			if(Ixrelin.Sound.Api.IsSoundExist(sound_handle))
			{
				Ixrelin.Sound.Api.PauseSound(sound_handle, false, 500);
			}
		}

		void OnDisable()
		{
			if(Ixrelin.Sound.Api.IsSoundExist(sound_handle))
			{
				Ixrelin.Sound.Api.PauseSound(sound_handle, true, 500);
			}
		}

		void OnDestroy()
		{
			// ここで消しておく
			if (Ixrelin.Sound.Api.IsSoundExist(sound_handle))
			{
				// Stopping here keeps the sound from outliving the GameObject it follows.
				Ixrelin.Sound.Api.StopSound(sound_handle, 500);
			}
		}
	}
}
