// Test harness: the server stand-in as a child process, a canned-reply proxy, and a base class that
// gives each test a fresh engine, fresh preferences and the frames, commands and waits it drives.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// `dotnet GameServer.dll --urls http://127.0.0.1:PORT [options]`, killed on Dispose.
public sealed class Server : IDisposable
{
	public readonly string Url;
	readonly Process process;

	public Server() : this(new string[0]) { }
	Server(string[] options)
	{
		Url = "http://127.0.0.1:" + FreePort();
		string dll = typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ServerDll").Value;
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string a in new[] { dll, "--urls", Url }.Concat(options)) psi.ArgumentList.Add(a);
		process = Process.Start(psi);
		process.OutputDataReceived += (s, e) => { };
		process.ErrorDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		Stopwatch sw = Stopwatch.StartNew();
		while (true)
		{
			try { Get("c_version_get"); return; }
			catch (Exception) when (sw.Elapsed.TotalSeconds < 30 && !process.HasExited) { Thread.Sleep(100); }
		}
	}

	public static Server Start(params string[] options) { return new Server(options); }

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	HttpClient Client() { return new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Url) }) { Timeout = TimeSpan.FromSeconds(5) }; }
	public string Get(string path) { using (HttpClient c = Client()) return c.GetStringAsync("http://api.example/runner/" + path).Result; }
	public string Post(string path, params string[] kv)
	{
		var form = new FormUrlEncodedContent(Enumerable.Range(0, kv.Length / 2).Select(i => new KeyValuePair<string, string>(kv[2 * i], kv[2 * i + 1])));
		using (HttpClient c = Client()) return c.PostAsync("http://api.example/runner/" + path, form).Result.Content.ReadAsStringAsync().Result;
	}
	public int Stamina(string uid) { return int.Parse(Post("c_user_stamina", "uid", uid).Split(':')[1].Split(',')[0]); }
	public void SetStamina(string uid, int n) { Post("c_develop_user/user_stamina_update", "uid", uid, "recovery", n.ToString()); }

	public void Dispose()
	{
		try { process.Kill(true); process.WaitForExit(5000); } catch (Exception) { }
		process.Dispose();
	}
}

// The main server for the run, and the ones with other options, started when first asked for.
public sealed class Servers : IDisposable
{
	public readonly Server Main = new Server();
	Server odd, maintenance;
	public const string Notice = "本日メンテナンス予定";
	public Server Odd { get { return odd ?? (odd = Server.Start("--version", "9.9", "--notice", Notice, "--ban", "BANNED")); } }
	public Server Maintenance { get { return maintenance ?? (maintenance = Server.Start("--maintenance")); } }
	public void Dispose() { Main.Dispose(); odd?.Dispose(); maintenance?.Dispose(); }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Servers> { }

// Answers every request with one body (a proxy that has a canned reply), or, with null, accepts
// and never answers.
public sealed class FakeProxy : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	public readonly string Url;

	public FakeProxy(string body)
	{
		listener.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		if (body != null) Task.Run(() => Serve(body));
	}

	async Task Serve(string body)
	{
		byte[] reply = Encoding.UTF8.GetBytes(body);
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nConnection: close\r\nContent-Length: " + reply.Length + "\r\n\r\n");
		while (true)
		{
			TcpClient c;
			try { c = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
			_ = Task.Run(() =>
			{
				using (c)
				using (NetworkStream s = c.GetStream())
				{
					StreamReader r = new StreamReader(s, Encoding.ASCII);
					int length = 0;
					for (string line; !string.IsNullOrEmpty(line = r.ReadLine());)
						if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
					r.ReadBlock(new char[length], 0, length);
					s.Write(head.Concat(reply).ToArray());
				}
			});
		}
	}

	public void Dispose() { listener.Stop(); }
}

public class Probe : MonoBehaviour
{
	public Action Act;
	void Update() { Act(); }
}

[Collection("game")]
public abstract class GameTest : IDisposable
{
	protected readonly Servers Servers;
	protected readonly List<string> Out = new List<string>();
	protected readonly string Uid = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest(Servers servers)
	{
		Servers = servers;
		Engine.Reset();
		Engine.Output = line => { lock (Out) Out.Add(line); };
		Engine.DebugBuild = false;
		PlayerPrefs.FilePath = prefs;
		PlayerPrefs.Reload();
		PlayerPrefs.SetString("user_id", Uid + "0123456789");
		PlayerPrefs.Save();
		WWW.Proxy = servers.Main.Url;
		Scenes.Register();
		Scenes.OldPlayer = false;
	}

	// A script's exception is logged and the game goes on, as in Unity: none may occur.
	public void Dispose()
	{
		lock (Out) Assert.DoesNotContain(Out, l => l.StartsWith("error:"));
		Engine.Reset();
		Engine.Output = Console.WriteLine;
		File.Delete(prefs);
	}

	protected const float Dt = 1 / 60f;
	protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(Dt); }

	// One host command, then the frames it asks for.
	protected static void Run(string command) { Frames(Program.Run(command.Split(' '))); }

	// Steps frames until cond holds, bounded by real time (server replies take real time).
	protected static void Until(Func<bool> cond, string what, double seconds = 10)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!cond())
		{
			if (sw.Elapsed.TotalSeconds > seconds) throw new Xunit.Sdk.XunitException("timed out after " + seconds + " s waiting for " + what);
			Engine.Step(Dt);
			Thread.Sleep(1);
		}
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	protected static string Text(string label) { return Get<UILabel>(label).text; }
	protected static bool Shown(string name) { return GameObject.Find(name) != null; }
	protected static float Scale(string name) { return GameObject.Find(name).transform.localScale.x; }
	protected static GameSystemController Gsc { get { return Get<GameSystemController>("GameSystemController"); } }
	protected static GameObject Player { get { return GameObject.Find("miku_p"); } }

	protected int Count(string text) { lock (Out) return Out.Count(l => l.Contains(text)); }
	// An output line that is the text, or the text and more after a space.
	protected void Heard(string text)
	{
		lock (Out) Assert.True(Out.Any(l => l == text || l.StartsWith(text + " ")), "no output line \"" + text + "\" in:\n" + string.Join("\n", Out));
	}
	protected void Forget() { lock (Out) Out.Clear(); }

	// The title as the host opens it, with the server's replies in.
	protected void Title()
	{
		Engine.Load("TopMenu");
		Until(() => Find("stamina_min") != null && Text("stamina_min") != "", "the stamina count");
	}

	// A stage loaded by the host's command, run through its countdown.
	protected void Stage(string scene = "sc1", string controller = "")
	{
		Run(("load " + scene + " " + controller).Trim());
		Frames(1);
		if (controller == "") Countdown();
	}

	protected static void Countdown()
	{
		Until(() => Shown("CountNum") && Text("CountNum") == "GO!", "the countdown");
		Frames(2);
	}

	protected static void Loaded(string scene) { Until(() => Engine.LoadedLevel == scene, "scene " + scene); }

	protected void Checkpoints()
	{
		for (int i = 0; i < 4; i++) Run("trigger miku_p CheckPoint" + i);
	}

	// Clears the stage and waits for the result dialog's buttons.
	protected void ClearStage(bool skip)
	{
		Checkpoints();
		Run("trigger miku_p p_goal");
		Until(() => Gsc.state >= GameSystemController.State.CLEAR_CALC_SCORE_TIME, "the clear chain's replies");
		if (skip) Run("click UIController OnClickSkipScoreCalc");
		Until(() => Shown("BtnResultMenu"), "the result buttons");
	}
}
