/*
 * Wires the game scene's objects into the MapGenerator and GameManager singletons in Start, since
 * those managers cannot link them directly. It hands over the spawn and clear positions, meteor
 * parent, player, camera, labels, animations and sounds. It then starts game setup, plays the BGM
 * and hides the main scene. Its pause method routes through GameManager.
 */
using UnityEngine;

//설명 : 매니저에서 연결하기 어려운 레퍼런스들을
//편의상 연결.

public class ManagerHelper : MonoBehaviour {

	public Transform spawnPos;

	public Transform clearPos;

	public Transform meteorParent;

	public PlayerControl playerControl;

	public GameCamera gameCamera;

	public UILabel scoreLabel;

	public AudioSource starGain;
	public AudioSource meteorCrack;
	public AudioSource meteorBreak;
	public AudioSource criticalSound;
	public AudioSource drillSound;
	public AudioSource changeStarSound;
	public AudioSource clickSound;
	public AudioSource getOreSound;
	public AudioSource getLifeSound;
	public AudioSource shipDeadSound;
	public AF_SPRITE_ANI newRecord;
	public AF_SPRITE_ANI goldIcon;
	public UILabel goldText;
	public TweenScale starScale;
	public TweenScale starTextScale;
	public AF_SPRITE_ANI continueAnim;

	void Start(){
		//mapgenerator setting
		MapGenerator mapGenerator = Singleton<MapGenerator>.Instance;
		GameManager gameManager = Singleton<GameManager>.Instance;
		
		mapGenerator.Init ();
		mapGenerator.spawnPos = spawnPos;
		mapGenerator.destroyPos = clearPos;
		mapGenerator.meteorParent = meteorParent;

		gameManager.starGain = starGain;
		gameManager.meteorCrack = meteorCrack;
		gameManager.meteorBreak = meteorBreak;
		gameManager.criticalSound = criticalSound;
		gameManager.drillSound = drillSound;
		gameManager.changeStarSound = changeStarSound;
		gameManager.clickSound = clickSound;

		gameManager.playerControl = playerControl;
		gameManager.gameCamera = gameCamera;
		gameManager.scoreLabel = scoreLabel;
		gameManager.newRecord = newRecord;
		gameManager.goldIcon = goldIcon;
		gameManager.goldText = goldText;
		gameManager.getOreSound = getOreSound;
		gameManager.getLifeSound = getLifeSound;
		gameManager.shipDeadSound = shipDeadSound;
		gameManager.starScale = starScale;
		gameManager.starTextScale = starTextScale;

		// Runs only after playerControl and gameCamera are assigned above, because SetGameInfo
		// inside it calls playerControl.InitializePlayer, sets gameCamera.y_diff and calls
		// mapGenerator.Init again.
		gameManager.CheckGameStart ();
		
		playerControl.continueAnim = continueAnim;

		//bgm재생
		Singleton<GameManager>.Instance.PlayBGM ();

		DrillerMainScene mainScene = GameObject.FindObjectOfType<DrillerMainScene> ();
		// FindObjectOfType returns null when no DrillerMainScene is loaded, and hiding is then
		// skipped.
		if (mainScene != null)
		{
			mainScene.HideMainScene();
		}
	}
	/// <summary>
	/// Shows the pause UI.
	/// </summary>
	public void ShowPauseUI()
	{
		GameManager.Instance.ShowPauseUI ();
		// Pausing also cancels any drag in progress on the player.
		GameManager.Instance.playerControl.CancelDrag ();
	}
}
