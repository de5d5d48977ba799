/*
 * Server data naming the item to swap and its replacement, stored as a two-item string list in
 * field order.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("inventory_swap", "Server/Swap One Inventory Item", "")]
    public class SwapInventoryItemActionData : BaseActionData
    {
        [ActionField("What:", 0, 75)]
        public string what_id;
        [ActionField("To:", 1, 75)]
        public string to_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public SwapInventoryItemActionData() : base()
        {
        }
    }
}
