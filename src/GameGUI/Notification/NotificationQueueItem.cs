/*
 * Defines the data for one queued notification and the view that displays it. show picks a sprite
 * and a localization state from the type, fills the description through GUILocalized with the id,
 * and shows either a progress count or a completion mark. On Start each item places itself in the
 * slot given by its sibling count, and moveUp slides it up by one slot over half a second.
 * Clicking the item opens the screen that matches its type. onDestroyed is raised from OnDestroy,
 * onShown from fireShown.
 */
namespace GameGUI.Notification
{
  using System;
  using System.Collections;
  using Common;
  using UnityEngine;

  using Core;

  using UnityEngine.UI;
  using TMPro;


  using Windows.Sites;
  using Windows;
  using Windows.Clan;
  using Windows.DailyReward;
  using Windows.HeroTask;
  using Windows.Quests;
  using Windows.Tournament;
  using UnityEngine.EventSystems;

  public class NotificationQueueItemData
  {
    public enum Type
    {
      Quest,
      Achievement,
      PvPBuildingReward,
      PvPBuildingLost,
      TournamentFinished,
      TournamentPlaceDown,
      HeroTaskFinished,
      DailyRewardBuy,
      ClanInviteReceive,
      ClanRequestAccepted,
      ClanJoinRequest,
      ClanEventFinished,
      ClanStoreRefresh,
      ClanBossStarted,
      ClanBossFinished,
      ClanStashAvailable,
      ClanAttackAvailable,
      ClanPrepareStarted,
      ClanAttackStarted,
      ClanAttackFinished,
      ClanUnderAttack,
      TechTreeBuffUpdated,
      PrivateMessage,
    }

    public Type type;
    /// <summary>
    /// Passed to GUILocalized for the description and, for private messages, used as the room to
    /// open.
    /// </summary>
    public string id;
    /// <summary>
    /// updateStatus reads doneCount.Value whenever count has a value, so count must never be set
    /// without doneCount.
    /// </summary>
    public int? doneCount;
    public int? count;
  }

  public class NotificationQueueItem : MonoBehaviour, IPointerClickHandler
  {
    /// <summary>
    /// Gap between stacked items, used both for initial placement and for the slide distance.
    /// </summary>
    private const float VerticalMargin = 20.0f;
    /// <summary>
    /// Seconds taken by one moveUp slide.
    /// </summary>
    private const float MoveUpDuration = 0.5f;

    [SerializeField] private Image _image = null;
    [SerializeField] private TextMeshProUGUI _description = null;
    [SerializeField] private Text _count = null;
    [SerializeField] private Image _completed = null;
    [SerializeField] private Sprite _questSprite = null;
    [SerializeField] private Sprite _pvpSpriteSprite = null;
    [SerializeField] private Sprite _buildingRewardSprite = null;
    [SerializeField] private Sprite _buildingLostSprite = null;
    [SerializeField] private Sprite _dailyRewardSprite = null;
    [SerializeField] private Sprite _heroTaskSprite = null;
    [SerializeField] private Sprite _clanSprite = null;
    [SerializeField] private Sprite _clanEvent = null;
    [SerializeField] private Sprite _clanStore = null;
    [SerializeField] private Sprite _clanBoss = null;
    [SerializeField] private Sprite _clanStash = null;
    [SerializeField] private Sprite _techTree = null;
    [SerializeField] private Sprite _chat = null;

    private RectTransform _rectTransform = null;

    /// <summary>
    /// Copied from the data in show and read by OnPointerClick.
    /// </summary>
    private NotificationQueueItemData.Type _type;
    private string _id;

    public event Action onShown;

    public event Action onDestroyed;

    void Awake()
    {
      _rectTransform = GetComponent<RectTransform>();
      // The completion mark gets the action color once, before any show call.
      _completed.color = GUIConstant.ColorAction;
    }

    void Start()
    {
      // Assumes this item is the last child, so its slot index is childCount minus one; e.g. as
      // third child with height 60 it sits at y = -(60 + 20) * 2 = -160, shifted left by its own
      // width.
      int notificationNumber = transform.parent.childCount - 1;
      _rectTransform.anchoredPosition = new Vector2(-_rectTransform.rect.width,
        -(_rectTransform.rect.height + VerticalMargin) * notificationNumber);
    }


    void OnDestroy()
    {
      // Raised whenever the item is destroyed, including through fireDestroy.
      onDestroyed();
    }

    public void show(NotificationQueueItemData data)
    {
      this._type = data.type;
      this._id = data.id;
      _image.sprite = typeToSprite(data.type);
      // The sprite is sized natively first, then stretched to fill its parent.
      _image.SetNativeSize();
      GUIUtils.fillParent(_image.rectTransform);
      // typeToState returns null for an unknown type.
      var state = typeToState(data.type);
      GetComponent<GUILocalized>().translate(state, _description, data.id);
      updateStatus(data);
    }

    public void moveUp()
    {
      StartCoroutine(moveUpCoroutine());
    }

    private IEnumerator moveUpCoroutine()
    {
      // Real time is used, so the slide is not affected by Time.timeScale.
      float startTime = Time.realtimeSinceStartup;
      float startPosition = _rectTransform.anchoredPosition.y;
      float verticalDiff = _rectTransform.rect.height + VerticalMargin;
      float endPosition = startPosition + verticalDiff;
      float delta;
      // The loop sets a position before each yield, so the frame after delta passes 0.5 s still
      // lands exactly on endPosition.
      do
      {
        delta = Time.realtimeSinceStartup - startTime;
        // With height 60 the slide covers 80 units; at 0.25 s it is 40 units up, and Min clamps it
        // at the end.
        float verticalPosition = Mathf.Min(endPosition, startPosition + verticalDiff * delta / MoveUpDuration);
        _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, verticalPosition);
        yield return null;
      } while (delta <= MoveUpDuration);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      switch (this._type)
      {
        case NotificationQueueItemData.Type.TournamentFinished:
        case NotificationQueueItemData.Type.TournamentPlaceDown:
          IoCHelper.instantiate<TournamentPresenter>();
          break;
        case NotificationQueueItemData.Type.PvPBuildingReward:
        case NotificationQueueItemData.Type.PvPBuildingLost:
          IoCHelper.instantiate<SitesPresenter>();
          break;
        case NotificationQueueItemData.Type.HeroTaskFinished:
          IoCHelper.instantiate<HeroTasksPresenter>();
          break;
        case NotificationQueueItemData.Type.Achievement:
          IoCHelper.instantiate<AchievementsPresenter>();
          break;
        case NotificationQueueItemData.Type.Quest:
          IoCHelper.instantiate<QuestsPresenter>();
          break;
        case NotificationQueueItemData.Type.DailyRewardBuy:
          IoCHelper.instantiate<DailyRewardPresenter>();
          break;
        case NotificationQueueItemData.Type.ClanEventFinished:
          // This presenter needs init after being instantiated.
          var presenter = IoCHelper.instantiate<ClanQuestPresenter>();
          presenter.init();
          break;
        case NotificationQueueItemData.Type.ClanBossStarted:
        case NotificationQueueItemData.Type.ClanBossFinished:
          IoCHelper.instantiate<BossListPresenter>();
          break;
        case NotificationQueueItemData.Type.ClanStoreRefresh:
          IoCHelper.instantiate<ClanShopPresenter>();
          break;
        case NotificationQueueItemData.Type.ClanStashAvailable:
          IoCHelper.instantiate<ClanStashPresenter>();
          break;
        case NotificationQueueItemData.Type.TechTreeBuffUpdated:
          TechTreeScreen.openPlayerShip();
          break;
        case NotificationQueueItemData.Type.ClanAttackAvailable:
        case NotificationQueueItemData.Type.ClanAttackFinished:
          IoCHelper.instantiate<Windows.League.LeaguePresenter>();
          break;
        case NotificationQueueItemData.Type.ClanAttackStarted:
        case NotificationQueueItemData.Type.ClanUnderAttack:
          // Attack types open the battle screen through the GUI manager rather than a presenter.
          TheGame.ioc.getClass<IGUIManager>().openScreen<ShipBattle>();
          break;
        // Prepare notifications open nothing.
        case NotificationQueueItemData.Type.ClanPrepareStarted:
          break;
        case NotificationQueueItemData.Type.PrivateMessage:
          var chatPresenter = IoCHelper.instantiate<Chat.ChatPresenter>();
          // The notification id is the private room to show.
          chatPresenter.showPrivateRoom(this._id);
          break;
        default:
          // Types without a case here log an error and open nothing.
          Debug.LogError("unknown _type");
          break;
      }
    }
  
    /// <summary>
    ///  state for GUILocalized(text)
    /// </summary>
    private static string typeToState(NotificationQueueItemData.Type type)
    {
      switch (type)
      {
        case NotificationQueueItemData.Type.PvPBuildingReward:
        case NotificationQueueItemData.Type.PvPBuildingLost:
        case NotificationQueueItemData.Type.TournamentFinished:
        case NotificationQueueItemData.Type.TournamentPlaceDown:
        case NotificationQueueItemData.Type.HeroTaskFinished:
        case NotificationQueueItemData.Type.DailyRewardBuy:
        case NotificationQueueItemData.Type.ClanInviteReceive:
        case NotificationQueueItemData.Type.ClanRequestAccepted:
        case NotificationQueueItemData.Type.ClanJoinRequest:
        case NotificationQueueItemData.Type.ClanEventFinished:
        case NotificationQueueItemData.Type.ClanStoreRefresh:
        case NotificationQueueItemData.Type.ClanBossStarted:
        case NotificationQueueItemData.Type.ClanBossFinished:
        case NotificationQueueItemData.Type.ClanStashAvailable:
        case NotificationQueueItemData.Type.ClanAttackAvailable:
        case NotificationQueueItemData.Type.ClanPrepareStarted:
        case NotificationQueueItemData.Type.ClanAttackStarted:
        case NotificationQueueItemData.Type.ClanAttackFinished:
        case NotificationQueueItemData.Type.ClanUnderAttack:
        case NotificationQueueItemData.Type.TechTreeBuffUpdated:
        case NotificationQueueItemData.Type.PrivateMessage:
          // The enum name itself is the state, e.g. ClanBossStarted gives "ClanBossStarted".
          return type.ToString();
        
        case NotificationQueueItemData.Type.Quest:
        case NotificationQueueItemData.Type.Achievement:
          // Quests and achievements share one localization state.
          return "quest";
        default:
          Debug.LogError("unknown _type");
          return null;
      }
    }

    private Sprite typeToSprite(NotificationQueueItemData.Type type)
    {
      switch (type)
      {
        case NotificationQueueItemData.Type.HeroTaskFinished:
          return this._heroTaskSprite;
        case NotificationQueueItemData.Type.Quest:
        case NotificationQueueItemData.Type.Achievement:
          return this._questSprite;
        case NotificationQueueItemData.Type.PvPBuildingReward:
          return this._buildingRewardSprite;
        case NotificationQueueItemData.Type.PvPBuildingLost:
          return this._buildingLostSprite;
        case NotificationQueueItemData.Type.TournamentFinished:
        case NotificationQueueItemData.Type.TournamentPlaceDown:
          return this._pvpSpriteSprite;
        case NotificationQueueItemData.Type.DailyRewardBuy:
          return this._dailyRewardSprite;
        case NotificationQueueItemData.Type.ClanInviteReceive:
        case NotificationQueueItemData.Type.ClanRequestAccepted:
        case NotificationQueueItemData.Type.ClanJoinRequest:
        case NotificationQueueItemData.Type.ClanAttackAvailable:
        case NotificationQueueItemData.Type.ClanPrepareStarted:
        case NotificationQueueItemData.Type.ClanAttackStarted:
        case NotificationQueueItemData.Type.ClanAttackFinished:
        case NotificationQueueItemData.Type.ClanUnderAttack:
          // Invite, request and attack notifications share the generic clan sprite.
          return this._clanSprite;
        case NotificationQueueItemData.Type.ClanEventFinished:
          return this._clanEvent;
        case NotificationQueueItemData.Type.ClanStoreRefresh:
          return this._clanStore;
        case NotificationQueueItemData.Type.ClanBossStarted:
        case NotificationQueueItemData.Type.ClanBossFinished:
          return this._clanBoss;
        case NotificationQueueItemData.Type.ClanStashAvailable:
          return this._clanStash;
        case NotificationQueueItemData.Type.TechTreeBuffUpdated:
          return this._techTree;
        case NotificationQueueItemData.Type.PrivateMessage:
          return this._chat;
        default:
          Debug.LogError("unknown _type");
          // An unknown type leaves the image without a sprite.
          return null;
      }
    }

    private void updateStatus(NotificationQueueItemData data)
    {
      // E.g. count 5 and doneCount 3 shows "(3/5)"; doneCount 5, or a null count, hides the
      // counter.
      if (data.count.HasValue && data.count.Value > data.doneCount.Value)
      {
        _count.text = string.Format("({0}/{1})", data.doneCount.Value, data.count.Value);
        _count.gameObject.SetActive(true);
      }
      else
      {
        _count.gameObject.SetActive(false);
      }

      // The completion mark shows only when no counter is visible and the type has something to
      // claim, e.g. a Quest at 5/5.
      _completed.gameObject.SetActive(!_count.gameObject.activeSelf && claimable(data.type));
    }

    private static bool claimable(NotificationQueueItemData.Type type)
    {
      switch (type)
      {
        case NotificationQueueItemData.Type.Quest:
        case NotificationQueueItemData.Type.Achievement:
        case NotificationQueueItemData.Type.PvPBuildingReward:
        case NotificationQueueItemData.Type.TournamentFinished:
        case NotificationQueueItemData.Type.HeroTaskFinished:
        case NotificationQueueItemData.Type.ClanEventFinished:
        case NotificationQueueItemData.Type.ClanBossFinished:
          // These types mean a reward is waiting.
          return true;
        case NotificationQueueItemData.Type.PvPBuildingLost:
        case NotificationQueueItemData.Type.TournamentPlaceDown:
        case NotificationQueueItemData.Type.DailyRewardBuy:
        case NotificationQueueItemData.Type.ClanInviteReceive:
        case NotificationQueueItemData.Type.ClanRequestAccepted:
        case NotificationQueueItemData.Type.ClanJoinRequest:
        case NotificationQueueItemData.Type.ClanStoreRefresh:
        case NotificationQueueItemData.Type.ClanBossStarted:
        case NotificationQueueItemData.Type.ClanStashAvailable:
        case NotificationQueueItemData.Type.ClanAttackAvailable:
        case NotificationQueueItemData.Type.ClanPrepareStarted:
        case NotificationQueueItemData.Type.ClanAttackStarted:
        case NotificationQueueItemData.Type.ClanAttackFinished:
        case NotificationQueueItemData.Type.ClanUnderAttack:
        case NotificationQueueItemData.Type.TechTreeBuffUpdated:
        case NotificationQueueItemData.Type.PrivateMessage:
          // These types are informational only, so they never show the completion mark.
          return false;
        default:
          Debug.LogError("unknown _type");
          return false;
      }
    }

    private void fireShown()
    {
      // Raises onShown for whoever subscribed.
      onShown();
    }

    private void fireDestroy()
    {
      // Destroy runs OnDestroy, which raises onDestroyed.
      Destroy(gameObject);
    }
  }
}
