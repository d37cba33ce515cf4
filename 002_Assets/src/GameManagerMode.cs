/// <summary>
/// What the new-game screen sets up: a Local game on this device (hot seat and AI), an Online
/// game with friends, or a Ranked game through the matchmaking queue.
/// </summary>
public enum GameManagerMode
{
    Local = 0,
    Online = 1,
    Ranked = 2
}
