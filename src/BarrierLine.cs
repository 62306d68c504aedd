using UnityEngine;

/// <summary>
/// Empty component; it only marks an object that carries it.
/// </summary>
public class BarrierLine : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
