// Stand-in for the Google Play Games plugin (not the real thing).
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Options for PlayGamesPlatform.InitializeInstance: the delegates for incoming changes.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
        internal InvitationReceivedDelegate InvitationDelegate;
        internal MatchDelegate MatchDelegate;

        public class Builder
        {
            private readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            /// <summary>
            /// Saved games are always on in the stand-in.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                config.InvitationDelegate = invitationDelegate;
                return this;
            }

            public Builder WithMatchDelegate(MatchDelegate matchDelegate)
            {
                config.MatchDelegate = matchDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }
}
