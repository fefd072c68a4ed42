/*
 * Checks every physics step whether the main camera's audio has stopped, then loads scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rhombus {
    public class Intro : MonoBehaviour {
        void FixedUpdate() {
            if (!Camera.main.GetComponent<AudioSource>().isPlaying) {
                SceneManager.LoadScene(1);
            }

        }
    }
}
