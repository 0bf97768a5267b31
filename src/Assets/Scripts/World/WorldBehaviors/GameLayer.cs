/// <summary>
/// Physics layer index for interactive objects, kept as a constant.
/// </summary>
public static class GameLayer
{
	public const int INTERACTIVE = 8;
}
