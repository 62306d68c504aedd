// Stand-in for sign-in, achievements and leaderboards (Google Play Games / Game Center).
// Sign-in succeeds unless a test sets FailAuth; reports and shown screens are recorded.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ServiceType { GooglePlay, GameCenter }

public class AuthResult
{
	public bool IsSuccess;
	public bool IsGameCenterFail;
}

public class PlatformService
{
	public bool FailAuth; // test hook: the next sign-ins fail
	public GameService Game = new GameService();
	HashSet<ServiceType> m_authed = new HashSet<ServiceType>();

	public ServiceType GameType
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer ? ServiceType.GameCenter : ServiceType.GooglePlay; }
	}

	public bool IsAuth(ServiceType _type) { return m_authed.Contains(_type); }

	public IEnumerator ProcessAuth(ServiceType _type, AuthResult _result)
	{
		yield return null;
		_result.IsSuccess = !FailAuth;
		_result.IsGameCenterFail = FailAuth && _type == ServiceType.GameCenter;
		if (_result.IsSuccess) m_authed.Add(_type);
	}
}

public class GameService
{
	public Dictionary<string, long> Scores = new Dictionary<string, long>();
	public List<string> Achievements = new List<string>();
	public List<string> Shown = new List<string>(); // "achievements", "leaderboard:<id>"

	public void ReportLeaderboardScore(string _id, long _score) { Scores[_id] = _score; }
	public void SetAchievementComplete(string _id) { if (!Achievements.Contains(_id)) Achievements.Add(_id); }
	public void ShowAchievementsUi() { Shown.Add("achievements"); }
	public void ShowLeaderboardUi(string _id) { Shown.Add("leaderboard:" + _id); }
}
