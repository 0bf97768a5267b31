/*
 * Keeps a cache of the live Character for each definition not marked notUnique, plus a separate
 * list of the definitions counted as in the scene. Refresh rebuilds both from the scene's objects.
 * GetCharacter reuses the cached instance or instantiates a hidden one from the prefab.
 * RemoveCharacter hides and resets a character but keeps it cached for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterManager
{
	private Dictionary<CharacterDefinition, Character> _characterList = new Dictionary<CharacterDefinition, Character>();

    private List<CharacterDefinition> _charactersInScene = new List<CharacterDefinition>();

	public void Refresh()
	{
		_characterList.Clear();
        _charactersInScene.Clear();


        // Only the first Character found for each unique definition is cached. Later duplicates,
        // and characters whose definition is null or notUnique, are ignored.
        Character[] charactersInScene = Object.FindObjectsOfType<Character>();

		for (int i = 0; i < charactersInScene.Length; i++)
		{
			if (charactersInScene[i].definition != null && !charactersInScene[i].definition.notUnique && !_characterList.ContainsKey(charactersInScene[i].definition))
			{
				_characterList.Add(charactersInScene[i].definition, charactersInScene[i]);
                _charactersInScene.Add(charactersInScene[i].definition);
            }
		}
	}

    public bool IsCharacterInScene(CharacterDefinition characterDef)
    {
        if (characterDef == null) { return false; }
        return _charactersInScene.Contains(characterDef);
    }

    public Character GetCharacter(CharacterDefinition characterDef)
	{
		if (characterDef == null) { return null; }

		//if it's unique but it isn't in it add it
        if (!_charactersInScene.Contains(characterDef) && !characterDef.notUnique) { _charactersInScene.Add(characterDef); }


        // A notUnique definition is never cached, so each call for it creates a new instance.
        if (!_characterList.ContainsKey(characterDef))
		{
			//create at hidden position
			var newCharacter = GameObject.Instantiate(characterDef.characterPrefab);
			newCharacter.transform.SetParent(Game.Session.World.current.worldObjects.transform);
			// The new character is placed at a far offscreen position under the world objects
			// until it is positioned.
			newCharacter.transform.position = new Vector3(-9999, -9999, 0);

            //add to list
            if (!characterDef.notUnique)
            {
                _characterList.Add(characterDef, newCharacter);
            }
            return newCharacter;
		}

		return _characterList[characterDef];
	}

    public Character RemoveCharacter(CharacterDefinition characterDef)
    {
        if (characterDef == null) { return null; }

        // Both checks are needed, because a definition can be marked in scene before any instance
        // is cached.
        if (_charactersInScene.Contains(characterDef) && _characterList.ContainsKey(characterDef))
        {
            //Move character to offscreen position, remove from list
            _characterList[characterDef].transform.position = new Vector3(-9999, -9999, 0);
            _characterList[characterDef].Defaultify();
            // The instance stays in the cache, so a later GetCharacter returns this same reset
            // object. The method always returns null.
            _charactersInScene.Remove(characterDef);
        }
        return null;
    }
}
