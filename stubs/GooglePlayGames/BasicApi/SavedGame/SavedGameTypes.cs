// Stand-in for the Google Play Games plugin (not the real thing): saved-game types.
namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// A saved game handle, from Open or CommitUpdate.
    /// </summary>
    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    /// <summary>
    /// The stand-in's requests always succeed.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1
    }

    /// <summary>
    /// Ignored: the stand-in never has conflicts.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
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
