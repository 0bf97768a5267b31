using Frost;

[System.Serializable]
public class GameActionDialogLine
{
	public int speaker;
	public string textContent;
	public int expressionIndex;
	public UiDialogBoxStyleType styleType;
}
