/*
 * Defines three serializable sheet types that each hold an array of records, index them by string
 * key, and join a static list of registered sheets kept per type. Register initializes every
 * record, rebuilds the key dictionary, then either adds the sheet to the list or raises its
 * reference count; Unregister undoes one registration. The static Find, GetRecordNum and
 * GetRecords search or walk all registered sheets of one type in registration order. Each nested
 * Ref struct stores a key and caches the record that Find returns, looking it up again when
 * Api.GetDsPackIndex reports a different value.
 */
namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class PrimarySheet : DatasheetBase
	{

		/// <summary>
		/// Records as deserialized; they are searchable only after Register copies them into
		/// _recordDic, and Register fails if this array is null.
		/// </summary>
		public PrimarySheet.PrimaryRecord[] dataLines;

		#region Database Accessor
		/// <summary>
		/// Shared by every PrimarySheet instance. Order is registration order, which decides which
		/// sheet wins in Find when two sheets hold the same key.
		/// </summary>
		static System.Collections.Generic.List<PrimarySheet> s_SheetList = new System.Collections.Generic.List<PrimarySheet>();
		/// <summary>
		/// Number of Register calls not yet matched by Unregister while this sheet is in
		/// s_SheetList; for example two Registers give 2, one Unregister gives 1 and keeps the
		/// sheet listed, a second removes it and resets to 0.
		/// </summary>
		private int _refCounter = 0;
		/// <summary>
		/// Key to record index for this sheet only, filled by Register and emptied by the final
		/// Unregister.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, PrimarySheet.PrimaryRecord> _recordDic = new System.Collections.Generic.Dictionary<string, PrimarySheet.PrimaryRecord>();
		/// <summary>
		/// Searches only this sheet and returns null when the key is absent; a null id makes the
		/// dictionary lookup throw ArgumentNullException, which is why the static Find rejects null
		/// first.
		/// </summary>
		public PrimarySheet.PrimaryRecord FindLocal(string id)
		{
			PrimarySheet.PrimaryRecord o = null;
			_recordDic.TryGetValue(id, out o);
			return o;
		}
		/// <summary>
		/// Counts indexed records, so it is 0 before Register or after the final Unregister even
		/// though dataLines still holds data.
		/// </summary>
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		/// <summary>
		/// Rebuilds the index on every call, including repeat registrations, so edits to dataLines
		/// since the last call are picked up. Dictionary.Add throws ArgumentException on a
		/// duplicate key and ArgumentNullException on a null key, which stops the loop partway and
		/// leaves the sheet unlisted if it was not yet registered.
		/// </summary>
		public override void Register()
		{
			// Clearing first lets a repeat Register re-add the same keys without a duplicate-key
			// exception.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
			}
			// Contains compares references here, since the sheet type does not override Equals in
			// the shown code, so two sheets with identical data are listed separately.
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter++;
			}
		}
		/// <summary>
		/// Does nothing for a sheet that is not listed, so extra Unregister calls are harmless and
		/// the count never goes below 0.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				// Only the last outstanding registration actually removes the sheet; earlier ones
				// just lower the count.
				if (_refCounter > 1)
				{
					--_refCounter;
				}
				else
				{
					// Clearing the index means FindLocal on this instance returns null afterwards,
					// even if a caller still holds the sheet.
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		/// <summary>
		/// Returns the first match across registered sheets in registration order; null or empty
		/// ids and unknown keys both yield null.
		/// </summary>
		public static PrimarySheet.PrimaryRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) { return null; }

			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var d = s_SheetList[i].FindLocal(id);
				if (d != null)
				{
					return d;
				}
			}
			return null;
		}

		/// <summary>
		/// Sums per-sheet counts, so a key present in two registered sheets is counted twice
		/// although Find returns only one of them.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < PrimarySheet.s_SheetList.Count; i++)
			{
				num += PrimarySheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Lazy iterator: sheets and records are read as the caller advances, so a Register or
		/// Unregister during enumeration can change the result, and changing a dictionary being
		/// enumerated makes MoveNext throw InvalidOperationException. Records within one sheet come
		/// in dictionary order, which is not guaranteed to match dataLines.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<PrimarySheet.PrimaryRecord> GetRecords()
		{
			for (int i = 0; i < PrimarySheet.s_SheetList.Count; i++)
			{
				System.Collections.Generic.Dictionary<string, PrimarySheet.PrimaryRecord>.Enumerator enumerator = PrimarySheet.s_SheetList[i]._recordDic.GetEnumerator();
				while (enumerator.MoveNext())
				{
					yield return enumerator.Current.Value;
				}
			}
		}

		#endregion Database Accessor

		/// <summary>
		/// One serialized row; the serialized string fields are converted into long fields by init,
		/// so the GetTicks getters return 0 until init has run.
		/// </summary>
		[System.Serializable]
		public class PrimaryRecord
		{

			#region Symbol Definision
			private int _idHash;
			[UnityEngine.SerializeField]
			private string ma17f2eb82db3c14619580e7a046744a2;
			#endregion

			private long _ticks05;
			private long _ticks06;

			private long _ticks09;
			private long _ticks10;

			private long _ticks13;
			private long _ticks14;

			private long _ticks17;
			private long _ticks18;

			private long _ticks21;
			private long _ticks22;

			private long _ticks25;
			private long _ticks26;

			private long _ticks29;
			private long _ticks30;

			private long _ticks33;
			private long _ticks34;

			private long _ticks37;
			private long _ticks38;

			private long _ticks41;
			private long _ticks42;

			/// <summary>
			/// Called by Register before indexing. long.TryParse sets its output to 0 when the text
			/// is null, empty or not a valid integer, so a bad cell reads as 0 rather than
			/// throwing.
			/// </summary>
			public void init()
			{
				_idHash = GetHashCode();

				long.TryParse(mcd86a5cb3c4bc4f4d5bd01d8f1b9dd20, out _ticks05);
				long.TryParse(m5c8f5ee500898cba81e1d03c8fedba23, out _ticks06);

				long.TryParse(me3ac8536f44c808baa1fce2990fc872a, out _ticks09);
				long.TryParse(mfcbd657773bdddb0036cf92545400b82, out _ticks10);

				long.TryParse(m147fe8d272a2d458d8c836761b2d2ba4, out _ticks13);
				long.TryParse(m2340570610844d70d8b90b34ad8131d9, out _ticks14);

				long.TryParse(m7de2c149f842ab60ef4cf428cba91f97, out _ticks17);
				long.TryParse(m9a110bde366c08af6b408966a13a3d5b, out _ticks18);

				long.TryParse(m1ddc717aa7116cbca61544e54fd994ab, out _ticks21);
				long.TryParse(md809c4ff59edad031ae12cda853fe0e8, out _ticks22);

				long.TryParse(m252c632b45304b5d927e59eceb3a0174, out _ticks25);
				long.TryParse(m65ed30bfe73aa4c48720ab83864548f2, out _ticks26);
				
				long.TryParse(m1e85525cd47a01d2f09625cf16443bd7, out _ticks29);
				long.TryParse(m7c512aea605f9948727ae799175644b7, out _ticks30);

				long.TryParse(m93b14029e992f04a3d776ea0d63bba3e, out _ticks33);
				long.TryParse(m86dbb019126d04cf1d9b4a78e2e23024, out _ticks34);

				long.TryParse(m090b617472061e462e54261436740bba, out _ticks37);
				long.TryParse(mcf54b064ce62c2d70a6fd1307deaf47d, out _ticks38);

				long.TryParse(m9502856b99841144d4c5712b4298f425, out _ticks41);
				long.TryParse(m033d5ffd4dd0edbe23a31140ee1e101a, out _ticks42);
			}

			/// <summary>
			/// The dictionary key used by Register; it must be non-null and unique within the
			/// sheet.
			/// </summary>
			public string GetKey()
			{
				return ma17f2eb82db3c14619580e7a046744a2;
			}

			/// <summary>
			/// Changing the key after Register does not update _recordDic, so the record stays
			/// findable under its old key until the next Register.
			/// </summary>
			public void SetKey(string id)
			{
				ma17f2eb82db3c14619580e7a046744a2 = id;
			}


			public string GetText03() { return md4282930deeca5c6f4d74af74b01962a; }
			[UnityEngine.SerializeField]
			private string md4282930deeca5c6f4d74af74b01962a;
			public string GetText04() { return mf58eabaaf5f8c2ce076a7abe88cf345c; }
			[UnityEngine.SerializeField]
			private string mf58eabaaf5f8c2ce076a7abe88cf345c;

			/// <summary>
			/// Returns the parsed value from init, not the serialized string field declared just
			/// below.
			/// </summary>
			public long GetTicks05() { return _ticks05; }
			[UnityEngine.SerializeField]
			private string mcd86a5cb3c4bc4f4d5bd01d8f1b9dd20;
			public long GetTicks06() { return _ticks06; }
			[UnityEngine.SerializeField]
			private string m5c8f5ee500898cba81e1d03c8fedba23;
			/// <summary>
			/// Plain int fields are serialized directly and need no init step.
			/// </summary>
			public int GetNumber07() { return mcc6f29e24219880944d4ccc5b1f68a54; }
			[UnityEngine.SerializeField]
			private int mcc6f29e24219880944d4ccc5b1f68a54;
			public string GetText08() { return m47ea2bcdf5fb067fd0c0507e689ec814; }
			[UnityEngine.SerializeField]
			private string m47ea2bcdf5fb067fd0c0507e689ec814;

			public long GetTicks09() { return _ticks09; }
			[UnityEngine.SerializeField]
			private string me3ac8536f44c808baa1fce2990fc872a;
			public long GetTicks10() { return _ticks10; }
			[UnityEngine.SerializeField]
			private string mfcbd657773bdddb0036cf92545400b82;
			public int GetNumber11() { return m84375c8379cae1f1abf1cafbea6f7e73; }
			[UnityEngine.SerializeField]
			private int m84375c8379cae1f1abf1cafbea6f7e73;
			public string GetText12() { return m7a1194556c5befa148ef9190f7e6ba45; }
			[UnityEngine.SerializeField]
			private string m7a1194556c5befa148ef9190f7e6ba45;

			public long GetTicks13() { return _ticks13; }
			[UnityEngine.SerializeField]
			private string m147fe8d272a2d458d8c836761b2d2ba4;
			public long GetTicks14() { return _ticks14; }
			[UnityEngine.SerializeField]
			private string m2340570610844d70d8b90b34ad8131d9;
			public int GetNumber15() { return m848d5d92024f7aa554579db0194fe6b3; }
			[UnityEngine.SerializeField]
			private int m848d5d92024f7aa554579db0194fe6b3;
			public string GetText16() { return mee73067c7dbf965b6744fb6b90a74491; }
			[UnityEngine.SerializeField]
			private string mee73067c7dbf965b6744fb6b90a74491;

			public long GetTicks17() { return _ticks17; }
			[UnityEngine.SerializeField]
			private string m7de2c149f842ab60ef4cf428cba91f97;
			public long GetTicks18() { return _ticks18; }
			[UnityEngine.SerializeField]
			private string m9a110bde366c08af6b408966a13a3d5b;
			public int GetNumber19() { return md34920e406120452bc4955dbcc32d85c; }
			[UnityEngine.SerializeField]
			private int md34920e406120452bc4955dbcc32d85c;
			public string GetText20() { return m33eb2fb4adc5cc4365b86b6da9a0fc88; }
			[UnityEngine.SerializeField]
			private string m33eb2fb4adc5cc4365b86b6da9a0fc88;

			public long GetTicks21() { return _ticks21; }
			[UnityEngine.SerializeField]
			private string m1ddc717aa7116cbca61544e54fd994ab;
			public long GetTicks22() { return _ticks22; }
			[UnityEngine.SerializeField]
			private string md809c4ff59edad031ae12cda853fe0e8;
			public int GetNumber23() { return md12f40b55850fdfca24cd073e34f8857; }
			[UnityEngine.SerializeField]
			private int md12f40b55850fdfca24cd073e34f8857;
			public string GetText24() { return md64e472a70be97f1b208dba38bb741b6; }
			[UnityEngine.SerializeField]
			private string md64e472a70be97f1b208dba38bb741b6;

			public long GetTicks25() { return _ticks25; }
			[UnityEngine.SerializeField]
			private string m252c632b45304b5d927e59eceb3a0174;
			public long GetTicks26() { return _ticks26; }
			[UnityEngine.SerializeField]
			private string m65ed30bfe73aa4c48720ab83864548f2;
			public int GetNumber27() { return mb6c39471c46fe835c6226b94e2fb277b; }
			[UnityEngine.SerializeField]
			private int mb6c39471c46fe835c6226b94e2fb277b;
			public string GetText28() { return mabd1a9fc60cd0a4d13fd5a4e4d510b39; }
			[UnityEngine.SerializeField]
			private string mabd1a9fc60cd0a4d13fd5a4e4d510b39;

			public long GetTicks29() { return _ticks29; }
			[UnityEngine.SerializeField]
			private string m1e85525cd47a01d2f09625cf16443bd7;
			public long GetTicks30() { return _ticks30; }
			[UnityEngine.SerializeField]
			private string m7c512aea605f9948727ae799175644b7;
			public int GetNumber31() { return m064aa10cce95c00306de5f02bdf63209; }
			[UnityEngine.SerializeField]
			private int m064aa10cce95c00306de5f02bdf63209;
			public string GetText32() { return m51892711301d09d3439c2b191f78b09a; }
			[UnityEngine.SerializeField]
			private string m51892711301d09d3439c2b191f78b09a;

			public long GetTicks33() { return _ticks33; }
			[UnityEngine.SerializeField]
			private string m93b14029e992f04a3d776ea0d63bba3e;
			public long GetTicks34() { return _ticks34; }
			[UnityEngine.SerializeField]
			private string m86dbb019126d04cf1d9b4a78e2e23024;
			public int GetNumber35() { return m51ce677afceb34ac09ba4906dfd205c1; }
			[UnityEngine.SerializeField]
			private int m51ce677afceb34ac09ba4906dfd205c1;
			public string GetText36() { return mbb82fed77002f6ce4dbdfb206bf9546c; }
			[UnityEngine.SerializeField]
			private string mbb82fed77002f6ce4dbdfb206bf9546c;

			public long GetTicks37() { return _ticks37; }
			[UnityEngine.SerializeField]
			private string m090b617472061e462e54261436740bba;
			public long GetTicks38() { return _ticks38; }
			[UnityEngine.SerializeField]
			private string mcf54b064ce62c2d70a6fd1307deaf47d;
			public int GetNumber39() { return m4e75c5cd3bb0e750f61e8f89f930da7a; }
			[UnityEngine.SerializeField]
			private int m4e75c5cd3bb0e750f61e8f89f930da7a;
			public string GetText40() { return mf45266effbe27e95295b5940609568e7; }
			[UnityEngine.SerializeField]
			private string mf45266effbe27e95295b5940609568e7;

			public long GetTicks41() { return _ticks41; }
			[UnityEngine.SerializeField]
			private string m9502856b99841144d4c5712b4298f425;
			public long GetTicks42() { return _ticks42; }
			[UnityEngine.SerializeField]
			private string m033d5ffd4dd0edbe23a31140ee1e101a;
			public int GetNumber43() { return mb35eefd360a1952596edfe38a002af67; }
			[UnityEngine.SerializeField]
			private int mb35eefd360a1952596edfe38a002af67;
			public string GetText44() { return me08938e664f32e3172455acae16ebf4d; }
			[UnityEngine.SerializeField]
			private string me08938e664f32e3172455acae16ebf4d;
		}

		#region Data Reference accessor class
		/// <summary>
		/// Struct holding a key plus a cached lookup. Because it is a value type, calling GetData
		/// on a copy updates only that copy's cache, so the caller's stored value repeats the
		/// search next time.
		/// </summary>
		public struct PrimaryRecordRef
		{
			/// <summary>
			/// Starting the index at -1 together with a null cache makes the first GetData call
			/// search.
			/// </summary>
			public PrimaryRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			/// <summary>
			/// Searches again when nothing is cached or the pack index changed since the last
			/// lookup. A key that is not found leaves m_ds null, so every call repeats the search
			/// until a sheet with that key is registered; a default-constructed struct has a null
			/// id and always returns null.
			/// </summary>
			public PrimarySheet.PrimaryRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
				{
					m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
					m_ds = PrimarySheet.Find(m_id);
				}
				return m_ds;
			}

			private string m_id;
			private int m_dsPackIndex;
			private PrimarySheet.PrimaryRecord m_ds;
		}
		#endregion
	}

	/// <summary>
	/// Same registration and lookup scheme as PrimarySheet, with its own static list and counts
	/// kept apart from the other sheet types.
	/// </summary>
	[System.Serializable]
	public class SecondarySheet : DatasheetBase
	{

		public SecondarySheet.SecondaryRecord[] dataLines;

		#region Database Accessor
		/// <summary>
		/// Separate from PrimarySheet.s_SheetList because static fields belong to each class.
		/// </summary>
		static System.Collections.Generic.List<SecondarySheet> s_SheetList = new System.Collections.Generic.List<SecondarySheet>();
		private int _refCounter = 0;
		private System.Collections.Generic.Dictionary<string, SecondarySheet.SecondaryRecord> _recordDic = new System.Collections.Generic.Dictionary<string, SecondarySheet.SecondaryRecord>();
		public SecondarySheet.SecondaryRecord FindLocal(string id)
		{
			SecondarySheet.SecondaryRecord o = null;
			_recordDic.TryGetValue(id, out o);
			return o;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		/// <summary>
		/// Same rules as PrimarySheet.Register: the index is rebuilt on every call, and a duplicate
		/// or null key throws before the sheet is listed if it was new.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter++;
			}
		}
		/// <summary>
		/// Lowers the count; only the last matching call removes the sheet and clears its index.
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
		/// First match in registration order; null or empty ids return null without searching.
		/// </summary>
		public static SecondarySheet.SecondaryRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) { return null; }

			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var d = s_SheetList[i].FindLocal(id);
				if (d != null)
				{
					return d;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < SecondarySheet.s_SheetList.Count; i++)
			{
				num += SecondarySheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Lazy walk over all registered SecondarySheet records; do not register or unregister
		/// sheets while enumerating.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<SecondarySheet.SecondaryRecord> GetRecords()
		{
			for (int i = 0; i < SecondarySheet.s_SheetList.Count; i++)
			{
				System.Collections.Generic.Dictionary<string, SecondarySheet.SecondaryRecord>.Enumerator enumerator = SecondarySheet.s_SheetList[i]._recordDic.GetEnumerator();
				while (enumerator.MoveNext())
				{
					yield return enumerator.Current.Value;
				}
			}
		}

		#endregion Database Accessor

		/// <summary>
		/// Every field here is serialized directly, so init only records the hash code and no
		/// getter depends on it.
		/// </summary>
		[System.Serializable]
		public class SecondaryRecord
		{

			#region Symbol Definision
			private int _idHash;
			[UnityEngine.SerializeField]
			private string me256733e21b0615b17875e7c96eeb2a1;
			#endregion

			public void init()
			{
				_idHash = GetHashCode();
			}

			public string GetKey()
			{
				return me256733e21b0615b17875e7c96eeb2a1;
			}

			/// <summary>
			/// The new key takes effect in lookups only after the owning sheet registers again.
			/// </summary>
			public void SetKey(string id)
			{
				me256733e21b0615b17875e7c96eeb2a1 = id;
			}


			public int GetNumber02() { return mc61681f366f48f978f7c9b634bb5fc22; }
			[UnityEngine.SerializeField]
			private int mc61681f366f48f978f7c9b634bb5fc22;
			public float GetFloatValue03() { return m232b8902d2d23f265772b712bbf88aca; }
			[UnityEngine.SerializeField]
			private float m232b8902d2d23f265772b712bbf88aca;
			public string GetText04() { return m22d1c0466c31d0c9e3e0258ec87e2bf1; }
			[UnityEngine.SerializeField]
			private string m22d1c0466c31d0c9e3e0258ec87e2bf1;
		}

		#region Data Reference accessor class
		/// <summary>
		/// Cached reference, refreshed on a changed pack index or a missing record; copies of the
		/// struct keep separate caches.
		/// </summary>
		public struct SecondaryRecordRef
		{
			public SecondaryRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			/// <summary>
			/// A successful lookup is kept until the pack index changes, so records from a sheet
			/// unregistered in the meantime can still be returned.
			/// </summary>
			public SecondarySheet.SecondaryRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
				{
					m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
					m_ds = SecondarySheet.Find(m_id);
				}
				return m_ds;
			}

			private string m_id;
			private int m_dsPackIndex;
			private SecondarySheet.SecondaryRecord m_ds;
		}
		#endregion
	}

	/// <summary>
	/// Same registration and lookup scheme as the other two sheet types, for records made only of
	/// float and sbyte values.
	/// </summary>
	[System.Serializable]
	public class TertiarySheet : DatasheetBase
	{

		public TertiarySheet.TertiaryRecord[] dataLines;

		#region Database Accessor
		static System.Collections.Generic.List<TertiarySheet> s_SheetList = new System.Collections.Generic.List<TertiarySheet>();
		private int _refCounter = 0;
		private System.Collections.Generic.Dictionary<string, TertiarySheet.TertiaryRecord> _recordDic = new System.Collections.Generic.Dictionary<string, TertiarySheet.TertiaryRecord>();
		public TertiarySheet.TertiaryRecord FindLocal(string id)
		{
			TertiarySheet.TertiaryRecord o = null;
			_recordDic.TryGetValue(id, out o);
			return o;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		/// <summary>
		/// Rebuilds this sheet's index and counts registrations exactly as PrimarySheet.Register
		/// does.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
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
		/// Searches registered TertiarySheet instances in order and returns null for a null, empty
		/// or unknown id.
		/// </summary>
		public static TertiarySheet.TertiaryRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) { return null; }

			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var d = s_SheetList[i].FindLocal(id);
				if (d != null)
				{
					return d;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < TertiarySheet.s_SheetList.Count; i++)
			{
				num += TertiarySheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Yields records lazily from each registered sheet's dictionary; sheet order follows
		/// registration.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<TertiarySheet.TertiaryRecord> GetRecords()
		{
			for (int i = 0; i < TertiarySheet.s_SheetList.Count; i++)
			{
				System.Collections.Generic.Dictionary<string, TertiarySheet.TertiaryRecord>.Enumerator enumerator = TertiarySheet.s_SheetList[i]._recordDic.GetEnumerator();
				while (enumerator.MoveNext())
				{
					yield return enumerator.Current.Value;
				}
			}
		}

		#endregion Database Accessor

		/// <summary>
		/// Record whose value fields are all serialized directly; only the key needs to be set and
		/// unique for Register to succeed.
		/// </summary>
		[System.Serializable]
		public class TertiaryRecord
		{

			#region Symbol Definision
			private int _idHash;
			[UnityEngine.SerializeField]
			private string mc313a195df6da4afda7ba8de91e7e69d;
			#endregion

			public void init()
			{
				_idHash = GetHashCode();
			}

			public string GetKey()
			{
				return mc313a195df6da4afda7ba8de91e7e69d;
			}

			public void SetKey(string id)
			{
				mc313a195df6da4afda7ba8de91e7e69d = id;
			}


			public float GetFloatValue02() { return m2729f11067613052d0a191dbf9f94b34; }
			[UnityEngine.SerializeField]
			private float m2729f11067613052d0a191dbf9f94b34;
			public float GetFloatValue03() { return m7673b89da84b934363609866bbd50c92; }
			[UnityEngine.SerializeField]
			private float m7673b89da84b934363609866bbd50c92;
			public float GetFloatValue04() { return m317a64e29804ceb2f9e2c01778d5d9e1; }
			[UnityEngine.SerializeField]
			private float m317a64e29804ceb2f9e2c01778d5d9e1;
			public float GetFloatValue05() { return mbef3af60714b9893b61df1a1452bf20b; }
			[UnityEngine.SerializeField]
			private float mbef3af60714b9893b61df1a1452bf20b;
			public float GetFloatValue06() { return md656a1c1d9696b2475e4e2cffb28fd52; }
			[UnityEngine.SerializeField]
			private float md656a1c1d9696b2475e4e2cffb28fd52;
			public float GetFloatValue07() { return ma9ce4f5b118cbd3d76f4184d88bba72f; }
			[UnityEngine.SerializeField]
			private float ma9ce4f5b118cbd3d76f4184d88bba72f;
			/// <summary>
			/// Signed byte, so the stored value is limited to -128 through 127.
			/// </summary>
			public sbyte GetByteValue08() { return m87f6a4e11ffd551d567cd66e7e91db86; }
			[UnityEngine.SerializeField]
			private sbyte m87f6a4e11ffd551d567cd66e7e91db86;
		}

		#region Data Reference accessor class
		/// <summary>
		/// Cached reference into TertiarySheet; GetData behaves as in PrimaryRecordRef.
		/// </summary>
		public struct TertiaryRecordRef
		{
			public TertiaryRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			/// <summary>
			/// Re-runs TertiarySheet.Find when nothing is cached or Api.GetDsPackIndex returns a
			/// value different from the one stored at the last lookup.
			/// </summary>
			public TertiarySheet.TertiaryRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
				{
					m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
					m_ds = TertiarySheet.Find(m_id);
				}
				return m_ds;
			}

			private string m_id;
			private int m_dsPackIndex;
			private TertiarySheet.TertiaryRecord m_ds;
		}
		#endregion
	}
}
