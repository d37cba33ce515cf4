using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Snaps a horizontally scrolled content to whole screens: when a drag ends, the content glides to
/// the nearest screen. Sits next to the ScrollRect, so it gets the same drag events.
/// UpdateScreens sets how many screens the content has.
/// </summary>
public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private RectTransform content;
    [Tooltip("Distance from one screen to the next in the content's units.")]
    [SerializeField] private float screenWidth = 135f;
    [SerializeField] private float snapDuration = 0.25f;

    private int screens = 1;
    private int currentScreen;
    private GoTween snapTween;

    /// <summary>
    /// Sets the number of screens; the content jumps to the screen it showed, or to the last one
    /// when that one is gone.
    /// </summary>
    public void UpdateScreens(int count)
    {
        screens = Math.Max(1, count);
        currentScreen = Mathf.Clamp(currentScreen, 0, screens - 1);
        StopSnap();
        content.anchoredPosition = new Vector2(ScreenPosition(currentScreen), content.anchoredPosition.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The finger takes over from a snap still under way.
        StopSnap();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float position = -content.anchoredPosition.x / screenWidth;
        currentScreen = Mathf.Clamp((int)Math.Round(position), 0, screens - 1);
        snapTween = Go.to(content, snapDuration, new GoTweenConfig()
            .vector2Prop("anchoredPosition", new Vector2(ScreenPosition(currentScreen), content.anchoredPosition.y))
            .setEaseType(GoEaseType.SineOut));
    }

    private float ScreenPosition(int screen)
    {
        return -screen * screenWidth;
    }

    private void StopSnap()
    {
        if (snapTween != null)
        {
            snapTween.destroy();
            snapTween = null;
        }
    }
}
