/// <summary>
/// PlayerPrefs keys of the driller data.
/// </summary>
public static class DrillDefine
{
	/// <summary>
	/// These strings are the names values are stored under; renaming a key leaves what was saved
	/// under the old name unread.
	/// </summary>
	public const string CHARACTER_INDEX		= "CHARACTER_INDEX";
	public const string DRAG_SENSITIVITY_KEY	= "DRAG_SENSITIVITY";
	public const string WAVE_KEY_STRING		= "DRILLER_WAVE";
	public const string B_WAVE_KEY_STRING		= "DRILLER_BALANCED_WAVE";
	public const string SPACE_KEY_STRING		= "DRILLER_SPACE";
	public const string CHARACTER_KEY_STRING	= "DRILLER_CHARACTER";
	public const string ETC_KEY_STRING		= "DRILLER_ETC";
}
