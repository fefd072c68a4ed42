// Stand-in for the Google Play Games plugin (not the real thing).
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Per-participant results passed to Finish.
    /// </summary>
    public class MatchOutcome
    {
        public enum ParticipantResult
        {
            Win,
            Loss
        }

        internal readonly Dictionary<string, ParticipantResult> Results = new Dictionary<string, ParticipantResult>();

        public void SetParticipantResult(string participantId, ParticipantResult result)
        {
            Results[participantId] = result;
        }
    }
}
