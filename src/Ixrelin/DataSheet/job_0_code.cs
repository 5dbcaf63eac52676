using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    /// <summary>
    /// Holds one set of item rows and makes every registered instance searchable by record key
    /// through a static list shared by all instances. Rows arrive in dataLines, Register indexes
    /// them and joins the list, and Unregister leaves the list once its count of registrations
    /// reaches zero.
    /// </summary>
    [Serializable]
    public class ItemSheet12 : DatasheetBase
    {
        /// <summary>
        /// Register walks this array, so the array and every element must be non-null; otherwise
        /// Register throws NullReferenceException partway, leaving the dictionary partly filled and
        /// the sheet not yet listed.
        /// </summary>
        public ItemRecord[] dataLines;

        /// <summary>
        /// One list for the whole class, shared by every ItemSheet12 instance; its order is
        /// registration order, and that order decides which sheet wins in Find.
        /// </summary>
        private static List<ItemSheet12> s_SheetList = new List<ItemSheet12>();
        /// <summary>
        /// Counts the Register calls not yet matched by Unregister; it is set to 1 on first entry
        /// into s_SheetList and back to 0 on removal.
        /// </summary>
        private int _refCounter;
        /// <summary>
        /// Key-to-row index built by Register; lookups and counts read this, not dataLines, so rows
        /// are invisible until Register runs and again after the final Unregister.
        /// </summary>
        private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();

        /// <summary>
        /// Looks in this sheet only; a missing key gives null through TryGetValue's default out
        /// value, and a null id throws ArgumentNullException, which is why the static Find checks
        /// first.
        /// </summary>
        public ItemRecord find(string id)
        {
            ItemRecord data;
            _recordDic.TryGetValue(id, out data);
            return data;
        }

        /// <summary>
        /// Equals dataLines.Length after a successful Register and 0 after the final Unregister.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            // recordをチェック
            _recordDic.Clear();
            // Every call rebuilds the index from scratch, so calling Register again picks up
            // changed dataLines. Dictionary.Add throws ArgumentException on a duplicate key and
            // ArgumentNullException on a null key, stopping the loop before the sheet is listed or
            // counted.
            for (int i = 0; i < dataLines.Length; i++)
            {
                // init runs before the row is indexed, so each stored row has its _hashCode set.
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetRecordKey(), dataLines[i]);
            }

            // 念のためリストに含まれているかをチェック
            if (!s_SheetList.Contains(this))
            {
                // A first registration appends the sheet at the end, so sheets registered later
                // are searched after it.
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // A repeat Register only raises the count, and the sheet keeps its original place
                // in s_SheetList. Example: two calls leave _refCounter at 2.
                _refCounter = _refCounter + 1;
            }
        }

        /// <summary>
        /// Undoes one Register. Continuing the example, the first call drops the count from 2 to 1
        /// and keeps the sheet findable, and the second removes it and empties the index. A sheet
        /// not in the list is left untouched, so extra calls do nothing.
        /// </summary>
        public override void Unregister()
        {
            // 管理テーブルから登録を抹消
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter = _refCounter - 1;
                }
                else
                {
                    // Removal plus clearing makes the static Find, GetRecordNum and GetRecords
                    // stop seeing these rows, while dataLines stays intact for a later Register.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Searches every registered sheet in registration order and returns the first match, so if
        /// two sheets share a key, the earlier-registered one hides the later. Null or empty ids
        /// return null without any lookup.
        /// </summary>
        public static ItemRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                ItemRecord data = s_SheetList[i].find(id);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }
        /// <summary>
        /// Sums rows over all registered sheets; a key present in two sheets counts twice here,
        /// though Find returns only one of them. Example: sheets with 3 and 5 rows give 8.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }
        /// <summary>
        /// Lazy iterator: nothing runs until enumeration, and each step reads the live list and
        /// dictionaries. An Add or Clear on the dictionary currently being enumerated, as Register
        /// and Unregister do, makes the enumerator throw InvalidOperationException. Order within a
        /// sheet follows the dictionary and is not guaranteed to match dataLines.
        /// </summary>
        public static IEnumerable<ItemRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (var r in s_SheetList[i]._recordDic)
                    yield return r.Value;
            }
        }

        /// <summary>
        /// DSコードによって生成クラスをメンバに利用する時はこのクラスのインスタンスを利用してください
        /// </summary>
        public struct ItemRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            /// <summary>
            /// The cached row and the pack index it was fetched under; together they decide when
            /// GetData looks up again.
            /// </summary>
            private ItemRecord m_ds;

            /// <summary>
            /// Starts with no cached row and a pack index of -1, so the first GetData always
            /// performs a lookup.
            /// </summary>
            public ItemRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            /// <summary>
            /// Looks up again when nothing is cached or when Api.GetDsPackIndex() differs from the
            /// stored value, then remembers both. A missing id leaves m_ds null, so every later
            /// call repeats the search. Because this is a struct, the cache is written to the copy
            /// GetData runs on; called through a readonly field or a copied value, it recomputes
            /// each time and leaves the original unchanged.
            /// </summary>
            public ItemRecord GetData()
            {
                if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = ItemSheet12.Find(this.m_id);
                }
                return this.m_ds;
            }
        }

        /// <summary>
        /// One row. Unity serializes the private fields marked SerializeField, and each value is
        /// read back through its matching getter; only recordKey has a setter.
        /// </summary>
        [Serializable]
        public class ItemRecord
        {
            /// <summary>
            /// Filled by init from the default object hash; Unity does not serialize it, because it
            /// is private and lacks SerializeField.
            /// </summary>
            private int _hashCode;

            [SerializeField]
            string recordKey;
            [SerializeField]
            int valueInt1;
            [SerializeField]
            short valueShort1;
            [SerializeField]
            short valueShort2;
            [SerializeField]
            int valueInt2;
            [SerializeField]
            int valueInt3;
            [SerializeField]
            short valueShort3;
            [SerializeField]
            sbyte valueSbyte1;
            [SerializeField]
            short valueShort4;
            [SerializeField]
            sbyte valueSbyte2;
            [SerializeField]
            string valueString1;
            [SerializeField]
            sbyte valueSbyte3;
            [SerializeField]
            sbyte valueSbyte4;
            [SerializeField]
            string valueString2;
            [SerializeField]
            string valueString3;
            [SerializeField]
            sbyte valueSbyte5;
            [SerializeField]
            sbyte valueSbyte6;
            [SerializeField]
            sbyte valueSbyte7;
            [SerializeField]
            sbyte valueSbyte8;
            [SerializeField]
            sbyte valueSbyte9;
            [SerializeField]
            string valueString4;
            [SerializeField]
            float valueFloat1;
            [SerializeField]
            string valueString5;
            [SerializeField]
            string valueString6;
            [SerializeField]
            short valueShort5;
            [SerializeField]
            short valueShort6;
            [SerializeField]
            short valueShort7;
            [SerializeField]
            short valueShort8;
            [SerializeField]
            short valueShort9;
            [SerializeField]
            short valueShort10;
            [SerializeField]
            short valueShort11;
            [SerializeField]
            short valueShort12;
            [SerializeField]
            short valueShort13;
            [SerializeField]
            short valueShort14;
            [SerializeField]
            short valueShort15;
            [SerializeField]
            short valueShort16;
            [SerializeField]
            short valueShort17;
            [SerializeField]
            short valueShort18;
            [SerializeField]
            short valueShort19;
            [SerializeField]
            short valueShort20;
            [SerializeField]
            short valueShort21;
            [SerializeField]
            short valueShort22;
            [SerializeField]
            short valueShort23;
            [SerializeField]
            short valueShort24;
            [SerializeField]
            sbyte valueSbyte10;
            [SerializeField]
            sbyte valueSbyte11;
            [SerializeField]
            sbyte valueSbyte12;
            [SerializeField]
            sbyte valueSbyte13;
            [SerializeField]
            sbyte valueSbyte14;
            [SerializeField]
            sbyte valueSbyte15;
            [SerializeField]
            sbyte valueSbyte16;
            [SerializeField]
            sbyte valueSbyte17;
            [SerializeField]
            sbyte valueSbyte18;
            [SerializeField]
            sbyte valueSbyte19;
            [SerializeField]
            sbyte valueSbyte20;
            [SerializeField]
            sbyte valueSbyte21;
            [SerializeField]
            sbyte valueSbyte22;
            [SerializeField]
            sbyte valueSbyte23;
            [SerializeField]
            int valueInt4;
            [SerializeField]
            float valueFloat2;
            [SerializeField]
            float valueFloat3;
            [SerializeField]
            int valueInt5;
            [SerializeField]
            sbyte valueSbyte24;
            [SerializeField]
            sbyte valueSbyte25;
            [SerializeField]
            int valueInt6;
            [SerializeField]
            sbyte valueSbyte26;
            [SerializeField]
            sbyte valueSbyte27;
            [SerializeField]
            int valueInt7;
            [SerializeField]
            string valueString7;
            [SerializeField]
            string valueString8;
            [SerializeField]
            string valueString9;
            [SerializeField]
            string valueString10;
            [SerializeField]
            string valueString11;
            [SerializeField]
            string valueString12;
            [SerializeField]
            sbyte valueSbyte28;
            [SerializeField]
            sbyte valueSbyte29;
            [SerializeField]
            sbyte valueSbyte30;
            [SerializeField]
            sbyte valueSbyte31;
            [SerializeField]
            sbyte valueSbyte32;
            [SerializeField]
            sbyte valueSbyte33;
            [SerializeField]
            sbyte valueSbyte34;
            [SerializeField]
            sbyte valueSbyte35;
            [SerializeField]
            sbyte valueSbyte36;
            [SerializeField]
            sbyte valueSbyte37;
            [SerializeField]
            sbyte valueSbyte38;

            /// <summary>
            /// Folds a 32-bit value into 16 bits by adding its low and high halves; the shift binds
            /// tighter than &amp;, and outside a checked context the cast drops any carry. Example:
            /// 0x00012345 gives 0x2345 + 0x0001 = 0x2346; -1 gives 0xFFFF + 0xFFFF = 0x1FFFE, cut
            /// to 0xFFFE.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xFFFF) + (value >> 16 & 0xFFFF));
            }
            public void init()
            {
                this._hashCode = GetHashCode();
            }
            public string GetRecordKey()
            {
                return recordKey;
            }
            /// <summary>
            /// Changing the key does not move the row in a sheet's index; Find keeps using the old
            /// key until Register rebuilds the index.
            /// </summary>
            public void SetRecordKey(string id)
            {
                recordKey = id;
            }
            /// <summary>
            /// Each getter returns its stored value unchanged, with no range check or conversion.
            /// </summary>
            public int GetValueInt1()
            {
                return valueInt1;
            }
            public short GetValueShort1()
            {
                return valueShort1;
            }
            public short GetValueShort2()
            {
                return valueShort2;
            }
            public int GetValueInt2()
            {
                return valueInt2;
            }
            public int GetValueInt3()
            {
                return valueInt3;
            }
            public short GetValueShort3()
            {
                return valueShort3;
            }
            public sbyte GetValueSbyte1()
            {
                return valueSbyte1;
            }
            public short GetValueShort4()
            {
                return valueShort4;
            }
            public sbyte GetValueSbyte2()
            {
                return valueSbyte2;
            }
            public string GetValueString1()
            {
                return valueString1;
            }
            public sbyte GetValueSbyte3()
            {
                return valueSbyte3;
            }
            public sbyte GetValueSbyte4()
            {
                return valueSbyte4;
            }
            public string GetValueString2()
            {
                return valueString2;
            }
            public string GetValueString3()
            {
                return valueString3;
            }
            public sbyte GetValueSbyte5()
            {
                return valueSbyte5;
            }
            public sbyte GetValueSbyte6()
            {
                return valueSbyte6;
            }
            public sbyte GetValueSbyte7()
            {
                return valueSbyte7;
            }
            public sbyte GetValueSbyte8()
            {
                return valueSbyte8;
            }
            public sbyte GetValueSbyte9()
            {
                return valueSbyte9;
            }
            public string GetValueString4()
            {
                return valueString4;
            }
            public float GetValueFloat1()
            {
                return valueFloat1;
            }
            public string GetValueString5()
            {
                return valueString5;
            }
            public string GetValueString6()
            {
                return valueString6;
            }
            public short GetValueShort5()
            {
                return valueShort5;
            }
            public short GetValueShort6()
            {
                return valueShort6;
            }
            public short GetValueShort7()
            {
                return valueShort7;
            }
            public short GetValueShort8()
            {
                return valueShort8;
            }
            public short GetValueShort9()
            {
                return valueShort9;
            }
            public short GetValueShort10()
            {
                return valueShort10;
            }
            public short GetValueShort11()
            {
                return valueShort11;
            }
            public short GetValueShort12()
            {
                return valueShort12;
            }
            public short GetValueShort13()
            {
                return valueShort13;
            }
            public short GetValueShort14()
            {
                return valueShort14;
            }
            public short GetValueShort15()
            {
                return valueShort15;
            }
            public short GetValueShort16()
            {
                return valueShort16;
            }
            public short GetValueShort17()
            {
                return valueShort17;
            }
            public short GetValueShort18()
            {
                return valueShort18;
            }
            public short GetValueShort19()
            {
                return valueShort19;
            }
            public short GetValueShort20()
            {
                return valueShort20;
            }
            public short GetValueShort21()
            {
                return valueShort21;
            }
            public short GetValueShort22()
            {
                return valueShort22;
            }
            public short GetValueShort23()
            {
                return valueShort23;
            }
            public short GetValueShort24()
            {
                return valueShort24;
            }
            public sbyte GetValueSbyte10()
            {
                return valueSbyte10;
            }
            public sbyte GetValueSbyte11()
            {
                return valueSbyte11;
            }
            public sbyte GetValueSbyte12()
            {
                return valueSbyte12;
            }
            public sbyte GetValueSbyte13()
            {
                return valueSbyte13;
            }
            public sbyte GetValueSbyte14()
            {
                return valueSbyte14;
            }
            public sbyte GetValueSbyte15()
            {
                return valueSbyte15;
            }
            public sbyte GetValueSbyte16()
            {
                return valueSbyte16;
            }
            public sbyte GetValueSbyte17()
            {
                return valueSbyte17;
            }
            public sbyte GetValueSbyte18()
            {
                return valueSbyte18;
            }
            public sbyte GetValueSbyte19()
            {
                return valueSbyte19;
            }
            public sbyte GetValueSbyte20()
            {
                return valueSbyte20;
            }
            public sbyte GetValueSbyte21()
            {
                return valueSbyte21;
            }
            public sbyte GetValueSbyte22()
            {
                return valueSbyte22;
            }
            public sbyte GetValueSbyte23()
            {
                return valueSbyte23;
            }
            public int GetValueInt4()
            {
                return valueInt4;
            }
            public float GetValueFloat2()
            {
                return valueFloat2;
            }
            public float GetValueFloat3()
            {
                return valueFloat3;
            }
            public int GetValueInt5()
            {
                return valueInt5;
            }
            public sbyte GetValueSbyte24()
            {
                return valueSbyte24;
            }
            public sbyte GetValueSbyte25()
            {
                return valueSbyte25;
            }
            public int GetValueInt6()
            {
                return valueInt6;
            }
            public sbyte GetValueSbyte26()
            {
                return valueSbyte26;
            }
            public sbyte GetValueSbyte27()
            {
                return valueSbyte27;
            }
            public int GetValueInt7()
            {
                return valueInt7;
            }
            public string GetValueString7()
            {
                return valueString7;
            }
            public string GetValueString8()
            {
                return valueString8;
            }
            public string GetValueString9()
            {
                return valueString9;
            }
            public string GetValueString10()
            {
                return valueString10;
            }
            public string GetValueString11()
            {
                return valueString11;
            }
            public string GetValueString12()
            {
                return valueString12;
            }
            public sbyte GetValueSbyte28()
            {
                return valueSbyte28;
            }
            public sbyte GetValueSbyte29()
            {
                return valueSbyte29;
            }
            public sbyte GetValueSbyte30()
            {
                return valueSbyte30;
            }
            public sbyte GetValueSbyte31()
            {
                return valueSbyte31;
            }
            public sbyte GetValueSbyte32()
            {
                return valueSbyte32;
            }
            public sbyte GetValueSbyte33()
            {
                return valueSbyte33;
            }
            public sbyte GetValueSbyte34()
            {
                return valueSbyte34;
            }
            public sbyte GetValueSbyte35()
            {
                return valueSbyte35;
            }
            public sbyte GetValueSbyte36()
            {
                return valueSbyte36;
            }
            public sbyte GetValueSbyte37()
            {
                return valueSbyte37;
            }
            public sbyte GetValueSbyte38()
            {
                return valueSbyte38;
            }
            // The card's key (also the key of its collection and auto sale flags), its name text, ability,
            // element, rarity (with its style) and job group stand under these names too.
            public string getId() { return GetRecordKey(); }
            public string GetBelongsId() { return GetRecordKey(); }
            public string GetNameTextId() { return GetValueString2(); }
            public string getCardId() { return GetValueString5(); }
            public sbyte GetAttribute() { return GetValueSbyte9(); }
            public sbyte GetRarity() { return GetValueSbyte6(); }
            /// <summary>
            /// Reads the same field as GetRarity, so the two always agree.
            /// </summary>
            public sbyte GetRare() { return GetValueSbyte6(); }
            public sbyte GetRareStyle() { return GetValueSbyte23(); }
            public sbyte GetProtect() { return GetValueSbyte8(); }
        }
    }

    /// <summary>
    /// Follows the same registration, reference counting and search rules as ItemSheet12, applied
    /// to name rows. Its static list is separate, so registering one kind of sheet never affects
    /// lookups of the other.
    /// </summary>
    [Serializable]
    public class NameSheet2 : DatasheetBase
    {
        public NameRecord[] dataLines;

        /// <summary>
        /// Separate from ItemSheet12's list, so Find here searches name sheets only.
        /// </summary>
        private static List<NameSheet2> s_SheetList = new List<NameSheet2>();
        private int _refCounter;
        private Dictionary<string, NameRecord> _recordDic = new Dictionary<string, NameRecord>();

        public NameRecord find(string id)
        {
            NameRecord data;
            _recordDic.TryGetValue(id, out data);
            return data;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Rebuilds the index and raises the registration count exactly as ItemSheet12.Register
        /// does; a duplicate or null key throws from Dictionary.Add before the sheet enters
        /// s_SheetList.
        /// </summary>
        public override void Register()
        {
            // recordをチェック
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetRecordKey(), dataLines[i]);
            }

            // 念のためリストに含まれているかをチェック
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                _refCounter = _refCounter + 1;
            }
        }

        /// <summary>
        /// Only the call that finds the count at 1 or less removes the sheet and empties its index;
        /// earlier calls only decrement.
        /// </summary>
        public override void Unregister()
        {
            // 管理テーブルから登録を抹消
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter = _refCounter - 1;
                }
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// The first match in registration order wins, and null or empty ids return null before any
        /// dictionary is touched.
        /// </summary>
        public static NameRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                NameRecord data = s_SheetList[i].find(id);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }
        /// <summary>
        /// Counts a key present in several registered sheets once per sheet.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }
        /// <summary>
        /// Lazy and live like ItemSheet12.GetRecords; changing a sheet's rows while enumerating it
        /// makes the enumerator throw.
        /// </summary>
        public static IEnumerable<NameRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (var r in s_SheetList[i]._recordDic)
                    yield return r.Value;
            }
        }

        /// <summary>
        /// DSコードによって生成クラスをメンバに利用する時はこのクラスのインスタンスを利用してください
        /// </summary>
        public struct NameRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private NameRecord m_ds;

            public NameRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            /// <summary>
            /// Re-fetches from NameSheet2.Find whenever the cache is empty or the pack index has
            /// changed. As a struct, it keeps its cache only when called on a variable, not on a
            /// copy.
            /// </summary>
            public NameRecord GetData()
            {
                if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = NameSheet2.Find(this.m_id);
                }
                return this.m_ds;
            }
        }

        /// <summary>
        /// A row with a key, four strings and one int, each read back through a plain getter.
        /// </summary>
        [Serializable]
        public class NameRecord
        {
            private int _hashCode;

            [SerializeField]
            string recordKey;
            [SerializeField]
            string valueString1;
            [SerializeField]
            int valueInt1;
            [SerializeField]
            string valueString2;
            [SerializeField]
            string valueString3;
            [SerializeField]
            string valueString4;

            /// <summary>
            /// Uses the same folding as ItemRecord.getHash: the low plus the high 16 bits, cut to
            /// 16 bits.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xFFFF) + (value >> 16 & 0xFFFF));
            }
            public void init()
            {
                this._hashCode = GetHashCode();
            }
            public string GetRecordKey()
            {
                return recordKey;
            }
            /// <summary>
            /// Renaming leaves the sheet's index keyed by the old value until Register runs again.
            /// </summary>
            public void SetRecordKey(string id)
            {
                recordKey = id;
            }
            public string GetValueString1()
            {
                return valueString1;
            }
            public int GetValueInt1()
            {
                return valueInt1;
            }
            public string GetValueString2()
            {
                return valueString2;
            }
            public string GetValueString3()
            {
                return valueString3;
            }
            public string GetValueString4()
            {
                return valueString4;
            }
            /// <summary>
            /// Returns the fourth string as text, so a caller that needs a number must parse it.
            /// </summary>
            public string GetDisplayNumber() { return GetValueString4(); }
        }
    }
}
