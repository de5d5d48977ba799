/*
 * Chest label that, after the base visibility pass, shows its shield background only while the
 * chest is in screen range.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Data;
using Game.MapObjects;
using Game.MapObjects.Data;
using GameGUI;
using GameGUI.Notification;

namespace Game.MapObjects.Labels
{
    public class Chest : Label
    {
        [SerializeField]
        private Image _shieldBackground;

        /// <summary>
        /// needShow is passed by reference into the single visible call and then returned as the
        /// result.
        /// </summary>
        override protected bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            base.visibleElements(targetViewportPos, fieldOfView);

            bool needShow = false;

            visible(_shieldBackground, isInScreenRange, ref needShow);

            return needShow;
        }
    }
}
