/*
 * Dialog for choosing a hero to request from the clan. writeRequestList fills a vertical carousel
 * with RequestCards made by Create, and each card reports its click to OnRequest. OnRequest opens
 * a confirmation panel with the hero's portrait and the experience still needed, and its apply
 * button raises onRequestHeroCLick with the hero id.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.GameObjects;
using GameGUI.Carousel;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Chat
{
    public class RequestHeroWindow : GUIDialog, ICarouselFactory<PlayerHero>
    {
        #region FIELDS
        
        private const string RequestLoc = "clans/hero_request_window/message";
    
        [SerializeField] private GameObject _requestCard;
        [SerializeField] private GameObject _subRequest;
        
        [SerializeField] private TextMeshProUGUI _countToRequest;
        [SerializeField] private Image _card;
        [SerializeField] private Button _applyRequest;
        [SerializeField] private Button _cancelRequest;
        
        public Carousel.CarouselVerticalScroller _scrollRect;
        
        private Carousel<PlayerHero> _carousel;

        public Action<string>         onRequestHeroCLick;
        protected LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

        #endregion

        #region BEHAVIOUR

        public ICarouselItem<PlayerHero> Create(RectTransform parent)
        {
            RequestCard requestCard = _requestCard.InstantiateInParent<RequestCard>(parent, false);
            requestCard.SetEnvironment(OnRequest);
            
            return requestCard;
        }
        #endregion

        #region METHODS
        
        public void writeRequestList(List<PlayerHero> heroes)
        {
        
            // A new carousel is built on every call, with this window as its item factory, and the
            // scroller is reset before the heroes are bound.
            _carousel = new Carousel<PlayerHero>(_scrollRect, this, null);
            _carousel.ResetScroller();

            _carousel.Init(heroes);
            
            // The confirmation panel stays hidden until a card is clicked.
            _subRequest.SetActive(false);
        }

        private void OnRequest(RequestCard card)
        {
            _subRequest.SetActive(true);

            _card.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "HeroesPortraits", card.id);
            // The text from localizedOrKey is used as a format string with expDiff as argument
            // {0}; for a card with expDiff 30, a '{0}' placeholder becomes '30'.
            _countToRequest.text = string.Format(_localization.instance.localizedOrKey(RequestLoc), card.expDiff.ToString());

            // Old listeners are removed so that apply and cancel act only for the card clicked
            // last.
            _applyRequest.onClick.RemoveAllListeners();
            _cancelRequest.onClick.RemoveAllListeners();

            _applyRequest.onClick.AddListener(() =>
            {
                onRequestHeroCLick(card.id);
            });

            _cancelRequest.onClick.AddListener(()=>
            {
                _subRequest.SetActive(false);
            });
        }
        
    }
        #endregion
}
