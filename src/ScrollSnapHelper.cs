/*
 * Snaps a horizontally scrolled strip to the nearest child when a drag ends. One snap step equals
 * the first child's width plus the HorizontalLayoutGroup spacing. DirectionScroll has to be called
 * while the position changes so it can record the last scroll direction. OnEndDrag uses that
 * direction to bias rounding by offset, then clamps the result and sets the strip's anchored x.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSnapHelper : MonoBehaviour, IEndDragHandler
{
    RectTransform rectTransform;
    ScrollRect scrollRect;
    /// <summary>
    /// Bias in anchored-position units that pushes rounding toward the next child in the scroll
    /// direction.
    /// </summary>
    [SerializeField] private float offset;

    float lastValue = 0;
    bool isLeft;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        scrollRect = GetComponent<ScrollRect>();
    }

    public void OnEndDrag(PointerEventData data)
    {
        // Zeroing velocity stops inertia from carrying the strip past the snapped position.
        scrollRect.velocity = Vector2.zero;
        float snapWidth = transform.GetChild(0).GetComponent<RectTransform>().rect.width + GetComponent<HorizontalLayoutGroup>().spacing;
        int index = 0;
        if(!isLeft)
        {
            // Worked example: with snapWidth 200, x -250 and offset 60, scrolling right gives
            // (-310)/200 = -1.55, which rounds to -2 and snaps to -400, while scrolling left gives
            // (-190)/200 = -0.95, which rounds to -1 and snaps to -200.
            index = Mathf.RoundToInt((rectTransform.anchoredPosition.x-offset) / snapWidth);
        }
        else
            index = Mathf.RoundToInt((rectTransform.anchoredPosition.x+offset) / snapWidth);

        float snapPos = index * snapWidth;

        // Positions are negative as the strip moves left; clamping stops past the last child, e.g.
        // 5 children of 200 cap at -800, and before the first child at 0.
        if (snapPos < -1*snapWidth*(transform.childCount-1))
        {
            snapPos = -1* snapWidth*(transform.childCount-1);
        }
        if (snapPos > 0)
        {
            snapPos = 0;
        }

        CSRectTransform.SetAnchoredX(rectTransform, snapPos);
        
    }

    public void DirectionScroll()
    {
        // A falling normalized position counts as leftward; an unchanged position counts as not
        // left.
        if(lastValue > scrollRect.horizontalNormalizedPosition)
        {
            isLeft = true;
        }
        else
        {
            isLeft = false;
        }
        lastValue = scrollRect.horizontalNormalizedPosition;
    }






}
