/*
 * Declares the clan war contract. It exposes the attacking and defending clans, the time left,
 * player counts and per-clan player lists. Events report matches, battle end or cancel, player
 * count changes and war end. Callers request fresh data through updateBattles and getClanData.
 * onClanDataReceived signals the clan data is available.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;

namespace Game.Clan.ClanWar
{
    public interface IClanWarModel
    {
        event Action<string, string, string, bool> onPlayersMatches;
        event Action<string, string, bool> onBattleEnd;
        event Action<string, string, bool> onBattleCancel;
        event Action onPlayerInBattle;
        /// <summary>
        /// Carries two ints, matching the friend and foe player counts exposed below.
        /// </summary>
        event Action<int, int> onPlayersChange;
        event Action<string> onClanWarEnd;
        event Action onClanDataReceived;

        int additionalTime { get; set; }
        int timeLeft { get; }
        string attackerClan { get; }
        string defenderClan { get; }
        int friendPlayersCount { get; }
        int foePlayersCount { get; }
        bool isClanInWar { get; }
        GOClanInfo friendClanInfo { get; }
        GOClanInfo foeClanInfo { get; }

        Dictionary<string, bool> getPlayers(string clanId);
        Dictionary<string, GOClanWarUser> getPlayersData();
        void updateBattles();
        void getClanData();
    }
}
