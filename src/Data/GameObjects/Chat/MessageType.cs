/*
 * Chat message kinds; request has value 0, so it is the default.
 */
namespace Data.GameObjects.Chat
{
    public enum MessageType
    {
        request,
        none,
        message,
        service,
    }
}
