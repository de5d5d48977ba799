/*
 * Shows a defenders team's total weight, its victories over battles in three modes and a message,
 * and turns close and prepare button clicks into events.
 */
using System;
using Data.GameObjects;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Screens
{
	/// <summary>
	/// Window over the defenders screen: the team's weight, its battle record and the button that
	/// opens the team change.
	/// </summary>
	public class DefendersWindow : GameplayWindow
	{
		[SerializeField] private Text _weight;
		[SerializeField] private Text _tourStats;
		[SerializeField] private Text _pvpShipsStats;
		[SerializeField] private Text _clanWarsStats;
		[SerializeField] private Text _message;
		[SerializeField] private Button _prepareButton;

		public event Action onCloseButton;
		public event Action onPrepare;

		public override UIMode uiMode => UIMode.Top_Currency;

		protected override void Awake()
		{
			base.Awake();
			// Must follow base.Awake: this drops every listener the close button already has, so a
			// click only raises onCloseButton.
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() => onCloseButton?.Invoke());
			_prepareButton.onClick.AddListener(() => onPrepare?.Invoke());
		}

		public void updateContent(Defenders defenders, bool teamUpdated)
		{
			// Weight is recomputed only when the team changed; otherwise the previous text stays.
			if (teamUpdated)
			{
				var weight = 0;
				if (defenders.team != null)
					defenders.team.ForEach(hero => weight += hero.goHero == null ? 0 : hero.goHero.Weight);
				_weight.text = weight.ToString();
			}
			_tourStats.text = rate(defenders.stats.tour);
			_pvpShipsStats.text = rate(defenders.stats.pvp_ships);
			_clanWarsStats.text = rate(defenders.stats.clan_wars);
			_message.text = defenders.message ?? string.Empty;
		}

		private static string rate(Defenders.Stats.Rate rate)
		{
			// For example, 7 victories in 10 battles read "7/10".
			return string.Format("{0}/{1}", rate.victory, rate.battles);
		}
	}
}
