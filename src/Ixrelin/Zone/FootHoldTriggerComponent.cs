using UnityEngine;
using System;

namespace Ixrelin.Zone
{
    /// <summary>
    /// 足場に置かれたトリガーボックス。Resident が足場の読み込み時に付け、マーカーのコライダーを写す。
    /// </summary>
    public class FootHoldTriggerComponent : MonoBehaviour
    {
        public int sequenceIndex = -1;                  // 足場シーケンス番号 (FootHoldComponent.Sequence の添字)
        public string CoopStateId = String.Empty;       // 作成元の CoopState レコードID
        public string TriggerBoxId = String.Empty;      // 位置マーカーのトリガーボックス名
    }
}
