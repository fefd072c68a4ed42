/*
 * End-to-end tests of a turn-based match between Ann, who plays on the device under test, and Bob,
 * whose moves, replies and finishes arrive through his own turn-based client. Each test starts the
 * game, then opens or receives a match. It drives taps and frames until the expected scene number
 * appears, and then checks the board, the panels, the match save and the cloud progress with its
 * win, loss and achievement counts. The private helpers at the end build the shared paths: opening
 * a new match, Ann's first move with Bob's acceptance, Bob's reply built from the save he
 * received, and finishing a match with an outcome.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Rhombus.Tests
{
    public class MatchTests : GameTest
    {
        /// <summary>
        /// Ten tile names each. The placements in these tests put white pawns at save indices 0–9
        /// and black pawns at 10–19, so Place from index 0 with Middle followed by BlackFinish
        /// leaves white pawns in the middle and every black pawn on BlackFinish.
        /// </summary>
        private const string BlackFinish = "A1 A2 A3 A4 B1 B2 B3 C1 C2 D1";
        private const string WhiteFinish = "E8 F7 F8 G6 G7 G8 H5 H6 H7 H8";
        private const string Middle = "C4 C5 C6 D3 D4 D5 D6 E3 E4 E5";

        [Fact]
        public void TappingAMatchRowOpensItsSavedStateWithTheBoardTurnedForBlack()
        {
            // Bob starts the match with a save in which pawn index 3 already stands on A5, so
            // opening it must restore that position.
            TurnBasedMatch bobs = BobStarts(m => BobsSave(m, "black", (3, "A5")));
            Start();

            Tap("match_" + bobs.MatchId);
            // Scene 6 holds the match board. The two extra frames let it set up before the pawns
            // and board are read.
            RunUntil(() => Scene == 6);
            Frames(2);

            Assert.Equal(bobs.MatchId, GameController.match.MatchId);
            Assert.Equal("A5", PawnAt(3).tile.name);
            // The black view is checked twice: the board is rotated 180 degrees about z, and a
            // pawn's x scale is -1.
            Assert.Equal(180, GameController.Instance.sceneBoard.rotation.eulerAngles.z);
            Assert.Equal(-1, PawnAt(0).transform.localScale.x);
        }

        [Fact]
        public void NewMatchWithBobOpensANewSaveWhereAnnIsWhiteAndMovesFirst()
        {
            OpenNewMatch();

            // The device that creates the match takes white and the first turn, and the new save
            // has no pawn entries yet.
            Assert.Equal(GameController.match.SelfParticipantId, GameController.loadGame.white);
            Assert.Equal("white", GameController.loadGame.onturn);
            Assert.Empty(GameController.loadGame.pawns);
            Assert.Equal("bob", Util.GetOpponentPlayer(GameController.match).id);
            Assert.Equal(TurnBasedMatch.MatchTurnStatus.MyTurn, GameController.match.TurnStatus);
        }

        [Fact]
        public void AMoveHighlightsFreeNeighboursThenPassesTheTurnWithTheSave()
        {
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            OpenNewMatch();

            Tap("white", 4);
            // Tapping the fourth white pawn makes A5 clickable with its mask off, while A3 stays
            // masked and unclickable.
            Assert.Equal((true, false), (TileAt("A5").clickable, TileAt("A5").GetComponent<Mask>().enabled));
            Assert.Equal((false, true), (TileAt("A3").clickable, TileAt("A3").GetComponent<Mask>().enabled));
            Tap("A5");
            Frames(10);
            // The match Bob gets back from accepting the invitation carries the save Ann sent with
            // her move.
            TurnBasedMatch bobs = Accept();

            SaveGame sent = Serializer.Load<SaveGame>(bobs.Data);
            // The tap on the fourth white pawn moved save index 3 to A5. Passing the turn handed
            // it to black with turncount 1.
            Assert.Equal(("black", 1, "A5"), (sent.onturn, sent.turncount, sent.pawns[3].tile));
            Assert.Equal(TurnBasedMatch.MatchTurnStatus.MyTurn, bobs.TurnStatus);
            Assert.Contains("Bob's Turn", TextOf("InfoGamePanel"));
            // Yellow marks the panel while the opponent is on turn. Green, checked further down,
            // marks Ann's own turn.
            Assert.Equal(Color.yellow, Active("PlayerInfoPanel").GetComponent<Image>().color);

            // The times written under one culture read back under another.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Tap("Info");
            Assert.Contains("time past 0 Minute(s)", TextOf("Details"));
            Input.PressKey(KeyCode.Escape);
            // Escape leaves the match for the inbox, scene 2, whose row for this match also shows
            // the elapsed time.
            RunUntil(() => Scene == 2);
            Frames(2);
            Assert.Contains("Time past: 0 Minute(s)", Active("match_" + bobs.MatchId).GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void BobsTurnMovesHisPawnOnTheBoardAndRefreshesTheInboxRow()
        {
            TurnBasedMatch bobs = FirstMove();
            string row = "match_" + bobs.MatchId;

            // Bob moves black pawn index 10 to D8. Reply gives the turn back to white before
            // BobTurn sends it.
            BobTurn(bobs, Reply(bobs, 10, "D8"));
            Frames(10);
            Assert.Equal("D8", PawnAt(10).tile.name);
            Assert.Equal(Color.green, Active("PlayerInfoPanel").GetComponent<Image>().color);

            Tap("white", 3);
            Tap("A4");
            Frames(10);
            Input.PressKey(KeyCode.Escape);
            RunUntil(() => Scene == 2);
            Frames(2);
            Assert.Equal(Color.yellow, Active(row).GetComponent<Image>().color);
            // Bob's copy of the match is fetched again because Reply builds on bobs.Data; a stale
            // copy would drop Ann's A4 move.
            bobs = BobsMatch(bobs.MatchId);
            BobTurn(bobs, Reply(bobs, 11, "E7"));
            Frames(10);

            // Bob's reply turns the inbox row from yellow to green and its text to My Turn.
            Assert.Equal(Color.green, Active(row).GetComponent<Image>().color);
            Assert.Contains("My Turn", Active(row).GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void TheWinningMoveShowsVictoryFinishesTheMatchAndCreditsTheWin()
        {
            TurnBasedMatch bobs = FirstMove();
            // Worked case: white pawns 0–8 fill every WhiteFinish square except E8, pawn 9 stands
            // on D8, and black pawns 10–19 sit in Middle. Ann's tap on the tenth white pawn
            // followed by E8 completes her finish.
            BobTurn(bobs, Reply(bobs, 0, "F7 F8 G6 G7 G8 H5 H6 H7 H8 D8 " + Middle));
            Frames(10);

            Tap("white", 10);
            Tap("E8");
            Frames(10);

            Assert.Equal("Victory!", TextOf("Result"));
            // The winning move completes the match on Bob's side too. Each of the three win
            // achievements gains exactly one step.
            Assert.Equal(TurnBasedMatch.MatchTurnStatus.Complete, BobsMatch(bobs.MatchId).TurnStatus);
            Assert.Equal(1, Google.saveProgressCloud.totalWinCount);
            Assert.Contains(bobs.MatchId, Google.saveProgressCloud.doneMatches);
            Assert.Equal(new[] { 1, 1, 1 }, Steps(GPGSIds.achievement_winning_games, GPGSIds.achievement_game_master, GPGSIds.achievement_grand_game_master));
            Assert.Equal(1, ReadProgress().totalWinCount);
        }

        [Fact]
        public void BobsWinningFinishShowsDefeatedAndCreditsTheLossOnce()
        {
            TurnBasedMatch bobs = FirstMove();
            // White pawns 0–9 go to Middle and black pawns 10–19 go to BlackFinish, matching a
            // black finish counter of 10. Finish with false records Bob as the winner.
            SaveGame save = Reply(bobs, 0, Middle + " " + BlackFinish);
            save.gameEnded = true;
            save.blackFinishCounter = 10;
            Finish(bobs, save, false);
            Frames(10);

            Assert.Equal("Defeated!", TextOf("Result"));
            Assert.Equal(1, Google.saveProgressCloud.totalLoseCount);
            Assert.Equal(new[] { 1, 1 }, Steps(GPGSIds.achievement_losing, GPGSIds.achievement_perfect_loser));
            // Losing and regaining focus must not credit the same loss a second time, so both the
            // count and the achievement steps stay at one.
            Engine.Focus(false);
            Engine.Focus(true);
            Frames(10);

            Assert.Equal(1, Google.saveProgressCloud.totalLoseCount);
            Assert.Equal(new[] { 1, 1 }, Steps(GPGSIds.achievement_losing, GPGSIds.achievement_perfect_loser));

            // Resuming after the match has left the list keeps the board.
            Engine.Focus(false);
            Assert.True(Call<bool>(done => annDevice.TurnBased.Leave(bobs, done)));
            Engine.Focus(true);
            Frames(10);
            Assert.Equal(bobs.MatchId, GameController.match.MatchId);
        }

        [Fact]
        public void AFinishedMatchArrivingInAnotherSceneIsCreditedThere()
        {
            TurnBasedMatch bobs = BobStarts();
            AnnDevicePasses(bobs.MatchId);
            Start();
            Tap("Shield");
            // Ann is in the shield creator, scene 4, so the finished match reaches her outside the
            // match scene.
            RunUntil(() => Scene == 4);
            SaveGame save = BobsSave(bobs, "white");
            save.gameEnded = true;
            save.whiteFinishCounter = 10;

            // Bob wins, and the loss is credited even though no match scene is open.
            Finish(bobs, save, false);
            Frames(10);

            Assert.Equal(1, Google.saveProgressCloud.totalLoseCount);
            Assert.Contains(bobs.MatchId, Google.saveProgressCloud.doneMatches);
            Assert.Equal(new[] { 1, 1 }, Steps(GPGSIds.achievement_losing, GPGSIds.achievement_perfect_loser));
        }

        [Fact]
        public void MovingAPawnOffItsFinishLowersItsCounter()
        {
            TurnBasedMatch bobs = FirstMove();
            // Pawn 3 starts on E8, a WhiteFinish square, and black pawn 10 takes D7. Moving pawn 3
            // to D8 takes it off the finish, so the counter reads 0.
            SaveGame save = Reply(bobs, 3, "E8");
            Place(save, 10, "D7");
            BobTurn(bobs, save);
            Frames(10);

            Tap("white", 4);
            Tap("D8");

            Assert.Equal("D8", PawnAt(3).tile.name);
            Assert.Contains("you have 0 pawn(s) on finish", TextOf("InfoGamePanel"));
        }

        [Fact]
        public void DebugLogInfoPanelAndTurnColourShowInTheGame()
        {
            OpenNewMatch(true);

            // With debug on, the debug text shows the log written when the match starts without a
            // loaded game.
            Assert.Contains("Start loadGame is null", TextOf("DebugText"));
            Tap("Info");
            // The Info panel shows exactly the text GetMatchText builds, including the opponent's
            // name and the turn state.
            Assert.Equal(GameController.Instance.GetMatchText(), TextOf("Details"));
            Assert.Contains("Playing against Bob", TextOf("Details"));
            Assert.Contains("State: My Turn", TextOf("Details"));
            Assert.Equal(Color.green, Active("PlayerInfoPanel").GetComponent<Image>().color);
        }

        [Theory]
        [InlineData("black", null, false, "Victory!", 1)]
        [InlineData("", "ann", false, "Victory!", 0)]
        [InlineData("", "bob", false, "Defeated!", 0)]
        [InlineData("white", null, true, "Defeated!", 0)]
        public void OpeningAFinishedMatchShowsItsResultAndCreditsOnlyAnUncountedProvenWin(string home, string winner, bool done, string shown, int wins)
        {
            TurnBasedMatch bobs = BobStarts();
            AnnDevicePasses(bobs.MatchId);
            SaveGame save = BobsSave(bobs, "white");
            save.gameEnded = true;
            // Bob's own participant id stands for "bob", and his opponent's id stands for "ann".
            save.winner = winner == null ? null : winner == "bob" ? bobs.SelfParticipantId : Util.GetOpponent(bobs).ParticipantId;
            if (home == "")
                save.pawns.Clear();
            else
                Place(save, 0, home == "black" ? Middle + " " + BlackFinish : WhiteFinish + " " + Middle);
            // The outcome reported to the match service agrees with the result the row expects on
            // screen.
            Finish(bobs, save, shown == "Victory!");
            var progress = new SaveProgressCloud { playerShield = new PlayerShield() };
            if (done)
                progress.doneMatches.Add(bobs.MatchId);
            Start(progress: progress);

            Tap("match_" + bobs.MatchId);
            RunUntil(() => Scene == 6);
            Frames(2);

            Assert.Equal(shown, TextOf("Result"));
            Assert.Contains(bobs.MatchId, Google.saveProgressCloud.doneMatches);
            // The loss count stays 0 in every row, because no losses are credited when opening a
            // finished match.
            Assert.Equal((wins, 0), (Google.saveProgressCloud.totalWinCount, Google.saveProgressCloud.totalLoseCount));
        }

        [Fact]
        public void AchievementManagerCreditsEachMatchOnce()
        {
            Start();
            // Two separate matches, left as invitations, so each has its own id to credit against.
            TurnBasedMatch won = BobStarts(accept: false), lost = BobStarts(accept: false);
            SaveProgressCloud progress = Google.saveProgressCloud;

            GoogleController.achievementManager.DoIncreaseWinning(won);
            // The second call for the same match changes nothing: winCount and totalWinCount both
            // stay at 1.
            GoogleController.achievementManager.DoIncreaseWinning(won);
            Assert.Equal((1, 1), (progress.winCount, progress.totalWinCount));
            GoogleController.achievementManager.DoIncreaseLossing(lost);

            // A loss on another match raises loseCount and totalLoseCount to 1 and sets winCount
            // back to 0.
            Assert.Equal((1, 0, 1), (progress.loseCount, progress.winCount, progress.totalLoseCount));
        }

        [Theory]
        [InlineData("A1", "A2 B1 B2")]
        [InlineData("A4", "A3 A5 B3 B4 B5")]
        [InlineData("D4", "C3 C4 C5 D3 D5 E3 E4 E5")]
        public void NeighboursOfCornerEdgeAndMiddleTiles(string tile, string neighbours)
        {
            OpenNewMatch();

            // Neighbours include diagonals: corner A1 has 3, edge A4 has 5 and inner D4 has 8.
            // Names are sorted so the joined string does not depend on the order getNeighbours
            // returns.
            Assert.Equal(neighbours, string.Join(" ", GameController.Instance.tiles.getNeighbours(tile).Select(t => t.name).OrderBy(n => n)));
        }

        private void OpenNewMatch(bool debug = false)
        {
            Start();
            // The debug flag is set after Start but before NewMatch loads the board, so the match
            // scene is opened with it set.
            GameManager.Instance.debug = debug;
            Tap("NewMatch");
            RunUntil(() => Scene == 6);
            Frames(2);
        }

        /// <summary>
        /// Ann moves the fourth white pawn, index 3, to A5 and passes the turn. The return value is
        /// Bob's accepted match holding that save.
        /// </summary>
        private TurnBasedMatch FirstMove()
        {
            OpenNewMatch();
            Tap("white", 4);
            Tap("A5");
            Frames(10);
            return Accept();
        }

        private TurnBasedMatch Accept()
        {
            // Call turns the callback-based accept into a return value and hands back the match
            // Bob received.
            return Call<TurnBasedMatch>(done => bob.TurnBased.AcceptInvitation(GameController.match.MatchId, (ok, m) => done(m)));
        }

        /// <summary>
        /// Builds Bob's answer from the data he last received. It gives the turn to white, raises
        /// turncount by one and places consecutive pawns from index first on the space-separated
        /// tiles. Sending it is left to the caller.
        /// </summary>
        private static SaveGame Reply(TurnBasedMatch bobs, int first, string tiles)
        {
            SaveGame save = Serializer.Load<SaveGame>(bobs.Data);
            save.onturn = "white";
            save.turncount++;
            Place(save, first, tiles);
            return save;
        }

        private void Finish(TurnBasedMatch bobs, SaveGame save, bool annWins)
        {
            var outcome = new MatchOutcome();
            // Bob's result and Ann's are always opposite, and annWins picks which of them wins.
            outcome.SetParticipantResult(bobs.SelfParticipantId, annWins ? MatchOutcome.ParticipantResult.Loss : MatchOutcome.ParticipantResult.Win);
            outcome.SetParticipantResult(Util.GetOpponent(bobs).ParticipantId, annWins ? MatchOutcome.ParticipantResult.Win : MatchOutcome.ParticipantResult.Loss);
            // Call asserts that the finish was accepted, so later checks see a completed match.
            Assert.True(Call<bool>(done => bob.TurnBased.Finish(bobs, Serializer.Save(save), outcome, done)));
        }

        private int[] Steps(params string[] ids)
        {
            // An achievement Ann has never stepped counts as 0 through GetValueOrDefault.
            return ids.Select(id => Achievements("ann").GetValueOrDefault(id)).ToArray();
        }

        private static Pawn PawnAt(int index)
        {
            // The tests read pawns by child order of scenePawns and compare them with the same
            // indices in the save.
            return GameController.Instance.scenePawns.GetChild(index).GetComponent<Pawn>();
        }

        private static Tile TileAt(string name)
        {
            // Each tile is a child of the board named after its square, such as A5.
            return GameController.Instance.sceneBoard.Find(name).GetComponent<Tile>();
        }
    }
}
