/*
 * Unity window that shows one tournament in any non-Active status: picture, localized title and
 * description, required hero-weight range, timer, a colour and a button chosen by status, and
 * reward icons. The presenter calls update with a wrapper and updateCollectionWeight with the
 * player's weight. Button clicks are raised as onEnter and onClaim with the id from the last
 * update. Finished tournaments show the player's place and claimable rewards; other statuses show
 * the first-place hero rewards. Reward icons are copies of a hidden prefab, kept in _rewards so
 * they can be compared and cleared.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using Game.PvP.Tournaments;
using Game.Requirements;
using Platform;
using StringInject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Tournament
{
    public class TournamentPreviewWindow : BulkyWindow, ITournamentPreviewWindow
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _picture;
        [SerializeField] private Text _tournamentName;
        [SerializeField] private Button _tournamentTooltip;
        [SerializeField] private TextMeshProUGUI _tournamentDescription;
        [SerializeField] private TextMeshProUGUI _tournamentWeight;

        [SerializeField] private Text _playerWeightText;
        [SerializeField] private Image _playerWeightIcon;

        [SerializeField] private TimerRound _timer;

        [SerializeField] private GameObject _rewardsTitle;

        [SerializeField] private TextMeshProUGUI _placeText;
        
        [SerializeField] private GridLayoutGroup _rewardsBackLayout;
        [SerializeField] private GameObject _rewardBackPrefab;
        [SerializeField] private GridLayoutGroup _rewardsLayout;
        [SerializeField] private TournamentReward _rewardPrefab;
        [SerializeField] private RewardPanel _rewardPanel;

        [SerializeField] private PayElement _enterButton;
        [SerializeField] private Button _claimButton;
        [SerializeField] private Button _disabledButton;
        [SerializeField] private Button _preliminaryEndButton;

        [SerializeField] private RectTransform headRect;
        [SerializeField] private Image headBackImg;

        /// <summary>
        /// Objects shown only once finished-reward data exists; they are hidden while the loading
        /// state is on.
        /// </summary>
        [SerializeField] private List<GameObject> _waitForFinishDataObjects;

        private readonly LazyInjection<IHeroesLibrary> _heroesLibrary = new LazyInjection<IHeroesLibrary>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private readonly List<TournamentReward> _rewards = new List<TournamentReward>();
        private GameObject _addedCountPrefab;
            
        /// <summary>
        /// Id of the tournament from the last update, passed with the enter and claim events.
        /// </summary>
        private string _id;

        public event Action<string> onEnter;
        public event Action<string> onClaim;

        public Vector3 claimButtonPosition
        {
            get { return _claimButton.transform.position; }
        }

        private Tooltip _tooltip;
        private Tooltip.Settings tooltipSettings;

        protected override void Awake()
        {
            base.Awake();

            tooltipSettings = new Tooltip.Settings(_tournamentTooltip.gameObject, "tournament_info");

            _enterButton.onClickedCheckSuccess = () =>
                                                 {
                                                     // The enter button is put into its waiting state
                                                     // before onEnter is raised.
                                                     ButtonWaitExtension.activateButtonWait(_enterButton.button, -40f);
                                                     onEnter(_id);
                                                 };

            _tournamentTooltip.onClick.RemoveAllListeners();
            _tournamentTooltip.onClick.AddListener(() =>
                                                   {
                                                       // The tooltip panel is created on first click and
                                                       // reused; its settings get the weight range in
                                                       // updateText.
                                                       if (_tooltip == null) _tooltip = TheGame.ioc.getClass<IGUILoader>(false).loadPanel<Tooltip>(_tournamentTooltip.transform);
                                                       _tooltip.show(tooltipSettings);
                                                   });

            _claimButton.onClick.AddListener(() => onClaim(_id));
            _preliminaryEndButton.onClick.AddListener(_timer.showTooltip);

            _playerWeightText.color = _playerWeightIcon.color = GUIConstant.ColorAttention;
            _addedCountPrefab = TheGame.ioc.getClass<IResourceManager>(false).getResource<GameObject>("GUI/Widgets/HeroPortraitAddedCount");

            // The templates stay hidden; only their copies are activated.
            _rewardBackPrefab.gameObject.SetActive(false);
            _rewardPrefab.gameObject.SetActive(false);
            _addedCountPrefab.gameObject.SetActive(false);

            _playerWeightIcon.GetComponent<Button>().onClick.AddListener(() => { Tooltip.show("collection_power", _playerWeightText); });
        }

        #region UPDATE

        public void update(TournamentWrapper wrapper)
        {
            _id = wrapper.id;

            _picture.sprite = GUIUtils.getBundledSprite(_resourceManager.instance,"Tournament", wrapper.template.picture);
            _picture.gameObject.SetActive(_picture.sprite != null);

            updateText(wrapper.template);
            toggleButtons(wrapper.status);
            updateTimer(wrapper);
            updateColor(wrapper.status);

            // For Finished, the reward panel's parent is shown and the rewards title is hidden;
            // every other status gets the reverse.
            _rewardPanel.transform.parent.gameObject.SetActive(wrapper.status == TournamentStatus.Finished);
            _rewardsTitle.SetActive(wrapper.status != TournamentStatus.Finished);

            if (wrapper.status == TournamentStatus.Finished) updateFinishedRewards(wrapper.data.rewards);
            else updateAvailableRewards(wrapper.data.tour_rewards);

            _enterButton.required = wrapper.template.join_price;
        }

        public void updateCollectionWeight(int weight)
        {
            _playerWeightText.translate().format(weight);
        }

        /// <summary>
        /// Null entries in the list are skipped; the window's loading state is always the opposite
        /// of dataIsReady.
        /// </summary>
        private void setWaitForFinishDataStatus(bool dataIsReady)
        {
            for (int i = 0; i < _waitForFinishDataObjects.Count; i++)
            {
                if (_waitForFinishDataObjects[i] != null) _waitForFinishDataObjects[i].SetActive(dataIsReady);
            }

            loadingActive = !dataIsReady;
        }

        private void updateText(TournamentTemplate template)
        {
            _tournamentName.text = localization.localized(template.title_loc);
            _tournamentDescription.text = localization.localized(template.description_loc);

            string heroesRequiredBest;
            // Element 1 equal to 0 is formatted as an open range. Example: {1200, 0} gives
            // "1200+", {1200, 2000} gives "1200 - 2000", and null gives an empty string.
            int[] totalHeroWeight = template.requirements.totalHeroWeight();
            if (totalHeroWeight == null) heroesRequiredBest = string.Empty;
            else if (totalHeroWeight[1] == 0) heroesRequiredBest = totalHeroWeight[0] + "+";
            else heroesRequiredBest = totalHeroWeight[0] + " - " + totalHeroWeight[1];

            tooltipSettings.injections = new object[] {heroesRequiredBest};

            _tournamentWeight.translate().format(heroesRequiredBest);

            // After fitting the header to the weight text, its width grows by the icon's scaled
            // width plus 20.
            if (headRect != null)
            {
                GUIUtils.updateTitleSize(headRect, _tournamentWeight);
                float weightIconWidth = _playerWeightIcon.rectTransform.sizeDelta.x * _playerWeightIcon.rectTransform.localScale.x + 20;
                headRect.sizeDelta = new Vector2(headRect.sizeDelta.x + weightIconWidth, headRect.sizeDelta.y);
            }
            
        }

        /// <summary>
        /// Each of the four buttons is shown for exactly one status; an Active status shows none of
        /// them.
        /// </summary>
        private void toggleButtons(TournamentStatus status)
        {
            _claimButton.gameObject.SetActive(status == TournamentStatus.Finished);
            _enterButton.gameObject.SetActive(status == TournamentStatus.Available);
            _preliminaryEndButton.gameObject.SetActive(status == TournamentStatus.PreliminaryEnd);
            _disabledButton.gameObject.SetActive(status == TournamentStatus.Disabled);
        }

        /// <summary>
        /// The timer counts down to timeEnd only for Active, Available and PreliminaryEnd; any
        /// other status hides it.
        /// </summary>
        private void updateTimer(TournamentWrapper wrapper)
        {
            if (wrapper.status == TournamentStatus.Active
                || wrapper.status == TournamentStatus.Available
                || wrapper.status == TournamentStatus.PreliminaryEnd)
            {
                _timer.showEnding(wrapper.timeEnd, wrapper.template.duration);
            }
            else _timer.hide();
        }

        /// <summary>
        /// White by default, the action colour for Finished and the cooldown colour for
        /// PreliminaryEnd; the header image, when present, gets the same tint.
        /// </summary>
        private void updateColor(TournamentStatus status)
        {
            Color color = Color.white;
            switch (status)
            {
                case TournamentStatus.Finished:
                    color = GUIConstant.ColorAction;
                    break;

                case TournamentStatus.PreliminaryEnd:
                    color = GUIConstant.ColorCooldown;
                    break;
            }

            _background.color = color;
            if (headBackImg != null)
            {
                GUIUtils.updateTitleColor(headBackImg, color);
            }
        }

        /// <summary>
        /// Icons are rebuilt only when there is no parsed data, the count differs from the existing
        /// icons, or some entry differs, so repeated updates with the same data keep the existing
        /// objects.
        /// </summary>
        private void updateAvailableRewards(TournamentDataRewardsHelper tour_rewards)
        {
            bool shouldRebuild = tour_rewards == null || tour_rewards.parsed == null
                                 || tour_rewards.parsed.Count != _rewards.Count
                                 || differentRewards(tour_rewards);

            if (!shouldRebuild) return;

            clearRewards();
            // Without a place-1 entry the reward area stays empty after clearing.
            if (tour_rewards == null || tour_rewards.parsed == null || !tour_rewards.parsed.ContainsKey(1)) return;

            // for now - first place reward with heroes and without resources. 

            addHeroesReward(tour_rewards.parsed[1].hero_exp);

            // One background copy fewer than the number of icons is added; the hidden template is
            // not counted. Example: 3 icons give 2 background copies.
            for (int i = 0; i < _rewards.Count-1 ; i++)
            {
                _rewardBackPrefab.dupe().gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// With no first reward entry the window enters its loading state and shows nothing else.
        /// </summary>
        private void updateFinishedRewards(List<GOTournamentReward> rewards)
        {
            clearRewards();
            GOTournamentReward first = rewards.first();
            if(first==null) //first element should exist always, on final it should have "place" 
            {
                setWaitForFinishDataStatus(false);
                return;
            }
            setWaitForFinishDataStatus(true);
            Dictionary<string, int> hero_exps = first.rewards.hero_exp;
            // hero_exp is nulled only while the reward panel is filled, so the panel shows the
            // other reward kinds; the original dictionary is then restored and shown as hero
            // icons.
            first.rewards.hero_exp = null;
            _rewardPanel.setRewards(first.rewards);
            first.rewards.hero_exp = hero_exps;

            string rank = PositionFormatter.FormatPosition(first.place);

            _placeText.translate().format(rank);

            addHeroesReward(hero_exps);
        }

        /// <summary>
        /// Pairs a hero and amount with the hero's rarity so the list can be sorted before icons
        /// are made.
        /// </summary>
        public struct HeroExpData
        {
            public readonly GOHeroRarity rarity;
            public readonly string hero;
            public readonly int quantity;
            public HeroExpData(GOHeroRarity rarity, string hero, int quantity)
            {
                this.rarity = rarity;
                this.hero = hero;
                this.quantity = quantity;
            }

        }

        /// <summary>
        /// Walks the parsed entries in enumeration order and compares each with the icon at the
        /// same index, using only the first hero entry of each place. The caller checks counts
        /// first, so the index stays in range.
        /// </summary>
        private bool differentRewards(TournamentDataRewardsHelper tour_rewards)
        {
            int index = 0;

            foreach (var keyValuePair in tour_rewards.parsed)
            {
                TournamentReward rewardData = _rewards[index];
                KeyValuePair<string, int> firstHeroReward = keyValuePair.Value.hero_exp.first<KeyValuePair<string, int>>();

                if (rewardData.hero != firstHeroReward.Key) return true;
                if (rewardData.quantity != firstHeroReward.Value) return true;
                index++;
            }

            return false;
        }
        
        /// <summary>
        /// Each icon is removed through disableDestroy, every background child except the template
        /// is destroyed, and the list is emptied.
        /// </summary>
        private void clearRewards()
        {
            _rewards.executeForAll(item => item.disableDestroy());

            _rewardsBackLayout.transform.destroyChildren(true, item => item != _rewardBackPrefab);
            _rewards.Clear();
        }

        /// <summary>
        /// Rarity comes from the heroes library for each hero id; a null dictionary adds nothing.
        /// </summary>
        private void addHeroesReward(Dictionary<string, int> hero_exp)
        {
            if (hero_exp == null) return;
            var heroes = new List<HeroExpData>();
            foreach (var kv in hero_exp)
            {
                GOHeroRarity rarity = _heroesLibrary.instance.heroById(kv.Key).rarity;
                var data=new HeroExpData(rarity,kv.Key, kv.Value);
                heroes.Add(data);
            }
            
            // The comparison is reversed, so the highest rarity comes first; List.Sort is not
            // stable, so heroes of equal rarity have no fixed order.
            heroes.Sort((item1, item2)=> item2.rarity.CompareTo(item1.rarity));
            
            foreach (HeroExpData heroExpData in heroes)
            {
                TournamentReward reward = _rewardPrefab.dupe();

                reward.set(heroExpData.rarity, heroExpData.hero, heroExpData.quantity);
                reward.gameObject.SetActive(true);

                _rewards.Add(reward);
            }
        }

        #endregion
    }
}
