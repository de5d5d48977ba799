/*
 * Central game model contract that is also a server model and disposable. It exposes player state
 * in typed and raw form, a data-changed dispatcher, server game settings, game start and bundle
 * switching, local and remote save and load, and server answer preprocessing. Grouped members
 * cover missions, the team, quests and PvP ships, plus inventory events.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Game.Mission;
using Data.GameObjects;
using Data.Server;
using Data.Settings;

namespace Game
{
    public interface IGameModel : IServerModel, IDisposable
    {
        /// <summary>
        /// Both state-change events carry a string-keyed dictionary, one raised before the change
        /// and one after it.
        /// </summary>
        event Action<Dictionary<string, object>> onBeforeStateChanged;
        event Action<Dictionary<string, object>> onAfterStateChanged;
        GOPlayer player { get; }

        Dictionary<string, object> playerRaw { get; }
        IEventDispatcher onDataChanged { get; }
        GameSettingsServer gameSettings { get; }

        void startTheGame(string stateName = null);
        void setBundlePart(string bundlePart, Action onDone, Action<string> onError);
        void restart();
        void loadGameData();

        void localSave(object toSave, string filePath);
        /// <summary>
        /// The class and new() constraints let an implementation build an empty T.
        /// </summary>
        T localLoad<T>(string filePath) where T : class, new();

        /// <summary>
        /// Remote save has object and string overloads, and remoteLoad mirrors this with a string
        /// form and a typed form.
        /// </summary>
        void remoteSave(string key, object data);
        void remoteSave(string key, string data);
        string remoteLoad(string key);
        T remoteLoad<T>(string key) where T : class, new();

        /// <summary>
        /// Combines a target callback taking a string and a dictionary with an error callback into
        /// a single Action that accepts a ServerAnswer.
        /// </summary>
        Action<Server.ServerAnswer> preprocessUserAnswer(Action<string, Dictionary<string, object>> target, Action<string> onServerError);

        #region Missions

        event Action<GOMission> onMissionStarted;
        event Action<GOMission> onMissionEnded;
        event Action<Auxiliary.RecompenseHelper> onMissionActionRecompense;
        event Action<Auxiliary.RecompenseHelper> onEncounterCompleted;

        Dictionary<string, GOMission> activeMissions { get; }

        void startMission(string missionId, string episodeId, Action onDone = null, Action<string> onError = null);
        IMissionModel getMissionModel(string missionId);
        List<IMissionModel> getSubmissionModels(string missionId);

        #endregion

        #region Team

        event Action onTeamUpdate;

        void updatePlayerTeam(List<string> team);
        void heroesMerge(string receiver, List<string> heroes);
        void heroConsume(string receiver, string itemName, int itemNumber);

        #endregion

        #region Quests

        event Action<string, string, string> onExecuteQuest;
        void questNodeComplete(string questId, string nodeId, bool blockInput);
        bool getGlobalFlag(Game.Quest.GlobalFlags flag);

        #endregion

        #region PvPShips

        event Action<string> onPvPShipRemove;

        #endregion

        ISimpleLibrary<PvPShipsTemplate> pvpShipsLibrary { get; }

        /// <summary>
        /// The inventory events are DisposableEvent instances carrying a string and an int.
        /// </summary>
        DisposableEvent<string, int> onInventoryChanged { get; }
        DisposableEvent<string, int> onInventoryAdded { get; }
    }
}
