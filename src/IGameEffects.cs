/*
 * Contract for screen-wide effects: faders, letterbox bars with timed transitions and completion
 * callbacks, input blocking tracked per optional sender, a bad-connection indicator and a
 * mode-change event.
 */
using System;
using GameGUI;

public interface IGameEffects
{
    event Action onModeChanged;

    bool inputBlocked { get; }
    bool letterboxed { get; }

    void showFader(bool simple, float? duration = null, Action onFadeIn = null);
    void hideFaders(float? duration = null, Action onFadeOut = null);
    void letterboxing(float time = 0.5f, bool showText = true, Action onComplete = null);
    void unLetterboxing(float time = 0.5f, Action onComplete = null);
    void blockInput(bool silent = false, bool? isBlocked = null, BlockSender? sender = null);
    void unblockInput(BlockSender? sender = null);
    void unblockInputFromAll();
    void badConnection(bool show, string sender = null);
}
