/*
 * Keeps one HeroTaskWrapper per task id over the player state's hero_tasks.active. The tasks
 * getter builds a new list on every call, sorted by id, reusing cached wrappers and refreshing
 * their data. Server state changes under "hero_tasks" prune the wrappers whose ids are no longer
 * active and then raise onHeroTasksChanged. start and claim only send messages, and claim passes
 * the reward from the reply to its callback.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Data.Server.Game;
using Game;
using Game.Auxiliary;
using Server;

namespace GameGUI.Windows.HeroTask
{
    /// <summary>
    /// The player's hero tasks (hero_tasks.active): runs a task with a team and claims its reward. One wrapper is kept
    /// per task, so views holding it see the task change.
    /// </summary>
    public class HeroTasksModel : ServerModel, IHeroTasksModel
    {
        private const string LogTag = "HeroTasksModel";
        private const string HeroTasksPath = "hero_tasks";

        private readonly ILog _log;
        private readonly IPlayerState _playerState;
        private readonly Dictionary<string, HeroTaskWrapper> _wrappers = new Dictionary<string, HeroTaskWrapper>();

        public event Action onHeroTasksChanged;

        public HeroTasksModel(ILog log, IServer server, IPlayerState playerState) : base(log, server, false)
        {
            _log = log;
            _playerState = playerState;
            // Tracking starts here and is cancelled in Dispose with the same path and handler.
            stateChangeTrack(HeroTasksPath, onTasksChanged);
        }

        public override void Dispose()
        {
            stateChangeTrackCancel(HeroTasksPath, onTasksChanged);
            base.Dispose();
        }

        /// <summary>
        /// The current tasks in the order of their ids.
        /// </summary>
        public List<HeroTaskWrapper> tasks
        {
            get
            {
                var result = new List<HeroTaskWrapper>();
                var heroTasks = _playerState.state.hero_tasks;
                // When there is no hero_tasks or no active map, the result is an empty list and no
                // wrappers are created.
                if (heroTasks == null || heroTasks.active == null) return result;

                var ids = new List<string>(heroTasks.active.Keys);
                // The ordinal sort makes the order independent of culture. It is character order,
                // so "t10" comes before "t2".
                ids.Sort(string.CompareOrdinal);
                foreach (var id in ids)
                {
                    HeroTaskWrapper wrapper;
                    if (!_wrappers.TryGetValue(id, out wrapper))
                    {
                        wrapper = new HeroTaskWrapper(id, heroTasks.active[id]);
                        _wrappers.Add(id, wrapper);
                    }
                    // The data is updated on existing wrappers too, so anyone holding a wrapper
                    // sees the current task.
                    wrapper.data = heroTasks.active[id];
                    result.Add(wrapper);
                }
                return result;
            }
        }

        public void start(string id, List<string> team)
        {
            _log.LogFormat(LogTag, "run task '{0}' with {1} heroes", id, team.Count);
            // Sent with no reply handler. This method does not change the cached tasks.
            _server.sendMessage(new SMHeroTaskRun(id, team));
        }

        public void claim(string id, Action<RecompenseHelper> onDone)
        {
            _server.sendMessage(new SMHeroTaskClaim(id), (command, message) =>
            {
                // The reward is built from the reply message and handed to onDone. A null onDone
                // is allowed. Errors are only logged.
                if (onDone != null) onDone(ServerMessageUtility.rewardFromUser(message));
            }, error => _log.LogError(LogTag, error), true);
        }

        public void cleanOldTasks()
        {
            var heroTasks = _playerState.state.hero_tasks;
            var ids = new List<string>(_wrappers.Keys);
            foreach (var id in ids)
            {
                // If hero_tasks or active is missing, every cached wrapper is dropped.
                if (heroTasks == null || heroTasks.active == null || !heroTasks.active.ContainsKey(id)) _wrappers.Remove(id);
            }
        }

        private void onTasksChanged(string command, Dictionary<string, object> changes)
        {
            // Stale wrappers are pruned before listeners are told, so the cache matches the state
            // they then read.
            cleanOldTasks();
            if (onHeroTasksChanged != null) onHeroTasksChanged();
        }
    }
}
