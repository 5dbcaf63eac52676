/*
 * Keeps an array of records in each sheet and lets callers look a record up by its string id
 * across every registered sheet. Register fills a per-sheet dictionary from dataLines and adds the
 * sheet to a static list with a reference count. Unregister counts down and, at the last release,
 * drops the sheet and empties its dictionary. The static Find, GetRecordNum and GetRecords walk
 * that list in registration order, so they only see sheets that are registered now. RecordRef
 * caches one Find result and searches again whenever Api.GetDsPackIndex() returns a different
 * value, while each Record holds an id, two strings and 22 arrays read through bounds-checked
 * getters.
 */
namespace Ixrelin.DataSheet {
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Unity does not serialize Dictionary fields or private fields without SerializeField, so only
	/// dataLines and each Record's marked fields are stored with the sheet, and _recordDic has to
	/// be filled by Register.
	/// </summary>
	[System.Serializable]
	public class RecordSheet20 : DatasheetBase {
		
		/// <summary>
		/// Counts outstanding Register calls while the sheet is in s_SheetList; it is set to 1 on
		/// the first registration and back to 0 when the last Unregister removes the sheet.
		/// </summary>
		private int            _refCounter;
		/// <summary>
		/// Maps each record's id to its record for this sheet only; Register fills it, the final
		/// Unregister empties it, and GetRecordById, getRecordNum and GetRecords read it.
		/// </summary>
		private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

		/// <summary>
		/// Register walks every element, so the array must be non-null and each entry non-null,
		/// with a non-null id that no other entry shares, or Register throws partway through.
		/// </summary>
		public Record[] dataLines;

		/// <summary>
		/// Leaves dataLines null until it is assigned, and Register cannot run before then.
		/// </summary>
		public RecordSheet20() { }

		/// <summary>
		/// Returns null when this sheet lacks the id, since TryGetValue leaves the out value at its
		/// default; a null id makes TryGetValue throw, which is why the static Find rejects null
		/// and empty ids first.
		/// </summary>
		public Record GetRecordById(string id) {
			Record res;
			_recordDic.TryGetValue(id, out res);
			return res;
		}

		/// <summary>
		/// Counts the dictionary, not dataLines, so it reads 0 before Register and after the last
		/// Unregister.
		/// </summary>
		public int getRecordNum() { return _recordDic.Count; }

		/// <summary>
		/// Each call rebuilds the dictionary from dataLines even when the sheet is already
		/// registered, so edits to dataLines take effect on the next Register; the count rises only
		/// after the rebuild gets through.
		/// </summary>
		public override void Register() {
			//Find할때를 위한 Dictionary 등록
			_recordDic.Clear();
			// Because the dictionary is cleared first, an exception in this loop leaves it holding
			// only the records before the failing one, and on a first registration the sheet is
			// then never added to s_SheetList.
			for ( int i = 0; i < dataLines.Length; ++i ) {
				// Runs before the record becomes findable, so each registered record has its
				// cached hash set.
				dataLines[i].Initialize();
				// Dictionary.Add, unlike the indexer, throws ArgumentException when two records
				// share an id and ArgumentNullException for a null id.
				_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}
		

			// A first registration appends the sheet, which places it after every earlier sheet in
			// Find's search order.
			if( !s_SheetList.Contains( this ) ) {
				s_SheetList.Add( this );
				_refCounter = 1;
			} 
			else {
				// A repeat registration keeps the sheet's list position, so its search priority
				// does not change.
				_refCounter++;
			} 
			
		}
		
		/// <summary>
		/// Must be paired one to one with Register: with a count of 3, the first two calls only
		/// drop it to 2 and then 1, and the third removes the sheet. A sheet that is not in the
		/// list is left untouched.
		/// </summary>
		public override void Unregister() {
			if( s_SheetList.Contains( this ) ) {
				if( _refCounter > 1 ) {
					_refCounter--;
					// While other registrations remain, the dictionary stays intact, so its
					// records still resolve through Find.
					return;
				} 
				// Once removed, the static lookups no longer reach this sheet, and clearing the
				// dictionary also makes this sheet's own GetRecordById return null.
				s_SheetList.Remove( this );
				_recordDic.Clear();

				// Resetting to 0 lets a later Register start a fresh count at 1.
				_refCounter = 0;
			}
		}
		
		/// <summary>
		/// Shared by every RecordSheet20 instance; its order is registration order, and that order
		/// decides which sheet wins when two sheets hold the same id.
		/// </summary>
		static List<RecordSheet20> s_SheetList = new List<RecordSheet20>();
				

		//Find all sheets using ID!
		public static Record Find(string id) {
			// Keeps null away from TryGetValue, which would throw on it; empty ids are turned away
			// too, so a record whose id is empty cannot be reached through Find.
			if (string.IsNullOrEmpty(id)) return null;
			
			// The first match wins: if sheets A and then B both hold id "x", Find("x") returns A's
			// record until A is fully unregistered.
			for ( int i = 0; i < s_SheetList.Count; ++i ) {
				Record ret = s_SheetList[i].GetRecordById(id);
				if ( ret != null )
					return ret;
			}
			// Also the result when no sheets are registered.
			return null;
		}

		
		/// <summary>
		/// Adds up the per-sheet dictionary sizes, so an id present in two sheets counts twice even
		/// though Find only ever returns one of them.
		/// </summary>
		public static int GetRecordNum() {
			int ret = 0;
			for ( int i = 0; i < s_SheetList.Count; ++i ) {
				ret += s_SheetList[i].getRecordNum();
			}
			return ret;
		}
		
		/// <summary>
		/// An iterator, so nothing runs until enumeration starts, and the list and dictionaries are
		/// read live; registering or unregistering a sheet mid-walk changes what is visited, and
		/// changing a dictionary being enumerated makes the foreach throw
		/// InvalidOperationException.
		/// </summary>
		public static IEnumerable<Record> GetRecords() {
			for ( int si = 0; si < s_SheetList.Count; ++si ) {
				
				// Reads another instance's private field, which is allowed because this code is
				// inside the same class.
				var dic = s_SheetList[si]._recordDic;
				// Yields every record of the sheet, including ones whose ids also appear in other
				// sheets, in the dictionary's enumeration order rather than dataLines order.
				foreach ( var item in dic ) {
					yield return item.Value;
				}
			}
		}


		
		/// <summary>
		/// A value type: GetData writes its cache into the struct itself, so the cache only
		/// persists when called on a variable, array element or non-readonly field, and a call on a
		/// copy searches every time. A default RecordRef has a null id, so its GetData returns
		/// null.
		/// </summary>
		public struct RecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private Record m_ds;
			public RecordRef(string id) {
				m_id = id;
				// With m_ds null the first GetData always searches whatever this index holds, so
				// -1 only marks that no search has happened yet.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public Record GetData() {
				
				// Searches again when nothing is cached or when Api.GetDsPackIndex() has changed
				// since the last search; a missing id leaves m_ds null, so the miss is not cached
				// and every later call searches again.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					// Goes through the static Find, so the result depends on which sheets are
					// registered at call time; unregistering a sheet does not clear a record
					// cached here unless the pack index also changes.
					m_ds = RecordSheet20.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[System.Serializable]
		public class Record {
						
			/// <summary>
			/// Set by Initialize to whatever GetHashCode returns for this instance when its sheet
			/// registers.
			/// </summary>
			private int _hashCode;
			/// <summary>
			/// Read by GetId and written by SetId; Register uses it as the dictionary key.
			/// </summary>
			[SerializeField] private string m0664296eec264460c7360b0e0267f37d;
			[SerializeField] private string m7d8f2fe6251bc9d06935cbbcab9e578b;
			[SerializeField] private string m92818346ad1b9154fd334730c5b698ff;
			/// <summary>
			/// This array and the 21 after it are each created with eight elements, matching the
			/// Row0 to Row7 accessors; if one ends up shorter, the accessors past its end return 0
			/// or string.Empty through the bounds checks below.
			/// </summary>
			[SerializeField] private int[] m7fc5c62cfd7290dd7622c1a4fb1c56e9 = new int[8];
			[SerializeField] private string[] m78160c917fe2699778a621a7e8c48d3d = new string[8];
			[SerializeField] private string[] m793f0eef50ec6e8ab1ff05edcaebc05d = new string[8];
			[SerializeField] private string[] m2ea4645b91fe83d506cc42bbe8609958 = new string[8];
			[SerializeField] private string[] m6e0308e08a8f5fa1673955d51d0e9dae = new string[8];
			[SerializeField] private string[] md667ef69df75d7eb17151a5ff4b874e6 = new string[8];
			[SerializeField] private string[] mc59d6e342c8e0f015a450145e17e37af = new string[8];
			[SerializeField] private string[] ma1839c5b67906fd3fa58d472797411c7 = new string[8];
			[SerializeField] private string[] m2e070eeed4cdfbdb9f6d35e554baedfd = new string[8];
			[SerializeField] private int[] m50a5d765889037d42e1789c6d26a02f3 = new int[8];
			[SerializeField] private int[] me8f919be440f6240acc11f0fd170465f = new int[8];
			[SerializeField] private int[] m9167bf9b2ed55d27135d7781bf24dc54 = new int[8];
			[SerializeField] private string[] m2ead0c181fe1dcd8601eeff7f55ff1d1 = new string[8];
			[SerializeField] private string[] mfa4f12731337716c2ec95f26408d5873 = new string[8];
			[SerializeField] private string[] ma4b2f8f260837becd4252f26d80e9aad = new string[8];
			[SerializeField] private string[] mb8c701f5a56730948aa654dca42bf397 = new string[8];
			[SerializeField] private string[] me0bded69414db319c64fdddcf27021a9 = new string[8];
			[SerializeField] private string[] ma76c740730e96447072e2139a79e2b0d = new string[8];
			[SerializeField] private string[] m696d4c315bdf9e0ec921b1ab98125e73 = new string[8];
			[SerializeField] private string[] m1d5fa50d6567d4baa2b7c9de65178fd4 = new string[8];
			[SerializeField] private int[] m7a004741d8f259156ab1697d7ac6f77f = new int[8];
			[SerializeField] private int[] mb390cce482c3a1870c6fec4b6700ba97 = new int[8];
			 

			/// <summary>
			/// Folds a 32-bit value into 16 bits by adding its high half to its low half:
			/// 0x00012345 gives 0x2345 + 0x0001 = 0x2346. Since &gt;&gt; on int is arithmetic, a
			/// negative value adds a negative high half: -1 gives 0xFFFF + (-1) = 0xFFFE.
			/// </summary>
			ushort getHash(int value)	{ return (ushort)((( value & 0xffff ) + (value >> 16)) & 0xffff); }
		
			public void Initialize() {
				
				// Runs for each record on every Register of its sheet, so the value is refreshed
				// at each registration.
				_hashCode = GetHashCode();
			}
		
			public string GetId() { return m0664296eec264460c7360b0e0267f37d; }
			/// <summary>
			/// Does not re-key _recordDic; the record stays filed under its old id until its
			/// sheet's Register runs again.
			/// </summary>
			public void SetId(string id) { m0664296eec264460c7360b0e0267f37d = id; }

			public string GetLabel() { return m7d8f2fe6251bc9d06935cbbcab9e578b; } 
			public string GetDescription() { return m92818346ad1b9154fd334730c5b698ff; } 
			/// <summary>
			/// Each RowN accessor fixes index N into one indexed getter, so it reads slot N of one
			/// array; the out-of-range rules of that getter apply unchanged.
			/// </summary>
			public int GetInt1Row0() { return GetInt1(0); } 
			public string GetStr1Row0() { return GetStr1(0); } 
			public string GetStr2Row0() { return GetStr2(0); } 
			public string GetStr3Row0() { return GetStr3(0); } 
			public string GetStr4Row0() { return GetStr4(0); } 
			public string GetStr5Row0() { return GetStr5(0); } 
			public string GetStr6Row0() { return GetStr6(0); } 
			public string GetStr7Row0() { return GetStr7(0); } 
			public string GetStr8Row0() { return GetStr8(0); } 
			public int GetInt2Row0() { return GetInt2(0); } 
			public int GetInt3Row0() { return GetInt3(0); } 
			public int GetInt4Row0() { return GetInt4(0); } 
			public string GetStr9Row0() { return GetStr9(0); } 
			public string GetStr10Row0() { return GetStr10(0); } 
			public string GetStr11Row0() { return GetStr11(0); } 
			public string GetStr12Row0() { return GetStr12(0); } 
			public string GetStr13Row0() { return GetStr13(0); } 
			public string GetStr14Row0() { return GetStr14(0); } 
			public string GetStr15Row0() { return GetStr15(0); } 
			public string GetStr16Row0() { return GetStr16(0); } 
			public int GetInt5Row0() { return GetInt5(0); } 
			public int GetInt6Row0() { return GetInt6(0); } 
			public int GetInt1Row1() { return GetInt1(1); } 
			public string GetStr1Row1() { return GetStr1(1); } 
			public string GetStr2Row1() { return GetStr2(1); } 
			public string GetStr3Row1() { return GetStr3(1); } 
			public string GetStr4Row1() { return GetStr4(1); } 
			public string GetStr5Row1() { return GetStr5(1); } 
			public string GetStr6Row1() { return GetStr6(1); } 
			public string GetStr7Row1() { return GetStr7(1); } 
			public string GetStr8Row1() { return GetStr8(1); } 
			public int GetInt2Row1() { return GetInt2(1); } 
			public int GetInt3Row1() { return GetInt3(1); } 
			public int GetInt4Row1() { return GetInt4(1); } 
			public string GetStr9Row1() { return GetStr9(1); } 
			public string GetStr10Row1() { return GetStr10(1); } 
			public string GetStr11Row1() { return GetStr11(1); } 
			public string GetStr12Row1() { return GetStr12(1); } 
			public string GetStr13Row1() { return GetStr13(1); } 
			public string GetStr14Row1() { return GetStr14(1); } 
			public string GetStr15Row1() { return GetStr15(1); } 
			public string GetStr16Row1() { return GetStr16(1); } 
			public int GetInt5Row1() { return GetInt5(1); } 
			public int GetInt6Row1() { return GetInt6(1); } 
			public int GetInt1Row2() { return GetInt1(2); } 
			public string GetStr1Row2() { return GetStr1(2); } 
			public string GetStr2Row2() { return GetStr2(2); } 
			public string GetStr3Row2() { return GetStr3(2); } 
			public string GetStr4Row2() { return GetStr4(2); } 
			public string GetStr5Row2() { return GetStr5(2); } 
			public string GetStr6Row2() { return GetStr6(2); } 
			public string GetStr7Row2() { return GetStr7(2); } 
			public string GetStr8Row2() { return GetStr8(2); } 
			public int GetInt2Row2() { return GetInt2(2); } 
			public int GetInt3Row2() { return GetInt3(2); } 
			public int GetInt4Row2() { return GetInt4(2); } 
			public string GetStr9Row2() { return GetStr9(2); } 
			public string GetStr10Row2() { return GetStr10(2); } 
			public string GetStr11Row2() { return GetStr11(2); } 
			public string GetStr12Row2() { return GetStr12(2); } 
			public string GetStr13Row2() { return GetStr13(2); } 
			public string GetStr14Row2() { return GetStr14(2); } 
			public string GetStr15Row2() { return GetStr15(2); } 
			public string GetStr16Row2() { return GetStr16(2); } 
			public int GetInt5Row2() { return GetInt5(2); } 
			public int GetInt6Row2() { return GetInt6(2); } 
			public int GetInt1Row3() { return GetInt1(3); } 
			public string GetStr1Row3() { return GetStr1(3); } 
			public string GetStr2Row3() { return GetStr2(3); } 
			public string GetStr3Row3() { return GetStr3(3); } 
			public string GetStr4Row3() { return GetStr4(3); } 
			public string GetStr5Row3() { return GetStr5(3); } 
			public string GetStr6Row3() { return GetStr6(3); } 
			public string GetStr7Row3() { return GetStr7(3); } 
			public string GetStr8Row3() { return GetStr8(3); } 
			public int GetInt2Row3() { return GetInt2(3); } 
			public int GetInt3Row3() { return GetInt3(3); } 
			public int GetInt4Row3() { return GetInt4(3); } 
			public string GetStr9Row3() { return GetStr9(3); } 
			public string GetStr10Row3() { return GetStr10(3); } 
			public string GetStr11Row3() { return GetStr11(3); } 
			public string GetStr12Row3() { return GetStr12(3); } 
			public string GetStr13Row3() { return GetStr13(3); } 
			public string GetStr14Row3() { return GetStr14(3); } 
			public string GetStr15Row3() { return GetStr15(3); } 
			public string GetStr16Row3() { return GetStr16(3); } 
			public int GetInt5Row3() { return GetInt5(3); } 
			public int GetInt6Row3() { return GetInt6(3); } 
			public int GetInt1Row4() { return GetInt1(4); } 
			public string GetStr1Row4() { return GetStr1(4); } 
			public string GetStr2Row4() { return GetStr2(4); } 
			public string GetStr3Row4() { return GetStr3(4); } 
			public string GetStr4Row4() { return GetStr4(4); } 
			public string GetStr5Row4() { return GetStr5(4); } 
			public string GetStr6Row4() { return GetStr6(4); } 
			public string GetStr7Row4() { return GetStr7(4); } 
			public string GetStr8Row4() { return GetStr8(4); } 
			public int GetInt2Row4() { return GetInt2(4); } 
			public int GetInt3Row4() { return GetInt3(4); } 
			public int GetInt4Row4() { return GetInt4(4); } 
			public string GetStr9Row4() { return GetStr9(4); } 
			public string GetStr10Row4() { return GetStr10(4); } 
			public string GetStr11Row4() { return GetStr11(4); } 
			public string GetStr12Row4() { return GetStr12(4); } 
			public string GetStr13Row4() { return GetStr13(4); } 
			public string GetStr14Row4() { return GetStr14(4); } 
			public string GetStr15Row4() { return GetStr15(4); } 
			public string GetStr16Row4() { return GetStr16(4); } 
			public int GetInt5Row4() { return GetInt5(4); } 
			public int GetInt6Row4() { return GetInt6(4); } 
			public int GetInt1Row5() { return GetInt1(5); } 
			public string GetStr1Row5() { return GetStr1(5); } 
			public string GetStr2Row5() { return GetStr2(5); } 
			public string GetStr3Row5() { return GetStr3(5); } 
			public string GetStr4Row5() { return GetStr4(5); } 
			public string GetStr5Row5() { return GetStr5(5); } 
			public string GetStr6Row5() { return GetStr6(5); } 
			public string GetStr7Row5() { return GetStr7(5); } 
			public string GetStr8Row5() { return GetStr8(5); } 
			public int GetInt2Row5() { return GetInt2(5); } 
			public int GetInt3Row5() { return GetInt3(5); } 
			public int GetInt4Row5() { return GetInt4(5); } 
			public string GetStr9Row5() { return GetStr9(5); } 
			public string GetStr10Row5() { return GetStr10(5); } 
			public string GetStr11Row5() { return GetStr11(5); } 
			public string GetStr12Row5() { return GetStr12(5); } 
			public string GetStr13Row5() { return GetStr13(5); } 
			public string GetStr14Row5() { return GetStr14(5); } 
			public string GetStr15Row5() { return GetStr15(5); } 
			public string GetStr16Row5() { return GetStr16(5); } 
			public int GetInt5Row5() { return GetInt5(5); } 
			public int GetInt6Row5() { return GetInt6(5); } 
			public int GetInt1Row6() { return GetInt1(6); } 
			public string GetStr1Row6() { return GetStr1(6); } 
			public string GetStr2Row6() { return GetStr2(6); } 
			public string GetStr3Row6() { return GetStr3(6); } 
			public string GetStr4Row6() { return GetStr4(6); } 
			public string GetStr5Row6() { return GetStr5(6); } 
			public string GetStr6Row6() { return GetStr6(6); } 
			public string GetStr7Row6() { return GetStr7(6); } 
			public string GetStr8Row6() { return GetStr8(6); } 
			public int GetInt2Row6() { return GetInt2(6); } 
			public int GetInt3Row6() { return GetInt3(6); } 
			public int GetInt4Row6() { return GetInt4(6); } 
			public string GetStr9Row6() { return GetStr9(6); } 
			public string GetStr10Row6() { return GetStr10(6); } 
			public string GetStr11Row6() { return GetStr11(6); } 
			public string GetStr12Row6() { return GetStr12(6); } 
			public string GetStr13Row6() { return GetStr13(6); } 
			public string GetStr14Row6() { return GetStr14(6); } 
			public string GetStr15Row6() { return GetStr15(6); } 
			public string GetStr16Row6() { return GetStr16(6); } 
			public int GetInt5Row6() { return GetInt5(6); } 
			public int GetInt6Row6() { return GetInt6(6); } 
			public int GetInt1Row7() { return GetInt1(7); } 
			public string GetStr1Row7() { return GetStr1(7); } 
			public string GetStr2Row7() { return GetStr2(7); } 
			public string GetStr3Row7() { return GetStr3(7); } 
			public string GetStr4Row7() { return GetStr4(7); } 
			public string GetStr5Row7() { return GetStr5(7); } 
			public string GetStr6Row7() { return GetStr6(7); } 
			public string GetStr7Row7() { return GetStr7(7); } 
			public string GetStr8Row7() { return GetStr8(7); } 
			public int GetInt2Row7() { return GetInt2(7); } 
			public int GetInt3Row7() { return GetInt3(7); } 
			public int GetInt4Row7() { return GetInt4(7); } 
			public string GetStr9Row7() { return GetStr9(7); } 
			public string GetStr10Row7() { return GetStr10(7); } 
			public string GetStr11Row7() { return GetStr11(7); } 
			public string GetStr12Row7() { return GetStr12(7); } 
			public string GetStr13Row7() { return GetStr13(7); } 
			public string GetStr14Row7() { return GetStr14(7); } 
			public string GetStr15Row7() { return GetStr15(7); } 
			public string GetStr16Row7() { return GetStr16(7); } 
			public int GetInt5Row7() { return GetInt5(7); } 
			public int GetInt6Row7() { return GetInt6(7); } 
			/// <summary>
			/// Returns 0 for an index below 0 or past the array end instead of throwing, so a
			/// stored 0 looks the same as a missing slot; the other int getters follow the same
			/// rule.
			/// </summary>
			public int GetInt1(int index) { return (index >= 0) && (index < m7fc5c62cfd7290dd7622c1a4fb1c56e9.Length) ? m7fc5c62cfd7290dd7622c1a4fb1c56e9[index] : 0; }
			/// <summary>
			/// Reports the array's actual length, which callers can use instead of assuming eight.
			/// </summary>
			public int CountInt1() { return m7fc5c62cfd7290dd7622c1a4fb1c56e9.Length; }
			/// <summary>
			/// An out-of-range index gives string.Empty; an in-range slot is returned as stored,
			/// which on a freshly constructed record is null, because new string[8] starts with
			/// null elements.
			/// </summary>
			public string GetStr1(int index) { return (index >= 0) && (index < m78160c917fe2699778a621a7e8c48d3d.Length) ? m78160c917fe2699778a621a7e8c48d3d[index] : string.Empty; }
			public int CountStr1() { return m78160c917fe2699778a621a7e8c48d3d.Length; }
			public string GetStr2(int index) { return (index >= 0) && (index < m793f0eef50ec6e8ab1ff05edcaebc05d.Length) ? m793f0eef50ec6e8ab1ff05edcaebc05d[index] : string.Empty; }
			public int CountStr2() { return m793f0eef50ec6e8ab1ff05edcaebc05d.Length; }
			public string GetStr3(int index) { return (index >= 0) && (index < m2ea4645b91fe83d506cc42bbe8609958.Length) ? m2ea4645b91fe83d506cc42bbe8609958[index] : string.Empty; }
			public int CountStr3() { return m2ea4645b91fe83d506cc42bbe8609958.Length; }
			public string GetStr4(int index) { return (index >= 0) && (index < m6e0308e08a8f5fa1673955d51d0e9dae.Length) ? m6e0308e08a8f5fa1673955d51d0e9dae[index] : string.Empty; }
			public int CountStr4() { return m6e0308e08a8f5fa1673955d51d0e9dae.Length; }
			public string GetStr5(int index) { return (index >= 0) && (index < md667ef69df75d7eb17151a5ff4b874e6.Length) ? md667ef69df75d7eb17151a5ff4b874e6[index] : string.Empty; }
			public int CountStr5() { return md667ef69df75d7eb17151a5ff4b874e6.Length; }
			public string GetStr6(int index) { return (index >= 0) && (index < mc59d6e342c8e0f015a450145e17e37af.Length) ? mc59d6e342c8e0f015a450145e17e37af[index] : string.Empty; }
			public int CountStr6() { return mc59d6e342c8e0f015a450145e17e37af.Length; }
			public string GetStr7(int index) { return (index >= 0) && (index < ma1839c5b67906fd3fa58d472797411c7.Length) ? ma1839c5b67906fd3fa58d472797411c7[index] : string.Empty; }
			public int CountStr7() { return ma1839c5b67906fd3fa58d472797411c7.Length; }
			public string GetStr8(int index) { return (index >= 0) && (index < m2e070eeed4cdfbdb9f6d35e554baedfd.Length) ? m2e070eeed4cdfbdb9f6d35e554baedfd[index] : string.Empty; }
			public int CountStr8() { return m2e070eeed4cdfbdb9f6d35e554baedfd.Length; }
			public int GetInt2(int index) { return (index >= 0) && (index < m50a5d765889037d42e1789c6d26a02f3.Length) ? m50a5d765889037d42e1789c6d26a02f3[index] : 0; }
			public int CountInt2() { return m50a5d765889037d42e1789c6d26a02f3.Length; }
			public int GetInt3(int index) { return (index >= 0) && (index < me8f919be440f6240acc11f0fd170465f.Length) ? me8f919be440f6240acc11f0fd170465f[index] : 0; }
			public int CountInt3() { return me8f919be440f6240acc11f0fd170465f.Length; }
			public int GetInt4(int index) { return (index >= 0) && (index < m9167bf9b2ed55d27135d7781bf24dc54.Length) ? m9167bf9b2ed55d27135d7781bf24dc54[index] : 0; }
			public int CountInt4() { return m9167bf9b2ed55d27135d7781bf24dc54.Length; }
			public string GetStr9(int index) { return (index >= 0) && (index < m2ead0c181fe1dcd8601eeff7f55ff1d1.Length) ? m2ead0c181fe1dcd8601eeff7f55ff1d1[index] : string.Empty; }
			public int CountStr9() { return m2ead0c181fe1dcd8601eeff7f55ff1d1.Length; }
			public string GetStr10(int index) { return (index >= 0) && (index < mfa4f12731337716c2ec95f26408d5873.Length) ? mfa4f12731337716c2ec95f26408d5873[index] : string.Empty; }
			public int CountStr10() { return mfa4f12731337716c2ec95f26408d5873.Length; }
			public string GetStr11(int index) { return (index >= 0) && (index < ma4b2f8f260837becd4252f26d80e9aad.Length) ? ma4b2f8f260837becd4252f26d80e9aad[index] : string.Empty; }
			public int CountStr11() { return ma4b2f8f260837becd4252f26d80e9aad.Length; }
			public string GetStr12(int index) { return (index >= 0) && (index < mb8c701f5a56730948aa654dca42bf397.Length) ? mb8c701f5a56730948aa654dca42bf397[index] : string.Empty; }
			public int CountStr12() { return mb8c701f5a56730948aa654dca42bf397.Length; }
			public string GetStr13(int index) { return (index >= 0) && (index < me0bded69414db319c64fdddcf27021a9.Length) ? me0bded69414db319c64fdddcf27021a9[index] : string.Empty; }
			public int CountStr13() { return me0bded69414db319c64fdddcf27021a9.Length; }
			public string GetStr14(int index) { return (index >= 0) && (index < ma76c740730e96447072e2139a79e2b0d.Length) ? ma76c740730e96447072e2139a79e2b0d[index] : string.Empty; }
			public int CountStr14() { return ma76c740730e96447072e2139a79e2b0d.Length; }
			public string GetStr15(int index) { return (index >= 0) && (index < m696d4c315bdf9e0ec921b1ab98125e73.Length) ? m696d4c315bdf9e0ec921b1ab98125e73[index] : string.Empty; }
			public int CountStr15() { return m696d4c315bdf9e0ec921b1ab98125e73.Length; }
			public string GetStr16(int index) { return (index >= 0) && (index < m1d5fa50d6567d4baa2b7c9de65178fd4.Length) ? m1d5fa50d6567d4baa2b7c9de65178fd4[index] : string.Empty; }
			public int CountStr16() { return m1d5fa50d6567d4baa2b7c9de65178fd4.Length; }
			public int GetInt5(int index) { return (index >= 0) && (index < m7a004741d8f259156ab1697d7ac6f77f.Length) ? m7a004741d8f259156ab1697d7ac6f77f[index] : 0; }
			public int CountInt5() { return m7a004741d8f259156ab1697d7ac6f77f.Length; }
			/// <summary>
			/// Like every indexed getter, it reads the array directly on each call, with no
			/// caching.
			/// </summary>
			public int GetInt6(int index) { return (index >= 0) && (index < mb390cce482c3a1870c6fec4b6700ba97.Length) ? mb390cce482c3a1870c6fec4b6700ba97[index] : 0; }
			public int CountInt6() { return mb390cce482c3a1870c6fec4b6700ba97.Length; }
			
		}
		
	}
	
}
