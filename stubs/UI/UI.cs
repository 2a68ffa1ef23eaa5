// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (Unity UI): plain widgets and events.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Looks up an Image on this object; Unity's gives the target graphic, which may sit on
        /// another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        private float current;

        public float maxValue { get; set; } = 1f;

        public float value
        {
            get => current;
            // Clamped to 0..maxValue with no event; Unity's Slider clamps to its minValue and
            // calls onValueChanged.
            set => current = System.Math.Max(0f, System.Math.Min(maxValue, value));
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private float horizontal;

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        private Vector2 seen;

        private float Hidden => content.rect.width - (viewport ?? (RectTransform)transform).rect.width;

        // Like Unity, the content moves so that this share of its width past the view's is scrolled out to the left.
        public float horizontalNormalizedPosition
        {
            get => horizontal;
            set
            {
                horizontal = value;
                if (content != null)
                {
                    content.anchoredPosition = new Vector2(-value * Hidden, content.anchoredPosition.y);
                    seen = content.anchoredPosition;
                }
                // Fires at once on every set, even of an unchanged value; Unity's ScrollRect
                // reports from LateUpdate, once the content has moved.
                onValueChanged.Invoke(new Vector2(value, 0));
            }
        }

        // As Unity's LateUpdate does, content moved by other code (a snap) reports its new position.
        void Update()
        {
            if (content != null && content.anchoredPosition != seen)
            {
                seen = content.anchoredPosition;
                horizontal = Hidden == 0 ? 0 : -seen.x / Hidden;
                onValueChanged.Invoke(new Vector2(horizontal, 0));
            }
        }
    }

    // With the content size fitter of a scroll strip: each frame its width becomes its children's and the spacing between.
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing { get; set; }

        void Update()
        {
            var own = (RectTransform)transform;
            float width = spacing * Mathf.Max(0, transform.childCount - 1);
            foreach (Transform child in transform)
            {
                width += ((RectTransform)child).rect.width;
            }
            // Children keep their positions here; Unity's group also places them side by side with
            // its padding.
            own.rect = new Rect(0, 0, width, own.rect.height);
        }
    }
}
