// Stand-in for the backend API and the CDN the app talks to. The app reaches it as an HTTP proxy, so a
// request line carries the whole address ("GET http://app-api.example:7010/api/ping HTTP/1.1"); the
// host is ignored but for the app's two connection checks, and the path picks the answer. Answers are
// computed from the request and the files in the data folder, which are read again on every request,
// so a test can edit a copy of the folder; anything else is missing (404).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class StandInServer
{
	const string TEXT = "text/plain; charset=utf-8", JSON = "application/json; charset=utf-8";
	static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly byte[] Png = BlankPng(8, 8);

	readonly string dataDir;
	readonly TcpListener listener;

	/// <summary>Where each request line goes ("METHOD URL STATUS"); the console by default.</summary>
	public Action<string> Log = Console.WriteLine;
	public int Port { get; private set; }

	/// <summary>port 0 takes a free port; Port tells which after Start.</summary>
	public StandInServer(string dataDir, int port)
	{
		this.dataDir = dataDir;
		listener = new TcpListener(IPAddress.Loopback, port);
	}

	public void Start()
	{
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(() => {
			while (true) {
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch { return; }
				Task.Run(() => Serve(client));
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() => listener.Stop();

	// One request per connection, answered with "Connection: close".
	void Serve(TcpClient client)
	{
		using (client)
		try {
			NetworkStream net = client.GetStream();
			string[] head = ReadHead(net).Split("\r\n");
			string[] line = head[0].Split(' ');
			string method = line[0], target = line[1];
			string Header(string name) => head.Skip(1).Where(h => h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
				.Select(h => h.Substring(name.Length + 1).Trim()).FirstOrDefault();

			if (Header("Expect")?.ToLowerInvariant() == "100-continue") Write(net, "HTTP/1.1 100 Continue\r\n\r\n");
			byte[] body = new byte[int.Parse(Header("Content-Length") ?? "0")];
			net.ReadExactly(body);

			Uri url = new Uri(target.StartsWith("/") ? "http://" + Header("Host") + target : target);
			(int status, string type, byte[] data) = Answer(method, url, Encoding.UTF8.GetString(body));
			Log($"{method} {url} {status}");
			Write(net, $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Type: {type}\r\n" +
				$"Content-Length: {data.Length}\r\nConnection: close\r\n\r\n");
			if (method != "HEAD") net.Write(data);
		} catch (Exception e) {
			Log("error: " + e.Message);
		}
	}

	static string ReadHead(Stream s)
	{
		var sb = new StringBuilder();
		while (!sb.ToString().EndsWith("\r\n\r\n")) {
			int b = s.ReadByte();
			if (b < 0) throw new IOException("connection closed");
			sb.Append((char)b);
		}
		return sb.ToString(0, sb.Length - 4);
	}

	static void Write(Stream s, string text) => s.Write(Encoding.ASCII.GetBytes(text));

	(int, string, byte[]) Answer(string method, Uri url, string body)
	{
		string path = url.AbsolutePath;
		string[] s = path.Trim('/').Split('/');
		bool Is(int length, params string[] start) => (length == 0 || s.Length == length) && start.Select((x, i) => i < s.Length && s[i] == x).All(b => b);

		// Any path under /refused/ is missing (404), e.g. a single's fileUrl moved there.
		if (Is(0, "refused")) return NotFound();
		// The connection checks (HttpInstance): the address answers.
		if (path == "/" && (url.Host == "www.google.com" || url.Host == "www.availability-check.example")) return Text("ok");
		if (Is(2, "api", "ping")) return Text(Setting("pingMs"));
		if (Is(5, "api", "domain", "individual")) return Json(new JsonObject { ["http"] = Setting("domain") });
		if (Is(2, "api")) return Text(Setting("featured"));
		if (Is(6, "abtest", "first")) return DataFile("abtest.json");
		if (Is(0, "v1", "tomoapp", "data", "product2")) return Json(Pick("categoryProducts", "products"));
		if (Is(0, "v1", "tomoapp", "data", "pkg2")) return Json(Pick("single", "packages", "category"));
		if (Is(0, "v1", "tomoapp", "purchase") && method == "POST") return Json(new JsonObject { ["status"] = PurchaseStatus(s[^1], body) });
		if (Is(7, "v1", "push", "register")) return Json(new JsonObject { ["status"] = 0, ["device"] = s[5], ["token"] = s[6] });
		if (Is(5, "v1", "push", "unregister")) return Json(new JsonObject { ["status"] = 0, ["device"] = s[4] });
		if (Is(6, "v1", "tomoapp")) return DataFile("version.json");
		if (path.EndsWith(".png") || path.EndsWith(".jpg")) return (200, "image/png", Png);
		if (path.EndsWith(".zip")) {
			JsonObject catalog = Catalog();
			JsonNode single = catalog["single"].AsArray().FirstOrDefault(x => new Uri((string)x["fileUrl"]).AbsolutePath == path);
			if (single != null) return Zip(LessonFiles(single));
			JsonNode cards = catalog["wordCards"][path];
			if (cards != null) return Zip(CardFiles((int)cards));
		}
		return NotFound();
	}

	// Status 0 when the posted receipt's productId is the store or discount in-app id of the package's
	// product; 1 otherwise. The receipt is market G's {"receipt": {"productId": …}} (the inner receipt
	// may also be a JSON string), or market T's JSON followed by ":" and more text.
	int PurchaseStatus(string packageId, string body)
	{
		JsonObject catalog = Catalog();
		JsonNode package = catalog["packages"].AsArray().FirstOrDefault(p => p["id"].ToString() == packageId);
		JsonNode product = package == null ? null : catalog["products"].AsArray().FirstOrDefault(p => p["id"].ToString() == package["iap"].ToString());
		string productId = null;
		foreach (string text in new[] { body, body.Contains(':') ? body.Substring(0, body.LastIndexOf(':')) : body }) {
			try {
				JsonNode json = JsonNode.Parse(text), receipt = json["receipt"] ?? json;
				if (receipt is JsonValue) receipt = JsonNode.Parse((string)receipt);
				productId = (string)receipt["productId"];
				break;
			} catch { }
		}
		bool ok = product != null && productId != null && (productId == (string)product["storeIapId"] || productId == (string)product["dcIapId"]);
		return ok ? 0 : 1;
	}

	// A lesson unzips into ContentsFolder + its FileName; these are its placeholder files.
	static (string, byte[])[] LessonFiles(JsonNode single) => new[] {
		("lesson.txt", Encoding.UTF8.GetBytes($"id={single["id"]}\ntitle={single["title"]}\nversion={single["version"]}\n")),
		("image.png", Png),
	};

	// Word cards unzip into ContentsFolder + the word type: NN/1.png…4.png, NN/1b.png…4b.png, NN/01.mp3…04.mp3.
	static (string, byte[])[] CardFiles(int characters) =>
		Enumerable.Range(1, characters).SelectMany(c => Enumerable.Range(1, 4).SelectMany(n => new[] {
			($"{c:00}/{n}.png", Png), ($"{c:00}/{n}b.png", Png), ($"{c:00}/{n:00}.mp3", new byte[] { 0x49, 0x44, 0x33, 3, 0, 0, 0, 0, 0, 0 }),
		})).ToArray();

	static (int, string, byte[]) Zip((string name, byte[] data)[] files)
	{
		var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (var f in files)
				using (Stream e = zip.CreateEntry(f.name).Open()) e.Write(f.data);
		return (200, "application/zip", ms.ToArray());
	}

	JsonObject Catalog() => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "catalog.json"))).AsObject();

	JsonObject Pick(params string[] keys)
	{
		JsonObject catalog = Catalog();
		var o = new JsonObject();
		foreach (string k in keys) o[k] = catalog[k].DeepClone();
		return o;
	}

	string Setting(string key) => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "settings.json")))[key].ToString();

	// version.json and abtest.json are served as they are; a missing file answers 404.
	(int, string, byte[]) DataFile(string name)
	{
		string file = Path.Combine(dataDir, name);
		return File.Exists(file) ? (200, JSON, File.ReadAllBytes(file)) : NotFound();
	}

	static (int, string, byte[]) Text(string text) => (200, TEXT, Encoding.UTF8.GetBytes(text));
	static (int, string, byte[]) NotFound() => (404, TEXT, Encoding.UTF8.GetBytes("not found"));
	static (int, string, byte[]) Json(JsonNode json) => (200, JSON, Encoding.UTF8.GetBytes(json.ToJsonString(Out)));

	// A white RGB PNG: IHDR, one zlib IDAT of filter-0 rows, IEND, each chunk with its CRC32.
	static byte[] BlankPng(int w, int h)
	{
		byte[] rows = new byte[h * (1 + w * 3)];
		for (int i = 0; i < rows.Length; i++) rows[i] = (byte)(i % (1 + w * 3) == 0 ? 0 : 255);
		var idat = new MemoryStream();
		using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(rows);
		byte[] ihdr = new byte[13];
		BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
		BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
		ihdr[8] = 8; ihdr[9] = 2;
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		foreach (var (type, data) in new[] { ("IHDR", ihdr), ("IDAT", idat.ToArray()), ("IEND", new byte[0]) }) {
			byte[] chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			byte[] n = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(n, data.Length);
			png.Write(n);
			png.Write(chunk);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in chunk) {
				crc ^= b;
				for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(n, ~crc);
			png.Write(n);
		}
		return png.ToArray();
	}
}
