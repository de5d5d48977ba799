using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Quest;

namespace GameGUI.Windows.Quests
{
	/// <summary>
	/// Shows the player's current visible quests of one kind, finished ones first, and claims a
	/// finished quest's reward; the list follows the quests model.
	/// </summary>
	public abstract class QuestsListPresenter
	{
		private readonly IGUIManager _guiManager;
		private readonly IPlayerState _playerState;
		private readonly IQuestsModel _questsModel;
		private readonly QuestsWindow _view;

		protected QuestsListPresenter(IGUIManager guiManager, IPlayerState playerState, IQuestsModel questsModel, string title)
		{
			_guiManager = guiManager;
			_playerState = playerState;
			_questsModel = questsModel;

			_view = _guiManager.loadWindow<QuestsWindow>();
			_view.title = title;
			_view.onClaim += claim;
			_view.onClosed += _ => _questsModel.onQuestsChanged -= refresh;
			_questsModel.onQuestsChanged += refresh;
			refresh();
			_view.show();
		}

		protected abstract bool shows(QuestWrapper quest);

		private void refresh()
		{
			var quests = new List<QuestWrapper>();
			foreach (var id in _playerState.state.quests.current.Keys)
			{
				var quest = _questsModel.wrapQuest(id);
				if (quest != null && quest.template != null && quest.template.isVisible() && shows(quest))
					quests.Add(quest);
			}
			quests.Sort((a, b) => b.isFinished.CompareTo(a.isFinished));
			_view.setQuests(quests);
		}

		private void claim(string questId, UnityEngine.Vector3 position)
		{
			_questsModel.onClaim(questId,
				reward => RewardBlender.load().showUI(position, reward),
				error => MessageBoxWindow.showError(error));
		}
	}

	/// <summary>
	/// The daily quests (those that are not daily rewards).
	/// </summary>
	public class QuestsPresenter : QuestsListPresenter
	{
		public QuestsPresenter(IGUIManager guiManager, IPlayerState playerState, IQuestsModel questsModel)
			: base(guiManager, playerState, questsModel, "dialog/quests/title")
		{
		}

		protected override bool shows(QuestWrapper quest)
		{
			return quest.type == QuestType.daily && !quest.template.hasTag(QuestTags.daily_reward);
		}
	}

	/// <summary>
	/// The achievements: the visible quests that are not daily.
	/// </summary>
	public class AchievementsPresenter : QuestsListPresenter
	{
		public AchievementsPresenter(IGUIManager guiManager, IPlayerState playerState, IQuestsModel questsModel)
			: base(guiManager, playerState, questsModel, "dialog/achievements/title")
		{
		}

		protected override bool shows(QuestWrapper quest)
		{
			return quest.type != QuestType.daily;
		}
	}
}
