/*
 * Shrinks a UI element to 90% in X and Y while a pointer is held on it and restores unit scale on
 * release. Both handlers resize the RectTransform that Start caches, so Start must run before any
 * press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonVisualBehaviour : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private RectTransform rectTransform;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ButtonReleased();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ButtonPressed();
    }

    private void ButtonPressed()
    {
        // Z keeps its full size; only X and Y shrink.
        rectTransform.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    private void ButtonReleased()
    {
        // Resets to unit scale rather than to a saved value, so any other scale set on this
        // element is lost on release.
        rectTransform.localScale = Vector3.one;
    }
}
