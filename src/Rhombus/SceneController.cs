using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rhombus {
    /// <summary>
    /// Drives the loading bar and scene changes; other scenes first go through scene 3, which then
    /// loads sceneToLoad.
    /// </summary>
    public class SceneController : MonoBehaviour {
        public RectTransform loadingBar;
        public static int progress = 0;
        public static Action OnBeforeSceneLoad;
        private static Action < bool > action;
        public static int sceneToLoad { get; internal set; }

        private void Start ( ) {
            // initialize components
            if (loadingBar == null) {
                loadingBar = GameObject.Find ("Loadingbar").GetComponent < RectTransform > ( );
            }

            // reset progress
            progress = 0;

            // test if the current scene is the deeplink scene
            if (SceneManager.GetActiveScene ( ).buildIndex == 3) {
                LoadScene (action);
                action = null;
            }
        }

        private void Update ( ) {
            if (GameManager.Instance == null) {
                return;
            }

            if (GameManager.Instance.currentScene == 1) {
                if (!GameManager.Instance.authenticated) {
                    return;
                }

                // In scene 1 the bar follows the manager's loading progress, and only after
                // sign-in.
                progress = GameManager.Instance.loadingProgress;
            }

            var sizeDelta = loadingBar.sizeDelta;
            // The bar is 500 units wide when progress is 100; for example 45 gives 225.
            sizeDelta.x = (500 * progress) / 100;

            loadingBar.sizeDelta = sizeDelta;
        }

        public static void LoadScene (Action < bool > _action) {
            if (GameManager.Instance == null) {
                return;
            }

            // test if currentScene is not the testScene&startScene
            if (SceneManager.GetActiveScene ( ).buildIndex != 1 &&
                SceneManager.GetActiveScene ( ).buildIndex != 3) {
                if (_action != null) {
                    action = _action;
                }

                LoadSelf ( );
                return;
            }

            // test if sceneToload and currentScene is not the same
            if (GameManager.Instance.currentScene != sceneToLoad) {
                // Matches for scene 2 are fetched before loading starts, whether or not the fetch
                // worked.
                if (sceneToLoad == 2) {
                    // get all Matches.
                    GameManager.googleController.GetAllMatches ((bool success) => {
                        GameManager.Instance.StartCoroutine (LoadYourAsyncScene (_action));
                    });
                } else {
                    GameManager.Instance.StartCoroutine (LoadYourAsyncScene (_action));
                }
            }
        }

        private static IEnumerator LoadYourAsyncScene (Action < bool > _action = null) {
            // reset progress
            progress = 0;

            var asyncLoad = SceneManager.LoadSceneAsync (sceneToLoad);
            // Activation is held back, so progress stops at 0.9 until the invitations are
            // requested and activation is allowed.
            asyncLoad.allowSceneActivation = false;
            while (asyncLoad.progress < 0.9f) {
                // Reported as 0 to 90 while loading, then set to 100 once the wait ends.
                progress = (int) (asyncLoad.progress * 100f);
                yield return null;
            }

            // hard set progress to 100%
            progress = 100;
            action = null;
            // get all Invitations
            GameManager.googleController.GetAllInvitations ((bool success) => {
                GoogleController.inviteController.LoadInvitations ( );
            });

            // activate scene
            asyncLoad.allowSceneActivation = true;

            // check if action has a value. Fire action only when it is NOT empty
            if (_action != null) {
                _action (true);
            }
        }

        private static void LoadSelf ( ) {
            // test if action has a value. Fire action only when it is NOT empty
            if (OnBeforeSceneLoad != null) {
                OnBeforeSceneLoad ( );
            }

            // Scene 3 is the loading scene; its Start calls LoadScene with the stored action.
            SceneManager.LoadScene (3);
        }
    }
}
