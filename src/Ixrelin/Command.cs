#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
namespace Ixrelin
{
#endif
	namespace Network
	{
		public enum CommandStringType
		{
			CommandType_CHANGE_NAME = 0,
			CommandType_MAGIC_STONE,
			CommandType_PRESENT_CODE,
			CommandType_BIND_ACCOUNT,
			CommandType_GACHA,
			CommandType_SHOP,
			CommandType_PARTY_SHOP,
		}
		public enum CommandType
		{
			CommandType_OVERDRIVE = 0,           ///< オーバードライブ
			CommandType_CHANGE_REGION = 1,       ///< 地域切り替え
			CommandType_MAGIC_STONE = 2,            ///< 宝石
			CommandType_EVOLVE_CARD = 3,            ///< カード進化
			CommandType_RECOVER_STAMINA = 4,        ///< スタミナ回復
			CommandType_BATTLE_CONTINUE = 5,        ///< バトルを続ける
			CommandType_END_SELF_ACTION = 6,        ///< 自分で終了操作
			COMMANDTYPE_BIRTH_DAY = 7,              ///< 誕生日
			COMMANDTYPE_CARD_SLOT = 8,              ///< カード倉庫拡張
			COMMANDTYPE_MAIL = 9,                   ///< メール
			COMMANDTYPE_ROUTEUNLOCK = 10,           ///< ルート開放
			COMMANDTYPE_TELEPO = 11,                ///< テレポ
			COMMANDTYPE_COLOSSEUM_ENTRY = 12,       ///< 闘技場エントリ
			COMMANDTYPE_COLOSSEUM_BATTLE = 13,      ///< 闘技場バトル開始
			COMMANDTYPE_GACHA1 = 14,                ///< ガチャ単発
			COMMANDTYPE_GACHA6 = 15,                ///< ガチャ6回
			COMMANDTYPE_JOB_SHEET = 16,             ///< ジョブシートルート完成
			COMMANDTYPE_GACHA5 = 17,                ///< ガチャ5回
			COMMANDTYPE_REVIVAL_CARD = 18,          ///< カードのリバイバル
			COMMANDTYPE_JOB_SHEET_AUTO = 19,        ///< ジョブシートオート戦闘
			COMMANDTYPE_FAIRY = 20,                 ///< 妖精
			COMMANDTYPE_CARD_SLOT50 = 21,           ///< カード倉庫拡張(50枚)
			COMMANDTYPE_TUTORIAL_STEP = 22,         ///< チュートリアルステップ更新
			COMMANDTYPE_LICENCE = 23,               ///< ライセンス開放
			COMMANDTYPE_AWAKE_ABILITY = 24,         ///< 覚醒
			COMMANDTYPE_FAIRY_TO_REVIVAL = 25,      ///< フェアリー蘇生
			COMMANDTYPE_FAIRY_NUCO = 26,            ///< フェアリーヌコ増減
			COMMANDTYPE_CARD_WARE_HOUSE = 27,       ///< カード倉庫増設
			COMMANDTYPE_CARD_WARE_HOUSE100 = 28,    ///< カード倉庫増設100
			COMMANDTYPE_COOP_ACTION_SEQUECNE = 29,    //!< 協力アクション
			COMMANDTYPE_GET_RECOVERY_MAGICSTONE = 30,    //!< 回復石獲得
		}
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
