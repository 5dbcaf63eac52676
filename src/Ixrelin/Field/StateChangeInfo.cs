/*
 * Carries state-change data for one field and target pair. The field and target IDs are fixed at
 * construction. The state-change string is set only through RestoreSaveData, so StateChange
 * returns null until that is called. A list of trigger executions is kept with the newest entry
 * first. Execute returns an empty string without reading any of this state.
 */
using System;
using System.Collections.Generic;

namespace Ixrelin.Field
{
    /// <summary>
    /// ステートの変更に関わる情報のクラス
    /// </summary>
    public class StateChangeInfo
    {
        public delegate int GetInteger();
        public delegate String GetString();

        // クエスト情報
        private string _field;
        private string _targetId;

        // ステート情報
        private string _stateChange;

        /// <summary>
        /// トリガーの情報
        /// </summary>
        public class TriggerHistory
        {
            public string prevStateChange;		// トリガー実行前のステート変化
            public string triggerId;				// トリガーのID
            public string nextStateChange;		// トリガー実行後のステート変化
        }

        // トリガーの実行履歴
        private LinkedList<TriggerHistory> _triggerHistory = new LinkedList<TriggerHistory>();

        public StateChangeInfo(string field, string targetId)
        {
            _field = field;
            _targetId = targetId;
        }

        public void AddTriggerHistory(TriggerHistory history)
        {
            // AddFirst puts each new entry at the head, so walking from First gives
            // newest-to-oldest order.
            _triggerHistory.AddFirst(history);
        }

        /// <summary>
        /// トリガーやアクションを実行する
        /// </summary>
        public string Execute()
        {
            string ret = string.Empty;

            return ret;
        }

        public String Field
        {
            get { return _field; }
        }

        public String TargetId
        {
            get { return _targetId; }
        }

        public String StateChange
        {
            get { return _stateChange; }
        }

        public void RestoreSaveData(string stateChange)
        {
            _stateChange = stateChange;
        }

        /// <summary>
        /// デバッグ用トリガー履歴を取得
        /// </summary>
        /// <returns></returns>
        public string[] GetDebugTriggerHistory()
        {
            // The returned array's length equals the number of recorded triggers, but no entries
            // are copied into it.
            string[] history = new string[_triggerHistory.Count];

            return history;
        }
    }
}
