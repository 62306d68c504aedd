// The host's part: registers the scenes and prefabs that the engine's files would hold, starts the
// game-server stand-in on loopback, drives the frame loop and tells what the screen shows.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	public static void Init()
	{
		EngineLoop.Reset();
		SceneManager.RegisterScene("ci", CiScene.Build);
		SceneManager.RegisterScene("MainScene", MainScene.Build);
		SceneManager.RegisterScene("game_scene", GameScene.Build);
		GamePrefabs.Register();
		PopupPrefabs.Register();
	}

	// The caller stops it when done.
	public static GameServer StartServer()
	{
		GameServer server = new GameServer(G.BuildSettings.ServerHost, 0);
		server.Start();
		G.BuildSettings.ServerPort = server.Port;
		return server;
	}

	public static void Load(string scene)
	{
		SceneManager.LoadScene(scene);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; ++i)
			EngineLoop.Step();
	}

	// One line: time, scene, run state, score, life, lines on screen (and the top line's y), ship
	// position, gems, open popups, an open device dialog. Looks the objects up without creating any.
	public static string Status()
	{
		string s = string.Format("{0,5:0.0}s {1}", Time.time, SceneManager.GetActiveScene().name);
		GameManager gm = Object.FindObjectOfType<GameManager>();
		if (gm != null && gm.playerControl != null)
		{
			PlayerControl ship = gm.playerControl;
			s += string.Format(" {0} score {1} life {2}", gm.isPaused ? "paused" : gm.GameStarted ? "started" : "waiting", gm.Score, ship.health);
			ManagerHelper helper = Object.FindObjectOfType<ManagerHelper>();
			if (helper != null)
				s += Lines(helper.meteorParent, gm.gameCamera.transform.position.y);
			s += string.Format(" ship ({0:0},{1:0})", ship.transform.localPosition.x, ship.transform.localPosition.y);
		}
		Net_ST net = Object.FindObjectOfType<Net_ST>();
		if (net != null)
			s += " gems " + net.INVEN_GEM;
		List<string> popups = new List<string>();
		GameObject parent = GameObject.FindGameObjectWithTag("PopupParent");
		if (parent != null)
			foreach (Transform child in Children(parent.transform))
				if (child.gameObject.activeSelf)
					popups.Add(child.name.Replace("(Clone)", ""));
		s += " popups [" + string.Join(", ", popups) + "]";
		if (NPBinding.UI.IsShowing)
			s += " dialog \"" + NPBinding.UI.Title + "\"";
		return s;
	}

	static string Lines(Transform meteors, float cameraY)
	{
		int onScreen = 0;
		float top = float.NaN;
		foreach (Transform line in Children(meteors))
		{
			if (!line.gameObject.activeSelf || line.GetComponent<BarrierLine>() == null)
				continue;
			float y = line.position.y;
			if (Mathf.Abs(y - cameraY) <= Screen.height / 2f)
				onScreen++;
			if (float.IsNaN(top) || y > top)
				top = y;
		}
		return string.Format(" lines {0} on screen", onScreen) + (float.IsNaN(top) ? "" : string.Format(" (top y {0:0})", top));
	}

	static IEnumerable<Transform> Children(Transform t)
	{
		for (int i = 0; i < t.childCount; ++i)
			yield return t.GetChild(i);
	}
}
