/*
 * Chooses which foothold sequence an NPC runs, based on the server bitmask of completed foothold
 * sequences. A first sequence, if set and not yet completed, runs ahead of the list. Otherwise the
 * list position is resumed from the completed bits on the first call, advanced according to
 * sequenceType, and the selected entry is passed to ExecSequenceList. currentListIndex persists on
 * the component between calls.
 */
using UnityEngine;
using Ixrelin;

namespace Ixrelin.Zone
	{
    /// <summary>
    /// 足場に配置された特殊なNPC。話しかけた結果により得られるアドベンチャーパート名や条件の拡張。
    /// </summary>
    public class FootHoldNpcComponent : MonoBehaviour
    {
        // シーケンス指定時の制御タイプ
        public enum SequenceType
        {
            SequenceType_STEP = 0,          // 配列順で、順に実行。最後のシーケンスを実行したら、以降NPCは消える。
            SequenceType_RANDOM,            // ランダムに、配列を順番に実行。最後のシーケンスを実行したら、以降NPCは消える。
            SequenceType_LOOP,              // 配列順で循環して、ずっとシーケンスとNPCを表示し続ける。
        }

        public int firstSequenceIndex = -1; // 最初に実行する足場シーケンス
        public int[] sequenceIndex;         // 複数実行できる足場シーケンスのリスト
        public SequenceType sequenceType;   // sequenceIndexの要素を実行する順序

        private string _positionMarkerName;
        private int currentListIndex = -1;

        public string GetPositionMarkerName()
        {
            return this._positionMarkerName;
        }
        public void SetPositionMarkerName(string name)
        {
            this._positionMarkerName = name;
        }

        public bool HasValidSequence()
        {
            // Either a first sequence or a non-empty list counts as valid.
            return firstSequenceIndex >= 0 || sequenceIndex.Length > 0;
        }

        public void ExecSequence()
        {
            uint seqHistoryMask = Ixrelin.Db.Api.GetFootHoldServerSequenceMask();	// 足場で完了したシーケンス

            if (firstSequenceIndex >= 0)
            {
                // 指定したシーケンスがなにも完了していないときのみ実行
                if ((seqHistoryMask & (1 << firstSequenceIndex)) == 0)
                {
                    ZoneFootHoldSequenceExecutor._i.ExecSequenceList(firstSequenceIndex, false);
                    return;
                }
            }

            if (sequenceIndex.Length <= 0)
            {
                return;
            }

            //------------------------------------

            // 今まで完了したシーケンスを確認し、実行すべきリストの場所を設定
            if (currentListIndex < 0)
            {
                for (int i = 0; i < sequenceIndex.Length; i++)
                {
                    int index = sequenceIndex[i];
                    // 完了したシーケンスのビットが立っているか確認
                    if ((seqHistoryMask & (1 << index)) != 0)
                    {
                        currentListIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            //------------------------------------

            switch (sequenceType)
            {
                case SequenceType.SequenceType_STEP:
                    // STEP stops at the last index, so once the end is reached the last entry is
                    // run again on every call; with 3 entries, index 2 stays 2.
                    if (currentListIndex < (sequenceIndex.Length - 1))
                    {
                        ++currentListIndex;
                    }

                    break;
                case SequenceType.SequenceType_RANDOM:
                    // RANDOM ignores the resumed position and takes a random value modulo the list
                    // length, so each call can pick any entry, including a repeat.
                    currentListIndex = (int)(Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % ((uint)sequenceIndex.Length));

                    break;
                case SequenceType.SequenceType_LOOP:
                    // LOOP moves -1 to 0 and wraps from the last entry; with 3 entries the index
                    // goes 2, 3, then 0.
                    ++currentListIndex;
                    currentListIndex %= sequenceIndex.Length;

                    break;
            }

            ZoneFootHoldSequenceExecutor._i.ExecSequenceList(sequenceIndex[currentListIndex], true);
        }
    }
}
