/*
 * Exposes encounter data for one mission. Setting missionId looks up the active mission wrapper,
 * and every other member reads that wrapper's template or live state. The next encounter episode
 * comes from the wrapper; enemies and the VIP multiplier type are derived from it and are null
 * when there is no next episode. Cooldown info is computed the first time it is read and then
 * cached.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Mission;

namespace GameGUI.Windows.Encounter {
    /// <summary>
    /// End time is what questMissionCooldownTime returns, and cooldownTime is its out value.
    /// EncounterPresenter subtracts the server's current time from the end time to get the
    /// remaining time.
    /// </summary>
    public class SideEncounterCooldownInfo {
        public long cooldownEndTime;
        public int cooldownTime;
    }
    
    public class EncounterModel: IEncounterModel {
        private const string LogTag = "EncounterModel";

        private readonly ILog _log;
        private readonly IMissionHelper _missionHelper;
        
        private string _missionId;
        private MissionWrapper _missionWrapper;
        private SideEncounterCooldownInfo _cooldownInfo;
        
        public string missionId {
            get { return _missionId; }
            set {
                _missionId = value;
                // May store null when the mission is not active. Only getNextEncounterEpisode and
                // cooldownInfo check for that; arena, rewards, isExtraEncounter and getProgress
                // need an active mission to have been set.
                _missionWrapper = _missionHelper.getActiveMission(value);
            }
        }

        public string arena {
            get { return _missionWrapper.missionTemplate.battle_arena; }
        }

        public RecompenseHelper rewards {
            get { return _missionWrapper.missionTemplate.level_rewards; }
        }
        public IList<GOMissionHero> enemies {
            get { return getNextEncounterEnemies(); }
        }
        
        public string vipMultiplierType {
            get { return getNextEncounterVipMultiplierType(); }
        }

        public bool isExtraEncounter {
            get { return _missionWrapper.missionTemplate.extra_encounter; }
        }
        
        /// <summary>
        /// Null while there is no mission wrapper; otherwise built once and the same object
        /// returned on every later read.
        /// </summary>
        public SideEncounterCooldownInfo cooldownInfo {
            get {
                if (_cooldownInfo == null && _missionWrapper != null) {
                    _cooldownInfo = new SideEncounterCooldownInfo();
                    _cooldownInfo.cooldownEndTime = _missionWrapper.questMissionCooldownTime(out _cooldownInfo.cooldownTime);
                }
                return _cooldownInfo;
            }
        }

        public EncounterModel(ILog log, IMissionHelper missionHelper) {
            _log = log;
            _missionHelper  = missionHelper;
        }
        
        public LevelObjectWrapper getNextEncounterEpisode() {
            // Игрок выбрал енкаунтер у инэктивной миссии. Так не должно быть. Страхуем, но находимся в непонятном состоянии.
            if (_missionWrapper == null) {
                return null;
            }
            
            return _missionWrapper.getNextEncounterEpisode();
        }

        /// <summary>
        /// Episode ids are sorted in default string order, and current is the index of the next
        /// episode. For example, with ids e1, e2, e3 and next episode e2, current is 1 and max is
        /// 3. With no next episode, current equals max. Note that e10 would sort before e2.
        /// </summary>
        public Progress getProgress() {
            var episodeIds = new List<string>(_missionWrapper.missionTemplate.episodes.Keys);
            episodeIds.Sort();

            var nextEncounterEpisode = _missionWrapper.getNextEncounterEpisode();
            
            return new Progress {
                current = nextEncounterEpisode == null ? episodeIds.Count : episodeIds.IndexOf(nextEncounterEpisode.id),
                max = episodeIds.Count
            };
        }

        private string getNextEncounterVipMultiplierType() {
            var nextEncounterEpisode = getNextEncounterEpisode();

            if (nextEncounterEpisode != null) {
                return nextEncounterEpisode.levelObjectTemplate.vip_multiplier_type;
            }
            
            return null;
        }

        /// <summary>
        /// Enemies come from the mission's live episode state, not the template, so the result is
        /// null both when there is no next episode and when its id is missing from that state.
        /// </summary>
        private IList<GOMissionHero> getNextEncounterEnemies() {
            var nextEncounterEpisode = getNextEncounterEpisode();
            if (nextEncounterEpisode == null) {
                return null;
            }

            var nextEncounterEpisodeId = nextEncounterEpisode.id;
            GOLevelObjectState episode;
            if (!_missionWrapper.mission.episodes.TryGetValue(nextEncounterEpisodeId, out episode)) {
                return null;
            }
            
            return episode.enemy;
        }
    }
}
