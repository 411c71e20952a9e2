// Stand-in for the game's server: a small HTTP server on 127.0.0.1, in memory. It answers the
// commands GameController posts (AuthWithFacebookToken, SavePlayerScore, GetGlobalLeaderboard) in
// the server's "answer" list format, and adds GetSpecialOffer and GetServiceInfo (news, ad
// settings) from GameServer.json to every answer. It serves the news image as a blank PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer : IDisposable
{
	class Player { public string id, name, token; public int score, topFloor; }

	readonly HttpListener listener = new HttpListener();
	readonly List<Player> players = new List<Player>();
	readonly Dictionary<string, object> settings;
	readonly string baseUrl;
	public string url { get { return baseUrl + "api/index.php"; } }

	public GameServer()
	{
		var settingsPath = Path.Combine(AppContext.BaseDirectory, "GameServer.json");
		settings = (File.Exists(settingsPath) ? Facebook.MiniJSON.Json.Deserialize(File.ReadAllText(settingsPath)) : null) as Dictionary<string, object>
			?? new Dictionary<string, object>();
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		baseUrl = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(baseUrl);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }
			try { Answer(ctx); }
			catch (Exception e) { ctx.Response.StatusCode = 500; Write(ctx, Encoding.UTF8.GetBytes(e.Message), "text/plain"); }
		}
	}

	static void Write(HttpListenerContext ctx, byte[] body, string type)
	{
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = body.Length;
		ctx.Response.OutputStream.Write(body, 0, body.Length);
		ctx.Response.Close();
	}

	void Answer(HttpListenerContext ctx)
	{
		if (ctx.Request.Url.AbsolutePath.EndsWith(".png"))
		{
			Write(ctx, new UnityEngine.Texture2D(600, 200).EncodeToPNG(), "image/png");
			return;
		}
		string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
		var form = body.Split('&').Where(p => p.Contains('='))
			.ToDictionary(p => Uri.UnescapeDataString(p.Split('=')[0].Replace('+', ' ')), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1).Replace('+', ' ')));
		var answer = new List<object>();
		string command;
		form.TryGetValue("command", out command);
		lock (players)
		{
			if (command == "AuthWithFacebookToken") answer.Add(Auth(form));
			else if (command == "SavePlayerScore") answer.Add(SaveScore(form));
			else if (command == "GetGlobalLeaderboard") answer.Add(Leaderboard(form));
		}
		answer.Add(Result("GetSpecialOffer", settings.ContainsKey("special_offers") ? settings["special_offers"] : new List<object>()));
		var info = new Dictionary<string, object>();
		if (settings.TryGetValue("news", out var news) && news is Dictionary<string, object> n)
		{
			var copy = new Dictionary<string, object>(n);
			copy["image"] = baseUrl + n["image"];
			info["news"] = copy;
		}
		if (settings.TryGetValue("ad_settings", out var ads)) info["ad_settings"] = ads;
		answer.Add(Result("GetServiceInfo", info));
		Write(ctx, Encoding.UTF8.GetBytes(Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "answer", answer } })), "application/json");
	}

	static Dictionary<string, object> Result(string command, object result, params string[] errors)
	{
		var data = new Dictionary<string, object> { { "errors", errors.ToList() } };
		if (errors.Length == 0) data["result"] = result;
		return new Dictionary<string, object> { { "command", command }, { "data", data } };
	}

	static Dictionary<string, object> Record(Player p, int rank = -1)
	{
		var d = new Dictionary<string, object> { { "id", p.id }, { "name", p.name }, { "score", p.score }, { "top_floor", p.topFloor } };
		if (rank >= 0) d["rank"] = rank;
		else d["token"] = p.token;
		return d;
	}

	Player Find(Dictionary<string, string> form)
	{
		string id, token;
		form.TryGetValue("id", out id); form.TryGetValue("token", out token);
		return players.FirstOrDefault(p => p.id == id && p.token == token);
	}

	/// The player's id is the sign-in user's id, which the token is checked against.
	object Auth(Dictionary<string, string> form)
	{
		string fbToken, name;
		form.TryGetValue("fb_token", out fbToken);
		string userId = Facebook.Unity.FB.UserOfToken(fbToken);
		if (userId == null) return Result("AuthWithFacebookToken", null, "error_invalid_fb_token");
		form.TryGetValue("name", out name);
		var p = players.FirstOrDefault(x => x.id == userId);
		if (p == null) players.Add(p = new Player { id = userId });
		p.name = name;
		p.token = Guid.NewGuid().ToString("N");
		return Result("AuthWithFacebookToken", Record(p));
	}

	object SaveScore(Dictionary<string, string> form)
	{
		var p = Find(form);
		if (p == null) return Result("SavePlayerScore", null, "error_invalid_token");
		int score, floor;
		int.TryParse(form.ContainsKey("score") ? form["score"] : "", out score);
		int.TryParse(form.ContainsKey("top_floor") ? form["top_floor"] : "", out floor);
		p.score = Math.Max(p.score, score);
		p.topFloor = Math.Max(p.topFloor, floor);
		return Result("SavePlayerScore", Record(p));
	}

	object Leaderboard(Dictionary<string, string> form)
	{
		if (form.ContainsKey("id") && Find(form) == null) return Result("GetGlobalLeaderboard", null, "error_invalid_token");
		var ranked = players.OrderByDescending(p => p.score).ThenByDescending(p => p.topFloor).Select((p, i) => (object)Record(p, i)).ToList();
		return Result("GetGlobalLeaderboard", new Dictionary<string, object> { { "leaderboard", ranked } });
	}
}
