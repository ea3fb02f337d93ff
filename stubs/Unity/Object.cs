// Stand-in for Unity (the game engine): objects, game objects, components and behaviours that live in this process, with the engine's null semantics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool destroyed;

        public string name { get; set; }

        public int GetInstanceID() => _id;

        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => _id;
        public override string ToString() => name ?? GetType().Name;

        /// <summary>As in the engine, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xDead = x is null || x.destroyed, yDead = y is null || y.destroyed;
            if (xDead || yDead) return xDead && yDead;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => exists != null;

        /// <summary>As in the engine, the object goes at the end of the frame (Engine.RunFrame), and stays usable until then.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static readonly List<Object> PendingDestroy = new List<Object>();

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Live<T>(includeInactive: false);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
            => Live<T>(findObjectsInactive == FindObjectsInactive.Include);

        internal static T[] Live<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T t) found.Add(t);
                found.AddRange(go.Components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            All.Add(this);
            transform = new Transform();
            transform.Attach(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            // Unity sends these messages only to enabled behaviours, and also to those on the
            // children whose active state in the hierarchy changes. This stub sends them to every
            // behaviour on this object alone, even a disabled one or one under an inactive parent.
            foreach (var b in Components.OfType<Behaviour>().ToArray())
                b.Send(value ? "OnEnable" : "OnDisable");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            if (c is Behaviour b)
            {
                // Awake is sent at once even when the object is inactive in the hierarchy. Unity
                // holds Awake back until the object is first activated.
                b.Send("Awake");
                if (b.enabled && activeInHierarchy) b.Send("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.Children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            // The walk checks no active state, so components on inactive objects are found too.
            // Unity's GetComponentInParent without includeInactive skips inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal void RemoveComponent(Component c)
        {
            if (!Components.Remove(c)) return;
            if (c is Behaviour b)
            {
                if (b.enabled && activeInHierarchy) b.Send("OnDisable");
                b.Send("OnDestroy");
            }
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in Components.ToArray()) if (c is not Transform) RemoveComponent(c);
            transform.SetParent(null);
            transform.destroyed = true;
            destroyed = true;
            All.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        internal virtual void Attach(GameObject owner)
        {
            gameObject = owner;
            name = owner.name;
            owner.Components.Add(this);
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => this != null && _enabled && gameObject.activeInHierarchy;

        /// <summary>Calls an engine message (Awake, Update, OnGUI, …) that the behaviour's class defines, on its machine.</summary>
        internal virtual void Send(string message) { }
    }

    public sealed class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => Children.Count;

        public void SetParent(Transform value)
        {
            _parent?.Children.Remove(this);
            _parent = value;
            value?.Children.Add(this);
        }

        public Transform GetChild(int index) => Children[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.Children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class ScriptableObject : Object { }
    public class Material : Object { }
    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" };
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live<T>(includeInactive: true);
    }
}
