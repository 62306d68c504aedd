using System;
using System.Collections.Generic;
using UnityEngine;

public enum PublisherType
{
	GooglePlay = 0,		// plain store build
	Beltenex = 1,		// plays the intro movie
	Beltenexmolpay = 2,	// intro movie and MolPay PIN payment
}

// Build settings, read from Resources/BuildSettings.json (enum as its number).
[Serializable]
public class BuildSettings
{
	public PublisherType PublisherType;
	public int ApkVersion_GOOGLE;
	public int ApkVersion_APPLE;
	public string PatchUrl_GOOGLE;
	public string PatchUrl_APPLE;
	public string ServerHost = "127.0.0.1";
	public int ServerPort;
}

// Persistent object that runs coroutines for code that must outlive a scene.
public class App : Singleton<App>
{
}

// Game events by type: RegisterListener<T>, Raise<T>, UnregisterListenerAll(owner).
public class EventSystem
{
	Dictionary<Type, List<Delegate>> m_listeners = new Dictionary<Type, List<Delegate>>();

	public void RegisterListener<T>(Action<T> _listener)
	{
		if (!m_listeners.ContainsKey(typeof(T))) m_listeners[typeof(T)] = new List<Delegate>();
		m_listeners[typeof(T)].Add(_listener);
	}

	public void UnregisterListenerAll(object _owner)
	{
		foreach (List<Delegate> list in m_listeners.Values)
			list.RemoveAll(d => d.Target == _owner);
	}

	public void Raise<T>(T _event)
	{
		List<Delegate> list;
		if (!m_listeners.TryGetValue(typeof(T), out list)) return;
		// listeners whose component is gone are dropped
		list.RemoveAll(d => d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null);
		foreach (Delegate d in list.ToArray()) ((Action<T>)d)(_event);
	}
}

// Globals: build settings, coroutine host, events and the outside services (stand-ins; a test may
// replace any of them with a fresh one).
public static class G
{
	static BuildSettings s_buildSettings;

	public static BuildSettings BuildSettings
	{
		get
		{
			if (s_buildSettings == null)
				s_buildSettings = JsonUtility.FromJson<BuildSettings>(Resources.Load<TextAsset>("BuildSettings").text);
			return s_buildSettings;
		}
		set { s_buildSettings = value; }
	}

	public static App App { get { return App.Instance; } }

	public static EventSystem EventSystem = new EventSystem();
	public static AdsService Ads = new AdsService();
	public static PlatformService Platform = new PlatformService();
	public static StoreService Store = new StoreService();
	public static TapjoyService TapjoyManager = new TapjoyService();
}
