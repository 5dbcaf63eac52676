/*
 * Keeps a serializable list of named config entries, each with a string value, a comment and an
 * expanded flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin;

namespace Ixrelin
{
	namespace Debug
	{
		public class ConfigManager : MonoBehaviour
		{
			[Serializable]
			public struct ConfigData
			{
				public string name;
				public string value;
				public string comment;
				public bool expanded;

				/// <summary>
				/// Sets expanded to false every time, so an entry built with this constructor
				/// starts collapsed.
				/// </summary>
				public ConfigData(string _name, string _value, string _comment)
				{
					name = _name;
					value = _value;
					comment = _comment;
					expanded = false;
				}
			};
			public List<ConfigData> configData = new List<ConfigData>();
		}
	}
} //ConfigManager
