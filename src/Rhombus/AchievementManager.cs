using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

namespace Rhombus
{
    /// <summary>
    /// Credits a finished match once: the match id goes into doneMatches, the counters change, the
    /// achievements get their step, and the progress is written to the cloud.
    /// </summary>
    public class AchievementManager
    {
        public void DoIncreaseWinning(TurnBasedMatch match)
        {
            Credit(match, true, GPGSIds.achievement_winning_games, GPGSIds.achievement_game_master,
                GPGSIds.achievement_grand_game_master);
        }

        public void DoIncreaseLossing(TurnBasedMatch match)
        {
            Credit(match, false, GPGSIds.achievement_losing, GPGSIds.achievement_perfect_loser);
        }

        private void Credit(TurnBasedMatch match, bool won, params string[] achievementIds)
        {
            SaveProgressCloud progress = GameManager.googleController.saveProgressCloud;
            if (progress.doneMatches.Contains(match.MatchId))
            {
                return;
            }

            progress.doneMatches.Add(match.MatchId);
            if (won)
            {
                progress.winCount++;
                progress.totalWinCount++;
                progress.loseCount = 0;
            }
            else
            {
                progress.loseCount++;
                progress.totalLoseCount++;
                progress.winCount = 0;
            }

            // One step each; the step totals are the service's.
            foreach (string achievementId in achievementIds)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(achievementId, 1, (bool success) => { });
            }

            GameManager.googleController.ReadWriteProgress();
        }
    }
}
