/*
 * Decides when to show a Google Mobile Ads interstitial and keeps one loaded between shows. Awake
 * restores the battle counter and last show time from PlayerPrefs, then requests the first ad;
 * closing an ad requests the next one, and a failed load retries after 30 seconds. Callers report
 * each battle through BattleFinished and call ShowInterstitialIfNeeded where an ad may appear.
 * Setting either the counter or the show time property writes it back to PlayerPrefs.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System;

public class AdManager : MonoBehaviour
{
	public int minBattlesCountBetweenAds = 5;
	public int maxBattlesCountBetweenAds = 8;
	public int minutesBetweenAds = 5;
	
	public bool showAds = true;

	private InterstitialAd _interstitial;
	public string interstitialIosUnitId;
	public string interstitialAndroidUnitId;

	private int _battlesCountBetweenAds;
	
	public string[] testDevices;

	private int _battleIndex;
	private int battleIndex
	{
		get { return _battleIndex; }
		set
		{
			_battleIndex = value;
			PlayerPrefs.SetInt("ad_battle_index", _battleIndex);
		}
	}
	
	private DateTime _lastShowTime = DateTime.Now;
	private DateTime lastShowTime
	{
		get { return _lastShowTime; }
		set
		{
			_lastShowTime = value;
			// PlayerPrefs has no 64-bit setter, so the ToBinary value is stored as text and parsed
			// back with FromBinary in Awake.
			PlayerPrefs.SetString("ad_showed_time", _lastShowTime.ToBinary().ToString());
		}
	}

	public bool isInterstitialAvailable { get { return _interstitial != null && _interstitial.IsLoaded(); } }

	void Awake()
	{
		// GetInt returns 0 when the key is absent, so a first run starts counting from zero.
		_battleIndex = PlayerPrefs.GetInt("ad_battle_index");
		
		string time = PlayerPrefs.GetString("ad_showed_time");
		// A missing or unparsable saved time falls back to now, so the time rule cannot fire until
		// minutesBetweenAds have passed.
		_lastShowTime = DateTime.Now;
		if (!string.IsNullOrEmpty(time))
		{
			try
			{
				_lastShowTime = DateTime.FromBinary(Convert.ToInt64(time));
			}
			catch (Exception)
			{
				//nothing to do
			}
		}

		RequestInterstitial();
	}


	private void RequestInterstitial()
	{
		string adUnitId = null;
		
		adUnitId = interstitialAndroidUnitId;

		// Without a unit id no ad is ever created, so isInterstitialAvailable stays false and
		// nothing is shown.
		if (string.IsNullOrEmpty(adUnitId))
		{
			return;
		}
		
		// The previous ad, shown or failed, is released before its replacement is made.
		if (_interstitial != null)
		{
			_interstitial.Destroy();
		}
		_interstitial = new InterstitialAd(adUnitId);

		// Create an empty ad request
		var requestBuilder = new AdRequest.Builder();

		if (testDevices != null)
		{
			foreach (string s in testDevices)
			{
				requestBuilder.AddTestDevice(s);
			}
		}

		AdRequest request = requestBuilder.Build();

		// Register for ad events
		_interstitial.OnAdFailedToLoad += OnFailedLoadInterstitial;
		_interstitial.OnAdClosed += OnAdClosed;

		// Load the interstitial with the request
		_interstitial.LoadAd(request);
	}

	private void OnAdClosed(object sender, EventArgs e)
	{
		RequestInterstitial();
	}

	private void OnFailedLoadInterstitial(object sender, AdFailedToLoadEventArgs e)
	{
		// Invoke finds the method by its name string, so renaming RequestInterstitial silently
		// stops the retry.
		Invoke("RequestInterstitial", 30.0f);
	}

	public void ShowInterstitialIfNeeded()
	{
		if (_battlesCountBetweenAds == 0)
		{
			// Integer Random.Range excludes its upper bound, hence the +1; with 5 and 8 the
			// threshold is 5, 6, 7 or 8. Zero means no threshold has been drawn yet this session.
			_battlesCountBetweenAds = UnityEngine.Random.Range(minBattlesCountBetweenAds, maxBattlesCountBetweenAds + 1);
		}

		if (showAds)
		{
			if (!Engine.inst.playerDataManager.removeAdsProductBought)
			{
				if (isInterstitialAvailable)
				{
					// Either rule is enough: with defaults, 2 battles but 6 minutes since the last
					// show still shows an ad.
					if (battleIndex >= _battlesCountBetweenAds || DateTime.Now >= _lastShowTime.AddMinutes(minutesBetweenAds))
					{
						// Counter, threshold and time are reset and saved before Show, so the next
						// cycle starts fresh even if the app stops during the ad.
						battleIndex = 0;
						_battlesCountBetweenAds = UnityEngine.Random.Range(minBattlesCountBetweenAds, maxBattlesCountBetweenAds + 1);
						lastShowTime = DateTime.Now;
						_interstitial.Show();
					}
				}
			}
		}
	}

	public void BattleFinished()
	{
		battleIndex++;
	}
}
