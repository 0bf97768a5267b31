/*
 * One day's entry, holding a list of time sub-definitions.
 */
using System.Collections.Generic;

[System.Serializable]
public class WorldInfoDaySubDefinition : SubDefinition
{
	public List<WorldInfoTimeSubDefinition> times = new List<WorldInfoTimeSubDefinition>();
}
