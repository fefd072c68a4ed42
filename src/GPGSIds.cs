/*
 * Defines achievement IDs as string constants; because they are const, their values are compiled
 * into each caller, so callers in other assemblies need rebuilding when the values change.
 */
using GooglePlayGames.BasicApi;

public static class GPGSIds
{
    public const string achievement_perfect_loser = "YOUR_ACHIEVEMENT_ID_PERFECT_LOSER";

    public const string achievement_game_master = "YOUR_ACHIEVEMENT_ID_GAME_MASTER";

    public const string achievement_winning_games = "YOUR_ACHIEVEMENT_ID_WINNING_GAMES";

    public const string achievement_losing = "YOUR_ACHIEVEMENT_ID_LOSING";

    public const string achievement_grand_game_master = "YOUR_ACHIEVEMENT_ID_GRAND_GAME_MASTER";
}
