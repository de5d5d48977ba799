/*
 * Exposes the InputField's protected touch keyboard for outside polling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Chat {
    public class CustomInputField : InputField {

        public TouchScreenKeyboard getkeyBoard() {
            return base.m_Keyboard;
        }
    }
}
