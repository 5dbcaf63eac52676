/*
 * Holds four serializable sheet classes, each indexing an array of rows by string id and exposing
 * them through static lookups over every registered sheet of that type. Register rebuilds a
 * sheet's id dictionary from dataLines and adds the sheet to a per-type static list, counting
 * repeat registrations. Unregister counts down and drops the sheet and clears its dictionary only
 * on the last one. Static Find, GetRecordNum and GetRecords walk that list in registration order,
 * so rows are reachable only between Register and the final Unregister. Each nested Ref struct
 * caches a Find result and refreshes it whenever Api.GetDsPackIndex returns a new value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Ionic.Zlib;
using UnityEngine.Serialization;

namespace Ixrelin.DataSheet
{
	[System.Serializable]
	public class BasicRecordSheet : DatasheetBase
	{
		/// <summary>
		/// Lazy handle to one record by id; because it is a struct, the cached record and index
		/// live in whichever copy GetData is called on, so a copy taken before the first call never
		/// sees the cache.
		/// </summary>
		public struct BasicRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private BasicRecord m_ds;
			
			public BasicRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1; 
				m_ds = null;
			}
			
			/// <summary>
			/// Looks the id up again when nothing is cached or the pack index has changed since the
			/// last lookup; starting m_dsPackIndex at -1 together with the null check forces a
			/// lookup on the first call. An id that finds nothing leaves m_ds null, so every later
			/// call searches again.
			/// </summary>
			public BasicRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = BasicRecordSheet.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[System.Serializable]
		public class BasicRecord
		{
			private int _hash; // hash
			
			[UnityEngine.SerializeField, FormerlySerializedAs("m7f491287f97c032a7f58ff8d1e9178bd")] private string id;
			[UnityEngine.SerializeField, FormerlySerializedAs("madbd6a754de0f2e74a391a61344249eb")] private string stringValue1;
			[UnityEngine.SerializeField, FormerlySerializedAs("m15e3ac0766dcdf04d88a45ce4c6f9cb8")] private int intValue;
			[UnityEngine.SerializeField, FormerlySerializedAs("md51b90ea610e31205bac73d3564b0413")] private string stringValue2;


			/// <summary>
			/// Called by Register on each row before the row is indexed; stores this object's hash
			/// code in _hash.
			/// </summary>
			public void init()
			{
				_hash = GetHashCode();
			}
			
			public string getId ()
			{
				return id;
			}
			
			public void setId(string id)
			{
				this.id = id;
			}
			
			public string GetStringValue1 ()
			{
				return stringValue1;
			}
			
			public int GetIntValue ()
			{
				return intValue;
			}
			
			public string getStringValue2 ()
			{
				return stringValue2;
			}
}
		
		public BasicRecord[] dataLines;
		private int _refCounter;
		
		/// <summary>
		/// Built from dataLines by Register and emptied by the final Unregister; find reads only
		/// this, never dataLines directly.
		/// </summary>
		private Dictionary<string, BasicRecord> _recordDic = new Dictionary<string, BasicRecord>();
		
		public BasicRecordSheet()
		{
		}
		
		private static List<BasicRecordSheet> s_SheetList = new List<BasicRecordSheet>();
		
		/// <summary>
		/// Returns null when the id is absent; a null id throws ArgumentNullException from the
		/// dictionary, which the static Find avoids by checking first.
		/// </summary>
		public BasicRecord find(string id)
		{
			BasicRecord ds;
			_recordDic.TryGetValue(id, out ds);
			return ds;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		/// <summary>
		/// Clears and refills the dictionary on every call, so edits to dataLines show up after a
		/// repeat Register. Dictionary.Add throws on a duplicate or null id, leaving the dictionary
		/// partly filled and the sheet not added to the list.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].getId (), dataLines[i]);
			}
			
			// The first registration sets the count to 1; each later one adds 1, so two Register
			// calls need two Unregister calls before the sheet leaves the list.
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
		/// Does nothing for a sheet that is not in the list. Example: after three Register calls
		/// the count is 3, and the third Unregister finds it at 1, removes the sheet and clears its
		/// rows.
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
		/// Null or empty ids return null without searching. Otherwise sheets are tried in the order
		/// they were first registered, so if two sheets hold the same id, the earlier one's record
		/// wins.
		/// </summary>
		public static BasicRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				var result = s_SheetList[i].find(id);
				if (result != null)
				{
					return result;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Adds the dictionary sizes of all registered sheets; an id held by two sheets is counted
		/// twice, although Find can return only one of them.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			
			return num;
		}

		/// <summary>
		/// Yields lazily, reading the list at each step; registering or unregistering a sheet of
		/// this type while enumerating makes the dictionary enumerator throw
		/// InvalidOperationException.
		/// </summary>
		public static IEnumerable<BasicRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var entry in s_SheetList[i]._recordDic)
				{
					yield return entry.Value;
				}
			}
		}
	}
	[System.Serializable]
	public class ArrayRecordSheet : DatasheetBase
	{
		public struct ArrayRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private ArrayRecord m_ds;
			
			public ArrayRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1; 
				m_ds = null;
			}
			
			/// <summary>
			/// Same caching rule as BasicRecordRef.GetData, but it searches the registered
			/// ArrayRecordSheet instances.
			/// </summary>
			public ArrayRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = ArrayRecordSheet.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[System.Serializable]
		public class ArrayRecord
		{
			private int _hash; // hash
			
			[UnityEngine.SerializeField, FormerlySerializedAs("m58c2f4ab58bc969a27f75b9bf485fb3f")] private string id;
			[UnityEngine.SerializeField, FormerlySerializedAs("m31755a91ecd1822e3c37368081ef8f64")] private string stringValue1;
			[UnityEngine.SerializeField, FormerlySerializedAs("mec8fc3fa879f153132bd2f512d4c788d")] private string stringValue2;
			/// <summary>
			/// The four-slot default applies only when the object is built in code; deserialized
			/// data can replace the array with one of any length, which is why the getters check
			/// bounds.
			/// </summary>
			[UnityEngine.SerializeField, FormerlySerializedAs("me5ef87be11624f7e32bacb72ac14e2c2")] private string[] primaryTexts = new string[4];
			[UnityEngine.SerializeField, FormerlySerializedAs("mbca6d2d261a5902cdeed0f15091dbc55")] private string[] secondaryTexts = new string[4];
			[UnityEngine.SerializeField] private string messageText;


			public void init()
			{
				_hash = GetHashCode();
			}
			
			public string getId ()
			{
				return id;
			}
			
			public void setId(string id)
			{
				this.id = id;
			}
			
			public string getPrimaryText0 ()
			{
				return getPrimaryText (0);
			}
			
			public string getSecondaryText0 ()
			{
				return getSecondaryText (0);
			}
			
			public string getPrimaryText1 ()
			{
				return getPrimaryText (1);
			}
			
			public string getSecondaryText1 ()
			{
				return getSecondaryText (1);
			}
			
			public string getPrimaryText2 ()
			{
				return getPrimaryText (2);
			}
			
			public string getSecondaryText2 ()
			{
				return getSecondaryText (2);
			}
			
			public string getPrimaryText3 ()
			{
				return getPrimaryText (3);
			}
			
			public string getSecondaryText3 ()
			{
				return getSecondaryText (3);
			}
			
			public string getStringValue1 ()
			{
				return stringValue1;
			}
			
			public string getStringValue2 ()
			{
				return stringValue2;
			}
			
			/// <summary>
			/// Out-of-range indices return string.Empty instead of throwing. Example: with four
			/// entries, index 4 or -1 gives "", while a null slot inside the range is returned as
			/// null.
			/// </summary>
			public string getPrimaryText (int index)
			{
				if (index < 0 || index >= primaryTexts.Length)
				{
					return string.Empty;
				}
				return primaryTexts[index];
			}
			
			/// <summary>
			/// Reports the array's actual length, not the four slots of the field's initializer.
			/// </summary>
			public int countPrimaryTexts()
			{
				return primaryTexts.Length;
			}
			
			public string getSecondaryText (int index)
			{
				if (index < 0 || index >= secondaryTexts.Length)
				{
					return string.Empty;
				}
				return secondaryTexts[index];
			}
			
			public int countSecondaryTexts()
			{
				return secondaryTexts.Length;
			}

			// An entry table: its name, and one row per job with the job and its management id.
			// Without an entry name the first row names the only job, and the message is shown
			// when a deck does not match it.
			public string GetEntryName() { return stringValue1; }
			/// <summary>
			/// Same as GetJobName(0), so it yields string.Empty if primaryTexts is empty.
			/// </summary>
			public string GetJobName() { return getPrimaryText(0); }
			public string GetJobName(int index) { return getPrimaryText(index); }
			/// <summary>
			/// Reads secondaryTexts by the same index as GetJobName, but GetCount counts only
			/// primaryTexts; if secondaryTexts is shorter, the missing rows come back as
			/// string.Empty.
			/// </summary>
			public string GetManagementId(int index) { return getSecondaryText(index); }
			public int GetCount() { return countPrimaryTexts(); }
			public string GetMessageTitle() { return stringValue2; }
			public string GetMessageText() { return messageText; }
}
		
		public ArrayRecord[] dataLines;
		private int _refCounter;
		
		/// <summary>
		/// Keyed by getId of each row; must stay in step with dataLines only through Register.
		/// </summary>
		private Dictionary<string, ArrayRecord> _recordDic = new Dictionary<string, ArrayRecord>();
		
		public ArrayRecordSheet()
		{
		}
		
		private static List<ArrayRecordSheet> s_SheetList = new List<ArrayRecordSheet>();
		
		public ArrayRecord find(string id)
		{
			ArrayRecord ds;
			_recordDic.TryGetValue(id, out ds);
			return ds;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		/// <summary>
		/// Same registration rule as BasicRecordSheet.Register: it rebuilds the dictionary, throws
		/// on a duplicate or null id, and counts repeat calls.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].getId (), dataLines[i]);
			}
			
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
		/// Only the call that finds the count at 1 or below removes the sheet from the list and
		/// empties its dictionary.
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
		/// First match in registration order; null or empty ids short-circuit to null.
		/// </summary>
		public static ArrayRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				var result = s_SheetList[i].find(id);
				if (result != null)
				{
					return result;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Sums per-sheet counts; an id found in two sheets counts twice.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			
			return num;
		}

		/// <summary>
		/// Lazy; changing registrations of this type while enumerating makes the dictionary
		/// enumerator throw.
		/// </summary>
		public static IEnumerable<ArrayRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var entry in s_SheetList[i]._recordDic)
				{
					yield return entry.Value;
				}
			}
		}
	}
	[System.Serializable]
	public class MixedRecordSheet2 : DatasheetBase
	{
		public struct MixedRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private MixedRecord m_ds;
			
			public MixedRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1; 
				m_ds = null;
			}
			
			/// <summary>
			/// Refreshes from MixedRecordSheet2.Find when nothing is cached or the pack index has
			/// moved.
			/// </summary>
			public MixedRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = MixedRecordSheet2.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[System.Serializable]
		public class MixedRecord
		{
			private int _hash; // hash
			
			[UnityEngine.SerializeField, FormerlySerializedAs("m39314c340ebdd2caeeb19bc147863348")] private string id;
			[UnityEngine.SerializeField, FormerlySerializedAs("m79678b45a531950201822c442e71a3a7")] private int intValue1;
			[UnityEngine.SerializeField, FormerlySerializedAs("m5cafbf52ea7da90132068270c9be3bd1")] private string stringValue1;
			[UnityEngine.SerializeField, FormerlySerializedAs("m3c9f80c23381c99ae638976adde45f11")] private string stringValue2;
			[UnityEngine.SerializeField, FormerlySerializedAs("mf28ba4da3a3945b76a07ea7f7647ff6a")] private string stringValue3;
			[UnityEngine.SerializeField, FormerlySerializedAs("mfd1ed86ea8e2c6a45910cf4072d8e337")] private int intValue2;
			[UnityEngine.SerializeField, FormerlySerializedAs("m5089572527ae76cd89033ff879af8b82")] private string stringValue4;


			/// <summary>
			/// Caches the object hash in _hash; Register calls it before indexing the row.
			/// </summary>
			public void init()
			{
				_hash = GetHashCode();
			}
			
			public string getId ()
			{
				return id;
			}
			
			public void setId(string id)
			{
				this.id = id;
			}
			
			public int getIntValue1 ()
			{
				return intValue1;
			}
			
			public string getStringValue1 ()
			{
				return stringValue1;
			}
			
			public string getStringValue2 ()
			{
				return stringValue2;
			}
			
			public string getStringValue3 ()
			{
				return stringValue3;
			}
			
			public int getIntValue2 ()
			{
				return intValue2;
			}
			
			public string getStringValue4 ()
			{
				return stringValue4;
			}
}
		
		public MixedRecord[] dataLines;
		private int _refCounter;
		
		private Dictionary<string, MixedRecord> _recordDic = new Dictionary<string, MixedRecord>();
		
		public MixedRecordSheet2()
		{
		}
		
		private static List<MixedRecordSheet2> s_SheetList = new List<MixedRecordSheet2>();
		
		public MixedRecord find(string id)
		{
			MixedRecord ds;
			_recordDic.TryGetValue(id, out ds);
			return ds;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		/// <summary>
		/// Rebuilds the id dictionary and bumps the registration count as in the other sheets; a
		/// null dataLines throws NullReferenceException before the sheet is listed.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].getId (), dataLines[i]);
			}
			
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
		/// Removal happens only when the count is at most 1, which also resets it to 0 so a later
		/// Register starts again at 1.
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
		/// Returns the first record found by walking the static list in registration order.
		/// </summary>
		public static MixedRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				var result = s_SheetList[i].find(id);
				if (result != null)
				{
					return result;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Total over registered sheets of this type; 0 when none are registered.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			
			return num;
		}

		/// <summary>
		/// Lazy iteration over each registered sheet's dictionary in list order.
		/// </summary>
		public static IEnumerable<MixedRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var entry in s_SheetList[i]._recordDic)
				{
					yield return entry.Value;
				}
			}
		}
	}
	[System.Serializable]
	public class NumericRecordSheet : DatasheetBase
	{
		public struct NumericRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private NumericRecord m_ds;
			
			public NumericRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1; 
				m_ds = null;
			}
			
			/// <summary>
			/// Refreshes from NumericRecordSheet.Find when nothing is cached or the pack index
			/// differs.
			/// </summary>
			public NumericRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = NumericRecordSheet.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[System.Serializable]
		public class NumericRecord
		{
			private int _hash; // hash
			
			[UnityEngine.SerializeField, FormerlySerializedAs("me204942dee7ab7419a9f96d0d0a6dfaa")] private string id;
			[UnityEngine.SerializeField, FormerlySerializedAs("m68e715a62f86856188996d2281d4b8fe")] private int intValue1;
			[UnityEngine.SerializeField, FormerlySerializedAs("m61a00791a51973d151bcd9636ca69863")] private int intValue2;
			/// <summary>
			/// Deserialized as a short, so its range is -32768 to 32767; GetStaminaMax returns it
			/// unchanged.
			/// </summary>
			[UnityEngine.SerializeField, FormerlySerializedAs("m411be22e04f7824d3ca703ca715077a6")] private short shortValue;
			/// <summary>
			/// Signed byte, range -128 to 127; GetCardSetNum returns it as is.
			/// </summary>
			[UnityEngine.SerializeField, FormerlySerializedAs("mff6e2cc39fa731b37b94e7d86c3df565")] private sbyte sbyteValue;
			[UnityEngine.SerializeField, FormerlySerializedAs("m22983df9ae5960d8979d38e239ae7c4c")] private float floatValue;


			public void init()
			{
				_hash = GetHashCode();
			}
			
			public string getId ()
			{
				return id;
			}
			
			public void setId(string id)
			{
				this.id = id;
			}
			
			/// <summary>
			/// Returns intValue1; GetNextExperience returns intValue2 in the same way.
			/// </summary>
			public int GetTotalExperience ()
			{
				return intValue1;
			}
			
			public int GetNextExperience ()
			{
				return intValue2;
			}
			
			public short GetStaminaMax ()
			{
				return shortValue;
			}
			
			public sbyte GetCardSetNum ()
			{
				return sbyteValue;
			}
			
			public float GetCardExp ()
			{
				return floatValue;
			}
}
		
		public NumericRecord[] dataLines;
		private int _refCounter;
		
		private Dictionary<string, NumericRecord> _recordDic = new Dictionary<string, NumericRecord>();
		
		public NumericRecordSheet()
		{
		}
		
		private static List<NumericRecordSheet> s_SheetList = new List<NumericRecordSheet>();
		
		public NumericRecord find(string id)
		{
			NumericRecord ds;
			_recordDic.TryGetValue(id, out ds);
			return ds;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		/// <summary>
		/// Same rebuild-and-count registration as the other sheets; duplicate or null ids make
		/// Dictionary.Add throw.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].getId (), dataLines[i]);
			}
			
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
		/// Only the last balancing call removes the sheet and clears its rows; extra calls on an
		/// unlisted sheet do nothing.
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
		/// Null or empty ids return null; otherwise the earliest registered sheet holding the id
		/// supplies the record.
		/// </summary>
		public static NumericRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				var result = s_SheetList[i].find(id);
				if (result != null)
				{
					return result;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Sum of dictionary sizes across registered NumericRecordSheet instances.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			
			return num;
		}

		/// <summary>
		/// Lazy; re-registering or unregistering during enumeration makes the dictionary enumerator
		/// throw InvalidOperationException.
		/// </summary>
		public static IEnumerable<NumericRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var entry in s_SheetList[i]._recordDic)
				{
					yield return entry.Value;
				}
			}
		}
	}
}
