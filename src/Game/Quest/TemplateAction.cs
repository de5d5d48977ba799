using Data;
using Data.Settings;

namespace Game.Quest
{
    /// <summary>
    /// Class action data. Fields need for view in editor.
    /// Attribute every field - view name, field type, style.
    /// </summary>
    [ActionData("template", "Template", "")]
    public class TemplateActionData : BaseActionData
    {
        /// <summary>
        /// Each ActionField takes the label shown in the editor; an optional second argument sets
        /// the field order.
        /// </summary>
        [ActionField("Template field:")] public string templateFieldName;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    /// <summary>
    /// Class action behavior.
    /// </summary>
    [ActionAttribute("template")]
    public class TemplateAction : BaseAction
    {
        public TemplateAction(ILog log) : base(log)
        {
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
        }

        protected override void actionStart()
        {
            base.actionStart();
        }

        protected override void actionEnd()
        {
            base.actionEnd();
        }
    }
}
