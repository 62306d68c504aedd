// The host's builders: the prefabs under Prefabs/DrillerPrefabs/ that src loads, as their files would hold them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each Register call pairs a full Resources path with a builder that makes the object tree in
/// code; a load by src only finds a prefab whose path string matches exactly, e.g.
/// "Prefabs/DrillerPrefabs/MeteorBlock".
/// </summary>
static class GamePrefabs
{
	const string P = "Prefabs/DrillerPrefabs/";

	public static void Register()
	{
		// The MeteorBlock builder loads the StarGainEffect path itself, so that path must be
		// registered by the time a MeteorBlock is built.
		Resources.RegisterPrefab(P + "MeteorBlock", MeteorBlock);
		// Not loaded by path in src: the prefab that MeteorBlock.starGainEffect links to.
		Resources.RegisterPrefab(P + "StarGainEffect", () => Effect("StarGainEffect", null));
		Resources.RegisterPrefab(P + "BarrierLine", () => Make.Obj("BarrierLine").AddComponent<BarrierLine>().gameObject);
		Resources.RegisterPrefab(P + "Item", Item);
		Resources.RegisterPrefab(P + "Barrier", Barrier);
		Resources.RegisterPrefab(P + "Missile", Missile);
		Resources.RegisterPrefab(P + "Tail", () => Make.Obj("Tail").AddComponent<SpriteRenderer>().gameObject);
		Resources.RegisterPrefab(P + "DrillingEffect", () => Effect("DrillingEffect", null));
		Resources.RegisterPrefab(P + "StarDrillingEffect", () => Effect("StarDrillingEffect", null));
		// EatParticle is the only effect given a tag; the others pass null, which leaves the
		// default tag.
		Resources.RegisterPrefab(P + "EatParticle", () => Effect("EatParticle", "EatParticle"));
		Resources.RegisterPrefab(P + "StarBoom", () => Make.Obj("StarBoom").AddComponent<StarParticlesToUI>().gameObject);
		Resources.RegisterPrefab(P + "UI/UI_GameOver", () => Make.Obj("UI_GameOver").AddComponent<UIPanel>().gameObject);
		Resources.RegisterPrefab(P + "UI/UI_Continue", () => Make.Obj("UI_Continue").AddComponent<UIPanel>().gameObject);
		Resources.RegisterPrefab(P + "UI/Critical", () => Make.Ani("Critical", null, Make.Critical, false).gameObject);
		// AddComponent returns the component, so each .gameObject gets back to the object; the
		// pause popup ends up with both a UIPanel and PauseUI on one object.
		Resources.RegisterPrefab(P + "UI/UI_PopupPause", () => Make.Obj("UI_PopupPause").AddComponent<UIPanel>().gameObject.AddComponent<PauseUI>().gameObject);
	}

	// A 140-wide block: number, cracks, explosion/big star, two side walls (under the item that
	// takes over when it turns into a star) and the front face the ship drills.
	static GameObject MeteorBlock()
	{
		GameObject go = Make.Obj("MeteorBlock");
		Transform t = go.transform;
		MeteorBlock mb = go.AddComponent<MeteorBlock>();
		// Shake sits between the root and the sprites, so its 1 to 1.1 pulse over 0.1 s moves
		// sprite and crack together, while the number, star and colliders on the root stay still.
		GameObject shake = Make.Obj("Shake", t);
		mb.shake = Make.Scale(shake, 1f, 1.1f, 0.1f);
		mb.sprite = Make.Add<SpriteRenderer>("Sprite", shake.transform);
		mb.crackSprite = Make.Add<SpriteRenderer>("Crack", shake.transform, active: false);
		// The crack's own pulse is written in the 100-unit scale the next line gives it: 100 to
		// 110 is the same 10% growth.
		Make.Scale(mb.crackSprite.gameObject, 100f, 110f, 0.1f);
		mb.sprite.transform.localScale = mb.crackSprite.transform.localScale = new Vector3(100, 100, 0);
		mb.bigStar = Make.Ani("BigStar", t, Make.BigStar, active: false);
		// Make.Ani turns auto-update off for the Number id, so the health number shows only the
		// frame set on it.
		mb.healthNumber = Make.Ani("HealthNumber", t, Make.Number);
		mb.destructionParticle = Make.Add<ParticleSystem>("DestructionParticle", t);
		mb.starGainEffect = Resources.Load<GameObject>(P + "StarGainEffect");
		mb.criticals = new List<AF_SPRITE_ANI> {
			Make.Ani("Critical0", t, Make.Critical, false, false, -30, 30),
			Make.Ani("Critical1", t, Make.Critical, false, false, 30, 30) };
		// The side walls are children of StarItem, so they share its active state.
		mb.whenChangeToStar = Make.Add<DrillerItem>("StarItem", t);
		Transform star = mb.whenChangeToStar.transform;
		// Walls at x -65 and 65 are triggers tagged Wall; the front face 65 below the centre is
		// solid.
		mb.sideColliders = new List<BoxCollider2D> {
			Make.Box(Make.Obj("LeftWall", star, -65), "Wall", "RaycastLayer", true),
			Make.Box(Make.Obj("RightWall", star, 65), "Wall", "RaycastLayer", true) };
		mb.frontCollider = Make.Box(Make.Obj("FrontCollider", t, 0, -65), "FrontCollider", "RaycastLayer", false);
		return go;
	}

	static GameObject Item()
	{
		GameObject go = Make.Obj("Item");
		Make.Box(go, "Item", "ItemRaycast", true);
		DrillerItem item = go.AddComponent<DrillerItem>();
		item.sprite = Make.Ani("Sprite", go.transform, Make.Oil);
		item.numberSprite = Make.Ani("Number", go.transform, Make.Number, y: -40);
		return go;
	}

	static GameObject Barrier()
	{
		GameObject go = Make.Obj("Barrier");
		Make.Box(go, "HARDWALL", "RaycastLayer", false);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<MovingBarrier>();
		return go;
	}

	static GameObject Missile()
	{
		GameObject go = Make.Obj("Missile");
		go.AddComponent<Rigidbody2D>();
		Make.Box(go, "Missile", "Default", false);
		go.AddComponent<MissileScript>();
		return go;
	}

	/// <summary>
	/// Every effect removes itself after DrillingEffectScript.lifeTime (1 s by default) and can be
	/// shifted down 140 per line with AdjustPositionBackBy.
	/// </summary>
	static GameObject Effect(string name, string tag)
	{
		GameObject go = Make.Obj(name, tag: tag);
		go.AddComponent<ParticleSystem>();
		go.AddComponent<DrillingEffectScript>();
		return go;
	}
}
