using UnityEngine;

namespace Game.Sequences
{
	/// <summary>
	/// Marks a battle cutscene shot, so the loader can clear the shots under it.
	/// </summary>
	public class BattleCutscene : MonoBehaviour
	{
	}
}
