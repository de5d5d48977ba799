using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// While enabled, gives its graphic's material a random time offset, so copies of an animated
	/// material (the epic portrait pulse) do not run in step.
	/// </summary>
	public class MaterialRandomizer : MonoBehaviour
	{
		private static readonly int TimeOffset = Shader.PropertyToID("_TimeOffset");

		private void OnEnable()
		{
			var graphic = GetComponent<Graphic>();
			if (graphic != null && graphic.material != null)
				graphic.material.SetFloat(TimeOffset, Random.value);
		}
	}
}
