/*
 * Drives the booster reveal: presentBooster shows the chest and stores a callback that openChest
 * fires once, either when called from outside or after a fixed delay. presentHero then puts each
 * granted hero on the stand with its name and card count. showingIndex counts the boosters shown,
 * and showingCount counts the heroes shown for the current booster. Button clicks are only
 * forwarded as onContinue and onAskClose, and init must run once before use to wire them and hide
 * everything.
 */
using System;
using System.Collections;
using Data;
using Data.GameObjects;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Screens
{
	/// <summary>
	/// Booster opening screen: the chest, then each hero it gives on the stand, advanced by the
	/// continue button.
	/// </summary>
	public class BoosterScreen : GUIScreen, IBoosterScreenView
	{
		private const string LocPathBase = "dialog/booster";
		/// <summary>
		/// Seconds after presentBooster before the chest opens on its own.
		/// </summary>
		private const float ChestOpenTime = 2f;

		[SerializeField] private Button _continueButton;
		[SerializeField] private Text _continueText;
		[SerializeField] private Button _closeButton;
		[SerializeField] private GameObject _titleCurrency;
		[SerializeField] private Text _boosterName;
		[SerializeField] private Animator _chest;
		[SerializeField] private Transform _chestRewardPoint;
		[SerializeField] private BoosterStand _stand;
		[SerializeField] private Text _heroName;
		[SerializeField] private Text _heroCount;

		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		private readonly LazyInjection<IGOHeroFactory> _heroFactory = new LazyInjection<IGOHeroFactory>();
		private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
		/// <summary>
		/// Pending callback for the current chest; it is null once the chest has opened, which
		/// makes openChest do nothing.
		/// </summary>
		private Action _onChestOpened;

		public Action onAskClose { get; set; }
		public event Action onContinue;
		public int showingIndex { get; private set; }
		public int showingCount { get; private set; }

		public string continueButtonState
		{
			// Shows the localized text for value under dialog/booster, or the key when there is
			// none.
			set { _continueText.text = _localization.instance.localizedOrKey(LocPathBase, value); }
		}

		public bool closeButton { set { _closeButton.gameObject.SetActive(value); } }

		public Vector3 chestRewardBlenderPosition { get { return _chestRewardPoint.position; } }

		public void init()
		{
			// Listeners are added on every call, so calling init twice would raise each event
			// twice.
			_continueButton.onClick.AddListener(() => onContinue?.Invoke());
			_closeButton.onClick.AddListener(() => onAskClose?.Invoke());
			clean();
		}

		public void toggleTitleCurrency(bool show)
		{
			_titleCurrency.SetActive(show);
		}

		/// <summary>
		/// Shows the chest; onOpened runs when it has opened, by itself or through openChest.
		/// </summary>
		public void presentBooster(string boosterName, string boosterId, Action onOpened)
		{
			showingIndex++;
			showingCount = 0;
			_boosterName.text = boosterName;
			_chest.gameObject.SetActive(true);
			_chest.SetTrigger("Appear");
			_onChestOpened = onOpened;
			// The delayed open is not cancelled if openChest runs first; when it fires it finds no
			// callback and does nothing.
			StartCoroutine(openChestLater());
		}

		public void presentHero(BoosterHero item)
		{
			showingCount++;
			PlayerHero owned;
			// The state already holds the hero the booster gave; a hero missing there is shown at level 1.
			var hero = _playerState.instance.state.heroes.by_id.TryGetValue(item.id, out owned) && owned.goHero != null
				? owned.goHero : _heroFactory.instance.getHero(item.id, 1, 0);
			_stand.clear();
			_stand.stand.replaceHero(hero, HeroController.HeroType.BoosterScreen);
			_heroName.gameObject.SetActive(true);
			_heroName.text = _localization.instance.localizedOrKey(LocPath.Hero.Name(item.id));
			_heroCount.gameObject.SetActive(true);
			// For example, previousCount 3 and added 2 read "3 +2".
			_heroCount.text = string.Format("{0} +{1}", item.previousCount, item.added);
		}

		public void openChest()
		{
			if (_onChestOpened == null)
				return;
			_chest.SetTrigger("Open");
			// The callback is cleared before it runs, so a second call from a tap or the timer
			// does nothing, and a presentBooster started inside onOpened keeps its new callback.
			var onOpened = _onChestOpened;
			_onChestOpened = null;
			onOpened();
		}

		public void clean()
		{
			_chest.gameObject.SetActive(false);
			_heroName.gameObject.SetActive(false);
			_heroCount.gameObject.SetActive(false);
			_stand.clear();
		}

		private IEnumerator openChestLater()
		{
			yield return new WaitForSeconds(ChestOpenTime);
			openChest();
		}
	}
}
