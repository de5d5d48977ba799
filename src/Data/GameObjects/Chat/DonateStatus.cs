/*
 * Outcomes of a chat card-donation check: possible, or a reason it is blocked.
 */
namespace Data.GameObjects.Chat
{
    public enum DonateStatus
    {
        possible,
        cardOnRequest,
        alldonateLimit,
        raritydonateLimit,
        haventCard
    }
}
