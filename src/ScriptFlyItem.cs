using UnityEngine;

// A bought item's icon flying from the item to its counter; it goes on arrival.
public class ScriptFlyItem : MonoBehaviour
{
	public Vector3 m_from;
	public Vector3 m_to;
	public float m_duration = 0.5f;
	float m_t;

	void Update()
	{
		m_t = Mathf.Min(1f, m_t + Time.deltaTime / m_duration);
		transform.position = m_from + (m_to - m_from) * m_t;
		if (m_t >= 1f)
			Destroy(gameObject);
	}
}
