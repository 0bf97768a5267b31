/*
 * Serializable dialog line: speaker index, text, expression index and dialog box style.
 */
using Frost;

[System.Serializable]
public class GameActionDialogLine
{
	public const int SPEAKER_PLAYER = -1;

	public int speaker;
	public string textContent;
	public int expressionIndex;
	public UiDialogBoxStyleType styleType;
}
