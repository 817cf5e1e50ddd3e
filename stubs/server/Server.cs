// Replacement of the purchase-log server (POST: SendLog's upload) and stand-in of the native-ad server
// (GET /ad: the ad description XML; GET /image.png, /video.mp4: blank placeholders; other GETs: 200).
// Usage: dotnet run --project stubs/server -- PORT [LOGFILE]   (listens on 127.0.0.1 only)
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Serves HTTP on one local port from an accept loop that re-arms itself on each request; Handle
/// answers every request, a thrown exception turns into status 500, and the response is then
/// closed. A POST body passes only if its key equals the hash of the data with CallerId inserted at
/// an index taken from the hash of the time; a passing body is Base64-decoded, gunzipped and
/// appended to the log file, and any other body gets 400. GETs return an ad XML that points back to
/// this server, a blank 1200x628 grayscale PNG, a frameless MP4 or "OK".
/// </summary>
public class StandInServer
{
	const string CallerId = "CALLER_ID_PLACEHOLDER";
	readonly HttpListener _listener = new HttpListener();
	readonly string _base, _logFile;

	public StandInServer(int port, string logFile)
	{
		_base = "http://127.0.0.1:" + port;
		_logFile = logFile;
		_listener.Prefixes.Add(_base + "/");
	}

	public static void Main(string[] args)
	{
		StandInServer s = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 8124, args.Length > 1 ? args[1] : "purchase-log.txt");
		s.Start();
		Console.WriteLine("stand-in server on " + s._base);
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
	}

	public void Start()
	{
		_listener.Start();
		_listener.BeginGetContext(OnContext, null);
	}

	public void Stop() { _listener.Close(); }

	void OnContext(IAsyncResult ar)
	{
		HttpListenerContext c;
		try { c = _listener.EndGetContext(ar); _listener.BeginGetContext(OnContext, null); }
		catch (Exception) { return; }
		try { Handle(c.Request, c.Response); }
		catch (Exception e) { Console.WriteLine("server: " + e.Message); c.Response.StatusCode = 500; }
		c.Response.Close();
	}

	void Handle(HttpListenerRequest req, HttpListenerResponse res)
	{
		Console.WriteLine("server: " + req.HttpMethod + " " + req.Url.PathAndQuery);
		if (req.HttpMethod == "POST")
		{
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			string log = Upload(body);
			if (log == null) { res.StatusCode = 400; return; }
			File.AppendAllText(_logFile, log);
			Console.Write("server: purchase log\n" + log);
			return;
		}
		byte[] data;
		if (req.Url.AbsolutePath == "/ad") { res.ContentType = "text/xml"; data = Encoding.UTF8.GetBytes(AdXml()); }
		else if (req.Url.AbsolutePath == "/image.png") { res.ContentType = "image/png"; data = Png(1200, 628); }
		else if (req.Url.AbsolutePath == "/video.mp4") { res.ContentType = "video/mp4"; data = Mp4(1280, 720); }
		else data = Encoding.UTF8.GetBytes("OK");
		res.OutputStream.Write(data, 0, data.Length);
	}

	/// <summary>The log in a SendLog upload, or null when the key does not match SendLog's hash rule.</summary>
	static string Upload(string body)
	{
		Match m = Regex.Match(body, "time=([0-9]+)&data=([A-Za-z0-9+/=]+)&key=([0-9]+)");
		if (!m.Success) return null;
		string time = m.Groups[1].Value, data = m.Groups[2].Value;
		int index = (int)((long)Hash(time) % data.Length);
		if (Hash(data.Insert(index, CallerId)).ToString() != m.Groups[3].Value) return null;
		using (GZipStream gz = new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress))
			return new StreamReader(gz, Encoding.UTF8).ReadToEnd();
	}

	static uint Hash(string s)
	{
		uint h = 3878913441;
		foreach (byte b in Encoding.UTF8.GetBytes(s)) h = (uint)((h * (ulong)34246181 & 0xFFFFFFFF) ^ b);
		return h;
	}

	string AdXml()
	{
		return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Response><Ad>"
			+ "<Assets><Video>" + _base + "/video.mp4</Video><Image>" + _base + "/image.png</Image></Assets>"
			+ "<Actions><Action>" + _base + "/click</Action></Actions>"
			+ "<Trackers><Tracker type=\"impression\">" + _base + "/track/impression</Tracker>"
			+ "<Tracker type=\"completion\">" + _base + "/track/completion</Tracker>"
			+ "<Tracker type=\"optout\">" + _base + "/optout</Tracker></Trackers>"
			+ "</Ad></Response>\n";
	}

	static byte[] Png(int w, int h)
	{
		MemoryStream raw = new MemoryStream();
		using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			for (int y = 0; y < h; y++) { z.WriteByte(0); z.Write(new byte[w], 0, w); }
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
		Chunk(png, "IHDR", Concat(BE(w), BE(h), new byte[] { 8, 0, 0, 0, 0 }));
		Chunk(png, "IDAT", raw.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}
	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] t = Encoding.ASCII.GetBytes(type);
		s.Write(BE(data.Length), 0, 4); s.Write(t, 0, 4); s.Write(data, 0, data.Length);
		s.Write(BE((int)Crc32(Concat(t, data))), 0, 4);
	}
	static uint Crc32(byte[] d)
	{
		uint c = 0xFFFFFFFF;
		foreach (byte b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
		return ~c;
	}

	/// <summary>An MP4 with no frames: ftyp and a track header giving the frame size.</summary>
	static byte[] Mp4(int w, int h)
	{
		byte[] tkhd = Box("tkhd", Concat(new byte[76], BE(w << 16), BE(h << 16)));
		return Concat(Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom")), Box("moov", Box("trak", tkhd)));
	}
	static byte[] Box(string type, byte[] body) { return Concat(BE(body.Length + 8), Encoding.ASCII.GetBytes(type), body); }
	static byte[] BE(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
	static byte[] Concat(params byte[][] parts)
	{
		MemoryStream m = new MemoryStream();
		foreach (byte[] p in parts) m.Write(p, 0, p.Length);
		return m.ToArray();
	}
}
