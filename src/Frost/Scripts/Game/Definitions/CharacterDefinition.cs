using System.Collections.Generic;

public class CharacterDefinition : Definition
{
	public string characterName;
	public Character characterPrefab;
	public float movementSpeed;
	public bool notUnique;
	public bool cantDismiss;
	public AudioClipVolPit sfxVoice;
	public AudioClipVolPit sfxFollow;
	public List<GameConditionsActions> preInteractions = new List<GameConditionsActions>();
	public List<GameConditionsActions> postInteractions = new List<GameConditionsActions>();
}
