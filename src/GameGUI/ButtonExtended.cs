/*
 * Extends the UI Button with raw pointer callbacks, single, double and hold events delegated to a
 * ClickCounter, and a safe-timer gate that keeps the button non-interactable until the timer
 * reports safe. Pointer down and up drive the counter's hold tracking, and clicks drive its click
 * detection. Down, up and click return early while the button is not interactable. Setting a safe
 * timer re-evaluates interactable at once and again, from a coroutine on the home thread helper,
 * once the timer turns safe. Color transitions tint the inspector's targetGraphic plus any added
 * graphics, each optionally with its own ColorBlock.
 */
namespace GameGUI
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Common;
  using UnityEngine;
  using UnityEngine.EventSystems;
  using UnityEngine.UI;
  using Color = UnityEngine.Color;

  public class ButtonExtended : Button
  {
    public Action onDown = null;
    public Action onUp = null;
    public Action onEnter = null;
    public Action onExit = null;

    private SafeTimeCounter _safeTimer;

    private ClickCounter _clickCounter = new ClickCounter();

    /// <summary>
    /// Resolved lazily and used only to run validateAfterIsSafe outside this component's own
    /// coroutines.
    /// </summary>
    private LazyInjection<IHomeThreadHelper> _homeThread = new LazyInjection<IHomeThreadHelper>();

    private List<Graphic> _targetGraphics = null;
    /// <summary>
    /// Per-graphic color overrides; stays null until addTargetGraphic is called with a ColorBlock.
    /// </summary>
    private Dictionary<Graphic, ColorBlock> _specialColors = null;

    public event Action onClickSingle
    {
      add { _clickCounter.onClickSingle += value; }
      remove { _clickCounter.onClickSingle -= value; }
    }

    public event Action onClickDouble
    {
      add { _clickCounter.onClickDouble += value; }
      remove { _clickCounter.onClickDouble -= value; }
    }

    public event Action onHold
    {
      add { _clickCounter.onHold += value;  }
      remove { _clickCounter.onHold -= value;  }
    }

    /// <summary>
    /// Raised only from OnPointerExit, and only when the counter had already fired onHold for the
    /// current press.
    /// </summary>
    public event Action onHoldCancel = null;

    public SafeTimeCounter safeTimer
    {
      get
      {
        return _safeTimer;
      }
      set
      {
        // Re-assigning the same timer is ignored, so it does not start a second polling coroutine.
        if (_safeTimer == value) { return; }

        _safeTimer = value;

        validate();
        // The coroutine polls every frame until isSafe turns true, then validates again so the
        // button becomes interactable when the timer expires.
        _homeThread.instance.executeCoroutine(validateAfterIsSafe());
      }
    }

    public bool isHeld
    {
      get { return _clickCounter.isHeld; }
    }

    protected override void OnDestroy()
    {
      // Clearing the counter's callbacks means scheduled single-click or hold checks that run
      // after destruction invoke nothing.
      _clickCounter.shutdown();
      base.OnDestroy();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);

      if (!IsInteractable()) { return;}

      _clickCounter.signalHold(true);

      if (onDown != null) { onDown(); }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
      base.OnPointerUp(eventData);

      if (!IsInteractable()) { return; }

      _clickCounter.signalHold(false);

      if (onUp != null) { onUp(); }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
      base.OnPointerClick(eventData);

      if (!IsInteractable()) { return; }

      _clickCounter.signalClicked();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
      base.OnPointerEnter(eventData);

      if (onEnter != null) { onEnter(); }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
      base.OnPointerExit(eventData);

      if (onExit != null) { onExit(); }

      // Leaving the button ends any hold; wasHeld stays true if onHold already fired, which is
      // what triggers onHoldCancel.
      _clickCounter.signalHold(false);
      if (_clickCounter.wasHeld && onHoldCancel != null ) { onHoldCancel(); }
    }

    public override bool IsInteractable()
    {
      // Folding the timer into IsInteractable makes the pointer handlers here treat an unsafe
      // button as disabled.
      return base.IsInteractable() && isSafe();
    }

    /// <summary>
    /// Runs the pending single-click check now instead of waiting out the double-click interval.
    /// </summary>
    public void checkClickEventImmediately()
    {
      _clickCounter.invokeCheckRunSingleClick();
    }

    private bool isSafe()
    {
      // A null timer counts as safe.
      if (safeTimer != null && !safeTimer.isSafe) { return false; }
      return true;
    }

    private void validate()
    {
      var safe = isSafe();

      // Assigning the opposite value first makes the setter see a change, so the selection state
      // refreshes even when interactable already equals safe.
      interactable = !safe;
      interactable = safe;
    }

    private IEnumerator validateAfterIsSafe()
    {
      while (!isSafe())
      {
        // Stops polling if the button was destroyed while waiting.
        if (this == null || gameObject == null) { yield break; }

        yield return null;
      }

      validate();
    }

    protected List<Graphic> targetGraphics
    { 
      get
      {  
        // Built lazily; the inspector's targetGraphic becomes the first entry when it is not null.
        if (_targetGraphics == null)
        {
          _targetGraphics = new List<Graphic>();
          Utils.addNotNull(_targetGraphics, targetGraphic);
        }
        return _targetGraphics;
      }
    }

    public void addTargetGraphic(Graphic graphic)
    {
      targetGraphics.Add(graphic);
    }

    public void addTargetGraphic(Graphic graphic, ColorBlock specialColors)
    {
      targetGraphics.Add(graphic);
      if (_specialColors == null) { _specialColors = new Dictionary<Graphic, ColorBlock>(); }
      // Dictionary.Add throws if the same graphic is added with special colors twice.
      _specialColors.Add(graphic, specialColors);
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
      // Inactive objects start no tween.
      if (!gameObject.activeInHierarchy)
      {
        return;
      }

      switch (transition)
      {
        case Transition.ColorTint:
          ColorTween(state, instant);
          break;
        case Transition.None:
          break;

        default:
          // Sprite swap and animation transitions throw here.
          throw new System.NotSupportedException();
      }
    }

    private void ColorTween(SelectionState state, bool instant)
    {
      Color targetColor = byState(colors, state);

      // Instant transitions jump to the color with zero duration.
      float duration = instant ? 0f : colors.fadeDuration;

      for (int i = 0; i < targetGraphics.Count; i++)
      {
        Graphic targetGraphic = targetGraphics[i];

        if (targetGraphic == null)
        {
          continue;
        }

        // Graphics with their own ColorBlock use it; all others share the button's colors.
        if (_specialColors != null && _specialColors.ContainsKey(targetGraphic))
        {
          Color specialColor = byState(_specialColors[targetGraphic], state);
          targetGraphic.CrossFadeColor(specialColor, duration, true, true);
        }
        else
        {
          targetGraphic.CrossFadeColor(targetColor, duration, true, true);
        }
      }
    }

    private Color byState(ColorBlock colorBlock, SelectionState state)
    {
      Color color;
      switch (state)
      {
        case SelectionState.Normal:
          color = colorBlock.normalColor;
          break;
        case SelectionState.Highlighted:
          color = colorBlock.highlightedColor;
          break;
        case SelectionState.Pressed:
          color = colorBlock.pressedColor;
          break;
        case SelectionState.Disabled:
          color = colorBlock.disabledColor;
          break;
        default:
          // Any state not listed falls back to black before the multiplier is applied.
          color = Color.black;
          break;
      }

      // The multiplier scales every channel including alpha, e.g. a 0.5 grey with multiplier 2
      // becomes 1.0.
      return color * colorBlock.colorMultiplier;
    }
  }
}
