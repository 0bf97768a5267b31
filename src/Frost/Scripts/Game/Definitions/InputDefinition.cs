/*
 * Per-device input asset: reference names, an alternate definition, a button name for each action,
 * and a sprite plus label and outline colors for each prompt.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputDefinition : Definition
{
	public List<string> referenceNames = new List<string>();
	public InputDefinition altInputDef;

	public string interactButtonName;
	public string altInteractButtonName;
	public string menuButtonName;
	public string cancelButtonName;
	public string startButtonName;
	/// <summary>
	/// Start and select have button names but no prompt styling.
	/// </summary>
	public string selectButtonName;

	public Sprite interactPromptSprite;
	public Color interactPromptLabelColor;
	public Color interactPromptOutlineColor;
	public Sprite altInteractPromptSprite;
	public Color altInteractPromptLabelColor;
	public Color altInteractPromptOutlineColor;
	public Sprite menuPromptSprite;
	public Color menuPromptLabelColor;
	public Color menuPromptOutlineColor;
	public Sprite cancelPromptSprite;
	public Color cancelPromptLabelColor;
	public Color cancelPromptOutlineColor;
}
