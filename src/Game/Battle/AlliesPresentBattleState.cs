/*
 * Battle state for the opening intro, where every hero is shown before fighting begins. The step
 * it builds puts each hero in, using its index in the model's hero list as the id. Player heroes
 * are Attackers and every other side is a Defender. The query uses the Start category and the
 * generator's intro modifier, then BattleStateHelper picks the first real state.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Data.Battle;
using Game.Battle.Generator;
using Game.Sequences;

namespace Game.Battle
{
	public class AlliesPresentBattleState : BattleState
	{
		public AlliesPresentBattleState (ILog log, IBattleModel battleModel, IBattleController battleController) : base (log, battleModel, battleController)
		{
		}

		public override BattleStep getNextStep()
		{
			GOHero[] heroes = _battleModel.getHeroes ();
			List<BattleStepHero> stepHeroes = new List<BattleStepHero> ();
			for (int i = 0; i < heroes.Length; i++)
			{
				BattleStepHero stepHero = new BattleStepHero (_log, i, heroes [i].Side == HeroSide.Player ? HeroRole.Attacker : HeroRole.Defender, heroes [i].Side);
				stepHeroes.Add (stepHero);
			}
				
			var result = new BattleStep { Heroes = stepHeroes.ToArray () };
			return result;
		}

		public override SequenceQuery getSequenceQuery(BattleStep step)
		{
			SequenceQuery query = new SequenceQuery {
				category = CutsceneSequenceCategory.Start
			};
			// Only roles are filled in here, unlike FillQueryWithHeroes, which also adds hero type
			// and name.
			query.heroes = new List<HeroQuery> ();
			for (int i = 0; i < step.Heroes.Length; i++)
			{
				HeroQuery heroQuery = new HeroQuery ();
				heroQuery.heroRole = step.Heroes [i].Role;
				query.heroes.Add (heroQuery);
			}
			query.arena = _battleController.currentArena;

			string modifier = _battleModel.battleGenerator.modification.introModifier;
			// The modifier becomes the special name only when it is non-empty; otherwise the query
			// keeps its default special name.
			if (!string.IsNullOrEmpty (modifier))
			{
				query.specialName = modifier;
			}

			return query;
		}

		public override BattleStateType getNextState ()
		{
			return BattleStateHelper.getBattleState(_battleModel);
		}
	}
}
