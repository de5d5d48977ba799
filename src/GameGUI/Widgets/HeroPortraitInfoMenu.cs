/*
 * Provides a small popup with an info button that appears over a hero portrait on a single click
 * and opens HeroInfoScreen for that portrait's hero. load creates one hidden instance under a
 * portrait and installs the onInfo handler. append subscribes a portrait so that clicking it moves
 * the shared instance onto itself through show and init. The popup hides when its button is
 * pressed or when the left mouse button goes down outside its rect.
 */
namespace GameGUI.Widgets
{
    using System;
    using System.Collections.Generic;
    using Data.GameObjects;
    using Platform;
    using UnityEngine;
    using UnityEngine.UI;
    using Windows.HeroCollection;

    public class HeroPortraitInfoMenu : MonoBehaviour
    {
        /// <summary>
        /// Installed by load; the info button passes null, and that handler does not use its
        /// argument.
        /// </summary>
        public Action<string> onInfo;
        [SerializeField]
        protected Button _infoButton;

        public HeroPortrait portrait { get; protected set; }

        #region MonoBehaviour

        private void Awake()
        {
            _infoButton.onClick.AddListener(() =>
            {
                onInfo(null);
                hide();
            });

            // The info button gets the shared background and content color blocks.
            initTransitionColor(new[] { _infoButton.gameObject });
        }

        private void Update()
        {
            // Checks only on the frame the left button goes down; a press outside this widget's
            // rect closes the popup.
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            var clickedOutside = !GUIUtils.isPointerOver(GetComponent<RectTransform>());
            if (clickedOutside)
            {
                hide();
            }
        }

        #endregion

        public static void append(HeroPortrait target, HeroPortraitInfoMenu reference)
        {
            // Several portraits can share one menu; each click moves it onto the clicked portrait.
            target.GetComponent<ButtonExtended>().onClickSingle += () => { reference.show(target); };
        }

        public static HeroPortraitInfoMenu load(HeroPortrait target, Func<bool> convertFromGOHeroesToPlayerHeroes = null)
        {
            var result = TheGame.ioc.getClass<IGUILoader>(false).loadWidget<HeroPortraitInfoMenu>(target.transform, false);
            result.gameObject.SetActive(false);

            // Runs when the info button is pressed and uses the portrait the menu is attached to
            // at that moment, not the one passed to load.
            result.onInfo += x =>
            {
                var cachedPortraitTo = result.portrait;
                var itemsListView = cachedPortraitTo.GetComponentInParent<GameGUI.ListView.ItemsListView>();

                // The optional callback decides at click time whether the list view's GOHero
                // entries must first be turned into the player's own PlayerHero objects.
                bool doConvertFromGOHeroesToPlayerHeroes = convertFromGOHeroesToPlayerHeroes != null && convertFromGOHeroesToPlayerHeroes();
                if(doConvertFromGOHeroesToPlayerHeroes)
                {
                    var playerHeroes = TheGame.ioc.getClass<IHeroCollectionModel>(false).heroes;
                    // Prefers the comparison hero over the hero; its HeroName is matched against
                    // PlayerHero.id.
                    string selectedHeroId = ((GOHero)(cachedPortraitTo.heroTo ?? cachedPortraitTo.hero)).HeroName;
                    PlayerHero selectedItemPlayerHero = playerHeroes.Find(playerHero => playerHero.id == selectedHeroId);
                    List<GOHero> goHeroList = itemsListView.viewModel.currentList as List<GOHero>;
                    // Stops without opening the screen when the selected hero is not among the
                    // player's heroes or the list is not a List<GOHero>.
                    if(selectedItemPlayerHero == null || goHeroList == null)
                    {
                        Debug.LogError("portraitHero == null || goHeroList == null");
                        return;
                    }
                    // Each GOHero is matched by HeroName; List.Find yields null for a hero the
                    // player does not have, so the list can hold nulls at those positions.
                    List<PlayerHero> currentPlayerHeroes = goHeroList.ConvertAll((goHero) => playerHeroes.Find(playerHero => playerHero.id == goHero.HeroName));

                    HeroInfoScreen.onHeroInfo(currentPlayerHeroes, selectedItemPlayerHero);
                }
                else
                {
                    HeroInfoScreen.onHeroInfo(itemsListView.viewModel.currentList, cachedPortraitTo.heroTo ?? cachedPortraitTo.hero);
                }
            };

            return result;
        }

        public void show(HeroPortrait portrait)
        {
            gameObject.SetActive(true);
            init(portrait);
            _infoButton.GetComponent<Animator>().SetBool("Shown", true);
        }

        public void hide()
        {
            gameObject.SetActive(false);
        }

        private void init(HeroPortrait portrait)
        {
            // Reparenting and stretching over the clicked portrait lets one menu instance serve
            // every portrait passed to append.
            transform.SetParent(portrait.transform);
            (transform as RectTransform).fillParent(false);
            this.portrait = portrait;
        }

        /// <summary>
        /// Each target is activated and given the background color block; its Icon, Text, Text2 and
        /// PriceText children, where found, are added as target graphics with the content block so
        /// they change color together with the button.
        /// </summary>
        protected void initTransitionColor(GameObject[] targets)
        {
            var background = GUIConstant.colorBlockBackground(0.65f, 0.65f);
            var content = GUIConstant.colorBlockContent();
            foreach (var target in targets)
            {
                target.SetActive(true);
                var buttonExtended = target.GetComponent<ButtonExtended>();
                buttonExtended.colors = background;

                var icon = target.findChildRecursive<Image>("Icon", false);
                if (icon != null)
                {
                    buttonExtended.addTargetGraphic(icon, content);
                }
                var text = target.findChildRecursive<Text>("Text", false);
                if (text != null)
                {
                    buttonExtended.addTargetGraphic(text, content);
                }
                var text2 = target.findChildRecursive<Text>("Text2", false);
                if (text2 != null)
                {
                    buttonExtended.addTargetGraphic(text2, content);
                }
                var priceText = target.findChildRecursive<Text>("PriceText", false);
                if (priceText != null)
                {
                    buttonExtended.addTargetGraphic(priceText, content);
                }
            }
        }
    }
}
