/*
 * Holds campaign records from a data sheet pack and indexes them by id. Register rebuilds a
 * sheet's id index and adds the sheet to a static list shared by every CampaignSheet, counting
 * repeat registrations. Unregister drops one count and, on the last one, removes the sheet and
 * clears its index. Static Find searches the listed sheets in registration order, so Register must
 * run before any lookup can succeed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    /// <summary>
    /// Campaigns: bonus rates that are live from a start time up to an end time (0 for none),
    /// on the days of a weekday mask (0 for every day). A campaign names the next one of its
    /// chain (Db.Api.GetCampaignInfo).
    /// </summary>
    [System.Serializable]
    public class CampaignSheet : DatasheetBase
    {
        public CampaignSheet.CampaignRecord[] dataLines;

        /// <summary>
        /// Pending Register calls while the sheet is listed: register twice and unregister once,
        /// and the count is 1 and the sheet stays searchable.
        /// </summary>
        private int _refCounter = 0;

        private Dictionary<string, CampaignRecord> _recordDic = new Dictionary<string, CampaignRecord>();

        [System.Serializable]
        public class CampaignRecord
        {
            [SerializeField]
            string _id;
            [SerializeField]
            string _nextId;
            [SerializeField]
            long _startTime;
            [SerializeField]
            long _endTime;
            [SerializeField]
            int _dayOfWeekMask;
            [SerializeField]
            int _bonusType;
            [SerializeField]
            float _expRate;
            [SerializeField]
            float _gilRate;
            [SerializeField]
            float _fireRate;
            [SerializeField]
            float _waterRate;
            [SerializeField]
            float _windRate;
            [SerializeField]
            float _soilRate;
            [SerializeField]
            float _lightRate;
            [SerializeField]
            float _darkRate;
            [SerializeField]
            float _allStoneRate;
            [SerializeField]
            string _description;

            public string GetRecordId() { return _id; }
            /// <summary>
            /// Several getters are pairs that read one field: GetNextCampaign and GetNextKey, the
            /// start and end time pairs, GetSoilRate and GetEarthRate, and GetAllStoneRate and
            /// GetRainbowRate.
            /// </summary>
            public string GetNextCampaign() { return _nextId; }
            public string GetNextKey() { return _nextId; }
            public long GetStartTime() { return _startTime; }
            public long GetTermStart() { return _startTime; }
            public long GetEndTime() { return _endTime; }
            public long GetTermEnd() { return _endTime; }
            public int GetDayOfWeekMask() { return _dayOfWeekMask; }
            public int GetBonusType() { return _bonusType; }
            public float GetExpRate() { return _expRate; }
            public float GetGilRate() { return _gilRate; }
            public float GetFireRate() { return _fireRate; }
            public float GetWaterRate() { return _waterRate; }
            public float GetWindRate() { return _windRate; }
            public float GetSoilRate() { return _soilRate; }
            public float GetEarthRate() { return _soilRate; }
            public float GetLightRate() { return _lightRate; }
            public float GetDarkRate() { return _darkRate; }
            public float GetAllStoneRate() { return _allStoneRate; }
            public float GetRainbowRate() { return _allStoneRate; }
            public string GetDescription() { return _description; }
        }

        public CampaignRecord find(string id)
        {
            CampaignRecord ret;
            // A miss leaves ret null. A null id would make the dictionary throw, but the static
            // Find rejects null or empty ids before it gets here.
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }

        override public void Register()
        {
            // Clearing first lets a repeat Register re-add the same ids. A duplicate id inside
            // dataLines still makes Add throw.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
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

        override public void Unregister()
        {
            // Unregistering a sheet that is not listed does nothing, so the count never drops
            // below zero.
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
        /// When the same id sits in two registered sheets, the earlier registered sheet wins.
        /// </summary>
        static List<CampaignSheet> s_SheetList = new List<CampaignSheet>();

        public static CampaignRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                CampaignRecord ret = s_SheetList[i].find(id);
                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }
    }
}
