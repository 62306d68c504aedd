using UnityEngine;

public class PauseUI : MonoBehaviour {

    // The game stays paused while this popup is open; the token goes back when the popup goes.
    GameManager gameManager;
    PauseObject pause;

    void Awake()
    {
        gameManager = Singleton<GameManager>.Instance;
        pause = gameManager.Pause();
    }

    void OnDestroy()
    {
        if (gameManager != null)
        {
            gameManager.Unpause(pause);
        }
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
