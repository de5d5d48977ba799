/*
 * Battle modification registered as "fog". Before battle it gives each hero on both sides a
 * hidden, infinite, passive buff named fog whose BlockChance is the data's dodge_mod. It also sets
 * isShowOnDodge.
 */
using UnityEngine;
using Game.Battle.Modification;

namespace Game.Battle.Modification {
	[Modification("fog")]
	public class FogModification : Modification {
		public FogModification (ILog log) : base (log) {
		}

		public override bool isShowOnDodge { get { return true; } }

		public override void beforeBattle () {
			base.beforeBattle ();
			for (int i = 0; i < this._heroes.Count; i++) {
				// The buff is created inside the loop, so each hero holds its own buff object
				// rather than one shared instance.
				Data.GameObjects.GOHeroBuff buff = new Data.GameObjects.GOHeroBuff();
				buff.IsInfinite = true;
				buff.BuffType = Data.GameObjects.BuffType.Modifier;
				buff.BuffAbilityType = Data.GameObjects.AbilityType.Passive;
				buff.BuffName = "fog";
				buff.ShowInInterface = false;
				buff.BlockChance = this._modificationData.dodge_mod;
				buff.RemoveOnBufferDeath = false;
				buff.IsActive = true;
				this._heroes [i].HeroBuffs.addBuff (buff);
			}
		}
	}
}
