using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, the host's scenes and prefabs and fresh service stand-ins.
static class Kit
{
	public static void Boot(string scene = null)
	{
		Host.Init();
		G.BuildSettings = null;
		G.EventSystem = new EventSystem();
		G.Ads = new AdsService();
		G.Platform = new PlatformService();
		G.Store = new StoreService();
		G.TapjoyManager = new TapjoyService();
		AdmobHelper.IgnoreCheckAdmobTestDevice = false;
		NPBinding.UI = new NPUIService();
		NPBinding.NotificationService = new NPNotificationService();
		UnityEngine.Random.InitState(7);
		if (scene != null)
			Host.Load(scene);
	}

	// Boots game_scene and runs frames until the start animation has ended and the run started.
	public static GameManager StartRun()
	{
		Boot("game_scene");
		Until(() => GameManager.Instance.GameStarted);
		return GameManager.Instance;
	}

	// Runs frames until cond holds; replies from the server stand-in take real time, so frames
	// are paced a little.
	public static void Until(Func<bool> cond, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !cond(); ++i)
		{
			EngineLoop.Step();
			if (i > 100)
				Thread.Sleep(1);
		}
		Assert.True(cond(), "condition not reached in " + maxFrames + " frames");
		NoErrors();
	}

	public static void NoErrors()
	{
		Assert.Empty(EngineLoop.Errors);
	}

	public static void Ready(ScriptPopupBase p)
	{
		Until(() => p.m_UI_STATE == ScriptPopupBase.UI_STATE.READY_TOUCH);
	}

	static IEnumerator Flag(IEnumerator e, bool[] done)
	{
		yield return e;
		done[0] = true;
	}

	// Runs the coroutine on the game's coroutine host until it ends.
	public static void Run(IEnumerator e)
	{
		bool[] done = { false };
		G.App.StartCoroutine(Flag(e, done));
		Until(() => done[0]);
	}

	// Connects to the server stand-in, makes an account when join, and signs in.
	public static void Connect(bool join)
	{
		Net_ST.I.Connect(true, null);
		Until(() => Net_ST.I.Get_State() == SOCKET_STATE.MSGREADY);
		if (join)
			Run(Net_ST.I.QUICK_JOIN(null));
		Run(Net_ST.I.QUICK_LOGIN(null));
	}
}
