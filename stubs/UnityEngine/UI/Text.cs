// Stand-in for the Unity engine: UnityEngine.UI.Text holds its text and colour.

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
	}
}
