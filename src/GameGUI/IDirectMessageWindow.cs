using System;
using Game.Auxiliary;
using Server.Auxiliary;

namespace GameGUI
{
    /// <summary>
    /// The direct-message dialog as its presenter drives it.
    /// </summary>
    public interface IDirectMessageWindow
    {
        event Action onContinueClick;
        event Action onClaimClick;
        void show(string title, string msg, RecompenseHelper reward, bool isClaimButtonActive);
        void animateRecompence(RecompenseHandle recompense);
        void changeButtonState(bool isClaimButtonActive);
    }
}
