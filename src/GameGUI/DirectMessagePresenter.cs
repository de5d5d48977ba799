/*
 * Shows a server direct message in a loaded window: the title and body are localized, and the
 * attached rewards are parsed and labelled as either a gain or a loss. Both window buttons
 * acknowledge the stored message id with a read message. Continue sends it directly. Claim sends
 * it through the recompense accruer, so the window can animate what was accrued and then change
 * its button state.
 */
using Core;
using Data.GameObjects;
using Data.Server.Game;
using Server;
using Server.Auxiliary;
using Game.Auxiliary;

namespace GameGUI {
  public class DirectMessagePresenter {
    private IDirectMessageWindow _view;
    private readonly LazyInjection<IServer> _server = new LazyInjection<IServer>();
    private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
    private readonly LazyInjection<IRecompenseAccruer> _recompenseAccruer = new LazyInjection<IRecompenseAccruer>();

    /// <summary>
    /// This is set by show and read by both click handlers, so calling show again changes which
    /// message they acknowledge.
    /// </summary>
    private string _messageId;

    public DirectMessagePresenter() {
    }

    public void show(string messageId, DirectMessage message) {
      _messageId = messageId;
      var recompenseParser = new RecompenseParser();
      // The 'as' cast gives null if the parser returns some other type. In that case the view gets
      // null rewards, with isReward false.
      var rewards = recompenseParser.parse(message.rewards) as RecompenseHelper;

      string title;
      string body;
      _localization.instance.extractLocalizedStringFromMsg(message.title, out title);
      _localization.instance.extractLocalizedStringFromMsg(message.message, out body);

      bool hasRewards = false;
      bool isLoss = false;
      if (rewards != null) {
        hasRewards = !(RecompenseHelperInfo.getInfo(rewards).isEmpty);
        // Example: rewards with a negative entry make hasMinus true, so isLoss is true. Abs then
        // turns the amounts positive and isReward becomes false, so the view shows positive
        // amounts marked as not a reward.
        isLoss = hasRewards && RecompenseHelperInfo.getInfo(rewards).hasMinus;
        if (isLoss) {
          rewards = rewards.Abs();
        }
      }
      bool isReward = hasRewards && !isLoss;
      IGUIManager guiManager = TheGame.ioc.getClass<IGUIManager>();
      _view = guiManager.loadWindow<DirectMessageWindow>();

      _view.onClaimClick += onClaimButtonClick;
      _view.onContinueClick += onContinueClick;

      _view.show(title, body, rewards, isReward);
    }

    private void onContinueClick() {
      _server.instance.sendMessage(new SMDirectMessageRead(_messageId));
    }

    private void onClaimButtonClick() {
      _recompenseAccruer.instance.sendWithDeferredAccrue(
        new SMDirectMessageRead(_messageId),
        recompense => {
          _view.animateRecompence(recompense);
        }, null);
      // The button state changes straight after the message is sent, without waiting for the
      // accrual callback.
      _view.changeButtonState(false);
    }
  }
}
