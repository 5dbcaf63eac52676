// Stand-in for the JSON object class of the platform billing plug-in (org.json style), with only
// what StoreService reads: parse an object, read a string or a whole number by key with a fallback.
using System.Text.Json;

public class JSONObject
{
	private readonly JsonElement m_Root;

	public JSONObject(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			m_Root = doc.RootElement.Clone();
		}
	}

	public string optString(string name, string fallback)
	{
		JsonElement value;
		if (!m_Root.TryGetProperty(name, out value) || value.ValueKind == JsonValueKind.Null)
		{
			return fallback;
		}
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
	}

	public long optLong(string name, long fallback)
	{
		JsonElement value;
		long result;
		if (!m_Root.TryGetProperty(name, out value))
		{
			return fallback;
		}
		if (value.ValueKind == JsonValueKind.Number && value.TryGetInt64(out result))
		{
			return result;
		}
		if (value.ValueKind == JsonValueKind.String && long.TryParse(value.GetString(), out result))
		{
			return result;
		}
		return fallback;
	}
}
