/*
 * Looks up missions by id in the mission template library and pairs each template with the
 * player's active record and a finished flag taken from the player state. getMission does the core
 * work: the predicate, active and episode lookups all end in it. The child listing walks
 * submission episodes recursively through addChildren, which calls getMission for each one.
 * Nothing is cached, so every call reads the library and the current state again.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;

namespace Game.Mission
{
    /// <summary>
    /// Missions over the missions dictionary and the player's missions; submissions are the episodes of type "submission".
    /// </summary>
    public class MissionHelper : IMissionHelper
    {
        private const string SubmissionType = "submission";

        private readonly IPlayerState _playerState;
        private readonly ISimpleLibrary<GOMissionTemplate> _missionLibrary;

        public MissionHelper(IPlayerState playerState, ISimpleLibrary<GOMissionTemplate> missionLibrary)
        {
            _playerState = playerState;
            _missionLibrary = missionLibrary;
        }

        public MissionWrapper getMission(string missionId)
        {
            // An empty or null id never reaches the library, and an id with no template also
            // yields null. A caller's null check therefore covers both cases.
            var template = string.IsNullOrEmpty(missionId) ? null : _missionLibrary.itemById(missionId);
            if (template == null)
            {
                return null;
            }

            var missions = _playerState.state.missions;
            GOMission mission = null;
            // Either dictionary may be absent from the state. The wrapper then gets a null mission
            // or a finished value of false.
            if (missions.active != null)
            {
                missions.active.TryGetValue(missionId, out mission);
            }
            var finished = missions.finished != null && missions.finished.ContainsKey(missionId);
            return new MissionWrapper(template, mission, finished);
        }

        public MissionWrapper getMission(Predicate<string> idPredicate)
        {
            // Returns the first library key the predicate accepts, in the order of the keys list.
            // With several matches, the result therefore depends on that order.
            var id = _missionLibrary.keys.Find(idPredicate);
            return id == null ? null : getMission(id);
        }

        public MissionWrapper getActiveMission(string missionId)
        {
            var wrapper = getMission(missionId);
            // A template with no active record counts as not active, even when it is finished.
            return wrapper == null || wrapper.mission == null ? null : wrapper;
        }

        public MissionWrapper getActiveMissionWithEpisode(string episodeId)
        {
            // The first active mission that lists the episode wins, and its wrapper is rebuilt
            // through getActiveMission.
            foreach (var pair in _playerState.state.missions.active)
            {
                if (pair.Value.active_episodes != null && pair.Value.active_episodes.Contains(episodeId))
                {
                    return getActiveMission(pair.Key);
                }
            }
            return null;
        }

        /// <summary>
        /// The submissions of the mission and theirs, depth first.
        /// </summary>
        public List<MissionWrapper> getAllChildMissions(string missionId)
        {
            var result = new List<MissionWrapper>();
            addChildren(missionId, result);
            return result;
        }

        public List<MissionWrapper> getActiveChildMissions(string missionId)
        {
            return getAllChildMissions(missionId).FindAll(wrapper => wrapper.mission != null);
        }

        private void addChildren(string missionId, List<MissionWrapper> result)
        {
            var template = _missionLibrary.itemById(missionId);
            if (template == null || template.episodes == null)
            {
                return;
            }

            foreach (var pair in template.episodes)
            {
                if (pair.Value.type != SubmissionType)
                {
                    continue;
                }

                // A submission episode names its child by submission_id. When that is empty, the
                // episode key itself is used as the mission id.
                var child = getMission(string.IsNullOrEmpty(pair.Value.submission_id) ? pair.Key : pair.Value.submission_id);
                // The id check skips missions already collected, so a template that is reached
                // twice, or a cycle of submissions, is added and walked only once. Example: A has
                // submissions B and C, and B has C; if B is visited first, the result is B, C, and
                // C is not repeated.
                if (child != null && !result.Exists(item => item.missionTemplate.id == child.missionTemplate.id))
                {
                    result.Add(child);
                    addChildren(child.missionTemplate.id, result);
                }
            }
        }
    }
}
