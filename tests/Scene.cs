using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// Starts the game as the start does (its scene composition, the stand-in server), after
/// resetting what an app restart would.
public static class Scene
{
	static GameServer server;

	/// An empty engine with PlayerPrefs in a new temporary folder.
	public static void FreshHost()
	{
		Host.Reset();
		Debug.echo = false;
		Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "towergame-tests", System.Guid.NewGuid().ToString("N"));
	}

	/// keepData: an app restart on the same device (PlayerPrefs stay); otherwise a fresh install.
	public static void Start(bool keepData = false, System.Action before = null)
	{
		string data = Application.persistentDataPath;
		FreshHost();
		if (keepData) Application.persistentDataPath = data;
		SpriteResolver.scaleFactor = 1;
		Screen.SetResolution(720, 1280, true);
		before?.Invoke();
		SetStatic(typeof(ThemeManager), "_CurrentThemeIndex", -1);
		SetStatic(typeof(ThemeManager), "_RotationValue", 0);
		SetStatic(typeof(PlayerDataManager), "m_StoreController", null);
		SetStatic(typeof(PlayerDataManager), "m_StoreExtensionProvider", null);
		SetStatic(typeof(ObstacleSpawner), "sharedBarrelsFrequency", new TimeFrequency(1f));
		foreach (var f in new[] { "_tapToGoShown", "_jumpOverShown", "_swipeToKillShown", "_watchOutChaserShown" }) SetStatic(typeof(TutorialController), f, false);
		ObjectPool.allowCreateNecessaryInstances = false;
		Random.InitState(7);
		Facebook.Unity.FB.Reset();
		UnityEngine.Advertisements.Advertisement.nextResult = UnityEngine.Advertisements.ShowResult.Finished;
		AudioListener.volume = 1;
		if (server == null) server = new GameServer();
		GameScene.serverUrl = server.url;
		GameScene.ProjectSettings();
		GameScene.Load();
		Commands.Wait(0.1f);
	}

	/// Through the welcome screen into the game, with the tap-to-go tutorial closed.
	public static PlayerControl Play()
	{
		Commands.Wait(6);
		Commands.Tap();
		Commands.Wait(2);
		Commands.Tap();
		Commands.Wait(0.3f);
		return Get<Tower>("Tower").player;
	}

	/// Stops the barrel and oil spawners (their timers run on while inactive, as in Unity).
	public static void StopSpawners()
	{
		var spawners = Get<Tower>("Tower").spawnersGameObject;
		foreach (var s in spawners.GetComponentsInChildren<MonoBehaviour>()) s.CancelInvoke();
		spawners.SetActive(false);
	}

	static void SetStatic(System.Type t, string field, object value)
	{
		t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	public static string State { get { return Get<ScreenManager>("UIController").currentState.name; } }
	public static UIController UI { get { return Get<UIController>("UIController"); } }
	public static PlayerDataManager Data { get { return Engine.inst.playerDataManager; } }

	/// The text of the first active label of that name.
	public static string Label(string name)
	{
		return Object.FindObjectsOfType<Graphic>().Where(g => g.name == name && g.gameObject.activeInHierarchy)
			.Select(g => g is TMP_Text t ? t.text : ((Text)g).text).FirstOrDefault();
	}

	public static ShopCoinsItem GetItem(string id) { return Object.FindObjectsOfType<ShopCoinsItem>().First(i => i.id == id); }

	public static void Click(string name)
	{
		Xunit.Assert.True(Commands.Click(name), "no active button " + name);
	}
}
