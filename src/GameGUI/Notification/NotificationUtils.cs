/*
 * Static helpers for notification badges: counting distinct ids across notification types, mapping
 * global lock flags to the notification types they cover, creating, updating and hiding a
 * NotificationWidget held by the caller, and attaching Notifiable or NotifiableTarget components
 * to game objects with a container name.
 */
namespace GameGUI.Notification
{
  using System.Collections.Generic;
  using Game.Quest;
  using Platform;
  using UnityEngine;

  using GameObject = UnityEngine.GameObject;
  using System;

  public static class NotificationUtils
  {
    public static int count(this Dictionary<NotificationType, List<string>> notifications)
    {
      if (notifications == null) { return 0; }

      // Ids are collected into one list, so an id filed under several types counts once; e.g. {A:
      // [x, y], B: [y]} gives 2.
      var tmp = new List<string>();
      foreach (var pair in notifications)
      {
        var ids = pair.Value;
        if (ids == null) { continue; }

        foreach (var id in ids)
        {
          if (!tmp.Contains(id)) { tmp.Add(id); }
        }
      }

      return tmp.Count;
    }

    /// <summary>
    /// For each global flag, the notification types it groups.
    /// </summary>
    public static readonly Dictionary<GlobalFlags, List<NotificationType>> NotificationLock = new Dictionary<GlobalFlags, List<NotificationType>>
    {
      { GlobalFlags.pvp_tournaments_lock, new List<NotificationType> { NotificationType.TournamentNew, NotificationType.TournamentFinished }},
      { GlobalFlags.quests_lock, new List<NotificationType> { NotificationType.QuestFinished, NotificationType.QuestNew }},
      { GlobalFlags.achievements_lock, new List<NotificationType> { NotificationType.AchievementFinished }},
      { GlobalFlags.hero_tasks_lock, new List<NotificationType> { NotificationType.HeroTaskNew, NotificationType.HeroTaskClaim }}
    };

    public static void updatedWidget(ref NotificationWidget current, bool show, Transform parent, object text, Action<NotificationWidget> onWidgetCreated = null)
    {
      // Hiding keeps the widget in current so a later show can reuse it.
      if (!show)
      {
        if (current != null) { current.hide(); }
        return;
      }

      if (current == null)
      {
        // The widget is loaded only on first show, and onWidgetCreated runs only for that newly
        // loaded instance.
        current = TheGame.ioc.getClass<IGUILoader>().loadWidget<NotificationWidget>();
        if (onWidgetCreated != null)
        {
          onWidgetCreated(current);
        }
      }

      // text must be non-null, since ToString is called on it.
      current.update(text.ToString());

      // Without a parent the widget is passed to SceneUtils.disableDestroy and not shown, but
      // current still refers to it.
      if (parent == null)
      {
        Debug.LogError("[NotificationUtils] target for notification widget doesn't exist! Waiting for fix");
        SceneUtils.disableDestroy(current);
        return;
      }

      current.show(parent);
    }

    public static void notifyMeAbout(this GameObject self, params NotificationType[] types)
    {
      if (types == null || types.Length == 0) { return; }

      var n = SceneUtils.getOrAddComponent<Notifiable>(self);
      // true here versus false in notifyMeAboutNoCount is the only difference between the two
      // helpers.
      n.init("NotificationContainer", true, types);
    }

    public static void notifyMeAboutNoCount(this GameObject self, params NotificationType[] types)
    {
      if (types == null || types.Length == 0) { return; }

      var n = SceneUtils.getOrAddComponent<Notifiable>(self);
      n.init("NotificationContainer", false, types);
    }

    public static NotifiableTarget notifyAboutMe(this GameObject self, string notificationId, params NotificationType[] types)
    {
      return notifyAboutMe(self, notificationId, "NotificationContainer", types);
    }

    public static NotifiableTarget notifyAboutMe(this GameObject self, string notificationId, string notificationContainerName, params NotificationType[] types)
    {
      var n = SceneUtils.getOrAddComponent<NotifiableTarget>(self);
      // The target is initialized twice: first with container and types, then with its own
      // notification id.
      n.init(notificationContainerName, false, types);
      n.init(notificationId);
      return n;
    }
  }
}
