/*
 * Runs the clan league window: it opens the window, asks the league model for division data and
 * fills a ladder data source when the data arrives. Each refresh also sets the starting league,
 * the season timer and the group separators. Data comes back through a one-shot subscription that
 * the handler removes itself. Clicking the war control on a row opens a war start window whose
 * close triggers another refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Controls;
using Core;
using Data;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using GameGUI.ListView;
using GameGUI.Windows.Clan;
using Server;
using ILeagueModel = GameGUI.Windows.Clan.ILeagueModel;
using ArenaRibbonDataInfo = System.Collections.Generic.Dictionary<string, Data.GameObjects.League.LeagueRibbonInfo>;

namespace GameGUI.Windows.League
{
	public class LeaguePresenter
	{
		private const string LogTag = "LeaguePresenter";

		private readonly ILog _log;
		private readonly IGUIManager _guiManager;
		private readonly IServer _server;
		private readonly ILeagueModel _leagueModel;
		private readonly LazyInjection<Game.IPlayerState> _playerState = new LazyInjection<Game.IPlayerState>();

		private LeagueWindow _leagueWindow;
		private LadderDataSource<GOClanMeta> _ladderDataSource;
		private List<GOClanMeta> _clanList;
		private readonly Core.IEventDispatcher _eventDispatcher;

		/// <summary>
		/// True only for the first clan-list update; it is passed to initStartLeague and then
		/// reset.
		/// </summary>
		private bool _isInitUpdate = true;

		public LeaguePresenter(ILog log,
		                       IGUIManager guiManager,
		                       IServer server,
		                       ILeagueModel leagueModel,
							   Core.IEventDispatcher eventDispatcher)
		{
			this._log = log;
			this._guiManager = guiManager;
			this._server = server;
			this._leagueModel = leagueModel;
			this._eventDispatcher = eventDispatcher;

			_ladderDataSource = new LadderDataSource<GOClanMeta>();
			// Set before the data source is handed to the window in showLeague.
			_ladderDataSource.type = ExtraType.Space; 
			
			showLeague();
		}

		private void showLeague()
		{
			_leagueWindow = _guiManager.loadWindow<LeagueWindow>();
			_leagueWindow.show();
			_leagueWindow.loadingActive = true;
			_leagueWindow.onClanWarClick += clanWarStart;
			_leagueWindow.onClosing += shutdown;
			_leagueWindow.onShow += checkClanAndQuit;
			_leagueModel.onDivisionUpdate += updateLeagueInfo;
			_leagueWindow.setLadderDataSource(_ladderDataSource);
			// Requests the first data at once; later requests come from division updates and from
			// closing the war window.
			updateLeagueInfo();
		}

		private void shutdown(IGUIView a)
		{
			_leagueWindow.onClanWarClick -= clanWarStart;
			_leagueModel.onDivisionUpdate -= updateLeagueInfo;
			_leagueModel.onClanInfoLeagueReceived -= updateClanList;
		}

		/// <summary>
		/// The result handler is attached after the request, so it relies on the reply arriving
		/// asynchronously; it detaches itself when it runs.
		/// </summary>
		private void updateLeagueInfo()
		{
			_leagueModel.getDivisionInfo();	
			_leagueModel.onClanInfoLeagueReceived += updateClanList;
		}

		private void updateClanList(List<GOClanMeta> clans)
		{
			_leagueModel.onClanInfoLeagueReceived -= updateClanList;
			_leagueWindow.loadingActive = false;
			_clanList = clans;
			_ladderDataSource.UpdateLadder(_clanList, false);
			_ladderDataSource.Update();

			var targetLeague = _leagueModel.changeLeague;
			// A changeLeague of 0 selects the player's own league, and any other value selects the
			// last league; FindIndex gives -1 if the id is not in leagueOrder.
			var selectedIndex = _leagueModel.leagueOrder.FindIndex(league => league.id == (targetLeague == 0 ? _leagueModel.myLeague : _leagueModel.lastLeague));

			_leagueWindow.initStartLeague(selectedIndex, targetLeague, _leagueModel.leagueOrder.ToArray(), _isInitUpdate);
			_leagueWindow.setTimer(_leagueModel.seasonEnd);
			_isInitUpdate = false;

			// Row indexes where separators go, paired in order with separatorText; index 0 always
			// starts the list.
			List<int> indexavleForSeparator = new List<int>() { 0 } ;
			_ladderDataSource.separatorText = new List<string>();

			//добавляем разделитель для повышения
			if (_leagueModel.promotion > 0)
			{
				indexavleForSeparator.Add(_leagueModel.promotion);

				if (_leagueModel.myLeague != ClanGOHelper.playerClanData.league.@default)
				{
					_ladderDataSource.separatorText.Add("clans/league/list/promote");
				}
				else
				{
					_ladderDataSource.separatorText.Add("clans/league/list/preseason");
				}
			}

			// For example, clanCount 10, promotion 3, league size 10, demotion 2 give indexes [0,
			// 3, 8] and texts [promote, stay, demote]. The demote index is 10 - 2 = 8, kept
			// because 10 - 8 > 0.
			if (_leagueModel.clanCount - _leagueModel.promotion > 0)
			{
				_ladderDataSource.separatorText.Add("clans/league/list/stay");
			}

			// добавляем разделитель для понижения
			if (_leagueModel.demotion > 0)
			{
				// The demotion zone is counted back from the league size, so it is skipped when
				// fewer clans than that index are listed.
				var demoteIndex = ClanGOHelper.playerClanData.league.size - _leagueModel.demotion;

				if ((_leagueModel.clanCount - demoteIndex) > 0)
				{
					indexavleForSeparator.Add(demoteIndex);
					_ladderDataSource.separatorText.Add("clans/league/list/demote");
				}					
			}

			//показываем разделитель
			_ladderDataSource.showSeparators(indexavleForSeparator);
		}

		private void clanWarStart(GOClanMeta clanData)
		{
			var panel = _guiManager.loadWindow<GameGUI.Windows.Clan.ClanWarStartWindow>();
			panel.onClanWarStart += 
				(time) =>{
					// Removing before adding keeps a single error handler across repeated starts.
					_leagueModel.onWarInitError -= warInitError;
					_leagueModel.onWarInitError += warInitError;
					
					_leagueModel.clanWarInit(clanData.id, time);
			};

			var clan = _clanList.Find(it => it.id == clanData.id);
			panel.onClosing += _ => updateLeagueInfo();
			var clanWarBornCoolDown = false;

			// Finds the player's clan by comparing the clan id as a string with the player state's
			// clan id.
			var playerClan = _clanList.Find(it => it.id.ToString() == _playerState.instance.state.clan.id);
			if (playerClan != null && playerClan.cooldowns.ContainsKey("war_born"))
			{
				var warCooldownTimeEnd = playerClan.cooldowns.ContainsKey("war_born") ? playerClan.cooldowns["war_born"].expired_at : 0;
				// True only when the war_born cooldown has a positive expiry that is still after
				// the current server time.
				clanWarBornCoolDown = warCooldownTimeEnd > 0 && warCooldownTimeEnd.unixTimeStampToDateTime() > TheGame.ioc.getClass<IServerTime>(false).now;
			}

			// A target clan missing from the list contributes stash 0 and score 0.
			panel.init(ClanGOHelper.playerClanData.war, _playerState.instance.state.clan.stash.value, clan != null ? clan.stash : 0, _playerState.instance.state.clan.info.score, clan != null ? clan.score : 0, clanWarBornCoolDown);
			panel.show();
		}

		private void warInitError()
		{
			// The message depends on whether the player's own clan is already in a war.
			MessageBoxWindow.showError(ClanGOHelper.isClanInWar ? "dialog/message/description/your_clan_under_attack" : "dialog/message/description/target_in_war");
		}

		private void checkClanAndQuit(GUIDialog dialog)
		{
			// Closes the window as soon as it is shown if the player has no clan.
			if(ClanGOHelper.isPlayerInClan == false && _leagueWindow != null)
				_leagueWindow.close(true, true);
		}
	}
}
