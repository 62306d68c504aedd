// The host's builders: the "game_scene" scene (the run), as the scene file would hold it.
// Game units are NGUI pixels of a 720x1280 screen; lines are 140 apart, the ship starts at y -300.
using UnityEngine;
using UnityEngine.UI;

static class GameScene
{
	public static void Build()
	{
		// The UI root: popups go under PopupParent, the HUD beside it.
		Transform ui = Make.Obj("UI Root").transform;
		// Host.Status finds PopupParent by its tag, not by its name.
		Make.Obj("PopupParent", ui, tag: "PopupParent");
		Transform hud = Make.Obj("HUD", ui).transform;

		// Created before ManagerHelper: its Start loads the tables that ManagerHelper's Start uses.
		Make.Obj("DataManagerLoader").AddComponent<DataManagerLoader>();

		Transform world = Make.Obj("World").transform;
		GameCamera camera = Make.Add<GameCamera>("GameCamera", world);
		Transform spawnPos = Make.Obj("SpawnPos", world).transform;
		Transform meteors = Make.Obj("Meteors", world).transform;
		// Tails is created first because the ship keeps its transform as tailParent.
		PlayerControl ship = Ship(world, Make.Obj("Tails", world).transform);
		camera.Player = ship.transform;

		Transform audio = Make.Obj("Audio").transform;
		// Only BGM is tagged; the other sources are reached through ManagerHelper's fields.
		Make.Add<AudioSource>("BGM", audio, tag: "BGM");

		// The fields below are set after AddComponent returns, so an Awake on ManagerHelper would
		// not see them, while Start, which runs later, does.
		ManagerHelper h = Make.Obj("ManagerHelper").AddComponent<ManagerHelper>();
		h.spawnPos = spawnPos;
		// clearPos is a child of the ship, 800 below it, so it moves with the ship.
		h.clearPos = ship.clearPos;
		h.meteorParent = meteors;
		h.playerControl = ship;
		h.gameCamera = camera;
		h.starGain = Make.Add<AudioSource>("StarGain", audio);
		h.meteorCrack = Make.Add<AudioSource>("MeteorCrack", audio);
		h.meteorBreak = Make.Add<AudioSource>("MeteorBreak", audio);
		h.criticalSound = Make.Add<AudioSource>("Critical", audio);
		h.drillSound = Make.Add<AudioSource>("Drill", audio);
		h.changeStarSound = Make.Add<AudioSource>("ChangeStar", audio);
		h.clickSound = Make.Add<AudioSource>("Click", audio);
		h.getOreSound = Make.Add<AudioSource>("GetOre", audio);
		h.getLifeSound = Make.Add<AudioSource>("GetLife", audio);
		h.shipDeadSound = Make.Add<AudioSource>("ShipDead", audio);

		// HUD positions are pixels on the 720x1280 screen: score at the top centre (y 580), gold
		// row at 500, star icon and count on the right at x 260 and 310.
		h.scoreLabel = Make.Label("Score", hud, "0", 0, 580);
		Make.Scale(h.scoreLabel.gameObject, 1f, 1.2f, 0.15f);
		h.goldIcon = Make.Ani("GoldIcon", hud, Make.Gold, x: -60, y: 500);
		Make.Scale(h.goldIcon.gameObject, 1f, 1.3f, 0.3f);
		h.goldText = Make.Label("GoldText", hud, "", 0, 500);
		// Only the target alpha is set; the fade stays disabled until a script plays it.
		TweenAlpha fade = h.goldText.gameObject.AddComponent<TweenAlpha>();
		fade.to = 0f;
		fade.enabled = false;
		UISprite starIcon = Make.Add<UISprite>("StarIcon", hud, 260, 580);
		starIcon.spriteName = "star";
		h.starScale = Make.Scale(starIcon.gameObject, 1f, 1.3f, 0.15f);
		UILabel stars = Make.Label("StarCount", hud, "0", 310, 580);
		stars.gameObject.AddComponent<StarLabelRefresher>();
		h.starTextScale = Make.Scale(stars.gameObject, 1f, 1.3f, 0.15f);
		h.newRecord = Make.Ani("NewRecord", hud, Make.NewRecord, false, false, 0, 300);
		h.continueAnim = Make.Ani("ContinueAnim", hud, Make.Continue);

		// The missile button sits at the lower right; its price label, 50 below, starts at "50".
		MissileFirebutton fire = Make.Add<MissileFirebutton>("MissileButton", hud, 280, -540);
		fire.lblPrice = Make.Label("Price", fire.transform, "50", 0, -50);
		fire.lblCooltime = Make.Label("Cooltime", fire.transform, "");
		fire.cooltimeSprite = Make.Add<UISprite>("CooltimeSprite", fire.transform);
	}

	static PlayerControl Ship(Transform world, Transform tails)
	{
		GameObject go = Make.Obj("Ship", world, 0, -300);
		Transform t = go.transform;
		go.AddComponent<BoxCollider2D>();
		PlayerControl p = go.AddComponent<PlayerControl>();
		p.body = go.AddComponent<Rigidbody2D>();
		// The sprite rests 14 below the ship's centre, and the shake swings it between x -3 and 3
		// at that same y in ping-pong, so it jitters around its rest position.
		p.sprite = Make.Ani("Sprite", t, Make.Ship, y: -14);
		p.shake = Make.Move(p.sprite.gameObject, new Vector3(-3, -14, 0), new Vector3(3, -14, 0), 0.05f);
		p.shake.style = UITweener.Style.PingPong;
		// The four corner probes form an 80-wide square around the centre; the front raycaster
		// sits 10 past the top edge at y 50.
		p.headL = Make.Obj("HeadL", t, -40, 40).transform;
		p.bottomL = Make.Obj("BottomL", t, -40, -40).transform;
		p.headR = Make.Obj("HeadR", t, 40, 40).transform;
		p.bottomR = Make.Obj("BottomR", t, 40, -40).transform;
		p.frontRaycaster = Make.Obj("FrontRaycaster", t, 0, 50).transform;
		// The three item casters lie on the centre line at y 40, 0 and -40.
		p.ItemCasters = new GameObject[] { Make.Obj("ItemCaster0", t, 0, 40), Make.Obj("ItemCaster1", t), Make.Obj("ItemCaster2", t, 0, -40) };
		p.clearPos = Make.Obj("ClearPos", t, 0, -800).transform;
		p.tailParent = tails;

		// The health label is a UGUI Text, unlike the HUD's NGUI labels, and starts hidden 90
		// below the ship.
		p.healthLabel = Make.Add<Text>("HealthLabel", t, 0, -90, active: false);
		p.lifePumping = Make.Scale(p.healthLabel.gameObject, 1f, 1.3f, 0.2f);
		GameObject lifePlus = Make.Obj("LifePlus", t, 50, -90);
		lifePlus.AddComponent<Text>();
		p.lifePlusTween = lifePlus.AddComponent<UGUITweenAlpha>();
		p.lifePlusPump = Make.Scale(lifePlus, 1f, 1.3f, 0.2f);

		p.booster = Make.Ani("Booster", t, Make.BoosterFlame, active: false, y: -70).gameObject;
		p.particle = Make.Add<ParticleSystem>("DrillParticle", t, 0, 50);
		p.destruction = Make.Ani("Destruction", t, Make.Destruction, false, false);
		p.startBooster = Make.Ani("StartBooster", t, Make.StartBooster, false, false, 0, -70);
		// The start move ends at y -300, the same spot Make.Obj placed the ship, so the run starts
		// where the ship was built.
		p.startAnim = Make.Move(go, new Vector3(0, -700, 0), new Vector3(0, -300, 0), 1f);
		return p;
	}
}
