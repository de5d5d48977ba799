/*
 * Forwards a pointer click to every onClick subscriber, but ignores the click while the inherited
 * drag flag shows a drag in progress.
 */
using System;
using UnityEngine.EventSystems;

public class CabinInfoButtonRedirect : GlobalMapInputRedirect, IPointerClickHandler
{
    public event Action onClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isDragging)
        {
            return;
        }

        if (onClick != null)
        {
            onClick.Invoke();
        }
    }
}
