/*
 * Lists capture overlay states; unknown is minus one and the rest run one to four.
 */
namespace GooglePlayGames.BasicApi
{
    public enum VideoCaptureOverlayState
    {
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }
}
