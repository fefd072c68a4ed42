using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi;
#if UNITY_ANDROID
using GooglePlayGames;
#endif

namespace Rhombus
{

    public class GameController : MonoBehaviour
    {
        public static SaveGame loadGame;

        public static TurnBasedMatch match;

        public Text debugText;
        public Transform scenePawns;
        public Transform sceneBoard;
        public Transform winLosePanel;
        public Tiles tiles;

        public Text PlayerInfoPanel;
        public Text InfoGamePanel;
        public Image image;

        private static GameController _Instance;

        public static GameController Instance
        {
            get
            {
                return _Instance;
            }
        }

        void Awake()
        {
            //Required. Initialize GameControl singleton
            if (_Instance == null)
            {
                //set singleton
                _Instance = this;
            }
            else if (_Instance != this)
            {
                _Instance = this;
            }

            if (GameManager.Instance != null)
            {
                if (GameManager.Instance.debug)
                {
                    debugText.gameObject.SetActive(true);
                }
            }
        }

        void Start()
        {
            Log("Start loadGame is null = " + (loadGame == null).ToString());
       
            tiles = new Tiles();
            Participant opponent = null;
            if (match == null)
            {
                loadGame = null;
                match = null;
                GameManager.LoadScene(2, null);
                return;
            }

            if (match.Participants.Count < 2)
            {
                loadGame = null;
                match = null;
                GameManager.LoadScene(2, null);
                return;
            }
            opponent = Util.GetOpponent(match);
            Player opp = opponent.Player;

            if (GameManager.googleController.cacheImages.ContainsKey(match.MatchId))
            {
                var image = GameManager.googleController.cacheImages[match.MatchId];
                this.image.sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.one * 0.5f);
            }
            else if (GameManager.googleController.cacheImages.ContainsKey(opp.id))
            {
                var image = GameManager.googleController.cacheImages[opp.id];
                this.image.sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.one * 0.5f);
            }
            else
            {
                this.image.enabled = false;
            }

            if (match.Data != null)
            {
                if (match.Data.Length > 0)
                {
                    Log("Start (not null data) (begin) loadGame is null = " + (loadGame == null).ToString());
                    if (loadGame == null)
                    {
                        loadGame = Serializer.Load<SaveGame>(match.Data);
                    }
                    Log("Start (not null data) (end) loadGame is null = " + (loadGame == null).ToString());
                }
            }
            if (loadGame == null)
            {
                NewLoad();
            }
            
            bool rotate = loadGame.white == match.SelfParticipantId ? false : true;
            SetPawns();
            if (rotate)
            {
                DoRotateBoard();
            }
            SetMatchUI(opponent);
            ShowWinLosePanel();
            Log("Start (end) loadGame is null = " + (loadGame == null).ToString());
        }

        public void ShowInfoPanel(GameObject infoGamePanel)
        {
            infoGamePanel.GetComponentInChildren<Text>().text = GetMatchText();
            if (!infoGamePanel.activeSelf)
            {
                infoGamePanel.SetActive(true);
            }
        }

        public void ShowWinLosePanel()
        {
            Log("ShowWinLosePanel (begin) loadGame is null = " + (loadGame == null).ToString());
            if (loadGame == null)
            {
                return;
            }
            if (!loadGame.gameEnded)
            {
                return;
            }
            bool saveProgress = true;
            if ((loadGame.white == match.SelfParticipantId && loadGame.whiteFinishCounter == 10) ||
                                (loadGame.white != match.SelfParticipantId && loadGame.blackFinishCounter == 10) ||
                                (!string.IsNullOrEmpty(loadGame.winner) && loadGame.winner == match.SelfParticipantId))
            {
                 winLosePanel.GetComponentInChildren<Text>().text = "Victory!";
                if (GameManager.googleController.saveProgressCloud.doneMatches.Contains(match.MatchId))
                {
                    saveProgress = false;
                }
                else if((loadGame.white == match.SelfParticipantId && loadGame.whiteFinishCounter == 10) ||
                                (loadGame.white != match.SelfParticipantId && loadGame.blackFinishCounter == 10))
                {
                    GoogleController.achievementManager.DoIncreaseWinning(match);
                }
                else
                {
                    GameManager.googleController.saveProgressCloud.doneMatches.Add(match.MatchId);
                }
            }
            if ((loadGame.white != match.SelfParticipantId && loadGame.whiteFinishCounter == 10) ||
                                (loadGame.white == match.SelfParticipantId && loadGame.blackFinishCounter == 10) ||
                                (!string.IsNullOrEmpty(loadGame.winner) && loadGame.winner != match.SelfParticipantId))
            {
                winLosePanel.GetComponentInChildren<Text>().text = "Defeated!";
                if (GameManager.googleController.saveProgressCloud.doneMatches.Contains(match.MatchId))
                {
                    saveProgress = false;
                }
                else if ((loadGame.white != match.SelfParticipantId && loadGame.whiteFinishCounter == 10) ||
                                (loadGame.white == match.SelfParticipantId && loadGame.blackFinishCounter == 10))
                {
                    GoogleController.achievementManager.DoIncreaseLossing(match);
                }
                else
                {
                    GameManager.googleController.saveProgressCloud.doneMatches.Add(match.MatchId);
                }
            }
            winLosePanel.gameObject.SetActive(true);
            if (saveProgress)
            {
                GoogleController.matchController.AcknowledgeFinish(match, (success) =>
                {
                });
            }
            Log("ShowWinLosePanel (end) loadGame is null = " + (loadGame == null).ToString());
        }

        public void DoOpponentTurn()
        {
            SetOpponentTurn();
            SetMatchUI(Util.GetOpponent(match));

            ShowWinLosePanel();
        }

        public void SetMyTurnDoneUI()
        {
            if (match == null)
            {
                return;
            }
            Image panelTurnState = PlayerInfoPanel.GetComponentInParent<Image>();
            if ((loadGame.white == match.SelfParticipantId && loadGame.onturn == "white") ||
                (loadGame.white != match.SelfParticipantId && loadGame.onturn == "black"))
            {
                panelTurnState.color = Color.green;
            }
            if ((loadGame.white == match.SelfParticipantId && loadGame.onturn == "black") ||
                (loadGame.white != match.SelfParticipantId && loadGame.onturn == "white"))
            {
                panelTurnState.color = Color.yellow;
            }
            if (loadGame.gameEnded)
            {
                panelTurnState.color = Color.red;
            }
            InfoGamePanel.text = GetMatchText();
        }

        public void UpdatePawns()
        {
            SetPawns();
        }

        public string GetMatchText()
        {
            Log("GetMatchText (begin) loadGame is null = " + (loadGame == null).ToString());
            if (loadGame == null)
            {
                return string.Empty;
            }

            Participant opponent = Util.GetOpponent(match);
            string text = "Playing against " + opponent.DisplayName;
            if ((loadGame.white == match.SelfParticipantId && loadGame.onturn == "white") ||
                (loadGame.white != match.SelfParticipantId && loadGame.onturn == "black"))
            {
                text += "\r\nState: My Turn\r\n";
            }
            if ((loadGame.white == match.SelfParticipantId && loadGame.onturn == "black") ||
                (loadGame.white != match.SelfParticipantId && loadGame.onturn == "white"))
            {
                text = text + "\r\nState: " + opponent.DisplayName + "'s Turn\r\n";
            }
            if (loadGame.gameEnded || match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Complete)
            {
                text += "\r\nState: Finished\r\n";
            }
            text = text + "Turn count " + loadGame.turncount + "\r\n";
            if (!String.IsNullOrEmpty(loadGame.lastMoveDateTime))
            {
                DateTime lastMove = DateTime.Parse(loadGame.lastMoveDateTime, CultureInfo.InvariantCulture);
                TimeSpan timeSpan = DateTime.Now - lastMove;

                string timeText = Mathf.FloorToInt((int)timeSpan.TotalMinutes) + " Minute(s)";
                if (Mathf.FloorToInt((int)timeSpan.TotalHours) > 0)
                {
                    timeText = Mathf.FloorToInt((int)timeSpan.TotalHours) + " Hour(s)";
                }
                if (Mathf.FloorToInt((int)timeSpan.TotalDays) > 0)
                {
                    timeText = Mathf.FloorToInt((int)timeSpan.TotalDays) + " Day(s)";
                }

                text = text + "time past " + timeText;
            }
            else
            {
                text = text + "Time past " + "0 Minute(s)";
            }

            text = text + "\r\n";
            if (loadGame.white == match.SelfParticipantId)
            {
                text = text + "you have " + loadGame.whiteFinishCounter + " pawn(s) on finish\r\n";
                text = text + opponent.DisplayName + " has " + loadGame.blackFinishCounter + " pawn(s) on finish\r\n";
            }
            else
            {
                text = text + "you have " + loadGame.blackFinishCounter + " pawn(s) on finish\r\n";
                text = text + opponent.DisplayName + " has " + loadGame.whiteFinishCounter + " pawn(s) on finish\r\n";
            }
            text = text + "Created by " + Util.GetParticipantName(match, loadGame.creator);
            if (!String.IsNullOrEmpty(loadGame.startDateTime))
            {
                text = text + " on " + DateTime.Parse(loadGame.startDateTime, CultureInfo.InvariantCulture).ToString("HH:mm dd-MM-yyyy");
            }
            else
            {
                text = text + " on " + DateTime.Now.ToString("HH:mm dd-MM-yyyy");
            }
            Log("Done Text\r\n\"" + text + "\"");
            return text;
        }

        void NewLoad()
        {
            Log("NewLoad (begin) loadGame is null = " + (loadGame == null).ToString());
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
            Log("NewLoad (end) loadGame is null = " + (loadGame == null).ToString());
        }

        void SetOpponentTurn()
        {
            PlayerShield shield = null;
            Sprite[] sprites = null;
            if (loadGame.turncount == 2)
            {
                if (loadGame.white == match.SelfParticipantId || loadGame.white != match.SelfParticipantId)
                {
                    if (loadGame.white == match.SelfParticipantId)
                    {
                        shield = loadGame.blackShield == null ? new PlayerShield() : loadGame.blackShield;
                    }
                    else
                    {
                        shield = loadGame.whiteShield == null ? new PlayerShield() : loadGame.whiteShield;
                    }
                    if (shield != null)
                    {
                        sprites = shield.GetPlayerShield();
                    }
                }
            }
            int whiteCount = 0;
            int blackCount = 0;
            for (int i = 0; i < scenePawns.childCount; i++)
            {
                Transform pawn = scenePawns.GetChild(i);
                Pawn p = pawn.GetComponent<Pawn>();
                p.tile.occupideTile = false;
                if (shield != null && sprites != null)
                {
                    if ((loadGame.white == match.SelfParticipantId && pawn.name == "black") ||
                        (loadGame.white != match.SelfParticipantId && pawn.name == "white"))
                    {
                        SetPlayerShield(pawn, sprites, shield);
                    }
                }

                if (loadGame.pawns.Count > 0)
                {
                    if (p.tile.name != loadGame.pawns[i].tile)
                    {
                        p.tile = sceneBoard.Find(loadGame.pawns[i].tile).GetComponent<Tile>();
                        StartCoroutine(MovePawn(p));
                    }
                }
                p.tile.occupideTile = true;
                if ((p.tile.isBlackFinish && p.name == "black") ||
                    (p.tile.isWhiteFinish && p.name == "white"))
                {
                    if (p.tile.isWhiteFinish && p.name == "white")
                    {
                        whiteCount += 1;
                    }
                    if (p.tile.isBlackFinish && p.name == "black")
                    {
                        blackCount += 1;
                    }
                    p.isOnEndTile = loadGame.pawns[i].isOnEndTile = true;
                }
            }
            if (loadGame.whiteFinishCounter != whiteCount) { loadGame.whiteFinishCounter = whiteCount; };
            if (loadGame.blackFinishCounter != blackCount) { loadGame.blackFinishCounter = blackCount; };
            if (loadGame.whiteFinishCounter == 10 || loadGame.blackFinishCounter == 10) { loadGame.gameEnded = true; }
        }

        private void SetMatchUI(Participant opponent)
        {
            if (match == null)
            {
                return;
            }
            Log("SetMatchUI (begin) match is null = " + (match == null).ToString());
            Image panelTurnState = PlayerInfoPanel.GetComponentInParent<Image>();
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn)
            {
                panelTurnState.color = Color.green;
            }
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.TheirTurn)
            {
                panelTurnState.color = Color.yellow;
            }
            if (match.TurnStatus == TurnBasedMatch.MatchTurnStatus.Complete)
            {
                panelTurnState.color = Color.red;
            }
            PlayerInfoPanel.text = opponent.DisplayName;
            Log("SetMatchUI (end) loadGame is null = " + (loadGame == null).ToString());

        }

        void SetPawns()
        {
            Log("SetPawns (begin) loadGame is null = " + (loadGame == null).ToString());
            Sprite[] playerSprite = null;
            Sprite[] playerOppSprite = null;
            PlayerShield playerShield = null;
            PlayerShield playerOppShield = null;
            playerShield = GameManager.googleController.saveProgressCloud.playerShield;
            playerSprite = playerShield.GetPlayerShield();
            if (loadGame.white == match.SelfParticipantId)
            {
                playerOppShield = loadGame.blackShield == null ? new PlayerShield() : loadGame.blackShield;
                playerOppSprite = playerOppShield.GetPlayerShield();
            }
            else
            {
                playerOppShield = loadGame.whiteShield == null ? new PlayerShield() : loadGame.whiteShield;
                playerOppSprite = playerOppShield.GetPlayerShield();
            }
            int whiteCount = 0;
            int blackCount = 0;
            for (int i = 0; i < scenePawns.childCount; i++)
            {
                Transform pawn = scenePawns.GetChild(i);
                Pawn p = pawn.GetComponent<Pawn>();
         
                if ((loadGame.white == match.SelfParticipantId && pawn.name == "white") ||
                    (loadGame.white != match.SelfParticipantId && pawn.name == "black"))
                {
                    SetPlayerShield(pawn, playerSprite, playerShield);
                }
                if ((loadGame.white == match.SelfParticipantId && pawn.name == "black") ||
                    (loadGame.white != match.SelfParticipantId && pawn.name == "white"))
                {
                    SetPlayerShield(pawn, playerOppSprite, playerOppShield);
                }

                if (loadGame.pawns.Count > 0)
                {
                    if (p.tile.name != loadGame.pawns[i].tile)
                    {
                        pawn.localPosition = Util.Vector3FromString(loadGame.pawns[i].position);
                        p.tile = sceneBoard.Find(loadGame.pawns[i].tile).GetComponent<Tile>();
                    }
                    if ((p.tile.isBlackFinish && p.name == "black") ||
                        (p.tile.isWhiteFinish && p.name == "white"))
                    {
                        if (p.tile.isWhiteFinish && p.name == "white")
                        {
                            whiteCount += 1;
                        }
                        if (p.tile.isBlackFinish && p.name == "black")
                        {
                            blackCount += 1;
                        }
                        p.isOnEndTile = loadGame.pawns[i].isOnEndTile = true;
                    }
                }
                p.tile.occupideTile = true;
            }
            if (loadGame.blackFinishCounter != blackCount) { loadGame.blackFinishCounter = blackCount; };
            if (loadGame.whiteFinishCounter != whiteCount) { loadGame.whiteFinishCounter = whiteCount; };
            if (loadGame.whiteFinishCounter == 10 || loadGame.blackFinishCounter == 10) { loadGame.gameEnded = true; }
            Log("SetPawns (end) loadGame is null = " + (loadGame == null).ToString());
        }

        void DoRotateBoard()
        {
            sceneBoard.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
            scenePawns.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
            for (int i = 0; i < scenePawns.childCount; i++)
            {

                if (scenePawns.GetChild(i).name == "black")
                {
                    scenePawns.GetChild(i).GetComponent<Image>().color = new Color32(50, 50, 200, 255);
                }
                else
                {
                    scenePawns.GetChild(i).GetComponent<Image>().color = new Color32(163, 18, 18, 255);
                }
                scenePawns.GetChild(i).localScale = new Vector3(-1, -1, 1);
            }
        }

        private void SetPlayerShield(Transform pawn, Sprite[] sprites, PlayerShield shield)
        {
            Image[] imgs = pawn.GetComponentsInChildren<Image>();
            for (int i = 0; i < imgs.Length; i++)
            {
                if (imgs[i].name == "white" || imgs[i].name == "black")
                {
                    imgs[i].sprite = sprites[0];
                }
                else if (imgs[i].name == "Mask")
                {
                    imgs[i].sprite = sprites[0];
                }
                else if (imgs[i].name == "Outline")
                {
                    imgs[i].sprite = sprites[1];
                }
                else if (imgs[i].name == "Imprint")
                {
                    imgs[i].sprite = sprites[2];
                }
                else if (imgs[i].name == "Emblem" && shield.Emblem > -1)
                {
                    imgs[i].enabled = true;
                    imgs[i].sprite = sprites[3];
                }
                else if (imgs[i].name == "Emblem" && shield.Emblem == -1)
                {
                    imgs[i].enabled = false;
                }
            }
        }

        IEnumerator MovePawn(Pawn pawn)
        {
            Vector3 targetPos = pawn.tile.transform.localPosition;
            targetPos.x += 50;
            targetPos.y -= 50;
            Vector3 startPos = pawn.transform.localPosition;
            float startTime = Time.time;
            while (startPos != targetPos)
            {
                float fracJourney = (Time.time - startTime) / 0.5f;
                pawn.transform.localPosition = Vector3.Lerp(startPos, targetPos, fracJourney);
                if (pawn.transform.localPosition == targetPos)
                {
                    break;
                }
                yield return null;
            }
        }

        void OnDestroy()
        {
            if(Instance != null)
            {
                _Instance = null;
                match = null;
                loadGame = null;
            }
        }

        public static void Log(string text)
        {
            Instance.debugText.text = Instance.debugText.text + text + "\r\n";
            GameManager.Log(text);
        }
    }

}
