using System;
using UnityEngine;

namespace GameGUI.Windows.Tournament
{
    /// <summary>
    /// The running tournament: its players, rewards and battle log.
    /// </summary>
    public interface ITournamentInfoWindow : IGUIDialog
    {
        event Action<string> onAttack;
        Action<GUIDialog> onShow { get; set; }

        void update(TournamentWrapper wrapper);
    }

    /// <summary>
    /// A tournament that can be joined or whose reward can be claimed.
    /// </summary>
    public interface ITournamentPreviewWindow : IGUIDialog
    {
        event Action<string> onEnter;
        event Action<string> onClaim;
        Action<GUIDialog> onShow { get; set; }

        Vector3 claimButtonPosition { get; }

        void update(TournamentWrapper wrapper);
        void updateCollectionWeight(int weight);
    }
}
