// Stand-in for Unity's smaller engine classes (engine): Time, Input, Screen, Camera, Application, Debug, Random, Resources, attributes, AnimationCurve, Animation, Animator, renderers, Sprite, ParticleSystem, audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float time => (float)Host.time;
		public static float deltaTime => Host.DeltaTime * timeScale;
		/// <summary>
		/// Advances by the fixed DeltaTime each frame rather than reading the real clock as Unity
		/// does.
		/// </summary>
		public static float realtimeSinceStartup => (float)Host.realtime;
	}

	// The host sets the mouse; Down/Up are true during the first Frame() after a change.
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		static readonly bool[] held = new bool[3], prev = new bool[3], down = new bool[3], up = new bool[3];
		public static void SetMouseButton(int button, bool isHeld) => held[button] = isHeld;
		public static bool GetMouseButton(int button) => held[button];
		public static bool GetMouseButtonDown(int button) => down[button];
		public static bool GetMouseButtonUp(int button) => up[button];
		internal static void NewFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				down[i] = held[i] && !prev[i];
				up[i] = !held[i] && prev[i];
				prev[i] = held[i];
			}
		}
		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			foreach (var a in new[] { held, prev, down, up }) Array.Clear(a);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size that the host may assign; in Unity these are read-only and follow
		/// the actual window.
		/// </summary>
		public static int width = 1080, height = 1920;
	}

	// Orthographic, unrotated: the screen's height spans 2 * orthographicSize world units, centred on the camera;
	// screen (0,0) is the bottom-left pixel. A point's screen z is its distance in front of the camera.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		float UnitsPerPixel => 2f * orthographicSize / Screen.height;
		/// <summary>
		/// The orthographic flag and the camera's rotation are ignored, so a camera set to
		/// perspective still maps orthographically here, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.GetFullPath("save");
		/// <summary>
		/// Always reports LinuxPlayer, whatever system the code runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string identifier { get; set; } = "com.example.match3";
		/// <summary>
		/// Only logs the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
	}

	public static class Debug
	{
		public static bool Enabled = true;
		static void Write(string prefix, object message)
		{
			if (Enabled) Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null"));
		}
		public static void Log(object message) => Write("[log] ", message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write("[warning] ", message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write("[error] ", message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		// One line: the exception and the method that threw it.
		public static void LogException(Exception e)
		{
			var m = new System.Diagnostics.StackTrace(e).GetFrames().FirstOrDefault()?.GetMethod();
			LogError($"{e.GetType().Name}: {e.Message}" + (m == null ? "" : $" (at {m.DeclaringType?.Name}.{m.Name})"));
		}
	}

	// xorshift128 like Unity's, seedable.
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static Random() { InitState(Environment.TickCount); }
		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1;
			s2 = s1 * 1812433253u + 1;
			s3 = s2 * 1812433253u + 1;
		}
		public static int seed { get => (int)s0; set => InitState(value); }
		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
		}
		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
		public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
	}

	// Load gives a blank placeholder named by the path's last segment, the same one for a path: a prefab GameObject
	// (see Host.Prefab), Sprite, AudioClip, AudioMixer, ScriptableObject...
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		public static Object Load(string path) => Load(path, typeof(GameObject));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (loaded.TryGetValue((path, type), out var o) && o) return o;
			string name = path.Split('/').Last();
			// A Component type gives null here, while Unity returns that component from the prefab
			// at the path.
			if (type == typeof(GameObject) || type == typeof(Object)) o = Host.Prefab(name);
			else if (type == typeof(Sprite)) o = Sprite.Blank(name);
			else if (type == typeof(AudioClip)) o = AudioClip.Blank(name);
			else if (typeof(Component).IsAssignableFrom(type)) return null;
			else
			{
				o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Serializer.New(type);
				o.name = name;
			}
			return loaded[(path, type)] = o;
		}
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8f) { } }
	public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Evaluated linearly between keys, clamped to the first/last key outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length => keys.Length;
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.LerpUnclamped(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	// Clips are names only: Play/PlayQueued record the last one asked for; playing lasts until Stop.
	public sealed class Animation : Behaviour
	{
		public string lastPlayed { get; private set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Always reports success; Unity's Play returns false when the object has no clip of that
		/// name.
		/// </summary>
		public bool Play(string animation) { lastPlayed = animation; return isPlaying = true; }
		public void PlayQueued(string animation) { lastPlayed = animation; isPlaying = true; }
		public void Stop() => isPlaying = false;
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		T Get<T>(string name) => parameters.TryGetValue(name, out var v) ? (T)v : default;
		/// <summary>
		/// Any parameter name is stored, with no state machine behind it; Unity warns when the
		/// controller lacks that parameter.
		/// </summary>
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => Get<bool>(name);
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => Get<float>(name);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public int sortingLayerID;
	}
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class Sprite : Object
	{
		public Rect rect;
		public static Sprite Blank(string name, float width = 100f, float height = 100f) => new Sprite { name = name, rect = new Rect(0, 0, width, height) };
	}

	public sealed class ParticleSystem : Component { }
	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class AudioClip : Object
	{
		public float length;
		public static AudioClip Blank(string name, float length = 1f) => new AudioClip { name = name, length = length };
	}

	// PlayOneShot writes "[sound] <clip>", Play writes "[music] <clip>"; the source is playing for the clip's length of game time.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		double until;
		/// <summary>
		/// Host.time follows Time.timeScale, so at timeScale 0 a sound never ends here, while
		/// Unity's audio plays on regardless of timeScale.
		/// </summary>
		public bool isPlaying => Host.time < until;
		/// <summary>
		/// volumeScale is ignored.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (clip is null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
			Console.Out.WriteLine("[sound] " + clip.name);
			until = Math.Max(until, Host.time + clip.length);
		}
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (clip is null) return;
			Console.Out.WriteLine("[music] " + clip.name);
			until = loop ? double.MaxValue : Host.time + clip.length;
		}
		public void Stop() => until = 0;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		/// <summary>
		/// Every name is accepted and reported as set; Unity's SetFloat returns false unless the
		/// mixer exposes that parameter.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}
	public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
}
