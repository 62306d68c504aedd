/*
 * Shows a tutorial popup that pages through the animations of an AF_SPRITE_ANI, with a page
 * counter and next/previous buttons. Init_Callback can set a start page and a callback before
 * Start; Start counts the pages and clamps the start page. Finishing the last page closes the
 * popup and runs the callback when the close tween ends.
 */
using UnityEngine;

public class ScriptPopupTutorial : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}
	
    public UI_STATE m_UI_STATE; // 

    public GameObject m_sprite_shadow; // 팝업창 그림자 오브젝트
	

    public GameObject m_buttonOk;
    public GameObject m_buttonR;
    public GameObject m_buttonL;
    public UILabel m_page_info;

    public AF_SPRITE_ANI m_info_ani;


	/// <summary>
	/// Zero-based page index; the label shows it plus one.
	/// </summary>
	private int m_pageNow = 0;
  
	private int m_pageMax = 1;


    public string m_Callback_return;
    private EventDelegate m_Callback_Btn;

    /// <summary>
    /// Must run before Start for the start page to be clamped there.
    /// </summary>
    public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return, int _start_page = 0)
	{
	    if (_sender != null && _Ok_method != null)
	    {
	        m_Callback_return = _Ok_return;
	        m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
	    }

        m_pageNow = _start_page;
	}

	void Start ()
    {
        m_UI_STATE = UI_STATE.CREATED; //

        m_pageMax = m_info_ani.Get_AniNAMEs().Count;
        // Clamps a start page past the end. For example, with 3 animations a start page of 5
        // becomes 2 and the label reads "3/3".
        m_pageNow = System.Math.Min(m_pageMax - 1, m_pageNow);

        m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;
        m_info_ani.SetAnimation(m_info_ani.Get_AniNAMEs()[m_pageNow]);

	    InfoReset();
	}
	
	// Update is called once per frame
	void Update ()
    {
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
    

    /// <summary>
    /// On the last page it closes; otherwise it moves forward one page.
    /// </summary>
    public void Button_OK()
    {
        if (m_pageNow + 1 >= m_pageMax)
        {
            Close();
        }
        else
        {
            m_pageNow++;
            InfoReset();
        }


    }

    /// <summary>
    /// Does nothing on the first page.
    /// </summary>
    public void Button_BACK()
    {
        if (m_pageNow - 1 < 0)
        {
            return;
        }

        m_pageNow--;
        InfoReset();

    }

    /// <summary>
    /// The right arrow is hidden on the last page and the left arrow on the first; the counter and
    /// animation follow m_pageNow.
    /// </summary>
    private void InfoReset()
    {
        m_buttonR.SetActive(m_pageNow < (m_pageMax-1) );
        m_buttonL.SetActive(m_pageNow > 0);
        m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;
        m_info_ani.SetAnimation(m_info_ani.Get_AniNAMEs()[m_pageNow]);
    }

    public void Close()
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_STATE = UI_STATE.CLOSE_ANI;

        this.GetComponent<UIPlayTween>().Play(true);

        // The callback is added to the tween's onFinished, so it fires after the close animation.
        // Its parameter reads m_Callback_return from this component when it runs.
        if (m_Callback_Btn != null)
        {
            m_Callback_Btn.parameters[0].obj = gameObject.GetComponent<ScriptPopupTutorial>();
            m_Callback_Btn.parameters[0].field = "m_Callback_return";

            EventDelegate.Add(GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
        }

        Debug.Log("튜토리얼 닫기 요청");
    }

    /// <summary>
    /// Destroys the popup only once the shadow alpha is under 0.1.
    /// </summary>
    public void Closed()
    {
      
        if (m_sprite_shadow.GetComponent<UISprite>().alpha< 0.1f)
        {
            m_UI_STATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }  
    
}
