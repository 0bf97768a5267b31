using UnityEngine;

public class SmellshroomsLogic : MonoBehaviour
{
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public const string SCENE_FLAG_TOXIC_COLLECTED = "toxic_collected";
	
	public CharacterDefinition smellCharacterDefinition; // The follower who can smell which shrooms are safe
	public SmellshroomWB[] smellshrooms;
	public string[] descriptions; // What the follower says of each shroom
	public bool[] nonToxic;
	public Cutscene toxicCutscene;
	
	//--------------------------------------------------------------------------
	// SETUP
	//--------------------------------------------------------------------------
	
	private void Start()
	{
		for(int i = 0; i < smellshrooms.Length; i++)
		{
			smellshrooms[i].shroomsIndex = i;
			smellshrooms[i].Init(this, descriptions[i], nonToxic[i]);
		}
	}
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------
	
	// A shroom picked without knowing it is safe makes the player sick
	public void SetToxicCollected(int index)
	{
		Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_TOXIC_COLLECTED);
		
		if(toxicCutscene != null)
			Game.Session.Cutscenes.StartCutscene(toxicCutscene);
	}
}
