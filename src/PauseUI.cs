using UnityEngine;

public class PauseUI : MonoBehaviour {

    public void BackToMain()
    {
        // Cleared before the scene change so the game is not treated as still running.
        Singleton<GameManager>.Instance.GameStarted = false;

        STM.I.PopupEyecatch(Singleton<GameManager>.Instance.PopupParent(), true, "MainScene");
    }

	public void Continue()
	{
	}
}
