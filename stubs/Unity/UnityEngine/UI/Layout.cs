// Stand-in for the Unity engine's ScrollRect, CanvasScaler and GraphicRaycaster: plain holders; the raycaster finds
// nothing and a drag scrolls nothing, because nothing is laid out on a screen.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        Vector2 normalized = Vector2.zero;

        /// <summary>Scroll position, 0..1 on each axis.</summary>
        public Vector2 normalizedPosition
        {
            get { return normalized; }
            set { normalized = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
        }

        /// <summary>A drag over the list (scripts hand theirs on with SendMessage); nothing is laid out, so nothing scrolls.</summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
