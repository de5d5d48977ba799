/*
 * Extension helpers that pull the command name and the user-state dictionary out of server event
 * messages, merge user state across several events, and turn a user state into a reward via
 * RecompenseParser.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Game.Auxiliary;

namespace Server
{
	//описывает расположение полей полученных через серверный протокол сообщений об изменении состояния пользователя
	//для упрощения периодического обновления полей при поступлении новых данных
	public static class ServerMessageUtility
	{
		private const string UsersKey = "users";
		
		public static string getCommandFromEvent(this Dictionary<string, object> serverMessage )
		{
			if (serverMessage == null || !serverMessage.ContainsKey("name")) return null;
			return (string) serverMessage["name"];
		}
	
		/// <summary>
		/// Returns the value of the first entry under "users", or null when that section is
		/// missing, empty, or its first value is not a dictionary.
		/// </summary>
		public static Dictionary<string,object> getUserFromEvent(this Dictionary<string, object> serverMessage)
		{
			var users = serverMessage.firstByPath<Dictionary<string, object>>(UsersKey);

			// check for incorrect event with empty users
			if (users == null || users.Count == 0) return null;

			var userEntry = users.First().Value;
			return userEntry as Dictionary<string, object>;
		}

		/// <summary>
		/// Each event's user state is merged, in list order and with MergeCommand.Merge, into one
		/// new dictionary.
		/// </summary>
		public static Dictionary<string, object> getUserMergedFromEvents(List<object> eventsList)
		{
			var userResult = new Dictionary<string, object>();
			foreach (var eventEntry in eventsList)
			{
				var userEntry = getUserFromEvent(eventEntry as Dictionary<string, object>);
				userResult.mergeDictionary(userEntry, MergeObject.MergeCommand.Merge);
			}
			return userResult;
		}
		
		/// <summary>
		/// Only the first event whose name equals commandName is used; if that event has no user,
		/// the result is null even when a later matching event has one.
		/// </summary>
		public static Dictionary<string,object> getUserFromEvents(this List<object> eventsList, string commandName)
		{
			if (eventsList == null) return null;
			var result = 
				from eventEntry in eventsList
				let eventDict = eventEntry as Dictionary<string, object>
				where eventDict != null let command = eventDict.getCommandFromEvent() where command == commandName
				select eventDict;
			return result.Select(eventDict => eventDict.getUserFromEvent()).FirstOrDefault();
		}

		public static RecompenseHelper rewardFromUser(this Dictionary<string,object> userState)
		{
			if (userState == null) return null;
			return new RecompenseParser().parse(userState);
		}
		
	}
}
