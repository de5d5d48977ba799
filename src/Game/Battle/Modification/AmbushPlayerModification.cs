/*
 * Battle modification registered as "ambush_player" that marks itself for the intro screen. Before
 * battle it adds its data's initiative_mod to the BaseInitiative of every player-side hero. For
 * example, initiative_mod 3 on a base of 10 gives 13, and enemy heroes are left unchanged.
 */
using UnityEngine;
using Game.Battle.Modification;

namespace Game.Battle.Modification {
	[Modification("ambush_player")]
	public class AmbushPlayerModification : Modification {
		public AmbushPlayerModification (ILog log) : base (log) {
		}

		public override bool isShowOnIntro { get { return true; } }
		public override string introModifier { get { return "ambush_player"; } }

		public override void beforeBattle () {
			base.beforeBattle ();
			for (int i = 0; i < this._heroes.Count; i++) {
				if (this._heroes [i].Side == Data.GameObjects.HeroSide.Player) {
					this._heroes [i].BaseInitiative += this._modificationData.initiative_mod;
				}
			}
		}
	}
}
