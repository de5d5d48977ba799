/*
 * Opens a hero screen on a snapshot of a hero list and lets the player page through it with the
 * previous and next buttons. Paging wraps around at both ends and skips null entries. Each refresh
 * shows the current hero in the window and puts its model on the stand point in the idle pose.
 * While the screen lives, it listens to the hero collection model: when the shown PlayerHero is
 * updated, the list entry is replaced and the window shows both states. show must run before step
 * or refresh, since both read _heroes and _index.
 */
using System.Collections;
using System.Collections.Generic;
using Data.GameObjects;
using GameGUI.Windows.HeroCollection;
using GameGUI.Windows.HeroInfo;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// Screen that hosts the hero info window and the hero's model, and steps through a list of heroes.
	/// </summary>
	public class HeroInfoScreen : GUIScreen
	{
		[SerializeField] private HeroInfoWindow _window;
		[SerializeField] private Button _previousButton;
		[SerializeField] private Button _nextButton;
		[SerializeField] private GUICharacterStandPoint _standPoint;

		private readonly LazyInjection<IHeroCollectionModel> _heroCollectionModel = new LazyInjection<IHeroCollectionModel>();
		private IList _heroes;
		private int _index;

		/// <summary>
		/// Opens the screen on hero in heroes; the list may hold PlayerHero or GOHero items.
		/// </summary>
		public static void onHeroInfo(IList heroes, object hero)
		{
			// The list is copied so that later changes to the caller's list don't shift the index,
			// and so that onHeroUpdated can write into it.
			var copy = new List<object>();
			foreach (var item in heroes)
				copy.Add(item);
			var index = copy.IndexOf(hero);
			// A hero that is not in the list gives IndexOf -1, and the screen then starts on the
			// first entry.
			TheGame.ioc.getClass<IGUIManager>().openScreen<HeroInfoScreen>(string.Empty, screen => screen.show(copy, index < 0 ? 0 : index));
		}

		protected override void Awake()
		{
			base.Awake();
			_previousButton.onClick.AddListener(() => step(-1));
			_nextButton.onClick.AddListener(() => step(1));
			_window.onCloseButton += guiManager.instance.openPreviousScreen;
			_window.onEnhancePreview += enhance => _standPoint.hero.setEnhance(enhance);
			// Subscribed here and removed in OnDestroy, so the handler never outlives the screen.
			_heroCollectionModel.instance.onHeroUpdated += onHeroUpdated;
		}

		protected override void OnDestroy()
		{
			_heroCollectionModel.instance.onHeroUpdated -= onHeroUpdated;
			base.OnDestroy();
		}

		public void show(PlayerHero[] heroes, int index)
		{
			show((IList)heroes, index);
		}

		private void show(IList heroes, int index)
		{
			_heroes = heroes;
			_index = index;
			refresh();
		}

		private void step(int delta)
		{
			if (_heroes == null || _heroes.Count == 0)
				return;
			// Skips the empty entries of heroes the player does not own.
			for (int i = 0; i < _heroes.Count; i++)
			{
				// The index wraps both ways. With 3 heroes, index 0 and delta -1, the result is
				// ((0 - 1) % 3 + 3) % 3 = 2. The loop makes at most Count tries, so a list of only
				// nulls still ends.
				_index = ((_index + delta) % _heroes.Count + _heroes.Count) % _heroes.Count;
				if (_heroes[_index] != null)
					break;
			}
			refresh();
		}

		private void refresh()
		{
			// The paging buttons are hidden when there is only one hero.
			var multiple = _heroes.Count > 1;
			_previousButton.gameObject.SetActive(multiple);
			_nextButton.gameObject.SetActive(multiple);
			var hero = _heroes[_index];
			if (hero is PlayerHero)
				_window.show((PlayerHero)hero);
			else if (hero is GOHero)
				_window.show((GOHero)hero);
			// The stand point always gets a GOHero: for a PlayerHero its goHero, otherwise the
			// entry itself.
			_standPoint.replaceHero(hero is PlayerHero ? ((PlayerHero)hero).goHero : (GOHero)hero, HeroController.HeroType.Idle);
		}

		private void onHeroUpdated(PlayerHero before, PlayerHero after)
		{
			// Only a PlayerHero entry with the same id as the update is replaced. GOHero entries
			// and other heroes are left alone.
			var current = _heroes == null ? null : _heroes[_index] as PlayerHero;
			if (current == null || current.id != after.id)
				return;
			// The updated hero is written back so that paging away and back shows it.
			_heroes[_index] = after;
			_window.show(after, before);
		}
	}
}
