/*
 * Manages the floating labels of the ship battle view: one simple label per player ship, keyed by
 * user id, and one match label per duel, stored with both ids. initLables and changeStateOnMatch
 * create labels from prefab copies, activateMatchLabel swaps a pair's simple labels for their
 * match label, and afterShipBattleFinished or afterShipBattleCancel drop the match entry and
 * restore simple labels. init wires the stats button, which reads the counts kept by
 * updateUsersCount at click time. The own-ship pointer turns on when the player's id appears in
 * initLables and off when that player loses.
 */
using System;
using System.Linq;
using Data.GameObjects.Clan;
using GameGUI.Chat;
using GameGUI.Notification;
using GameGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core;
using GameGUI.Windows;

namespace Game.ShipsBattle
{
  public class ShipRegionPresenter : MonoBehaviour
  {
    [SerializeField]
    private ShipBattleLabel _shipLabelPrefab;
    [SerializeField]
    private ShipBattlePointerLabel _myShipPointer;
    [SerializeField]
    private ShipBattlePanel _shipBattlePanel;
    [SerializeField]
    private Button _openStat;
    [SerializeField]
    private GameObject _waitSpinner;
    [SerializeField]
    private Button _chatButton;

    /// <summary>
    /// Simple labels per user id; entries are added when first needed and are not removed in this
    /// class.
    /// </summary>
    private Dictionary<string, ShipRealtionLabel> _labels = new Dictionary<string, ShipRealtionLabel>();
    /// <summary>
    /// Searched linearly with FirstOrDefault, so when a user appears in several entries the
    /// earliest one wins.
    /// </summary>
    private List<MatchShipRealtionLabel> _matchLabels = new List<MatchShipRealtionLabel>();
    private string _myId;
    private int _currentFriendCount;
    private int _currentFoeCount;
    private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
    private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

    private void Start()
    {
      // Spins the wait indicator one full turn every 2 s, looping and ignoring time scale.
      iTween.RotateAdd(this._waitSpinner, iTween.Hash((object) "z", (object) -360f, (object) "time", (object) 2f, (object) "looptype", (object) iTween.LoopType.loop, (object) "easetype", (object) iTween.EaseType.linear, (object) "ignoretimescale", (object) true));
      this._chatButton.onClick.RemoveAllListeners();
      this._chatButton.onClick.AddListener(new UnityAction(this.openChat));
      NotificationUtils.notifyMeAbout(this._chatButton.gameObject, NotificationType.Chat);
    }

    private void openChat()
    {
      IoCHelper.instantiate<ChatPresenter>().showChat();
    }

    public void init(bool isPlayerAttacker, GOClanInfo friendClan, GOClanInfo foeClan, System.Func<int> getTimeLeft)
    {
      // getTimeLeft is called here for the panel and again on each click, so the stats window gets
      // the time left at the moment it opens.
      this._shipBattlePanel.updateData(isPlayerAttacker, friendClan, foeClan, getTimeLeft());
      this._openStat.onClick.RemoveAllListeners();
      this._openStat.onClick.AddListener((UnityAction) (() =>
      {
        IoCUtility.instantiateWithDependencies<ClanWarStatPresenter>(TheGame.ioc, new object[0]).init(isPlayerAttacker, friendClan, foeClan, getTimeLeft(), this._currentFriendCount, this._currentFoeCount);
      }));
    }

    public void updateUsersCount(int friendCount, int foeCount)
    {
      this._currentFriendCount = friendCount;
      this._currentFoeCount = foeCount;
      this._shipBattlePanel.updatePlayersCount(this._currentFriendCount, this._currentFoeCount);
    }

    public void initLables(Dictionary<string, Transform> ships, bool isFriend)
    {
      // _myId is set only here, so afterShipBattleFinished can recognise the player's loss only
      // after this has run.
      this._myId = this._playerState.instance.id;
      foreach (string index in ships.Keys)
      {
        // Existing labels are reused, so calling again for the same ships creates no duplicates.
        if (!this._labels.ContainsKey(index))
        {
          ShipBattleLabel shipBattleLabel = this.createLabel(ships[index].gameObject, false);
          shipBattleLabel.initSimpleLbl(index, isFriend);
          this._labels.Add(index, new ShipRealtionLabel(ships[index].gameObject, shipBattleLabel));
        }
        if (index == this._myId)
        {
          this._myShipPointer.init(ships[index].GetComponent<SceneObject>());
          this._myShipPointer.gameObject.SetActive(true);
        }
      }
    }

    public void changeStateOnMatch(string userId1, Transform ship1, string userId2, Transform ship2, string attackerId, Transform point, Action onClick)
    {
      // Both ships need a simple label before the match exists, because activateMatchLabel and the
      // finish handlers toggle them.
      if (!this._labels.ContainsKey(userId1))
      {
        ShipBattleLabel shipBattleLabel = this.createLabel(ship1.gameObject, false);
        shipBattleLabel.initSimpleLbl(userId1, false);
        this._labels.Add(userId1, new ShipRealtionLabel(ship1.gameObject, shipBattleLabel));
      }
      if (!this._labels.ContainsKey(userId2))
      {
        ShipBattleLabel shipBattleLabel = this.createLabel(ship2.gameObject, false);
        shipBattleLabel.initSimpleLbl(userId2, false);
        this._labels.Add(userId2, new ShipRealtionLabel(ship2.gameObject, shipBattleLabel));
      }
      ShipBattleLabel label = this.createLabel(point.gameObject, true);
      this._matchLabels.Add(new MatchShipRealtionLabel(userId1, userId2, label));
      label.initMatchLbl(userId1, userId2, attackerId, onClick);
      // The new match label is hidden at once with a zero fade and waits for activateMatchLabel.
      label.chageMatchLblActive(false, new float?(0.0f));
    }

    public void activateMatchLabel(string userId, int timerLeft = -1, int timerDuration = -1)
    {
      MatchShipRealtionLabel shipRealtionLabel = this._matchLabels.FirstOrDefault<MatchShipRealtionLabel>((Func<MatchShipRealtionLabel, bool>) (x =>
      {
        if (!(x.userId1 == userId))
          return x.userId2 == userId;
        return true;
      }));
      if (shipRealtionLabel == null)
        return;
      if (this._labels.ContainsKey(shipRealtionLabel.userId1))
        this._labels[shipRealtionLabel.userId1].label.simpleLblActive = false;
      if (this._labels.ContainsKey(shipRealtionLabel.userId2))
        this._labels[shipRealtionLabel.userId2].label.simpleLblActive = false;
      shipRealtionLabel.label.chageMatchLblActive(true);
      // The timer is set only when both values are given; the default -1 in either one skips it.
      if (timerLeft == -1 || timerDuration == -1)
        return;
      shipRealtionLabel.label.setTimer(timerLeft, timerDuration);
    }

    public void afterShipBattleFinished(string looserId)
    {
      MatchShipRealtionLabel shipRealtionLabel = this._matchLabels.FirstOrDefault<MatchShipRealtionLabel>((Func<MatchShipRealtionLabel, bool>) (x =>
      {
        if (!(x.userId2 == looserId))
          return x.userId1 == looserId;
        return true;
      }));
      if (shipRealtionLabel == null)
        return;
      // The winner is the other id in the pair: for a pair (A, B) with loser B, A's simple label
      // returns and B's stays hidden.
      string userId2 = shipRealtionLabel.userId1 == looserId ? shipRealtionLabel.userId2 : shipRealtionLabel.userId1;
      shipRealtionLabel.label.chageMatchLblActive(false);
      // The match label is only faded out here; it is not destroyed, only removed from the list.
      this._matchLabels.Remove(shipRealtionLabel);
      if (this._labels.ContainsKey(looserId))
        this._labels[looserId].label.simpleLblActive = false;
      if (this._labels.ContainsKey(userId2))
        this._labels[userId2].label.simpleLblActive = true;
      if (!(looserId == this._myId))
        return;
      this._myShipPointer.gameObject.SetActive(false);
    }

    public void afterShipBattleCancel(string attackerId, string defenderId)
    {
      // The match is found by the attacker's id in either slot, and afterwards both players get
      // their simple labels back.
      MatchShipRealtionLabel shipRealtionLabel = this._matchLabels.FirstOrDefault<MatchShipRealtionLabel>((Func<MatchShipRealtionLabel, bool>) (x =>
      {
        if (!(x.userId1 == attackerId))
          return x.userId2 == attackerId;
        return true;
      }));
      if (shipRealtionLabel == null)
        return;
      shipRealtionLabel.label.chageMatchLblActive(false);
      this._matchLabels.Remove(shipRealtionLabel);
      if (this._labels.ContainsKey(attackerId))
        this._labels[attackerId].label.simpleLblActive = true;
      if (!this._labels.ContainsKey(defenderId))
        return;
      this._labels[defenderId].label.simpleLblActive = true;
    }

    private ShipBattleLabel createLabel(GameObject point, bool isMatch = false)
    {
      SceneObject component = point.GetComponent<SceneObject>();
      // A point without a SceneObject gives null and no label is created.
      if (component == null)
        return null;
      // The scene object is flagged as a clan ship for simple labels or as a match point for match
      // labels.
      if (!isMatch)
        component.isClanShip = true;
      else
        component.isMatchPoint = true;
      ShipBattleLabel shipBattleLabel = UnityEngine.Object.Instantiate<ShipBattleLabel>(this._shipLabelPrefab);
      shipBattleLabel.name = point.name;
      shipBattleLabel.transform.SetParent((Transform) SceneObjects.LabelsContainer.instance);
      shipBattleLabel.transform.localScale = Vector3.one;
      // The copy is placed at x -20000 in the labels container before init attaches it to the
      // scene object.
      shipBattleLabel.transform.localPosition = new Vector3(-20000f, 0.0f, 0.0f);
      shipBattleLabel.init(component);
      // Every visibility change of the label raises the otherui_refreshed event.
      shipBattleLabel.onVisibleChange += (Action) (() => this._eventDispatcher.instance.executeEvent("otherui_refreshed", (object) null));
      return shipBattleLabel;
    }
  }
}
