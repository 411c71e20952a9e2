/*
 * Drives the loaded game scene through the test host and checks that small components each leave
 * their mark: the logo sprite chosen by screen size, the credits and shop dialogs, a spinning
 * coin, a spark effect, a rolling barrel that returns to the pool and plays its break sound, and a
 * floor walker and flying block built by hand. Scene.Start loads the game, while Commands.Wait,
 * Host.Frame and Host.Run advance simulated time. State is then read back from the stubbed engine
 * objects. The class joins the Engine collection, whose definition turns off parallel runs,
 * because these tests share static engine state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class ComponentTests
{
	[Fact]
	public void SmallComponentsDoTheirPartInTheScene()
	{
		Scene.Start();
		// At the default resolution the resolver picks the plain logo; the 1080x1920 test below
		// gets logo@2x instead.
		Commands.Wait(2);
		var logo = GameObject.Find("UIController").GetComponentsInChildren<SpriteResolver>(true).Single().GetComponent<Image>();
		Assert.Equal("logo", logo.sprite.name);

		Scene.UI.GetComponent<ScreenManager>().ShowStateWithName("CreditsDialogState");
		Commands.Wait(0.1f);
		var scroll = GameObject.Find("Scroll").GetComponent<ScrollRect>();
		// With spare height around the credits, as the parent's offsets below show, the scroll
		// rect stays disabled and its scrollbar hidden.
		Assert.False(scroll.enabled);
		Assert.False(scroll.verticalScrollbar.gameObject.activeSelf);
		var scrollParent = (RectTransform)scroll.transform.parent;
		Assert.True(scrollParent.offsetMin.y > 0);   // centred: the spare height is split above and below
		// Worked example: if offsetMin.y is 20, offsetMax.y must be -20, giving equal margins at
		// the bottom and the top.
		Assert.Equal(-scrollParent.offsetMin.y, scrollParent.offsetMax.y);
		Scene.Click("CloseButton");

		Scene.UI.GetComponent<ScreenManager>().ShowStateWithName("ShopDialogState");
		var shopItem = GameObject.FindObjectsOfType<ButtonDenyMove>().First();
		// The press is at 0 and the release 40 pixels above, which reads as a drag of the list, so
		// neither the loading panel nor a message opens; the second click moves only 5 pixels and
		// counts as a tap.
		shopItem.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = Vector2.zero, position = new Vector2(0, 40) });
		Assert.False(Scene.UI.loadingPanel.activeSelf || Scene.UI.messageDialog.gameObject.activeSelf);
		shopItem.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = Vector2.zero, position = new Vector2(0, 5) });
		Assert.True(Scene.UI.messageDialog.gameObject.activeSelf);
		// Button1 answers the message dialog before the shop is closed.
		Scene.Click("Button1");
		Scene.Click("CloseButton");

		Scene.Play();
		var coin = ObjectPool.Create(Scene.Get<ThemeManager>("Tower").CurrentTheme.coinPrefab);
		var turn = coin.transform.rotation;
		Commands.Wait(0.2f);
		// The coin's rotation changes within 0.2 seconds without any input, so it spins on its
		// own.
		Assert.NotEqual(turn, coin.transform.rotation);

		EffectFactory.CreateSparkEffect(new Vector3(0, -40, 0));
		// The spark is picked by its height near -40, apart from other particle systems, and 0.1
		// seconds later it has been deactivated.
		var spark = GameObject.FindObjectsOfType<ParticleSystem>().First(p => p.transform.position.y < -30).gameObject;
		Commands.Wait(0.1f);
		Assert.False(spark.activeSelf);

		var rolling = ObjectPool.Create(Scene.Get<ObstacleFactory>("RollingBarrelFactory").prefabs[0].obstacle);
		rolling.transform.position = new Vector3(0, 30, 0);
		var body = rolling.GetComponent<Rigidbody>();
		// Dropped from 30 units up, the barrel's pivot turns and its body gains a downward
		// velocity within 0.3 seconds.
		rolling.GetComponent<FallingObject>().StartFalling();
		var pivotTurn = rolling.transform.Find("Pivot").rotation;
		Commands.Wait(0.3f);
		Assert.NotEqual(pivotTurn, rolling.transform.Find("Pivot").rotation);
		Assert.True(body.velocity.y < 0);
		ObjectPool.Destroy(rolling);
		// Destroy returns the barrel to the pool, so the next Create hands back the same object,
		// with its velocity reset to zero.
		Assert.Same(rolling, ObjectPool.Create(Scene.Get<ObstacleFactory>("RollingBarrelFactory").prefabs[0].obstacle));
		Assert.Equal(Vector3.zero, body.velocity);

		// Exploding the barrel plays the BarrelBreak clip on a reused audio source under
		// AudioSources.
		rolling.GetComponent<FallingObject>().Explode();
		var sound = GameObject.Find("AudioSources").GetComponentInChildren<ReusedAudioSource>().GetComponent<AudioSource>();
		Assert.Equal("BarrelBreak", sound.clip.name);
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void HighResolutionScreensLoadTheDoubleSprites()
	{
		// The resolution is set before the scene loads, so start-up code already sees 1080x1920.
		Scene.Start(before: () => Screen.SetResolution(1080, 1920, true));
		Commands.Wait(2);
		var logo = GameObject.Find("UIController").GetComponentsInChildren<SpriteResolver>(true).Single();
		Assert.Equal("logo@2x", logo.GetComponent<Image>().sprite.name);
		Assert.Equal(128, logo.GetComponent<Image>().sprite.texture.width);
		// the camera fits the window: 12 units wide, so 21.3 high, and the swipe threshold in pixels
		Assert.Equal(64f / 6, Camera.main.orthographicSize, 2);
		Assert.Equal(0.5f * 1920 / 21.333f, GameObject.Find("CameraRig").GetComponent<SwipeManager>().MinSwipeDistance, 1);
		// ForceSD swaps the double sprite back to the plain one.
		logo.ForceSD();
		Assert.Equal("logo", logo.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void ComponentsWithoutAPlaceInTheSceneWork()
	{
		// A bare host with only the project settings, so these components run outside the game
		// scene.
		Scene.FreshHost();
		GameScene.ProjectSettings();
		ObjectOnFloor walker = null;
		FlyingBlock flying = null;
		Collider2D ground = null, far = null;
		Host.LoadScene(() =>
		{
			walker = new GameObject("Walker").AddComponent<ObjectOnFloor>();
			walker.moveTransform = walker.transform;
			walker.gameObject.AddComponent<Collider2D>();
			ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") }.AddComponent<Collider2D>();
			var platform = new GameObject("Platform");
			platform.transform.SetParent(ground.transform);
			platform.transform.position = new Vector3(0, 0, 0.5f);
			far = Object.Instantiate(ground.gameObject).GetComponent<Collider2D>();
			far.transform.GetChild(0).position = new Vector3(0, 0, 5);
			flying = new GameObject("FlyingBlock").AddComponent<FlyingBlock>();
			new GameObject("Pivot").transform.SetParent(flying.transform);
		});
		// The first contact is with the copy whose platform sits at z 5, and that pair lands in
		// the ignored list; the contact with the original ground then moves the walker to its
		// platform's depth, 0.5, after one frame.
		walker.SendMessage("OnCollisionEnter2D", new Collision2D { collider = far });
		Assert.Contains((far, walker.GetComponent<Collider2D>()), Physics2D.ignoredPairs);
		walker.SendMessage("OnCollisionEnter2D", new Collision2D { collider = ground });
		Host.Frame();
		Assert.Equal(0.5f, walker.transform.position.z, 3);

		// A fixed seed makes the flying block's random motion repeat from run to run; after
		// Host.Run(10) its pivot stays within 2 units in depth.
		Random.InitState(1);
		Host.Run(10);
		Assert.InRange(flying.transform.GetChild(0).localPosition.z, -2, 2);

	}
}
