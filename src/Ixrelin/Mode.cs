/*
 * Enums that sort actors by the mode they run in, by the controller that drives them in battle,
 * cinema, field or talk, and by camera layer. Each controller enum puts its NONE value at zero, so
 * a default value means no controller. None of the values are bit flags.
 */
namespace Ixrelin
{
    namespace App
    {
		//! モードの種類（バトル、フィールド、カットシーンなどは全部別）
		public enum ActorMode
		{
			ActorMode_FIELD,		//!< フィールド探索中
			ActorMode_BATTLE,		//!< バトル中
			ActorMode_CINEMA,		//!< カットシーン中
			ActorMode_TALK,			//!< 会話イベント中
			/// <summary>
			/// Equals 4, the count of modes listed above it.
			/// </summary>
			ActorMode_MAX,
		}

		//! アクターの種類
		public enum BattleControllerType
		{
			BattleControllerType_NONE = 0,		// なんのコントローラでもない
			BattleControllerType_DEFAULT,		// 見た目だけ動かしたいときとか
			BattleControllerType_PLAYER,		// プレイヤーキャラ
			BattleControllerType_PLAYER_SUB,	// プレイヤーキャラのサブ(ロックオンマーカーとか)
			BattleControllerType_GUARDIAN,		// ガーディアン
			BattleControllerType_FAIRY,			// 妖精
			BattleControllerType_PARTYMEMBER,	// パーティ
		}
		//! アクターの種類
		public enum CinemaControllerType
		{
			CinemaControllerType_NONE = 0,
			CinemaControllerType_DEFAULT,
			CinemaControllerType_MENU,
			CinemaControllerType_FAIRY,
		}
		//! アクターの種類
		public enum FieldControllerType
		{
			FieldControllerType_NONE = 0,			// なんのコントローラでもない
			FieldControllerType_OBJECT,				// オブジェクトコントローラ
			FieldControllerType_PLAYER,				// プレイヤーコントローラ
			FieldControllerType_NPC,				// NPC
			FieldControllerType_OUTER_PLAYER,		// 通信プレイヤー
			FieldControllerType_FAIRY,				// 妖精
			FieldControllerType_TALK,				// NPC
            FieldControllerType_MONSTER,			// MONSTER
			FieldControllerType_TRESURE,			// おたから
			FieldControllerType_MOTION_SEQUENCE,	// シーンモーション
		}
		//! アクターの種類
		public enum TalkControllerType
		{
			TalkControllerType_NONE = 0,			// なんのコントローラでもない
			TalkControllerType_TALK,				// おはなし
			TalkControllerType_FAIRY,				// 妖精
		}

		/// <summary>
		/// Numbered in the listed order, from DEBUG at 0 to BASE at 5.
		/// </summary>
		public enum CameraLayer
		{
			CameraLayer_DEBUG,
			CameraLayer_MENU,
			CameraLayer_CINEMA,
			CameraLayer_BATTLE,
			CameraLayer_FIELD,
			CameraLayer_BASE,
		}
    }
}
