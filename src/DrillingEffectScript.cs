using UnityEngine;

/// <summary>
/// On the drilling/eat effect prefabs: moves back with the map and removes itself after lifeTime.
/// </summary>
public class DrillingEffectScript : MonoBehaviour
{
	public float lifeTime = 1f;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}

	public void AdjustPositionBackBy(int y)
	{
		Vector3 v = transform.localPosition;
		v.Set(v.x, v.y - (y * 140), v.z);
		transform.localPosition = v;
	}
}
