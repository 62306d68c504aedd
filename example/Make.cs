// The host's builders: what the editor would hold in scene and prefab files, made in code.
// Make holds the shapes the scene and prefab builders repeat.
using UnityEngine;

public static class Make
{
	// The sprite-animation sheet and the ids the placeholder holds (src/Resources/Driller/Sprite/driller.json).
	public const string Sheet = "Driller/Sprite/driller";
	public const int Number = 40100, StartBooster = 40101, Destruction = 40102, NewRecord = 40103,
		Critical = 40104, Continue = 40105, Logo = 40106, BoosterFlame = 40107,
		Ship = 40141, Gold = 40056, BigStar = 40055, Oil = 40015;

	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		if (tag != null)
			go.tag = tag;
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x = 0, float y = 0, string tag = null, bool active = true) where T : Component
	{
		return Obj(name, parent, x, y, tag, active).AddComponent<T>();
	}

	// Set up while inactive, so Awake sees the sheet, the id and the loop flag like a loaded scene.
	public static AF_SPRITE_ANI Ani(string name, Transform parent, int id, bool loop = true, bool active = true, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y, null, false);
		AF_SPRITE_ANI ani = go.AddComponent<AF_SPRITE_ANI>();
		ani.m_mesh_name = Sheet;
		ani.m_visual_id = id;
		ani.m_isLoop = loop;
		// A number strip shows the frame SetFrame picks and does not run on.
		ani.m_isAutoUpdate = id != Number;
		go.SetActive(active);
		return ani;
	}

	public static UILabel Label(string name, Transform parent, string text, float x = 0, float y = 0)
	{
		UILabel label = Add<UILabel>(name, parent, x, y);
		label.text = text;
		return label;
	}

	// Tweens wait, disabled, until a script plays them.
	public static TweenScale Scale(GameObject go, float from, float to, float duration)
	{
		TweenScale t = go.AddComponent<TweenScale>();
		t.from = new Vector3(from, from, 1);
		t.to = new Vector3(to, to, 1);
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	public static TweenPosition Move(GameObject go, Vector3 from, Vector3 to, float duration)
	{
		TweenPosition t = go.AddComponent<TweenPosition>();
		t.from = from;
		t.to = to;
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	public static BoxCollider2D Box(GameObject go, string tag, string layer, bool trigger)
	{
		go.tag = tag;
		go.layer = Layer(layer);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = trigger;
		return box;
	}
}
