/*
 * Declares a GUIView subclass that has no members of its own.
 */
namespace GameGUI {

	public class DebugPanelController : GUIView {

	}
}
