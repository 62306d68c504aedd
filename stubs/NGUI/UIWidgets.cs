// Replaces the NGUI widgets, panel, input, toggle, table and scroll view: they hold their values
// (nothing is drawn); the table lays its children out, the scroll view resets its position.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int maxLineCount;
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	public int depth;
	public float alpha = 1f;
}

public class UIInput : MonoBehaviour
{
	public string value = "";
	public string defaultText = "";
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UITable : MonoBehaviour
{
	// Active children in a column from the top, in child order, each as tall as its first widget.
	public void Reposition()
	{
		float y = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -y, child.localPosition.z);
			UIWidget w = child.GetComponentInChildren<UIWidget>();
			if (w != null) y += w.height;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	[System.NonSerialized] Vector3 mStart;
	[System.NonSerialized] bool mStartSet;

	protected void Start()
	{
		if (mStartSet) return;
		mStartSet = true;
		mStart = transform.localPosition;
	}

	// Back to the top: the position the view had when it started.
	public void ResetPosition()
	{
		Start();
		transform.localPosition = mStart;
	}
}
