using UnityEngine;

// What the popups share, as in ScriptPopupText: the shadow's tween opens it, the root's
// UIPlayTween (group 1) closes it, and Closed destroys it once the shadow has faded.
public class ScriptPopupBase : MonoBehaviour
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}

	public UI_STATE m_UI_STATE;
	public GameObject m_sprite_shadow; // 팝업창 그림자 오브젝트

	protected void Start()
	{
		m_UI_STATE = UI_STATE.CREATED;
	}

	protected void Update()
	{
		if (m_UI_STATE == UI_STATE.CREATED && m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
			m_UI_STATE = UI_STATE.READY_TOUCH; // 팝업 입력 준비

		//취소 버튼 백
		if (m_UI_STATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
			OnBack();
	}

	protected virtual void OnBack()
	{
		Close();
	}

	public void Close()
	{
		if (m_UI_STATE != UI_STATE.READY_TOUCH)
			return;
		m_UI_STATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);
	}

	public void Closed()
	{
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_STATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}
}
