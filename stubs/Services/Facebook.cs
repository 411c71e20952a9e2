// Stand-in for the social sign-in SDK (Facebook.Unity): one local user on this machine. Init
// calls back at once, logins grant the permissions asked unless a test makes the user refuse,
// the session is kept in a file under persistentDataPath (as the SDK keeps it on the device), and
// the Graph calls the game makes are answered from memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public Texture2D Texture { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class FB
	{
		public static string AppId = "100000000000001";
		public static string userName = "Local Player";
		public static string userId = "10000001";
		/// Permissions the local user refuses (a test's call may fill it).
		public static readonly HashSet<string> refusedPermissions = new HashSet<string>();
		static int? score;
		static HideUnityDelegate onHide;
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// The session is kept on the device: the user id, then the granted permissions, a line each.
		static string SessionFile { get { return System.IO.Path.Combine(Application.persistentDataPath, "fb_session.txt"); } }

		public static void Init(InitDelegate onInit, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			onHide = onHideUnity;
			if (AccessToken.CurrentAccessToken == null && System.IO.File.Exists(SessionFile))
			{
				var lines = System.IO.File.ReadAllLines(SessionFile);
				SetToken(lines[0], lines.Skip(1).ToList());
			}
			onInit?.Invoke();
		}
		static void SetToken(string id, List<string> permissions)
		{
			AccessToken.CurrentAccessToken = new AccessToken { TokenString = "token-" + id, Permissions = permissions };
			lock (issuedTokens) issuedTokens[AccessToken.CurrentAccessToken.TokenString] = id;
		}
		public static void ActivateApp() { Debug.Log("FB: ActivateApp"); }
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }
		static void LogIn(IEnumerable<string> asked, FacebookDelegate<ILoginResult> callback)
		{
			onHide?.Invoke(false);
			var granted = asked.Where(p => !refusedPermissions.Contains(p)).ToList();
			var had = AccessToken.CurrentAccessToken?.Permissions ?? Enumerable.Empty<string>();
			var result = new Result();
			if (granted.Count == 0 && AccessToken.CurrentAccessToken == null) result.Error = "User cancelled login";
			else
			{
				SetToken(userId, had.Union(granted).ToList());
				System.IO.Directory.CreateDirectory(Application.persistentDataPath);
				System.IO.File.WriteAllLines(SessionFile, new[] { userId }.Concat(AccessToken.CurrentAccessToken.Permissions));
			}
			onHide?.Invoke(true);
			callback?.Invoke(result);
		}
		public static void LogOut() { AccessToken.CurrentAccessToken = null; System.IO.File.Delete(SessionFile); }
		static readonly Dictionary<string, string> issuedTokens = new Dictionary<string, string>();
		/// The user a token was issued to (what the game's server asks the sign-in service); null if none.
		public static string UserOfToken(string token) { lock (issuedTokens) return token != null && issuedTokens.TryGetValue(token, out var id) ? id : null; }
		/// Forgets what an app restart would (the session file stays).
		public static void Reset() { AccessToken.CurrentAccessToken = null; IsInitialized = false; score = null; refusedPermissions.Clear(); }

		/// <summary>
		/// Answers from memory only "me", a POST to "me/scores", the app's scores and
		/// "&lt;id&gt;/picture", where the SDK sends each query to the Graph API; here any other
		/// path, or any query without a login, gives an error result.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData = null)
		{
			var r = new Result { ResultDictionary = new Dictionary<string, object>() };
			var path = query.Split('?')[0].Trim('/').Split('/');
			if (!IsLoggedIn) r.Error = "No session";
			else if (path.Length == 1 && path[0] == "me") { r.ResultDictionary["name"] = userName; r.ResultDictionary["id"] = userId; }
			else if (path.Length == 2 && path[1] == "scores" && path[0] == "me" && method == HttpMethod.POST)
			{
				if (formData != null && formData.TryGetValue("score", out var s) && int.TryParse(s, out var v)) { score = v; r.ResultDictionary["success"] = true; }
				else r.Error = "score missing";
			}
			else if (path.Length == 2 && path[1] == "scores" && path[0] == AppId)
			{
				var data = new List<object>();
				if (score.HasValue)
					data.Add(new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "id", userId }, { "name", userName } } }, { "score", (long)score.Value } });
				r.ResultDictionary["data"] = data;
			}
			else if (path.Length == 2 && path[1] == "picture")
			{
				if (formData != null && formData.TryGetValue("redirect", out var red) && red == "false")
					r.ResultDictionary["data"] = new Dictionary<string, object> { { "is_silhouette", path[0] != userId }, { "url", "local" } };
				else r.Texture = new Texture2D(formData != null && formData.ContainsKey("width") ? int.Parse(formData["width"]) : 50, formData != null && formData.ContainsKey("height") ? int.Parse(formData["height"]) : 50);
			}
			else r.Error = "Unknown path " + query;
			callback?.Invoke(r);
		}
	}

	public static class Utilities
	{
		/// The SDK's typed lookup on result dictionaries: false when missing or of another type.
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			if (dictionary != null && dictionary.TryGetValue(key, out var o) && o is T t) { value = t; return true; }
			value = default(T);
			return false;
		}
	}
}

namespace Facebook.MiniJSON
{
	/// JSON to Dictionary<string, object> / List<object> / long / double / string / bool and back.
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (var doc = System.Text.Json.JsonDocument.Parse(json)) return Convert(doc.RootElement); }
			catch (System.Text.Json.JsonException) { return null; }
		}
		static object Convert(System.Text.Json.JsonElement e)
		{
			switch (e.ValueKind)
			{
				case System.Text.Json.JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case System.Text.Json.JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case System.Text.Json.JsonValueKind.String: return e.GetString();
				case System.Text.Json.JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
				case System.Text.Json.JsonValueKind.True: return true;
				case System.Text.Json.JsonValueKind.False: return false;
				default: return null;
			}
		}
		public static string Serialize(object o) { return System.Text.Json.JsonSerializer.Serialize(o); }
	}
}
