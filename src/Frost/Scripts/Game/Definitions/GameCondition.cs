/*
 * Serializable condition record: a type selector, a number comparison, inverse and retroactive
 * switches, and value slots and definition references to pair with it.
 */
using Frost;

[System.Serializable]
public class GameCondition : SubDefinition
{
	public GameConditionType type;
	public bool boolValue;
	public int intValue;
	public float floatValue;
	public string stringValue;
	public UniqueId uniqueId;
	public NumberComparisonType comparison;
	public bool retroactive;
	public bool inverse;
	public string flagName;
	public ItemDefinition itemDefinition;
	public Npc npc;
	public LocalState localState;
	public CharacterDefinition characterDefinition;
	public LiftableDefinition liftableDefinition;
	public BadgeDefinition badgeDefinition;
	public BadgeType badgeType;
}
