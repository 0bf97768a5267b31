using UnityEngine;

public class ExistConditionsWB : WorldBehavior
{
	protected override void OnStart()
	{
		if (!Game.Session.Logic.IsConditionListMet(conditions))
		{
			Destroy(gameObject);
		}
	}

	protected override void Destructor()
	{
	}
}
