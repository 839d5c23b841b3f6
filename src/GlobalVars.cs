/// <summary>
/// Statics shared by scripts: launches, run state (GAME_PAUSED or GAME_RUNNING), sounds and music.
/// </summary>
public static class GlobalVars {

	public const int GAME_PAUSED = 0;
	public const int GAME_RUNNING = 1;

	public static int launches;
	public static int gamestate = GAME_PAUSED;
	public static bool sounds;
	public static bool music;
}
