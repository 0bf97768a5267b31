/*
 * Turns raw text into display text: line breaks, bracket tags filled from game state, and brace
 * tags wrapped in rich-text colour. It also tracks which input device the player last used so
 * button names match that device. Update watches a few keys to switch to each definition's
 * alternate input set, and on any button press UpdateActiveController raises an event when the
 * resolved definition changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Frost;

public class LocalizationManager
{
	//--Delegates-------------------------------------

	public delegate void LocalizationDelegate(InputDefinition inputDef);

	//--Events----------------------------------------

	public event LocalizationDelegate ActiveControllerChangedEvent;

	//--Constants-------------------------------------

	private const int INPUT_DEFINITION_ID_KEYBOARD = 1;
	/// <summary>
	/// Hex colour strings placed after "&lt;color=#" in rich-text markup.
	/// </summary>
	private const string TEXT_COLOR_ITEM = "387C9DFF";
	private const string TEXT_COLOR_HINT = "A03FC3FF";
	private const string TEXT_COLOR_SILENT = "999999FF";
	private const string TEXT_COLOR_STONEFADE = "6373A5FF";
	private const string TEXT_COLOR_ERROR = "FFFFFFFF";
	private const string TEXT_COLOR_INPUT = "2A4340FF";
	private const string TEXT_COLOR_QUEST = "AAD3F7FF";
	private const string TEXT_COLOR_BADGE = "EDAA67FF";

	//--Properties------------------------------------

	private InputDefinition _activeInputDefinition;
	/// <summary>
	/// Substituted for the [hot.string] tag; written through the set-only property.
	/// </summary>
	private string _hotString;
	/// <summary>
	/// Q, W or E switches to a definition's alternate input set, and Z, X or C switches back;
	/// GetLastActiveInputDefinition reads this flag.
	/// </summary>
	private bool _useAltInputDef;

	public string hotString { set { _hotString = value; } }

	//------------------------------------------------
	// Update
	//------------------------------------------------

	public void Update()
	{
		// If keys from both groups go down in the same frame, the second check wins and the flag
		// ends up false.
		if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.E))
		{
			if (_useAltInputDef == false)
			{
				_useAltInputDef = true;
			}
		}
		if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.C))
		{
			if (_useAltInputDef == true)
			{
				_useAltInputDef = false;
			}
		}
		if (Game.Input.GetAnyButtonDown() || Game.Input.GetAnyNegativeButtonDown())
		{
			UpdateActiveController();
		}
	}

	//------------------------------------------------
	// General
	//------------------------------------------------

	public void UpdateActiveController()
	{
		// The event fires only when the resolved definition differs by reference from the stored
		// one, so repeated presses on one device raise it once.
		InputDefinition activeInput = GetLastActiveInputDefinition();
		if (activeInput != _activeInputDefinition)
		{
			if (ActiveControllerChangedEvent != null)
			{
				ActiveControllerChangedEvent(activeInput);
			}
			_activeInputDefinition = activeInput;
		}
	}

	/// <summary>
	/// Runs three passes in order: "&lt;&gt;" becomes a newline, then [..] tags, then {..} tags. A
	/// pass stops when the first opening bracket has no closing bracket after it. Replace swaps
	/// every copy of identical tag text at once. For example, "Press
	/// [input.interact]&lt;&gt;{item.Key}" becomes the coloured button name, a newline, and "Key"
	/// in the item colour.
	/// </summary>
	public string Localize(string str)
	{
		while (str.Contains("<>"))
		{
			str = str.Replace("<>", "\n");
		}
		while (str.Contains("[") && str.IndexOf("]", str.IndexOf("[")) != -1)
		{
			int sIndex = str.IndexOf("[");
			// The extracted tag keeps its brackets so Replace removes them too.
			string tag = str.Substring(sIndex, str.IndexOf("]", sIndex) + 1 - sIndex);
			str = str.Replace(tag, SwapTag(tag));
		}
		while (str.Contains("{") && str.IndexOf("}", str.IndexOf("{")) != -1)
		{
			int sIndex = str.IndexOf("{");
			string tag = str.Substring(sIndex, str.IndexOf("}", sIndex) + 1 - sIndex);
			str = str.Replace(tag, SwapColor(tag));
		}
		return str;
	}

	/// <summary>
	/// Strips the brackets and splits the tag on dots. A tag without a dot or with an unknown
	/// category becomes an empty string, which removes it from the text.
	/// </summary>
	private string SwapTag(string tag)
	{
		tag = tag.Substring(1, tag.Length - 2);
		if (tag.Contains(".") == false)
		{
			return string.Empty;
		}
		string[] tagValues = tag.Split('.');
		string result = string.Empty;
		switch (tagValues[0])
		{
			case "input":
			{
				InputDefinition inputDef = GetLastActiveInputDefinition();
				switch (tagValues[1])
				{
					case "interact":
					{
						result = inputDef.interactButtonName;
						break;
					}
					case "altinteract":
					{
						result = inputDef.altInteractButtonName;
						break;
					}
					case "menu":
					{
						result = inputDef.menuButtonName;
						break;
					}
					case "cancel":
					{
						result = inputDef.cancelButtonName;
						break;
					}
					case "start":
					{
						result = inputDef.startButtonName;
						break;
					}
					case "select":
					{
						result = inputDef.selectButtonName;
						break;
					}
				}
				// Applied even when the action name is unknown, giving an empty coloured span.
				result = "<color=#" + TEXT_COLOR_INPUT + ">" + result + "</color>";
				break;
			}
			case "follower":
			{
				if (Game.Session.Player.followCharacterDefinitions.Count > 0)
				{
					// The parsed index is clamped, so [follower.5] with two followers names the
					// second one; with no followers the tag becomes empty.
					result = Game.Session.Player.followCharacterDefinitions[Mathf.Clamp(tagValues[1].ParseIntValue(), 0, Game.Session.Player.followCharacterDefinitions.Count - 1)].characterName;
				}
				break;
			}
			case "badge":
			{
				if (tagValues[1] == "last")
				{
					BadgePlayerData badgePlayerData = Game.Session.Player.GetLastBadgePlayerData(true);
					if (badgePlayerData != null)
					{
						result = "<color=#" + TEXT_COLOR_BADGE + ">" + badgePlayerData.badgeDefinition.badgeName + "</color>";
					}
				}
				break;
			}
			case "quest":
			{
				result = "<color=#" + TEXT_COLOR_QUEST + ">\"" + tagValues[1] + "\"</color>";
				// Plays a sound each time this tag is swapped; identical quest tags in one string
				// are replaced together, so they play it once.
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxQuestNotification);
				break;
			}
			case "wo":
			{
				WorldObject worldObject = GameObject.Find(tagValues[1]).GetComponent<WorldObject>();
				switch (tagValues[2])
				{
					case "state":
					{
						// The tag's fourth part is an offset: if the state is 2,
						// "[wo.Name.state.1]" gives "3", and "statestr" turns the same sum into
						// "three".
						result = (worldObject.playerData.state + tagValues[3].ParseIntValue()).ToString();
						break;
					}
					case "statestr":
					{
						result = StringifyInt(worldObject.playerData.state + tagValues[3].ParseIntValue());
						break;
					}
					case "secondarystate":
					{
						result = (worldObject.playerData.secondaryState + tagValues[3].ParseIntValue()).ToString();
						break;
					}
				}
				break;
			}
			case "hot":
			{
				if (tagValues[1] == "string")
				{
					result = _hotString;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Falls back to the first joystick, then the keyboard, when no controller was active. A
	/// joystick matches the first definition whose reference names include its name. Any other
	/// device, or an unmatched joystick, uses the keyboard definition. The alternate set replaces
	/// the result only when it exists.
	/// </summary>
	public InputDefinition GetLastActiveInputDefinition()
	{
		Controller controller = Game.Input.controllers.GetLastActiveController();
		if (controller == null)
		{
			if (Game.Input.controllers.joystickCount > 0)
			{
				controller = Game.Input.controllers.Joysticks[0];
			}
			else
			{
				controller = Game.Input.controllers.Keyboard;
			}
		}
		InputDefinition inputDef = null;
		switch (controller.type)
		{
			case ControllerType.Joystick:
			{
				List<InputDefinition> inputDefs = Game.Data.Input.GetAll();
				for (int i = 0; i < inputDefs.Count; i++)
				{
					if (inputDefs[i].referenceNames.Contains(controller.name))
					{
						inputDef = inputDefs[i];
						break;
					}
				}
				break;
			}
		}
		if (inputDef == null)
		{
			inputDef = Game.Data.Input.Get(INPUT_DEFINITION_ID_KEYBOARD);
		}
		if (_useAltInputDef == true && inputDef.altInputDef != null)
		{
			inputDef = inputDef.altInputDef;
		}
		return inputDef;
	}

	private string SwapColor(string tag)
	{
		tag = tag.Substring(1, tag.Length - 2);
		if (tag.Contains(".") == false)
		{
			return string.Empty;
		}
		// Splitting into at most two parts lets the display text contain dots, as in "{hint.Wait
		// 1.5 s}".
		string[] tagValues = tag.Split(new char[] { '.' }, 2);
		string result = "<color=#";
		switch (tagValues[0])
		{
			case "item":
			{
				result += TEXT_COLOR_ITEM;
				break;
			}
			case "t-hint":
			case "hint":
			{
				result += TEXT_COLOR_HINT;
				break;
			}
			case "silent":
			{
				result += TEXT_COLOR_SILENT;
				break;
			}
			case "stonefade":
			{
				result += TEXT_COLOR_STONEFADE;
				break;
			}
			default:
			{
				result += TEXT_COLOR_ERROR;
				break;
			}
		}
		result += ">" + tagValues[1] + "</color>";
		// Once the tutorial flag has any value, "t-hint" text is returned without colour.
		if (tagValues[0] == "t-hint" && Game.Session.Player.GetGlobalFlag("tutorial_complete") != GameFlag.VALUE_NOT_SET)
		{
			return tagValues[1];
		}
		return result;
	}

	/// <summary>
	/// Only 1 to 5 get words; any other value, including negatives and values above five, gives
	/// "zero".
	/// </summary>
	private string StringifyInt(int number)
	{
		switch (number)
		{
			case 1:
			{
				return "one";
			}
			case 2:
			{
				return "two";
			}
			case 3:
			{
				return "three";
			}
			case 4:
			{
				return "four";
			}
			case 5:
			{
				return "five";
			}
		}
		return "zero";
	}
}
