using System.Collections.Generic;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Shows each level the player reached with its reward, one after another; closes after the
	/// last one.
	/// </summary>
	public class LevelUpWindow : GUIDialog
	{
		[SerializeField] private Text _level;
		[SerializeField] private RewardPanel _rewards;
		[SerializeField] private Button _continueButton;

		private Queue<LevelUpHandle> _handlers;
		private LevelUpHandle _current;

		protected override void Awake()
		{
			base.Awake();
			_continueButton.onClick.AddListener(showNext);
		}

		public void show(Queue<LevelUpHandle> handlers)
		{
			_handlers = handlers;
			showNext();
			if (this != null && gameObject != null && _current != null)
				show();
		}

		protected override void closeImpl()
		{
			disposeCurrent();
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
		}

		private void disposeCurrent()
		{
			if (_current != null)
				_current.Dispose();
			_current = null;
		}
	}
}
