// Stand-in for the ad services (Unity Ads' Advertisement and AdMob's InterstitialAd): nothing is
// shown; a rewarded video ends Finished unless a test sets another result, an interstitial loads
// unless a test makes it fail, and closes as soon as it is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions { public Action<ShowResult> resultCallback; }
	public static class Advertisement
	{
		public static string gameId = "stand-in";
		public static bool isInitialized = true;
		public static bool isSupported = true;
		public static bool ready = true;
		public static ShowResult nextResult = ShowResult.Finished;
		public static int shownCount;
		public static bool IsReady(string placementId) { return ready; }
		public static void Show(string placementId, ShowOptions options)
		{
			shownCount++;
			Debug.Log("Advertisement: showed " + placementId + ", " + nextResult);
			options?.resultCallback?.Invoke(nextResult);
		}
	}
}

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
	public class AdRequest
	{
		public readonly List<string> testDevices = new List<string>();
		public class Builder
		{
			readonly AdRequest request = new AdRequest();
			public Builder AddTestDevice(string id) { request.testDevices.Add(id); return this; }
			public AdRequest Build() { return request; }
		}
	}
	public class InterstitialAd
	{
		public static bool failLoads;
		public static int shownCount;
		bool loaded;
		public readonly string adUnitId;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request)
		{
			if (failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
			else loaded = true;
		}
		public bool IsLoaded() { return loaded; }
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			shownCount++;
			UnityEngine.Debug.Log("InterstitialAd: shown");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
		public void Destroy() { loaded = false; }
	}
}
