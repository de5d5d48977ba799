/*
 * Renders one clan invite row: a flag sprite, a context panel that can be shown or hidden, accept
 * and deny items in that panel, and three events that carry the clan id. SetData runs again each
 * time the row is reused. It rebinds the row button and the context item handlers, then picks
 * which items are locked by comparing the clan's member count with the player's clan size setting
 * and by checking the war flag. unselectContext lets a container close the panel on every row
 * except the one whose id it passes.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;
using GameGUI.Windows.Clan;
using Data.GameObjects.Clan;
using Data.GameObjects;
using GameGUI;
using GameGUI.Widgets;

public class ClanInvitesElement : ClanElement
{
    [SerializeField]
    private Image flagImg;

    [SerializeField]
    private GameObject context;

    [SerializeField]
    private Button itemButton;

    [SerializeField]
    private ContextMenuItem access;

    [SerializeField]
    private ContextMenuItem deny;

    private int id;

    private LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();

    public event Action<int> onItemClick;
    public event Action<int> onAcceptClick;
    public event Action<int> onDenyClick;

    public override void SetData(GOClanMeta data)
    {
        // Closes any panel left open from earlier data; it stays open only if the stored id
        // happens to be -1.
        this.unselectContext(-1);
        base.SetData(data);
        base.gameObject.SetActive(true);
        this.flagImg.sprite = this._clanHelper.instance.getFlagSprite(data.region);
        this.id = data.id;
        // Listeners are cleared first so a reused row fires only for its current data, not for
        // every clan it has shown before.
        this.itemButton.onClick.RemoveAllListeners();
        this.itemButton.onClick.AddListener(delegate
        {
            this.onItemClick(data.id);
            this.context.SetActive(!this.context.activeSelf);
        });

        // A full clan blocks accepting but still allows denying; a clan at war blocks both items.
        if (data.user_count >= ClanGOHelper.playerClanData.settings.size)
        {
                this.access.lockContextMenu("accept_invite_unable_full_clan", null);

            this.deny.unlockContextMenu();
        }
        else if (data.clanInfo_on_war)
        {
            this.access.lockContextMenu("clan_in_war", null);
            this.deny.lockContextMenu("clan_in_war", null);
        }
        else
        {
            this.access.unlockContextMenu();
            this.deny.unlockContextMenu();
        }

        if (this.access != null)
        {
            // Removing before adding keeps one handler per item even though SetData runs again on
            // every reuse of the row.
            this.access.onContextItemClick -= new Action(this.acceptRequest);
            this.access.onContextItemClick += new Action(this.acceptRequest);
        }
        if (this.deny != null)
        {
            this.deny.onContextItemClick -= new Action(this.denyRequest);
            this.deny.onContextItemClick += new Action(this.denyRequest);
        }
    }

    private void acceptRequest()
    {
        if (this.onAcceptClick != null)
        {
            this.onAcceptClick(this.id);
        }
    }

    private void denyRequest()
    {
        if (this.onDenyClick != null)
        {
            this.onDenyClick(this.id);
        }
    }

    /// <summary>
    /// Closes the panel unless the id matches this row, so passing the clicked row's id leaves only
    /// that row open.
    /// </summary>
    public void unselectContext(int id)
    {
        if (this.id != id)
        {
            this.context.SetActive(false);
        }
    }

}
