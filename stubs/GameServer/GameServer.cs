// Stand-in for the game's web server: resource check, cloud save/load, purchase verification, linked games' images.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using NetCommon;

public class LinkedGame
{
	public bool isServiceEnable = true;
	public string Title, AppID, ImageURL;
}

public class ServerOptions
{
	public int MinBuild = define.BUILD_VERSION;
	public bool Banner = true, Video = true;
	public List<LinkedGame> Games = new List<LinkedGame> {
		new LinkedGame { Title = "Sky Orchard", AppID = ".example.skyorchard" },
		new LinkedGame { Title = "Tin Knights", AppID = ".example.tinknights" },
		new LinkedGame { Title = "Moss Runner", AppID = ".example.mossrunner", isServiceEnable = false } };
	public string DataFolder = Path.Combine(Path.GetTempPath(), "game-server-data");
	public TextWriter Log = Console.Out;

	internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

	// --min-build N --banner true|false --video true|false --games FILE.json --data FOLDER
	public static ServerOptions Parse(IList<string> args)
	{
		ServerOptions o = new ServerOptions();
		for (int i = 0; i + 1 < args.Count; i += 2)
		{
			string v = args[i + 1];
			switch (args[i])
			{
				case "--min-build": o.MinBuild = int.Parse(v); break;
				case "--banner": o.Banner = bool.Parse(v); break;
				case "--video": o.Video = bool.Parse(v); break;
				case "--games": o.Games = JsonSerializer.Deserialize<List<LinkedGame>>(File.ReadAllText(v), Json); break;
				case "--data": o.DataFolder = v; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		return o;
	}
}

public class GameServer
{
	readonly HttpListener listener = new HttpListener();
	readonly ServerOptions options;
	readonly Dictionary<string, string> saves;
	readonly string hostPort, file;
	public static readonly byte[] Png = MakePng(8, 8);

	public GameServer(string hostPort, ServerOptions options = null)
	{
		this.hostPort = hostPort;
		this.options = options ?? new ServerOptions();
		listener.Prefixes.Add("http://" + hostPort + "/");
		file = Path.Combine(this.options.DataFolder, "gamedata.json");
		saves = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
	}

	public void Start()
	{
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = await listener.GetContextAsync(); } catch { return; }
				_ = Task.Run(() => Handle(c));
			}
		});
	}

	public void Stop() { if (listener.IsListening) listener.Stop(); listener.Close(); }

	public string GetGameData(string playerGameId) { lock (saves) return saves.GetValueOrDefault(playerGameId); }

	public void SetGameData(string playerGameId, string gameData)
	{
		lock (saves)
		{
			saves[playerGameId] = gameData;
			Directory.CreateDirectory(options.DataFolder);
			File.WriteAllText(file, JsonSerializer.Serialize(saves));
		}
	}

	void Handle(HttpListenerContext c)
	{
		string[] seg = c.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
		string last = seg.LastOrDefault() ?? "", body = new StreamReader(c.Request.InputStream).ReadToEnd(), said;
		Dictionary<string, string> form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
			.GroupBy(p => WebUtility.UrlDecode(p[0])).ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.Last().ElementAtOrDefault(1) ?? ""));
		byte[] answer;
		try
		{
			switch (last)
			{
				case "resourceversioncheck":
					bool ok = int.TryParse(form.GetValueOrDefault(PacketKey.BuildNo), out int build) && build >= options.MinBuild;
					said = ok.ToString().ToLower();
					answer = Encrypted(new Dictionary<string, object> { [PacketKey.Result] = ok, [PacketKey.Banner] = options.Banner, [PacketKey.Video] = options.Video,
						["GameLinker"] = options.Games.Select(g => new LinkedGame { isServiceEnable = g.isServiceEnable, Title = g.Title, AppID = g.AppID,
							ImageURL = string.IsNullOrEmpty(g.ImageURL) ? "http://" + hostPort + "/images/" + g.AppID + ".png" : g.ImageURL }) });
					break;
				case "savegamedata":
				case "loadgamedata":
					Dictionary<string, JsonElement> msg = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(define.AES_Decrypt(form[PacketKey.MSG]));
					string id = msg.TryGetValue(PacketKey.PlayerGameID, out JsonElement e) ? e.GetString() : null, data = null;
					if (string.IsNullOrEmpty(id)) { }
					else if (last == "loadgamedata") data = GetGameData(id);
					else if (msg.TryGetValue(PacketKey.GameData, out e) && e.ValueKind == JsonValueKind.String) SetGameData(id, data = e.GetString());
					Dictionary<string, object> r = new Dictionary<string, object> { [PacketKey.Result] = data == null ? -1 : 1 };
					if (data != null && last == "loadgamedata") r[PacketKey.GameData] = data;
					said = r[PacketKey.Result].ToString();
					answer = Encrypted(r);
					break;
				case "verifyinapppurchase":
					said = "false";
					answer = Encrypted(new Dictionary<string, object> { [PacketKey.Result] = false });
					break;
				default:
					if (seg.Length > 1 && seg[^2] == "images" && last.EndsWith(".png")) { said = "200"; answer = Png; c.Response.ContentType = "image/png"; }
					else { said = "404"; answer = null; }
					break;
			}
		}
		catch (Exception)
		{
			said = "400"; answer = null;
		}
		c.Response.StatusCode = answer == null ? int.Parse(said) : 200;
		if (answer != null) c.Response.OutputStream.Write(answer);
		lock (listener) options.Log?.WriteLine(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " -> " + said);
		c.Response.Close();
	}

	static byte[] Encrypted(object o) { return Encoding.UTF8.GetBytes(define.AES_Encrypt(JsonSerializer.Serialize(o, ServerOptions.Json))); }

	static byte[] MakePng(int w, int h)
	{
		MemoryStream z = new MemoryStream();
		using (ZLibStream s = new ZLibStream(z, CompressionLevel.Optimal)) s.Write(new byte[h * (1 + w * 4)]);
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		void Chunk(string type, byte[] d)
		{
			byte[] t = Encoding.ASCII.GetBytes(type).Concat(d).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in t) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
			png.Write(BE((uint)d.Length)); png.Write(t); png.Write(BE(~crc));
		}
		Chunk("IHDR", BE((uint)w).Concat(BE((uint)h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
		Chunk("IDAT", z.ToArray());
		Chunk("IEND", new byte[0]);
		return png.ToArray();
	}

	static byte[] BE(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
}

static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length == 0) { Console.Error.WriteLine("usage: GameServer HOST:PORT [--min-build N] [--banner B] [--video B] [--games FILE.json] [--data FOLDER]"); Environment.Exit(2); }
		GameServer server = new GameServer(args[0], ServerOptions.Parse(args.Skip(1).ToList()));
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		server.Start();
		Console.WriteLine("game server on http://" + args[0] + "/");
		stop.WaitOne();
		server.Stop();
	}
}
