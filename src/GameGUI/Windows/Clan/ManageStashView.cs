/*
 * Stash-share editor with one slider per clan rank. Start wires the apply button and shows it only
 * to players allowed to change the stash. setStashItemsParams gives each slider its limits,
 * current share, member count and stash total. Apply raises onApplyClick with the four slider
 * values in rank order.
 */
using Core;
using Data.GameObjects.Clan;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
  public class ManageStashView : ClanStashWindow
  {
    public event Action<float, float, float, float> onApplyClick;

    [UnityEngine.SerializeField]
    private ClanStashItem leader;

    [UnityEngine.SerializeField]
    private ClanStashItem first_assistant;

    [UnityEngine.SerializeField]
    private ClanStashItem officier;

    [UnityEngine.SerializeField]
    private ClanStashItem member;

    [UnityEngine.SerializeField]
    private Button apply;

    protected override  void Start()
    {
        base.Start();
        apply.onClick.AddListener(applyChanges);
        apply.gameObject.SetActive(ClanGOHelper.PlayerRights.canChangeStash);
    }

    public void setStashItemsParams(Dictionary<ClanMemberRank, float> currentValues, int stashValue)
    {
        // Limits are keyed by the rank's enum name, while counts and shares are keyed by the rank
        // itself; a rank missing from any of them makes the indexer throw.
        Dictionary<string, ClanSettings.StashLimit> limits = ClanGOHelper.playerClanData.stash.limits;
        Dictionary<ClanMemberRank, int> clanCount = ClanGOHelper.playerClanCount;

        leader.setStashData(limits[ClanMemberRank.clan_leader.ToString()].min, limits[ClanMemberRank.clan_leader.ToString()].max,
                            currentValues[ClanMemberRank.clan_leader], clanCount[ClanMemberRank.clan_leader], stashValue);

        first_assistant.setStashData(limits[ClanMemberRank.clan_first_assistant.ToString()].min, limits[ClanMemberRank.clan_first_assistant.ToString()].max,
                                    currentValues[ClanMemberRank.clan_first_assistant], clanCount[ClanMemberRank.clan_first_assistant], stashValue);

        officier.setStashData(limits[ClanMemberRank.clan_officer.ToString()].min, limits[ClanMemberRank.clan_officer.ToString()].max,
                                    currentValues[ClanMemberRank.clan_officer], clanCount[ClanMemberRank.clan_officer], stashValue);

        member.setStashData(limits[ClanMemberRank.clan_member.ToString()].min, limits[ClanMemberRank.clan_member.ToString()].max,
                                    currentValues[ClanMemberRank.clan_member], clanCount[ClanMemberRank.clan_member], stashValue);
    }

    private void applyChanges()
    {
        // With no subscriber the click does nothing; ClanStashPresenter subscribes when it opens
        // this view.
        if (onApplyClick != null)
        {
            onApplyClick(leader.stashValue, first_assistant.stashValue, officier.stashValue, member.stashValue);
        }
    }
  }
}
