/*
 * Switches for how a battle flow runs. A new instance enables every feature except modal dialogs
 * and leaves the arena unset.
 */
namespace Game.Battle
{
	public class BattleFlowParameters {

		public bool isOpenDialogsModal = false;
		public bool isReplayButtonAvailable = true;
		public bool isReturnOnPreviousScreen = true;
		public bool isPreviewWindowAvailable = true;
		public bool isEnemyHeroesInPreviewAvailable = true;
		public bool isPrepareWindowAvailable = true;
		public bool isShowStartSequence = true;
		public bool isShowEndSequence = true;
		public bool isPassiveAbilitiesAvailable = true;
		public bool isRageEnabled = true;
		public string battleArena = null;
		
		/// <summary>
		/// Returns a new object on each read, so changing it does not affect later reads.
		/// </summary>
		public static BattleFlowParameters noEnemyPreview {
			get {
				return new BattleFlowParameters() {
					isEnemyHeroesInPreviewAvailable = false
				};
			}
		}
	}
}
