/*
 * Runs whole-game flows in game_scene: crashing into the continue popup, continuing, retrying with
 * fresh lines, pausing with overlapping pause popups and leaving to MainScene. Popup finds a popup
 * by its clone name under the game's popup parent. Crash forces a game over by setting the ship's
 * life to 0 and sending it a collision with a block's front.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests
{
	static Transform Popup(string name)
	{
		return GameManager.Instance.PopupParent().Find(name + "(Clone)");
	}

	// The ship with no life left drills a block.
	static void Crash(GameManager gm)
	{
		// Takes the first block that is not a BIG_STAR.
		MeteorBlock block = Array.Find(UnityEngine.Object.FindObjectsOfType<MeteorBlock>(), m => m.type != BLOCK_COLOR.BIG_STAR);
		gm.playerControl.health = 0;
		gm.playerControl.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(block.frontCollider));
	}

	[Fact]
	public void GameOverEndsInTheContinuePopup()
	{
		GameManager gm = Kit.StartRun();
		Crash(gm);
		Assert.False(gm.GameStarted);
		Assert.True(gm.playerControl.destruction.gameObject.activeSelf);
		Assert.Null(Popup("UI_Continue"));
		// The continue popup comes only after the destruction effect, within 120 frames, and the
		// ship's sprite and effect are hidden by then.
		Kit.Until(() => Popup("UI_Continue") != null, 120);
		Assert.False(gm.playerControl.destruction.gameObject.activeSelf);
		Assert.False(gm.playerControl.sprite.gameObject.activeSelf);
		Kit.NoErrors();
	}

	[Fact]
	public void ContinueBringsTheRunBack()
	{
		GameManager gm = Kit.StartRun();
		// 300 frames run first so the crash happens mid-run.
		Host.Frames(300);
		Crash(gm);
		Kit.Until(() => Popup("UI_Continue") != null);
		gm.Continue();
		Host.Frames(2);
		Assert.True(gm.GameStarted);
		// Continuing restores start_life, counts one continue, turns the booster on and keeps
		// speed within 1 of baseSpeed while the ship climbs.
		Assert.Equal(DataManager.Instance.characterInfo.start_life, gm.GetPlayerHP());
		Assert.Equal(1, gm.ContinueCount);
		Assert.True(gm.IsPlayerUsingBooster());
		Assert.True(gm.playerControl.sprite.gameObject.activeSelf);
		Assert.InRange(gm.playerControl.speed, DataManager.Instance.StartInfo.baseSpeed, DataManager.Instance.StartInfo.baseSpeed + 1);
		float y = gm.playerControl.transform.localPosition.y;
		Host.Frames(10);
		Assert.True(gm.playerControl.transform.localPosition.y > y);
		Kit.NoErrors();
	}

	[Fact]
	public void RetryGivesANewRunWithFreshLines()
	{
		GameManager gm = Kit.StartRun();
		Host.Frames(600);
		Crash(gm);
		Kit.Until(() => Popup("UI_Continue") != null);
		Transform oldLines = MapGenerator.Instance.meteorParent;
		gm.Retry();
		Kit.Until(() => gm.GameStarted);
		Transform lines = MapGenerator.Instance.meteorParent;
		// The old line parent was destroyed by the new run, which builds 20 lines again.
		Assert.True(oldLines == null);
		Assert.Equal(20, lines.childCount);
		Assert.Equal(0, gm.Score);
		Assert.Equal(2, gm.ContinueCount);
		Host.Frames(600);
		// After 600 frames of the new run nothing under its lines has been destroyed.
		Assert.Equal(0, Dead(lines));
		Kit.NoErrors();
	}

	// Objects under t that a scene change destroyed.
	static int Dead(Transform t)
	{
		// A destroyed object compares equal to null while the reference is still held, so each one
		// counts 1.
		int n = t.gameObject == null ? 1 : 0;
		foreach (Transform c in t)
			n += Dead(c);
		return n;
	}

	[Fact]
	public void PauseStopsTheShipAndContinueResumesIt()
	{
		GameManager gm = Kit.StartRun();
		PlayerControl ship = gm.playerControl;
		// Holding the mouse from x 300 starts steering before the pause.
		Input.SetMouse(true, new Vector3(300, 600, 0));
		Host.Frames(2);
		UnityEngine.Object.FindObjectOfType<ManagerHelper>().ShowPauseUI();
		Host.Frames(1);
		Assert.True(gm.isPaused);
		Vector3 at = ship.transform.localPosition;
		Input.SetMouse(true, new Vector3(500, 600, 0));
		Host.Frames(30);
		// Dragging to 500 during the pause does not move the ship.
		Assert.Equal(at, ship.transform.localPosition);
		Popup("UI_PopupPause").GetComponent<PauseUI>().Continue();
		Host.Frames(2);
		Assert.Null(Popup("UI_PopupPause"));
		Assert.False(gm.isPaused);
		Assert.Equal(at.x, ship.transform.localPosition.x);
		Assert.True(ship.transform.localPosition.y > at.y);
		Input.SetMouse(true, new Vector3(520, 600, 0));
		Host.Frames(1);
		// After resuming, a move from 500 to 520 shifts the ship by 20, so the drag made during
		// the pause is never applied.
		Assert.Equal(at.x + 20, ship.transform.localPosition.x);
		Kit.NoErrors();
	}

	[Fact]
	public void OverlappingPausePopupsHoldThePauseUntilTheLastCloses()
	{
		GameManager gm = Kit.StartRun();
		ManagerHelper helper = UnityEngine.Object.FindObjectOfType<ManagerHelper>();
		helper.ShowPauseUI();
		helper.ShowPauseUI();
		// Two pause popups: closing one leaves the game paused, closing the second resumes it.
		Popup("UI_PopupPause").GetComponent<PauseUI>().Continue();
		Host.Frames(1);
		Assert.True(gm.isPaused);
		Popup("UI_PopupPause").GetComponent<PauseUI>().Continue();
		Host.Frames(1);
		Assert.False(gm.isPaused);
		Kit.NoErrors();
	}

	[Fact]
	public void BackToMainReachesMainScene()
	{
		GameManager gm = Kit.StartRun();
		UnityEngine.Object.FindObjectOfType<ManagerHelper>().ShowPauseUI();
		Popup("UI_PopupPause").GetComponent<PauseUI>().BackToMain();
		// The scene change is given up to 120 frames.
		Kit.Until(() => SceneManager.GetActiveScene().name == "MainScene", 120);
		Host.Frames(2);
		Assert.False(gm.GameStarted);
		Assert.False(gm.isPaused);
		Assert.True(UnityEngine.Object.FindObjectOfType<DrillerMainScene>() != null);
		Kit.NoErrors();
	}
}
