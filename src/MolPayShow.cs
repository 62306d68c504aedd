using UnityEngine;

public class MolPayShow : MonoBehaviour
{
	public bool show = true;

	// Use this for initialization
	void Start ()
	{

		// With show false, only other publishers' builds display this object.
		if (G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay) {
			gameObject.SetActive (show);
		} else {
			gameObject.SetActive (!show);
		}
	}
	// Update is called once per frame
	void Update ()
	{
	
	}
}
