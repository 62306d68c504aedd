/*
 * Runs the startup logo scene as a state machine stepped once per frame in Update. CREATED waits
 * for the logo animation to pause and, for two publisher types, for an intro movie; it then checks
 * the Admob test device, shows the version, connects to the server and moves to OPEN_ANI. OPEN_ANI
 * goes straight to CHECK_POLICY when offline, or starts the version and skeleton_json coroutines
 * under CALL_VER. CheckVer either asks for a store update through a popup that answers into
 * CallBack, or signs in and moves to CHECK_POLICY, where Show_Policy shows the terms popup or
 * loads MainScene. CallBack, Event and CheckVer share m_isEventSkip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneCi : MonoBehaviour, MonoBehaviour_Event
{
	#region  Scene
	public enum UI_STATE
	{
		CREATED,
		OPEN_ANI,

		CALL_VER,

		CHECK_POLICY

	};

	#endregion


	/// <summary>
	/// When true, Event returns at once. SERVER_NOTFOUND and CheckVer set it, and the retry and
	/// update callbacks clear it.
	/// </summary>
	bool m_isEventSkip;

	public GameObject m_PopupPolicy;
	public GameObject m_PopupParent;

	public UI_STATE m_UI_STATE = UI_STATE.CREATED;

	public UILabel m_VerText; //버젼정보

	public AF_SPRITE_ANI m_ani_ci;//시작 로고

	/// <summary>
	/// Makes STD.I.Local_Push run at most once per instance, even though Goto_Next_Scene can be
	/// reached again.
	/// </summary>
	bool m_isPushed=false;

	 /// <summary>
	 /// The CREATED case waits until this is true.
	 /// </summary>
	 bool _isShowedIntro = false;

	private void Start()
	{
		m_UI_STATE = UI_STATE.CREATED;
		// Starts Show_Policy from NONE each time the scene opens.
		STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;

		if (G.BuildSettings.PublisherType == PublisherType.Beltenex || G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
		{
			_isShowedIntro = false;
			// The coroutine runs on G.App rather than on this component.
			G.App.StartCoroutine(ProcessPlayVideo());
		}
		else
		{
			_isShowedIntro = true;
		}

	}

	System.Collections.IEnumerator ProcessPlayVideo()
	{
		Handheld.PlayFullScreenMovie("Movie/Ci.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		// The flag is set after a single end-of-frame wait.
		yield return new WaitForEndOfFrame();

		_isShowedIntro = true;
	}




	/// <summary>
	/// Receives popup button ids as strings from STM.I.PopupOk and the policy popup. Ids that match
	/// no case are ignored.
	/// </summary>
	public void CallBack(string _type)
	{

		Debug.Log("CallBack: " + _type);
		switch (_type)
		{

			case "ok_재시도":
				m_isEventSkip = false;
				break;
			case "ok_업데이트":
			{
				m_isEventSkip = false;

				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
						Application.OpenURL(G.BuildSettings.PatchUrl_APPLE);
						break;
					case RuntimePlatform.Android:
					default:
						Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
						break;
				}
				// The version check runs again after the store opens, so the update popup returns
				// while the installed version is still lower.
				StartCoroutine(CheckVer());
			}
				break;
			case "ok_약관보기":
				STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
				break;
			case "ok_약관동의":
				STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
				STD.I.MAINMENU_POLICY = true;
				break;
			case "ok_약관거부":
				// This notice's OK sends "ok_약관보기", which resets the view state to NONE.
				// Show_Policy then offers the terms again once the popup parent is empty.
				STM.I.PopupOk(this, m_PopupParent.transform,
					"게임진행 안내",
					"약관 동의가 필요합니다.\r\n게임을 종료합니다.",
					"CallBack", "ok_약관보기");
				
				break;
				
				
			default:
				break;

		}


	}

	//##### 서버전용 이벤트 수신 핸들러 #####	SERVER ONLY
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		//중복 코루틴 호출방지
		if (m_isEventSkip) return;

		switch (_msg_type)
		{
			case MSG_TYPE.SERVER_NOTFOUND:
				// Later events stay unforwarded until a retry or update callback clears the flag.
				m_isEventSkip = true;
				break;

			//각종 기본 이벤트(네트워크 오류등등등등)
			default:
				STM.I.Default_Event(this, this.transform.parent,
					_msg_type, _msg);
				break;
		}
	}

	private void Update()
	{
		switch (m_UI_STATE)
		{
			case UI_STATE.CREATED:	

				// Both the paused logo and the finished intro are required.
				if(m_ani_ci.m_isPause != true) return;
				if(!_isShowedIntro) return;



				//애드몹 체크처리를 카드타이틀(최초)에서 뽑아서 이쪽으로 옮겨옴.
				if(_isCheckAdmobDeviceId == null)
				{
					// The nullable flag has three states: null means not checked, false means the
					// dialog is pending, and true means done.
					if(AdmobHelper.CheckAdmobTestDevice())
					{
						_isCheckAdmobDeviceId = true;
					}else
					{
						NPBinding.UI.ShowAlertDialogWithMultipleButtons("애드몹 Test", "애드몹 테스트 디바이스로 등록 되지않은 디바이스 입니다.\n(" + AdmobHelper.GetAdmobDeviceId() + ")",
							new string[] {"ID 확인", "임시로 추가"}, result =>
							{
								if(result == "ID 확인")
								{
									VoxelBusters.Utility.Device.ShareCustom(AdmobHelper.GetAdmobDeviceId());
								}else if(result == "임시로 추가")
								{
									AdmobHelper.IgnoreCheckAdmobTestDevice = true;
								}

								_isCheckAdmobDeviceId = true;

							}
						);

						_isCheckAdmobDeviceId = false;
					}
				}

				// While the dialog is open, the state stays CREATED and this check repeats every
				// frame.
				if(_isCheckAdmobDeviceId == false) break;



				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
						m_VerText.text = G.BuildSettings.ApkVersion_APPLE.ToString();
						break;
					case RuntimePlatform.Android:
					default:
						m_VerText.text = G.BuildSettings.ApkVersion_GOOGLE.ToString();
						break;
				}

				STM.I.RequestLocalNotificationPermissions();

				// The state changes before connecting, so this setup runs only once.
				m_UI_STATE = UI_STATE.OPEN_ANI;


				// 서버연결부분
				Net_ST.I.Connect(true, this);
				
				// The logo animation resumes looping while the network work goes on.
				m_ani_ci.m_isLoop		= true;
				m_ani_ci.m_isAutoUpdate = true;
				m_ani_ci.m_isPause      = false;
				break;
			
			case UI_STATE.OPEN_ANI:
				// With no network, version check and sign-in are skipped and the scene goes
				// straight to the policy step.
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					if(Debug.isDebugBuild)
						STM.I.ShowToast("[오프라인 감지] 버전체크 건너뜀", string.Empty);

					m_UI_STATE = UI_STATE.CHECK_POLICY;
					break;
				}


				// Any other socket state leaves OPEN_ANI in place, and the socket is polled again
				// next frame.
				switch (Net_ST.I.Get_State())
				{
					case SOCKET_STATE.DISCONNECT:
						if(Debug.isDebugBuild)
							STM.I.ShowToast("[오프라인 감지] 버전체크 건너뜀", string.Empty);

						//인터넷 미접속의 경우 버젼체크 스킵
						m_UI_STATE = UI_STATE.CHECK_POLICY;
						break;
					case SOCKET_STATE.MSGREADY:

						//인터넷 접속하면 버전체크
						m_UI_STATE = UI_STATE.CALL_VER;
						// Both coroutines start together, each with its own ScriptNet sender.
						StartCoroutine(Check_SK_json());
						StartCoroutine(CheckVer());

						break;
				}

				break;

			case UI_STATE.CALL_VER:
				// CheckVer normally moves the state on. A lost connection also moves it to
				// CHECK_POLICY so startup does not stall.
				if (Net_ST.I.IsConnect() == false)
				{
					m_UI_STATE = UI_STATE.CHECK_POLICY;
				}
		
				break;
			case UI_STATE.CHECK_POLICY:
				Show_Policy();
				break;
			default:
				break;
		}
	}
	// 인트로에서 Skeleton_json 버전을 받아옯.

	System.Collections.IEnumerator Check_SK_json()
	{
		Net_ST.QueueObj _result      = new Net_ST.QueueObj(this);
		ScriptNet _sender       = new ScriptNet();
		Net_ST.I.Call_PublicValue(_sender,"skeleton_json");
		Debug.Log("[IOS 버젼 콜]");
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));


		MSG_paser _msg = _result.m_msg_receive;

		// The reply is a key token followed by a value. If the key is wrong, m_skeleton_json is
		// left unchanged.
		if (_msg.NextToken() != "skeleton_json")
		{
			Debug.LogError("네트워크 에러 Check_SK_json : 원하지않는값 전달");
			yield break;
		}

		STD.I.m_skeleton_json = _msg.NextToken();
	}

	//####################################################################

	private bool? _isCheckAdmobDeviceId = null;

	System.Collections.IEnumerator CheckVer()
	{
		int _now_Ver = 0;

		Net_ST.QueueObj _result = new Net_ST.QueueObj(this);
		ScriptNet _sender = new ScriptNet();
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				Net_ST.I.Call_PublicValue(_sender, "ver_ios");
				Debug.Log("[IOS 버젼 콜]");
				_now_Ver = G.BuildSettings.ApkVersion_APPLE;
				break;
			case RuntimePlatform.Android:
				default:
					Net_ST.I.Call_PublicValue(_sender, "ver_and");
					Debug.Log("[안드로이드 버젼 콜]");
					_now_Ver = G.BuildSettings.ApkVersion_GOOGLE;
					break;
		}
		
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));

		MSG_paser _msg = _result.m_msg_receive;



		string _text = _msg.NextToken();
		// A wrong key is only logged, and the next token is still parsed as the version.
		if (_text.Contains("ver_") == false)
		{
			Debug.LogError("네트워크 에러 not ver_ios or ver_and : 원하지않는값 전달");
		}


		m_isEventSkip = true;

		Debug.Log("[ver_and]:" + _msg.GetText());

		// The second token is parsed as an integer; a non-numeric reply counts as 0, so no update
		// is asked and sign-in follows. The server value is also stored in STD for other scenes.
		int _server_ver  = STD.I.m_server_app_ver = int.TryParse(_msg.NextToken(), out int _ver) ? _ver : 0;

		// For example, installed 12 and server 13 shows the update popup and stays in CALL_VER.
		// With server 12, sign-in follows.
		if (_now_Ver < _server_ver)
		{
			STM.I.PopupOk(this, m_PopupParent.transform,
				"클라이언트 업데이트",
				"신규 클라이언트가 업로드 되었습니다.\n스토어로 이동합니다",
				"CallBack", "ok_업데이트");
		}
		else
		{
			string s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
			string id = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);

			// A saved SOCIAL_TYPE means an account already exists, so quick join and login are
			// skipped.
			if (string.IsNullOrEmpty(s_type) == false)
			{
				//계정을 만든적이 있는, 이미 플레이 했던 게임.
				Net_ST.I.SAVETEXT("IS_FIRST_PLAY", "false");
				m_UI_STATE = UI_STATE.CHECK_POLICY;
				yield break;
			}
			else
			{
			
				// With no saved UID, a quick join runs before the login.
				if (string.IsNullOrEmpty(id))
				{
					//UID 없다 ? JOIN 해야지

					yield return StartCoroutine(Net_ST.I.QUICK_JOIN(null));
				}

				//이제 로그인

				yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(null));
				m_UI_STATE = UI_STATE.CHECK_POLICY;
			}
		}
	}


	//구약관 안내를 마치고 다음신으로 스크린로드
	private void Goto_Next_Scene()
	{
		string _nextScene = "MainScene";

		if (m_isPushed == false)
		{
			m_isPushed = true;

			STD.I.Local_Push();
		}

		SceneManager.LoadScene(_nextScene);
	}


	public void Show_Policy()
	{
		switch (STD.I.m_isView_MainPolicy)
		{

			case VIEW_STATE.NONE:

				// Skips the popup when the terms are already accepted, or on Android with a
				// non-Korean system language.
				if (STD.I.MAINMENU_POLICY
				    || (Application.platform == RuntimePlatform.Android && Application.systemLanguage != SystemLanguage.Korean))
				{
					Goto_Next_Scene();
					return;
				}

				GameObject _popup = Make_Popup(m_PopupPolicy);
				if (_popup == null)
				    return;
				ScriptPopupPolicy _sender = _popup.GetComponent<ScriptPopupPolicy>();
				_sender.Init_Callback(this, "CallBack", "ok_약관동의", "ok_약관거부");
				// SHOWING sends later calls to the default case until CallBack sets OPENED or
				// NONE.
				STD.I.m_isView_MainPolicy = VIEW_STATE.SHOWING;
				break;


			case VIEW_STATE.OPENED:
	
					Goto_Next_Scene();

				break;
			default:
				break;
		}
	}


	GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
	{
		// Unless _isMust is set, this returns null while any popup is under the parent, and
		// Show_Policy retries on the next frame.
		if (_isMust == false)
			if (m_PopupParent.transform.childCount != 0)
				return null;

		GameObject _popup = Instantiate(_Prefab);
		_popup.SetActive(true);
		_popup.transform.parent = m_PopupParent.transform;
		// After reparenting, the popup's local scale is copied from the parent's local scale.
		_popup.transform.localScale = m_PopupParent.transform.localScale;
		return _popup;
	}

	private void OnDestroy()
	{
		// AF_STM resources are cleared when this object is destroyed, for example when LoadScene
		// replaces the scene.
		AF_STM.I.Resource_Clear();
	}



}
