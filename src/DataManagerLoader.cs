using UnityEngine;

public class DataManagerLoader : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Touching Instance creates or finds the DataManager; Init guards against repeat calls.
        var dataManager = Singleton<DataManager>.Instance;
        dataManager.Init();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
