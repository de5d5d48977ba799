/*
 * The view for one daily reward slot, driven by a DailyRewardWrapper. init runs when the slot is
 * created: it sets the id, localized texts, glow position, quest rewards and notification badges,
 * then activates the object. update runs on every model change: it restarts the end timer,
 * recolors the slot and picks which of the start button, claim button or timer text is visible.
 * Start connects the buttons to the onStartButton and onClaimButton delegates that the owner
 * assigns. A click anywhere on the item is forwarded to the claim button.
 */
using System;
using Common;
using Core;
using Data;
using Game;
using Game.Auxiliary;
using Game.Quest;
using GameGUI.Notification;
using StringInject;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.DailyReward {
  /// <summary>
  ///   Daily reward element view.
  /// 
  ///   There are three visual states:
  ///     1. Inactive (timer mostly visible).
  ///     2. Active (timer visible).
  ///     3. Active reward ready (button claim visible).
  /// 
  ///   Inactive/active state toggled by adding/removing player quest.
  ///   Ready state toggled by quest done state.
  /// </summary>
  public class DailyRewardItem : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Set from the wrapper id in init. The list window matches this value to reuse an existing
    /// item.
    /// </summary>
    public string id { get; private set; }

    [SerializeField]
    private Image _frame;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Image _backgroundGlow;
    /// <summary>
    /// Used by updateColors for active or rewarded slots. The inactive colors come from shared
    /// settings.
    /// </summary>
    private Color SelfBackgroundColoring = GUIUtils.hexToColor("0F2513EB");
    private Color SelfBackgroundGlowColoring = GUIUtils.hexToColor("34E12EFF");
    [SerializeField]
    private TextMeshProUGUI _rewardName;
    [SerializeField]
    private TextMeshProUGUI _durationFull;
    [SerializeField]
    private Image _glowImage;
    [SerializeField]
    private Image _shipImage;
    [SerializeField]
    private RewardPanel _rewards;
    [SerializeField]
    private PayElement _startButton;
    [SerializeField]
    private Button _claimButton;
    [SerializeField]
    private Text _bottomText;

    /// <summary>
    /// Taken from _bottomText's localized text in init, before any timer writes to it, and used as
    /// the format pattern on every tick.
    /// </summary>
    private string _timerFormat;

    private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
    private readonly LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();

    public System.Action onStartButton;
    public System.Action onClaimButton;

    private void Start() {
      _durationFull.color = GUIConstant.ColorAttention;
      // The delegate's current value is copied here, so reassigning onStartButton after Start does
      // not reach the PayElement.
      _startButton.onClickedCheckSuccess = onStartButton;
      // This lambda reads onClaimButton at click time, so a later assignment still takes effect.
      _claimButton.onClick.AddListener(() => onClaimButton());
    }

    public void init(DailyRewardWrapper wrapper) {
      // Also renames the GameObject to the reward id.
      id = name = wrapper.id;

      _timerFormat = GetComponent<GUILocalized>().translate(_bottomText).text;

      GetComponent<GUILocalized>().translate(_durationFull).format(
        TimeFormatter.formatTimeDays(wrapper.template.duration));
      // The reward name is localized with the id passed as its argument.
      GetComponent<GUILocalized>().translate(_rewardName, new object[] { id });

      QuestTemplate quest = wrapper.quest.template;

      GUIUtils.setAnchoredPosition(_glowImage, wrapper.template.glow_pos);

      _rewards.setRewards(quest.rewards);

      // The claim and start buttons carry badges keyed by the quest id, one per notification type.
      Notification.NotificationUtils.notifyAboutMe(_claimButton.gameObject, quest.id,
        NotificationType.DailyRewardClaim);
      Notification.NotificationUtils.notifyAboutMe(_startButton.gameObject, quest.id,
        NotificationType.DailyRewardBuy);

      gameObject.SetActive(true);
    }

    /// <summary>
    /// Visibility example: an inactive slot shows only the start button. An active slot whose quest
    /// is not finished shows only the timer text. An active slot with a finished quest shows only
    /// the claim button.
    /// </summary>
    public void update(DailyRewardWrapper wrapper) {
      var active = wrapper.data.active;
      var hasReward = wrapper.hasReward;

      updateTimer(wrapper);
      updateColors(active || hasReward);

      _startButton.required = wrapper.template.price;

      _startButton.gameObject.SetActive(!active);
      _claimButton.gameObject.SetActive(hasReward);
      // This runs after updateTimer's SetActive(true), so it has the final say over the timer
      // text.
      _bottomText.gameObject.SetActive(!_startButton.gameObject.activeSelf && !_claimButton.gameObject.activeSelf);

      _shipImage.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "VIPStatuses", wrapper.template.picture);
    }

    public void moveGlow(Position2D pos) {
      GUIUtils.setAnchoredPosition(_glowImage, pos);
    }

    #region Claim

    public void OnPointerClick(PointerEventData eventData) {
      // Whatever the claim button does with the click decides the outcome, including when it is
      // hidden.
      _claimButton.OnPointerClick(eventData);
    }

    #endregion

    private void updateTimer(DailyRewardWrapper wrapper) {
      // The end moment is the start time plus the duration, and the GUI timer counts down to it.
      var finishes = wrapper.data.started_at + wrapper.data.duration;

      _guiTimer.instance.createUpdateTimer(
        GUITimerSettings.fromStop(_bottomText, finishes)
          .apply(
            time => string.Format(_timerFormat, TimeFormatter.formatTimeVerbose(time)).ToUpper()
          ));

      _bottomText.gameObject.SetActive(true);
    }

    private void updateColors(bool hasRewardOrActive){
      _frame.color = hasRewardOrActive ? GUIConstant.ColorAction : Color.white;
      _background.color = hasRewardOrActive ? SelfBackgroundColoring : GUIConstant.settings.miscellaniosColors.windowContentBackColor;
      _backgroundGlow.color = hasRewardOrActive ? SelfBackgroundGlowColoring : GUIConstant.settings.miscellaniosColors.windowContentGlowColor;
    }
  }
}
