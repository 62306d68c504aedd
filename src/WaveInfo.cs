/// <summary>
/// One row of the wave table: per lane wall budget (percent of the player's life) and its random
/// offset, barrier and rock counts.
/// </summary>
public class WaveInfo
{
	public enum LANE_TYPE
	{
		LEFT,
		LEFT_MID,
		MID,
		RIGHT_MID,
		RIGHT,
	}

	public int id;
	public int pattern_no;
	public int[] walls	= new int[5];
	public int[] offsets	= new int[5];
	public int barrier_min;
	public int barrier_max;
	public int rocks_min;
	public int rocks_max;
}
