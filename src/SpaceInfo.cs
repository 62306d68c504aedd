/// <summary>
/// One row of the space table (min/max pairs of a space segment).
/// </summary>
public class SpaceInfo
{
	public int id;
	public int barrier_min;
	public int barrier_max;
	public int fuel_count_min;
	public int fuel_count_max;
	public int fuel_amount_min;
	public int fuel_amount_max;
	public int distance_min;
	public int distance_max;
	public int wall_count_min;
	public int wall_count_max;
	public int wall_health_min;
	public int wall_health_max;
}
