// Stand-in for JSONObject, the JSON tree class shipped with the unity-socket.io plugin: parses JSON text
// (new JSONObject(text)), builds an object (AddField), reads it (GetField, str, list) and prints it (ToString).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
	static readonly JsonSerializerOptions sPrint = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	readonly JsonNode mNode;

	JSONObject(JsonNode node) { mNode = node; }
	public JSONObject() : this(new JsonObject()) { }
	public JSONObject(string json) : this(JsonNode.Parse(json)) { }

	// a string's text, else null
	public string str { get { return mNode is JsonValue v && v.TryGetValue(out string s) ? s : null; } }

	// an array's items, else null
	public List<JSONObject> list
	{
		get
		{
			if (!(mNode is JsonArray array)) return null;
			var items = new List<JSONObject>();
			foreach (JsonNode item in array) items.Add(new JSONObject(item));
			return items;
		}
	}

	public void AddField(string name, string val) { mNode[name] = val; }
	// obj is added itself, not a copy: fields added to it later are part of this object too
	public void AddField(string name, JSONObject obj) { mNode[name] = obj.mNode; }

	// the field's value, or null when this is not an object or has no such field
	public JSONObject GetField(string name)
	{
		return mNode is JsonObject o && o.TryGetPropertyValue(name, out JsonNode v) ? new JSONObject(v) : null;
	}

	public override string ToString() { return mNode == null ? "null" : mNode.ToJsonString(sPrint); }
}
