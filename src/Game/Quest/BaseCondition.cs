namespace Game.Quest
{
    /// <summary>
    /// A step that ends with a result; the quest controller goes on to the data's trueCondition or
    /// falseCondition index.
    /// </summary>
    public abstract class BaseCondition : BaseAction
    {
        protected BaseCondition(ILog log) : base(log)
        {
        }

        protected void actionEnd(bool result)
        {
            endAction(result);
        }
    }
}
