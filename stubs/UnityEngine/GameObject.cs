// Stand-in for UnityEngine.GameObject (Unity engine): components, activation (Awake/OnEnable/OnDisable), Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool keep;

        public GameObject(string name = "New Game Object", params Type[] components) : this(name, true)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.Register(this);
            if (withTransform)
            {
                transform = new Transform { owner = this };
                components.Add(transform);
            }
        }

        public Transform transform { get; internal set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity reports an error for a tag that is
        /// not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy =>
            activeSelf && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy);

        /// <summary>
        /// Only an exact name match is found here; Unity's Find also takes a path with slashes
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (value != activeSelf)
            {
                bool was = activeInHierarchy;
                activeSelf = value;
                ActiveChanged(was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) ? transform.ToRect() : transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                Wake(b);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Self first, then children depth-first; only active objects unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            !includeInactive && !activeInHierarchy ? default
            : GetComponent<T>() is T own ? own
            : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(found => found != null);

        /// <summary>
        /// Inactive parents are searched too in this stub; Unity skips inactive objects unless
        /// asked to include them.
        /// </summary>
        public T GetComponentInParent<T>() =>
            GetComponent<T>() is T own ? own : transform.parentTransform is null ? default : transform.parentTransform.gameObject.GetComponentInParent<T>();

        internal void ActiveChanged(bool was)
        {
            if (was != activeInHierarchy && !destroyed)
            {
                if (was)
                {
                    Deactivate();
                }
                else
                {
                    Activate(false);
                }
            }
        }

        // Awake (deferred while a scene builds, never for assets) then OnEnable.
        static void Wake(Behaviour b)
        {
            if (!b.awoken && !b.gameObject.asset && !Engine.building)
            {
                b.awoken = true;
                Engine.Call(b, "Awake");
            }
            if (b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Engine.Call(b, "OnEnable");
            }
        }

        // onlyNew: just the never-awoken components of this object (after a scene build).
        internal void Activate(bool onlyNew)
        {
            foreach (var b in components.OfType<Behaviour>().ToArray())
            {
                if (!b.destroyed && activeInHierarchy && !(onlyNew && b.awoken))
                {
                    Wake(b);
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (!onlyNew && child.gameObject.activeInHierarchy)
                {
                    child.gameObject.Activate(false);
                }
            }
        }

        internal void Deactivate()
        {
            foreach (var b in components.OfType<Behaviour>().Where(b => b.awoken && !b.destroyed).ToArray())
            {
                Coroutine.StopAll(b);
                if (b.enabled)
                {
                    Engine.Call(b, "OnDisable");
                }
            }
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf).ToArray())
            {
                child.gameObject.Deactivate();
            }
        }

        // OnDisable (if active), then OnDestroy for the whole subtree.
        internal void DestroyNow()
        {
            if (activeInHierarchy)
            {
                Deactivate();
            }
            DestroyTree();
            transform.parentTransform?.children.Remove(transform);
        }

        void DestroyTree()
        {
            foreach (var b in components.OfType<Behaviour>().Where(b => b.awoken).ToArray())
            {
                Engine.Call(b, "OnDestroy");
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            components.ForEach(c => c.destroyed = true);
            destroyed = true;
            Engine.objects.Remove(this);
        }
    }
}
