/*
 * Plain data holders for map objects, each pairing an id and parent id with a state enum and the
 * fields its label needs. ChestsController reads and rewrites chest states through
 * MapObjectPooled, and each label class casts the MapObject it receives to its matching subclass.
 * Several enums declare aliases that share a value with another member. An alias and its target
 * are therefore the same value at run time and cannot both appear as case labels in one switch.
 */
using System.Collections.Generic;
using Game;
using Game.MapObjects.Data;
using Game.MapObjects.Library;
using UnityEngine;

namespace Game.MapObjects.Data
{
    /// <summary>
    /// A map object that owns a list of sub-objects; for chests this list is scanned in order, and
    /// that order decides which chests stay open.
    /// </summary>
    public class MapObjectPooled<T> : MapObject
    {
        public List<T> pooled { get; set; }
    }

    public class MapObject
    {
        public string id;
        public string parentId;
    }

    public class MapObjectBoss : MapObject
    {
        /// <summary>
        /// Unknown is an alias of NotExisting, while Inactive is a separate value 5 that the Boss
        /// label colors as a warning.
        /// </summary>
        public enum State
        {
            NotExisting = 0,
            Available = 1,
            Active = 2,
            Finished = 3,
            Cooldown = 4,
            Unknown = NotExisting,
            Inactive = 5
        }
        public string eventId;
        /// <summary>
        /// The Boss label passes this value and cooldownDuration to its round timer while the state
        /// is Cooldown.
        /// </summary>
        public long remainCooldownDuration;
        public long cooldownDuration;
        public bool loose;

        public State state;
    }

    public class MapObjectChest : MapObject
    {
        public enum State
        {
            Locked = 0,
            Active = 1,
            Finished = 2,
            /// <summary>
            /// ChestsController assigns Waited to chests beyond the number allowed to be open.
            /// </summary>
            Waited = 3,
            Inactive = Locked,
            Available = Active
        }

        public State state;
    }

    public class MapObjectEncounter : MapObject
    {
        public enum State
        {
            Invisible = 0,
            Locked = 1,
            OnCooldown = 2,
            Active = 3,
            Finished = 4,
            HideCompleted = Invisible,
            Inactive = Locked,
            /// <summary>
            /// Playable but not yet started: the interactor's route for Active starts the mission on the server first.
            /// </summary>
            Available = Active
        }

        public State state;
        public bool isExtraEncounter;
        public int episodesCount;
        public int finishedEpisodes;
        public long sideEncounterReloadTime;
        public int cooldownDuration;

        /// <summary>
        /// Resolves server time from the container on every call; the result turns negative once
        /// the reload timestamp has passed.
        /// </summary>
        public long cooldownRemaining()
        {
            Server.IServerTime serverTime = TheGame.ioc.getClass<Server.IServerTime>(false);
            return sideEncounterReloadTime - serverTime.nowTimestamp;
        }
    }

    public class MapObjectPvPBuilding : MapObject
    {
        /// <summary>
        /// Enemy equals Active and Owned equals UserIsOwner, so only Locked, Active, UserIsOwner
        /// and Free are distinct values.
        /// </summary>
        public enum State
        {
            Locked = 0,
            Active = 1,
            UserIsOwner = 2,
            Owned = UserIsOwner,
            Enemy = Active,
            Free = 3
        }

        public State state;
        public bool hasReward;
        public string sceneObjectId;
    }

    public class MapObjectRegion : MapObject
    {
        public enum State
        {
            Invisible = 0,
            Locked = 1,
            HasMainQuest = 2,
            HasSideQuest = 3,
            Finished = 4,
            /// <summary>
            /// The mission aliases share values with the quest states, and Truce shares Finished's
            /// value.
            /// </summary>
            MissionInactive = HasMainQuest,
            MissinoActive = HasSideQuest,
            Truce = Finished
        }

        public State state;
        public MapObjectPvPBuilding buildingData1;
        public MapObjectPvPBuilding buildingData2;
        public string regionId;
        public string[] extras;
        public int mainQuestsCount;
        public int mainQuestsCompleted;
        public int sideEncountersCount;
        public int sideEncountersCompleted;
        public int shipsCount;
        public int shipsCompleted;
        public int chestsCount;
        public int chestsCompleted;
    }

    public class MapObjectShip : MapObject
    {
        public enum State
        {
            Locked = 0,
            Active = 1,
            PreliminaryEnded = 2,
            Finished = 3,
            Idle = Locked,
            BattleActive = Active,
            BattleFinished = Finished
        }

        public State state;
    }

    public class MapObjectPvPShip : MapObjectShip
    {
        public PvPShipWrapper shipData;
    }

    public class MapObjectWeekly : MapObject
    {
        public enum State
        {
            Locked = 0,
            Active = 1,
            PreliminaryEnded = 2,
            Finished = 3,
            /// <summary>
            /// Unlike the other enums here, every Weekly member has its own value.
            /// </summary>
            MissionIncative = 4
        }

        public string currentDay;
        public State state;
    }
}
