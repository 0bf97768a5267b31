/// <summary>
/// Empty serializable base for data nested inside definition assets.
/// </summary>
[System.Serializable]
public class SubDefinition
{
}
