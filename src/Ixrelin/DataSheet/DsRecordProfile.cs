/*
 * Holds four kinds of data sheets whose rows are edited as serialized arrays and then looked up by
 * string id at run time. Each sheet's Register runs Initialize on each row and indexes the rows in
 * a per-instance dictionary. It then adds the sheet to a static list shared by all instances of
 * that sheet type, keeping a reference count. The static Find, GetRecordNum and GetRecords methods
 * search or walk every registered sheet of that type in registration order. The nested Ref structs
 * cache one Find result until the value from Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class StatSheet3 : DatasheetBase
	{
		/// <summary>
		/// One serialized row; only the fields marked SerializeField are stored, while _hash is
		/// filled in at run time by Initialize.
		/// </summary>
		[Serializable]
		public class StatRecord
		{
			private int _hash;
			[SerializeField]private string _id;
			[SerializeField]private float _power;
			[SerializeField]private float _armor;
			[SerializeField]private float _speed;
			[SerializeField]private float _range;
			[SerializeField]private float _weight;

			/// <summary>
			/// The sum of the low and high 16 bits is masked to 16 bits, since + binds tighter than
			/// &amp;. For example, 0x00030005 gives 5 + 3 = 8. For -1, the arithmetic shift gives
			/// -1, so 0xFFFF - 1 = 0xFFFE.
			/// </summary>
			private ushort getHash(int value)
			{
				return (ushort) ((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			/// <summary>
			/// Register calls this on each row before indexing it.
			/// </summary>
			public void Initialize()
			{
				_hash = GetHashCode();
			}

			public string GetRecordId()
			{
				return _id;
			}
			public void SetRecordId(string id)
			{
				_id = id;
			}
			public float GetPower()
			{
				return _power;
			}
			public float GetArmor()
			{
				return _armor;
			}
			public float GetSpeed()
			{
				return _speed;
			}
			public float GetRange()
			{
				return _range;
			}
			public float GetWeight()
			{
				return _weight;
			}
		}
		/// <summary>
		/// Rows as serialized; Register reads every entry, so the array and its elements must be
		/// non-null when it runs.
		/// </summary>
		public StatRecord[] dataLines;

		/// <summary>
		/// Lazily resolves an id through the static Find and keeps the result. A Ref built with the
		/// default constructor has a null id, so GetData returns null.
		/// </summary>
		public struct StatRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			StatRecord m_ds;

			public StatRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public StatRecord GetData()
			{
				// A lookup is repeated when nothing was found yet, so a missing id is retried on
				// every call, or when Api.GetDsPackIndex returns a value other than the cached
				// one. The constructor's -1 only forces the first comparison to fail if that call
				// never returns -1.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		/// <summary>
		/// Counts Register calls not yet matched by Unregister; the sheet leaves the static list
		/// only when this would drop below 1.
		/// </summary>
		int _refCounter = 0;
		/// <summary>
		/// Id-to-row index for this sheet alone, rebuilt on every Register and emptied when the
		/// last registration is released.
		/// </summary>
		Dictionary<string, StatRecord> _recordDic = new Dictionary<string, StatRecord>();

		/// <summary>
		/// Shared by all StatSheet3 instances. Its order decides which sheet wins when the same id
		/// appears in more than one sheet.
		/// </summary>
		private static List<StatSheet3> s_SheetList = new List<StatSheet3>(); 

		/// <summary>
		/// Returns null for an unknown id; a null id makes Dictionary.TryGetValue throw, which the
		/// static Find avoids by checking first.
		/// </summary>
		public StatRecord FindRecord(string id)
		{
			StatRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}


		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		/// <summary>
		/// Registering an already listed sheet rebuilds its index from dataLines again and only
		/// raises the counter. It does not add the sheet to the list a second time.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (var i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].Initialize();
				// Dictionary.Add throws on a duplicate or null id, and rows already added stay
				// indexed while the sheet is not yet listed.
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}

		/// <summary>
		/// Does nothing for a sheet that is not listed. Two Register calls therefore need two
		/// Unregister calls before the rows disappear from Find.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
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
		/// Returns the row from the earliest registered sheet that has the id, or null for a null
		/// or empty id or no match.
		/// </summary>
		public static StatRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Sums the dictionary sizes, so an id present in two sheets is counted twice even though
		/// Find returns only one of them.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
	
		/// <summary>
		/// Lazy iterator: sheets are read only as the caller advances. Registering or unregistering
		/// during the loop changes what is yielded. Clearing a dictionary that is being enumerated
		/// throws.
		/// </summary>
		public static IEnumerable<StatRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var it in s_SheetList[i]._recordDic)
				{
					yield return it.Value;
				}
			}
		}
	}
	/// <summary>
	/// Same register, reference-count and lookup scheme as StatSheet3, over rows of item text
	/// fields and a level.
	/// </summary>
	[Serializable]
	public class ItemSheet5 : DatasheetBase
	{
		[Serializable]
		public class ItemRecord
		{
			private int _hash;
			[SerializeField]private string _id;
			[SerializeField]private int _level;
			[SerializeField]private string _title;
			[SerializeField]private string _description;
			[SerializeField]private string _iconPath;
			[SerializeField]private string _tooltip;
			[SerializeField]private string _category;
			[SerializeField]private string _notes;

			private ushort getHash(int value)
			{
				return (ushort) ((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			public void Initialize()
			{
				_hash = GetHashCode();
			}

			public string GetRecordId()
			{
				return _id;
			}
			public void SetRecordId(string id)
			{
				_id = id;
			}
			public int GetLevel()
			{
				return _level;
			}
			public string GetTitle()
			{
				return _title;
			}
			public string GetDescription()
			{
				return _description;
			}
			public string GetIconPath()
			{
				return _iconPath;
			}
			public string GetTooltip()
			{
				return _tooltip;
			}
			public string GetCategory()
			{
				return _category;
			}
			public string GetNotes()
			{
				return _notes;
			}
		}
		public ItemRecord[] dataLines;

		/// <summary>
		/// Being a struct, GetData updates the cache only in the copy it is called on. A Ref read
		/// from a readonly field or passed by value looks the row up again on each call.
		/// </summary>
		public struct ItemRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			ItemRecord m_ds;

			public ItemRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public ItemRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		int _refCounter = 0;
		Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();

		private static List<ItemSheet5> s_SheetList = new List<ItemSheet5>(); 

		public ItemRecord FindRecord(string id)
		{
			ItemRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}


		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			_recordDic.Clear();
			for (var i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].Initialize();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}

		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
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
		/// Same first-match search as StatSheet3.Find, but over the separate static list of
		/// ItemSheet5 instances.
		/// </summary>
		public static ItemRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
	
		public static IEnumerable<ItemRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var it in s_SheetList[i]._recordDic)
				{
					yield return it.Value;
				}
			}
		}
	}
	/// <summary>
	/// Same scheme again; its rows store two string fields that Initialize also converts to long
	/// values.
	/// </summary>
	[Serializable]
	public class LongValueSheet : DatasheetBase
	{
		[Serializable]
		public class LongValueRecord
		{
			private int _hash;
			[SerializeField]private string _id;
			[SerializeField]private string _name;
			[SerializeField]private string _text;
			[SerializeField]private string _timestamp;
			[SerializeField]private string _duration;
			[SerializeField]private string _comment;
			/// <summary>
			/// Not serialized: these hold 0 until Initialize has run, so the Get methods return 0
			/// before Register.
			/// </summary>
			private long _timestampTicks;
			private long _durationTicks;

			private ushort getHash(int value)
			{
				return (ushort) ((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			public void Initialize()
			{
				_hash = GetHashCode();
				// A failed parse leaves 0. For example, "1200" gives 1200, while "abc", an empty
				// string or null gives 0.
				long.TryParse(_timestamp, out _timestampTicks);
				long.TryParse(_duration, out _durationTicks);
			}

			public string GetRecordId()
			{
				return _id;
			}
			public void SetRecordId(string id)
			{
				_id = id;
			}
			public string GetName()
			{
				return _name;
			}
			public string GetText()
			{
				return _text;
			}
			public long GetTimestampTicks()
			{
				return _timestampTicks;
			}
			public long GetDurationTicks()
			{
				return _durationTicks;
			}
			public string GetComment()
			{
				return _comment;
			}
		}
		public LongValueRecord[] dataLines;

		public struct LongValueRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			LongValueRecord m_ds;

			public LongValueRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public LongValueRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		int _refCounter = 0;
		Dictionary<string, LongValueRecord> _recordDic = new Dictionary<string, LongValueRecord>();

		private static List<LongValueSheet> s_SheetList = new List<LongValueSheet>(); 

		public LongValueRecord FindRecord(string id)
		{
			LongValueRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}


		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			_recordDic.Clear();
			for (var i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].Initialize();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}

		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public static LongValueRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
	
		public static IEnumerable<LongValueRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var it in s_SheetList[i]._recordDic)
				{
					yield return it.Value;
				}
			}
		}
	}
	/// <summary>
	/// Smallest variant of the same scheme, mapping an id to a single label string.
	/// </summary>
	[Serializable]
	public class NameSheet : DatasheetBase
	{
		[Serializable]
		public class NameRecord
		{
			private int _hash;
			[SerializeField]private string _id;
			[SerializeField]private string _label;

			private ushort getHash(int value)
			{
				return (ushort) ((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			public void Initialize()
			{
				_hash = GetHashCode();
			}

			public string GetRecordId()
			{
				return _id;
			}
			public void SetRecordId(string id)
			{
				_id = id;
			}
			public string GetLabel()
			{
				return _label;
			}
		}
		public NameRecord[] dataLines;

		public struct NameRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			NameRecord m_ds;

			public NameRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public NameRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		int _refCounter = 0;
		Dictionary<string, NameRecord> _recordDic = new Dictionary<string, NameRecord>();

		private static List<NameSheet> s_SheetList = new List<NameSheet>(); 

		public NameRecord FindRecord(string id)
		{
			NameRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}


		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			_recordDic.Clear();
			for (var i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].Initialize();
				// Each id must be unique within this sheet; a duplicate makes Add throw partway
				// through Register.
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}

		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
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
		/// Ids that are null or empty never reach FindRecord, so they return null instead of
		/// throwing.
		/// </summary>
		public static NameRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				var ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
	
		/// <summary>
		/// Yields rows in the order of the sheet list, then in each dictionary's own enumeration
		/// order, which is not guaranteed to match dataLines.
		/// </summary>
		public static IEnumerable<NameRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var it in s_SheetList[i]._recordDic)
				{
					yield return it.Value;
				}
			}
		}
	}
}
