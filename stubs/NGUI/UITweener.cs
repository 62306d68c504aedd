// Replaces NGUI's tweens: UITweener runs from `from` to `to` over `duration` in the frame loop
// and disables itself when a Once tween ends; UIPlayTween plays a group of them.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	// Play state, not serialized (a clone starts afresh)
	[System.NonSerialized] float mFactor;
	[System.NonSerialized] float mDirection = 1f;

	protected void Update()
	{
		float dt = Time.deltaTime;
		mFactor += duration > 0f ? mDirection * dt / duration : mDirection;
		if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}

		if (style == Style.Once && (duration <= 0f || (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			OnUpdate(Mathf.Clamp01(mFactor));
		}
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	public void PlayForward() { Play(true); }


	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Applies the value at factor f (0 = from, 1 = to).
	protected abstract void OnUpdate(float f);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }
}

// Acts on the UIWidget of its object, else on its UIPanel.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f)
	{
		float a = from + (to - from) * f;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) { w.alpha = a; return; }
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = a;
	}
}

// Play(forward) plays the tweens of tweenGroup on tweenTarget (this object when unset) and executes onFinished once all of them have stopped.
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] List<UITweener> mPlaying;

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = go.GetComponents<UITweener>();
		mPlaying = new List<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			tw.Play(forward);
			mPlaying.Add(tw);
		}
	}

	void Update()
	{
		if (mPlaying == null) return;
		foreach (UITweener tw in mPlaying)
			if (tw != null && tw.isActiveAndEnabled) return;
		mPlaying = null;
		EventDelegate.Execute(onFinished);
	}
}
