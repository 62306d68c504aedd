/// <summary>
/// One map line before it is built: 5 lanes of walls and items, 4 barrier gaps between lanes.
/// </summary>
public class LineData
{
	public MeteorData[] meteors	= new MeteorData[5];
	public ItemData[] items		= new ItemData[5];
	public bool[] barriers		= new bool[4];
	public bool isWave;
	public int difficultyUp;
	public WaveGeneratingProcessData waveData;

	public LineData()
	{
		for (int i = 0; i < 5; ++i)
		{
			meteors[i] = new MeteorData();
			items[i] = new ItemData();
		}
	}

	/// <summary>
	/// Clears the line for reuse from the pool.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < 5; ++i)
		{
			meteors[i].hp = 0;
			meteors[i].type = BLOCK_COLOR.RANGE_1;
			items[i].amount = 0;
			items[i].type = ITEM_TYPE.OIL;
		}
		for (int i = 0; i < barriers.Length; ++i)
			barriers[i] = false;
		isWave = false;
		difficultyUp = 0;
		waveData = null;
	}
}
