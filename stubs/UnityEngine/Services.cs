// Stand-in for Unity's static services: Time, Input, Screen, PlayerPrefs, Application, Debug,
// Handheld and Physics. The host sets the input and the settings through their public members.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch real = Stopwatch.StartNew();
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 with no setter in this stub; in Unity, fixedDeltaTime defaults to 0.02 and
		/// scripts can set it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)real.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode { None, C, X, Z }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> pressed = new HashSet<string>();
		static readonly List<Touch> touches = new List<Touch>();
		static bool mouseDown;
		static int fingers;

		public static bool GetKey(string name) { return held.Contains(name.ToLowerInvariant()); }
		public static bool GetKey(KeyCode key) { return GetKey(key.ToString()); }
		public static bool GetKeyDown(string name) { return pressed.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
		/// <summary>
		/// In this stub only button 0 can report a press, while Unity reports the right and middle
		/// buttons as well.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		// The host's side: what the player presses, clicks and touches before the next frame.
		public static void PressKey(string name) { name = name.ToLowerInvariant(); held.Add(name); pressed.Add(name); }
		public static void ReleaseKey(string name) { held.Remove(name.ToLowerInvariant()); }
		public static void Click(float x, float y) { mousePosition = new Vector3(x, y, 0); mouseDown = true; }
		public static void AddTouch(float x, float y) { touches.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began, fingerId = fingers++ }); }
		public static void ClearTouches() { touches.Clear(); }
		// Lifts one finger: the touches after it move down a slot, as in Unity.
		public static void RemoveTouch(int index) { touches.RemoveAt(index); }

		internal static void EndFrame()
		{
			pressed.Clear();
			mouseDown = false;
			for (int i = 0; i < touches.Count; i++) { Touch t = touches[i]; t.phase = TouchPhase.Stationary; touches[i] = t; }
		}
		internal static void Clear() { held.Clear(); EndFrame(); touches.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 in this stub, whatever the window; Unity reports the actual screen
		/// or window size.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	// Kept in a JSON file (the host names it) so that settings outlast a restart.
	public static class PlayerPrefs
	{
		public static string FilePath;
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (FilePath != null && File.Exists(FilePath))
					foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
						values[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { if (FilePath != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
		// Forgets what is in memory, so the next read comes from the file, as after a restart.
		public static void Reload() { values = null; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void OpenURL(string url) { Engine.Emit("open url: " + url); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Engine.DebugBuild; } }
		public static void Log(object message) { Engine.Emit("log: " + message); }
		public static void LogError(object message) { Engine.Emit("error: " + message); }
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { Engine.Emit("activity indicator: on"); }
		public static void StopActivityIndicator() { Engine.Emit("activity indicator: off"); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
