using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Popups and UI helpers. Popups come from the prefabs under Resources/Prefabs/Ui_Popup/.
public class STM : Singleton<STM>
{
	public static STM I { get { return Instance; } }

	Dictionary<string, string[][]> m_tables = new Dictionary<string, string[][]>();

	GameObject Make_Popup(string _name, Transform _parent)
	{
		return Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/" + _name), _parent);
	}

	public GameObject PopupOk(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _method = null, string _ret = null)
	{
		GameObject go = Make_Popup("PopupOk", _parent);
		go.GetComponent<ScriptPopupOk>().init_ok(_sender, _method, _ret, _title, _text);
		return go;
	}

	public GameObject PopupYesNo(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _method, string _ret)
	{
		GameObject go = Make_Popup("PopupYesNo", _parent);
		go.GetComponent<ScriptPopupYesNo>().init_ok(_sender, _method, _ret, _title, _text);
		return go;
	}

	public GameObject PopupLoading(Transform _parent)
	{
		return Make_Popup("PopupLoading", _parent);
	}

	// _isAni false: the scene loads at once, without the fade.
	public void PopupEyecatch(Transform _parent, bool _isAni, string _nextScene)
	{
		if (_isAni == false)
		{
			SceneManager.LoadScene(_nextScene);
			return;
		}
		Make_Popup("PopupEyecatch", _parent).GetComponent<ScriptPopupEyecatch>().m_nextScene = _nextScene;
	}

	public void ShowToast(string _text, string _icon)
	{
		Make_Popup("PopupToast", null).GetComponent<ScriptPopupToast>().m_textLabel.text = _text;
	}

	// Server replies that no screen handles: a lost server or a refused request becomes a notice.
	public void Default_Event(MonoBehaviour _sender, Transform _parent, MSG_TYPE _msg_type, MSG_paser _msg)
	{
		if (_msg_type == MSG_TYPE.SERVER_NOTFOUND)
			PopupOk(_sender, _parent, "네트워크 오류", "서버에 연결할 수 없습니다.");
		else if (_msg.NextToken() != "ok")
			PopupOk(_sender, _parent, "네트워크 오류", "요청을 처리하지 못했습니다.\r\n(" + _msg_type + ")");
	}

	public bool Is_PRESS_BACK(MonoBehaviour _sender)
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public void FlyItem(MonoBehaviour _sender, Vector3 _from, Vector3 _to, string _uid)
	{
		GameObject go = Make_Popup("FlyItem", _sender.transform);
		go.transform.position = _from;
		go.GetComponent<UISprite>().spriteName = "item_" + _uid;
		ScriptFlyItem fly = go.GetComponent<ScriptFlyItem>();
		fly.m_from = _from;
		fly.m_to = _to;
	}

	// A cell of Resources/Table/<table> (CSV; the first row is the header, _row counts from the next).
	public string Table_Text(string _table, int _col, int _row)
	{
		string[][] rows;
		if (m_tables.TryGetValue(_table, out rows) == false)
		{
			string[] lines = Resources.Load<TextAsset>("Table/" + _table).text.Replace("\r", "").Split('\n');
			rows = m_tables[_table] = Array.ConvertAll(lines, l => l.Split(','));
		}
		return rows[_row + 1][_col];
	}

	// The base language is the text itself.
	public string Trans(string _text)
	{
		return _text;
	}

	public void RequestLocalNotificationPermissions()
	{
		NPBinding.NotificationService.RegisterNotificationTypes();
	}
}
