/*
 * Editor data for a client-side quest action that holds a material keyword name and an enable
 * flag; only the data class is defined here.
 */
using UnityEngine;
using Platform;

namespace Game.Quest
{
	[ActionData("change_material_keyword", "Other/Change Material Keyword")]
	public class ChangeMaterialKeywordActionData : BaseActionData
	{
		[ActionField("Material Keyword:")]
		public string materialKeywordName;

		[ActionField("Is Enable:", 1)]
		public bool isEnable = false;

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
	}
}
