/*
 * Tweens the attached Image's color to mouseOverColor when the pointer enters and to mouseOffColor
 * when it leaves, each over half a second.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class MouseOverFade : MonoBehaviour, IPointerEnterHandler,  IPointerExitHandler
{
    public Color mouseOverColor;
    public Color mouseOffColor;

    public void OnPointerEnter(PointerEventData eventData)
    {
        Go.to(GetComponent<Image>(), 0.5f, new GoTweenConfig ().colorProp ("color", mouseOverColor));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Go.to(GetComponent<Image>(), 0.5f, new GoTweenConfig ().colorProp ("color", mouseOffColor));
    }
}
