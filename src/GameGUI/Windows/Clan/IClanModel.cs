/*
 * Declares the clan model: reference lists for countries and image templates, a data-received
 * flag, many change events, and calls for creating, editing, joining, searching, membership,
 * ranks, requests and invites.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Game;
namespace GameGUI.Windows.Clan
{
	public interface IClanModel : IServerModel, IDisposable
	{
		bool isDataReceived { get; }
		List<string> clanCountries { get; }
		List<ClanImages.ColourTemplate> clanImgColours { get; }
		List<ClanImages.ImageTemplate> clanEmblems { get; }
		List<ClanImages.ImageTemplate> clanBackgrounds { get; }
		event Action<List<GOClanMeta>> onClanLadderReceived;
		event Action<GOExtraClanInfo> onClanProfileReceived;
		event Action onClanInfoReceived;
		event Action<GOClan> onPlayerClanUpdate;
		event Action<string> onClanChangeFailed;
		event Action onUsersInfoLoad;
		event Action<string> onClanRequestLogUpdate;
		event Action onClanMemebersUpdate;
		event Action onClanRequestUpdate;
		event Action onClanCandidatesUpdate;
		event Action onClanInvitesUpdate;
		event Action onInviteUpdate;
		event Action<string> onInviteCandidate;
		event Action onClanGetDataComplete;
		event Action onClanDestroed;
		void clanCreate(ClanCreateParams parameters);
		void clanEdit(ClanCreateParams parameters);
		void clanJoin(string clan_id);
		void clanDestroy();
		/// <summary>
		/// Takes numeric filters for rating, size and availability plus region, page and name text.
		/// </summary>
		void clansSearch(int rating, int size, string region, int page, string name, int available);
		void getMyInvites();
		void getClanProfile(string clan_id);
		/// <summary>
		/// Takes a list of clan ids rather than a single one.
		/// </summary>
		void loadClanInfo(List<string> clan_ids);
		void loadClanCandidates();
		void leaveClan(string user_id);
		void changeClanLead(string user_id);
		/// <summary>
		/// isUp selects the direction of the rank change.
		/// </summary>
		void changeRank(string user_id, bool isUp);
		void inviteUser(string user_id);
		void loadRequestsInfo();
		void loadCandidatesInfo();
		void applyRequest(string request_id);
		void rejectRequest(string request_id);
		void applyInvite(string clan_id);
		void rejectInvite(string clan_id);
		/// <summary>
		/// Returns an InviteReason for a user id, the type IProfileView.setInviteClan accepts.
		/// </summary>
		InviteReason getInviteReason(string userId);
		void loadEmptyClans(List<string> clanList);
		string getUserCountry();
		List<GOClanMember> getMyClanMembers();
		/// <summary>
		/// Takes a dictionary of member info keyed by string, unlike getMyClanMembers, which takes
		/// nothing.
		/// </summary>
		List<GOClanMember> getClanMembers(Dictionary<string, GOClanMemberInfo> clanMembers);
		List<GOClanRequest> getMyClanRequests();
		List<GOClanCandidates> getMyClanCandidates();
	}
}
