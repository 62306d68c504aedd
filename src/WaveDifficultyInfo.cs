/// <summary>
/// Wave indices: [0, easy) easy, [easy, normal) normal, [normal, hard) hard.
/// </summary>
public class WaveDifficultyInfo
{
	public int easy;
	public int normal;
	public int hard;
}
