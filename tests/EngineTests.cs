/*
 * Tests engine pieces built by hand on a fresh host, not loaded from the game scene: the screen
 * manager's state switching and back stack, the object pool's reuse of recycled instances, the
 * waiting spinner, touch swipes and the hit window. ViewProbe records the enter and exit calls of
 * a state, and RecyclableProbe counts pool restarts and shutdowns, so the tests can see when
 * ScreenManager and ObjectPool call them. Touch feeds one frame of input for each call. The Engine
 * collection defined here turns off parallel runs for every class that joins it, because static
 * state such as ObjectPool.pools and SwipeManager.SwipeDirection is shared between them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

public class ViewProbe : ScreenView
{
	public readonly List<string> calls = new List<string>();
	public override void OnEnterState(ScreenState s, ScreenState from) { calls.Add("enter " + s.name); }
	public override void OnExitState(ScreenState s) { calls.Add("exit " + s.name); }
}

public class RecyclableProbe : MonoBehaviour, IRecyclable
{
	public int restarts, shutdowns;
	void IRecyclable.Restart() { restarts++; }
	void IRecyclable.Shutdown() { shutdowns++; }
}

[Collection("Engine")]
public class EngineTests
{
	/// <summary>
	/// Adds a named ScreenState under the manager that shows the given objects and is marked as a
	/// popup or not.
	/// </summary>
	static ScreenState State(ScreenManager manager, string name, bool popup, params GameObject[] objects)
	{
		var go = new GameObject(name);
		go.transform.SetParent(manager.transform);
		var s = go.AddComponent<ScreenState>();
		s.isPopup = popup;
		s.gameObjects = objects;
		return s;
	}

	[Fact]
	public void ScreenManagerSwitchesStatesKeepingSharedObjectsAndTheBackStack()
	{
		Scene.FreshHost();
		ScreenManager manager = null;
		GameObject v1 = null, v2 = null, shared = null, pop = null;
		Host.LoadScene(() =>
		{
			manager = new GameObject("UIController").AddComponent<ScreenManager>();
			manager.gameSnapshot = new AudioMixerSnapshot(); manager.uiSnapshot = new AudioMixerSnapshot();
			v1 = new GameObject("V1"); v1.AddComponent<ViewProbe>(); v2 = new GameObject("V2"); shared = new GameObject("Shared"); pop = new GameObject("Pop");
			// All views start inactive, so any view found active later was turned on by the state
			// being shown.
			foreach (var v in new[] { v1, v2, shared, pop }) v.SetActive(false);
			State(manager, "WelcomeScreenState", false, v1, shared);
			State(manager, "GameState", false, v2, shared);
			State(manager, "ShopDialogState", true, pop);
		});
		manager.ShowStateWithName("WelcomeScreenState");
		Assert.True(v1.activeSelf && shared.activeSelf);
		Assert.Same(manager.uiSnapshot, AudioMixerSnapshot.current);

		// Shared stays active through the switch because both states list it, while V1 gets its
		// exit call and the game snapshot replaces the UI one.
		manager.ShowStateWithName("GameState");
		Assert.False(v1.activeSelf);
		Assert.True(v2.activeSelf && shared.activeSelf);
		Assert.Equal(new[] { "enter WelcomeScreenState", "exit WelcomeScreenState" }, v1.GetComponent<ViewProbe>().calls);
		Assert.Same(manager.gameSnapshot, AudioMixerSnapshot.current);

		// A popup hides the previous state's objects, shared included, and pushes GameState onto
		// the back stack; ShowPreviousState then pops it off again.
		manager.ShowStateWithName("ShopDialogState");
		Assert.True(pop.activeSelf);
		Assert.False(shared.activeSelf);
		Assert.Equal("GameState", manager.previousStates[0].name);
		manager.ShowPreviousState();
		Assert.Equal("GameState", manager.currentState.name);
		Assert.Empty(manager.previousStates);
		// An unknown name leaves the current state as it was.
		manager.ShowStateWithName("NoSuchState");
		Assert.Equal("GameState", manager.currentState.name);
	}

	[Fact]
	public void ObjectPoolReusesRecycledInstances()
	{
		Scene.FreshHost();
		var prefab = new GameObject("Coin");
		prefab.AddComponent<Recycle>();
		prefab.AddComponent<RecyclableProbe>();
		// The pool is keyed by the prefab's Recycle component, as the GetObjectPool call below
		// shows.
		Host.MakeAsset(prefab);

		var a = ObjectPool.Create(prefab);
		Assert.True(a.activeSelf);
		Assert.Equal(1, a.GetComponent<RecyclableProbe>().restarts);
		ObjectPool.Destroy(a);
		// A second Destroy of an object already in the pool does nothing more, so shutdowns stays
		// at 1.
		ObjectPool.Destroy(a);
		Assert.False(a.activeSelf);
		Assert.Equal(1, a.GetComponent<RecyclableProbe>().shutdowns);
		// Pooled objects wait, inactive, under the ~ObjectPool object.
		Assert.Equal("~ObjectPool", a.transform.parent.name);

		var b = ObjectPool.Create(prefab);
		Assert.Same(a, b);
		Assert.Equal(2, b.GetComponent<RecyclableProbe>().restarts);
		// With the one pooled instance taken, the next Create makes a new one, so the pool counts
		// 2 instances.
		Assert.NotSame(a, ObjectPool.Create(prefab));
		Assert.Equal(2, ObjectPool.GetObjectPool(prefab.GetComponent<Recycle>()).instancesCount);

		// Clear empties the pools at once, while the ~ObjectPool object is gone only after a
		// frame.
		ObjectPool.Clear();
		Host.Frame();
		Assert.Empty(ObjectPool.pools);
		Assert.Null(GameObject.Find("~ObjectPool"));
	}

	[Fact]
	public void WaitingProgressTurnsEveryTenthOfASecond()
	{
		Scene.FreshHost();
		WaitingProgress spinner = null;
		Host.LoadScene(() => spinner = new GameObject("Waiting").AddComponent<WaitingProgress>());
		// Seven frames of 0.05 seconds cover 0.35 seconds, three and a half tenths, which ends
		// with the spinner at 240 degrees on z.
		Host.Run(0.35f, 0.05f);
		Assert.Equal(240f, spinner.transform.localEulerAngles.z, 1);
	}

	/// <summary>
	/// Each call feeds one frame, so a Began touch followed by an Ended touch takes two Host.Frame
	/// calls to play through.
	/// </summary>
	static void Touch(TouchPhase phase, float x, float y)
	{
		var f = new Input.FrameInput();
		f.touches.Add(new Touch { phase = phase, position = new Vector2(x, y) });
		Input.Feed(f);
	}

	[Fact]
	public void SwipeManagerTurnsTouchesIntoSwipes()
	{
		Scene.FreshHost();
		Host.LoadScene(() => new GameObject("Swipes").AddComponent<SwipeManager>());
		// A rise of 100 pixels reads as Up, and the direction lasts for only one frame before it
		// goes back to None.
		Touch(TouchPhase.Began, 100, 100); Touch(TouchPhase.Ended, 100, 200);
		Host.Frame(); Host.Frame();
		Assert.Equal(Swipe.Up, SwipeManager.SwipeDirection);
		Host.Frame();
		Assert.Equal(Swipe.None, SwipeManager.SwipeDirection);

		Touch(TouchPhase.Began, 100, 100); Touch(TouchPhase.Ended, 100, 108);   // up needs 8.75
		Host.Frame(); Host.Frame();
		Assert.Equal(Swipe.None, SwipeManager.SwipeDirection);
		// A move of 6 pixels left and 1 up counts as Left, so a sideways swipe passes at a shorter
		// distance than the 8-pixel upward one that failed.
		Touch(TouchPhase.Began, 100, 100); Touch(TouchPhase.Ended, 94, 101);
		Host.Frame(); Host.Frame();
		Assert.Equal(Swipe.Left, SwipeManager.SwipeDirection);
		Host.Frame();
		Touch(TouchPhase.Began, 100, 100); Touch(TouchPhase.Ended, 100, 96);     // too short
		Host.Frame(); Host.Frame();
		Assert.Equal(Swipe.None, SwipeManager.SwipeDirection);

		// a swipe ends while another finger stays down: it is reported once
		Touch(TouchPhase.Began, 100, 100);
		// The ending touch shares its frame with a second finger moving at 300,300, which is still
		// moving in the next frame.
		var two = new Input.FrameInput();
		two.touches.Add(new Touch { phase = TouchPhase.Ended, position = new Vector2(100, 200) });
		two.touches.Add(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 300) });
		Input.Feed(two);
		Touch(TouchPhase.Moved, 300, 300);
		Host.Frame(); Host.Frame();
		Assert.Equal(Swipe.Up, SwipeManager.SwipeDirection);
		Host.Frame();
		Assert.Equal(Swipe.None, SwipeManager.SwipeDirection);
	}

	[Fact]
	public void HitControllerWindowCountsFromTheLatestHit()
	{
		Scene.FreshHost();
		HitController hit = null;
		Host.LoadScene(() => hit = new GameObject("Player").AddComponent<HitController>());
		// 0.15 s after the second Activate (0.25 s after the first) the hit is still active, but
		// 0.25 s after it the hit is over, so the window counts from the latest call and lasts
		// between 0.15 and 0.25 s.
		hit.Activate();
		Host.Run(0.1f);
		hit.Activate();
		Host.Run(0.15f);
		Assert.True(hit.hitActive);
		Host.Run(0.1f);
		Assert.False(hit.hitActive);
	}
}
