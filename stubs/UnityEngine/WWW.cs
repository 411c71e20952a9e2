// Stand-in for Unity's WWW and WWWForm: a real HTTP request (POST with a form, or GET), awaited
// by coroutines (the frame waits for the answer); texture reads the size of a PNG answer. Also
// UnityEngine.SocialPlatforms.Range, the range of rows the leaderboard tables use.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		byte[] data;
		string err;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			task = Fetch(url, form);
		}
		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				var resp = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				data = await resp.Content.ReadAsByteArrayAsync();
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { err = e.Message; data = new byte[0]; }
		}
		/// A coroutine waiting on the request resumes once it has its answer (the host's frames
		/// are faster than real time, so the frame waits for the local answer).
		public override bool keepWaiting { get { task.Wait(); return false; } }
		public string error { get { task.Wait(); return err; } }
		public byte[] bytes { get { task.Wait(); return data; } }
		public string text { get { task.Wait(); return System.Text.Encoding.UTF8.GetString(data ?? new byte[0]); } }
		public Texture2D texture
		{
			get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public struct Range
	{
		public int from, count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}
}
