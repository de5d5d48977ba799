// Plug-in stand-in (stubs/Plugins/NativeEditBox): the native edit box plug-in. Its text is the text
// of the InputField it sits on, where there is one; the native keyboard events never fire here.
using System;
using UnityEngine;
using UnityEngine.UI;

public class NativeEditBox : MonoBehaviour {
    /// <summary>(height, width) of the native keyboard.</summary>
    public event Action<float, float> onHeightChange;
    public event Action OnAndroidBack;

    private string _text = string.Empty;

    public string GetTextNative() {
        InputField field = GetComponent<InputField>();
        return field != null ? field.text : _text;
    }

    public void SetTextNative(string text) {
        _text = text;
        InputField field = GetComponent<InputField>();
        if (field != null) {
            field.text = text;
        }
    }
}
