/*
 * Keeps the player's saved progress: match ids already handled at game end, win and loss counters,
 * and the chosen shield. The default constructor starts with an empty list and zero counts.
 * Neither constructor sets playerShield, so it stays null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rhombus {
    [System.Serializable]
    public class SaveProgressCloud {
        public SaveProgressCloud ( ) {
            doneMatches = new List < string > ( );
            winCount = 0;
            loseCount = 0;
            totalWinCount = 0;
            totalLoseCount = 0;
        }

        public SaveProgressCloud (List < string > doneMachtes, int winCount, int loseCount, int totalWinCount,
            int totalLoseCount) {
            doneMatches = doneMachtes;
            this.winCount = winCount;
            this.loseCount = loseCount;
            this.totalWinCount = totalWinCount;
            this.totalLoseCount = totalLoseCount;
        }

        /// <summary>
        /// DoEndGameCheck reads this list to skip acknowledging a finished match again, and adds
        /// ids whose result came only from the winner field.
        /// </summary>
        public List < string > doneMatches { get; set; }

        public int winCount { get; set; }
        public int loseCount { get; set; }

        public int totalWinCount { get; set; }
        public int totalLoseCount { get; set; }

        public PlayerShield playerShield { get; set; }

        public override string ToString ( ) {
            return JsonUtility.ToJson (this);
        }
    }
}
