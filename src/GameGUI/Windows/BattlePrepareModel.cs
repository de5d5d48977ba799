/*
 * Keeps three list models for battle preparation: the player's chosen team, the unlocked heroes
 * the player owns, and the enemies. The constructor fills the lists from the team stored in player
 * state, and the "heroes" state handler rebuilds them from the team currently on screen, so edits
 * that are not yet saved survive a server update. swapHeroes and removeTeamHero change the team
 * list and refresh the matching inventory entries. saveChanges sends the team only when it differs
 * from the stored one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.Server.Game;
using Game;
using Game.Battle;
using Game.Quest;
using GameGUI.ListView;
using Server;

namespace GameGUI.Windows
{
    public class BattlePrepareModel : ServerModel, IBattlePrepareModel
    {
        private readonly IPlayerState _playerState;
        private readonly IHomeThreadHelper _homeThread;

        public BattlePrepareModel(ILog log, IServer server, IPlayerState playerState, IHomeThreadHelper homeThread) : base(log, server, false)
        {
            _playerState = playerState;
            _homeThread = homeThread;

            teamHeroesModel = new ItemsListViewEventModel<PlayerHero>();
            inventoryHeroesModel = new ItemsListViewEventModel<PlayerHero>();
            enemiesHeroesModel = new ItemsListViewModel<GOHero>();

            // Only the inventory is sorted: by rarity, then faction, then hero id. The team keeps
            // the order the player set.
            inventoryHeroesModel.sort((first, second) => GOUtils.compareRarityFactionIdent(first.goHero.Rarity, second.goHero.Rarity, first.goHero.Faction, second.goHero.Faction, first.id, second.id));

            updateHeroesLists(_playerState.playerTeam);
        }

        public event Action onHeroStaminaSkipped;
        public event Action onHeroesChanged;

        public void updateEnemies(IEnumerable<GOHero> enemies)
        {
            // Each enemy is inserted at the front, so the order is reversed: enemies A, B, C end
            // up shown as C, B, A.
            List<GOHero> leveled = new List<GOHero>();
            foreach (GOHero hero in enemies)
            {
                leveled.Insert(0, hero);
            }

            enemiesHeroesModel.replace(leveled);
        }

        private List<string> _playerTeamIds
        {
            get
            {
                // Team ids in on-screen order. Both the save and the rebuild after a server update
                // use this list.
                return teamHeroesModel.current.ConvertAll(hero => hero.id);
            }
        }

        public ItemsListViewEventModel<PlayerHero> teamHeroesModel { get; private set; }
        public ItemsListViewEventModel<PlayerHero> inventoryHeroesModel { get; private set; }
        public ItemsListViewModel<GOHero> enemiesHeroesModel { get; private set; }

        /// <summary>
        /// inTeamHeroId names the team slot the player dropped onto, and inAvailableHeroId names
        /// the inventory hero that was dragged. After either branch changes the team, the affected
        /// inventory entries are refreshed so their display matches.
        /// </summary>
        public void swapHeroes(string inTeamHeroId, string inAvailableHeroId)
        {
            PlayerHero inTeam = teamHeroesModel.getItem(playerHero => playerHero.id == inTeamHeroId);
            PlayerHero inAvailable = inventoryHeroesModel.getItem(playerHero => playerHero.id == inAvailableHeroId);
            // When no team hero matches the first id, the dragged hero is appended to the end of
            // the team.
            if (inTeam == null)
            {
                teamHeroesModel.add(inAvailable);
                inventoryHeroesModel.refresh(inAvailable);
            }
            else if (inAvailable == null)
            {
                TheGame.ioc.getClass<ILog>(false).LogError("BattlePrepareModel", "inAvailable == null, this is not expected!", false);
                return;
            }
            else
            {
                // The dragged hero takes the team hero's place. Both inventory entries are
                // refreshed, because both heroes changed team membership.
                teamHeroesModel.replace(inTeam, inAvailable);
                inventoryHeroesModel.refresh(inAvailable);
                inventoryHeroesModel.refresh(inTeam);
            }
        }

        public void removeTeamHero(string inTeamHeroId)
        {
            PlayerHero inTeam = teamHeroesModel.getItem(playerHero => playerHero.id == inTeamHeroId);
            // An id that is not in the team is ignored.
            if (inTeam == null)
            {
                return;
            }
            teamHeroesModel.remove(inTeam);
            inventoryHeroesModel.refresh(inTeam);
        }

        /// <summary>
        /// Team heroes and enemies go to BattleUtility together as one list, so the difficulty
        /// reflects both sides as they are now.
        /// </summary>
        public BattleDifficultyResult getDifficulty()
        {
            List<GOHero> heroes = new List<GOHero>();
            heroes.AddRange(teamHeroesModel.current.ConvertAll(player => player.goHero));
            heroes.AddRange(enemiesHeroesModel.current);
            return BattleUtility.getBattleDifficulty(heroes);
        }

        public void saveChanges(Action onComplete)
        {
            _homeThread.executeCoroutine(saveChangesCoroutine(), onComplete);
        }

        private IEnumerator saveChangesCoroutine()
        {
            // The shown team is compared with the team stored in player state. A message is sent
            // only when they differ.
            List<string> playerSetTeam = _playerTeamIds;
            List<string> serverSetTeam = _playerState.state.heroes.team;
            ICoroutineInstruction teamSaved = null;
            if (!Utils.sequenceEqual(playerSetTeam, serverSetTeam))
            {
                teamSaved = server.sendMessageWait(new SMSetTeam(playerSetTeam));
            }

            // When nothing was sent, the list stays empty and the coroutine finishes at once.
            // Otherwise it yields on each pass until every instruction reports ready.
            List<ICoroutineInstruction> working = new List<ICoroutineInstruction>();

            Utils.addNotNull(working, teamSaved);
            while (Utils.has(working, task => !task.ready))
            {
                yield return null;
            }
        }

        public bool isTacticsEnabled
        {
            get { return _playerState.state.getGlobalFlag(GlobalFlags.tactics); }
        }

        public bool isBattleEnabled
        {
            // The battle button is hidden while the mandatory_tactics flag is set.
            get { return !_playerState.state.getGlobalFlag(GlobalFlags.mandatory_tactics); }
        }

        [ServerMessageHandler("hero_skip_time")]
        public void skipTimeMessageHandler(Dictionary<string, object> message)
        {
            if (onHeroStaminaSkipped != null)
                onHeroStaminaSkipped();
        }

        [UserStateHandler("heroes")]
        public void heroesChangeHandler(Dictionary<string, object> message)
        {
            // The rebuild uses the ids currently on screen, not the server team, so local swaps
            // are kept.
            updateHeroesLists(_playerTeamIds);
            if (onHeroesChanged != null)
            {
                onHeroesChanged();
            }
        }

        /// <summary>
        /// Every unlocked hero goes into the inventory, including heroes in the team. Team ids are
        /// looked up in order, and heroes that are not effective are dropped. Each id is expected
        /// to be present in by_id.
        /// </summary>
        private void updateHeroesLists(List<string> playerTeamIds)
        {
            List<PlayerHero> newTeamHeroesModel = new List<PlayerHero>();
            List<PlayerHero> newInventoryHeroesModel = new List<PlayerHero>();

            PlayerHeroes heroes = _playerState.state.heroes;
            foreach (var i in heroes.by_id)
            {
                PlayerHero playerHero = i.Value;
                if (!playerHero.isLocked())
                    newInventoryHeroesModel.Add(playerHero);
            }

            foreach (string id in playerTeamIds)
            {
                PlayerHero playerHero = heroes.by_id[id];
                if (playerHero.isEffective())
                    newTeamHeroesModel.Add(playerHero);
            }

            teamHeroesModel.replace(newTeamHeroesModel);
            inventoryHeroesModel.replace(newInventoryHeroesModel);

            teamHeroesModel.refresh(false);
            inventoryHeroesModel.refresh(false);
        }
    }
}
