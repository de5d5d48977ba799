// Part of the engine stand-in (stubs/UnityEngine): Instantiate's copy of objects and GameObject trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object copy = original.shallowCopy();
                var same = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                // Objects that are neither GameObjects nor components get every instance field
                // copied here, serialized or not, whereas Unity's Instantiate carries only
                // serialized data into the copy.
                copyFields(original, copy, same, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = shell(go, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c) copyComponent(c, (Component)pair.Value, map);
            root.name = go.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (parent == null || parent.gameObject._inWorld)
                root.enterWorld(parent != null ? parent.gameObject._scene : SceneManagement.SceneManager.activeHandle());
            return (Object)map[original];
        }

        /// Builds the tree's objects and components, outside the world (no messages yet).
        static GameObject shell(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false, source.transform is RectTransform) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags, _placeholder = source._placeholder };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || !Object.alive(c)) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.childList())
            {
                GameObject cc = shell(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void copyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt._localRotation = ft._localRotation; tt._localScale = ft._localScale; tt._localPosition = ft._localPosition;
                if (ft is RectTransform fr && tt is RectTransform tr)
                {
                    tr.anchorMin = fr.anchorMin; tr.anchorMax = fr.anchorMax; tr.pivot = fr.pivot; tr.sizeDelta = fr.sizeDelta; tr.anchoredPosition = fr.anchoredPosition;
                }
                return;
            }
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            copyFields(from, to, map, false);
        }

        static bool engineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// Copies what Unity serializes: for the project's types public or [SerializeField] fields; the stand-in's own components keep all their state.
        internal static void copyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = all || engineType(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && !serialized(f)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(from);
                    if (copyValue(value, f.FieldType, map, engine, out object copy)) f.SetValue(to, copy);
                }
            }
        }

        internal static bool serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsPublic) return true;
            foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        static bool copyValue(object value, Type type, Dictionary<object, object> map, bool engine, out object copy)
        {
            copy = value;
            // A null field stays null here, whereas Unity's serializer gives a null field of a
            // [Serializable] class type a fresh default instance.
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o) { if (map.TryGetValue(o, out object m)) copy = m; return true; }
            if (value is Delegate) return false;
            // Two fields that point at the same plain object keep sharing one copy here; Unity's
            // serializer, without SerializeReference, gives each field its own separate copy.
            if (map.TryGetValue(value, out object seen)) { copy = seen; return true; }
            Type vt = value.GetType();
            if (value is Array array)
            {
                Type et = vt.GetElementType();
                Array a = Array.CreateInstance(et, array.Length);
                map[value] = a;
                for (int i = 0; i < array.Length; i++) if (copyValue(array.GetValue(i), et, map, engine, out object e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                map[value] = list;
                Type et = vt.GetGenericArguments()[0];
                foreach (object item in (IList)value) if (copyValue(item, et, map, engine, out object e)) list.Add(e);
                copy = list;
                return true;
            }
            if (!(vt.IsDefined(typeof(SerializableAttribute), false) || engineType(vt)) || value is IDictionary || vt.IsAbstract) return engine;
            object inst = RuntimeHelpers.GetUninitializedObject(vt);
            ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) inst = ctor.Invoke(null);
            map[value] = inst;
            copyFields(value, inst, map, engineType(vt));
            copy = inst;
            return true;
        }
    }
}
