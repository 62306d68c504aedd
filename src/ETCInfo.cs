/// <summary>
/// Star block rates (percent) of space and wave walls, and the star changer's line spacing.
/// </summary>
public class ETCInfo
{
	public int spaceStarWall;
	public int waveStarWall;
	public int starChangerLineMin;
	public int starChangerLineMax;
	public int starChangerDropRate;
}
