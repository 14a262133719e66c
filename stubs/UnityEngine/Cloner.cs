// Stand-in for the Unity engine's Instantiate: clones a hierarchy and the serialized fields of its
// components; references that point inside the original are pointed at the clone's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool outer = Engine.loading;
            Engine.loading = true;
            var copy = Copy(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            Engine.loading = outer;
            if (!outer && copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var added = copy.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)added).enabled = b.enabled;
                map[c] = added;
            }
            foreach (var child in source.transform.children.ToList())
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Copyable(f.FieldType))
                        f.SetValue(target, Map(f.GetValue(source), map));
        }

        /// <summary>
        /// Fields of UnityEvent type are left as the new component's initializer built them.
        /// Unity's Instantiate copies a UnityEvent's persistent (serialized) listeners to the
        /// clone.
        /// </summary>
        static bool Copyable(Type type) =>
            !typeof(UnityEventBase).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
            && (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray
                || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsDefined(typeof(SerializableAttribute), false));

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Map(item, map));
                return copy;
            }
            // An instance of a [Serializable] class reaches the clone by reference, so the
            // original and the clone share one object. Unity's Instantiate gives the clone its own
            // copy of such an instance.
            return value;
        }
    }
}
