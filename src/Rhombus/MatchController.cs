/*
 * Runs the turn-based match flow on Google Play Games for a two-player game. HandleMatches routes
 * each match update by the current scene index: it can arm a launch, refresh an inbox button,
 * apply the opponent's move, or run an end-of-game check. DoTurn writes the local player's shield
 * into the SaveGame, serializes it, and then either passes the turn or finishes the match with a
 * win/loss outcome. State is shared through the static GameController.match and loadGame and
 * through GameManager.googleController. isAlreadyMatching lets only one invitation screen open at
 * a time.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace Rhombus {
    public class MatchController {
        // The game rules. Change these in this file to match your game. The type of game
        // (GameVariant), the smallest that the automatch feature will choose
        // (MinAutomatchOpponents) and the biggest that it will choose
        private const int MinOpponents = 1;
        private const int MaxOpponents = 1;
        private const int Variant = 0; // default
        /// <summary>
        /// Set while the invitation screen is open, so a repeated InviteFriend call returns at
        /// once. Both callback branches clear it, success or not.
        /// </summary>
        private bool isAlreadyMatching;

        /// <summary>
        /// A match whose participant list has a single entry is dropped. With shouldAutoLaunch the
        /// match only becomes the game's current match. Otherwise the scene decides: scene 2
        /// refreshes the inbox, and scene 6 applies the move if it is the match being played. In
        /// any scene except 2 and 6, the match is checked for a finished game.
        /// </summary>
        public void HandleMatches (TurnBasedMatch match, bool shouldAutoLaunch) {
            // check how much participants the match has
            if (match.Participants.Count == 1) {
                // not possible to play with just 1 person.
                return;
            }

            if (shouldAutoLaunch) {
                CanIGoToGame (match);
            } else {
                // the current Scene is the startScene.
                if (GameManager.Instance.currentScene == 2) {
                    var inboxController = GameObject.FindObjectOfType < InboxController > ( );
                    if (inboxController != null) {
                        // Inbox buttons are named "match_" plus the match id, so this finds the
                        // button for this match.
                        var btn = inboxController.InboxPanel.Find ("match_" + match.MatchId);
                        inboxController.UpdateInbox (btn, match);
                    }
                }

                // the current scene is the gamescene
                if (GameManager.Instance.currentScene == 6 &&
                    GameController.Instance != null &&
                    GameController.match.MatchId == match.MatchId) {
                    // save the new savegame
                    GameController.match = match;
                    // The stored match and save are replaced before the opponent's move is
                    // replayed. If the data does not deserialize, the turn is not replayed.
                    GameController.loadGame = Serializer.Load < SaveGame > (match.Data);

                    if (GameController.loadGame != null) {
                        GameController.Instance.DoOpponentTurn ( );
                    }
                }

                if (GameManager.Instance.currentScene != 6 &&
                    GameManager.Instance.currentScene != 2) {
                    DoEndGameCheck (match);
                }
            }
        }

        /// <summary>
        /// Exactly one of the next two blocks runs. The local player is white when
        /// SelfParticipantId equals saveGame.white and black otherwise, so only that side's shield
        /// is set from the cloud progress.
        /// </summary>
        public void DoTurn (TurnBasedMatch match, SaveGame saveGame, string pendingParticipantId, Action < bool > action) {
            if (match.SelfParticipantId == saveGame.white) {
                if (saveGame.whiteShield == null ||
                    saveGame.whiteShield != GameManager.googleController.saveProgressCloud.playerShield) {
                    saveGame.whiteShield = GameManager.googleController.saveProgressCloud.playerShield;
                }
            }

            if (match.SelfParticipantId != saveGame.white) {
                if (saveGame.blackShield == null ||
                    saveGame.blackShield != GameManager.googleController.saveProgressCloud.playerShield) {
                    saveGame.blackShield = GameManager.googleController.saveProgressCloud.playerShield;
                }
            }

            // This byte payload is what Finish or TakeTurn below sends.
            var data = Serializer.Save < SaveGame > (saveGame);

            // check if endscreen is needed
            if (saveGame.gameEnded) {
                var opponent = Util.GetOpponent (match);
                var outcome = new MatchOutcome ( );

                // Checks whether the local player's side reached 10. For example, if self is black
                // (white differs from self) and blackFinishCounter is 10, self gets Win, the
                // opponent gets Loss, and the winning achievement counts.
                if (saveGame.whiteFinishCounter == 10 && saveGame.white == match.SelfParticipantId ||
                    saveGame.blackFinishCounter == 10 && saveGame.white != match.SelfParticipantId) {
                    // self user = white player steps has been 10

                    saveGame.winner = match.SelfParticipantId;

                    // win achievement logic on user level
                    outcome.SetParticipantResult (match.SelfParticipantId,
                        MatchOutcome.ParticipantResult.Win);

                    outcome.SetParticipantResult (opponent.ParticipantId,
                        MatchOutcome.ParticipantResult.Loss);

                    GoogleController.achievementManager.DoIncreaseWinning (match);
                }

                // This is the mirror case: the opponent's side reached 10. If neither counter is
                // 10, the outcome is sent with no participant results set.
                if (saveGame.blackFinishCounter == 10 && saveGame.white == match.SelfParticipantId ||
                    saveGame.whiteFinishCounter == 10 && saveGame.white != match.SelfParticipantId) {
                    // opponent user = white player steps has been 10

                    saveGame.winner = opponent.ParticipantId;

                    // loss achievement logic on user level
                    outcome.SetParticipantResult (opponent.ParticipantId,
                        MatchOutcome.ParticipantResult.Win);

                    outcome.SetParticipantResult (match.SelfParticipantId,
                        MatchOutcome.ParticipantResult.Loss);

                    GoogleController.achievementManager.DoIncreaseLossing (match);
                }

                // Finish ends the match with the final data and outcome, and action receives the
                // success flag.
                PlayGamesPlatform.Instance.TurnBased.Finish (match, data, outcome, action);
            } else {
                // If the game has not ended, the turn passes to pendingParticipantId with the new
                // data.
                PlayGamesPlatform.Instance.TurnBased.TakeTurn (match, data, pendingParticipantId, action);
            }
        }

        /// <summary>
        /// When declining, the callback runs at once with (false, null) and does not wait for the
        /// decline call. Callers therefore get no match and must treat it as not accepted.
        /// </summary>
        public void AcceptInvitation (Invitation invitation, Action < bool, TurnBasedMatch > callback,
            bool accept = true) {
            if (accept) {
                PlayGamesPlatform.Instance.TurnBased.AcceptInvitation (invitation.InvitationId, callback);
            } else {
                PlayGamesPlatform.Instance.TurnBased.DeclineInvitation (invitation.InvitationId);

                callback (false, null);
            }
        }

        public void InviteFriend (Action < bool, TurnBasedMatch > action = null) {
            if (isAlreadyMatching) {
                return;
            }

            isAlreadyMatching = true;
            // On success, the match's image is cached before the match reaches the optional
            // action. On failure, the action gets a null match.
            PlayGamesPlatform.Instance.TurnBased.CreateWithInvitationScreen (MinOpponents, MaxOpponents, Variant,
                (bool success, TurnBasedMatch match) => {
                    if (success) {
                        GameManager.CacheImage (match);
                        isAlreadyMatching = false;
                        if (action != null) {
                            action (success, match);
                        }
                    } else {
                        isAlreadyMatching = false;
                        if (action != null) {
                            action (success, null);
                        }
                    }
                });
        }

        public void AcknowledgeFinish (TurnBasedMatch match, Action < bool > action) {
            PlayGamesPlatform.Instance.TurnBased.AcknowledgeFinished (match, action);
        }

        /// <summary>
        /// Runs only for non-empty data that deserializes to an ended game. The local player's win
        /// or loss is decided by the finish counters, or else by the winner field. A match already
        /// listed in doneMatches is not acknowledged again. A counter-decided result counts the
        /// matching achievement. A result known only from the winner field adds the match id to
        /// doneMatches instead.
        /// </summary>
        private void DoEndGameCheck (TurnBasedMatch match) {
            if (match.Data != null && match.Data.Length > 0) {
                var saveGame = Serializer.Load < SaveGame > (match.Data);

                if (saveGame == null) {
                    return;
                }

                if (!saveGame.gameEnded) {
                    return;
                }

                var doAcknowledgement = true;

                // For example, if self is white, whiteFinishCounter is 10 and the match is not in
                // doneMatches, DoIncreaseWinning runs and the match is then acknowledged.
                if ((saveGame.white == match.SelfParticipantId && saveGame.whiteFinishCounter == 10 ||
                     saveGame.white != match.SelfParticipantId && saveGame.blackFinishCounter == 10
                     || !string.IsNullOrEmpty (saveGame.winner) &&
                     saveGame.winner == match.SelfParticipantId)) {
                    // self user = white player steps has been 10

                    if (GameManager.googleController.saveProgressCloud.doneMatches.Contains (match.MatchId)) {
                        doAcknowledgement = false;
                    } else {
                        if (saveGame.white == match.SelfParticipantId && saveGame.whiteFinishCounter == 10 ||
                            saveGame.white != match.SelfParticipantId && saveGame.blackFinishCounter == 10) {
                            GoogleController.achievementManager.DoIncreaseWinning (match);
                        } else {
                            GameManager.googleController.saveProgressCloud.doneMatches.Add (match.MatchId);
                        }
                    }
                }

                if (saveGame.white != match.SelfParticipantId && saveGame.whiteFinishCounter == 10 ||
                    saveGame.white == match.SelfParticipantId && saveGame.blackFinishCounter == 10
                    || !string.IsNullOrEmpty (saveGame.winner) && saveGame.winner != match.SelfParticipantId) {
                    // opponent user = white player steps has been 10

                    if (GameManager.googleController.saveProgressCloud.doneMatches.Contains (match.MatchId)) {
                        doAcknowledgement = false;
                    } else {
                        if (saveGame.white != match.SelfParticipantId && saveGame.whiteFinishCounter == 10 ||
                            saveGame.white == match.SelfParticipantId && saveGame.blackFinishCounter == 10) {
                            GoogleController.achievementManager.DoIncreaseLossing (match);
                        } else {
                            GameManager.googleController.saveProgressCloud.doneMatches.Add (match.MatchId);
                        }
                    }
                }

                if (doAcknowledgement) {
                    // The acknowledgement result is ignored.
                    AcknowledgeFinish (match, success => { });
                }
            }
        }

        /// <summary>
        /// Makes the match and its deserialized save the game's current state and raises hasMatch.
        /// No scene is loaded here.
        /// </summary>
        private void CanIGoToGame (TurnBasedMatch match) {
            GameController.match = match;
            GameController.loadGame = Serializer.Load < SaveGame > (match.Data);

            GameManager.googleController.hasMatch = true;
        }
    }
}
