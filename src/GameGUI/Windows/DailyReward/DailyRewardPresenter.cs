/*
 * Connects the daily reward model to the list window. It loads the window, forwards its start and
 * claim events to the model, and refreshes the view whenever the model reports a change. Closing
 * the window unsubscribes from the model's change event.
 */
using Common;
using GameGUI.Notification;
using Server;

namespace GameGUI.Windows.DailyReward {
  public class DailyRewardPresenter {
    private readonly IGUINotificationAggregator _guiNotificationAggregator;
    private readonly IGUIManager _guiManager;

    private readonly IDailyRewardListWindow _view;
    private readonly IDailyRewardModel _model;

    private readonly IServerTime _serverTime;
    private readonly ITimer _timer;

    public DailyRewardPresenter(
      IGUINotificationAggregator guiNotificationAggregator,
      IGUIManager guiManager,
      IDailyRewardModel model,
      IServerTime serverTime,
      ITimer timer) {
      _guiNotificationAggregator = guiNotificationAggregator;
      _guiManager = guiManager;
      _serverTime = serverTime;
      _timer = timer;

      _view = _guiManager.loadWindow<DailyRewardListWindow>();
      _model = model;
      _view.onClosed += shutdown;
      _view.onClaimDailyReward += _model.claimDailyReward;
      _view.onStartDailyReward += _model.startDailyReward;

      _model.onDailyRewardsChanged += onDailyRewardsChanged;

      // Filled once before show, so the window opens with current data.
      onDailyRewardsChanged();

      _view.show();
    }

    private void shutdown(IGUIView view) {
      _model.onDailyRewardsChanged -= onDailyRewardsChanged;
    }

    private void onDailyRewardsChanged() {
      var currents = _model.currents;

      _view.update(currents);

      // Никаких таймеров если ничего не активировано
      var anyActivated = currents.has(item => item.data.active);
      // The countdown appears only while at least one reward is active, and it runs to the next
      // midnight on the server clock.
      if (anyActivated) {
        _view.showRemainingTimer(_model.secondsUntilNextRewards);
      } else {
        _view.hideRemainingTimer();
      }
    }
  }
}
