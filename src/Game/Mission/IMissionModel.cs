using Data.GameObjects;

namespace Game.Mission
{
    /// <summary>
    /// One active mission of the player.
    /// </summary>
    public interface IMissionModel
    {
        void initModel(GOMission mission);
        void shutdown();
        bool isSubmission(string baseMissionId);
        void missionCancel();
    }
}
