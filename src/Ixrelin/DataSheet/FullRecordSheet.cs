/*
 * Keeps a Unity-serialized array of wide records, each keyed by a string ID and carrying many int
 * and string values plus one sbyte, and makes all registered sheets of this type searchable
 * together. Register indexes the records by ID and enters the sheet in a static list with a
 * per-sheet count, and Unregister reverses one count. The static Find, GetRecordNum and GetRecords
 * read that list in registration order. FullRecordRef wraps an ID and caches the record Find
 * returns, looking it up again when Api.GetDsPackIndex changes. This list is separate from
 * CompactRecordSheet's list, so each type sees only its own sheets.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    [Serializable]
    public class FullRecordSheet : DatasheetBase
    {
        /// <summary>
        /// Register reads every element, so a null array or a null element makes it throw.
        /// </summary>
        public FullRecordSheet.FullRecord[] dataLines;
        /// <summary>
        /// The count is 1 after the first Register, rises with each later call, and returns to 0
        /// only when the last Unregister removes the sheet.
        /// </summary>
        private int _refCounter = 0;
        /// <summary>
        /// Register rebuilds this from dataLines; Unity does not load it. A record whose ID is
        /// changed after registering stays under its old key until the next Register.
        /// </summary>
        private Dictionary<string, FullRecordSheet.FullRecord> _recordDic = new Dictionary<string, FullRecordSheet.FullRecord>();

        /// <summary>
        /// The list is static, so it keeps each listed sheet referenced until the Unregister that
        /// removes it.
        /// </summary>
        private static List<FullRecordSheet> s_SheetList = new List<FullRecordSheet>();

        
        /// <summary>
        /// Searches only this sheet. A missing ID returns null, but a null id throws
        /// ArgumentNullException, so callers that may pass null should use the static Find.
        /// </summary>
        public FullRecordSheet.FullRecord find(string id)
        {
            FullRecordSheet.FullRecord line;
            this._recordDic.TryGetValue(id, out line);
            
            return line;
        }
        
        public int getRecordNum() {
            
            return _recordDic.Count;
        }
        
        /// <summary>
        /// For example, the sequence Register, Register, Unregister, Unregister leaves the count at
        /// 1, 2, 1 and then 0, with the sheet removed at the last step.
        /// </summary>
        public override void Register()
        {
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].init();
                // Add throws on an ID already in this sheet or on a null ID. The exception ends
                // the loop with the earlier records indexed and skips the listing step below.
                this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
            }
            // Only the first registration adds the sheet, so the list holds each sheet once.
            if (!s_SheetList.Contains( this )){
                s_SheetList.Add( this );
                _refCounter = 1;
            } else {
                _refCounter++;
            }
        }

        
        public override void Unregister()
        {
            // Calls on a sheet that is not listed do nothing, so extra calls cannot push the count
            // below 0.
            if (s_SheetList.Contains( this ) ){
                if (_refCounter > 1){
                    _refCounter--;
                } else {
                    // After this clear, the instance find returns null for every ID until the
                    // sheet is registered again.
                    s_SheetList.Remove(this);
                    this._recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        

        
        public static FullRecordSheet.FullRecord Find(string id)
        {
            // Null or empty IDs return null before any sheet is searched.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            
            // The search makes one dictionary lookup per sheet in registration order. With sheets
            // A and then B both holding ID x, Find("x") returns A's record.
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                FullRecordSheet.FullRecord line = s_SheetList[i].find(id);
                if (line != null)
                {
                    return line;
                }
            }

            return null;
        }

        /// <summary>
        /// For example, sheets of 3 and 5 records that share one ID give 8, although only 7
        /// distinct IDs can be reached through Find.
        /// </summary>
        public static int GetRecordNum() {
            int c = 0;
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                c += s_SheetList[i].getRecordNum();
            }
            return c;
        }

        /// <summary>
        /// Records are yielded sheet by sheet in registration order, and within each sheet in its
        /// dictionary's order. A Register on the sheet being walked, or the Unregister that removes
        /// it, modifies its dictionary, and the next step then throws InvalidOperationException.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<FullRecordSheet.FullRecord> GetRecords()
        {
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (FullRecordSheet.FullRecord record in s_SheetList[i]._recordDic.Values)
                {
                    yield return record;
                }
            }
        }
		
        public struct FullRecordRef
        {
            public FullRecordRef(string id )
            {
                m_id = id;
                // The null record forces the first GetData call to look up, and -1 marks that no
                // pack index has been seen yet.
                m_dsPackIndex = -1;
                m_ds = null;
            }
			
            /// <summary>
            /// The record is looked up again when none is cached, which includes every call after a
            /// miss, or when the stored index differs from the current one. For example, stored 2
            /// and current 3 repeats the Find. The update lands in this struct value, so a copy,
            /// such as one read from a readonly field, repeats the lookup on its next call. A
            /// default value has a null ID and returns null on every call.
            /// </summary>
            public FullRecordSheet.FullRecord GetData()
            {
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex() )
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = FullRecordSheet.Find( m_id );
                }
                return m_ds;
            }
			
            private string m_id;
            private int m_dsPackIndex;
            private FullRecord m_ds;
        }

        
        
        
        [Serializable]
        public class FullRecord
        {

            /// <summary>
            /// init fills this during Register. It has no SerializeField, so it is 0 until then.
            /// </summary>
            private int _hashCode;
            /// <summary>
            /// Unity matches these private fields to saved data by name, so renaming one loses its
            /// stored value in existing assets. This first string is the record ID.
            /// </summary>
            [SerializeField]
            private string m1836d85f26192a6b33d39734f4bd56b6;
            [SerializeField]
            private int m1f2b5c6abecf2c675e77452f895dc000;
            [SerializeField]
            private int ma8bb3647ea7d4518b180de846ccd682c;
            [SerializeField]
            private string m1cd1e250024a53abceed415276016f0d;
            [SerializeField]
            private string mdec86a2f7f2ca1a3421a58a7173139c9;
            [SerializeField]
            private string m413a7fed9d03f74159183d16a7cc8c4c;
            [SerializeField]
            private string md2c89e0d3ef8bf77d40ec0ea5d779f5e;
            [SerializeField]
            private int m299534556bbbb78f9453d8fb1b0587c2;
            [SerializeField]
            private int m73c545aac2973b360005c18f2177f13d;
            [SerializeField]
            private int m04f14dcfc33c039a50c4fd9c32cb3112;
            [SerializeField]
            private sbyte m084a48bbe982159d8b8adb3deb01ae3a;
            [SerializeField]
            private int m7caf899967aa66a28cc61c114c5c8a82;
            [SerializeField]
            private int m5d2f8fb2fb7dcc9b6341d504938f021f;
            [SerializeField]
            private string mf70c76bf6906c9ae526c3b846f0ad43e;
            [SerializeField]
            private int mc06002c83ec77a88b53f1f4279876c84;
            [SerializeField]
            private int m6226c2add7c9381574baeaaaf349bfa8;
            [SerializeField]
            private int m0fc666b6b4412d8022b814cf77274e75;
            [SerializeField]
            private int meeb77099431901612e21f7abfcec4271;
            [SerializeField]
            private int mb527b349ddc277c950935fca39fdd059;
            [SerializeField]
            private int m9162eb2991aeccdc0a02c37a9617b595;
            [SerializeField]
            private int m34625e1528e580f84b3ca6ce2ba4bd82;
            [SerializeField]
            private int m47189252384fffc8c41532e408b0796d;
            [SerializeField]
            private string md99491c0d458e2e45ff6a90be7846891;
            [SerializeField]
            private string md3601493cb7ec3310a0917bae2759404;
            [SerializeField]
            private string m97470695f1e78f207a068a7176185891;
            [SerializeField]
            private string me0b5e614d5cadcd2dddb2922eb603c86;
            [SerializeField]
            private string m301bfabe2f33648e92678354620b9358;
            [SerializeField]
            private string mcb82c2ff3e1ebe1d08f31531654402fc;
            [SerializeField]
            private string m2e5db75e9aa90277a7803415899955d1;
            [SerializeField]
            private string m851aa19b8e93e214dea98c09cf18bc2c;
            [SerializeField]
            private string m6b161616d1aff90075db448ff3181624;
            [SerializeField]
            private string ma6e84846641506a122600bb9118d18bc;
            [SerializeField]
            private string m242c280e906a55d325b85e7d7241aba6;
            [SerializeField]
            private string m7545b57030d7f71269c448fefcc7a6bb;
            [SerializeField]
            private string mf72fd145280822a541e5d92b73922636;
            [SerializeField]
            private string ma4a9663ff3bad1524b1aee3f6895834c;
            [SerializeField]
            private string mb10a5f99fe7db1226f3872824d4794ee;
            [SerializeField]
            private string m463be1011cc8cae9ac2729ae95fce80d;
            [SerializeField]
            private string mfd2a0eeaf8544665402d5c48802897cc;
            [SerializeField]
            private string mefa8a5b696a5eb8372ae491e1fea7ed3;
            [SerializeField]
            private string m34bd5d62ffeebd6541647f25d5942913;
            [SerializeField]
            private string m19e068d9416abf1526817359664b10d4;
            [SerializeField]
            private string mddbc84d582a3e5c53f76a3b4fbe57351;
            [SerializeField]
            private string mbf84cd0fd5f10f192221ec18343ecf91;
            [SerializeField]
            private string m148674534c35aef9ec93240c1929f69f;
            [SerializeField]
            private string ma8d8d34ccd84ad036a8494e40c388ad5;
            [SerializeField]
            private string m05dbdb303469fd1b3cea254517266a00;
            [SerializeField]
            private string m4b15281fce6d1aea27b7480b7c7f5821;
            [SerializeField]
            private string m6fb51cd6651b04a804a5a0bc587cd146;
            [SerializeField]
            private string m1cd72840dc2db303bdb352f07536288f;
            [SerializeField]
            private string m7a27796733498985d026548aa0cfb495;
            [SerializeField]
            private string m6518f68a96390a1d9a70fc61d38e9fc7;
            [SerializeField]
            private string m0e4e4b06468a0bc9d425b19fc361bd4b;
            [SerializeField]
            private string m376d7d693161c5b825c820817c6aa229;

            /// <summary>
            /// Adds the low 16 bits of value to value &gt;&gt; 16, which is an arithmetic shift,
            /// and masks the sum to 16 bits. For example, 0x00020007 gives 7 + 2 = 9, and
            /// 0x0001FFFF gives 0xFFFF + 1 = 0x10000, which the mask turns into 0.
            /// </summary>
            private ushort getHash(int value) {
                return ( ushort )( (( value & 0xFFFF ) + ( value >> 16 )) & 0xFFFF );
            }

            /// <summary>
            /// Register calls this on each record before indexing it, and the stored value is this
            /// object's GetHashCode at that moment.
            /// </summary>
            public void init()
            {
                _hashCode = this.GetHashCode();
            }
	        
            /// <summary>
            /// This is the key Register uses. An empty ID is indexed but never returned by the
            /// static Find, which rejects empty IDs.
            /// </summary>
            public string GetRecordId() {
                return m1836d85f26192a6b33d39734f4bd56b6;
            }
            /// <summary>
            /// Only the field changes, so find and Find see the new ID only after the next
            /// Register.
            /// </summary>
            public void SetRecordId(string id) {
	    	    m1836d85f26192a6b33d39734f4bd56b6 = id;
	        }
	        
            
            /// <summary>
            /// These getters return the stored values unchanged. The int getters 01 to 15 follow
            /// the int fields in declaration order, passing over the strings and the sbyte between
            /// them.
            /// </summary>
            public int GetIntValue01() {
                return m1f2b5c6abecf2c675e77452f895dc000;
            }
            
            public int GetIntValue02() {
                return ma8bb3647ea7d4518b180de846ccd682c;
            }
            
            /// <summary>
            /// GetTextValue01 to 04 read the four strings declared right after the first two ints.
            /// </summary>
            public string GetTextValue01() {
                return m1cd1e250024a53abceed415276016f0d;
            }
            
            public string GetTextValue02() {
                return mdec86a2f7f2ca1a3421a58a7173139c9;
            }
            
            public string GetTextValue03() {
                return m413a7fed9d03f74159183d16a7cc8c4c;
            }
            
            public string GetTextValue04() {
                return md2c89e0d3ef8bf77d40ec0ea5d779f5e;
            }
            
            /// <summary>
            /// GetIntValue03 to 05 read the three ints that follow those strings.
            /// </summary>
            public int GetIntValue03() {
                return m299534556bbbb78f9453d8fb1b0587c2;
            }
            
            public int GetIntValue04() {
                return m73c545aac2973b360005c18f2177f13d;
            }
            
            public int GetIntValue05() {
                return m04f14dcfc33c039a50c4fd9c32cb3112;
            }
            
            /// <summary>
            /// Returns the only sbyte field, range -128 to 127, without widening it.
            /// </summary>
            public sbyte GetByteValue01() {
                return m084a48bbe982159d8b8adb3deb01ae3a;
            }
            
            public int GetIntValue06() {
                return m7caf899967aa66a28cc61c114c5c8a82;
            }
            
            public int GetIntValue07() {
                return m5d2f8fb2fb7dcc9b6341d504938f021f;
            }
            
            /// <summary>
            /// Reads the single string that sits between the ints read by GetIntValue07 and
            /// GetIntValue08.
            /// </summary>
            public string GetTextValue05() {
                return mf70c76bf6906c9ae526c3b846f0ad43e;
            }
            
            /// <summary>
            /// GetIntValue08 to 15 read the eight consecutive ints declared before the final run of
            /// strings.
            /// </summary>
            public int GetIntValue08() {
                return mc06002c83ec77a88b53f1f4279876c84;
            }
            
            public int GetIntValue09() {
                return m6226c2add7c9381574baeaaaf349bfa8;
            }
            
            public int GetIntValue10() {
                return m0fc666b6b4412d8022b814cf77274e75;
            }
            
            public int GetIntValue11() {
                return meeb77099431901612e21f7abfcec4271;
            }
            
            public int GetIntValue12() {
                return mb527b349ddc277c950935fca39fdd059;
            }
            
            public int GetIntValue13() {
                return m9162eb2991aeccdc0a02c37a9617b595;
            }
            
            public int GetIntValue14() {
                return m34625e1528e580f84b3ca6ce2ba4bd82;
            }
            
            public int GetIntValue15() {
                return m47189252384fffc8c41532e408b0796d;
            }
            
            /// <summary>
            /// GetTextValue06 to 37 each return one of the last 32 string fields, in declaration
            /// order.
            /// </summary>
            public string GetTextValue06() {
                return md99491c0d458e2e45ff6a90be7846891;
            }
            
            public string GetTextValue07() {
                return md3601493cb7ec3310a0917bae2759404;
            }
            
            public string GetTextValue08() {
                return m97470695f1e78f207a068a7176185891;
            }
            
            public string GetTextValue09() {
                return me0b5e614d5cadcd2dddb2922eb603c86;
            }
            
            public string GetTextValue10() {
                return m301bfabe2f33648e92678354620b9358;
            }
            
            public string GetTextValue11() {
                return mcb82c2ff3e1ebe1d08f31531654402fc;
            }
            
            public string GetTextValue12() {
                return m2e5db75e9aa90277a7803415899955d1;
            }
            
            public string GetTextValue13() {
                return m851aa19b8e93e214dea98c09cf18bc2c;
            }
            
            public string GetTextValue14() {
                return m6b161616d1aff90075db448ff3181624;
            }
            
            public string GetTextValue15() {
                return ma6e84846641506a122600bb9118d18bc;
            }
            
            public string GetTextValue16() {
                return m242c280e906a55d325b85e7d7241aba6;
            }
            
            public string GetTextValue17() {
                return m7545b57030d7f71269c448fefcc7a6bb;
            }
            
            public string GetTextValue18() {
                return mf72fd145280822a541e5d92b73922636;
            }
            
            public string GetTextValue19() {
                return ma4a9663ff3bad1524b1aee3f6895834c;
            }
            
            public string GetTextValue20() {
                return mb10a5f99fe7db1226f3872824d4794ee;
            }
            
            public string GetTextValue21() {
                return m463be1011cc8cae9ac2729ae95fce80d;
            }
            
            public string GetTextValue22() {
                return mfd2a0eeaf8544665402d5c48802897cc;
            }
            
            public string GetTextValue23() {
                return mefa8a5b696a5eb8372ae491e1fea7ed3;
            }
            
            public string GetTextValue24() {
                return m34bd5d62ffeebd6541647f25d5942913;
            }
            
            public string GetTextValue25() {
                return m19e068d9416abf1526817359664b10d4;
            }
            
            public string GetTextValue26() {
                return mddbc84d582a3e5c53f76a3b4fbe57351;
            }
            
            public string GetTextValue27() {
                return mbf84cd0fd5f10f192221ec18343ecf91;
            }
            
            public string GetTextValue28() {
                return m148674534c35aef9ec93240c1929f69f;
            }
            
            public string GetTextValue29() {
                return ma8d8d34ccd84ad036a8494e40c388ad5;
            }
            
            public string GetTextValue30() {
                return m05dbdb303469fd1b3cea254517266a00;
            }
            
            public string GetTextValue31() {
                return m4b15281fce6d1aea27b7480b7c7f5821;
            }
            
            public string GetTextValue32() {
                return m6fb51cd6651b04a804a5a0bc587cd146;
            }
            
            public string GetTextValue33() {
                return m1cd72840dc2db303bdb352f07536288f;
            }
            
            public string GetTextValue34() {
                return m7a27796733498985d026548aa0cfb495;
            }
            
            public string GetTextValue35() {
                return m6518f68a96390a1d9a70fc61d38e9fc7;
            }
            
            public string GetTextValue36() {
                return m0e4e4b06468a0bc9d425b19fc361bd4b;
            }
            
            public string GetTextValue37() {
                return m376d7d693161c5b825c820817c6aa229;
            }
            
            
        }

    }
}
