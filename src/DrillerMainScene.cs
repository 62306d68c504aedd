using UnityEngine;

/// <summary>
/// On the main menu: hides the menu (its own object) while a run is shown over it.
/// </summary>
public class DrillerMainScene : MonoBehaviour
{
	public void HideMainScene()
	{
		gameObject.SetActive(false);
	}
}
