/*
 * Drives the loaded game through text commands to check the Facebook ranking, score posting,
 * bragging, the friend board on the road, localised labels and interstitial ads. Each test seeds
 * PlayerPrefs and friends, runs clicks, waits and races, then checks the returned screen text, the
 * captured console output, PlayerPrefs or scene objects.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests : SceneTest
{
	[Fact]
	public void FacebookLoginShowsTheRankingBestFirst()
	{
		Load();
		// Each friend command gives an id, a name and a score, so the ranking expected below
		// orders Ann 10, Player 4, Bob 1 by score, highest first.
		Do("friend 2000 Ann 10", "friend 3000 Bob 1", "friend 1000 Player 4");
		// No ranking row exists until the login click.
		Assert.False(GameObject.Find("RankingContent") != null);
		var screen = Do("click Facebook", "wait 0.1");
		Assert.Contains("Facebook: logged in as Player", output.ToString());
		Assert.Contains("Position: 1 | Name: Ann | RowScore: 10 | Position: 2 | Name: Player | RowScore: 4 | Mine: < | Position: 3 | Name: Bob | RowScore: 1 |", screen);
		Assert.Equal(2f / 3, Get<tk2dUIScrollableArea>("RankingArea").Value, 3);
		Assert.NotNull(GameObject.Find("Picture").GetComponent<Renderer>().material.mainTexture);
		// Player is second here, so no Brag button; BragSharesTheFirstPlace shows it once Player
		// leads.
		Assert.DoesNotContain("Brag", screen);
	}

	[Fact]
	public void ANewBestIsPostedAndTheRankingRebuilt()
	{
		// An unkeyed Score of 1 is stored before login; after the race it is expected under per-id
		// keys and the plain key removed.
		Load("Score=1");
		Do("friend 2000 Ann 10", "click Facebook", "wait 0.1");
		Race("wait 5");
		var screen = Do("hold A 0.5");
		while (!MenuScreen.Instance.IsOpen) screen = Do("wait 0.02");
		// Right after the menu opens, the ranking is still reloading and shows no rows.
		Assert.Contains("Loading: Loading...", screen);
		Assert.DoesNotContain("Position:", screen);
		Assert.Equal(2, PlayerPrefs.GetInt("Score-1000"));
		Assert.Equal(1, PlayerPrefs.GetInt("LastScore-1000"));
		Assert.False(PlayerPrefs.HasKey("Score"));
		Assert.Contains("Facebook: posted score 2", output.ToString());
		screen = Do("wait 0.1");
		Assert.DoesNotContain("Loading", screen);
		Assert.Contains("Position: 2 | Name: Player | RowScore: 2 | Mine: <", screen);
	}

	[Fact]
	public void BragSharesTheFirstPlace()
	{
		Load();
		Do("friend 1000 Player 20", "friend 2000 Ann 10");
		Assert.Contains("Brag: Brag", Do("click Facebook", "wait 0.1"));
		Do("click Brag");
		Assert.Contains("Share: I'm the first in my ranking!", output.ToString());
	}

	[Fact]
	public void TheFriendJustAheadAppearsOnTheRoad()
	{
		Load();
		// Ann's 3 is the score just above Player's 1, so her board, not Bob's, is expected.
		Do("friend 2000 Ann 3", "friend 3000 Bob 9", "friend 1000 Player 1", "click Facebook", "wait 0.1");
		Race("wait 2.7");
		Assert.Null(GameObject.Find("FriendBoard(Clone)"));
		Do("wait 0.3");
		var board = GameObject.Find("FriendBoard(Clone)").transform;
		// Compared as strings so the check follows Vector3's rounded formatting, not exact floats.
		Assert.Equal(new Vector3(21, 3.5f, 440).ToString(), board.position.ToString());
		Assert.Equal("2000", board.GetComponentsInChildren<RankingItem>()[0].FacebookId);
		Do("wait 9");
		Assert.Null(GameObject.Find("FriendBoard(Clone)"));
	}

	[Fact]
	public void LabelsTakeTheSystemLanguageTable()
	{
		var culture = CultureInfo.CurrentCulture;
		// Switching the culture selects the pt-BR table; the finally restores it for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
		try
		{
			Assert.Contains("_dyn_coins: Moedas | Coins: 0 | _dyn_last: Última | LastScore: 0 | _dyn_best: Recorde | BestScore: 0 | _dyn_play: Jogar", Load());
		}
		finally { CultureInfo.CurrentCulture = culture; }
		// A missing key comes back as the key with a leading #.
		Assert.Equal("#nokey", StringTable.GetText("nokey"));
	}

	[Fact]
	public void AnInterstitialIsShownAfterARaceAndTheNextLoaded()
	{
		Load("LAST_ADS_TIME=0");
		Race("wait 2");
		Fall();
		Assert.DoesNotContain("Ads: interstitial shown", output.ToString());
		// The ad isn't shown at the fall itself, yet the stored time has already changed from 0.
		Assert.NotEqual("0", PlayerPrefs.GetString("LAST_ADS_TIME"));
		Do("wait 3");
		// One known log line is removed before checking that the show and the next load are the
		// last output.
		Assert.EndsWith("Ads: interstitial shown\nAds: interstitial loaded\n", output.ToString().Replace("OnInterstitialLoaded catched with C# Actions usage\n", ""));
		Do("click Play", "wait 1", "hold A 1.5", "wait 4");
		// A second race within the same run adds no further show.
		Assert.Single(output.ToString().Split('\n'), l => l == "Ads: interstitial shown");
	}
}
