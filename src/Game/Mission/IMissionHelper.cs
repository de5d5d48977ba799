using System;
using System.Collections.Generic;

namespace Game.Mission
{
    /// <summary>
    /// Finds missions from the dictionary together with the player's state of them.
    /// </summary>
    public interface IMissionHelper
    {
        MissionWrapper getMission(string missionId);
        MissionWrapper getMission(Predicate<string> idPredicate);
        MissionWrapper getActiveMission(string missionId);
        MissionWrapper getActiveMissionWithEpisode(string episodeId);
        List<MissionWrapper> getAllChildMissions(string missionId);
        List<MissionWrapper> getActiveChildMissions(string missionId);
    }
}
