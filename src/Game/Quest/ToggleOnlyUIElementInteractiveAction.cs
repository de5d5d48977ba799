/*
 * Quest action that makes one UI element the only clickable one. Execute starts a coroutine that
 * waits for the target, sends a lock event, covers the global canvas with a blocker, plays a
 * highlight particle on the target and then passes mouse input to the target's pointer handlers
 * itself. A press released over the target ends the action and delivers the click; shutdownActions
 * sends the unlock event, removes the blocker and particle, cancels the coroutine and re-enables
 * the target's raycaster.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Core;
using Data;
using Platform;
using GameGUI;
using System.Collections.Generic;
using System.Collections;

namespace Game.Quest
{
	using ScreenPosition = TutorialTip.ScreenPosition;

	[ActionAttribute("ui_elem_only_interactive")]
	public class ToggleOnlyUIElementInteractiveAction : BaseAction
    {
        private const string BlinkParticleName = "Effects/GUI/TutorialHighlight_Base";

		private IHomeThreadHelper _homeThread;
		private IParticlePlayer _particlePlayer;
		private GameObject _blocker = null;
		private ParticleSystem _particle = null;
		private GameObject _target;
		private ToggleOnlyUIElementInteractiveActionData _data;
		private IScheduler _scheduler;
		private ISchedulerTask _schedulerTask;
		private ICoroutineState _coroutineState;
		private IEventDispatcher _eventDispatcher;
		private GraphicRaycaster _buttonRaycaster;

		public ToggleOnlyUIElementInteractiveAction(IHomeThreadHelper homeThread, ILog log, IEventDispatcher eventDispatcher, IParticlePlayer particlePlayer, IScheduler scheduler)
            : base(log)
        {
			_homeThread = homeThread;
			_particlePlayer = particlePlayer;
            _scheduler = scheduler;
			_eventDispatcher = eventDispatcher;
        }

        public override void Execute(object actionData)
		{
            base.Execute(actionData);
			_data = actionData as ToggleOnlyUIElementInteractiveActionData;

			_coroutineState = _homeThread.executeCoroutine(checkTargetPressed());
		}
		
		private IEnumerator checkTargetPressed()
		{
			PointerEventData pointerDataDummy = new PointerEventData(null);
			List<BaseRaycaster> raycasters = new List<BaseRaycaster>();
			GraphicRaycaster buttonRaycaster = null;

			while(true)
			{
				// _target also reads as null once Unity has destroyed the object, which runs this
				// setup again and first clears the old blocker and particle.
				if(_target == null)
				{
					destroyObjects();
					
					// Passing onlyActive false finds inactive objects too; the check below then
					// waits, one frame at a time, until the target and its parents are active.
					_target = SceneUtils.objectByFuzzyPath(_data.target, null, false);
					
					if(_target == null || !_target.activeSelf || !_target.activeInHierarchy)
					{
						_target = null;
						yield return null;
						continue;
					}
					
					_eventDispatcher.executeEventImmediately("one_element_interactive_lock", true);
					
					// A canvas-filling object placed as the last sibling sits above the other UI;
					// its Text component, being a Graphic, takes the raycasts, so clicks do not
					// reach elements below.
					_blocker = new GameObject("Blocker_for_all_but_"+_target.name, typeof(RectTransform), typeof(Text));
					_blocker.transform.SetParent(GUICanvasGlobalContainer.globalCanvas.transform);
					_blocker.transform.SetAsLastSibling();
					GUIUtils.fillParent(_blocker.GetComponent<RectTransform>(), false, Vector2.zero, GUIUtils.Slouch.Center);
					
					_particle = _particlePlayer.playUIParticle(BlinkParticleName, _target.GetComponent<RectTransform>(), true);
					
					// The particle's parent gets a RectTransform to take the offset from the data,
					// and a LayoutElement that ignores layout so a layout group does not move it.
					RectTransform particleParentRectTransform = _particle.transform.parent.gameObject.AddComponent<RectTransform>();
					particleParentRectTransform.anchoredPosition = _data.effectOffset.toVector();
					
					LayoutElement layoutElement = _particle.transform.parent.gameObject.AddComponent<LayoutElement>();
					layoutElement.ignoreLayout = true;
					
					raycasters = SceneUtils.objectsOfType<BaseRaycaster>();

					buttonRaycaster = _target.GetComponent<GraphicRaycaster>();
					_buttonRaycaster = buttonRaycaster;
					// The target's own GraphicRaycaster is disabled while the action runs and is
					// enabled again after the click or on shutdown.
					if(buttonRaycaster != null)
					{
						buttonRaycaster.enabled = false;
					}
				}

				if(Input.GetMouseButtonDown(0))
				{
					if(GUIUtils.isPointerOver(raycasters, _target))
					{
						if(_particle != null)
						{
							_particle.gameObject.SetActive(false);
						}
						
						var pointerDownHandler = _target.GetComponent<IPointerDownHandler>();
						var pointerEnterHandler = _target.GetComponent<IPointerEnterHandler>();
						
						// Since the blocker takes the real events, down, enter, exit, up and click
						// are invoked directly with a dummy event.
						pointerDownHandler.OnPointerDown(pointerDataDummy);
						pointerEnterHandler.OnPointerEnter(pointerDataDummy);
						
						bool entered = true;
						
						// While the button is held, enter or exit is sent each frame, depending on
						// whether the pointer is still over the target.
						while(!Input.GetMouseButtonUp(0))
						{
							entered = GUIUtils.isPointerOver(raycasters, _target);
							
							if(entered)
							{
								pointerEnterHandler.OnPointerEnter(pointerDataDummy);
							}
							else
							{
								_target.GetComponent<IPointerExitHandler>().OnPointerExit(pointerDataDummy);
							}
							
							yield return null;
						}
						
						_target.GetComponent<IPointerUpHandler>().OnPointerUp(pointerDataDummy);
						
						if(entered)
						{
							// A release over the target ends the action, then delivers the click
							// and has any ButtonExtended check its click event at once.
							actionEnd();

							_target.GetComponent<IPointerClickHandler>().OnPointerClick(pointerDataDummy);

							if(buttonRaycaster != null)
							{
								buttonRaycaster.enabled = true;
							}

							if(_target != null)
							{
								ButtonExtended buttonExt = _target.GetComponent<ButtonExtended>();
								if(buttonExt != null) {
									buttonExt.checkClickEventImmediately();
								}
							}

							yield break;
						}
						else
						{
							// A release elsewhere shows the highlight again and the loop waits for
							// the next press.
							if(_particle != null)
							{
								_particle.gameObject.SetActive(true);
							}
							continue;
						}
					}
				}

				yield return null;
			}
		}
		
		private void destroyObjects()
		{
			if(_blocker) {
				GameObject.Destroy(_blocker);
				_blocker = null;
			}
			
			if(_particle != null) {
				GameObject.Destroy(_particle.gameObject);
				_particle = null;
			}
		}

		protected override void shutdownActions()
		{
			_eventDispatcher.executeEventImmediately("one_element_interactive_lock", false);
			destroyObjects();

			if(_coroutineState != null)
			{
				_coroutineState.cancel();
				_coroutineState = null;
			}

			if(_buttonRaycaster != null)
			{
				_buttonRaycaster.enabled = true;
				_buttonRaycaster = null;
			}

            base.shutdownActions();
		}
	}
}
