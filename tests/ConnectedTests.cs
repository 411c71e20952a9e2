/*
 * Plays whole games through to the game-over details dialog and checks what follows from the
 * connected services: signing in from the connect button, both leaderboard tables, avatars,
 * logging out and back in from the options screen, staying signed in after a restart, the news
 * banner and the interstitial schedule. The sign-in tests first give FB.userId a fresh random
 * value, so each run signs in as a new player. GameOver plays a game, stops the spawners and waits
 * until the details dialog is up.
 */
using System;
using System.Linq;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Leaderboards and sign-in from the screens, the news banner and the interstitial schedule.
[Collection("Engine")]
public class ConnectedTests
{
	static void GameOver()
	{
		Scene.Play();
		Scene.StopSpawners();
		Commands.Wait(14);
		Assert.Equal("DetailsDialogState", Scene.State);
	}

	static string FacebookLabel { get { return GameObject.Find("FacebookButton").GetComponentInChildren<TMPro.TMP_Text>().text; } }

	static PlayerScoreListItem[] Rows(string table)
	{
		return GameObject.Find(table).GetComponentsInChildren<PlayerScoreListItem>();
	}

	[Fact]
	public void ConnectFromGameOverFillsBothTablesAndOptionsLogsOut()
	{
		FB.userId = "u" + Guid.NewGuid().ToString("N");
		Scene.Start();
		GameOver();
		// Before sign-in, no global waiting indicator is shown and the friends table holds only
		// the local Me row.
		Assert.True(GameObject.Find("WaitingGlobal") == null);
		Assert.Equal("Me", Rows("FriendsTable")[0].titleLabelMesh.text);
		Scene.Click("ConnectButton");
		// The loading panel covers the sign-in, which finishes within 3.5 seconds and removes the
		// connect button.
		Assert.True(Scene.UI.loadingPanel.activeSelf);
		Commands.Wait(3.5f);
		Assert.False(Scene.UI.loadingPanel.activeSelf);
		Assert.Null(GameObject.Find("ConnectButton"));
		Commands.Wait(0.5f);
		var me = Rows("FriendsTable").Single();
		Assert.Equal(FB.userName, me.titleLabelMesh.text);
		Assert.Equal("1", me.rankLabel.text);
		Assert.Equal(me.activeItemColor, me.background.color);
		// The avatar loaded at sign-in is 128 pixels wide; a later onAvatarLoaded call for the
		// same user id replaces it in that row.
		Assert.Equal(128, me.avatarImage.texture.width);
		var later = new Texture2D(64, 64);
		Engine.inst.gameController.onAvatarLoaded.Invoke(FB.userId, later);
		Assert.Same(later, me.avatarImage.texture);

		Scene.Click("GlobalTab");
		var rows = Rows("GlobalTable");
		Assert.Contains(rows, r => r.background.color == r.activeItemColor);   // the player's row, after the send
		// Ranks run 1, 2, 3 in row order with no gaps.
		Assert.Equal(Enumerable.Range(1, rows.Length).Select(i => i.ToString()), rows.Select(r => r.rankLabel.text));
		// With the global tab open, the friends tab's label turns grey.
		Assert.Equal(Color.gray, GameObject.Find("FriendsTab").GetComponentInChildren<TabButtonLabel>().GetComponent<TMPro.TMP_Text>().color);

		Scene.Click("OptionsButton");
		Assert.Equal("Log out from Facebook", FacebookLabel);
		// The same button logs out at once and, pressed again, logs back in within 3.5 seconds,
		// with its label following each time.
		Scene.Click("FacebookButton");
		Assert.False(Engine.inst.gameController.IsLoggedWithFacebook);
		Assert.Equal("Login to Facebook", FacebookLabel);
		Scene.Click("FacebookButton");
		Commands.Wait(3.5f);
		Assert.Equal("Log out from Facebook", FacebookLabel);
		Assert.True(Engine.inst.gameController.IsLoggedWithFacebook);
	}

	[Fact]
	public void ASignedInPlayerIsSignedInAgainAtTheNextLaunch()
	{
		FB.userId = "u" + Guid.NewGuid().ToString("N");
		Scene.Start();
		Engine.inst.gameController.StartLogin();
		Commands.Wait(3.5f);
		// keepData keeps the saved data across the restart, so the sign-in survives it; logging
		// out before the next restart means no sign-in is restored.
		Scene.Start(keepData: true);
		GameOver();
		Assert.Null(GameObject.Find("ConnectButton"));
		Assert.Equal(FB.userName, Rows("FriendsTable").Single().titleLabelMesh.text);
		Scene.Click("OptionsButton");
		Scene.Click("FacebookButton");
		Scene.Start(keepData: true);
		Assert.False(Engine.inst.gameController.IsLoggedWithFacebook);
	}

	[Fact]
	public void TheNewsBannerTakesTheInterstitialsPlaceUntilClosed()
	{
		// An ad_battle_index of 10 makes the first game over show an interstitial; at the same
		// index after a replay, the news banner shows instead and the interstitial count stays the
		// same.
		Scene.Start(before: () => PlayerPrefs.SetInt("ad_battle_index", 10));
		int shown = InterstitialAd.shownCount;
		GameOver();
		Assert.Equal(shown + 1, InterstitialAd.shownCount);
		Assert.False(Scene.UI.newsDialog.gameObject.activeSelf);

		Scene.Click("ReplayButton");
		PlayerPrefs.SetInt("ad_battle_index", 10);
		GameOver();
		Assert.True(Scene.UI.newsDialog.gameObject.activeSelf);
		Assert.Equal(shown + 1, InterstitialAd.shownCount);
		Assert.Equal(100, ((RectTransform)Scene.UI.newsDialog.transform.Find("BannerButton")).sizeDelta.y, 1);
		Scene.Click("BannerButton");
		Assert.Contains("http://towergame.example/news", Application.openedUrls);
		Scene.Click("CloseNewsButton");
		// Closing the banner stores showed_banner as 1 and clears needShow.
		Assert.Equal("1", PlayerPrefs.GetString("showed_banner"));
		Assert.False(Engine.inst.gameController.bannerInfo.needShow);
	}

	[Fact]
	public void InterstitialsFollowTheScheduleAndNeverAfterRemoveAds()
	{
		// An interstitial recorded ten minutes ago lets the first game over show one, and showing
		// it resets ad_battle_index to 0.
		Scene.Start(before: () => PlayerPrefs.SetString("ad_showed_time", DateTime.Now.AddMinutes(-10).ToBinary().ToString()));
		int shown = InterstitialAd.shownCount;
		GameOver();
		Assert.Equal(shown + 1, InterstitialAd.shownCount);
		Assert.Equal(0, PlayerPrefs.GetInt("ad_battle_index"));

		// With remove_ads set, no interstitial shows even at index 10, and the index just counts
		// up to 11.
		Scene.Start(before: () => { PlayerPrefs.SetInt("ad_battle_index", 10); PlayerPrefs.SetInt("remove_ads", 1); });
		GameOver();
		Assert.Equal(shown + 1, InterstitialAd.shownCount);
		Assert.Equal(11, PlayerPrefs.GetInt("ad_battle_index"));
	}
}
