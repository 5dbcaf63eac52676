/*
 * Indexes a serialized array of slot records by key when Register runs. Each record carries four
 * ints, a text, and a fixed-size array of slot texts read by index. Registered sheets join a
 * static list shared by every instance, which the static Find, GetRecordNum and GetRecords search
 * or walk, and Register and Unregister are reference counted per sheet. SlotRecordRef sits on Find
 * and keeps the found record until Api.GetDsPackIndex returns a value different from the one seen
 * at its last lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class SlotSheet : DatasheetBase
    {
        /// <summary>
        /// As a struct, its cache is kept only in the variable GetData is called on, and copies
        /// taken earlier keep their own state.
        /// </summary>
        public struct SlotRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private SlotRecord m_ds;

            public SlotRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public SlotRecord GetData()
            {
                // A fresh reference has no record yet, so the first call always looks up. A key
                // that Find cannot resolve leaves m_ds null and is looked up again on each call.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        [Serializable]
        public class SlotRecord
        {
            int _hash;
            [SerializeField] private string key;
            [SerializeField] private int intOne;
            [SerializeField] private int intTwo;
            [SerializeField] private string textThree;
            [SerializeField] private int intThree;
            [SerializeField] private int intFour;
            [SerializeField] private string[] slotTexts = new string[16];
            public void init()
            {
                _hash = GetHashCode();
            }
            public string GetKey()
            {
                return key;
            }
            public void SetKey(string id)
            {
                key = id;
            }
            public int GetIntOne()
            {
                return intOne;
            }
            public int GetIntTwo()
            {
                return intTwo;
            }
            public string GetTextThree()
            {
                return textThree;
            }
            public int GetIntThree()
            {
                return intThree;
            }
            public int GetIntFour()
            {
                return intFour;
            }
            public string GetSlotText0()
            {
                return GetSlotTextAt(0);
            }
            public string GetSlotText1()
            {
                return GetSlotTextAt(1);
            }
            public string GetSlotText2()
            {
                return GetSlotTextAt(2);
            }
            public string GetSlotText3()
            {
                return GetSlotTextAt(3);
            }
            public string GetSlotText4()
            {
                return GetSlotTextAt(4);
            }
            public string GetSlotText5()
            {
                return GetSlotTextAt(5);
            }
            public string GetSlotText6()
            {
                return GetSlotTextAt(6);
            }
            public string GetSlotText7()
            {
                return GetSlotTextAt(7);
            }
            public string GetSlotText8()
            {
                return GetSlotTextAt(8);
            }
            public string GetSlotText9()
            {
                return GetSlotTextAt(9);
            }
            public string GetSlotText10()
            {
                return GetSlotTextAt(10);
            }
            public string GetSlotText11()
            {
                return GetSlotTextAt(11);
            }
            public string GetSlotText12()
            {
                return GetSlotTextAt(12);
            }
            public string GetSlotText13()
            {
                return GetSlotTextAt(13);
            }
            public string GetSlotText14()
            {
                return GetSlotTextAt(14);
            }
            public string GetSlotText15()
            {
                return GetSlotTextAt(15);
            }
            /// <summary>
            /// Out-of-range indexes give string.Empty rather than throwing or returning null. With
            /// the default sixteen-element array, GetSlotText15 reads the last slot and index 16 or
            /// -1 gives string.Empty. In-range elements are returned as stored.
            /// </summary>
            public string GetSlotTextAt(int index)
            {
                if (index < 0 || index >= slotTexts.Length)
                {
                    return string.Empty;
                }
                return slotTexts[index];
            }
            /// <summary>
            /// Returns the array's current length, so callers can loop from 0 to CountSlotTexts() -
            /// 1 with GetSlotTextAt.
            /// </summary>
            public int CountSlotTexts()
            {
                return slotTexts.Length;
            }
        }
        public SlotRecord[] dataLines;
        private int _refCounter;
        private Dictionary<string, SlotRecord> _recordDic = new Dictionary<string, SlotRecord>();
        public SlotRecord find(string id)
        {
            SlotRecord result;
            _recordDic.TryGetValue(id, out result);
            return result;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current dataLines
            // rather than fail on keys added before.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Dictionary.Add throws on a null or repeated key, so keys must be set and unique
                // within one sheet, though separate sheets may share keys.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
            // A sheet is added to s_SheetList once, and later Register calls only raise its count.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                ++_refCounter;
            }
        }

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // Example: after three Register calls the count is 3, two Unregister calls bring
                // it to 1, and the third removes the sheet and clears its index. Calling
                // Unregister on a sheet that is not listed changes nothing.
                if (_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        private static List<SlotSheet> s_SheetList = new List<SlotSheet>();

        /// <summary>
        /// Null or empty keys return null before any dictionary is read. Otherwise sheets are tried
        /// in registration order and the first hit wins.
        /// </summary>
        public static SlotRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                SlotRecord ds = s_SheetList[i].find(id);
                if (ds != null)
                {
                    return ds;
                }
            }
            return null;
        }
        /// <summary>
        /// A key present in two registered sheets is counted once for each.
        /// </summary>
        public static int GetRecordNum()
        {
            int result = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                result += s_SheetList[i].getRecordNum();
            }
            return result;
        }
        /// <summary>
        /// Items are produced lazily, so sheets are read as items are pulled. Order within a sheet
        /// follows the dictionary and is not promised to match dataLines.
        /// </summary>
        public static IEnumerable<SlotRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                var enumerator = s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext()) {
                    yield return enumerator.Current.Value;
                }
            }
        }
    }
}
