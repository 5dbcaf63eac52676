/*
 * Registers sheets of rows, each with an id, two integers, three single texts, a third integer and
 * a text array, and indexes the row objects by id. The same reference-counted Register and
 * Unregister scheme as the other sheets controls membership in a static list that Find,
 * GetRecordNum and GetRecords walk in registration order. TypedRowRef gives callers a handle that
 * re-resolves its row by id whenever Api.GetDsPackIndex() changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class TypedColumnSheet : DatasheetBase
    {
        public TypedRow[] dataLines;

        private int _refCounter;
        /// <summary>
        /// Holds the TypedRow instances from dataLines directly, not copies or wrappers.
        /// </summary>
        private Dictionary<string, TypedRow> _recordDic = new Dictionary<string, TypedRow>();

        private static List<TypedColumnSheet> s_SheetList = new List<TypedColumnSheet>();

        /// <summary>
        /// Null ids throw because the dictionary rejects null keys; an absent id returns null.
        /// Static Find guards against null, this instance method does not.
        /// </summary>
        public TypedRow find(string id)
        {
            TypedRow retData;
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
                // A null element throws at init; a null or duplicate rankID throws from Add,
                // leaving the sheet unlisted.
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
            // A sheet that is not listed is ignored, so extra Unregister calls have no effect.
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

        public static TypedRow Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                TypedRow retData = s_SheetList[i].find(id);
                if (retData != null)
                    return retData;
            }

            return null;
        }

        /// <summary>
        /// Counts each listed sheet once, whatever its reference count.
        /// </summary>
        public static int GetRecordNum()
        {
            int total = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
                total += s_SheetList[i].getRecordNum();

            return total;
        }

        /// <summary>
        /// Enumeration is deferred; clearing a dictionary through Unregister while it is being
        /// walked makes the next step throw.
        /// </summary>
        public static IEnumerable<TypedRow> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
                foreach (var item in s_SheetList[i]._recordDic)
                    yield return item.Value;
        }

        /// <summary>
        /// Copies cache independently: GetData on a temporary copy updates only that copy, not the
        /// stored struct.
        /// </summary>
        public struct TypedRowRef
        {
            private string m_id;
			private int m_dsPackIndex;
			private TypedRow m_ds;

			public TypedRowRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			/// <summary>
			/// The first call always searches because m_ds starts null; later calls reuse the cache
			/// while the pack index stays equal, e.g. value 3 at caching and 3 now reuses the row,
			/// 4 now searches again.
			/// </summary>
			public TypedRow GetData()
			{
				if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
        }

        [System.Serializable]
        public class TypedRow
        {
            private int _dataIndex;
            
            [SerializeField]
            private string rankID;
            [SerializeField]
            private int rankBase;
            [SerializeField]
            private int rankMax;
            [SerializeField]
            private string titleKey_east;
            [SerializeField]
            private string bgAssetID_east;
            [SerializeField]
            private string thirdText_east;
            [SerializeField]
            private int markerColor_east;
            /// <summary>
            /// Deserialized data may supply a different length; GetTextAt and the count methods use
            /// the actual Length.
            /// </summary>
            [SerializeField]
            private string[] text = new string[32];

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
                return rankID;
            }
            
            /// <summary>
            /// Renaming after Register does not move the row in the dictionary; it stays under the
            /// old key until the next Register.
            /// </summary>
            public void setrankID(string id)
            {
                rankID = id;
            }
            
            /// <summary>
            /// Returns rankBase; GetSecondNumber returns rankMax and GetThirdNumber returns
            /// markerColor_east.
            /// </summary>
            public int GetFirstNumber()
            {
                return rankBase;
            }
            
            public int GetSecondNumber()
            {
                return rankMax;
            }
            
            /// <summary>
            /// Slots 0 to 31 of text; with a shorter deserialized array, higher slots yield
            /// string.Empty.
            /// </summary>
            public string GetText0(){ return GetTextAt(0); }
            public string GetText1(){ return GetTextAt(1); }
            public string GetText2(){ return GetTextAt(2); }
            public string GetText3(){ return GetTextAt(3); }
            public string GetText4(){ return GetTextAt(4); }
            public string GetText5(){ return GetTextAt(5); }
            public string GetText6(){ return GetTextAt(6); }
            public string GetText7(){ return GetTextAt(7); }
            public string GetText8(){ return GetTextAt(8); }
            public string GetText9(){ return GetTextAt(9); }
            public string GetText10(){ return GetTextAt(10); }
            public string GetText11(){ return GetTextAt(11); }
            public string GetText12(){ return GetTextAt(12); }
            public string GetText13(){ return GetTextAt(13); }
            public string GetText14(){ return GetTextAt(14); }
            public string GetText15(){ return GetTextAt(15); }
            public string GetText16(){ return GetTextAt(16); }
            public string GetText17(){ return GetTextAt(17); }
            public string GetText18(){ return GetTextAt(18); }
            public string GetText19(){ return GetTextAt(19); }
            public string GetText20(){ return GetTextAt(20); }
            public string GetText21(){ return GetTextAt(21); }
            public string GetText22(){ return GetTextAt(22); }
            public string GetText23(){ return GetTextAt(23); }
            public string GetText24(){ return GetTextAt(24); }
            public string GetText25(){ return GetTextAt(25); }
            public string GetText26(){ return GetTextAt(26); }
            public string GetText27(){ return GetTextAt(27); }
            public string GetText28(){ return GetTextAt(28); }
            public string GetText29(){ return GetTextAt(29); }
            public string GetText30(){ return GetTextAt(30); }
            public string GetText31(){ return GetTextAt(31); }
            
            /// <summary>
            /// Returns titleKey_east; the second and third texts come from bgAssetID_east and
            /// thirdText_east.
            /// </summary>
            public string GetFirstText()
            {
                return titleKey_east;
            }
            
            public string GetSecondText()
            {
                return bgAssetID_east;
            }
            
            public string GetThirdText()
            {
                return thirdText_east;
            }
            
            public int GetThirdNumber()
            {
                return markerColor_east;
            }
            
            /// <summary>
            /// Example: GetTextAt(-1) and GetTextAt(32) on the default 32-slot array both give
            /// string.Empty.
            /// </summary>
            public string GetTextAt(int index)
            {
                if (index < 0 || index >= text.Length)
                    return string.Empty;

                return text[index];
            }

            public int counttext()
            {
                return text.Length;
            }
            /// <summary>
            /// Both aliases return the same text slot count as counttext.
            /// </summary>
            public int GetTextCount() { return counttext(); }
            public int CountTexts() { return counttext(); }
        }

    }
}
