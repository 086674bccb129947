// Part of the plain Unity engine stand-in: Object.Instantiate's copy of a hierarchy, made as Unity makes it. New
// objects and components, serialized fields copied (public and [SerializeField] ones, not [NonSerialized] ones),
// [Serializable] classes, arrays and lists copied deeply, references into the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized], of a type it can
        /// hold, from the type and its bases.
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                // Arrays and lists of arrays or lists pass this check here, while Unity serializes
                // no nested containers, neither jagged arrays nor lists of lists.
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static Dictionary<Object, Object> CloneHierarchy(GameObject root)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> originals = new List<Component>();
            GameObject copy = CopyObjects(root, map, originals);
            copy.name = root.name + "(Clone)";
            foreach (Component c in originals)
            {
                CopyFields(c, map[c], map);
            }
            return map;
        }

        static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map, List<Component> originals)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.active = original.active;
            map[original] = copy;
            foreach (Component c in original.components)
            {
                Component made = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.AddComponentInternal(made);
                }
                map[c] = made;
                originals.Add(c);
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map, originals);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                // A null field of a [Serializable] class stays null in the copy, whereas Unity's
                // serializer gives such a field in the clone a new instance of its class.
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // The copy takes the value's runtime type, while Unity, for a field not marked
            // [SerializeReference], serializes it as its declared type, so an instance of a
            // derived class comes out as the base class there.
            object made = Activator.CreateInstance(t, true);
            CopyFields(value, made, map);
            return made;
        }
    }
}
