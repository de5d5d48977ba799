/*
 * Works out what a given player level unlocks. LevelUpModel scans three libraries: the PvP
 * buildings, the avatars, and every buff of every tech tree. It keeps the items whose requirements
 * give exactly that level through RequirementsHelper.level. The results come in that order
 * (buildings, avatars, then buffs), each in its library's key order. Nothing is cached, so every
 * call scans again. Each match is reported as an UnlockItemInfo pairing a kind with an id.
 */
using System.Collections.Generic;
using Game;
using Game.Avatar;
using Game.PvP.Building;
using Game.Requirements;

namespace GameGUI.Windows.LevelUp
{
    /// <summary>
    /// Something that opens at a player level: what kind it is and its id.
    /// </summary>
    public class UnlockItemInfo
    {
        /// <summary>
        /// LevelUpWindow localizes by these values. For the avatar kind, the value's name is passed
        /// as an argument to the localization key.
        /// </summary>
        public enum Type
        {
            pvp_building,
            avatar,
            tech_tree_buff
        }

        public Type type;
        public string id;
    }

    /// <summary>
    /// Finds what a player level opens: the PvP buildings, avatars and ship upgrades whose player_level requirement
    /// is exactly that level.
    /// </summary>
    public class LevelUpModel : ILevelUpModel
    {
        private readonly ISimpleLibrary<PvPBuildingTemplate> _buildingsLibrary;
        private readonly ISimpleLibrary<AvatarTemplate> _avatarLibrary;
        private readonly ISimpleLibrary<Game.TechTree.TechTree> _techTreeLibrary;

        public LevelUpModel(ISimpleLibrary<PvPBuildingTemplate> buildingsLibrary, ISimpleLibrary<AvatarTemplate> avatarLibrary,
            ISimpleLibrary<Game.TechTree.TechTree> techTreeLibrary)
        {
            _buildingsLibrary = buildingsLibrary;
            _avatarLibrary = avatarLibrary;
            _techTreeLibrary = techTreeLibrary;
        }

        public List<UnlockItemInfo> unlockNames(int level)
        {
            var result = new List<UnlockItemInfo>();
            foreach (var id in _buildingsLibrary.keys)
            {
                add(result, UnlockItemInfo.Type.pvp_building, id, _buildingsLibrary.itemById(id).requirements, level);
            }
            foreach (var id in _avatarLibrary.keys)
            {
                add(result, UnlockItemInfo.Type.avatar, id, _avatarLibrary.itemById(id).reqs, level);
            }
            foreach (var shipId in _techTreeLibrary.keys)
            {
                var buffs = _techTreeLibrary.itemById(shipId).buffs;
                // A tech tree with no buffs contributes nothing.
                if (buffs == null) continue;
                foreach (var buff in buffs)
                {
                    // The buff's dictionary key, not the ship id, becomes the item id.
                    add(result, UnlockItemInfo.Type.tech_tree_buff, buff.Key, buff.Value.reqs, level);
                }
            }
            return result;
        }

        private static void add(List<UnlockItemInfo> result, UnlockItemInfo.Type type, string id, List<Requirement> requirements, int level)
        {
            // Items with null requirements are skipped. The test is equality, so an item that
            // needs level 5 shows for level 5 only, not for later levels.
            if (requirements != null && RequirementsHelper.level(requirements) == level)
            {
                result.Add(new UnlockItemInfo { type = type, id = id });
            }
        }
    }
}
