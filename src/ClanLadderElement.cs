/*
 * Renders one clan in the ladder list with a join or request button whose state follows the clan's
 * join status. SetData reads the player's rating and hero power, resets the button to its unlocked
 * look, locks it according to the join state, and swaps the button for a status label when the
 * clan is full or has rejected the player. Clicking an unlocked button raises onJoinClick with the
 * clan id and then locks the button as sent. Clicking a locked button opens a tooltip keyed by the
 * lock reason.
 */
using System;
using Game;
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;
using GameGUI.Other;
using GameGUI;

public class ClanLadderElement : ClanElement
{
    [SerializeField]
    private Button itemButton;

    [SerializeField]
    private GameObject joinElements;

    [SerializeField]
    private Button joinButton;

    [SerializeField]
    private Text clanReject;

    [SerializeField]
    private Image joinSprite;

    [SerializeField]
    private Text buttonText;

    public int playerRating;

    public float playerPower;

    private LockableContainer locker;

    private bool _lockedJoin;

    private string _joinFailedReason;

    private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
    public event Action<int> onJoinClick;
    public event Action<int> onItemClick;

    public event Action onNeedRefresh;

    public override void SetData(GOClanMeta data)
    {
        // Cached in public fields; nothing in this class reads them back.
        this.playerRating = this._playerState.instance.profile.rating;
        this.playerPower = this._playerState.instance.profile.general.heroes.power;
        base.SetData(data);
        // The reset must run before checkJoinVisible, because lockJoin only sets the locked state
        // and never clears it. Without the reset, a reused row would keep the previous clan's
        // lock.
        this.setDefaultState();
        this.checkJoinVisible(data);
        this.joinButton.onClick.RemoveAllListeners();
        this.joinButton.onClick.AddListener(delegate
        {
            if (!this._lockedJoin)
            {
                if (this.onJoinClick != null)
                {
                    this.onJoinClick(data.id);
                    // The lock happens only when a handler is attached, so a row with no handler
                    // stays clickable.
                    this.lockJoin(lockReason.clan_request_sended);
                }
            }
            else
            {
                // Argument order depends on the reason: for powerfailed the minimum power comes
                // first, and for every other reason the minimum rating comes first.
                GameGUI.Tooltip.Settings settings = new GameGUI.Tooltip.Settings(this.joinButton.gameObject, this._joinFailedReason, null, (data.joinState != JoinReason.powerfailed) ? new object[]
                {
                    data.min_rating,
                    data.min_power
                } : new object[]
                {
                    data.min_power,
                    data.min_rating
                });
                GameGUI.Tooltip tooltip = TheGame.ioc.getClass<IGUILoader>(false).loadPanel<GameGUI.Tooltip>(base.transform);
                tooltip.show(settings);
            }
        });
        this.itemButton.onClick.RemoveAllListeners();
        this.itemButton.onClick.AddListener(delegate
        {
            if (this.onItemClick != null)
            {
                this.onItemClick(data.id);
            }
        });
        // Public clans show a join label; every other clan type shows a request label.
        string text = (data.type != ClanType.tpublic) ? "request" : "join";
        this.guiLocalized.translate(text, this.buttonText, new object[0]);
    }

    private void checkJoinVisible(GOClanMeta data)
    {
        // States not listed in the switch, such as onclan or reject, leave the lock as
        // setDefaultState left it.
        this.trylockJoin(data.joinState);
        if (data.joinState == JoinReason.onclan)
        {
            this.joinElements.SetActive(false);
        }
        this.joinButton.gameObject.SetActive(data.joinState != JoinReason.onclan);
        this.checkClanReject(data);
    }

    private void trylockJoin(JoinReason reason)
    {
        switch (reason)
        {
            case JoinReason.ratingpowerfailed:
                this.lockJoin(lockReason.clan_requirements);
                break;
            case JoinReason.clanInWar:
                this.lockJoin(lockReason.clan_in_war);
                break;
            case JoinReason.powerfailed:
                this.lockJoin(lockReason.clan_requirements_power);
                break;
            case JoinReason.ratingfailed:
                this.lockJoin(lockReason.clan_requirements_rating);
                break;
            case JoinReason.cooldown:
                this.lockJoin(lockReason.clan_request_sended);
                break;
            case JoinReason.canjoin:
                this._lockedJoin = false;
                break;
        }
    }

	/// <summary>
	/// Member names double as localisation keys, since lockJoin stores reason.ToString() as the
	/// tooltip text.
	/// </summary>
	public enum lockReason
	{
		clan_request_sended,
		clan_requirements,
		clan_requirements_power,
		clan_requirements_rating,
		clan_in_war
	}

    private void setDefaultState()
    {
        this.joinElements.SetActive(true);
        this.joinSprite.sprite = GUIConstant.ButtonAction;
        this._joinFailedReason = string.Empty;
        this._lockedJoin = false;
        this.clanReject.color = Color.white;
    }

    /// <summary>
    /// Stores the enum name as the tooltip key, for example clan_in_war, and switches to the locked
    /// sprite; it never unlocks.
    /// </summary>
    private void lockJoin(lockReason reason)
    {
        this.joinSprite.sprite = GUIConstant.ButtonLocked;
        this._joinFailedReason = reason.ToString();
        this._lockedJoin = true;
    }

    /// <summary>
    /// Shows a status label in place of the join button when the clan is full or has rejected the
    /// player. Reject is checked last, so its text and colour win if both hold. For example, a
    /// user_count of 30 against a memberMaxSize of 30 shows clan_full.
    /// </summary>
    private void checkClanReject(GOClanMeta data)
    {
        bool flag = false;
        if (data.joinState != JoinReason.onclan && this.clanReject != null)
        {
            if (data.user_count >= data.memberMaxSize)
            {
                flag = true;
                this.clanReject.color = GUIConstant.DifficultyColors[1];
                this.guiLocalized.translate("clan_full", this.clanReject, new object[0]);
            }
            if (data.joinState == JoinReason.reject)
            {
                flag = true;
                this.clanReject.color = GUIConstant.ColorWarningAdditional;
                this.guiLocalized.translate("reject", this.clanReject, new object[0]);
            }
        }
        this.clanReject.gameObject.SetActive(flag);
        this.joinButton.gameObject.SetActive(!flag);
    }
}
