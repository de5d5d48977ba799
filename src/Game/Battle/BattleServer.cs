/*
 * Sends the battle commands to the game server and keeps the id of the battle named by the last
 * preview answer. Both preview requests pass the answer through battleReceived, which sets
 * currentBattleId. Start, finish and cancel then send that id, so a preview answer must arrive
 * before them or they carry null. The finish goes through the recompense accruer, which hands back
 * a reward handle. Failed commands are logged under the BattleServer tag.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.Server.Battle;
using Data.Server.Clan;
using Server;
using Server.Auxiliary;

namespace Game.Battle
{
    /// <summary>
    /// Sends battle_preview, battle_start, battle_finish and clan_war_cancel_battle; the battle id
    /// comes from the preview's answer. The finish's rewards come through the recompense accruer.
    /// </summary>
    public class BattleServer : IBattleServer
    {
        private const string LogTag = "BattleServer";
        private const string BattleKey = "battle";

        private readonly ILog _log;
        private readonly IServer _server;
        private readonly IRecompenseAccruer _recompenseAccruer;

        public BattleServer(ILog log, IServer server, IRecompenseAccruer recompenseAccruer)
        {
            _log = log;
            _server = server;
            _recompenseAccruer = recompenseAccruer;
        }

        public string currentBattleId { get; private set; }

        public void requestBattle(string type, SMBattlePreviewParams parameters, Action<Dictionary<string, object>> onDone, Action<string> onError = null)
        {
            // The caller's onError runs after the failure is logged, and onDone receives the user
            // state the answer carries.
            _server.sendMessage(new SMBattlePreview(type, parameters), (command, user) => battleReceived(user, onDone), error =>
            {
                this.onError(error);
                if (onError != null)
                    onError(error);
            }, true);
        }

        public void requestBattleASYNC(string type, SMBattlePreviewParams parameters, Action<Dictionary<string, object>> onDone)
        {
            SMBattlePreview message = new SMBattlePreview(type, parameters);
            // A failed answer is only logged here and onDone is not called. On success, the user
            // states of the answer's events are merged into one before the battle is read.
            _server.sendMessage(message, answer =>
            {
                if (answer.error)
                {
                    onError(answer.errorType);
                    return;
                }
                Dictionary<string, object> user = ServerMessageUtility.getUserMergedFromEvents(answer.eventList);
                battleReceived(user, onDone);
            }, true, false);
        }

        public void sendStartBattle(bool isAutobattle, Action<Dictionary<string, object>> onDone, Action<string> onError = null)
        {
            _server.sendMessage(new SMBattleStart(currentBattleId, isAutobattle), (command, user) =>
            {
                if (onDone != null)
                    onDone(user);
            }, error =>
            {
                this.onError(error);
                if (onError != null)
                    onError(error);
            }, true);
        }

        public void sendFinishBattle(BattleResult result, Action<RecompenseHandle> onDone)
        {
            // A missing kill list is sent as an empty array rather than null.
            var parameters = new SMBattleFinishParams
            {
                qte_count = result.qteWinCount,
                free_attacks_count = result.qteFreeAttackCount,
                dmg = result.dmg,
                dmg_taken = result.dmg_taken,
                heal = result.heal,
                enemy_killed = result.enemy_killed ?? new int[0],
                team_killed = result.team_killed ?? new int[0],
                is_flawless_victory = result.flawless_victory,
                enemy_set_killed = result.enemySetKilled
            };
            // A win is sent as 1 and a loss as 0. Failures go only to the logging handler, and the
            // caller gets no callback.
            _recompenseAccruer.sendWithDeferredAccrue(new SMBattleFinish(currentBattleId, result.isWin ? 1 : 0, parameters), handle =>
            {
                if (onDone != null)
                    onDone(handle);
            }, onError);
        }

        public void cancelWarBattle()
        {
            _server.sendMessage(new SMClanWarCancelBattle(currentBattleId));
        }

        /// <summary>
        /// The battle in the answer becomes the current one.
        /// </summary>
        private void battleReceived(Dictionary<string, object> user, Action<Dictionary<string, object>> onDone)
        {
            // With no user or no battle entry, the previous id stays current. Each key of the
            // entry overwrites the id, so with several keys the last one enumerated wins.
            Dictionary<string, object> battles = user != null ? ObjectUtils.firstByPath<Dictionary<string, object>>(user, BattleKey) : null;
            if (battles != null)
                foreach (string key in battles.Keys)
                    currentBattleId = MergeObject.getFieldName(key);
            // onDone runs whether or not an id was found.
            if (onDone != null)
                onDone(user);
        }

        private void onError(string error)
        {
            _log.LogErrorFormat(LogTag, "Battle command failed: {0}", error);
        }
    }
}
