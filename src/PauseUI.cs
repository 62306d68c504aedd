using UnityEngine;

public class PauseUI : MonoBehaviour {

    // The game stays paused while this popup is open; the token goes back when the popup goes.
    PauseObject pause;

    void Awake()
    {
        pause = Singleton<GameManager>.Instance.Pause();
    }

    void OnDestroy()
    {
        Singleton<GameManager>.Instance.Unpause(pause);
    }

    public void BackToMain()
    {
        // Cleared before the scene change so the game is not treated as still running.
        Singleton<GameManager>.Instance.GameStarted = false;

        STM.I.PopupEyecatch(Singleton<GameManager>.Instance.PopupParent(), true, "MainScene");
    }

	public void Continue()
	{
		Destroy(gameObject);
	}
}
