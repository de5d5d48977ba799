/*
 * Scene-graph lookup and housekeeping helpers for Unity objects. Lookups either use Unity's
 * scene-wide finders or walk down from the root objects of every loaded scene. Name matching
 * through nameFits treats '*' as a split point, and every remaining piece must then occur
 * somewhere in the name. objectByFuzzyPath splits a dot-separated path, resolves its first segment
 * across all loaded scenes and each later segment with the recursive findChild, so segments need
 * not be direct children. The other helpers are stateless extensions that find ancestors, send
 * calls up the hierarchy, destroy or copy components, and deactivate objects before destroying
 * them.
 */
using System;
using System.Collections.Generic;using GameGUI;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Platform {
    public static class SceneUtils {
        /// <summary>
        /// Returns one component of type T from Unity's scene-wide search, or null if there is
        /// none; inactive objects are not searched.
        /// </summary>
        public static T objectOfType<T>()
            where T : Component {
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Wraps the scene-wide search result in a new list, so callers can add to or remove from
        /// it freely.
        /// </summary>
        public static List<T> objectsOfType<T>()
            where T : Component {
            return new List<T>(Object.FindObjectsOfType<T>());
        }

        /// <summary>
        /// Matches the name exactly, with no wildcards, unlike nameFits. It returns the first hit
        /// in the order Unity returns them, or null. With a parent, the parent itself and its
        /// active descendants are searched; without one, all loaded scenes are searched.
        /// </summary>
        public static T objectByName<T>(string sceneObjectId, GameObject parent = null)
            where T : Component {
            T[] objs = parent == null ? Object.FindObjectsOfType<T>() : parent.GetComponentsInChildren<T>();
            foreach (T t in objs) {
                if (t.name == sceneObjectId) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the root objects of every loaded scene in scene-index order; scenes that are
        /// not loaded are skipped.
        /// </summary>
        static List<GameObject> getAllRootGameObjects() {
            List<GameObject> targets = new List<GameObject>();
            for (int i = 0; i < SceneManager.sceneCount; ++i) {
                Scene scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded) {
                    continue;
                }
                GameObject[] rootGameObjects = scene.GetRootGameObjects();
                targets.AddRange(rootGameObjects);
            }
            return targets;
        }

        /// <summary>
        /// Walks each root's whole subtree, including inactive objects unless onlyActive is set,
        /// and returns the first transform whose name fits the wildcard pattern. Roots are tried in
        /// scene order, and the first root with a match wins.
        /// </summary>
        public static GameObject objectByNameFromAll(string sceneObjectId, bool onlyActive = false) {
            Transform result = null;
            List<GameObject> targets = getAllRootGameObjects();
            for (int i = 0; i < targets.Count; ++i) {
                Transform[] transforms = targets[i].GetComponentsInChildren<Transform>(!onlyActive);
                result = Array.Find(transforms, obj => nameFits(sceneObjectId, obj.name));
                if (result != null) {
                    break;
                }
            }
            return result == null ? null : result.gameObject;
        }

        /// <summary>
        /// Always includes inactive objects, which the scene-wide FindObjectsOfType leaves out.
        /// </summary>
        public static T[] objectsFromAll<T>()
            where T : Object {
            List<T> targets = new List<T>();
            List<GameObject> rootObjects = getAllRootGameObjects();
            for (int i = 0; i < rootObjects.Count; ++i) {
                targets.AddRange(rootObjects[i].GetComponentsInChildren<T>(true));
            }
            return targets.ToArray();
        }

        /// <summary>
        /// Example: "Menu.Panel*.Ok" finds an object named Menu in any loaded scene, then the first
        /// descendant whose name contains Panel, then the first descendant of that object named
        /// exactly Ok. Returns null for an empty path, or as soon as one segment is not found.
        /// </summary>
        public static GameObject objectByFuzzyPath(string sceneObjectPath, Transform parent = null, bool onlyActive = false) {
            if (string.IsNullOrEmpty(sceneObjectPath)) {
                return null;
            }

            // When the path has a dot, the first segment is resolved and the rest is handled
            // recursively with the found transform as parent. A trailing dot leaves an empty rest,
            // which yields null.
            int separatorId = sceneObjectPath.IndexOf(".");
            if (separatorId != -1) {
                string subPath = sceneObjectPath.Substring(0, separatorId);
                string relativePath = sceneObjectPath.Substring(separatorId + 1);

                if (parent == null) {
                    // The first of several segments is looked up with inactive objects allowed,
                    // regardless of onlyActive.
                    GameObject rootTarget = objectByNameFromAll(subPath);
                    if (rootTarget == null) {
                        return null;
                    }

                    parent = rootTarget.transform;
                }
                else {
                    parent = parent.findChild(subPath, onlyActive);
                    if (parent == null) {
                        return null;
                    }
                }
                return SceneUtils.objectByFuzzyPath(relativePath, parent, onlyActive);
            }

            // A single segment with no parent searches all loaded scenes and honours onlyActive.
            if (parent == null) {
                return objectByNameFromAll(sceneObjectPath, onlyActive);
            }

            Transform result = parent.findChild(sceneObjectPath, onlyActive);
            return result == null ? null : result.gameObject;
        }

        /// <summary>
        /// Find the root (the last object up the tree with a component, unlike GetComponentInParent() which returns the first found component). Useful for buttons inside a VirtualList.
        /// </summary>
        public static T findRoot<T>(this GameObject target) where T : Component {
            T result = null;
            T t;
            // Each pass finds the nearest T at or above target, then starts again from that
            // component's parent, so the last one found is the topmost. Example: with T on Root,
            // List and Item in Root > List > Item, starting at Item finds Item, then List, then
            // Root, and Root is returned.
            do {
                t = target.GetComponentInParent<T>();
                if (t) {
                    result = t;
                    if (!t.transform.parent)
                        break;
                    target = t.transform.parent.gameObject;
                }
            }
            while (t);
            return result;
        }

        /// <summary>
        /// Finds an immediate child by name that has the component
        /// </summary>
        public static T findChild<T>(this GameObject parent, string childName = null, bool onlyActive = false) where T : Component {
            // onlyImmediate is true, so only direct children are checked. With no childName, the
            // first child carrying T is returned.
            Transform child = parent.transform.findChild(childName, onlyActive, true, trans => trans.GetComponent<T>() != null);
            return child ? child.GetComponent<T>() : null;
        }

        /// <summary>
        /// Finds a child by subgameObject name recursively
        /// </summary>
        public static T findChildRecursive<T>(this GameObject parent, string childName = null, bool onlyActive = false) where T : Component {
            // Searches depth-first: the subtree of each child that does not match is searched
            // before its next sibling.
            Transform child = parent.transform.findChild(childName, onlyActive, false, trans => trans.GetComponent<T>() != null);
            return child ? child.GetComponent<T>() : null;
        }

        public static Transform findChildRecursive(this Transform parent, string childName, bool onlyActive = false) {
            // Delegates to findChild, which searches recursively because onlyImmediate stays
            // false.
            return parent.findChild(childName, onlyActive);
        }

        /// <summary>
        /// Finds a child by name; with onlyActive set, inactive objects are skipped.
        /// </summary>
        public static Transform findChild(this Transform parent, string childName = null, bool onlyActive = false, bool onlyImmediate = false, Func<Transform, bool> predicate = null) {
            if (parent == null) {
                return null;
            }

            Transform result = null;
            bool hasName = !string.IsNullOrEmpty(childName);
            foreach (Transform child in parent) {
                // A child matches when it passes the activity test, the name pattern (any name if
                // childName is empty) and the predicate. Only a child that fails has its subtree
                // searched, so the result is the first match in depth-first pre-order.
                if ((!onlyActive || (onlyActive && child.gameObject.activeInHierarchy)) && (!hasName || nameFits(childName, child.name)) && (predicate == null || predicate(child))) {
                    result = child;
                }
                else if (!onlyImmediate) {
                    result = child.findChild(childName, onlyActive, onlyImmediate, predicate);
                }

                if (result != null) {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// With '*', the pattern is split on it and every non-empty piece must appear somewhere in
        /// target, in any order: "Btn*Ok" fits both "BtnOk" and "OkBtnX", and "*" alone fits every
        /// name. Without '*', only an exact match fits.
        /// </summary>
        private static bool nameFits(string search, string target) {
            bool fits = true;
            if (search.Contains("*")) {
                string[] words = search.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; ++i) {
                    if (!target.Contains(words[i])) {
                        fits = false;
                        break;
                    }
                }
            }
            else {
                fits = search == target;
            }
            return fits;
        }

        public static List<GameObject> getObjectsWithLayer(string layerName) {
            // NameToLayer gives -1 for an unknown layer name, and no object has that layer, so the
            // result is then empty. Only active objects are visited, because the list comes from
            // objectsOfType.
            int layer = LayerMask.NameToLayer(layerName);
            List<Transform> objects = objectsOfType<Transform>();
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < objects.Count; ++i) {
                if (objects[i].gameObject.layer == layer) {
                    result.Add(objects[i].gameObject);
                }
            }
            return result;
        }

        public static List<GameObject> getObjectsWithTags(params string[] tags) {
            // Results are appended tag by tag, so a tag passed twice yields its objects twice.
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < tags.Length; i++) {
                result.AddRange(GameObject.FindGameObjectsWithTag(tags[i]));
            }
            return result;
        }

        /// <summary>
        /// Returns everything after the first dot: "A.B.C" gives "B.C". A path without a dot, or an
        /// empty one, gives null.
        /// </summary>
        public static string subPath(string scenePath) {
            if (string.IsNullOrEmpty(scenePath)) {
                return null;
            }

            string nextPath = null;
            int dotPos = scenePath.IndexOf(".");
            if (dotPos > -1) {
                nextPath = scenePath.Substring(dotPos + 1);
            }
            return nextPath;
        }

        /// <summary>
        /// Takes the first path segment, removes its '*' characters and tests it as a prefix of the
        /// view's name: "Menu*.Ok" becomes "Menu" and matches a loaded view named "MenuMain". A
        /// view that is not loaded never matches.
        /// </summary>
        public static bool isRootOfPath(this IGUIView view, string scenePath) {
            if (!view.isLoaded()) {
                return false;
            }

            string viewPath = scenePath;
            int dotPos = scenePath.IndexOf(".");
            if (dotPos > -1) {
                viewPath = viewPath.Remove(dotPos);
            }
            viewPath = viewPath.Replace("*", string.Empty);
            return view.name.StartsWith(viewPath);
        }

        /// <summary>
        /// executes action for all objects in a hierarchy. If action return true, recursion stops.
        /// </summary>
        public static void executeForAllRecursive(GameObject gameObject, Func<GameObject, bool> action) {
            // A true result only skips that object's descendants; its siblings and the rest of the
            // tree are still visited.
            if (action(gameObject)) {
                return;
            }
            foreach (Transform child in gameObject.transform) {
                executeForAllRecursive(child.gameObject, action);
            }
        }

        public static void destroyChildren(this Transform parent, bool immediate = true, Func<GameObject, bool> targetsPredicate = null) {
            // Iterates from the last child down, so destroying a child does not shift the indices
            // still to visit; DestroyImmediate detaches the child at once. Children that the
            // predicate rejects are kept.
            for (int i = parent.childCount - 1; i >= 0; --i) {
                GameObject child = parent.GetChild(i).gameObject;
                if (targetsPredicate != null && !targetsPredicate(child)) {
                    continue;
                }
                if (immediate) {
                    Object.DestroyImmediate(child);
                }
                else {
                    Object.Destroy(child);
                }
            }
        }

        public static void removeComponent<T>(this GameObject gameObject, bool immediate = true) where T : Object {
            // Only the first component of type T is removed.
            T component = gameObject.GetComponent<T>();
            if (component != null) {
                if (immediate) {
                    Object.DestroyImmediate(component);
                }
                else {
                    Object.Destroy(component);
                }
            }
        }

        public static T getOrAddComponent<T>(this GameObject gameObject) where T : Component {
            T component = gameObject.GetComponent<T>();
            if (component == null) {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// The search starts at the parent, so a T on this object itself is never sent to. A root
        /// object has a null parent, so nothing is sent.
        /// </summary>
        public static void sendMessageUp<T>(this GameObject gameObject, Action<T> action, bool firstOccurence = true) where T : class {
            // With firstOccurence false, the search resumes from each found component's parent, so
            // every T up to the root receives the action, nearest first. A target that is not a
            // Component ends the walk.
            Transform parent = gameObject.transform.parent;
            T target = parent == null ? null : parent.GetComponentInParent<T>();
            while (target != null) {
                action(target);
                if (firstOccurence) {
                    return;
                }
                Component found = target as Component;
                parent = found == null ? null : found.transform.parent;
                if (parent == null) {
                    return;
                }
                target = parent.GetComponentInParent<T>();
            }
        }

        public static void copyComponent<T>(T original, GameObject destination) where T : Component {
            // Reflection covers only the properties declared on the original's runtime type, not
            // inherited ones and not fields. Each property name and readable value is logged, and
            // properties that throw on read or write are passed over. The copy goes into the
            // destination's existing T if it has one, otherwise into a new one.
            Type type = original.GetType();
            Component copy = getOrAddComponent<T>(destination);
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo[] properties = type.GetProperties(flags);
            foreach (PropertyInfo property in properties) {
                Debug.Log(property.Name);
                try {
                    Debug.Log(property.GetValue(original, null));
                }
                catch {
                    // properties that can't be read are not logged
                }
                if (property.CanWrite) {
                    try {
                        property.SetValue(copy, property.GetValue(original, null), null);
                    }
                    catch {
                        // properties that can't be copied are skipped
                    }
                }
            }
        }

        public static void disableDestroy(this Component target) {
            if (target == null) {
                return;
            }
            disableDestroy(target.gameObject);
        }

        /// <summary>
        /// The ref overloads also set the caller's variable to null after scheduling destruction.
        /// </summary>
        public static void disableDestroy<T>(ref T target) where T : Component {
            if (target == null) {
                return;
            }
            disableDestroy(target.gameObject);
            target = null;
        }

        public static void disableDestroy(ref GameObject target) {
            disableDestroy(target);
            target = null;
        }

        public static void disableDestroy(this GameObject target) {
            if (target == null) {
                return;
            }
            // Deactivating first stops the object at once, because Destroy only takes effect after
            // the current update loop.
            target.SetActive(false);
            Object.Destroy(target);
        }
    }
}
