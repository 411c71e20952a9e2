// Stand-in for the analytics plug-in (GoogleAnalyticsV3, EventHitBuilder), which logs the events
// it is given, and the native share plug-in, which records and logs what it is given; nothing is
// sent or shared.
using System.Collections.Generic;
using UnityEngine;

public class EventHitBuilder
{
	public string category, action, label;
	public long value;
	public EventHitBuilder SetEventCategory(string c) { category = c; return this; }
	public EventHitBuilder SetEventAction(string a) { action = a; return this; }
	public EventHitBuilder SetEventLabel(string l) { label = l; return this; }
	public EventHitBuilder SetEventValue(long v) { value = v; return this; }
	public override string ToString() { return category + "/" + action + "/" + label + "/" + value; }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	static GoogleAnalyticsV3 instance;
	public string bundleIdentifier, bundleVersion, productName;
	void Awake() { instance = this; }
	public static GoogleAnalyticsV3 getInstance() { return instance; }
	public void LogEvent(string category, string action, string label, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(category).SetEventAction(action).SetEventLabel(label).SetEventValue(value));
	}
	public void LogEvent(EventHitBuilder b) { Debug.Log("Analytics: " + b); }
}

public static class NativeShare
{
	public static readonly List<string[]> shared = new List<string[]>();
	public static void Share(string body, string filePath, string url, string subject)
	{
		shared.Add(new[] { body, filePath, url, subject });
		Debug.Log("Share: " + body + " " + filePath);
	}
}
