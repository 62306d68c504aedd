using UnityEngine;

/// <summary>
/// This component holds no behaviour.
/// </summary>
public class MovingBarrier : MonoBehaviour {

    public MovingBarrier()
    {

    }

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
