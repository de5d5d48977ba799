/*
 * Holds scene references for a booster display stand and empties its portrait canvas and stand of
 * child objects.
 */
using UnityEngine;
using Platform;


namespace GameGUI.Screens {
public class BoosterStand : MonoBehaviour {
	public Transform cameraPosition;
	public Canvas portraitCanvas;
	public GUICharacterStandPoint stand;

	public void clear() {
		SceneUtils.destroyChildren(portraitCanvas.transform, true);
		SceneUtils.destroyChildren(stand.transform, true);
	}
}

}
