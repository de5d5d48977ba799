/*
 * Opens an encounter screen and finishes immediately, as a quest action. Execute builds battle
 * flow parameters that carry only the modal flag. It then creates a GUIEncounterMediator through
 * the IoC container, passing the encounter id, those parameters and true as constructor arguments.
 * openEncounter does the same for a started mission whose id matches, after detaching itself from
 * onMissionStarted.
 */
using Core;

namespace Game.Quest
{
	[ActionData("open_encounter", "Battle/Open Encounter")]
	public class OpenEncounterActionData : BaseActionData
	{
		[ActionField("Encounter Id:")]
		public string encounterId;

        [ActionField("Is Modal:", 1)]
        public bool isModal = true;

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
	}

	[Action("open_encounter")]
	public class OpenEncounterAction : BaseAction<OpenEncounterActionData>
	{
		private IGameModel _gameModel;

		public OpenEncounterAction (ILog log, IGameModel gameModel) : base(log) {
			_gameModel = gameModel;
		}

		override public void Execute(object actionData)
		{
			base.Execute(actionData);

            Battle.BattleFlowParameters flowParameters = new Battle.BattleFlowParameters();
            // All other flow parameters keep their defaults.
            flowParameters.isOpenDialogsModal = data.isModal;

            IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, new object[] { data.encounterId, flowParameters, true });
			// Ends without waiting for the encounter screen to close.
			actionEnd();
		}

		private void openEncounter(Data.GameObjects.GOMission mission)
		{
			if (mission.id == data.encounterId)
			{
				// Detaches first, so a later mission start with the same id does not open the
				// screen a second time.
				_gameModel.onMissionStarted -= openEncounter;
                Battle.BattleFlowParameters flowParameters = new Battle.BattleFlowParameters();

                IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, new object[] { data.encounterId, flowParameters, true });
				actionEnd();
			}
		}
	}
}
