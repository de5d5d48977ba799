using System;
using Common;

namespace Game.Quest
{
    /// <summary>
    /// Marks a quest step class; the name is the key QuestActionsFactory creates it by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionAttribute : BasicFactoryProduct
    {
        public ActionAttribute(string name) : base(name) {}
    }

    /// <summary>
    /// Marks a quest step data class with its name, editor menu path and tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionDataAttribute : BasicFactoryProduct
    {
        public readonly string outputName;
        public readonly string tooltip;

        public ActionDataAttribute(string name, string outputName, string tooltip = "") : base(name)
        {
            this.outputName = outputName;
            this.tooltip = tooltip;
        }
    }

    /// <summary>
    /// Editor label and place of a data field; fieldOrderId is its position in the file's list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionFieldAttribute : Attribute
    {
        public readonly string label;
        public readonly int fieldOrderId;
        public readonly int width;

        public ActionFieldAttribute(string label, int fieldOrderId = 0, int width = 75)
        {
            this.label = label;
            this.fieldOrderId = fieldOrderId;
            this.width = width;
        }
    }

    /// <summary>
    /// The enum whose member names a string field takes in the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionFieldEnumAttribute : Attribute
    {
        public readonly Type enumType;

        public ActionFieldEnumAttribute(Type enumType)
        {
            this.enumType = enumType;
        }
    }

    /// <summary>
    /// The field is used only while the named field holds allowedValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ActionFieldDependencyAttribute : Attribute
    {
        public readonly string fieldName;
        public readonly object allowedValue;

        public ActionFieldDependencyAttribute(string fieldName, object allowedValue)
        {
            this.fieldName = fieldName;
            this.allowedValue = allowedValue;
        }
    }

    /// <summary>
    /// Editor menu path and tooltip of a step data type.
    /// </summary>
    public class ActionDescription
    {
        public readonly string outputName;
        public readonly string tooltip;

        public ActionDescription(string outputName, string tooltip)
        {
            this.outputName = outputName;
            this.tooltip = tooltip;
        }
    }
}
