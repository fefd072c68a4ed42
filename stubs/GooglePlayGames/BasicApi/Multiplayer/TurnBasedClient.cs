// Stand-in for the Google Play Games turn-based service (not the real thing): each call changes
// the shared store at once; only its callback waits for a later frame.
using System;
using System.Linq;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Turn-based matches of one account.
    /// </summary>
    public class TurnBasedClient
    {
        private readonly PlayGamesPlatform platform;

        internal TurnBasedClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// The "invitation screen" picks the first other account that has signed in before.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant,
            Action<bool, TurnBasedMatch> callback)
        {
            // This stub ignores minOpponents, maxOpponents and variant, unlike the plugin, which
            // passes them to the invitation screen; here every match gets exactly two seats, "p_1"
            // for the caller (already joined and holding the turn) and "p_2" for the other
            // account, and no screen is shown.
            TurnBasedMatch match = PlayGamesStore.Update(state =>
            {
                AccountRecord other = state.Accounts.Find(a => a.Id != platform.PlayerId);
                if (other == null)
                    return null;
                MatchRecord m = new MatchRecord { Id = "m" + ++state.MatchCount, Pending = "p_1" };
                m.Participants.Add(new ParticipantRecord { Id = "p_1", PlayerId = platform.PlayerId,
                    Name = platform.GetUserDisplayName(), Status = ParticipantStatus.Joined });
                m.Participants.Add(new ParticipantRecord { Id = "p_2", PlayerId = other.Id, Name = other.Name });
                state.Matches.Add(m);
                return Changed(m);
            });
            PlayGamesHelper.Queue(() => callback(match != null, match));
        }

        public void AcceptInvitation(string invitationId, Action<bool, TurnBasedMatch> callback)
        {
            TurnBasedMatch match = Answer(invitationId, ParticipantStatus.Joined);
            PlayGamesHelper.Queue(() => callback(match != null, match));
        }

        /// <summary>
        /// Declining completes the match.
        /// </summary>
        public void DeclineInvitation(string invitationId)
        {
            Answer(invitationId, ParticipantStatus.Declined);
        }

        public void TakeTurn(TurnBasedMatch match, byte[] data, string pendingParticipantId, Action<bool> callback)
        {
            Change(match, callback, (m, self) =>
            {
                if (m.Status != MatchStatus.Active || m.Pending != self.Id
                    || !m.Participants.Exists(p => p.Id == pendingParticipantId))
                    return false;
                m.Data = data;
                m.Pending = pendingParticipantId;
                m.Turns++;
                return true;
            });
        }

        public void Finish(TurnBasedMatch match, byte[] data, MatchOutcome outcome, Action<bool> callback)
        {
            Change(match, callback, (m, self) =>
            {
                if (m.Status != MatchStatus.Active || m.Pending != self.Id)
                    return false;
                m.Data = data;
                m.Results = outcome.Results.ToDictionary(r => r.Key, r => r.Value);
                m.Status = MatchStatus.Complete;
                return true;
            });
        }

        public void AcknowledgeFinished(TurnBasedMatch match, Action<bool> callback)
        {
            Change(match, callback, (m, self) => m.Status == MatchStatus.Complete && (self.Acknowledged = true));
        }

        public void Cancel(TurnBasedMatch match, Action<bool> callback)
        {
            Change(match, callback, (m, self) =>
            {
                if (m.Status != MatchStatus.Active)
                    return false;
                m.Status = MatchStatus.Complete;
                return true;
            });
        }

        public void Leave(TurnBasedMatch match, Action<bool> callback)
        {
            LeaveDuringTurn(match, null, callback);
        }

        /// <summary>
        /// Leaves, handing the turn to pendingParticipantId (Leave passes null: unchanged).
        /// </summary>
        public void LeaveDuringTurn(TurnBasedMatch match, string pendingParticipantId, Action<bool> callback)
        {
            Change(match, callback, (m, self) =>
            {
                if (self.Status == ParticipantStatus.Left)
                    return false;
                self.Status = ParticipantStatus.Left;
                m.Status = MatchStatus.Complete;
                m.Pending = pendingParticipantId ?? m.Pending;
                return true;
            });
        }

        /// <summary>
        /// The matches the account has joined, in creation order.
        /// </summary>
        public void GetAllMatches(Action<TurnBasedMatch[]> callback)
        {
            TurnBasedMatch[] matches = PlayGamesStore.Read(state =>
                state.Joined(platform.PlayerId).Select(m => PlayGamesStore.ToMatch(m, platform.PlayerId)).ToArray());
            PlayGamesHelper.Queue(() => callback(matches));
        }

        public void GetAllInvitations(Action<Invitation[]> callback)
        {
            Invitation[] invitations = PlayGamesStore.Read(state =>
                state.Invited(platform.PlayerId).Select(PlayGamesStore.ToInvitation).ToArray());
            PlayGamesHelper.Queue(() => callback(invitations));
        }

        /// <summary>
        /// Joins or declines a pending invitation; null when there is none.
        /// </summary>
        private TurnBasedMatch Answer(string invitationId, ParticipantStatus answer)
        {
            return PlayGamesStore.Update(state =>
            {
                MatchRecord m = state.Invited(platform.PlayerId).FirstOrDefault(x => x.Id == invitationId);
                if (m == null)
                    return null;
                m.Of(platform.PlayerId).Status = answer;
                if (answer == ParticipantStatus.Declined)
                    m.Status = MatchStatus.Complete;
                return Changed(m);
            });
        }

        /// <summary>
        /// Applies change to the caller's match; the version is bumped only if the match changed.
        /// </summary>
        private void Change(TurnBasedMatch match, Action<bool> callback, Func<MatchRecord, ParticipantRecord, bool> change)
        {
            bool ok = PlayGamesStore.Update(state =>
            {
                MatchRecord m = state.Matches.Find(x => x.Id == match.MatchId);
                ParticipantRecord self = m?.Of(platform.PlayerId);
                string before = PlayGamesStore.Json(m);
                if (self == null || !change(m, self))
                    return false;
                if (PlayGamesStore.Json(m) != before)
                    Changed(m);
                return true;
            });
            PlayGamesHelper.Queue(() => callback(ok));
        }

        /// <summary>
        /// Bumps the version, marks it seen by this platform and returns the new snapshot.
        /// </summary>
        private TurnBasedMatch Changed(MatchRecord m)
        {
            m.Version++;
            platform.Seen[m.Id] = m.Version;
            return PlayGamesStore.ToMatch(m, platform.PlayerId);
        }
    }
}
