// Stand-in for the Google Play Games plugin (not the real thing): saved-game types.
namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// A saved game handle: open after Open, closed after CommitUpdate.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// Ignored: the stand-in never has conflicts.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged
    }

    /// <summary>
    /// Metadata changes sent with CommitUpdate; the stand-in has none.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }
}
