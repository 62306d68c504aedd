using UnityEngine;

/// <summary>
/// The player's vibration setting, on by default, kept in PlayerPrefs.
/// </summary>
public static class VibrationOption
{
	const string KEY = "VIBRATION_OPTION";

	public static bool Option
	{
		get { return PlayerPrefs.GetInt(KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(KEY, value ? 1 : 0); }
	}
}
