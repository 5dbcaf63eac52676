/*
 * Indexes serialized item rows by their id string and lets every registered sheet instance be
 * searched as one pool. Register rebuilds a sheet's dictionary from dataLines and adds the sheet
 * to a shared static list. Unregister removes it once its reference count drops to one. The static
 * Find, GetRecordNum and GetRecords walk that list in registration order. ItemRef caches one
 * looked-up entry and repeats the lookup when the value from Api.GetDsPackIndex() changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class ItemSheet9 : DatasheetBase
    {
        /// <summary>
        /// Serialized rows; Register calls init on each one and keys it by GetId, so every row must
        /// have a distinct, non-null id.
        /// </summary>
        public ItemEntry[] dataLines;

        /// <summary>
        /// Number of Register calls not yet balanced by Unregister while this sheet is in
        /// s_SheetList.
        /// </summary>
        private int _refCounter;
        private Dictionary<string, ItemEntry> _recordDic = new Dictionary<string, ItemEntry>();

        /// <summary>
        /// Shared by all ItemSheet9 instances; its order decides which sheet answers first in the
        /// static lookups.
        /// </summary>
        static List<ItemSheet9> s_SheetList = new List<ItemSheet9>();

        /// <summary>
        /// 查找一项
        /// </summary>
        /// <param name="id"> 唯一标识 </param>
        /// <returns></returns>
        public ItemEntry find(string id)
        {
            // TryGetValue leaves record null on a miss, and a null id throws
            // ArgumentNullException, so the static Find filters null and empty ids before calling
            // here.
            _recordDic.TryGetValue(id, out var record);
            return record;
        }

        /// <summary>
        /// 数据条数
        /// </summary>
        /// <returns></returns>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            // Clearing first means a repeated Register rebuilds the index from the current
            // dataLines instead of failing on keys already present.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Add throws on a duplicate id within this sheet; rows before the duplicate stay
                // indexed, and the list and counter below are not updated.
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }

            // For example, Register twice gives a counter of 2, and Unregister twice then takes it
            // to 1 and then removes the sheet.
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
                // A sheet that was never registered is ignored; only the last balancing call
                // removes the sheet and empties its index.
                if (_refCounter > 1)
                {
                    _refCounter--;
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
        /// 查找一项 从所有加载的表中查找
        /// </summary>
        /// <param name="id"> 唯一标识 </param>
        /// <returns></returns>
        public static ItemEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // If two registered sheets share an id, the sheet registered earlier wins.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                ItemEntry reader = s_SheetList[i].find(id);
                if (reader != null)
                {
                    return reader;
                }
            }

            return null;
        }

        /// <summary>
        /// 数据条数
        /// </summary>
        /// <returns></returns>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Counts per sheet, so an id present in two sheets adds 2 to the total.
                num += s_SheetList[i].getRecordNum();
            }

            return num;
        }

        public static IEnumerable<ItemEntry> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // The enumeration is lazy; a Register or Unregister that changes this dictionary
                // mid-iteration makes the enumerator throw InvalidOperationException.
                foreach (var pair in s_SheetList[i]._recordDic)
                {
                    yield return pair.Value;
                }
            }
        }

        /// <summary>
        /// id 引用
        /// </summary>
        public struct ItemRef
        {
            private string m_id;
            /// <summary>
            /// Starts at -1, so the first GetData always performs a lookup.
            /// </summary>
            private int m_dsPackIndex;
            private ItemEntry m_ds;

            public ItemRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public ItemEntry GetData()
            {
                // Repeats the lookup when nothing is cached or the recorded index no longer
                // matches; being a struct, a copy updates only its own cache.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    // A miss stores null, so every later call looks up again until the id is
                    // found.
                    m_ds = Find(m_id);
                }

                return m_ds;
            }
        }

        [System.Serializable]
        public class ItemEntry
        {
		private int _hashCode;
		[SerializeField]
		private string m0572b409add89c0bfb9cae6e94320ebc;
		[SerializeField]
		private int mac473b9f60639bbc230d89e4c525b21c;
		[SerializeField]
		private int m4fb23d16495b6457e6b3f7da007daf5b;
		[SerializeField]
		private int m3d319e025181d1ee2a05a0c10ffd923f;
		[SerializeField]
		private string m964509186be59bb672e1eb7a1cb3df2a;
		[SerializeField]
		private int ma60a11ff3c968b6466312276f7c60559;
		[SerializeField]
		private string m213372632c783cc7094719b0002d3aa9;
		[SerializeField]
		private string m686306c7ea49bc1b87ab4e8a0d22f459;
		[SerializeField]
		private int m0e2196cec8d1b0f17ab3567f65399952;
		[SerializeField]
		private int[] mee668bc26be7eddb4d9eb44483a35f4a = new int[3];
		[SerializeField]
		private string[] me21988ed2d3a451592daeb68951880d7 = new string[3];
		[SerializeField]
		private string[] mbbea1d8e717c32df3d5c0da8b51699bf = new string[3];
		[SerializeField]
		private int[] m4575d86e353db5d4d82f97a54fc4123e = new int[3];
ushort getHash(int value)
        {
            return (ushort)(((value & 0xFFFF) + (value >> 0x10)) & 0xFFFF);
        }
        public void init() 
		{
			_hashCode = GetHashCode();
		}
		public string GetId()
		{
			return m0572b409add89c0bfb9cae6e94320ebc;
		}
		public void setid(string id_)
		{
			this.m0572b409add89c0bfb9cae6e94320ebc = id_;
		}
		public int GetIntValue1()
		{
			return mac473b9f60639bbc230d89e4c525b21c;
		}
		public int GetIntValue2()
		{
			return m4fb23d16495b6457e6b3f7da007daf5b;
		}
		public int GetIntValue3()
		{
			return m3d319e025181d1ee2a05a0c10ffd923f;
		}
		public string GetTextValue1()
		{
			return m964509186be59bb672e1eb7a1cb3df2a;
		}
		public int GetIntValue4()
		{
			return ma60a11ff3c968b6466312276f7c60559;
		}
		public string GetTextValue2()
		{
			return m213372632c783cc7094719b0002d3aa9;
		}
		public string GetTextValue3()
		{
			return m686306c7ea49bc1b87ab4e8a0d22f459;
		}
		public int GetIntValue5()
		{
			return m0e2196cec8d1b0f17ab3567f65399952;
		}
		public int GetIntValueAt0()
		{
			return GetIntValue(0);
		}
		public string GetTextValues1At0()
		{
			return GetTextValues1(0);
		}
		public string GetTextValues2At0()
		{
			return GetTextValues2(0);
		}
		public int GetIntValues2At0()
		{
			return GetIntValues2(0);
		}
		public int GetIntValueAt1()
		{
			return GetIntValue(1);
		}
		public string GetTextValues1At1()
		{
			return GetTextValues1(1);
		}
		public string GetTextValues2At1()
		{
			return GetTextValues2(1);
		}
		public int GetIntValues2At1()
		{
			return GetIntValues2(1);
		}
		public int GetIntValueAt2()
		{
			return GetIntValue(2);
		}
		public string GetTextValues1At2()
		{
			return GetTextValues1(2);
		}
		public string GetTextValues2At2()
		{
			return GetTextValues2(2);
		}
		public int GetIntValues2At2()
		{
			return GetIntValues2(2);
		}
		public int GetIntValue(int index)
		{
			// Out-of-range indexes return 0, so a caller cannot tell a missing slot from a stored
			// zero.
			if (index < 0 || index >= mee668bc26be7eddb4d9eb44483a35f4a.Length)
				return 0;
			
			return mee668bc26be7eddb4d9eb44483a35f4a[index];
		}
		public int CountIntValues()
		{
			// This is the array's current length, which may differ from the initial 3 once
			// serialized data replaces the array.
			return mee668bc26be7eddb4d9eb44483a35f4a.Length;
		}
		public string GetTextValues1(int index)
		{
			// An in-range slot that was never filled is null from new string[3], so index 0 may
			// give null while index 5 gives string.Empty.
			if (index < 0 || index >= me21988ed2d3a451592daeb68951880d7.Length)
				return string.Empty;
			
			return me21988ed2d3a451592daeb68951880d7[index];
		}
		public int CountTextValues1()
		{
			return me21988ed2d3a451592daeb68951880d7.Length;
		}
		public string GetTextValues2(int index)
		{
			if (index < 0 || index >= mbbea1d8e717c32df3d5c0da8b51699bf.Length)
				return string.Empty;
			
			return mbbea1d8e717c32df3d5c0da8b51699bf[index];
		}
		public int CountTextValues2()
		{
			return mbbea1d8e717c32df3d5c0da8b51699bf.Length;
		}
		public int GetIntValues2(int index)
		{
			// Same bounds rule as GetIntValue: an index outside the array gives 0.
			if (index < 0 || index >= m4575d86e353db5d4d82f97a54fc4123e.Length)
				return 0;
			
			return m4575d86e353db5d4d82f97a54fc4123e[index];
		}
		public int CountIntValues2()
		{
			return m4575d86e353db5d4d82f97a54fc4123e.Length;
		}
        }
    }
}
