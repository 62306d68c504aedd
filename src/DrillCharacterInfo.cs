/// <summary>
/// One row of the character table.
/// </summary>
public class DrillCharacterInfo
{
	public enum CHARACTER_ABILITY
	{
		NONE,
		DAMAGE,
		LIFE,
		CRITICAL,
	}

	public int id;
	public int damage;
	public int start_life;
	public CHARACTER_ABILITY ability;
	public int critical_rate;
	public int price;
}
