/*
 * Drives one PvP building, which is chosen by setting buildingType before any call. Each command
 * builds its server message and goes through send, which logs it and turns the server's
 * two-argument answer into the caller's callback. Only the claim requests filtering, and it turns
 * the answer into rewards. Separately, a state tracker on the buildings path raises
 * onPvpBuildingStateChanged when an update touches this building or the building it inherits from.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.Server;
using Data.Server.Battle;
using Game.Auxiliary;
using Server;

namespace Game.PvP.Building
{
    /// <summary>
    /// Sends the building's commands and reports changes of its entry in pvp_buildings.by_id.
    /// </summary>
    public class PvPBuildingModel : ServerModel, IPvPBuildingModel
    {
        private const string LogTag = "PvPBuildingModel";
        private const string BuildingsPath = "pvp_buildings.by_id";

        private readonly ILog _log;
        private readonly IPlayerState _playerState;
        private readonly ISimpleLibrary<PvPBuildingTemplate> _library;

        public event Action<string> onPvpBuildingStateChanged;

        public string buildingType { get; set; }

        public PvPBuildingModel(ILog log, IServer server, IPlayerState playerState, ISimpleLibrary<PvPBuildingTemplate> library)
            : base(log, server, false)
        {
            _log = log;
            _playerState = playerState;
            _library = library;
            // Tracking starts in the constructor and is cancelled only in Dispose, so a model that
            // is never disposed keeps receiving building updates.
            stateChangeTrack(BuildingsPath, onBuildingsChanged);
        }

        public override void Dispose()
        {
            stateChangeTrackCancel(BuildingsPath, onBuildingsChanged);
            base.Dispose();
        }

        public PvPBuildingWrapper lastState
        {
            // Not cached: each read asks the player state again, so it reflects the latest merged
            // state.
            get { return _playerState.getPvPBuilding(_library, buildingType); }
        }

        public void pvpBuildingPreview(Action onDone, Action<string> onError)
        {
            // The server's answer is dropped. onDone receives no data and may be null.
            send(new SMPVPBuildingPreview(buildingType), _ => onDone?.Invoke(), onError);
        }

        public void pvpBuildingClaimRewards(Action<RecompenseHelper> onDone, Action<string> onError)
        {
            send(new SMPVPBuildingClaimRewards(buildingType),
                user => onDone?.Invoke(ServerMessageUtility.rewardFromUser(user)), onError, true);
        }

        public void pvpBuildingEnhance(Action onDone, Action<string> onError)
        {
            // Although the method is named Enhance, the message it sends is the fortify command.
            send(new SMPVPBuildingFortify(buildingType), _ => onDone?.Invoke(), onError);
        }

        public void pvpBuildingRegroup(Action onDone, Action<string> onError)
        {
            send(new SMPVPBuildingChangeTroops(buildingType), _ => onDone?.Invoke(), onError);
        }

        private void send(SMBase message, Action<Dictionary<string, object>> onDone, Action<string> onError, bool filterResponse = false)
        {
            _log.LogFormat(LogTag, "{0} '{1}'", message.name, buildingType);
            // onDone is invoked without a null check, so every caller passes a non-null lambda
            // that guards the user's callback itself.
            _server.sendMessage(message, (command, answer) => onDone(answer), onError, filterResponse);
        }

        private void onBuildingsChanged(string command, Dictionary<string, object> buildings)
        {
            // With no subscriber, the update is not even scanned.
            if (buildings == null || onPvpBuildingStateChanged == null)
            {
                return;
            }

            foreach (var pair in buildings)
            {
                // Each update key is reduced to its field name by MergeObject.getFieldName before
                // it is compared with the building ids.
                var id = MergeObject.getFieldName(pair.Key);
                // An update to the inherited building also counts. For example, if buildingType is
                // b2 and its last state inherits from b1, a change under b1 raises the event.
                if (id == buildingType || (lastState != null && id == lastState.inheritedBuildingId))
                {
                    onPvpBuildingStateChanged(command);
                    // The event fires at most once per update, however many matching keys the
                    // update holds.
                    return;
                }
            }
        }
    }
}
