/*
 * Serializable group that pairs a list of conditions with a list of actions, plus a label, an
 * OR-check switch and random-selection settings.
 */
using System.Collections.Generic;
using Frost;

[System.Serializable]
public class GameConditionsActions : SubDefinition
{
	//--Properties-----------------------------------

	public string label;
	public bool orCheck;
	public bool singleRandom;
	public string randomCycleFlag;
	public List<GameCondition> conditions = new List<GameCondition>();
	public List<GameAction> actions = new List<GameAction>();
}
