/*
 * Static access to the current session, definition data and persistence, and to Rewired player 0
 * as the input source.
 */
using Rewired;

public static class Game
{
    public static GameSession Session { get; set; }

    public static GameData Data { get; set; }

    public static GamePersistence Persistence { get; set; }

    public static Player Input
    {
        get { return ReInput.players.GetPlayer(0); }
    }
}
