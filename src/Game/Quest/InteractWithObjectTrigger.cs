/*
 * Blocks interaction with a named object and ends when the interact checker reports an interaction
 * with exactly that name. shutdownActions lifts the block and unsubscribes.
 */
using System;

namespace Game.Quest
{
	[Action("interact_with_object_trigger")]
	public class InteractWithObjectTrigger : BaseAction
	{
		// Fields

		private readonly IInteractChecker _interactChecker;
		private string _objectName;

		// Methods

		public InteractWithObjectTrigger(ILog log, IInteractChecker interactChecker) : base(log)
		{
			_interactChecker = interactChecker;
		}

		public override void Execute(object actionData)
		{
			base.Execute(actionData);

			_objectName = (actionData as InteractWithObjectTriggerData).objectName;

			// The block and the handler are keyed on _objectName, which shutdownActions uses to
			// undo both.
			_interactChecker.addBlock(_objectName);
			_interactChecker.notifyInteractionCheck += checkInteract;
		}

		private void checkInteract(string objName)
		{
			// Exact string match, so notifications for other objects are ignored.
			if (_objectName == objName)
			{
				actionEnd();
			}
		}

		protected override void shutdownActions()
		{
			base.shutdownActions();

			_interactChecker.removeBlock(_objectName);
			_interactChecker.notifyInteractionCheck -= checkInteract;
		}
	}
}
