/*
 * A GUIView screen that registers itself with the GUI manager on Start, raises onOpen after
 * showing and onClose before closing. On destruction it raises onDestroy, drops every subscriber,
 * then starts a coroutine that waits one frame before asking the platform to unload unused assets.
 */
using System.Collections;
using UnityEngine;

namespace GameGUI
{
    public class GUIScreen : GUIView, IGUIScreen
    {
        public event System.Action<GUIScreen> onOpen;
        public event System.Action<GUIScreen> onClose;
        public event System.Action<GUIScreen> onDestroy;

        public virtual UIMode uiMode => UIMode.Labels_Panels;
        public virtual bool isProfileButtonAvalible => false;
        /// <summary>
        /// The screen's name is its scene's name, not the GameObject's.
        /// </summary>
        public override string name => gameObject.scene.name;

        public GUIScreen() { }

        protected override void Start()
        {
            guiManager.instance.registerScreen(this);
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Raised after base.OnDestroy but before the events are cleared, so handlers still get
            // this final call.
            onDestroy?.Invoke(this);

            //Cleanup subscription
            onOpen = null;
            onClose = null;
            onDestroy = null;

            //Force cleanup in the background
            IHomeThreadHelper helper = TheGame.ioc.getClass<IHomeThreadHelper>();

            helper.executeCoroutine(cleanupCoroutine());
        }

        public override void show()
        {
            base.show();
            onOpen?.Invoke(this);
        }

        public override void close()
        {
            onClose?.Invoke(this);
            base.close();
        }

        IEnumerator cleanupCoroutine()
        {
            yield return null;
            platform.instance.unloadUnusedAssets();
        }
    }
}
