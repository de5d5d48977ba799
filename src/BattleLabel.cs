/*
 * Shows a localized text label that pops in and then disappears through a chain of iTween value
 * tweens. show grows the font from 10 to maxSize, and its completion calls wait. wait eases the
 * font back to size, then calls hide, which fades alpha to zero before showComplete deactivates
 * the object. iTween calls every step and per-frame setter by its method name, so renaming wait,
 * hide, showComplete, changeSize or changeAlpha breaks the chain. Outside play mode no tween runs
 * and the label stays at size.
 */
using TMPro;
using UnityEngine;

public class BattleLabel : MonoBehaviour
{
  public int maxSize;
  public int size;
  public float showTime;
  public float waitTime;
  public float hideTime;

  private float _editorShowTime;

  private TextMeshProUGUI _text;

  private readonly LazyInjection<Data.ILocalization> _local = new LazyInjection<Data.ILocalization>();

  private TextMeshProUGUI text
  {
    get
    {
      if (_text == null)
      {
        _text = GetComponent<TextMeshProUGUI>();
      }
      return _text;
    }
  }

  public RectTransform rectTransform
  {
    get { return text.rectTransform; }
  }

  protected virtual void OnDisable() {}

  public void show(string key)
  {
    gameObject.SetActive(true);

    if (Application.isPlaying)
      changeSize(10);
    else
      changeSize(size);

    // Alpha is reset to 1 because a previous hide leaves the text fully transparent.
    changeAlpha(1f);
    text.text = _local.instance.localizedOrKey(key);

    if (Application.isPlaying)
      iTween.ValueTo(gameObject, iTween.Hash("from", 10, "to", maxSize, "time", showTime, "easetype", iTween.EaseType.easeInCubic, "onupdate", "changeSize", "oncomplete", "wait", "ignoretimescale", true));
  }

  public void wait()
  {
    iTween.ValueTo(gameObject, iTween.Hash("from", text.fontSize, "to", size, "time", waitTime, "onupdate", "changeSize", "oncomplete", "hide", "ignoretimescale", true));
  }

  public void hide()
  {
    iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", hideTime, "onupdate", "changeAlpha", "oncomplete", "showComplete", "ignoretimescale", true));
  }

  private void showComplete()
  {
    gameObject.SetActive(false);
  }

  private void changeSize(int size)
  {
    text.fontSize = size;
  }

  private void changeAlpha(float alpha)
  {
    var color = text.color;
    color.a = alpha;
    text.color = color;
  }

  protected virtual void OnEditorUpdate()
  {
    // Outside play mode this hides the label once real time passes two seconds beyond
    // _editorShowTime.
    if (Time.realtimeSinceStartup > _editorShowTime + 2f)
      showComplete();
  }

  [ContextMenu("test")]
  private void test()
  {
    show("hero/ability/strong_attack/name");
  }
}
