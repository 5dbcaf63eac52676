/*
 * Keeps unit records (text fields, a grade, a category and six short stats) and makes them
 * findable by key across all registered UnitSheet instances. A record's init sets a seed from the
 * record's GetHashCode and stores a 16-bit fingerprint of every stat. Each stat getter recomputes
 * its fingerprint and returns 0 when it no longer matches. Register calls init on every row while
 * building this sheet's dictionary and adds the sheet to a static, reference-counted list; static
 * Find and UnitRef search that list in registration order.
 */
#pragma warning disable 0414
#pragma warning disable 0219
using System;
using UnityEngine;
using System.Collections.Generic;
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class UnitSheet : DatasheetBase
    {
        [Serializable]
        public class UnitRecord
        {
            [SerializeField] private string ma1176753aa2fa4b1ffa332665ba066de;
            [SerializeField] private string md8db3decb109cf5a5a88fc35f70d8ddd;
            [SerializeField] private string m1aa4e044df5c287e6b1c4d191f99b5f0;
            [SerializeField] private string m46e58395316a4ec5cbc7b8708aaedc4c;
            /// <summary>
            /// Read by GetGrade; as an sbyte it ranges from -128 to 127.
            /// </summary>
            [SerializeField] private sbyte m9d901201feaf78f4dd6e658f7250e45e;
            [SerializeField] private string mb90cea7d8359cde8957dee5f2ebd6382;
            [SerializeField] private short mddf7e7f691cb86a5eb28a6fff5c6a0fb;
            [SerializeField] private short m9f231f1135df1efa4bfb74d710c36981;
            [SerializeField] private short m8aa43cb4cf4cb67111b723931514c832;
            [SerializeField] private short m680ce2c55d530c5e8f3c62908df0f320;
            [SerializeField] private short m0d8eac7a24987c33e9c315384937f4e5;
            [SerializeField] private short md502b4d9d9a2bee536d5ecf9b9fb10d7;
            
            /// <summary>
            /// Fingerprints written by init, one per stat; each is compared only inside its
            /// matching getter.
            /// </summary>
            private ushort _strengthHash;
            private ushort _agilityHash;
            private ushort _intellectHash;
            private ushort _staminaHash;
            private ushort _armorHash;
            private ushort _speedHash;
            /// <summary>
            /// Multiplier mixed into every fingerprint; before init runs it is 0, so every product
            /// and every fingerprint is 0 and the getters return the raw stats.
            /// </summary>
            int _hashSeed;

            ushort getHash(int value)
            {
                // Adds the low and high 16-bit halves and truncates: -1 (0xFFFFFFFF) gives 0xFFFF
                // + 0xFFFF = 0x1FFFE, which the cast cuts to 0xFFFE.
                return (ushort)((value & 0xffff) + (value >> 16 & 0xffff));
            }                        
            
            public void init()
            {
                // The seed must be set before the six fingerprints below, since each multiplies by
                // it; the product wraps on overflow in the default unchecked context.
                _hashSeed = GetHashCode();
                // Each fingerprint folds the stat's GetHashCode times the seed; calling init again
                // after a stat changes stores fingerprints for the new value, which the getters
                // then accept.
                _strengthHash = getHash(mddf7e7f691cb86a5eb28a6fff5c6a0fb.GetHashCode()*_hashSeed);
                _agilityHash = getHash(m9f231f1135df1efa4bfb74d710c36981.GetHashCode()*_hashSeed);
                _intellectHash = getHash(m8aa43cb4cf4cb67111b723931514c832.GetHashCode()*_hashSeed);
                _staminaHash = getHash(m680ce2c55d530c5e8f3c62908df0f320.GetHashCode()*_hashSeed);
                _armorHash = getHash(m0d8eac7a24987c33e9c315384937f4e5.GetHashCode()*_hashSeed);
                _speedHash = getHash(md502b4d9d9a2bee536d5ecf9b9fb10d7.GetHashCode()*_hashSeed);
            }
                public string GetKey()
                {
                    return ma1176753aa2fa4b1ffa332665ba066de;
                }
                public void SetKey(string id)
                {
                    ma1176753aa2fa4b1ffa332665ba066de = id;
                }
                public string GetName()
                {
                    return md8db3decb109cf5a5a88fc35f70d8ddd;
                }
                public string GetTitle()
                {
                    return m1aa4e044df5c287e6b1c4d191f99b5f0;
                }
                public string GetDescription()
                {
                    return m46e58395316a4ec5cbc7b8708aaedc4c;
                }
                public sbyte GetGrade()
                {
                    return m9d901201feaf78f4dd6e658f7250e45e;
                }
                public string GetCategory()
                {
                    return mb90cea7d8359cde8957dee5f2ebd6382;
                }

                public short GetStrength()
                {
                    // Recomputes the fingerprint from the field's current value and the same seed;
                    // any difference from the value stored by init makes the getter return 0.
                    if (getHash(mddf7e7f691cb86a5eb28a6fff5c6a0fb.GetHashCode()*_hashSeed) != _strengthHash)
                    {
                        // A stored stat of 0 also returns 0, so a caller cannot tell a failed
                        // check from a real zero.
                        return 0;
                    }
                    return mddf7e7f691cb86a5eb28a6fff5c6a0fb;
                }
                public short GetAgility()
                {
                    // Same check as GetStrength, against the agility fingerprint.
                    if (getHash(m9f231f1135df1efa4bfb74d710c36981.GetHashCode()*_hashSeed) != _agilityHash)
                    {
                        return 0;
                    }
                    return m9f231f1135df1efa4bfb74d710c36981;
                }
                public short GetIntellect()
                {
                    // Same check, against the intellect fingerprint.
                    if (getHash(m8aa43cb4cf4cb67111b723931514c832.GetHashCode()*_hashSeed) != _intellectHash)
                    {
                        return 0;
                    }
                    return m8aa43cb4cf4cb67111b723931514c832;
                }
                public short GetStamina()
                {
                    // Same check, against the stamina fingerprint.
                    if (getHash(m680ce2c55d530c5e8f3c62908df0f320.GetHashCode()*_hashSeed) != _staminaHash)
                    {
                        return 0;
                    }
                    return m680ce2c55d530c5e8f3c62908df0f320;
                }
                public short GetArmor()
                {
                    // Same check, against the armor fingerprint.
                    if (getHash(m0d8eac7a24987c33e9c315384937f4e5.GetHashCode()*_hashSeed) != _armorHash)
                    {
                        return 0;
                    }
                    return m0d8eac7a24987c33e9c315384937f4e5;
                }
                public short GetSpeed()
                {
                    // Same check, against the speed fingerprint.
                    if (getHash(md502b4d9d9a2bee536d5ecf9b9fb10d7.GetHashCode()*_hashSeed) != _speedHash)
                    {
                        return 0;
                    }
                    return md502b4d9d9a2bee536d5ecf9b9fb10d7;
                }

        }
        
        /// <summary>
        /// Serialized rows; stat fingerprints exist only for rows that passed through Register.
        /// </summary>
        public UnitRecord[] dataLines;
        private Dictionary<string, UnitRecord> _recordDic = new Dictionary<string, UnitRecord>();
        /// <summary>
        /// Outstanding Register calls for this sheet; it reaches 0 only when the sheet leaves
        /// s_SheetList.
        /// </summary>
        private int _refCounter;
        
        /// <summary>
        /// Shared by all UnitSheet instances in first-registration order.
        /// </summary>
        private static List<UnitSheet> s_SheetList = new List<UnitSheet>();
        public UnitRecord find(string id)
        {
            UnitRecord d;
            // TryGetValue throws ArgumentNullException on a null id; a missing id leaves d null.
            _recordDic.TryGetValue(id, out d);
            return d;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }  
        public override void Register()
        {
            // Clearing first lets a second Register rebuild the table and rerun init on every row.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // A duplicate or null key throws here, after earlier rows were already added and
                // initialised.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            // Only the first registration adds the sheet; later ones just raise _refCounter.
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
            // A sheet not in the list is ignored; otherwise one registration is released, and the
            // last one removes the sheet and clears its records.
            if (s_SheetList.Contains(this))
            {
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
        public static UnitRecord Find(string id)
        {
            // Null or empty ids return null before any sheet is queried.
            if (string.IsNullOrEmpty(id))
                return(null);
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                UnitRecord d=s_SheetList[i].find(id);
                if(d!=null)
                    return d;
            }
            return null;
        }

        /// <summary>
        /// Copies of this struct keep separate caches, so refreshing a copy does not update the
        /// original.
        /// </summary>
        public struct UnitRef
        {
            private string m_id;
            private UnitRecord m_ds;
            private int m_dsPackIndex;

            public UnitRef(string id)
            {
                m_id = id;
                m_ds = null;
                m_dsPackIndex = -1;
            }

            public UnitRecord GetData()
            {
                // Re-runs Find when nothing is cached or the pack index differs from the one
                // stored at the last lookup.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        /// <summary>
        /// Adds up each registered sheet's record count; duplicate keys across sheets are counted
        /// once per sheet.
        /// </summary>
        public static int GetRecordNum()
        {
            int num=0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num +=s_SheetList[i].getRecordNum();
            }
            return num;
        }
        /// <summary>
        /// Yields lazily in sheet order, then in dictionary order within each sheet.
        /// </summary>
        public static IEnumerable<UnitRecord> GetRecords()
        {
            for (int sheetIndex = 0; sheetIndex < s_SheetList.Count; sheetIndex++)
            {
                foreach (var kvp in s_SheetList[sheetIndex]._recordDic)
                {
                    yield return kvp.Value;
                }
            }
        }
    }
}
