// Stand-in for the ad services (Unity Ads' Advertisement and AdMob's InterstitialAd): nothing is
// shown; a rewarded video ends Finished unless a test sets another result, an interstitial loads
// unless a test makes it fail, and closes as soon as it is shown.
using System;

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
		public static bool IsReady(string placementId) { return ready; }
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement: showed " + placementId + ", " + nextResult);
			options?.resultCallback?.Invoke(nextResult);
		}
	}
}

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs { }
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string id) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}
	public class InterstitialAd
	{
		public static bool failLoads;
		public static int shownCount;
		bool loaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request)
		{
			if (failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
			else loaded = true;
		}
		public bool IsLoaded() { return loaded; }
		public void Destroy() { loaded = false; }
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			shownCount++;
			UnityEngine.Debug.Log("InterstitialAd: shown");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
