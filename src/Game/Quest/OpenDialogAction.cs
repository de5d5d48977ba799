/*
 * Opens a dialog known only by its class name. It scans the assembly that defines GUIDialog for a
 * type whose simple name equals dialogId, then uses reflection to build the GUI manager's generic
 * loadWindow method for that type. It invokes that method and shows the returned dialog. A type
 * that is not found, or a loadWindow that is missing or not generic, is logged and ends the action
 * early.
 */
using System;
using System.Reflection;
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
	[ActionData("open_dialog", "UI/Open Dialog", "")]
    public class OpenDialogActionData : BaseActionData
    {
	    [ActionField("Dialog ID", 0, 75)]
	    public string dialogId;
		
	    public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }
	
	[ActionAttribute("open_dialog")]
	public class OpenDialogAction : BaseAction<OpenDialogActionData>
    {
        private IGUIManager _guiManager;
        
        public OpenDialogAction(ILog log, IGUIManager guiManager) : base(log)
        {
            _guiManager = guiManager;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            var asm = typeof(GUIDialog).Assembly;
            if (asm == null)
            {
                actionEnd();
                return;
            }

            var types = asm.GetTypes();
            // Matches Type.Name only, without the namespace, and Array.Find returns the first hit.
            // If two classes share a name, the one listed first by GetTypes is used.
            var dialog = Array.Find(types, type => type.Name == data.dialogId);
            if (dialog == null)
            {
                _log.LogErrorFormat(LogTag, "Dialog {0} not found!", data.dialogId);
                actionEnd();
                return;
            }

            // Reflection looks at the manager's runtime type, not IGUIManager. GetMethod by name
            // alone throws AmbiguousMatchException if loadWindow is overloaded there, and returns
            // null if no public method has that name.
            var desc = _guiManager.GetType().GetMethod("loadWindow");
            if (desc == null || !desc.IsGenericMethod)
            {
                _log.LogError(LogTag, "GetWindow<T> method not found or changed!");
                actionEnd();
                return;
            }

            var method = desc.MakeGenericMethod(new[] { dialog });
            // Invoke passes no arguments, so loadWindow must take no parameters. Its result is
            // then treated as IGUIDialog.
            var dialogObj = method.Invoke(_guiManager, null) as IGUIDialog;
            dialogObj.show();
            actionEnd();
        }
    }
}
