/*
 * Builds small scenes by hand to check FallingObject and MovedObstacle against bare colliders,
 * then uses the full scene to check that oil sets things on fire. Block makes a 2 × 1 × 2 ground
 * box whose top face sits at the given y, since its collider centre is half a unit below the
 * transform. Barrel makes a sphere body whose bottom touches its transform's y. Both use layers
 * from GameScene.ProjectSettings, so each hand-built test calls it after Scene.FreshHost and
 * before loading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PhysicsTests
{
	static GameObject Block(float y)
	{
		var block = new GameObject("Block") { layer = LayerMask.NameToLayer("Ground") };
		block.transform.position = new Vector3(0, y, 0);
		var c = block.AddComponent<BoxCollider>(); c.size = new Vector3(2, 1, 2); c.center = new Vector3(0, -0.5f, 0);
		return block;
	}

	static FallingObject Barrel(float y)
	{
		var barrel = new GameObject("Barrel") { layer = LayerMask.NameToLayer("Obstacle") };
		barrel.transform.position = new Vector3(0, y, 0);
		barrel.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		var sphere = barrel.AddComponent<SphereCollider>();
		sphere.radius = 0.45f; sphere.center = new Vector3(0, 0.45f, 0);
		return barrel.AddComponent<FallingObject>();
	}

	[Fact]
	public void FallingObjectDropsThroughItsFloorLandsOnTheNextAndRearms()
	{
		Scene.FreshHost();
		GameScene.ProjectSettings();
		FallingObject barrel = null;
		// Seeds Unity's random generator before the scene loads, so each run draws the same
		// values.
		Random.InitState(3);
		Host.LoadScene(() => { Block(0); Block(-7); barrel = Barrel(0.05f); });
		Host.Run(0.3f);
		// Starting 0.05 above the block, the barrel settles onto the top face at y 0 within 0.3 s
		// and is not yet falling.
		Assert.Equal(0f, barrel.transform.position.y, 2);
		Assert.False(barrel.isFalling);
		Host.Run(0.9f);
		// By 1.2 s it is falling and on the FallingObstacle layer, which lets it drop through its
		// own floor.
		Assert.True(barrel.isFalling);
		Assert.Equal(LayerMask.NameToLayer("FallingObstacle"), barrel.gameObject.layer);
		Host.Run(1.1f);
		Assert.False(barrel.isFalling);
		// By 2.3 s it has landed on the block at −7, back on the Obstacle layer and at rest.
		Assert.Equal(-7f, barrel.transform.position.y, 2);
		Assert.Equal(LayerMask.NameToLayer("Obstacle"), barrel.gameObject.layer);
		Assert.Equal(Vector3.zero, barrel.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void AnObstacleKillerExplodesWhatFallsOnIt()
	{
		Scene.FreshHost();
		GameScene.ProjectSettings();
		FallingObject barrel = null;
		Host.LoadScene(() =>
		{
			var killer = Block(-3);
			killer.tag = "ObstacleKiller";
			killer.layer = LayerMask.NameToLayer("ObstacleKiller");
			barrel = Barrel(0);
		});
		Host.Run(2);
		// Unity's bool conversion is false once the object is destroyed, so this checks that the
		// killer removed the barrel.
		Assert.False(barrel);
	}

	[Fact]
	public void MovedObstacleRollsAlongTheFloorAndTurnsAtTheEdge()
	{
		Scene.FreshHost();
		GameScene.ProjectSettings();
		MovedObstacle chaser = null;
		Host.LoadScene(() =>
		{
			var floor = Block(0);
			// The floor is widened to 14 units, from x −7 to 7, so the chaser has room to roll
			// before the edge.
			floor.GetComponent<BoxCollider>().size = new Vector3(14, 1, 2);
			var go = new GameObject("Chaser") { layer = LayerMask.NameToLayer("Obstacle") };
			new GameObject("Pivot").transform.SetParent(go.transform);
			go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
			go.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
			chaser = go.AddComponent<MovedObstacle>();
			chaser.speed = 5;
		});
		Host.Run(0.5f);
		// At speed 5 for 0.5 s the chaser covers about 2.5 units, which is inside the asserted 2
		// to 3.
		Assert.InRange(chaser.transform.position.x, 2, 3);
		Assert.Equal(0f, chaser.transform.position.y, 2);
		Host.Run(1);
		Assert.False(chaser.moveRight);
		Assert.InRange(chaser.transform.position.x, 0, 5);
	}

	[Fact]
	public void OilSetsBarrelsAndEnemiesOnFire()
	{
		Scene.Start();
		var theme = Scene.Get<ThemeManager>("Tower").CurrentTheme;
		var enemy = ObjectPool.Create(theme.enemyFactory.prefabs[0].obstacle);
		enemy.transform.position = new Vector3(0, 30, 0);
		var barrelPrefab = Scene.Get<ObstacleFactory>("FallingBarrelFactory").prefabs[0].obstacle;
		var barrel = ObjectPool.Create(barrelPrefab);
		barrel.transform.position = new Vector3(4, 30, 0);
		var oil = new GameObject("Oil") { tag = "Oil" };
		oil.AddComponent<Rigidbody>().isKinematic = true;
		// The trigger is 20 units wide, so from x 0 it covers both the enemy at x 0 and the barrel
		// at x 4.
		var c = oil.AddComponent<BoxCollider>(); c.isTrigger = true; c.size = new Vector3(20, 4, 4);
		oil.transform.position = new Vector3(0, 30, 0);
		Host.Run(0.05f);
		Assert.True(enemy.GetComponent<JumpingObstacle>().onFire.activeSelf);
		Assert.True(barrel.HasTag("OnFire"));
		// A burning barrel is no longer destroyable at a jump and carries a Fire child.
		Assert.False(barrel.GetComponent<Obstacle>().destroyableAtJump);
		Assert.NotNull(barrel.GetComponentsInChildren<Recycle>().FirstOrDefault(r => r.name.StartsWith("Fire")));
	}
}
