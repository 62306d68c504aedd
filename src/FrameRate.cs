using UnityEngine;

public class FrameRate : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{

		Application.targetFrameRate = frameRate;
		if (vsync) {
			QualitySettings.vSyncCount = 1;	//vsyncCount =1번당 1 프레임, vsyncCount 0번시 targetFrame으로 작동
		} else {
			QualitySettings.vSyncCount = 0;
		}
	}

	void Start ()
	{
	}

	public int frameRate = 60;
	public bool vsync;
	// Update is called once per frame
	void Update ()
	{

	}
}
