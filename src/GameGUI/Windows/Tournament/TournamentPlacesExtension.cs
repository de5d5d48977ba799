/*
 * Extension methods that turn raw tournament data into UserWrapper view items. Each item gets the
 * reward for the user's place and a flag for the user one place above the player.
 */
using System.Collections.Generic;
using Common;
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using Game.Requirements;
using GameGUI.Notification;
using UnityEngine;

namespace GameGUI.Windows.Tournament
{
	public static class TournamentPlacesExtension
	{
		/// <summary>
		/// Returns null for null data, null users or an unknown id.
		/// </summary>
		public static GOTournamentUser userById(this GOTournamentData data, string id)
		{
			GOTournamentUser result = null;
			if (data != null && data.users != null)
			{
				data.users.TryGetValue(id, out result);
			}
			return result;
		}

		public static UserWrapper userWrapped(this GOTournamentData data, string selfId, string userId)
		{
			if (data.users == null || data.tour_rewards == null)
				return null;

			var self = data.userById(selfId);
			if (self == null)
				return null;

			GOTournamentUser user = data.userById(userId);
			if (user == null)
				return null;

			var place = user.place;
			var self_bool = userId == selfId;
			RecompenseHelper reward;
			// A missing reward leaves null. The flag is true only for the user directly above
			// self, e.g. self place 5 and user place 4.
			data.tour_rewards.parsed.TryGetValue(place, out reward);
			return new UserWrapper(null, userId, self_bool, place == self.place - 1, user, reward);
		}

		public static List<UserWrapper> usersWrapped(this GOTournamentData data, string selfId, int? selfPlaceChange = null)
		{
			List<UserWrapper> result = new List<UserWrapper>();

			// An empty list results when users, self or tour_rewards is missing. Only the self row
			// gets selfPlaceChange.
			if (data.users == null)
				return result;

			var self = data.userById(selfId);

			if (self == null)
				return result;
			if (data.tour_rewards == null)
				return result;

			foreach (var user in data.users)
			{
				var key = user.Key;
				var place = user.Value.place;
				var isSelf = key == selfId;
				RecompenseHelper reward;
				data.tour_rewards.parsed.TryGetValue(place, out reward);
				result.Add(new UserWrapper((isSelf ? selfPlaceChange : null), key, isSelf,
					place == self.place - 1, user.Value, reward));
			}

			return result;
		}
	}
}
