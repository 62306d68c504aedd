/*
 * Declares two plain data holders, attack timers and booster settings, without any behavior.
 */
using UnityEngine;

public class AttackInfo
{
	public float hit_timer		= 0.0f;
	public float damage_amp_timer	= 0.0f;
}

public class BoosterInfo
{
	public float	duration	=	0.0f;
	public float	speed;
	public int		gen_line_min;
	public int		gen_line_max;
	public int		regen_rate;
}
