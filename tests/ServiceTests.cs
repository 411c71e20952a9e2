/*
 * Drives the game's online services through the shared engine. Each test resets the scene with
 * Scene.Start, calls into the game controller, then uses Commands.Wait so that sign-in and server
 * replies land before it asserts. The "Engine" collection stops xUnit from running these tests in
 * parallel with each other. Facebook permissions and store payments are set through FB fields and
 * UnityPurchasing.PayForTest.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection("Engine")]
public class ServiceTests
{
	static GameController Game { get { return Engine.inst.gameController; } }

	static void Login()
	{
		Game.StartLogin();
		// Waits 3.5 seconds so the login flow and the score sync finish before callers read any
		// state.
		Commands.Wait(3.5f);
	}

	[Fact]
	public void LoginReachesTheServerAndSyncsScores()
	{
		// A new random user id each run keeps scores saved on the server by earlier runs out of
		// this test.
		FB.userId = "u" + Guid.NewGuid().ToString("N");
		Scene.Start();
		Scene.Data.highscore = 40; Scene.Data.topFloor = 12;
		Login();
		Assert.True(Game.IsLoggedWithFacebook);
		Assert.Equal(FB.userName, Scene.Data.playerInfo.name);
		Assert.Equal(40, Scene.Data.highscore);
		// the friends table holds the packed score (highscore * 10000 + floor) unpacked again
		Assert.Equal(40, Game.friendsLeaderboard[0].score);
		Assert.Equal(12, Game.friendsLeaderboard[0].topFloor);
		Game.RequestGlobalLeaderboard();
		Commands.Wait(0.1f);
		var me = Game.globalLeaderboard.Find(p => p.id == Scene.Data.playerInfo.id);
		Assert.Equal(40, me.score);
		// A player's rank is expected to equal their zero-based position in the global list.
		Assert.Equal(Game.globalLeaderboard.IndexOf(me), me.rank);

		// a fresh install signs in again and takes the better score from the server only
		Scene.Start();
		Scene.Data.highscore = 50;
		Login();
		Assert.Equal(50, Scene.Data.highscore);
		Assert.Equal(12, Scene.Data.topFloor);
		// No local score is set here, so the 50 after login can only come from the server.
		Scene.Start();
		Login();
		Assert.Equal(50, Scene.Data.highscore);
		Game.Logout();
		Assert.False(Game.IsLoggedWithFacebook);
	}

	[Fact]
	public void RefusedPermissionsOfferARetry()
	{
		Scene.Start();
		// Button2 retries the login with publish_actions refused instead, and Button1 closes the
		// dialog while the player stays logged out.
		FB.refusedPermissions.Add("user_friends");
		Login();
		Assert.True(Scene.UI.messageDialog.gameObject.activeSelf);
		Assert.Contains("permissions to play with friends", Scene.UI.messageDialog.descriptionLabel.text);
		FB.refusedPermissions.Clear();
		FB.refusedPermissions.Add("publish_actions");
		Scene.Click("Button2");
		Commands.Wait(3.5f);
		Assert.Contains("permission to publish score", Scene.UI.messageDialog.descriptionLabel.text);
		Scene.Click("Button1");
		Assert.False(Scene.UI.messageDialog.gameObject.activeSelf);
		Assert.False(Game.IsLoggedWithFacebook);
	}

	[Fact]
	public void ServerExtrasSetNewsAndAdSettings()
	{
		Scene.Start();
		Game.RequestGlobalLeaderboard();
		Commands.Wait(0.1f);
		Assert.Equal("1", Game.bannerInfo.id);
		Assert.True(Game.bannerInfo.needShow);
		Assert.Equal(3, Engine.inst.adManager.minBattlesCountBetweenAds);
		Assert.Equal(5, Engine.inst.adManager.maxBattlesCountBetweenAds);
	}

	[Fact]
	public void PaidRemoveAdsIsKeptAndUnknownProductsAreNotAvailable()
	{
		Scene.Start();
		// Nullable, so the assert fails if the callback never runs.
		PlayerDataManager.PurchaseStatus? status = null;
		UnityPurchasing.PayForTest(PlayerDataManager.removeAdsProductId);
		Assert.True(Scene.Data.removeAdsProductBought);
		Scene.Data.BuyCoinsProductWithId("nothing", s => status = s);
		Assert.Equal(PlayerDataManager.PurchaseStatus.ProductNotAvailable, status);
	}
}
