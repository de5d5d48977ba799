using System.Collections.Generic;
using Data.GameObjects;
using Game.Quest;

namespace Game.Mission
{
    /// <summary>
    /// A mission template with the player's state of it; mission is null while the mission is not active.
    /// </summary>
    public class MissionWrapper
    {
        public readonly GOMissionTemplate missionTemplate;
        public readonly GOMission mission;
        public readonly bool finished;

        public MissionWrapper(GOMissionTemplate missionTemplate, GOMission mission, bool finished)
        {
            this.missionTemplate = missionTemplate;
            this.mission = mission;
            this.finished = finished;
        }

        public int activeEpisodesCount
        {
            get { return mission == null || mission.active_episodes == null ? 0 : mission.active_episodes.Count; }
        }

        public int finishedEpisodesCount
        {
            get { return mission == null || mission.finished_episodes == null ? 0 : mission.finished_episodes.Count; }
        }

        public int episodesCount
        {
            get { return missionTemplate.episodes == null ? 0 : missionTemplate.episodes.Count; }
        }

        /// <summary>
        /// The episode with its state in this mission; null when the template has no such episode.
        /// </summary>
        public LevelObjectWrapper getEpisodeWrapper(string episodeId)
        {
            GOLevelObject template;
            if (episodeId == null || missionTemplate.episodes == null || !missionTemplate.episodes.TryGetValue(episodeId, out template))
            {
                return null;
            }

            var wrapper = new LevelObjectWrapper { id = episodeId, levelObjectTemplate = template, state = LevelObjectWrapper.State.Unknown };
            if (mission != null)
            {
                if (mission.active_episodes != null && mission.active_episodes.Contains(episodeId))
                {
                    wrapper.state = LevelObjectWrapper.State.Active;
                }
                else if (mission.finished_episodes != null && mission.finished_episodes.Contains(episodeId))
                {
                    wrapper.state = LevelObjectWrapper.State.Finished;
                }

                GOLevelObjectState state;
                if (mission.episodes != null && mission.episodes.TryGetValue(episodeId, out state))
                {
                    wrapper.levelObject = state;
                }
            }
            return wrapper;
        }

        /// <summary>
        /// The first active battle episode in the order of the episode ids (a submission episode, such as a chest or
        /// ship pool, is no encounter battle); null when none is active.
        /// </summary>
        public LevelObjectWrapper getNextEncounterEpisode()
        {
            if (mission == null || mission.active_episodes == null || missionTemplate.episodes == null)
            {
                return null;
            }

            var ids = new List<string>(missionTemplate.episodes.Keys);
            ids.Sort();
            var id = ids.Find(item => mission.active_episodes.Contains(item) && missionTemplate.episodes[item].type != "submission");
            return id == null ? null : getEpisodeWrapper(id);
        }

        /// <summary>
        /// When the mission's initial quest is on cooldown: the time the cooldown ends, with its length in cooldown; otherwise 0.
        /// </summary>
        public int questMissionCooldownTime(out int cooldown)
        {
            cooldown = 0;
            var quests = TheGame.ioc.getClass<IPlayerState>().state.quests;
            GOPlayerCooldownQuest quest;
            if (string.IsNullOrEmpty(missionTemplate.initial_quest) || quests.on_cooldown == null
                || !quests.on_cooldown.TryGetValue(missionTemplate.initial_quest, out quest))
            {
                return 0;
            }

            cooldown = quest.cooldown_duration;
            return (int)quest.cooldown_end_at;
        }

        /// <summary>
        /// True when the mission runs under a timed initial quest; countdown is the seconds left.
        /// </summary>
        public bool hasPreliminaryEnd(out int countdown)
        {
            return QuestHelper.hasPreliminaryEnd(this, out countdown);
        }
    }
}
