/*
 * Keeps text records: Register indexes dataLines by id and adds the sheet to a static,
 * reference-counted list, and Unregister removes it once the count returns to zero. The static
 * Find, GetRecordNum and GetRecords search every registered sheet, in registration order.
 * TextRecordRef caches one Find result until Api.GetDsPackIndex changes. Each TextRecord also
 * holds an array of lines, read through the bounds-checked GetLine.
 */
namespace Ixrelin.DataSheet {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	#pragma warning disable 0162

	[Serializable]
	public class TextSheet2 : global::Ixrelin.DataSheet.DatasheetBase
	{
		public TextRecord[] dataLines = null;
		private int _refCounter = 0;

		private Dictionary<string, TextRecord> _recordDic = new Dictionary<string, TextRecord>();
		public TextSheet2() { }

		/// <summary>
		/// Being a struct, each copy caches separately, so a lookup made through a copy is not seen
		/// by the original.
		/// </summary>
		public struct TextRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private global::Ixrelin.DataSheet.TextSheet2.TextRecord m_ds;

			public TextRecordRef(string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public global::Ixrelin.DataSheet.TextSheet2.TextRecord GetData() {
				// Repeats Find when nothing is cached or the pack index has changed. A null result
				// is not kept, so an unknown id is searched again on every call.
				if (m_ds == null || m_dsPackIndex != global::Ixrelin.DataSheet.Api.GetDsPackIndex()) {
					m_dsPackIndex = global::Ixrelin.DataSheet.Api.GetDsPackIndex();
					m_ds = global::Ixrelin.DataSheet.TextSheet2.Find(m_id);
				}
				return m_ds;
			}
		}
		[Serializable]
		public class TextRecord {
			int _hashCode;
			public void init() {_hashCode = GetHashCode();
}
			[SerializeField] string mc8392c2232e2e1aae1c2e16d53493b55;
			public string GetId () {return mc8392c2232e2e1aae1c2e16d53493b55;
}
			/// <summary>
			/// Does not re-key _recordDic, so the record stays filed under its old id until the
			/// next Register.
			/// </summary>
			public void SetId (string id) {mc8392c2232e2e1aae1c2e16d53493b55 = id;
}
			[SerializeField] int m0bc5d04198de893537f1716c2f989f0a;
			public int GetOrder () {return m0bc5d04198de893537f1716c2f989f0a;
}
			[SerializeField] string m76814688bcdcbeb935f3f837940ce06d;
			public string GetHeader () {return m76814688bcdcbeb935f3f837940ce06d;
}
			[SerializeField] string md94ac81939c405ef3e3345607f2d40cb;
			public string GetBody () {return md94ac81939c405ef3e3345607f2d40cb;
}
			[SerializeField] int m9b3f4a1797900decbb8cbaa86b4d425a;
			public int GetVersion () {return m9b3f4a1797900decbb8cbaa86b4d425a;
}
			[SerializeField] string m0922887c46f323b3ffb138bf4f28187e;
			public string GetFooter () {return m0922887c46f323b3ffb138bf4f28187e;
}
			[SerializeField] string m18c615dfd3c53593c8b925906f88ecec;
			public string GetNote () {return m18c615dfd3c53593c8b925906f88ecec;
}
			[SerializeField] int me13ba50ce2369dfb0c898d9d835aab06;
			public int GetLineCount () {return me13ba50ce2369dfb0c898d9d835aab06;
}
			[SerializeField] int m03512ae47cb2ce495bee0b83cd1c8527;
			public int GetColumnCount () {return m03512ae47cb2ce495bee0b83cd1c8527;
}
			[SerializeField] string m2e97300bd01474b9ef4c5b8c1ebc7f85;
			public string GetLocale () {return m2e97300bd01474b9ef4c5b8c1ebc7f85;
}
			[SerializeField] string m0d4f584049f37481ee0f654b9726b411;
			public string GetCategory () {return m0d4f584049f37481ee0f654b9726b411;
}
			[SerializeField] int m0bf9f5620b7b1472ad55e33563657e22;
			public int GetPage () {return m0bf9f5620b7b1472ad55e33563657e22;
}
			[SerializeField] int m45e0dd030df126e1e339bca757ef9fed;
			public int GetPosition () {return m45e0dd030df126e1e339bca757ef9fed;
}
			[SerializeField] string mdeb78b3648830dbfcc9e0b17df8691ca;
			public string GetLabel () {return mdeb78b3648830dbfcc9e0b17df8691ca;
}


			/// <summary>
			/// Fixed-index shortcuts over GetLine. If the array holds fewer than eight entries, the
			/// higher ones return string.Empty.
			/// </summary>
			public string GetLine0 () {return GetLine(0);
}
			public string GetLine1 () {return GetLine(1);
}
			public string GetLine2 () {return GetLine(2);
}
			public string GetLine3 () {return GetLine(3);
}
			public string GetLine4 () {return GetLine(4);
}
			public string GetLine5 () {return GetLine(5);
}
			public string GetLine6 () {return GetLine(6);
}
			public string GetLine7 () {return GetLine(7);
}
			/// <summary>
			/// Starts with eight null entries. Serialized data may replace it with an array of
			/// another length, and GetLine and CountLines follow that length.
			/// </summary>
			[SerializeField] string[] m88b878b617d69c0a638a513e9a4633c9 = new string[8];
			[SerializeField] string m15685ddca9359b162e38a7df2d63db92;
			public string GetComment () {return m15685ddca9359b162e38a7df2d63db92;
}
			/// <summary>
			/// Indexes out of range, such as -1, or 8 with an eight-entry array, return
			/// string.Empty instead of throwing. An in-range slot returns whatever it holds, which
			/// may be null.
			/// </summary>
			public string GetLine (int index) {if(index < 0 || index >= m88b878b617d69c0a638a513e9a4633c9.Length)return string.Empty;
return m88b878b617d69c0a638a513e9a4633c9[index];
}
			/// <summary>
			/// Returns the number of slots, not the number of lines with text: eight slots with two
			/// filled still give 8.
			/// </summary>
			public int CountLines () {return m88b878b617d69c0a638a513e9a4633c9.Length;
}
		}



		private static List<TextSheet2> s_SheetList = new List<TextSheet2>();
		public TextRecord FindRecord(string id)
		{
			TextRecord d;
			_recordDic.TryGetValue(id, out d);
			return d;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public override void Register()
		{
			// Clearing first lets Register run again and rebuild the index without failing on ids
			// that are already present.
			this._recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				// Dictionary.Add throws on a duplicate or null id, so every GetId value in
				// dataLines must be unique and non-null.
				this._recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}

			// A second Register raises _refCounter to 2 instead of adding the sheet to the list
			// again.
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				this._refCounter = 1;
			} else {
				this._refCounter +=1;
			}
		}
		public override void Unregister()
		{
			if (s_SheetList.Contains(this)) {
			// Unregister takes the sheet out of the list only when the count would drop from 1.
			// Calls on a sheet that is not listed do nothing.
			if (this._refCounter > 1) {
				this._refCounter -= 1;
				} else {
				s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
				}
			}
		}

		/// <summary>
		/// Null or empty ids return null. Otherwise the earliest registered sheet that holds the id
		/// supplies the result.
		/// </summary>
		public static TextRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++) {
				TextRecord d = s_SheetList[i].FindRecord(id);
				if (d != null) {
					return d;
				}
			}
			return null;
		}
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				// A record whose id appears in two sheets is counted once for each sheet.
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
		/// <summary>
		/// Lazy iterator: clearing a sheet's dictionary while it is being enumerated throws
		/// InvalidOperationException.
		/// </summary>
		public static IEnumerable<TextRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var record in s_SheetList[i]._recordDic)
				{
					yield return record.Value;
				}
			}
		}
	}
}
