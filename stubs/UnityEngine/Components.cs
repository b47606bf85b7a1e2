// Stand-in for Unity's built-in components: 2D physics bodies and contacts, Camera, Animator and audio.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	// Moves its transform by its velocity each fixed step, under gravity when not kinematic. There
	// is no collision detection: the host sends contacts.
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public float mass = 1, gravityScale = 1;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force * ((mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime) / mass);
		}

		internal void Simulate(float dt)
		{
			if (!isKinematic) velocity += (Vector2)Physics.gravity * (gravityScale * dt);
			transform.position += (Vector3)(velocity * dt);
		}
	}

	public class Collision2D
	{
		public Collision2D(GameObject other) { gameObject = other; }
		public GameObject gameObject { get; private set; }
	}

	public class Collider2D : Behaviour
	{
		internal static Collider2D Of(GameObject go)
		{
			Collider2D c = go.GetComponent<Collider2D>();
			if (c == null) { c = new Collider2D(); c.go = go; }
			return c;
		}
	}

	// An orthographic camera: a screen point maps into the view around the camera's position.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}

	// Keeps its parameters and a current state: the first transition whose bool parameter is true,
	// else the default state. The host gives it the transitions of its controller asset.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly List<KeyValuePair<string, string>> transitions = new List<KeyValuePair<string, string>>();
		public string defaultState = "run";

		public void AddTransition(string boolParameter, string state) { transitions.Add(new KeyValuePair<string, string>(boolParameter, state)); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool b) && b; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0; }
		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			KeyValuePair<string, string> t = transitions.FirstOrDefault(kv => GetBool(kv.Key));
			return new AnimatorStateInfo { state = t.Value ?? defaultState };
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	// Playing prints the clip's name and volume, so a player hears it in the output.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		float vol = 1, startTime;
		bool playing;

		public float volume
		{
			get { return vol; }
			set { if (value != vol && isPlaying) Engine.Emit("sound: " + clip.name + " volume " + value.ToString("0.##")); vol = value; }
		}

		public bool isPlaying { get { return playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length); } }

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			startTime = Time.unscaledTime;
			Engine.Emit("sound: " + clip.name + " volume " + vol.ToString("0.##") + (mute ? " (muted)" : "") + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			if (isPlaying) Engine.Emit("sound stopped: " + clip.name);
			playing = false;
		}
	}
}
