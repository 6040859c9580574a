// Stand-in for JSONObject, the JSON tree class shipped with the unity-socket.io plugin: parses JSON text
// (new JSONObject(text)), builds objects (AddField) and arrays (Add), reads them (GetField, HasField, str, n,
// b, list, keys) and prints them (ToString).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }
	public Type type = Type.NULL;
	public string str;
	public float n;
	public bool b;
	public List<JSONObject> list;		// values of an object or array
	public List<string> keys;			// names of an object's fields, beside list

	static readonly JsonSerializerOptions sPrint = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public JSONObject() { }

	// Parses JSON text; text that is not JSON gives a NULL object.
	public JSONObject(string json)
	{
		try { using (JsonDocument doc = JsonDocument.Parse(json)) Read(doc.RootElement); }
		catch (JsonException) { type = Type.NULL; }
	}

	JSONObject(JsonElement e) { Read(e); }

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = (float)e.GetDouble(); break;
			case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
			case JsonValueKind.Array:
				type = Type.ARRAY; list = new List<JSONObject>();
				foreach (JsonElement c in e.EnumerateArray()) list.Add(new JSONObject(c));
				break;
			case JsonValueKind.Object:
				type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
				foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
				break;
			default: type = Type.NULL; break;
		}
	}

	public int Count { get { return list == null ? -1 : list.Count; } }

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY) { type = Type.ARRAY; list = new List<JSONObject>(); keys = null; }
		list.Add(obj ?? new JSONObject());
	}

	public void AddField(string name, string val) { AddField(name, new JSONObject { type = Type.STRING, str = val }); }
	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}

	// The field's value, or null when this is not an object or has no such field.
	public JSONObject GetField(string name)
	{
		int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
		return i < 0 ? null : list[i];
	}
	public bool HasField(string name) { return GetField(name) != null; }

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append(JsonSerializer.Serialize(str, sPrint)); break;
			case Type.NUMBER: sb.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.ARRAY: case Type.OBJECT:
				sb.Append(type == Type.ARRAY ? '[' : '{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (type == Type.OBJECT) sb.Append(JsonSerializer.Serialize(keys[i], sPrint)).Append(':');
					list[i].Print(sb);
				}
				sb.Append(type == Type.ARRAY ? ']' : '}');
				break;
			default: sb.Append("null"); break;
		}
	}
}
