/*
 * Generic list data source that holds a replaceable item list, an extra-row type and separator
 * texts, and signals views through three events. Update and ShowExtraSpace raise OnShowExtraSpace
 * with an index and the current type. showSeparators raises it first with -1, then once for each
 * given index, then raises OnUpdate. The lookup helpers cast the items to one concrete clan list
 * type and return -1 when the list holds a different type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Controls;

public class ExtraDataSource<T> : IListViewDataSource<T>
{
	public event Action OnUpdate;

	public event Action OnDataUpdate;

	public event Action<int, ExtraType> OnShowExtraSpace;

	public ExtraDataSource()
	{
		this._items = new List<T>();
		this.separatorText = new List<string>();
	}

	public int Count
	{
		get
		{
			// Count is 0 when UpdateItems was given null.
			return (this._items != null) ? this._items.Count : 0;
		}
	}

	public T GetItem(int index)
	{
		return this._items[index];
	}

	/// <summary>
	/// Keeps the caller's list reference, so later changes to that list show through. No event is
	/// raised here; a refresh needs Update or another call that fires OnUpdate.
	/// </summary>
	public void UpdateItems(List<T> items)
	{
		this._items = items;
	}

	protected void fireDataUpdateEvent()
	{
		if (this.OnDataUpdate != null)
		{
			this.OnDataUpdate();
		}
	}

	public void showSeparators(IEnumerable<int> spaces)
	{
		this.ShowExtraSpace(-1);
		foreach (int index in spaces)
		{
			this.ShowExtraSpace(index);
		}
		if (this.OnUpdate != null)
		{
			this.OnUpdate();
		}
	}

	public void Update()
	{
		if (this.type != ExtraType.Space && this.OnShowExtraSpace != null)
		{
			this.OnShowExtraSpace(-1, this.type);
		}
		if (this.OnUpdate != null)
		{
			this.OnUpdate();
		}
	}

	public void ShowExtraSpace(int index)
	{
		if (this.OnShowExtraSpace != null)
		{
			this.OnShowExtraSpace(index, this.type);
		}
		// For the Space type OnUpdate is skipped here, which lets showSeparators raise several
		// spaces and refresh once at the end.
		if (this.type != ExtraType.Space && this.OnUpdate != null)
		{
			this.OnUpdate();
		}
	}

	public int getIndexByUserMemberId(string id)
	{
		// The as cast yields null when T is not GOClanMember, so the helper returns -1 instead of
		// throwing; the helpers below follow the same pattern.
		List<GOClanMember> list = this._items as List<GOClanMember>;
		if (list == null)
		{
			return -1;
		}
		return list.FindIndex((GOClanMember x) => x.user.userId == id);
	}

	public int getIndexByUserCandidateId(string id)
	{
		List<GOClanCandidates> list = this._items as List<GOClanCandidates>;
		if (list == null)
		{
			return -1;
		}
		return list.FindIndex((GOClanCandidates x) => x.user.userId == id);
	}

	public int getIndexByRequestId(string id)
	{
		List<GOClanRequest> list = this._items as List<GOClanRequest>;
		if (list == null)
		{
			return -1;
		}
		return list.FindIndex((GOClanRequest x) => x.requestInfo.id == id);
	}

	public int getIndexByInvitesId(int id)
	{
		List<GOClanMeta> list = this._items as List<GOClanMeta>;
		if (list == null)
		{
			return -1;
		}
		return list.FindIndex((GOClanMeta x) => x.id == id);
	}

	public int getOnlineMembersCount()
	{
		List<GOClanMember> list = this._items as List<GOClanMember>;
		if (list == null)
		{
			return -1;
		}
		// Counts members whose status is online; a result of -1 means the items are not a member
		// list, not that zero members are online.
		return (from x in list
		where x.user.userInfo.status == ProfileStatus.online
		select x).Count<GOClanMember>();
	}

	private const int NotFoundItem = -1;

	protected List<T> _items;

	public ExtraType type;

	public List<string> separatorText;
}
