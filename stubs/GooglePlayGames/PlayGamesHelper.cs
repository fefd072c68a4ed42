// Stand-in for the Google Play Games plugin (not the real thing): the hidden object that runs
// callbacks on later frames and polls the store for changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// Runs queued callbacks in Update and polls PlayGamesPlatform.Instance every 0.5 s.
    /// </summary>
    internal class PlayGamesHelper : MonoBehaviour
    {
        private static PlayGamesHelper current;

        private readonly Queue<Action> pending = new Queue<Action>();
        private float nextPoll;

        /// <summary>
        /// Runs the action on a later frame, creating the helper object if there is none.
        /// </summary>
        public static void Queue(Action action)
        {
            if (current == null)
            {
                GameObject host = new GameObject("PlayGamesHelper");
                UnityEngine.Object.DontDestroyOnLoad(host);
                current = host.AddComponent<PlayGamesHelper>();
            }
            current.pending.Enqueue(action);
        }

        private void Update()
        {
            // Actions queued by these callbacks wait for the next frame.
            for (int count = pending.Count; count > 0; count--)
                pending.Dequeue()();
            if (Time.time >= nextPoll)
            {
                nextPoll = Time.time + 0.5f;
                if (PlayGamesPlatform.Instance != null)
                    PlayGamesPlatform.Instance.Poll();
            }
        }
    }
}
