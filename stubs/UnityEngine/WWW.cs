// Stand-in for Unity's WWW and WWWForm: real HTTP GETs and form POSTs, sent through the HTTP proxy
// named by http_proxy (or Engine's Proxy setting), so that the game's URLs stay as written.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		/// <summary>
		/// Unity's WWW has no such setting; here each request goes through this proxy as it stands
		/// when the request starts, or goes direct when it is null or empty.
		/// </summary>
		public static string Proxy = Environment.GetEnvironmentVariable("http_proxy");
		static HttpClient client;
		static string clientProxy;

		volatile bool done;
		string body, err;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			HttpClient http = Client();
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = form == null ? await http.GetAsync(url)
						: await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					body = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { err = e.Message; }
				done = true;
			});
		}

		static HttpClient Client()
		{
			if (client == null || clientProxy != Proxy)
			{
				HttpClientHandler h = new HttpClientHandler();
				if (!string.IsNullOrEmpty(Proxy)) h.Proxy = new WebProxy(Proxy);
				else h.UseProxy = false;
				client = new HttpClient(h);
				clientProxy = Proxy;
			}
			return client;
		}

		public bool isDone { get { return done; } }
		public string text { get { return done ? body ?? string.Empty : string.Empty; } }
		public string error { get { return done ? err : null; } }
	}
}
