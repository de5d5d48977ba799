/*
 * Declares a disposable server model that sends messages with deferred recompense accrual. It
 * exposes the pending total, queues of level-up and region-completion handlers, and booster
 * handlers, plus events for level-ups, region completion, and experience and wealth changes.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Data.Server;
using Game;
using Game.Auxiliary;
using Game.Quest;
using GameGUI.Screens;

namespace Server.Auxiliary {
    public interface IRecompenseAccruer : IServerModel, IDisposable {
        event Action onLevelUp;
        event Action onRegionCompleted;
        event Action<long, long> onExperienceChanged; // oldValue, newValue
        event Action<PlayerWealth, PlayerWealth> onRecompenseChanged; //oldValue, newValue
        RecompenseHelper totalPending { get; }
        Queue<LevelUpHandle> levelUpHandlers { get; }
        List<BoosterWrapper> boosterHandlers { get; }
        Queue<QuestWrapper> regionCompletionHandlers { get; }

        /// <summary>
        /// Both overloads default filterResponse to true, unlike IClientWithUI.sendWithUIBlock and
        /// IServer.sendMessage, where it defaults to false. The second overload also passes the
        /// reply dictionary to onDone.
        /// </summary>
        void sendWithDeferredAccrue(SMBase message, Action<RecompenseHandle> onDone, Action<string> onError, bool filterResponse = true);
        void sendWithDeferredAccrue(SMBase message, Action<Dictionary<string, object>, RecompenseHandle> onDone, Action<string> onError, bool filterResponse = true);
    }
}
