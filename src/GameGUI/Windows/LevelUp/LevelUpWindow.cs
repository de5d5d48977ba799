/*
 * Shows a queue of level-up handles one at a time: the level number, the reward, and one text line
 * for each unlock the level-up model finds. The continue button moves to the next handle, and the
 * window closes after the last one. Every handle is disposed: the current one when moving on, and
 * any still queued when the window closes early.
 */
using System.Collections.Generic;
using Data;
using GameGUI.Windows.LevelUp;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Shows each level the player reached with its reward and what it unlocks, one after another;
	/// closes after the last one.
	/// </summary>
	public class LevelUpWindow : GUIDialog
	{
		[SerializeField] private Text _level;
		[SerializeField] private RewardPanel _rewards;
		[SerializeField] private Button _continueButton;
		[SerializeField] private Transform _unlocks;
		[SerializeField] private Text _unlockPrefab;

		private readonly LazyInjection<ILevelUpModel> _levelUpModel = new LazyInjection<ILevelUpModel>();
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		private Queue<LevelUpHandle> _handlers;
		private LevelUpHandle _current;

		protected override void Awake()
		{
			base.Awake();
			// The template row stays hidden. Only its clones are turned on.
			_unlockPrefab.gameObject.SetActive(false);
			_continueButton.onClick.AddListener(showNext);
		}

		public void show(Queue<LevelUpHandle> handlers)
		{
			_handlers = handlers;
			showNext();
			// showNext closes the window when the queue is empty, so show runs only if the object
			// still exists and a handle was taken.
			if (this != null && gameObject != null && _current != null)
				show();
		}

		protected override void closeImpl()
		{
			disposeCurrent();
			// Handles never shown are disposed when the window closes.
			while (_handlers != null && _handlers.Count > 0)
				_handlers.Dequeue().Dispose();
		}

		private void showNext()
		{
			disposeCurrent();
			if (_handlers == null || _handlers.Count == 0)
			{
				close(true);
				return;
			}
			_current = _handlers.Dequeue();
			_level.text = _current.playerLevelReceived.ToString();
			_rewards.clear();
			_rewards.setRewards(_current.recompense);
			// Clears the unlock lines of the previous level but keeps the template child.
			Platform.SceneUtils.destroyChildren(_unlocks, true, go => go != _unlockPrefab.gameObject);
			foreach (var unlock in _levelUpModel.instance.unlockNames(_current.playerLevelReceived))
			{
				var text = Instantiate(_unlockPrefab, _unlocks);
				text.gameObject.SetActive(true);
				text.text = unlockName(unlock);
			}
		}

		private string unlockName(UnlockItemInfo unlock)
		{
			switch (unlock.type)
			{
				case UnlockItemInfo.Type.pvp_building:
					return _localization.instance.localizedOrKey(LocPath.RegionObjects.PvpBuildingName(unlock.id));
				case UnlockItemInfo.Type.tech_tree_buff:
					return _localization.instance.localizedOrKey(string.Format("player_tech_tree/cabin/{0}/name", unlock.id));
				default:
					// The default case covers avatars. It uses one shared key and passes the type
					// name as the argument.
					return _localization.instance.localizedOrKey("dialog/level_up/unlock", unlock.type.ToString());
			}
		}

		private void disposeCurrent()
		{
			if (_current != null)
				_current.Dispose();
			_current = null;
		}
	}
}
