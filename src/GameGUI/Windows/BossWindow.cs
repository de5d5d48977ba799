/*
 * Gameplay window that also exposes a stat button reference.
 */
using Data.GameObjects;
using GameGUI.ListView;
using GameGUI.Widgets;
using UnityEngine.UI;

namespace GameGUI.Windows {
    public class BossWindow : GameplayWindow {
        public Button statButton;
	}
}
