/*
 * Keeps a shared registry of loaded RecordSheet7 tables so records can be looked up by id across
 * every registered sheet. Register indexes a sheet's serialized dataLines into a per-sheet
 * dictionary keyed by record id and adds the sheet to a static list, counting repeat
 * registrations. Unregister removes the sheet only on the call that brings that count down from
 * one. The static Find, GetRecordNum and GetRecords walk the static list in registration order.
 * RecordRef caches a Find result and looks up again when Api.GetDsPackIndex changes.
 */
namespace Ixrelin.DataSheet
{
    using System.Collections.Generic;

    [System.Serializable]
    public class RecordSheet7 : DatasheetBase
    {
        /// <summary>
        /// Sheets in first-registration order; this order decides which sheet wins in Find when two
        /// hold the same id.
        /// </summary>
        private static List<RecordSheet7> s_SheetList = new List<RecordSheet7>(); 
        /// <summary>
        /// Filled by serialization; Register throws NullReferenceException if it is null.
        /// </summary>
        public RecordSheet7.SheetRecord[] dataLines;
        /// <summary>
        /// Rebuilt on each Register and emptied by the final Unregister, so lookups find nothing
        /// before the first Register.
        /// </summary>
        private Dictionary<string, RecordSheet7.SheetRecord> _recordDic = new Dictionary<string, RecordSheet7.SheetRecord>();
        /// <summary>
        /// Register calls not yet matched by Unregister; set to 1 whenever the sheet enters the
        /// static list.
        /// </summary>
        private int _refCounter;

        /// <summary>
        /// Searches only this sheet; an unknown id yields null, but a null id makes TryGetValue
        /// throw, which the static Find avoids by screening null and empty ids first.
        /// </summary>
        public SheetRecord find(string id)
        {
            SheetRecord ds = null;
            _recordDic.TryGetValue(id, out ds);
            return ds;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Clears and repopulates the index, so a repeat call picks up changes to dataLines.
        /// Dictionary.Add throws on a duplicate or null id, leaving the index partly filled and, on
        /// a first registration, the sheet out of the list.
        /// </summary>
        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }

            // The first call adds the sheet with count 1; later calls only raise the count, so the
            // sheet is listed once.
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

        /// <summary>
        /// No-op for an unlisted sheet. With count 3, two calls bring it to 1 and the third removes
        /// the sheet and empties its index; dataLines stays intact for a later Register.
        /// </summary>
        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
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

        /// <summary>
        /// Returns the first hit in registration order: with sheets A then B both holding id "x",
        /// A's record wins.
        /// </summary>
        public static SheetRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				SheetRecord ds = s_SheetList[i].find(id);
				if (ds !=  null)
				{
					return ds;
				}
			}
			return null;
        }

        /// <summary>
        /// Sums each sheet's index size, so an id held by two sheets counts twice although Find
        /// returns only one.
        /// </summary>
        public static int GetRecordNum()
        {
            int count = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                count += s_SheetList[i].getRecordNum();
            }
            return count;
        }

		/// <summary>
		/// Lazy: sheets follow registration order, records within a sheet follow dictionary order,
		/// and registering or unregistering while the sequence is consumed changes what it walks.
		/// </summary>
		public static IEnumerable<SheetRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var kv in s_SheetList[i]._recordDic)
				{
					yield return kv.Value;
				}
			}
		}

        /// <summary>
        /// As a struct, the cached record survives only when GetData is called on the same stored
        /// variable, not on a copy.
        /// </summary>
        public struct RecordRef
        {
            public RecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public SheetRecord GetData() {
                // The constructor's -1 and the null cache both force the first lookup. A failed
                // lookup leaves m_ds null, so it is retried on every call.
                if( m_ds==null || m_dsPackIndex != Api.GetDsPackIndex() ){
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = RecordSheet7.Find(m_id);
                }
                return m_ds;
            }


            string m_id;
            int m_dsPackIndex;
            SheetRecord m_ds;
        }
        /// <summary>
        /// One serialized row; its id field is the key Register indexes it under.
        /// </summary>
        [System.Serializable]
        public class SheetRecord
        {
            private int _hashCode;
			[UnityEngine.SerializeField]
            private string m8703801e90d2684a47dda27c15a5ecf2;
			[UnityEngine.SerializeField]
            private int m77cc1d5f2f685b66a8d210d5df9ce387;
			[UnityEngine.SerializeField]
            private int mbc3028b71c5bd280d3cc6fbac52470ca;
			[UnityEngine.SerializeField]
            private string m6b4b07c6a9d7d067508a0215ff34b62a;
			[UnityEngine.SerializeField]
            private int m6a13fc87f712a66c97fc76c762ca7df3;
			[UnityEngine.SerializeField]
            private int m7faf5369851e60ef3d499f3aa2a6495e;
			[UnityEngine.SerializeField]
            private string md0f2d67fc5c28d145a97041a35839ebd;
			[UnityEngine.SerializeField]
            private string ma7c393c96e0f6d5ee4ca43895fc04dc7;
			/// <summary>
			/// These five arrays start with 16 slots, but serialized data may give them another
			/// length; the Count methods report the actual length.
			/// </summary>
			[UnityEngine.SerializeField]
            private string[] mec01c5ae674708bc6ec1e73a5d88ddbf = new string[16];
			[UnityEngine.SerializeField]
            private int[] ma8e431b13b7bbc3314c080a9aee5e7af = new int[16];
			[UnityEngine.SerializeField]
            private int[] ma745240c501945599028472ed91dee8a = new int[16];
			[UnityEngine.SerializeField]
            private int[] meefc1011449a2f69dd1f57a9977222c4 = new int[16];
			[UnityEngine.SerializeField]
            private string[] md809fb5251624f07952fa175c99ed31a = new string[16];

            /// <summary>
            /// Adds the low and high 16-bit halves, then truncates: 0x00030002 gives 2 + 3 = 5, and
            /// 0xFFFFFFFF gives 0xFFFF + 0xFFFF = 0x1FFFE, kept as 0xFFFE.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xffff) + ((value >> 16) & 0xffff));
            }

            /// <summary>
            /// Register calls this on each record before indexing it, storing the GetHashCode
            /// value.
            /// </summary>
            public void init()
            {
                _hashCode = GetHashCode() ;
            }

            public string GetRecordId(){ return m8703801e90d2684a47dda27c15a5ecf2; }
            /// <summary>
            /// Changing the id after Register does not rekey the index; the record stays under its
            /// old id until the next Register.
            /// </summary>
            public void SetRecordId( string id ){ m8703801e90d2684a47dda27c15a5ecf2 = id; }

            public int GetRank(){ return m77cc1d5f2f685b66a8d210d5df9ce387; }

            public int GetPriority(){ return mbc3028b71c5bd280d3cc6fbac52470ca; }

            public string GetLabel(){ return m6b4b07c6a9d7d067508a0215ff34b62a; }

            public int GetPoints(){ return m6a13fc87f712a66c97fc76c762ca7df3; }

            public int GetQuantity(){ return m7faf5369851e60ef3d499f3aa2a6495e; }

            public string GetTitle(){ return md0f2d67fc5c28d145a97041a35839ebd; }

            public string GetDescription(){ return ma7c393c96e0f6d5ee4ca43895fc04dc7; }

            /// <summary>
            /// Numbered getters forward to the indexed ones, so a slot past a shorter array yields
            /// string.Empty or 0 instead of throwing.
            /// </summary>
            public string GetText0(){ return GetText(0); }
            public int GetNumber0(){ return GetNumber(0); }
            public int GetScore0(){ return GetScore(0); }
            public int GetLevel0(){ return GetLevel(0); }
            public string GetName0(){ return GetName(0); }

            public string GetText1(){ return GetText(1); }
            public int GetNumber1(){ return GetNumber(1); }
            public int GetScore1(){ return GetScore(1); }
            public int GetLevel1(){ return GetLevel(1); }
            public string GetName1(){ return GetName(1); }

            public string GetText2(){ return GetText(2); }
            public int GetNumber2(){ return GetNumber(2); }
            public int GetScore2(){ return GetScore(2); }
            public int GetLevel2(){ return GetLevel(2); }
            public string GetName2(){ return GetName(2); }

            public string GetText3(){ return GetText(3); }
            public int GetNumber3(){ return GetNumber(3); }
            public int GetScore3(){ return GetScore(3); }
            public int GetLevel3(){ return GetLevel(3); }
            public string GetName3(){ return GetName(3); }

            public string GetText4(){ return GetText(4); }
            public int GetNumber4(){ return GetNumber(4); }
            public int GetScore4(){ return GetScore(4); }
            public int GetLevel4(){ return GetLevel(4); }
            public string GetName4(){ return GetName(4); }

            public string GetText5(){ return GetText(5); }
            public int GetNumber5(){ return GetNumber(5); }
            public int GetScore5(){ return GetScore(5); }
            public int GetLevel5(){ return GetLevel(5); }
            public string GetName5(){ return GetName(5); }

            public string GetText6(){ return GetText(6); }
            public int GetNumber6(){ return GetNumber(6); }
            public int GetScore6(){ return GetScore(6); }
            public int GetLevel6(){ return GetLevel(6); }
            public string GetName6(){ return GetName(6); }

            public string GetText7(){ return GetText(7); }
            public int GetNumber7(){ return GetNumber(7); }
            public int GetScore7(){ return GetScore(7); }
            public int GetLevel7(){ return GetLevel(7); }
            public string GetName7(){ return GetName(7); }

            public string GetText8(){ return GetText(8); }
            public int GetNumber8(){ return GetNumber(8); }
            public int GetScore8(){ return GetScore(8); }
            public int GetLevel8(){ return GetLevel(8); }
            public string GetName8(){ return GetName(8); }

            public string GetText9(){ return GetText(9); }
            public int GetNumber9(){ return GetNumber(9); }
            public int GetScore9(){ return GetScore(9); }
            public int GetLevel9(){ return GetLevel(9); }
            public string GetName9(){ return GetName(9); }

            public string GetText10(){ return GetText(10); }
            public int GetNumber10(){ return GetNumber(10); }
            public int GetScore10(){ return GetScore(10); }
            public int GetLevel10(){ return GetLevel(10); }
            public string GetName10(){ return GetName(10); }

            public string GetText11(){ return GetText(11); }
            public int GetNumber11(){ return GetNumber(11); }
            public int GetScore11(){ return GetScore(11); }
            public int GetLevel11(){ return GetLevel(11); }
            public string GetName11(){ return GetName(11); }

            public string GetText12(){ return GetText(12); }
            public int GetNumber12(){ return GetNumber(12); }
            public int GetScore12(){ return GetScore(12); }
            public int GetLevel12(){ return GetLevel(12); }
            public string GetName12(){ return GetName(12); }

            public string GetText13(){ return GetText(13); }
            public int GetNumber13(){ return GetNumber(13); }
            public int GetScore13(){ return GetScore(13); }
            public int GetLevel13(){ return GetLevel(13); }
            public string GetName13(){ return GetName(13); }

            public string GetText14(){ return GetText(14); }
            public int GetNumber14(){ return GetNumber(14); }
            public int GetScore14(){ return GetScore(14); }
            public int GetLevel14(){ return GetLevel(14); }
            public string GetName14(){ return GetName(14); }

            public string GetText15(){ return GetText(15); }
            public int GetNumber15(){ return GetNumber(15); }
            public int GetScore15(){ return GetScore(15); }
            public int GetLevel15(){ return GetLevel(15); }
            public string GetName15(){ return GetName(15); }

            /// <summary>
            /// Out-of-range indexes give string.Empty, yet an in-range slot never assigned is null,
            /// since new string[16] starts filled with null.
            /// </summary>
            public string GetText( int index ){ return (index < 0 || index >= mec01c5ae674708bc6ec1e73a5d88ddbf.Length) ? string.Empty : mec01c5ae674708bc6ec1e73a5d88ddbf[index]; }
            public int CountTexts(){ return mec01c5ae674708bc6ec1e73a5d88ddbf.Length; }

            /// <summary>
            /// Out-of-range indexes give 0, the same as an unset slot, so the two cannot be told
            /// apart here.
            /// </summary>
            public int GetNumber( int index ){ return (index < 0 || index >= ma8e431b13b7bbc3314c080a9aee5e7af.Length) ? 0 : ma8e431b13b7bbc3314c080a9aee5e7af[index]; }
            public int CountNumbers(){ return ma8e431b13b7bbc3314c080a9aee5e7af.Length; }

            public int GetScore( int index ){ return (index < 0 || index >= ma745240c501945599028472ed91dee8a.Length) ? 0 : ma745240c501945599028472ed91dee8a[index]; }
            public int CountScores(){ return ma745240c501945599028472ed91dee8a.Length; }

            public int GetLevel( int index ){ return (index < 0 || index >= meefc1011449a2f69dd1f57a9977222c4.Length) ? 0 : meefc1011449a2f69dd1f57a9977222c4[index]; }
            public int CountLevels(){ return meefc1011449a2f69dd1f57a9977222c4.Length; }

            public string GetName( int index ){ return (index < 0 || index >= md809fb5251624f07952fa175c99ed31a.Length) ? string.Empty : md809fb5251624f07952fa175c99ed31a[index]; }
            public int CountNames(){ return md809fb5251624f07952fa175c99ed31a.Length; }


        }
    }
}
