// Stand-in for the Unity engine: the static services (Random, Debug, PlayerPrefs, Input, Screen,
// Application, QualitySettings, JsonUtility). Input, Screen and Application are set by the driver.
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>
		/// Gives a value in [0, 1) here, because NextDouble never returns 1, while Unity's
		/// Random.value can return 1. So the float Range below never reaches max, but Unity's float
		/// Range includes it.
		/// </summary>
		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		// max excluded; min > max gives a value in (max, min], as the engine does.
		public static int Range(int min, int max)
		{
			if (min < max) return min + rng.Next(max - min);
			if (min > max) return min - rng.Next(min - max);
			return min;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity gives false in a release player.
		/// </summary>
		public static bool isDebugBuild => true;
		/// <summary>
		/// Messages are dropped here, while Unity writes them to the console and log file.
		/// </summary>
		public static void Log(object message) { }
		public static void LogWarning(object message) { }
		public static void LogError(object message) { }
	}

	// In memory only.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out object o) && o is int v ? v : def;
		public static float GetFloat(string key, float def = 0f) => values.TryGetValue(key, out object o) && o is float v ? v : def;
		public static string GetString(string key, string def = "") => values.TryGetValue(key, out object o) && o is string v ? v : def;
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static bool mouse, mouseDown;
		static Vector3 mousePos;
		static Vector2[] touches = new Vector2[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition => mousePos;
		/// <summary>
		/// Only button 0 ever reads as held here, while Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => new Touch { position = touches[index] };
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		// Driver side. The mouse (button 0) and touches hold until set again; a press that goes
		// down counts as GetMouseButtonDown for that frame.
		public static void SetMouse(bool down, Vector3 position)
		{
			if (down && !mouse) mouseDown = true;
			mouse = down;
			mousePos = position;
		}
		public static void SetTouches(params Vector2[] positions) { touches = positions ?? new Vector2[0]; }
		// Down (GetKeyDown) for the current frame only.
		public static void PressKey(KeyCode key) { keys.Add(key); }

		// Called by the loop at the end of each frame.
		internal static void NextFrame() { mouseDown = false; keys.Clear(); }
		internal static void Reset() { NextFrame(); mouse = false; mousePos = Vector3.zero; touches = new Vector2[0]; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Korean = 23 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Korean;
		public static int targetFrameRate { get; set; } = -1;

		// Records for the driver.
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>
		/// Records the URL without opening it, while Unity hands it to the system browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { OpenedUrls.Add(url); }

		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsPlayer;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.Korean;
			targetFrameRate = -1;
			OpenedUrls.Clear();
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	// Like the engine's: public fields only (no properties), names as written.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
		};

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
				if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
		}

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	// Puts the driver-set values and records back to their defaults (EngineLoop.Reset calls it).
	internal static class EngineValues
	{
		internal static void Reset()
		{
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Screen.width = 720;
			Screen.height = 1280;
			Application.Reset();
			QualitySettings.vSyncCount = 1;
			Handheld.Reset();
			AndroidJavaObject.Calls.Clear();
		}
	}
}
