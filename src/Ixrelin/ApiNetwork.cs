using System;
using System.Net;


#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
namespace Ixrelin
{
#endif
	namespace Network
	{
		public delegate void DownloadDataCompletedEventHandler(object sender, DownloadDataCompletedEventArgs e);

		public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);

		public enum ErrorCode
		{
			Success = 0,		///< 成功した場合
			MiscError,          ///< その他のエラー
			OtherHost,          ///< 他のサーバーに接続されている
			DataConflict,		///< データが矛盾していた
			NotFound,			///< データが見つからなかった
			BadSignature,		///< 変な通信
			Restricted,         ///< 1分間の最大リクエスト数を超えている
		}

		public enum PurchaseState
		{
			Purchased=0,        // 購入した
			Canceled=1,         // キャンセルした
			Refunded=2,
		}

		public enum StoreResult
		{
			OK = 0,
			UserCanceled,       // ユーザーによってキャンセルされた???
			BillingUnavailable, // 支払いが利用不可(まだStoreのセットアップが終わっていないとか?)
			ItemUnavailable,
			DeveloperError,     // 開発者Error
			Error,              // GoogleStoreかAppleStoreが障害
			ItemAlreadyOwned,   // あるアイテムをすでに購入しているのに購入しようとした(同じItemProductIDで2度購入しようとしたとか?)
			ItemNotOwned,       // 未所有
					
			Deferred = 128,     ///< 保留中
		}

		public enum RankingType
		{
			WeeklyOld = 0,
			WeeklyV1 = 1,
			EventV1 = 2,
			Weekly = 3,
			Event = 4,
			Facebook = 5,
			LastWeekly = 7,
			LastEvent = 8,
			LastFacebook = 9,
		}

		internal delegate byte[] DownloadDataFunc(System.Uri address);

		internal delegate void DownloadFileFunc(System.Uri address, string fileName);

	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
