using System.Collections.Generic;
using Game.Auxiliary;
using Game.Requirements;

namespace Game.PvP.Tournaments
{
    /// <summary>
    /// A tournament from the dictionary: how it is shown, how long it runs (seconds) and what joining asks.
    /// </summary>
    public class TournamentTemplate
    {
        public string ident;
        public string type;
        public string title_loc;
        public string description_loc;
        public string picture;
        public int duration;
        public RecompenseHelper join_price;
        public List<Requirement> requirements;
    }
}
