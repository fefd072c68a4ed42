/*
 * Builds and maintains a list of turn-based Play Games matches, one cloned row button per match,
 * colored green, yellow or red by whose turn it is or whether it has finished. GetMatchText writes
 * each row's text and also parses the match data into the static cacheSaveGames dictionary. The
 * row click handlers, AcknowledgeFinish and RemoveMatch then read that dictionary, so GetMatchText
 * must run for a match before they rely on its cached save. Clicking a row picks a cached, parsed
 * or fresh game state and hands it, with the match, to the game scene. The info button opens a
 * details panel; the remove button opens a confirmation that finishes, cancels or leaves the match
 * on the server and then destroys the row, found by its "match_" name.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Rhombus {

    public class InboxController : MonoBehaviour {
        /// <summary>
        /// Prefab cloned for every row. Child 0 must hold the info and remove buttons in that
        /// order, and child 1 the row image and text.
        /// </summary>
        public Button InBoxMatchButton;
        /// <summary>
        /// Parent of all rows: CreateButton adds to it, and ReloadInbox and RemoveMatch count its
        /// children.
        /// </summary>
        public Transform InboxPanel;
        public Transform gameInfoPanel;
        /// <summary>
        /// Confirmation dialog whose text uses a {name} placeholder; it must contain child buttons
        /// named Yes and No.
        /// </summary>
        public Transform removeGamePanel;
        /// <summary>
        /// Shown whenever the inbox has no rows; CreateButton hides it again as soon as a row is
        /// added.
        /// </summary>
        public Transform noGamesPanel;
        // Use this for initialization
        void Awake() {
            // Without a GameManager nothing is built and the panels stay as they are.
            if (GameManager.Instance == null) {
                return;
            }
            // An empty match list shows the placeholder panel instead of rows.
            if (GameManager.googleController.matches.Length == 0) {
                noGamesPanel.gameObject.SetActive(true);
                return;
            }
            // Rows are appended in list order because no invite flag is passed.
            for (int i = 0; i < GameManager.googleController.matches.Length; i++) {
                CreateButton(GameManager.googleController.matches[i]);
            }



        }
        /// <summary>
        /// Refreshes the row of a match whose state changed: an existing row moves to the top and
        /// gets a new color, text and listeners. A null row means a new invitation, which
        /// CreateButton adds at the top. GetMatchText runs before AcknowledgeFinish here, so the
        /// cached save that AcknowledgeFinish reads matches the current match data.
        /// </summary>
        public void UpdateInbox(Transform btn, TurnBasedMatch match) {
            if (btn != null) {
                btn.SetSiblingIndex(0);
                // GetMatchText returns the row summary and the info-panel details joined by '~'.
                // Without save data there is no '~', so allText has one element, which the info
                // button shows.
                string[] allText = GetMatchText(match).Split('~');
                // Statuses other than these three, such as Invited, keep the row's current color.
                if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn) {
                    btn.GetComponent<Image>().color = Color.green;
                }
                if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.TheirTurn) {
                    btn.GetComponent<Image>().color = Color.yellow;
                }
                if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Complete) {
                    btn.GetComponent<Image>().color = Color.red;
                }
                btn.GetChild(1).GetComponentInChildren<Text>().text = allText[0];
                // Button lookup follows hierarchy order: the first button under child 0 is info,
                // the second is remove.
                var components = btn.transform.GetChild(0).GetComponentsInChildren<Button>();
                Button infoButton = components[0];
                Button removeButton = components[1];
                // Old listeners are dropped first because the row is reused; without this, each
                // update would stack another handler and one click would fire several times.
                infoButton.onClick.RemoveAllListeners();
                removeButton.onClick.RemoveAllListeners();
                infoButton.onClick.AddListener(() => {
                    gameInfoPanel.GetComponentInChildren<RawImage>().texture = GameManager.googleController.cacheImages[match.MatchId];
                    gameInfoPanel.GetComponentInChildren<Text>().text = allText[allText.Length - 1];
                    gameInfoPanel.gameObject.SetActive(true);
                    btn.GetComponentInChildren<ButtonDrag>().CloseButton();
                });
                removeButton.onClick.AddListener(() => {
                    RemoveMatch(match);
                    btn.GetComponentInChildren<ButtonDrag>().CloseButton();
                });
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(() => {
                    SaveGame loadGame = null;
                    // With match data present and a cached save, the data is parsed again into the
                    // cache so the click opens the latest state. With no cached entry, loadGame
                    // stays null and the data is parsed below.
                    if (match.Data != null && match.Data.Length > 0) {
                        if (cacheSaveGames.ContainsKey(match.MatchId)) {
                            cacheSaveGames[match.MatchId] = Serializer.Load<SaveGame>(match.Data);
                        }
                        loadGame = cacheSaveGames.ContainsKey(match.MatchId) ? cacheSaveGames[match.MatchId] : null;
                    }
                    if (loadGame == null) {
                        GameManager.CacheImage(match);
                        if (match.Data != null && match.Data.Length > 0) {
                            loadGame = Serializer.Load<SaveGame>(match.Data);
                        } else {
                            // No data means no move has been stored yet, so a fresh save is built:
                            // the local player is creator and white, pawns are empty, and white
                            // takes the player's stored shield while black gets a new one. Because
                            // white was just set to the own participant id, onturn comes out as
                            // "white" every time.
                            loadGame = new SaveGame();
                            loadGame.creator = match.Self.Player.id;
                            loadGame.matchId = match.MatchId;
                            loadGame.white = match.SelfParticipantId;
                            // Times are written in the invariant culture so GetMatchText can parse
                            // them the same way on any device.
                            loadGame.startDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                            loadGame.lastMoveDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                            loadGame.pawns = new List<savePawn>();
                            loadGame.whiteShield = GameManager.googleController.saveProgressCloud.playerShield;
                            loadGame.blackShield = new PlayerShield();
                            loadGame.onturn = loadGame.white == match.SelfParticipantId ? "white" : "black";
                            loadGame.name = Util.GetOpponentName(match) + "_" + match.MatchId;

                        }
                    }
                    // Every cached save is dropped before leaving the inbox, so the next time rows
                    // are built GetMatchText refills the cache from current match data.
                    cacheSaveGames.Clear();
                    // Scene 6 receives the save and the match through GameController's static
                    // fields, which are set in the callback once loading completes.
                    GameManager.LoadScene(6, (_success) => {
                        GameController.loadGame = loadGame;
                        GameController.match = match;
                    });
                    btn.GetComponentInChildren<ButtonDrag>().CloseButton();
                });
                // Closes any action buttons that were dragged open on the refreshed row.
                btn.GetComponentInChildren<ButtonDrag>().CloseButton();
                AcknowledgeFinish(match);
            } else {
                CreateButton(match, true);//new match that we've been invited to
            }
        }
        /// <summary>
        /// Settles a finished match for the local player when the cached save is marked gameEnded:
        /// it works out a win or a loss, then acknowledges the finish on the server. A side counts
        /// as done when its finish counter reaches 10, read as white or black depending on whether
        /// the local player is white. Example: the local player is black, blackFinishCounter is 10
        /// and the match is not in doneMatches, so DoIncreaseWinning runs and the acknowledgement
        /// follows. Had doneMatches already listed it, increaseMatchesDone would be false and
        /// nothing would be sent.
        /// </summary>
        void AcknowledgeFinish(TurnBasedMatch match) {
            //Finish the game for this player
            if (cacheSaveGames.ContainsKey(match.MatchId) && cacheSaveGames[match.MatchId].gameEnded) {
                bool increaseMatchesDone = true;
                // Win branch: the own counter is at 10, or the recorded winner is the own
                // participant id.
                if ((cacheSaveGames[match.MatchId].white == match.SelfParticipantId && cacheSaveGames[match.MatchId].whiteFinishCounter == 10) ||
                    (cacheSaveGames[match.MatchId].white != match.SelfParticipantId && cacheSaveGames[match.MatchId].blackFinishCounter == 10) ||
                    (!string.IsNullOrEmpty(cacheSaveGames[match.MatchId].winner) && cacheSaveGames[match.MatchId].winner == match.SelfParticipantId)
                    ) {
                    // A match already in doneMatches is not counted again and is not acknowledged
                    // again.
                    if (GameManager.googleController.saveProgressCloud.doneMatches.Contains(match.MatchId)) {
                        increaseMatchesDone = false;
                    }
                    else if ((cacheSaveGames[match.MatchId].white == match.SelfParticipantId && cacheSaveGames[match.MatchId].whiteFinishCounter == 10) ||
                        (cacheSaveGames[match.MatchId].white != match.SelfParticipantId && cacheSaveGames[match.MatchId].blackFinishCounter == 10)
                        ) {
                        GoogleController.achievementManager.DoIncreaseWinning(match);
                    } else {
                        // A win decided only by the winner field, not by the counter, is recorded
                        // in doneMatches instead of raising the win count.
                        GameManager.googleController.saveProgressCloud.doneMatches.Add(match.MatchId);
                    }
                }
                // Loss branch mirrors the win branch: the opponent's counter is at 10, or the
                // winner is set to someone else.
                if ((cacheSaveGames[match.MatchId].white != match.SelfParticipantId && cacheSaveGames[match.MatchId].whiteFinishCounter == 10) ||
                    (cacheSaveGames[match.MatchId].white == match.SelfParticipantId && cacheSaveGames[match.MatchId].blackFinishCounter == 10) ||
                    (!string.IsNullOrEmpty(cacheSaveGames[match.MatchId].winner) && cacheSaveGames[match.MatchId].winner != match.SelfParticipantId)) {
                    if (GameManager.googleController.saveProgressCloud.doneMatches.Contains(match.MatchId)) {
                        increaseMatchesDone = false;
                    }
                    else if ((cacheSaveGames[match.MatchId].white != match.SelfParticipantId && cacheSaveGames[match.MatchId].whiteFinishCounter == 10) ||
                        (cacheSaveGames[match.MatchId].white == match.SelfParticipantId && cacheSaveGames[match.MatchId].blackFinishCounter == 10)
                        ) {
                        GoogleController.achievementManager.DoIncreaseLossing(match);
                    } else {
                        // A loss decided only by the winner field, such as a forfeit written by
                        // RemoveMatch, is recorded in doneMatches without raising the loss count.
                        GameManager.googleController.saveProgressCloud.doneMatches.Add(match.MatchId);
                    }
                }

                // The acknowledgement result is ignored in the callback.
                if (increaseMatchesDone) {
                    GoogleController.matchController.AcknowledgeFinish(match, (success) => {
                    });
                }


            }
        }
        /// <summary>
        /// Clones the row prefab for one match, fills it and wires its buttons, then reports the
        /// new button through action, which is called with true whenever it is given. Invitations
        /// go to the top; other rows keep append order.
        /// </summary>
        public void CreateButton(TurnBasedMatch match, bool isInvite = false, Action<bool, Button> action = null) {
            // Any row means the inbox is no longer empty.
            if (noGamesPanel.gameObject.activeSelf) {
                noGamesPanel.gameObject.SetActive(false);
            }
            Button clone = Instantiate(InBoxMatchButton, InboxPanel);

            if (isInvite) {
                clone.transform.SetSiblingIndex(0);
            }

            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn) {
                clone.GetComponent<Image>().color = Color.green;
            } else if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.TheirTurn) {
                clone.GetComponent<Image>().color = Color.yellow;
            } else if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Complete) {
                clone.GetComponent<Image>().color = Color.red;
            }

            clone.GetComponentInChildren<ButtonDrag>().CloseButton();
            // RemoveMatch finds and destroys this row through this name, so there must be one row
            // per match id.
            clone.name = "match_" + match.MatchId;
            // Reads the image stored under this match id in the controller's cacheImages.
            clone.transform.GetChild(1).GetComponentInChildren<RawImage>().texture = GameManager.googleController.cacheImages[match.MatchId];
            // Calling GetMatchText here also fills cacheSaveGames for this match when it has save
            // data.
            string[] allText = GetMatchText(match).Split('~');
            clone.transform.GetChild(1).GetComponentInChildren<Text>().text = allText[0];
            var components = clone.transform.GetChild(0).GetComponentsInChildren<Button>();
            Button infoButton = components[0];
            Button removeButton = components[1];
            infoButton.onClick.RemoveAllListeners();
            removeButton.onClick.RemoveAllListeners();
            infoButton.onClick.AddListener(() => {
                gameInfoPanel.GetComponentInChildren<RawImage>().texture = GameManager.googleController.cacheImages[match.MatchId];
                gameInfoPanel.GetComponentInChildren<Text>().text = allText[allText.Length - 1];
                gameInfoPanel.gameObject.SetActive(true);
                clone.GetComponentInChildren<ButtonDrag>().CloseButton();
            });
            removeButton.onClick.AddListener(() => {
                RemoveMatch(match);
                clone.GetComponentInChildren<ButtonDrag>().CloseButton();
            });
            // Unlike UpdateInbox, this handler uses the save cached when the row was built,
            // parsing or creating one only when none is cached.
            clone.onClick.AddListener(() => {
                SaveGame loadGame = cacheSaveGames.ContainsKey(match.MatchId) ? cacheSaveGames[match.MatchId] : null;
                if (loadGame == null) {
                    GameManager.CacheImage(match);
                    if (match.Data != null && match.Data.Length > 0) {
                        loadGame = Serializer.Load<SaveGame>(match.Data);
                    } else {
                        loadGame = new SaveGame();
                        loadGame.creator = match.Self.Player.id;
                        loadGame.matchId = match.MatchId;
                        loadGame.white = match.SelfParticipantId;
                        loadGame.startDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        loadGame.lastMoveDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        loadGame.pawns = new List<savePawn>();
                        loadGame.whiteShield = GameManager.googleController.saveProgressCloud.playerShield;
                        loadGame.blackShield = new PlayerShield();
                        loadGame.onturn = loadGame.white == match.SelfParticipantId ? "white" : "black";
                        loadGame.name = Util.GetOpponentName(match) + "_" + match.MatchId;
                    }
                }
                cacheSaveGames.Clear();
                GameManager.LoadScene(6, (_success) => {
                    GameController.loadGame = loadGame;
                    GameController.match = match;
                });
                clone.GetComponentInChildren<ButtonDrag>().CloseButton();
            });
            action?.Invoke(true, clone);
        }

        /// <summary>
        /// Builds the row text for a match from its status and parsed save data. The part before
        /// '~' is the row summary: opponent name, state, turn count and time since the last move.
        /// The part after '~' holds per-player finish counts, creation time and creator for the
        /// info panel. A parsed save is also stored in cacheSaveGames under the match id, replacing
        /// any older entry.
        /// </summary>
        public string GetMatchText(TurnBasedMatch match) {
            Participant opponent = Util.GetOpponent(match);
            string matctText = opponent.DisplayName;
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn) {
                matctText += "\r\nState: My Turn\r\n";
            }
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.TheirTurn) {
                matctText += "\r\nState: " + opponent.DisplayName + "'s Turn\r\n";
            }
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Complete) {
                matctText += "\r\nState: Finished\r\n";
            }
            // Invited shows only the state; a status other than these four adds no state line.
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Invited) {
                matctText += "\r\nState: Invited\r\n";
            }
            if (match.Data != null && match.Data.Length > 0) {
                SaveGame save = Serializer.Load<SaveGame>(match.Data);
                if (save != null) {
                    if (cacheSaveGames.ContainsKey(match.MatchId)) {
                        cacheSaveGames[match.MatchId] = save;
                    } else {
                        cacheSaveGames.Add(match.MatchId, save);
                    }
                    matctText += "Turn(s): " + save.turncount + "\r\n";
                    if (!string.IsNullOrEmpty(save.lastMoveDateTime)) {
                        // Written in the invariant culture on every device, so it is read back
                        // in the same one.
                        DateTime lastMoveDateTimeDt = DateTime.Parse(save.lastMoveDateTime, CultureInfo.InvariantCulture);
                        TimeSpan timespan = DateTime.Now - lastMoveDateTimeDt;
                        // Later checks take precedence: days overwrite hours. For example, 2 days
                        // 3 hours shows "2 Day(s)", 5 hours "5 Hour(s)". 45 minutes stays "45
                        // Minute(s)".
                        string diff = Mathf.FloorToInt((int)timespan.TotalMinutes) + " Minute(s)";
                        // The (int) casts truncate, so 59 minutes 59 seconds gives 0 hours and
                        // keeps the minutes text.
                        if (Mathf.FloorToInt((int)timespan.TotalHours) > 0) {
                            diff = Mathf.FloorToInt((int)timespan.TotalHours) + " Hour(s)";
                        }
                        if (Mathf.FloorToInt((int)timespan.TotalDays) > 0) {
                            diff = Mathf.FloorToInt((int)timespan.TotalDays) + " Day(s)";
                        }
                        matctText += "Time past: " + diff;
                    } else {
                        matctText += "Time past: 0 Minute(s)";
                    }
                    // The '~' separator is added only when a save was parsed. Callers split on it,
                    // show the first part in the row and the last part in the info panel.
                    matctText += "~";

                    // Counts are shown from the local player's side: a white local player's own
                    // count is whiteFinishCounter, otherwise blackFinishCounter, and the opponent
                    // gets the other one.
                    if (save.white == match.SelfParticipantId) {
                        matctText += GameManager.Instance.myName + "\r\nhas " + save.whiteFinishCounter + " pawn(s) on finish\r\n";
                        matctText += opponent.DisplayName + "\r\nhas " + save.blackFinishCounter + " pawn(s) on finish\r\n";

                    } else {
                        matctText += GameManager.Instance.myName + "\r\nhas " + save.blackFinishCounter + " pawn(s) on finish\r\n";
                        matctText += opponent.DisplayName + "\r\nhas " + save.whiteFinishCounter + " pawn(s) on finish\r\n";
                    }
                    // An empty start time falls back to showing the current time.
                    if (!string.IsNullOrEmpty(save.startDateTime)) {
                        matctText += "Created on:\r\n" + DateTime.Parse(save.startDateTime, CultureInfo.InvariantCulture).ToString("HH:mm:ss dd-MM-yyyy");
                    } else {
                        matctText += "Created on:\r\n" + DateTime.Now.ToString("HH:mm:ss dd-MM-yyyy");
                    }
                    matctText += "\r\nCreated by:\r\n" + Util.GetParticipantName(match, save.creator);
                } else {
                    // Data that does not parse to a save gets the same zero defaults as a match
                    // with no data.
                    matctText += "Turn(s): 0\r\n";
                    matctText += "Time past: 0 Minutes\r\n";
                }
            } else {
                matctText += "Turn(s): 0\r\n";
                matctText += "Time past: 0 Minutes\r\n";
            }
            return matctText;
        }
        /// <summary>
        /// Destroy takes effect at the end of the frame, so the old rows still count in childCount;
        /// the no-games check after the rebuild reads the match list instead.
        /// </summary>
        public void ReloadInbox() {
            for (int i = 0; i < InboxPanel.childCount; i++) {
                Destroy(InboxPanel.GetChild(i).gameObject);
            }
            // Rows are rebuilt from the current match list; the callback closes each new row's
            // action buttons.
            for (int i = 0; i < GameManager.googleController.matches.Length; i++) {
                CreateButton(GameManager.googleController.matches[i], false, (success, btn) => {
                    if (success) {
                        btn.GetComponentInChildren<ButtonDrag>().CloseButton();
                    }

                });
            }
            if (GameManager.googleController.matches.Length == 0) {
                noGamesPanel.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Asks for confirmation and, on Yes, removes the match on the server and its row from the
        /// inbox. An unfinished match with data is forfeited: the local player is reported as loser
        /// and the opponent as winner, and the cached save is marked ended with the opponent as
        /// winner before it is sent. Unfinished matches without data are cancelled; complete or
        /// unknown ones get both a cancel and a leave.
        /// </summary>
        public void RemoveMatch(TurnBasedMatch match) {
            // Row count when the dialog opens; Yes lowers it by one, so the no-games panel appears
            // only when the removed row was the last one. Example: 1 row gives 1, Yes makes it 0,
            // and the success callback shows the panel.
            int childCount = InboxPanel.childCount;

            if (match.TurnStatus != TurnBasedMatch.MatchTurnStatus.Complete) {
                // The text keeps a {name} placeholder that is filled in below and put back after
                // Yes, so the dialog can be reused.
                removeGamePanel.GetComponentInChildren<Text>().text = "Are you sure you want to forfit the game with {name}\r\n\r\nAnd Lose?";
            } else {
                removeGamePanel.GetComponentInChildren<Text>().text = "Are you sure you want to remove the game with {name}?";
            }

            Button[] all = removeGamePanel.GetComponentsInChildren<Button>();
            Button Yes = null;
            Button No = null;
            // Yes and No are found by GameObject name, so the dialog's buttons must carry exactly
            // those names.
            foreach (Button btn in all) {
                if (btn.name == "Yes") {
                    Yes = btn;
                }
                if (btn.name == "No") {
                    No = btn;
                }
            }
            // Re-enabled on every call because an earlier Yes leaves them disabled until a server
            // request succeeds.
            Yes.interactable = true;
            No.interactable = true;
            removeGamePanel.gameObject.SetActive(true);
            string name = Util.GetOpponentName(match);
            removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace("{name}", name);
            // Listeners from an earlier call are removed so each confirmation acts only on this
            // match.
            Yes.onClick.RemoveAllListeners();
            No.onClick.RemoveAllListeners();
            Yes.onClick.AddListener(() => {
                childCount -= 1;
                // Both buttons are disabled while the server request runs, which blocks a second
                // Yes for the same match.
                Yes.interactable = false;
                No.interactable = false;
                removeGamePanel.gameObject.SetActive(false);
                removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");

                if (match.TurnStatus != TurnBasedMatch.MatchTurnStatus.Complete && match.TurnStatus != TurnBasedMatch.MatchTurnStatus.Unknown) {
                    if (match.Data != null && match.Data.Length > 0) {
                        Participant opponent = Util.GetOpponent(match);
                        var matchResult = new MatchOutcome();
                        matchResult.SetParticipantResult(match.SelfParticipantId, MatchOutcome.ParticipantResult.Loss);
                        matchResult.SetParticipantResult(opponent.ParticipantId, MatchOutcome.ParticipantResult.Win);

                        // finish match with modified data
                        SaveGame save = null;
                        // Without a cached save, the match data is sent unchanged.
                        var data = match.Data;
                        if (cacheSaveGames.ContainsKey(match.MatchId)) {
                            save = cacheSaveGames[match.MatchId];
                        }
                        if (save != null) {
                            save.gameEnded = true;
                            save.winner = opponent.ParticipantId;
                            data = Serializer.Save<SaveGame>(save);
                            // The cache entry is removed once its ended state has been serialized
                            // into data.
                            cacheSaveGames.Remove(match.MatchId);
                        }
                        // If finishing fails, the code falls back to cancel, then to leaving:
                        // during the player's own turn it leaves with the opponent as next
                        // participant, otherwise it leaves normally.
                        PlayGamesPlatform.Instance.TurnBased.Finish(match, data, matchResult, (finish) => {
                            if (finish) {
                                // The row is found by the name CreateButton gave it.
                                Destroy(GameObject.Find("match_" + match.MatchId));
                                removeGamePanel.gameObject.SetActive(false);
                                Yes.interactable = true;
                                No.interactable = true;
                                removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                                if (childCount == 0) {
                                    noGamesPanel.gameObject.SetActive(true);
                                }
                            } else {
                                PlayGamesPlatform.Instance.TurnBased.Cancel(match, (cancel) => {
                                    if (cancel) {
                                        Destroy(GameObject.Find("match_" + match.MatchId));
                                        removeGamePanel.gameObject.SetActive(false);
                                        Yes.interactable = true;
                                        No.interactable = true;
                                        removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                                        if (childCount == 0) {
                                            noGamesPanel.gameObject.SetActive(true);
                                        }
                                    } else if (match.TurnStatus != TurnBasedMatch.MatchTurnStatus.TheirTurn) {
                                        // Leaving during one's own turn needs a next participant,
                                        // so the opponent is passed.
                                        PlayGamesPlatform.Instance.TurnBased.LeaveDuringTurn(match, Util.GetOpponent(match).ParticipantId, (leaveDuring) => {
                                            if (leaveDuring) {
                                                Destroy(GameObject.Find("match_" + match.MatchId));
                                                removeGamePanel.gameObject.SetActive(false);
                                                Yes.interactable = true;
                                                No.interactable = true;
                                                removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                                                if (childCount == 0) {
                                                    noGamesPanel.gameObject.SetActive(true);
                                                }
                                            }
                                        });
                                    } else if (match.TurnStatus != TurnBasedMatch.MatchTurnStatus.MyTurn) {
                                        // Reached when the match is the opponent's turn; this
                                        // leaves without passing a turn.
                                        PlayGamesPlatform.Instance.TurnBased.Leave(match, (leave) => {
                                            if (leave) {
                                                Destroy(GameObject.Find("match_" + match.MatchId));
                                                removeGamePanel.gameObject.SetActive(false);
                                                Yes.interactable = true;
                                                No.interactable = true;
                                                removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                                                if (childCount == 0) {
                                                    noGamesPanel.gameObject.SetActive(true);
                                                }
                                            }
                                        });
                                    }
                                });

                            }
                        });

                    } else {
                        // The row is destroyed and the dialog reset whatever the cancel result is.
                        PlayGamesPlatform.Instance.TurnBased.Cancel(match, (cancel) => {
                            Destroy(GameObject.Find("match_" + match.MatchId));

                            removeGamePanel.gameObject.SetActive(false);
                            Yes.interactable = true;
                            No.interactable = true;
                            removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                            if (childCount == 0) {
                                noGamesPanel.gameObject.SetActive(true);
                            }
                        });
                    }
                } else {
                    // Cancel and Leave are both started without waiting for each other, and each
                    // callback destroys the row and resets the dialog whatever its result.
                    PlayGamesPlatform.Instance.TurnBased.Cancel(match, (cancel) => {
                        Destroy(GameObject.Find("match_" + match.MatchId));

                        removeGamePanel.gameObject.SetActive(false);
                        Yes.interactable = true;
                        No.interactable = true;
                        removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                        if (childCount == 0) {
                            noGamesPanel.gameObject.SetActive(true);
                        }
                    });
                    PlayGamesPlatform.Instance.TurnBased.Leave(match, (leave) => {
                        Destroy(GameObject.Find("match_" + match.MatchId));

                        removeGamePanel.gameObject.SetActive(false);
                        Yes.interactable = true;
                        No.interactable = true;
                        removeGamePanel.GetComponentInChildren<Text>().text = removeGamePanel.GetComponentInChildren<Text>().text.Replace(name, "{name}");
                        if (childCount == 0) {
                            noGamesPanel.gameObject.SetActive(true);
                        }
                    });
                }
            });
            // No only hides the dialog; the next RemoveMatch call rewrites its text anyway.
            No.onClick.AddListener(() => {
                removeGamePanel.gameObject.SetActive(false);

            });

        }

        /// <summary>
        /// Searches this object's hierarchy, inactive children included, and returns the first
        /// Transform with the given name, or null when none matches.
        /// </summary>
        private Transform GetTransForm(string name) {
            Transform[] m_Transforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform trans in m_Transforms) {
                if (trans.name == name) {
                    return trans;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared by every InboxController instance and kept across scene loads because it is
        /// static. It maps a match id to the last parsed save.
        /// </summary>
        public static Dictionary<string, SaveGame> cacheSaveGames = new Dictionary<string, SaveGame>();
    }
}
