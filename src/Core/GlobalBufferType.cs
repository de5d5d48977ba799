/*
 * Keys under which values are stored in and read from an IGlobalBuffer.
 */
namespace Core
{
    public enum GlobalBufferType
    {
        LastEnemyParty,
        IsUserInChat,
        LastTimeTalkSkipClick,
        SkipAllTalkActionsInSequience
    }
}
