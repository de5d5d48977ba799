/*
 * Declares the clan hero request model: start a request for a hero, look up open and completed
 * requests and their donators, donate with a reward callback, check chat messages, and list
 * requestable heroes and clan requests.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
namespace GameGUI.Windows.Clan
{
	public interface IRequestHeroModel : IServerModel, IDisposable
	{
		event Action onRequestCardChange;
		event Action onCooldownCardChange;
		event Action<string> onRequestCompleted;
		void initRequest(string hero_id);
		RequestData getRequestDataById(string requestId);
		RequestData getRequestCompleteDataById(string requestId);
		void donateHero(string request_id, Action<RecompenseHelper> onDone);
		void checkRequestMessage(Message message, Message msg, bool isNew);
		bool avalibleRequest();
		List<PlayerHero> getHeroToRequests();
		List<GOClanRequest> getClanHeroRequests();
		List<GODonatorsInfo> getMyDonators(string requestId);
		List<GODonatorsInfo> getCompleteDonators(string requestId);
	}
}
