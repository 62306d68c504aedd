/*
 * Checks AF_SPRITE_ANI playback and resource lookups on animations built by Make.Ani from the
 * shared sheet. It also covers the run's block numbers, the ship's destruction slots, mesh
 * building, camera shake and the NGUI alpha bridge. Frame counts follow from the clip rates in the
 * comments: a clip at 30 fps takes two loop frames per clip frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpriteTests
{
	/// <summary>
	/// Makes a free-standing object named Ani playing clip id, looping or not.
	/// </summary>
	static AF_SPRITE_ANI Ani(int id, bool loop) { return Make.Ani("Ani", null, id, loop); }

	[Fact]
	public void NonLoopingClipPausesAtItsEndAndChainsTheNextOnce()
	{
		Kit.Boot();
		// start_booster: 45 frames at 30 fps, 1.5 s = 90 frames of the loop.
		AF_SPRITE_ANI ani = Ani(Make.StartBooster, false);
		// At 88 loop frames the clip hasn't ended; by 91 it has paused on its last frame, 44, and
		// it stays there ten frames later.
		Host.Frames(88);
		Assert.False(ani.m_isPause);
		Host.Frames(3);
		Assert.True(ani.m_isPause);
		Assert.Equal(44, ani.GetFrameNum());
		Host.Frames(10);
		Assert.Equal(44, ani.GetFrameNum());

		// Restarting with an auto next clip chains to Critical at the end and clears the auto
		// flag, so the chain happens only once.
		ani.SetAnimation(Make.StartBooster);
		ani.SetNextAnimation(Make.Critical);
		ani.m_isNextAuto = true;
		Host.Frames(91);
		Assert.Equal(Make.Critical, ani.GetAnimationID());
		Assert.False(ani.m_isPause);
		Assert.False(ani.m_isNextAuto);
		// critical: 15 frames at 30 fps, then it pauses instead of chaining again.
		Host.Frames(31);
		Assert.Equal(Make.Critical, ani.GetAnimationID());
		Assert.True(ani.m_isPause);
		Kit.NoErrors();
	}

	[Fact]
	public void LoopingClipWrapsUnknownClipsFallBackAndNumbersHoldTheirFrame()
	{
		Kit.StartRun();
		Host.Frames(30);
		MeteorBlock[] blocks = Object.FindObjectsOfType<MeteorBlock>();
		Assert.NotEmpty(blocks);
		foreach (MeteorBlock b in blocks)
			Assert.Equal(b.health, b.healthNumber.GetFrameNum());
		// booster_flame: 10 frames at 30 fps.
		AF_SPRITE_ANI ani = Ani(Make.BoosterFlame, true);
		Host.Frames(25);
		Assert.False(ani.m_isPause);
		// Twenty-five loop frames are about 12 clip frames, which wraps to around 2 on a 10-frame
		// clip.
		Assert.InRange(ani.GetFrameNum(), 1, 3);
		// An unknown id falls back to the oil clip, and an unknown name falls back to item_oil as
		// well.
		ani.SetAnimation(12345);
		Assert.Equal(Make.Oil, ani.GetAnimationID());
		ani.SetAnimation("critical");
		Assert.Equal(Make.Critical, ani.GetAnimationID());
		ani.SetAnimation("nothing");
		Assert.Equal("item_oil", ani.GetAnimationName());
		// The lookup returns the same loaded sheet the animation uses, and null for a path that
		// doesn't exist.
		Assert.Same(ani.m_ResData, AF_STM.I.GetResource_Sprite(ani, Make.Sheet));
		Assert.Null(AF_STM.I.GetResource_Sprite(ani, "Driller/Sprite/none"));
		Kit.NoErrors();
	}

	[Fact]
	public void SlotPositionIsReadWhileTheDestructionClipPlays()
	{
		GameManager gm = Kit.StartRun();
		AF_SPRITE_ANI destruction = gm.playerControl.destruction;
		gm.GameOver();
		Host.Frames(10);
		// Ten frames after game over, no slot positions are returned. Forty frames in, slot 30001
		// gives one position at the origin. The ref form writes that position and returns true,
		// while slot 30002 returns false.
		Assert.Empty(destruction.Get_SlotPos(30001));
		// The slot layer starts at frame 15 (0.5 s).
		Host.Frames(30);
		Assert.Equal(new List<Vector2> { Vector2.zero }, destruction.Get_SlotPos(30001));
		Vector2 pos = Vector2.one;
		Assert.True(destruction.Get_SlotPos(30001, ref pos));
		Assert.Equal(Vector2.zero, pos);
		Assert.False(destruction.Get_SlotPos(30002, ref pos));
		Kit.NoErrors();
	}

	[Fact]
	public void OneModuleClipBuildsAQuad()
	{
		GameManager gm = Kit.StartRun();
		AF_SPRITE_ANI oil = Ani(Make.Oil, true);
		// A back-and-forth tag over one frame (mode 3, 1 frame, step 1) holds that frame.
		AF_STM.I.GetResource_Sprite(oil, Make.Sheet).animations_id[Make.Oil].LAYER_ARRAY[0].TICK_ARRAY[0].TagFRAME = 3001001;
		Host.Frames(2);
		// Both the ship's sprite and the oil clip build one quad: four vertices, two triangles
		// sharing the 1–2 edge, and four UVs.
		foreach (AF_SPRITE_ANI ani in new[] { gm.playerControl.sprite, oil })
		{
			Mesh mesh = ani.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(4, mesh.vertexCount);
			Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, mesh.triangles);
			Assert.Equal(4, mesh.uv.Length);
		}
		Kit.NoErrors();
	}

	[Fact]
	public void CameraIsBackAtItsSpotAfterAShake()
	{
		GameManager gm = Kit.StartRun();
		GameCamera cam = gm.gameCamera;
		Transform ship = gm.playerControl.transform;
		// A 0.5 s shake lasts about 30 frames: it is still moving the camera at 28 and has ended
		// by 32. The camera is then back at x 0, y_diff below the ship.
		gm.ShakeCamera(20, 20, 0.5f);
		Host.Frames(28);
		Assert.NotEqual(new Vector3(0, ship.localPosition.y - cam.y_diff, 0), cam.transform.localPosition);
		Host.Frames(4);
		Assert.Equal(new Vector3(0, ship.localPosition.y - cam.y_diff, 0), cam.transform.localPosition);
		Kit.NoErrors();
	}

	[Fact]
	public void WidgetAlphaIsCopiedOntoTheAnimation()
	{
		Kit.Boot();
		AF_SPRITE_ANI ani = Ani(Make.Oil, true);
		// Only the alpha is replaced, by 0.4; the mesh colour is that colour in bytes: 0.5 gives
		// 127, 0.25 gives 63 and 0.4 gives 102.
		ani.m_Color = new Color(1f, 0.5f, 0.25f, 1f);
		NGUIAlphaToAF copy = ani.gameObject.AddComponent<NGUIAlphaToAF>();
		copy.af = ani;
		copy.ngui = ani.gameObject.AddComponent<UISprite>();
		copy.ngui.alpha = 0.4f;
		Host.Frames(2);
		Assert.Equal(new Color(1f, 0.5f, 0.25f, 0.4f), ani.m_Color);
		Assert.Equal(new Color32(255, 127, 63, 102), ani.GetComponent<MeshFilter>().sharedMesh.colors32[0]);
		Kit.NoErrors();
	}
}
