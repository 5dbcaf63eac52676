namespace Ixrelin.Network
{
	/// <summary>
	/// Kind of action StartAction asks the server to start. The value goes to the server as is.
	/// </summary>
	public enum ActionType
	{
		ActionType_NONE = 0,					///< 確認のみ (CheckAction)
		ActionType_INIT,						///< 起動時の初期化
		ActionType_STAY,						///< 滞在
		ActionType_CHANGE,						///< 切り替え
		ActionType_GUEST_ACTION_SEQUENCE,		///< アクションシーケンス開始
		ActionType_OTHER_DEVICE,				///< 他の端末のデータで初期化
		ActionType_NOT,							///< アクションの破棄 (ClearAction)
	}
}
