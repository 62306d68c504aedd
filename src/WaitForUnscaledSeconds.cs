using UnityEngine;

/// <summary>
/// Waits real seconds, whatever the time scale.
/// </summary>
public class WaitForUnscaledSeconds : CustomYieldInstruction
{
	float until;

	public WaitForUnscaledSeconds(float seconds)
	{
		until = Time.realtimeSinceStartup + seconds;
	}

	public override bool keepWaiting
	{
		get { return Time.realtimeSinceStartup < until; }
	}
}
