// Stand-in for the Unity engine: Resources (prefabs from builders that the host registers, text and
// images from the Resources folder copied next to the build) and SceneManager (scenes from builders).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		// The builder runs once, on first load; what it makes is a prefab asset (never live).
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabs[path] = build;
			cache.Remove("prefab|" + path);
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (prefabs.ContainsKey(path) && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				GameObject g = Prefab(path);
				return type == typeof(Object) || type == typeof(GameObject) ? g : g.GetComponent(type);
			}
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? ""), stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Files(dir))
				if (Path.GetFileNameWithoutExtension(f) == stem && Asset(f, type) is Object a) return a;
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string f in Files(dir))
					if (Asset(f, typeof(T)) is T a) list.Add(a);
			return list.ToArray();
		}

		static string[] Files(string dir)
		{
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		static GameObject Prefab(string path)
		{
			string key = "prefab|" + path;
			if (cache.TryGetValue(key, out Object o) && o != null) return (GameObject)o;
			EngineLoop.assetDepth++;
			try { o = prefabs[path](); }
			finally { EngineLoop.assetDepth--; }
			cache[key] = o;
			return (GameObject)o;
		}

		// Texture2D and Sprite from .png files (size from the PNG header); TextAsset from any other file.
		static Object Asset(string file, Type type)
		{
			bool png = Path.GetExtension(file).ToLowerInvariant() == ".png";
			bool sprite = png && type == typeof(Sprite);
			bool tex = png && type.IsAssignableFrom(typeof(Texture2D));
			if (!sprite && !tex && (png || !type.IsAssignableFrom(typeof(TextAsset)))) return null;
			string key = (sprite ? "sprite|" : "file|") + file;
			if (cache.TryGetValue(key, out Object o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			if (sprite) o = new Sprite { name = name, texture = (Texture2D)Asset(file, typeof(Texture2D)) };
			else if (png)
			{
				byte[] b = File.ReadAllBytes(file);
				o = new Texture2D(b.Length >= 24 ? Texture2D.BigEndian(b, 16) : 0, b.Length >= 24 ? Texture2D.BigEndian(b, 20) : 0) { name = name };
			}
			else o = new TextAsset(File.ReadAllBytes(file)) { name = name };
			return cache[key] = o;
		}

		// Prefab assets are marked destroyed so that nothing keeps using one from before.
		internal static void Clear()
		{
			foreach (Object o in cache.Values) if (o is GameObject g) EngineLoop.DestroyNow(g);
			cache.Clear();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string active = "";
		internal static string pending;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static Scene GetActiveScene() => new Scene { name = active };

		// Inside a frame the load happens at the end of that frame; outside, at once.
		public static void LoadScene(string sceneName)
		{
			if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
			if (EngineLoop.inFrame) pending = sceneName;
			else Load(sceneName);
		}

		// The objects that the builder makes get Awake/OnEnable when the whole scene is built, as in the engine.
		internal static void Load(string name)
		{
			EngineLoop.UnloadScene();
			active = name;
			EngineLoop.deferDepth++;
			try { scenes[name](); }
			finally { EngineLoop.Release(); }
		}

		internal static void Clear()
		{
			active = "";
			pending = null;
		}
	}
}
