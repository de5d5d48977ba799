/*
 * Applies one battle tactic's level-scaled effects to the attacker of a battle step. preAction
 * gives the attacker's model hero a one-round passive buff with whichever damage, crit and rage
 * coefficients the tactic defines. postAction adds lifesteal healing and self-damage to the
 * attacker's step entry. Every coefficient array is indexed by Level - 1, so Level 1 reads element
 * 0.
 */
using System;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle
{
	public class Tactic
	{
		#region Variables

		protected ILog _log;
		protected IBattleModel _battleModel;
		protected BattleTacticExtension _tacticData;

		#endregion

		#region Logic

		public Tactic(ILog log, IBattleModel model, BattleTacticExtension tacticData)
		{
			_log = log;
			_battleModel = model;
			_tacticData = tacticData;
		}

		public void preAction(BattleStep step)
		{
			BattleStepHero stepAttacker = Array.Find(step.Heroes, hero => hero.Role == HeroRole.Attacker);
			GOHero attacker = _battleModel.getHero(stepAttacker.Id);

			var tacticBuff = new GOHeroBuff();
			tacticBuff.BuffName = _tacticData.TacticName;

			// Only the coefficients the tactic defines are set; the rest keep the buff's default
			// values.
			if (_tacticData.Tactic.DamageCoef != null)
				tacticBuff.DamageCoef = _tacticData.Tactic.DamageCoef[_tacticData.Level - 1];
			if (_tacticData.Tactic.CritDamageCoef != null)
				tacticBuff.CritDamageCoef = _tacticData.Tactic.CritDamageCoef[_tacticData.Level - 1];
			if (_tacticData.Tactic.CritChanceMod != null)
				tacticBuff.CritChanceMod = _tacticData.Tactic.CritChanceMod[_tacticData.Level - 1];
			if (_tacticData.Tactic.AdditionalRageCoef != null)
				tacticBuff.AdditionalRageCoef = _tacticData.Tactic.AdditionalRageCoef[_tacticData.Level - 1];

			tacticBuff.BuffAbilityType = AbilityType.Passive;
			tacticBuff.BuffType = BuffType.Tactic;

			tacticBuff.IsActive = true;
			// The buff lasts one round and is stored on the model's hero, not on the step entry.
			tacticBuff.Rounds = 1;
			attacker.HeroBuffs.addBuff(tacticBuff);
		}

		public void postAction(BattleStep step)
		{
			BattleStepHero stepAttacker = Array.Find(step.Heroes, hero => hero.Role == HeroRole.Attacker);
			GOHero attacker = _battleModel.getHero(stepAttacker.Id);
			BattleStepHero stepDefender = Array.Find(step.Heroes, hero => hero.Role == HeroRole.Defender); // can be null

			if (_tacticData.Tactic.VampireCoef != null)
				stepAttacker.Heal += _battleModel.getHero(stepAttacker.Id).BaseMaxHealth * _tacticData.Tactic.VampireCoef[_tacticData.Level - 1];

			if (_tacticData.Tactic.SelfDamagePercent != null)
			{
				Damage damage = new Damage(_log, null, null);
				float selfDamage = attacker.CurrentHealth * _tacticData.Tactic.SelfDamagePercent[_tacticData.Level - 1];
				// Self-damage is a share of current health and is applied only when more than 1
				// health would remain. At 100 health and 0.2 it deals 20; at 1.5 health and 0.5 it
				// would leave 0.75, so nothing is dealt. When applied, it replaces the step's
				// Damage.
				if (attacker.CurrentHealth - selfDamage > 1)
				{
					damage.addDamage("Self", selfDamage, DamageType.Base);
					stepAttacker.Damage = damage;
				}
			}
		}

		public BattleTacticExtension getTacticData()
		{
			return _tacticData;
		}

		#endregion
	}
}
