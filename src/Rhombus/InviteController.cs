using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rhombus {
    /// <summary>
    /// Queues incoming match invitations and shows them one panel at a time; the next queued invite
    /// is shown only after the current panel is answered.
    /// </summary>
    public class InviteController {
        /// <summary>
        /// Static so that only one invite panel exists across every instance; the constructor
        /// clears it, so a new instance forgets any panel still on screen.
        /// </summary>
        private static GameObject openInvitePanel = null;
        private readonly List<Invitation> invites = new List<Invitation> ( );
        private Coroutine invitationsCoroutine;

        public InviteController ( ) {
            openInvitePanel = null;
        }

        public void HandleInvitation (Invitation invitation, bool shouldAutoAccept) {
            // Looked up before the manager check so the panel is parented to whatever canvas
            // exists now, not to the one present when the coroutine finishes.
            var canvas = GameObject.FindObjectOfType < Canvas > ( ).transform;

            // test if game manager is available
            if (GameManager.Instance == null) {
                return;
            }

            if (shouldAutoAccept) {
                // Auto-accepted invites skip the queue and the panel and go straight to match
                // handling with auto launch, once the accept has worked.
                GoogleController.matchController.AcceptInvitation (invitation, (bool _success,
                    TurnBasedMatch match) => {
                    if (_success) {
                        GoogleController.matchController.HandleMatches (match, true);
                    }
                });
            } else {
                // add the invite to the list of invites
                if (!invites.Contains (invitation)) {
                    invites.Add (invitation);
                }

                // only do the invites when the invitePanel is not already available
                if (openInvitePanel == null && GameObject.Find ("Invite_" + invitation.InvitationId) == null &&
                    invitationsCoroutine == null) {
                    invitationsCoroutine = GameManager.Instance.StartCoroutine (DoSceneCheck (invitation,
                        (bool success) => {
                            // check if scene is done loading
                            if (!success) {
                                return;
                            }

                            // test if current scene is the testScene or deeplinkScenes
                            if (GameManager.Instance.currentScene == 1 ||
                                GameManager.Instance.currentScene == 3) {
                                return;
                            }

                            openInvitePanel = GameObject.Instantiate (GameManager.Instance.invitePanel, canvas);
                            openInvitePanel.name = "Invite_" + invitation.InvitationId;

                            // The inviter's picture is set only when DoSceneCheck managed to cache
                            // it; otherwise the prefab's default image stays.
                            if (GameManager.googleController.cacheImages.ContainsKey (invitation.Inviter.Player.id)) {
                                openInvitePanel.GetComponentInChildren< RawImage > ( ).texture =
                                    GameManager.googleController.cacheImages[invitation.Inviter.Player.id];
                            }

                            // The text is read first because it holds the {name} placeholder that
                            // gets replaced with the inviter's display name.
                            var message = openInvitePanel.transform.GetChild (0).GetChild (2)
                                .GetComponentInChildren< Text > ( ).text;
                            openInvitePanel.transform.GetChild (0).GetChild (2).GetComponentInChildren< Text > ( ).text =
                                message.Replace ("{name}", invitation.Inviter.DisplayName);

                            var buttons = openInvitePanel.GetComponentsInChildren< Button > ( );

                            // Button order matters: the first Button in the prefab hierarchy
                            // accepts and the second declines.
                            buttons[0].onClick.AddListener (delegate {
                                // accept button logic
                                GoogleController.matchController.AcceptInvitation (invitation,
                                    (bool _success, TurnBasedMatch match) => {
                                        // The panel is destroyed before the queue is touched, so
                                        // that HandleInvitation called below sees openInvitePanel
                                        // as null and can show the next invite.
                                        GameObject.Destroy (openInvitePanel.gameObject);
                                        if (invites.Contains (invitation)) {
                                            invites.Remove (invitation);
                                        }

                                        openInvitePanel = null;

                                        // check if the accept worked and the scene is current testScene
                                        if (_success && GameManager.Instance.currentScene == 2) {
                                            // The inviter's picture is reused under the match id,
                                            // so the inbox can look the picture up by match.
                                            if (GameManager.googleController.cacheImages.ContainsKey (invitation.Inviter
                                                .Player.id) &&
                                                !GameManager.googleController.cacheImages.ContainsKey (match.MatchId)) {
                                                GameManager.googleController.cacheImages.Add
                                                (match.MatchId,
                                                    GameManager.googleController.cacheImages[invitation.Inviter
                                                    .Player.id]);
                                            } else {
                                                GameManager.CacheImage (match);
                                            }

                                            var inboxController = GameObject.FindObjectOfType < InboxController > ( );
                                            if (inboxController != null) {
                                                inboxController.CreateButton (match, true,
                                                    (created,
                                                        btn) => {
                                                        if (created) {
                                                            // check if there is another invite
                                                            if (invites.Count > 0) {
                                                                // Takes the oldest queued invite; it is removed from
                                                                // the list only when that panel is answered.
                                                                HandleInvitation (invites.ToArray ( ) [0], false);
                                                            }

                                                            btn.GetComponent< ButtonDrag > ( ).CloseButton ( );
                                                        }
                                                    });
                                            }
                                        } else {
                                            // check if there is another invite
                                            if (invites.Count > 0) {
                                                HandleInvitation (invites.ToArray ( ) [0], false);
                                            }
                                        }
                                    });
                            });

                            buttons[1].onClick.AddListener (delegate {
                                // decline button logic
                                GoogleController.matchController.AcceptInvitation (invitation,
                                    (bool _success, TurnBasedMatch match) => {
                                        GameObject.Destroy (openInvitePanel.gameObject);
                                        if (invites.Contains (invitation)) {
                                            invites.Remove (invitation);
                                        }

                                        openInvitePanel = null;

                                        // check if there is another invite
                                        if (invites.Count > 0) {
                                            HandleInvitation (invites.ToArray ( ) [0], false);
                                        }
                                    }, false);
                            });

                            openInvitePanel.gameObject.SetActive (true);
                        }));
                }
            }
        }

        /// <summary>
        ///     This method does the check is scene is loaded. If scene is loaded invitePanel wil be instantiated.
        ///     Otherwise invitation handler will start again.
        /// </summary>
        /// <param name="invitation">The invitation that needs to be processed.</param>
        /// <param name="action">The boolean that represents if scene checks are passed.</param>
        /// <returns>A boolean trough action which represents the status of the check..</returns>
        private IEnumerator DoSceneCheck (Invitation invitation, Action < bool > action) {
            // test if game manager is not available
            if (GameManager.Instance == null) {
                // Waits one frame before reporting failure, so the callback never runs while the
                // coroutine is still being started.
                yield return null;
                action.Invoke (false);
            } else {
                if (!GameManager.googleController.cacheImages.ContainsKey (invitation.Inviter.Player.id)) {
                    yield return invitation.Inviter.Player.LoadImage ( );
                    // A picture that fails to load is not cached, so the next invite from the same
                    // player tries again. The match list may have cached it meanwhile.
                    if (invitation.Inviter.Player.image != null) {
                        GameManager.googleController.cacheImages[invitation.Inviter.Player.id] =
                            invitation.Inviter.Player.image;
                    }
                } else {
                    // A cached picture still waits a frame, as above: a check that ended inside
                    // StartCoroutine would have invitationsCoroutine set after its reset below.
                    yield return null;
                }

                action.Invoke (true);
            }

            // Reset after the callback, so any invite handled from inside the callback still sees
            // a running check and is only queued.
            invitationsCoroutine = null;
        }

        /// <summary>
        /// Sends every invitation the Google controller holds through the queue; duplicates are
        /// dropped by the Contains check.
        /// </summary>
        public void LoadInvitations ( ) {
            var invitations = GameManager.googleController.invitations;
            foreach (var invitation in invitations) {
                HandleInvitation (invitation, false);
            }
        }
    }
}
