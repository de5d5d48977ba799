/*
 * Hero tasks model: task list and change event, start with a hero team, claim with a reward
 * callback, and old-task cleanup.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.Auxiliary;
namespace GameGUI.Windows.HeroTask
{
	public interface IHeroTasksModel : IServerModel, IDisposable
	{
		event Action onHeroTasksChanged;
		List<HeroTaskWrapper> tasks { get; }
		void start(string id, List<string> team);
		void claim(string id, Action<RecompenseHelper> onDone);
		void cleanOldTasks();
	}
}
