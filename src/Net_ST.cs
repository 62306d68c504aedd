// The game-server client: one TCP connection to G.BuildSettings.ServerHost:ServerPort, one request a
// line and one reply a line (UTF-8, tab-separated tokens, see MSG_paser). The server answers in the
// order of the requests; Update reads without blocking and hands each reply, on the main thread, to
// the listener's Event and/or to the sender waiting in Receive_Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class Net_ST : Singleton<Net_ST>
{
	public static Net_ST I { get { return Instance; } }

	public class QueueObj
	{
		public MSG_paser m_msg_receive;

		public QueueObj(MonoBehaviour _owner)
		{
		}
	}

	class Request
	{
		public MSG_TYPE type;
		public MonoBehaviour_Event listener;
		public ScriptNet sender;
	}

	public int INVEN_GEM;
	public Dictionary<string, LitJson.JsonData> DIC_JSON_PRICE_DB;
	public Dictionary<string, Texture2D> eventImage = new Dictionary<string, Texture2D>();

	SOCKET_STATE m_state = SOCKET_STATE.DISCONNECT;
	TcpClient m_client;
	Task m_connecting;
	MonoBehaviour_Event m_listener;
	bool m_isLogin;
	Queue<Request> m_requests = new Queue<Request>();
	Dictionary<ScriptNet, MSG_paser> m_received = new Dictionary<ScriptNet, MSG_paser>();
	List<byte> m_line = new List<byte>();
	byte[] m_chunk = new byte[4096];

	// _isNew: drop an open connection and connect again. No server: DISCONNECT and SERVER_NOTFOUND.
	public void Connect(bool _isNew, MonoBehaviour_Event _listener)
	{
		m_listener = _listener;
		if (m_state != SOCKET_STATE.DISCONNECT && _isNew == false) return;
		Close();
		m_state = SOCKET_STATE.CONNECTING;
		m_client = new TcpClient();
		m_connecting = m_client.ConnectAsync(G.BuildSettings.ServerHost, G.BuildSettings.ServerPort);
	}

	public bool IsConnect()
	{
		return m_state == SOCKET_STATE.MSGREADY;
	}

	public SOCKET_STATE Get_State()
	{
		return m_state;
	}

	void Close()
	{
		if (m_client != null) m_client.Close();
		m_client = null;
		m_state = SOCKET_STATE.DISCONNECT;
		m_isLogin = false;
		m_requests.Clear();
		m_line.Clear();
	}

	void OnDestroy()
	{
		Close();
	}

	void Update()
	{
		if (m_state == SOCKET_STATE.CONNECTING)
		{
			if (m_connecting.IsCompleted == false) return;
			if (m_connecting.Status != TaskStatus.RanToCompletion)
			{
				Close();
				if (Alive(m_listener)) m_listener.Event(MSG_TYPE.SERVER_NOTFOUND, new MSG_paser(string.Empty));
				return;
			}
			m_state = SOCKET_STATE.MSGREADY;
		}

		List<string> lines = new List<string>();
		while (m_state == SOCKET_STATE.MSGREADY && m_client.Client.Poll(0, SelectMode.SelectRead))
		{
			int n = 0;
			try { n = m_client.Client.Receive(m_chunk); } catch (SocketException) { }
			if (n == 0)
			{
				Close(); // the server went away
				break;
			}
			for (int i = 0; i < n; i++)
			{
				if (m_chunk[i] != '\n') { m_line.Add(m_chunk[i]); continue; }
				lines.Add(Encoding.UTF8.GetString(m_line.ToArray()));
				m_line.Clear();
			}
		}
		foreach (string line in lines)
			Deliver(line);
	}

	// A listener that is a destroyed component gets nothing.
	static bool Alive(MonoBehaviour_Event _listener)
	{
		MonoBehaviour mb = _listener as MonoBehaviour;
		return mb is null ? _listener != null : mb != null;
	}

	void Deliver(string _line)
	{
		if (m_requests.Count == 0) return;
		Request r = m_requests.Dequeue();
		MSG_paser msg = new MSG_paser(_line);
		if (msg.NextToken() == "ok")
		{
			if (r.type == MSG_TYPE.INVEN_MONEY)
				INVEN_GEM = int.Parse(msg.NextToken());
			if (r.type == MSG_TYPE.PAKAGE_DB)
			{
				DIC_JSON_PRICE_DB = new Dictionary<string, LitJson.JsonData>();
				LitJson.JsonData db = LitJson.JsonMapper.ToObject(msg.NextToken());
				foreach (string key in db.Keys) DIC_JSON_PRICE_DB[key] = db[key];
			}
		}
		if (r.sender != null) m_received[r.sender] = new MSG_paser(_line);
		if (Alive(r.listener)) r.listener.Event(r.type, new MSG_paser(_line));
	}

	void Send(MSG_TYPE _type, MonoBehaviour_Event _listener, ScriptNet _sender, params string[] _args)
	{
		if (m_state != SOCKET_STATE.MSGREADY) return;
		StringBuilder line = new StringBuilder(_type.ToString());
		foreach (string a in _args) line.Append('\t').Append(MSG_paser.Escape(a ?? string.Empty));
		line.Append('\n');
		try { m_client.Client.Send(Encoding.UTF8.GetBytes(line.ToString())); }
		catch (SocketException) { Close(); return; }
		m_requests.Enqueue(new Request { type = _type, listener = _listener, sender = _sender });
	}

	// Waits until the reply to _sender has come (it keeps waiting if the connection goes).
	public IEnumerator Receive_Coroutine(ScriptNet _sender, QueueObj _result)
	{
		while (m_received.ContainsKey(_sender) == false) yield return null;
		_result.m_msg_receive = m_received[_sender];
		m_received.Remove(_sender);
	}

	// Sends and waits for the reply; m_msg_receive stays null when the connection goes.
	IEnumerator Ask(QueueObj _result, MSG_TYPE _type, MonoBehaviour_Event _listener, params string[] _args)
	{
		ScriptNet sender = new ScriptNet();
		Send(_type, _listener, sender, _args);
		while (m_received.ContainsKey(sender) == false && IsConnect()) yield return null;
		m_received.TryGetValue(sender, out _result.m_msg_receive);
		m_received.Remove(sender);
	}

	static bool IsOk(QueueObj _result)
	{
		return _result.m_msg_receive != null && _result.m_msg_receive.NextToken() == "ok";
	}

	public void Call_PublicValue(ScriptNet _sender, string _key) { Send(MSG_TYPE.PUBLIC_VALUE, null, _sender, _key); }
	public void Call_PakageDB(MonoBehaviour_Event _listener) { Send(MSG_TYPE.PAKAGE_DB, _listener, null); }
	public void Call_InvenDB(MonoBehaviour_Event _listener) { Send(MSG_TYPE.INVEN_DB, _listener, null); }
	public void Call_InvenNow(MonoBehaviour_Event _listener) { Send(MSG_TYPE.INVEN_NOW, _listener, null); }
	public void Call_InvenBuy(MonoBehaviour_Event _listener, string _uid_count) { Send(MSG_TYPE.INVEN_BUY, _listener, null, _uid_count); }
	public void Call_PrivateValAdd(MonoBehaviour_Event _listener, string _key, int _n) { Send(MSG_TYPE.PRIVATE_VAL_ADD, _listener, null, _key, _n.ToString()); }
	public void Call_InvenMoney(MonoBehaviour_Event _listener) { Send(MSG_TYPE.INVEN_MONEY, _listener, null); }

	// Creates an account and keeps its uid.
	public IEnumerator QUICK_JOIN(MonoBehaviour_Event _listener)
	{
		QueueObj r = new QueueObj(this);
		yield return Ask(r, MSG_TYPE.QUICK_JOIN, _listener);
		if (IsOk(r)) SAVETEXT("LOGIN_UID", r.m_msg_receive.NextToken());
	}

	// Signs in with the kept uid.
	public IEnumerator QUICK_LOGIN(MonoBehaviour_Event _listener)
	{
		QueueObj r = new QueueObj(this);
		yield return Ask(r, MSG_TYPE.QUICK_LOGIN, _listener, LOADTEXT("LOGIN_UID", string.Empty));
		m_isLogin = IsOk(r);
	}

	public string LOADTEXT(string _key, string _default)
	{
		return PlayerPrefs.GetString(_key, _default);
	}

	public void SAVETEXT(string _key, string _value)
	{
		PlayerPrefs.SetString(_key, _value);
	}

	// Writes the key/values to the signed-in account; offline it ends at once.
	public IEnumerator OFF_Save(Dictionary<string, string> _data, Action _done)
	{
		if (m_isLogin == false) yield break;
		List<string> args = new List<string>();
		foreach (KeyValuePair<string, string> kv in _data)
		{
			args.Add(kv.Key);
			args.Add(kv.Value);
		}
		QueueObj r = new QueueObj(this);
		yield return Ask(r, MSG_TYPE.OFF_SAVE, null, args.ToArray());
		if (IsOk(r) && _done != null) _done();
	}

	// Fills each key with the account's value (empty where it has none); offline the dictionary stays.
	public IEnumerator OFF_Load(Dictionary<string, string> _data, Action _done)
	{
		if (m_isLogin == false) yield break;
		List<string> keys = new List<string>(_data.Keys);
		QueueObj r = new QueueObj(this);
		yield return Ask(r, MSG_TYPE.OFF_LOAD, null, keys.ToArray());
		if (IsOk(r) == false) yield break;
		foreach (string key in keys) _data[key] = r.m_msg_receive.NextToken();
		if (_done != null) _done();
	}
}
