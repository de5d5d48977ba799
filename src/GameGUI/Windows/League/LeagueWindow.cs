using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using GameGUI.Windows.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.League
{
	/// <summary>
	/// League window: the league ribbons, the season timer and the ladder of the clan's division.
	/// </summary>
	public class LeagueWindow : GUIDialog
	{
		[SerializeField] private DivisionView _ladder;
		[SerializeField] private Text _timer;
		[SerializeField] private Text _leagueName;
		[SerializeField] private GameObject _leagueChanged;
		[SerializeField] private List<RibbonElement> _ribbons = new List<RibbonElement>();

		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private LeagueRibbonInfo[] _leagues;

		public event Action<GOClanMeta> onClanWarClick;

		protected override void Awake()
		{
			base.Awake();
			_ladder.onClanWarClick += clan => onClanWarClick?.Invoke(clan);
		}

		public void setLadderDataSource(LadderDataSource<GOClanMeta> dataSource)
		{
			_ladder.DataSource = dataSource;
		}

		/// <summary>
		/// Shows the leagues in their order with the one at selectedIndex selected; a non-zero
		/// targetLeague marks a league change (shown on the first fill only).
		/// </summary>
		public void initStartLeague(int selectedIndex, int targetLeague, LeagueRibbonInfo[] leagues, bool isInitUpdate)
		{
			_leagues = leagues;
			for (int i = 0; i < _ribbons.Count && i < leagues.Length; i++)
			{
				int index = i;
				var ribbon = _ribbons[i];
				ribbon.image.sprite = Resources.Load<Sprite>(leagues[i].imgName);
				ribbon.bkg_en.gameObject.SetActive(leagues[i].isActive);
				ribbon.bkg_dis.gameObject.SetActive(!leagues[i].isActive);
				ribbon.button.onClick.RemoveAllListeners();
				ribbon.button.onClick.AddListener(() => select(index));
			}
			_leagueChanged.SetActive(isInitUpdate && targetLeague != 0);
			select(selectedIndex);
		}

		public void setTimer(long seasonEnd)
		{
			_guiTimer.instance.createUpdateTimer(GUITimerSettings.fromStop(_timer, seasonEnd));
		}

		private void select(int index)
		{
			if (_leagues == null || index < 0 || index >= _leagues.Length)
				return;
			_leagueName.text = _leagues[index].id;
			for (int i = 0; i < _ribbons.Count; i++)
				_ribbons[i].rect.localScale = i == index ? Vector3.one * 1.1f : Vector3.one;
		}
	}
}
