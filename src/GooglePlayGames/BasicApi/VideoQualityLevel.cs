/*
 * Lists video quality levels from zero up, with unknown as minus one.
 */
namespace GooglePlayGames.BasicApi
{
    public enum VideoQualityLevel
    {
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
