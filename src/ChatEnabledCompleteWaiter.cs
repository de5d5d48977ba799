/*
 * Waits for the player to reach the chat unlock level and then, at the next idle moment,
 * broadcasts a "chat_enabled" event once and disposes itself. Level-ups arrive through the
 * "level_up" listener registered in the constructor. That listener re-arms the watcher only when
 * the new level meets the configured requirement.
 */
using Game;
using Core;
using GameGUI.Windows.Clan;
using GameGUI.Windows.Chat;
using Data.GameObjects.Chat;

public class ChatEnabledCompleteWaiter : GameModeWatcherInstance
{
	private readonly IRequestHeroModel _requestHeroModel;
	private readonly IPlayerState _playerState;
	readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
	/// <summary>
	/// Starts true, so if onMomentCame runs before any level-up arrives, it fires the event.
	/// </summary>
	bool _isChatEnabled = true;

	public ChatEnabledCompleteWaiter(IGameModeWatcher gameModeWatcher, IPlayerState playerState) : base(gameModeWatcher)
	{
		_playerState = playerState;
		_eventDispatcher.instance.addEventListener("level_up", changeLvl);
	}

	public override int order{get{return 7;}}

	public override void Dispose()
	{
		base.Dispose();
		_eventDispatcher.instance.removeEventListener("level_up", changeLvl);
	}


	public void changeLvl(object obj)
	{
		int new_lvl = (int)obj;
		_isChatEnabled = (new_lvl >= GameGUI.Windows.Chat.ChatHelper.chatData.req_level);

		if(_isChatEnabled)
			runWhenPossible();
	}

	protected override bool needUpdates()
	{
		return true;
	}

	protected override bool momentCame()
	{
		return _gameModeWatcher.idleMoment();
	}

	protected override void onMomentCame()
	{
		if (_isChatEnabled)
		{
			_eventDispatcher.instance.executeEvent("chat_enabled", null);
			Dispose();
		}
	}

}
