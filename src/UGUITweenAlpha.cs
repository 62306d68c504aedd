using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the alpha of the Text on its object from -> to over duration once Play is called.
/// </summary>
public class UGUITweenAlpha : MonoBehaviour
{
	public float from	= 1f;
	public float to		= 0f;
	public float duration	= 1f;

	float elapsed;
	bool playing;

	public void ResetToBeginning()
	{
		elapsed = 0;
		playing = false;
		SetAlpha(from);
	}

	public void Play()
	{
		playing = true;
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		SetAlpha(from + (to - from) * t);
		playing = t < 1f;
	}

	void SetAlpha(float a)
	{
		Text text = GetComponent<Text>();
		Color c = text.color;
		c.a = a;
		text.color = c;
	}
}
