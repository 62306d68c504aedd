using UnityEngine;

public enum VIEW_STATE
{
	NONE,		// the consent popup may open
	SHOWING,	// it is open, waiting for an answer
	OPENED,		// agreed
}

// Player settings and values kept for the whole session.
public class STD : Singleton<STD>
{
	public static STD I { get { return Instance; } }

	public VIEW_STATE m_isView_MainPolicy = VIEW_STATE.NONE;
	public string m_myNick = string.Empty;
	public string m_skeleton_json = string.Empty;
	public int m_server_app_ver;

	// Agreed to the terms (kept).
	public bool MAINMENU_POLICY
	{
		get { return PlayerPrefs.GetInt("MAINMENU_POLICY", 0) == 1; }
		set { PlayerPrefs.SetInt("MAINMENU_POLICY", value ? 1 : 0); }
	}

	// Background music on (kept, on by default).
	public bool OPTION_BGM
	{
		get { return PlayerPrefs.GetInt("OPTION_BGM", 1) == 1; }
		set { PlayerPrefs.SetInt("OPTION_BGM", value ? 1 : 0); }
	}

	// The reminder to come back, a day from now.
	public void Local_Push()
	{
		NPBinding.NotificationService.ScheduleLocalNotification("우주가 기다리고 있어요! 지금 출발하세요.", 24 * 60 * 60);
	}
}
