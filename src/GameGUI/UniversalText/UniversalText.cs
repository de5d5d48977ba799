/*
 * Extension methods that read or set the text and color of either a legacy UI Text or a
 * TextMeshProUGUI through one Component reference. For any other component, the setters do nothing
 * and the getter returns null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.UniversalText
{
  public static class UniversalText
  {
    public static void color(this Component text, Color value)
    {
      var uiText = text as Text;
      if (uiText != null) { uiText.color = value; return; }

      var tmpText = text as TextMeshProUGUI;
      if (tmpText != null) { tmpText.color = value; return; }
    }

    public static string text(this Component text)
    {
      var uiText = text as Text;
      if (uiText != null) { return uiText.text; }

      var tmpText = text as TextMeshProUGUI;
      if (tmpText != null) { return tmpText.text; }

      return null;
    }

    public static void text(this Component text, string value)
    {
      var uiText = text as Text;
      if (uiText != null) { uiText.text = value; return; }

      var tmpText = text as TextMeshProUGUI;
      if (tmpText != null) { tmpText.text = value; return; }
    }
  }
}
