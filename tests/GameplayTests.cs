/*
 * End-to-end checks of the game's menu, race, scoring, respawn, pause, tutorial, free-coin, shop,
 * audio and popup flows, driven through helpers inherited from SceneTest. Each test begins with
 * Load, whose arguments take the PlayerPrefs key=value form. It then passes step strings such as
 * click, wait, hold, touch, press and tap to Do or Race. The assertions check the screen text
 * those return, PlayerPrefs, scene objects found by name and the captured output.
 */
using System;
using System.Globalization;
using System.Linq;
using RacingGameKit;
using RacingGameKit.RGKCar;
using RacingGameKit.Racers;
using UnityEngine;
using Xunit;

public class GameplayTests : SceneTest
{
	[Fact]
	public void StartShowsTheMenuWithSavedValues()
	{
		// With Score=12 saved, the menu shows it as BestScore while LastScore stays 0; Music=0 and
		// Sfx=0 show as a gray Music sprite and the Sound off label.
		var screen = Load("Coins=7", "Score=12", "Music=0", "Sfx=0");
		Assert.Contains("Coins: 7 |", screen);
		Assert.Contains("LastScore: 0 |", screen);
		Assert.Contains("BestScore: 12 |", screen);
		// Buggy is owned from the start, so its pref reads 1 and only Truck shows a price, 50
		// coins.
		Assert.Contains("CarName: Buggy | CarName: Truck | CarValue: 50 coins | Music", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("Buggy"));
		Assert.Contains("NoSfx: Sound off", screen);
		Assert.DoesNotContain("Sound on", screen);
		Assert.Equal(Color.gray, Get<SpriteRenderer>("Music").color);
		Assert.Contains("_dyn_play: Jugar", screen);
		Assert.Contains("Analytics: started", output.ToString());
		Assert.Contains("Ads: initialised\nAds: interstitial loaded", output.ToString());
	}

	[Fact]
	public void PlayLaysTheRoadAndSpawnsTheCar()
	{
		Load();
		var screen = Do("click Play", "wait 0.1");
		Assert.Contains("PauseButton: II | RaceScore: 0 | Tutorial1:", screen);
		Assert.DoesNotContain("_dyn_play", screen);
		Assert.Contains("car (21.0, 0.0,", screen);
		var road = RoadTileManager.Instance;
		Assert.Equal("000InitialTile", road.onUseRoadtileList[0].name);
		Assert.Equal(0, road.onUseRoadtileList[0].transform.position.z);
		Assert.InRange(road.onUseRoadtileList.Last().frontFit.position.z, 900, 1000);
		// The first tile sits at z 0, the road laid ahead ends between z 900 and 1000, and the
		// last water tile is at z 2000.
		Assert.Equal(2000, road.onUseWatertileList.Last().transform.position.z);
	}

	[Fact]
	public void KeysAndTouchesSteerAndTheCameraFollows()
	{
		Load();
		Race("hold A 0.2");
		var waypoint = GameObject.Find("Waypoint2").transform;
		// Waypoint2's x traced: 11 after holding A for 0.2 s, 26 after a touch at x 900 of the
		// 1080-wide screen, 21 after a touch at x 100 and a one-second wait; 21 is also the car's
		// spawn x.
		Assert.Equal(11, waypoint.position.x, 3);
		Do("touch 900 0.3");
		Assert.Equal(26, waypoint.position.x, 3);
		Do("touch 100 0.1", "wait 1");
		Assert.Equal(21, waypoint.position.x, 3);
		var car = Car().transform.position;
		// The camera keeps x 21, 10 units above the car and 10 further along z; after Return
		// switches it to Stationary, it ends up behind the car.
		Assert.Equal(new Vector3(21, car.y + 10, car.z + 10).ToString(), GameObject.Find("MainCamera").transform.position.ToString());
		Do("press Return", "wait 1");
		Assert.Equal(Race_Camera.Race_Camera_Style.Stationary, Get<Race_Camera>("MainCamera").cameraStyle);
		Assert.True(GameObject.Find("MainCamera").transform.position.z < Car().transform.position.z);
	}

	[Fact]
	public void TheRoadMovesAheadOfTheCar()
	{
		Load();
		Race("wait 25");
		var road = RoadTileManager.Instance;
		float carZ = Car().transform.position.z;
		// After 25 s the road's front is 880 to 1000 units ahead of the car, and tile 1's front is
		// no more than 100 behind it.
		Assert.InRange(road.onUseRoadtileList.Last().frontFit.position.z, carZ + 880, carZ + 1000);
		Assert.True(road.onUseRoadtileList[1].frontFit.position.z >= carZ - 100);
		Assert.Equal(road.onUseRoadtileList[1].backFit.position.z, road.onUseRoadtileList[0].frontFit.position.z);
		Assert.Same(road.onUseRoadtileList[0].backFit, Car().GetComponent<CarRespawner>().carRespawnPosition);
		// Tiles in use plus those left in the private tileList field add up to 14 here.
		Assert.Equal(14, road.onUseRoadtileList.Count + ((System.Collections.IList)Host.Field(road, "tileList")).Count);
		Assert.InRange(road.onUseWatertileList[0].transform.position.z, carZ - 1100, carZ);
		Assert.True(road.onUseWatertileList.Last().transform.position.z >= carZ + 1900);
	}

	[Fact]
	public void EachCrossedTileScoresButTutorialTilesDoNot()
	{
		Load();
		// No score after 0.8 s or 1 s, since the first tiles crossed are tutorial ones; by 5 s it
		// is 2.
		Assert.Contains("RaceScore: 0 |", Race("wait 0.8"));
		Assert.Contains("RaceScore: 0 |", Do("wait 0.2"));
		Assert.Contains("RaceScore: 2 |", Do("wait 4"));
		Fall();
		Do("click Play");
		Assert.All(RoadTileManager.Instance.onUseRoadtileList, t => Assert.False(t.hasBeenCrossed));
	}

	[Fact]
	public void AStuckCarIsPutBackOnTheRespawnPoint()
	{
		Load();
		Race("wait 3");
		var car = Car();
		// Cutting speed to 4 after 3 s leaves the car stuck: 1.9 s later it is still past z 100,
		// and 0.2 s after that it is back at z -50 to -49 with its AI and engine on.
		car.GetComponent<RGK_Racer_Pro_AI>().speed = 4;
		Do("wait 1.9");
		Assert.True(car.transform.position.z > 100);
		Do("wait 0.2");
		Assert.InRange(car.transform.position.z, -50, -49);
		Assert.Same(RoadTileManager.Instance.GetRespawnTransform(), car.GetComponent<CarRespawner>().carRespawnPosition);
		Assert.True(car.GetComponent<RGK_Racer_Pro_AI>().enabled && car.GetComponent<RGKCar_Engine>().enabled);
	}

	[Fact]
	public void FallingIntoTheWaterEndsTheRace()
	{
		Load("Score=1");
		// Score=1 is the saved best; the fall after 7.5 s of racing scores 3, which shows as both
		// LastScore and BestScore and goes into the Score pref, while the LastScore pref reads 1.
		var screen = Race("wait 7.5");
		var car = Car();
		screen = Fall();
		Assert.Contains("LastScore: 3 |", screen);
		Assert.Contains("BestScore: 3 |", screen);
		Assert.Equal(3, PlayerPrefs.GetInt("Score"));
		Assert.Equal(1, PlayerPrefs.GetInt("LastScore"));
		Assert.False(car.GetComponent<RGK_Racer_Pro_AI>().enabled || car.GetComponent<RGKCar_Engine>().enabled || car.GetComponentsInChildren<RGKCar_Wheel>()[0].enabled);
		Assert.Contains("_dyn_rate_title", Do("wait 0.5"));
		Assert.True(car.GetComponent<CarRespawner>().hasCollided);
		// Answering No to the rate popup and playing again removes the old car, resets the score
		// and spawns a new car at (21, 0, 5).
		screen = Do("click No", "click Play", "wait 0.1");
		Assert.True(car == null);
		Assert.Contains("RaceScore: 0 |", screen);
		Assert.Contains("car (21.0, 0.0, 5.0)", screen);
		Assert.DoesNotContain("_dyn_play", Do("wait 0.5"));
		Fall();
		Assert.All(Car().GetComponentsInChildren<RGKCar_Wheel>(), w => Assert.False(w.enabled));
	}

	[Fact]
	public void EscapePausesAndResumesARaceOnly()
	{
		Load();
		Assert.DoesNotContain("_dyn_paused", Do("press escape"));
		Race("wait 1");
		Assert.Contains("_dyn_paused: Pausa | Resume: Resume", Do("press escape"));
		var z = Car().transform.position.z;
		Do("wait 1");
		// While paused, timeScale is 0, so the car's z is unchanged after a one-second wait.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(z, Car().transform.position.z);
		Assert.DoesNotContain("_dyn_paused", Do("press escape"));
		Assert.True(Do("wait 1") != null && Car().transform.position.z > z + 40);
	}

	[Fact]
	public void TapsWalkThroughTheTutorial()
	{
		Load();
		Assert.Contains("Tutorial1", Do("click Play"));
		// isTutorial is private and is read through Host.Field; three taps step through Tutorial2
		// and Tutorial3 and then end the tutorial.
		Assert.True((bool)Host.Field(RoadTileManager.Instance, "isTutorial"));
		Assert.Contains("Tutorial2", Do("tap"));
		Assert.Contains("Tutorial3", Do("tap"));
		Assert.DoesNotContain("Tutorial", Do("tap"));
		Assert.False((bool)Host.Field(RoadTileManager.Instance, "isTutorial"));
	}

	[Fact]
	public void AFreeCoinComesAfterTheWait()
	{
		Load();
		Assert.Contains("Notification in 6 h: You gained a coin!", output.ToString());
		Assert.NotEqual("0", PlayerPrefs.GetString("LastGiverPrizeTimeMilliseconds", "0"));
		// A prize time saved 7 h ago is past the 6 h wait, so the Congrats popup appears and
		// collecting it raises coins from 2 to 3; the output then holds one 6 h notification per
		// Load.
		Load("Coins=2", "LastGiverPrizeTimeMilliseconds=" + DateTime.Now.AddHours(-7));
		Assert.Contains("Title: Congrats!", Do("wait 0.5"));
		Assert.Contains("Coins: 3 |", Do("click PopupButton1", "wait 0.5"));
		Assert.Equal(2, output.ToString().Split("Notification in 6 h").Length - 1);
	}

	[Fact]
	public void CarsArePickedAndBought()
	{
		Load("Coins=60");
		// With 60 coins, buying the 50-coin Truck leaves 10, hides its price and sets the Truck
		// pref to 1; clicking it again presses its button and grays the Buggy one.
		Assert.Contains("Title: Buy new car", Do("click CarButton(Clone) 2", "wait 0.5"));
		var screen = Do("click PopupButton2", "wait 0.5");
		Assert.Contains("Coins: 10 |", screen);
		Assert.DoesNotContain("CarValue", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("Truck"));
		Do("click CarButton(Clone) 2", "wait 0.1");
		var buttons = UnityEngine.Object.FindObjectsOfType(typeof(CarButton)).Cast<CarButton>().ToList();
		Assert.False(buttons[0].IsPressed);
		Assert.True(buttons[1].IsPressed);
		Assert.Equal(Color.gray, buttons[0].GetComponent<tk2dSprite>().color);
		Do("click Play", "wait 0.1");
		Assert.NotNull(GameObject.Find("Truck(Clone)"));
	}

	[Fact]
	public void AudioTogglesAreSavedAndFollowed()
	{
		Load();
		Do("click Music");
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.Equal(Color.gray, Get<SpriteRenderer>("Music").color);
		Assert.Equal(0, AudioController.GetCategoryVolume("BGM"));
		Assert.Contains("NoSfx: Sound off", Do("click Sfx"));
		Assert.Equal(0, PlayerPrefs.GetInt("Sfx"));
		Race("wait 0.1");
		Assert.False(Car().GetComponent<RGKCar_CarAudioAdvanced>().enabled);
		Assert.Contains("Engine audio stopped", output.ToString());
		Do("hold A 1.5", "wait 0.5", "click NoSfx", "wait 0.1");
		Assert.True(Car().GetComponent<RGKCar_CarAudioAdvanced>().enabled);
	}

	[Fact]
	public void RateMeStarsAndYesOpenTheStore()
	{
		Load();
		RateMePopup.Instance.Show();
		Do("wait 0.5");
		// The rate popup opens with 3 lit stars; clicking Star 5 lights all 5.
		Assert.Equal(3, GameObject.FindObjectsOfType(typeof(SpriteRenderer)).Count(s => s.name == "StarOn"));
		Do("click Star 5");
		Assert.Equal(5, GameObject.FindObjectsOfType(typeof(SpriteRenderer)).Count(s => s.name == "StarOn"));
		Assert.DoesNotContain("_dyn_rate_title", Do("click Yes", "wait 0.5"));
		Assert.Contains("Open URL market://details?id=", output.ToString());
		Assert.Equal(0, PlayerPrefs.GetInt("ShouldShowRateMePopup"));
	}

	[Fact]
	public void MessagePopupButtonsRunTheirCallbacks()
	{
		Load();
		string clicked = null;
		MessagePopup.Instance.Show("Note", "Done", "Ok", () => clicked = "ok");
		// An Escape sent right after Show leaves the callback unrun; after 0.5 s the one-button
		// popup shows no Button2Text, and a second Escape runs the callback.
		Do("press escape");
		Assert.Null(clicked);
		Assert.DoesNotContain("Button2Text", Do("wait 0.5"));
		Do("press escape");
		Assert.Equal("ok", clicked);
		MessagePopup.Instance.Show("Question", "Sure?", "One", "Two", () => clicked = "one", () => clicked = "two");
		Assert.Contains("Title: Question | Message: Sure? | Button1Text: One | Button2Text: Two", Do("wait 0.5"));
		Do("click PopupButton2");
		Assert.Equal("two", clicked);
	}
}
