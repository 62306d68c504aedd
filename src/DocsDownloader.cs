using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads a Google sheet as CSV; Text stays empty until the download ends (and on failure).
/// </summary>
public class DocsDownloader : MonoBehaviour
{
	public string Text { get; private set; } = string.Empty;

	public void LoadDocs(string id, string gid)
	{
		LoadDocs("https://docs.google.com/spreadsheets/d/" + id + "/export?format=csv&id=" + id + "&gid=" + gid);
	}

	public void LoadDocs(string url)
	{
		Text = string.Empty;
		StartCoroutine(Download(url));
	}

	IEnumerator Download(string url)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
				Text = www.text;
			else
				Debug.LogWarning("DocsDownloader : " + url + " : " + www.error);
		}
	}
}
