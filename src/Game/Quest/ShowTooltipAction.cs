/*
 * Quest action registered as show_tooltip whose Execute runs the base setup and then logs an error
 * that the action is deprecated; it shows nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Core;
using Data;
using GameGUI;

namespace Game.Quest
{
	[ActionAttribute("show_tooltip")]
	public class ShowTooltipAction : BaseAction<ShowTooltipActionData>
    {
        private IGUILoader _guiLoader;
        private ILocalization _localization;

		private GameObject _target = null;
		private GameObject _faderGO = null;

        public ShowTooltipAction(ILog log, IGUILoader guiLoader, ILocalization localization)
            : base(log)
        {
            _guiLoader = guiLoader;
            _localization = localization;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
			_log.LogError(SubTag, "this action is deprecated", false);
		}
		
		/// <summary>
		/// A MonoBehaviour whose drag handler does nothing, so drag events sent to its object have
		/// no effect.
		/// </summary>
		class DragCatcher : MonoBehaviour, IDragHandler
		{
			public void OnDrag(PointerEventData eventData) {}
		}
	}
}
