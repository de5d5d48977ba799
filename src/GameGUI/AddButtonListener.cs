/*
 * Forwards clicks of a given Button to a callback: init subscribes, and OnDestroy unsubscribes
 * only while that button still exists, so the button stops calling into this destroyed component.
 */
namespace GameGUI
{
  using System;
  using UnityEngine;
  using UnityEngine.UI;

  public class AddButtonListener : MonoBehaviour
  {
    private Button _underButton;
    private Action _onUnderButtonClicked;

    public void init(Button underButton, Action onUnderButtonClicked)
    {
      _underButton = underButton;
      _onUnderButtonClicked = onUnderButtonClicked;
      _underButton.onClick.AddListener(underButtonClicked);
    }

    void OnDestroy()
    {
      if (_underButton)
      {
        _underButton.onClick.RemoveListener(underButtonClicked);
      }
    }

    private void underButtonClicked()
    {
      _onUnderButtonClicked();
    }
  }
}
