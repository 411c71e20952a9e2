/*
 * Adds end-index and membership helpers to a from/count range, treated as the half-open span from
 * to from+count-1.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Prinovio
{
	internal static class RangeExtensions
	{
		public static int Last(this Range range)
		{
			if(range.count == 0)
			{
				throw new System.InvalidOperationException("Empty range has no to()");
			}
			// For example, from 3 and count 4 give 6.
			return range.from + range.count - 1;
		}

		public static bool Contains(this Range range, int num)
		{
			return num >= range.from && num < range.from+range.count;
		}
	}
}
