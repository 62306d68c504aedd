/// <summary>
/// A wall in a lane: hp 0 none, -1 hp still to settle.
/// </summary>
public class MeteorData
{
	public int hp;
	public BLOCK_COLOR type;
}
