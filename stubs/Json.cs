// Replacements for the SimpleJSON and JSONObject libraries, on System.Text.Json, which does the parsing.
// Only the members the game calls. Not the libraries themselves.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element;
		JSONNode(JsonElement element) { this.element = element; }

		public static JSONNode Parse(string text) { return new JSONNode(JsonDocument.Parse(text).RootElement); }

		public JSONNode this[string key]
		{
			get
			{
				JsonElement value;
				return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? new JSONNode(value) : null;
			}
		}

		public List<JSONNode> AsArray
		{
			get { return element.ValueKind == JsonValueKind.Array ? element.EnumerateArray().Select(e => new JSONNode(e)).ToList() : new List<JSONNode>(); }
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.element.ValueKind == JsonValueKind.String ? node.element.GetString() : node.element.GetRawText();
		}
	}
}

public class JSONObject
{
	public List<string> keys = new List<string>();
	readonly List<JSONObject> values = new List<JSONObject>();
	public string str;

	public JSONObject() { }
	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

	JSONObject(JsonElement element)
	{
		if (element.ValueKind == JsonValueKind.Object)
			foreach (var property in element.EnumerateObject()) SetField(property.Name, new JSONObject(property.Value));
		else
			str = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
	}

	public bool HasField(string name) { return keys.Contains(name); }
	public JSONObject GetField(string name) { return HasField(name) ? values[keys.IndexOf(name)] : null; }

	public void SetField(string name, JSONObject value)
	{
		if (HasField(name)) values[keys.IndexOf(name)] = value;
		else { keys.Add(name); values.Add(value); }
	}
}
