// Stand-in for the Unity engine's object model (not the real engine): objects, components and the
// transform hierarchy, with no rendering. Engine.cs runs them frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target is Component c ? c.gameObject : (GameObject)target;
            gameObject.Root().sceneIndex = Engine.DontDestroyOnLoadIndex;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Instantiate(original, parent);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.ActiveObjects().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// DontDestroyOnLoad here marks the root of the target's hierarchy. Unity keeps only root
    /// objects this way and only warns for a child.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneIndex;

        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Scene scene
        {
            get { return Engine.SceneOf(Root().sceneIndex); }
        }

        internal GameObject Root()
        {
            return transform.parent == null ? this : transform.parent.gameObject.Root();
        }

        /// <summary>
        /// A new object is a root of the active scene (of the scene being built while the host
        /// builds one). With typeof(RectTransform) among the types its transform is a RectTransform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.AddRoot(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            Attach(transform);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Awaken(this, false);
            return component;
        }

        /// <summary>
        /// SetActive(false) sends nothing in this stub, unlike Unity, which calls OnDisable on the
        /// object's enabled scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            if (value)
                Engine.Awaken(this, true);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// Depth first, this object included; inactive descendants only with includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Subtree(this, includeInactive).SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public static GameObject Find(string name)
        {
            return Engine.ActiveObjects().FirstOrDefault(go => go.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.ActiveObjects().Where(go => go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>
        /// Engine-side start of a built-in component (an AudioSource playing on awake).
        /// </summary>
        internal virtual void OnAwake()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Setting enabled to false sends nothing in this stub, unlike Unity, which calls
            // OnDisable.
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (value && awoken && owner.activeInHierarchy)
                    Engine.Send(this, "OnEnable");
            }
        }
    }

    /// <summary>
    /// Scripts: the engine calls Awake, OnEnable, Start, FixedUpdate, Update, OnDestroy and
    /// OnApplicationFocus by name, as the engine does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// localPosition is kept as it is in this stub. Unity's SetParent(parent) keeps the world
        /// position and changes the local one.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Engine.RemoveRoot(gameObject);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else
                Engine.AddRoot(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Min(index, siblings.Count), this);
        }

        /// <summary>
        /// A direct child by name, or null.
        /// </summary>
        public Transform Find(string childName)
        {
            return children.FirstOrDefault(child => child.name == childName);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
