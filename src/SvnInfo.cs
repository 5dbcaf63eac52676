/*
 * Reads key/value text from a ScriptableObject named SvnInfo loaded from Resources, offering
 * lookups with defaults and a console dump of the raw text. The asset is loaded on first access
 * and cached, and its lines are parsed into a dictionary once, on the first GetValue.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Debug;

public static class SvnInfo
{
	private static SvnInfoAsset svnInfoAsset;
	private static string assetName = "SvnInfo";
	private static string assetPath = "Assets/Resources/" + assetName + ".asset";

	private static SvnInfoAsset Asset
	{
		get
		{
			// If the load finds nothing, the field stays null and each access tries again.
			if (svnInfoAsset == null)
			{
				svnInfoAsset = Resources.Load<SvnInfoAsset>(assetName);
			}

			return svnInfoAsset;
		}
	}

	public static string GetValue(string key, string defaultValue = "")
	{
		if (Asset != null)
		{
			return Asset.GetValue(key, defaultValue);
		}

		return defaultValue;
	}

	public static void Dump()
	{
		if (Asset != null)
		{
			Api.ConsoleLog(Asset.rawData);
		}
	}
}

public class SvnInfoAsset : ScriptableObject
{
	public string rawData;
	private Dictionary<string, string> keyValueList;

	public string GetValue(string key, string defaultValue = "")
	{
		// With no raw text, no dictionary is built, so text assigned later is still parsed. Once
		// the dictionary exists, later changes to rawData are not parsed again.
		if (rawData == null)
		{
			return defaultValue;
		}

		if (keyValueList == null)
		{
			keyValueList = new Dictionary<string, string>();
			// Splitting on both CR and LF with empty entries removed handles CRLF and LF line
			// endings alike.
			string[] lines = rawData.Split(new[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++)
			{
				// The line is split at the first ": " only, so "a: b: c" gives key "a" and value
				// "b: c"; lines without ": " are skipped.
				string[] kv = lines[i].Split(new string[]{": "}, 2, System.StringSplitOptions.None);
				if (kv.Length == 2)
				{
					keyValueList.Add(kv[0], kv[1]);
				}
			}
		}

		string value;
		if (!keyValueList.TryGetValue(key, out value))
		{
			return defaultValue;
		}

		return value;
	}
}
