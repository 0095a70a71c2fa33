// Stand-in for the JSONObject library: the members the game calls, parsed by System.Text.Json.
using System.Text.Json;

public class JSONObject
{
	readonly JsonElement element;
	public string str;

	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

	JSONObject(JsonElement element)
	{
		this.element = element;
		if (element.ValueKind == JsonValueKind.String) str = element.GetString();
	}

	public JSONObject this[string key]
	{
		get
		{
			return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement e) ? new JSONObject(e) : null;
		}
	}
}
