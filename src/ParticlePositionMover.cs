using UnityEngine;

/// <summary>
/// Carries one flying particle from a start point to a target, after a delay, over a duration.
/// Plain and pooled (GameManager.ParticleMover / ReturnParticleMover).
/// </summary>
public class ParticlePositionMover
{
	public Vector3 position;
	Vector3 from;
	float delay;
	float duration;
	float elapsed;

	public void Set(Vector3 from, float delay, float duration)
	{
		this.from = from;
		position = from;
		this.delay = delay;
		this.duration = duration;
		elapsed = 0;
	}

	/// <summary>
	/// Advances the flight toward to; true once arrived.
	/// </summary>
	public bool MoveTo(Vector3 to, float deltaTime)
	{
		elapsed += deltaTime;
		float t = Mathf.Clamp01((elapsed - delay) / duration);
		position = Vector3.Lerp(from, to, t);
		return t >= 1;
	}
}
