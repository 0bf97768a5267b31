/*
 * Asset data for a character: name, prefab, movement speed, uniqueness and dismiss flags, sounds,
 * dialog portraits and interaction lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDefinition : Definition
{
	public string characterName;
	public Character characterPrefab;
	/// <summary>
	/// PlayerAvatar multiplies walk input by this speed.
	/// </summary>
	public float movementSpeed;
	public bool notUnique;
	public bool cantDismiss;
	public AudioClipVolPit sfxVoice;
	public AudioClipVolPit sfxFollow;
	public List<Sprite> portraitSprites = new List<Sprite>(); // dialog portrait by expression index
	public List<GameConditionsActions> preInteractions = new List<GameConditionsActions>();
	public List<GameConditionsActions> postInteractions = new List<GameConditionsActions>();
}
