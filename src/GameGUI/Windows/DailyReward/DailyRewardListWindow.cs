/*
 * Registers the daily reward template library, loaded from a JSON file, and defines the list
 * window. The window keeps one DailyRewardItem per reward id: it clones a hidden prefab the first
 * time an id appears and updates the item on every later call. It raises start and claim events
 * keyed by id, and can show or hide a countdown text.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.DailyReward {
  public class DailyRewardLibraryReg : IServiceInitializer {
    public void registerServices(IIoC ioc) {
      ioc.register<ISimpleLibrary<DailyRewardTemplate>, DailyRewardLibrary>();
    }
  }

  public class DailyRewardLibrary : SimpleLibrary<DailyRewardTemplate> {
    private const string TemplatesFilePath = "daily_rewards.json";

    public DailyRewardLibrary(ILog log, Platform.Storage.ISimpleDiskStorage simpleStorage)
      : base(log, simpleStorage, TemplatesFilePath) {
    }
  }

  public class DailyRewardListWindow : GUIDialog, IDailyRewardListWindow {
    [SerializeField]
    private DailyRewardItem _dailyPrefab;
    [SerializeField]
    private Text _timer;

    private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

    private readonly List<DailyRewardItem> _items = new List<DailyRewardItem>();

    private string _timerFormat;

    public event Action<string> onStartDailyReward;
    public event Action<string> onClaimDailyReward;

    protected override void Awake() {
      base.Awake();

      // The prefab stays hidden so that only its clones appear in the list.
      _dailyPrefab.gameObject.SetActive(false);

      // The localized text is read once as a format pattern, before the timer starts overwriting
      // it.
      _timerFormat = localization.translate(_timer).text;

      _timer.color = GUIConstant.ColorAttention;
    }

    public void update(List<DailyRewardWrapper> currents) {
      for (var i = 0; i < currents.Count; i++) {
        var wrapper = currents[i];
        // A linear search by id. Items are never removed, so an id missing from a later list keeps
        // its item on screen.
        var item = _items.Find(created => wrapper.id == created.id);

        if (item == null){
          item = GUIUtils.dupe(_dailyPrefab);
          item.init(wrapper);
          // The lambdas capture this item and raise the window's events with its id at click time.
          item.onStartButton = () => onStartDailyReward(item.id);
          item.onClaimButton = () => onClaimDailyReward(item.id);

          _items.Add(item);
        }

        item.update(wrapper);
      }
    }

    public void showRemainingTimer(int remaining){
      _timer.gameObject.SetActive(true);

      // Counts down the given number of seconds, formatting each tick into the stored pattern.
      _guiTimer.instance.createUpdateTimer(
        GUITimerSettings.fromDuration(_timer, remaining)
          .apply(
            time => string.Format(_timerFormat, TimeFormatter.formatTimeLong(time))
          ));
    }

    public void hideRemainingTimer(){
      _timer.gameObject.SetActive(false);

      // Removes the timer bound to the _timer text, if one exists.
      _guiTimer.instance.tryRemoveTimer(_timer);
    }
  }
}
