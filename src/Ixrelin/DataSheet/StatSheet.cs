/*
 * Holds stat rows, each with a tier, a rank, a label and six per-slot arrays, and makes them
 * findable by id across every registered sheet. Register fills a per-sheet dictionary from
 * dataLines and enters the sheet in one static list shared by all StatSheet instances, counting
 * repeat calls. Unregister reverses one call and removes the sheet on the last one. The static
 * Find, GetRecordNum and GetRecords read that list in registration order. StatRecord reads each
 * slot array with a bounds check that returns a default instead of throwing, and StatRecordRef
 * keeps one Find result until Api.GetDsPackIndex() reports a different value.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class StatSheet : DatasheetBase
    {
        /// <summary>
        /// Balances Register against Unregister: it is 1 after the first Register, and the sheet
        /// leaves s_SheetList only when an Unregister finds it at 1 or lower.
        /// </summary>
        private int _refCounter;
        /// <summary>
        /// Keyed by record id and filled only by Register, so find sees nothing until Register has
        /// run.
        /// </summary>
        private Dictionary<string, StatRecord> _recordDic = new Dictionary<string, StatRecord>();
        /// <summary>
        /// One list for every StatSheet; the order of registration here is the search order for
        /// Find.
        /// </summary>
        private static List<StatSheet> s_SheetList = new List<StatSheet>();
        /// <summary>
        /// Serialized rows read by Register; a row whose id is null or repeats another id makes
        /// Register throw.
        /// </summary>
        public StatRecord[] dataLines;

        /// <summary>
        /// Searches this sheet alone and returns null for a missing id; a null id throws from
        /// TryGetValue, unlike the static Find.
        /// </summary>
        public StatRecord find(string id)
        {
            StatRecord local1;
            this._recordDic.TryGetValue(id, out local1);
            return local1;
        }

        /// <summary>
        /// Counts entries in the lookup, which is zero before Register and after the last
        /// Unregister, whatever dataLines holds.
        /// </summary>
        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        public override void Register()
        {
            // Clearing first lets a repeat Register rebuild from the current dataLines instead of
            // failing on ids that are already present.
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].init();
                // If Add throws partway through, the earlier rows are already in the lookup but
                // the sheet has not joined s_SheetList, so the static Find will not see them.
                this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
            }
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                this._refCounter = 1;
            }
            else
            {
                // A repeat Register only raises the count; the sheet keeps its original place in
                // the list and so its Find priority.
                this._refCounter++;
            }
        }

        public override void Unregister()
        {
            // Does nothing for a sheet that was never registered or has already been fully
            // removed.
            if (s_SheetList.Contains(this))
            {
                if (this._refCounter > 1)
                {
                    this._refCounter--;
                }
                else
                {
                    // Example: Register, Register, Unregister leaves the count at 1 and the sheet
                    // still listed; one more Unregister reaches this branch.
                    s_SheetList.Remove(this);
                    this._recordDic.Clear();
                    this._refCounter = 0;
                }
            }
        }

        public static StatRecord Find(string id)
        {
            // Null and empty ids return null without searching any sheet.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Returns the record from the earliest-registered sheet that holds the id; a later
            // sheet with the same id stays hidden until the earlier one is unregistered.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                StatRecord local1 = s_SheetList[i].find(id);
                if (local1 != null)
                {
                    return local1;
                }
            }
            return null;
        }

        public static int GetRecordNum()
        {
            // Sums the per-sheet counts, so an id present in two sheets is counted twice even
            // though Find returns only one of them.
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// <summary>
        /// As an iterator, this runs nothing until enumeration starts, and it checks the list count
        /// as the loop reaches each sheet, so it reads the list at that time rather than when
        /// GetRecords is called.
        /// </summary>
        public static IEnumerable<StatRecord> GetRecords()
        {
            int index = 0;
            while (index < s_SheetList.Count)
            {
                Dictionary<string, StatRecord>.Enumerator enumerator = s_SheetList[index]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Yields in each dictionary's enumeration order, which need not match
                    // dataLines; records sharing an id across sheets are all yielded.
                    yield return enumerator.Current.Value;
                }
                index++;
            }
        }

        [Serializable]
        public class StatRecord
        {
            private int _hashCode;
            [SerializeField]
            private string _recordId;
            [SerializeField]
            private byte _tier;
            [SerializeField]
            private byte _rank;
            [SerializeField]
            private string _label;
            /// <summary>
            /// Each slot array starts with eight entries, but serialized data can hold another
            /// length, and the six arrays need not agree with one another.
            /// </summary>
            [SerializeField]
            private byte[] _slotKinds = new byte[8];
            [SerializeField]
            private float[] _slotWeights = new float[8];
            [SerializeField]
            private string[] _slotNames = new string[8];
            [SerializeField]
            private byte[] _slotLevels = new byte[8];
            [SerializeField]
            private float[] _slotScales = new float[8];
            [SerializeField]
            private byte[] _slotFlags = new byte[8];

            private ushort getHash(int value)
            {
                return (ushort)(((value & 0xFFFF) + (value >> 0x10)) & 0xFFFF);
            }

            public void init()
            {
                this._hashCode = base.GetHashCode();
            }

            public string GetRecordId()
            {
                return this._recordId;
            }

            public void SetRecordId(string id)
            {
                this._recordId = id;
            }

            public byte GetTier()
            {
                return this._tier;
            }

            public byte GetRank()
            {
                return this._rank;
            }

            /// <summary>
            /// The numbered getters cover slots 0 to 7 through the indexed getters, so a slot past
            /// an array's end gives that getter's default instead of throwing.
            /// </summary>
            public byte GetSlotKind0()
            {
                return this.GetSlotKind(0);
            }

            public float GetSlotWeight0()
            {
                return this.GetSlotWeight(0);
            }

            public string GetSlotName0()
            {
                return this.GetSlotName(0);
            }

            public byte GetSlotLevel0()
            {
                return this.GetSlotLevel(0);
            }

            public float GetSlotScale0()
            {
                return this.GetSlotScale(0);
            }

            public byte GetSlotFlag0()
            {
                return this.GetSlotFlag(0);
            }

            public byte GetSlotKind1()
            {
                return this.GetSlotKind(1);
            }

            public float GetSlotWeight1()
            {
                return this.GetSlotWeight(1);
            }

            public string GetSlotName1()
            {
                return this.GetSlotName(1);
            }

            public byte GetSlotLevel1()
            {
                return this.GetSlotLevel(1);
            }

            public float GetSlotScale1()
            {
                return this.GetSlotScale(1);
            }

            public byte GetSlotFlag1()
            {
                return this.GetSlotFlag(1);
            }

            public byte GetSlotKind2()
            {
                return this.GetSlotKind(2);
            }

            public float GetSlotWeight2()
            {
                return this.GetSlotWeight(2);
            }

            public string GetSlotName2()
            {
                return this.GetSlotName(2);
            }

            public byte GetSlotLevel2()
            {
                return this.GetSlotLevel(2);
            }

            public float GetSlotScale2()
            {
                return this.GetSlotScale(2);
            }

            public byte GetSlotFlag2()
            {
                return this.GetSlotFlag(2);
            }

            public byte GetSlotKind3()
            {
                return this.GetSlotKind(3);
            }

            public float GetSlotWeight3()
            {
                return this.GetSlotWeight(3);
            }

            public string GetSlotName3()
            {
                return this.GetSlotName(3);
            }

            public byte GetSlotLevel3()
            {
                return this.GetSlotLevel(3);
            }

            public float GetSlotScale3()
            {
                return this.GetSlotScale(3);
            }

            public byte GetSlotFlag3()
            {
                return this.GetSlotFlag(3);
            }

            public byte GetSlotKind4()
            {
                return this.GetSlotKind(4);
            }

            public float GetSlotWeight4()
            {
                return this.GetSlotWeight(4);
            }

            public string GetSlotName4()
            {
                return this.GetSlotName(4);
            }

            public byte GetSlotLevel4()
            {
                return this.GetSlotLevel(4);
            }

            public float GetSlotScale4()
            {
                return this.GetSlotScale(4);
            }

            public byte GetSlotFlag4()
            {
                return this.GetSlotFlag(4);
            }

            public byte GetSlotKind5()
            {
                return this.GetSlotKind(5);
            }

            public float GetSlotWeight5()
            {
                return this.GetSlotWeight(5);
            }

            public string GetSlotName5()
            {
                return this.GetSlotName(5);
            }

            public byte GetSlotLevel5()
            {
                return this.GetSlotLevel(5);
            }

            public float GetSlotScale5()
            {
                return this.GetSlotScale(5);
            }

            public byte GetSlotFlag5()
            {
                return this.GetSlotFlag(5);
            }

            public byte GetSlotKind6()
            {
                return this.GetSlotKind(6);
            }

            public float GetSlotWeight6()
            {
                return this.GetSlotWeight(6);
            }

            public string GetSlotName6()
            {
                return this.GetSlotName(6);
            }

            public byte GetSlotLevel6()
            {
                return this.GetSlotLevel(6);
            }

            public float GetSlotScale6()
            {
                return this.GetSlotScale(6);
            }

            public byte GetSlotFlag6()
            {
                return this.GetSlotFlag(6);
            }

            public byte GetSlotKind7()
            {
                return this.GetSlotKind(7);
            }

            public float GetSlotWeight7()
            {
                return this.GetSlotWeight(7);
            }

            public string GetSlotName7()
            {
                return this.GetSlotName(7);
            }

            public byte GetSlotLevel7()
            {
                return this.GetSlotLevel(7);
            }

            public float GetSlotScale7()
            {
                return this.GetSlotScale(7);
            }

            public byte GetSlotFlag7()
            {
                return this.GetSlotFlag(7);
            }

            public string GetLabel()
            {
                return this._label;
            }

            /// <summary>
            /// Example: with a four-entry _slotKinds, GetSlotKind(5) and GetSlotKind(-1) both
            /// return 0, the same as a stored 0, so a caller cannot tell a missing slot from a zero
            /// kind.
            /// </summary>
            public byte GetSlotKind(int index)
            {
                if ((index >= 0) && (index < this._slotKinds.Length))
                {
                    return this._slotKinds[index];
                }
                return 0;
            }

            /// <summary>
            /// Gives the real array length, which is the bound to loop to; it may differ from 8 and
            /// from the other Count methods.
            /// </summary>
            public int CountSlotKinds()
            {
                return this._slotKinds.Length;
            }

            public float GetSlotWeight(int index)
            {
                // An index out of range gives 0f, which cannot be told apart from a stored zero
                // weight.
                if ((index >= 0) && (index < this._slotWeights.Length))
                {
                    return this._slotWeights[index];
                }
                return 0f;
            }

            public int CountSlotWeights()
            {
                return this._slotWeights.Length;
            }

            public string GetSlotName(int index)
            {
                // An index out of range gives string.Empty, while an index in range returns the
                // entry as stored.
                if ((index >= 0) && (index < this._slotNames.Length))
                {
                    return this._slotNames[index];
                }
                return string.Empty;
            }

            public int CountSlotNames()
            {
                return this._slotNames.Length;
            }

            public byte GetSlotLevel(int index)
            {
                if ((index >= 0) && (index < this._slotLevels.Length))
                {
                    return this._slotLevels[index];
                }
                return 0;
            }

            public int CountSlotLevels()
            {
                return this._slotLevels.Length;
            }

            public float GetSlotScale(int index)
            {
                // As with weights, an index out of range gives 0f rather than an error.
                if ((index >= 0) && (index < this._slotScales.Length))
                {
                    return this._slotScales[index];
                }
                return 0f;
            }

            public int CountSlotScales()
            {
                return this._slotScales.Length;
            }

            public byte GetSlotFlag(int index)
            {
                // An index out of range gives 0, which equals LoopFlag.False below.
                if ((index >= 0) && (index < this._slotFlags.Length))
                {
                    return this._slotFlags[index];
                }
                return 0;
            }

            public int CountSlotFlags()
            {
                return this._slotFlags.Length;
            }
        }

        public struct StatRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private StatSheet.StatRecord m_ds;
            public StatRecordRef(string id)
            {
                // Nothing is looked up here; the first GetData call does the search.
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            public StatSheet.StatRecord GetData()
            {
                // Searches again when nothing has been found yet or when Api.GetDsPackIndex()
                // differs from the value stored at the last search, so a missing id costs a full
                // Find on every call.
                if ((this.m_ds == null) || (this.m_dsPackIndex != Api.GetDsPackIndex()))
                {
                    // Being a struct, only this copy is updated; calling GetData through a
                    // readonly field or on a returned copy repeats the search each time.
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = StatSheet.Find(this.m_id);
                }
                return this.m_ds;
            }
        }
        /// <summary>
        /// Values of a slot's kind (GetSlotKind): what moves the camera sequence on to that slot.
        /// </summary>
        public static class ProgressType
        {
            /// <summary>
            /// 0 is also what GetSlotKind returns for an index past the array, so such a slot reads
            /// as Zero.
            /// </summary>
            public const byte Zero = 0;
            public const byte Time = 1;
            public const byte DamageNumberWeak = 2;
            public const byte DamageNumberHit = 3;
            public const byte ManaAbsorbEnd = 4;
            public const byte MusclePlay_Rate = 5;
        }

        /// <summary>
        /// Values of a slot's flag (GetSlotFlag).
        /// </summary>
        public static class LoopFlag
        {
            /// <summary>
            /// Matches the 0 that GetSlotFlag returns for an index out of range.
            /// </summary>
            public const byte False = 0;
        }

        /// <summary>
        /// Values of the sheet's rank (GetRank).
        /// </summary>
        public static class IncludeShield
        {
            /// <summary>
            /// 0 is also the byte default, so a rank never set in the serialized data reads as
            /// False.
            /// </summary>
            public const byte False = 0;
        }
    }
}
