// Stand-in replacement for the SimpleTouchController library: an on-screen joystick whose GetTouchPosition is the drag offset from where the drag began, within the unit circle.
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleTouchController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    const float Radius = 100f;
    Vector2 start, touchPosition;

    public Vector2 GetTouchPosition => touchPosition;

    public void OnBeginDrag(PointerEventData eventData) { start = eventData.position; touchPosition = Vector2.zero; }
    public void OnDrag(PointerEventData eventData)
    {
        Vector2 d = (eventData.position - start) / Radius;
        touchPosition = d.magnitude > 1f ? d.normalized : d;
    }
    public void OnEndDrag(PointerEventData eventData) => touchPosition = Vector2.zero;
}
