// Stand-in for the Google Play Games plugin (not the real thing): read-only snapshots of the
// turn-based service, as seen by one account.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Raised for a changed match; shouldAutoLaunch is true when the game was opened from it.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);

    /// <summary>
    /// A match as one account saw it at one moment.
    /// </summary>
    public class TurnBasedMatch
    {
        public enum MatchTurnStatus
        {
            Complete,
            Invited,
            MyTurn,
            TheirTurn,
            Unknown
        }

        internal TurnBasedMatch()
        {
        }

        public string MatchId { get; internal set; }

        /// <summary>
        /// Null before the first turn.
        /// </summary>
        public byte[] Data { get; internal set; }

        public List<Participant> Participants { get; internal set; }

        public string SelfParticipantId { get; internal set; }

        public Participant Self => Participants.Find(p => p.ParticipantId == SelfParticipantId);

        public MatchTurnStatus TurnStatus { get; internal set; }
    }

    /// <summary>
    /// A seat in one match; ParticipantId ("p_1", ...) differs from the player id.
    /// </summary>
    public class Participant
    {
        internal Participant()
        {
        }

        public string ParticipantId { get; internal set; }

        public string DisplayName { get; internal set; }

        public Player Player { get; internal set; }
    }

    /// <summary>
    /// A Play Games account.
    /// </summary>
    public class Player
    {
        internal Player(string playerId)
        {
            id = playerId;
        }

        public string id { get; private set; }

        /// <summary>
        /// Null until LoadImage has run.
        /// </summary>
        public Texture2D image { get; private set; }

        /// <summary>
        /// Coroutine: waits a frame, then sets image to a blank placeholder.
        /// </summary>
        public IEnumerator LoadImage()
        {
            yield return null;
            image = new Texture2D(96, 96);
        }
    }

    /// <summary>
    /// An invitation to a match; its id is the match id, and equal ids make equal invitations.
    /// </summary>
    public class Invitation
    {
        internal Invitation()
        {
        }

        public string InvitationId { get; internal set; }

        public Participant Inviter { get; internal set; }

        public override bool Equals(object obj)
        {
            return obj is Invitation other && other.InvitationId == InvitationId;
        }

        public override int GetHashCode()
        {
            return InvitationId.GetHashCode();
        }
    }
}
