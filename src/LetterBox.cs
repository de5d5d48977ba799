/*
 * Animates top and bottom letterbox bars between zero height and 150 units, and shows a
 * tap-to-skip widget once the bars are fully in. letterboxing and unLetterboxing store a
 * completion callback and call animateLetterbox. That method either finishes at once or starts a
 * coroutine that launches an iTween. iTween calls setLetterboxHeight by name on each update and
 * letterboxAnimateComplete at the end. Every change to appearing raises onLetterboxChanged.
 */
using GameGUI.Sorting;
using UnityEngine;
using UnityEngine.UI;

public class LetterBox : MonoBehaviour, IPrioritizedSorting
{
    private const float DefaultLetterboxSize = 150f;

    public Image top;
    public Image bottom;

    private System.Action _onLetterboxComplete;
    private System.Action _onUnletterboxComplete;

    private bool _appearing;
    private bool _showText;

    private GameGUI.TapToSkip _tapToSkipObj;
    private LazyInjection<GameGUI.IGUILoader> _guiLoader = new LazyInjection<GameGUI.IGUILoader>();

    public event System.Action onLetterboxChanged;

    public SortingPriority sorting { get { return SortingPriority.AlwaysTop; } }

    public bool appearing
    {
        get{ return _appearing; }
        private set 
        {
            _appearing = value;

            if (onLetterboxChanged != null)
            {
                onLetterboxChanged();
            }
        }
    }

    private float currentLetterboxHeight { get { return top.rectTransform.sizeDelta.y; } }

    public void letterboxing(float time, bool showText, System.Action onComplete = null)
    {
        _onLetterboxComplete = onComplete;
        _showText = showText;
        animateLetterbox(DefaultLetterboxSize, time);
    }

    public void unLetterboxing(float time, System.Action onComplete = null)
    {
        _onUnletterboxComplete = onComplete;
        animateLetterbox(0f, time);
        // The skip text is hidden as soon as the bars start to close, not when they finish.
        changeTextVisible(false);
    }

    public void setLetterboxValue(float value)
    {
        this.gameObject.SetActive(true);

        // The value scales the default height, so 0.5 gives 75. The text shows only at a value of
        // 1, and a value at or below zero leaves the object inactive.
        if (System.Math.Abs(value) > 0f)
            setLetterboxHeight(DefaultLetterboxSize * value);
        else
            setLetterboxHeight(0f);
        
        this.gameObject.SetActive(value > 0f);
        changeTextVisible(System.Math.Abs(value - 1f) < Mathf.Epsilon);   
    }

    private void animateLetterbox(float valueTo, float time)
    {
        this.gameObject.SetActive(true);
        // Stopping any running tween first keeps an earlier animation from overwriting the new
        // target.
        iTween.Stop(this.gameObject);

        var newAppearing = valueTo >= Mathf.Epsilon;

        // A request in the direction already reached is not tweened again. It completes at once
        // and runs the stored callback.
        if (newAppearing == appearing)
        {
            letterboxAnimateComplete();
            return;
        }

        appearing = newAppearing;

        // With zero time or an inactive hierarchy, the height jumps straight to the target and
        // completes.
        if (time > 0f && this.gameObject.activeInHierarchy)
        {
            StartCoroutine(playTween(valueTo, time));
        }
        else
        {
            setLetterboxHeight(valueTo);
            letterboxAnimateComplete();
        }
    }

    private System.Collections.IEnumerator playTween(float valueTo, float time)
    {
        // The coroutine waits two frames before reading the start height, then checks activity
        // again because the object can be disabled in between.
        yield return null;
        yield return null;

        if (time > 0f && gameObject.activeInHierarchy)
        {
            // onUpdate and onComplete name methods that iTween invokes by message, so the two
            // methods' names must stay as written. ignoreTimescale makes the tween run on real
            // time.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", currentLetterboxHeight,
                "to", valueTo,
                "time", time,
                "onUpdate", "setLetterboxHeight",
                "onComplete", "letterboxAnimateComplete",
                "ignoreTimescale", true));
        }
        else
        {
            setLetterboxHeight(valueTo);
            letterboxAnimateComplete();
        }
    }

    private void setLetterboxHeight(float newValue)
    {
        // Both bars always share one size, and the top bar's height serves as the current height.
        var size = top.rectTransform.sizeDelta;
        size.y = newValue;
        top.rectTransform.sizeDelta = size;
        bottom.rectTransform.sizeDelta = size;
    }

    /// <summary>
    /// Both callbacks are cleared before the completed one runs, so each callback runs at most once
    /// and one that the callback stores for a new request is kept.
    /// </summary>
    private void letterboxAnimateComplete()
    {
        // The object is deactivated only after closing completes.
        if (!appearing)
            this.gameObject.SetActive(false);
        
        var callback = appearing ? _onLetterboxComplete : _onUnletterboxComplete;
        _onLetterboxComplete = null;
        _onUnletterboxComplete = null;
        
        if (callback != null)
            callback();

        // The skip text appears only after opening completes and only when the request asked for
        // it.
        if (appearing && _showText)
        {
            changeTextVisible(true);
        }
    }

    private void changeTextVisible(bool visible)
    {
        // The widget is loaded on first use and cached for later calls.
        if(_tapToSkipObj == null)
        {
            _tapToSkipObj = _guiLoader.instance.loadWidget<GameGUI.TapToSkip>();
        }
        _tapToSkipObj.gameObject.SetActive(visible);
    }
}
