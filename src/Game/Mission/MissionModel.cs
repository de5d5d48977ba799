/*
 * Holds one active mission record between initModel and shutdown and answers questions about it
 * through the mission helper. isSubmission requests the whole submission tree of a base mission
 * and compares ids, and missionCancel sends a cancel message to the server. Before initModel, or
 * after shutdown, isSubmission returns false and missionCancel returns without sending anything.
 */
using Data.GameObjects;
using Data.Server.Mission;
using Server;

namespace Game.Mission
{
    /// <summary>
    /// An active mission: knows its place among the submissions and cancels it on the server.
    /// </summary>
    public class MissionModel : IMissionModel
    {
        private const string LogTag = "MissionModel";

        private readonly ILog _log;
        private readonly IServer _server;
        private readonly IMissionHelper _missionHelper;
        private GOMission _mission;

        public MissionModel(ILog log, IServer server, IMissionHelper missionHelper)
        {
            _log = log;
            _server = server;
            _missionHelper = missionHelper;
        }

        public void initModel(GOMission mission)
        {
            _mission = mission;
        }

        public void shutdown()
        {
            _mission = null;
        }

        public bool isSubmission(string baseMissionId)
        {
            return _mission != null && _missionHelper.getAllChildMissions(baseMissionId)
                .Exists(wrapper => wrapper.missionTemplate.id == _mission.id);
        }

        public void missionCancel()
        {
            if (_mission == null)
            {
                return;
            }

            _log.LogFormat(LogTag, "cancel mission '{0}'", _mission.id);
            // No reply callback is passed, so the outcome of the cancel is not observed here.
            _server.sendMessage(new SMMissionCancel(_mission.id));
        }
    }
}
