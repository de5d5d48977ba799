/*
 * Reads battle tuning values from a JSON file through disk storage once, in the constructor, and
 * exposes them as read-only data.
 */
using Core;
using Game.Battle;
using Platform;
using UnityEngine;
using Platform.Storage;

namespace Game.Battle
{
	public class BattleParameters: IBattleParameters  {

		private const string FilePath = "battle_parameters.json";
		public BattleParameters (
            ILog log, 
            Platform.Storage.ISimpleDiskStorage simpleStorage
            )
		{
            var dict = simpleStorage.readObject<BattleParametersDict>(BattleParameters.FilePath);
            if (dict != null) {
                // Parameters may still be null if the file's object lacks a parameters entry.
                parameters = dict.parameters;
            } else {
                parameters = new BattleParametersData();
            }
		}

        public BattleParametersData parameters { get; private set; }
    }
    
    public class BattleParametersDict {

        public BattleParametersData parameters;
    }
}
