/*
 * Serializable record for one game action. It holds a type selector and paired int, float, string
 * and bool slots. It also holds references to characters, items, scene objects and audio, plus an
 * ordered list of dialog lines.
 */
using System.Collections.Generic;
using UnityEngine;
using Frost;

[System.Serializable]
public class GameAction : SubDefinition
{
	public bool editorAutoFilled;
	public GameActionType type;
	public int intValue;
	public int intValue2;
	public float floatValue;
	public float floatValue2;
	public string stringValue;
	public string stringValue2;
	public bool boolValue;
	public bool boolValue2;
	public CharacterDefinition leftCharacterDefinition;
	public CharacterDefinition rightCharacterDefinition;
	public Cutscene cutscene;
	public string flagName;
	public ItemDefinition itemDefinition;
	public Npc npc;
	public MonoBehaviour monoBehaviour;
	public WorldObject worldObject;
	public LocalState localState;
	public BadgeDefinition badgeDefinition;
	public AudioClip audioClip;
	public AudioClipVolPit audioClipVolPit;
	/// <summary>
	/// Starts as an empty list, so a newly constructed action has zero lines rather than null.
	/// </summary>
	public List<GameActionDialogLine> dialogLines = new List<GameActionDialogLine>();
}
