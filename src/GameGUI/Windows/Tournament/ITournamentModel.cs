/*
 * Contract for tournament state: entering, claiming rewards asynchronously, reading and setting a
 * stored place, saving active ids, and change notification.
 */
using System;
using Game.Auxiliary;

namespace GameGUI.Windows.Tournament
{
    public interface ITournamentModel
    {
        event Action onTournamentChange;

        void enter(string id);
        void claim(string id, Action<RecompenseHelper> onDone);
        int? place(string id);
        void place(string id, int place);
        void save(string[] active);
    }
}
