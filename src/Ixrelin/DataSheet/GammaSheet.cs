/*
 * Declares the serialized contents of a sheet with wide records and the runtime state built from
 * them. Each record holds a key plus display texts, asset names and many integer stats, all
 * readable through getters. The sheet holds the record array that serialization fills, a
 * dictionary that Register builds from it, and a count of outstanding registrations. Lookups go
 * through the static members in the sheet's other part or through GammaRecordRef.
 */
using Ixrelin.DataSheet;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public partial class GammaSheet : DatasheetBase
    {
        /// <summary>
        /// Each private field is stored by Unity through SerializeField and exposed only by a
        /// getter, so from code a record can be changed only through its key.
        /// </summary>
        [Serializable]
        public class GammaRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            [SerializeField]
            private string m_key;

            [SerializeField]
            private string m_label;

            [SerializeField]
            private string m_category;

            [SerializeField]
            private string m_icon;

            [SerializeField]
            private int m_rank;

            [SerializeField]
            private string m_tooltip;

            [SerializeField]
            private string m_prefab;

            [SerializeField]
            private string m_sound;

            [SerializeField]
            private int m_cost;

            [SerializeField]
            private int m_duration;

            [SerializeField]
            private int m_range;

            [SerializeField]
            private string m_effect;

            [SerializeField]
            private int m_damage;

            [SerializeField]
            private int m_health;

            [SerializeField]
            private int m_speed;

            [SerializeField]
            private string m_description;

            [SerializeField]
            private int m_armor;

            [SerializeField]
            private int m_cooldown;

            [SerializeField]
            private int m_radius;

            [SerializeField]
            private string m_animation;

            [SerializeField]
            private int m_maxLevel;

            [SerializeField]
            private int m_buffDuration;

            [SerializeField]
            private int m_stock;

            [SerializeField]
            private string m_flavor;

            [SerializeField]
            private int m_price;

            [SerializeField]
            private int m_tier;

            [SerializeField]
            private int m_weight;

            private ushort getHash(int value)
            {
                return (ushort)(((value & 65535) + (value >> 16)) & 65535);
            }

            private int _hash;

            /// <summary>
            /// Register calls this on each record before indexing it; it stores the object's hash
            /// code in _hash.
            /// </summary>
            public void InitHash()
            {
                this._hash = this.GetHashCode();
            }

            public string GetKey() { return m_key; }
            /// <summary>
            /// The sheet's dictionary is not updated here; a record re-keyed after Register stays
            /// filed under its old key until Register runs again.
            /// </summary>
            public void SetKey(string id) { m_key = id; }
            public string GetLabel() { return m_label; }
            public string GetCategory() { return m_category; }
            public string GetIcon() { return m_icon; }
            public int GetRank() { return m_rank; }
            public string GetTooltip() { return m_tooltip; }
            public string GetPrefab() { return m_prefab; }
            public string GetSound() { return m_sound; }
            public int GetCost() { return m_cost; }
            public int GetDuration() { return m_duration; }
            public int GetRange() { return m_range; }
            public string GetEffect() { return m_effect; }
            public int GetDamage() { return m_damage; }
            public int GetHealth() { return m_health; }
            public int GetSpeed() { return m_speed; }
            public string GetDescription() { return m_description; }
            public int GetArmor() { return m_armor; }
            public int GetCooldown() { return m_cooldown; }
            public int GetRadius() { return m_radius; }
            public string GetAnimation() { return m_animation; }
            public int GetMaxLevel() { return m_maxLevel; }
            public int GetBuffDuration() { return m_buffDuration; }
            public int GetStock() { return m_stock; }
            public string GetFlavor() { return m_flavor; }
            public int GetPrice() { return m_price; }
            public int GetTier() { return m_tier; }
            public int GetWeight() { return m_weight; }
        }

        /// <summary>
        /// Filled by serialization and read by Register, which indexes every element by GetKey;
        /// null elements, null keys or repeated keys make Register throw.
        /// </summary>
        public GammaRecord[] dataLines;
        
        /// <summary>
        /// Number of outstanding Register calls for this sheet; 0 when unregistered, at least 1
        /// while it sits in the static sheet list.
        /// </summary>
        private int _refCounter;
        /// <summary>
        /// Starts empty and is filled only by Register from dataLines; the final Unregister empties
        /// it again.
        /// </summary>
        private Dictionary<string, GammaSheet.GammaRecord> _recordDic =
            new Dictionary<string, GammaSheet.GammaRecord>();
    }
}
