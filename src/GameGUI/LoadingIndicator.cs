/*
 * GUI view with no members beyond those of GUIView.
 */
using UnityEngine;

namespace GameGUI
{
	public class LoadingIndicator : GUIView
	{
	}
}
