/*
 * Shows a popup with a title and a text input, and reports the typed text back to the caller.
 * init_ok binds an EventDelegate to the sender's method and points its first parameter at
 * m_Ok_return. Button_OK closes the popup, appends the input, then calls that delegate; Close and
 * Closed handle the close tween and destruction.
 */
using UnityEngine;



public class ScriptPopupText : MonoBehaviour
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}
	
    public UI_STATE m_UI_STATE; // 

    public UISprite m_bodyFramel;
    public GameObject m_titleLabel;
    public GameObject m_textInput;
    public UILabel m_textlabel;
    public GameObject m_sprite_shadow; // 팝업창 그림자 오브젝트
	

    public GameObject m_BtnOk;
    public string m_Ok_return;
    private EventDelegate eventBtn;

    /// <summary>
    /// Binding parameter 0 to the m_Ok_return field means the callback reads the field's value when
    /// it runs, not its value now. Without a sender or method name no callback is set, but the
    /// labels are still filled.
    /// </summary>
    public void init_ok(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text = "", string _order = "", bool _isMultiLine = true)
    {
        if (_sender != null && _Ok_method != null)
        {

            m_Ok_return = _Ok_return;
            eventBtn = new EventDelegate(_sender, _Ok_method);
            eventBtn.parameters[0].obj = gameObject.GetComponent<ScriptPopupText>();
            eventBtn.parameters[0].field = "m_Ok_return";
        }

        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textInput.GetComponent<UIInput>().value = _text;
        m_textInput.GetComponent<UIInput>().defaultText = _order;

        // A limit of 0 means no line limit; 1 keeps the label on one line.
        m_textlabel.maxLineCount = (_isMultiLine)? 0:1;
        m_bodyFramel.height = 280;
    }

	void Start ()
    {
        m_UI_STATE = UI_STATE.CREATED; //
	}
	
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

    /// <summary>
    /// Close runs first, but the delegate reads m_Ok_return only when Execute runs, so the appended
    /// text still arrives. For example, return "ok_name" with input "abc" reaches the sender as
    /// "ok_name|abc".
    /// </summary>
    public void Button_OK()
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
      
        Close();

        m_Ok_return = m_Ok_return + "|" + m_textInput.GetComponent<UIInput>().value;
        if (eventBtn != null)
            eventBtn.Execute();

    }




    public void Close()
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_UI_STATE = UI_STATE.CLOSE_ANI;

        this.GetComponent<UIPlayTween>().Play(true);

        Debug.Log("텍스트팝업 닫기 요청");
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
