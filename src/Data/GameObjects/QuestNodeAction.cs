/*
 * Actions on a quest node: init or exit.
 */
namespace Data.GameObjects
{
    public enum QuestNodeAction
    {
        init,
        exit
    }
}
