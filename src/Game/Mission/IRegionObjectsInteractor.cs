/*
 * Declares a contract for interacting with scene objects: one current MapObject, events when an
 * interaction starts or stops, and a start call that returns a bool.
 */
using System;
using Data;
using Game.MapObjects.Data;

namespace Game.Mission
{
    public interface IRegionObjectsInteractor
    {
        event Action<MapObject> onInteracted;
        event Action<MapObject> onStoppedInteract;

        MapObject currentInteraction { get; }

        bool sceneObjectInteract(MapObject data, Position4D position);
        void stopInteraction();
    }
}
