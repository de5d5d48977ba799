using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Takes the touches on the map's background (and those redirected from objects on it) and hands them to the camera:
/// pointer down and up, drags, and a pinch while two or more pointers are down.
/// </summary>
public class GlobalMapInputHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public class PinchEventData
    {
        public readonly List<PointerEventData> touches;

        public PinchEventData(List<PointerEventData> touches)
        {
            this.touches = touches;
        }
    }

    public event Action<PointerEventData> PointerDown;
    public event Action<PointerEventData> PointerUp;
    public event Action<PointerEventData> Drag;
    public event Action<PinchEventData> Pinch;

    private readonly List<PointerEventData> _touches = new List<PointerEventData>();

    public void OnPointerDown(PointerEventData eventData)
    {
        _touches.RemoveAll(item => item.pointerId == eventData.pointerId);
        _touches.Add(eventData);
        if (PointerDown != null) PointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _touches.RemoveAll(item => item.pointerId == eventData.pointerId);
        if (PointerUp != null) PointerUp(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_touches.Count > 1)
        {
            if (Pinch != null) Pinch(new PinchEventData(_touches));
        }
        else if (Drag != null)
        {
            Drag(eventData);
        }
    }
}
