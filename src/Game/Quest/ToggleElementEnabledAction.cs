/*
 * Turns scene objects on or off by path. To keep an object off, it attaches an ElementDisabler,
 * which deactivates its GameObject whenever it is enabled. The single target path is merged into
 * the targets list, each path is resolved with getTargetOrFinish, and paths that do not resolve
 * are skipped. Enabling removes any disabler before activating, and disabling adds one if it is
 * missing.
 */
using System.Collections.Generic;
using GameGUI;
using Platform;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("ui_elem_enabled", "Other/Toggle GameObject Enable", "turnOn/turnOff element without animation")]
    public class ToggleElementEnabledActionData : BaseActionData
    {
        [ActionField("Target element path:")]
        public string target;

        [ActionField("To enabled:", 1)]
        public bool toEnabled;
        
        [ActionField("Target elements path:", 2)]
        public List<string> targets = new List<string>();
        
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("ui_elem_enabled")]
    public class ToggleElementEnabledAction : BaseAction<ToggleElementEnabledActionData>
    {
        public ToggleElementEnabledAction(ILog log) : base(log)
        {
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            // When targets is non-null, this adds to the data's own list, so the single target
            // stays in it for later runs. Contains prevents adding it twice.
            var targets = data.targets ?? new List<string>();
            if (!targets.Contains(data.target))
            {
                targets.Add(data.target);
            }

            for (int i = 0; i < targets.Count; i++)
            {
                var target = getTargetOrFinish(targets[i]) as GameObject;
                if (target == null)
                {
                    continue;
                }

                var disabler = target.GetComponent<ElementDisabler>();
                // Acts only when the two states differ. toEnabled true with a disabler present
                // removes it; toEnabled false with none adds one; the other two cases leave
                // components alone.
                if (data.toEnabled != (disabler == null))
                {
                    if (data.toEnabled)
                    {
                        // DestroyImmediate removes the disabler before SetActive(true) below
                        // triggers OnEnable. With a deferred Destroy, the disabler would still be
                        // there to switch the object off again.
                        Object.DestroyImmediate(disabler);
                    }
                    else
                    {
                        target.AddComponent<ElementDisabler>();
                    }
                }

                target.SetActive(data.toEnabled);
            }

            actionEnd();
        }
    }

    public class ElementDisabler : MonoBehaviour
    {
        private void OnEnable()
        {
            // This also runs when the component is added to an already active GameObject, since
            // adding an enabled MonoBehaviour there calls OnEnable.
            gameObject.SetActive(false);
        }
    }
}
