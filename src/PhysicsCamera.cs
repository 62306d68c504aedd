using UnityEngine;

/// <summary>
/// This component holds a body reference and has no behaviour.
/// </summary>
public class PhysicsCamera : MonoBehaviour {

    public Rigidbody2D body;

	// Use this for initialization
	void Start () {
	
	}

    void FixedUpdate()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
