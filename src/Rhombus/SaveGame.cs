/*
 * Holds the match state that MatchController serializes as match data: the pawns, the side on
 * turn, the turn count, and the per-side finish counters. It also keeps the ended flag, the winner
 * and both shields. A finish counter of 10 decides the game. savePawn records one pawn's name,
 * tile name, end-tile flag, and position stored as a string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rhombus {
    [System.Serializable]
    public class SaveGame {
        public SaveGame ( ) { }

        /// <summary>
        /// white, creator, gameEnded, winner, the time strings and both shields are left at their
        /// defaults here.
        /// </summary>
        public SaveGame (string matchId, string name, List < savePawn > pawns, string onturn, int turncount,
            int whiteFinishCounter, int blackFinishCounter) {
            this.matchId = matchId;
            this.name = name;
            this.pawns = pawns;
            this.onturn = onturn;
            this.turncount = turncount;
            this.whiteFinishCounter = whiteFinishCounter;
            this.blackFinishCounter = blackFinishCounter;
        }

        /// <summary>
        /// Participant id of the white side. Any other participant is treated as black.
        /// </summary>
        public string white { get; set; }
        public string creator { get; set; }
        public string matchId { get; set; }
        public string name { get; set; }

        public List < savePawn > pawns { get; set; }

        /// <summary>
        /// "white" or "black", compared against the pawn's name and the local side.
        /// </summary>
        public string onturn { get; set; }
        public int turncount { get; set; }
        /// <summary>
        /// The side whose counter reaches 10 wins.
        /// </summary>
        public int whiteFinishCounter { get; set; }
        public int blackFinishCounter { get; set; }

        public bool gameEnded { get; set; }
        public string winner { get; set; }

        public string startDateTime { get; set; }
        public string lastMove { get; set; }
        public string lastMoveDateTime { get; set; }

        public PlayerShield whiteShield { get; set; }
        public PlayerShield blackShield { get; set; }

        public override string ToString ( ) {
            return JsonUtility.ToJson (this);
        }
    }

    [System.Serializable]
    public class savePawn {
        public string tile;
        public string position;
        public bool isOnEndTile;
        public string name;

        public savePawn ( ) { }

        public savePawn (string name, string tile, string position, bool isOnEndTile) {
            this.name = name;
            this.tile = tile;
            this.position = position;
            this.isOnEndTile = isOnEndTile;
        }

        public override string ToString ( ) {
            return JsonUtility.ToJson (this);
        }

        /// <summary>
        /// Parses the stored position string back into a vector through Util.Vector3FromString.
        /// </summary>
        public Vector3 GetPosition ( ) {
            return Util.Vector3FromString (position);
        }
    }
}
