/*
 * Lets the player pick a pawn on the board. A click on a pawn of the side on turn selects it and
 * exposes its empty neighbouring tiles: their Mask is turned off and they become clickable.
 * Clicking the same pawn again, or selecting another pawn, masks the neighbours again. Clicks are
 * ignored once the game has ended or when the local player is not on turn, using the static
 * GameController.loadGame and match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rhombus {
    public class Pawn : MonoBehaviour {
        public Tile tile;
        public bool isSelected;
        public bool isOnEndTile;

        /// <summary>
        /// Needs an EventTrigger component on the same object for the click hookup. The pawn's tile
        /// is marked occupied only on a fresh board, meaning there is no save or the save lists no
        /// pawns. Otherwise occupancy is left unchanged here.
        /// </summary>
        private void Awake ( ) {
            var eTrigger = GetComponent < EventTrigger > ( );
            var entry = new EventTrigger.Entry ( );
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener ((eventData) => { OnClicked ( ); });

            eTrigger.triggers.Add (entry);

            if (GameController.loadGame == null || GameController.loadGame != null &&
                GameController.loadGame.pawns.Count == 0) {
                tile.occupideTile = true;
            }
        }

        public void OnClicked ( ) {
            // no gameController. Return function
            if (GameController.Instance == null) {
                return;
            }

            GameController.Log ("OnClick loadGame is null = " + (GameController.loadGame == null));
            // check for end game
            if (GameController.loadGame.gameEnded) {
                return;
            }

            // check for turnOrder
            if (GameController.loadGame.onturn !=
                (GameController.loadGame.white == GameController.match.SelfParticipantId ? "white" : "black")) {
                // onturn holds "white" or "black". The local side is "white" when loadGame.white
                // equals the local participant id, so a black player clicking while onturn is
                // "white" stops here.
                return;
            }

            // check for correct pawn
            if (name != GameController.loadGame.onturn) {
                // The pawn's object name must equal onturn, so only pawns of the side on turn
                // respond.
                return;
            }

            // Every pawn tagged "Pawns" is deselected and its neighbours are masked first, so only
            // one pawn's moves are shown at a time.
            if (!isSelected) {
                var allPawns = GameObject.FindGameObjectsWithTag ("Pawns");
                foreach (var pawn in allPawns) {
                    pawn.GetComponent < Pawn > ( ).whatisaroundme (true);
                    pawn.GetComponent < Pawn > ( ).isSelected = false;
                }

                whatisaroundme ( );
                isSelected = true;
            } else {
                whatisaroundme (true);
                isSelected = false;
            }
        }

        /// <summary>
        /// Deselecting masks every neighbour and makes it unclickable, occupied or not. Selecting
        /// changes only the unoccupied neighbours.
        /// </summary>
        public void whatisaroundme (bool deselect = false) {
            var goodNeighbours = new List < Tile > ( );

            foreach (var n in GameController.Instance.tiles.getNeighbours (tile.name)) {
                // is my neighbours empty?
                if (deselect) {
                    // untick it
                    n.GetComponent < Mask > ( ).enabled = true;
                    n.clickable = false;
                } else {
                    if (!n.occupideTile) {
                        goodNeighbours.Add (n);
                        n.GetComponent < Mask > ( ).enabled = false;
                        n.clickable = true;
                    }
                }
            }
        }
    }
}
