/*
 * Dialog that shows clan invites through a carousel and also acts as the carousel's item factory.
 * Each created element is wired so that a row click closes the other rows' panels and re-raises
 * the id, while accept and deny raise string ids and close all panels. setInvitesDataSource
 * destroys the rows created before, then either shows an empty placeholder or builds a new
 * carousel over the list.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using UnityEngine;
using GameGUI.Carousel;

namespace GameGUI.Windows.Clan
{
	public class ClanInvitesWindow : GUIDialog, ICarouselFactory<GOClanMeta>
	{
		public event Action<int> onItemClick;

		public event Action<string> onAcceptMember;

		public event Action<string> onDenyMember;

		public void unFocus()
		{
			foreach (ClanInvitesElement clanInvitesElement in this._inviteItems)
			{
				clanInvitesElement.unselectContext(-1);
			}
		}

		public ICarouselItem<GOClanMeta> Create(RectTransform parent)
		{
			// Each element is tracked so that unFocus and clearData can reach it later.
			ClanInvitesElement clanInvitesElement = this._clanItemPrefab.gameObject.InstantiateInParent<ClanInvitesElement>(parent, false);
			clanInvitesElement.onItemClick += delegate (int id)
			{
				if (this.onItemClick != null)
				{
					this.onItemClick(id);
				}
				foreach (ClanInvitesElement clanInvitesElement2 in this._inviteItems)
				{
					clanInvitesElement2.unselectContext(id);
				}
			};
			clanInvitesElement.onAcceptClick += delegate (int id)
			{
				if (this.onAcceptMember != null)
				{
					this.onAcceptMember(id.ToString());
				}
				this.unFocus();
			};
			clanInvitesElement.onDenyClick += delegate (int id)
			{
				if (this.onDenyMember != null)
				{
					this.onDenyMember(id.ToString());
				}
				this.unFocus();
			};
			this._inviteItems.Add(clanInvitesElement);
			return clanInvitesElement;
		}

		public void setInvitesDataSource(List<GOClanMeta> content)
		{
			this.clearData();
			if (content.Count == 0)
			{
				this._emptyInvites.SetActive(true);
			}
			else
			{
				this._emptyInvites.SetActive(false);
				this.unFocus();
				// A new carousel is built on every call, after clearData has destroyed the rows
				// the previous one created.
				this._carousel = new Carousel<GOClanMeta>(this._scrollRect, this, null, null, 2);
				this._carousel.ResetScroller();
				this._carousel.Init(content, false, null, null);
			}
		}

		private void clearData()
		{
			if (this._inviteItems.Count > 0)
			{
				foreach (ClanInvitesElement clanInvitesElement in this._inviteItems)
				{
					UnityEngine.Object.Destroy(clanInvitesElement.gameObject);
				}
				this._inviteItems.Clear();
			}
		}

		private const string LogTag = "ClanInvitesWindow";

		[SerializeField]
		private GameObject _emptyInvites;

		[SerializeField]
		private CarouselVerticalScroller _scrollRect;

		[SerializeField]
		private ClanInvitesElement _clanItemPrefab;

		private Carousel<GOClanMeta> _carousel;

		private List<ClanInvitesElement> _inviteItems = new List<ClanInvitesElement>();
	}
}
