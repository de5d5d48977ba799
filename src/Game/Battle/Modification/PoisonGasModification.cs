/*
 * Battle modification registered as "poison_gas". Before battle it adds to each hero a hidden,
 * infinite, passive buff marked PoisonedPassive, with PoisonDamage taken from the data's
 * poison_dmg. Unlike the fog and rain buffs, this one does not set RemoveOnBufferDeath.
 */
using UnityEngine;
using Game.Battle.Modification;

namespace Game.Battle.Modification {
	[Modification("poison_gas")]
	public class PoisonGasModification : Modification {
		public PoisonGasModification (ILog log) : base (log) {
		}
		
		public override void beforeBattle () {
			base.beforeBattle ();
			for (int i = 0; i < this._heroes.Count; i++) {
				Data.GameObjects.GOHeroBuff buff = new Data.GameObjects.GOHeroBuff();
				buff.IsInfinite = true;
				buff.BuffType = Data.GameObjects.BuffType.Modifier;
				buff.BuffAbilityType = Data.GameObjects.AbilityType.Passive;
				buff.BuffName = "poison_gas";
				buff.ShowInInterface = false;
				buff.PoisonedPassive = true;
				buff.PoisonDamage =  this._modificationData.poison_dmg;
				buff.IsActive = true;
				this._heroes [i].HeroBuffs.addBuff (buff);
			}
		}
	}
}
