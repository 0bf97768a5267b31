/*
 * Destroys its object at start unless the inherited condition list is met.
 */
using UnityEngine;

public class ExistConditionsWB : WorldBehavior
{
	protected override void OnStart()
	{
		if (!Game.Session.Logic.IsConditionListMet(conditions, orCheck))
		{
			Destroy(gameObject);
		}
	}

	protected override void Destructor()
	{
	}
}
