/*
 * Inserts a progress panel right after a given sibling in the UI hierarchy and drives its
 * travelling-sphere animator, either frozen at one position or animated from a previous level
 * toward the current one. load creates the panel once through the GUI loader and stores it in the
 * caller's reference, and later calls leave it unchanged. Both show overloads look up the Animator
 * child and defer their parameter writes through onReady.
 */
using UnityEngine;
using UnityEngine.UI;
using Platform;
using GameGUI.Animations;
using Data;

namespace GameGUI
{
	public class ProgressPanelEncounter : MonoBehaviour
	{
		[SerializeField] Image _flashingProgressSlider;
		public static void load(Transform appendAfter, ref ProgressPanelEncounter instance)
		{
			if(instance != null)
			{
				return;
			}
			var guiLoader = TheGame.ioc.getClass<IGUILoader>();
			instance = guiLoader.loadPanel<ProgressPanelEncounter>(appendAfter.parent);
			instance.transform.SetSiblingIndex(appendAfter.GetSiblingIndex() + 1);
			instance.gameObject.SetActive(true);
		}

		public void show(int count, int currentLevel)
		{
			bool isComplete = (count == currentLevel);
			// The fill runs one level ahead of the sphere. With count 4 and currentLevel 1, the
			// slider shows (1 + 1) / 4 = 0.5 while the sphere sits at 1 / 4 = 0.25.
			_flashingProgressSlider.fillAmount = (currentLevel + 1.0f) / count;
			_flashingProgressSlider.gameObject.SetActive(!isComplete);
			
			
			SceneUtils.findChildRecursive<Transform>(gameObject,"Sphere").gameObject.SetActive(!isComplete);
			Animator sphereAnimator = SceneUtils.findChild<Animator>(gameObject,"ProgressTravel");
			
			float animationOffset = isComplete ? 0.999f : (float)currentLevel / (float)count;
			sphereAnimator.onReady(() =>
			{
				// A zero transition duration jumps straight to the normalized time offset, and
				// Speed 0 then holds the sphere there.
				sphereAnimator.CrossFade("ProgressTravel",0, 0, animationOffset);
				sphereAnimator.SetFloat("Speed", 0.0f);
			});
		}
		
		public void show(int count, int previousLevel, int currentLevel)
		{
			Animator sphereAnimator = SceneUtils.findChild<Animator>(gameObject,"ProgressTravel");
			sphereAnimator.onReady(() =>
			{
				sphereAnimator.SetInteger("Count", count);
				sphereAnimator.SetFloat("ProgressStart", (float)previousLevel / (float)count);
				sphereAnimator.SetBool("ProgressComplete", currentLevel == count);
				sphereAnimator.SetBool("Hide", true);
				sphereAnimator.SetBool("Win", currentLevel > previousLevel);
			});

		}
	}
}
