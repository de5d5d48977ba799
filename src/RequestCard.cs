/*
 * Hero portrait used as a card in the hero request carousel. Init binds a PlayerHero, works out
 * how much experience the hero still needs, adds an experience overlay once, and wires one click
 * listener. That listener hands the card to the callback given in SetEnvironment.
 */
using System;
using Common;
using Data;
using Data.GameObjects;
using GameGUI;
using GameGUI.Widgets;
using UnityEngine;
using Platform;
using UnityEngine.UI;

public class RequestCard : HeroPortrait, ICarouselItem<PlayerHero>, IDisposable
{
    #region FIELDS

    [NonSerialized] 
    private string _id;
    private ICarouselItem<PlayerHero> _carouselItemImplementation;

    public Action<RequestCard> onRequestCardClick;
    private int                _expDiff;
    private HeroPortraitExperience _portraitExperiencePrefab;
    private UnityEngine.Events.UnityAction _onClickListener;

    #endregion

    #region PROPERTIES

    public string id
    {
        get { return _id; }
    }

    public int expDiff
    {
        get { return _expDiff; }
    }

    public PlayerHero Data { get; set; }
    public RectTransform Rect
    {
        get { return transform as RectTransform; }
    }

    #endregion


    public void SetEnvironment(Action<RequestCard> onRequestCard)
    {
        onRequestCardClick = onRequestCard;
    }

    public void Clear()
    {
    }

    public void Dispose()
    {
    }


    public void Awake()
    {
        // The overlay prefab is fetched once per card and reused by every Init.
        if (_portraitExperiencePrefab == null)
        {
            _portraitExperiencePrefab = HeroPortraitExperience.prefab();
        }
    }

    public void Init(PlayerHero hero)
    {
                
        Data = hero;
        _id = hero.id;

        // Experience still missing for the next level: ExpToLevelUp 100 and exp 70 give 30.
        // RequestHeroWindow shows this number.
        _expDiff = hero.goHero.ExpToLevelUp - hero.exp;

      
        // The overlay is added only when no HeroPortraitExperience child exists, so a repeated
        // Init does not stack overlays.
        if (SceneUtils.findChild<HeroPortraitExperience>(gameObject) == null)
        {
            HeroPortraitExperience portraitExperience = _portraitExperiencePrefab.dupe().init(this);
        }
        
        
            HeroPortraitInitializingExtension.initFrom(this, Data);
        toggleGear(false);

        if (hero.status == GOHeroStatus.on_duty || hero.status == GOHeroStatus.recovery)
        {
            colorize(Color.white, 1f);
        }


        // The click listener is added only once, so a card initialised twice still calls
        // onRequestCardClick once per click.
        if (_onClickListener == null)
        {
            _onClickListener = () => { onRequestCardClick(this); };
            GetComponent<ButtonExtended>().onClick.AddListener(_onClickListener);
        }

    }
}
