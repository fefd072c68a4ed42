// Stand-in for the Google Play Games plugin (not the real thing): a client signed in to one
// account of the fake service kept in PlayGamesSettings.Store.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games client of one account. Callbacks run on a later frame.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            private readonly PlayGamesPlatform platform;

            public LocalUser(PlayGamesPlatform platform)
            {
                this.platform = platform;
            }

            public bool authenticated => platform.IsAuthenticated();

            public void Authenticate(Action<bool> callback)
            {
                platform.Authenticate(callback, false);
            }
        }

        /// <summary>
        /// Last seen version of each match, by match id.
        /// </summary>
        internal readonly Dictionary<string, int> Seen = new Dictionary<string, int>();
        internal readonly string PlayerId;
        private readonly HashSet<string> seenInvitations = new HashSet<string>();
        private readonly string displayName;
        private PlayGamesClientConfiguration configuration;
        private bool authenticated;

        /// <summary>
        /// A client for another account (e.g. the other player's device), without delegates.
        /// </summary>
        public PlayGamesPlatform(string playerId, string displayName)
        {
            PlayerId = playerId;
            this.displayName = displayName;
            localUser = new LocalUser(this);
            TurnBased = new TurnBasedClient(this);
            SavedGame = new SavedGameClient(this);
        }

        /// <summary>
        /// Null until InitializeInstance.
        /// </summary>
        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser { get; private set; }

        public TurnBasedClient TurnBased { get; private set; }

        public SavedGameClient SavedGame { get; private set; }

        /// <summary>
        /// Makes a new Instance, with delegates, for the account of PlayGamesSettings.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            Instance = new PlayGamesPlatform(PlayGamesSettings.PlayerId, PlayGamesSettings.DisplayName);
            Instance.configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Signs in and registers the account; what exists now is not delivered as a change.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (PlayGamesSettings.SignInFails)
            {
                PlayGamesHelper.Queue(() => callback(false));
                return;
            }
            authenticated = true;
            PlayGamesStore.Update(state =>
            {
                if (!state.Accounts.Exists(a => a.Id == PlayerId))
                    state.Accounts.Add(new AccountRecord { Id = PlayerId, Name = displayName });
                Seen.Clear();
                foreach (MatchRecord m in state.Matches)
                    Seen[m.Id] = m.Version;
                seenInvitations.Clear();
                seenInvitations.UnionWith(state.Invited(PlayerId).Select(m => m.Id));
                if (configuration != null && PlayGamesSettings.Launch != null)
                    QueueLaunch(state);
                return true;
            });
            PlayGamesHelper.Queue(() => callback(true));
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public string GetUserDisplayName()
        {
            return displayName;
        }

        /// <summary>
        /// Adds steps to the account's count for the achievement (the stand-in keeps no totals).
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            PlayGamesStore.Update(state =>
            {
                if (!state.Achievements.TryGetValue(PlayerId, out Dictionary<string, int> counts))
                    state.Achievements[PlayerId] = counts = new Dictionary<string, int>();
                counts[achievementID] = counts.GetValueOrDefault(achievementID) + steps;
                return true;
            });
            PlayGamesHelper.Queue(() => callback(true));
        }

        /// <summary>
        /// Passes joined matches whose version changed and new invitations to the delegates.
        /// </summary>
        internal void Poll()
        {
            if (configuration == null || !authenticated)
                return;
            List<TurnBasedMatch> matches = null;
            List<Invitation> invitations = null;
            PlayGamesStore.Read(state =>
            {
                matches = state.Joined(PlayerId).Where(m => !Seen.TryGetValue(m.Id, out int v) || v != m.Version)
                    .Select(m => { Seen[m.Id] = m.Version; return PlayGamesStore.ToMatch(m, PlayerId); }).ToList();
                invitations = state.Invited(PlayerId).Where(m => seenInvitations.Add(m.Id))
                    .Select(PlayGamesStore.ToInvitation).ToList();
                return true;
            });
            foreach (TurnBasedMatch match in matches)
                configuration.MatchDelegate(match, false);
            foreach (Invitation invitation in invitations)
                configuration.InvitationDelegate(invitation, false);
        }

        /// <summary>
        /// Queues (shouldAutoAccept/shouldAutoLaunch true) the launch invitation or match, then clears Launch.
        /// </summary>
        private void QueueLaunch(StoreState state)
        {
            string launch = PlayGamesSettings.Launch;
            PlayGamesSettings.Launch = null;
            MatchRecord invited = state.Invited(PlayerId).FirstOrDefault(m => m.Id == launch);
            MatchRecord joined = state.Joined(PlayerId).FirstOrDefault(m => m.Id == launch);
            if (invited != null)
            {
                Invitation invitation = PlayGamesStore.ToInvitation(invited);
                PlayGamesHelper.Queue(() => configuration.InvitationDelegate(invitation, true));
            }
            else if (joined != null)
            {
                TurnBasedMatch match = PlayGamesStore.ToMatch(joined, PlayerId);
                PlayGamesHelper.Queue(() => configuration.MatchDelegate(match, true));
            }
        }
    }
}
