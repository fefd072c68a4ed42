using System.Globalization;
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi;

namespace Rhombus
{
    /// <summary>
    /// Helpers for a two-player TurnBasedMatch.
    /// </summary>
    public static class Util
    {
        // return the other participant in a 2-player game
        public static Participant GetOpponent(TurnBasedMatch match)
        {
            // Returns the first participant that is not self. In a two-player match that is the
            // opponent; null if there is none.
            foreach (Participant part in match.Participants)
            {
                if (part.ParticipantId != match.SelfParticipantId)
                    return part;
            }
            return null;
        }

        public static Player GetOpponentPlayer(TurnBasedMatch match)
        {
            foreach (Participant part in match.Participants)
            {
                if (part.ParticipantId != match.SelfParticipantId)
                    return part.Player;
            }
            return null;
        }

        public static Participant GetParticipant(TurnBasedMatch match, string ParticipantId)
        {
            foreach (Participant part in match.Participants)
            {
                // Matches either the participant id or the player id.
                if (part.ParticipantId == ParticipantId|| part.Player.id == ParticipantId)
                    return part;
            }
            return null;
        }

        /// <summary>
        /// get the display name of the other participant in a 2-player game
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public static string GetOpponentName(TurnBasedMatch match)
        {
            Participant opponent = GetOpponent(match);
            // "(anonymous)" stands in when no opponent is found.
            return (opponent == null) ? "(anonymous)" : opponent.DisplayName;
        }

        public static string GetName(TurnBasedMatch match)
        {
            Participant self = match.Self;
            return (self == null) ? "(anonymous)" : self.DisplayName;
        }

        /// <summary>
        /// get the display name of the participant that has that ParticipantId in a 2-player game
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public static string GetParticipantName(TurnBasedMatch match, string ParticipantId)
        {
            foreach (Participant part in match.Participants)
            {
                if (part.ParticipantId == ParticipantId || part.Player.id == ParticipantId)
                    return part.DisplayName;
            }
            // Falls back to the same placeholder as GetOpponentName when nothing matches.
            return "(anonymous)";
        }

        public static Vector3 Vector3FromString(string Vector3string)
        {
            // Expects the "(x, y, z)" form: drops the first and last characters and splits on
            // commas. "(1.0, 2.0, 0.0)" gives (1, 2, 0). The numbers are in the invariant culture, as
            // Vector3.ToString writes them, and fewer than three parts throws.
            string[] p = Vector3string.Substring(1, Vector3string.Length - 2).Split(',');
            float px = float.Parse(p[0], CultureInfo.InvariantCulture);
            float py = float.Parse(p[1], CultureInfo.InvariantCulture);
            float pz = float.Parse(p[2], CultureInfo.InvariantCulture);
            return new Vector3(px, py, pz);
        }
    }
}
