/*
 * Keeps a list of object names that may not be interacted with; canInteract returns false for
 * listed names and raises notifyInteractionCheck on every call. The list is dropped once emptied,
 * and a name added twice needs two removes.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class InteractChecker : IInteractChecker
{
	private const string LogTag = "InteractChecker";
    
	public event Action<string> notifyInteractionCheck;

	private List<string> _blockInteractWith;

	public void addBlock(string sceneObjectName)
	{
		_blockInteractWith = _blockInteractWith ?? new List<string>();
		_blockInteractWith.Add(sceneObjectName);
	}

	public void removeBlock(string sceneObjectName)
	{
		if (_blockInteractWith == null)
			return;

		_blockInteractWith.Remove(sceneObjectName);
		if (_blockInteractWith.Count == 0)
			_blockInteractWith = null;
	}

	public bool canInteract(string objectName)
	{
		bool result = _blockInteractWith == null || !_blockInteractWith.Contains(objectName);
		if (notifyInteractionCheck != null)
			notifyInteractionCheck(objectName);
		return result;
	}
}
