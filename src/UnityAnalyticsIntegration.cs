/*
 * Starts the Unity Analytics SDK with a project id when the component starts.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour
{	
	void Start()
	{
		// Initialize Unity Analytics SDK.
		UnityAnalytics.StartSDK("YOUR_UNITY_PROJECT_ID");
	}
}
