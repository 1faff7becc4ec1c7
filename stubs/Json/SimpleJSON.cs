// Stand-in for the SimpleJSON parser; the work is done by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Make(JsonSerializer.Deserialize<JsonElement>(aJSON)); }
	}

	public class JSONNode
	{
		protected JsonElement element;

		internal static JSONNode Make(JsonElement e)
		{
			JSONNode node = e.ValueKind == JsonValueKind.Array ? new JSONArray() : new JSONNode();
			node.element = e;
			return node;
		}

		// A missing key gives null, which casts to a null string.
		public JSONNode this[string aKey]
		{
			get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement v) ? Make(v) : null; }
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		// Strings give their value; numbers, true, false and null give their JSON text.
		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.element.ValueKind == JsonValueKind.String ? d.element.GetString() : d.element.GetRawText();
		}
	}

	public class JSONArray : JSONNode
	{
		public JSONNode this[int aIndex] { get { return Make(element[aIndex]); } }

		public int Count { get { return element.GetArrayLength(); } }
	}
}
