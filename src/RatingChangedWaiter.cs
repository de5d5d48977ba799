/*
 * Collects "rating_changes" events, keeping the first old rating and the latest new one. When they
 * differ and the game mode watcher reports an idle moment, it opens the RatingChange widget with
 * both values and then clears them. The first positive moment check only schedules a retry one
 * second later. The check succeeds on the pass after that, and a failed check in between restarts
 * the sequence.
 */
using System.Collections;
using Core;
using Game;
using GameGUI;
using UnityEngine;

public class RatingChangedWaiter : GameModeWatcherInstance
{
	readonly IGUILoader _guiLoader;
	readonly IEventDispatcher _eventDispatcher;
	readonly IPlayerState _playerState;
	readonly IHomeThreadHelper _homeThreadHelper;

	int? _initialValue;
	int? _changedValue;

	public RatingChangedWaiter(IGameModeWatcher gameModeWatcher, 
	                           IGUILoader guiLoader,
	                           IEventDispatcher eventDispatcher,
	                           IPlayerState playerState,
	                           IHomeThreadHelper homeThreadHelper) : base(gameModeWatcher)
	{
		_guiLoader = guiLoader;
		_eventDispatcher = eventDispatcher;
		_playerState = playerState;
		_homeThreadHelper = homeThreadHelper;

		_eventDispatcher.addEventListener("rating_changes", ratingChanges);
	}

	public override int order
	{
		get { return 10; }
	}

	public override void Dispose()
	{
		base.Dispose();

		_eventDispatcher.removeEventListener("rating_changes", ratingChanges);
	}

	void ratingChanges(object rating)
	{
        // The payload is expected to be an int array of {old, new}. An old value of 0 is ignored.
        int[] ratingList = rating as int[];

        int oldValue = ratingList[0];
        int newValue = ratingList[1];

        if(oldValue == 0)
        {
            return;
        }

        // Example: events 1000→1010 and then 1010→1005 show 1000→1005. Events 1000→1010 and then
        // 1010→1000 leave the values equal, so nothing is shown.
        if (!_initialValue.HasValue)
        {
            _initialValue = oldValue;
        }

        _changedValue = newValue;

        runWhenPossible();
    }

    protected override bool needUpdates()
    {
        return true;
	}

	/// <summary>
	/// Set by the first positive check so that the next positive check returns true.
	/// </summary>
	bool _isMomentCame = false;
	protected override bool momentCame()
	{
		var result = _initialValue.HasValue && 
                     _changedValue.HasValue &&
		             _initialValue.Value != _changedValue.Value &&
		             _gameModeWatcher.idleMoment();

		if (!result)
		{
			_isMomentCame = false;
			return false;
		}

		if (result && !_isMomentCame)
		{
			_isMomentCame = true;
			_homeThreadHelper.executeCoroutine(retryRun());
			return false;
		}

		_isMomentCame = false;
		return true;
	}

	IEnumerator retryRun()
	{
		yield return new WaitForSeconds(1f);
		runWhenPossible();
	}

	protected override void onMomentCame()
	{
		var window = _guiLoader.loadWidget<RatingChange>();
		window.init(_initialValue.Value, _changedValue.Value);

		_initialValue = null;
		_changedValue = null;
	}
}
