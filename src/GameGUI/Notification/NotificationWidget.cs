/*
 * Badge widget that re-parents itself centred under a target and shows a text value in two Text
 * fields. "!" gets a larger font, and a frame after each update the background is widened to its
 * LayoutElement's minimum width.
 */
namespace GameGUI.Notification
{
  using System.Collections;
  using Common;
  using Core;
  using UnityEngine;
  using UnityEngine.UI;

  public class NotificationWidget : GUIView
  {
    private const int ExclamationSize = 45;

    public Text maintext;
    public Text text;
    public Image bkg;

    public void show(Transform target)
    {
      transform.localScale = target.localScale;
      transform.SetParent(target);
      transform.localScale = Vector3.one;

      var rectTransform = GetComponent<RectTransform>();
      rectTransform.localPosition = Vector3.zero;
      rectTransform.anchorMin = rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
      rectTransform.anchoredPosition = Vector2.zero;
      rectTransform.localRotation = Quaternion.Euler(0, 0, 0);

      show();
    }

    public void update(string value)
    {
      text.text = value;
      maintext.text = value;

      // Only "!" sets the font size; other values keep the current size.
      if (value.CompareTo("!") == 0)
      {
        text.fontSize = ExclamationSize;
        maintext.fontSize = ExclamationSize;
      }

      var threadHelper = TheGame.ioc.getClass<IHomeThreadHelper>();
      threadHelper.executeCoroutine(updateBackgroundSize());
    }

    private IEnumerator updateBackgroundSize()
    {
      // Waits one frame so layout has given the background its new width before it is compared.
      yield return null;
      if (bkg == null || bkg.rectTransform == null) { yield break; }

      var bkgLayoutElement = bkg.GetComponent<LayoutElement>();
      // Widens only when the current width is below the minimum; wider backgrounds are left alone.
      if (bkgLayoutElement == null ||
           bkgLayoutElement.minWidth <= bkg.rectTransform.rect.width) { yield break; }
      GUIUtils.setWidth(bkg.rectTransform, bkgLayoutElement.minWidth);
    }
  }
}
