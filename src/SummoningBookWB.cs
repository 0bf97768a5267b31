/*
 * Matches the summoning circle and the skull torch colours against a list of recipes. Whenever the
 * circle or any torch changes, it sets localState to 1 if the circle's state is not 0 and every
 * torch has a colour (index not -1), and to 0 otherwise. On interaction it takes the first recipe
 * that matches, sets that recipe's scene flag and starts its cutscene; if none matches, it starts
 * the failure cutscene. In both cases localState is reset to 0 afterwards.
 */
using UnityEngine;

public class SummoningBookWB : WorldBehavior
{
// Public
	public LocalState localState;

	public ColoredSkullTorchLogic skullTorchLogic;
	public SummoningCircleWB summoningCircle;

	public Cutscene failureCutscene;
	public SummoningBookWBRecipeInfo[] summonRecipes;
// Private
	int _summonRecipeIndex;

// Properties
	public int summonRecipeIndex {
		get { return _summonRecipeIndex; }
	}

// Start
	protected override void OnStart ()
	{
		summoningCircle.SummoningCircleChangedEvent += OnSummoningCircleChanged;
		for (int i = 0; i < skullTorchLogic.skullTorches.Length; i++)
		{
			skullTorchLogic.skullTorches[i].SkullTorchChangedEvent += OnSkullTorchChanged;
		}

		Refresh();
	}
	void Refresh ()
	{
		bool hasRequirements = true;
		if (summoningCircle.worldObject.playerData.state == 0)
		{
			hasRequirements = false;
		}
		for (int i = 0; i < skullTorchLogic.skullTorches.Length; i++)
		{
			// A colour index of -1 marks a torch with no colour.
			if (skullTorchLogic.skullTorches[i].colorInfoIndex == -1)
			{
				hasRequirements = false;
			}
		}
		if (hasRequirements)
		{
			localState.state = 1;
		}
		else
		{
			localState.state = 0;
		}
	}

// Interaction
	protected override void OnCharacterInteract (Character character)
	{
		// Check for any recipe matches
		_summonRecipeIndex = -1;
		for (int i = 0; i < summonRecipes.Length; i++)
		{
			bool match = true;
			// The circle's secondaryState holds the id of the item placed there, so a recipe needs
			// a filled circle with matching remains. For example, remains id 7 matches only when
			// secondaryState is 7.
			if (summoningCircle.worldObject.playerData.state == 0 || summoningCircle.worldObject.playerData.secondaryState != summonRecipes[i].remainsItemDef.id)
			{
				match = false;
			}
			for (int j = 0; j < skullTorchLogic.skullTorches.Length; j++)
			{
				// skullTorchColorIndexes is read by torch position, so each recipe needs at least
				// as many entries as there are torches.
				if (skullTorchLogic.skullTorches[j].colorInfoIndex != summonRecipes[i].skullTorchColorIndexes[j])
				{
					match = false;
				}
			}

			// The first match wins, so earlier recipes take priority over later ones that also
			// match.
			if (match)
			{
				_summonRecipeIndex = i;
				break;
			}
		}

		if (_summonRecipeIndex > -1)
		{
			Game.Session.Player.SetSceneFlag(null, summonRecipes[_summonRecipeIndex].summonSceneFlag);
			Game.Session.Cutscenes.StartCutscene(summonRecipes[_summonRecipeIndex].summonCutscene);
		}
		else
		{
			Game.Session.Cutscenes.StartCutscene(failureCutscene);
		}

	// Reset local state
		localState.state = 0;
	}

// Events
	void OnSummoningCircleChanged ()
	{
		Refresh();
	}
	void OnSkullTorchChanged (ColoredSkullTorchWB skullTorch)
	{
		Refresh();
	}

// Destructor
	protected override void Destructor ()
	{
		summoningCircle.SummoningCircleChangedEvent -= OnSummoningCircleChanged;
		for (int i = 0; i < skullTorchLogic.skullTorches.Length; i++)
		{
			skullTorchLogic.skullTorches[i].SkullTorchChangedEvent -= OnSkullTorchChanged;
		}
	}
}
