/*
 * Player state holder with ids, typed and raw state, profile and team, plus an init flag set
 * through setInit and an onInit event.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;

namespace Game
{
    public interface IPlayerState
    {
        event Action<bool> onInit;

        bool inited { get; }
        /// <summary>
        /// Two ids exist, a long playerId and a string id.
        /// </summary>
        long playerId { get; }
        string id { get; }
        GOPlayer state { get; }
        Dictionary<string, object> stateRaw { get; }
        ProfileBase profile { get; }
        List<string> playerTeam { get; }

        void setInit(bool value);
    }
}
