/*
 * Use refuses to dig when a solid collider or an existing hole is close to the character's
 * position, and otherwise starts the dig animation. Step index 1 spawns a dirt pile and an
 * optional particle emitter there. The next step removes the pile and digs: it pops nearby
 * poppers, completes the first incomplete dig zone whose conditions hold, chooses which hole
 * prefab to place, drops the zone's item and calls the zone's Dig. Placed holes are tracked in the
 * world's list, which is capped at eight.
 */
using UnityEngine;

// Digs where the character stands: step 1 the shovel goes in (dirt pile), step 2 it comes out (hole, dig zone, poppers)
public class EquipShovel : Equip
{
	private const string DIG_ANIM_TRIGGER = "dig";
	private const float DIG_RADIUS = 0.25f;
	private const int DIG_HOLE_LIMIT = 8;

	private Vector3 _digPosition;
	private DigPileWB _digPile;

	protected override void Use()
	{
		_digPosition = character.transform.position;

		// Solid things and existing holes block the shovel
		if (PhysicsUtils.ListContainsSolidCollier(Physics2D.OverlapCircleAll(_digPosition, DIG_RADIUS, 1)))
		{
			return;
		}

		for (int i = 0; i < Game.Session.World.current.digHoles.Count; i++)
		{
			DigHoleWB digHole = Game.Session.World.current.digHoles[i];
			// A hole closer than 0.5 units (twice the 0.25 radius) blocks a new dig, so holes
			// never overlap.
			if (digHole != null && Vector2.Distance(digHole.transform.position, _digPosition) < DIG_RADIUS * 2.0f)
			{
				return;
			}
		}

		beingUsed = true;
		character.AnimationTrigger(DIG_ANIM_TRIGGER);
	}

	protected override void Step()
	{
		if (stepIndex == 1)
		{
			_digPile = Instantiate(Game.Session.prefabLibrary.digPile);
			_digPile.transform.SetParent(Game.Session.World.current.worldObjects.transform);
			_digPile.transform.position = _digPosition;

			if (_digPile.digEmitterPrefab != null)
			{
				ParticleEmitter2D emitter = Instantiate(_digPile.digEmitterPrefab);
				emitter.transform.SetParent(Game.Session.World.current.worldObjects.transform);
				emitter.transform.position = _digPosition;
				emitter.Init();
			}
			return;
		}

		// Every step after the first ends the dig, so this relies on step 1 having created the
		// pile.
		beingUsed = false;
		_digPile.Vanish();
		Dig(_digPile.digHolePrefab);
		_digPile = null;
	}

	private void Dig(DigHoleWB digHolePrefab)
	{
		DigZone digZone = null;
		Collider2D[] colliders = Physics2D.OverlapCircleAll(_digPosition, DIG_RADIUS);

		for (int i = 0; i < colliders.Length; i++)
		{
			DigPopperWB digPopper = colliders[i].GetComponent<DigPopperWB>();
			if (digPopper != null)
			{
				digPopper.PopOff(character);
			}

			DigZone zone = colliders[i].GetComponent<DigZone>();
			// Every popper in range pops, but only the first incomplete zone whose conditions are
			// met is taken.
			if (zone != null && digZone == null && !Game.Session.Player.IsDigZoneComplete(zone) && Game.Session.Logic.IsConditionListMet(zone.conditions))
			{
				digZone = zone;
			}
		}

		if (digZone != null)
		{
			Game.Session.Player.CompleteDigZone(digZone);

			// An alternate prefab replaces the pile's hole, and noDigHole then overrides both and
			// leaves no hole.
			if (digZone.altDigHolePrefab != null)
			{
				digHolePrefab = digZone.altDigHolePrefab;
			}

			if (digZone.noDigHole)
			{
				digHolePrefab = null;
			}
		}

		if (digHolePrefab != null)
		{
			AddDigHole(digHolePrefab);
		}

		if (digZone != null)
		{
			// Dug up item pops out of the ground
			if (digZone.itemDefinition != null)
			{
				// The zone's item is dropped at the dig spot and nudged upward so it looks like it
				// pops out.
				DroppableWB droppable = Game.Session.Inventory.DropItem(digZone.itemDefinition, _digPosition);
				droppable.AttemptPreferred(Vector2.up, 0.5f, false, true);
			}

			digZone.Dig();
		}
	}

	private void AddDigHole(DigHoleWB digHolePrefab)
	{
		DigHoleWB digHole = Instantiate(digHolePrefab);
		digHole.transform.SetParent(Game.Session.World.current.worldObjects.transform);
		digHole.transform.position = _digPosition;

		// The oldest holes fill back in
		Game.Session.World.current.digHoles.RemoveAll(x => x == null);
		// Destroyed holes are pruned first so only live holes count toward the limit; adding a
		// ninth live hole vanishes and removes the oldest one at index 0.
		Game.Session.World.current.digHoles.Add(digHole);

		while (Game.Session.World.current.digHoles.Count > DIG_HOLE_LIMIT)
		{
			Game.Session.World.current.digHoles[0].Vanish();
			Game.Session.World.current.digHoles.RemoveAt(0);
		}
	}
}
