/*
 * Holds the IGUIManager passed in, for subclasses to reach as _guiManager.
 */
using GameGUI;
using UnityEngine;

public class GUIMediator
{
    protected IGUIManager _guiManager;

    public GUIMediator(IGUIManager guimanager)
    {
        _guiManager = guimanager;
    }
}
