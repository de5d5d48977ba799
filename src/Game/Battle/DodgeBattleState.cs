/*
 * Battle state that plays the consequence of a dodge: it reuses the model's current step and ends
 * the turn afterwards.
 */
using System;
using Game.Sequences;
using Data.GameObjects;
using Data.Battle;

namespace Game.Battle
{
	public class DodgeBattleState : BattleState
	{
		public DodgeBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(log, battleModel, battleController)
		{
		}
		
		public override BattleStep getNextStep()
		{
			return _battleModel.currentStep;
		}
		
		public override SequenceQuery getSequenceQuery(BattleStep step)
		{
			SequenceQuery query = new SequenceQuery();
			query.specialName = string.Empty;
			query.category = CutsceneSequenceCategory.Consequence;
			// The step must have a Defender, or defender is null here. A player defender gives
			// Dodge and any other side gives DodgeDefend.
			var defender = Array.Find(step.Heroes, hero => hero.Role == HeroRole.Defender);
			query.action = defender.Side == HeroSide.Player ? SequenceType.Dodge : SequenceType.DodgeDefend;
			FillQueryWithHeroes(step, query);
			return query;
		}

		public override BattleStateType getNextState()
		{
			// Ends the turn that ActionBattleState left open when it sent a free-attack dodge
			// here.
			_battleModel.battleGenerator.turnEnd();
			return BattleStateHelper.getBattleState(_battleModel);
		}
	}
}
