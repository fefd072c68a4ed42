/*
 * Opens and closes a sliding menu on horizontal swipes, using pointer flags to tell whether the
 * swipe began over the menu. Awake starts the closed animation and subscribes to the static
 * SwipeDetector.Swipe event; UnLoad removes the handler, either after LoadScene switches scenes or
 * in OnDestroy. The class also starts an invited match and hands a new SaveGame to GameController
 * as scene 6 loads.
 */
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rhombus
{
    public class SlidingMenuScript : MonoBehaviour
    {
        /// <summary>
        /// Static and replaced in every Awake, so the most recently woken menu drives OnUpdate.
        /// </summary>
        private static SwipeDetector swipeDetector { get; set; }

        private float progress;
        private Animator anim;

        public bool isOnMe = false;
        public bool isOpen = false;
        public bool isDownOnMe = false;
        private Vector3 startPos;

        void Awake()
        {
            swipeDetector = new SwipeDetector();
            anim = gameObject.GetComponent<Animator>();
            // Playing MenuSlideOut at normalized time 1 jumps to its last frame, so the menu
            // starts closed to match isOpen being false.
            anim.Play("MenuSlideOut", 0, 1);
            anim.speed = 1;

            // Load on start
            Load();
        }

        void Update()
        {
            swipeDetector.OnUpdate();
        }

        public void Load()
        {
            // The event is static, so calling Load twice without UnLoad would run the handler
            // twice per swipe.
            SwipeDetector.Swipe += SwipeDetector_Swipe;
        }

        public void UnLoad()
        {
            SwipeDetector.Swipe -= SwipeDetector_Swipe;
        }

        // A scene left by any other way than LoadScene below unloads here.
        void OnDestroy()
        {
            UnLoad();
        }

        void SwipeDetector_Swipe(SwipeDetector.SwipeDirection direction)
        {
            if (direction == SwipeDetector.SwipeDirection.Right)
            {
                DeActivate();
            }

            if (direction == SwipeDetector.SwipeDirection.Left)
            {
                Activate();
            }
        }

        /// <summary>
        /// Marking a press keeps isOnMe true if the pointer leaves during a drag, since OnLeave
        /// skips clearing it while isDownOnMe is set.
        /// </summary>
        public void OnDown()
        {
            if (!isDownOnMe)
            {
                isDownOnMe = true;
            }
            isOnMe = true;
        }

        public void OnEnter()
        {
            isOnMe = true;
        }

        public void OnLeave()
        {
            if (!isDownOnMe)
            {
                isOnMe = false;
            }
        }

        /// <summary>
        /// Only the press flag is cleared; isOnMe stays as it was until OnLeave or a finished open
        /// or close.
        /// </summary>
        public void OnUp()
        {
            isDownOnMe = false;
        }

        void Activate()
        {
            // A left swipe opens the menu only when the pointer is on it and it is closed.
            if (!isOnMe && isOpen)
                return;

            if (isOnMe && !isOpen)
            {
                if (ButtonDrag.openObject != null)
                {
                    ButtonDrag.openObject.GetComponent<ButtonDrag>().CloseButton();
                }

                // Clamped to 1 and then reversed, so a slide-out stopped at 0.3 starts the
                // slide-in at 0.7, and a finished one (time 1.4) starts it at 0.
                progress = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

                if (progress > 1.0f)
                {
                    progress = 1.0f;
                }
                anim.Play("MenuSlideIn", 0, 1 - progress);
                isOpen = true;
                // Cleared so the next swipe needs a fresh touch on the menu.
                isOnMe = false;
            }
        }

        void DeActivate()
        {
            if (!isOnMe && !isOpen)
                return;

            if (isOnMe && isOpen)
            {
                if (ButtonDrag.openObject != null)
                {
                    ButtonDrag.openObject.GetComponent<ButtonDrag>().CloseButton();
                }

                progress = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

                if (progress > 1.0f)
                {
                    progress = 1.0f;
                }
                // Same reversal as Activate: a slide-in at 0.25 starts the slide-out at 0.75.
                anim.Play("MenuSlideOut", 0, 1 - progress);
                isOpen = false;
                isOnMe = false;
            }
        }

        /// <summary>
        /// Unload on scene to load
        /// </summary>
        /// <param name="scene">The SceneNumber as defined in the GameManager</param>
        public void LoadScene(int scene)
        {
            // Needs GameManager.Instance; asking for the current scene does nothing and keeps the
            // handler subscribed.
            if (scene == GameManager.Instance.currentScene)
            {
                return;
            }

            GameManager.LoadScene(scene, (_success) =>
            {
                if (_success)
                {
                    // Unsubscribes only when the load reports success, so a failed load keeps the
                    // menu answering swipes.
                    UnLoad();
                }
            });
        }

        public void StartNewMatch(Button btn)
        {
            //Prevent spam
            btn.interactable = false;

            if (GameManager.Instance == null)
            {
                btn.interactable = true;
                return;
            }

            // The button stays disabled until this callback runs, whether the invite succeeds or
            // fails.
            GoogleController.matchController.InviteFriend((success, match) =>
            {
                btn.interactable = true;

                if (match != null && success)
                {
                    GameManager.CacheImage(match);

                    SaveGame loadGame = new SaveGame();

                    loadGame.creator = match.Self.Player.id;
                    loadGame.matchId = match.MatchId;
                    loadGame.white = match.SelfParticipantId;
                    // Invariant culture keeps the date text in one format whatever the device's
                    // language settings are.
                    loadGame.startDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                    loadGame.lastMoveDateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);

                    loadGame.pawns = new System.Collections.Generic.List<savePawn>();

                    // The own shield comes from the cloud save; blackShield starts as a default
                    // PlayerShield.
                    loadGame.whiteShield = GameManager.googleController.saveProgressCloud.playerShield;
                    loadGame.blackShield = new PlayerShield();

                    if (loadGame.white == match.SelfParticipantId)
                    {
                        loadGame.onturn = "white";
                    }
                    else
                    {
                        loadGame.onturn = "black";
                    }

                    // The save name joins the opponent's name and the match id with an underscore.
                    loadGame.name =  Util.GetOpponentName(match) + "_" + match.MatchId;

                    // GameController's statics are set in the load callback, which assigns them
                    // whether or not _success is true.
                    GameManager.LoadScene(6, (_success) =>
                    {
                        GameController.loadGame = loadGame;
                        GameController.match = match;
                    });
                }
            });
        }
    }
}
