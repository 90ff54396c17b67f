/*
 * Drives the between-races menu as a persistent singleton. On awake it sets up the car list, loads
 * the coin count, seeds the ad timer, starts the Facebook SDK with the ranking's Init as the
 * callback, and loads the string table. Show runs when the menu opens: it resets pause state, may
 * schedule an interstitial, stores a new best score under prefs keys that depend on Facebook
 * login, posts it, and swaps in a fresh inactive Race_Manager clone. OnClickPlay then hands that
 * clone to the car menu, drive manager and road tiles, puts the chosen car in the first AI racer
 * slot and starts driving.
 */
using System;
using System.Collections.Generic;
using Facebook;
using RacingGameKit;
using UnityEngine;

public class MenuScreen : Singleton<MenuScreen>
{
	#region Serialized Members

	[SerializeField]
	private Race_Manager raceManagerReference;

	[SerializeField]
	private DriveManager driveManager;

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private TutorialManager tutorialManager;

	[SerializeField]
	private float minTimeToShowInterstitial;

	[SerializeField]
	private float maxTimeToShowInterstitial;

	[SerializeField]
	private int numberOfLostsToShowInterstitial;

	[SerializeField]
	private float chanceToShowInterstitialBetweenLosts;

	[SerializeField]
	private GameObject labels;

	[SerializeField]
	private tk2dTextMesh scoreLabel;

	[SerializeField]
	private tk2dTextMesh hiScoreLabel;

	[SerializeField]
	private tk2dTextMesh raceScoreLabel;

	[SerializeField]
	private tk2dTextMesh coinsNumberLabel;

	[SerializeField]
	private CarsMenu carsMenu;

	[SerializeField]
	private Ranking rankingManager;

	[SerializeField]
	private SpriteRenderer musicButton;

	[SerializeField]
	private SpriteRenderer sfxButton;

	[SerializeField]
	private SpriteRenderer noSfxButton;

	[SerializeField]
	private Color offColor;

	[SerializeField]
	private GameObject pauseButton;

	[SerializeField]
	private GameObject pauseScreen;
	
	[SerializeField]
	private GameObject bragButton;

	#endregion

	#region Private Members

	/// <summary>
	/// Static, so the count belongs to the class rather than to one instance; it is only
	/// incremented, in Show.
	/// </summary>
	private static int currentLost = 0;
	private Race_Manager raceManager;
	private GameObject raceManagerGameObject;
	private int coinsNumber;

	[SerializeField]
	private int hoursToGiveCoin = 6;

	private bool firstTime = true;
	private bool isOpen;
	#endregion

	#region Public Members

	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
	}

	#endregion

	protected override void SubclassAwake()
	{		
		carsMenu.Init();
		coinsNumber = PlayerPrefs.GetInt("Coins",0);
		coinsNumberLabel.text = coinsNumber.ToString ();
		
		// Seeds the ad timestamp on first run, so the long.Parse in Show always finds a number.
		if(PlayerPrefs.GetString("LAST_ADS_TIME", String.Empty) == String.Empty)
		{
			PlayerPrefs.SetString("LAST_ADS_TIME", DateTime.Now.Ticks.ToString());
		}

		// Ranking.Init is passed as the SDK's init callback, so the ranking is loaded only once
		// Facebook has initialized.
		FB.Init(rankingManager.Init);
		// A Portuguese system language loads PT_BR; every other language loads OTHER.
		StringTable.LoadLanguage(Application.systemLanguage == SystemLanguage.Portuguese ? StringTable.PT_BR : StringTable.OTHER);
		StringTable.ReplaceTexts();
	}

	private void GiveCoins()
	{
		// A missing key yields the default "0", so the first call stores DateTime.Now.ToString()
		// (parsed back below with DateTime.Parse) and schedules a local notification
		// hoursToGiveCoin hours ahead.
		if (PlayerPrefs.GetString ("LastGiverPrizeTimeMilliseconds", "0") == "0") {
			PlayerPrefs.SetString ("LastGiverPrizeTimeMilliseconds", DateTime.Now.ToString());
			LocalNotifications.ShowNotification("You gained a coin!", "Touch here to redeem your free coin!", hoursToGiveCoin, 0, false);
		} else {
			DateTime lastTimeGivePrize = DateTime.Parse (PlayerPrefs.GetString ("LastGiverPrizeTimeMilliseconds"));
			
			TimeSpan timeSpan = DateTime.Now.Subtract (lastTimeGivePrize);
			// With hoursToGiveCoin at 6, a stored time of 08:00 qualifies from 14:00 on. The coin
			// itself is added only when the popup's button is clicked.
			if (timeSpan.TotalHours >= hoursToGiveCoin) {
				PlayerPrefs.SetString ("LastGiverPrizeTimeMilliseconds", DateTime.Now.ToString());
				MessagePopup.Instance.Show ("Congrats!", "You gained a coin! Comeback in 6 hours for more!", "YEAH!", OnClickGainedACoinPopup);

			}
		}
	}

	private void OnClickGainedACoinPopup()
	{
		LocalNotifications.ShowNotification("You gained a coin!", "Touch here to redeem your free coin!", hoursToGiveCoin, 0, false);
		// The coin goes straight into prefs, and Update re-reads "Coins" every frame, so the label
		// catches up without further calls.
		PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 1);
		MessagePopup.Instance.Hide(null);
	}

	public void Show()
	{	
		bragButton.SetActive(false);
		pauseButton.SetActive(false);
		pauseScreen.SetActive(false);
		// Restores normal speed in case the pause screen left timeScale at 0.
		Time.timeScale = 1.0f;
		
		isOpen = true;			
		tutorialManager.gameObject.SetActive(false);
		currentLost ++;
		
		// Inactive content means the player is returning from a race rather than reopening an open
		// menu; only then is the ad timer checked.
		if(!content.activeSelf)
		{
			raceScoreLabel.gameObject.SetActive(false);
			
			long lastTime = long.Parse(PlayerPrefs.GetString("LAST_ADS_TIME"));
			long ticks = DateTime.Now.Ticks;
			// Ticks are 100-nanosecond units, so dividing by TicksPerSecond gives whole seconds.
			// This keeps interstitials at least 120 seconds apart.
			long seconds = (ticks - lastTime) / TimeSpan.TicksPerSecond;

			if(seconds >= 120)
			{
				PlayerPrefs.SetString("LAST_ADS_TIME", ticks.ToString());
				// Invoke calls by method name after a random delay between the two serialized
				// bounds, so ShowInterstitial must keep that name.
				Invoke("ShowInterstitial", UnityEngine.Random.RandomRange(minTimeToShowInterstitial, maxTimeToShowInterstitial));
			}
		}
		
		labels.SetActive(true);
		raceScoreLabel.gameObject.SetActive(false);
		scoreLabel.text = Singleton<Score>.Instance.CurrentScore.ToString();
		
		var hiScore = 0;
		
		if(FB.IsLoggedIn)
		{
			// Logged-in players keep their best under a per-user key "Score-" plus the user id;
			// guests use plain "Score".
			hiScore = PlayerPrefs.GetInt("Score-" + FB.UserId, 0);
		}
		else
		{
			hiScore = PlayerPrefs.GetInt("Score", 0);	
		}
		
		// Keeps the best score from before this race for the rate-me check below.
		int oldScore = hiScore;
		if (Singleton<Score>.Instance.CurrentScore > hiScore)
		{	
			if(FB.IsLoggedIn)
			{
				// Existing ranking rows are destroyed before the post, so OnSendScore can rebuild
				// them from fresh data.
				rankingManager.DestroyRanking();
			}
			
			hiScore = Singleton<Score>.Instance.CurrentScore;

			if(FB.IsLoggedIn)
			{
				if(PlayerPrefs.HasKey("LastScore"))
				{
					PlayerPrefs.DeleteKey("LastScore");
				}
				
				// If a guest best exists, it becomes this user's LastScore and the guest key is
				// deleted, moving guest progress onto the account. Otherwise the user's previous
				// best becomes LastScore.
				if(PlayerPrefs.HasKey("Score"))
				{
					PlayerPrefs.SetInt("LastScore-" + FB.UserId, PlayerPrefs.GetInt("Score" , 0));
					PlayerPrefs.DeleteKey("Score");
				}
				else
				{
					PlayerPrefs.SetInt("LastScore-" + FB.UserId, PlayerPrefs.GetInt("Score-" + FB.UserId , 0));
				}
				
				PlayerPrefs.SetInt("Score-" + FB.UserId, Singleton<Score>.Instance.CurrentScore);
			}
			else
			{
				PlayerPrefs.SetInt("LastScore", PlayerPrefs.GetInt("Score", 0));				
				PlayerPrefs.SetInt ("Score", Singleton<Score>.Instance.CurrentScore);
			}			
			
			PlayerPrefs.Save();

			if(FB.IsLoggedIn)
			{
				Dictionary<string, string> scoreData = new Dictionary<string, string>();
				scoreData.Add("score", hiScore.ToString());
				
				// The ranking is blocked, with its loading animation showing, until OnSendScore
				// unblocks it.
				FB.API("me/scores", HttpMethod.POST, OnSendScore, scoreData);
				rankingManager.Block();
			}
		}
		
		hiScoreLabel.text = hiScore.ToString();
		hiScoreLabel.Commit();

		// Shows only while the prefs flag keeps its default of 1, the best is at least 3, and it
		// just rose by 2 or more. For example, an old best of 4 and a new one of 7 shows it; a new
		// best of 5 does not; no new best gives a difference of 0.
		if(PlayerPrefs.GetInt("ShouldShowRateMePopup", 1) == 1 && hiScore >= 3 && Mathf.Abs(oldScore - hiScore) >= 2)
		{
			RateMePopup.Instance.Show();
		}

		content.SetActive(true);
		Destroy(raceManagerGameObject);
		// A fresh copy of the reference Race_Manager is made each time and kept inactive until
		// OnClickPlay activates it.
		raceManagerGameObject = (GameObject)GameObject.Instantiate(raceManagerReference.gameObject);
		raceManager = raceManagerGameObject.GetComponent<Race_Manager>();
		raceManager.gameObject.SetActive(false);
		// Strips Unity's "(Clone)" suffix so the copy carries the reference object's name.
		raceManager.name = raceManager.name.Replace("(Clone)", string.Empty);
		
		UpdateAudioButtons();
		GiveCoins ();
	}
	
	void Update()
	{
		coinsNumber = PlayerPrefs.GetInt("Coins");
		coinsNumberLabel.text = coinsNumber.ToString ();
		
		// Escape toggles the pause screen only while the menu content is hidden, that is, during a
		// race.
		if(!content.activeSelf)
		{
			if (Input.GetKeyUp("escape")) 
			{
				if(PauseScreen.Instance.IsVisible)
				{
					PauseScreen.Instance.Exit();
				}
				else
				{
					PauseScreen.Instance.Show();	
				}
			}
		}
	}
	
	public void OnClickPlay()
	{		
		isOpen = false;
		
		// Relies on Show having created raceManager. All three users get the same clone before the
		// road tiles are reset.
		carsMenu.RaceManager = raceManager;
		driveManager.RaceManager = raceManager;
		
		RoadTileManager.Instance.RaceManager = raceManager;
				
		RoadTileManager.Instance.Reset();
		
		if(!raceManager.gameObject.activeSelf)
		{
			raceManager.gameObject.SetActive(true);
		}
		
		if(!driveManager.gameObject.activeSelf)
		{
			driveManager.gameObject.SetActive(true);
		}
		
		// The selected car is written into the first AI racer prefab slot; this is how the car
		// menu's choice reaches the race.
		raceManager.GetComponent<Race_Manager>().AIRacerPrefab[0] = carsMenu.carList[carsMenu.pressedButtonIndex];
		
		content.SetActive(false);
		raceScoreLabel.gameObject.SetActive(true);
		driveManager.Respawn();

		tutorialManager.gameObject.SetActive (true);
		pauseButton.SetActive(true);
	}
	
	private void OnClickShare()
	{
		AndroidShare.ShareText("Eat dust", "I'm the first in my ranking! https://play.google.com/store/apps/details?id=com.example.racinggame", "Show who's the best!");
	}

	private void OnSendScore(FBResult result)
	{
		// On success, rows are rebuilt from fresh scores. Unblock must come before Init, because
		// Init returns early while blocked. Unblock runs after a failure too, so a failed post
		// only hides the loading animation.
		if(string.IsNullOrEmpty(result.Error))
		{
			rankingManager.DestroyRanking();
			rankingManager.Unblock();
			rankingManager.Init();
		}
		rankingManager.Unblock();
	}

	/// <summary>
	/// Music state is shown by tinting its single button, while SFX swaps between two buttons. Both
	/// default to on when their prefs keys are missing.
	/// </summary>
	private void UpdateAudioButtons()
	{
		if(PlayerPrefs.GetInt("Music", 1) == 1)
		{
			musicButton.color = Color.white;
			AudioController.SetCategoryVolume("BGM", 1f);
		}
		else
		{
			musicButton.color = offColor;
			AudioController.SetCategoryVolume("BGM", 0f);
		}
		
		if(PlayerPrefs.GetInt("Sfx", 1) == 1)
		{
			sfxButton.gameObject.SetActive(true);
			noSfxButton.gameObject.SetActive(false);
			AudioController.SetCategoryVolume("SFX", 1f);
		}
		else
		{
			sfxButton.gameObject.SetActive(false);
			noSfxButton.gameObject.SetActive(true);
			AudioController.SetCategoryVolume("SFX", 0f);
		}
	}
	
	private void ToggleMusic()
	{
		if(PlayerPrefs.GetInt("Music", 1) == 1)
		{
			PlayerPrefs.SetInt("Music", 0);
			AudioController.SetCategoryVolume("BGM", 0f);
		}
		else
		{
			PlayerPrefs.SetInt("Music", 1);
			AudioController.SetCategoryVolume("BGM", 1f);
		}
		
		UpdateAudioButtons();
	}
	
	private void ToggleSfx()
	{
		if(PlayerPrefs.GetInt("Sfx", 1) == 1)
		{
			PlayerPrefs.SetInt("Sfx", 0);
			AudioController.SetCategoryVolume("SFX", 0f);
		}
		else
		{
			PlayerPrefs.SetInt("Sfx", 1);
			AudioController.SetCategoryVolume("SFX", 1f);
		}
		
		UpdateAudioButtons();
	}

	private void ShowInterstitial()
	{
		AdsManager.Instance.ShowInterstitial();
	}

	public void ShowBragButton(bool show)
	{
		bragButton.SetActive(show);
	}
}
