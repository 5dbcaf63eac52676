using EbiScript;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin
{
    public class SystemConfig
    {
        /// <summary>
        /// Shared static store; Init only empties it, and entries are added elsewhere.
        /// </summary>
        public static Dictionary<string, string> configCollection = new Dictionary<string, string>();

        public static void Init(string rootPath)
        {
            configCollection.Clear();
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A missing key returns ret. A key holding any other
        /// value gives false here and from isConfigStringNo as well.
        /// </summary>
        public static bool isConfigStringYes(string config, bool ret)
        {
            string value;
            if (configCollection.TryGetValue(config, out value))
            {
                return ((value == "yes") || (value == "on") || (value == "enable"));
            }

            return ret;
        }

        public static bool isConfigStringNo(string config, bool ret)
        {
            string value;
            if (configCollection.TryGetValue(config, out value))
            {
                return ((value == "no") || (value == "off") || (value == "disable"));
            }

            return ret;
        }

        /// <summary>
        /// Returns ret only when the key is absent; an empty stored value is still returned as is.
        /// </summary>
        public static string getConfigString(string config, string ret)
        {
            string value;
            if (configCollection.TryGetValue(config, out value))
            {
                return value;
            }

            return ret;
        }
    }
}
