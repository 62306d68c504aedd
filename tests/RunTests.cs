/*
 * Plays the game scene through Kit.StartRun or Kit.Boot and checks several things: the start of
 * the run, the barrier lines that MapGenerator lays under ManagerHelper.meteorParent, ship speed,
 * drag steering, wave walls, item drops and the frame-rate setup. Lines() collects the active
 * BarrierLine children of that parent sorted by height. AssertNoGaps requires twenty of them 140
 * units apart, and that layout must survive recycling and the map shift. Tests drive time with
 * Host.Frames or EngineLoop.Step and change GameManager or DataManager values mid-run, so that
 * caps, shifts and drop rates are reached quickly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RunTests
{
	/// <summary>
	/// Looked up on each use, so it follows whichever scene is currently loaded.
	/// </summary>
	static ManagerHelper Helper => UnityEngine.Object.FindObjectOfType<ManagerHelper>();

	/// <summary>
	/// Inactive children and children without BarrierLine are skipped, so lines that are switched
	/// off don't count.
	/// </summary>
	static List<Transform> Lines()
	{
		List<Transform> lines = new List<Transform>();
		Transform parent = Helper.meteorParent;
		for (int i = 0; i < parent.childCount; ++i)
			if (parent.GetChild(i).gameObject.activeSelf && parent.GetChild(i).GetComponent<BarrierLine>() != null)
				lines.Add(parent.GetChild(i));
		// Sorting by world y puts the lowest line first, which the gap check and the index-0
		// checks rely on.
		return lines.OrderBy(l => l.position.y).ToList();
	}

	static void AssertNoGaps(List<Transform> lines)
	{
		Assert.Equal(20, lines.Count);
		// Each gap must be 140 to two decimals; for example, lines at 280 and 420 pass.
		for (int i = 1; i < lines.Count; ++i)
			Assert.Equal(140f, lines[i].position.y - lines[i - 1].position.y, 2);
	}

	[Fact]
	public void RunStartsAfterStartAnimation()
	{
		// Until the start animation ends, the ship shows its start booster, stands still, and no
		// lines exist yet.
		Kit.Boot("game_scene");
		Host.Frames(5);
		GameManager gm = GameManager.Instance;
		PlayerControl ship = gm.playerControl;
		Assert.False(gm.GameStarted);
		Assert.True(ship.startBooster.gameObject.activeSelf);
		Assert.Empty(Lines());
		Assert.Equal(0f, ship.speed);

		// Once GameStarted is set, the booster is off, health shows the character's start life and
		// all twenty lines are in place.
		Kit.Until(() => gm.GameStarted);
		Assert.False(ship.startBooster.gameObject.activeSelf);
		Assert.True(ship.healthLabel.gameObject.activeSelf);
		Assert.Equal(DataManager.Instance.characterInfo.start_life, ship.health);
		Assert.Equal(20, Lines().Count);
		Kit.NoErrors();
	}

	[Fact]
	public void TwentyLinesWithBandedBlocksAndItemsInEmptyLanes()
	{
		Kit.StartRun();
		List<Transform> lines = Lines();
		AssertNoGaps(lines);
		// The lowest line sits one spacing above the spawn point.
		Assert.Equal(Helper.spawnPos.position.y + 140f, lines[0].position.y, 2);
		int blocks = 0, items = 0;
		foreach (Transform line in lines)
		{
			HashSet<float> lanes = new HashSet<float>();
			for (int i = 0; i < line.childCount; ++i)
			{
				Transform t = line.GetChild(i);
				// Moving barriers are left out of the lane check; every other active child must
				// sit on one of five lanes 140 apart, one thing per lane.
				if (!t.gameObject.activeSelf || t.GetComponent<MovingBarrier>() != null)
					continue;
				Assert.Contains(t.localPosition.x, new[] { -280f, -140f, 0f, 140f, 280f });
				Assert.True(lanes.Add(t.localPosition.x), "two things in one lane");
				MeteorBlock mb = t.GetComponent<MeteorBlock>();
				if (mb != null)
				{
					blocks++;
					Assert.True(mb.health > 0);
					// Health falls into bands of seven, capped at 9: health 1 to 7 gives band 0,
					// health 15 gives 14 / 7 = 2, and health 100 gives 14, which is capped to 9.
					// Star blocks keep their own type and the gold sprite, while other blocks use
					// the sprite named block plus the band.
					int band = Math.Min((mb.health - 1) / 7, 9);
					if (mb.type != BLOCK_COLOR.STAR_BLOCK)
						Assert.Equal((BLOCK_COLOR)band, mb.type);
					Assert.Equal(mb.type == BLOCK_COLOR.STAR_BLOCK ? "gold_block" : "block" + band, mb.sprite.sprite.name);
				}
				else
				{
					// Any other active child is treated as an item and must carry a positive
					// amount.
					items++;
					Assert.True(t.GetComponent<DrillerItem>().amount > 0);
				}
			}
		}
		Assert.True(blocks > 0 && items > 0);
		Kit.NoErrors();
	}

	[Fact]
	public void LinesRecycleAndMapShiftsBackWithoutGaps()
	{
		GameManager gm = Kit.StartRun();
		Transform ship = gm.playerControl.transform;
		// A huge speed ratio makes the ship climb far enough to trigger the map shift, which shows
		// up as the ship's y dropping between two frames.
		gm.speedRatio = 10000f;
		float prev = ship.localPosition.y;
		bool shifted = false;
		Kit.Until(() =>
		{
			float y = ship.localPosition.y;
			shifted |= y < prev;
			prev = y;
			return shifted;
		});
		// Right after the shift, the ship sits between 2700 and 3000.
		Assert.InRange(ship.localPosition.y, 2700f, 3000f);
		// The map is MapGenerator's list; a line handed back to the pool keeps nothing on it.
		List<GameObject> map = (List<GameObject>)typeof(MapGenerator).GetField("barrierList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MapGenerator.Instance);
		// Sorting MapGenerator's own list gives the live lines by height, whatever order they were
		// added in.
		List<Transform> lines = map.Select(g => g.transform).OrderBy(l => l.position.y).ToList();
		AssertNoGaps(lines);
		Assert.All(Lines().Except(lines), l => Assert.Equal(0, l.childCount));
		// Lines that fell below the clear position were recycled; the rest kept their place to the ship.
		Assert.InRange(lines[0].position.y - Helper.clearPos.position.y, -20f, 160f);
		Kit.NoErrors();
	}

	[Fact]
	public void SpeedRampsAndStopsAtCap()
	{
		GameManager gm = Kit.StartRun();
		PlayerControl ship = gm.playerControl;
		StartInfo info = DataManager.Instance.StartInfo;
		// One step in, the speed lies between the base and one ratio above it. Sixty more frames
		// add exactly one speedRatio, so the ramp is one speedRatio per sixty frames.
		EngineLoop.Step();
		float s0 = ship.speed;
		Assert.InRange(s0, info.baseSpeed, info.baseSpeed + info.speedRatio);
		Host.Frames(60);
		Assert.Equal(s0 + info.speedRatio, ship.speed, 2);

		// With a ratio of 1000, the cap is passed within 60 frames and the speed is held at
		// maxSpeed; each step then moves the ship maxSpeed / 60, so 600 would give 10 units.
		gm.speedRatio = 1000f;
		Host.Frames(60);
		Assert.Equal(info.maxSpeed, ship.speed);
		float y = ship.transform.localPosition.y;
		EngineLoop.Step();
		Assert.Equal(y + info.maxSpeed / 60f, ship.transform.localPosition.y, 2);
		Kit.NoErrors();
	}

	[Fact]
	public void MouseDragMovesShipByFormulaWithinBounds()
	{
		Kit.Boot();
		// The width is set before loading so that drags are scaled by 1440.
		Screen.width = 1440;
		Host.Load("game_scene");
		Kit.Until(() => GameManager.Instance.GameStarted);
		DataManager.Instance.DragSensitivity = 50f;
		Transform ship = GameManager.Instance.playerControl.transform;
		// Each drag holds the mouse down at x and steps one frame; the first press only sets the
		// anchor, so the ship stays at 0.
		Action<float> drag = x => { Input.SetMouse(true, new Vector3(x, 400, 0)); EngineLoop.Step(); };

		drag(700);
		Assert.Equal(0f, ship.localPosition.x);
		// 720 / 1440 * 50 / 100: a quarter of the pointer travel.
		drag(900);
		Assert.Equal(50f, ship.localPosition.x, 3);
		// Far drags are clamped to plus or minus 305.
		drag(5000);
		Assert.Equal(305f, ship.localPosition.x);
		drag(-5000);
		Assert.Equal(-305f, ship.localPosition.x);

		// Releasing the mouse drops the anchor. A new press at 100 and a move to 300 then shift
		// the ship from -305 by 200 / 4 = 50, to -255.
		Input.SetMouse(false, Vector3.zero);
		EngineLoop.Step();
		drag(100);
		drag(300);
		Assert.Equal(-255f, ship.localPosition.x, 3);

		// A new screen width holds from the next drag: 720 / 720 * 50 / 100.
		Screen.width = 720;
		Input.SetMouse(false, Vector3.zero);
		EngineLoop.Step();
		// Here the move is 200 * 720 / 720 * 50 / 100 = 100, so -255 becomes -155.
		drag(100);
		drag(300);
		Assert.Equal(-155f, ship.localPosition.x, 3);
		Kit.NoErrors();
	}

	[Fact]
	public void WaveWallsSpendTheirLaneBudgetOnce()
	{
		GameManager gm = Kit.StartRun();
		gm.playerControl.health = 10;
		// Both lines are waves sharing one waveData with 60 per lane; the partial line differs
		// only in lane 0's hp.
		WaveGeneratingProcessData wave = new WaveGeneratingProcessData { wallTotal = new[] { 60, 60, 60, 60, 60 } };
		LineData partial = new LineData { isWave = true, waveData = wave };
		LineData full = new LineData { isWave = true, waveData = wave };
		for (int i = 0; i < 5; ++i)
		{
			partial.meteors[i].hp = i == 0 ? 0 : -1;
			full.meteors[i].hp = -1;
		}
		// Sums the health of every block in the scene, so the difference taken around the two
		// calls counts only the walls they add.
		Func<int> hp = () => UnityEngine.Object.FindObjectsOfType<MeteorBlock>().Sum(b => b.health);
		int before = hp();
		// Because both lines draw on the same budget, a lane's share spent by the first line isn't
		// spent again by the second, so the total stays within five lanes of 6, which is 30.
		MapGenerator.Instance.GenerateLine(partial, 30);
		MapGenerator.Instance.GenerateLine(full, 31);
		// The walls of a lane share its budget scaled by the ship's life: 60 / 100 * 10 a lane.
		Assert.InRange(hp() - before, 5, 30);
		Kit.NoErrors();
	}

	[Fact]
	public void FrameRateIsTheTargetWithoutVsync()
	{
		Kit.Boot();
		// The component is activated only after frameRate is set; on activation it applies 30 and
		// turns vsync off.
		GameObject go = Make.Obj("FrameRate", null, 0, 0, null, false);
		go.AddComponent<FrameRate>().frameRate = 30;
		go.SetActive(true);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);
	}

	[Fact]
	public void PowerUpsDropAtTheirOwnRates()
	{
		Kit.StartRun();
		HashSet<Transform> old = new HashSet<Transform>(Lines());
		DataManager dm = DataManager.Instance;
		// Missile and booster regen rates are zeroed, and the star changer gets a rate of 100 with
		// a line window of exactly 1, so thirty new lines must hold a star changer and no missile
		// or booster.
		dm.MissileInfo.regen_rate = 0;
		dm.BoosterInfo.regen_rate = 0;
		dm.EtcInfo.starChangerDropRate = 100;
		dm.EtcInfo.starChangerLineMin = dm.EtcInfo.starChangerLineMax = 1;
		for (int i = 0; i < 30; ++i)
			MapGenerator.Instance.GenerateLine();
		// Only items sitting directly under a new line count, and items that are also blocks are
		// left out.
		List<ITEM_TYPE> kinds = Lines().Where(l => !old.Contains(l)).SelectMany(l => l.GetComponentsInChildren<DrillerItem>()).Where(d => d.GetComponent<MeteorBlock>() == null && d.transform.parent.GetComponent<BarrierLine>() != null).Select(d => d.type).ToList();
		Assert.Contains(ITEM_TYPE.STAR_CHANGER, kinds);
		Assert.DoesNotContain(ITEM_TYPE.MISSILE, kinds);
		Assert.DoesNotContain(ITEM_TYPE.BOOSTER, kinds);
		Kit.NoErrors();
	}
}
