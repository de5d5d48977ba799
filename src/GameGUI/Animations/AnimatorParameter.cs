/*
 * Holds one Animator parameter setting and applies it to an Animator. The two factories build the
 * Bool and Trigger kinds; Int and Float settings are built by filling the fields directly.
 */
using UnityEngine;

namespace GameGUI.Animations
{
    /// <summary>
    /// A named Animator parameter with its type and value; group names the set it is queued in.
    /// </summary>
    public class AnimatorParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public object value;
        public string group;

        public static AnimatorParameter booling(string name, bool value)
        {
            return new AnimatorParameter { name = name, type = AnimatorControllerParameterType.Bool, value = value };
        }

        public static AnimatorParameter triggerring(string name)
        {
            return new AnimatorParameter { name = name, type = AnimatorControllerParameterType.Trigger };
        }

        public void applyTo(Animator animator)
        {
            switch (type)
            {
                // value must be boxed as exactly bool, int or float to match type; a different
                // boxed type, such as an int for a Float, throws InvalidCastException.
                case AnimatorControllerParameterType.Bool: animator.SetBool(name, (bool)value); break;
                case AnimatorControllerParameterType.Int: animator.SetInteger(name, (int)value); break;
                case AnimatorControllerParameterType.Float: animator.SetFloat(name, (float)value); break;
                // Trigger, and any other type, sets the trigger and ignores value.
                default: animator.SetTrigger(name); break;
            }
        }
    }
}
