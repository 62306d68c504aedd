using UnityEngine;

// Notice with one button: OK (or back) closes it and calls method(ret) on the sender.
public class ScriptPopupOk : ScriptPopupBase
{
	public UILabel m_titleLabel;
	public UILabel m_textLabel;
	public string m_Ok_return;
	EventDelegate eventBtn;

	public void init_ok(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text)
	{
		if (_sender != null && _Ok_method != null)
		{
			m_Ok_return = _Ok_return;
			eventBtn = new EventDelegate(_sender, _Ok_method);
			eventBtn.parameters[0].obj = this;
			eventBtn.parameters[0].field = "m_Ok_return";
		}
		m_titleLabel.text = _title;
		m_textLabel.text = _text;
	}

	public void Button_OK()
	{
		if (m_UI_STATE != UI_STATE.READY_TOUCH)
			return;
		Close();
		if (eventBtn != null)
			eventBtn.Execute();
	}

	protected override void OnBack()
	{
		Button_OK();
	}
}
