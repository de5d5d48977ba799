using System.Collections.Generic;
using Data.GameObjects;
using Data.GameObjects.Tournament;
using Game.Auxiliary;
using Data.GameObjects;
using Game.PvP.Tournaments;

namespace GameGUI.Windows.Tournament
{
    /// <summary>
    /// A tournament of the player with its template; users are filled while it is active.
    /// </summary>
    public class TournamentWrapper
    {
        public readonly string id;
        public readonly GOTournamentData data;
        public readonly TournamentTemplate template;
        public TournamentStatus status;
        public List<UserWrapper> users = new List<UserWrapper>();

        public TournamentWrapper(string id, GOTournamentData data, TournamentTemplate template)
        {
            this.id = id;
            this.data = data;
            this.template = template;
            status = data == null ? TournamentStatus.Disabled : data.statused();
        }

        /// <summary>
        /// The server time the tournament ends at.
        /// </summary>
        public long timeEnd
        {
            get { return data.start + template.duration; }
        }
    }

    /// <summary>
    /// One participant as the tournament list shows them.
    /// </summary>
    public class UserWrapper
    {
        public readonly int? placeChange;
        public readonly string userId;
        public readonly bool isSelf;
        public readonly bool isNext;
        public readonly GOTournamentUser user;
        public readonly RecompenseHelper reward;

        public UserWrapper(int? placeChange, string userId, bool isSelf, bool isNext, GOTournamentUser user, RecompenseHelper reward)
        {
            this.placeChange = placeChange;
            this.userId = userId;
            this.isSelf = isSelf;
            this.isNext = isNext;
            this.user = user;
            this.reward = reward;
        }

        /// <summary>
        /// Only the player one place above may be attacked, and not while in another battle.
        /// </summary>
        public bool isAttackable
        {
            get { return !isSelf && isNext && (user == null || user.on_battle == 0); }
        }

        public int place
        {
            get { return user == null ? 0 : user.place; }
        }
    }
}
