/*
 * Drives whole games through the Scene helper and input Commands, checking stepping and climbing,
 * floor recycling, themes, pickups, lives, hazards, tutorials and the game-over dialog. Most tests
 * begin with Play. It starts a fresh scene, passes the welcome screen and the tap-to-go tutorial,
 * stops the spawners and empties the current floor's item containers, so mostly what a test adds
 * with Oil or Place can reach the player. Oil and Place locate things by block: block n sits 2n
 * units right of the floor's LeftPos. Simulated time moves only through Commands.Wait, Steps and
 * Host.Frame, so each assertion reads state after a fixed delay.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test class in the Engine collection is run one at a time by xUnit, which matters because
/// all of them reset and reuse the same static engine state.
/// </summary>
[Collection("Engine")]
public class GameplayTests
{
	/// <summary>
	/// Looked up by name on each read, so after a Scene.Start or a replay it returns the object of
	/// the scene loaded last rather than a stale one.
	/// </summary>
	static Tower Tower { get { return Scene.Get<Tower>("Tower"); } }
	static Theme Theme { get { return Scene.Get<ThemeManager>("Tower").CurrentTheme; } }

	/// Into the game with the barrel and oil spawners off, so only what a test places can hit.
	static PlayerControl Play(System.Action before = null)
	{
		// before runs after the PlayerPrefs folder is reset and before the scene loads, so prefs
		// it sets are what the game reads at boot.
		Scene.Start(before: before);
		var player = Scene.Play();
		Scene.StopSpawners();
		// Clears only children of containers named items_container on the player's current floor;
		// the list of containers is copied with ToArray before any item goes back to the pool.
		foreach (Transform items in player.currentFloor.GetComponentsInChildren<Transform>().Where(t => t.name == "items_container").ToArray())
			foreach (Transform item in items) ObjectPool.Destroy(item.gameObject);
		return player;
	}

	/// <summary>
	/// A bare oil trigger: the kinematic rigidbody lets trigger contacts fire without the object
	/// falling, and the 4-unit height, raised by 1, spans the player standing on the floor. Block 2
	/// puts it at LeftPos + 4.
	/// </summary>
	static GameObject Oil(PlayerControl player, int block)
	{
		var oil = new GameObject("Oil") { tag = "Oil" };
		oil.AddComponent<Rigidbody>().isKinematic = true;
		var c = oil.AddComponent<BoxCollider>(); c.isTrigger = true; c.size = new Vector3(1, 4, 1);
		oil.transform.position = player.currentFloor.transform.position + new Vector3(player.currentFloor.LeftPos + block * 2, 1, 0);
		return oil;
	}

	/// <summary>
	/// Each step is one tap followed by 0.3 s, so Steps(3) advances the player three blocks in 0.9
	/// s of game time.
	/// </summary>
	static void Steps(int n) { for (int i = 0; i < n; i++) { Commands.Tap(); Commands.Wait(0.3f); } }

	/// Puts the player on the next floor, as a climb or a rocket would.
	static void Climb(PlayerControl player)
	{
		// The player's y is then set to the new floor's y, keeping x, so it stands on that floor
		// at once; the short wait lets a frame react to the change.
		player.MoveOnNextFloor();
		player.transform.position = new Vector3(player.transform.position.x, player.currentFloor.transform.position.y, 0);
		Commands.Wait(0.05f);
	}

	/// <summary>
	/// Same block arithmetic as Oil but at floor height, using a pooled instance of the prefab.
	/// </summary>
	static GameObject Place(GameObject prefab, PlayerControl player, int block)
	{
		var item = ObjectPool.Create(prefab);
		item.transform.position = player.currentFloor.transform.position + new Vector3(player.currentFloor.LeftPos + block * 2, 0, 0);
		return item;
	}

	[Fact]
	public void TapsStepAndClimbTheStairsAndTheCameraFollows()
	{
		var player = Play();
		float cameraY = GameObject.Find("CameraRig").transform.position.y;
		Commands.Swipe("up");
		Commands.Wait(1.5f);
		Assert.Equal(0, player.score);   // a swipe is no tap
		// Two taps move two blocks, and each tap also adds one point to the score.
		Steps(2);
		Assert.Equal(2, player.currentBlockIndex);
		Assert.Equal(2, player.score);
		Assert.Equal("2", Scene.Label("Score"));
		// Three more steps and a tap make six taps in all, which carry the player up the stairs
		// onto floor 1, whose y is 7.
		Steps(3);
		Commands.Tap();
		Commands.Wait(1);
		Assert.Equal(1, player.currentFloor.index);
		Assert.Equal(7f, player.transform.position.y, 1);
		Assert.Equal(6, player.score);   // six per floor, counted from the end away from the stairs
		Commands.Wait(1);
		Assert.True(GameObject.Find("CameraRig").transform.position.y > cameraY + 5);

		// A swipe up is a jump: 0.2 s in, the player is above the floor, and 1.5 s later it has
		// landed back at 7.
		Commands.Swipe("up");
		Commands.Wait(0.2f);
		Assert.True(player.transform.position.y > 7.5f);
		Commands.Wait(1.5f);
		Assert.Equal(7f, player.transform.position.y, 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FloorsBelowTheScreenGoBackToThePool()
	{
		var player = Play();
		for (int i = 0; i < 5; i++) Climb(player);
		Commands.Wait(2);
		Assert.Equal(5, Tower.currentFloor.index);
		// After five climbs, lower floors have been returned to the pool while floors ahead
		// already exist, so floor_0001 is gone and floor_0008 is present.
		Assert.True(Tower.bottomFloor.index >= 2);
		Assert.Null(GameObject.Find("floor_0001"));
		Assert.NotNull(GameObject.Find("floor_0008"));
		// the oil rides at the top of the screen
		Assert.Equal(Camera.main.transform.position.y + Camera.main.orthographicSize, GameObject.Find("OilSpawner").transform.position.y, 1);
	}

	[Fact]
	public void ThemesTurnAtFloor39AndEvery20After()
	{
		var player = Play();
		var bg = GameObject.Find("GameBG").GetComponent<SpriteRenderer>();
		var first = bg.sprite;
		// From floor 0, 38 climbs reach floor 38 with the first background; the 39th climb, to
		// floor 39, changes it.
		for (int i = 0; i < 38; i++) Climb(player);
		Assert.Same(first, bg.sprite);
		Climb(player);
		var second = bg.sprite;
		Assert.NotSame(first, second);
		// Nineteen more climbs reach floor 58 on the second theme, and the twentieth, to floor 59,
		// changes it again.
		for (int i = 0; i < 19; i++) Climb(player);
		Assert.Same(second, bg.sprite);
		Climb(player);
		Assert.NotSame(second, bg.sprite);
	}

	[Fact]
	public void CoinsAndPowerupsArePickedUp()
	{
		// With double_coins set before boot, the one coin on block 1 is worth 2.
		var player = Play(() => PlayerPrefs.SetInt("double_coins", 1));
		var powerups = Scene.Get<ObstacleFactory>("PowerupFactory").prefabs.Select(p => p.obstacle).ToArray();
		GameObject Powerup(string tag) { return powerups.First(p => p.HasTag(tag)); }
		var tutorial = Object.FindObjectOfType<TutorialController>();
		// The swipe hint is shown and given 3.1 s to finish, so the shield hint later starts from
		// a cursor that hint left faded and moved.
		tutorial.ShowSwipeSidewayIfNecessary(1);
		Commands.Wait(3.1f);
		// The four pickups sit on blocks 1 to 4, so each Steps(1) below collects exactly one of
		// them.
		Place(Theme.coinPrefab, player, 1);
		Place(Powerup("LifePowerup"), player, 2);
		Place(Powerup("ShieldPowerup"), player, 3);
		Place(Powerup("CoinsPowerup"), player, 4);
		Steps(1);
		Assert.Equal(2, player.coins);
		Steps(1);
		Assert.Equal(2, player.lives);
		Steps(1);
		Assert.True(player.shield.gameObject.activeSelf);
		// the shield hint's cursor is shown in place after the swipe hint faded and moved it
		Assert.Equal(1f, tutorial.handCursor.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(Vector3.zero, tutorial.handCursor.transform.localPosition);
		Steps(1);
		Commands.Wait(1);
		// The coins powerup adds between 20 and 28 on top of the 2 already held.
		Assert.InRange(player.coins, 2 + 20, 2 + 28);
		Place(Powerup("TreasureChest"), player, 5);
		Steps(1);
		// A chest that was picked up is no longer among the active Recycle objects.
		Assert.Null(GameObject.FindObjectsOfType<Recycle>().FirstOrDefault(r => r.name.StartsWith("TreasureChest")));
		Assert.True(player.shield.gameObject.activeSelf || player.speeder.currentQ > 1 || player.IsRocketActive || player.scoreBooster.currentScoreStep > 1);
	}

	[Fact]
	public void AHitCostsALifeAndTheLastEndsTheGame()
	{
		var player = Play(() => PlayerPrefs.SetInt("booster_upgrade_additional_lives", 1));
		Assert.Equal(2, player.lives);
		// the calamity clock costs a life after about 12 s on one floor, then protects for 8 s
		Commands.Wait(12.5f);
		Assert.Equal(1, player.lives);
		Assert.True(player.invincibility.isInvincible);
		// During the 8 s of protection that follow the lost life, oil does no harm.
		Oil(player, 1);
		Steps(1);
		Assert.Equal(1, player.lives);
		// Waiting 8 s ends the protection, so the second oil takes the last life.
		Commands.Wait(8);
		Oil(player, 2);
		Steps(1);
		Assert.True(player.IsDead);
		Assert.True(player.onFire.activeSelf);
		Commands.Wait(1.5f);
		Assert.Equal("DetailsDialogState", Scene.State);
		// The final score is kept both in memory and in PlayerPrefs as the high score, and the
		// extra life bought by the upgrade is used up.
		Assert.Equal(player.score, Scene.Data.highscore);
		Assert.Equal(player.score, PlayerPrefs.GetInt("highscore"));
		Assert.Equal(0, Scene.Data.currentAdditionalLives);
	}

	[Fact]
	public void FireWithADirectionKillsAZombieAsASidewaysSwipeDoes()
	{
		var player = Play();
		Commands.Wait(8);   // past the invincibility of the start
		var zombie = Place(Theme.enemyFactory.prefabs[0].obstacle, player, 1);
		// The zombie is told which floor it stands on, since it was placed by hand rather than
		// spawned.
		zombie.GetComponent<JumpingObstacle>().floor = player.currentFloor;
		Commands.Key("Fire2 Right");
		Commands.Wait(0.5f);
		Assert.False(zombie.activeSelf);
		Assert.False(player.IsDead);
	}

	[Fact]
	public void AHitBeforeAGapPutsThePlayerPastIt()
	{
		var player = Play();
		Steps(1);
		// The player now stands on block 1. Block 3 is removed to make a gap, and oil is placed on
		// block 2.
		var block = player.currentFloor.GetComponentsInChildren<FloorBlock>().First(b => b.index == 3);
		ObjectPool.Destroy(block.gameObject);
		Oil(player, 2);
		Steps(1);
		// The hit on block 2 carries the player over the gap at 3 to block 4, at x 3, while lives
		// stay at 1.
		Assert.Equal(4, player.currentBlockIndex);
		Assert.Equal(3f, player.transform.position.x, 1);
		Assert.Equal(1, player.lives);
	}

	[Fact]
	public void AFallThroughAGapCostsALifeAndPlayGoesOn()
	{
		var player = Play(() => PlayerPrefs.SetInt("booster_upgrade_additional_lives", 1));
		// Block 1, the first step, is removed so that the first tap walks into a gap.
		var block = player.currentFloor.GetComponentsInChildren<FloorBlock>().First(b => b.index == 1);
		ObjectPool.Destroy(block.gameObject);
		Commands.Wait(8);   // past the invincibility of the start
		Steps(1);
		Commands.Wait(1.5f);
		Assert.Equal(1, player.lives);
		Assert.False(player.IsDead);
		Assert.Equal(0f, player.transform.position.y, 1);
		Assert.Equal("GameState", Scene.State);
	}

	[Fact]
	public void EveryJumpLeavesTheGround()
	{
		var player = Play();
		// a frame of 1/60 s has no physics step one time in six: start a jump on each phase
		for (int i = 0; i < 6; i++)
		{
			Commands.Key("Jump");
			Commands.Wait(0.15f);
			Assert.True(player.transform.position.y > 0.3f, "jump " + i);
			Commands.Wait(1.5f);
			// One extra frame shifts the start of the next jump by a frame, so six passes cover
			// each of the six frame phases.
			Host.Frame(1f / 60);
		}
	}

	[Fact]
	public void TheTapToGoTutorialPausesUntilATapAndIsShownOnce()
	{
		Scene.Start();
		// Six seconds pass the welcome screen; the tap then starts the game, and the tutorial
		// pauses it with timeScale 0 until the next tap.
		Commands.Wait(6);
		Commands.Tap();
		Commands.Wait(2);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Tap to go ahead!", Scene.Label("TutorialLabel"));
		Assert.False(GameObject.Find("HUDCanvas"));
		Commands.Tap();
		Commands.Wait(0.2f);
		Assert.Equal(1, Time.timeScale);
		Assert.True(GameObject.Find("HUDCanvas"));
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialTaptoGoShown"));

		// A restart that keeps PlayerPrefs reads TutorialTaptoGoShown, so the tutorial does not
		// appear and the game runs at normal speed.
		Scene.Start(keepData: true);
		Scene.Play();
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Scene.Label("TutorialLabel"));
	}

	[Fact]
	public void GameOverCountsUpDoublesCoinsSharesAndReplays()
	{
		var player = Play();
		Place(Theme.coinPrefab, player, 1);
		Steps(1);
		// No pickup or hazard is near, so the calamity clock's hit takes the only life; game over
		// shows after 1.2 s more.
		Commands.Wait(13);   // the calamity clock ends the game
		Commands.Wait(1.2f);
		Assert.Equal("DetailsDialogState", Scene.State);
		Commands.Wait(2);
		Assert.Equal(player.score.ToString(), Scene.Label("ScoreLabel"));
		// One coin was picked up without double_coins, so the dialog counts up to 1; doubling
		// makes it 2 and hides the button.
		Assert.Equal("1", Scene.Label("CoinsLabel"));

		Scene.Click("DoubleCoinsButton");
		Commands.Wait(2);
		Assert.Equal("2", Scene.Label("CoinsLabel"));
		Assert.Equal(2, Scene.Data.coins);
		Assert.False(Commands.Click("DoubleCoinsButton"));

		Scene.Click("ShareButton");
		// Sharing writes a screenshot file to persistentDataPath and passes text that contains the
		// score followed by "!".
		var png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "tap_the_tower.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
		Assert.Contains(NativeShare.shared, s => s[0].Contains(player.score + "!"));

		Scene.Click("ReplayButton");
		Commands.Wait(0.2f);
		Assert.Equal("GameState", Scene.State);
		Assert.True(Tower.player.gameObject.activeSelf);
		// Replay builds a fresh player object rather than reviving the old one.
		Assert.NotSame(player, Tower.player);
	}

	[Fact]
	public void AfterReplayBarrelsBreakWithTheirSoundAndOldTweensStop()
	{
		var player = Play();
		Commands.Wait(14);
		Assert.Equal("DetailsDialogState", Scene.State);
		var spikes = Place(Theme.floorSpikeBlockPrefab, player, 4);
		// The spikes are placed in the game-over scene with their rise still pending when Replay
		// is clicked.
		Commands.Wait(1.1f);   // its rise is due in about 2 s
		Scene.Click("ReplayButton");
		Commands.Wait(3);
		// The replay removed the spikes; the empty Host.Errors at the end shows their pending
		// tween raised nothing afterwards.
		Assert.False(spikes);
		Scene.StopSpawners();
		var barrel = ObjectPool.Create(Scene.Get<ObstacleFactory>("FallingBarrelFactory").prefabs[0].obstacle);
		// The barrel starts 1 unit above the ObstacleKiller, so it lands there and breaks within
		// the second.
		barrel.transform.position = GameObject.Find("ObstacleKiller").transform.position + new Vector3(0, 1, 0);
		barrel.GetComponent<FallingObject>().StartFalling();
		Commands.Wait(1);
		Assert.False(barrel.activeSelf);
		Assert.Contains(GameObject.Find("AudioSources").GetComponentsInChildren<ReusedAudioSource>(), s => s.GetComponent<AudioSource>().clip.name == "BarrelBreak");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RollingBarrelsRollDownFloorByFloorAndTheJumpHintShows()
	{
		// The extra life lets the barrel hit the player once without ending the game, so it keeps
		// rolling down the floors.
		var player = Play(() => PlayerPrefs.SetInt("booster_upgrade_additional_lives", 1));
		Tower.spawnersGameObject.SetActive(true);
		// SpawnTick is run right away rather than after the spawner's own delay.
		Tower.spawnersGameObject.GetComponentInChildren<FrequencySpawner>().Invoke("SpawnTick", 0);
		Commands.Wait(0.1f);
		var barrel = Object.FindObjectsOfType<MovedObstacle>().Single(m => m.gameObject.HasTag("RollingBarrel"));
		var floors = new System.Collections.Generic.List<int>();
		// Runs at most 300 × 0.1 s = 30 s and stops early if the game pauses, as the jump hint
		// does.
		for (int i = 0; i < 300 && Time.timeScale > 0; i++)
		{
			Commands.Wait(0.1f);
			// Floors are 7 units apart, so a barrel resting at y 14 counts as floor 2; a floor is
			// logged only while vertical speed is zero and only when it differs from the last one
			// logged.
			int floor = Mathf.RoundToInt(barrel.transform.position.y / 7);
			if (barrel.GetComponent<Rigidbody>().velocity.y == 0 && (floors.Count == 0 || floors[floors.Count - 1] != floor)) floors.Add(floor);
		}
		Assert.Equal(new[] { 3, 2, 1, 0 }, floors);
		Assert.Equal("Swipe up to jump!", Scene.Label("TutorialLabel"));
	}

	[Fact]
	public void HazardsMoveFallAndRise()
	{
		var player = Play();
		var barrels = Tower.spawnersGameObject.GetComponentInChildren<ObstacleSpawner>(true);
		Tower.spawnersGameObject.SetActive(true);
		// ActivateTimer starts the barrel spawner, which had been stopped by Play, and 5.5 s later
		// at least one falling barrel exists.
		barrels.Invoke("ActivateTimer", 0);
		Commands.Wait(5.5f);
		Assert.NotEmpty(GameObject.FindObjectsOfType<FallingObject>());

		var timeBlock = Place(Theme.floorTimeBlockPrefab, player, 1);
		timeBlock.GetComponent<TimeBlock>().Activate();
		Commands.Wait(1.5f);
		Assert.True(timeBlock.transform.position.y < -2);

		var spikes = Place(Theme.floorSpikeBlockPrefab, player, 4).GetComponent<SpikesController>();
		var spikesCollider = spikes.transform.Find("Spikes").GetComponentInChildren<BoxCollider>();
		// The spikes stay down and harmless for the first 1.5 s and are up with their collider on
		// 2 s later.
		Commands.Wait(1.5f);
		Assert.False(spikesCollider.enabled);
		Commands.Wait(2);
		Assert.True(spikesCollider.enabled);
		// recycled while up, the spikes come back down and harmless
		ObjectPool.Destroy(spikes.gameObject);
		// The pool hands back the same object, with its spikes reset to down.
		Assert.Same(spikes.gameObject, Place(Theme.floorSpikeBlockPrefab, player, 4));
		Assert.False(spikesCollider.enabled);

		var next = player.currentFloor.next;
		var enemy = ObjectPool.Create(Theme.enemyFactory.prefabs[0].obstacle);
		enemy.transform.position = next.transform.position;
		enemy.GetComponent<JumpingObstacle>().floor = next;
		enemy.GetComponent<JumpingObstacle>().UpdatePositionByCurrentIndex();
		var chaser = ObjectPool.Create(Theme.chaserPrefab);
		// The chaser starts 5 units left of the next floor's origin and 0.1 up, and after 2.5 s of
		// rolling it has to be between x −3 and 2.
		chaser.transform.position = next.transform.position + new Vector3(-5, 0.1f, 0);
		chaser.GetComponent<MovedObstacle>().enabled = true;
		Commands.Wait(2.5f);
		Assert.True(enemy.transform.position.x > next.LeftPos + 1);
		Assert.InRange(chaser.transform.position.x, -3, 2);

		var oil = GameObject.Find("OilSpawner").GetComponent<OilSpawner>();
		// StartFlow returns true when a flow starts; 1.6 s later the oil collider is on and the
		// emitter is playing.
		Assert.True(oil.StartFlow());
		Commands.Wait(1.6f);
		Assert.True(oil.transform.Find("Collider").gameObject.activeSelf);
		Assert.True(oil.GetComponentInChildren<OilEmitter>().isPlaying);
	}
}
