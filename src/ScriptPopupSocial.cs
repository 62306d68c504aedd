/*
 * Runs a social popup that opens the platform's achievement or leaderboard screen, logging in to
 * the game service first when needed. Update waits for the shadow fade-in, then takes back-button
 * presses; failed logins come through CallBack as error popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScriptPopupSocial : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}
    /// <summary>
    /// CREATED until the shadow's fade-in ends; only READY_TOUCH accepts the back button and Close.
    /// </summary>
    public UI_STATE m_UI_STATE; //

    public GameObject m_sprite_shadow; // 팝업창 그림자 오브젝트
	
	// Use this for initialization
	void Start () {
        m_UI_STATE = UI_STATE.CREATED; //
	}
	
	// Update is called once per frame
	void Update () {
        switch (m_UI_STATE)
        {
            case UI_STATE.CREATED:
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_STATE = UI_STATE.READY_TOUCH; // 팝업 입력 준비 
                }
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////////////////
        //취소 버튼 백
        if (m_UI_STATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
	
	}

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }

	// ok버튼 콜백...
	public void CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);

		// Only the part before the first '|' picks the case, so extra fields after it are ignored;
		// unknown keys do nothing.
		string[] _param   = _type.Split('|');

		switch (_param[0])
		{
			case "ok_소셜_연동실패":
				STM.I.PopupOk(this, this.transform, "연결 실패", "소셜 연동에 실패했습니다.", null, null);
				break;

			case "ok_소셜_연동실패_GameCenter":
				STM.I.PopupOk(this, this.transform, "연결 실패", "Game Center 로그인을 해주세요.", null, null);
				break;
		}
	}


	/// <summary>
	/// Runs the platform login into a fresh AuthResult. It then calls completeAction, if given,
	/// before any failure popup.
	/// </summary>
	private IEnumerator ProcessStartAuth(ServiceType serviceType, System.Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();
		yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));

		if (null != completeAction)
		{
			completeAction(authResult);
		}

		if (false == authResult.IsSuccess)
		{
			// A Game Center failure gets its own message asking the user to log in there.
			if (true == authResult.IsGameCenterFail)
			{
				CallBack("ok_소셜_연동실패_GameCenter");
			}
			else
			{
				CallBack("ok_소셜_연동실패");
			}
		}
	}


	/// <summary>
	/// Shows achievements at once when already logged in; otherwise logs in first and shows them
	/// only if the login succeeded.
	/// </summary>
	public void Show_Achievement()
	{
		Debug.Log("업적창 호출");

		if(false == G.Platform.IsAuth(G.Platform.GameType))
		{
			StartCoroutine(ProcessStartAuth(G.Platform.GameType, 
				(result) =>
				{
					Debug.Log("" + G.Platform.GameType + " 로그인:" + result.IsSuccess);
					if(true == result.IsSuccess)
					{
						G.Platform.Game.ShowAchievementsUi();
					}
				}));
		}
		else
		{
			G.Platform.Game.ShowAchievementsUi();
		}
	}

	/// <summary>
	/// Same flow as Show_Achievement, but for the leaderboard.
	/// </summary>
	public void Show_Leaderboard()
	{
		Debug.Log("리더보드창 호출");

		if(false == G.Platform.IsAuth(G.Platform.GameType))
		{
			StartCoroutine(ProcessStartAuth(G.Platform.GameType, 
				(result) =>
				{
					Debug.Log("" + G.Platform.GameType + " 로그인:" + result.IsSuccess);
					if(true == result.IsSuccess)
					{
						G.Platform.Game.ShowLeaderboardUi("LeaderboardId");
					}
				}));
		}
		else
		{
			G.Platform.Game.ShowLeaderboardUi("LeaderboardId");
		}
	}

    public void Close()
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
			
        m_UI_STATE = UI_STATE.CLOSE_ANI;
        // 에니매이션으로 사라지는 연출 실행
        this.GetComponent<UIPlayTween>().Play(true);

        Debug.Log("옵션 닫기 요청");
    }

    /// <summary>
    /// Destroys the popup only once the shadow alpha is under 0.1.
    /// </summary>
    public void Closed()
    {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_STATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }  
}
