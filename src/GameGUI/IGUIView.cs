using System;

namespace GameGUI
{
    /// <summary>
    /// Anything the GUI shows: a screen, a window, a widget.
    /// </summary>
    public interface IGUIView
    {
        string name { get; set; }
        bool isReady { get; }
        bool isShowed { get; }
        event Action<IGUIView> onReady;
        event Action<IGUIView> onReadyOnce;
        event Action<IGUIView> onClosed;
        void show();
        void hide();
        void close();
        void onBackButton();
        T GetComponent<T>();
    }

    /// <summary>
    /// A screen: the GUI of a scene.
    /// </summary>
    public interface IGUIScreen : IGUIView
    {
        UIMode uiMode { get; }
        bool isProfileButtonAvalible { get; }
    }

    /// <summary>
    /// A window on the window stack; closing it pops it.
    /// </summary>
    public interface IGUIDialog : IGUIView
    {
        event Action<IGUIDialog> onClosing;
        bool isModal { get; set; }
        UIMode uiMode { get; }
        BlurSettings blurSettings { get; }
        bool hidePrevious { get; }
        bool isCleanup { get; }
        void show(bool isModal);
        void close(bool force, bool withAnimation = true);
    }

    /// <summary>
    /// Marks a presenter that a battle mediator drives as one of its states.
    /// </summary>
    public interface IGUIMediatorState
    {
    }
}
