/*
 * Plays a damage popup that steps through a list of damage parts, then fades out and deactivates
 * itself. animateDamage writes the base or heal, crit and QTE amounts into the
 * inspector-configured counters, resets the labels and starts animateNextCounter. That method
 * walks the counters in array order and skips zero ones. Each part's animation calls
 * animateNextCounter again when it is done, through an iTween oncomplete for the base part or the
 * scheduler for the others, so only one part runs at a time. Once the list is exhausted, hide
 * raises onHideStart and fades the CanvasGroup.
 */
using System;
using Data.Battle;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DamageCounter : MonoBehaviour
{
    public event Action onHideStart;
    public Color damageColor;
    public Color healColor;
    public TextMeshProUGUI damageText;
    public TextMeshProUGUI qteText;
    public TextMeshProUGUI critText;
    public DamageCounterData[] counters;
    public float[] iconPosition;
    public float critTime;
    public float hideTime;
    public float counterDelay;
    Image _currentIcon;
    int _currentCounterId;
    float _currentDamage;
    int _iconCounter;
    float _defaultCritSize;

    CanvasGroup _canvas;
    /// <summary>
    /// Supplies the delayed hand-off to the next counter for crit and modifier parts; delays are
    /// given in milliseconds.
    /// </summary>
    LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();

    [System.Serializable]
    public class DamageCounterData
    {
        public DamageType dmgType;
        public Image icon;
        public int damageValue;
        public float animateTime;
    }

    void Awake()
    {
        // The popup starts hidden; show reactivates it when damage arrives.
        gameObject.SetActive(false);
        _canvas = GetComponent<CanvasGroup>();
        _defaultCritSize = critText.fontSize;
    }

    public void animateDamage(int baseDamage, int qte, int crit, float critMod, int heal)
    {
        // When both amounts are zero there is nothing to show, and the object is left as it is.
        if (baseDamage == 0 
            && heal == 0)
        {
            return;
        }
        show();
        // A nonzero heal switches the text colour and makes the Base counter show the heal amount
        // instead of the damage.
        damageText.color = (heal == 0 ? damageColor : healColor);
       
        for (int i = 0; i < counters.Length; i++)
        {
            
            // Counters of any type other than Base, Crit or QTE stay at zero, so
            // animateNextCounter skips them.
            counters[i].damageValue = 0;
            switch (counters[i].dmgType)
            {
                case DamageType.Base:
                    counters[i].damageValue = heal == 0 ? baseDamage : heal;
                    break;
                case DamageType.Crit:
                    counters[i].damageValue = crit;
                    break;
                case DamageType.QTE:
                    counters[i].damageValue = qte;
                    break;
            }
            if (counters[i].icon != null)
            {
                changeIconAlphaWithIcon(counters[i].icon, 0);
            }
        }
        damageText.transform.localScale = Vector3.one;
        _currentCounterId = 0;
        _currentDamage = 0;
        changeDamageText(0);
        changeAdditionalDamageText(0);
        _iconCounter = 0;
        // The multiplier label is filled now but stays hidden until a crit counter is animated;
        // critMod 1.5 shows "x1.5".
        critText.text = string.Format("x{0}", critMod.ToString());
        critText.gameObject.SetActive(false);
      
        animateNextCounter();
    }

    void show()
    {
        gameObject.SetActive(true);
        _canvas.alpha = 1;
    }

    void hide()
    {
        if (onHideStart != null)
        {
            onHideStart();
        }
        // iTween calls changeAlpha every frame and hideComplete at the end, looking them up by
        // method name, so those names must match. ignoretimescale keeps the fade independent of
        // Time.timeScale.
        iTween.ValueTo(gameObject, iTween.Hash("from", _canvas.alpha, "to",
            0, "time", hideTime, "onupdate", "changeAlpha", "oncomplete",
            "hideComplete", "ignoretimescale", true
            ));
    }

    void hideComplete()
    {
        // Stops any tweens still running on this object and its children before deactivating it.
        iTween.Stop(gameObject, true);
        gameObject.SetActive(false);
    }

    void animateNextCounter()
    {
        if (_currentCounterId >= counters.Length)
        {
            hide();
            return;
        }
        // The id is advanced before animating, so the call made when this part completes picks up
        // the next counter.
        DamageCounterData counterData = counters[_currentCounterId++];
        if (counterData.damageValue == 0)
        {
            // Zero-valued counters are skipped at once, recursing until a nonzero counter or the
            // end of the array is reached.
            animateNextCounter();
            return;
        }
        switch (counterData.dmgType)
        {
            case DamageType.Base:
                animateBaseDamage(counterData);
                break;
            case DamageType.Crit:
                animateCritDamage(counterData);
                break;
            default:
                animateModDamage(counterData);
                break;
        }

        _currentDamage = _currentDamage + counterData.damageValue;
    }

    void animateBaseDamage(DamageCounterData counterData)
    {
        // The number appears at once and the alpha tween raises it from 0.75 to 1. Completion of
        // the position tween starts the next counter.
        changeDamageText(counterData.damageValue);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.75f, "to", 1, "time",
            counterData.animateTime, "onupdate", "changeDamageAlpha", "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", new Vector3(0, -50, 0), "to", Vector3.zero, "time",
            counterData.animateTime, "onupdate", "changeTextAnchoredPosition", "oncomplete",
            "animateNextCounter", "ignoretimescale", true));

    }

    void animateModDamage(DamageCounterData counterData)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", counterData.damageValue, "time",
            counterData.animateTime, "onupdate", "changeAdditionalDamageText", "ignoretimescale", true));
        iTween.PunchScale(damageText.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0.5f),
            "time", counterData.animateTime, "ignoretimescale", true));
        // The next counter starts after the count-up plus counterDelay; animateTime 0.5 s and
        // counterDelay 0.25 s give 750 ms.
        _scheduler.instance.schedule(((int)((counterData.animateTime + counterDelay) * 1000)), c =>
        {
            animateNextCounter();
        });

    }

    void animateCritDamage(DamageCounterData counterData)
    {
        critText.gameObject.SetActive(true);
        changeCritSize(5);
        // The crit label grows from size 5 to its default over the first half of animateTime, then
        // animateCritFinish shrinks it to 75% of the default over the second half.
        iTween.ValueTo(gameObject, iTween.Hash("from", 5, "to", _defaultCritSize, "time",
            counterData.animateTime / 2, "easetype", iTween.EaseType.easeInCubic, "onupdate", "changeCritSize",
            "oncomplete", "animateCritFinish", "oncompleteparams", counterData, "ignoretimescale", true));
        // The next counter starts after critTime, independent of how long the size animation
        // takes.
        _scheduler.instance.schedule((int)(critTime * 1000.0f), new Action<object>((obj) =>
        {
            animateNextCounter();
        }));
    }

    void animateCritFinish(object data)
    {
        DamageCounterData counterData = (DamageCounterData)data;
        iTween.ValueTo(gameObject, iTween.Hash("from", critText.fontSize, "to", _defaultCritSize * 0.75f, "time",
            counterData.animateTime / 2, "easetype", iTween.EaseType.easeOutCubic, "onupdate", "changeCritSize",
            "ignoretimescale", true));
    }

    void changeIconAlphaWithIcon(Image icon, float newValue)
    {
    }

    void changeIconAlpha(float newValue)
    {
    }

    void changeDamageText(int newDamageText)
    {
        damageText.text = newDamageText.ToString();
    }

    void changeAdditionalDamageText(int newDamageText)
    {
        // Zero clears the label so that no "+0" is shown.
        if (newDamageText == 0)
        {
            qteText.text = string.Empty;
        }
        else
        {
            qteText.text = string.Format("+{0}", newDamageText.ToString());
        }
    }

    void changeDamageAlpha(float newAlpha)
    {
        Color tempColor = damageText.color;
        tempColor.a = newAlpha;
        damageText.color = tempColor;
    }

    void changeIconAnchoredPosition(Vector3 newValue)
    {
    }

    void changeTextAnchoredPosition(Vector3 newValue)
    {

    }

    void changeAlpha(float newValue)
    {
        _canvas.alpha = newValue;
    }

    void changeCritSize(int newValue)
    {
        critText.fontSize = newValue;
    }

    [ContextMenu("test")]
    void testAnimate()
    {
        gameObject.SetActive(true);
        for (int i = 0; i < counters.Length; i++)
        {
            if (counters[i].icon != null)
            {
                changeIconAlphaWithIcon(counters[i].icon, 0);
            }
        }
        damageText.transform.localScale = Vector3.one;
        _currentCounterId = 0;
        _currentDamage = 0;
        changeDamageText(0);
        changeAlpha(1);
        _iconCounter = 0;
        critText.gameObject.SetActive(false);
        animateNextCounter();
    }
}
