/// <summary>
/// Run settings: speed ramp (base + seconds * ratio, capped), camera offset under the ship, drag
/// sensitivity (percent) and mineral upgrade level.
/// </summary>
public class StartInfo
{
	public float baseSpeed		= 200f;
	public float speedRatio		= 1f;
	public float maxSpeed		= 600f;
	// The camera sits this far above the ship (GameCamera: y = ship - y_diff).
	public float shipOffset		= -400f;
	public float dragSensitivity	= 100f;
	public int mineralUpgrade	= 1;
}
