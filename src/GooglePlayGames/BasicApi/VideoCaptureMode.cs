/*
 * Lists video capture modes, with minus one for unknown.
 */
namespace GooglePlayGames.BasicApi
{
    public enum VideoCaptureMode
    {
        Unknown = -1,
        File = 0,
        Stream = 1
    }
}
