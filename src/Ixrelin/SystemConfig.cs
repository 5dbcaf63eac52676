/*
 * Keeps string settings from a text file in one static dictionary and answers plain and yes/no
 * lookups, each with a default supplied by the caller. Init clears earlier values first, so
 * re-running it against a missing file leaves every lookup at its default.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin
{
    public class SystemConfig
    {
        /// <summary>
        /// Shared static store, filled by Init from the config file.
        /// </summary>
        public static Dictionary<string, string> configCollection = new Dictionary<string, string>();

        /// <summary>
        /// Reads rootPath/config.txt: one "key=value" a line; blank lines and lines starting with
        /// '#' are skipped. Without the file every lookup returns its default.
        /// </summary>
        public static void Init(string rootPath)
        {
            configCollection.Clear();
            string path = System.IO.Path.Combine(rootPath, "config.txt");
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string text = line.Trim();
                // Only the first '=' splits the line, so "a=b=c" stores key "a" with value "b=c".
                // A later line with the same key overwrites the earlier value.
                int separator = text.IndexOf('=');
                if (text.Length == 0 || text[0] == '#' || separator < 0)
                {
                    continue;
                }
                configCollection[text.Substring(0, separator).Trim()] = text.Substring(separator + 1).Trim();
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Yes" counts as neither yes nor no. A present
        /// key with any other value makes both checks return false; ret is used only when the key
        /// is absent.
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
        /// Returns the trimmed stored text, which may be empty for a line such as "key=".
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
