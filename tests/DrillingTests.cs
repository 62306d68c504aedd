/*
 * Each test gets a new instance, so the constructor starts a fresh run for every test. Tests add a
 * line above the run, drive the ship's collision and trigger handlers through SendMessage, then
 * step frames and read life, score, gems, labels and effects. Random is seeded just before each
 * contact so critical rolls repeat exactly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Drilling and items through game_scene: blocks and items are built by the game's MapGenerator and
// pools, the contacts are sent as the engine would report them.
public class DrillingTests
{
	/// <summary>
	/// Both are set in the constructor; the new-record test replaces them after Retry because the
	/// run gets a new GameManager.
	/// </summary>
	GameManager gm;
	PlayerControl ship;

	public DrillingTests()
	{
		gm = Kit.StartRun();
		ship = gm.playerControl;
	}

	// One more line above the 20 of the run, built from line data as MapGenerator builds its own.
	static Transform Line(int hp, BLOCK_COLOR color, ITEM_TYPE type = ITEM_TYPE.OIL, int amount = 0)
	{
		// Only the first slot of the line is set: one meteor and one item.
		LineData line = new LineData();
		line.meteors[0].hp = hp;
		line.meteors[0].type = color;
		line.items[0].type = type;
		line.items[0].amount = amount;
		// Row 21 is the one above the run; the new line is then the meteor parent's last child,
		// which is what is returned.
		MapGenerator.Instance.GenerateLine(line, 21);
		Transform parent = Object.FindObjectOfType<ManagerHelper>().meteorParent;
		return parent.GetChild(parent.childCount - 1);
	}

	static MeteorBlock Block(int hp, BLOCK_COLOR color = BLOCK_COLOR.RANGE_1)
	{
		// Block ignores the item, which keeps the OIL type with amount 0.
		return Line(hp, color).GetComponentInChildren<MeteorBlock>();
	}

	static DrillerItem Item(ITEM_TYPE type, int amount = 1)
	{
		// An item line puts a 0 hp block in the first slot next to the item.
		return Line(0, BLOCK_COLOR.RANGE_1, type, amount).GetComponentInChildren<DrillerItem>();
	}

	// Seed 1 rolls no critical (first Range(0, 100) is 24), seed 14 rolls one (4).
	void Drill(MeteorBlock b, string contact = "OnCollisionEnter2D", int seed = 1)
	{
		// Seeding right before the contact fixes the critical roll made inside the handler.
		Random.InitState(seed);
		ship.SendMessage(contact, new Collision2D(b.frontCollider));
	}

	// Stays on the block, a frame at a time, until cond holds.
	void DrillUntil(MeteorBlock b, System.Func<bool> cond)
	{
		Kit.Until(() =>
		{
			// Drilling only while cond is false stops at the exact health value; the cap is 900
			// frames.
			if (!cond())
				Drill(b, "OnCollisionStay2D");
			return cond();
		}, 900);
	}

	void Take(Collider2D c)
	{
		// Items and big stars are collected through the trigger handler, not through a collision.
		ship.SendMessage("OnTriggerEnter2D", c);
	}

	static int Gems { get { return Net_ST.I.INVEN_GEM; } }

	[Fact]
	public void AHitCostsALifePerUnitAndScoresTenPerDamage()
	{
		MeteorBlock b = Block(10);
		int vibrations = Handheld.VibrateCount;
		Drill(b);
		// A 10 hp block hit once loses 1, the ship pays 1 (20 to 19), score rises 10 and the
		// handset vibrates once.
		Assert.Equal(9, b.health);
		Assert.Equal(19, ship.health);
		Assert.Equal(10, gm.Score);
		Assert.Equal(vibrations + 1, Handheld.VibrateCount);
		Host.Frames(1);
		// The score label is refreshed on the next frame.
		Assert.Equal("10", gm.scoreLabel.text);
		Assert.Equal(20f, gm.gameCamera.shakeTime);
		Assert.NotNull(GameObject.Find("DrillingEffect(Clone)"));
		// Leaving the block ends drilling; 70 frames later the shake is back at 0 and the drilling
		// effect is gone.
		ship.SendMessage("OnCollisionExit2D", new Collision2D(b.frontCollider));
		Host.Frames(70);
		Assert.Equal(0f, gm.gameCamera.shakeTime);
		Assert.Null(GameObject.Find("DrillingEffect(Clone)"));
		Kit.NoErrors();
	}

	[Fact]
	public void ACriticalDoublesDamageAndScoreButNotTheLifeSpent()
	{
		MeteorBlock b = Block(10);
		Drill(b, seed: 14);
		// Seed 14's critical deals 2: health 10 to 8 and score 20, while life still drops only 1.
		Assert.Equal(8, b.health);
		Assert.Equal(19, ship.health);
		Assert.Equal(20, gm.Score);
		Host.Frames(1);
		Assert.Contains(b.criticals, c => c.gameObject.activeSelf);
		Kit.NoErrors();
	}

	[Fact]
	public void StayingOnABlockHitsEachHitTimerAndDoublesAfterTheAmpTimer()
	{
		MeteorBlock b = Block(90);
		// Life is raised to 100 so 4 s of drilling, which costs 49, cannot end the run.
		ship.health = 100;
		Drill(b);
		// 4 s on it: a hit each 0.1 s, of 2 units once 3 s have passed
		List<int> costs = new List<int>();
		// 240 frames make the 4 s of the comment above, so a frame is 1/60 s here.
		for (int i = 0; i < 240; i++)
		{
			int life = ship.health;
			Drill(b, "OnCollisionStay2D");
			if (life != ship.health)
				costs.Add(life - ship.health);
			Host.Frames(1);
		}
		// The hit on entering is not in the list; then 29 hits of 1 over the first 3 s and 10 hits
		// of 2 over the last second.
		Assert.Equal(Enumerable.Repeat(1, 29).Concat(Enumerable.Repeat(2, 10)), costs);
		Kit.NoErrors();
	}

	[Fact]
	public void ABlockCracksBelow70And30PercentAndBreaksAtZero()
	{
		MeteorBlock b = Block(10);
		GameObject crack = b.crackSprite.gameObject;
		Drill(b);
		// Of 10 hp, 7 (70%) shows no crack yet, 6 shows crack0, 3 still crack0, and 2 switches to
		// crack1.
		DrillUntil(b, () => b.health == 7);
		Host.Frames(1);
		Assert.False(crack.activeSelf);
		DrillUntil(b, () => b.health == 6);
		Host.Frames(1);
		Assert.Equal("crack0", b.crackSprite.sprite.name);
		DrillUntil(b, () => b.health == 3);
		Host.Frames(1);
		Assert.Equal("crack0", b.crackSprite.sprite.name);
		DrillUntil(b, () => b.health == 2);
		Host.Frames(1);
		Assert.Equal("crack1", b.crackSprite.sprite.name);
		DrillUntil(b, () => b.health == 0);
		Host.Frames(1);
		// Ten hits of 1 cost 10 life (20 to 10) and give 100 score.
		Assert.Equal(10, ship.health);
		Assert.Equal(100, gm.Score);
		Assert.True(b.bigStar.gameObject.activeSelf);
		Assert.Equal(40017, b.bigStar.m_visual_id);
		Assert.False(b.frontCollider.enabled);
		Assert.True(gm.meteorBreak.isPlaying);
		// The broken block stays active while it breaks and is deactivated within 60 frames.
		Assert.True(b.gameObject.activeSelf);
		Host.Frames(60);
		Assert.False(b.gameObject.activeSelf);
		Kit.NoErrors();
	}

	[Fact]
	public void AStarBlockScattersStarsThatReachTheCounterAsGems()
	{
		MeteorBlock b = Block(11, BLOCK_COLOR.STAR_BLOCK);
		int gems = Gems;
		Drill(b);
		Assert.NotNull(GameObject.Find("StarDrillingEffect(Clone)"));
		DrillUntil(b, () => b.health == 0);
		// An 11 hp star block pays 4 gems once its stars reach the counter, and 60 more frames add
		// none.
		Kit.Until(() => Gems == gems + 4);
		Host.Frames(60);
		Assert.Equal(gems + 4, Gems);
		Assert.Null(GameObject.Find("StarBoom(Clone)"));
		Kit.NoErrors();
	}

	[Fact]
	public void DrillingVibratesUnlessTheOptionIsOffAndOnAndroidThroughTheVibrator()
	{
		VibrationOption.Option = false;
		int vibrations = Handheld.VibrateCount;
		MeteorBlock b = Block(10);
		Drill(b);
		ship.SendMessage("OnCollisionExit2D", new Collision2D(b.frontCollider));
		// With the option off a hit makes no vibration at all.
		Assert.Equal(vibrations, Handheld.VibrateCount);
		VibrationOption.Option = true;
		Application.platform = RuntimePlatform.Android;
		int calls = AndroidJavaObject.Calls.Count;
		Drill(Block(10));
		Host.Frames(40);
		// 400 ms, cancelled after 0.5 s, then again while drilling goes on
		Assert.Equal(new[] { "getSystemService(vibrator)", "vibrate(400)", "cancel()", "vibrate(400)" },
			AndroidJavaObject.Calls.Skip(calls).Select(c => c.Substring(c.LastIndexOf('.') + 1)));
		// On Android the handset vibration is not used; the vibrator calls above replace it.
		Assert.Equal(vibrations, Handheld.VibrateCount);
		Kit.NoErrors();
	}

	[Fact]
	public void FuelAddsLifeAndGoldScoreTimesTheMineralLevelOnceEach()
	{
		// InitializePlayer runs again so the ship picks up mineral level 3.
		DataManager.Instance.StartInfo.mineralUpgrade = 3;
		ship.InitializePlayer();
		DrillerItem fuel = Item(ITEM_TYPE.OIL, 8);
		DrillerItem gold = Item(ITEM_TYPE.GOLD, 2);
		Take(fuel.GetComponent<Collider2D>());
		Take(gold.GetComponent<Collider2D>());
		// Fuel 8 takes life 20 to 28; gold 2 times level 3 gives 6 score.
		Assert.Equal(28, ship.health);
		Assert.Equal("+8", ship.lifePlusTween.GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(6, gm.Score);
		Assert.Equal("+6", gm.goldText.text);
		Assert.False(fuel.gameObject.activeSelf);
		Assert.False(gold.gameObject.activeSelf);
		Take(fuel.GetComponent<Collider2D>());
		Take(gold.GetComponent<Collider2D>());
		Host.Frames(1);
		// Taking the now inactive items again changes neither life nor score.
		Assert.Equal(28, ship.health);
		Assert.Equal("6", gm.scoreLabel.text);
		Kit.NoErrors();
	}

	[Fact]
	public void TheBoosterBreaksBlocksAndWallsUntilItsDurationEnds()
	{
		MeteorBlock wall = Block(10);
		ship.SendMessage("OnCollisionEnter2D", new Collision2D(wall.sideColliders[0]));
		// Without the booster a side wall's collider stays on after contact.
		Assert.True(wall.sideColliders[0].enabled);
		Take(Item(ITEM_TYPE.BOOSTER).GetComponent<Collider2D>());
		Host.Frames(1);
		Assert.True(ship.BoosterOn);
		Assert.True(ship.booster.activeSelf);
		float y = ship.transform.localPosition.y;
		Host.Frames(1);
		// With the booster on the ship climbs 20 units per frame.
		Assert.Equal(y + 20f, ship.transform.localPosition.y, 2);
		ship.SendMessage("OnCollisionEnter2D", new Collision2D(wall.sideColliders[0]));
		Assert.False(wall.sideColliders[0].enabled);
		MeteorBlock b = Block(10);
		Drill(b);
		// A boosted hit costs no life, gives 10 score and breaks the block at once.
		Assert.Equal(20, ship.health);
		Assert.Equal(10, gm.Score);
		Assert.False(b.frontCollider.enabled);
		Host.Frames(170);
		Assert.True(ship.BoosterOn);
		// After 170 frames the booster is still on; it must end within 20 more.
		Kit.Until(() => !ship.BoosterOn, 20);
		Assert.False(ship.booster.activeSelf);
		Kit.NoErrors();
	}

	[Fact]
	public void AMissileFliesAndBreaksABlockForTenScore()
	{
		MeteorBlock kept = Block(10);
		MeteorBlock b = Block(11, BLOCK_COLOR.STAR_BLOCK);
		int gems = Gems;
		Take(Item(ITEM_TYPE.MISSILE).GetComponent<Collider2D>());
		Host.Frames(2);
		GameObject missile = GameObject.Find("Missile(Clone)");
		// The missile flies up at MissileInfo.speed, 1500.
		Assert.Equal(1500f, missile.GetComponent<Rigidbody2D>().velocity.y);
		missile.SendMessage("OnCollisionEnter2D", new Collision2D(kept.sideColliders[0]));
		// Hitting the star block's front breaks it for 10 score and one gem, without costing the
		// ship life.
		missile.SendMessage("OnCollisionEnter2D", new Collision2D(b.frontCollider));
		Assert.Equal(10, gm.Score);
		Assert.Equal(20, ship.health);
		Assert.False(b.frontCollider.enabled);
		Kit.Until(() => Gems == gems + 1);
		// The missile is given up to 130 frames to disappear.
		Kit.Until(() => GameObject.Find("Missile(Clone)") == null, 130);
		// a block's side walls are kept; the broken block goes once its explosion ends
		Assert.True(kept.sideColliders[0] != null);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(gems + 1, Gems);
		Kit.NoErrors();
	}

	[Fact]
	public void TheStarChangerTurnsBlocksIntoBigStarsThatPayAStarOnce()
	{
		MeteorBlock b = Block(10);
		int gems = Gems;
		Take(Item(ITEM_TYPE.STAR_CHANGER).GetComponent<Collider2D>());
		Host.Frames(1);
		Assert.Equal(BLOCK_COLOR.BIG_STAR, b.type);
		Assert.True(b.bigStar.gameObject.activeSelf);
		Assert.False(b.frontCollider.enabled);
		Assert.True(gm.changeStarSound.isPlaying);
		Transform meteors = Object.FindObjectOfType<ManagerHelper>().meteorParent;
		// Every block under the meteor parent is turned, not only the one built here.
		Assert.All(meteors.GetComponentsInChildren<MeteorBlock>(), m => Assert.Equal(BLOCK_COLOR.BIG_STAR, m.type));
		// The first side collider collects the star; the second finds the block already gone and
		// pays nothing more.
		Take(b.sideColliders[0]);
		Take(b.sideColliders[1]);
		Assert.False(b.gameObject.activeSelf);
		Kit.Until(() => Gems == gems + 1);
		Host.Frames(60);
		Assert.Equal(gems + 1, Gems);
		Kit.NoErrors();
	}

	[Fact]
	public void BeatingTheBestScorePlaysTheNewRecordOncePerRun()
	{
		DataManager.Instance.bestScore = 15;
		MeteorBlock b = Block(30);
		Drill(b);
		Host.Frames(1);
		Assert.False(gm.newRecord.gameObject.activeSelf);
		// Best is 15: the first hit's 10 shows nothing, at 20 the new record shows and the best
		// follows the score.
		DrillUntil(b, () => gm.Score == 20);
		Assert.True(gm.newRecord.gameObject.activeSelf);
		Assert.Equal(20, DataManager.Instance.bestScore);
		Kit.Until(() => !gm.newRecord.gameObject.activeSelf);
		// Going on to 40 keeps updating best and weekly best without showing the new record again
		// in this run.
		DrillUntil(b, () => gm.Score == 40);
		Host.Frames(1);
		Assert.False(gm.newRecord.gameObject.activeSelf);
		Assert.Equal(40, DataManager.Instance.bestScore);
		Assert.Equal(40, DataManager.Instance.weeklyBestScore);

		// Retry makes a new GameManager, so it and the ship are looked up again; passing 40 in the
		// new run shows the new record again.
		gm.Retry();
		Kit.Until(() => GameManager.Instance.GameStarted && GameManager.Instance.Score == 0);
		gm = GameManager.Instance;
		ship = gm.playerControl;
		b = Block(10);
		Drill(b);
		DrillUntil(b, () => gm.Score == 50);
		Assert.True(gm.newRecord.gameObject.activeSelf);
		Kit.NoErrors();
	}
}
