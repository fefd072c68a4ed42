/*
 * A Unity singleton that survives scene loads, creates the Google Play Games and ad controllers
 * when the network is reachable, and handles login, scene changes, the Escape key and refreshes
 * after the app regains focus. Awake keeps the first instance and destroys any later copy. Update
 * copies the active build index into currentScene, which the Escape handling, LoadScene and
 * OnApplicationFocus all read. Login runs through DoLoginCoroutine, which reaches LoginCheck on
 * success or DoRetry on failure, and a successful DoRetry starts DoLogin again. The win and lose
 * properties read and write googleController.saveProgressCloud, so they need a created controller.
 */
using System.Linq;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace Rhombus
{
	public class GameManager : MonoBehaviour 
	{
		public bool debug;
		public Text textDebug;
		public string debugText;

		public string myName;
		public bool authenticated;
		public int currentScene;
		public int loadingProgress;

		public GameObject invitePanel;

		/// <summary>
		/// Null until the first Awake runs, so the static helpers that dereference Instance, such
		/// as Log, throw before then.
		/// </summary>
		private static GameManager _Instance;

		public static GameManager Instance
		{
			get
			{
				return _Instance;
			}
		}

		public static GoogleController googleController { get; private set; }

		public static AdMobController adMobController { get; private set; }

		/// <summary>
		/// Set when focus is lost with no active match, and read on refocus to decide whether to
		/// refresh.
		/// </summary>
		private bool lostFocus;

		private void Awake()
	    {
	        if (_Instance == null)
				_Instance = this;
			else if (_Instance != this)
			{
				// A duplicate removes its own object and returns, so it neither clears prefs nor
				// replaces the static controllers.
				Destroy(gameObject);
				return;
			}

	        DontDestroyOnLoad(this);

			// -1 matches no build index, so the first Update copies the active scene.
			currentScene = -1;

	        PlayerPrefs.DeleteAll();

			// When offline the controllers stay null and the retry panel is shown;
			// DoConnectionRetry creates them later.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				ConnectionFail();
			}
			else
			{
				googleController = new GoogleController();
				adMobController = new AdMobController();
			}
    	}

	    private void Update()
		{
			if(currentScene != SceneManager.GetActiveScene().buildIndex)
			{
				// Scene 3 never becomes currentScene: going from scene 2 to scene 3 leaves
				// currentScene at 2.
				if(SceneManager.GetActiveScene().buildIndex != 3)
				{
					currentScene = SceneManager.GetActiveScene().buildIndex;
				}
			}

			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				if(currentScene <= 1)
				{
					return;
				}

				// Scene 2 quits the app; scene 4 returns to scene 2 only once playerShield is set;
				// every other scene above 1 returns to scene 2.
				switch(currentScene)
				{
				case 2:
					DoQuit();
					break;
				case 4:
					if(googleController.saveProgressCloud.playerShield == null)
						return;
					LoadScene(2);
					break;
				default:
					LoadScene(2);	
					break;
				}
				// Returning here skips the debug text update for this frame.
				return;
			}

			if(debug)
				if (textDebug.gameObject.scene.buildIndex == currentScene)
					textDebug.text = debugText;
		}

		public void DoLogin()
		{	
			StartCoroutine(DoLoginCoroutine());
		}

		public void DoLoginFail()
		{
			// Passing true includes inactive children, since the retry panel is normally hidden;
			// SingleOrDefault throws if more than one child has that name.
			Transform loginFailRetry = FindObjectOfType<SceneController> ().GetComponentsInChildren<Transform> (true).SingleOrDefault (x => x.name == "LoginFailRetry");

			if (loginFailRetry != null) 
			{
				loginFailRetry.gameObject.SetActive (true);
				// Clearing listeners first keeps repeated failures from stacking handlers, so one
				// click runs one retry.
				loginFailRetry.GetComponentInChildren<Button> ().onClick.RemoveAllListeners();
				loginFailRetry.GetComponentInChildren<Button> ().onClick.AddListener (() => {
					loginFailRetry.gameObject.SetActive (false);
					DoRetry ();
				});
			}
		}

		public void ConnectionFail()
		{
			Transform loginFailRetry = FindObjectOfType<SceneController> ().GetComponentsInChildren<Transform> (true).SingleOrDefault (x => x.name == "LoginFailRetry");

			if (loginFailRetry != null) 
			{
				loginFailRetry.gameObject.SetActive (true);
				loginFailRetry.GetComponentInChildren<Button> ().onClick.RemoveAllListeners();
				loginFailRetry.GetComponentInChildren<Button> ().onClick.AddListener (() => {
					loginFailRetry.gameObject.SetActive (false);
					DoConnectionRetry ();
				});
			}
		}

		private void DoConnectionRetry()
		{
			// Still offline shows the panel again, so the user can retry until the network
			// returns.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				ConnectionFail();
				return;
			}

			googleController = new GoogleController();
			adMobController = new AdMobController();
		}

		public void DoRetry() 
		{
			// authenticated is cleared first, so a successful callback below starts DoLogin unless
			// something has set the flag again in the meantime.
			authenticated = false;
			PlayGamesPlatform.Instance.Authenticate((bool success) => {
				if (!success) 
				{
					DoLoginFail();
					return;
				}

				if (success && !authenticated)
					DoLogin();
			}, true);
		}

		public static void Log(string text = "")
		{
			// Appends a CRLF-ended line; Update shows the text only while debug is on.
			GameManager.Instance.debugText += (text + "\r\n");
		}

		public static void CacheImage(TurnBasedMatch match)
		{
			GameManager.Instance.StartCoroutine(googleController.CacheImage(match));
		}

		public static void LoadScene(int scene, System.Action<bool> action = null)
		{	
			// A request for the scene already current is ignored; the string overload has no such
			// check.
			if(scene == GameManager.Instance.currentScene)
				return;

			SceneController.sceneToLoad = scene;
			SceneController.LoadScene(action);
		}

		public static void LoadScene(string scene, System.Action<bool> action = null)
		{
			// GetBuildIndexByScenePath gives -1 for a path that is not in the build settings.
			SceneController.sceneToLoad = SceneUtility.GetBuildIndexByScenePath(scene);
			SceneController.LoadScene(action);
		}

		private void LoginCheck(bool success)
		{
			if (success) 
			{			
				myName = ((PlayGamesPlatform)Social.Active).GetUserDisplayName();
				// Adds 10 on each successful LoginCheck.
				loadingProgress += 10;

                Log ("Yes Start");
				
				// The local flag and the controller's flag are set from the same value.
				authenticated = googleController.isAuthenticated = success;

				googleController.Init();
			} 
			else 
			{
				DoLoginFail();
			}
		}

		private void DoQuit()
		{		
			if (authenticated)
			{
                // Progress is saved only when signed in; the ad is hidden and the process is then
                // killed.
                googleController.ReadWriteProgress();
			}

			if (adMobController != null) 
			{
				adMobController.Hide(true);
			}

			StopAllCoroutines();
			Application.Unload();
			Process.GetCurrentProcess().Kill();
		}

		// This coroutine simply waits until user is authenticated and then loads GPGS stuffs.
		private IEnumerator DoLoginCoroutine()
		{		
			// Fast path: an already signed-in user goes straight to LoginCheck.
			authenticated = GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated;

			if (authenticated) 
			{
				Log ("Yes Start begin");
	
				LoginCheck (true);
				yield return null;
			} 
			else
			{
				// count is one budget of 0.1 s ticks shared by both waits: if the first wait uses
				// 120 ticks, the second has 180 left, about 30 s in total.
				int count = 300;
				bool canContinue = true;
				while (GooglePlayGames.PlayGamesPlatform.Instance == null)  
				{
					if (count == 0)
					{
						canContinue = false;
						count = 30;
						break;
					}

					yield return new WaitForSeconds(0.1f);	
					count--;
				}

				if (canContinue)
				{
					// When count reaches 0 here, the loop exits with canContinue false and goes to
					// DoRetry.
					while (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) 
					{
						if (count == 0)
						{
							canContinue = false;
							break;
						}

						yield return new WaitForSeconds(0.1f);
						count--;
					}

					if (canContinue) 
					{
						// Authenticate is called only after the platform reports the user as
						// authenticated.
						Social.localUser.Authenticate((bool success) => 
						{
							authenticated = success;
							if (success)
							{
								LoginCheck (success);
							}
							else
							{
								Log ("No Start");
								DoRetry();
							}
						});
					}
					else 
					{
						if(!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
						{
							Log ("Not Authenticated");
						}

						DoRetry();
					}
				}
				else 
				{
					Log ("No Start");

					if(GooglePlayGames.PlayGamesPlatform.Instance == null)
					{
						Log ("No PlayGamePlatform Instance");
					}

					DoRetry();
				}

				yield return null;
			}
		}

		public int TotalWinCount 
		{
			get
			{
				return googleController.saveProgressCloud.totalWinCount;
			}

			private set
			{
				googleController.saveProgressCloud.totalWinCount = value;
			}
		}

		public int TotalLoseCount 
		{
			get
			{
				return googleController.saveProgressCloud.totalLoseCount;
			}

			private set
			{
				googleController.saveProgressCloud.totalLoseCount = value;
			}
		}

		public int WinCount 
		{
			get
			{
				return googleController.saveProgressCloud.winCount;
			}

			private set
			{
				googleController.saveProgressCloud.winCount = value;
			}
		}

		public int LoseCount 
		{
			get
			{
				return googleController.saveProgressCloud.loseCount;
			}

			private set
			{
				googleController.saveProgressCloud.loseCount = value;
			}
		}
			
		private void OnApplicationFocus(bool focus)
		{
			// Offline, the controllers are not created yet and there is nothing to refresh.
			if (googleController == null)
				return;

			// An active match cancels the refresh on both focus gain and focus loss.
			if (focus)
			{
				if(googleController.hasMatch)
				{
					lostFocus = false;
					return;
				}

				if(lostFocus)
				{
					if(!authenticated)
					{
						lostFocus = false;
						return;
					}

					// Only scenes above 1 refresh invitations and matches.
					if(currentScene > 1)
					{
						googleController.GetAllInvitations((s1) => 
						{
							GoogleController.inviteController.LoadInvitations();
						});

						googleController.GetAllMatches((succes) =>
						{
							if(currentScene == 2)
							{
								var inboxController = FindObjectOfType<InboxController>();
								inboxController.ReloadInbox();
							}

							// In scene 6 the open match is swapped for its refreshed copy, found
							// by id; a match no longer on the list is left as it is. The loaded
							// save replaces the current one only when it is a different object.
							if(currentScene == 6 && GameController.match != null && googleController.matches.Any(x => x.MatchId == GameController.match.MatchId))
							{
								GameController.match = googleController.matches.SingleOrDefault(x => x.MatchId == GameController.match.MatchId);

								// A match with empty data keeps the current save and does not run
								// the opponent turn.
								if(GameController.match.Data != null && GameController.match.Data.Length > 0)
								{
									var save = Serializer.Load<SaveGame>(GameController.match.Data);
									if(save != null)
										if(save != GameController.loadGame)
											GameController.loadGame = save;

									GameController.Instance.DoOpponentTurn();
								}
							}
						});
					}

					lostFocus = false;
				}
			}
			else
			{
				if(googleController.hasMatch)
				{
					lostFocus = false;
					return;
				}
				lostFocus = true;
			}
		}

		/// <summary>
		/// d = round(dpi/160). For example, at dpi 320, d = 2, and a height of 1280 is at most
		/// 1440, so the result is 50*2/2 = 50. When dpi rounds to 0, every threshold is 0, so the
		/// result is 0.
		/// </summary>
		public int CalculateBannerHeight()
		{
			if(Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160f))
			{
				return 32 * Mathf.RoundToInt(Screen.dpi / 160f) / 2;
			}
			else if(Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160f))
			{
				return 50 * Mathf.RoundToInt(Screen.dpi / 160f) / 2;
			}
			else
			{
				return 90 * Mathf.RoundToInt(Screen.dpi / 160f) / 2;
			}
		}
	}
}
