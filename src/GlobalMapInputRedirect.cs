using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of objects on the map: passes their touches on to the map's input handler, so a drag that starts on an
/// object still moves the map; _isDragging tells a click that ends a drag.
/// </summary>
public class GlobalMapInputRedirect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    protected bool _isDragging;

    private static GlobalMapInputHandler handler
    {
        get { return Game.SceneObjects.MapInput.instance; }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isDragging = false;
        if (handler != null) handler.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (handler != null) handler.OnPointerUp(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        _isDragging = true;
        if (handler != null) handler.OnDrag(eventData);
    }
}
