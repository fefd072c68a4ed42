using System;
using System.IO;
using System.Linq;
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

            Assert.True(Time.time >= 0.5f);
        }

        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 2)]
        public void SignInOpensTheShieldCreatorOnAFirstRunAndTheInboxForAReturningPlayer(bool returning, int scene)
        {
            if (returning)
                WriteProgress(new SaveProgressCloud { playerShield = new PlayerShield() });
            SceneManager.LoadScene(0);
            RunUntil(() => Scene == 1);
            RectTransform bar = Active("Loadingbar").GetComponent<RectTransform>();

            RunUntil(() => GameManager.Instance.loadingProgress == 100);
            Frames(1);

            Assert.Equal(500, bar.sizeDelta.x);
            Assert.True(GameManager.Instance.authenticated);
            Assert.NotNull(GameManager.adMobController);
            RunUntil(() => Scene == scene);
        }
    }
}
