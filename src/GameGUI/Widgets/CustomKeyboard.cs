/*
 * Single shared on-screen keyboard panel that survives scene loads. It positions its edit area
 * from the native edit box's reported height and width, sends the native text to onSendMessage,
 * and then hides. Hiding clears onSendMessage, so each caller of ShowKeyboard has to subscribe
 * again after the keyboard is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Widgets
{
    public class CustomKeyboard : MonoBehaviour
    {
        [SerializeField] private RectTransform editTextGO;
        [SerializeField] private InputField inputField;
        [SerializeField] private NativeEditBox testNativeEdit;
        [SerializeField] private Button _closeSendBtn;
        [SerializeField] private Button _sendMessageBtn;
        public Action<string> onSendMessage;

        private float _lastHeight;
        private float _lastWidth;
        private float _height;
        private RectTransform _canvas;
        private const int HEIGHT = 1536;

        /// <summary>
        /// Created lazily by ShowKeyboard and reused afterwards. DontDestroyOnLoad in Awake keeps
        /// it across scenes.
        /// </summary>
        private static CustomKeyboard _instance;

        public static CustomKeyboard ShowKeyboard()
        {
            if (_instance == null)
            {
                _instance = TheGame.ioc.getClass<IGUILoader>().loadWidget<CustomKeyboard>(null);
            }
            _instance.show();
            _instance.gameObject.SetActive(true);
            return _instance;
        }

        public void Awake()
        {
            DontDestroyOnLoad(this);
            _canvas = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Reapplies the last known size when the panel is shown again. It then resets the last
        /// height to the -250 marker, so the next reported height counts as a change and is
        /// applied.
        /// </summary>
        private void OnEnable()
        {
            if (_lastHeight > 0 && _lastWidth > 0)
                setSizes(_lastHeight, _lastWidth);
            _lastHeight = -250;
        }

        public void Start()
        {
            _lastHeight = -250;
            _height = 0;
            testNativeEdit.onHeightChange += trySizeChange;
            testNativeEdit.OnAndroidBack += closeSend;
            _closeSendBtn.onClick.RemoveAllListeners();
            _closeSendBtn.onClick.AddListener(closeSend);
            _sendMessageBtn.onClick.RemoveAllListeners();
            _sendMessageBtn.onClick.AddListener(send);
        }

        private void show()
        {
            editTextGO.gameObject.SetActive(true);
        }

        /// <summary>
        /// The native text is read before it is cleared. Deactivating the panel then triggers
        /// OnDisable, which drops the listener.
        /// </summary>
        private void send()
        {
            string text = string.Empty;
            text = testNativeEdit.GetTextNative();
            if (onSendMessage != null)
            {
                onSendMessage(text);
            }
            testNativeEdit.SetTextNative(string.Empty);
            gameObject.SetActive(false);
        }


        private void trySizeChange(float height, float width)
        {
            int heightInt = (int) height;
            // A height equal to the full screen height is ignored, and so is a repeat of the last
            // applied height.
            if (heightInt != Screen.height)
                if (height != _lastHeight)
                {
                    setSizes(height, width);
                }
        }

        private void setSizes(float height, float width)
        {
            // Converts native pixels to the 1536-unit reference height. On a 768-pixel screen the
            // ratio is 2, so a reported 300 moves the edit area to y = -600.
            float ratio = HEIGHT / (float)Screen.height;
            float trueHeight = height * ratio;
            editTextGO.anchoredPosition = new Vector3(editTextGO.anchoredPosition.x,  - trueHeight);
            float widthRatio = _canvas.sizeDelta.x / Screen.width;
            // Converts the width shortfall to canvas units. A width equal to the screen width
            // gives a right offset of 0, and anything narrower pulls the right edge inward.
            editTextGO.offsetMax = new Vector2((width - Screen.width) * widthRatio, editTextGO.offsetMax.y);
            _lastHeight = height;
            _lastWidth = width;
        }

        public void closeSend()
        {
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Clearing here means listeners never survive a hide, whether it comes from send,
            // closeSend or the back key.
            onSendMessage = null;
        }
    }
}
