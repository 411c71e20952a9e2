// Replacement for the multiple-tags helper: each GameObject carries a set of tags beside its
// Unity tag (Instantiate copies them); HasTag also matches the Unity tag.
using UnityEngine;

public static class MultiTagsHelperMethods
{
	public static bool HasTag(this GameObject go, string tag) { return go.tag == tag || go.extraTags.Contains(tag); }
	public static void AddTag(this GameObject go, string tag) { go.extraTags.Add(tag); }
	public static void RemoveTag(this GameObject go, string tag) { go.extraTags.Remove(tag); }
}
