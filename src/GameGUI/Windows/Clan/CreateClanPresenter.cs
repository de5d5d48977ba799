/*
 * Presenter for the create or edit clan window, which it opens as soon as it is constructed. It
 * subscribes to model change and failure events, forwards create, edit and delete from the window,
 * and fills the window with image sets, price and the war flag. It switches the window to edit
 * mode when the player already has a clan. Any player clan update closes the window, and in create
 * mode also opens the clan screen; a failure shows the message and closes the window.
 */
using System;
using Core;
using Data;
using Data.GameObjects.Clan;
using Game;
using Game.Clan.ClanWar;

namespace GameGUI.Windows.Clan
{
	public class CreateClanPresenter
	{
		public CreateClanPresenter(ILog log, IClanModel clanModel, IClanWarModel clanWarModel, IGUIManager guiManager, Server.IServer server, IPlayerState playerState)
		{
			this._log = log;
			this._clanModel = clanModel;
			this._guiManager = guiManager;
			this._server = server;
			this._playerState = playerState;
			this._clanWarModel = clanWarModel;
			this.showCreateClan();
		}

		private void shutdown(IGUIView a)
		{
			this._clanModel.onClanChangeFailed -= this.clanChangeError;
			this._clanModel.onPlayerClanUpdate -= this.clanDataReceived;
		}

		/// <summary>
		/// When false, clanDataReceived only closes the window; showCreateClan starts it at true.
		/// </summary>
		public void ChangeWindowMode(bool isCreate)
		{
			this._isCreateClanMode = isCreate;
		}

		private void showCreateClan()
		{
			this._isCreateClanMode = true;
			this._clanModel.onClanChangeFailed += this.clanChangeError;
			this._clanModel.onPlayerClanUpdate += this.clanDataReceived;
			this._createWindow = this._guiManager.loadWindow<ClanCreateWindow>();
			this._createWindow.onCreate += delegate(Data.Server.Clan.ClanCreateParams p)
			{
				this._clanModel.clanCreate(p);
			};
			this._createWindow.onEdit += this.tryEditClan;
			this._createWindow.onDelete += delegate()
			{
				this._clanModel.clanDestroy();
				// Delete closes the window without waiting for the model's response.
				this._createWindow.close(true, true);
			};
			this._createWindow.onClosing += this.shutdown;
			this._createWindow.initImages(this._clanModel.clanImgColours, this._clanModel.clanEmblems, this._clanModel.clanBackgrounds, this._clanModel.clanCountries, this._clanModel.getUserCountry());
			this._createWindow.price = ClanGOHelper.playerClanData.settings.create_price;
			this._createWindow.isClanInWar = this._clanWarModel.isClanInWar;
			this._createWindow.show();
			if (this._playerState.state.clan != null && !string.IsNullOrEmpty(this._playerState.state.clan.id))
			{
				this._createWindow.setEditMode(this._playerState.state.clan.info);
			}
		}

		private void tryEditClan(Data.Server.Clan.ClanCreateParams parameters)
		{
			GOInnerClanInfo info = this._playerState.state.clan.info;
			// Enum.Parse throws when type does not name a ClanType member.
			ClanType clanType = (ClanType)Enum.Parse(typeof(ClanType), parameters.type);
			// The model is called only when a compared field changed; otherwise the window closes
			// with no request. For example, raising min_rating from 100 to 200 sends an edit,
			// while submitting unchanged values just closes.
			if (parameters.avatar != info.avatar || parameters.min_power != info.min_power || parameters.min_rating != info.min_rating || parameters.region != info.region || clanType != info.type || parameters.min_power != info.min_power)
			{
				this._clanModel.clanEdit(parameters);
			}
			else
			{
				this._createWindow.loadingActive = false;
				this._createWindow.close(true, true);
			}
		}

		private void clanDataReceived(GOClan clan)
		{
			// The window closes in both modes; only create mode opens the clan screen afterwards.
			this._createWindow.close(true, true);
			if (this._isCreateClanMode)
			{
				ClanPresenter clanPresenter = IoCHelper.instantiate<ClanPresenter>();
				clanPresenter.showClan();
			}
		}

		private void clanChangeError(string message)
		{
			MessageBoxWindow.showError(message);
			this._createWindow.close(true, true);
		}

		private const string LogTag = "CreateClanPresenter";

		private readonly ILog _log;

		private readonly IClanModel _clanModel;

		private readonly IClanWarModel _clanWarModel;

		private readonly IGUIManager _guiManager;

		private readonly Server.IServer _server;

		private readonly IPlayerState _playerState;

		private ClanCreateWindow _createWindow;

		private bool _isCreateClanMode;
	}
}
