/*
 * Each frame, a left mouse press raises onClick with the object the current EventSystem has
 * selected, which may be none.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class ButtonInteractChecker : MonoBehaviour
{
    public event Action<GameObject> onClick;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && EventSystem.current != null && onClick != null)
            onClick(EventSystem.current.currentSelectedGameObject);
    }
}
