/*
 * Declares the booster-opening model: openBooster reports a BoosterWrapper or an error string
 * through callbacks, and heroes can be looked up by id.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Server.Auxiliary;
namespace GameGUI.Screens
{
	/// <summary>
	/// Result handed to openBooster's success callback.
	/// </summary>
	public struct BoosterWrapper
	{
		public string boosterId;
		public string imitateBoosterId;
		public string chestId;
		public List<int> available_item_tiers;
		public RecompenseHandle handle;
		public IList<BoosterHero> heroes;
	}
	public interface IBoosterScreenModel : IServerModel, IDisposable
	{
		PlayerHero heroFromInventory(string heroId);
		void openBooster(string boosterId, Action<BoosterWrapper> onDone, Action<string> onError);
	}
}
