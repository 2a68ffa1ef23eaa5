// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): hierarchy, positions with parent offsets
// and scale (rotation is stored, not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Turning a parent leaves its children's rotation unchanged here, while in Unity children
        /// turn with it.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 lossyScale => parentTransform is null ? localScale : Mul(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + Mul(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform is null ? value : Div(value - parentTransform.position, parentTransform.lossyScale);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            var world = position;
            var worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                localScale = p is null ? worldScale : Div(worldScale, p.lossyScale);
            }
            gameObject.ActiveChanged(was);
        }

        // Direct children by name, or a path "a/b".
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null)
                {
                    return null;
                }
            }
            return t;
        }

        public void Translate(Vector3 translation) => position += translation;

        // Last among its parent's children: drawn above them.
        public void SetAsLastSibling()
        {
            parentTransform?.children.Remove(this);
            parentTransform?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // AddComponent<RectTransform>: the object's Transform becomes a RectTransform in place.
        internal RectTransform ToRect()
        {
            if (this is RectTransform rt)
            {
                return rt;
            }
            rt = new RectTransform { owner = owner, parentTransform = parentTransform, children = children };
            rt.localPosition = localPosition;
            rt.localScale = localScale;
            rt.rotation = rotation;
            children.ForEach(c => c.parentTransform = rt);
            if (!(parentTransform is null))
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rt;
            }
            owner.components[owner.components.IndexOf(this)] = rt;
            owner.transform = rt;
            destroyed = true;
            return rt;
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Equal to localPosition here, which in Unity holds only when the anchors sit at the
        /// parent's pivot; Unity measures from the anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // Set by the host where the layout matters (e.g. a tile width); Unity computes it from anchors.
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
    }
}
