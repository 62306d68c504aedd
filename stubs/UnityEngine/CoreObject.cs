// Stand-in for the Unity engine: Object (a destroyed object compares equal to null), Instantiate
// (deep clone of a hierarchy with references remapped into the clone), Destroy, Find; the asset
// types that Resources loads; the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string m_name = "";
		internal bool destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => id;

		public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

		// Only a root object (or a component on one) survives a scene load, as in the engine.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Live(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in Live(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
		static IEnumerable<Object> Live(Type type)
		{
			foreach (GameObject g in EngineLoop.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		public static Object Instantiate(Object original) => Clone(original, null, false, false, default, default);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, false, default, default);
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

		static Object Clone(Object original, Transform parent, bool stays, bool place, Vector3 pos, Quaternion rot)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// Any other object is copied field by field into a new instance with a fresh id.
				// Here the copy keeps the original's name and shares its arrays and other
				// references with it, unlike the engine, which adds "(Clone)" to the name and
				// copies an asset such as a Mesh together with its own data.
				var copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var sources = new List<Component>();
			EngineLoop.deferDepth++; // Awake/OnEnable of the clone run once it is complete and placed
			try
			{
				GameObject go = CloneTree(src, map, sources);
				go.name = src.name + "(Clone)";
				foreach (Component c in sources) CopyFields(c, map[c], map, 0);
				Transform t = go.transform;
				if (place) { t.localPosition = pos; t.localRotation = rot; }
				else if (parent == null || stays) { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
				if (parent != null) t.SetParent(parent, stays);
			}
			finally { EngineLoop.Release(); }
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeFlag = src.activeFlag;
			Transform st = src.transform, t = go.transform;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.comps.ToArray())
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
				go.Attach(n);
				map[c] = n;
				sources.Add(c);
			}
			foreach (Transform ch in st.children.ToArray()) CloneTree(ch.gameObject, map, sources).transform.SetParent(t, false);
			return go;
		}

		// Serialized fields: public or [SerializeField] (for the stand-in's own types every field, since
		// they stand for the engine's native state), not static, readonly or [NonSerialized].
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object v)) f.SetValue(to, v);
		}

		// False: not a serialized kind, the clone keeps its constructed value.
		static bool CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			Type t = v == null ? declared : v.GetType();
			if (t.IsValueType || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v != null && map.TryGetValue((Object)v, out Object m)) r = m;
				return true;
			}
			bool array = t.IsArray && t.GetArrayRank() == 1;
			bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
			bool ser = t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
			if (!(array || list || ser) || depth > 10) return false;
			// A null array, list or [Serializable] class field stays null in the clone here,
			// unlike the engine's serializer, which never keeps these null and gives the clone an
			// empty array or list or a new instance.
			if (v == null) return true;
			if (array)
			{
				Type et = t.GetElementType();
				var a = (Array)v;
				if (et.IsValueType || et == typeof(string)) { r = a.Clone(); return true; }
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
					if (CopyValue(a.GetValue(i), et, map, depth + 1, out object e)) n.SetValue(e, i);
				r = n;
			}
			else if (list)
			{
				Type et = t.GetGenericArguments()[0];
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, et, map, depth + 1, out object x) ? x : null);
				r = n;
			}
			else
			{
				r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, r, map, depth + 1);
			}
			return true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd();
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// A big-endian int of a PNG header (width at 16, height at 20).
		internal static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class SerializeField : Attribute { }
	/// <summary>
	/// Range, Tooltip and Multiline derive straight from Attribute here, while in Unity they derive
	/// from PropertyAttribute, so a search for PropertyAttribute finds none of them.
	/// </summary>
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	public sealed class TooltipAttribute : Attribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}
	public sealed class MultilineAttribute : Attribute
	{
		public readonly int lines;
		public MultilineAttribute() : this(3) { }
		public MultilineAttribute(int lines) { this.lines = lines; }
	}
}
