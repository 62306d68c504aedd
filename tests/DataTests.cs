/*
 * Checks DataManager after a game_scene boot: the values of the tables bundled with the game, the
 * character index and drag sensitivity carried over to a new DataManager, and DocsDownloader
 * fetching text over HTTP from a local listener. Loaded steps one frame after booting so the
 * scene's start-up code has run before anything is read.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DataTests
{
	static DataManager Loaded()
	{
		Kit.Boot("game_scene");
		EngineLoop.Step();
		return DataManager.Instance;
	}

	[Fact]
	public void InitLoadsBundledTables()
	{
		DataManager dm = Loaded();
		Assert.Equal(12, dm.BalancedWaveList.Count);
		Assert.Equal(new[] { 45, 10 }, new[] { dm.BalancedWaveList[7].walls[(int)WaveInfo.LANE_TYPE.LEFT], dm.BalancedWaveList[7].offsets[(int)WaveInfo.LANE_TYPE.RIGHT] });
		Assert.True(dm.WaveDifficulty.easy == 4 && dm.WaveDifficulty.normal == 8 && dm.WaveDifficulty.hard == 12);
		Assert.Empty(dm.WaveList);
		Assert.Equal(4, dm.CharacterList.Count);
		Assert.Equal(20, dm.CharacterList[0].start_life);
		Assert.Equal(DrillCharacterInfo.CHARACTER_ABILITY.CRITICAL, dm.CharacterList[3].ability);
		// characterInfo is the CharacterList entry at CharacterIndex, index 0 by default.
		Assert.Same(dm.CharacterList[0], dm.characterInfo);
		Assert.Equal(12, dm.SpaceList[2].distance_max);
		Assert.Equal(100, dm.SpaceList[2].wall_health_max);
		Assert.Equal(1500f, dm.MissileInfo.speed);
		Assert.Equal(70, dm.BoosterInfo.regen_rate);
		Assert.Equal(0.1f, dm.AttackInfo.hit_timer);
		Assert.True(dm.EtcInfo.spaceStarWall == 10 && dm.EtcInfo.waveStarWall == 5 && dm.EtcInfo.starChangerLineMax == 45 && dm.EtcInfo.starChangerDropRate == 50);
		Assert.Equal(100f, dm.DragSensitivity);
		// Loading the tables opens no popup.
		Assert.Equal(0, GameObject.FindGameObjectWithTag("PopupParent").transform.childCount);
		Kit.NoErrors();
	}

	[Fact]
	public void CharacterAndDragSensitivitySurviveNewDataManager()
	{
		DataManager dm = Loaded();
		dm.CharacterIndex = 2;
		dm.DragSensitivity = 40f;
		// Index 2 selects the third character, whose start_life is 30; 9 lies past the 4
		// characters and throws.
		Assert.Equal(30, dm.characterInfo.start_life);
		Assert.Throws<ArgumentOutOfRangeException>(() => dm.CharacterIndex = 9);
		UnityEngine.Object.DestroyImmediate(dm.gameObject);

		// Instance creates a new DataManager once the old object is destroyed; after Init it has
		// index 2 (character id 3) and 40 again, so both values are stored outside the object.
		DataManager again = DataManager.Instance;
		Assert.NotSame(dm, again);
		again.Init();
		Assert.Equal(2, again.CharacterIndex);
		Assert.Equal(3, again.characterInfo.id);
		Assert.Equal(40f, again.DragSensitivity);
		Kit.NoErrors();
	}

	[Fact]
	public void DocsDownloaderReturnsLoopbackCsv()
	{
		// Port 0 makes the OS pick a free loopback port; the probe is stopped so HttpListener can
		// bind the same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		string csv = "id,name\r\n1,Blank\r\n2,Crusher";
		int served = 0;
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		Task.Run(async () =>
		{
			while (http.IsListening)
			{
				HttpListenerContext c = await http.GetContextAsync();
				byte[] body = Encoding.UTF8.GetBytes(csv);
				// Only /sheet answers 200; any other path gets 404 with the same body, so a failed
				// download is told apart by its status alone.
				c.Response.StatusCode = c.Request.Url.AbsolutePath == "/sheet" ? 200 : 404;
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
				// Counts finished replies so the test can wait until the 404 has been sent.
				System.Threading.Interlocked.Increment(ref served);
			}
		});
		try
		{
			DocsDownloader docs = Loaded().gameObject.AddComponent<DocsDownloader>();
			docs.LoadDocs(url + "sheet");
			Kit.Until(() => docs.Text != "");
			Assert.Equal(csv, docs.Text);

			// A reload clears the old text, and a failed download leaves it empty.
			docs.LoadDocs(url + "missing");
			// LoadDocs empties Text at once, before the new request completes.
			Assert.Equal("", docs.Text);
			Kit.Until(() => served == 2);
			// The pause and frames give the downloader time to process the 404 reply, after which
			// Text must still be empty.
			System.Threading.Thread.Sleep(200);
			Host.Frames(5);
			Assert.Equal("", docs.Text);
			Kit.NoErrors();
		}
		finally
		{
			http.Stop();
		}
	}
}
