using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// A view that can be locked with a reason shown on a lock button.
    /// </summary>
    public interface ILockableView
    {
        LockableContainer locker { get; }
        void lockMe(string lockedText, LockReason reason);
        void unlockMe();
    }

    /// <summary>
    /// Locks a view: shows the "locked" objects, hides the covered controls and images, and puts a
    /// lock button with the reason in their place. Unlocking restores what locking changed.
    /// </summary>
    public class LockableContainer
    {
        public const string LockButtonName = "LockButton";

        private GameObject[] _lockedObjects;
        private GameObject[] _hiddenObjects;
        private readonly List<GameObject> _hidden = new List<GameObject>();
        private readonly List<Image> _hiddenImages = new List<Image>();
        private GameObject _lockGO;

        public Button lockButton { get; private set; }
        public bool isLocked { get { return _lockGO != null; } }
        public LockReason reason { get; private set; }

        /// <summary>
        /// lockedObjects show while locked; hiddenObjects are the controls the lock covers.
        /// </summary>
        public void init(GameObject[] lockedObjects, params GameObject[] hiddenObjects)
        {
            _lockedObjects = lockedObjects ?? new GameObject[0];
            _hiddenObjects = hiddenObjects ?? new GameObject[0];
        }

        /// <summary>
        /// hiddenImages is one Image or a collection of them (callers pass either).
        /// </summary>
        public void lockMe(ILockableView owner, Transform parent, string lockedText, object hiddenImages = null, LockReason reason = LockReason.Requirement)
        {
            unlock();
            this.reason = reason;
            foreach (var go in _hiddenObjects ?? new GameObject[0])
            {
                if (go == null || !go.activeSelf) continue;
                go.SetActive(false);
                _hidden.Add(go);
            }
            var images = hiddenImages as IEnumerable<Image> ?? new[] { hiddenImages as Image };
            foreach (var image in images)
            {
                if (image == null || !image.enabled) continue;
                image.enabled = false;
                _hiddenImages.Add(image);
            }
            setLockedActive(true);

            _lockGO = TheGame.ioc.getClass<IGUILoader>().load(LockButtonName, UIType.Widget, parent);
            if (_lockGO == null) return;
            _lockGO.SetActive(true);
            lockButton = _lockGO.GetComponent<Button>() ?? _lockGO.AddComponent<Button>();
            var label = _lockGO.GetComponentInChildren<Text>();
            if (label != null) label.text = lockedText;
        }

        /// <summary>
        /// The action runs when the lock button is clicked; a new lock drops it.
        /// </summary>
        public void onButtonClicked(Action action)
        {
            if (lockButton != null) lockButton.onClick.AddListener(() => action());
        }

        public void unlock()
        {
            foreach (var go in _hidden)
                if (go != null) go.SetActive(true);
            _hidden.Clear();
            foreach (var image in _hiddenImages)
                if (image != null) image.enabled = true;
            _hiddenImages.Clear();
            setLockedActive(false);
            if (_lockGO != null) UnityEngine.Object.Destroy(_lockGO);
            _lockGO = null;
            lockButton = null;
        }

        private void setLockedActive(bool active)
        {
            foreach (var go in _lockedObjects ?? new GameObject[0])
                if (go != null) go.SetActive(active);
        }
    }

    public static class LockableContainerExtension
    {
        public static void unlockNotNull(this LockableContainer locker)
        {
            if (locker != null) locker.unlock();
        }
    }
}
