/*
 * Drives the button's pressed Bool animator parameter from its pointer events, using the name
 * configured as the pressed trigger.
 */
using UnityEngine;

namespace GameGUI.Animations
{
    public class ButtonAnimation : MonoBehaviour
    {
        public ButtonExtended targetButton;
        private string _pressedAnimationBoolName;
	
        private void Start()
        {
            if (!targetButton)
            {
                targetButton = GetComponent<ButtonExtended>();
            }
            // Without a button or its animator, no handlers are subscribed.
            if (!targetButton || !targetButton.animator)
            {
                return;
            }
            _pressedAnimationBoolName = targetButton.animationTriggers.pressedTrigger;
		
            targetButton.onDown += () => targetButton.animator.SetBool(_pressedAnimationBoolName, true);
            targetButton.onUp += () => targetButton.animator.SetBool(_pressedAnimationBoolName, false);
            // Re-entering while still held restores the pressed look; leaving always clears it.
            targetButton.onEnter += () => targetButton.animator.SetBool(_pressedAnimationBoolName, targetButton.isHeld);
            targetButton.onExit += () => targetButton.animator.SetBool(_pressedAnimationBoolName, false);
        }
    }
}
