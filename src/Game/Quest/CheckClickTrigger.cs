/*
 * Ends the action when a click reported by a temporary ButtonInteractChecker does not land on an
 * enabled Button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Quest
{

    [Action("check_click_trigger")]
    public class CheckClickTrigger : BaseAction
    {
        ButtonInteractChecker _clickChecker;

        public CheckClickTrigger(ILog log) : base(log)
        {

        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            // A fresh GameObject hosts the checker; shutdownActions unsubscribes and destroys it.
            GameObject checkerGO = new GameObject();
            _clickChecker = checkerGO.AddComponent<ButtonInteractChecker>();
            _clickChecker.onClick += click;
        }

        void click(GameObject clickedObject)
        {
            // A null object, an object without a Button, or a disabled Button all end the action;
            // clicks on an enabled Button are ignored.
            if (clickedObject == null || 
                clickedObject.GetComponent<Button>() == null || 
                !clickedObject.GetComponent<Button>().enabled)
            {
                actionEnd();
            }
        }

        protected override void shutdownActions()
        {
            base.shutdownActions();
            if (_clickChecker != null)
            {
                _clickChecker.onClick -= click;
                UnityEngine.GameObject.Destroy(_clickChecker.gameObject);
            }
        }
    } 
}
