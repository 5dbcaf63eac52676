using System;
using System.Reflection;
using Ixrelin.DataSheet;
using UnityEngine;

namespace Game.Tests.Jobs
{
	// Data sheets as a loaded pack leaves them: records with their serialized fields set (strings
	// empty, never null), registered until the returned handle is disposed.
	static class Sheets
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static T Record<T>(params (string field, object value)[] values) where T : new()
		{
			T record = new T();
			foreach (FieldInfo f in typeof(T).GetFields(Fields))
			{
				if (f.FieldType == typeof(string) && f.GetValue(record) == null) f.SetValue(record, "");
			}
			foreach ((string field, object value) in values) typeof(T).GetField(field, Fields).SetValue(record, value);
			return record;
		}

		public static IDisposable Load<S, R>(params R[] records) where S : DatasheetBase
		{
			S sheet = ScriptableObject.CreateInstance<S>();
			typeof(S).GetField("dataLines").SetValue(sheet, records);
			sheet.Register();
			return new Loaded(sheet);
		}

		// Resident values as the resident sheet gives them: (key, integer, float).
		public static IDisposable Resident(params (string key, int number, float value)[] values)
		{
			var records = new SecondarySheet.SecondaryRecord[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				records[i] = Record<SecondarySheet.SecondaryRecord>(
					("me256733e21b0615b17875e7c96eeb2a1", values[i].key),
					("mc61681f366f48f978f7c9b634bb5fc22", values[i].number),
					("m232b8902d2d23f265772b712bbf88aca", values[i].value));
			}
			return Load<SecondarySheet, SecondarySheet.SecondaryRecord>(records);
		}

		sealed class Loaded : IDisposable
		{
			readonly DatasheetBase sheet;
			public Loaded(DatasheetBase sheet) { this.sheet = sheet; }
			public void Dispose() { sheet.Unregister(); }
		}
	}
}
