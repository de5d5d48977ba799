/*
 * List view for clan invites that registers each pooled row, forwards row clicks and relays accept
 * and deny as string ids. A click on one row closes the context panels of the other rows.
 * Accepting, denying or scrolling closes all panels and, when a data source is set, asks it to
 * update.
 */
using System;
using System.Collections.Generic;
using Controls;
using Data.GameObjects.Clan;

public class ClanInvitesView : ListView<ClanInvitesElement, GOClanMeta>
{
    public event Action<int> onItemClick;

    public event Action<string> onAcceptMember;

    public event Action<string> onDenyMember;

    public void unFocus()
    {
        // Passing -1 closes the panel on every row whose stored id is not -1.
        foreach (ClanInvitesElement item in this.invites)
        {
            item.unselectContext(-1);
        }
        if (this.DataSource != null)
        {
            this.DataSource.Update();
        }
    }

    protected override void SetupPoolItem(ClanInvitesElement item)
    {
        base.SetupPoolItem(item);
        // Rows are tracked here as the pool creates them, because unFocus and the click handler
        // walk this list.
        this.invites.Add(item);
        item.onItemClick += delegate (int id)
        {
            if (this.onItemClick != null)
            {
                this.onItemClick(id);
            }
            foreach (ClanInvitesElement item2 in this.invites)
            {
                item2.unselectContext(id);
            }
        };
        item.onAcceptClick += delegate (int id)
        {
            if (this.onAcceptMember != null)
            {
                this.onAcceptMember(id.ToString());
            }
            this.unFocus();
        };
        item.onDenyClick += delegate (int id)
        {
            if (this.onDenyMember != null)
            {
                this.onDenyMember(id.ToString());
            }
            this.unFocus();
        };
    }

    protected override void scrollChange()
    {
        this.unFocus();
    }

    private List<ClanInvitesElement> invites = new List<ClanInvitesElement>();
}
