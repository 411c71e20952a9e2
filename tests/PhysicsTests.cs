using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PhysicsTests
{
	[Fact]
	public void BodyRestsOnABlock()
	{
		EngineTests.FreshHost();
		GameObject ball = null;
		Host.LoadScene(() =>
		{
			var block = new GameObject("Block");
			var c = block.AddComponent<BoxCollider>(); c.size = new Vector3(2, 1, 2); c.center = new Vector3(0, -0.5f, 0);
			ball = new GameObject("Ball");
			ball.transform.position = new Vector3(0, 3, 0);
			ball.AddComponent<Rigidbody>();
			ball.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
		});
		Host.Run(2);
		Assert.Equal(0f, ball.transform.position.y, 2);
	}
}
