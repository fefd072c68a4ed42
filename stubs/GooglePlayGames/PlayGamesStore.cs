// Stand-in for the Google Play Games service (not the real thing): its state is one JSON file in
// PlayGamesSettings.Store, shared by every process using that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    internal enum MatchStatus { Active, Complete }

    internal enum ParticipantStatus { Invited, Joined, Declined, Left }

    internal class AccountRecord
    {
        public string Id, Name;
    }

    internal class ParticipantRecord
    {
        public string Id, PlayerId, Name;
        public ParticipantStatus Status;
        public bool Acknowledged;
    }

    internal class MatchRecord
    {
        public string Id, Pending;
        public int Version, Turns;
        public MatchStatus Status;
        public byte[] Data;
        public List<ParticipantRecord> Participants = new List<ParticipantRecord>();
        public Dictionary<string, MatchOutcome.ParticipantResult> Results = new Dictionary<string, MatchOutcome.ParticipantResult>();

        public ParticipantRecord Of(string playerId) => Participants.Find(p => p.PlayerId == playerId);
    }

    internal class StoreState
    {
        public int MatchCount;
        public List<AccountRecord> Accounts = new List<AccountRecord>();
        public List<MatchRecord> Matches = new List<MatchRecord>();
        public Dictionary<string, Dictionary<string, byte[]>> SavedGames = new Dictionary<string, Dictionary<string, byte[]>>();
        public Dictionary<string, Dictionary<string, int>> Achievements = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>
        /// Matches the account has joined, in creation order.
        /// </summary>
        public IEnumerable<MatchRecord> Joined(string playerId) =>
            Matches.Where(m => m.Of(playerId)?.Status == ParticipantStatus.Joined);

        /// <summary>
        /// Active matches the account is invited to; as on the service, an invitation is sent
        /// once the creator has taken the first turn.
        /// </summary>
        public IEnumerable<MatchRecord> Invited(string playerId) =>
            Matches.Where(m => m.Status == MatchStatus.Active && m.Turns > 0 && m.Of(playerId)?.Status == ParticipantStatus.Invited);
    }

    internal static class PlayGamesStore
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// Reads the state, applies change and writes it back, under an exclusive file lock.
        /// </summary>
        public static T Update<T>(Func<StoreState, T> change)
        {
            return Access(change, true);
        }

        /// <summary>
        /// Reads the state under the same lock and leaves the file as it is.
        /// </summary>
        public static T Read<T>(Func<StoreState, T> query)
        {
            return Access(query, false);
        }

        private static T Access<T>(Func<StoreState, T> use, bool write)
        {
            Directory.CreateDirectory(PlayGamesSettings.Store);
            string path = Path.Combine(PlayGamesSettings.Store, "state.json");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (FileStream file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        StoreState state = file.Length == 0 ? new StoreState() : JsonSerializer.Deserialize<StoreState>(file, Options);
                        T result = use(state);
                        if (write)
                        {
                            file.Position = 0;
                            file.SetLength(0);
                            JsonSerializer.Serialize(file, state, Options);
                        }
                        return result;
                    }
                }
                catch (IOException) when (attempt < 250)
                {
                    Thread.Sleep(20);
                }
            }
        }

        public static string Json(object value) => JsonSerializer.Serialize(value, Options);

        /// <summary>
        /// The match as the account sees it.
        /// </summary>
        public static TurnBasedMatch ToMatch(MatchRecord m, string playerId)
        {
            ParticipantRecord self = m.Of(playerId);
            return new TurnBasedMatch
            {
                MatchId = m.Id,
                Data = m.Data,
                Participants = m.Participants.Select(ToParticipant).ToList(),
                SelfParticipantId = self.Id,
                TurnStatus = m.Status == MatchStatus.Complete ? TurnBasedMatch.MatchTurnStatus.Complete
                    : self.Status == ParticipantStatus.Invited ? TurnBasedMatch.MatchTurnStatus.Invited
                    : m.Pending == self.Id ? TurnBasedMatch.MatchTurnStatus.MyTurn
                    : TurnBasedMatch.MatchTurnStatus.TheirTurn
            };
        }

        /// <summary>
        /// The invitation to a match, from its creator.
        /// </summary>
        public static Invitation ToInvitation(MatchRecord m) =>
            new Invitation { InvitationId = m.Id, Inviter = ToParticipant(m.Participants[0]) };

        private static Participant ToParticipant(ParticipantRecord p) =>
            new Participant { ParticipantId = p.Id, DisplayName = p.Name, Player = new Player(p.PlayerId) };
    }
}
