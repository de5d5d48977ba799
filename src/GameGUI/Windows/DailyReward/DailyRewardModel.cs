/*
 * A model of the player's daily rewards, built from player state and templates. On construction it
 * records every template's quest id and builds the current list. It rebuilds the list, then raises
 * onDailyRewardsChanged, when daily_rewards state changes or when a changed quests.current key is
 * a daily reward quest. Start and claim only send server messages, and their results arrive
 * through the tracked state keys.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.Server.Game;
using Data.Server.Quest;
using Game;
using Game.Quest;
using Server;

namespace GameGUI.Windows.DailyReward {
  public class DailyRewardModelReg : IServiceInitializer {
    public void registerServices(IIoC ioc) {
      ioc.register<IDailyRewardModel, DailyRewardModel>();
    }
  }

  public struct DailyRewardWrapper {
    public Data.GameObjects.DailyReward data;
    public DailyRewardTemplate template;
    public QuestWrapper quest;

    public string id;
    /// <summary>
    /// A reward counts as claimable once its quest is finished.
    /// </summary>
    public bool hasReward => quest.isFinished;
  }

  public class DailyRewardModel : ServerModel, IDailyRewardModel {
    private const string LogTag = "DailyRewardModel";

    private readonly ISimpleLibrary<DailyRewardTemplate> _dailyRewardsLibrary;
    private readonly IQuestLibrary _questLibrary;
    private readonly IPlayerState _playerState;
    private readonly IQuestsModel _questModel;

    private readonly IServerTime _serverTime;

    private readonly ILog _log;

    public event Action onDailyRewardsChanged;

    public List<DailyRewardWrapper> currents { get; private set; }

    public DailyRewardModel(
      ISimpleLibrary<DailyRewardTemplate> dailyRewardsLibrary,
      IQuestLibrary questLibrary,
      IQuestsModel questModel,
      IPlayerState playerState,
      IServerTime serverTime,
      ILog log,
      IServer server) : base(log, server) {
      _dailyRewardsLibrary = dailyRewardsLibrary;
      _questLibrary = questLibrary;
      _playerState = playerState;
      _serverTime = serverTime;
      _questModel = questModel;
      _log = log;

      // The quest ids have to be collected before the quest-update filter can compare against
      // them.
      updateRewardsQuests();
      updateCurrentRewardsStatus();

      stateChangeTrack("daily_rewards", onDailyRewardsUpdated);
      stateChangeTrack("quests.current", onCurrentQuestsUpdated);
    }

    public override void Dispose() {
      stateChangeTrackCancel("daily_rewards", onDailyRewardsUpdated);
      stateChangeTrackCancel("quests.current", onCurrentQuestsUpdated);

      base.Dispose();
    }

    public void startDailyReward(string id) {
      sendMessage(new SMDailyRewardBuy(id));
    }

    public void claimDailyReward(string id) {
      var reward = _dailyRewardsLibrary.itemById(id);
      // The claim message uses the template's quest id, not the reward id.
      sendMessage(new SMQuestClaimRewards(reward.quest));
    }

    public int secondsUntilNextRewards {
      get {
        var now = _serverTime.nowClientOnServer;
        var nextDay = now.Date.AddDays(1);
        // Seconds until the next midnight of the server-adjusted clock. For example, at 23:59:30
        // it returns 30.
        return (int)(nextDay - now).TotalSeconds;
      }
    }

    private void onDailyRewardsUpdated(string command, Dictionary<string, object> message) {
      updateCurrentRewardsStatus();
      if (onDailyRewardsChanged != null)
        onDailyRewardsChanged();
    }

    private void onCurrentQuestsUpdated(string command, Dictionary<string, object> message) {
      // Keys are converted to field names before being compared with the daily reward quest ids,
      // and updates that touch none of those quests are ignored.
      var updatedKeys = new List<string>(message.Keys).ConvertAll(ObjectUtils.getFieldName);
      var intersection = updatedKeys.has(_dailyRewardsQuests.Contains);
      if (!intersection) return;

      updateCurrentRewardsStatus();
      if (onDailyRewardsChanged != null)
        onDailyRewardsChanged();
    }

    private void updateCurrentRewardsStatus() {
      var collect = new List<DailyRewardWrapper>();
      foreach (var pair in _playerState.state.daily_rewards) {
        var wrapper = new DailyRewardWrapper {
          id = pair.Key,
          data = pair.Value,
          template = _dailyRewardsLibrary.itemById(pair.Key),
        };

        // Each entry from player state is paired with the template under the same key and with
        // that template's quest.
        wrapper.quest = _questModel.wrapQuest(wrapper.template.quest);
        collect.Add(wrapper);
      }

      // Sorted by id as strings, so "r10" comes before "r2".
      collect.Sort(
        (item1, item2) => item1.id.CompareTo(item2.id)
      );

      // A new list replaces the old one, so lists handed out earlier are left unchanged.
      currents = collect;

      _log.LogFormat(LogTag, "daily_rewards has been updated");
    }

    private void updateRewardsQuests() {
      _dailyRewardsQuests = new List<string>();
      var allDailyRewards = _dailyRewardsLibrary.keys;

      foreach (var id in allDailyRewards) {
        var dailyReward = _dailyRewardsLibrary.itemById(id);
        _dailyRewardsQuests.Add(dailyReward.quest);
      }
    }

    private List<string> _dailyRewardsQuests;
  }
}
