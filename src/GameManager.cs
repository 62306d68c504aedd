using System.Collections;
using UnityEngine;
using System.Collections.Generic;
 
/// <summary>
/// Session controller for one run: owns the pause stack, speed ramp, score and best-score tracking,
/// popups, sounds, particles and vibration. Most scene references are pushed in by
/// ManagerHelper.Start.
/// </summary>
public class GameManager : Singleton<GameManager> {
	private MapGenerator mapGenerator;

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

	public float backgroundTime;
	private float timeElapsed = 0;
	public float speedRatio = 1;

	private float baseSpeed = 200;
	private float maxSpeed = 600;

	private int yPos;
	private D_Int32 score = 0;

	private int continueCount = 2;
	private bool startInfoInput = false;

	/// <summary>
	/// Pause tokens: the game counts as paused while any token is held, so several overlapping
	/// popups can pause without clearing each other's pause.
	/// </summary>
	private List<PauseObject> pauseList = new List<PauseObject>();

	public Sprite[] blockSprites;

	private GameObject gameOverUI;
	private GameObject continueUI;
	private GameObject pauseUI;
	private GameObject shopUI;
	private GameObject criticalPrefab;
	private GameObject eatPrefab;
	private GameObject starBoomPrefab;

	//update 수행 여부
	private bool gameStarted = false;

	//resource pool
	private ResourcePool<ParticlePositionMover> particlePool = new ResourcePool<ParticlePositionMover>(100);

	public int Score { get { return (int)score; } }
	public int ContinueCount { get { return continueCount; } set { continueCount = value; } }

	/// <summary>
	/// True while at least one PauseObject from Pause() has not been returned to Unpause().
	/// </summary>
	public bool isPaused { get { return (pauseList.Count > 0); } }
	
	/// <summary>
	/// Hands out a new pause token.
	/// </summary>
	public PauseObject Pause()
	{
		// Each call hands out a new token. The caller must pass that same token to Unpause, or the
		// game stays paused.
		PauseObject r = new PauseObject ();
		pauseList.Add (r);

		return r;
	}

	/// <summary>
	/// Unpause the specified obj.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void Unpause(PauseObject obj)
	{
		// Removing a token that is not in the list does nothing, so a second Unpause with the same
		// token is harmless.
		pauseList.Remove (obj);
	}

	/// <summary>
	/// The transform that popups are shown under.
	/// </summary>
	public Transform PopupParent()
	{
		// Needs exactly one object tagged "PopupParent" in the scene. Without it, .transform
		// throws on a null reference.
		return GameObject.FindGameObjectWithTag ("PopupParent").transform;
	}

	/// <summary>
	/// Shows the popup loading.
	/// </summary>
	public GameObject ShowPopupLoading()
	{
		return STM.I.PopupLoading (PopupParent ());
	}

	/// <summary>
	/// Shows the out-of-money popup.
	/// </summary>
	/// <returns>The out-of-money popup.</returns>
	/// <param name="currentDepth">Current depth.</param>
	public GameObject OutOfMoneyPopup(int currentDepth)
	{
		// Offline, only an OK notice is shown and null is returned, so callers must allow a null
		// popup.
		if (Net_ST.I.IsConnect () == false)
		{
			GameObject popupOk = STM.I.PopupOk (this, PopupParent (), "알림", "별 부족");
			popupOk.GetComponent<UIPanel> ().depth = currentDepth + 2;
			return null;
		}

		// The depth is passed as a string because it is a parameter of the ShowShopPopup callback.
		// The shop goes one layer above this popup (depth + 3 against depth + 2).
		GameObject popup = STM.I.PopupYesNo (this, PopupParent (), "별 부족", "상점으로 이동하시겠습니까?",
			"ShowShopPopup", (currentDepth + 3).ToString());
		popup.GetComponent<UIPanel> ().depth = currentDepth + 2;

		return popup;
	}

	/// <summary>
	/// Shows the shop popup, on the client only.
	/// </summary>
	/// <param name="depth">Depth.</param>
	public void ShowShopPopup(string depth)
	{
		// Layer 5 is Unity's built-in UI layer.
		GameObject popup = GameObject.Instantiate (shopUI, PopupParent(), false);
		popup.layer = 5;
		UIPanel panel = popup.GetComponent<UIPanel>();
		ScriptPopupShopLite shop = popup.GetComponent<ScriptPopupShopLite> ();

		// The shop list sits 2 above the shop panel so it draws on top. For example, depth "7"
		// gives panel 7 and list 9. A depth string that is not numeric makes int.Parse throw.
		shop.listPanel.depth = (int.Parse(depth) + 2);
		panel.depth = int.Parse (depth);
	}

	/// <summary>
	/// Shows the pause UI.
	/// </summary>
	public void ShowPauseUI()
	{
		GameObject newPanel = GameObject.Instantiate (pauseUI, PopupParent (), false);

		newPanel.layer = LayerMask.NameToLayer ("UI");
	}

	/// <summary>
	/// Plays the ship dead sound.
	/// </summary>
	public void PlayShipDeadSound()
	{
		if (shipDeadSound != null)
		{
			shipDeadSound.Play ();
		}
	}

	/// <summary>
	/// Plays the click sound.
	/// </summary>
	public void PlayClickSound()
	{
		if (clickSound != null)
		{
			clickSound.Play ();
		}
	}

	/// <summary>
	/// Plays the ore sound.
	/// </summary>
	public void PlayOreSound()
	{
		if (getOreSound != null)
		{
			getOreSound.Play ();
		}
	}

	/// <summary>
	/// Plays the life sound.
	/// </summary>
	public void PlayLifeSound()
	{
		if (getLifeSound != null)
		{
			getLifeSound.Play ();
		}
	}

	/// <summary>
	/// Plays the change star sound.
	/// </summary>
	public void PlayChangeStarSound()
	{
		if (changeStarSound != null)
		{
			changeStarSound.Play ();
		}
	}	

	/// <summary>
	/// Plays the critical sound. 
	/// </summary>	
	public void PlayCriticalSound()
	{
		if (criticalSound != null)
		{
			criticalSound.Play ();
		}
	}

	/// <summary>
	/// Plays the drill sound.
	/// </summary>	
	public void PlayDrillSound()
	{
		if (drillSound != null)
		{
			drillSound.Play ();
		}
	}

	/// <summary>
	/// Plays the meteor crack sound.
	/// </summary>	
	public void PlayMeteorCrackSound()
	{
		if (meteorCrack != null)
		{
			meteorCrack.Play ();
		}
	}

	/// <summary>
	/// Plays the meteor break sound.
	/// </summary>	
	public void PlayMeteorBreakSound()
	{
		if (meteorBreak != null)
		{
			meteorBreak.Play ();
		}
	}

	/// <summary>
	/// Plays the star gain sound.
	/// </summary>
	public void PlayStarGainSound()
	{
		if (starGain != null)
		{
			starGain.Play ();
		}
	}

	/// <summary>
	/// Sets the start info.
	/// </summary>	
	public void SetStartInfo(StartInfo info, DrillCharacterInfo charInfo)
	{
	}

	//update 수행 여부
	public bool GameStarted
	{
		get { return gameStarted; }
		set { gameStarted = value; }
	}

	public ParticlePositionMover ParticleMover
	{
		get { return particlePool.Get (); }
	}

	/// <summary>
	/// Pooled movers must come back here once done, or the pool of 100 runs dry.
	/// </summary>
	public void ReturnParticleMover(ParticlePositionMover ret)
	{
		particlePool.ReturnItem (ret);
	}

	public void ShakeCamera(float x, float y, float time)
	{
		gameCamera.shakeRangeX = x;
		gameCamera.shakeRangeY = y;
		gameCamera.Shake (time);
	}

	bool androidVibeInited = false;
	AndroidJavaClass unityPlayer;
	AndroidJavaObject currentActivity;
	AndroidJavaObject vibrator;

	/// <summary>
	/// The Java objects are fetched once and cached. Calling this off Android fails, so callers
	/// check the platform first.
	/// </summary>
	public void InitVibe()
	{
		if (androidVibeInited)
			return;
     
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

		androidVibeInited = true;
	}


	
	public void CancelVibration()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		//iOS 은 진동의 강도 조정이 따로 불가능하므로 일단은 무시하자.
		
		InitVibe();
	    vibrator.Call("cancel");
	}
	/// <summary>
	/// Handheld.Vibrate takes no duration, so this pulses once per 1.1 s, time times over.
	/// </summary>
	private IEnumerator IOSVibrate(int time)
	{
		int repeat = 0;
		while (true)
		{
			if (repeat == time)
				yield break;
										  
			if(!GameManager.Instance.isPaused)
				yield return null;
			
			Handheld.Vibrate ();
			yield return new WaitForSeconds (1.1f);
			repeat++;
		}
	}
	/// <summary>
	/// Android gets the requested duration. Every other platform gets one fixed pulse and ignores
	/// the argument.
	/// </summary>
	public void Vibrate(long timeInMilliseconds)
	{
		if (VibrationOption.Option == false)
			return;

		//아이폰일 경우 그냥 100ms 동안 무조건 진동한다.
		
		if (Application.platform != RuntimePlatform.Android)
		{
			Handheld.Vibrate ();
			return;
		}
		
		InitVibe ();
		// The Java vibrate(long) overload is chosen through the long type of the argument.
		vibrator.Call ("vibrate", timeInMilliseconds);

	}

	// Use this for initialization
	void Start ()
	{
		//mapgenerator setting
		mapGenerator = Singleton<MapGenerator>.Instance;

		//gameover폴더의 프리팹 로딩
		if (gameOverUI == null)
		{
			// Loads only when no prefab was assigned beforehand, so an assigned prefab is kept.
			gameOverUI = Resources.Load<GameObject> ("Prefabs/DrillerPrefabs/UI/UI_GameOver");
		}

		//continueUI 로딩
		if (continueUI == null)
		{
			continueUI = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/UI/UI_Continue");
		}

		if (criticalPrefab == null)
		{
			criticalPrefab = Resources.Load<GameObject> ("Prefabs/DrillerPrefabs/UI/Critical");
		}

		blockSprites = Resources.LoadAll<Sprite> ("Driller/Images/blockAtlas");

		pauseUI = Resources.Load<GameObject> ("Prefabs/DrillerPrefabs/UI/UI_PopupPause");

		eatPrefab = Resources.Load<GameObject> ("Prefabs/DrillerPrefabs/EatParticle");

		starBoomPrefab = Resources.Load<GameObject> ("Prefabs/DrillerPrefabs/StarBoom");

		shopUI = Resources.Load<GameObject> ("Prefabs/Ui_Popup/PopupShopLite");
	}

	/// <summary>
	/// Gets the block sprite by name
	/// </summary>
	public Sprite GetBlockSprite(string name)
	{
		// Linear search by name. Returns null when no sprite matches, and throws if blockSprites
		// has not been loaded yet.
		for (int i = 0; i < blockSprites.Length; i++)
		{
			if (blockSprites[i].name == name)
				return blockSprites[i];
		}

		return null;
	}

	/// <summary>
	/// Shows the star boom.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="size">Size.</param>
	public void ShowStarBoom(Transform pos, int size)
	{
		GameObject obj = GameObject.Instantiate<GameObject>(starBoomPrefab);
		StarParticlesToUI particles = obj.GetComponent<StarParticlesToUI>();

		particles.Init(size);
		obj.transform.position = pos.position;
	}

	/// <summary>
	/// Shows the eat particle.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="color">Color.</param>
	public void ShowEatParticle(Transform pos, Color color)
	{
		GameObject obj = GameObject.Instantiate<GameObject>(eatPrefab);

		obj.transform.position = pos.position;
		ParticleSystem system = obj.GetComponent<ParticleSystem>();

		ParticleSystem.ColorOverLifetimeModule module = system.colorOverLifetime;
		module.color = color;
	}

	/// <summary>
	/// Shows the game over UI.
	/// </summary>
	public void ShowGameOverUI()
	{
		GameObject gameOver = GameObject.Instantiate(gameOverUI, PopupParent(), false);
		gameOver.layer = 5;
	}

	/// <summary>
	/// Shows the continue UI.
	/// </summary>
	private void ShowContinueUI()
	{
		GameObject.Instantiate(continueUI, PopupParent(), false);
	}

	/// <summary>
	/// Gets the score.
	/// </summary>
	public void GetScore(int score)
	{
		this.score += score;
		UITweener[] tweens = scoreLabel.GetComponents<UITweener> ();
		
		foreach (UITweener tween in tweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward ();
		}
		CheckBestScore ();
	}

	/// <summary>
	/// Gets the score by gold.
	/// </summary>
	public void GetScoreByGold(int score)
	{
		goldText.text = "+" + score.ToString ();
		this.score += score;

		//뱉어낸 돈 표시
		UITweener[] goldIconTweens = goldIcon.GetComponents<UITweener> ();

		foreach (UITweener tween in goldIconTweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward ();
		}

		//뱉어낸 돈 수치 표시
		UITweener[] goldTextTweens = goldText.GetComponents<UITweener> ();

		foreach (UITweener tween in goldTextTweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward ();
		}

		UITweener[] scoreLabelTweens = scoreLabel.GetComponents<UITweener> ();
		
		foreach (UITweener tween in scoreLabelTweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward ();
		}

		CheckBestScore ();
	}

	/// <summary>
	/// Shows the interstitial ad.
	/// </summary>
	public void ShowInterstitialAd()
	{
		if (Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.IPhonePlayer)
		{
			StartCoroutine(G.Ads.InterstitialAd.ProcessShow("게임오버 전면광고", null));
		}
	}
	
	private readonly object lockObject = new object();
	//bestScore 여부
	private bool bestScoreCalled = false;
	
	/// <summary>
	/// Checks the best score.
	/// </summary>
	private void CheckBestScore()
	{
		// Within one run, the first time the score beats the stored best plays the new-record
		// animation once. After that, the best score simply follows the score.
		lock (lockObject)
		{
			if (!bestScoreCalled)
			{
				if (DataManager.Instance.bestScore < score)
				{
					bestScoreCalled = true;
					newRecord.SetTime (0);
					newRecord.gameObject.SetActive (true);
					newRecord.m_isPause = false;
					DataManager.Instance.bestScore = score;
					StartCoroutine (CheckBestScoreAnimationDone());
				}
			}
			else
			{
				// Once the record is broken, the best score is updated without comparing, because
				// the score only grows during a run.
				DataManager.Instance.bestScore = score;
			}
			
			if (DataManager.Instance.weeklyBestScore < score)
			{
				DataManager.Instance.weeklyBestScore = score;
			}
		}
	}

	/// <summary>
	/// Saves the best score.
	/// </summary>
	public void SaveBestScore()
	{
		StartCoroutine (DataManager.Instance.SaveBestScore (false));
	}

	/// <summary>
	/// Checks the best score animation done.
	/// </summary>
	private IEnumerator CheckBestScoreAnimationDone()
	{
		while (true)
		{
			if (newRecord.m_isPause == true)
			{
				newRecord.gameObject.SetActive (false);
				yield break;
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Gets the star.
	/// </summary>
	public void GetStar(int star, bool save = false)
	{

		if(starScale != null && starTextScale != null)
		{
			starScale.ResetToBeginning();
			starTextScale.ResetToBeginning ();
			starScale.PlayForward ();
			starTextScale.PlayForward ();
		}

		// Currency changes in memory right away and is only persisted when save is true.
		Net_ST.I.INVEN_GEM += star;

		if (save == true)
		{
			StartCoroutine (DataManager.Instance.SaveGem (true));
		}
	}

	/// <summary>
	/// Changes the meteors to star.
	/// </summary>
	public void ChangeMeteorsToStar()
	{
		mapGenerator.ChangeMeteorsToStar ();
		PlayChangeStarSound ();
	}

	/// <summary>
	/// Ends the run: the ship explodes, then the continue popup opens.
	/// </summary>
	public void GameOver()
	{
		// ShowContinueUI is found by name through EventDelegate, so renaming it breaks the
		// callback. The continue popup appears once the destruction effect ends.
		EventDelegate del = new EventDelegate(this, "ShowContinueUI");		
		playerControl.DestructionEffect (del);
		
		gameStarted = false;
	}

	public void CheckGameStart()
	{
		SetGameInfo ();
		playerControl.StartBoosterAnim ();

		G.Ads.BannerAd.SetEnable (false);
	}

	public float missileTimeElapsed = 60; //미사일 이벤트 발동 시간
	// Update is called once per frame
	void Update ()
	{
		//시작전 or 포즈로 인한 대기
		if (gameStarted == false || pauseList.Count > 0)
		{
			if (playerControl != null)
			{
				playerControl.SetSpeed (0);
			}

			return;
		}

		scoreLabel.text = score.ToString ();
		// Speed grows linearly with run time up to the cap. For example, base 200, ratio 1 and 100
		// s gives 300, and the default cap is 600.
		timeElapsed += Time.smoothDeltaTime;
		
		float speed = baseSpeed + timeElapsed * speedRatio;
		
		if (speed > maxSpeed)
			speed = maxSpeed;
		
		playerControl.SetSpeed (speed);

		// Once the ship passes y 3000, the map, ship, missiles and eat particles are all shifted
		// back together. This keeps coordinates small, and anything left unshifted would drift out
		// of place.
		if (playerControl.transform.localPosition.y > 3000)
		{
			mapGenerator.AdjustPositionBackBy (2);
			playerControl.AdjustPositionBackBy (2);

			//원거리 미사일
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Missile");
			foreach (GameObject enemy in enemies)
			{
				MissileScript missile = enemy.GetComponent<MissileScript>();
				missile.AdjustPositionBackBy(2);
			}
			
			GameObject[] particles = GameObject.FindGameObjectsWithTag ("EatParticle");
			foreach (GameObject p in particles)
			{
				DrillingEffectScript script = p.GetComponent<DrillingEffectScript>();
				script.AdjustPositionBackBy(2);
			}
		}


	}


	/// <summary>
	/// Continue a played game.
	/// </summary>
	public void Continue()
	{
		// Nothing here checks for zero. Callers must stop continues once ContinueCount runs out.
		continueCount--;
		playerControl.health = DataManager.Instance.characterInfo.start_life; //캐릭터마다 다른 체력
		// Resetting elapsed time drops the speed back to its base value after a continue.
		timeElapsed = 0;
		gameStarted = true;
		playerControl.Continue ();
		playerControl.Booster (true);
		
		missileTimeElapsed = 60;
		
		G.Ads.BannerAd.SetEnable (false);
	}

	/// <summary>
	/// Retry this game.
	/// </summary>
	public void Retry()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene ("game_scene");
	}

	/// <summary>
	/// Sets the game info.
	/// </summary>
	public void SetGameInfo()
	{
		if (mapGenerator == null)
		{
			mapGenerator = Singleton<MapGenerator>.Instance;
		}
	
		StartInfo info = DataManager.Instance.StartInfo;
		
		playerControl.InitializePlayer ();
		mapGenerator.Init ();

		// Every new run gets two continues.
		continueCount = 2;

		speedRatio = info.speedRatio;
		baseSpeed = info.baseSpeed;
		gameCamera.y_diff = info.shipOffset;
		maxSpeed = info.maxSpeed;
	}

	/// <summary>
	/// Game Start
	/// </summary>
	public void GameStart()
	{
		score = 0;
		timeElapsed = 0;
		yPos = 0;
		// Pre-generates 20 lines of map before play begins.
		while (yPos < 20)
		{
			mapGenerator.GenerateLine ();
			yPos++;
		}
		gameStarted = true;

		// Re-arms the new-record animation for the new run.
		bestScoreCalled = false;
		
		missileTimeElapsed = 60;
		
		G.Ads.BannerAd.SetEnable (false);
	}

	/// <summary>
	/// Gets the player HP.
	/// </summary>
	public int GetPlayerHP()
	{
		return playerControl.health;
	}

	/// <summary>
	/// Determines whether this instance is player using booster.
	/// </summary>
	/// <returns><c>true</c> if this instance is player using booster; otherwise, <c>false</c>.</returns>
	public bool IsPlayerUsingBooster()
	{
		return playerControl.BoosterOn;
	}

	/// <summary>
	/// Plays the BGM.
	/// </summary>
	public void PlayBGM()
	{
		GameObject obj = GameObject.FindGameObjectWithTag ("BGM");
		
		if (obj == null)
		{
			return;
		}
		
		AudioSource source = obj.GetComponent<AudioSource> ();
		
		if (source == null)
		{
			return;
		}
		
		if (!source.isPlaying)
		{
			source.Play ();
		}
	}
}
