/*
 * Declares GUI animation calls, each taking its own settings type, plus a recursive stop for one
 * GameObject.
 */
using UnityEngine;
namespace GameGUI.Animations
{
	public interface IGUIAnimation
	{
		void fadeObject(FaderSettings settings);
		void changeNumber(NumberAdditionSettings settings);
		void slideObject(SlidingSettings settings);
		void scaleObject(ScalingSettings settings);
		void stopAnimationRecursive(GameObject target);
	}
}
