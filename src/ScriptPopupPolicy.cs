using UnityEngine;

// Consent to the terms: agree or refuse (back refuses) closes it and calls method with the
// matching return on the sender.
public class ScriptPopupPolicy : ScriptPopupBase
{
	public string m_return;
	string m_okRet;
	string m_refuseRet;
	EventDelegate m_event;

	public void Init_Callback(MonoBehaviour _sender, string _method, string _okRet, string _refuseRet)
	{
		m_okRet = _okRet;
		m_refuseRet = _refuseRet;
		m_event = new EventDelegate(_sender, _method);
		m_event.parameters[0].obj = this;
		m_event.parameters[0].field = "m_return";
	}

	public void Button_Agree()
	{
		Answer(m_okRet);
	}

	public void Button_Refuse()
	{
		Answer(m_refuseRet);
	}

	protected override void OnBack()
	{
		Button_Refuse();
	}

	void Answer(string _ret)
	{
		if (m_UI_STATE != UI_STATE.READY_TOUCH)
			return;
		Close();
		m_return = _ret;
		m_event.Execute();
	}
}
