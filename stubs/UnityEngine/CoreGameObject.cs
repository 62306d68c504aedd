// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour. Lifecycle calls
// are made by EngineLoop (CoreLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeFlag = true, persistent, dying;
		internal readonly bool isAsset; // built by a prefab builder: never live, no lifecycle calls

		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
		/// defined in its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.assetDepth > 0;
			if (!isAsset) EngineLoop.objects.Add(this);
			transform = new Transform();
			Attach(transform);
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				EngineLoop.behaviours.Add(mb);
				EngineLoop.Wake(mb);
			}
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t) return t;
			return default;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in comps) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> into, bool inactive)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.comps) if (c is T t) into.Add(t);
			foreach (Transform ch in g.transform.children) Collect(ch.gameObject, into, inactive);
		}

		// Calls the method of that name (private included) on every script of this object.
		public void SendMessage(string methodName, object value = null)
		{
			// A method name that no script has is passed over silently here, whereas Unity by
			// default logs an error that the message had no receiver.
			foreach (Component c in comps.ToArray()) if (c is MonoBehaviour mb) EngineLoop.Send(mb, methodName, value);
		}

		/// <summary>
		/// Only an exact name among active objects matches in this stub, while Unity also accepts a
		/// path with slashes through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Array.Find(Active(), g => g.name == name);
		/// <summary>
		/// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Array.Find(Active(), g => g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Array.FindAll(Active(), g => g.tag == tag);
		static GameObject[] Active() => EngineLoop.objects.FindAll(g => g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) { if (value) EngineLoop.Enable(mb); else EngineLoop.Disable(mb); }
			}
		}
		public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool lcAwake, lcStart, lcEnable; // Awake called, Start called, OnEnable called (and no OnDisable since)

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);

		public void Invoke(string methodName, float time) => EngineLoop.invokes.Add((this, methodName, EngineLoop.now + time));
		public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.mb, this) && i.name == methodName);
		public bool IsInvoking() => EngineLoop.invokes.Exists(i => ReferenceEquals(i.mb, this));
		public bool IsInvoking(string methodName) => EngineLoop.invokes.Exists(i => ReferenceEquals(i.mb, this) && i.name == methodName);
	}
}
