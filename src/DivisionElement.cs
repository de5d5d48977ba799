/*
 * Renders one clan row in a league division list: its place number, a highlight colour for the
 * player's own clan, and a clan-war area whose contents depend on the clan's war state. SetData
 * fills the row and calls setClanWarData, which picks one of three controls: the attack button,
 * the unavailable button or the status text. Each control that opens a tooltip gets its own click
 * handler. The handlers capture the war data and cooldown passed in. Clicking the attack button
 * raises onClanWarClick with the row's clan data, which the owning list forwards.
 */
using System;
using System.Linq;
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;
using Controls;
using Data;
using GameGUI.Other;
using GameGUI;
using Common;
using Game.Notifications;
using Data.GameObjects.League;

public class DivisionElement: ClanElement
{
	[SerializeField]
	private Text clanPosition;
	[SerializeField]
	private GameObject clanWarElements;
	[SerializeField]
	private Button clanWarAttackButton;
	[SerializeField]
	private Button clanWarAttackUnavailableButton;
	[SerializeField]
	private Text clanWarText;
	[SerializeField]
	private Button clanWarTextButton;
	[SerializeField]
	private Image positionImg;

	private LockableContainer locker;
	private bool _lockedJoin;
	private string _joinFailedReason;

	public event Action<GOClanMeta> onClanWarClick;

	/// <summary>
	/// Can run many times on the same row object, so every click handler is cleared before a new
	/// one is added; otherwise one click would fire once per earlier call, each time with stale
	/// clan data.
	/// </summary>
	public override void SetData(GOClanMeta data)
	{
		base.SetData(data);

		clanPosition.text = Common.PositionFormatter.FormatPosition(data.position);
		setClanWarData(data.clanWarState, data.war, data.curentCooldown);
		// The player's own clan gets the action colour and every other clan the info colour.
		positionImg.color = data.isPlayerClan ? GameGUI.GUIConstant.ColorAction : GameGUI.GUIConstant.ColorInfo;

		clanWarAttackButton.onClick.RemoveAllListeners();
		clanWarAttackButton.onClick.AddListener(() => 
		{

			if (onClanWarClick != null)
				onClanWarClick(data);
		});

	}

	/// <summary>
	/// Branch order matters: not_available is tested first because its name also contains
	/// "available". The second test then sends every state whose name lacks "available" to the
	/// status-text branch. States that contain it are handled in the last two branches.
	/// </summary>
	private void setClanWarData(ClanWarState warState, WarData warData, long cooldown)
	{
		// Clear the listeners from the previous call before adding new ones.
		clanWarAttackUnavailableButton.onClick.RemoveAllListeners();
		clanWarTextButton.onClick.RemoveAllListeners();
		clanWarElements.gameObject.SetActive(warState != ClanWarState.not_available);
		// Hidden by default; only the final branch turns it back on.
		clanWarAttackUnavailableButton.gameObject.SetActive(false);

		if (warState == ClanWarState.not_available)
		{
			clanWarElements.gameObject.SetActive(false);
		}
		else if(!warState.ToString().Contains(ClanWarState.available.ToString()))
		{
			clanWarAttackButton.gameObject.SetActive(false);
			clanWarText.gameObject.SetActive(true);

			if (warState == ClanWarState.clan_in_war)
			{
				clanWarText.text = guiLocalized.localized(string.Format("clans/clans_ladder/{0}", ClanWarState.clan_in_war));

				clanWarTextButton.onClick.AddListener(()=>
				{
					// Side 0 picks the attacker key and any other side the defender key. A status
					// other than battle or prepared gives an empty key.
					var tooltipKey = warData.status == ClanWarBattleState.battle ? (warData.side == 0 ? "clan_in_war_attacker" : "clan_in_war_defender") :
									 warData.status == ClanWarBattleState.prepared ? (warData.side == 0 ? "clan_in_prepare_attacker" : "clan_in_prepare_defender") :
									 string.Empty;

					var tooltipSettings = new Tooltip.Settings(clanWarTextButton.gameObject, tooltipKey);
					// An empty target name is replaced with a single space rather than passed
					// through empty.
					tooltipSettings.preTimerInjection = string.IsNullOrEmpty(warData.targetName) ? " " : warData.targetName;

					if (warData.status == ClanWarBattleState.prepared)
					{
						// In preparation the tooltip counts down to ended_at.
						tooltipSettings.timeEnd = warData.ended_at;
					}
					else if (warData.status == ClanWarBattleState.battle)
					{
						// In battle the tooltip shows elapsed time: the start is ended_at minus
						// the player's clan war duration, and the current UTC unix timestamp is
						// the increment base. For example, ended_at 5000 and duration 3600 give a
						// start of 1400.
						tooltipSettings.durationIncrement = Common.Utils.dateTimeToUnixTimeStamp(Common.Utils.currentUTCTime());
						tooltipSettings.startDuration = Common.Utils.unixTimeStampToDateTime(warData.ended_at - ClanGOHelper.playerClanData.war.duration);
					}

					tooltipSettings.possibleMultiLanguagesDescription = true;

					var tooltip = TheGame.ioc.getClass<GameGUI.IGUILoader>(false).loadPanel<Tooltip>(clanWarTextButton.transform);
					tooltip.show(tooltipSettings);
				});
			}
			else if (warState == ClanWarState.clan_is_stronger)
			{
				clanWarText.text = guiLocalized.localized(string.Format("clans/clans_ladder/{0}", ClanWarState.clan_is_stronger));
				// These two states show only text, so the text's button is switched off and the
				// row gets no tooltip.
				clanWarText.GetComponent<Button>().enabled = false;
			}
			else if (warState == ClanWarState.clan_is_weak)
			{
				clanWarText.text = guiLocalized.localized(string.Format("clans/clans_ladder/{0}", ClanWarState.clan_is_weak));
				clanWarText.GetComponent<Button>().enabled = false;
			}
			else if (warState == ClanWarState.protected_defend)
			{
				// Both protected states share one label but open different tooltip keys, and both
				// count down to the cooldown end.
				clanWarText.text = guiLocalized.localized(string.Format("clans/clans_ladder/{0}", "clan_in_protected"));

				clanWarTextButton.onClick.AddListener(()=>
				{
					var tooltipSettings = new Tooltip.Settings(clanWarTextButton.gameObject, ClanWarState.protected_defend.ToString());
					tooltipSettings.timeEnd = cooldown;

					var tooltip = TheGame.ioc.getClass<GameGUI.IGUILoader>(false).loadPanel<Tooltip>(clanWarTextButton.transform);
					tooltip.show(tooltipSettings);
				});
			}
			else if (warState == ClanWarState.protected_born)
			{
				clanWarText.text = guiLocalized.localized(string.Format("clans/clans_ladder/{0}", "clan_in_protected"));

				clanWarTextButton.onClick.AddListener(()=>
				{
					var tooltipSettings = new Tooltip.Settings(clanWarTextButton.gameObject, ClanWarState.protected_born.ToString());
					tooltipSettings.preTimerInjection = warData.targetName;
					tooltipSettings.timeEnd = cooldown;

					var tooltip = TheGame.ioc.getClass<GameGUI.IGUILoader>(false).loadPanel<Tooltip>(clanWarTextButton.transform);
					tooltip.show(tooltipSettings);
				});
			}
		}
		else if (warState == ClanWarState.available_not_leader)
		{
			// A clan that could be attacked, but where the player is not the leader, shows neither
			// the button nor the text.
			clanWarAttackButton.gameObject.SetActive(false);
			clanWarText.gameObject.SetActive(false);
		}
		else
		{
			clanWarText.gameObject.SetActive(false);
			if (warState == ClanWarState.available)
			{
				clanWarAttackButton.gameObject.SetActive(true);
			}
			else
			{
				clanWarAttackButton.gameObject.SetActive(false);
				clanWarAttackUnavailableButton.gameObject.SetActive(true);

				// Maps the remaining "available_*" states to tooltip keys; any state not listed
				// gives an empty key.
				var unavailableState =  warState == ClanWarState.available_not_leader ? "clan_war_not_leader" :
										warState == ClanWarState.available_in_war ? "clan_in_war" :
										warState == ClanWarState.available_in_cooldown ? "clan_war_in_cooldown" :
										string.Empty;

				clanWarAttackUnavailableButton.onClick.AddListener(()=>
				{
					var tooltipSettings = new Tooltip.Settings(clanWarAttackUnavailableButton.gameObject, unavailableState)
					{ 
						timeEnd = (warState == ClanWarState.available_in_cooldown) ? cooldown : (long?)null
					};

					var tooltip = TheGame.ioc.getClass<GameGUI.IGUILoader>(false).loadPanel<Tooltip>(clanWarAttackUnavailableButton.transform);
					tooltip.show(tooltipSettings);
				});
			}
		}
	}

}
