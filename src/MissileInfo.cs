public class MissileInfo
{
	public float speed;
	public float duration;
	public float x_scale;
	public float y_scale;
	public int gen_line_min;
	public int gen_line_max;
	public int regen_rate;
}
