/*
 * Registers sheets of rows that each carry an id plus text and number columns, indexing the row
 * objects themselves by id. Register, Unregister and the static lookups follow a reference-counted
 * scheme: a sheet stays in the shared static list until as many Unregister calls as Register calls
 * have been made. MultiValueRowRef caches a row found through the static Find and refreshes it
 * when Api.GetDsPackIndex() returns a different value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class MultiValueSheet : DatasheetBase
    {
        public MultiValueRow[] dataLines;

        private int _refCounter;
        /// <summary>
        /// Values are the same objects as in dataLines, so a row obtained by Find reflects later
        /// edits to that array element.
        /// </summary>
        private Dictionary<string, MultiValueRow> _recordDic = new Dictionary<string, MultiValueRow>();

        private static List<MultiValueSheet> s_SheetList = new List<MultiValueSheet>();

        public MultiValueRow FindRecord(string id)
        {
            MultiValueRow retData;
            _recordDic.TryGetValue(id, out retData);
            return retData;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // A null element in dataLines throws at init; a null or repeated id throws from
                // Add on the next line.
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }

            if (s_SheetList.Contains(this) == false)
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                _refCounter++;
            }
        }

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                    _refCounter--;
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Looks through listed sheets in registration order; null or empty ids short-circuit to
        /// null.
        /// </summary>
        public static MultiValueRow Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                MultiValueRow retData = s_SheetList[i].FindRecord(id);
                if (retData != null)
                    return retData;
            }

            return null;
        }

        public static int GetRecordNum()
        {
            int total = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
                total += s_SheetList[i].getRecordNum();

            return total;
        }

        public static IEnumerable<MultiValueRow> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
                foreach (var item in s_SheetList[i]._recordDic)
                    yield return item.Value;
        }

        /// <summary>
        /// Being a struct, each copy keeps its own cache; calling GetData on a temporary copy
        /// refreshes only that copy.
        /// </summary>
        public struct MultiValueRowRef
        {
            private string m_id;
			private int m_dsPackIndex;
			private MultiValueRow m_ds;

			public MultiValueRowRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public MultiValueRow GetData()
			{
				// A lookup that found nothing leaves m_ds null, so an unknown id is searched again
				// on every call.
				if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
        }

        [System.Serializable]
        public class MultiValueRow
        {
            private int _dataIndex;
            
            [SerializeField]
            private string rowId;
            /// <summary>
            /// Deserialized data replaces these default arrays and may give another length; the
            /// accessors bound-check against Length, not 10.
            /// </summary>
            [SerializeField]
            private string[] texts = new string[10];
            [SerializeField]
            private int[] numbers = new int[10];

            private ushort getHash(int value)
            {
                return (ushort)(((value >> 0) & 0xffff) + ((value >> 16) & 0xffff));
            }

            public void init()
            {
                _dataIndex = GetHashCode();
            }

            public string GetId()
            {
                return rowId;
            }
            
            /// <summary>
            /// Changing the id after Register leaves the row under its old dictionary key until the
            /// sheet registers again.
            /// </summary>
            public void SetRowId(string id)
            {
                rowId = id;
            }

            /// <summary>
            /// Fixed accessors for slots 0 to 9; a slot beyond the array's actual length returns
            /// string.Empty or 0 instead of throwing.
            /// </summary>
            public string GetText0(){ return GetTextAt(0); }
            public int GetNumber0(){ return GetNumberAt(0); }
            public string GetText1(){ return GetTextAt(1); }
            public int GetNumber1(){ return GetNumberAt(1); }
            public string GetText2(){ return GetTextAt(2); }
            public int GetNumber2(){ return GetNumberAt(2); }
            public string GetText3(){ return GetTextAt(3); }
            public int GetNumber3(){ return GetNumberAt(3); }
            public string GetText4(){ return GetTextAt(4); }
            public int GetNumber4(){ return GetNumberAt(4); }
            public string GetText5(){ return GetTextAt(5); }
            public int GetNumber5(){ return GetNumberAt(5); }
            public string GetText6(){ return GetTextAt(6); }
            public int GetNumber6(){ return GetNumberAt(6); }
            public string GetText7(){ return GetTextAt(7); }
            public int GetNumber7(){ return GetNumberAt(7); }
            public string GetText8(){ return GetTextAt(8); }
            public int GetNumber8(){ return GetNumberAt(8); }
            public string GetText9(){ return GetTextAt(9); }
            public int GetNumber9(){ return GetNumberAt(9); }
            
            /// <summary>
            /// Example: index 10 on the default 10-slot array returns string.Empty; a stored null
            /// entry is returned as null.
            /// </summary>
            public string GetTextAt(int index)
            {
                if (index < 0 || index >= texts.Length)
                    return string.Empty;

                return texts[index];
            }

            public int countTexts()
            {
                return texts.Length;
            }
            
            public int GetNumberAt(int index)
            {
                if (index < 0 || index >= numbers.Length)
                    return 0;

                return numbers[index];
            }

            public int countNumbers()
            {
                return numbers.Length;
            }
            /// <summary>
            /// Reports the text column count only; the numbers array may differ in length.
            /// </summary>
            public int GetCount() { return countTexts(); }
        }

    }
}
