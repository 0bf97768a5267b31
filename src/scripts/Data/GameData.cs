/*
 * Holds one definition library each for items, characters, badges and input, built from the four
 * lists passed in. A null list gives an empty library, because DefinitionLibrary copies null as an
 * empty list.
 */
using System.Collections.Generic;

public class GameData
{
	/// <summary>
	/// The setters are private, so the libraries stay fixed once the constructor has run.
	/// </summary>
	public DefinitionLibrary<ItemDefinition> Items { get; private set; }
	public DefinitionLibrary<CharacterDefinition> Characters { get; private set; }
	public DefinitionLibrary<BadgeDefinition> Badges { get; private set; }
	public DefinitionLibrary<InputDefinition> Input { get; private set; }

	public GameData(List<ItemDefinition> items, List<CharacterDefinition> characters, List<BadgeDefinition> badges, List<InputDefinition> inputs)
	{
		Items = new DefinitionLibrary<ItemDefinition>(items);
		Characters = new DefinitionLibrary<CharacterDefinition>(characters);
		Badges = new DefinitionLibrary<BadgeDefinition>(badges);
		Input = new DefinitionLibrary<InputDefinition>(inputs);
	}
}
