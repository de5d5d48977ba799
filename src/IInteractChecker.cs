/*
 * Contract for blocking scene objects by name and asking whether interaction is allowed.
 */
using System;

public interface IInteractChecker
{
    event Action<string> notifyInteractionCheck;

    void addBlock(string sceneObjectName);
    void removeBlock(string sceneObjectName);
    bool canInteract(string objectName);
}
