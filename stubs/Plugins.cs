// Stand-ins for the device and service plug-ins: AudioController (a replacement keeping category volumes),
// LocalNotifications, AndroidShare, GoogleMobileAd and Unity Analytics. They print what a device or
// service would do. Not the plug-ins.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
	public static float GetCategoryVolume(string category) { return volumes.ContainsKey(category) ? volumes[category] : 1f; }
	public static void SetCategoryVolume(string category, float volume) { volumes[category] = volume; }
}

public static class LocalNotifications
{
	public static void ShowNotification(string title, string message, int hours, int minutes, bool sound)
	{
		Debug.Log("Notification in " + hours + " h: " + title + " - " + message);
	}
}

public static class AndroidShare
{
	public static void ShareText(string subject, string text, string chooserTitle) { Debug.Log("Share: " + text); }
}

/// <summary>Load answers "loaded" through its listeners and event; show answers "opened" then "closed".</summary>
public static class GoogleMobileAd
{
	static readonly Dictionary<string, Action> listeners = new Dictionary<string, Action>();
	public static event Action OnInterstitialLoaded;

	public static void Init()
	{
		Application.quitting -= Clear;
		Application.quitting += Clear;
		Debug.Log("Ads: initialised");
	}

	static void Clear() { listeners.Clear(); OnInterstitialLoaded = null; }

	public static void addEventListener(string eventName, Action handler)
	{
		listeners[eventName] = listeners.ContainsKey(eventName) ? listeners[eventName] + handler : handler;
	}

	static void Dispatch(string eventName) { if (listeners.ContainsKey(eventName)) listeners[eventName](); }

	public static void LoadInterstitialAd()
	{
		Debug.Log("Ads: interstitial loaded");
		Dispatch("on_interstitial_ad_loaded");
		if (OnInterstitialLoaded != null) OnInterstitialLoaded();
	}

	public static void ShowInterstitialAd()
	{
		Debug.Log("Ads: interstitial shown");
		Dispatch("on_interstitial_ad_opened");
		Dispatch("on_interstitial_ad_closed");
	}
}

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		public static void StartSDK(string projectId) { Debug.Log("Analytics: started for " + projectId); }
	}
}
