using System.Collections;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using UnityEngine;

/// <summary>
/// Abstract View class for user collection shown in a carousel. Override it with the logic of your UI.
/// </summary>
public abstract class UserView<ItemType, ItemDataType> : MonoBehaviour, GameGUI.ICarouselFactory<ItemDataType> where ItemType : GameGUI.Windows.PersonElement<ItemDataType> where ItemDataType : class {

  /// <summary>
  /// Numbers used to scroll the last list element into view: with size 10 the content moves to 150
  /// + (10 - 4) * 200 = 1350.
  /// </summary>
  private const int ContextVisibleItems = 4;
  private const int StartItems = 150;
  private const int DiffItems = 200;
  [SerializeField]
  private GameGUI.Carousel.CarouselVerticalScroller _scrollRect;

  private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();

  public List<ItemType> userElements = new List<ItemType>();
  public string lastElementUserId;

  /// <summary>
  /// The carousel scroll definition, we use a vertical carousel
  /// </summary>
  private GameGUI.Carousel<ItemDataType> _carousel;

  /// <summary>
  /// User id whose context submenu is open; empty means none is open.
  /// </summary>
  private string _lastOpenUserContext;
  private float _contentLastPos;
  private int size;
  bool isLastChange = false;

  protected void Awake() {
    // The listener is added in Awake and removed in OnDestroy, so profile updates reach this view
    // only while it exists.
    _eventDispatcher.instance.addEventListener("user_profile_change", updateUsersFromList);
  }

  void LateUpdate() {
  }

  /// <summary>
  /// Old elements are destroyed before a new carousel is built, and size is kept for the scroll
  /// offset in changeLastElement.
  /// </summary>
  public void setDataSource(List<ItemDataType> content) {
    // Clean Data
    clearData();

    // Content Carousel
    _carousel = new GameGUI.Carousel<ItemDataType>(_scrollRect, this, null, null, GameGUI.Carousel.CarouselType.Diagonal);
    _carousel.ResetScroller();
    _carousel.Init(content);
    size = content.Count;
  }

  public void deactivateLastContext() {
    ItemType lastUserElement = userElements.Find(x => x.user_id == _lastOpenUserContext);

    if (lastUserElement != null) {
      _lastOpenUserContext = string.Empty;
      lastUserElement.closeSubMenu();
    }
  }

  protected void OnDestroy() {
    _eventDispatcher.instance.removeEventListener("user_profile_change", updateUsersFromList);
  }

  /// <summary>
  /// This method wait for update a user element with new data from server when the user profile change
  /// </summary>
  protected virtual void setUpdateUsers(string userId, GOUserInfo userInfo) {
    //get the correct GUIPlayerElement by userId and setUserInfo again
    ItemType userElement = userElements.Find(x => x.user_id == userId);

    if (userElement != null) {
      userElement.setUserInfo(userId, userInfo);
    }
  }

  /// <summary>
  /// Show the context submenu to a user element in userList, before we need close any opens submenus to others users
  /// </summary>
  protected void activateContext(string userId) {
    // Any open submenu is closed first; reopenDifferent records that one was open, so the scroll
    // jump below happens only when nothing was open before.
    bool reopenDifferent = false;
    bool sameContext = _lastOpenUserContext == userId;
    if (!string.IsNullOrEmpty(_lastOpenUserContext)) {
      reopenDifferent = true;
      deactivateLastContext();
    }

    // Clicking the user whose menu is already open only closes it and leaves the stored id
    // cleared.
    if (!sameContext) {
      _lastOpenUserContext = userId;
    }

    if (lastElementUserId == userId && !reopenDifferent) {
      StartCoroutine(changeLastElement());
    }
  }

  public abstract GameGUI.ICarouselItem<ItemDataType> Create(RectTransform parent);

  /// <summary>
  /// Scrolling is locked for two seconds so the submenu of the last element stays in view; lists
  /// shorter than four items are not moved.
  /// </summary>
  private IEnumerator changeLastElement() {
    isLastChange = true;
    _scrollRect.Locked = true;
    if (size >= ContextVisibleItems) {
      _scrollRect.Content.anchoredPosition = (Vector2)new Vector3(0.0f, StartItems + ((size - ContextVisibleItems) * DiffItems), 0.0f);
    }
    yield return new WaitForSeconds(2.0f);
    _scrollRect.Locked = false;
    isLastChange = false;
  }

  private void clearData() {
    if (userElements.Count > 0) {
      foreach (ItemType userElement in userElements) {
        Destroy(userElement.gameObject);
      }

      userElements.Clear();
    }
  }

  /// <summary>
  /// Trigger from server when one or more users are updated
  /// </summary>
  private void updateUsersFromList(object value) {
    // Each key is a user field name turned into a user id; updates for users with no shown element
    // are ignored.
    var request = value as Dictionary<string, object>;

    foreach (var kvp in request) {
      string userId = MergeObject.getFieldName(kvp.Key);
      GOUserInfo userInfo = MergeObjectUtility.asObject<GOUserInfo>(kvp.Value as Dictionary<string, object>);

      setUpdateUsers(userId, userInfo);
    }
  }
}
