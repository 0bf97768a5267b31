/// <summary>
/// Shared state values for world behaviours.
/// </summary>
public static class WBP
{
	public const int DEFAULT = 0; // a world object's state before anything happened to it
}
