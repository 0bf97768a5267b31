/*
 * 2D physics helpers: one gathers the colliders of raycast hits into a list, the other tests
 * whether an array holds a collider that is not a trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PhysicsUtils
{
	public static List<Collider2D> ConvertRaycastHitsToColliders(RaycastHit2D[] hits)
	{
		List<Collider2D> colliders = new List<Collider2D>();
		for (int i = 0; i < hits.Length; i++)
		{
			// A hit that struck nothing has a null collider and is left out, so the list can be
			// shorter than hits.
			if (hits[i].collider != null)
			{
				colliders.Add(hits[i].collider);
			}
		}
		return colliders;
	}

	// true when any collider is not a trigger
	public static bool ListContainsSolidCollier(Collider2D[] colliders)
	{
		for (int i = 0; i < colliders.Length; i++)
		{
			// Null entries are skipped, and an empty array returns false.
			if (colliders[i] != null && !colliders[i].isTrigger)
			{
				return true;
			}
		}
		return false;
	}
}
