/*
 * Blocks or unblocks game input through IGameEffects, passing BlockSender.QuestAction as the
 * sender in both cases, and then ends.
 */
using Data;
using Game.Cameras;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("toggle_input_enabled", "Other/Toggle Input Active", "")]
    public class ToggleInputEnabledData : BaseActionData
    {
        [ActionField("Game Input:")] public bool gameInput = true;
        [ActionField("UI Input:", 1)] public bool uiInput = true;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("toggle_input_enabled")]
    public class ToggleInputEnabled : BaseAction<ToggleInputEnabledData>
    {
        public ToggleInputEnabled(ILog log) : base(log)
        {
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            // The effects service comes from the global TheGame.ioc container at run time, not
            // from the constructor.
            var effects = TheGame.ioc.getClass<IGameEffects>();
            if (data.gameInput)
            {
                // Unblocking names the same sender that blocking uses, pairing the two calls.
                effects.unblockInput(BlockSender.QuestAction);
            }
            else
            {
                effects.blockInput(true, null, BlockSender.QuestAction);
            }
            
            actionEnd();
        }
    }
}
