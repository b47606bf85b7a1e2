// The host: opens a scene, runs the engine stand-in's frames in real time and reads one command a
// line from standard input, printing what a player sees and hears.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Arguments are read in order: "--debug" sets Engine.DebugBuild, "--prefs" takes the next
	/// argument as the prefs file, and any other word names the scene to open, so the last such
	/// word wins over the default TopMenu.
	/// </summary>
	public static int Main(string[] args)
	{
		string scene = "TopMenu";
		PlayerPrefs.FilePath = "game.prefs.json";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--debug") Engine.DebugBuild = true;
			else if (args[i] == "--prefs") PlayerPrefs.FilePath = args[++i];
			else scene = args[i];
		}
		Scenes.Register();
		Engine.Load(scene);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so a background thread feeds lines into the queue and the frame
		// loop only takes what is ready; when input ends it queues "quit", which ends the loop and
		// saves the prefs.
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.Add("quit"); }) { IsBackground = true }.Start();

		// next is the clock time in seconds at which the current frame should end; wait counts
		// frames still to run before commands are taken again.
		Stopwatch clock = Stopwatch.StartNew();
		double next = 0;
		int wait = 0;
		// Commands apply between frames as they come; "frames N" holds the next ones for N frames.
		while (true)
		{
			string line = null;
			while (wait == 0 && lines.TryTake(out line) && line.Trim() != "quit")
			{
				Console.WriteLine("> " + line);
				// A command that throws, such as one naming a missing object, prints "? " and the
				// message and leaves wait as it was.
				try { wait = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
				catch (Exception e) { Console.WriteLine("? " + e.Message); }
			}
			if (line != null && line.Trim() == "quit") break;
			// Trace: "frames 3" sets wait to 3; the loop then steps three frames while it counts
			// 2, 1, 0, and takes commands again on the fourth pass.
			if (wait > 0) wait--;
			// A fixed step from targetFrameRate, or 60 a second when that is 0 or less: 30 gives
			// about 0.033 s a frame.
			float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			Engine.Step(dt);
			next += dt;
			// next grows by whole steps rather than from the clock, so frames that ran late get no
			// sleep and run back to back until the schedule is met again.
			int sleep = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
			if (sleep > 0) Thread.Sleep(sleep);
		}
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>
	/// Throws rather than returning null, so a wrong name ends only the current command, with an
	/// error line.
	/// </summary>
	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new Exception("no active object " + name);
		return go;
	}

	// Applies one command; returns how many frames to run before the next one.
	public static int Run(string[] w)
	{
		switch (w.Length == 0 ? "" : w[0])
		{
			case "": return 0;
			// OldPlayer is set by every load, so a later load without "PlayerCtrl" goes back to
			// PlayerCtrlNew.
			case "load": Scenes.OldPlayer = w.Length > 2 && w[2] == "PlayerCtrl"; Application.LoadLevel(w[1]); return 0;
			case "frames": return int.Parse(w[1]);
			// The rest of the line is joined back with spaces because names such as "UI Root"
			// contain one; with no name the whole scene is printed.
			case "show": Show(w.Length > 1 ? Find(string.Join(" ", w.Skip(1))) : null); return 0;
			case "click": Click(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); return 0;
			case "key": if (w[2] == "down") Input.PressKey(w[1]); else Input.ReleaseKey(w[1]); return 0;
			case "touch": Input.AddTouch(F(w[1]), F(w[2])); return 0;
			case "untouch": if (w.Length > 1) Input.RemoveTouch(int.Parse(w[1])); else Input.ClearTouches(); return 0;
			case "type": Find(w[1]).GetComponent<UIInput>().value = string.Join(" ", w.Skip(2)); return 0;
			case "mouse": Input.Click(F(w[1]), F(w[2])); return 0;
			case "hit": Engine.Collide(Find(w[1]), Find(w[2]), "Enter"); return 0;
			case "trigger": Engine.Trigger(Find(w[1]), Find(w[2]), "Enter"); return 0;
			// Leave does not say which kind of contact it ends, so it sends the Exit of both a
			// collision and a trigger.
			case "leave":
				Engine.Collide(Find(w[1]), Find(w[2]), "Exit");
				Engine.Trigger(Find(w[1]), Find(w[2]), "Exit");
				return 0;
			case "visible": Engine.Send(Find(w[1]), "OnBecameVisible"); return 0;
			case "invisible": Engine.Send(Find(w[1]), "OnBecameInvisible"); return 0;
			case "move": Transform t = Find(w[1]).transform; t.position = new Vector3(F(w[2]), F(w[3]), t.position.z); return 0;
			case "pause": Engine.Broadcast("OnApplicationPause", true); return 0;
			case "resume": Engine.Broadcast("OnApplicationPause", false); return 0;
			case "pref":
				// A value that parses as an integer goes to SetInt and any other to SetString:
				// "pref stamina 5" stores int 5, "pref name ab" stores "ab"; either is saved at
				// once.
				if (int.TryParse(w[2], out int n)) PlayerPrefs.SetInt(w[1], n); else PlayerPrefs.SetString(w[1], w[2]);
				PlayerPrefs.Save();
				return 0;
			default: throw new Exception("unknown command " + w[0]);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// An NGUI button's message to its target, with its argument read as the method's parameter type.
	static void Click(GameObject target, string method, string arg)
	{
		// The first method with that name on any component, public or not, supplies the parameter
		// type; with no such method, no parameter or no argument the message is sent with null.
		object value = null;
		ParameterInfo p = target.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(m => m.Name == method).Select(m => m.GetParameters().FirstOrDefault()).FirstOrDefault();
		if (arg != null && p != null)
		{
			Type t = p.ParameterType;
			// GameObject and Transform arguments are looked up by object name and enums by member
			// name, and any other type stays a string: "click X SetFlag true" with a bool
			// parameter sends true.
			value = t == typeof(GameObject) ? Find(arg) : t == typeof(Transform) ? Find(arg).transform
				: t.IsEnum ? Enum.Parse(t, arg) : t == typeof(bool) ? bool.Parse(arg) : t == typeof(int) ? int.Parse(arg) : t == typeof(float) ? F(arg) : arg;
		}
		target.SendMessage(method, value);
	}

	// The active objects with what they show, or one object and its scripts' public fields.
	static void Show(GameObject only)
	{
		Console.WriteLine("scene " + Engine.LoadedLevel + ", frame rate " + Application.targetFrameRate);
		foreach (GameObject go in only != null ? new[] { only } : Engine.ActiveObjects().Where(go => go.transform.parent == null))
			Print(go, 0, only != null);
		GameObject gs = GameObject.Find("GameSystemController");
		GameSystemController g = gs == null ? null : gs.GetComponent<GameSystemController>();
		if (g != null)
			Console.WriteLine("game state " + g.state + ", life " + g.Life + ", time " + g.playTimer.ToString("0.00") + ", coins " + g.CoinG + "/" + g.CoinS + "/" + g.CoinC);
	}

	// A serializable settings object shows its fields, as the inspector does.
	static string Describe(object v)
	{
		// Only the game's own [Serializable] types, which have no namespace, are expanded; other
		// values, null included, are concatenated as strings, so null prints as nothing.
		if (v == null || !v.GetType().IsDefined(typeof(SerializableAttribute), false) || v.GetType().Namespace != null) return "" + v;
		return "{ " + string.Join(", ", v.GetType().GetFields().Select(f => f.Name + " " + f.GetValue(v))) + " }";
	}

	static void Print(GameObject go, int depth, bool fields)
	{
		if (!go.activeSelf) return;
		List<string> parts = new List<string>();
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is UILabel l) parts.Add("label \"" + l.text + "\"" + (l.alpha < 1 ? " alpha " + l.alpha.ToString("0.00") : ""));
			else if (c is UISprite s) parts.Add(s.enabled ? "sprite" : "sprite hidden");
			else if (c is UISlider sl) parts.Add("slider " + sl.sliderValue.ToString("0.00"));
			else if (c is UIInput inp) parts.Add("input \"" + inp.value + "\"");
			else if (c is Rigidbody2D || c is MonoBehaviour && !(c is UIWidget)) parts.Add(c.GetType().Name);
		}
		if (go.GetComponent<UIWidget>() == null && go.transform.position != Vector3.zero) parts.Add("at " + go.transform.position);
		if (go.transform.rotation.eulerAngles != Vector3.zero) parts.Add("rotation " + go.transform.rotation.eulerAngles);
		if (go.transform.localScale != Vector3.one) parts.Add("scale " + go.transform.localScale.x.ToString("0.00"));
		if (go.GetComponent<FadeCtrl>() != null) parts.Add("fade " + go.GetComponent<FadeCtrl>().fadealpha.ToString("0.00"));
		Console.WriteLine(new string(' ', depth * 2) + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
		// Fields are printed only for the object asked for; its children are printed with fields
		// off.
		if (fields)
			foreach (MonoBehaviour b in go.GetComponents<Component>().OfType<MonoBehaviour>())
				foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					Console.WriteLine(new string(' ', depth * 2 + 2) + b.GetType().Name + "." + f.Name + " = " + Describe(f.GetValue(b)));
		foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, false);
	}
}
