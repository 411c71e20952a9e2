/*
 * Walks the menus and dialogs: boot from saved PlayerPrefs, the welcome screen, pause and resume,
 * boosts, the shop, characters and options. Open switches ScreenManager straight to a named state
 * and waits 0.1 s, while Scene.Click fails the test when no active button of that name is found.
 * Purchases fail unless UnityPurchasing.PayForTest pays for the product, which lets the tests
 * check both outcomes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using Xunit;

[Collection("Engine")]
public class ScreenTests
{
	static void Open(string state) { Scene.UI.GetComponent<ScreenManager>().ShowStateWithName(state); Commands.Wait(0.1f); }

	[Fact]
	public void BootRestoresThePlayerDataAndKeepsTheEngineAcrossReloads()
	{
		Scene.Start(before: () =>
		{
			// These prefs are written before boot, so the values asserted below show what the
			// player data manager restores.
			PlayerPrefs.SetInt("coins", 120); PlayerPrefs.SetInt("highscore", 50); PlayerPrefs.SetInt("booster_upgrade_shield", 2);
			PlayerPrefs.SetInt("double_coins", 1); PlayerPrefs.SetInt("remove_ads", 1); PlayerPrefs.SetInt("muted", 1);
		});
		var engine = Engine.inst;
		Assert.Equal("Engine", engine.name);
		Assert.Equal(Application.bundleIdentifier, engine.GetComponent<GoogleAnalyticsV3>().bundleIdentifier);
		Assert.Equal(120, Scene.Data.coins);
		Assert.Equal("120", Scene.UI.coinsLabel.text);
		Assert.Equal(50, Scene.Data.highscore);
		Assert.Equal(2, Scene.Data.shieldBooster.upgradeIndex);
		Assert.True(Scene.Data.hasDoubleCoins && Scene.Data.removeAdsProductBought);
		// The saved muted flag silences the AudioListener at boot.
		Assert.Equal(0, AudioListener.volume);
		Assert.NotEmpty(Scene.Data.doubleCoinsCost);
		Assert.True(engine.adManager.isInterstitialAvailable);

		Scene.Data.coins = 77;
		Scene.Data.Serialize();
		// Coins are saved first; ReloadScene then keeps the same Engine, and only one Engine
		// exists afterwards.
		Scene.UI.ReloadScene();
		Commands.Wait(0.1f);
		Assert.Same(engine, Engine.inst);
		Assert.Single(Object.FindObjectsOfType<Engine>());

		// A restart with kept data creates a new Engine that reads the saved 77 coins.
		Scene.Start(keepData: true);
		Assert.NotSame(engine, Engine.inst);
		Assert.Equal(77, Scene.Data.coins);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WelcomeScreenShowsTheLogoThenATapStartsTheGame()
	{
		Scene.Start();
		Assert.Equal("WelcomeScreenState", Scene.State);
		Assert.Null(GameObject.Find("Logo"));   // it drops in after the splash
		Assert.Same(Scene.UI.GetComponent<ScreenManager>().uiSnapshot, AudioMixerSnapshot.current);
		// A tap during the splash is ignored; only after the logo has dropped in does a tap start
		// the game.
		Commands.Tap();
		Assert.Equal("WelcomeScreenState", Scene.State);
		Commands.Wait(6);
		Assert.True(GameObject.Find("Logo").transform.Find("HandCursor").gameObject.activeSelf);
		Assert.Equal("Tap to play", Scene.Label("TapToPlay"));
		Assert.True(LeanTween.isTweening(GameObject.Find("StateLabel")));
		Commands.Tap();
		Assert.Equal("GameState", Scene.State);
		Assert.True(Scene.Get<Tower>("Tower").player.gameObject.activeSelf);
		Assert.Null(GameObject.Find("Logo"));
		Assert.Same(Scene.UI.GetComponent<ScreenManager>().gameSnapshot, AudioMixerSnapshot.current);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PauseHoldsTheGameAndResumeCountsDown()
	{
		Scene.Start();
		Scene.Play();
		Scene.Click("PauseButton");
		Assert.Equal(0, Time.timeScale);
		Assert.Same(Scene.UI.GetComponent<ScreenManager>().pauseSnapshot, AudioMixerSnapshot.current);
		// A tap on the pause screen starts a countdown from 2, and about 2 s later time runs at
		// normal speed again.
		Commands.Tap();
		Assert.Equal("2", Scene.Label("Countdown"));
		Commands.Wait(1);
		Assert.Equal("1", Scene.Label("Countdown"));
		Commands.Wait(1.1f);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Scene.UI.resumePanel.activeSelf);
		Assert.True(Scene.UI.pauseButton.activeSelf);
		Assert.Same(Scene.UI.GetComponent<ScreenManager>().gameSnapshot, AudioMixerSnapshot.current);
	}

	[Fact]
	public void BoostsUpgradeWithCoinsOrSendToTheShop()
	{
		Scene.Start();
		Open("BoostsDialogState");
		Assert.Equal("50", Scene.Label("Cost"));
		// The rocket boost costs 50 and the player has no coins, so clicking it opens the shop
		// instead.
		Scene.Click("RocketBoost");
		Assert.Equal("ShopDialogState", Scene.State);
		Scene.Click("CloseButton");
		Assert.Equal("BoostsDialogState", Scene.State);

		Scene.Data.coins = 10000;
		Scene.Click("RocketBoost");
		Assert.Equal(9950, Scene.Data.coins);
		Assert.Equal(1, Scene.Data.rocketBooster.upgradeIndex);
		Assert.Equal("9950", Scene.Label("Wallet"));
		var rocket = GameObject.Find("RocketBoost").GetComponent<BoosterItem>();
		Assert.Equal(Color.white, rocket.costLabel.color);
		Scene.Click("RocketBoost");
		Assert.Equal("Rocket +0.4s", rocket.titleLabel.text);   // 1.5 - 1.1, not its float noise
		// Setting upgrade index 6 makes the next click report the boost as fully upgraded; Button1
		// closes that message.
		Scene.Data.rocketBooster.upgradeIndex = 6;
		Scene.Click("RocketBoost");
		Assert.Equal("Boost is fully upgraded!", Scene.Label("Description"));
		Assert.Equal("Maxed", rocket.progressLabel.text);
		Scene.Click("Button1");

		Scene.Click("DoubleCoinsItem");
		Assert.Equal("Purchase Failed!", Scene.UI.messageDialog.titleLabel.text);
		Assert.False(Scene.Data.hasDoubleCoins);
	}

	[Fact]
	public void ShopSellsThroughTheStoreOnlyWhenPaid()
	{
		Scene.Start();
		// The leaderboard request and its half-second wait come before the shop opens, where the
		// special-offer countdown reads just under 24 hours.
		Engine.inst.gameController.RequestGlobalLeaderboard();
		Commands.Wait(0.5f);
		Open("ShopDialogState");
		Assert.Equal("400 coins", Scene.Label("Amount"));
		Assert.Equal("4000 coins", Scene.Label("AmountNew"));
		Assert.StartsWith("23:59:5", Scene.Label("SpecialTime"));
		Assert.Equal("Special Offer!", Scene.GetItem("stack").titleLabel.text);

		Scene.Click("handfulofcoins");
		Assert.Equal("Purchase Failed!", Scene.UI.messageDialog.titleLabel.text);
		Assert.Equal(0, Scene.Data.coins);
		Scene.Click("Button1");
		// Clicking stack starts a purchase, and only PayForTest completes it, adding 4000 coins.
		Scene.Click("stack");
		UnityPurchasing.PayForTest("stack");
		Assert.Equal(4000, Scene.Data.coins);

		Scene.Click("FreeCoinsButton");
		// Free coins add 25 to the 4000.
		Assert.Equal(4025, Scene.Data.coins);
		Scene.Click("RemoveAdsButton");
		Assert.False(Scene.Data.removeAdsProductBought);
		Assert.Equal("Purchase Failed!", Scene.UI.messageDialog.titleLabel.text);
	}

	[Fact]
	public void CharactersAreBrowsedBoughtAndSelected()
	{
		Scene.Start();
		Scene.Play();
		Open("CharactersDialogState");
		Assert.Equal("Climber", Scene.Label("Title"));
		Assert.Equal("Selected", Scene.Label("Text"));
		Scene.Click("NextButton");
		Assert.Equal("Knight", Scene.Label("Title"));
		Scene.Click("SelectButton");
		Assert.Equal("ShopDialogState", Scene.State);
		Scene.Click("CloseButton");

		Scene.Data.coins = 500;
		Open("CharactersDialogState");
		// Reopening the dialog and swiping left shows the Knight, which now costs 300 of the 500
		// coins.
		Commands.Swipe("left");
		Assert.Equal("Knight", Scene.Label("Title"));
		Scene.Click("SelectButton");
		Assert.Equal(200, Scene.Data.coins);
		Assert.Equal("knight", PlayerPrefs.GetString("current_skin"));
		Assert.Equal(1, Scene.Get<Tower>("Tower").player.currentSkinIndex);

		Open("OptionsDialogState");
		Scene.Click("VersionButton");
		// Clearing data also forgets purchased characters, so after the free one is selected the
		// Knight shows its price again.
		Scene.Click("ClearDataButton");
		Open("CharactersDialogState");
		Scene.Click("PreviousButton");
		Scene.Click("SelectButton");   // back in the free one
		Scene.Click("NextButton");
		Assert.Equal("300", Scene.Label("Text"));   // the knight is bought no more
	}

	[Fact]
	public void OptionsToggleSoundShowCreditsAndClearData()
	{
		Scene.Start();
		Commands.Wait(6);
		Scene.Click("MenuButton");
		Assert.Equal("WelcomeOptionsDialogState", Scene.State);
		Assert.Equal("Ver. 1.0", Scene.Label("Version"));
		// The sound button's label names what a click will do, so it reads Sound OFF while sound
		// is on.
		Assert.Contains("SoundButton: Sound OFF", Commands.Screen_());
		var click = GameObject.Find("UIController").transform.Find("ButtonClick").GetComponent<AudioSource>();
		int clicks = click.playCount;
		Scene.Click("SoundButton");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetInt("muted"));
		Assert.Contains("SoundButton: Sound ON", Commands.Screen_());
		// The click sound plays as the button is pressed.
		Assert.True(click.playCount > clicks);

		Scene.Click("CreditsButton");
		Assert.Equal("WelcomeCreditsDialogState", Scene.State);
		Scene.Click("CloseButton");
		Assert.Equal("WelcomeOptionsDialogState", Scene.State);
		Scene.Click("PrivacyButton");
		Assert.Contains("http://publisher.example/page/privacy-policy", Application.openedUrls);
		Scene.Click("RestoreButton");
		Assert.Equal("Couldn't restore your purchases.", Scene.Label("Description"));
		Scene.Click("Button1");

		Scene.Data.coins = 300;
		Scene.Click("VersionButton");
		// Clearing data sets coins to zero and returns to the welcome screen.
		Scene.Click("ClearDataButton");
		Assert.Equal(0, Scene.Data.coins);
		Assert.Equal("WelcomeScreenState", Scene.State);
	}
}
