// Stand-in for UnityEngine.Object (Unity engine): names, ids, null-after-destroy, Instantiate (tree clone), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public int GetInstanceID() => id;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => id;

        // Like Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null))
            {
                go.transform.root.gameObject.keep = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, (position, rotation));

        static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? place) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = (Object)memberwiseClone.Invoke(original, null);
                copy.id = ++nextId;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var root = CloneShells(source, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                to.gameObject.components.Add(to);
                if (to is Behaviour b)
                {
                    b.awoken = b.started = false;
                }
            }
            root.transform.parentTransform = null;
            root.name = source.name + "(Clone)";
            root.transform.SetParent(parent, false);
            if (place.HasValue)
            {
                root.transform.position = place.Value.pos;
                root.transform.rotation = place.Value.rot;
            }
            if (root.activeInHierarchy)
            {
                root.Activate(false);
            }
            return (T)map[original];
        }

        static GameObject CloneShells(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, false)
            {
                tag = source.tag,
                layer = source.layer,
                activeSelf = source.activeSelf,
            };
            map[source] = go;
            foreach (var c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            go.transform = (Transform)map[source.transform];
            foreach (var child in source.transform.children)
            {
                CloneShells(child.gameObject, map, pairs);
            }
            return go;
        }

        // Stand-in types keep every field; the project's scripts keep what Unity serializes (public or
        // [SerializeField], not events or dictionaries); the rest keeps its initial value, as in Unity.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (stub || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly &&
                        !typeof(Delegate).IsAssignableFrom(ft) && (!ft.IsGenericType || ft.GetGenericTypeDefinition() == typeof(List<>))))
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v is Type || v.GetType().IsValueType)
            {
                return v;
            }
            if (map.TryGetValue(v, out var done) || v is Object)
            {
                return done ?? v;
            }
            var t = v.GetType();
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                map[v] = b;
                // Arrays of rank above one are copied as a whole here, while Unity does not
                // serialize multidimensional arrays, so its clone keeps the field's initial value.
                if (a.Rank == 1 && !t.GetElementType().IsValueType)
                {
                    for (int i = 0; i < a.Length; i++)
                    {
                        b.SetValue(Copy(a.GetValue(i), map), i);
                    }
                }
                return b;
            }
            var generic = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
            if (generic == typeof(List<>) || generic == typeof(Dictionary<,>))
            {
                var collection = Activator.CreateInstance(t);
                map[v] = collection;
                if (collection is IDictionary dictionary)
                {
                    foreach (DictionaryEntry e in (IDictionary)v)
                    {
                        dictionary.Add(Copy(e.Key, map), Copy(e.Value, map));
                    }
                }
                else
                {
                    foreach (var item in (IList)v)
                    {
                        ((IList)collection).Add(Copy(item, map));
                    }
                }
                return collection;
            }
            // A script's field holding an object of a class that is not [Serializable] is shared
            // by reference with the clone here, unlike Unity, which does not serialize such a
            // field and leaves the clone with its own initial value.
            if (t.Assembly != typeof(Object).Assembly && !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return v;
            }
            var copy = memberwiseClone.Invoke(v, null);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
