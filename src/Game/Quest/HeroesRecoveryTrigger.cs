/*
 * Ends a quest step once the number of the player's heroes in recovery status meets the configured
 * count. Execute checks the model at once and ends if the count is already met. Otherwise the base
 * trigger waits for "heroes_recovery_changed" events, and the override re-checks each event's
 * integer payload.
 */
using System.Linq;
using Core;
using Data.GameObjects;

namespace Game.Quest
{
	[Action("heroes_recovery_trigger")]
	public class HeroesRecoveryTrigger : BaseTrigger
	{
		private IGameModel _gameModel;

		public HeroesRecoveryTrigger(ILog log, IEventDispatcher eventDispatcher, IGameModel gameModel) : base(log, eventDispatcher)
		{
			_gameModel = gameModel;
		}

		protected override string triggerName
		{
			get
			{
				return "heroes_recovery_changed";
			}
		}

		public override void Execute(object actionData)
		{
			// Stored by hand because the satisfied path below skips base.Execute, and
			// eventExecuted reads _actionData.
			_actionData = actionData;

			if (checkRecoveriedHeroes(getRecoveriedHeroesCount(), (_actionData as HeroesRecoveryTriggerData).heroesCount))
			{
				eventExecuted(getRecoveriedHeroesCount());
			}
			else
			{
				base.Execute(actionData);
			}
		}

		protected override void eventExecuted(object obj)
		{
			// Filters events: an event whose count does not meet the target is dropped and the
			// trigger keeps waiting.
			if(checkRecoveriedHeroes((int)obj, (_actionData as HeroesRecoveryTriggerData).heroesCount))
			{
				base.eventExecuted(obj);
			} 
		}

		/// <summary>
		/// A target of 0 needs exactly zero heroes in recovery. Any other target needs at least
		/// that many. For example, a target of 2 with 3 recovering passes.
		/// </summary>
		private bool checkRecoveriedHeroes(int currentRecoveriedHeroes, int needHeroesCount) 
		{
			if (needHeroesCount == 0)
			{
				if (currentRecoveriedHeroes == 0)
				{
					return true;
				}
			}
			else
			{
				if (currentRecoveriedHeroes >= needHeroesCount)
				{
					return true;
				}
			}

			return false;
		}

		private int getRecoveriedHeroesCount()
		{
			return _gameModel.player.heroes.by_id.Values.ToList().FindAll(hero => hero.status == GOHeroStatus.recovery).Count;
		}
	}
}
