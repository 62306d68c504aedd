// Stand-in for the game's server: a TCP server (loopback) keeping accounts and public values in memory
// and answering from them. One request a line, one reply a line, in order (UTF-8, tab-separated
// tokens; \t \n \r \\ escaped inside a token). A thread per client; each client signs in on its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	public Dictionary<string, string> PublicValues = new Dictionary<string, string>
		{ { "ver_and", "1" }, { "ver_ios", "1" }, { "skeleton_json", "1" } };
	// uid -> the account's key/values ("gem", "score_best", ..., "inven_<item uid>").
	public Dictionary<string, Dictionary<string, string>> Accounts = new Dictionary<string, Dictionary<string, string>>();
	public int Port { get; private set; }

	readonly TcpListener m_listener;
	readonly List<TcpClient> m_clients = new List<TcpClient>();
	readonly object m_lock = new object();
	int m_nextUid = 1;

	public GameServer(string host, int port)
	{
		IPAddress address;
		if (IPAddress.TryParse(host, out address) == false) address = Dns.GetHostAddresses(host)[0];
		m_listener = new TcpListener(address, port);
	}

	public void Start()
	{
		m_listener.Start();
		Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		m_listener.Stop();
		lock (m_lock)
			foreach (TcpClient c in m_clients.ToArray()) c.Close();
	}

	void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient client = m_listener.AcceptTcpClient();
				lock (m_lock) m_clients.Add(client);
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}
		catch (Exception) { } // Stop() ends the loop
	}

	void Serve(TcpClient client)
	{
		string uid = null;
		try
		{
			StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
			StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string reply;
				lock (m_lock)
				{
					try { reply = Answer(line.Split('\t'), ref uid); }
					catch (Exception) { reply = "bad_request"; }
				}
				writer.WriteLine(reply);
			}
		}
		catch (Exception) { } // the client or Stop() closed the connection
		lock (m_lock) m_clients.Remove(client);
		client.Close();
	}

	string Answer(string[] t, ref string uid)
	{
		for (int i = 1; i < t.Length; i++) t[i] = Unescape(t[i]);
		string v;
		switch (t[0])
		{
			case "PUBLIC_VALUE":
				return Line(t[1], PublicValues.TryGetValue(t[1], out v) ? v : string.Empty);
			case "PAKAGE_DB":
				return Line("ok", PublicValues.TryGetValue("pakage_db", out v) ? v : "{}");
			case "QUICK_JOIN":
				string id = "u" + m_nextUid++;
				Accounts[id] = new Dictionary<string, string>();
				return Line("ok", id);
			case "QUICK_LOGIN":
				if (Accounts.ContainsKey(t[1]) == false) return "no_account";
				uid = t[1];
				return Line("ok", uid);
		}

		Dictionary<string, string> acc;
		if (uid == null || Accounts.TryGetValue(uid, out acc) == false) return "not_login";
		List<string> parts = new List<string> { "ok" };
		switch (t[0])
		{
			case "OFF_SAVE":
				for (int i = 1; i + 1 < t.Length; i += 2) acc[t[i]] = t[i + 1];
				return "ok";
			case "OFF_LOAD":
				for (int i = 1; i < t.Length; i++) parts.Add(acc.TryGetValue(t[i], out v) ? v : string.Empty);
				return Line(parts.ToArray());
			case "PRIVATE_VAL_ADD":
				acc[t[1]] = (Num(acc, t[1]) + int.Parse(t[2])).ToString();
				return Line("ok", t[1], acc[t[1]]);
			case "INVEN_MONEY":
			case "INVEN_NOW":
				return Line("ok", Num(acc, "gem").ToString());
			case "INVEN_BUY": // "item uid:count"
				string[] uc = t[1].Split(':');
				int count = int.Parse(uc[1]);
				if (count <= 0) return "bad_count";
				acc["inven_" + uc[0]] = (Num(acc, "inven_" + uc[0]) + count).ToString();
				return Line("ok", uc[0], acc["inven_" + uc[0]]);
			case "INVEN_DB": // the items held, "uid:count"
				foreach (KeyValuePair<string, string> kv in acc)
					if (kv.Key.StartsWith("inven_")) parts.Add(kv.Key.Substring(6) + ":" + kv.Value);
				return Line(parts.ToArray());
		}
		return "unknown_request";
	}

	static int Num(Dictionary<string, string> acc, string key)
	{
		string v;
		int n;
		return acc.TryGetValue(key, out v) && int.TryParse(v, out n) ? n : 0;
	}

	static string Line(params string[] parts)
	{
		for (int i = 0; i < parts.Length; i++)
			parts[i] = parts[i].Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		return string.Join("\t", parts);
	}

	static string Unescape(string s)
	{
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length)
			{
				c = s[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			b.Append(c);
		}
		return b.ToString();
	}
}
