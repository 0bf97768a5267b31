public static class GameFlag
{
	public const int VALUE_NOT_SET = -1; // what PlayerManager.GetGlobalFlag returns for an unset flag
}
