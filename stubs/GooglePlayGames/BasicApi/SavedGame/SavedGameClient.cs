// Stand-in for the Google Play Games saved-games service (not the real thing): saved games are
// kept per account and filename in the shared store; callbacks run on a later frame.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Saved games of one account.
    /// </summary>
    public class SavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        private readonly PlayGamesPlatform platform;

        internal SavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// Opens the saved game, creating an empty one when missing.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Access(filename, null);
            Metadata metadata = new Metadata { Filename = filename };
            PlayGamesHelper.Queue(() => callback(SavedGameRequestStatus.Success, metadata));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            byte[] data = Access(metadata.Filename, null);
            PlayGamesHelper.Queue(() => callback(SavedGameRequestStatus.Success, data));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Access(metadata.Filename, data);
            Metadata committed = new Metadata { Filename = metadata.Filename };
            PlayGamesHelper.Queue(() => callback(SavedGameRequestStatus.Success, committed));
        }

        /// <summary>
        /// Stores data when given; returns the stored bytes (empty for a new saved game).
        /// </summary>
        private byte[] Access(string filename, byte[] data)
        {
            return PlayGamesStore.Update(state =>
            {
                if (!state.SavedGames.TryGetValue(platform.PlayerId, out Dictionary<string, byte[]> files))
                    state.SavedGames[platform.PlayerId] = files = new Dictionary<string, byte[]>();
                if (data != null || !files.ContainsKey(filename))
                    files[filename] = data ?? new byte[0];
                return files[filename];
            });
        }
    }
}
