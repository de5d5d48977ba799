/*
 * Data for the audio group unload action: the name of the object to look up and destroy, reported
 * as a client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("unload_audio_group", "Other/Unload Audio Group", "")]
	public class UnloadAudioGroupActionData : BaseActionData
    {
        [ActionFieldAttribute("Group name:", 0, 75)]
        public string audioGroupName;

        public UnloadAudioGroupActionData()
            : base()
        {
            // empty constructor for work with Windows8 platform
        }

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
    }
}
