/*
 * Controls screen-wide effects: the fade panel with its input block, activity and bad-connection
 * indicators and clickable background, plus the letterbox. Both scene objects are found lazily and
 * found again after they are destroyed. When found, their change events are hooked so that
 * onModeChanged fires; GameModeWatcher listens to it through IGameEffects. Input blocks are
 * tracked by sender, and the fader unblocks only when no recorded sender remains. Each scene load
 * hides the faders, which also releases the screen-transition block.
 */
using System;
using System.Collections.Generic;
using GameGUI;
using Platform;
using UnityEngine;

public class GameEffects : IGameEffects
{
	private const string LogTag = "GameEffects";
	private const float FaderDuration = 0.4f;

	#region Injections
	private readonly ILog _log;
	private readonly Core.IEventDispatcher _eventDispatcher;
	#endregion

	// fader also could be created and destroyed during game session. so using lazy access
	private FadePanel _fader;
	private FadePanel fader
	{
		get
		{
			// Unity overrides == for its objects, so a destroyed panel compares equal to null and
			// triggers a new search; the mode handler is attached to each panel found.
			if (_fader == null)
			{
				_fader = SceneUtils.objectOfType<FadePanel>();
				if (_fader != null)
				{
					_fader.faderBlock.onEnabledOrDisabled += updateMode;
				}
			}

			return _fader;
		}
	}

	private LetterBox _letterBox;
	private LetterBox letterBox
	{
		get
		{
			if (_letterBox == null)
			{
				// Same lazy lookup as the fader, read from the global GUI canvas container.
				_letterBox = Game.SceneObjects.SceneObjectInstance<GUICanvasGlobalContainer>.instance.letterBox;
				if (_letterBox != null)
				{
					_letterBox.onLetterboxChanged += updateMode;
				}
			}

			return _letterBox;
		}
	}

	private readonly List<BlockSender> _blockSenders = new List<BlockSender>();

	public GameEffects(ILog log, Core.IEventDispatcher eventDispatcher)
	{
		_log = log;
		_eventDispatcher = eventDispatcher;

		_eventDispatcher.addEventListener("SceneMapper.ScenesLoaded", obj => { hideFaders(); });
	}

	public event Action onModeChanged;

	public bool inputBlocked { get { return fader != null && fader.faderBlock.gameObject.activeSelf; } }

	public bool letterboxed { get { return letterBox != null && letterBox.appearing; } }

	public void showFader(bool simple, float? duration = null, Action onFadeIn = null)
	{
		// Input is blocked under ScreenTransition before the fade starts; hideFaders, or a fader
		// value near zero, releases it.
		blockInput(silent: true, sender: BlockSender.ScreenTransition);

		if (!exists(fader))
		{
			// Without a fader, the callback runs at once so callers still continue.
			if (onFadeIn != null)
				onFadeIn();
			return;
		}

		fader.faderScreen.fadeIn(mode: simple ? FadeMode.Simple : FadeMode.Vignette,
			time: duration ?? FaderDuration, onComplete: onFadeIn);
	}

	public void hideFaders(float? duration = null, Action onFadeOut = null)
	{
		unblockInput(BlockSender.ScreenTransition);

		// A fade screen that is already hidden also completes at once.
		if (!exists(fader) || !fader.faderScreen.gameObject.activeSelf)
		{
			if (onFadeOut != null)
				onFadeOut();
			return;
		}

		fader.faderScreen.fadeOut(time: duration ?? FaderDuration, onComplete: onFadeOut);
	}

	public void setFaderValue(float value)
	{
		// A fade at or below Mathf.Epsilon counts as the end of the transition.
		if (value <= Mathf.Epsilon)
			unblockInput(BlockSender.ScreenTransition);

		if (!exists(fader))
			return;

		fader.faderScreen.fadeMode = FadeMode.Simple;
		fader.faderScreen.setFade(value, false);
	}

	public void letterboxing(float time = 0.5f, bool showText = true, Action onComplete = null)
	{
		if (!exists(letterBox))
			return;

		letterBox.letterboxing(time, showText, onComplete);
	}

	public void unLetterboxing(float time = 0.5f, Action onComplete = null)
	{
		if (!exists(letterBox))
			return;

		letterBox.unLetterboxing(time, onComplete);
	}

	public void setLetterboxValue(float value)
	{
		if (!exists(letterBox))
			return;
		
		letterBox.setLetterboxValue(value);
	}

	public void blockInput(bool silent = false, bool? activityIcon = null, BlockSender? sender = null)
	{
		_log.Log(LogTag, "blocking input from: " + sender, true);

		// Without a fader nothing is blocked and the sender is not recorded.
		if (!exists(fader))
			return;

		// Duplicate senders are kept. A null sender is not recorded, so its block lasts only until
		// an unblock call finds the list empty.
		if (sender != null)
			_blockSenders.Add(sender.Value);

		fader.blockInput(silent, activityIcon);
	}

	public void unblockInput(BlockSender? sender = null)
	{
		// If input is not blocked, the call returns before touching the list, so the sender stays
		// recorded.
		if (!inputBlocked)
			return;

		if (sender != null)
		{
			// Removes every entry of that sender, e.g. two ScreenTransition blocks are both
			// cleared by one call.
			_blockSenders.RemoveAll(item => item == sender.Value);
		}

		// E.g. with blocks from ScreenTransition and one other sender, unblocking ScreenTransition
		// leaves one entry, so input stays blocked.
		if (_blockSenders.Count == 0)
		{
			_log.Log(LogTag, "unblocking input from: " + sender, true);
			fader.unblockInput();
		}
		else
		{
			_log.Log(LogTag, "keeping block for: " + Common.Utils.toString(_blockSenders), true);
		}
	}

	public void unblockInputFromAll()
	{
		// Clearing first lets the next call unblock whenever input is blocked.
		_blockSenders.Clear();
		unblockInput();
	}

	public void badConnection(bool show, string sender = null)
	{
		_log.LogFormat(LogTag, "{1} 'badConnection' for '{0}'", sender, show ? "Showing" : "Hiding");
		// A plain null check, so a missing fader is skipped without logging an error.
		if (fader == null)
			return;

		if (show)
		{
			fader.activityIndicator.SetActive(false);
			// In Unity UI the last sibling draws on top. The activity indicator is hidden while
			// the warning shows and is not restored when it is hidden.
			fader.badConnectionIndicator.transform.SetAsLastSibling();
		}

		fader.badConnectionIndicator.SetActive(show);
	}

	public void raiseForeground(Action onBackgroundClicked)
	{
		if (!exists(fader))
			return;

		// Assignment replaces any earlier background click handler.
		fader.onBackgroundFaderClick = onBackgroundClicked;
		fader.faderBackground.SetActive(true);
	}

	public void unraiseForeground()
	{
		if (!exists(fader))
			return;

		fader.faderBackground.SetActive(false);
	}

	private bool exists(UnityEngine.Object target, bool silent = false)
	{
		var exists = target != null;

		// Logs an error for a missing target unless silent is set.
		if (!exists && !silent)
			_log.LogError(LogTag, "target for effect not found", false);

		return exists;
	}

	private void updateMode()
	{
		if (onModeChanged != null)
			onModeChanged();
	}
}
