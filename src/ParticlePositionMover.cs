/// <summary>
/// Times one flying particle on its way to a target: it leaves after a delay and arrives after a
/// duration. Plain and pooled (GameManager.ParticleMover / ReturnParticleMover).
/// </summary>
public class ParticlePositionMover
{
	float delay;
	float duration;
	float elapsed;

	public void Set(float delay, float duration)
	{
		this.delay = delay;
		this.duration = duration;
		elapsed = 0;
	}

	/// <summary>
	/// Advances the flight; true once arrived.
	/// </summary>
	public bool Move(float deltaTime)
	{
		elapsed += deltaTime;
		return elapsed - delay >= duration;
	}
}
