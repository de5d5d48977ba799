/*
 * Quest action that looks up an object by the audio group name with GameObject.Find, destroys it
 * if found, and ends either way; Find does not return inactive objects.
 */
using Core;

namespace Game.Quest
{
	using UnityEngine;

	[ActionAttribute("unload_audio_group")]
	public class UnloadAudioGroupAction : BaseAction
    {
		public UnloadAudioGroupAction(ILog log)
            : base(log)
        {
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            string groupName = (actionData as UnloadAudioGroupActionData).audioGroupName;
            GameObject group = GameObject.Find(groupName);

            if (group != null)
            {
                GameObject.Destroy(group);
            }

            actionEnd();
		}
	}
}
