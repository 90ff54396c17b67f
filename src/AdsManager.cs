/*
 * Keeps one interstitial ad preloaded through GoogleMobileAd and shows it on request only after
 * the load event has marked it ready. Closing an ad clears the flag and starts loading the next
 * one.
 */
using UnityEngine;

public class AdsManager : Singleton<AdsManager>
{
	private bool IsInterstisialsAdReady = false;

	void Start()
	{
		GoogleMobileAd.Init();
		GoogleMobileAd.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
		GoogleMobileAd.addEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
		GoogleMobileAd.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
		
		GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
		
		GoogleMobileAd.LoadInterstitialAd();
	}

	void OnInterstisialsLoaded()
	{
		IsInterstisialsAdReady = true;
	}
	
	void OnInterstisialsOpen()
	{
		IsInterstisialsAdReady = false;
	}

	void OnInterstisialsClosed()
	{
		IsInterstisialsAdReady = false;

		GoogleMobileAd.LoadInterstitialAd();
	}

	void OnInterstitialLoaded()
	{
		Debug.Log("OnInterstitialLoaded catched with C# Actions usage");
	}

	public void ShowInterstitial()
	{
		if(IsInterstisialsAdReady)
		{
			// The flag is cleared before showing, so repeat calls do nothing until the next load
			// event sets it again.
			IsInterstisialsAdReady = false;
			GoogleMobileAd.ShowInterstitialAd();
		}
	}
}
