/*
 * A clan stash panel that shows the whole stash and the player's share as clan points, and
 * switches between normal, filled and empty states. setStashData picks the state from the active
 * claim. changeStashState hides both buttons, then shows the one that belongs to the state,
 * recolors the frame and title, and localizes the subtitle. The button handlers raise the public
 * events and mark ClanStash notifications as seen. Claim also plays the reward animation, and
 * continue returns the panel to normal and restarts the timer.
 */
using System;
using Core;
using Game.Auxiliary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan {
  public class StashDataView : ClanStashWindow {
    private readonly LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();

    [SerializeField]
    TextMeshProUGUI subName;
    [SerializeField]
    RectTransform headBackRect;
    [SerializeField]
    Image backImg;
    [SerializeField]
    Button manage;
    [SerializeField]
    Button claim;
    [SerializeField]
    Button log;
    [SerializeField]
    Image titleBack;
    [SerializeField]
    Image frameImage;
    [SerializeField]
    Button continueBtn;
    [SerializeField]
    private RewardPanel fillAmount;
    [SerializeField]
    private RewardPanel currentShare;
    [SerializeField]
    private GUILocalized guiLocalized;

    [SerializeField]
    GameObject allReawardGO;

    /// <summary>
    /// Set by setStashData. The claim handler does nothing unless this is non-null.
    /// </summary>
    private RecompenseHelper recompense;

    public event Action onManageClick;
    public event Action onClaimClick;
    public event Action onLogClick;

    /// <summary>
    /// This is write-only, and any later changeStashState call resets the claim button's
    /// visibility.
    /// </summary>
    public bool isClaimActive { set => claim.gameObject.SetActive(value); }

    protected override void Start() {
      base.Start();
      backImg.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Stash", "Stash_bkg");

      manage.onClick.RemoveAllListeners();
      manage.onClick.AddListener(() => {
        if (onManageClick != null)
          onManageClick();
      });

      log.onClick.RemoveAllListeners();
      log.onClick.AddListener(() => {
        if (onLogClick != null)
          onLogClick();
      });

      claim.onClick.RemoveAllListeners();
      claim.onClick.AddListener(() => {
        // Without an active claim nothing happens on click: no event, no notification update and
        // no animation.
        if (onClaimClick != null && recompense != null) {
          onClaimClick();
          TheGame.ioc.getClass<Notification.IGUINotificationAggregator>().seenNotifications(GameGUI.Notification.NotificationType.ClanStash);
          RewardBlender.load().showUI(claim.transform.position, recompense);
        }
      });

      continueBtn.onClick.RemoveAllListeners();
      // The continue button, visible only in the empty state, also raises onClaimClick. Afterwards
      // the panel goes back to normal and setTimer runs.
      continueBtn.onClick.AddListener(() => {
        if (onClaimClick != null) {
          onClaimClick();
          TheGame.ioc.getClass<Notification.IGUINotificationAggregator>().seenNotifications(GameGUI.Notification.NotificationType.ClanStash);
          changeStashState(StashState.normal);
          setTimer();
        }
      });
      if(headBackRect != null) {
        GUIUtils.updateTitleSize(headBackRect, subName, 0);      
      }
    }    

    public void setStashData(int allStash, int myStash, RecompenseHelper activeClaim) {
      // Starting from normal resets the buttons, color and subtitle, so each branch below builds
      // on a clean state.
      changeStashState(StashState.normal);
      // Example: clan_points 5 gives filled with the claim button, 0 gives empty with continue,
      // and null gives normal with the timer. A negative value matches no branch, so the state
      // stays normal and allReawardGO and isTimerActive keep their previous values.
      if (activeClaim != null && activeClaim.clan_points > 0) {
        changeStashState(StashState.filled);
        allReawardGO.SetActive(false);
        isTimerActive = false;
      }
      if (activeClaim != null && activeClaim.clan_points == 0) {
        changeStashState(StashState.empty);
        allReawardGO.SetActive(false);
        isTimerActive = false;
      }

      if (activeClaim == null) {
        allReawardGO.SetActive(true);
        isTimerActive = true;
        claim.gameObject.SetActive(false);
        continueBtn.gameObject.SetActive(false);
      }


      recompense = activeClaim;
      // Each panel gets a helper that holds only clan_points, so only that amount is shown, with
      // its extra text colored ColorAction.
      fillAmount.setRewards(new RecompenseHelper { clan_points = allStash }, (item) => item.additionalTextColor = GUIConstant.ColorAction);
      currentShare.setRewards(new RecompenseHelper { clan_points = myStash }, (item) => item.additionalTextColor = GUIConstant.ColorAction);

    }

    private void changeStashState(StashState stashState) {
      // Normal keeps ColorInfo and both buttons hidden. Empty and filled each switch the color and
      // show one button.
      Color color = GUIConstant.ColorInfo;
      continueBtn.gameObject.SetActive(false);
      claim.gameObject.SetActive(false);
      if (stashState == StashState.empty) {
        color = GUIConstant.ColorWarning;
        continueBtn.gameObject.SetActive(true);
      }
      if (stashState == StashState.filled) {
        color = GUIConstant.ColorAction;
        claim.gameObject.SetActive(true);
      }
      if (frameImage != null) frameImage.color = color;
      if (titleBack != null) GUIUtils.updateTitleColor(titleBack, color);
      // The state's enum name is the localization key, so renaming a StashState member changes
      // which string is looked up.
      guiLocalized.translate(stashState.ToString(), subName);
      if(headBackRect != null) {
        // The title size is recomputed after the subtitle text changes, because its length can
        // differ between states.
        GUIUtils.updateTitleSize(headBackRect, subName, 0);
      }
    } 
  }
}
