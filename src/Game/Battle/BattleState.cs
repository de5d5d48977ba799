/*
 * Base class for battle states. Each subclass supplies the next step, the cutscene query for that
 * step and the state that follows. The defaults return empty values and BattleStateType.Neutral.
 * The shared helpers build hero query lists and pick step heroes by side, life state and index
 * from the model.
 */
using System.Collections.Generic;
using Game.Sequences;
using Data.GameObjects;
using Data.Battle;
using Game.Battle.Generator;

namespace Game.Battle
{
	public class BattleState :IBattleState
	{
		protected const string LogTag = "BattleState";

		protected ILog _log;
		protected IBattleModel _battleModel;
		protected IBattleController _battleController;

		/// <summary>
		/// A private parameterless constructor means every instance must be given its log, model
		/// and controller.
		/// </summary>
		private BattleState ()
		{
		}
			
		public BattleState (ILog log, IBattleModel battleModel, IBattleController battleController)
		{
			_battleModel = battleModel;
			_battleController = battleController;
			_log = log;
		}

		public virtual BattleStep getNextStep()
		{
			return default(BattleStep);
		}

		public virtual SequenceQuery getSequenceQuery(BattleStep step)
		{
			return default(SequenceQuery);
		}
			
		protected virtual void FillQueryWithHeroes(BattleStep step, SequenceQuery query)
		{
			query.heroes = new List<HeroQuery> ();
			// Every step hero id must be a valid index, since the hero fetched for it is used
			// without a null check.
			for (int i = 0; i < step.Heroes.Length; i++)
			{
				GOHero hero = _battleModel.getHero (step.Heroes [i].Id);
				HeroQuery heroQuery = new HeroQuery ();
				heroQuery.heroRole = step.Heroes [i].Role;
				heroQuery.heroType = hero.heroType;
				heroQuery.heroName = hero.HeroName;
				query.heroes.Add (heroQuery);
			}
		}

		/// <summary>
		/// The cast to object makes this call the virtual overload with the whole array as one
		/// argument instead of calling itself again.
		/// </summary>
		public void setupGesture(ISpecialGesture gesture, params object[] additionalData) { setupGesture(gesture, (object)additionalData); }
		public virtual void setupGesture(ISpecialGesture gesture, object additionalData = null)
		{
		}
		
		public virtual BattleStateType getNextState ()
		{
			return BattleStateType.Neutral;
		}

		protected List<BattleStepHero> getStepHeroes(HeroSide side, HeroRole role, bool isLive = true, List<int> stepHeroes = null)
		{
			List<BattleStepHero> result = new List<BattleStepHero> ();
			GOHero[] heroes = _battleModel.getHeroes ();
			for (int i = 0; i < heroes.Length; i++)
			{
				if (heroes [i].IsLive == isLive && heroes [i].Side == side)
				{
					// A hero is kept only when its life state and side match, and, when a list of
					// indices is given, its index is in that list. The index becomes the step hero
					// id.
					if (stepHeroes == null || (stepHeroes != null && stepHeroes.Contains (i)))
					{
						result.Add (new BattleStepHero (_log, i, role, heroes [i].Side));
					}
				}
			}

			return result;
		}
	}
}
