/*
 * Wraps a server connection so that pending operations block input. If a block lasts past
 * InvisiblePhaseTimeout, it switches to a visible state that reflects the connection quality.
 * Explicit blocks (beginUIBlock/endUIBlock) and per-message blocks (sendWithUIBlock) share one
 * UITasks instance. Once an explicit block is active, message replies do not lift it; only
 * endUIBlock does. Connection-state events update goodConnection and the indicator.
 */
using System;
using System.Collections.Generic;
using Data.Server;
using GameGUI;

namespace Server.Auxiliary {
	public class ClientWithUI : IClientWithUI {
		private const string LogTag = "ClientWithUI";
		private const int InvisiblePhaseTimeout = 1000;
		private const int GoodConnectionTimeout = 3000;

		private readonly ILog _log;
		private readonly IServer _connection;
		private readonly IScheduler _scheduler;
		private readonly IGameEffects _gameEffects;

		private bool _complexOperation;
		private UITasks _uiTasks;

		public ClientWithUI(ILog log, IServer connection, IScheduler scheduler, IGameEffects gameEffects) {
			_log = log;
			_connection = connection;
			_scheduler = scheduler;
			_gameEffects = gameEffects;

			goodConnection = true;
			_connection.connectionStateCallback += onConnectionStateChangedHandler;
		}

		public IServer connection { get { return _connection; } }

		public bool pendingOperation { get { return _uiTasks != null; } }

		public bool goodConnection { get; private set; }

		public void Dispose() {
			_connection.connectionStateCallback -= onConnectionStateChangedHandler;
		}

		public void beginUIBlock() {
			beginUIBlock(true);
		}

		public void endUIBlock() {
			endUIBlock(true);
		}

		/// <summary>
		/// The block is released before the caller's callback runs, so that callback can start a
		/// new block.
		/// </summary>
		public void sendWithUIBlock(SMBase message, Action<string, Dictionary<string, object>> onDone,
				Action<string> onError = null, bool filterResponse = false) {
			beginUIBlock(false);
			_connection.sendMessage(message, (command, userMessage) => {
				endUIBlock(false);
				if (onDone != null) {
					onDone(command, userMessage);
				}
			}, errorMessage => {
				endUIBlock(false);
				if (onError != null) {
					onError(errorMessage);
				}
			}, filterResponse);
		}

		private void beginUIBlock(bool complexOperation) {
			if (_uiTasks != null) {
				// Blocks are not counted; a nested begin only merges the flag, so two messages in
				// flight share one block and the first reply lifts it.
				_complexOperation |= complexOperation;
				return;
			}
			_gameEffects.blockInput(true);
			_uiTasks = new UITasks(_scheduler, updateActivityIcon);
			_complexOperation |= complexOperation;
		}

		private void endUIBlock(bool complexOperation) {
			if (_uiTasks == null) {
				return;
			}
			// Example: beginUIBlock() followed by a sendWithUIBlock reply leaves input blocked
			// until endUIBlock() is called.
			if (_complexOperation && !complexOperation) {
				return;
			}
			_uiTasks.Dispose();
			_uiTasks = null;
			_gameEffects.unblockInput();
			// Releasing the block also clears any bad-connection indicator shown during the faded
			// phase.
			_gameEffects.badConnection(false);
			_complexOperation = false;
		}

		private void onConnectionStateChangedHandler(bool isGoodConnection, string sender) {
			goodConnection = isGoodConnection;
			updateActivityIcon();
		}

		private void updateActivityIcon() {
			if (_uiTasks == null) {
				return;
			}
			// Before the fade, connection changes only update goodConnection; the fade callback
			// then applies the latest value.
			if (_uiTasks.phase == UITasks.Phase.Faded) {
				_gameEffects.blockInput(false, goodConnection);
				_gameEffects.badConnection(!goodConnection);
			}
		}

		private class UITasks : IDisposable {
			private readonly IScheduler _scheduler;
			private readonly ISchedulerTask _invisiblePhase;

			public UITasks(IScheduler scheduler, Action onSlow) {
				phase = Phase.JustBlocked;
				_scheduler = scheduler;
				// After InvisiblePhaseTimeout scheduler units, the block becomes visible and the
				// indicator is refreshed through onSlow.
				_invisiblePhase = _scheduler.schedule(InvisiblePhaseTimeout, _ => {
					phase = Phase.Faded;
					onSlow();
				});
			}

			public enum Phase {
				JustBlocked,
				Faded
			}

			public Phase phase { get; private set; }

			/// <summary>
			/// Removing the scheduled task stops a block that has already ended from fading in
			/// late.
			/// </summary>
			public void Dispose() {
				_scheduler.remove(_invisiblePhase);
			}
		}
	}
}
