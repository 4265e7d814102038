// Replacement for the JSONObject library the app's scripts use: the same kind of tree
// (type, list, keys, str, n, b), with the parsing handed on to System.Text.Json.
using System.Collections;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	static readonly JsonSerializerOptions quoting = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public Type type = Type.NULL;
	public ArrayList list;   // values of an array or an object, in order
	public ArrayList keys;   // keys of an object, matching list
	public string str;       // a string's value
	public double n;         // a number's value
	public long i;           // a number's value as a long (exact for whole numbers)
	public bool b;           // a bool's value
	string numberText;       // a number as written in the source

	// Text that is not JSON gives a NULL object, as the library did.
	public JSONObject(string text)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text ?? ""))
				Read(doc.RootElement);
		}
		catch (JsonException) { type = Type.NULL; }
	}

	JSONObject(JsonElement e) { Read(e); }

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT; list = new ArrayList(); keys = new ArrayList();
				foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY; list = new ArrayList();
				foreach (JsonElement v in e.EnumerateArray()) list.Add(new JSONObject(v));
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number:
				type = Type.NUMBER; numberText = e.GetRawText(); n = e.GetDouble();
				i = e.TryGetInt64(out long l) ? l : (long)n;
				break;
			case JsonValueKind.True: type = Type.BOOL; b = true; break;
			case JsonValueKind.False: type = Type.BOOL; b = false; break;
			default: type = Type.NULL; break;
		}
	}

	public bool HasField(string key) { return keys != null && keys.Contains(key); }

	// The value under key, or null when there is none.
	public JSONObject GetField(string key)
	{
		int at = keys == null ? -1 : keys.IndexOf(key);
		return at < 0 ? null : (JSONObject)list[at];
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append(Quote(str)); break;
			case Type.NUMBER: sb.Append(numberText ?? n.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); ((JSONObject)list[k]).Write(sb); }
				sb.Append(']');
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					sb.Append(Quote((string)keys[k])).Append(':');
					((JSONObject)list[k]).Write(sb);
				}
				sb.Append('}');
				break;
			default: sb.Append("null"); break;
		}
	}

	static string Quote(string s) { return JsonSerializer.Serialize(s, quoting); }
}
