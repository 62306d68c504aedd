// A reply line of the game server split into its tab-separated tokens (\t \n \r \\ escaped inside a token).
using System.Text;

public class MSG_paser
{
	string m_text;
	string[] m_tokens;
	int m_next;

	public MSG_paser(string _text)
	{
		m_text = _text;
		m_tokens = _text.Split('\t');
	}

	// The next token, empty when none is left.
	public string NextToken()
	{
		return m_next < m_tokens.Length ? Unescape(m_tokens[m_next++]) : string.Empty;
	}

	// The whole reply as received.
	public string GetText()
	{
		return m_text;
	}

	public static string Escape(string _s)
	{
		return _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape(string _s)
	{
		if (_s.IndexOf('\\') < 0) return _s;
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < _s.Length; i++)
		{
			char c = _s[i];
			if (c == '\\' && i + 1 < _s.Length)
			{
				c = _s[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			b.Append(c);
		}
		return b.ToString();
	}
}
