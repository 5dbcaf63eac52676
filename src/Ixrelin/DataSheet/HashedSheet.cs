/*
 * Holds an array of serialized records, indexes them by key into a per-sheet dictionary when
 * Register runs, and adds the sheet to a static list shared by every HashedSheet instance. The
 * static Find, GetRecordNum and GetRecords walk that list in registration order, so they only see
 * sheets that are currently registered. Register and Unregister keep a per-sheet count, and a
 * sheet leaves the list only after as many Unregister calls as Register calls. On init, each
 * record stores a 16-bit hash of several numeric fields mixed with a per-instance seed, and the
 * matching GetVerified getters return 0 when the current value no longer produces that hash.
 * HashedRecordRef caches one lookup by id and repeats it when Api.GetDsPackIndex changes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class HashedSheet : DatasheetBase
    {
        /// <summary>
        /// Number of Register calls not yet matched by Unregister; set to 1 on first registration
        /// and reset to 0 when the sheet leaves s_SheetList.
        /// </summary>
        private int _refCounter = 0;
        /// <summary>
        /// Shared by all instances and searched front to back, so the earliest registered sheet
        /// wins when two sheets hold the same key.
        /// </summary>
        private static List<HashedSheet> s_SheetList = new List<HashedSheet>();
        /// <summary>
        /// Rebuilt from dataLines on every Register and emptied on the final Unregister; it is
        /// empty until Register runs, so find returns null before that.
        /// </summary>
        private Dictionary<string, HashedSheet.HashedRecord> _recordDic = new Dictionary<string, HashedSheet.HashedRecord>();

        /// <summary>
        /// Serialized source rows read by Register, so this must not be null when Register is
        /// called.
        /// </summary>
        public
        HashedSheet.HashedRecord[]
        dataLines;

        /// <summary>
        /// Returns null when the key is absent; a null id makes Dictionary.TryGetValue throw, which
        /// is why the static Find rejects null before calling this.
        /// </summary>
        public HashedSheet.HashedRecord
        find(string id)
        {
            HashedSheet.HashedRecord _ds;
            _recordDic.TryGetValue(id, out _ds);
            return _ds;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Clears and refills the index before touching the shared list, so a repeated call
        /// rebuilds it from the current dataLines. A duplicate or null key makes Dictionary.Add
        /// throw partway through; on a first call the sheet has then not yet been added to
        /// s_SheetList.
        /// </summary>
        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // init has to run before the record becomes reachable, so that its stored hashes
                // match the values the verified getters will check.
                dataLines[i].init();
                _recordDic.Add(
dataLines[i].GetKey(),
dataLines[i]);
            }

            // A second Register on the same sheet only raises the count, so the list never holds
            // the same sheet twice.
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
            // Does nothing for a sheet that is not in the list. Example: after two Register calls,
            // the first Unregister drops the count from 2 to 1, and the second removes the sheet
            // and clears its index.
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

        /// <summary>
        /// Example: if sheets A and then B are registered and both hold id "x", the record from A
        /// is returned. Null or empty ids return null without searching.
        /// </summary>
        public static HashedSheet.HashedRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                HashedSheet.HashedRecord
                result = s_SheetList[i].find(id);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums each registered sheet's count, so a key present in two sheets is counted once per
        /// sheet.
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
        /// Lazy iterator that reads nothing until it is enumerated. Re-registering or unregistering
        /// a sheet while its dictionary is being walked clears that dictionary, which makes the
        /// enumerator throw InvalidOperationException.
        /// </summary>
        public static IEnumerable<HashedSheet.HashedRecord>
        GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (var cur in s_SheetList[i]._recordDic)
                {
                    yield return cur.Value;
                }
            }
        }

        /// <summary>
        /// HashedRecord參考宣告struct
        /// </summary>
        public struct
        HashedRecordRef
        {
            /// <summary>
            /// Key passed to HashedSheet.Find on every refresh; a null or empty id always yields
            /// null.
            /// </summary>
            private string m_id;
            /// <summary>
            /// Value of Api.GetDsPackIndex at the last lookup, compared on each call to decide
            /// whether a new lookup is needed.
            /// </summary>
            private int m_dsPackIndex;
            private HashedSheet.HashedRecord m_ds;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="id">資料id</param>
            public HashedRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            /// <summary>
            /// 取得資料
            /// </summary>
            public HashedSheet.HashedRecord GetData()
            {
                // Refreshes when nothing is cached or the index has changed. An id with no record
                // leaves m_ds null, so every call searches again. Because this is a struct, the
                // cache lives in this value only: calling GetData on a copy updates the copy, not
                // the original.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = HashedSheet.Find(m_id);
                }
                return m_ds;
            }
        }

        /// <summary>
        /// Fields marked SerializeField are filled by Unity serialization; the hash fields and
        /// hashSeed are not serialized and get values only when init runs.
        /// </summary>
        [Serializable]
        public class HashedRecord
        {

            [SerializeField] private string key;
            [SerializeField] private int rank;
            [SerializeField] private short level;
            [SerializeField] private short tier;
            [SerializeField] private sbyte flag1;
            [SerializeField] private sbyte flag2;
            [SerializeField] private short offset;
            public string Name;
            public string Title;
            public string Note;
            public string Icon;
            [SerializeField] private sbyte mode;
            [SerializeField] private sbyte kind;
            [SerializeField] private sbyte group;
            [SerializeField] private sbyte slot;
            public sbyte Category;
            [SerializeField] private float weight;
            [SerializeField] private short cost;
            [SerializeField] private short power;
            [SerializeField] private short range;
            [SerializeField] private short speed;
            [SerializeField] private sbyte stage;
            [SerializeField] private sbyte phase;
            [SerializeField] private sbyte rarity;
            [SerializeField] private short health;
            [SerializeField] private short mana;
            [SerializeField] private short armor;
            [SerializeField] private short agility;
            [SerializeField] private short luck;
            [SerializeField] private short wisdom;
            [SerializeField] private string label;
            [SerializeField] private string caption;
            [SerializeField] private string summary;
            [SerializeField] private string detail;
            [SerializeField] private string comment;
            [SerializeField] private string footer;
            /// <summary>
            /// One hash per checked field, written only by init. Until init runs they and hashSeed
            /// are 0, so getHash(x * 0) is 0 and every verified getter returns its raw value.
            /// </summary>
            private ushort costHash;
            private ushort powerHash;
            private ushort rangeHash;
            private ushort speedHash;
            private ushort stageHash;
            private ushort phaseHash;
            private ushort rarityHash;
            private ushort healthHash;
            private ushort manaHash;
            private ushort armorHash;
            private ushort agilityHash;
            private ushort luckHash;
            private ushort wisdomHash;
            /// <summary>
            /// Taken from this instance's GetHashCode, which the class does not override, so the
            /// seed depends on the object rather than on its field values.
            /// </summary>
            private int hashSeed;

            /// <summary>
            /// Folds a 32-bit value to 16 bits by adding its low half to its arithmetically shifted
            /// high half and then masking, since + binds tighter than &amp;. Example: 0x00030005
            /// gives 5 + 3 = 8; -1 gives 65535 + (-1) = 65534.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)((value & 65535) + (value >> 16) & 65535);
            }

            public void init()
            {
                // The seed must be set before the hashes below use it; the products wrap on
                // overflow in C#'s default unchecked context.
                hashSeed = GetHashCode();
                costHash = getHash(
cost.GetHashCode() *
hashSeed);
                powerHash = getHash(
power.GetHashCode() *
hashSeed);
                rangeHash = getHash(
range.GetHashCode() *
hashSeed);
                speedHash = getHash(
speed.GetHashCode() *
hashSeed);
                stageHash = getHash(
stage.GetHashCode() *
hashSeed);
                phaseHash = getHash(
phase.GetHashCode() *
hashSeed);
                rarityHash = getHash(
rarity.GetHashCode() *
hashSeed);
                healthHash = getHash(
health.GetHashCode() *
hashSeed);
                manaHash = getHash(
mana.GetHashCode() *
hashSeed);
                armorHash = getHash(
armor.GetHashCode() *
hashSeed);
                agilityHash = getHash(
agility.GetHashCode() *
hashSeed);
                luckHash = getHash(
luck.GetHashCode() *
hashSeed);
                wisdomHash = getHash(
wisdom.GetHashCode() *
hashSeed);
            }

            public string GetKey() { return key; }
            /// <summary>
            /// Changes only the field: a record already indexed stays under its old key until the
            /// sheet is registered again.
            /// </summary>
            public void SetKey(string id) { key = id; }

            public int GetRank() { return rank; }
            public short GetLevel() { return level; }
            public short GetTier() { return tier; }
            public sbyte GetFlag1() { return flag1; }
            public sbyte GetFlag2() { return flag2; }
            public short GetOffset() { return offset; }
            public string GetName() { return Name; }
            public string GetTitle() { return Title; }
            public string GetNote() { return Note; }
            public string GetIcon() { return Icon; }
            public sbyte GetMode() { return mode; }
            public sbyte GetKind() { return kind; }
            public sbyte GetGroup() { return group; }
            public sbyte GetSlot() { return slot; }
            public sbyte GetCategory() { return Category; }
            public float GetWeight() { return weight; }

            /// <summary>
            /// Each verified getter recomputes the hash from the current value with the same seed
            /// and returns 0 on a mismatch, so a caller cannot tell a mismatch from a stored 0.
            /// </summary>
            public short GetVerifiedCost() { if (getHash(cost.GetHashCode() * hashSeed) != costHash) return 0; return cost; }
            public short GetVerifiedPower() { if (getHash(power.GetHashCode() * hashSeed) != powerHash) return 0; return power; }
            public short GetVerifiedRange() { if (getHash(range.GetHashCode() * hashSeed) != rangeHash) return 0; return range; }
            public short GetVerifiedSpeed() { if (getHash(speed.GetHashCode() * hashSeed) != speedHash) return 0; return speed; }
            public sbyte GetVerifiedStage() { if (getHash(stage.GetHashCode() * hashSeed) != stageHash) return 0; return stage; }
            public sbyte GetVerifiedPhase() { if (getHash(phase.GetHashCode() * hashSeed) != phaseHash) return 0; return phase; }
            public sbyte GetVerifiedRarity() { if (getHash(rarity.GetHashCode() * hashSeed) != rarityHash) return 0; return rarity; }
            public short GetVerifiedHealth() { if (getHash(health.GetHashCode() * hashSeed) != healthHash) return 0; return health; }
            public short GetVerifiedMana() { if (getHash(mana.GetHashCode() * hashSeed) != manaHash) return 0; return mana; }
            public short GetVerifiedArmor() { if (getHash(armor.GetHashCode() * hashSeed) != armorHash) return 0; return armor; }
            public short GetVerifiedAgility() { if (getHash(agility.GetHashCode() * hashSeed) != agilityHash) return 0; return agility; }
            public short GetVerifiedLuck() { if (getHash(luck.GetHashCode() * hashSeed) != luckHash) return 0; return luck; }
            public short GetVerifiedWisdom() { if (getHash(wisdom.GetHashCode() * hashSeed) != wisdomHash) return 0; return wisdom; }
            public string GetLabel() { return label; }
            public string GetCaption() { return caption; }
            public string GetSummary() { return summary; }
            public string GetDetail() { return detail; }
            public string GetComment() { return comment; }
            public string GetFooter() { return footer; }
            public string GetImageString() { return GetIcon(); }
            public sbyte GetRarity() { return GetFlag1(); }
        }
    }
}
