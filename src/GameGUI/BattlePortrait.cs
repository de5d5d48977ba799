/*
 * Drives one hero portrait in the battle UI. Health is a float on a per-portrait copy of the
 * portrait material, written directly or tweened by iTween. Buff and debuff icons are clones of
 * template transforms. The special ability icon, movement, scaling and active state are driven
 * through Animator parameters, which double as state that some properties read back. Shakes and
 * wiggles run as iTween tweens on the inner portrait object. After death, the destruction
 * animation waits until the damage text starts hiding, and events tell listeners about clicks,
 * destruction and changes to the active and special states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
  public class BattlePortrait : ImageWidget
  {
    [Serializable]
    public class BattlePortraitEffects
    {
      public ParticleSystem specialIcon;
      public ParticleSystem portraitExplosion;
    }
    private const string WiggleName = "wiggle";

    public event Action onButtonClick;
    public event Action<BattlePortrait> onAnimateDestroy;
    public event Action<BattlePortrait, bool> onSetIsPortraitActive;
    public event Action<BattlePortrait, bool> onSetSpecialActive;

    public GameObject portrait;
    public Image portraitImage;
    public Transform buffIcon;
    public Transform debuffIcon;
    public Vector3 buffsOffset;
    public Animation healthAnim;
    public Color playerFrameColor;
    public Color enemyFrameColor;
    public CanvasGroup canvasGroup;
    public RectTransform damageGroup;
    public BattlePortraitText damageText;
    public int damageSize;
    public HorizontalLayoutGroup textLayoutGroup;
    public Vector3 startDamageTextPosition;
    public Vector3 endDamageTextPosition;
    public Vector2 normalShakeAmount;
    public float normalShakeTime;
    public float wiggleAmount;
    public Vector2 critShakeAmount;
    public float critShakeTime;
    public Image activeSpecialIcon;
    public Image specialIcon;
    public BattlePortraitEffects effects;
    public TextMeshProUGUI specialName;
    public TextMeshProUGUI specialDescription;
    public Transform deathAnim;
    public Image[] enhancementImages;
    public Sprite[] enhanceSprites;
    public BattlePortraitText portraitText;
    public float portraitWidth;
    public float firstPortraitWidth;
    public float indent;

    public Image hateImage;
    public Image rarityImage;
    public Text levelText;

    [HideInInspector] public int heroId;

    private bool _isHated;
    private bool _isPortraitActive;
    private bool _isPlayer;
    private float _minHealth;
    private float _maxHealth;
    private ParticleSystem _specialAbilityParticle;
    private ParticleSystem _selectorParticle;
    private Animator _animator;
    private TransactionAnimatorHelper _transactAnimatorHelper;
    private RectTransform _rectTransform;
    private Material _heroPortraitMaterial;
    private string _imageName;

    private readonly LazyInjection<IParticlePlayer> _particlePlayer = new LazyInjection<IParticlePlayer>();
    private List<Transform> buffIcons = new List<Transform>();
    private List<Transform> debuffIcons = new List<Transform>();

    /// <summary>
    /// Horizontal distance that adds 1 to the Transact animation speed in animateTranslate; a move
    /// of 894 units at the default plays at speed 2.
    /// </summary>
    public float transationSpeed = 894;

    public bool isHated
    {
      get { return _isHated; }
    }

    public bool isDestroyed { get; private set; }

    public bool isPortraitActive
    {
      get { return _isPortraitActive; }
      set
      {
        _isPortraitActive = value;

        if (onSetIsPortraitActive != null)
          onSetIsPortraitActive(this, value);
      }
    }

    /// <summary>
    /// The Animator bool set by setSpecialActive is the only store of this state.
    /// </summary>
    public bool isSpecialActive
    {
      get { return _animator.GetBool("SetSpecialActive"); }
    }

    /// <summary>
    /// Follows the FirstPortrait bool that animateScale sets, so the width switches as soon as that
    /// call is made.
    /// </summary>
    public float getPortraitWidth
    {
      get { return _animator.GetBool("FirstPortrait") ? firstPortraitWidth : portraitWidth; }
    }

    public float getIndent
    {
      get { return isPortraitActive ? indent : 0; }
    }

    /// <summary>
    /// Text is pushed aside by 200 while the special icon is shown but not yet activated; otherwise
    /// no offset.
    /// </summary>
    public float currentTextOffset
    {
      get { return _animator.GetBool("ShowSpecial") && !isSpecialActive ? 200 : 0; }
    }

    public bool isPlayer
    {
      get { return _isPlayer; }
    }

    private RectTransform rectTransform
    {
      get
      {
        if (_rectTransform == null)
        {
          _rectTransform = GetComponent<RectTransform>();
        }
        return _rectTransform;
      }
    }
    
    /// <summary>
    /// On first access the shared material is copied and assigned back to the image, so later
    /// health and saturation writes affect only this portrait.
    /// </summary>
    private Material heroPortraitMaterial
    {
      get
      {
        if (_heroPortraitMaterial == null)
        {
          var heroMaterial = new Material(portraitImage.material);
          portraitImage.material = heroMaterial;
          _heroPortraitMaterial = heroMaterial;
        }
        return _heroPortraitMaterial;
      }
    }

    protected override string spritesFolder { get { return "HeroesPortraits"; } }
    protected override string imageGOName { get { return "HeroPortrait"; } }

    /// <summary>
    /// Caches the Animator and TransactionAnimatorHelper that most members use, so those members
    /// need Awake to have run first.
    /// </summary>
    protected override void Awake()
    {
      _animator = GetComponent<Animator>();
      _transactAnimatorHelper = GetComponent<TransactionAnimatorHelper>();
      hateImage.enabled = false;
    }

    public override string imageName
    {
      get
      {
        return _imageName;
      }
      // If no sprite is found, nothing changes and the previous name is kept. Otherwise the
      // texture is also copied onto every MeshRenderer under deathAnim, inactive ones included, so
      // the death animation shows the same face.
      set
      {
        var sprite = getSprite(value);
        if(sprite != null)
        {
          var renderers = deathAnim.GetComponentsInChildren<MeshRenderer>(true);
          for (var i = 0; i < renderers.Length; i++)
          {
            renderers[i].material.mainTexture = sprite.texture;
          }
          portraitImage.sprite = sprite;
          _imageName = value;
        }
      }
    }

    /// <summary>
    /// Clicks are ignored while the portrait is inactive, and death clears the handler entirely.
    /// </summary>
    public void buttonClick()
    {
      if (isPortraitActive && onButtonClick != null)
        onButtonClick();
    }

    /// <summary>
    /// The bar stores the lost fraction of health, so 0 here means a full bar.
    /// </summary>
    public void setMaxHealth(float amount)
    {
      _maxHealth = amount;
      setHealthValue(0);
    }

    public void setHeroId(int id)
    {
      heroId = id;
    }

    public void animateSpecialIcon()
    {
      _specialAbilityParticle = _particlePlayer.instance.playUIParticle(effects.specialIcon.gameObject, activeSpecialIcon.rectTransform, true);
    }

    public void stopAnimateSpecialIcon()
    {
      if (_specialAbilityParticle != null)
      {
        _particlePlayer.instance.destroyParticle(_specialAbilityParticle);
      }
    }

    public void toggleTacticVisible(bool isVisible)
    {
      _animator.SetBool("TacticShowed", isVisible);
    }

    /// <summary>
    /// The value is the fraction of health lost; with _maxHealth 200 and newValue 50 it is 0.75.
    /// _maxHealth must be set by setMaxHealth first.
    /// </summary>
    public void updateHealthBar(float newValue, float time)
    {
      var val = (_maxHealth - newValue) / _maxHealth;
      if(time > 0)
      {
        // Tweens from the current shader value and plays the health animation only if it is not
        // already playing; a time of zero or less jumps straight to the value.
        iTween.ValueTo(gameObject, iTween.Hash("from", getHealthValue(), "to", val, "time", time, "easetype", iTween.EaseType.easeOutCirc, "onupdate", "setHealthValue", "ignoretimescale", true));
        if(!healthAnim.isPlaying)
        {
          healthAnim.Play();
        }
      }
      else
      {
        setHealthValue(val);
      }
    }

    /// <summary>
    /// Does not destroy at once. The explosion is deferred until the damage text begins hiding,
    /// while the special icon, buff and debuff icons and click handler are cleared right away.
    /// </summary>
    public void death(bool isDestroy)
    {
      damageText.onHideStart += destroyPortrait;
      changeSpecialIconVisible(false);
      changeBuffsCount(0);
      changeDebuffsCount(0);
      onButtonClick = null;
    }

    /// <summary>
    /// Anchors and pivot are set to the same point, so xOffset is measured from that anchor and the
    /// layout aligns its children by textAnchor.
    /// </summary>
    public void setDamagePosition(Vector2 anchor, float xOffset, TextAnchor textAnchor)
    {
      var rectTransform = textLayoutGroup.GetComponent<RectTransform>();
      rectTransform.anchorMin = anchor;
      rectTransform.anchorMax = anchor;
      rectTransform.pivot = anchor;

      rectTransform.anchoredPosition = new Vector2(xOffset, 0);
      textLayoutGroup.childAlignment = textAnchor;
    }

    public void setHealthValue(float newValue)
    {
      // 0 and 1 pass unchanged, and anything else is clamped into 0.05–0.95, so 0.01 becomes 0.05
      // and 0.99 becomes 0.95.
      heroPortraitMaterial.SetFloat(ShaderCachedProperties._HPAmount, newValue == 0 || newValue == 1 ? newValue : Mathf.Clamp(newValue, 0.05f, 0.95f));
    }

    public float getHealthValue()
    {
      return heroPortraitMaterial.GetFloat(ShaderCachedProperties._HPAmount);
    }

    public void setSide(bool isPlayer)
    {
      _isPlayer = isPlayer;
      // Writes to whatever material the image holds at that moment; after heroPortraitMaterial has
      // been accessed, that is the per-portrait copy.
      portraitImage.material.SetColor(ShaderCachedProperties._SideColor, isPlayer ? playerFrameColor : enemyFrameColor);
    }

    public void setSpecialIcon(Sprite specialSprite)
    {
      activeSpecialIcon.sprite = specialSprite;
      specialIcon.sprite = specialSprite;
    }

    public void changeBuffsCount(int buffsCount)
    {
      changeIconsCount(buffsCount, buffIcon, buffIcons, "ShowBuff");
    }

    public void changeDebuffsCount(int debuffsCount)
    {
      changeIconsCount(debuffsCount, debuffIcon, debuffIcons, "ShowDebuff");
    }

    /// <summary>
    /// Growing clones the template under its parent, placing clone k at buffsOffset times k and
    /// moving it to first sibling so newer icons draw behind older ones; going from 1 to 3 adds
    /// clones at offsets 1 and 2. Shrinking destroys from the end. The template itself is never in
    /// the list.
    /// </summary>
    private void changeIconsCount(int newCount, Transform icon, List<Transform> icons, string animationName)
    {
      if (newCount > icons.Count)
      {
        var addCount = newCount - icons.Count;
        for (var i = 0; i < addCount; i++)
        {
          var index = icons.Count;
          var tr = Instantiate(icon);

          tr.SetParent(icon.parent);
          tr.transform.localPosition = new Vector3(buffsOffset.x * index, buffsOffset.y * index, buffsOffset.z * index);
          tr.transform.localScale = Vector3.one;
          tr.transform.localRotation = Quaternion.identity;
          tr.gameObject.SetActive(true);
          tr.SetAsFirstSibling();
          icons.Add(tr);
        }
      }
      else
      {
        var removeCount = icons.Count - newCount;
        for (var i = 0; i < removeCount; i++)
        {
          var removeIndex = icons.Count - 1;
          Destroy(icons[removeIndex].gameObject);
          icons.RemoveAt(removeIndex);
        }
      }
      _animator.SetBool(animationName, newCount > 0);
    }

    public void changeSpecialIconVisible(bool isVisible)
    {
      // Hiding an icon that is already inactive does nothing. Showing also activates the icon
      // object and restores saturation, while hiding only clears the Animator bool.
      if(!isVisible && !activeSpecialIcon.gameObject.activeSelf)
        return;

      if(isVisible)
      {
        activeSpecialIcon.gameObject.SetActive(true);
        saturate();
      }
      _animator.SetBool("ShowSpecial", isVisible);
    }

    public void setSpecialActive(bool isActive)
    {
      // The bool keeps the state for isSpecialActive, and the trigger fires only on activation.
      _animator.SetBool("SetSpecialActive", isActive);
      if(isActive)
      {
        _animator.SetTrigger("SpecialActive");
      }
      if (onSetSpecialActive != null)
      {
        onSetSpecialActive.Invoke(this, isActive);
      }
    }

    /// <summary>
    /// The previous target becomes the start point and the new one is stored in the helper before
    /// the Transact trigger fires. Moving from x 100 to x 994 gives speed 1 + 894/894 = 2, so
    /// longer moves play faster.
    /// </summary>
    public void animateTranslate(float xPos, float yPos)
    {
      var toPosition = new Vector2(xPos, yPos);
      var fromPosition = _transactAnimatorHelper.newPosition;
      _transactAnimatorHelper.newPosition = toPosition;
      _animator.SetFloat("AnimationSpeed", 1 + (Mathf.Abs(fromPosition.x - toPosition.x) / transationSpeed));
      _animator.SetTrigger("Transact");
    }

    public void animateScale(bool upsize)
    {
      _animator.SetBool("FirstPortrait", upsize);
    }

    /// <summary>
    /// Stores the target and fires Teleport without touching AnimationSpeed.
    /// </summary>
    public void animateTeleport(float xPos, float yPos)
    {
      var toPosition = new Vector2(xPos, yPos);
      _transactAnimatorHelper.newPosition = toPosition;
      _animator.SetTrigger("Teleport");
    }

    private void destroyPortrait()
    {
      _animator.SetTrigger("Destroy");
      // A fresh copy of the explosion prefab is played each time.
      _particlePlayer.instance.playParticle(Instantiate(effects.portraitExplosion), transform);
      stopAnimateSpecialIcon();
      // isDestroyed is set before onAnimateDestroy fires, so listeners already see it as true.
      isDestroyed = true;
      if (onAnimateDestroy != null)
      {
        onAnimateDestroy(this);
      }
    }

    public void shake(bool isCrit)
    {
      // The Vector2 amount is widened to a Vector3 with z of 0, and crits use their own amount and
      // duration.
      iTween.ShakePosition(portrait, iTween.Hash("amount", (Vector3)(isCrit ? critShakeAmount : normalShakeAmount), "time", isCrit ? critShakeTime : normalShakeTime, "islocal", true, "ignoretimescale", true));
    }

    public void startWiggle()
    {
      StartCoroutine(waitAndWiggle());
    }

    /// <summary>
    /// Stops any running wiggle, waits one frame, then starts a looping rotation shake under the
    /// same name, which runs until stopWiggle.
    /// </summary>
    private IEnumerator waitAndWiggle()
    {
      iTween.StopByName(portrait, WiggleName);
      yield return null;
      iTween.ShakeRotation(portrait, iTween.Hash("name", WiggleName, "z", wiggleAmount, "looptype", iTween.LoopType.loop, "islocal", true, "ignoretimescale", true));
    }

    public void stopWiggle()
    {
      iTween.StopByName(portrait, WiggleName);
      // The rotation is zeroed because a stopped rotation shake can leave the portrait tilted.
      portrait.transform.localEulerAngles = Vector3.zero;
    }

    public void desaturate()
    {    
    }

    public void saturate()
    {
      heroPortraitMaterial.SetFloat(ShaderCachedProperties._Saturation, 1);
    }

    public void showSpecialName(string specialNameText, string specialDescriptionText)
    {
      portraitText.showSpecial(specialNameText, specialDescriptionText, true, currentTextOffset);
    }

    public void hideSpecialName()
    {
      portraitText.showSpecialEnd();
    }

    public void toggleSelectorParticle(bool isEnable, bool isHate = false)
    {
      // Sets the hate state on the inner portrait's own Animator. The wiggle runs only when the
      // portrait is both hated and enabled, and in every other case it stops.
      _isHated = isHate;
      hateImage.enabled = isHate;
      portrait.GetComponent<Animator>().SetBool("IsHate", isHate);
      if (isHate && isEnable)
      {
        startWiggle();
      }
      else
      {
        stopWiggle();
      }
    }

    public void toggleActive(bool isActive)
    {
      _animator.SetBool("Active", isActive);
    }

    public void toggleActiveSelector(bool isActive)
    {
      _animator.SetBool("ActiveSelector", isActive);
    }

    public void setEnhancement(int enhanceLevel, GOHeroRarity rarity)
    {
      // The first enhanceLevel images are shown; with level 2 and five images, only 0 and 1 are
      // visible. The sprite is picked by the rarity's enum value and only when the level is above
      // 0.
      for (int i = 0; i < enhancementImages.Length; i++)
      {
        enhancementImages[i].gameObject.SetActive(i < enhanceLevel);
        if (enhanceLevel > 0)
        {
          enhancementImages[i].sprite = enhanceSprites[(int)rarity];
        }
      }
    }

    public void setRarity(GOHeroRarity rarity)
    {
      // A new material is made on every call, so these colors stay on this portrait.
      var material = new Material(rarityImage.material);
      var rarityColors = GUIConstant.settings.rarityColors(rarity);
      material.SetColor(ShaderCachedProperties._ShieldColor, rarityColors.experienceBarFillColor);
      material.SetColor(ShaderCachedProperties._EncounterColor, rarityColors.levelBorder);
      rarityImage.material = material;
    }

    public void setLevel(int level)
    {
      levelText.text = level.ToString();
    }

    public void showState(string stateName, bool isPoisonOrStun)
    {
      portraitText.showState(stateName, isPoisonOrStun, currentTextOffset);
    }
    
    /// <summary>
    /// Editor context-menu entry that runs the destruction directly, without death.
    /// </summary>
    [ContextMenu("Destroy")]
    private void destroyBattlePortrait()
    {
      destroyPortrait();
    }
  }
}
