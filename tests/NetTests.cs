using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NetTests
{
	class Listener : MonoBehaviour_Event
	{
		public List<string> Got = new List<string>();
		/// <summary>
		/// For example a money reply after login reads "INVEN_MONEY ok\t15".
		/// </summary>
		public void Event(MSG_TYPE _type, MSG_paser _msg) { Got.Add(_type + " " + _msg.GetText()); }
	}

	static GameServer Server()
	{
		Kit.Boot("game_scene");
		return Host.StartServer();
	}

	static string Uid { get { return PlayerPrefs.GetString("LOGIN_UID"); } }

	[Fact]
	public void SaveIsReadBackByANewClient()
	{
		GameServer s = Server();
		try
		{
			Kit.Connect(true);
			DataManager dm = DataManager.Instance;
			dm.bestScore = 900;
			dm.weeklyBestScore = 400;
			dm.StartInfo.mineralUpgrade = 3;
			dm.CharacterUnlockInfo.AddCharacterIndex(2);
			Net_ST.I.INVEN_GEM = 55;
			Kit.Run(dm.SaveAllNetworkData());
			Assert.Equal(900, G.Platform.Game.Scores["leaderboard_player_score"]);
			string uid = Uid;
			// The nickname is set only on the server, so loading must bring it back.
			s.Accounts[uid]["nick"] = "Kim";

			// A second boot acts as a new client; Boot clears BuildSettings, so the port is set
			// again, and the saved uid makes Connect(false) sign in without joining.
			Kit.Boot("game_scene");
			G.BuildSettings.ServerPort = s.Port;
			PlayerPrefs.SetString("LOGIN_UID", uid);
			Kit.Connect(false);
			Kit.Run(DataManager.Instance.LoadAllNetworkData());
			dm = DataManager.Instance;
			Assert.Equal(new[] { 900, 400, 3, 55 }, new[] { dm.bestScore, dm.weeklyBestScore, dm.StartInfo.mineralUpgrade, Net_ST.I.INVEN_GEM });
			Assert.Equal(new List<int> { 2 }, dm.CharacterUnlockInfo.characterIndexes);
			Assert.Equal("Kim", STD.I.m_myNick);
			Assert.Single(s.Accounts);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void FirstLoginGetsTheDefaults()
	{
		GameServer s = Server();
		try
		{
			Kit.Connect(true);
			DataManager dm = DataManager.Instance;
			dm.bestScore = -5;
			dm.weeklyBestScore = 9;
			dm.StartInfo.mineralUpgrade = 4;
			Net_ST.I.INVEN_GEM = 7;
			STD.I.m_myNick = "Lee";
			Kit.Run(dm.LoadAllNetworkData());
			// A fresh account's load replaces best -5, weekly 9 and mineral 4 with 0, 0 and 1, but
			// keeps local gems 7 and the nickname.
			Assert.Equal(new[] { 0, 0, 1, 7 }, new[] { dm.bestScore, dm.weeklyBestScore, dm.StartInfo.mineralUpgrade, Net_ST.I.INVEN_GEM });
			Assert.Equal(new List<int> { 0 }, dm.CharacterUnlockInfo.characterIndexes);
			// The default character list {0} is also written to the server as JSON.
			Assert.Equal(new List<int> { 0 }, JsonUtility.FromJson<CharacterUnlockData>(s.Accounts[Uid]["character"]).characterIndexes);
			Assert.Equal("Lee", STD.I.m_myNick);
			Assert.Contains("achievement_start_travel", G.Platform.Game.Achievements);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void HigherLocalBestIsPushedLowerIsReplaced()
	{
		GameServer s = Server();
		try
		{
			Kit.Connect(true);
			s.Accounts[Uid]["score_best"] = "300";
			DataManager dm = DataManager.Instance;
			dm.bestScore = 500;
			Kit.Run(dm.LoadAllNetworkData());
			// Local 500 beats the server's 300 and is pushed to the server and the leaderboard;
			// later a local 100 is replaced by the server's 500.
			Assert.Equal(500, dm.bestScore);
			Assert.Equal("500", s.Accounts[Uid]["score_best"]);
			Assert.Equal(500, G.Platform.Game.Scores["leaderboard_player_score"]);

			dm.bestScore = 100;
			Kit.Run(dm.LoadAllNetworkData());
			Assert.Equal(500, dm.bestScore);
			Assert.Equal("500", s.Accounts[Uid]["score_best"]);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void GemsAddedOnTheServerReachInvenGem()
	{
		GameServer s = Server();
		try
		{
			Listener l = new Listener();
			Kit.Connect(false);
			Net_ST.I.Call_InvenMoney(l);
			Kit.Until(() => l.Got.Count == 1);
			// Before login the money request is answered "not_login".
			Assert.Equal("INVEN_MONEY not_login", l.Got[0]);

			Kit.Run(Net_ST.I.QUICK_JOIN(null));
			Kit.Run(Net_ST.I.QUICK_LOGIN(null));
			Net_ST.I.Call_PrivateValAdd(l, "gem", 15);
			Net_ST.I.Call_InvenMoney(l);
			// The count of 3 means the add's reply came second and the money reply third.
			Kit.Until(() => l.Got.Count == 3);
			Assert.Equal(15, Net_ST.I.INVEN_GEM);
			Assert.Equal("INVEN_MONEY ok\t15", l.Got[2]);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void NoServerGivesServerNotFound()
	{
		GameServer s = Server();
		try
		{
			Kit.Connect(true);
			s.Stop();
			Kit.Until(() => Net_ST.I.Get_State() == SOCKET_STATE.DISCONNECT);

			Listener l = new Listener();
			Net_ST.I.Connect(true, l);
			Kit.Until(() => l.Got.Count == 1);
			// With the server gone Connect reports SERVER_NOTFOUND with empty text and the state
			// stays DISCONNECT.
			Assert.Equal("SERVER_NOTFOUND ", l.Got[0]);
			Assert.Equal(SOCKET_STATE.DISCONNECT, Net_ST.I.Get_State());
			Net_ST.I.INVEN_GEM = 4;
			Kit.Run(DataManager.Instance.SaveGem());
			Kit.Run(DataManager.Instance.LoadAllNetworkData());
			// Save and load without a server leave the local 4 gems and send no further events.
			Assert.Equal(4, Net_ST.I.INVEN_GEM);
			Assert.Single(l.Got);
			Kit.NoErrors();
		}
		finally { s.Stop(); }
	}
}
