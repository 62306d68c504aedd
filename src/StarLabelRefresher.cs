using UnityEngine;

[RequireComponent (typeof(UILabel))]
public class StarLabelRefresher : MonoBehaviour
{
	
	private UILabel	label = null;
	// Use this for initialization
	void Start ()
	{
		label = GetComponent<UILabel> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rewritten every frame so the label tracks gem balance without events.
		label.text = Net_ST.I.INVEN_GEM.ToString ();
	}
}
