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
            SaveProgressCloud progress = GameManager.googleController.saveProgressCloud;
            if (progress.doneMatches.Contains(match.MatchId))
            {
                return;
            }

            progress.doneMatches.Add(match.MatchId);
            progress.winCount++;
            progress.totalWinCount++;
            progress.loseCount = 0;

            IncrementAchievement(GPGSIds.achievement_winning_games);
            IncrementAchievement(GPGSIds.achievement_game_master);
            IncrementAchievement(GPGSIds.achievement_grand_game_master);

            GameManager.googleController.ReadWriteProgress();
        }

        public void DoIncreaseLossing(TurnBasedMatch match)
        {
            SaveProgressCloud progress = GameManager.googleController.saveProgressCloud;
            if (progress.doneMatches.Contains(match.MatchId))
            {
                return;
            }

            progress.doneMatches.Add(match.MatchId);
            progress.loseCount++;
            progress.totalLoseCount++;
            progress.winCount = 0;

            IncrementAchievement(GPGSIds.achievement_losing);
            IncrementAchievement(GPGSIds.achievement_perfect_loser);

            GameManager.googleController.ReadWriteProgress();
        }

        // One step each; the step totals are the service's.
        private void IncrementAchievement(string achievementId)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(achievementId, 1, (bool success) => { });
        }
    }
}
