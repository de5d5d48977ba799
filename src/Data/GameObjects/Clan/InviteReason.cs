/*
 * Result of checking whether a clan invite can be sent.
 */
namespace Data.GameObjects.Clan
{
    public enum InviteReason
    {
        canInvite,
        clanFull,
        alreadyInvited,
        none,
        youngUser,
        clanInWar
    }
}
