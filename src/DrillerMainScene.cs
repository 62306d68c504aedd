using UnityEngine;

/// <summary>
/// On the main menu: hides the menu (menuRoot, else its own object) while a run is shown over it.
/// </summary>
public class DrillerMainScene : MonoBehaviour
{
	public GameObject menuRoot;

	public void HideMainScene()
	{
		(menuRoot != null ? menuRoot : gameObject).SetActive(false);
	}
}
