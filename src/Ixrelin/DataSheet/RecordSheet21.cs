/*
 * Holds a serialized table of records, each an id plus many int and string fields and a small
 * array of slot strings, and makes them findable by id across every sheet that is currently
 * registered. Register builds a per-sheet dictionary from dataLines and adds the sheet to a static
 * list shared by all instances. A counter means repeated registrations need matching Unregister
 * calls before the sheet leaves that list. The static Find, GetRecordNum and GetRecords walk the
 * list in registration order. RecordRef sits on top of Find, caching one looked-up record and
 * redoing the lookup when Api.GetDsPackIndex reports a different value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Ixrelin.DataSheet
{
	// Data sheet
	[Serializable]
	public class RecordSheet21 : DatasheetBase
	{
		/// <summary>
		/// Handle that stores an id and resolves it to a Record lazily. Because it is a struct and
		/// GetData writes its own cache fields, the cached record and pack index persist only in
		/// the variable GetData is called on; calling it on a copy repeats the lookup each time.
		/// </summary>
		public struct RecordRef
		{
			private string m_id;
			/// <summary>
			/// Value of Api.GetDsPackIndex when m_ds was last resolved; the constructor's -1,
			/// together with the null m_ds, forces the first GetData call to look up.
			/// </summary>
			private int m_dsPackIndex;
			private RecordSheet21.Record m_ds;

			/// <summary>
			/// No lookup happens here, so a RecordRef can be built before any sheet is registered;
			/// resolution waits for the first GetData.
			/// </summary>
			public RecordRef (string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}

			public RecordSheet21.Record GetData ()
			{
				// Looks up again when nothing is cached or when the pack index changed since the
				// last lookup; for example, cached at index 3 and now 4, the record is fetched
				// from the sheets registered now. A failed lookup leaves m_ds null, so the next
				// call retries rather than remembering the miss. A default-constructed RecordRef
				// has a null id, for which Find returns null.
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex ()) {
					this.m_dsPackIndex = Api.GetDsPackIndex ();
					this.m_ds = RecordSheet21.Find (this.m_id);
				}
				return this.m_ds;
			}
		}
		/// <summary>
		/// One row of the sheet as stored by Unity's serializer; every field except hashCode is
		/// filled from serialized data.
		/// </summary>
		[Serializable]
		public class Record
		{
			/// <summary>
			/// Not marked SerializeField, so it is not stored with the asset; it holds the value of
			/// GetHashCode taken when Register calls init.
			/// </summary>
			private int hashCode;

			/// <summary>
			/// Key used by Register for the per-sheet dictionary and by every lookup; it must be
			/// non-null and unique within one sheet, or Register's Dictionary.Add throws.
			/// </summary>
			[SerializeField]private string id;

			/// <summary>
			/// The numbered int and string fields from here on are plain serialized columns; each
			/// has a matching getter that returns it unchanged, with no conversion or default
			/// substitution.
			/// </summary>
			[SerializeField]private int number2;

			[SerializeField]private string text3;

			[SerializeField]private int number4;

			[SerializeField]private string text5;

			[SerializeField]private int number6;

			[SerializeField]private string text7;

			[SerializeField]private int number8;

			[SerializeField]private string text9;

			[SerializeField]private int number10;

			[SerializeField]private string text11;

			[SerializeField]private string text12;

			[SerializeField]private int number13;

			[SerializeField]private string text14;

			[SerializeField]private int number15;

			[SerializeField]private string text16;

			[SerializeField]private int number17;

			[SerializeField]private string text18;

			[SerializeField]private int number19;

			[SerializeField]private string text20;

			[SerializeField]private string text21;

			[SerializeField]private int number22;

			[SerializeField]private string text23;

			[SerializeField]private int number24;

			[SerializeField]private string text25;

			[SerializeField]private int number26;

			[SerializeField]private string text27;

			[SerializeField]private int number28;

			[SerializeField]private string text29;

			[SerializeField]private string text30;

			[SerializeField]private int number31;

			[SerializeField]private string text32;

			[SerializeField]private int number33;

			[SerializeField]private string text34;

			[SerializeField]private int number35;

			[SerializeField]private string text36;

			[SerializeField]private int number37;

			[SerializeField]private string text38;

			[SerializeField]private string text39;

			[SerializeField]private int number40;

			[SerializeField]private string text41;

			[SerializeField]private int number42;

			[SerializeField]private string text43;

			[SerializeField]private int number44;

			[SerializeField]private string text45;

			[SerializeField]private int number46;

			[SerializeField]private string text47;

			[SerializeField]private string text48;

			[SerializeField]private int number49;

			[SerializeField]private string text50;

			[SerializeField]private int number51;

			[SerializeField]private string text52;

			[SerializeField]private int number53;

			[SerializeField]private string text54;

			[SerializeField]private int number55;

			[SerializeField]private string text56;

			[SerializeField]private string text57;

			[SerializeField]private int number58;

			[SerializeField]private string text59;

			[SerializeField]private int number60;

			[SerializeField]private string text61;

			[SerializeField]private int number62;

			[SerializeField]private string text63;

			[SerializeField]private int number64;

			[SerializeField]private string text65;

			[SerializeField]private string text66;

			[SerializeField]private int number67;

			[SerializeField]private string text68;

			[SerializeField]private int number69;

			[SerializeField]private string text70;

			[SerializeField]private int number71;

			[SerializeField]private string text72;

			[SerializeField]private int number73;

			[SerializeField]private string text74;

			[SerializeField]private string text75;

			[SerializeField]private int number76;

			[SerializeField]private string text77;

			[SerializeField]private int number78;

			[SerializeField]private string text79;

			[SerializeField]private int number80;

			[SerializeField]private string text81;

			[SerializeField]private int number82;

			[SerializeField]private string text83;

			[SerializeField]private string text84;

			[SerializeField]private int number85;

			[SerializeField]private string text86;

			[SerializeField]private int number87;

			[SerializeField]private string text88;

			[SerializeField]private int number89;

			[SerializeField]private string text90;

			[SerializeField]private int number91;

			[SerializeField]private string text92;

			[SerializeField]private string text93;

			[SerializeField]private int number94;

			[SerializeField]private string text95;

			[SerializeField]private int number96;

			[SerializeField]private string text97;

			[SerializeField]private int number98;

			[SerializeField]private string text99;

			[SerializeField]private int number100;

			[SerializeField]private string text101;

			[SerializeField]private string text102;

			[SerializeField]private int number103;

			[SerializeField]private string text104;

			[SerializeField]private int number105;

			[SerializeField]private string text106;

			[SerializeField]private int number107;

			[SerializeField]private string text108;

			[SerializeField]private int number109;

			[SerializeField]private string text110;

			[SerializeField]private string text111;

			[SerializeField]private string text112;

			[SerializeField]private string text113;

			[SerializeField]private string text114;

			[SerializeField]private string text115;

			[SerializeField]private string text116;

			[SerializeField]private string text117;

			[SerializeField]private string text118;

			[SerializeField]private string text119;

			[SerializeField]private int number120;

			[SerializeField]private int number121;

			[SerializeField]private string text122;

			[SerializeField]private string text123;

			[SerializeField]private string text124;

			[SerializeField]private string text125;

			[SerializeField]private string text126;

			[SerializeField]private string text127;

			[SerializeField]private string text128;

			[SerializeField]private string text129;

			[SerializeField]private int number130;

			[SerializeField]private int number131;

			[SerializeField]private string text132;

			[SerializeField]private string text133;

			[SerializeField]private string text134;

			[SerializeField]private string text135;

			[SerializeField]private string text136;

			/// <summary>
			/// Created with eight entries, but serialized data may replace the array with one of
			/// another length, so GetSlotAt checks bounds against the real length rather than
			/// against 8.
			/// </summary>
			[SerializeField]private string[] slots = new string[8];

			/// <summary>
			/// Called by Register for each record before it is indexed; it is the only place
			/// hashCode is written.
			/// </summary>
			public void init ()
			{
				hashCode = this.GetHashCode ();
			}

			public string GetId ()
			{
				return id;
			}

			/// <summary>
			/// Changes only the field: a sheet already registered keeps this record under its
			/// previous key, so find and Find still match the old id until Register runs again and
			/// rebuilds the index with the new one.
			/// </summary>
			public void SetId (string id)
			{
				this.id = id;
			}

			public int GetNumber2 ()
			{
				return number2;
			}

			public string GetText3 ()
			{
				return text3;
			}

			public int GetNumber4 ()
			{
				return number4;
			}

			public string GetText5 ()
			{
				return text5;
			}

			public int GetNumber6 ()
			{
				return number6;
			}

			public string GetText7 ()
			{
				return text7;
			}

			public int GetNumber8 ()
			{
				return number8;
			}

			public string GetText9 ()
			{
				return text9;
			}

			public int GetNumber10 ()
			{
				return number10;
			}

			public string GetText11 ()
			{
				return text11;
			}

			public string GetText12 ()
			{
				return text12;
			}

			public int GetNumber13 ()
			{
				return number13;
			}

			public string GetText14 ()
			{
				return text14;
			}

			public int GetNumber15 ()
			{
				return number15;
			}

			public string GetText16 ()
			{
				return text16;
			}

			public int GetNumber17 ()
			{
				return number17;
			}

			public string GetText18 ()
			{
				return text18;
			}

			public int GetNumber19 ()
			{
				return number19;
			}

			public string GetText20 ()
			{
				return text20;
			}

			public string GetText21 ()
			{
				return text21;
			}

			public int GetNumber22 ()
			{
				return number22;
			}

			public string GetText23 ()
			{
				return text23;
			}

			public int GetNumber24 ()
			{
				return number24;
			}

			public string GetText25 ()
			{
				return text25;
			}

			public int GetNumber26 ()
			{
				return number26;
			}

			public string GetText27 ()
			{
				return text27;
			}

			public int GetNumber28 ()
			{
				return number28;
			}

			public string GetText29 ()
			{
				return text29;
			}

			public string GetText30 ()
			{
				return text30;
			}

			public int GetNumber31 ()
			{
				return number31;
			}

			public string GetText32 ()
			{
				return text32;
			}

			public int GetNumber33 ()
			{
				return number33;
			}

			public string GetText34 ()
			{
				return text34;
			}

			public int GetNumber35 ()
			{
				return number35;
			}

			public string GetText36 ()
			{
				return text36;
			}

			public int GetNumber37 ()
			{
				return number37;
			}

			public string GetText38 ()
			{
				return text38;
			}

			public string GetText39 ()
			{
				return text39;
			}

			public int GetNumber40 ()
			{
				return number40;
			}

			public string GetText41 ()
			{
				return text41;
			}

			public int GetNumber42 ()
			{
				return number42;
			}

			public string GetText43 ()
			{
				return text43;
			}

			public int GetNumber44 ()
			{
				return number44;
			}

			public string GetText45 ()
			{
				return text45;
			}

			public int GetNumber46 ()
			{
				return number46;
			}

			public string GetText47 ()
			{
				return text47;
			}

			public string GetText48 ()
			{
				return text48;
			}

			public int GetNumber49 ()
			{
				return number49;
			}

			public string GetText50 ()
			{
				return text50;
			}

			public int GetNumber51 ()
			{
				return number51;
			}

			public string GetText52 ()
			{
				return text52;
			}

			public int GetNumber53 ()
			{
				return number53;
			}

			public string GetText54 ()
			{
				return text54;
			}

			public int GetNumber55 ()
			{
				return number55;
			}

			public string GetText56 ()
			{
				return text56;
			}

			public string GetText57 ()
			{
				return text57;
			}

			public int GetNumber58 ()
			{
				return number58;
			}

			public string GetText59 ()
			{
				return text59;
			}

			public int GetNumber60 ()
			{
				return number60;
			}

			public string GetText61 ()
			{
				return text61;
			}

			public int GetNumber62 ()
			{
				return number62;
			}

			public string GetText63 ()
			{
				return text63;
			}

			public int GetNumber64 ()
			{
				return number64;
			}

			public string GetText65 ()
			{
				return text65;
			}

			public string GetText66 ()
			{
				return text66;
			}

			public int GetNumber67 ()
			{
				return number67;
			}

			public string GetText68 ()
			{
				return text68;
			}

			public int GetNumber69 ()
			{
				return number69;
			}

			public string GetText70 ()
			{
				return text70;
			}

			public int GetNumber71 ()
			{
				return number71;
			}

			public string GetText72 ()
			{
				return text72;
			}

			public int GetNumber73 ()
			{
				return number73;
			}

			public string GetText74 ()
			{
				return text74;
			}

			public string GetText75 ()
			{
				return text75;
			}

			public int GetNumber76 ()
			{
				return number76;
			}

			public string GetText77 ()
			{
				return text77;
			}

			public int GetNumber78 ()
			{
				return number78;
			}

			public string GetText79 ()
			{
				return text79;
			}

			public int GetNumber80 ()
			{
				return number80;
			}

			public string GetText81 ()
			{
				return text81;
			}

			public int GetNumber82 ()
			{
				return number82;
			}

			public string GetText83 ()
			{
				return text83;
			}

			public string GetText84 ()
			{
				return text84;
			}

			public int GetNumber85 ()
			{
				return number85;
			}

			public string GetText86 ()
			{
				return text86;
			}

			public int GetNumber87 ()
			{
				return number87;
			}

			public string GetText88 ()
			{
				return text88;
			}

			public int GetNumber89 ()
			{
				return number89;
			}

			public string GetText90 ()
			{
				return text90;
			}

			public int GetNumber91 ()
			{
				return number91;
			}

			public string GetText92 ()
			{
				return text92;
			}

			public string GetText93 ()
			{
				return text93;
			}

			public int GetNumber94 ()
			{
				return number94;
			}

			public string GetText95 ()
			{
				return text95;
			}

			public int GetNumber96 ()
			{
				return number96;
			}

			public string GetText97 ()
			{
				return text97;
			}

			public int GetNumber98 ()
			{
				return number98;
			}

			public string GetText99 ()
			{
				return text99;
			}

			public int GetNumber100 ()
			{
				return number100;
			}

			public string GetText101 ()
			{
				return text101;
			}

			public string GetText102 ()
			{
				return text102;
			}

			public int GetNumber103 ()
			{
				return number103;
			}

			public string GetText104 ()
			{
				return text104;
			}

			public int GetNumber105 ()
			{
				return number105;
			}

			public string GetText106 ()
			{
				return text106;
			}

			public int GetNumber107 ()
			{
				return number107;
			}

			public string GetText108 ()
			{
				return text108;
			}

			public int GetNumber109 ()
			{
				return number109;
			}

			public string GetText110 ()
			{
				return text110;
			}

			public string GetText111 ()
			{
				return text111;
			}

			public string GetText112 ()
			{
				return text112;
			}

			public string GetText113 ()
			{
				return text113;
			}

			public string GetText114 ()
			{
				return text114;
			}

			public string GetText115 ()
			{
				return text115;
			}

			/// <summary>
			/// The GetSlotN methods are fixed-index wrappers over GetSlotAt, so with a shorter
			/// slots array the higher ones return string.Empty instead of throwing.
			/// </summary>
			public string GetSlot0 ()
			{
				return this.GetSlotAt (0);
			}

			public string GetSlot1 ()
			{
				return this.GetSlotAt (1);
			}

			public string GetSlot2 ()
			{
				return this.GetSlotAt (2);
			}

			public string GetSlot3 ()
			{
				return this.GetSlotAt (3);
			}

			public string GetSlot4 ()
			{
				return this.GetSlotAt (4);
			}

			public string GetSlot5 ()
			{
				return this.GetSlotAt (5);
			}

			public string GetSlot6 ()
			{
				return this.GetSlotAt (6);
			}

			public string GetSlot7 ()
			{
				return this.GetSlotAt (7);
			}

			public string GetText116 ()
			{
				return text116;
			}

			public string GetText117 ()
			{
				return text117;
			}

			public string GetText118 ()
			{
				return text118;
			}

			public string GetText119 ()
			{
				return text119;
			}

			public int GetNumber120 ()
			{
				return number120;
			}

			public int GetNumber121 ()
			{
				return number121;
			}

			public string GetText122 ()
			{
				return text122;
			}

			public string GetText123 ()
			{
				return text123;
			}

			public string GetText124 ()
			{
				return text124;
			}

			public string GetText125 ()
			{
				return text125;
			}

			public string GetText126 ()
			{
				return text126;
			}

			public string GetText127 ()
			{
				return text127;
			}

			public string GetText128 ()
			{
				return text128;
			}

			public string GetText129 ()
			{
				return text129;
			}

			public int GetNumber130 ()
			{
				return number130;
			}

			public int GetNumber131 ()
			{
				return number131;
			}

			public string GetText132 ()
			{
				return text132;
			}

			public string GetText133 ()
			{
				return text133;
			}

			public string GetText134 ()
			{
				return text134;
			}

			public string GetText135 ()
			{
				return text135;
			}

			public string GetText136 ()
			{
				return text136;
			}

			/// <summary>
			/// Out-of-range indices, negative or at least the array length, yield string.Empty; in
			/// range, the stored element is returned as is, which may be null if that serialized
			/// entry is null. Example: with the default eight slots, index 8 returns empty and
			/// index 7 returns the last entry.
			/// </summary>
			public string GetSlotAt (int index)
			{
				if (index < 0 || index >= slots.Length) {
					return string.Empty;
				}
				return slots [index];
			}

			/// <summary>
			/// Reports the actual array length, which is 8 only while the default array is in
			/// place.
			/// </summary>
			public int CountSlots ()
			{
				return slots.Length;
			}
		}

		/// <summary>
		/// Rows filled from serialized data; Register reads them in order and needs the array and
		/// every element to be non-null.
		/// </summary>
		public RecordSheet21.Record[] dataLines;

		/// <summary>
		/// Per-sheet index by id, rebuilt from scratch on every Register and emptied by the final
		/// Unregister; the static methods read these dictionaries directly.
		/// </summary>
		private Dictionary<string, RecordSheet21.Record> _recordDic = new Dictionary<string, RecordSheet21.Record> ();

		/// <summary>
		/// Number of Register calls not yet balanced by Unregister while the sheet is listed; set
		/// to 1 on first listing and reset to 0 on removal.
		/// </summary>
		private int _refCounter;

		/// <summary>
		/// Shared by all RecordSheet21 instances; its order is registration order and decides which
		/// sheet wins when ids repeat across sheets.
		/// </summary>
		private static List<RecordSheet21> s_SheetList = new List<RecordSheet21> ();
	
		/// <summary>
		/// Returns null when the id is absent, since TryGetValue leaves the out value at its
		/// default. A null id is not filtered here and makes the dictionary throw
		/// ArgumentNullException; the static Find screens that case out before calling this.
		/// </summary>
		public RecordSheet21.Record find (string id)
		{
			RecordSheet21.Record result;
			this._recordDic.TryGetValue (id, out result);
			return result;
		}

		/// <summary>
		/// Counts indexed records, not dataLines.Length, so it is 0 before Register and after the
		/// final Unregister.
		/// </summary>
		public int getRecordNum ()
		{
			return this._recordDic.Count;
		}

		/// <summary>
		/// Clears the index first so a repeated Register rebuilds it instead of failing on keys
		/// already present. Duplicate ids in dataLines make Add throw partway; the dictionary then
		/// holds only the earlier rows, and the sheet is neither listed nor counted because that
		/// step comes after the loop.
		/// </summary>
		public override void Register ()
		{
			this._recordDic.Clear ();
			for (int i = 0; i < this.dataLines.Length; i++) {
				this.dataLines [i].init ();
				this._recordDic.Add (this.dataLines [i].GetId (), this.dataLines [i]);
			}
			// Example: Register, Register, Unregister leaves the counter at 1 and the sheet still
			// listed; a second Unregister removes it.
			if (!RecordSheet21.s_SheetList.Contains (this)) {
				RecordSheet21.s_SheetList.Add (this);
				this._refCounter = 1;
			} else {
				this._refCounter++;
			}
		}

		/// <summary>
		/// Does nothing for a sheet not in the list, so extra calls leave the counter unchanged.
		/// Only the call that finds the counter at 1 removes the sheet and empties its index;
		/// earlier ones just decrement.
		/// </summary>
		public override void Unregister ()
		{
			if (RecordSheet21.s_SheetList.Contains (this)) {
				if (this._refCounter > 1) {
					this._refCounter--;
				} else {
					RecordSheet21.s_SheetList.Remove (this);
					// After this, find on this instance returns null for every id even though
					// dataLines still holds the rows, until Register is called again.
					this._recordDic.Clear ();
					this._refCounter = 0;
				}
			}
		}

		/// <summary>
		/// Rejects null and empty ids up front, which also keeps null away from the dictionary
		/// lookups. Sheets are searched in registration order and the first hit is returned, so if
		/// sheet A then sheet B both hold id x, A's record is returned; with no sheet registered,
		/// the result is null.
		/// </summary>
		public static RecordSheet21.Record Find (string id)
		{
			if (string.IsNullOrEmpty (id)) {
				return null;
			}
			for (int i = 0; i < RecordSheet21.s_SheetList.Count; i++) {
				RecordSheet21.Record record = RecordSheet21.s_SheetList [i].find (id);
				if (record != null) {
					return record;
				}
			}
			return null;
		}

		/// <summary>
		/// Sums per-sheet counts, so an id present in two sheets counts twice even though Find can
		/// reach only one of those records.
		/// </summary>
		public static int GetRecordNum ()
		{
			int num = 0;
			for (int i = 0; i < RecordSheet21.s_SheetList.Count; i++) {
				num += RecordSheet21.s_SheetList [i].getRecordNum ();
			}
			return num;
		}

		/// <summary>
		/// Lazy iterator: nothing runs until enumeration starts, and it reads the list and
		/// dictionaries live. Registering a sheet, or the Unregister that removes it, while that
		/// sheet's dictionary is being enumerated changes the dictionary and makes its enumerator
		/// throw InvalidOperationException. Records whose ids repeat across sheets are each
		/// yielded, unlike Find; order within a sheet follows the dictionary and is not fixed by
		/// this code.
		/// </summary>
		public static IEnumerable<RecordSheet21.Record> GetRecords ()
		{
			for (int i = 0; i < RecordSheet21.s_SheetList.Count; i++) {
				foreach (RecordSheet21.Record rs in RecordSheet21.s_SheetList[i]._recordDic.Values) {
					yield return rs;
				}
			}
			yield break;
		}
	}
}
