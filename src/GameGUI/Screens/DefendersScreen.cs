/*
 * Keeps the defenders screen's window and 3D stand points in sync with the defenders model. Start
 * reuses an already open DefendersWindow, or loads and shows one. It then wires the window's close
 * and prepare events, subscribes to model changes and runs one refresh straight away; OnDestroy
 * removes those same handlers. Each refresh pushes the team to the window, shows a hero preview on
 * one stand point per team member, hides the rest, and then asks the platform to unload unused
 * assets.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Settings;
using Game;
using GameGUI.ListView;
using Platform;
using UnityEngine;

namespace GameGUI.Screens {

/// <summary>
/// Defenders screen, contains stand among top window. Presents defenders collection, able to init its changing.
/// </summary>
public class DefendersScreen : GUIScreen {
	private const string LogTag = "DefendersScreen";

	private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>(); 
	private readonly LazyInjection<IPlatformStuff> _platform = new LazyInjection<IPlatformStuff>();
	private readonly LazyInjection<IDefendersScreenModel> _model = new LazyInjection<IDefendersScreenModel>();  // [inject]
	[SerializeField]
	private GUICharacterStandPoint[] _standPoints;
	private DefendersWindow _defendersWindow;
	public override UIMode uiMode { get { return UIMode.Top_Currency; } }

	protected override void Start() {
		base.Start();

		var defendersWindows = guiManager.instance.getAllWindows<DefendersWindow>();
		if (defendersWindows.Count > 0) {
			_defendersWindow = defendersWindows[0];
		}

		if (_defendersWindow == null) {
			_defendersWindow = guiManager.instance.loadWindow<DefendersWindow>();
			_defendersWindow.show();
		}

		_defendersWindow.onCloseButton += guiManager.instance.openPreviousScreen;
		_defendersWindow.onPrepare += showPrepareDefendersWindow;
		_model.instance.onDefendersChanged += onDefendersChanged;

		// Passing true reports a team change to updateContent, the same flag the model raises when
		// the team itself changed.
		onDefendersChanged(true);  // cause updating
	}

	protected override void OnDestroy() {
		_model.instance.onDefendersChanged -= onDefendersChanged;
		if (_defendersWindow != null) {
			_defendersWindow.onCloseButton -= guiManager.instance.openPreviousScreen;
			_defendersWindow.onPrepare -= showPrepareDefendersWindow;
		}
		base.OnDestroy();
	}

	private void onDefendersChanged(bool teamUpdated) {
		Defenders defenders = _model.instance.defenders;
		// A null team is treated as empty, so every stand point is hidden.
		List<PlayerHero> heroes = defenders.team ?? new List<PlayerHero>();
		_log.instance.LogFormat(LogTag, "updating defenders list to: {0}", heroes.toString(e => e.id));
		_defendersWindow.updateContent(defenders, teamUpdated);

		// Heroes beyond the available stand points are logged but not shown. For example, 5 heroes
		// and 4 points show only the first 4.
		if (_standPoints.Length < heroes.Count) {
			_log.instance.LogError(LogTag, "not enough stand points!");
		}
		for (int i = 0; i < _standPoints.Length; ++i) {
			var point = _standPoints[i];
			if (heroes.Count > i) {
				point.togglePreview(true);
				point.replaceHero(heroes[i].goHero, HeroController.HeroType.Idle);
			} else {
				point.togglePreview(false);
			}
		}

		_platform.instance.unloadUnusedAssets();
	}

	private void showPrepareDefendersWindow() {
		var presenter = IoCHelper.instantiate<PrepareDefendersPresenter>();
		presenter.init();
	}
}

}
