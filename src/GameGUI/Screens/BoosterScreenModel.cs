using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server.Game;
using Game;
using Server;
using Server.Auxiliary;

namespace GameGUI.Screens
{
	/// <summary>
	/// Opens boosters on the server; the reward is held back in a handle of the recompense accruer
	/// until the booster screen shows it.
	/// </summary>
	public class BoosterScreenModel : ServerModel, IBoosterScreenModel
	{
		private const string LogTag = "BoosterScreenModel";
		private readonly IPlayerState _playerState;
		// Lazy: the accruer itself is built with this model.
		private readonly LazyInjection<IRecompenseAccruer> _recompenseAccruer = new LazyInjection<IRecompenseAccruer>();

		public BoosterScreenModel(ILog log, IServer server, IPlayerState playerState) : base(log, server, false)
		{
			_playerState = playerState;
		}

		public PlayerHero heroFromInventory(string heroId)
		{
			PlayerHero hero;
			_playerState.state.heroes.by_id.TryGetValue(heroId, out hero);
			return hero;
		}

		public void openBooster(string boosterId, Action<BoosterWrapper> onDone, Action<string> onError)
		{
			_recompenseAccruer.instance.sendWithDeferredAccrue(new SMBoosterOpen(boosterId), (userMessage, handle) =>
			{
				// The heroes' cards the booster gave stand in the answer as heroes.by_id.ID.exp.
				var heroes = new List<BoosterHero>();
				var byId = userMessage.firstByPath<Dictionary<string, object>>("heroes.by_id");
				foreach (var hero in byId ?? new Dictionary<string, object>())
				{
					heroes.Add(new BoosterHero { id = hero.Key, added = Convert.ToInt32(((Dictionary<string, object>)hero.Value)["exp"]) });
				}
				onDone(new BoosterWrapper { boosterId = boosterId, handle = handle, heroes = heroes });
			}, onError);
		}
	}

	public class BoosterScreenModelReg : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<IBoosterScreenModel, BoosterScreenModel>();
		}
	}
}
