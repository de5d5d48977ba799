using System;
using System.Collections.Generic;
using Data.Server.Battle;
using Server.Auxiliary;

namespace Game.Battle
{
    /// <summary>
    /// The battle's commands to the game server; answers carry the user state, whose
    /// battle.&lt;currentBattleId&gt; entry describes the battle.
    /// </summary>
    public interface IBattleServer
    {
        string currentBattleId { get; }
        void requestBattle(string type, SMBattlePreviewParams parameters, Action<Dictionary<string, object>> onDone, Action<string> onError = null);
        /// <summary>
        /// The same request without the slow connection notice.
        /// </summary>
        void requestBattleASYNC(string type, SMBattlePreviewParams parameters, Action<Dictionary<string, object>> onDone);
        void sendStartBattle(bool isAutobattle, Action<Dictionary<string, object>> onDone, Action<string> onError = null);
        void sendFinishBattle(BattleResult result, Action<RecompenseHandle> onDone);
        void cancelWarBattle();
    }
}
