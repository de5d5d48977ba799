/*
 * Battle modification registered as "rain". Before battle it adds to each hero its own hidden,
 * infinite, passive buff whose RangeDamageCoef is the data's range_attack_mod. It also sets
 * isShowOnDamage.
 */
using UnityEngine;
using Game.Battle.Modification;

namespace Game.Battle.Modification {
	[Modification("rain")]
	public class RainModification : Modification {
		public RainModification (ILog log) : base (log) {
		}

		public override bool isShowOnDamage { get { return true; } }

		public override void beforeBattle () {
			base.beforeBattle ();
			for (int i = 0; i < this._heroes.Count; i++) {
				Data.GameObjects.GOHeroBuff buff = new Data.GameObjects.GOHeroBuff();
				buff.IsInfinite = true;
				buff.BuffType = Data.GameObjects.BuffType.Modifier;
				buff.BuffAbilityType = Data.GameObjects.AbilityType.Passive;
				buff.BuffName = "rain";
				buff.ShowInInterface = false;
				buff.RangeDamageCoef = this._modificationData.range_attack_mod;
				buff.RemoveOnBufferDeath = false;
				buff.IsActive = true;
				this._heroes [i].HeroBuffs.addBuff (buff);
			}
		}
	}
}
