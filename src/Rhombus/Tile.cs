/*
 * Lets a board tile accept a click that moves the selected pawn onto it. Awake hooks a
 * pointer-down listener onto the object's EventTrigger. OnClicked finds the selected pawn and
 * rejects taken tiles. It then updates occupancy, the turn, the finish counters and the pawn's
 * tile in shared game state before MovePawn animates the move. Afterwards, if a match is present,
 * the pawn list is saved and the turn is submitted to the opponent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Globalization;

namespace Rhombus
{
    public class Tile : MonoBehaviour
    {
        /// <summary>
        /// OnClicked refuses any tile where this is set, and it clears the flag on the tile being
        /// left.
        /// </summary>
        public bool occupideTile = false;
        public bool isWhiteFinish = false;
        public bool isBlackFinish = false;
        public bool clickable = false;
        Pawn selectedPawn = null;

        void Awake()
        {
            // The object needs an EventTrigger; without one GetComponent returns null and adding
            // the entry throws.
            EventTrigger trigger = GetComponent<EventTrigger>();
            EventTrigger.Entry entry_pointerDown = new EventTrigger.Entry();
            entry_pointerDown.eventID = EventTriggerType.PointerDown;
            entry_pointerDown.callback.AddListener((eventData) => { OnClicked(); });
            trigger.triggers.Add(entry_pointerDown);
        }

        /// <summary>
        /// When the tile is being clicked
        /// </summary>
        void OnClicked()
        {
            if (!clickable)
                return;
            
            //Currently selected pawn is null
            selectedPawn = null;

            //Iterate through all pawns
            GameObject[] pawns = GameObject.FindGameObjectsWithTag("Pawns");
            foreach (GameObject pawn in pawns)
            {
                // This takes the first selected pawn, and every object tagged Pawns needs a Pawn
                // component.
                if (pawn.GetComponent<Pawn>().isSelected)
                {
                    selectedPawn = pawn.GetComponent<Pawn>();
                    break;
                }
            }

            // Without a selected pawn, or on an occupied tile, nothing changes and the turn does
            // not advance.
            if (selectedPawn == null || occupideTile)
                return;

            Tile prevTile = selectedPawn.tile;
            selectedPawn.tile.occupideTile = false;
            occupideTile = true;
            //Set the turn
            GameController.loadGame.turncount += 1;
            if (GameController.loadGame.onturn == "black")
            {
                GameController.loadGame.onturn = "white";
            }
            else
            {
                GameController.loadGame.onturn = "black";
            }

            //Check around the player
            selectedPawn.whatisaroundme(true);

            //Send the tile to the pawn
            selectedPawn.tile = this;

            //Update Total Amount of winner
            if (selectedPawn.tile.isBlackFinish || selectedPawn.tile.isWhiteFinish)
            {
                // isOnEndTile is set on any finish tile, but a counter rises only when the pawn's
                // name matches the tile's colour, as with a pawn named white on a white finish
                // tile.
                if (!selectedPawn.isOnEndTile)
                {
                    selectedPawn.isOnEndTile = true;
                    if (selectedPawn.tile.isWhiteFinish && selectedPawn.name == "white")
                    {
                        GameController.loadGame.whiteFinishCounter++;
                    }
                    if (selectedPawn.tile.isBlackFinish && selectedPawn.name == "black")
                    {
                        GameController.loadGame.blackFinishCounter++;
                    }
                }
            }
            else
            {
                // A move between two finish tiles takes the first branch with isOnEndTile already
                // set, so no counter changes; only a move to an ordinary tile lowers the count.
                if (selectedPawn.isOnEndTile)
                {
                    selectedPawn.isOnEndTile = false;
                    if (prevTile.isWhiteFinish && selectedPawn.name == "white")
                    {
                        GameController.loadGame.whiteFinishCounter--;
                    }
                    if (prevTile.isBlackFinish && selectedPawn.name == "black")
                    {
                        GameController.loadGame.blackFinishCounter--;
                    }
                }
            }

            //Set the target position
            Vector3 targetPos = this.transform.localPosition;
            targetPos.x += 50;
            targetPos.y -= 50;

            // Deselecting first means a click during the animation finds this pawn unselected.
            selectedPawn.isSelected = false;
            GameController.Instance.SetMyTurnDoneUI();
            StartCoroutine(MovePawn((bool success) =>
            {
                if (success)
                {
                    // The list is rebuilt from every child of scenePawns, storing the name, the
                    // tile name, the local position in the Vector3.ToString form that
                    // Util.Vector3FromString reads back, and the finish flag.
                    GameController.loadGame.pawns.Clear();
                    for (int i = 0; i < GameController.Instance.scenePawns.childCount; i++)
                    {
                        Pawn pawn = GameController.Instance.scenePawns.GetChild(i).GetComponent<Pawn>();
                        GameController.loadGame.pawns.Add(new savePawn(pawn.name, pawn.tile.name, pawn.gameObject.transform.localPosition.ToString(), pawn.isOnEndTile));
                    }

                    GameController.loadGame.lastMoveDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                    // Recounts the finish counters from the board and ends the game at ten.
                    GameController.Instance.UpdatePawns();

                    // Util.GetOpponent returns null when there is no second participant, and
                    // reading ParticipantId would then throw, so a two-player match is required.
                    GoogleController.matchController.DoTurn(GameController.match, GameController.loadGame,
                            Util.GetOpponent(GameController.match).ParticipantId, (bool _success) =>
                            {
                                if (!_success)
                                    return;
                                GameController.Instance.ShowWinLosePanel();
                            });
                }
            }));
        }

        /// <summary>
        /// Moving Pawn to the selected tile
        /// </summary>
        /// <param name="action">An action if the motion is finished.</param>
        /// <returns></returns>
        IEnumerator MovePawn(Action<bool> action)
        {
            //Set the target and the beginning position
            Vector3 targetPos = this.transform.localPosition;
            // The target is the tile's local position shifted by +50 in x and -50 in y, so a tile
            // at (100, 200, 0) puts the pawn at (150, 150, 0).
            targetPos.x += 50;
            targetPos.y -= 50;
            Vector3 startPos = selectedPawn.transform.localPosition;
            float startTime = Time.time;
            // Animate to the target position over the course of 0.5s
            while (startPos != targetPos)
            {
                // Vector3.Lerp clamps its fraction at one, so the pawn is halfway after 0.25 s and
                // reaches the target at 0.5 s, where Unity's approximate == ends the loop.
                selectedPawn.transform.localPosition = Vector3.Lerp(startPos, targetPos,
                (Time.time - startTime) / 0.5f);
                if (selectedPawn.transform.localPosition == targetPos)
                    break;
                yield return null;
            }
            // The flag reflects only whether a match exists; without one, saving and submitting
            // are skipped.
            if (GameController.match != null)
            {
                action(true);
            }

            else
            {
                action(false);
            }
        }

    }
}
