/*
 * Dialog base that starts a clan stash countdown from Start, using the shared GUI timer service.
 */
using Common;
using Core;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
  public class ClanStashWindow : GUIDialog
  {
    [SerializeField]
    private Text timerText;

    private LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

    protected override void Start()
    {
        base.Start();

        setTimer();
    }

    public bool isTimerActive
    {
      set {
        timerText.gameObject.SetActive(value);
      }
    }

    public void setTimer()
    {
      // A positive timer starts updating the label with the localized timer template; zero or less
      // removes any running timer from the label and hides it.
      long timer = ClanGOHelper.getCurrentStashTimer();
      if (timer > 0)
      {
            timerText.gameObject.SetActive(true);
            _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(timerText, timer).apply(
                                    time => string.Format(TheGame.ioc.getClass<Data.ILocalization>(false).localizedOrKey("clans/clan_stash/timer"),
                                                 TimeFormatter.formatTimeShortTimer(time)
                                    ), null));
      }
      else
      {
            _guiTimer.instance.tryRemoveTimer(timerText);
            timerText.gameObject.SetActive(false);
      }
    }
  }
}
