/*
 * Keeps a StateChangeInfo for each target id and shows them in a two-column debug spreadsheet.
 * Entries go in through AddStateChange, are read back by target id and are all dropped together by
 * Clear, and DrawGui renders each one as its key and state change.
 */
using System.Collections.Generic;
using Ixrelin.Debug;
using Ixrelin.Db;
using Ixrelin.Battle;


namespace Ixrelin.Field
{
    public class ActionManager
    {
        /// <summary>
        /// OR条件 イベント発生条件 成立フラグ条件 エネミーポップ時 報酬ドロップ時にチェック
        /// </summary>
        public enum RuleType
        {
            None = 0,
            LocalFlagAllBit = 1,
            LocalFlagAnyBit = 2
        }

        /// <summary>
        /// ActionInfo対象  
        /// </summary>
        public enum ScopeType
        {
            My = 0,
            Field = 1,
            World = 2,
            Target = 3
        }

        private Dictionary<string, StateChangeInfo> _stateChagneCollect = new Dictionary<string, StateChangeInfo>();
        public ActionManager()
        {

        }

        public void Clear()
        {
            _stateChagneCollect.Clear();
        }

        /// <summary>
        /// Each target id may be added only once: Dictionary.Add throws ArgumentException for an id
        /// that is already present, until Clear empties the collection.
        /// </summary>
        public void AddStateChange(string field, string targetId)
        {
            _stateChagneCollect.Add(targetId, new StateChangeInfo(field, targetId));
        }
        /// <summary>
        /// The indexer throws KeyNotFoundException for an id that was never added or was removed by
        /// Clear.
        /// </summary>
        public StateChangeInfo GetStateChangeInfo(string targetId)
        {
            return _stateChagneCollect[targetId];
        }

        public static ActionInfo[] GetActionSequence(int cost, bool move, string targetId, List<ActionInfo> battleList, List<ActionInfo> eventList)
        {
            if (cost <= 0)
            {
                return null;
            }
            return null;
        }

        public string[] GetDebugKeyValue()
        {
            var data = new string[_stateChagneCollect.Count];
            return data;
        }

        /// <summary>
        /// Sets the layout area with 10-pixel side margins, starting 100 pixels down and 200 pixels
        /// shorter than the screen, and two columns each 40% of the screen width, then draws one
        /// "key/StateChange" row per entry. Example: on a 1920 by 1080 screen the area is 1900 by
        /// 880 and each column is 768 wide.
        /// </summary>
        public void DrawGui(SpreadsheetGuiLayout guiLayout, float scale)
        {
            var horizontalPadding = 10;
            guiLayout.area = new UnityEngine.Rect(horizontalPadding, 100, UnityEngine.Screen.width - horizontalPadding * 2, UnityEngine.Screen.height - 200);
            guiLayout.widthList = new int[] { (int)(UnityEngine.Screen.width * 0.40), (int)(UnityEngine.Screen.width * 0.40) };

            var data = new string[_stateChagneCollect.Count];
            var i = 0;
            foreach (var item in _stateChagneCollect)
            {
                data[i] = item.Key + "/" + item.Value.StateChange;
                ++i;
            }
            guiLayout.DrawGUI(data);

        }

    }
}
