/*
 * Drives the start-up scene "ci" against the in-process game server and checks which popup or
 * scene the version check, sign-in and consent steps lead to. Ci boots a fresh engine, starts the
 * server, sets the Android version string the client compares with, and only then loads the scene.
 * Each test waits with Ready until a popup accepts touches before pressing its buttons, and stops
 * the server in finally so no server outlives its test. Results are read from the server's
 * Accounts, Application.OpenedUrls and the active scene name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CiTests
{
	static GameServer Ci(string ver = "1")
	{
		Kit.Boot();
		// Set after Kit.Boot, which resets it to false; only
		// StartWaitsForTheAdmobAnswerAndPlaysTheIntro turns it off again to reach the Admob
		// question.
		AdmobHelper.IgnoreCheckAdmobTestDevice = true;
		GameServer s = Host.StartServer();
		// Tests pass "2" to trigger the store popup, "soon" for a value that is not a number, and
		// the default "1" otherwise.
		s.PublicValues["ver_and"] = ver;
		Host.Load("ci");
		return s;
	}

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	static T Ready<T>() where T : ScriptPopupBase
	{
		// Waiting for READY_TOUCH as well as existence means the popup returned is one whose
		// buttons already respond.
		Kit.Until(() => Object.FindObjectOfType<T>() != null && Object.FindObjectOfType<T>().m_UI_STATE == ScriptPopupBase.UI_STATE.READY_TOUCH);
		return Object.FindObjectOfType<T>();
	}

	[Fact]
	public void NewerServerVersionOpensTheStore()
	{
		GameServer s = Ci("2");
		try
		{
			ScriptPopupOk ok = Ready<ScriptPopupOk>();
			Assert.Equal("클라이언트 업데이트", ok.m_titleLabel.text);
			ok.Button_OK();
			// The store is opened on later frames, so the test steps until exactly one URL has
			// been recorded.
			Kit.Until(() => Application.OpenedUrls.Count == 1);
			Assert.Equal(G.BuildSettings.PatchUrl_GOOGLE, Application.OpenedUrls[0]);
			// OK brings up a second update popup instead of going on, so no account is joined and
			// the consent popup never shows.
			Assert.NotSame(ok, Ready<ScriptPopupOk>());
			Assert.Empty(s.Accounts);
			Assert.Null(Object.FindObjectOfType<ScriptPopupPolicy>());
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void UnreadableServerVersionStillSignsIn()
	{
		GameServer s = Ci("soon");
		try
		{
			Ready<ScriptPopupPolicy>();
			// A version that cannot be compared does not block start-up: the client joins one
			// account and reaches consent.
			Assert.Single(s.Accounts);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void NewPlayerIsCreatedAndLoggedInThenAsked()
	{
		GameServer s = Ci();
		try
		{
			Ready<ScriptPopupPolicy>();
			// The uid saved locally must be the server's only account key, so the join stored what
			// it created.
			string uid = Net_ST.I.LOADTEXT("LOGIN_UID", "");
			Assert.Equal(new[] { uid }, s.Accounts.Keys);
			// Gems are set locally to 3 so the wait below proves that the server's value of 0 for
			// a new player replaced them.
			Net_ST.I.INVEN_GEM = 3;
			Net_ST.I.Call_InvenMoney(null);
			Kit.Until(() => Net_ST.I.INVEN_GEM == 0);
			Assert.Equal("ci", Scene);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void AgreeGoesToMainSceneAndIsKept()
	{
		GameServer s = Ci();
		try
		{
			Ready<ScriptPopupPolicy>().Button_Agree();
			Kit.Until(() => Scene == "MainScene");
			Assert.True(STD.I.MAINMENU_POLICY);
			// Agreeing schedules exactly one local notification.
			Assert.Single(NPBinding.NotificationService.Scheduled);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void RefuseShowsTheNoticeThenThePolicyAgain()
	{
		GameServer s = Ci();
		try
		{
			ScriptPopupPolicy policy = Ready<ScriptPopupPolicy>();
			policy.Button_Refuse();
			ScriptPopupOk ok = Ready<ScriptPopupOk>();
			Assert.Equal("게임진행 안내", ok.m_titleLabel.text);
			ok.Button_OK();
			// After the notice's OK a new policy popup takes the old one's place, the consent flag
			// stays false and the scene stays "ci".
			Assert.NotSame(policy, Ready<ScriptPopupPolicy>());
			Assert.False(STD.I.MAINMENU_POLICY);
			Assert.Equal("ci", Scene);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void AgreedBeforeGoesStraightToMainScene()
	{
		GameServer s = Ci();
		try
		{
			// Setting the saved consent flag before the popup appears makes start-up skip it: its
			// view state stays NONE.
			STD.I.MAINMENU_POLICY = true;
			Kit.Until(() => Scene == "MainScene");
			Assert.Equal(VIEW_STATE.NONE, STD.I.m_isView_MainPolicy);
			Assert.Single(s.Accounts);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void NoServerGoesToTheConsentStep()
	{
		GameServer s = Ci("2");
		// The server is stopped before any frame runs, so the newer "2" is never read: no update
		// popup, no account and no saved uid.
		s.Stop();
		Ready<ScriptPopupPolicy>();
		Assert.Empty(s.Accounts);
		Assert.Null(Object.FindObjectOfType<ScriptPopupOk>());
		Assert.Equal("", Net_ST.I.LOADTEXT("LOGIN_UID", ""));
		Kit.NoErrors();
	}

	[Fact]
	public void IphoneChecksItsOwnVersionAndStore()
	{
		GameServer s = Ci();
		try
		{
			// On iPhone the check compares ApkVersion_APPLE with "ver_ios": 5 against 6 opens
			// PatchUrl_APPLE, and the version label shows the client's 5.
			Application.platform = RuntimePlatform.IPhonePlayer;
			G.BuildSettings.ApkVersion_APPLE = 5;
			s.PublicValues["ver_ios"] = "6";
			Ready<ScriptPopupOk>().Button_OK();
			Kit.Until(() => Application.OpenedUrls.Count == 1);
			Assert.Equal(G.BuildSettings.PatchUrl_APPLE, Application.OpenedUrls[0]);
			Assert.Equal("5", Object.FindObjectOfType<SceneCi>().m_VerText.text);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void KnownPlayersAreNotJoinedAgain()
	{
		GameServer s = Ci();
		try
		{
			// An account made on the server beforehand with 4 gems; storing its uid locally makes
			// the client sign in with it instead of joining.
			s.Accounts["u9"] = new Dictionary<string, string> { { "gem", "4" } };
			PlayerPrefs.SetString("LOGIN_UID", "u9");
			Ready<ScriptPopupPolicy>();
			Net_ST.I.Call_InvenMoney(null);
			Kit.Until(() => Net_ST.I.INVEN_GEM == 4);
			Assert.Single(s.Accounts);
		}
		finally { s.Stop(); }
		// A second boot with a new, empty server: with SOCIAL_TYPE set to google no account is
		// joined and IS_FIRST_PLAY is stored as "false".
		s = Ci();
		try
		{
			PlayerPrefs.SetString("SOCIAL_TYPE", "google");
			Ready<ScriptPopupPolicy>();
			Assert.Empty(s.Accounts);
			Assert.Equal("false", PlayerPrefs.GetString("IS_FIRST_PLAY"));
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void OfflineSkipsTheVersionCheck()
	{
		GameServer s = Ci("2");
		try
		{
			// With no network the version check is skipped even though the server holds "2", and
			// nothing is joined.
			Application.internetReachability = NetworkReachability.NotReachable;
			Ready<ScriptPopupPolicy>();
			Assert.Empty(s.Accounts);
			Assert.Null(Object.FindObjectOfType<ScriptPopupOk>());
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void StartWaitsForTheAdmobAnswerAndPlaysTheIntro()
	{
		GameServer s = Ci();
		try
		{
			// Admob check on with the Beltenex publisher: a dialog shows, the intro movie plays
			// once over 100 frames, nobody signs in until the dialog is answered, and answering
			// sets the ignore flag back to true.
			AdmobHelper.IgnoreCheckAdmobTestDevice = false;
			G.BuildSettings.PublisherType = PublisherType.Beltenex;
			Kit.Until(() => NPBinding.UI.IsShowing);
			Host.Frames(100);
			Assert.Equal(new[] { "Movie/Ci.mp4" }, Handheld.PlayedMovies);
			Assert.Empty(s.Accounts);
			NPBinding.UI.Answer("임시로 추가");
			Ready<ScriptPopupPolicy>();
			Assert.True(AdmobHelper.IgnoreCheckAdmobTestDevice);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}
}
