using UnityEngine;

// The loading cover: it stays until its caller destroys it.
public class ScriptPopupLoading : MonoBehaviour
{
}
