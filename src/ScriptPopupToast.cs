using UnityEngine;

// A short message that goes by itself.
public class ScriptPopupToast : MonoBehaviour
{
	public UILabel m_textLabel;
	public float m_time = 2f;

	void Update()
	{
		m_time -= Time.unscaledDeltaTime;
		if (m_time <= 0f)
			Destroy(gameObject);
	}
}
