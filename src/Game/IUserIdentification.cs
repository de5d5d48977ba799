/*
 * Supplies a user id string.
 */
namespace Game
{
    public interface IUserIdentification
    {
        string getUserId();
    }
}
