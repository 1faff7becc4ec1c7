// Stand-in for the Prime31 JSON helper; the work is done by System.Text.Json (through the MiniJSON stand-in).
namespace Prime31
{
	public static class Json
	{
		public static string encode(object obj) { return MiniJSON.Json.Serialize(obj); }

		public static object decode(string json) { return MiniJSON.Json.Deserialize(json); }
	}
}
