using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the StarBoom prefab: size stars fly from the boom to the star counter (GameManager.starScale),
/// each arrival adds one star; the boom goes when all have arrived.
/// </summary>
public class StarParticlesToUI : MonoBehaviour
{
	public float flyTime	= 0.5f;
	// Stars leave one after another, 0.05 s apart, all within 1 s.
	public float spread	= 1f;

	int size;
	List<ParticlePositionMover> movers = new List<ParticlePositionMover>();

	public void Init(int size)
	{
		this.size = size;
	}

	// Runs after ShowStarBoom has placed the boom.
	void Start()
	{
		for (int i = 0; i < size; ++i)
		{
			ParticlePositionMover mover = GameManager.Instance.ParticleMover;
			mover.Set(i * spread / Mathf.Max(size, 20), flyTime);
			movers.Add(mover);
		}
	}

	void Update()
	{
		GameManager gm = GameManager.Instance;
		for (int i = movers.Count - 1; i >= 0; --i)
		{
			if (movers[i].Move(Time.deltaTime))
			{
				gm.ReturnParticleMover(movers[i]);
				movers.RemoveAt(i);
				gm.GetStar(1);
			}
		}
		if (movers.Count == 0)
			Destroy(gameObject);
	}
}
