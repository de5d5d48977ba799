namespace Game.Quest
{
    /// <summary>
    /// Who runs a quest step: the client's quest engine or the server.
    /// </summary>
    public enum QuestActionType
    {
        client,
        server
    }

    /// <summary>
    /// Data of one quest step. Its public fields are the step's settings, in the file as a
    /// positional list (see ActionsDataConvertHelper), so this base holds none.
    /// </summary>
    public abstract class BaseActionData
    {
        public abstract QuestActionType actionType { get; }

        /// <summary>
        /// True when the step stops listening once it ends; false keeps it alive until its node
        /// completes, so it may end again.
        /// </summary>
        public virtual bool isActionAutoEnd
        {
            get { return true; }
        }

        public BaseActionData Clone()
        {
            return (BaseActionData)MemberwiseClone();
        }
    }

    /// <summary>
    /// Data of a condition step: indexes of the node's actions where the true and the false branch
    /// start. The true branch runs up to the false one.
    /// </summary>
    public abstract class BaseConditionData : BaseActionData
    {
        public int trueCondition;
        public int falseCondition;
    }
}
