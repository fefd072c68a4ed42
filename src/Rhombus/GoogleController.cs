using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace Rhombus
{
    /// <summary>
    /// Signs in to Play Games and keeps what the game reads from it: the cloud progress, the
    /// matches, the invitations and the opponents' pictures.
    /// </summary>
    public class GoogleController
    {
        // The one saved game that holds the cloud progress.
        private const string ProgressFileName = "progress";

        public static MatchController matchController;
        public static InviteController inviteController;
        public static AchievementManager achievementManager;

        public bool isAuthenticated;
        public bool hasMatch;
        public SaveProgressCloud saveProgressCloud = new SaveProgressCloud();
        public Dictionary<string, Texture2D> cacheImages = new Dictionary<string, Texture2D>();
        public TurnBasedMatch[] matches = new TurnBasedMatch[0];
        public Invitation[] invitations = new Invitation[0];

        // The progress saved game, opened by Init. ReadWriteProgress commits into it at once, so
        // that a commit made just before the process ends (DoQuit) is sent.
        private ISavedGameMetadata progressGame;

        public GoogleController()
        {
            matchController = new MatchController();
            inviteController = new InviteController();
            achievementManager = new AchievementManager();

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .WithInvitationDelegate(inviteController.HandleInvitation)
                .WithMatchDelegate(matchController.HandleMatches)
                .EnableSavedGames()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    GameManager.Instance.DoLogin();
                }
                else
                {
                    GameManager.Instance.DoLoginFail();
                }
            }, false);
        }

        /// <summary>
        /// Reads the cloud progress after sign-in, then opens the match that launched the game, the
        /// shield creator on a first run, or the inbox.
        /// </summary>
        public void Init()
        {
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(ProgressFileName,
                DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
                (SavedGameRequestStatus status, ISavedGameMetadata game) =>
                {
                    progressGame = game;
                    GameManager.Instance.loadingProgress += 30;

                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (SavedGameRequestStatus readStatus, byte[] data) =>
                    {
                        GameManager.Instance.loadingProgress += 30;

                        // An empty or unreadable copy keeps the new progress.
                        if (data != null && data.Length > 0)
                        {
                            saveProgressCloud = Serializer.Load<SaveProgressCloud>(data) ?? saveProgressCloud;
                        }

                        GameManager.Instance.loadingProgress = 100;

                        if (hasMatch)
                        {
                            GameManager.LoadScene(6, (bool success) =>
                            {
                                hasMatch = false;
                            });
                        }
                        else if (saveProgressCloud.playerShield == null)
                        {
                            GameManager.LoadScene(4);
                        }
                        else
                        {
                            GameManager.LoadScene(2);
                        }
                    });
                });
        }

        /// <summary>
        /// Fetches the account's matches and calls back once every match's picture is cached.
        /// </summary>
        public void GetAllMatches(Action<bool> action)
        {
            PlayGamesPlatform.Instance.TurnBased.GetAllMatches((TurnBasedMatch[] allMatches) =>
            {
                matches = allMatches;
                GameManager.Instance.StartCoroutine(CacheImages(allMatches, action));
            });
        }

        private IEnumerator CacheImages(TurnBasedMatch[] allMatches, Action<bool> action)
        {
            foreach (TurnBasedMatch match in allMatches)
            {
                yield return CacheImage(match);
            }

            action(true);
        }

        public void GetAllInvitations(Action<bool> action)
        {
            PlayGamesPlatform.Instance.TurnBased.GetAllInvitations((Invitation[] allInvitations) =>
            {
                invitations = allInvitations;
                action(true);
            });
        }

        /// <summary>
        /// Caches the opponent's picture under the opponent's player id and under the match id.
        /// </summary>
        public IEnumerator CacheImage(TurnBasedMatch match)
        {
            Player opponent = Util.GetOpponentPlayer(match);
            if (!cacheImages.ContainsKey(opponent.id))
            {
                yield return opponent.LoadImage();
                if (opponent.image == null)
                {
                    yield break;
                }

                cacheImages[opponent.id] = opponent.image;
            }

            cacheImages[match.MatchId] = cacheImages[opponent.id];
        }

        /// <summary>
        /// Writes saveProgressCloud into the progress saved game.
        /// </summary>
        public void ReadWriteProgress()
        {
            SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().Build();
            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(progressGame, update, Serializer.Save(saveProgressCloud),
                (SavedGameRequestStatus status, ISavedGameMetadata game) =>
                {
                    if (status == SavedGameRequestStatus.Success)
                    {
                        progressGame = game;
                    }
                });
        }
    }
}
