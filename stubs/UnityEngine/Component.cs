// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag) => owner.tag == tag;

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        // A Transform goes only with its GameObject.
        internal void DestroyNow()
        {
            // Destroying a Transform silently does nothing in this stub; Unity also refuses it,
            // but logs an error.
            if (this is Transform)
            {
                return;
            }
            if (this is Behaviour b && b.awoken)
            {
                Coroutine.StopAll(b);
                if (b.enabled && owner.activeInHierarchy)
                {
                    Engine.Call(b, "OnDisable");
                }
                Engine.Call(b, "OnDestroy");
            }
            owner.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (value != enabledValue)
                {
                    enabledValue = value;
                    if (awoken && !destroyed && owner.activeInHierarchy)
                    {
                        Engine.Call(this, value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines() => Coroutine.StopAll(this);
    }
}
