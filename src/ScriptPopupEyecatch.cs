using UnityEngine;
using UnityEngine.SceneManagement;

// Scene transition: the cover fades in, then the next scene loads.
public class ScriptPopupEyecatch : MonoBehaviour
{
	public TweenAlpha m_fade;
	public string m_nextScene;
	bool m_isLoading;

	void Update()
	{
		if (m_isLoading || m_fade.isActiveAndEnabled)
			return;
		m_isLoading = true;
		SceneManager.LoadScene(m_nextScene);
	}
}
