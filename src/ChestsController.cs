/*
 * Decides how many chest map objects stay open in one region's quest. Chest settings are read from
 * local storage once, in the constructor, and per-region progress is loaded from and saved to
 * remote storage under a key built from the region id. updateChestsData derives the current period
 * from the quest's remaining time and counts finished chests as collected. It resets the stored
 * record when the quest start time differs, grows a lost-chest tally and saves only on change.
 * Finally it marks surplus Active or Locked chests as Waited.
 */
using System.Collections.Generic;
using Common;
using Data;
using Data.GameObjects;
using Game;
using Game.MapObjects.Data;
using Game.MapObjects.Library;
using Game.Mission;
using Game.Quest;
using UnityEngine;

public class ChestsController : IChestsController
{
    private const string ChestsSettingsFileName = "chest_settings.json";
    private const string ChestsRemoteKey = "region_{0}_chest";

    private ChestsSettings _chestsSettings = new ChestsSettings();

    private Game.IPlayerState _playerState;
    private Server.IServerTime _serverTime;
    private Game.IGameModel _gameModel;
    private ILog _log;

    public ChestsController(Game.IPlayerState playerState, Server.IServerTime serverTime, Game.IGameModel gameModel, IWritableStorage storage, IJsonToDictionary jsonToDict, ILog log)
    {
        _playerState = playerState;
        _serverTime = serverTime;
        _gameModel = gameModel;
        _log = log;

        string readText = storage.readText(ChestsSettingsFileName);
        _chestsSettings = jsonToDict.parse(readText, false).asObject<ChestsSettings>();
    }

    /// <summary>
    /// Only the out value of hasPreliminaryEnd is used and its return value is ignored;
    /// currentPeriod treats the result as seconds.
    /// </summary>
    private int questRemainTime(MissionWrapper mission)
    {
        int photonTime;
        QuestHelper.hasPreliminaryEnd(mission, out photonTime);
        return photonTime;
    }

    /// <summary>
    /// Converts the remaining seconds to whole hours, counts the hours elapsed out of a 24-hour
    /// span, and splits them into periods numbered from 1. With 72000 s left and period 6 this
    /// gives (24 - 20 - 1) / 6 + 1 = 1; with 18000 s left it gives (24 - 5 - 1) / 6 + 1 = 4.
    /// </summary>
    private int currentPeriod(MissionWrapper mission)
    {
        return (24 - questRemainTime(mission) / 60 / 60 - 1) / _chestsSettings.period + 1;
    }

    // возвращаем true, если поиск сундуков по кваеста в регионе и их выкладка прошли успешно
    public bool updateChestsData(MapObjectPooled<MapObjectChest> objects, string regionId, MissionWrapper missionWrapper)
    {
        int currPeriod = currentPeriod(missionWrapper);

        // Every started period adds chestsPerPeriod to the total released so far.
        int totalChests = currPeriod * _chestsSettings.chestsPerPeriod;

        // Finished chests in the pooled list are the only source of the collected count.
        List<MapObjectChest> finishedChests = objects.pooled.FindAll(chest => chest.state == MapObjectChest.State.Finished);

        // загрузить существующие данные по сундукам в регионе и проверить, сбрасывать данные или обновлять
        // если сменился квест - сбросить данные
        long quest_start_time = -1;
        // quest_start_time stays -1 when the mission has no initial quest or its quest entry is
        // null, so such regions compare stored data against -1.
        if (!string.IsNullOrEmpty(missionWrapper.missionTemplate.initial_quest))
        {
            // в текущих квестах нет стартового квеста по региону - это может означать баг или эксплоит
            if (!_gameModel.player.quests.current.ContainsKey(missionWrapper.missionTemplate.initial_quest))
            {
                // Returning false here leaves every chest state untouched.
                return false;
            }
            GOPlayerQuest info = _gameModel.player.quests.current[missionWrapper.missionTemplate.initial_quest];
            if (info != null)
            {
                quest_start_time = info.start_quest;
            }
        }

        string persistKey = string.Format(ChestsRemoteKey, regionId);
        ChestsData chestsData = _gameModel.remoteLoad<ChestsData>(persistKey);
        // A fresh record zeroes both counts, but collected is overwritten just below, so the
        // practical effect of a new start time is clearing lostChests.
        if (chestsData == null || chestsData.questStartTime != quest_start_time)
        {
            chestsData = new ChestsData();
            chestsData.questStartTime = quest_start_time;
        }

        chestsData.collectedChests = finishedChests.Count;

        // The dictionary indexer throws if regionId has no entry in the settings.
        int maxChests = _chestsSettings.maxChestsPerRegion[regionId];
        // мы можем потерять осколки, когда недовыкладываем сундуки вначале квестов
        int lostChests = totalChests - chestsData.collectedChests - chestsData.lostChests - maxChests;
        // Chests beyond the per-region cap are counted as lost, so the open count never exceeds
        // maxChests. With 12 released, 3 collected, 0 lost and a cap of 5, 4 become lost and 5
        // remain open.
        if (lostChests > 0)
        {
            chestsData.lostChests += lostChests;
        }
        // конец вычисления осколков


        saveChests(persistKey, _gameModel.remoteLoad<ChestsData>(persistKey), chestsData);

        // This count may be zero or negative, in which case every Active or Locked chest becomes
        // Waited.
        int currentChestsLeft = totalChests - chestsData.collectedChests - chestsData.lostChests;
        //выкладка сундуков (они остаются в любом случае)
        int openedChests = 0;

        // The first currentChestsLeft Active or Locked chests in list order keep their state.
        // Finished and Waited chests are neither counted nor changed, so nothing here turns a
        // Waited chest back to Active.
        for (int i = 0; i < objects.pooled.Count; i++)
        {
            MapObjectChest mObjChest = objects.pooled[i];

            if (mObjChest.state == MapObjectChest.State.Active || mObjChest.state == MapObjectChest.State.Locked)
            {
                if (openedChests >= currentChestsLeft)
                {
                    mObjChest.state = MapObjectChest.State.Waited;
                }
                else
                {
                    openedChests++;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The caller passes a fresh remote load as oldData. newData is written unless oldData exists
    /// and matches it on all three fields, and a null oldData always leads to a save.
    /// </summary>
    private void saveChests(string regionKey, ChestsData oldData, ChestsData newData)
    {
        if (oldData != null && oldData.lostChests == newData.lostChests && oldData.questStartTime == newData.questStartTime && oldData.collectedChests == newData.collectedChests)
        {
            return;
        }

        _gameModel.remoteSave(regionKey, newData);
    }
}
