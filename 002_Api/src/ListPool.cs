/*
 * A static pool of reusable List<T> objects, one pool per element type. Callers Get a list, use
 * it, then Release it, which empties it for the next Get.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

internal static class ListPool<T>
{
	// Object pool to avoid allocations.
	private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, delegate(List<T> l) { l.Clear(); });

	public static List<T> Get()
	{
		return s_ListPool.Get();
	}

	public static void Release(List<T> toRelease)
	{
		s_ListPool.Release(toRelease);
	}
}
