/*
 * Tests of the start-up flow. The intro plays its sound and then opens sign-in, and the loading
 * bar fills as sign-in completes. The next scene depends on stored progress, a failed or offline
 * sign-in shows the retry panel, scene changes pass through the loading scene, cloud progress is
 * read at sign-in and written back later, and the ad banner is placed at the bottom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Rhombus.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void IntroOpensSignInWhenItsSoundEnds()
        {
            SceneManager.LoadScene(0);
            Frames(1);
            Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);

            RunUntil(() => Scene == 1);

            // The switch to sign-in waits for the intro sound, so at least half a second of game
            // time has passed.
            Assert.True(Time.time >= 0.5f);
        }

        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 2)]
        public void SignInOpensTheShieldCreatorOnAFirstRunAndTheInboxForAReturningPlayer(bool returning, int scene)
        {
            // Stored progress with a shield marks a returning player, who goes to the inbox, scene
            // 2. Otherwise the shield creator, scene 4, opens.
            if (returning)
                WriteProgress(new SaveProgressCloud { playerShield = new PlayerShield() });
            SceneManager.LoadScene(0);
            RunUntil(() => Scene == 1);
            RectTransform bar = Active("Loadingbar").GetComponent<RectTransform>();

            RunUntil(() => GameManager.Instance.loadingProgress == 100);
            Frames(1);

            // At 100 percent the loading bar is 500 units wide.
            Assert.Equal(500, bar.sizeDelta.x);
            Assert.True(GameManager.Instance.authenticated);
            Assert.NotNull(GameManager.adMobController);
            RunUntil(() => Scene == scene);

            // A scene with a second GameManager keeps the signed-in one.
            GoogleController signedIn = Google;
            // Reloading the sign-in scene creates another GameManager, but Google must still be
            // the signed-in controller.
            SceneManager.LoadScene(1);
            Frames(2);
            Assert.Same(signedIn, Google);
        }

        [Fact]
        public void AFailedSignInShowsTheRetryPanelWhoseButtonSignsInAgain()
        {
            PlayGamesSettings.SignInFails = true;
            SceneManager.LoadScene(0);
            RunUntil(() => Active("LoginFailRetry") != null);
            Assert.False(GameManager.Instance.authenticated);

            PlayGamesSettings.SignInFails = false;
            // Retry clears the panel and signs in again, reaching the shield creator because no
            // progress is stored.
            Tap("Retry");

            Assert.Null(Active("LoginFailRetry"));
            RunUntil(() => Scene == 4);
            Assert.True(GameManager.Instance.authenticated);
        }

        [Fact]
        public void AnOfflineStartShowsTheRetryPanelUntilTheNetworkIsBack()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            SceneManager.LoadScene(0);
            RunUntil(() => Active("LoginFailRetry") != null);
            Assert.Null(Google);
            Engine.Focus(false);
            // Regaining focus while offline must not create a controller either.
            Engine.Focus(true);

            Tap("Retry");
            // Retry keeps the panel up while the network is unreachable.
            Assert.NotNull(Active("LoginFailRetry"));
            Assert.Null(Google);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Tap("Retry");
            RunUntil(() => Scene == 4);
            Assert.NotNull(GameManager.adMobController);
        }

        [Fact]
        public void ScenesLoadThroughTheLoadingSceneAndTheInboxOpensWithTheMatchesFetched()
        {
            Start();
            var scenes = new List<int>();
            Tap("Shield");
            RunUntil(() =>
            {
                // Recording the scene on every frame shows that the loading scene, 3, was passed
                // on the way.
                scenes.Add(Scene);
                return Scene == 4;
            });
            Assert.Contains(3, scenes);
            TurnBasedMatch match = BobStarts();
            TurnBasedMatch invitation = BobStarts(accept: false);

            GameManager.LoadScene("Inbox");
            RunUntil(() => Scene == 2);

            Assert.NotNull(Active("match_" + match.MatchId));
            // Opening the inbox also fetches invitations, so the one Bob left unaccepted is
            // listed.
            Assert.Contains(Google.invitations, i => i.InvitationId == invitation.MatchId);
        }

        [Fact]
        public void CloudProgressIsReadAtSignInAndWrittenBackWhenTheShieldCreatorCloses()
        {
            WriteProgress(new SaveProgressCloud { playerShield = new PlayerShield { Shield = 1 }, totalWinCount = 4 });
            SceneManager.LoadScene(0);
            RunUntil(() => Scene == 2);
            Assert.Equal(4, GameManager.Instance.TotalWinCount);

            Tap("Shield");
            RunUntil(() => Scene == 4);
            Tap("Shape_2");
            Tap("Inbox");
            RunUntil(() => Scene == 2);

            // The stored progress keeps the win count read at sign-in together with the new shield
            // chosen in the creator.
            SaveProgressCloud stored = ReadProgress();
            Assert.Equal(2, stored.playerShield.Shield);
            Assert.Equal(4, stored.totalWinCount);
        }

        [Fact]
        public void TheBannerIsShownAtTheBottomAsHighAsTheScreenCalls()
        {
            Screen.height = 1920;
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // The banner placement is read from console output, and the original writer is
            // restored in finally even if Start throws.
            Console.SetOut(output);
            try
            {
                Start();
            }
            finally
            {
                Console.SetOut(console);
            }

            // With a 1920-pixel screen, the banner reports full width and a height of 90.
            Assert.Contains("shown at the bottom, full width x 90", output.ToString());
        }
    }
}
