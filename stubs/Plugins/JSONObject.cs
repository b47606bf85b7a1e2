// Stand-in for the JSONObject plugin: a read-only tree of a JSON text, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public string str;
	public float n;

	private readonly List<string> keys = new List<string>();
	private readonly List<JSONObject> list = new List<JSONObject>();

	// Invalid text (or, when strict, a text that is not an object or array) gives an empty object.
	public JSONObject(string text, bool strict)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				JsonValueKind kind = doc.RootElement.ValueKind;
				if (!strict || kind == JsonValueKind.Object || kind == JsonValueKind.Array)
					Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
		}
	}

	private JSONObject(JsonElement e)
	{
		Read(e);
	}

	private void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			foreach (JsonProperty p in e.EnumerateObject())
			{
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.Array:
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(new JSONObject(item));
			break;
		case JsonValueKind.String:
			str = e.GetString();
			break;
		case JsonValueKind.Number:
			n = (float)e.GetDouble();
			break;
		}
	}

	public int Count
	{
		get { return list.Count; }
	}

	public JSONObject this[int index]
	{
		get { return list[index]; }
	}

	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}
}
