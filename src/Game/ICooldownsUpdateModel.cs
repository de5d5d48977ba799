/*
 * Cooldown updater that can be restarted.
 */
namespace Game
{
    public interface ICooldownsUpdateModel
    {
        void restart();
    }
}
