using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using Rhombus.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rhombus.Tests
{
    /// <summary>
    /// Starts the game as the start does, with its scenes, on a fresh engine with a fixed time step
    /// and a fresh Play Games store. The player is Ann; Bob is the other player's device, a second
    /// Play Games client in this process.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private const float Step = 0.1f;
        private readonly string store = Path.Combine(Path.GetTempPath(), "rhombus-test-" + Guid.NewGuid());
        protected readonly PlayGamesPlatform bob = new PlayGamesPlatform("bob", "Bob");
        protected readonly PlayGamesPlatform annDevice = new PlayGamesPlatform("ann", "Ann");
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        protected GameTest()
        {
            Engine.Reset();
            // The scripts' static state, as a new process has it.
            foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => t.Namespace == "Rhombus"))
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType == typeof(Dictionary<string, SaveGame>) ? new Dictionary<string, SaveGame>() : null);
            typeof(PlayGamesPlatform).GetProperty("Instance").SetValue(null, null);
            PlayGamesSettings.Store = store;
            PlayGamesSettings.PlayerId = "ann";
            PlayGamesSettings.DisplayName = "Ann";
            PlayGamesSettings.SignInFails = false;
            PlayGamesSettings.Launch = null;
            Screen.height = 1280;
            Screen.dpi = 320;
            Scenes.Register();
            Call<bool>(done => bob.Authenticate(done, false));
            Call<bool>(done => annDevice.Authenticate(done, false));
        }

        /// <summary>
        /// A script that threw fails the test too.
        /// </summary>
        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            Directory.Delete(store, true);
            Assert.Empty(Engine.Errors);
        }

        protected static int Scene
        {
            get { return SceneManager.GetActiveScene().buildIndex; }
        }

        protected static GoogleController Google
        {
            get { return GameManager.googleController; }
        }

        protected static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Frame(Step);
        }

        /// <summary>
        /// Runs frames until done holds; fails after 30 s of game time.
        /// </summary>
        protected static void RunUntil(Func<bool> done)
        {
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < 300, "timed out");
                Engine.Frame(Step);
            }
        }

        protected static T Call<T>(Action<Action<T>> call)
        {
            T result = default(T);
            bool called = false;
            call(value =>
            {
                result = value;
                called = true;
            });
            RunUntil(() => called);
            return result;
        }

        /// <summary>
        /// Starts the game at scene 0 and signs Ann in; a returning Ann (with a shield in her cloud
        /// progress, or the given progress) reaches the inbox, a new one the shield creator.
        /// </summary>
        protected void Start(bool returning = true, SaveProgressCloud progress = null)
        {
            if (returning)
                WriteProgress(progress ?? new SaveProgressCloud { playerShield = new PlayerShield() });
            SceneManager.LoadScene(0);
            RunUntil(() => Scene == (returning ? 2 : 4));
            Frames(2);
        }

        protected void WriteProgress(SaveProgressCloud progress)
        {
            ISavedGameMetadata game = Open();
            Call<SavedGameRequestStatus>(done => annDevice.SavedGame.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(),
                Serializer.Save(progress), (status, metadata) => done(status)));
        }

        /// <summary>
        /// Ann's cloud progress as the service holds it.
        /// </summary>
        protected SaveProgressCloud ReadProgress()
        {
            ISavedGameMetadata game = Open();
            return Serializer.Load<SaveProgressCloud>(Call<byte[]>(done => annDevice.SavedGame.ReadBinaryData(game, (status, data) => done(data))));
        }

        private ISavedGameMetadata Open()
        {
            return Call<ISavedGameMetadata>(done => annDevice.SavedGame.OpenWithAutomaticConflictResolution("progress",
                DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) => done(metadata)));
        }

        /// <summary>
        /// The steps each achievement has on the service for the player.
        /// </summary>
        protected Dictionary<string, int> Achievements(string player)
        {
            using (JsonDocument state = JsonDocument.Parse(File.ReadAllText(Path.Combine(store, "state.json"))))
            {
                return state.RootElement.GetProperty("Achievements").TryGetProperty(player, out JsonElement steps)
                    ? steps.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetInt32())
                    : new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Bob creates a match with Ann (she has signed in before) and takes the first turn as
        /// white, with the given save or his pawns as they start, which sends Ann the invitation;
        /// with accept, Ann's device accepts it.
        /// </summary>
        protected TurnBasedMatch BobStarts(Func<TurnBasedMatch, SaveGame> firstSave = null, bool accept = true)
        {
            TurnBasedMatch match = Call<TurnBasedMatch>(done => bob.TurnBased.CreateWithInvitationScreen(1, 1, 0, (success, created) => done(created)));
            BobTurn(match, firstSave == null ? BobsSave(match, "black") : firstSave(match));
            if (accept)
                Call<TurnBasedMatch>(done => annDevice.TurnBased.AcceptInvitation(match.MatchId, (success, accepted) => done(accepted)));
            return BobsMatch(match.MatchId);
        }

        protected TurnBasedMatch BobsMatch(string matchId)
        {
            return Call<TurnBasedMatch[]>(done => bob.TurnBased.GetAllMatches(done)).Single(m => m.MatchId == matchId);
        }

        /// <summary>
        /// Ann's other device passes the turn back to Bob with the match's data as it is.
        /// </summary>
        protected void AnnDevicePasses(string matchId)
        {
            TurnBasedMatch match = Call<TurnBasedMatch[]>(done => annDevice.TurnBased.GetAllMatches(done)).Single(m => m.MatchId == matchId);
            Assert.True(Call<bool>(done => annDevice.TurnBased.TakeTurn(match, match.Data, Util.GetOpponent(match).ParticipantId, done)));
        }

        /// <summary>
        /// Bob's device sends its turn, passing it to Ann.
        /// </summary>
        protected void BobTurn(TurnBasedMatch match, SaveGame save)
        {
            Assert.True(Call<bool>(done => bob.TurnBased.TakeTurn(match, Serializer.Save(save), Util.GetOpponent(match).ParticipantId, done)));
        }

        /// <summary>
        /// A save as Bob's game makes it, Bob white and the pawns on their start tiles; the named
        /// pawns (index in the scene's order: ten white, then ten black) stand on the given tiles.
        /// </summary>
        protected static SaveGame BobsSave(TurnBasedMatch match, string onturn, params (int pawn, string tile)[] moved)
        {
            var save = new SaveGame(match.MatchId, "Ann_" + match.MatchId, new List<savePawn>(), onturn, 1, 0, 0);
            save.white = match.SelfParticipantId;
            save.creator = "bob";
            save.whiteShield = new PlayerShield();
            save.blackShield = new PlayerShield();
            foreach (string colour in new[] { "white", "black" })
                for (int row = 0; row < 8; row++)
                    for (int column = 0; column < 8; column++)
                        if (colour == "white" ? row + column <= 3 : row + column >= 11)
                            save.pawns.Add(new savePawn(colour, (char)('A' + row) + (column + 1).ToString(), null, false));
            for (int i = 0; i < save.pawns.Count; i++)
                Place(save, i, save.pawns[i].tile);
            foreach ((int pawn, string tile) in moved)
                Place(save, pawn, tile);
            return save;
        }

        /// <summary>
        /// Puts the pawns from index first on the tiles (space-separated), at the tiles' positions.
        /// </summary>
        protected static void Place(SaveGame save, int first, string tiles)
        {
            foreach (string tile in tiles.Split(' '))
            {
                save.pawns[first].tile = tile;
                save.pawns[first++].position = new Vector3((tile[1] - '1') * 100 + 50, -(tile[0] - 'A') * 100 - 50, 0).ToString();
            }
        }

        protected static GameObject Active(string name, int number = 1)
        {
            return Engine.ActiveObjects().Where(go => go.name == name).ElementAtOrDefault(number - 1);
        }

        protected static string TextOf(string name)
        {
            return Active(name).GetComponent<Text>().text;
        }

        /// <summary>
        /// Taps as the player does, then runs a frame.
        /// </summary>
        protected static void Tap(string name, int number = 1)
        {
            GameObject target = Program.Find(name, number);
            Assert.True(target != null, "nothing to tap named " + name);
            Program.Tap(target);
            Frames(1);
        }
    }
}
