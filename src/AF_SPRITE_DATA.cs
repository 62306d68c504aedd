using System.Collections.Generic;
using UnityEngine;

// Sprite data played by AF_SPRITE_ANI. The file holds plain lists (modules, animations);
// AF_STM indexes them into the dictionaries after loading.
[System.Serializable]
public class AF_SPRITE_DATA {

	[System.Serializable]
	public class MODULE
	{
		public int ID;
		public float L, T, R, B, CX, CY;
	}

	[System.Serializable]
	public class TICK
	{
		public int FRAME;
		public bool LINKNEXT;
		public int TagFRAME;
		public Vector2 POS;
		public Vector2 SCALE = Vector2.one;
		public float ROT;
		public bool FLIP_X, FLIP_Y;
		public Vector2 LT, RT, LB, RB;
		public Color32 COLOR = new Color32(255, 255, 255, 255);
		public bool isEmpty;

		// Empty until a key of the layer covers the current frame.
		public void SetInit()
		{
			FRAME = TagFRAME = 0;
			POS = LT = RT = LB = RB = Vector2.zero;
			SCALE = Vector2.one;
			ROT = 0;
			FLIP_X = FLIP_Y = false;
			COLOR = new Color32(255, 255, 255, 255);
			isEmpty = true;
		}

		// Blend of a and b at frame key; _isHold keeps a's values.
		public void MiddleTick(TICK a, TICK b, float key, bool _isHold)
		{
			float t = _isHold ? 0 : (key - a.FRAME) / (b.FRAME - a.FRAME);
			FRAME = (int)key;
			TagFRAME = a.TagFRAME;
			POS = a.POS + (b.POS - a.POS) * t;
			SCALE = a.SCALE + (b.SCALE - a.SCALE) * t;
			ROT = a.ROT + (b.ROT - a.ROT) * t;
			FLIP_X = a.FLIP_X;
			FLIP_Y = a.FLIP_Y;
			LT = a.LT + (b.LT - a.LT) * t;
			RT = a.RT + (b.RT - a.RT) * t;
			LB = a.LB + (b.LB - a.LB) * t;
			RB = a.RB + (b.RB - a.RB) * t;
			COLOR = new Color32((byte)(a.COLOR.r + (b.COLOR.r - a.COLOR.r) * t), (byte)(a.COLOR.g + (b.COLOR.g - a.COLOR.g) * t),
				(byte)(a.COLOR.b + (b.COLOR.b - a.COLOR.b) * t), (byte)(a.COLOR.a + (b.COLOR.a - a.COLOR.a) * t));
			isEmpty = a.isEmpty;
		}
	}

	// MODULE_INDEX: 1xxxx a module of module_list, 2xxxx an event, 3xxxx a slot.
	[System.Serializable]
	public class LAYER
	{
		public int MODULE_INDEX;
		public bool IS_TWIST;
		public TICK[] TICK_ARRAY;
		public TICK RateTick = new TICK();	// the tick at the frame being drawn
	}

	[System.Serializable]
	public class ANIMATION
	{
		public int ID;
		public string DESC;
		public int FPS;
		public int MAX_FRAME;
		public bool IS_FRAME_ANI;
		public LAYER[] LAYER_ARRAY;
	}

	public string img_Name;
	public float img_Width, img_Height;
	public List<MODULE> modules = new List<MODULE>();
	public List<ANIMATION> animations = new List<ANIMATION>();

	public Dictionary<int, ANIMATION> animations_id = new Dictionary<int, ANIMATION>();
	public Dictionary<string, ANIMATION> animations_name = new Dictionary<string, ANIMATION>();
	public Dictionary<int, MODULE> module_list = new Dictionary<int, MODULE>();
	public List<int> module_array = new List<int>();
	public Dictionary<string, string> script_name = new Dictionary<string, string>();
	public Material m_material;
}
