/*
 * Moderation state of a chat message, beginning at sent.
 */
namespace Data.GameObjects.Chat
{
    public enum Status
    {
        sent,
        reported,
        moderated,
        not_moderated,
    }
}
