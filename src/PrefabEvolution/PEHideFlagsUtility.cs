/*
 * Extension methods that switch chosen hideFlags bits on a Unity Object while leaving the other
 * bits as they were; HideFlagsSet picks adding or removing by its bool.
 */
using UnityEngine;

namespace PrefabEvolution
{
	static class PEHideFlagsUtility
	{
	    internal static void HideFlagsSet(this Object obj, HideFlags flags, bool value)
	    {
	        if (value)
	        {
	            AddHideFlags(obj, flags);
	        }
	        else
	        {
	            RemoveHideFlags(obj, flags);
	        }
	    }
	
	    internal static void AddHideFlags(this Object obj, HideFlags flags)
	    {
	        obj.hideFlags = obj.hideFlags | flags;
	    }
	
	    internal static void RemoveHideFlags(this Object obj, HideFlags flags)
	    {
	        // AND with the complement clears only the given bits, so removing HideInHierarchy
	        // keeps DontSave if it was set.
	        obj.hideFlags = obj.hideFlags & ~flags;
	    }
	}
}
