/*
 * Turns raw click and press signals into single-click, double-click and hold callbacks, using
 * timestamps and delayed checks on an injected scheduler. A click schedules a single-click check
 * 200 ms later, and a second click inside that window fires onClickDouble and suppresses the
 * single. A press schedules a hold check 200 ms later; a release clears the hold and removes that
 * check.
 */
namespace GameGUI
{
  using System;

  public class ClickCounter
  {
    private const int DOUBLE_CLICK_INTERVAL = 200;
    private const int HOLD_ACTIVATE_DURATION = 200;

    public System.Action onClickSingle = null;
    public Action onClickDouble = null;
    public Action onHold = null;

    private ISchedulerTask _currentCheckRunSingleClick = null;

    private DateTime? _lastClick = null;
    private DateTime? _holdStart = null;
    private bool _multipleClicked = false;
    private ISchedulerTask _checkRunHolding = null;

    private LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();

    public bool isHeld { get { return _holdStart != null; } }
    public bool wasHeld { get; private set; }
    
    public void signalClicked()
    {
      // The click that ends a press which already fired onHold is swallowed.
      if (wasHeld) { return; }

      // With no double-click listener the single fires at once, without the 200 ms delay.
      if (onClickDouble == null && onClickSingle != null)
      {
        onClickSingle();
        return;
      }

      if (_lastClick != null)
      {
        // Clicks at 0 and 150 ms count as a double; clicks at 0 and 250 ms reset the flag instead.
        if ((DateTime.Now - _lastClick.Value).TotalMilliseconds < DOUBLE_CLICK_INTERVAL)
        {
          if (!_multipleClicked && onClickDouble != null) { onClickDouble(); }
          // The flag keeps a third quick click from firing onClickDouble again and blocks the
          // pending single-click check.
          _multipleClicked = true;
        }
        else
        {
          _multipleClicked = false;
        }
      }

      _lastClick = DateTime.Now;

      // Only one single-click check is pending at a time; later clicks reuse it.
      if (_currentCheckRunSingleClick == null)
      {
        _currentCheckRunSingleClick = _scheduler.instance.schedule(DOUBLE_CLICK_INTERVAL,
            checkRunSingleClick, null);
      }
    }

    public void invokeCheckRunSingleClick()
    {
      if (onClickDouble == null) { return; }

      if (_currentCheckRunSingleClick != null)
      { 
        _scheduler.instance.remove(_currentCheckRunSingleClick);
      }
      checkRunSingleClick(null);
    }

    public void signalHold(bool pressed)
    {
      if (pressed)
      {
        wasHeld = false;
        // The hold check is scheduled only when someone listens for onHold.
        if (onHold != null && _checkRunHolding == null)
        {
          _checkRunHolding = _scheduler.instance.schedule(HOLD_ACTIVATE_DURATION,
            checkRunHolding, null);
        }
        _holdStart = DateTime.Now;
      }
      else
      {
        _holdStart = null;
        _scheduler.instance.remove(_checkRunHolding);
        _checkRunHolding = null;
      }
    }

    public void shutdown()
    {
      onClickSingle = null;
      onClickDouble = null;
      onHold = null;
    }

    private void checkRunSingleClick(object dummy)
    {
      if (!_multipleClicked && onClickSingle != null) { onClickSingle(); }
      _currentCheckRunSingleClick = null;
    }

    private void checkRunHolding(object dummy)
    {
      if (isHeld && onHold != null)
      {
        onHold();
        // Set after onHold so the click that ends this press is ignored by signalClicked.
        wasHeld = true;
      }
    }
  }
}
