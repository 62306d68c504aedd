/// <summary>
/// Wall budget per lane, shared by the lines of one wave.
/// </summary>
public class WaveGeneratingProcessData
{
	public int[] wallTotal = new int[5];
}
