/*
 * One battle state: it yields its next step, the sequence query for a step and the state type that
 * follows, and it can configure a special gesture.
 */
using Data.Battle;
using Game.Sequences;

namespace Game.Battle
{
    public interface IBattleState
    {
        BattleStep getNextStep ();
        SequenceQuery getSequenceQuery(BattleStep step);
        BattleStateType getNextState();

        void setupGesture(ISpecialGesture gesture, object additionalData = null);
        /// <summary>
        /// A call with a single extra argument binds to the object overload, because C# prefers the
        /// normal form over the expanded params form.
        /// </summary>
        void setupGesture(ISpecialGesture gesture, params object[] additionalData);
    }
}
