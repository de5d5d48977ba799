/*
 * Builds the hero collection window and keeps its two list models, unlocked heroes and locked
 * heroes, in step with the hero collection model and the gear model. The constructor fills both
 * lists, subscribes to model events and shows the view; each hero change then goes through
 * onHeroUpdated, which moves or replaces the hero in the right list and refreshes the weight and
 * tabs. While the view is hidden, gear-driven updates are skipped, and the next show re-matches
 * every listed hero against the model. Closing the view unsubscribes, disposes the model and
 * removes its IoC registration.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data.GameObjects;
using Game;
using Game.Quest;
using GameGUI.ListView;
using GameGUI.Notification;
using GameGUI.Windows.Gear;
using Platform;
using UnityEngine;

namespace GameGUI.Windows.HeroCollection
{
    public class HeroCollectionPresenter
    {
        private readonly IIoC _ioc;
        private readonly IGearModel _gearModel;
        private readonly IPlayerState _playerState;
        private readonly IHeroesLibrary _heroesLibrary;
        private readonly IGUINotificationAggregator _notificationAggregator;
        private readonly IHeroCollectionModel _model;
        private readonly HeroCollectionWindow _view;
        /// <summary>
        /// Handed to the view in init, which listens to their refresh and remove events to rebuild
        /// or animate the carousel.
        /// </summary>
        private readonly ItemsListViewEventModel<PlayerHero> _availableHeroesModel = new ItemsListViewEventModel<PlayerHero>();
        private readonly ItemsListViewEventModel<PlayerHero> _unavailableHeroesModel = new ItemsListViewEventModel<PlayerHero>();
        private bool _gearStatusSynced;
        /// <summary>
        /// Set when the view hides; gear handlers return early while it is set, and the next onShow
        /// clears it and resyncs both lists.
        /// </summary>
        private bool _silenceMode;

        public HeroCollectionPresenter(IIoC ioc, IGearModel gearModel, IPlayerState playerState,
            IHeroesLibrary heroesLibrary, IHeroCollectionModel heroCollectionModel,
            IGUINotificationAggregator notificationAggregator, IGUIManager guiManager)
        {
            _ioc = ioc;
            _gearModel = gearModel;
            _playerState = playerState;
            _heroesLibrary = heroesLibrary;
            _notificationAggregator = notificationAggregator;

            _model = heroCollectionModel;

            _view = guiManager.loadWindow<HeroCollectionWindow>();
            // init must run before initLists so the view is already subscribed when the lists are
            // filled and refreshed.
            _view.init(_availableHeroesModel, _unavailableHeroesModel);
            initLists();

            subscribe();

            _view.updateCollectionWeight(_model.collectionWeight);
            _view.tabsPanel.refresh();
            updateInventoryButtonEnabled();

            _view.show();

            // With the shop_lock global flag set, the get-new-heroes button is hidden.
            if (_playerState.state.getGlobalFlag(GlobalFlags.shop_lock))
            {
                _view.getHeroActive = false;
            }
            _view.onShow += x =>
                {
                    validateAvailableHeroStatus();

                    if (_silenceMode)
                    {
                        _silenceMode = false;

                        // Each listed hero is paired with the model's current hero of the same id,
                        // so changes made while hidden reach the lists.
                        var playerHeroes = _model.heroes;
                        for (var i = 0; i < _availableHeroesModel.count; i++)
                        {
                            onHeroUpdated(_availableHeroesModel.current[i],
                                playerHeroes.Find(hero => hero.id == _availableHeroesModel.current[i].id));
                        }
                        _availableHeroesModel.refresh(false);
                        // Runs backwards because onHeroUpdated removes a hero that became unlocked
                        // from this list, which would shift the later indexes.
                        for (var i = _unavailableHeroesModel.count - 1; i >= 0; i--)
                        {
                            onHeroUpdated(_unavailableHeroesModel.current[i],
                                playerHeroes.Find(hero => hero.id == _unavailableHeroesModel.current[i].id));
                        }
                        _unavailableHeroesModel.refresh(false);
                        _view.updateCollectionWeight(_model.collectionWeight);
                    }
                };
            _view.onHide += x => { _silenceMode = true; };
        }

        private void subscribe()
        {
            _view.onClosed += shutdown;
            _model.onHeroUpdated += onHeroUpdated;
            _gearModel.onGearInventoryChanged += validateAvailableHeroStatus;
            _gearModel.onGearInventoryChanged += updateInventoryButtonEnabled;
            _gearModel.onGearChanged += changeHeroByGearWrapper;
        }

        private void initLists()
        {
            var availableHeroes = new List<PlayerHero>();
            var unavailableHeroes = new List<PlayerHero>();
            // Installs each list's ordering before the lists are filled.
            _availableHeroesModel.sort(compareRarityFactionIdent);
            _unavailableHeroesModel.sort(compareActivatableRarityFactionIdent);

            foreach (var hero in _model.heroes)
            {
                // Locked heroes go to the unavailable list, all others to the available list.
                if (hero.isLocked())
                {
                    unavailableHeroes.Add(hero);
                }
                else
                {
                    availableHeroes.Add(hero);
                }
            }
            _availableHeroesModel.replace(availableHeroes);
            _availableHeroesModel.refresh(false);
            _unavailableHeroesModel.replace(unavailableHeroes);
            _unavailableHeroesModel.refresh(false);
        }

        /// <summary>
        /// Runs once, on the view's onClosed, undoing the subscriptions made in subscribe and
        /// marking new-hero notifications as seen.
        /// </summary>
        private void shutdown(IGUIView a)
        {
            _model.onHeroUpdated -= onHeroUpdated;
            _gearModel.onGearInventoryChanged -= validateAvailableHeroStatus;
            _gearModel.onGearInventoryChanged -= updateInventoryButtonEnabled;
            _gearModel.onGearChanged -= changeHeroByGearWrapper;
            _model.Dispose();
            _notificationAggregator.seenNotifications(NotificationType.HeroNew);
            _ioc.remove<IHeroCollectionModel>();
        }

        /// <summary>
        /// Re-sends every unlocked hero as an update to itself so its portrait is refreshed after
        /// the gear inventory changes; skipped while hidden, since onShow calls it again.
        /// </summary>
        private void validateAvailableHeroStatus()
        {
            _gearStatusSynced = false;
            if (_silenceMode)
                return;
            foreach (var hero in _model.heroes)
            {
                if (!hero.isLocked())
                {
                    onHeroUpdated(hero, hero);
                }
            }
            _gearStatusSynced = true;
        }

        private void updateInventoryButtonEnabled()
        {
            _view.updateInventoryButtonEnabled(_gearModel.inventory().Count > 0);
        }

        private void changeHeroByGearWrapper(GearWrapper gearWrapper)
        {
            if (_silenceMode)
                return;
            // Only unlocked heroes whose game object is among the heroes the gear suits get
            // refreshed.
            var goHeroes = _gearModel.suitableHeroes(gearWrapper);
            foreach (var hero in _model.heroes)
            {
                if (!hero.isLocked() && goHeroes.Any(x => x == hero.goHero))
                {
                    onHeroUpdated(hero, hero);
                }
            }
        }

        /// <summary>
        /// A hero locked before and unlocked after moves from the unavailable to the available
        /// list; otherwise it is replaced in whichever list holds the old instance, checked by
        /// reference in the unavailable list first. Weight and tabs are refreshed in every case.
        /// </summary>
        private void onHeroUpdated(PlayerHero before, PlayerHero after)
        {
            if (before.isLocked() && !after.isLocked())
            {
                _unavailableHeroesModel.remove(before);
                _availableHeroesModel.add(after);
            }
            else if (_unavailableHeroesModel.has(item => item == before))
            {
                _unavailableHeroesModel.replace(before, after);
            }
            else
            {
                _availableHeroesModel.replace(before, after);
            }
            _view.updateCollectionWeight(_model.collectionWeight);
            _view.tabsPanel.refresh();
        }

        /// <summary>
        /// Locked heroes that can be upgraded sort first: with first upgradable and second not,
        /// false.CompareTo(true) gives -1. Ties fall through to rarity, faction and id.
        /// </summary>
        private int compareActivatableRarityFactionIdent(PlayerHero first, PlayerHero second)
        {
            var firstIsUpgradable = first.isLocked() && first.isUpgradable(_heroesLibrary);
            var secondIsUpgradable = second.isLocked() && second.isUpgradable(_heroesLibrary);
            var result = secondIsUpgradable.CompareTo(firstIsUpgradable);
            if (result == 0)
            {
                result = compareRarityFactionIdent(first, second);
            }
            return result;
        }

        private int compareRarityFactionIdent(PlayerHero first, PlayerHero second)
        {
            return
                GOUtils.compareRarityFactionIdent(first.goHero.Rarity, second.goHero.Rarity,
                    first.goHero.Faction, second.goHero.Faction, first.id, second.id);
        }
    }
}
