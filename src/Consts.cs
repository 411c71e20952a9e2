/*
 * Shared constants: scene object names looked up with GameObject.Find, tags compared against other
 * objects, layer names turned into layer numbers, coin and timing settings, animator parameter
 * hashes and tutorial keys. Tags and layers are matched by exact string, so each value has to
 * equal the name set up in the project's tag and layer lists.
 */
using UnityEngine;

public class Consts
{
	public const string productPrefix = "";

	public const string GameOverScreenshotName = "tap_the_tower.png";

	public const int defaultCoinsCount = 0;
	public const int rewardedVideoCoinsCount = 25;

	public const int FrameRate = 60;
	public const int DefaultPauseCountdown = 2;

	/// <summary>
	/// Scene object names; FloorsGenerator finds the tower by the Tower name, so renaming that
	/// object in the scene breaks the lookup.
	/// </summary>
	public const string Tower = "Tower";
	public const string TowerCamera = "TowerCamera";
	public const string Pivot = "Pivot";
	public const string Player = "Player";
	public const string Tutorial = "Tutorial";
	public const string GameBG = "GameBG";
	public const string Countdown = "Countdown";
	public const string ResumeButton = "ResumeButton";
	public const string HUDCanvas = "HUDCanvas";
	
	/// <summary>
	/// Tag values; a typo here makes a plain == tag comparison quietly return false instead of
	/// raising an error.
	/// </summary>
	public const string ObstacleKillerTag = "ObstacleKiller";
	public const string PowerUpTag = "PowerUp";
	public const string ObstacleTag = "Obstacle";
	public const string StairsTag = "Stairs";
	public const string TreasureChestTag = "TreasureChest";
	public const string OilTag = "Oil";
	public const string SpikesTag = "Spikes";

	public const string LifePowerupTag = "LifePowerup";
	public const string ShieldPowerupTag = "ShieldPowerup";
	public const string BootsPowerupTag = "BootsPowerup";
	public const string RocketPowerupTag = "RocketPowerup";
	public const string CoinsPowerupTag = "CoinsPowerup";
	public const string ScoreBoostPowerupTag = "ScoreBoostPowerup";

	public const string FallingBarrelTag = "FallingBarrel";
	public const string RollingBarrelTag = "RollingBarrel";

	public const string ChaserTag = "Chaser";
	public const string OnFireTag = "OnFire";
	public const string EnemyTag = "Enemy";

	// layers
	public const string ObstacleLayer = "Obstacle";
	/// <summary>
	/// Passed to LayerMask.NameToLayer, which returns -1 for a name not defined in the project.
	/// </summary>
	public const string FallingObstacleLayer = "FallingObstacle";
	public const string DefaultLayer = "Default";

	// Game Mode
	public const string Ground = "Ground";
	public const string Coin = "Coin";
	public const string Life = "Life";
	public const string Shield = "Shield";
	public const string Speeder = "Speeder";
	public const string Rocket = "Rocket";
	public const string DoubleScore = "DoubleScore";
	public const int CoinPowerupCount = 10;

	/// <summary>
	/// Static rather than const because Animator.StringToHash is a method call run at type
	/// initialisation; Animator setters accept these int hashes.
	/// </summary>
	public static int AnimationJumpReady = Animator.StringToHash("JumpReady");
	public static int AnimationSmallJump = Animator.StringToHash("SmallJump");
	public static int AnimationFlatDead = Animator.StringToHash("FlatDead");
	public static int AnimationIdle = Animator.StringToHash("Idle");
	public static int AnimationEnemyJump = Animator.StringToHash("EnemyJump");

	/// <summary>
	/// Tutorial keys; FloorsGenerator passes the chaser and swipe-to-kill ones to
	/// DistanceToPlayerChecker.setTarget while that tutorial is still unseen.
	/// </summary>
	public const string TutorialTapToGoShown = "TutorialTaptoGoShown";
	public const string TutorialJumpOverShown = "TutorialJumpOverShown";
	public const string TutorialSwipeToKillShown = "TutorialSwipeToKillShown";
	public const string TutorialWatchOutChaserShown = "TutorialWatchOutChaserShown";

	public const string TutorialTappingTimes = "tappingTutorialTimes";
	public const string TutorialSwipeSideTimes = "swipeSideTutorialTimes";
	public const string TutorialSwipeUpTimes = "swipeUpTutorialTimes";
}
