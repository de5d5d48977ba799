/*
 * Keeps one static list each for tutorial arrows, tips and hands. When an object reports itself,
 * it is registered in its kind's list, or removed if its priority is -1. Only the objects with the
 * highest priority in that list then stay active, and the event fires for each one shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI
{
  public static class TutorialObjectHelper
  {
    private static readonly List<ITutorialObject> _arrows = new List<ITutorialObject>(0);
    private static readonly List<ITutorialObject> _tips = new List<ITutorialObject>(0);
    private static readonly List<ITutorialObject> _hands = new List<ITutorialObject>(0);

    public static event System.Action<ITutorialObject> onTutorialObjectEnabled;

    public static void updateTutorialObjects(ITutorialObject tutorialObject)
    {
      var objects = tutorialObject is TutorialArrow ? _arrows : tutorialObject is TutorialTip ? _tips : tutorialObject is TutorialHand ? _hands : null;
      if (!objects.Contains(tutorialObject))
        objects.Add(tutorialObject);

      if (tutorialObject.objectPriority == -1)
        objects.Remove(tutorialObject);

      int count = objects.Count;
      // Starts at 0, so with priorities 1, 3 and 3, both objects at 3 are shown and the one at 1
      // is hidden.
      int maxPriority = 0;
      for (var i = 0; i < count; i++)
        maxPriority = Mathf.Max(maxPriority, objects[i].objectPriority);

      for (var i = 0; i < count; i++)
      {
        var tutorialObj = objects[i];
        var isNeedActive = tutorialObj.objectPriority >= maxPriority;
        
        if (tutorialObj is TutorialTip)
          (tutorialObj as TutorialTip).changeLinkedObjectsVisible(isNeedActive);

        tutorialObj.gameObject.SetActive(isNeedActive);

        if (isNeedActive && onTutorialObjectEnabled != null)
          onTutorialObjectEnabled(tutorialObj);
      }
    }

    public static TutorialHand currentHand()
    {
      for (var i = 0; i < _hands.Count; i++)
      {
        var hand = _hands[i];
        // Returns the first registered hand that is active both itself and in the hierarchy, or
        // null if there is none.
        if (hand.gameObject.activeSelf && hand.gameObject.activeInHierarchy)
          return hand as TutorialHand;
      }

      return null;
    }
  }
}
