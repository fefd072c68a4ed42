/*
 * Drives the inbox, shield creator, invitation and back-key flows end to end through GameTest.
 * Most tests first set up matches through Bob's client and Ann's other device. They then start the
 * game and tap or swipe as the player would, and read the outcome from the active objects and from
 * the service. Rows and invitation panels are found by name: "match_" plus the match id, and
 * "Invite_" plus the id. One test runs the game as a separate dotnet process and drives it over
 * standard input and output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using Rhombus.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Rhombus.Tests
{
    public class InboxTests : GameTest
    {
        /// <summary>
        /// Turn status of a match that is over; both removing and declining a match are checked
        /// against it on Bob's side.
        /// </summary>
        private const TurnBasedMatch.MatchTurnStatus Complete = TurnBasedMatch.MatchTurnStatus.Complete;

        [Fact]
        public void ShieldCreatorFirstRunPicksStoresAndWritesTheShieldAndDoneOpensTheInbox()
        {
            // With no cloud progress written, sign-in lands in scene 4, the shield creator,
            // instead of the inbox.
            Start(false);
            // Taken before any tap, yet later asserts on it see every change, so the creator edits
            // this same object in place.
            PlayerShield shield = Google.saveProgressCloud.playerShield;
            Transform big = Active("MainShield").transform;
            Image emblem = big.Find("Emblem").GetComponent<Image>();
            Assert.Null(Active("MenuPanel"));
            Assert.NotNull(Active("Done"));
            Assert.All(new[] { "Shape_0", "Shape_1", "Shape_2" }, name => Assert.NotNull(Active(name).GetComponent<Button>()));

            // The imprint choices exist only after the Imprint tab is tapped, and the shape
            // choices only after the Shape tab.
            Assert.Null(Active("Imprint_2"));
            Tap("Imprint");
            Assert.NotNull(Active("Imprint_2"));
            Assert.Null(Active("ShapePanel"));
            Tap("Shape");
            Tap("Shape_2");
            // Sprites are named after their files, so picking shape 2 shows the sprite "2".
            Assert.Equal("2", big.GetComponent<Image>().sprite.name);
            Assert.Equal(2, Google.saveProgressCloud.playerShield.Shield);
            Tap("Emblem");
            Tap("Emblem_1");
            Assert.True(emblem.enabled);
            // An emblem of -1 means no emblem, and the emblem image is then switched off.
            Tap("NoEmblem");
            Assert.Equal(-1, shield.Emblem);
            Assert.False(emblem.enabled);
            Tap("Random");
            Assert.InRange(shield.Shield, 0, 2);
            Assert.InRange(shield.Imprint, 0, 2);
            // Random may also pick no emblem, hence -1 at the low end of the emblem range.
            Assert.InRange(shield.Emblem, -1, 2);
            Assert.Equal(shield.Shield.ToString(), big.GetComponent<Image>().sprite.name);
            Assert.Equal(shield.Emblem > -1, emblem.enabled);

            Tap("Done");
            RunUntil(() => Scene == 2);
            // Read through the service, not from memory, so this proves Done wrote the chosen
            // shield to the cloud.
            PlayerShield written = ReadProgress().playerShield;
            Assert.Equal((shield.Shield, shield.Imprint, shield.Emblem), (written.Shield, written.Imprint, written.Emblem));
        }

        [Fact]
        public void InboxShowsAColouredRowPerMatchWithPictureSummaryAndInfo()
        {
            // mine ends on Ann's turn; theirs goes back to Bob through Ann's other device; over is
            // cancelled by Bob. The three cases give green, yellow and red rows.
            TurnBasedMatch mine = BobStarts();
            TurnBasedMatch theirs = BobStarts();
            AnnDevicePasses(theirs.MatchId);
            TurnBasedMatch over = BobStarts();
            Assert.True(Call<bool>(done => bob.TurnBased.Cancel(over, done)));
            Start();

            // One row per match, the cancelled one included.
            Assert.Equal(3, Active("InboxPanel").transform.childCount);
            foreach ((TurnBasedMatch match, Color colour) in new[] { (mine, Color.green), (theirs, Color.yellow), (over, Color.red) })
            {
                GameObject row = Row(match);
                Assert.Equal(colour, row.GetComponent<Image>().color);
                // All three rows share the one texture cached under Bob's player id.
                Assert.Same(Google.cacheImages["bob"], row.GetComponentInChildren<RawImage>().texture);
                Assert.StartsWith("Bob", Summary(row));
            }
            Tap("Info", 1);
            Assert.NotNull(Active("GameInfoPanel"));
            // The details text breaks lines with "\r\n", so the match has to include it.
            Assert.Contains("Ann\r\nhas 0 pawn(s) on finish", TextOf("Details"));
        }

        [Fact]
        public void InfoOnARowWithoutDataShowsItsSummary()
        {
            // A match Ann's other device created without taking a turn holds no save data, so Info
            // falls back to the row's summary.
            AnnDeviceStarts();
            Start();

            Tap("Info");

            Assert.Contains("Turn(s): 0", TextOf("Details"));
        }

        [Fact]
        public void InboxWithoutMatchesShowsTheNoGamesPanel()
        {
            Start();
            Assert.NotNull(Active("NoGamesPanel"));
        }

        [Fact]
        public void RemoveForfeitsOrCancelsActiveMatchesAndTheLastRowShowsNoGames()
        {
            TurnBasedMatch mine = BobStarts();
            TurnBasedMatch theirs = BobStarts();
            AnnDevicePasses(theirs.MatchId);
            Start();

            foreach (TurnBasedMatch match in new[] { mine, theirs })
            {
                GameObject row = Row(match);
                // A 300-pixel swipe to the left opens the row and records it as
                // ButtonDrag.openObject. Its second child then sits at -200, not -300.
                Program.Swipe(row, -300);
                Assert.Same(row, ButtonDrag.openObject);
                Assert.Equal(-200, row.transform.GetChild(1).localPosition.x);
                Tap("Remove", 1);
                // The question names Bob, the opponent in both matches, whichever player is on
                // turn.
                Assert.Contains("forfit the game with Bob", TextOf("Question"));
                Tap("Yes");
                // The forfeit or cancel goes through the service, so frames run until the removed
                // row compares equal to null.
                RunUntil(() => row == null);
                Assert.Equal(Complete, BobsMatch(match.MatchId).TurnStatus);
            }
            // mine was read through Bob's client, so its SelfParticipantId is Bob's: Ann leaving a
            // match on her own turn records Bob as the winner.
            SaveGame save = Serializer.Load<SaveGame>(BobsMatch(mine.MatchId).Data);
            Assert.True(save.gameEnded);
            Assert.Equal(mine.SelfParticipantId, save.winner);
            Assert.NotNull(Active("NoGamesPanel"));
        }

        [Fact]
        public void InvitationsShowOneAtATimeAcceptAddsTheRowDeclineDropsIt()
        {
            Start();
            TurnBasedMatch first = BobStarts(accept: false);
            // The game is already in the inbox, so invitations arrive while it runs and are waited
            // for frame by frame.
            RunUntil(() => Active("Invite_" + first.MatchId) != null);
            TurnBasedMatch second = BobStarts(accept: false);
            // Ten frames are a second of game time, enough for the second invitation to arrive;
            // still only one panel shows.
            Frames(10);

            GameObject panel = Invites().Single();
            Assert.Equal("Bob invites you to a match.", panel.transform.GetChild(0).GetChild(2).GetComponent<Text>().text);
            Assert.Same(Google.cacheImages["bob"], panel.GetComponentInChildren<RawImage>().texture);
            Tap("Accept");
            // The next queued invitation appears only after the first one is answered.
            RunUntil(() => Active("Invite_" + second.MatchId) != null);
            Assert.NotNull(Row(first));
            Assert.Single(Invites());
            Tap("Decline");
            Assert.Empty(Invites());
            Assert.Null(Row(second));
            Assert.Equal(Complete, BobsMatch(second.MatchId).TurnStatus);

            // An invitation withdrawn before it is accepted goes without a row.
            TurnBasedMatch withdrawn = BobStarts(accept: false);
            RunUntil(() => Active("Invite_" + withdrawn.MatchId) != null);
            // Bob withdraws it after its panel shows but before Ann answers, so Accept hits a
            // match that is no longer open.
            Assert.True(Call<bool>(done => bob.TurnBased.Cancel(withdrawn, done)));
            Tap("Accept");
            RunUntil(() => Invites().Count == 0);
            Assert.Null(Row(withdrawn));
        }

        [Fact]
        public void InvitationAcceptedOutsideTheGameOpensItsMatch()
        {
            TurnBasedMatch match = BobStarts(accept: false);
            // Makes this client report the match as the invitation the game was launched from.
            PlayGamesSettings.Launch = match.MatchId;
            WriteProgress(new SaveProgressCloud { playerShield = new PlayerShield() });
            SceneManager.LoadScene(0);
            // Scene 6 is the match itself, reached straight after sign-in without passing through
            // the inbox.
            RunUntil(() => Scene == 6);
            Assert.Equal(match.MatchId, GameController.match.MatchId);

            // One withdrawn before the accept opens nothing.
            TurnBasedMatch withdrawn = BobStarts(accept: false);
            Invitation invitation = Call<Invitation[]>(done => annDevice.TurnBased.GetAllInvitations(done)).Single(i => i.InvitationId == withdrawn.MatchId);
            Assert.True(Call<bool>(done => bob.TurnBased.Cancel(withdrawn, done)));
            // The stale invitation is handed over directly. GameController.match still holding the
            // first match shows that nothing was opened.
            GoogleController.inviteController.HandleInvitation(invitation, true);
            Frames(2);
            Assert.Equal(match.MatchId, GameController.match.MatchId);
        }

        [Fact]
        public void MenuOpensOnASwipeLeftAndClosesOnASwipeRight()
        {
            Start();
            GameObject panel = Program.Find("MenuPanel", 1);
            var menu = panel.GetComponent<SlidingMenuScript>();
            Program.Swipe(panel, -300);
            Assert.True(menu.isOpen);
            Program.Swipe(panel, 300);
            Assert.False(menu.isOpen);

            // A menu left open with the finger on it, through the new match, gets no later swipes.
            Program.Swipe(panel, -300);
            // Delivered straight to the EventTrigger, so the pointer is still inside the panel
            // when the scene changes.
            panel.GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData());
            Tap("NewMatch");
            RunUntil(() => Scene == 6);
            Back();
            RunUntil(() => Scene == 2);
            Frames(2);
            // The inbox scene was loaded anew, so the panel is looked up again instead of reusing
            // the old object.
            panel = Program.Find("MenuPanel", 1);
            Program.Swipe(panel, -300);
            Program.Swipe(panel, 300);
            Assert.False(panel.GetComponent<SlidingMenuScript>().isOpen);
        }

        [Fact]
        public void BackKeyIsIgnoredDuringSignIn()
        {
            PlayGamesSettings.SignInFails = true;
            SceneManager.LoadScene(0);
            // With sign-in failing, the retry button shows, and the back key then comes while
            // sign-in is not done.
            RunUntil(() => Active("LoginFailRetry") != null);
            Back();
            // Twenty frames are two seconds of game time; the game must still be in scene 1.
            Frames(20);
            Assert.Equal(1, Scene);
        }

        [Theory]
        [InlineData("Shield", 4)]
        [InlineData("NewMatch", 6)]
        public void BackKeyReturnsToTheInbox(string button, int scene)
        {
            Start();
            Tap(button);
            RunUntil(() => Scene == scene);
            Back();
            RunUntil(() => Scene == 2);
        }

        [Fact]
        public void BackKeyInTheInboxWritesProgressHidesTheBannerAndEndsTheProcess()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rhombus-quit-" + Guid.NewGuid());
            // The game runs as its own process, because back in the inbox ends the process.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Rhombus.Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // These variables give the child process its own store and player; the folder is
            // removed in the finally block.
            start.Environment["PLAYGAMES_STORE"] = folder;
            start.Environment["PLAYGAMES_PLAYER"] = "ann";
            start.Environment["PLAYGAMES_NAME"] = "Ann";
            using (Process game = Process.Start(start))
            {
                try
                {
                    // No progress exists in the new store, so the game starts in the shield
                    // creator.
                    Expect(game, "== scene 4");
                    game.StandardInput.WriteLine("tap Done");
                    Expect(game, "== scene 2");
                    // Points this test's client at the child's store, so the progress is written
                    // and later read in the same place.
                    PlayGamesSettings.Store = folder;
                    // Overwrites the cloud progress, so the shield checked after exit must come
                    // from the game's own write on back.
                    WriteProgress(new SaveProgressCloud());
                    game.StandardInput.WriteLine("back");

                    Assert.True(game.WaitForExit(30000), "still running");
                    // Expect has already consumed the output up to "== scene 2", so this line must
                    // be printed after that.
                    Assert.Contains("] hidden", game.StandardOutput.ReadToEnd());
                    Assert.NotNull(ReadProgress().playerShield);
                }
                finally
                {
                    if (!game.HasExited)
                        game.Kill();
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void RegainedFocusFetchesInvitationsAndRebuildsTheInbox()
        {
            TurnBasedMatch match = BobStarts();
            AnnDevicePasses(match.MatchId);
            Start();
            GameObject old = Row(match);
            Assert.Equal(Color.yellow, old.GetComponent<Image>().color);

            // While focus is lost, Bob takes his turn and sends a new invitation; the game sees
            // neither until focus returns.
            Engine.Focus(false);
            BobTurn(match, BobsSave(match, "black"));
            TurnBasedMatch invite = BobStarts(accept: false);
            Engine.Focus(true);
            // The old row object being destroyed shows the inbox was rebuilt, not just recoloured.
            RunUntil(() => old == null);
            Assert.Equal(Color.green, Row(match).GetComponent<Image>().color);
            Assert.Contains(Google.invitations, i => i.InvitationId == invite.MatchId);
        }

        [Theory]
        [InlineData(45, "Turn(s): 1\r\nTime past: 45 Minute(s)")]
        [InlineData(5 * 60, "Time past: 5 Hour(s)")]
        [InlineData(51 * 60, "Time past: 2 Day(s)")]
        [InlineData(-1, "Turn(s): 0\r\nTime past: 0 Minutes")]
        public void RowSummaryShowsTurnsAndTimeSinceTheLastMove(int minutes, string expected)
        {
            TurnBasedMatch match = minutes < 0 ? AnnDeviceStarts() : BobStarts(m =>
            {
                SaveGame save = BobsSave(m, "black");
                // Written in the invariant culture, so the value parses the same whatever culture
                // the test runs under.
                save.lastMoveDateTime = DateTime.Now.AddMinutes(-minutes).ToString(CultureInfo.InvariantCulture);
                return save;
            });
            Start();
            Assert.Contains(expected, Summary(Row(match)));
        }

        /// <summary>
        /// Ann's other device creates a match with Bob and takes no turn yet.
        /// </summary>
        private TurnBasedMatch AnnDeviceStarts()
        {
            return Call<TurnBasedMatch>(done => annDevice.TurnBased.CreateWithInvitationScreen(1, 1, 0, (success, match) => done(match)));
        }

        private static List<GameObject> Invites()
        {
            // Every open invitation panel; the tests above expect at most one at a time.
            return Engine.ActiveObjects().Where(go => go.name.StartsWith("Invite_")).ToList();
        }

        private static GameObject Row(TurnBasedMatch match)
        {
            return Active("match_" + match.MatchId);
        }

        private static string Summary(GameObject row)
        {
            // The summary is the first text under the row's second child.
            return row.transform.GetChild(1).GetComponentInChildren<Text>().text;
        }

        private static void Back()
        {
            // The pressed key counts only in the next frame and is cleared after it, so exactly
            // one frame is run.
            Input.PressKey(KeyCode.Escape);
            Frames(1);
        }

        private static void Expect(Process game, string line)
        {
            // Reads the output on another task so that a missing line fails after 30 seconds
            // instead of blocking. Lines before the match are consumed and lost to later reads.
            Task<bool> seen = Task.Run(() =>
            {
                string read;
                while ((read = game.StandardOutput.ReadLine()) != null)
                    if (read == line)
                        return true;
                return false;
            });
            Assert.True(seen.Wait(30000) && seen.Result, "no " + line);
        }
    }
}
