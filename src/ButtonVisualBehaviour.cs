using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shrinks the element to 90% while pressed and restores full size on release.
/// </summary>
public class ButtonVisualBehaviour : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private RectTransform rectTransform;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ButtonUnused();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ButtonUsed();
    }

    private void ButtonUsed()
    {
        // Only X and Y are given; the Vector2 converts to a Vector3 with Z at 0.
        rectTransform.localScale = 0.9f * Vector2.one;
    }

    private void ButtonUnused()
    {
        rectTransform.localScale = Vector2.one;
    }
}
