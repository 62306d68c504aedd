/*
 * Plays frame-based sprite animations from loaded sprite data by rebuilding a Unity mesh each
 * frame. Unity's Awake and Update call Rendering. Rendering compares the public fields with their
 * "_back" copies, reloads or reselects whatever changed, draws the current frame through
 * GetList_Render, and then advances the clock with Update(float). GetList_Render interpolates each
 * layer's ticks at the current key frame and turns module layers into quads placed through
 * SxMatrix. It records event and slot layers for later queries. Triangles and full UVs are rebuilt
 * only while m_isMeshReset is set, so every module layer must keep a fixed vertex count between
 * resets.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// With this attribute Awake and Update also run in the editor, so inspector edits to the public
/// fields are picked up by Rendering without entering play mode.
/// </summary>
[ExecuteInEditMode]

public class AF_SPRITE_ANI : MonoBehaviour {

	///////////////////////////////////////////////////////////////////// public

	public AF_SPRITE_DATA m_ResData;	// 리소스 데이터 변수
	private Texture m_ResTexture;		// 리소스 텍스쳐

	public int m_visual_id;				// 재생할 exFrames의 ID
	/// <summary>
	/// Each "_back" field holds the value last applied; Rendering reacts only when the public field
	/// differs from it.
	/// </summary>
	private int m_visual_id_back;		// 루프 이전 id 멤버 변수
    public string m_visual_name = string.Empty;
	private string m_visual_name_back = string.Empty;
    public bool m_isAutoUpdate = true;  // 자동으로 Update 하는지 여부
	public bool m_isLoop = true;		// 루프 여부

	/// <summary>
	/// When set, the next crossing of the animation's end switches to the reserved next animation
	/// once, in play mode only, and then clears itself.
	/// </summary>
	public bool m_isNextAuto;
	public bool m_isPause;	// 멈춘 상태 여부

	public int m_next_visual_id;		// 다음 ani id
	public string m_next_visual_name = string.Empty;	// 다음 ani name

	public Color m_Color = Color.white;
	public Color m_Color_Ngui = Color.white;	// ngui용 반투명 알파


	///////////////////////////////////////////////////////////////////// private

	private bool m_isNGUI_back;			// UGUI(canvas) 적용 여부(Monobehaviour로 적용해 줘야한다)
	public bool m_isNGUI;		// UGUI를 쓰는 경우
	private int m_depthNGUI;

	/// <summary>
	/// Stays true from the moment an animation is chosen until the next full mesh rebuild in
	/// GetList_Render, which then clears it.
	/// </summary>
	private bool m_isMeshReset = true;		// mesh 초기화 여부

    private bool m_isTextureReset = true;	// 텍스쳐 초기화 여부

	/// <summary>
	/// Elapsed seconds inside the current animation; Update wraps it into the range from zero up to
	/// MAX_FRAME / FPS.
	/// </summary>
	private float m_dt;		// delta time

	private AF_SPRITE_DATA.ANIMATION m_nowAnimation;
	public string m_mesh_name = string.Empty;
	private string m_mesh_name_back = string.Empty;

	private List<int> aniIds = new List<int>();
	private List<string> aniNames = new List<string>();

	/// <summary>
	/// Layer indices, not module ids, of the slot and event layers that were non-empty in the last
	/// GetList_Render pass.
	/// </summary>
	private List<int> m_NowSlots = new List<int>();
	private List<int> m_NowEvents = new List<int>();

	public string m_path_spb = string.Empty;
	public string m_path_png = string.Empty;

	/// <summary>
	/// These buffers are kept as fields and cleared at the start of each render pass so that the
	/// same lists are reused every frame.
	/// </summary>
	List<Vector3> 	_vertices 	= new List<Vector3>();
	List<Vector2> 	_uv 		= new List<Vector2>();
	List<int> 		_triangles 	= new List<int>();
	List<Color32> 	_colors 	= new List<Color32>();
	SxMatrix __matrix = new SxMatrix();

	//--------------------------------------------------------------------------------

	~AF_SPRITE_ANI()
	{
	}

    ////////////////////////////////////////////////////////////
    // 애니메이션을 재생
    public void SetAnimation(int _id)
    {
        // Init clears pause and time, so the animation restarts from frame 0 even when the id is
        // unchanged; Rendering(false) then applies the change and draws without advancing time.
        Init();
        m_visual_id = _id;

        Rendering(false);
    }

    public void SetAnimation(string _name)
    {
        Init();
        m_visual_name = _name;

        Rendering(false);
    }

    public int GetAnimationID()
    {
        return m_visual_id;
    }

    public string GetAnimationName()
    {
        return m_visual_name;
    }

    ////////////////////////////////////////////////////////////
    // 이 애니메이션 재생이 끝날 때 넘길 다음 애니메이션을 예약한다(SetAnimation()과 함께 쓰면 됨)
    public void SetNextAnimation(int _id)
	{
		// Keeps id and name paired by looking the other one up in the loaded data; with no data
		// loaded, only the given value is stored.
		m_next_visual_id = _id;
		if (m_ResData != null)
		{
			m_next_visual_name = m_ResData.animations_id[_id].DESC;
		}
	}

	public void SetNextAnimation(string _name)
	{
		m_next_visual_name = _name;
		if (m_ResData != null)
		{
			m_next_visual_id = m_ResData.animations_name[_name].ID;
		}
	}

	public int GetNextAnimationID()
	{
		return m_next_visual_id;
	}

	public string GetNextAnimationName()
	{
		return m_next_visual_name;
	}

    ////////////////////////////////////////////////////////////
    // 이 애니메이션이 재생중일 때 _slot_id 이름으로 등록된 slot의 좌표를 얻는다
    public List<int> Get_AniIDs()
	{
		return aniIds;
	}

	public List<string> Get_AniNAMEs()
	{
		return aniNames;
	}

	public bool Get_SlotPos(int _slot_id, ref Vector2 _Pos)
	{
		// Reads the slot layer's RateTick, which holds the values interpolated by the last
		// GetList_Render, so the position lags any time change until the next render. _slot_id is
		// compared with the layer's full MODULE_INDEX.
		foreach (int val in m_NowSlots)
		{
			if (m_nowAnimation.LAYER_ARRAY[val].MODULE_INDEX == _slot_id)
			{
				_Pos = m_nowAnimation.LAYER_ARRAY[val].RateTick.POS;
				return true;
			}
		}
		return false;
	}

    // 슬롯이 겹쳤을 때 이 메서드를 사용합니다.
	public List<Vector2> Get_SlotPos(int _slot_id)
	{
		// Returns every matching slot layer's position in layer order; the list is empty when
		// nothing matches.
		List<Vector2> _Poss = new List<Vector2> ();
		foreach (int val in m_NowSlots)
		{
			if (m_nowAnimation.LAYER_ARRAY[val].MODULE_INDEX == _slot_id)
			{
				_Poss.Add (m_nowAnimation.LAYER_ARRAY[val].RateTick.POS);
			}
		}
		return _Poss;
	}

    ////////////////////////////////////////////////////////////
    // 원본 스프라이트를 변경한다
    public void SetSprite(string _path)
	{
		m_mesh_name = _path;
		LoadSprite (m_mesh_name);
	}

    ////////////////////////////////////////////////////////////
    private void Init()
	{
		m_isPause = false;
		m_dt = 0;
	}

	////////////////////////////////////////////////////////////

	public void Awake()
	{
		m_isNGUI_back = m_isNGUI;
		SetNgui (m_isNGUI);
		Rendering ();
	}

	public void Update()
	{
		Rendering ();
	}

	////////////////////////////////////////////////////////////
	// 갱신하면서 리소스 렌더
	void Rendering(bool isDelta = true)
	{
		// Order matters: the sprite is loaded first so that the name or id is resolved against the
		// new data. The name is checked before the id, and SetVisual overwrites m_visual_id with
		// the named animation's id, so if both fields changed, the name wins.
		if (m_mesh_name_back != m_mesh_name)
		{
			LoadSprite (m_mesh_name);
		}
		if (m_isNGUI_back != m_isNGUI)
		{
			SetNgui (m_isNGUI);
		}
		if (m_visual_name_back != m_visual_name)
		{
			SetVisual (m_visual_name);
		}
		if (m_visual_id_back != m_visual_id)
		{
			SetVisualID (m_visual_id);
		}
		if (m_ResData == null)
		{
			return;
		}
		
		// The frame is drawn before the clock moves, so each frame shows the time reached by the
		// previous Update.
		GetList_Render (this);
	

		if (isDelta && m_isAutoUpdate && !m_isPause)
		{
			Update(Time.deltaTime);
		}

	}

	// 스프라이트 리소스 로드
	public void LoadSprite(string _filePath)
	{
		// A repeated path is ignored. SetVisualID and SetVisual clear m_mesh_name_back to force a
		// reload.
		if (m_mesh_name_back == _filePath)
		{
			return;
		}
		Init ();
		if (string.IsNullOrEmpty (_filePath))
		{
			return;
		}

		// Removing the MeshFilter makes GetList_Render add a new one and assign a freshly built
		// mesh.
		DestroyImmediate (GetComponent<MeshFilter> ());
		if (GetComponent<MeshRenderer> () == null)
		{
			gameObject.AddComponent<MeshRenderer> ();
		}

		m_ResData = AF_STM.I.GetResource_Sprite (this, _filePath);

		if (m_isNGUI)
		{
			// The NGUI path gets its own material per load. Otherwise the material is cached on
			// the shared resource data, so every component using that data shares it, including
			// the texture written to sharedMaterial.
			GetComponent<Renderer> ().material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		}
		else if (m_ResData != null)
		{
			if (m_ResData.m_material == null)
			{
				m_ResData.m_material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			}
			GetComponent<Renderer> ().material = m_ResData.m_material;
		}

		if (m_ResData != null)
		{
			// The texture is looked up beside the sprite file: for "a/b/c" the directory part
			// "a/b/" is prefixed to img_Name. For a path with no '/', LastIndexOf gives -1 and
			// only img_Name is used.
			string _imgFilePath = _filePath.Substring( 0, _filePath.LastIndexOf("/") + 1 ) + m_ResData.img_Name;
			m_ResTexture = AF_STM.I.GetResource_Texture(this, _imgFilePath);
            m_isTextureReset = true;

			aniIds.Clear ();
			aniNames.Clear ();
			foreach (int key in m_ResData.animations_id.Keys)
			{
				aniIds.Add (key);
			}
			foreach (string key in m_ResData.animations_name.Keys)
			{
				aniNames.Add (key);
			}

			if (!string.IsNullOrEmpty (m_visual_name))
			{
				SetVisual (m_visual_name);
			}
			else
			{
				// An id of 0 stands for "none chosen" here and becomes the first key of the
				// animation table.
				if (m_visual_id == 0)
				{
					m_visual_id = aniIds[0];
				}
				SetVisualID (m_visual_id);
			}
		}
		else 
		{
			Debug.LogError ("제네시스 바이너리 빌드 파일이 없음 : " + _filePath);
		}

		// Recorded even when loading failed, so Rendering does not retry the same path every
		// frame.
		m_mesh_name_back = _filePath;
	}

	public bool IsEmpty()
	{
		return m_ResData == null;
	}

	////////////////////////////////////////////////////////////

	// id로 애니메이션을 고른다
	bool SetVisualID(int id)
	{
		try
		{
			if (m_ResData == null)
			{
				// Clearing the recorded path defeats LoadSprite's same-path check and forces a
				// reload attempt. LoadSprite calls back into this method only after data has
				// loaded, so this cannot recurse endlessly.
				m_mesh_name_back = string.Empty;
				LoadSprite (m_mesh_name);
			}
			if (m_ResData == null)
			{
				Debug.LogError ("제네시스 바이너리 빌드 파일이 없음 : " + m_mesh_name);
				return false;
			}
			if (!m_ResData.animations_id.ContainsKey (id))
			{
				// An unknown id falls back to the first animation. If the table is empty, the
				// index throws and the catch returns false.
				id = aniIds[0];
			}
			m_nowAnimation = m_ResData.animations_id [id];
		}
		catch
		{
			return false;
		}
		// Writing both the public fields and their back copies keeps Rendering from reselecting on
		// the next frame, and the name and id always describe the same animation.
		m_visual_name_back = m_visual_name = m_nowAnimation.DESC;
		m_visual_id_back = m_visual_id = m_nowAnimation.ID;
		m_isMeshReset = true;
		return true;
	}

	// desc('to/main')으로 애니메이션을 고른다
	bool SetVisual(string name)
	{
		try
		{
			if (m_ResData == null)
			{
				m_mesh_name_back = string.Empty;
				LoadSprite (m_mesh_name);
			}
			if (m_ResData == null)
			{
				Debug.LogError ("제네시스 바이너리 빌드 파일이 없음 : " + m_mesh_name);
				return false;
			}
			if (!m_ResData.animations_name.ContainsKey (name))
			{
				name = aniNames[0];
			}
			m_nowAnimation = m_ResData.animations_name [name];
		}
		catch
		{
			return false;
		}
		m_visual_name_back = m_visual_name = m_nowAnimation.DESC;
		m_visual_id_back = m_visual_id = m_nowAnimation.ID;
		m_isMeshReset = true;
		return true;
	}

	public void SetDepth(int _depth)
	{
		m_depthNGUI = _depth;
		AF_NGUI af_ngui = GetComponent<AF_NGUI>();
		if( af_ngui != null )
			af_ngui.depth = m_depthNGUI;
	}

	// ngui 설정
	void SetNgui( bool isNgui ){

		AF_NGUI af_ngui = GetComponent<AF_NGUI>();
		if( isNgui )
		{
			if( af_ngui != null )
			{
				if( af_ngui.enabled )
				{
					// Toggling enabled off and on makes Unity call the component's OnDisable and
					// OnEnable, if it defines them.
					af_ngui.enabled = false;
					af_ngui.enabled = true;
				}

				GetComponent<Renderer>().material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			}
			else
			{
				gameObject.AddComponent<AF_NGUI>();
			}
		}
		else
		{
			// Unity does not allow Destroy outside play mode, so the editor path uses
			// DestroyImmediate.
			if( Application.isPlaying )
				Destroy(af_ngui);
			else
				DestroyImmediate(af_ngui);
		}

		m_isNGUI_back = m_isNGUI = isNgui;
	}

	// m_ResTexture를 텍스쳐 변수로 반환
	public Texture GetTexture()
	{
		return m_ResTexture;
	}

	////////////////////////////////////////////////////////////
	// Animation

	// 프레임 수를 dt(delta time) 변수에 저장한다.
	public void SetFrame(float frame){

		// Converts a frame number to seconds, for example frame 10 at 20 FPS gives 0.5.
		m_dt = frame / m_nowAnimation.FPS;
	}

	// delta time을 프레임 수로 계산해서 반환
	public int GetFrameNum(){
		
		return (int)(m_nowAnimation.FPS * m_dt);
	}

	// 애니메이션의 fps값 반환
	public int GetFps(){

		return m_nowAnimation.FPS;
	}

	// 갱신
	public bool Update(float dt){
		if (m_isPause)
		{
			return false;
		}
		if (m_nowAnimation == null)
		{
			return false;
		}
		if( m_nowAnimation.FPS != 0 )
		{
			// Worked example: 30 frames at 15 FPS end at 2 seconds. The end is detected only on
			// the step that crosses it, from below the end to at or past it.
			float finishTime = (float)m_nowAnimation.MAX_FRAME / (float)m_nowAnimation.FPS;

			if( m_dt < finishTime && m_dt + dt >= finishTime )
			{
				// The switch happens only if the reserved id exists. The flag is cleared either
				// way, and the current clock is not advanced on this step.
				if (Application.isPlaying && m_isNextAuto)
				{
					if (Get_AniIDs().Contains(m_next_visual_id))
					{
						SetAnimation (m_next_visual_id);
					}
					m_isNextAuto = false;
					return false;
				}

				if( !m_isLoop )
				{
					// Without looping the clock stops just short of the end, so the last frame
					// stays on screen.
					m_isPause = true;
					return false;
				}
			}

			m_dt += dt;
			// Wraps looped time, for example 1.9 + 0.2 = 2.1 becomes 0.1 when the end is 2.
			m_dt %= finishTime;
		}

		return true;
	}


	////////////////////////////////////////////////////////////
	// render 계산

	// dt(delta time) 설정
	public bool SetTime(float dt){
		m_dt = dt;
		return true;
	}

    public void GetList_Render(MonoBehaviour _mb)
	{
		// Passes a fractional key frame, FPS times elapsed seconds, so interpolation can fall
		// between ticks.
		GetList_Render(_mb, m_nowAnimation.FPS * m_dt);
	}

	public void GetList_Render(MonoBehaviour _mb, int KeyNum)
	{
		GetList_Render(_mb, (float)KeyNum);
	}

	public void GetList_Render(MonoBehaviour _mb, float KeyNum)
	{
		if (m_ResData == null)
		{
			return;
		}
		// The texture is pushed into the material after a new load or whenever the material has
		// lost it. A missing renderer or material throws, and the catch aborts the pass.
		if (m_isTextureReset || _mb.GetComponent<Renderer>().sharedMaterial.mainTexture == null)
		{
			try
			{
				_mb.GetComponent<Renderer>().sharedMaterial.mainTexture = GetTexture();
			}
			catch
			{
				return;
			}

			m_isTextureReset = false;
		}

		if (m_nowAnimation == null)
		{
			return;
		}

		// Wraps the key into the animation, for example 32.5 with MAX_FRAME 30 becomes 2.5.
		KeyNum = (m_nowAnimation.MAX_FRAME == 0) ? 0 : (KeyNum % m_nowAnimation.MAX_FRAME);
		Color32 _color = new Color32(255, 255, 255, 0);



		_vertices.Clear();	_colors.Clear();
		_triangles.Clear(); _uv.Clear();

		m_NowSlots.Clear ();
		m_NowEvents.Clear ();

		for (int iLayer = 0; iLayer < m_nowAnimation.LAYER_ARRAY.Length; iLayer++)
		{
			int j = 0;
			// RateTick is a per-layer object reused every pass: SetInit resets it, and only a
			// linked pair of ticks straddling the key writes into it through MiddleTick.
			AF_SPRITE_DATA.TICK _TICK = m_nowAnimation.LAYER_ARRAY[iLayer].RateTick;
			_TICK.SetInit ();

			AF_SPRITE_DATA.MODULE _module = null;

			int _moduleIndex = m_nowAnimation.LAYER_ARRAY[iLayer].MODULE_INDEX;


			if (m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY == null)
			{
				continue;
			}

			// The layer type is the ten-thousands digit of MODULE_INDEX: 1 is a module, 2 an
			// event, 3 a slot. For example, 10025 / 10000 = 1. Module layers whose module is
			// missing are skipped entirely.
			if (_moduleIndex / 10000 == 1)
			{
				if (!m_ResData.module_list.ContainsKey (_moduleIndex))
				{
					continue;
				}
				_module = m_ResData.module_list [_moduleIndex];
			}


			for (; j < m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY.Length; j++)
			{
				AF_SPRITE_DATA.TICK _nowTick = m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY[j];

				// Ticks are walked in order until one starts after the key; the loop stops once it
				// finds a linked tick whose successor is still ahead.
				if (_nowTick.FRAME > KeyNum)
				{
					break;
				}
				float _linkFrame = 0;
				if (_nowTick.LINKNEXT && j + 1 < m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY.Length)
				{
					_linkFrame = m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY[j+1].FRAME - _nowTick.FRAME;
				}

				if (_linkFrame > 0 && m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY[j+1].FRAME > KeyNum)	// 프레임 사이값
				{
					_TICK.MiddleTick(_nowTick, m_nowAnimation.LAYER_ARRAY[iLayer].TICK_ARRAY[j+1], KeyNum, false);	// Interpolation

					if( _moduleIndex / 10000 == 1 )
						Check_FrameAni(ref _module, _TICK, _moduleIndex, (int)FLOAT(KeyNum) - _nowTick.FRAME);	// (module 바인딩 변경)

					break;
				}
			}

			switch (_moduleIndex / 10000)
			{
			case 1:		// Module
				if (!_TICK.isEmpty)
				{
					Vector2 POS = new Vector2 (_TICK.POS.x, _TICK.POS.y);
					__matrix.SetMatrix(_TICK.SCALE.x, _TICK.SCALE.y, _TICK.ROT, _TICK.FLIP_X, _TICK.FLIP_Y);

					if (m_nowAnimation.LAYER_ARRAY[iLayer].IS_TWIST)
					{
						// Since L - L is zero, corners are placed relative to the module's pivot
						// (CX, CY) plus the tick's per-corner offsets. y is negated because image
						// rows grow downward while mesh y grows upward.
						Vector3 _vertices0 = __matrix.Translate (POS, new Vector3 (_module.L - _module.L - _module.CX + _TICK.LT.x, -(_module.T - _module.T - _module.CY - _TICK.LT.y), 0));
						Vector3 _vertices1 = __matrix.Translate (POS, new Vector3 (_module.R - _module.L - _module.CX + _TICK.RT.x, -(_module.T - _module.T - _module.CY - _TICK.RT.y), 0));
						Vector3 _vertices2 = __matrix.Translate (POS, new Vector3 (_module.L - _module.L - _module.CX + _TICK.LB.x, -(_module.B - _module.T - _module.CY - _TICK.LB.y), 0));
						Vector3 _vertices3 = __matrix.Translate (POS, new Vector3 (_module.R - _module.L - _module.CX + _TICK.RB.x, -(_module.B - _module.T - _module.CY - _TICK.RB.y), 0));
						// Twist layers add a centre vertex, the average of the four corners, and
						// are split into four triangles around it, so corner offsets can bend the
						// quad.
						Vector3 _vertices4 = new Vector3 (
							(_vertices0.x + _vertices1.x + _vertices2.x + _vertices3.x) / 4,
							(_vertices0.y + _vertices1.y + _vertices2.y + _vertices3.y) / 4,
							0);

						_vertices.Add (_vertices2);
						_vertices.Add (_vertices0);
						_vertices.Add (_vertices4);
						_vertices.Add (_vertices1);

						_vertices.Add (_vertices2);
						_vertices.Add (_vertices4);
						_vertices.Add (_vertices3);
						_vertices.Add (_vertices1);
					}
					else
					{
						_vertices.Add (__matrix.Translate (POS, new Vector3 (_module.L - _module.L - _module.CX + _TICK.LT.x, -(_module.T - _module.T - _module.CY - _TICK.LT.y), 0)));
						_vertices.Add (__matrix.Translate (POS, new Vector3 (_module.R - _module.L - _module.CX + _TICK.RT.x, -(_module.T - _module.T - _module.CY - _TICK.RT.y), 0)));
						_vertices.Add (__matrix.Translate (POS, new Vector3 (_module.L - _module.L - _module.CX + _TICK.LB.x, -(_module.B - _module.T - _module.CY - _TICK.LB.y), 0)));
						_vertices.Add (__matrix.Translate (POS, new Vector3 (_module.R - _module.L - _module.CX + _TICK.RB.x, -(_module.B - _module.T - _module.CY - _TICK.RB.y), 0)));
					}
				}
				else
				{
					// An empty tick still emits a placeholder quad, so vertex counts stay equal to
					// what the triangles and UVs built at the last reset expect. At a rebuild the
					// placeholder gets a tiny extent; otherwise it collapses to the origin.
					float zeroVertice = m_isMeshReset ? 0.001f : 0;

					if (m_nowAnimation.LAYER_ARRAY[iLayer].IS_TWIST)
					{
						_vertices.Add(new Vector3(-zeroVertice, -zeroVertice, 0));
						_vertices.Add(new Vector3(-zeroVertice,  zeroVertice, 0));
						_vertices.Add(new Vector3(0, 0, 0));
						_vertices.Add(new Vector3( zeroVertice,  zeroVertice, 0));

						_vertices.Add(new Vector3(-zeroVertice, -zeroVertice, 0));
						_vertices.Add(new Vector3(0, 0, 0));
						_vertices.Add(new Vector3( zeroVertice, -zeroVertice, 0));
						_vertices.Add(new Vector3( zeroVertice,  zeroVertice, 0));
					}
					else
					{
						_vertices.Add(new Vector3(0, zeroVertice, 0));
						_vertices.Add(new Vector3(zeroVertice, zeroVertice, 0));
						_vertices.Add(new Vector3(0, 0, 0));
						_vertices.Add(new Vector3(zeroVertice, 0, 0));
					}
				}

				///////////////////////////////////////////////////////////////////////////////////////////////////
				// 버텍스 색 지정
				if (_TICK.isEmpty)
				{
					_color.a = _color.r = _color.g = _color.b = 0;
				}
				else if (m_Color == Color.white && m_Color_Ngui == Color.white)
				{
					_color = _TICK.COLOR;
				}
				else
				{
					_color.a = (byte)(_TICK.COLOR.a * m_Color.a * m_Color_Ngui.a);
					_color.r = (byte)(_TICK.COLOR.r * m_Color.r * m_Color_Ngui.r);
					_color.g = (byte)(_TICK.COLOR.g * m_Color.g * m_Color_Ngui.g);
					_color.b = (byte)(_TICK.COLOR.b * m_Color.b * m_Color_Ngui.b);
				}

				if (m_nowAnimation.LAYER_ARRAY[iLayer].IS_TWIST)
				{
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
				}
				else
				{
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
					_colors.Add(_color);
				}
					
				///////////////////////////////////////////////////////////////////////////////////////////////////
				// uv 부분
				if (m_isMeshReset || m_nowAnimation.IS_FRAME_ANI)
				{
					if (m_nowAnimation.LAYER_ARRAY[iLayer].IS_TWIST)
					{
						Vector2[] _uvs = new Vector2[] {
							new Vector2 (_module.L / m_ResData.img_Width, 1 - _module.T / m_ResData.img_Height),
							new Vector2 (_module.R / m_ResData.img_Width, 1 - _module.T / m_ResData.img_Height),
							new Vector2 (_module.L / m_ResData.img_Width, 1 - _module.B / m_ResData.img_Height),
							new Vector2 (_module.R / m_ResData.img_Width, 1 - _module.B / m_ResData.img_Height)
						};
						Vector2 _uvs4 = (_uvs[0] + _uvs[3]) / 2;

						_uv.Add (_uvs[2]);
						_uv.Add (_uvs[0]);
						_uv.Add (_uvs4);
						_uv.Add (_uvs[1]);

						_uv.Add (_uvs[2]);
						_uv.Add (_uvs4);
						_uv.Add (_uvs[3]);
						_uv.Add (_uvs[1]);
					}
					else
					{
						_uv.Add (new Vector2 (_module.L / m_ResData.img_Width, 1 - _module.T / m_ResData.img_Height));
						_uv.Add (new Vector2 (_module.R / m_ResData.img_Width, 1 - _module.T / m_ResData.img_Height));
						_uv.Add (new Vector2 (_module.L / m_ResData.img_Width, 1 - _module.B / m_ResData.img_Height));
						_uv.Add (new Vector2 (_module.R / m_ResData.img_Width, 1 - _module.B / m_ResData.img_Height));
					}
				}

				///////////////////////////////////////////////////////////////////////////////////////////////////
				// triangles
				if (m_isMeshReset)
				{
					if (m_nowAnimation.LAYER_ARRAY[iLayer].IS_TWIST)
					{
						// Each 6 indices stand for 4 vertices for both layer kinds: a plain layer
						// adds 6 indices and 4 vertices, a twist layer 12 and 8. For example,
						// after two plain layers there are 12 indices, so the base vertex is 8.
						int _baseVertex = _triangles.Count / 6 * 4;

						_triangles.Add (_baseVertex);
						_triangles.Add (_baseVertex + 1);
						_triangles.Add (_baseVertex + 2);

						_triangles.Add (_baseVertex + 2);
						_triangles.Add (_baseVertex + 1);
						_triangles.Add (_baseVertex + 3);

						_triangles.Add (_baseVertex + 4);
						_triangles.Add (_baseVertex + 5);
						_triangles.Add (_baseVertex + 6);

						_triangles.Add (_baseVertex + 6);
						_triangles.Add (_baseVertex + 5);
						_triangles.Add (_baseVertex + 7);
					}
					else
					{
						int _baseVertex = _triangles.Count / 6 * 4;

						_triangles.Add(_baseVertex);
						_triangles.Add(_baseVertex + 1);
						_triangles.Add(_baseVertex + 2);

						_triangles.Add(_baseVertex + 2);
						_triangles.Add(_baseVertex + 1);
						_triangles.Add(_baseVertex + 3);
					}
				}

				break;

			case 2:		// Event
				if (!_TICK.isEmpty)
				{
					m_NowEvents.Add (iLayer);
				}
				break;

			case 3:		// Slot
				if (!_TICK.isEmpty)
				{
					m_NowSlots.Add (iLayer);
				}
				break;
			}

		}

		if (_mb.GetComponent<MeshFilter>() == null)
		{
			_mb.gameObject.AddComponent<MeshFilter>();
		}
		Mesh mesh = _mb.GetComponent<MeshFilter>().sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		
		// After Clear, vertices must be set before triangles so the indices refer to existing
		// vertices; between resets only positions, colours and sometimes UVs are replaced.
		if (m_isMeshReset)
		{
			mesh.Clear();
		}
		mesh.SetVertices(_vertices);
		mesh.SetColors (_colors);

		if (m_isMeshReset || m_nowAnimation.IS_FRAME_ANI)
		{
			mesh.SetUVs(0, _uv);
		}

		if (m_isMeshReset)
		{
			mesh.triangles = _triangles.ToArray ();
			mesh.name = "Plane";
			mesh.RecalculateNormals();
			mesh.RecalculateBounds ();

			if (_mb.GetComponent<MeshFilter>() == null)
			{
				_mb.gameObject.AddComponent<MeshFilter>();
			}
			_mb.GetComponent<MeshFilter> ().mesh = mesh;
		
			if (_mb.GetComponent<MeshRenderer> () == null)
			{
				_mb.gameObject.AddComponent<MeshRenderer> ();
			}

			m_isMeshReset = false;
		}

	}

	// script 리스트 확인
	public List<string> GetScript_List(){

		if (m_ResData == null)
		{
			return null;
		}
		// Returns a copy of the key list, or null when no data is loaded.
		return new List<string> (m_ResData.script_name.Keys);
	}

	// script 추출
	public string GetScript(string _key){

		if (m_ResData == null || !m_ResData.script_name.ContainsKey (_key))
		{
			return null;
		}
		return m_ResData.script_name [_key];
	}

	// 임의 FRAME 값
	void Check_FrameAni(ref AF_SPRITE_DATA.MODULE _module, AF_SPRITE_DATA.TICK rateTick, int _id, int _overFrame)
	{
		if (rateTick == null)
		{
			return;
		}

		// TagFRAME packs mode, frame count and frame step as mode * 1000000 + count * 1000 + step.
		// Example: 1004002 decodes to mode 1, count 4, step 2, and an offset of 5 gives (5 / 2) %
		// 4 = 2.
		int proc = rateTick.TagFRAME / 1000000;
		int _frameCount = (rateTick.TagFRAME / 1000) % 1000;
		int _frameStep = (rateTick.TagFRAME % 1000);

		int _target = 0;

		if (proc > 0 && _frameCount > 0 && _frameStep > 0) {
			switch (proc) {
			case 1:	//PROC_LOOP:
				_target = (_overFrame / _frameStep) % _frameCount;
				break;
			case 2:	//PROC_BACK:
				_target = _frameCount - 1 - (_overFrame / _frameStep) % _frameCount;
				break;
			case 3:	//PROC_BACKLOOP:
				// Mode 3 ping-pongs over a period of 2n-2 steps, mirroring the upper half back
				// down. With n = 4 the period is 6, so step 4 maps to 8-4-2 = 2; n = 1 holds frame 0.
				_target = (_overFrame / _frameStep) % Mathf.Max(_frameCount * 2 - 2, 1);
				if (_target >= _frameCount) {
					_target = (_frameCount * 2) - _target - 2;
				}
				break;
			}
		}

		// A target of n takes the n-th module after _id in module_array order. Target 0 or an _id
		// not found leaves the module unchanged.
		if (_target > 0) {
			bool _start = false;
			foreach (int _moduleID in m_ResData.module_array) {
				if (_start) {
					_target--;
					if (_target <= 0) {
						_module = m_ResData.module_list [_moduleID];
						break;
					}
				} else if (_id == _moduleID) {
					_start = true;
				}
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////// 

	public float FLOAT(float Num)
	{
		// Nudges the value 0.00001 away from zero and truncates to four decimals, so 2.99999
		// becomes 3.0 instead of truncating to 2 when cast to int.
		return (long)((Num + (Num < 0 ? -0.00001 : +0.00001)) * 10000) / 10000F;
	}
}

/// <summary>
/// Transforms one local point per call: mirror, scale, rotate counter-clockwise, then offset. A
/// single instance is shared across layers, so SetMatrix must run before each layer's Translate
/// calls.
/// </summary>
class SxMatrix
{
	public struct MATRIX_SET
	{
		public float	sX;
		public float	sY;
		public float	Rot;
		public bool		flip_X;
		public bool		flip_Y;
	}
	private MATRIX_SET m_matrixSet = new MATRIX_SET ();

	public SxMatrix ()
	{

	}

	public void SetMatrix(float sX, float sY, float Rot, bool flip_X, bool flip_Y)
	{
		m_matrixSet.sX = sX;
		m_matrixSet.sY = sY;
		// Rotation is stored in radians; the incoming value is in degrees.
		m_matrixSet.Rot = Rot * Mathf.PI / 180;

		m_matrixSet.flip_X = flip_X;
		m_matrixSet.flip_Y = flip_Y;
	}

	public Vector3 Translate(Vector2 zero, Vector3 pos)
	{
		if (m_matrixSet.flip_X)
		{
			pos.x = -pos.x;
		}
		if (m_matrixSet.flip_Y)
		{
			pos.y = -pos.y;
		}

		pos.x *= m_matrixSet.sX;
		pos.y *= m_matrixSet.sY;

		float _nowx = pos.x;
		float _nowy = pos.y;
		// Standard 2D rotation; with Rot 90 degrees, (1, 0) becomes about (0, 1).
		pos.x = _nowx * Mathf.Cos (m_matrixSet.Rot) - _nowy * Mathf.Sin (m_matrixSet.Rot);
		pos.y = _nowx * Mathf.Sin (m_matrixSet.Rot) + _nowy * Mathf.Cos (m_matrixSet.Rot);

		pos.x += zero.x;
		pos.y += zero.y;

		return pos;
	}
}
