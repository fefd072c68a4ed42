// Stand-in for the Unity engine's runtime services (not the real engine): time, input, the device,
// resources, sound, camera, animation and the social API. What a device would report (input,
// screen, network) is set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Game time in seconds; Engine.Frame advances it by the host's step.
        /// </summary>
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// The input of the current frame, set by the host before Engine.Frame and cleared after it.
    /// There is no touch screen here: touches stay empty.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseDown;
        private static bool mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>
        /// Host: the key goes down in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>
        /// Host: the mouse position, and whether the left button goes down or up, in the next frame.
        /// </summary>
        public static void SetMouse(Vector2 position, bool buttonDown, bool buttonUp)
        {
            mousePosition = new Vector3(position.x, position.y);
            mouseDown = buttonDown;
            mouseUp = buttonUp;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = mouseUp = false;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host; reachable unless it says otherwise.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Nothing is held here that outlives the process, so there is nothing to unload.
        /// </summary>
        public static void Unload()
        {
        }
    }

    /// <summary>
    /// No preference is ever stored here, so there is nothing to delete.
    /// </summary>
    public static class PlayerPrefs
    {
        public static void DeleteAll()
        {
        }
    }

    /// <summary>
    /// The device's screen, set by the host.
    /// </summary>
    public static class Screen
    {
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
    }

    /// <summary>
    /// Sprites from the Resources folder beside the program (src/Resources), by path without the
    /// file extension; a sprite is named after its file.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Files(Path.GetDirectoryName(path)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : (T)(Object)new Sprite(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files(path).Select(file => (T)(Object)new Sprite(file)).ToArray();
        }

        private static IEnumerable<string> Files(string folder)
        {
            string directory = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            return Directory.Exists(directory) ? Directory.GetFiles(directory).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string file)
        {
            name = Path.GetFileNameWithoutExtension(file);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite(texture.name ?? "");
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays nothing aloud: it is playing for its clip's length after Play.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        private float playTime = float.NegativeInfinity;

        public bool isPlaying
        {
            get { return clip != null && Time.time - playTime < clip.length; }
        }

        public void Play()
        {
            playTime = Time.time;
        }

        internal override void OnAwake()
        {
            if (playOnAwake)
                Play();
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Engine.ActiveObjects().Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>
    /// Plays named states of one second each: the normalized time grows with game time and speed.
    /// As in the engine, a destroyed one throws when it is used.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        private float startTime;
        private float startNormalizedTime;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            startTime = Time.time;
            startNormalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (destroyed)
                throw new InvalidOperationException("The Animator has been destroyed but is still used.");
            return new AnimatorStateInfo { normalizedTime = startNormalizedTime + (Time.time - startTime) * speed };
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int sceneIndex;

        internal AsyncOperation(int sceneIndex)
        {
            this.sceneIndex = sceneIndex;
        }

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
