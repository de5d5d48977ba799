using System;
using Game.Auxiliary;

namespace Game.PvP.Building
{
    /// <summary>
    /// One PvP building, named by buildingType, and the player's actions on it.
    /// </summary>
    public interface IPvPBuildingModel : IDisposable
    {
        event Action<string> onPvpBuildingStateChanged;

        string buildingType { get; set; }
        PvPBuildingWrapper lastState { get; }

        void pvpBuildingPreview(Action onDone, Action<string> onError);
        void pvpBuildingClaimRewards(Action<RecompenseHelper> onDone, Action<string> onError);
        void pvpBuildingEnhance(Action onDone, Action<string> onError);
        void pvpBuildingRegroup(Action onDone, Action<string> onError);
    }
}
